/*
 * Checks whether the drawn structure can be saved as an SCSR template and, if so, opens the save
 * dialog. ActionPerformed takes the main abbreviation group from the selection or from the whole
 * molecule. When that group holds no atoms, it fills it with the molecule's atoms, leaving out
 * each attachment point's leaving atom and the atoms that CheckForConnectedAtoms finds beyond it.
 * The three list fields carry that state between the two methods and are rebuilt at the start of
 * each such run. The dialog opens only when a group was found and either the dialog is flagged as
 * saving an attachment or HasValidAttachmentPoints passes; otherwise a message box states the
 * left/right rule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    // The attribute only hides the class from designer and IntelliSense listings; it has no effect
    // at run time.
    [EditorBrowsable(EditorBrowsableState.Never)]

    #region Class MapResidueAction

    /// <summary>
    /// MapResidueAction Action Class.
    /// </summary>
    public class MapResidueAction: EditorAction, IMenuPopupListener
    {
        private SaveAsSCSRTemplateDialog _SaveAsSCSRTemplateDialog = null;
        private EditorModule _Editor = null;
        /// <summary>
        /// Scratch lists shared with CheckForConnectedAtoms: the atoms found beyond a leaving atom,
        /// the leaving atoms themselves, and the bond from each leaving atom to its attachment
        /// atom. Bonds in the last list are never followed when searching for further leaving-group
        /// atoms.
        /// </summary>
        private List<Atom> _LeavingGroupAtomList = new List<Atom>();
        private List<Atom> _LeavingAtomList = new List<Atom>();
        private List<Bond> _LeavingBondList = new List<Bond>();
        #region Constructor & Initialize Method
        /// <summary>
        /// Non Widget Class Constructor.
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public MapResidueAction(GenericEditorModule editor, Widget w): base(editor, w)
        {
            // Null when the editor passed in is not an EditorModule; ActionPerformed reads the
            // selection, the sequence tool and the saving flag through this typed reference.
            _Editor = editor as EditorModule;
        }
        #endregion

        #region Method: void ActionPerformed(object sender, EventArgs e)
        /// <summary>
        /// MapResidueAction is performed from dialog.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // A new dialog is built on each run, so flags such as IsSavingAttachment start from
            // the dialog's own defaults every time.
            _SaveAsSCSRTemplateDialog = new SaveAsSCSRTemplateDialog(this.Editor.Integrator as System.Windows.Forms.Form, _Editor, this._Editor.SequenceEditorToolInstance);

            try
            {
                Sgroup abbrGroup = null;
                // Only a call whose sender equals this exact string, with something selected,
                // narrows the search to the selection. Any other sender, or an empty selection,
                // uses the whole molecule.
                if (sender != null && sender.Equals("FromRightClickMenu") && _Editor.Selection.Count > 0)
                {
                    abbrGroup = _Editor.GetSelectionAsMolecule(_Editor.Selection).GetMainAbbrevOrSgroupWithNoAtoms();
                }
                else
                {
                    abbrGroup = _Editor.Molecule.GetMainAbbrevOrSgroupWithNoAtoms();
                }

                // A group that already holds atoms is used as it is; only an empty one is filled
                // here.
                if (abbrGroup != null && abbrGroup.AtomCount == 0)
                {
                    // Fresh lists, so leaving atoms from an earlier run cannot carry into this
                    // one.
                    _LeavingGroupAtomList = new List<Atom>();
                    _LeavingAtomList = new List<Atom>();
                    _LeavingBondList = new List<Bond>();
                    // Attachment point groups are taken from the whole editor molecule, even when
                    // the group came from the selection.
                    System.Collections.ArrayList AttachmentPointSgroups = _Editor.Molecule.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                    if (AttachmentPointSgroups != null && AttachmentPointSgroups.Count > 0)
                    {
                        foreach (var attachmentPointSgroup in AttachmentPointSgroups)
                        {
                            // Points without a leaving atom add nothing. For the rest, the leaving
                            // atom and its bond to the attachment atom are recorded as a pair.
                            if (((AttachmentPointSgroup)attachmentPointSgroup).LeavingAtom != null)
                            {
                                _LeavingAtomList.Add(((AttachmentPointSgroup)attachmentPointSgroup).LeavingAtom);
                                Bond eachBond = ((AttachmentPointSgroup)attachmentPointSgroup).LeavingAtom.GetBondTo(((AttachmentPointSgroup)attachmentPointSgroup).AttachmentAtom); ;
                                _LeavingBondList.Add(eachBond);
                            }
                        }

                        // Extends the exclusion to whole leaving groups. The atoms found are then
                        // merged into the leaving list, so the loop below skips them too.
                        CheckForConnectedAtoms(_LeavingAtomList);

                        if (_LeavingGroupAtomList.Count > 0)
                        {
                            _LeavingAtomList.AddRange(_LeavingGroupAtomList);
                        }

                        // Every atom not marked as leaving becomes a member of the group. For
                        // example, in A-B-O-C, where O is the leaving atom bonded to attachment
                        // atom B and C hangs only on O, the group receives A and B.
                        foreach (Atom atom in _Editor.Molecule.Atoms)
                        {
                            if (!_LeavingAtomList.Contains(atom))
                            {
                                abbrGroup.AddChild(atom);
                            }
                        }
                    }
                    else
                    {
                        // Without attachment point groups, the structure qualifies only through an
                        // atom flagged as an attachment point; in that case the whole molecule
                        // goes into the group.
                        foreach (Atom atom in _Editor.Molecule.Atoms)
                        {
                            if (atom.AttachmentPoint)
                            {
                                _SaveAsSCSRTemplateDialog.IsSavingAttachment = true;
                                break;
                            }
                        }

                        if (_SaveAsSCSRTemplateDialog.IsSavingAttachment)
                        {
                            foreach (Atom atom in _Editor.Molecule.Atoms)
                            {
                                abbrGroup.AddChild(atom);
                            }
                        }
                    }
                }

                if (abbrGroup == null)
                {
                    foreach (Atom atom in _Editor.Molecule.Atoms)
                    {
                        if (atom.AttachmentPoint)
                        {
                            _SaveAsSCSRTemplateDialog.IsSavingAttachment = true;
                            break;
                        }
                    }
                }

                // The flagged-attachment case skips the left/right check entirely.
                if (abbrGroup != null && (_SaveAsSCSRTemplateDialog.IsSavingAttachment || HasValidAttachmentPoints(_Editor.Molecule)))
                {
                    abbrGroup.SequenceID = 0;
                    // IsSavingSCSRTemplate is raised just before the modal dialog and lowered
                    // right after it closes, so it is true only while the dialog is open.
                    _Editor.IsSavingSCSRTemplate = true;
                    _SaveAsSCSRTemplateDialog.ShowDialog();
                    _Editor.IsSavingSCSRTemplate = false;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show($"The structure needs both a left and right attachment point with the first one being left and the second being right.", "Invalid Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                    return;
                }
            }
            catch
            {
                // Any exception inside the try block, from the group lookup to the dialog itself,
                // ends here with a generic message and is not rethrown.
                System.Windows.Forms.MessageBox.Show($"An error occured while trying to get the template information, Please check the attachment points and try again.", "Invalid Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Walks outward from the given atoms. Each neighbour reached through a bond that is not in
        /// _LeavingBondList, and is not already known as leaving, is added to
        /// _LeavingGroupAtomList; neighbours with further bonds trigger recursion. For a leaving O
        /// bonded to attachment atom B and to C, with C also bonded to D, the first pass adds C. C
        /// has two bonds, so a nested call walks from C, skips O because it is already leaving, and
        /// adds D, which has one bond and ends the search.
        /// </summary>
        private void CheckForConnectedAtoms(List<Atom> leavingAtomList)
        {
            List<Atom> leavingAtomsOtherThanActualLeavingAtoms = new List<Atom>();
            foreach (var leavingAtom in leavingAtomList)
            {
                // An atom with one bond has no bond to follow besides the one it was reached by.
                if (leavingAtom.BondCount > 1)
                {
                    foreach (Bond bond in leavingAtom.Bonds)
                    {
                        if (!_LeavingBondList.Contains(bond))
                        {
                            Atom otherAtom = bond.GetOtherAtom(leavingAtom);
                            if (!_LeavingAtomList.Contains(otherAtom) && !_LeavingGroupAtomList.Contains(otherAtom))
                            {
                                leavingAtomsOtherThanActualLeavingAtoms.Add(otherAtom);
                                _LeavingGroupAtomList.Add(otherAtom);
                            }

                            // The nested call walks every atom gathered so far in this call, not
                            // only the one just found.
                            if (!_LeavingAtomList.Contains(otherAtom) && !leavingAtomList.Contains(otherAtom) && otherAtom.BondCount > 1)
                            {
                                CheckForConnectedAtoms(leavingAtomsOtherThanActualLeavingAtoms);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes only when the molecule's main abbreviation group has a first attachment group of
        /// Left polarity and a second of Right polarity, each holding at least two atoms. A missing
        /// molecule, main group or either attachment group fails the check.
        /// </summary>
        private bool HasValidAttachmentPoints(Molecule mol)
        {
            if (mol == null)
                return false;

            Sgroup msg = mol.GetMainAbbrev();
            if (msg == null)
                return false;

            AttachmentPointSgroup left = msg.GetNthAttachSgroup(1);
            AttachmentPointSgroup right = msg.GetNthAttachSgroup(2);
            if (left == null || right == null)
                return false;

            if (left.LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.Left || right.LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
                return false;

            if (left.AtomCount < 2 || right.AtomCount < 2)
                return false;

            return true;
        }
        #endregion

        /// <summary>
        /// Menu item bound to this action; MenuPopup sets its enabled state.
        /// </summary>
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

        public void MenuPopup(object sender, EventArgs e)
        {
            // Enabled only when there is a renderer and a non-empty molecule, so the action is not
            // offered on a blank drawing.
            this.MenuItem.Enabled = this.Editor != null && this.Editor.Renderer != null && !Editor.Molecule.IsEmpty();
        }

        System.Windows.Forms.ToolStripMenuItem menuItem;
    }
    #endregion
}
