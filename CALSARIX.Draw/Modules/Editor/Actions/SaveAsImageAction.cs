/*
 * Exports the editor's drawing to an image file chosen in a save dialog. The dialog is created on
 * first use and then reused. Each run presets the dialog's file name and folder from the editor.
 * The FileOk handler records the folder, rejects unknown extensions by keeping the dialog open,
 * and then calls the editor's image export. The menu item is enabled only when a renderer exists
 * and the molecule is not empty.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;


namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SaveAsImageAction : EditorAction, IMenuPopupListener
    {
        private SaveFileDialog saveAsImageFileDialog;
        private ToolStripMenuItem menuItem;

        public SaveAsImageAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }


        public override void ActionPerformed(object sender, EventArgs e)
        {
            // The dialog and its FileOk subscription are set up only once, so the handler is never
            // attached twice.
            if (saveAsImageFileDialog == null)
            {
                saveAsImageFileDialog = new SaveFileDialog();
                saveAsImageFileDialog.RestoreDirectory = true;
                saveAsImageFileDialog.FileOk += SaveAsImageFileDialogOK;
                // With AddExtension set, the dialog appends the selected filter's extension when
                // the user types a name without one.
                saveAsImageFileDialog.AddExtension = true;
                saveAsImageFileDialog.Filter =
                    "Bitmap(*.bmp)|*.bmp|" + "Graphics Interchange Format(*.gif)|*.gif|" +
                    "Portable Network Graphics(*.png)|*.png|" + "Tagged Image File Format(*.tif)|*.tif|" +
                    "Windows Metafile(*.wmf)|*.wmf|" + "Enhanced Metafile(*.emf)|*.emf";
            }
            // Suggests the current structure's base name, so "x.mol" is offered as "x" with the
            // chosen image extension.
            saveAsImageFileDialog.FileName = Path.GetFileNameWithoutExtension(Editor.FileName.Filename);
            saveAsImageFileDialog.InitialDirectory = Editor.DataPath;
            saveAsImageFileDialog.ShowDialog();
        }

        private void SaveAsImageFileDialogOK(object sender, CancelEventArgs e)
        {
            // The chosen folder is stored before validation, so it is kept even when the extension
            // is rejected.
            Editor.DataPath = Path.GetDirectoryName(saveAsImageFileDialog.FileName);
            bool validExt = false;
            string ext = Path.GetExtension(saveAsImageFileDialog.FileName);
            if (ext != null)
            {
                // Lowercasing makes the check case-insensitive: ".PNG" is accepted like ".png".
                ext = ext.ToLower();
                validExt = ext.Equals(".bmp") || ext.Equals(".gif") || ext.Equals(".png") || ext.Equals(".tif") ||
                           ext.Equals(".wmf") || ext.Equals(".emf");
            }
            if (!validExt)
            {
                MessageBox.Show(Editor.Integrator as Form, ResourceFormatter.GetString("Invalid_Image_FileExt"),
                    Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Cancelling the FileOk event keeps the dialog open so the user can pick another
                // name.
                e.Cancel = true;
                return;
            }

            // Export failure only shows an error; the dialog has already been accepted and closes.
            validExt = Editor.SaveAsImage(saveAsImageFileDialog.FileName);
            if (!validExt)
            {
                MessageBox.Show(Editor.Integrator as Form, "Error while saving to an image.",
                    Editor.Integrator.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            MenuItem.Enabled = Editor != null && Editor.Renderer != null && !Editor.Molecule.IsEmpty();
        }
    }
}
