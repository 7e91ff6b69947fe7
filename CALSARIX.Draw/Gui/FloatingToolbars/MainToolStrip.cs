/*
 * Builds a top-docked panel holding one tool strip of image buttons for new, open, save, print,
 * clear all, undo, redo, cut, copy and paste, followed by a font-name box, a font-size box and
 * bold, italic, underline and alignment buttons. Each icon is read by AddItem from an embedded
 * resource of the assembly that called the constructor, and separators and the two combo boxes are
 * inserted between the icons in display order. No click handlers are attached to any item here.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CALSARIX.Draw.Gui.FloatingToolbars.Menus;
using System.Drawing;
using System.Reflection;


namespace CALSARIX.Draw.Gui.FloatingToolbars
{
    public class MainToolStrip : ToolStripPanel
    {
       
        ///<summary>
        ///placeholder for the main toolbar functionality(file, edit, clipboard, font.)
        ///</summary>
        public MainToolStrip()
        {
            Dock = DockStyle.Top;
            Orientation = Orientation.Horizontal;

            // GetCallingAssembly yields the assembly of the code that called this constructor,
            // which need not be the one defining MainToolStrip, so every resource name below must
            // exist in that caller's assembly.
            Assembly thisAssembly = Assembly.GetCallingAssembly();

            ToolStrip EditToolStrip = new ToolStrip();
            // Icons are scaled to 16 by 16 pixels regardless of the size of the embedded images.
            EditToolStrip.ImageScalingSize = new Size(16, 16);
            AddItem("VelnorioDrawStatic.IconImages.mtb_new.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.mtb_open.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.mtb_save.png", thisAssembly, EditToolStrip);
            EditToolStrip.Items.Add(new ToolStripSeparator());
            AddItem("VelnorioDrawStatic.IconImages.mtb_print.png", thisAssembly, EditToolStrip);
            EditToolStrip.Items.Add(new ToolStripSeparator());
            AddItem("VelnorioDrawStatic.IconImages.mtb_clearall.png", thisAssembly, EditToolStrip);
            EditToolStrip.Items.Add(new ToolStripSeparator());
            AddItem("VelnorioDrawStatic.IconImages.mtb_undo.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.mtb_redo.png", thisAssembly, EditToolStrip);
            EditToolStrip.Items.Add(new ToolStripSeparator());
            AddItem("VelnorioDrawStatic.IconImages.mtb_cut.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.mtb_copy.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.mtb_paste.png", thisAssembly, EditToolStrip);
            EditToolStrip.Items.Add(new ToolStripSeparator());

            ToolStripComboBox tools = new ToolStripComboBox();
            tools.Width = 20;
            tools.Items.AddRange(new string[] { "Arial", "Courier New", "Times", "Wingdings" });
            // Index 1 is the second entry, so "Courier New" is shown first.
            tools.SelectedIndex = 1;
            EditToolStrip.Items.Add(tools);

            tools = new ToolStripComboBox();
            // Typed sizes are limited to four characters; the list itself holds sizes of two
            // digits.
            tools.MaxLength = 4;
            tools.Items.AddRange(new string[] { "10", "12", "14", "18", "22" });
            // Index 1 preselects size "12".
            tools.SelectedIndex = 1;
            EditToolStrip.Items.Add(tools);

            AddItem("VelnorioDrawStatic.IconImages.ftb_bold.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.ftb_italic.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.ftb_underline.png", thisAssembly, EditToolStrip);
            EditToolStrip.Items.Add(new ToolStripSeparator());
            AddItem("VelnorioDrawStatic.IconImages.ftb_left.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.ftb_justify.png", thisAssembly, EditToolStrip);
            AddItem("VelnorioDrawStatic.IconImages.ftb_right.png", thisAssembly, EditToolStrip);

            // The strip is only shown once it is added to this panel's Controls.
            this.Controls.Add(EditToolStrip);
        }

        ///<summary>
        /// add buttons to the toolstrip.
        ///</summary>
        /// <param name="p">manifiestname to be extracted from the embed resource</param>
        /// <param name="assembly">assembly</param>
        /// <param name="toolstrip">toolbad to add items to</param>
        protected void AddItem(string p, Assembly assembly, ToolStrip toolstrip)
        {
            // GetManifestResourceStream returns null when the name is not an embedded resource,
            // and new Bitmap then throws, so a mistyped name makes the constructor fail.
            System.IO.Stream stream = assembly.GetManifestResourceStream(p);
            Image img = new Bitmap(stream);
            // Adding an Image creates a button showing only that image, with no text.
            toolstrip.Items.Add(img);
        }

    } // class
}
