/*
 * Wraps an externally loaded add-in as an editor action. The constructor loads the add-in class
 * named in the widget's attributes from its assembly, creates it and initializes it with the
 * editor. After that, menu clicks and menu pop-ups are forwarded to that instance. Clicks run
 * inside a named undo block when the editor has an undo manager, and pop-ups let the add-in adjust
 * the menu item's text, enabled and checked state.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AddInAction : EditorAction, CALSARIX.Draw.Interfaces.IMenuPopupListener
    {
        /// <summary>
        /// Set once in the constructor and not null afterwards, since every failure path there
        /// throws instead of returning.
        /// </summary>
        private CALSARIX.Draw.Interfaces.IAction addIn;

        string actionClassName;

        public AddInAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {

            actionClassName = w.GetAttributeValue("addinclass");
            string assemblyPath = w.GetAttributeValue("addInAssemblyPath");
            // A located path replaces the configured one only when the lookup returns a non-empty
            // string; otherwise the attribute value is used as given.
            if (assemblyPath != null)
            {
                string locatedPath = AddInTool.LocateAddIn(assemblyPath);
                if (locatedPath != null && locatedPath.Length > 0)
                    assemblyPath = locatedPath;
            }

            System.Reflection.Assembly readerAssembly = Editor.GetAssembly(assemblyPath);
            Type actionClassType = readerAssembly.GetType(actionClassName);
            if (actionClassType == null)
                throw new Exception("Class " + actionClassName + " not found in " + assemblyPath);

            object[] args = new object[] { };
            // The empty argument array means the add-in class must have a parameterless
            // constructor, or this call throws.
            object actionInstance = Activator.CreateInstance(actionClassType, args);
            if (actionInstance == null)
                throw new Exception("System.Activator.CreateInstance failed to create the class " + actionClassType.ToString());

            addIn = actionInstance as CALSARIX.Draw.Interfaces.IAction;
            if (addIn == null)
                throw new Exception("The class " + actionClassType.ToString() + " cannot be cast to IAction");

            // This runs before Init, so the node is already set when the add-in's Init is called.
            if (addIn != null && addIn is CALSARIX.Draw.Interfaces.IXmlNodeHolder)
                ((CALSARIX.Draw.Interfaces.IXmlNodeHolder)addIn).Node = w.Node;

            addIn.Init(this.Editor);
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            bool namedUndo = false;
            if (Editor.UndoManager != null)
                namedUndo = true;

            //
            // every action that changes a molecule will be undoable
            // to extra work is required to undo actions in the plugins
            // that are handled by the "MoleculeChanged" event
            //

            if (namedUndo)
                Editor.BeginUndoBlock("AddIn action " + actionClassName);

            addIn.ActionPerformed(sender, e);

            if (namedUndo)
                Editor.EndUndoBlock();

        }

        System.Windows.Forms.ToolStripMenuItem menuItem;

        public System.Windows.Forms.ToolStripMenuItem MenuItem
        {
            get
            {
                return menuItem;
            }

            set
            {
                menuItem = value;
            }
        }


        public virtual void MenuPopup(Object sender, EventArgs e)
        {
            // The add-in sees a separate legacy MenuItem built from the tool strip item, not the
            // item itself. Only Text, Enabled and Checked are copied back afterwards, and any
            // exception from the add-in leaves the item disabled.
            MenuItem hackMenu = new MenuItem(menuItem.Text);

            hackMenu.Text = MenuItem.Text;
            hackMenu.Enabled = MenuItem.Enabled;
            hackMenu.Visible = MenuItem.Visible;
            hackMenu.Checked = MenuItem.Checked;

            try
            {
                addIn.ItemShown(hackMenu);
            }
            catch
            {
                // Something went wrong in the addin
                hackMenu.Enabled = false;
            }

            MenuItem.Text = hackMenu.Text;
            MenuItem.Enabled = hackMenu.Enabled;
            MenuItem.Checked = hackMenu.Checked;
        }
    }
}
