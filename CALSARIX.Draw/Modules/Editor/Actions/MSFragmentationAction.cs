/*
 * Opens a modeless mass-spec fragmentation dialog and keeps it fed with the molfile of the
 * selection or of the drawing. ActionPerformed refuses molecules with query features, creates the
 * dialog, subscribes to the renderer's AfterContentsUpdate and the module's UndoQueueChange, and
 * then pushes the current structure. The selection handler resends the molfile only when it
 * differs from the last one sent, after lines holding a token are dropped from both. The structure
 * handler compares keys from GetNemaKey against cached strings so that an unchanged structure is
 * not resent. The menu listener methods enable the command only for non-empty content that is not
 * a reaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs.MSFragmentation;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    internal class MSFragmentationAction : EditorAction, IMenuPopupListener
    {
        #region Private Members
        private IEditor _Editor;
        private EditorModule _EditorModule;
        private MoleculeRenderer _MoleculeRenderer;
        private MassSpecFragmentationDialog _ActionDialog = null;
        /// <summary>
        /// Keys from GetNemaKey for the last whole-drawing change and the last structure sent. An
        /// empty string means nothing is cached, so the next comparison sends again.
        /// </summary>
        private string _LastChangeNema;
        private string _LastStructureAsNema;
        private string _LastSelectionAsNema;
        /// <summary>
        /// Molfile last sent by the selection handler; while it is empty, the next selection event
        /// always sends.
        /// </summary>
        private string _LastProcessedMolString = string.Empty;
        private Chemistry.IO.MoleculeIO _MoleculeIO;
        private System.Windows.Forms.ToolStripMenuItem menuItem;
        #endregion

        #region Public Members
        /// <summary>
        /// Returns false when the dialog was never created or has been disposed, so callers can
        /// query it before first use.
        /// </summary>
        public bool IsDialogVisible
        {
            get
            {
                if (_ActionDialog == null || _ActionDialog.IsDisposed)
                    return false;

                return _ActionDialog.Visible;
            }
        }
        #endregion

        #region Constructors
        public MSFragmentationAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            _Editor = Editor;
            _MoleculeIO = new Chemistry.IO.MoleculeIO();
        }

        #endregion                
        #region Internal Methods
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            try
            {
                // An empty canvas does nothing here; the refresh after the try still runs if the
                // module was set earlier.
                if (_Editor.MoleculeHasContents)
                {
                    // Ensure the editor module is retrieved
                    if (_EditorModule == null)
                        _EditorModule = (EditorModule)_Editor;

                    // The check runs on the whole drawing, not the selection, so a query feature
                    // anywhere blocks the tool.
                    if (HasQueryFeatures(_EditorModule.Molecule))
                    {
                        MessageBox.Show("Query features are not supported.", "MS Fragmentation Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    _MoleculeRenderer = _EditorModule.Renderer;

                    // This branch covers the first opening and reopening after the dialog was
                    // closed and disposed. The caches are cleared so the first events send the
                    // structure, and the two change handlers are subscribed for this dialog.
                    if (_ActionDialog == null || _ActionDialog.IsDisposed)
                    {
                        _LastChangeNema = _LastSelectionAsNema = _LastStructureAsNema = _LastSelectionAsNema = string.Empty;
                        _ActionDialog = new MassSpecFragmentationDialog(_EditorModule);
                        // block to hook events on modeless dialog                        
                        _MoleculeRenderer.AfterContentsUpdate += new EventHandler(MoleculeRendererAfterContentsUpdate);
                        _EditorModule.UndoQueueChange += new System.EventHandler(CALSARIXDraw_StructureChanged);
                        try
                        {
                            // The dialog is shown, owned by the application form, before the
                            // handlers run. While it is hidden, the selection handler does nothing
                            // and the structure handler clears the dialog.
                            _ActionDialog.Show(_Editor.ApplicationForm);
                            CALSARIXDraw_SelectionChanged();
                            CALSARIXDraw_StructureChanged(null, null);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Error: " + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        if (_ActionDialog.IsDisposed)
                            _ActionDialog = new MassSpecFragmentationDialog(_EditorModule);

                        // An existing dialog is reshown and only the selection is pushed. The
                        // structure caches are kept, so an unchanged drawing is not resent.
                        _ActionDialog.Show(_Editor.ApplicationForm);
                        _ActionDialog.Icon = _EditorModule.ApplicationForm.Icon;
                        CALSARIXDraw_SelectionChanged();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Runs on every path once _EditorModule is set; a first call on an empty canvas leaves
            // it null unless a menu popup ran before, and then nothing is refreshed.
            if (_EditorModule != null) _EditorModule.Refresh();
        }

        /// <summary>
        /// Each atom and bond is cast to ChemGraphicsObject, and the method stops at the first
        /// query feature. A null molecule, or one with no atoms or bonds, returns false.
        /// </summary>
        private bool HasQueryFeatures(Chemistry.Molecule molecule)
        {
            if (molecule != null)
            {
                if (molecule.AtomCount > 0)
                {
                    foreach (object atom in molecule.Atoms)
                    {
                        if (((ChemGraphicsObject)atom).HasQueryFeature)
                        {
                            return true;
                        }
                    }
                }
                if (molecule.BondCount > 0)
                {
                    foreach (object bond in molecule.Bonds)
                    {
                        if (((ChemGraphicsObject)bond).HasQueryFeature)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Enables the item only when the canvas has content and the selection, or the whole
        /// molecule when nothing chemical is selected, is not a reaction. Any exception leaves it
        /// disabled. Setting _EditorModule here lets a later ActionPerformed refresh the module
        /// even on an empty canvas.
        /// </summary>
        public void ItemShown(MenuItem menuItem)
        {
            menuItem.Enabled = false;
            _EditorModule = (EditorModule)_Editor;
            try
            {
                if (_Editor.MoleculeHasContents)
                {
                    menuItem.Enabled = _EditorModule.ChemistrySelected() ? !_EditorModule.GetSelectionAsMolecule(_EditorModule.Selection).IsReaction() : !_EditorModule.Molecule.IsReaction();
                }
            }
            catch
            {
                menuItem.Enabled = false;
            }
        }

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        /// <summary>
        /// Applies the same rule as ItemShown to the stored ToolStripMenuItem, which must be
        /// assigned through MenuItem before any popup.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            menuItem.Enabled = false;
            _EditorModule = (EditorModule)_Editor;
            try
            {
                if (_Editor.MoleculeHasContents)
                {
                    menuItem.Enabled = _EditorModule.ChemistrySelected() ? !_EditorModule.GetSelectionAsMolecule(_EditorModule.Selection).IsReaction() : !_EditorModule.Molecule.IsReaction();
                }
            }
            catch
            {
                menuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Removes the handlers added when the dialog was created. It needs _MoleculeRenderer and
        /// _EditorModule, which are set in ActionPerformed or the structure handler.
        /// </summary>
        public void UnhookEvents()
        {
            _MoleculeRenderer.AfterContentsUpdate -= new EventHandler(MoleculeRendererAfterContentsUpdate);
            _EditorModule.UndoQueueChange -= new System.EventHandler(CALSARIXDraw_StructureChanged);
        }

        /// <summary>
        /// Returns true if a selection could be mapped to exactly one distinct complete fragment in canvas
        /// </summary>
        private bool CompleteDistinctMoleculeSelected()
        {
            // Perceives fragments on the whole drawing, then looks for a fragment whose bounding
            // box equals the selection's and whose atom count matches. A match counts only if
            // perceiving fragments on it again finds exactly one, so a selection covering two
            // disjoint pieces is rejected.
            bool retValue = false;
            if (_EditorModule.ChemistrySelected())
            {
                Chemistry.Molecule distinctFrag = null;
                Chemistry.Molecule selectedMolecule = _EditorModule.GetSelectionAsMolecule(_EditorModule.Selection);
                Chemistry.Fragment.PerceiveFragments(_EditorModule.Molecule);

                foreach (Node fragment in _EditorModule.Molecule.GetChildrenOfType(Chemistry.Fragment.OTYPE))
                {
                    distinctFrag = (Chemistry.Molecule)fragment;

		    // Fragments are not the same if the bounding box does not match
		    if (distinctFrag.BBox != selectedMolecule.BBox)
		        continue;

                    if (selectedMolecule.AtomCount == distinctFrag.AtomCount)
                    {
                        retValue = true;
                        break;
                    }
                }
                if (retValue)
                {
                    Chemistry.Fragment.PerceiveFragments(distinctFrag);
                    retValue = distinctFrag.GetChildrenOfType(Chemistry.Fragment.OTYPE).Count == 1;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Get a parent distinct fragment for the current selection
        /// </summary>
        private Chemistry.Molecule GetDistinctParentMoleculeFromSelection()
        {
            // Picks the first fragment of the drawing whose bounding box contains the selection's
            // and from which the selection breaks at least one bond. It keeps that fragment only
            // if it perceives as a single fragment; otherwise it returns null.
            Chemistry.Molecule distinctFrag = null;
            if (_EditorModule.ChemistrySelected())
            {
                Chemistry.Molecule selectedMolecule = _EditorModule.GetSelectionAsMolecule(_EditorModule.Selection);
                Chemistry.Fragment.PerceiveFragments(_EditorModule.Molecule);

                foreach (Chemistry.Molecule fragment in _EditorModule.Molecule.GetChildrenOfType(Chemistry.Fragment.OTYPE))
                {
                    if (IsInsideBBox(fragment.BBox, selectedMolecule.BBox) &&
                        GetTotalFragmentBrokenBondsOrder(selectedMolecule.MolfileString, fragment.MolfileString) > 0)
                    {
                        distinctFrag = fragment;
                        break;
                    }
                }
                if (distinctFrag != null)
                {
                    Chemistry.Fragment.PerceiveFragments(distinctFrag);
                    if (distinctFrag.GetChildrenOfType(Chemistry.Fragment.OTYPE).Count != 1)
                        distinctFrag = null;
                }
            }

            return distinctFrag;
        }

        /// <summary>
        /// RectangleF.Contains includes the edges, so an identical box counts as inside.
        /// </summary>
        private static bool IsInsideBBox(RectangleF parent, RectangleF child)
        {
            return parent.Contains(child);
        }

        private int GetTotalFragmentBrokenBondsOrder(string fragment, string parent)
        {
            int retValue = 0;
            // Both strings must be V2000 molfiles, recognised by the counts-line ending; otherwise
            // the result is 0.
            if (parent.Contains("999 V2000") && fragment.Contains("999 V2000"))
            {
                // In V2000, atom lines are 69 characters wide, so this collects the atom lines of
                // the first argument as text for exact matching.
                string[] molLinesParent = fragment.Split("\n".ToCharArray());
                List<string> molLinesFrag = new List<string>();
                foreach (string line in molLinesParent)
                {
                    if (line.Length == 69)
                        molLinesFrag.Add(line);
                    else
                        continue;
                }

                string[] molLinesSub = parent.Split("\n".ToCharArray());
                List<string> fragAtomIndexes = new List<string>();
                List<string> brokenBonds = new List<string>();
                int atomIndex = 0;
                // The loop walks the second molfile up to its first "M  " property line and
                // numbers its 69-character atom lines from 1. An atom whose line matches a
                // collected line character for character is marked as part of the fragment, so
                // coordinates and every field must be identical.
                for (int subLineCounter = 0; subLineCounter < molLinesSub.Length; subLineCounter++)
                {
                    string line = molLinesSub[subLineCounter];

                    if (line.StartsWith("M  "))
                        break;
                    else if (line.Length == 69)
                    {
                        atomIndex++;
                        if (molLinesFrag.Contains(line))
                        {
                            fragAtomIndexes.Add(atomIndex.ToString());
                        }
                    }
                    // A 21-character line is a V2000 bond line whose first two 3-column fields are
                    // atom numbers. A bond with exactly one end among the marked atoms is counted
                    // as broken.
                    if (line.Length == 21)
                    {
                        if (fragAtomIndexes.Contains(line.Substring(0, 3).Trim()) && !fragAtomIndexes.Contains(line.Substring(3, 3).Trim()))
                        {
                            brokenBonds.Add(line);
                        }
                        if (!fragAtomIndexes.Contains(line.Substring(0, 3).Trim()) && fragAtomIndexes.Contains(line.Substring(3, 3).Trim()))
                        {
                            brokenBonds.Add(line);
                        }
                    }

                }
                if (brokenBonds.Count > 0)
                {
                    foreach (string brokenbond in brokenBonds)
                    {
                        // Columns 7 to 9 hold the bond type, which is summed as an order. Example:
                        // one broken single bond (1) and one broken double bond (2) give 3.
                        retValue += Convert.ToInt16(brokenbond.Substring(6, 3).Trim());
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Any exception from the key call yields an empty string, which then compares like any
        /// other cached key.
        /// </summary>
        private static string GetNemaKey(string molfileString)
        {
            try
            {
                return Chemistry.IO.CaldaDexAPIIO.GetNEMAKey(molfileString);
            }
            catch
            {
                return string.Empty;
            }
        }


        #endregion

        #region Events Handler

        /// <summary>
        /// Event Handler when Update Content is called by renderer
        /// when mode less dialog is shown       
        /// </summary>
        private void MoleculeRendererAfterContentsUpdate(object sender, System.EventArgs e)
        {
            CALSARIXDraw_SelectionChanged();
        }

        /// <summary>
        /// Does nothing while the dialog is hidden. It uses the editor's selection if there is one,
        /// otherwise the whole molecule. The molfile is sent only when the editor has tabs and
        /// content and the molfile differs from the last one sent once lines containing skeyMS are
        /// removed from both, so changes confined to those lines are not resent.
        /// </summary>
        private void CALSARIXDraw_SelectionChanged()
        {
            try
            {
                if (_ActionDialog.Visible)
                {
                    // get the molecule on screen
                    ArrayList adlist = Editor.Selection;
                    Chemistry.Molecule molecule;
                    string skeyMS = "ACCL";
                    if (adlist.Count > 0)
                    {
                        molecule = Editor.GetSelectionAsMolecule(adlist);
                    }
                    else
                    {
                        molecule = Editor.Molecule;
                    }

                    if (Editor.HasTabs && !Editor.IsEmpty && molecule != null && !molecule.IsEmpty() && !string.IsNullOrEmpty(molecule.MolfileString))
                    {
                        if (string.IsNullOrEmpty(_LastProcessedMolString) || RemoveLinesContainingToken(_LastProcessedMolString, skeyMS) != RemoveLinesContainingToken(molecule.MolfileString, skeyMS))
                        {
                            _ActionDialog.MolFileString = _LastProcessedMolString = molecule.MolfileString;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error during selection changed event: " + ex.Message, "MS Fragmentation Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Splits on line feeds, drops every line that contains the token and rejoins with
        /// Environment.NewLine, leaving a trailing newline. The result is used only for comparison.
        /// </summary>
        private string RemoveLinesContainingToken(string value, string token)
        {
            string newText = string.Empty;
            List<string> molLinesSub = new List<string>(value.Split(new char[] { '\n' }));
            molLinesSub.RemoveAll(delegate (string str)
            {
                return str.Contains(token);
            });
            molLinesSub.ForEach(delegate (string str)
            {
                newText += str + Environment.NewLine;
            });
            return newText;
        }
        /// <summary>
        /// Adds the renderer handler only while the dialog is visible; _ActionDialog must already
        /// exist.
        /// </summary>
        public void HookEvents(EditorModule editor)
        {
            if (_ActionDialog.Visible)
            {
                editor.Renderer.AfterContentsUpdate += MoleculeRendererAfterContentsUpdate;
            }
        }

        private void CALSARIXDraw_StructureChanged(object sender, EventArgs e)
        {
            try
            {
                _EditorModule = (EditorModule)_Editor;
                _MoleculeRenderer = _EditorModule.Renderer;
                // With a non-empty drawing and a visible dialog, the whole-drawing key is compared
                // first, so undo-queue events with no structural change are ignored.
                if (!string.IsNullOrEmpty(_EditorModule.MolfileString) && _ActionDialog.Visible)
                {
                    string currentChangeMolAsNema = GetNemaKey(_EditorModule.MolfileString);
                    if (currentChangeMolAsNema != _LastChangeNema)
                    {
                        _LastChangeNema = currentChangeMolAsNema;
                        // get the molecule on screen
                        Chemistry.Molecule molecule = null;
                        // With chemistry selected, the selection is used; with nothing selected,
                        // the whole drawing is used only when it perceives as one fragment.
                        if(_EditorModule.ChemistrySelected())
                        {
                            molecule = _EditorModule.Selection.Count > 0 ? _EditorModule.GetSelectionAsMolecule(_EditorModule.Selection) : _EditorModule.Molecule;
                        }
                        else if(!_EditorModule.ChemistrySelected())
                        {
                            Chemistry.Molecule fullmolecule = _EditorModule.Molecule;
                            Chemistry.Fragment.PerceiveFragments(fullmolecule);
                            if(fullmolecule.GetChildrenOfType(Chemistry.Fragment.OTYPE).Count == 1)
                                molecule = fullmolecule;
                        }
                        if (molecule != null)
                        {
                            string newStructureMolAsNema = GetNemaKey(molecule.MolfileString);
                            // A second key check on the chosen molecule avoids resending the same
                            // structure, and IsMolecularIon is set before the molfile is assigned.
                            if (newStructureMolAsNema != _LastStructureAsNema)
                            {
                                _LastStructureAsNema = newStructureMolAsNema;
                                _ActionDialog.IsMolecularIon = true;
                                _ActionDialog.MolFileString = molecule.MolfileString;
                            }
                        }
                        else
                        {
                            // With no selection and several disconnected fragments, the whole
                            // drawing's molfile is sent without updating the structure key.
                            _ActionDialog.MolFileString = _EditorModule.MolfileString;
                        }
                    }
                }
                else
                {
                    // An empty drawing or a hidden dialog clears the dialog and every cached key,
                    // so the next visible change sends again.
                    _ActionDialog.MolFileString = string.Empty;
                    _LastStructureAsNema = string.Empty;
                    _LastSelectionAsNema = string.Empty;
                    _LastChangeNema = string.Empty;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error during structure changed event: " + ex.Message, "MS Fragmentation Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
