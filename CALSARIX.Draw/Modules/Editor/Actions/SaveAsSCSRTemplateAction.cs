/*
 * Checks whether a structure or a selected sequence unit can be saved as an SCSR template and
 * opens the save dialog in the matching mode. A right-click from a sequence chain takes the unit's
 * expanded abbreviation and replaces each polar leaving atom with a fresh H or OH leaving group.
 * If the result has a left and a right attachment point, that molecule goes to the dialog.
 * Otherwise ActionPerformed finds the main abbreviation group and fills an empty one with all
 * non-leaving atoms, using CheckForConnectedAtoms and the three list fields. It then opens the
 * dialog for an attachment, a two-point template or a left-only base template, or explains the
 * rule in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]

    #region Class SaveAsSCSRTemplateAction

    /// <summary>
    /// SaveAsSCSRTemplateAction Action Class.
    /// </summary>
    public class SaveAsSCSRTemplateAction: EditorAction, IMenuPopupListener
    {
        private SaveAsSCSRTemplateDialog _SaveAsSCSRTemplateDialog = null;
        private EditorModule _Editor = null;
        /// <summary>
        /// Per-run scratch state for excluding leaving groups: the atoms found behind leaving
        /// atoms, the leaving atoms, and each leaving atom's bond to its attachment atom. It is
        /// rebuilt whenever an empty group is filled, and read and extended by
        /// CheckForConnectedAtoms.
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
        public SaveAsSCSRTemplateAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            _Editor = editor as EditorModule;
        }
        #endregion

        #region Method: void ActionPerformed(object sender, EventArgs e)
        /// <summary>
        /// SaveAsSCSRTemplateAction is performed from dialog.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // Built fresh for each run. Its IsSavingAttachment, IsSavingBaseTemplate,
            // SelectedSequenceUnit and Molecule values are set below to steer what it saves.
            _SaveAsSCSRTemplateDialog = new SaveAsSCSRTemplateDialog(this.Editor.Integrator as System.Windows.Forms.Form, _Editor, this._Editor.SequenceEditorToolInstance);
            try
            {
                Sgroup abbrGroup = null;
                // Three entry modes keyed by the sender string: a plain right-click on a
                // selection, a right-click on a sequence chain, and anything else, which uses the
                // whole molecule.
                if (sender != null && sender.Equals("FromRightClickMenu") && _Editor.Selection.Count > 0)
                {
                    abbrGroup = _Editor.GetSelectionAsMolecule(_Editor.Selection).GetMainAbbrevOrSgroupWithNoAtoms();
                }
                else if (sender != null && sender.Equals("FromRightClickMenu_SeqChain") && _Editor.Selection.Count > 0)
                {
                    // Only the first selected object is inspected. A sequence unit is used
                    // directly; a group, atom or bond leads to it through the related sequence
                    // unit of the group, of the atom's group, or of the group holding the bond's
                    // first atom.
                    SequenceUnit subUnitObject = null;
                    if (_Editor.Selection[0] is SequenceUnit)
                    {
                        subUnitObject = (SequenceUnit)_Editor.Selection[0];
                    }
                    else if (_Editor.Selection[0] is Sgroup)
                    {
                        subUnitObject = ((Sgroup)_Editor.Selection[0]).RelatedSeqUnit;
                    }
                    else if (_Editor.Selection[0] is Atom)
                    {
                        subUnitObject = ((Atom)_Editor.Selection[0]).Sgroup.RelatedSeqUnit;
                    }
                    else if (_Editor.Selection[0] is Bond)
                    {
                        subUnitObject = ((Bond)_Editor.Selection[0]).GetAtom(0).Sgroup.RelatedSeqUnit;
                    }

                    _SaveAsSCSRTemplateDialog.SelectedSequenceUnit = subUnitObject;

                   

                    // Without a related abbreviation nothing is built here and abbrGroup stays
                    // null, so the checks below end in one of the message boxes.
                    if (subUnitObject.RelatedAbbrev != null)
                    {
                        // The edits below are made on the molecule returned by Copy, and that
                        // molecule, not the editor's, goes to the dialog.
                        Molecule move = _Editor.GetAbbrevExpandedStructure(subUnitObject.RelatedAbbrev, subUnitObject).Copy;
                        if (move != null)
                        {
                            move.PTableHolder = _Editor;
                            Sgroup msg = move.GetMainAbbrev();

                            System.Collections.ArrayList Sgroups = msg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);

                            foreach (var sg in Sgroups)
                            {
                                // Points with polarity None keep their leaving atom. Each Left or
                                // Right point has its leaving atom and bond removed from both the
                                // molecule and the point group, then rebuilt as a standard leaving
                                // group.
                                if (((AttachmentPointSgroup)sg).LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.None)
                                {
                                    Bond existingBond = ((AttachmentPointSgroup)sg).LeavingAtom.GetBondTo(((AttachmentPointSgroup)sg).AttachmentAtom);
                                    move.RemoveChild(((AttachmentPointSgroup)sg).LeavingAtom);
                                    ((AttachmentPointSgroup)sg).RemoveChild(((AttachmentPointSgroup)sg).LeavingAtom);
                                    move.RemoveChild(existingBond);
                                    existingBond.Destroy();
                                    Atom newLeavingAtom = null;
                                    // The position is computed before the new atom exists, one
                                    // standard bond length out from the attachment atom.
                                    Point3d newSprout = ((AttachmentPointSgroup)sg).AttachmentAtom.GetSproutPositionForSCSRTemplateSave(Bond.BondTypeEnum.SINGLE, this.Editor.prefs.StandardBondLength);
                                    // Left gets element 1 and Right gets element 8, matching the H
                                    // and OH labels set on the superatom below.
                                    if (((AttachmentPointSgroup)sg).LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left)
                                    {
                                        newLeavingAtom = move.AddAtom(1);
                                    }
                                    else if (((AttachmentPointSgroup)sg).LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Right)
                                    {
                                        newLeavingAtom = move.AddAtom(8);
                                    }
                                    (newLeavingAtom).Xyz.Set(newSprout);
                                    ((AttachmentPointSgroup)sg).AddChild(newLeavingAtom);
                                    
                                    Bond aNewBond = move.AddBond(((AttachmentPointSgroup)sg).AttachmentAtom, newLeavingAtom, Bond.BondTypeEnum.SINGLE);
                                    // The new atom and bond are wrapped in an expanded superatom
                                    // group of class LGRP, so the leaving group is stored as its
                                    // own labelled group in this molecule.
                                    Sgroup newSuperatom = new Sgroup();
                                    move.AddChild(newSuperatom);
                                    newSuperatom.Type = "SUP";
                                    newSuperatom.SuperatomClass = "LGRP";
                                    newSuperatom.ExpandedFlag = true;
                                    newSuperatom.AddChild(newLeavingAtom);
                                    newSuperatom.AddChild(aNewBond);
                                     newSuperatom.Text = (((AttachmentPointSgroup)sg).LeavingGroupPolarity == AttachmentPointSgroup.LeavingGroupPolarityEnum.Left) ? "H" : "OH";
                                }
                            }

                            // Only a molecule with a Left first point and a Right second point is
                            // shown. The dialog receives it through Molecule, which is cleared
                            // again after the dialog closes, and the method returns before the
                            // molecule-wide checks.
                            if (HasValidAttachmentPoints(move))
                            {
                                msg.SequenceID = 0;
                                _Editor.IsSavingSCSRTemplate = true;
                                _SaveAsSCSRTemplateDialog.Molecule = move;
                                _SaveAsSCSRTemplateDialog.ShowDialog();
                                _SaveAsSCSRTemplateDialog.Molecule = null;
                                _Editor.IsSavingSCSRTemplate = false;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Default path: the whole editor molecule supplies the group.
                    abbrGroup = _Editor.Molecule.GetMainAbbrevOrSgroupWithNoAtoms();
                }

                // A group that already holds atoms is used unchanged; only an empty one is filled
                // with the structure's atoms.
                if (abbrGroup != null && abbrGroup.AtomCount == 0)
                {
                    _LeavingGroupAtomList = new List<Atom>();
                    _LeavingAtomList = new List<Atom>();
                    _LeavingBondList = new List<Bond>();
                    // Attachment point groups are always gathered from the editor molecule, even
                    // when the group came from the selection.
                    System.Collections.ArrayList AttachmentPointSgroups = _Editor.Molecule.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                    if (AttachmentPointSgroups != null && AttachmentPointSgroups.Count > 0)
                    {
                        foreach (var attachmentPointSgroup in AttachmentPointSgroups)
                        {
                            // Each point with a leaving atom contributes that atom and its bond to
                            // the attachment atom; these bonds are the ones the neighbour search
                            // never crosses.
                            if (((AttachmentPointSgroup)attachmentPointSgroup).LeavingAtom != null)
                            {
                                _LeavingAtomList.Add(((AttachmentPointSgroup)attachmentPointSgroup).LeavingAtom);
                                Bond eachBond = ((AttachmentPointSgroup)attachmentPointSgroup).LeavingAtom.GetBondTo(((AttachmentPointSgroup)attachmentPointSgroup).AttachmentAtom); ;
                                _LeavingBondList.Add(eachBond);
                            }
                        }

                        // Adds the rest of each leaving group; merging it into the leaving list
                        // lets the next loop skip those atoms as well.
                        CheckForConnectedAtoms(_LeavingAtomList);

                        if (_LeavingGroupAtomList.Count > 0)
                        {
                            _LeavingAtomList.AddRange(_LeavingGroupAtomList);
                        }

                        // For A-B-O-C, where O is B's leaving atom and C is bonded only to O, the
                        // group receives A and B while O and C stay outside.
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
                        // With no attachment point groups, one atom flagged as an attachment point
                        // is enough to mark the save as an attachment and put every atom into the
                        // group.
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

                // Four outcomes, checked in order. An attachment or a valid left and right pair
                // opens the normal dialog. A valid left point with no second point opens it as a
                // base template. A lone unbonded atom gets the attachment-point message, and
                // anything else gets the left/right message.
                if (abbrGroup != null && (_SaveAsSCSRTemplateDialog.IsSavingAttachment || HasValidAttachmentPoints(_Editor.Molecule)))
                {
                    abbrGroup.SequenceID = 0;
                    // IsSavingSCSRTemplate is true only while the modal dialog is up.
                    _Editor.IsSavingSCSRTemplate = true;
                    _SaveAsSCSRTemplateDialog.ShowDialog();
                    _Editor.IsSavingSCSRTemplate = false;
                }
                else if (abbrGroup != null && HasValidLeftAttachmentPointOnly(_Editor.Molecule))
                {
                    // Set before ShowDialog so the dialog opens in base-template mode.
                    _SaveAsSCSRTemplateDialog.IsSavingBaseTemplate = true;
                    abbrGroup.SequenceID = 0;
                    _Editor.IsSavingSCSRTemplate = true;
                    _SaveAsSCSRTemplateDialog.ShowDialog();
                    _Editor.IsSavingSCSRTemplate = false;
                }
                else if (_Editor.Molecule != null && _Editor.Molecule.Atoms != null && _Editor.Molecule.AtomCount == 1 && _Editor.Molecule.BondCount == 0)
                {
                    System.Windows.Forms.MessageBox.Show($"The single Atom needs a attachment point." + "\n\n" + "For saving as ATTACHMENT template, atom attachment point is required.", "Invalid Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                    return;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show($"The structure needs both a left and right attachment point with the first one being left and the second being right." + "\n\n" + "For saving as BASE template, left attachment point is required.", "Invalid Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
                    return;
                }
            }
            catch
            {
                // Any exception raised in the try block, including from the sequence-chain
                // rebuild, lands here with a generic message and is not rethrown.
                System.Windows.Forms.MessageBox.Show($"An error occured while trying to get the template information, Please check the attachment points and try again.", "Invalid Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
            }
        }

        /// <summary>
        /// Recursively searches from the given atoms for the rest of their leaving groups. Every
        /// neighbour reached over a bond outside _LeavingBondList, and not already listed, is added
        /// to _LeavingGroupAtomList. A neighbour with more bonds triggers a nested call over the
        /// atoms collected so far in this call. For a leaving O bonded to B, its attachment atom,
        /// and to C, with C bonded to D, this call adds C; the nested call from C skips O and adds
        /// D.
        /// </summary>
        private void CheckForConnectedAtoms(List<Atom> leavingAtomList)
        {
            List<Atom> leavingAtomsOtherThanActualLeavingAtoms = new List<Atom>();
            foreach (var leavingAtom in leavingAtomList)
            {
                // An atom with one bond has nothing to follow beyond the leaving bond or the bond
                // it was reached by, so it is skipped.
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

                            // Neighbours already among the leaving atoms, or in the list being
                            // walked, do not start a nested call.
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
        /// True only when the main abbreviation group's first attachment group is Left and its
        /// second is Right, with at least two atoms in each. Any missing molecule, group or point
        /// returns false.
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

        /// <summary>
        /// Base-template variant: it requires a first attachment group of Left polarity with at
        /// least two atoms and no second attachment group at all. A second point, even a valid one,
        /// makes it return false.
        /// </summary>
        private bool HasValidLeftAttachmentPointOnly(Molecule mol)
        {
            if (mol == null)
                return false;

            Sgroup msg = mol.GetMainAbbrev();
            if (msg == null)
                return false;

            AttachmentPointSgroup left = msg.GetNthAttachSgroup(1);
            AttachmentPointSgroup right = msg.GetNthAttachSgroup(2);
            if (left == null || right != null)
                return false;

            if (left.LeavingGroupPolarity != AttachmentPointSgroup.LeavingGroupPolarityEnum.Left)
                return false;

            if (left.AtomCount < 2)
                return false;

            return true;
        }
        #endregion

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
            // Enabled only when the editor has a renderer and a non-empty molecule.
            MenuItem.Enabled = Editor != null && Editor.Renderer != null && !Editor.Molecule.IsEmpty();
        }

        System.Windows.Forms.ToolStripMenuItem menuItem;
    }
    #endregion
}
