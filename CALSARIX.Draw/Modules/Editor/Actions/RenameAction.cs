/*
 * Renames the file behind the current editor through a small dialog, then updates the editor's
 * file location and recent-files list to match. RenameFile shows the name without its extension
 * and rebuilds the full path with the original extension. It then validates the path and moves the
 * file on disk when the file exists.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using System.ComponentModel;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]

    #region Class RenameAction

    /// <summary>
    /// Rename Action Class.
    /// </summary>
    public class RenameAction : EditorAction, IMenuPopupListener
    {
        #region Constructor & Initialize Method
        /// <summary>
        /// Non Widget Class Constructor.
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public RenameAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }
        #endregion

        #region Method: void ActionPerformed(object sender, EventArgs e)
        public override void ActionPerformed(object sender, EventArgs action)
        {
            RenameFile();
        }

        private CALSARIX.Draw.Modules.Editor.Dialogs.RenameTabDialogBox renametagdialog;

        /// <summary>
        /// Returns false for blank names, overlong paths and failed moves. The editor location and
        /// recent-files entry change only after the name passes both checks and any existing file
        /// has been moved.
        /// </summary>
        public bool RenameFile()
        {
            string fullfilename = this.Editor.FileName.Filename;
            FileInfo fi = new FileInfo(fullfilename);


            renametagdialog = new CALSARIX.Draw.Modules.Editor.Dialogs.RenameTabDialogBox();
            renametagdialog.Icon = (this.Editor.Integrator as Form).Icon;
            // The split is at the last dot, and a dot at position 0 is not treated as an
            // extension: a.b.txt gives a.b and txt, while .hidden stays whole with no extension.
            string fnameonly = fi.Name.LastIndexOf('.') > 0 ? fi.Name.Substring(0, fi.Name.LastIndexOf('.')) : fi.Name;
            string extonly = fi.Name.LastIndexOf('.') > 0 ? fi.Name.Substring(fi.Name.LastIndexOf('.') + 1) : string.Empty;
            renametagdialog.CurrentFilename = fnameonly;



            if (renametagdialog.ShowDialog(this.Editor.Integrator as Form) == DialogResult.OK)
            {
                string newfilename = renametagdialog.Filename;


                // Whitespace-only input counts as blank, although the entered name itself is not
                // trimmed afterwards.
                if (string.IsNullOrEmpty(newfilename.Trim()))
                {
                    MessageBox.Show($"Enter valid name.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // The original extension is always appended: entering new for a.b.txt gives
                // new.txt, and entering new.csv gives new.csv.txt.
                string TempFileName = extonly.Length > 0 ? (newfilename + '.' + extonly) : newfilename;
                // Attempt the rename...

                string fp = fi.DirectoryName + Path.DirectorySeparatorChar.ToString() + TempFileName;
                // The limit applies to the combined directory, separator and new name, measured
                // before the path is normalised.
                if (fp.Length > 240)
                {
                    MessageBox.Show($"Renaming failed due to file path exceeding 240 characters in length.", "Rename Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // FullName yields the absolute path used for the move, the editor location and the
                // recent-files entry.
                newfilename = new System.IO.FileInfo(fp).FullName;

                bool status = false;
                // if the file doesnt exist, then ignore and carry on but update the URI Location
                if (File.Exists(fullfilename))
                {
                    try
                    {
                        // File.Move throws if the target already exists or on other I/O errors;
                        // every such failure is handled by the catch below.
                        File.Move(fullfilename, newfilename);
                        status = true;
                    }
                    catch
                    {
                        // Once the warning is dismissed with OK, the method returns before
                        // touching the editor's location, which stays on the old name.
                        if (MessageBox.Show($"Rename Failed.", "warning", MessageBoxButtons.OK)
                                 ==
                                 DialogResult.OK)
                        {
                            return status;
                        }
                    }

                }
                // Keeps the existing provider and replaces only the file location.
                this.Editor.SetFileNameOnly(new CALSARIX.Draw.Editor.EditorControl.actions.FileLocation(newfilename, this.Editor.FileName.Provider));

                this.Editor.mruManager.RenameEntry(fullfilename, newfilename);


            }

            return false;
        }

        private void renametagdialog_RenameOK(object sender, CancelEventArgs e)
        {
            renametagdialog.DialogResult = DialogResult.OK;
        }
        #endregion

        ToolStripMenuItem menuItem;

        public ToolStripMenuItem MenuItem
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

        public void MenuPopup(object sender, EventArgs e)
        {
            // Offered whenever the editor has a renderer; whether the file exists is checked only
            // during the rename.
            this.MenuItem.Enabled = this.Editor.Renderer != null;
        }
    }
    #endregion
}
