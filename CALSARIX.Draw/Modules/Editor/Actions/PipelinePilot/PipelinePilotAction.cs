/*
 * Runs the Pipeline Pilot menu action: it opens a non-modal protocol dialog on the editor's
 * selection or whole structure, and keeps the dialog's molfile in step with edits while the dialog
 * is open. ActionPerformed builds or reuses the dialog and checks CanDoAction. It then subscribes
 * StructureChanged to the undo queue and MoleculeRendererAfterContentsUpdate to the renderer, and
 * shows the dialog owned by the application form. Both handlers compare a key from GetNemaKey with
 * the last key they saw, so an unchanged structure is not sent again. Closing the dialog removes
 * both subscriptions and disposes it.
 */
using System;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public class PipelinePilotAction : EditorAction, IMenuPopupListener
    {
        private PipelinePilotDialogEx _actionDialog;
        /// <summary>
        /// Key of the whole molfile last seen by StructureChanged, tracked apart from the selection
        /// key.
        /// </summary>
        private string _lastChangeAsNema;
        private string _lastSelectionAsNema;
        /// <summary>
        /// Must be assigned through MenuItem before MenuPopup runs, since MenuPopup dereferences
        /// it.
        /// </summary>
        private ToolStripMenuItem _menuItem;
        private readonly MoleculeIO _mio = new MoleculeIO();

        public PipelinePilotAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override void ActionPerformed(object sender, EventArgs e)
        {
            // A dialog that is gone, or that reports no helper, is rebuilt rather than reused.
            if (_actionDialog == null || _actionDialog.IsDisposed || !_actionDialog.HasPPHelper)
            {
                var currentCursor = Editor.Cursor;
                // The wait cursor covers construction, and finally restores the previous cursor
                // even when construction throws.
                Editor.Cursor = Cursors.WaitCursor;
                try
                {
                    _actionDialog = new PipelinePilotDialogEx { Editor = Editor };
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Cannot configure web service:" + ex.Message);
                }
                finally
                {
                    Editor.Cursor = currentCursor;
                }
            }

            if (_actionDialog != null)
            {
                // The two messages separate an empty canvas from a structure whose molfile is
                // empty or could not be read.
                if (!CanDoAction)
                {
                    if (Editor.MoleculeHasContents)
                        MessageBox.Show("Cannot run PipelinePilot action on this structure.");
                    else
                        MessageBox.Show("No structure to run the action against.");
                    return;
                }
                // Subscribed before Show so edits made while the dialog is open reach it;
                // _actionDialog_DialogClosedEvent removes both.
                Editor.UndoQueueChange += StructureChanged;
                Editor.Renderer.AfterContentsUpdate += MoleculeRendererAfterContentsUpdate;
                // Covers the case where construction above threw and the field still holds a
                // disposed dialog.
                if (_actionDialog == null || _actionDialog.IsDisposed)
                {
                    _actionDialog = new PipelinePilotDialogEx {Editor = Editor};
                }
                _actionDialog.MolfileString = Editor.ChemistrySelected() ? Editor.SelectionAsMolfileString : Editor.MolfileString;
                _actionDialog.DialogClosedEvent += _actionDialog_DialogClosedEvent;
                _actionDialog.Show(Editor.ApplicationForm);
            }
        }

        /// <summary>
        /// Undoes the editor subscriptions made in ActionPerformed and disposes the dialog, so the
        /// next IsDisposed check makes ActionPerformed build a new one.
        /// </summary>
        void _actionDialog_DialogClosedEvent(object sender, FormClosedEventArgs e)
        {
            if (Editor != null) Editor.UndoQueueChange -= StructureChanged;
            if (Editor.Renderer != null) Editor.Renderer.AfterContentsUpdate -= MoleculeRendererAfterContentsUpdate;
            if (_actionDialog != null) _actionDialog.Dispose();
        }
        public ToolStripMenuItem MenuItem { get { return _menuItem; } set { _menuItem = value; } }

        public virtual void MenuPopup(object sender, EventArgs e)
        {
            // Disabled first so the item stays off if CanDoAction throws.
            _menuItem.Enabled = false;
            try
            {
                _menuItem.Enabled = CanDoAction;
            }
            catch
            {
                _menuItem.Enabled = false;
            }
        }

        /// <summary>
        /// True only when the editor has contents and the molfile of the selection (or of the whole
        /// structure when nothing is selected) is non-empty; any exception counts as false.
        /// </summary>
        private bool CanDoAction
        {
            get
            {
                try
                {
                    var s = Editor.ChemistrySelected() ? Editor.SelectionAsMolfileString : Editor.MolfileString;
                    if (Editor.MoleculeHasContents && !string.IsNullOrEmpty(s)) return true;
                }
                catch
                {
                    return false;
                }
                return false;
            }
        }
        void MoleculeRendererAfterContentsUpdate(object sender, EventArgs e)
        {
            CalsarixDrawSelectionChanged();
        }

        /// <summary>
        /// Acts only while a selection exists and the dialog is visible; the selection is pushed
        /// when its key differs from the last one, and the key is recorded either way.
        /// </summary>
        private void CalsarixDrawSelectionChanged()
        {
            try
            {
                if (Editor.ChemistrySelected() && _actionDialog.Visible)
                {
                    var mf = Editor.SelectionAsMolfileString;
                    var nemaKey = GetNemaKey(mf);
                    if (nemaKey != _lastSelectionAsNema)
                    {
                        _actionDialog.MolfileString = mf;
                    }
                    _lastSelectionAsNema = nemaKey;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error during selection changed event: " + ex.Message, @"Pipeline Pilot Protocols",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The key comes from the whole molfile, but the selection is what gets pushed when one
        /// exists, with abbreviations converted for export first. An empty structure or a hidden
        /// dialog clears the dialog's molfile instead.
        /// </summary>
        private void StructureChanged(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(Editor.MolfileString) && _actionDialog.Visible)
                {
                    var nemaKey = GetNemaKey(Editor.MolfileString);
                    if (nemaKey != _lastChangeAsNema)
                    {
                        _lastChangeAsNema = nemaKey;
                        Molecule mol = Editor.ChemistrySelected()
                            ? Editor.GetSelectionAsMolecule(Editor.Selection)
                            : Editor.Molecule;
                        if (!string.IsNullOrEmpty(mol.MolfileString))
                        {
                            if (mol.HasAbbreviationToConvert())
                            {
                                mol.ConvertSequenceRepresentationOnExport();
                            }
                            _actionDialog.MolfileString = MoleculeIO.GenerateMolfileString(mol);
                        }
                    }
                }
                else
                {
                    _actionDialog.MolfileString = string.Empty;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"Error during structure changed event: " + ex.Message, @"Pipeline Pilot Protocols",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// An empty string stands for a key that could not be computed, so two failed reads in a
        /// row compare equal.
        /// </summary>
        private static string GetNemaKey(string molfileString)
        {
            try
            {
                return CaldaDexAPIIO.GetNEMAKey(molfileString);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
