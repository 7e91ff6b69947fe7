/*
 * Editor action that opens a new modal ListMonomerLibraries dialog bound to the current editor
 * each time it runs, and re-enables its menu item whenever the menu pops up.
 */
using System;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public class ListMonomerLibrariesAction : EditorAction, IMenuPopupListener
    {
        public ListMonomerLibrariesAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        private System.Windows.Forms.ToolStripMenuItem _menuItem;
        private ListMonomerLibraries _actionDialog;

        public override void ActionPerformed(object sender, EventArgs e)
        {
            _actionDialog = new ListMonomerLibraries { Editor = Editor };
            _actionDialog.ShowDialog();
        }


        public System.Windows.Forms.ToolStripMenuItem MenuItem
        {
            get
            {
                return _menuItem;
            }
            set
            {
                _menuItem = value;
            }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            // MenuItem must be assigned before the first popup, and the item is enabled whatever
            // the editor state.
            _menuItem.Enabled = true;
        }
    }
}
