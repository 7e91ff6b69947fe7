/*
 * Opens an HTML help file from the install directory with the Windows Forms help viewer, and
 * enables its menu entry only when that file exists.
 */
namespace CALSARIX.Draw.Modules.Editor.Actions
{
    using CALSARIX.Draw.Interfaces;
    using CALSARIX.Draw.Utils;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HelpChmAction : EditorAction, IMenuPopupListener
    {
        private ToolStripMenuItem menuItem;
        private string htmlPath = string.Empty;
        public HelpChmAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            string chmFileName = null;
            try
            {
                // The widget's "htmfile" attribute names a file under the HELP folder; any failure
                // reading it is swallowed and, like an empty value, falls back to Help\Draw.htm.
                chmFileName = w.GetAttributeValue("htmfile");
                if (!string.IsNullOrEmpty(chmFileName))
                {
                    chmFileName = @"HELP\" + chmFileName;
                }
            }
            catch { }

            if (chmFileName == null || chmFileName.Length <= 0)
            {
                chmFileName = @"Help\Draw.htm";
            }
            // Resolved once here; both MenuPopup and ActionPerformed use this path.
            htmlPath = DrawUtil.GetInstallDirectoryFileOrFolder(chmFileName);
        }

        #region public override void ActionPerformed(object sender, EventArgs e)

        public override void ActionPerformed(object sender, EventArgs e)
        {
            // The integrator is passed as the dialog parent only if it is a Form; otherwise the
            // "as" cast gives null.
            Help.ShowHelp(
                this.GenericEditor.Integrator as Form, 
                htmlPath,
                HelpNavigator.TableOfContents);
        }

        #endregion public override void ActionPerformed(object sender, EventArgs e)

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set
            {
                menuItem = value;
            }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            bool bval = false;
            try
            {
                // Any exception while checking the path leaves the entry disabled.
                FileInfo FI = new FileInfo(htmlPath);
                bval = FI.Exists;

            }
            catch { }
            MenuItem.Enabled = bval;
        }
    }
}
