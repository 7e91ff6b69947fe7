/*
 * Supplies the editor's right-click commands for super-atom abbreviations and sequence residues:
 * expanding, contracting, removing, renaming, flipping, converting, realigning and showing or
 * hiding termini. AddMenuItemsToPopup tests each candidate menu item against the selection and the
 * object under the cursor. It stores the groups it found in pickedSgroups, scsrTemplateSgroups,
 * removeAtomSgroups and removeBondSgroups. menuItem_click later reads those fields or rebuilds
 * them from the selection, opens an undo block, and hands off to helpers such as
 * ContractOrExpandAbbrev, RemoveAbbrev and FlipSequenceAbbrevs. CheckMarks can open rename or
 * remove dialogs while groups are processed, so several commands are interactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils.Abbreviations;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Editor tool for the atom, bond and Sgroup objects listed in toolObjectTypes. The
    /// EditorBrowsable attribute hides the type from code-completion lists in other projects; it
    /// does not limit access to it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ExpandContractAbbreviationTool : EditorTool
    {
        
        #region Constants
        /// <summary>
        /// Menu names compared with DrawMenuItem.MenuName through string.Equals, which is ordinal
        /// and case-sensitive, in both AddMenuItemsToPopup and menuItem_click. Each value must
        /// match the name given to its menu item exactly. The ...ATOM and ...BOND pairs run the
        /// same command but find their groups from the atom selection or from the bond selection.
        /// </summary>
        public const string CONTRACTATOM = "contract_atom";
        public const string CONTRACTBOND = "contract_bond";
        /// <summary>
        /// EXPAND, CONTRACT and REMOVE act on picked Sgroups. Most of the ...FRAG names act on
        /// whole fragments, using the selected fragments, or every fragment of the molecule when
        /// none is selected.
        /// </summary>
        public const string EXPAND = "expand";
        public const string CONTRACT = "contract";
        public const string REMOVE = "remove";
        public const string REMOVEATOM = "remove_atom";
        public const string REMOVEBOND = "remove_bond";
        public const string REMOVEFRAG = "remove_frag";
        public const string CONTRACTFRAG = "contract_frag";
        public const string EXPANDFRAG = "expand_frag";
        /// <summary>
        /// Renames one contracted group. For a sequence residue, the related sequence unit's name
        /// is changed to the same text.
        /// </summary>
        public const string EDITNAME = "edit_name";
        /// <summary>
        /// Offered only when exactly one expanded sequence residue lies under the picked atoms or
        /// bonds. The click flips the groups that pickedSgroups holds after the menu build.
        /// </summary>
        public const string FLIPSEQUENCEATOM = "flip_sequence_atom";
        public const string FLIPSEQUENCEBOND = "flip_sequence_bond";
        /// <summary>
        /// Switch amino acid labels between one-letter and three-letter form on the selected
        /// groups. The ...FRAG forms do the same for every contracted group in the chosen
        /// fragments.
        /// </summary>
        public const string CONVERTONE = "convert_one";
        public const string CONVERTTHREE = "convert_three";
        public const string CONVERTONEFRAG = "convert_one_frag";
        public const string CONVERTTHREEFRAG = "convert_three_frag";
        /// <summary>
        /// Change only renderer preferences for terminal groups, not the molecule.
        /// </summary>
        public const string DISPLAYTERMINI = "display_termini";
        public const string HIDETERMINI = "hide_termini";
        /// <summary>
        /// Reverses sequence direction in each chosen fragment through
        /// Sgroup.ChangeSequenceDirection.
        /// </summary>
        public const string CONVERTDIRFRAG = "convert_direction_frag";
        /// <summary>
        /// Sense/antisense conversion passes the chosen fragments to
        /// Sgroup.SenseAntisenseSequenceConversion. The two make-opposite names call
        /// MakeOppositeSenseSequence instead, which converts a copy and attaches it to the cursor.
        /// </summary>
        public const string CONVERTSENSEFRAG = "convert_sense_antisense_frag";
        public const string MAKEOPPOSITESENSEFRAG = "make_opposite_sense_frag";
        public const string MAKEOPPOSITESENSESGRP = "make_opposite_sense_sgrp";
        
        /// <summary>
        /// Alternates residue side-chain orientation through SideChainDisplay.
        /// </summary>
        public const string SIDECHAINORIENTATION = "sidechains_orientation";
        
        /// <summary>
        /// Offered when an expanded sequence residue is among pickedSgroups. menuItem_click has no
        /// branch for this name, so a click runs only the shared ending: EndUndoBlock, refresh and
        /// hiding the formatting toolbar.
        /// </summary>
        public const string FLIPSEQUENCE = "flip_sequence";        
        /// <summary>
        /// Process-wide switch that is read and written only by DisplayRemoveWarning. Once it
        /// becomes false, nothing in this class sets it back to true.
        /// </summary>
        static bool bWarnRemoveAbbreviation = true;
        /// <summary>
        /// Realigns sequence fragments using the wrap and block sizes from the editor preferences.
        /// </summary>
        public const string ALIGNFRAG = "align_frag";
        /// <summary>
        /// Saves the picked residue as a template through SaveAsSCSRTemplateAction, with a separate
        /// action argument when its sequence is a chain.
        /// </summary>
        public const string SAVEAS_SCSRTEMPLATE = "saveas_scsrtemplate";
        /// <summary>
        /// Looks for library residues whose structure matches the picked one and offers them in
        /// MapResidueDialog.
        /// </summary>
        public const string MAPRESIDUE = "mapresidue";
        /// <summary>
        /// Restores leaving groups on the empty attachment points of the selected groups.
        /// </summary>
        public const string SPROUTLG = "sprout_LG";

        /// <summary>
        /// Returned by HandledObjectTypes as the object kinds this tool handles.
        /// </summary>
        internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] { 
            Atom.OTYPE, 
            Bond.OTYPE, 
            Sgroup.OTYPE };
        static char[] _splitNamesOn = new char[] { ':' };
        /// <summary>
        /// Shown with OK and Cancel in CheckMarks when a group keeps its old name while
        /// workingWithDuplicate is set. Cancel reopens the rename dialog.
        /// </summary>
        internal static string _sequenceRenameWarning = "You should not use a modified Sequence Abbreviation to an already used name\nunless you are sure that it is chemically identical, otherwise this could cause\nperception problems on registration or save/load cycle." +
            "\n\nAre you certain that this is chemically identical?\nOK to confirm, Cancel to choose alternate name\n";
        /// <summary>
        /// Shown in CheckMarks whenever the typed name matches a standard abbreviation of the
        /// group's class. The rename dialog then reopens.
        /// </summary>
        internal static string _sequenceNamingDuplication = "You may not use a modified Sequence Abbreviation to an already used name," +
            "\nthis would cause perception problems on registration or save/load cycle";
        #endregion

        #region Variables
        protected const string TAG_STRING = "FixSequence:";
        /// <summary>
        /// Flags for special atom and bond features. SetSpecialCharacteristics only ever sets them
        /// to true, so one instance holds the union over every object it was passed.
        /// </summary>
        internal class CheckSpecialCharacteristics
        {
            public bool hasBondStereo = false;
            public bool hasAtomCharge = false;
            public bool hasAtomValence = false;
            public bool hasAtomRadical = false;
            public bool hasAtomMassDifference = false;
            public bool hasAtomAtomMappingNumber = false;
            public bool hasLinknodeSgroup = false;
            public bool hasMultiSgroup = false;
            public bool hasDataSgroup = false;
            public bool hasInvalidAttachement = false;
        }
        /// <summary>
        /// Read at click time by the contract, flip and map-residue commands without being
        /// recomputed. Its contents therefore depend on which menu branches last replaced it.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList pickedSgroups;

        // Groups found for particular menu items when the menu was built.
        private ArrayList scsrTemplateSgroups;
        /// <summary>
        /// Kept so that REMOVEATOM and REMOVEBOND act on the groups found for their own menu test,
        /// even if a later branch replaced pickedSgroups. They are also set when the CONTRACTATOM
        /// or CONTRACTBOND test passes.
        /// </summary>
        private ArrayList removeAtomSgroups;
        private ArrayList removeBondSgroups;

        /// <summary>
        /// Dot width saved by the highlight helpers while they force a thin 0.1 width. It is
        /// restored when highlighting is turned off.
        /// </summary>
        private double atomhighlightdotwidth = 0;

        /// <summary>
        /// The static cutoff for when a sgroup rotation is considered radical.
        /// </summary>
        protected const int ROTATE_RESTRICTION = 85;

        /// <summary>
        /// Filled from Editor.TemplateStore on the first FindTemplate call and reused after that.
        /// </summary>
        private TemplateStore templateStore;

        #endregion

        #region Methods and Properties
        /// <summary>
        /// Passes the editor and widget to EditorTool. No state of this class is set up here.
        /// </summary>
        public ExpandContractAbbreviationTool(GenericEditorModule editor, Widget w) 
            : base(editor, w)
        {
        }
        /// <summary>
        /// The tool's object kinds: atoms, bonds and Sgroups.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }

        /// <summary>
        /// Builds the context menu. Each menu item is kept only if it applies to the picked
        /// objects, and for many items pickedSgroups is recomputed from the selection. Groups
        /// inside a reagent fragment get no items at all.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            // A null item list means no popup is built and DisplayMenuItems is not called.
            if (currentMenuItems != null)
            {
                ClearActiveMenuItems();
                // The selection hash is keyed by object type, and a missing entry reads as null.
                ArrayList sgList = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                // pickedSgroups is shared state. Several branches below replace it with the
                // innermost groups of the atom or bond selection, so later items in the loop see
                // the most recently computed list.
                pickedSgroups = GetSuperSgroupParents(sgList);
                // The reagent test applies only when exactly one group is picked. With none or
                // several, the loop below runs without it.
                if (pickedSgroups != null && pickedSgroups.Count == 1)
                {
                    Sgroup sg = pickedSgroups[0] as Sgroup;
                    if (sg != null)
                    {
                        //if sgroup related to reagent
                        Fragment frag = sg.GetParent(Fragment.OTYPE) as Fragment;
                        if (frag != null)
                        {
                            if (frag.IsReagent)
                            {
                                // Returning here also skips DisplayMenuItems, so this tool shows
                                // none of its items for a reagent group.
                                return;
                            }
                        }
                    }
                }
                
                for (int i = 0; i < currentMenuItems.Count; i++)
                {
                    Component item = (Component)currentMenuItems[i];
                    // Components that are not DrawMenuItem keep an empty name, match no branch,
                    // and are never added.
                    string item_menuname = String.Empty;
                    if (item is DrawMenuItem)
                    {
                        item_menuname = ((DrawMenuItem)item).MenuName;
                    }
                    // CONTRACTATOM and REMOVEATOM share one test. They differ only in that
                    // REMOVEATOM passes over sequence residues. The bond pair below repeats the
                    // same shape.
                    if (item_menuname.Equals(ExpandContractAbbreviationTool.CONTRACTATOM) || item_menuname.Equals(ExpandContractAbbreviationTool.REMOVEATOM))
                    {
                        Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
                        ArrayList atomSelection = (ArrayList)selectedObjectsHash[Atom.OTYPE];
                        // With nothing selected and no child object under the cursor, every atom
                        // in the molecule counts as picked.
                        if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.AtomCount > 0)
                        {
                            atomSelection = molecule.Atoms;
                        }
                        if (atomSelection != null)
                        {
                            pickedSgroups = GetSuperSgroupParentsWithLeastChildren(atomSelection);

                            // A null selection leaves pickedSgroups unchanged, but
                            // GetSuperSgroupParentsWithLeastChildren never returns null, so Count
                            // here is safe.
                            if (pickedSgroups.Count > 0)
                            {
                                // isValid becomes true at the first expanded group that passes the
                                // leaving-group and sequence tests, and contracted groups are
                                // ignored. For example, [contracted A, expanded B] is valid
                                // through B.
                                bool isValid = false;
                                for (int pi = 0, n = pickedSgroups.Count; pi < n; pi++)
                                {
                                    // if sgroup is an uncontracted expansion of an abbreviation, then don't show the contract menu option
                                    Sgroup sgroup = (Sgroup)pickedSgroups[pi];
                                    if (sgroup.ExpandedFlag)
                                    {
                                        // A leaving group qualifies only with exactly one atom and
                                        // no change mark.
                                        if (sgroup.Type == "SUP" && sgroup.SuperatomClass.Equals("LGRP"))
                                        {
                                            if (sgroup.AtomCount != 1 || sgroup.HasChangedMark() != 0)
                                            {
                                                continue;
                                            }
                                        }
                                        if (sgroup.IsSequenceAbbreviation() && item_menuname.Equals(ExpandContractAbbreviationTool.REMOVEATOM))
                                        {
                                            continue;   // For sequence abbrev we need to ignore REMOVEATOM event.
                                        }
                                        isValid = true;
                                        break;
                                    }
                                }
                                if (isValid)
                                {
                                    AddToActiveMenuItems(item, Atom.OTYPE);
                                    // The list reference is kept, so replacing pickedSgroups later
                                    // does not change it. It is stored when the CONTRACTATOM item
                                    // passes as well as for REMOVEATOM.
                                    removeAtomSgroups = pickedSgroups;
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.CONTRACTBOND) || item_menuname.Equals(ExpandContractAbbreviationTool.REMOVEBOND))
                    {
                        // Bond form of the branch above. The groups come from each bond's first
                        // atom, leaving out groups that already own the bond.
                        Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
                        ArrayList bondSelection = (ArrayList)selectedObjectsHash[Bond.OTYPE];
                        if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.BondCount > 0)
                        {
                            bondSelection = molecule.Bonds;
                        }
                        if (bondSelection != null)
                        {
                            pickedSgroups = GetSuperSgroupParentsWithLeastChildren(bondSelection);

                            if (pickedSgroups.Count > 0)
                            {
                                bool isValid = false;
                                for (int pi = 0, n = pickedSgroups.Count; pi < n; pi++)
                                {
                                    // if the parent is an uncontracted expansion of an abbreviation the don't show the contract menu option
                                    Sgroup sgroup = (Sgroup)pickedSgroups[pi];
                                    if (sgroup.ExpandedFlag)
                                    {
                                        if (sgroup.Type == "SUP" && sgroup.SuperatomClass.Equals("LGRP"))
                                        {
                                            if (sgroup.AtomCount != 1 || sgroup.HasChangedMark() != 0)
                                            {
                                                continue;
                                            }
                                        }
                                        if (sgroup.IsSequenceAbbreviation() && item_menuname.Equals(ExpandContractAbbreviationTool.REMOVEBOND))
                                        {
                                            continue;   // For sequence abbrev we need to ignore REMOVEBOND event.
                                        }
                                        isValid = true;
                                        break;
                                    }
                                }
                                if (isValid)
                                {
                                    AddToActiveMenuItems(item, Bond.OTYPE);
                                    // Kept for the REMOVEBOND click, which filters out sequence
                                    // residues again before removing.
                                    removeBondSgroups = pickedSgroups;
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.FLIPSEQUENCEATOM))
                    {
                        // Atom form of the flip test. pickedSgroups is replaced here even when the
                        // item ends up not added.
                        Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
                        ArrayList atomSelection = (ArrayList)selectedObjectsHash[Atom.OTYPE];
                        if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.AtomCount > 0)
                        {
                            atomSelection = molecule.Atoms;
                        }
                        if (atomSelection != null)
                        {
                            pickedSgroups = GetSuperSgroupParentsWithLeastChildren(atomSelection);

                            if (pickedSgroups.Count > 0)
                            {
                                bool isValid = false;
                                // flipCount counts the expanded sequence residues, and isValid is
                                // true exactly when flipCount is at least 1, so the test below
                                // comes down to flipCount == 1. For example, two expanded residues
                                // give 2, and no item is added.
                                int flipCount = 0;

                                for (int pi = 0, n = pickedSgroups.Count; pi < n; pi++)
                                {
                                    Sgroup sgroup = (Sgroup)pickedSgroups[pi];
                                    if (sgroup.ExpandedFlag && sgroup.IsSequenceAbbreviation())
                                    {
                                        isValid = true;
                                        flipCount++;
                                    }
                                }
                                // Flip is offered only when exactly one expanded sequence residue
                                // is among the picked groups.
                                if (isValid && flipCount == 1)
                                {
                                    AddToActiveMenuItems(item, Atom.OTYPE);
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.FLIPSEQUENCEBOND))
                    {
                        // Bond form of the flip test, with the same count rule.
                        Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
                        ArrayList bondSelection = (ArrayList)selectedObjectsHash[Bond.OTYPE];
                        if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.BondCount > 0)
                        {
                            bondSelection = molecule.Bonds;
                        }
                        if (bondSelection != null)
                        {
                            pickedSgroups = GetSuperSgroupParentsWithLeastChildren(bondSelection);

                            if (pickedSgroups.Count > 0)
                            {
                                int flipCount = 0;
                                bool isValid = false;
                                for (int pi = 0, n = pickedSgroups.Count; pi < n; pi++)
                                {
                                    Sgroup sgroup = (Sgroup)pickedSgroups[pi];
                                    if (sgroup.ExpandedFlag && sgroup.IsSequenceAbbreviation())
                                    {
                                        isValid = true;
                                        flipCount++;
                                    }
                                }
                                if (isValid && flipCount == 1)
                                {
                                    AddToActiveMenuItems(item, Bond.OTYPE);
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.EXPAND) ||
                        item_menuname.Equals(ExpandContractAbbreviationTool.REMOVE))
                    {
                        // Group-level items apply to a picked group, or to an empty cursor with no
                        // fragment selected.
                        if ((childObject is Sgroup || (childObject == null && selectedObjectsHash[Fragment.OTYPE] == null)))
                        {
                            if (pickedSgroups != null)
                            {
                                foreach (Sgroup sg in pickedSgroups)
                                {
                                    // REMOVE is never offered for sequence residues. EXPAND is
                                    // offered when any picked group is contracted.
                                    if ((sg.IsSequenceAbbreviation() && item_menuname.Equals(ExpandContractAbbreviationTool.REMOVE)))
                                        continue;   // For sequence abbrev we need to ignore REMOVE event.
                                    if (!sg.ExpandedFlag)
                                    {
                                        AddToActiveMenuItems(item, Sgroup.OTYPE);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.SAVEAS_SCSRTEMPLATE))
                    {
                        // These sequence commands need the flat view, or the sequence-view
                        // preference turned off.
                        if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                          !this.Editor.Renderer.prefs.ShowSequenceView)
                        {
                            // leavingGroupExist blocks only the group-command path.
                            // HasAnyExpandedAtom and HasAnyExpandedBond run their own
                            // loose-leaving-atom scan.
                            bool leavingGroupExist = false;
                            bool scsrTemplateAdded = false;
                            if (pickedSgroups != null && pickedSgroups.Count == 1)
                            {
                                // The as-casts rely on the single entry being an Sgroup. The
                                // lookup helpers that fill pickedSgroups add only Sgroups.
                                SequenceUnit su = (pickedSgroups[0] as Sgroup).RelatedSeqUnit;
                                ArrayList attachmentPointsSgs = (pickedSgroups[0] as Sgroup).GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                                if (attachmentPointsSgs != null)
                                {
                                    foreach (AttachmentPointSgroup aps in attachmentPointsSgs)
                                    {
                                        Atom leavingAtom = aps.LeavingAtom;
                                        // A leaving atom that belongs neither to a sequence nor to
                                        // a leaving-group Sgroup blocks the template item.
                                        if ((leavingAtom != null) && (leavingAtom.GetSequenceParent() == null) && (leavingAtom.GetLeavingSgroupParent() == null))
                                            leavingGroupExist = true;
                                    }
                                }                               
                                                              
                                // A modified residue with no such leaving atom adds the item as a
                                // group command. Otherwise the expanded-atom check, and then the
                                // expanded-bond check, can add it as an atom or bond command.
                                if(!leavingGroupExist && (pickedSgroups != null && pickedSgroups.Count == 1) && (su != null) && (pickedSgroups[0] as Sgroup).IsSequenceAbbreviation() && su.IsModified)
                                {
                                    AddToActiveMenuItems(item, Sgroup.OTYPE);
                                    scsrTemplateAdded = true;
                                }

                                // HasAnyExpandedAtom and HasAnyExpandedBond also overwrite
                                // pickedSgroups.
                                if (!scsrTemplateAdded && HasAnyExpandedAtom(canvas))
                                {
                                    AddToActiveMenuItems(item, Atom.OTYPE);
                                    scsrTemplateAdded = true;
                                }

                                if (!scsrTemplateAdded && HasAnyExpandedBond(canvas))
                                {
                                    AddToActiveMenuItems(item, Bond.OTYPE);
                                    scsrTemplateAdded = true;
                                }
                                if (scsrTemplateAdded)
                                {
                                    // Stored only when the item was added. Otherwise the list from
                                    // an earlier popup stays in place.
                                    scsrTemplateSgroups = pickedSgroups;
                                }
                                
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.MAPRESIDUE))
                    {
                        // Same view gate as SAVEAS_SCSRTEMPLATE, but the group path has no
                        // loose-leaving-atom test, and every path adds the item as an Sgroup
                        // command.
                        if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                          !this.Editor.Renderer.prefs.ShowSequenceView)
                        {
                            bool mapResidueAdded = false;
                            if (pickedSgroups != null && pickedSgroups.Count == 1)
                            {
                                SequenceUnit su = (pickedSgroups[0] as Sgroup).RelatedSeqUnit;

                                if ((pickedSgroups != null && pickedSgroups.Count == 1) && (su != null) && (pickedSgroups[0] as Sgroup).IsSequenceAbbreviation() && su.IsModified)
                                {
                                    AddToActiveMenuItems(item, Sgroup.OTYPE);
                                    mapResidueAdded = true;
                                }

                                // When this check runs, it replaces pickedSgroups, which the
                                // MAPRESIDUE click reads at index 0.
                                if (!mapResidueAdded && HasAnyExpandedAtom(canvas))
                                {
                                    AddToActiveMenuItems(item, Sgroup.OTYPE);
                                    mapResidueAdded = true;
                                }

                                if (!mapResidueAdded && HasAnyExpandedBond(canvas))
                                {
                                    AddToActiveMenuItems(item, Sgroup.OTYPE);
                                    mapResidueAdded = true;
                                }                                
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.MAKEOPPOSITESENSESGRP))
                    {
                        // Offered when a contracted group of class DNA or RNA is picked. The first
                        // one found ends the scan.
                        if ((childObject is Sgroup || (childObject == null && selectedObjectsHash[Fragment.OTYPE] == null)))
                        {
                            if (pickedSgroups != null)
                            {
                                foreach (Sgroup sg in pickedSgroups)
                                {                                    
                                    if (!sg.ExpandedFlag)
                                    {
                                        if (sg.SuperatomClass.Equals("DNA") || 
                                            sg.SuperatomClass.Equals("RNA"))
                                        {
                                            AddToActiveMenuItems(item, Sgroup.OTYPE);
                                            break;
                                        }                                                                                  
                                    }
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.EDITNAME))
                    {
                        // Needs exactly one picked group, which must be contracted. A sequence
                        // residue also needs its modified flag, so an unmodified residue cannot be
                        // renamed here.
                        if ((childObject is Sgroup || (childObject == null && selectedObjectsHash[Fragment.OTYPE] == null)) &&
                            (pickedSgroups != null && pickedSgroups.Count == 1))
                        {
                            if (!(pickedSgroups[0] as Sgroup).ExpandedFlag &&
                                (!(pickedSgroups[0] as Sgroup).IsSequenceAbbreviation() ||
                                (pickedSgroups[0] as Sgroup).IsSequenceModified))
                            {
                                AddToActiveMenuItems(item, Sgroup.OTYPE);
                                    
                            }                                  
                        }                        
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.CONTRACT))
                    {
                        // The first expanded group decides. A sequence residue while the sequence
                        // view is showing is passed over and the next one is tried. Otherwise the
                        // item is added and the scan ends. Contracted groups are passed over.
                        if ((childObject is Sgroup || (childObject == null && selectedObjectsHash[Fragment.OTYPE] == null)))
                        {
                            if (pickedSgroups != null)
                            {
                                foreach (Sgroup sg in pickedSgroups)
                                {
                                    if (sg.ExpandedFlag)
                                    {
                                        if (sg.IsSequenceAbbreviation())
                                        {
                                            // Sequence residues cannot be contracted from here
                                            // while the sequence view is showing.
                                            if (this.Editor.Molecule.SequenceView != Molecule.SequenceViewEnum.StructureView &&
                                                this.Editor.Renderer.prefs.ShowSequenceView)
                                            {
                                                continue;
                                            }
                                            AddToActiveMenuItems(item, Sgroup.OTYPE);
                                        }
                                        else
                                        {
                                            AddToActiveMenuItems(item, Sgroup.OTYPE);
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.CONTRACTFRAG) ||
                             item_menuname.Equals(ExpandContractAbbreviationTool.EXPANDFRAG) ||
                             item_menuname.Equals(ExpandContractAbbreviationTool.REMOVEFRAG))
                    {                      
                        // Fragment remove needs a super-atom in a fragment without a sequence.
                        // Expand and contract follow the same rule when no view is set and the
                        // preference shows sequences, and otherwise need any super-atom.
                        if ((item_menuname.Equals(ExpandContractAbbreviationTool.REMOVEFRAG)))
                        {
                            if (FragHasNonSequenceAbbreviation())
                            {
                                AddMenuItemFrag(item, item_menuname);
                            }
                        }                        
                        else if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.None &&
                            this.Editor.Renderer.prefs.ShowSequenceView)
                        {
                            if (FragHasNonSequenceAbbreviation())
                            {
                                AddMenuItemFrag(item, item_menuname);
                            }
                        }
                        else if (FragHasAnyAbbreviation())
                        {
                            AddMenuItemFrag(item, item_menuname);
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTONE) ||
                             item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTTHREE))
                    {
                        // Only class "AA" groups are tested here. The item offered is the opposite
                        // of the group's current style: a three-letter group offers CONVERTONE,
                        // and a one-letter group offers CONVERTTHREE.
                        if ((childObject is Sgroup || (childObject == null && selectedObjectsHash[Fragment.OTYPE] == null)))
                        {
                            if (pickedSgroups != null)
                            {
                                foreach (Sgroup sg in pickedSgroups)
                                {
                                    if (sg.SuperatomClass.Equals("AA"))
                                    {
                                        if ((sg.ThreeLetterDisplay && item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTONE)) ||
                                            (!sg.ThreeLetterDisplay && item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTTHREE)))
                                        {
                                            AddToActiveMenuItems(item, Sgroup.OTYPE);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTONEFRAG) ||
                             item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTTHREEFRAG))
                    {
                        // Fragment-wide one/three-letter conversion needs the structure view, or
                        // the sequence-view preference turned off. AddMenuItemConvertFrag makes
                        // the rest of the decision.
                        if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                            !this.Editor.Renderer.prefs.ShowSequenceView)
                        {
                            AddMenuItemConvertFrag(canvas, item, item_menuname);
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTDIRFRAG))
                    {                          
                        // Direction change has no view gate. AddMenuItemConvertFrag adds it when a
                        // considered fragment has a sequence.
                        AddMenuItemConvertFrag(canvas, item, item_menuname);                            
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.CONVERTSENSEFRAG) ||
                               item_menuname.Equals(ExpandContractAbbreviationTool.MAKEOPPOSITESENSEFRAG))
                    {
                        // A DNA or RNA group among pickedSgroups, expanded or not, hands the
                        // decision to AddMenuItemConvertFrag. The scan stops at the first such
                        // group.
                        if (pickedSgroups != null)
                        {
                            foreach (Sgroup sg in pickedSgroups)
                            {
                                if (sg.SuperatomClass.Equals("DNA") || 
                                    sg.SuperatomClass.Equals("RNA"))
                                {
                                    AddMenuItemConvertFrag(canvas, item, item_menuname);
                                    break;
                                }
                            }
                        }                      
                    }
                    else if(item_menuname.Equals(ExpandContractAbbreviationTool.SPROUTLG))
                    {
                        // Needs the structure view (or the preference off), and either a group
                        // under the cursor or an empty cursor with no fragment selection.
                        if ((this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                           !this.Editor.Renderer.prefs.ShowSequenceView) && 
                            (childObject is Sgroup || (childObject == null && selectedObjectsHash[Fragment.OTYPE] == null)))
                        {
                            if (pickedSgroups != null)
                            {
                                foreach (Sgroup sg in pickedSgroups)
                                {
                                    // Sprouting is offered for a standard, non-leaving
                                    // abbreviation that still has empty attachment points.
                                    if (!sg.SuperatomClass.Equals("LGRP") && Sgroup.StandardAbbreviations != null)
                                    {
                                        // Both the display-name lookup and the one-letter lookup
                                        // are tried, so a label in either style counts as
                                        // standard.
                                        if (Sgroup.GetAbbreviationWithDisplayName(sg.Text, sg.SuperatomClass, true, sg.Molecule) != null ||
                                            Sgroup.GetAbbreviationWithOneLetterDisplayName(sg.Text, sg.SuperatomClass, true, sg.Molecule) != null)
                                        {
                                            // A non-null result is required. The SPROUTLG click
                                            // iterates the result of the same call.
                                            if(sg.GetEmptyAttachmentGroups() != null)
                                            {
                                                AddToActiveMenuItems(item, Sgroup.OTYPE);
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.DISPLAYTERMINI))
                    {
                        // Offered only with no object under the cursor.
                        if ((this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                            !this.Editor.Renderer.prefs.ShowSequenceView) && (childObject == null))
                        {
                            Molecule mol = this.Editor.Molecule;
                            // The local flag being true means termini are currently hidden
                            // locally, so "display" is offered. HIDETERMINI is its mirror.
                            if (mol != null && mol.HasSequence() && this.Editor.Renderer.Preferences.DisplayTerminalGroupLocal)
                            {
                                AddToActiveMenuItems(item, Node.OTYPE);
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.HIDETERMINI))
                    {
                        // HasSequence is tested both here and inside, so a molecule without a
                        // sequence never shows HIDETERMINI.
                        if ((this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                            !this.Editor.Renderer.prefs.ShowSequenceView) && (childObject == null && this.Editor.Molecule.HasSequence()))
                        {
                            Molecule mol = this.Editor.Molecule;
                            if (mol != null && mol.HasSequence() && !this.Editor.Renderer.Preferences.DisplayTerminalGroupLocal)
                            {
                                AddToActiveMenuItems(item, Node.OTYPE);
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.SIDECHAINORIENTATION))
                    {
                        if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                          !this.Editor.Renderer.prefs.ShowSequenceView)
                        {
                            // Only the selected fragments are scanned. With no fragment selection,
                            // the item is not offered.
                            var framentSelection = selectedObjectsHash[Fragment.OTYPE];
                            if (framentSelection != null)
                            {
                                for (int fi = 0, n = ((ArrayList)framentSelection).Count; fi < n; fi++)
                                {
                                    var frag1 = (Fragment)((ArrayList)framentSelection)[fi];
                                    if (frag1 != null)
                                    {
                                        var sgs = frag1.GetChildrenOfType(Sgroup.OTYPE);
                                        if (sgs != null)
                                        {
                                            // The first expanded sequence residue in a fragment
                                            // adds the item. The break leaves only this fragment's
                                            // loop, so the remaining fragments are still scanned.
                                            foreach (Sgroup sg in sgs)
                                            {
                                                if (sg.ExpandedFlag)
                                                {
                                                    if (sg.IsSequenceAbbreviation())
                                                    {
                                                        if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                                                            !this.Editor.Renderer.prefs.ShowSequenceView)
                                                        {
                                                            AddToActiveMenuItems(item, Sgroup.OTYPE);
                                                            break;
                                                        }
                                                    }                                                    
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.FLIPSEQUENCE))
                    {
                        if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                          !this.Editor.Renderer.prefs.ShowSequenceView)
                        {
                            // pickedSgroups is iterated without a null check here, unlike in the
                            // other branches.
                            foreach (Sgroup sg in pickedSgroups)
                            {
                                if (sg.ExpandedFlag)
                                {
                                    if (sg.IsSequenceAbbreviation())
                                    {
                                        if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.StructureView ||
                                            !this.Editor.Renderer.prefs.ShowSequenceView)
                                        {
                                            AddToActiveMenuItems(item, Sgroup.OTYPE);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (item_menuname.Equals(ExpandContractAbbreviationTool.ALIGNFRAG))
                    {
                        // FragHasAllAbbrExpanded only checks that a known super-atom exists.
                        // AddMenuItemFrag then requires one that is expanded and has atoms.
                        if (FragHasAllAbbrExpanded())
                        {
                            AddMenuItemFrag(item, item_menuname);
                        }
                    }
                }
                // Menu position comes from the mouse event when there is one, otherwise from the
                // origin.
                if (ev is MouseEventArgs)
                {
                    DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
                }
                else
                {
                    DisplayMenuItems(0, 0, false);
                }
            }
        }

        /// <summary>
        /// True when a fragment without a sequence holds a super-atom. The selected fragments are
        /// used, or all fragments when none are selected.
        /// </summary>
        private bool FragHasNonSequenceAbbreviation()
        {
            bool isValid = false;
            ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
            if (fragSelection == null)
            {
                fragSelection = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
            }
            if (fragSelection != null)
            {
                foreach (Fragment f in fragSelection)
                {
                    // Fragments with a sequence are skipped outright. The break leaves only the
                    // group loop, but isValid stays true for the rest of the scan.
                    if ((f.HasSequence() == false) && (f.Sgroups != null))
                    {
                        foreach (Sgroup sgroup in f.Sgroups)
                        {
                            if (sgroup.Type == "SUP")
                            {
                                isValid = true;
                                break;
                            }
                        }
                    }
                }
              
            }
            return isValid;
        }
        /// <summary>
        /// True when any fragment holds a super-atom whose display name resolves to a known
        /// abbreviation. The lookup tries the group's own class first, then the "HELM-AA" class.
        /// </summary>
        private bool FragHasAllAbbrExpanded()
        {
            bool isValid = false;
            ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
            if (fragSelection == null)
            {
                fragSelection = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
            }
            if (fragSelection != null)
            {
                foreach (Fragment frag in fragSelection)
                {
                    if (frag.Sgroups != null)
                    {
                        foreach (Sgroup sgroup in frag.Sgroups)
                        {
                            // The group's class is mapped through GetOriginalSuperAtomClassName
                            // before the lookup, and the editor's molecule is passed along for the
                            // search.
                            Abbreviation abb = Sgroup.GetAbbreviationWithDisplayName(sgroup.DisplayName,
                                        Sgroup.GetOriginalSuperAtomClassName(sgroup.SuperatomClass), true, this.Editor.Molecule);
                            if (abb == null)
                            {
                                abb = Sgroup.GetAbbreviationWithDisplayName(sgroup.DisplayName,
                                        "HELM-AA", true, this.Editor.Molecule);
                            }
                            // A match counts only for a "SUP" group, although the lookup runs for
                            // groups of every type.
                            if ((abb != null) && (sgroup.Type == "SUP"))
                            {
                                isValid = true;
                                break;
                            }
                        }
                    }

                }
            }
            return isValid;
        }

        /// <summary>
        /// True when any considered fragment holds a super-atom of any kind.
        /// </summary>
        private bool FragHasAnyAbbreviation()
        {
            bool isValid = false;
            ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
            if (fragSelection == null)
            {
                fragSelection = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
            }
            if (fragSelection != null)
            {
                foreach (Fragment f in fragSelection)
                {
                    // Unlike FragHasNonSequenceAbbreviation, fragments with a sequence are
                    // included, so sequence residues also count.
                    if (f.Sgroups != null)
                    {
                        foreach (Sgroup sgroup in f.Sgroups)
                        {
                            if (sgroup.Type == "SUP")
                            {
                                isValid = true;
                                break;
                            }
                        }
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Adds a fragment command when the fragment under the cursor holds a suitable super-atom.
        /// For a fragment group, the groups of its member fragments are included. Without a cursor
        /// object, the selected fragments are used, or every fragment when nothing is selected.
        /// </summary>
        private void AddMenuItemFrag(Component item, string command)
        {
            // A Fragment or FragmentGroup under the cursor takes precedence over any selection.
            if (childObject is Fragment || childObject is FragmentGroup)
            {
                // Direct Sgroup children of the cursor object. For a fragment group, the groups of
                // its member fragments are appended below, creating the list if it was null.
                ArrayList sgSelection = childObject.GetChildrenOfType(Sgroup.OTYPE);
                if (childObject is FragmentGroup)
                {
                    ArrayList fragSelection = childObject.GetChildrenOfType(Fragment.OTYPE);
                    if (fragSelection != null)
                    {
                        foreach (Fragment f in fragSelection)
                        {
                            ArrayList sgs = f.GetChildrenOfType(Sgroup.OTYPE);
                            if (sgs != null)
                            {
                                if (sgSelection == null)
                                {
                                    sgSelection = new ArrayList();
                                }
                                sgSelection.AddRange(sgs);
                            }
                        }
                    }
                }
                if (sgSelection != null)
                {
                    for (int i = 0, n = sgSelection.Count; i < n; i++)
                    {
                        Sgroup sg = (Sgroup)sgSelection[i];
                        string type = sg.GetStringProperty(Sgroup.TYPE);
                        // Only super-atoms are tested. CONTRACTFRAG and ALIGNFRAG need an expanded
                        // group with atoms, and EXPANDFRAG needs a contracted group with atoms.
                        if ("SUP".Equals(type) )
                        {
                            if (command.Equals(CONTRACTFRAG))
                            {
                                if (sg.ExpandedFlag && (sg.AtomCount > 0))
                                {
                                    AddToActiveMenuItems(item, Fragment.OTYPE);
                                    break;
                                }
                            }
                            else if (command.Equals(EXPANDFRAG))
                            {
                                if (!sg.ExpandedFlag && (sg.AtomCount > 0))
                                {
                                    AddToActiveMenuItems(item, Fragment.OTYPE);
                                    break;
                                }
                            }
                            else if (command.Equals(ALIGNFRAG))
                            {
                                if (sg.ExpandedFlag && (sg.AtomCount > 0))
                                {
                                    AddToActiveMenuItems(item, Fragment.OTYPE);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no fragment under the cursor, the molecule's fragments are used only when
                // nothing at all is selected. A selection of other object types leaves
                // fragSelection null, and nothing is added.
                Molecule molecule = ((MoleculeRenderer)TheCanvas).Molecule;
                ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.GetChild(Fragment.OTYPE) != null)
                {
                    fragSelection = molecule.GetChildrenOfType(Fragment.OTYPE);
                }
                if (fragSelection != null)
                {
                    bool isValid = false;
                    for (int fi = 0, n = fragSelection.Count; fi < n; fi++)
                    {
                        // isValid stops the outer fragment loop once an item has been added.
                        if (isValid)
                        {
                            break;
                        }
                        ArrayList sgSelection = ((Fragment)fragSelection[fi]).GetChildrenOfType(Sgroup.OTYPE);
                        if (sgSelection != null)
                        {
                            for (int i = 0, m = sgSelection.Count; i < m; i++)
                            {
                                Sgroup sg = (Sgroup)sgSelection[i];
                                string type = sg.GetStringProperty(Sgroup.TYPE);
                                if ("SUP".Equals(type) )
                                {
                                    if (command.Equals(CONTRACTFRAG))
                                    {
                                        if (sg.ExpandedFlag && (sg.AtomCount > 0))
                                        {
                                            AddToActiveMenuItems(item, Fragment.OTYPE);
                                            isValid = true;
                                            break;
                                        }
                                    }
                                    else if (command.Equals(EXPANDFRAG))
                                    {
                                        if (!sg.ExpandedFlag && (sg.AtomCount > 0))
                                        {
                                            AddToActiveMenuItems(item, Fragment.OTYPE);
                                            isValid = true;
                                            break;
                                        }
                                    }
                                    else if (command.Equals(ALIGNFRAG))
                                    {
                                        if (sg.ExpandedFlag && (sg.AtomCount > 0))
                                        {
                                            AddToActiveMenuItems(item, Fragment.OTYPE);
                                            isValid = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds a fragment conversion command. Direction needs a sequence. Sense conversion and
        /// opposite sense need a sequence and a contracted DNA or RNA group. One/three-letter
        /// conversion needs a contracted amino acid ("AA") shown in the other style.
        /// </summary>
        private void AddMenuItemConvertFrag(Canvas canvas, Component item, string command)
        {
            ArrayList sgSelection = null;
            // For a fragment or fragment group under the cursor, isDnaRna is computed from the
            // cursor object's own Sgroup children, before any member-fragment groups are appended.
            if (childObject is Fragment || childObject is FragmentGroup)
            {
                sgSelection = childObject.GetChildrenOfType(Sgroup.OTYPE);

                bool isDnaRna = false;
                if (sgSelection != null)
                {
                    for (int i = 0, n = sgSelection.Count; i < n; i++)
                    {
                        Sgroup sg = (Sgroup)sgSelection[i];
                        string type = sg.GetStringProperty(Sgroup.TYPE);
                        if ("SUP".Equals(type) && !sg.ExpandedFlag)
                        {
                            if (sg.SuperatomClass.Equals("DNA") || 
                                sg.SuperatomClass.Equals("RNA"))
                            {
                                isDnaRna = true;
                                break;
                            }
                        }
                    }

                }

                if (childObject is FragmentGroup)
                {
                    ArrayList fragSelection = childObject.GetChildrenOfType(Fragment.OTYPE);
                    if (fragSelection != null)
                    {
                        foreach (Fragment f in fragSelection)
                        {
                            // Within a fragment group, the first member fragment with a sequence
                            // adds the direction item, or the sense item when a DNA or RNA group
                            // was found, and returns.
                            if (command.Equals(CONVERTDIRFRAG) && f.HasSequence())
                            {
                                AddToActiveMenuItems(item, Fragment.OTYPE);
                                return;
                            }
                            else if (command.Equals(ExpandContractAbbreviationTool.CONVERTSENSEFRAG) & isDnaRna)
                            {
                                if (f.HasSequence())
                                {
                                    AddToActiveMenuItems(item, Fragment.OTYPE);
                                    return;
                                }
                            }
                            ArrayList sgs = f.GetChildrenOfType(Sgroup.OTYPE);
                            if (sgs != null)
                            {
                                if (sgSelection == null)
                                {
                                    sgSelection = new ArrayList();
                                }
                                sgSelection.AddRange(sgs);
                            }
                        }
                    }
                }
                else
                {
                    // A single Fragment under the cursor: direction needs a sequence, and the
                    // sense and make-opposite items need both a sequence and a contracted DNA or
                    // RNA group.
                    if (command.Equals(CONVERTDIRFRAG) && (childObject as Fragment).HasSequence())
                    {
                        AddToActiveMenuItems(item, Fragment.OTYPE);
                        return;
                    }
                    else if (command.Equals(ExpandContractAbbreviationTool.CONVERTSENSEFRAG) & isDnaRna)
                    {
                        if ((childObject as Fragment).HasSequence())
                        {
                            AddToActiveMenuItems(item, Fragment.OTYPE);
                            return;
                        }
                    }
                    else if (command.Equals(ExpandContractAbbreviationTool.MAKEOPPOSITESENSEFRAG) & isDnaRna)
                    {
                        if ((childObject as Fragment).HasSequence())
                        {
                            AddToActiveMenuItems(item, Fragment.OTYPE);
                            return;
                        }
                    }
                }


                // Reached when no return above fired. Only the one/three-letter commands can match
                // here: a contracted "AA" group shown in the other style adds the item.
                if (sgSelection != null)
                {
                    for (int i = 0, n = sgSelection.Count; i < n; i++)
                    {
                        Sgroup sg = (Sgroup)sgSelection[i];
                        string type = sg.GetStringProperty(Sgroup.TYPE);
                        if ("SUP".Equals(type) && !sg.ExpandedFlag)
                        {
                            if (sg.SuperatomClass.Equals("AA"))
                            {
                                if (((sg.ThreeLetterDisplay) && (command.Equals(ExpandContractAbbreviationTool.CONVERTONEFRAG))) ||
                                    ((!sg.ThreeLetterDisplay) && (command.Equals(ExpandContractAbbreviationTool.CONVERTTHREEFRAG))))
                                {
                                    AddToActiveMenuItems(item, Fragment.OTYPE);
                                    break;
                                }
                            }
                            
                        }
                    }
                 
                }
            }
            else
            {
                Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
                ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                // Same fallback as AddMenuItemFrag: the whole molecule's fragments are used only
                // when nothing is selected and the cursor is empty.
                if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.GetChild(Fragment.OTYPE) != null)
                {
                    fragSelection = molecule.GetChildrenOfType(Fragment.OTYPE);
                }
                if (fragSelection != null)
                {
                    bool isValid = false;
                    for (int fi = 0, n = fragSelection.Count; fi < n; fi++)
                    {
                        if (isValid)
                        {
                            break;
                        }
                        Fragment frag = (Fragment)fragSelection[fi];
                        sgSelection = frag.GetChildrenOfType(Sgroup.OTYPE);
                        // isDnaRna is reset for each fragment, so a DNA group in one fragment does
                        // not qualify another.
                        bool isDnaRna = false;
                        if (sgSelection != null)
                        {
                            for (int i = 0, m = sgSelection.Count; i < m; i++)
                            {
                                Sgroup sg = (Sgroup)sgSelection[i];
                                string type = sg.GetStringProperty(Sgroup.TYPE);
                                // After a match, !isDnaRna skips the class test, while the loop
                                // still walks the remaining groups.
                                if ("SUP".Equals(type) && !sg.ExpandedFlag && !isDnaRna)
                                {
                                    if (sg.SuperatomClass.Equals("DNA") ||
                                        sg.SuperatomClass.Equals("RNA"))
                                    {
                                        isDnaRna = true;
                                    }
                                }
                            }
                        }                      

                        // The first fragment that meets its command's rule adds the item and
                        // returns.
                        if (command.Equals(CONVERTDIRFRAG) && (frag).HasSequence())
                        {
                            AddToActiveMenuItems(item, Fragment.OTYPE);
                            return;
                        }
                        else if (command.Equals(ExpandContractAbbreviationTool.CONVERTSENSEFRAG) & isDnaRna)
                        {
                            if (frag.HasSequence())
                            {
                                AddToActiveMenuItems(item, Fragment.OTYPE);
                                return;
                            }
                        }
                        else if (command.Equals(ExpandContractAbbreviationTool.MAKEOPPOSITESENSEFRAG) & isDnaRna)
                        {
                            if (frag.HasSequence())
                            {
                                AddToActiveMenuItems(item, Fragment.OTYPE);
                                return;
                            }
                        }
                        if (sgSelection != null)
                        {
                            for (int i = 0, m = sgSelection.Count; i < m; i++)
                            {
                                Sgroup sg = (Sgroup)sgSelection[i];
                                string type = sg.GetStringProperty(Sgroup.TYPE);
                                if ("SUP".Equals(type) && !sg.ExpandedFlag)
                                {
                                    if (sg.SuperatomClass.Equals("AA"))
                                    {
                                        if (((sg.ThreeLetterDisplay) && (command.Equals(ExpandContractAbbreviationTool.CONVERTONEFRAG))) ||
                                            ((!sg.ThreeLetterDisplay) && (command.Equals(ExpandContractAbbreviationTool.CONVERTTHREEFRAG))))
                                        {
                                            AddToActiveMenuItems(item, Fragment.OTYPE);
                                            // isValid ends the fragment loop at its next pass.
                                            isValid = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the last contracted super-atom among the node's Sgroup parents that is not
        /// nested inside another contracted abbreviation, or null when none qualifies. For parents
        /// [X, Y] that both qualify, Y is returned.
        /// </summary>
        private Sgroup GetContractedSuperParent(Node node)
        {
            Sgroup sg = null;
            ArrayList sgList = node.GetParentsOfType(Sgroup.OTYPE);
            if (sgList != null)
            {
                for (int i = 0; i < sgList.Count; i++)
                {
                    Sgroup tempsg = (Sgroup)sgList[i];
                    if (tempsg != null)
                    {
                        if (("SUP".Equals(tempsg.GetStringProperty(Sgroup.TYPE))) && !(tempsg.ExpandedFlag) && (!tempsg.AbbrevNestedInContractedAbbrev()))
                        {
                            sg = tempsg;
                        }
                    }
                }
            }
            return sg;
        }

        /// <summary>
        /// Clears bracket information on each group in the list. A null list does nothing.
        /// </summary>
        private void RemoveSgroupsBracketInfo(ArrayList l)
        {
            if (l != null)
            {
                foreach (Sgroup sg in l)
                {
                    sg.RemoveBracketsInfo();
                }
            }
        }
        #region EventHandling
        /// <summary>
        /// Runs the chosen command inside one undo block, closed at the end. The two termini
        /// commands return early, so they skip the undo close and the refresh.
        /// </summary>
        public override void menuItem_click(object sender, EventArgs e)
        {
            // Senders that are not DrawMenuItem skip every command but still reach the refresh at
            // the end.
            if (sender is DrawMenuItem)
            {
                string menuItemName = ((DrawMenuItem)sender).MenuName;
                // This is an if, not else-if, so CONTRACTATOM also falls through the chain below.
                // No other branch matches its name.
                if (menuItemName.Equals(ExpandContractAbbreviationTool.CONTRACTATOM))
                {
                    // Bracket info is cleared before the undo block opens, as in the other
                    // branches that clear it.
                    RemoveSgroupsBracketInfo(pickedSgroups);
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("contract/expand abbreviation");
                    }
                    if (pickedSgroups != null)
                    {

                        // Contraction uses pickedSgroups as the menu build left it, with no
                        // recomputation from the selection.
                        ContractOrExpandAbbrev(pickedSgroups, false);

                    }
                }
                if (menuItemName.Equals(ExpandContractAbbreviationTool.CONTRACTBOND))
                {
                    RemoveSgroupsBracketInfo(pickedSgroups);

                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("contract/expand abbreviation");
                    }
                    if (pickedSgroups != null)
                    {
                        ContractOrExpandAbbrev(pickedSgroups, false);
                    }
                }
                else if (menuItemName.Equals(ExpandContractAbbreviationTool.EXPAND))
                {
                    // The selected groups are recomputed at click time because the menu build may
                    // have left pickedSgroups holding a different list.
                    ArrayList sgList = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    if (sgList != null)
                    {
                        pickedSgroups = GetSuperSgroupParents(sgList);
                    }

                    RemoveSgroupsBracketInfo(pickedSgroups);
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("contract/expand abbreviation");
                    }
                    if (pickedSgroups != null && pickedSgroups.Count > 0)
                    {
                        // true requests expansion. Groups that are already expanded are filtered
                        // out inside ContractOrExpandAbbrev.
                        ContractOrExpandAbbrev(pickedSgroups, true);
                    }
                }
                else if (menuItemName.Equals(ExpandContractAbbreviationTool.MAKEOPPOSITESENSESGRP))
                {
                    ArrayList sgList = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    if (sgList != null)
                    {
                        pickedSgroups = GetSuperSgroupParents(sgList);
                    }

                    RemoveSgroupsBracketInfo(pickedSgroups);
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("Make Opposite Sense Sequence");
                    }
                    if (pickedSgroups != null && pickedSgroups.Count > 0)
                    {
                        // pickedSgroups only gates this call. MakeOppositeSenseSequence reads the
                        // editor selection itself.
                        MakeOppositeSenseSequence();                       
                    }
                }
                else if (menuItemName.Equals(SAVEAS_SCSRTEMPLATE))
                {
                    // A unit whose sequence holds more than one entry is saved as a chain, without
                    // the usual save-structure message.
                    GenericEditorAction action = Editor.GetAction(typeof(SaveAsSCSRTemplateAction), true);
                    //if the selected sequence is a chain do not display the standard save structure message box.
                    if ((scsrTemplateSgroups[0] as Sgroup).RelatedSeqUnit.Sequence.SequenceList.Count > 1)
                        action.PerformAction("FromRightClickMenu_SeqChain", EventArgs.Empty);
                    else
                        action.PerformAction("FromRightClickMenu", EventArgs.Empty);
                }
                else if (menuItemName.Equals(MAPRESIDUE))
                {
                    // Any exception during the lookup resets the cursor and shows one error
                    // message. Nothing is rethrown.
                    try
                    {
                        ArrayList su = new ArrayList();
                        // The selection passed to GetSelectionAsMolfileString holds just this one
                        // sequence unit.
                        su.Add((pickedSgroups[0] as Sgroup).RelatedSeqUnit);
                        
                        string molStructure = string.Empty;
                        ArrayList attachmentAtomList = null;
                        // The unit is written to a molfile and read back as a working copy.
                        // Leaving atoms are removed from that copy so that it compares with
                        // templates that have had their leaving atoms removed.
                        string selectedMolFile = this.Editor.GetSelectionAsMolfileString(su);
                        // The molfile text is read into a new Molecule, so the removals below edit
                        // that working copy rather than the editor's molecule.
                        Molecule selectedstructure = new MoleculeIO().ReadMoleculeFromString(selectedMolFile);
                        if (selectedstructure.GetMainAbbrev() != null)
                        {
                            // The leaving atoms are listed here, and the removal below changes the
                            // copy.
                            attachmentAtomList = selectedstructure.GetMainAbbrev().GetLeavingAtoms();
                        }
                        Sgroup sg = pickedSgroups[0] as Sgroup;
                        // molStructure is set before the leaving atoms are removed, so the text
                        // given to the dialog still contains them.
                        if (sg != null && !sg.ExpandedFlag)
                        {
                            // A contracted group is shown to the dialog in expanded form. An
                            // expanded one uses the selected structure.
                            molStructure = this.Editor.GetAbbrevExpandedStructure(sg, sg.RelatedSeqUnit).MolfileString;
                        }
                        else
                        {
                            molStructure = selectedstructure.MolfileString;
                        }
                        
                        if (attachmentAtomList != null)
                        {
                            foreach (Atom atom in attachmentAtomList)
                            {
                                selectedstructure.RemoveChild(atom);
                            }
                        }
                        // The wait cursor covers the library search. It is reset after the search
                        // or in the catch block.
                        this.Editor.Cursor = Cursors.WaitCursor;
                        List<string> supportedAbbrTypes = new List<string>();
                        supportedAbbrTypes.Add("AA");
                        supportedAbbrTypes.Add("dAA");
                        supportedAbbrTypes.Add("DNA");
                        supportedAbbrTypes.Add("RNA");
                        supportedAbbrTypes.Add("HELM-AA");
                        List<Abbreviation> matchedAbbrList = new List<Abbreviation>();
                        StandardAbbreviationContent stdAbbreviationContent = null;

                        // Candidates come from the amino acid, D-amino acid, DNA, RNA and HELM
                        // amino acid libraries, plus the "-HUB" library of the group's own class.
                        foreach (string suppAbbrType in supportedAbbrTypes)
                        {
                            // Each class name is mapped through GetOriginalSuperAtomClassName
                            // before its library is fetched. A missing library is skipped, and
                            // matches from every library are appended to one list.
                            stdAbbreviationContent = Sgroup.StandardAbbreviations.GetStandardAbbreviationContent(Sgroup.GetOriginalSuperAtomClassName(suppAbbrType));
                            if (stdAbbreviationContent != null)
                            {
                                matchedAbbrList.AddRange(GetIdenticalStructures(selectedstructure, stdAbbreviationContent));
                            }
                        }

                        // For a group of class "AA", for example, the extra library requested is
                        // the mapped form of "AA-HUB".
                        stdAbbreviationContent = Sgroup.StandardAbbreviations.GetStandardAbbreviationContent(Sgroup.GetOriginalSuperAtomClassName((pickedSgroups[0] as Sgroup).SuperatomClass + "-HUB"));
                        if (stdAbbreviationContent != null)
                        {
                            matchedAbbrList.AddRange(GetIdenticalStructures(selectedstructure, stdAbbreviationContent));
                        }
                        this.Editor.Cursor = Cursors.Default;
                        if (matchedAbbrList.Count > 0)
                        {
                            if ((pickedSgroups[0] as Sgroup) != null)
                            {
                                // The dialog is shown modally and disposed once it closes.
                                MapResidueDialog mr = new MapResidueDialog(this.Editor, (pickedSgroups[0] as Sgroup).RelatedSeqUnit, matchedAbbrList, molStructure.ToString());
                                mr.ShowDialog();
                                mr.Dispose();
                            }
                        }
                        else
                        {
                            // Shown when none of the libraries held a matching structure.
                            MessageBox.Show("No residue found for mapping!", "Map Residue", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    catch
                    {
                        this.Editor.Cursor = Cursors.Default;
                        MessageBox.Show("An error ocured while getting the identical templates!", "Map Residue", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }                   
                }
                else if (menuItemName.Equals(REMOVE))
                {
                    // As for EXPAND, the groups are recomputed only when Sgroups are selected.
                    // Otherwise the list from the menu build is used.
                    ArrayList sgList = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    if (sgList != null)
                    {
                        pickedSgroups = GetSuperSgroupParents(sgList);
                    }
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("remove abbreviation");
                    }
                    if (pickedSgroups != null && pickedSgroups.Count > 0)
                    {
                        // Removal keeps atoms and bonds. The label height is used when sequence
                        // residues are repositioned on expansion inside RemoveAbbrev.
                        ExpandContractAbbreviationTool.RemoveAbbrev(pickedSgroups, this.Editor.Renderer.prefs.LabelHeight);
                    }
                }
                else if (menuItemName.Equals(EDITNAME))
                {
                    ArrayList sgList = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    // Recomputed without a null test: a null selection gives an empty list, and
                    // then nothing happens.
                    pickedSgroups = GetSuperSgroupParents(sgList);
                    if (pickedSgroups != null && pickedSgroups.Count == 1)
                    {
                        Sgroup sg = pickedSgroups[0] as Sgroup;
                        if (!sg.ExpandedFlag)
                        {
                            EditAbbreviationNameDialog dialog = new EditAbbreviationNameDialog(sg.Text);
                            if (dialog != null)
                            {
                                // SequenceMode is set only for a group tied to a sequence unit.
                                SequenceUnit su = sg.RelatedSeqUnit;
                                if (su != null)
                                {
                                    dialog.SequenceMode = true;
                                }
                                dialog.EditMode = true;
                                dialog.BringToFront();                                
                                dialog.ShowDialog(this.Editor.DrawingPanel);

                                if (dialog.DialogResult == DialogResult.OK)
                                {
                                    string markup = dialog.Markup;
                                    // An empty name, or the unchanged one, leaves the group and
                                    // the undo history alone.
                                    if (markup.Length > 0 && !markup.Equals(sg.Text))
                                    {
                                        if (this.Editor != null)
                                        {
                                            this.Editor.BeginUndoBlock("edit abbreviation name");
                                        }
                                        // The group's text and the unit's name are set to the same
                                        // markup, so they stay equal.
                                        sg.Text = markup;
                                        if (su != null)
                                        {
                                            su.Name = markup;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (menuItemName.Equals(CONTRACT))
                {
                    ArrayList sgList = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    // A null selection gives an empty list here, and ContractOrExpandAbbrev
                    // returns without change for an empty list.
                    pickedSgroups = GetSuperSgroupParents(sgList);
                    RemoveSgroupsBracketInfo(pickedSgroups);
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("contract/expand abbreviation");
                    }
                    if (pickedSgroups != null)
                    {
                        ContractOrExpandAbbrev(pickedSgroups, false);
                    }
                }
                else if (menuItemName.Equals(REMOVEATOM) || menuItemName.Equals(REMOVEBOND))
                {
                    // The undo block opens first. Removal then acts on the list stored for the
                    // matching item when the menu was built.
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("remove abbreviation");
                    }
                    ArrayList removeSgroups = new ArrayList();
                    // Sequence residues are skipped, so only non-sequence groups are removed
                    // through this path.
                    foreach (Sgroup sg in (menuItemName.Equals(REMOVEATOM) ? removeAtomSgroups : removeBondSgroups))
                    {
                        if (!sg.IsSequenceAbbreviation())
                        {
                            removeSgroups.Add(sg);
                        }
                    }
                    // An empty filtered list leaves RemoveAbbrev with nothing to do.
                    ExpandContractAbbreviationTool.RemoveAbbrev(removeSgroups, this.Editor.Renderer.prefs.LabelHeight);
                }
                else if (menuItemName.Equals(CONTRACTFRAG))
                {
                    ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                    if (fragSelection == null)
                    {
                        fragSelection = ((MoleculeRenderer)TheCanvas).Molecule.GetChildrenOfType(Fragment.OTYPE);
                    }
                    ArrayList contractSgrps = new ArrayList(10);
                    // A null fragment list from the molecule would throw here, because this loop
                    // has no null check.
                    for (int f = 0, fn = fragSelection.Count; f < fn; f++)
                    {
                        ArrayList sgSelection = ((Fragment)fragSelection[f]).GetChildrenOfType(Sgroup.OTYPE);
                        if (sgSelection != null)
                        {
                            for (int i = 0, n = sgSelection.Count; i < n; i++)
                            {
                                Sgroup sg = (Sgroup)sgSelection[i];
                                string type = sg.GetStringProperty(Sgroup.TYPE);
                                // Only expanded super-atoms are collected for contraction.
                                if ("SUP".Equals(type) && sg.ExpandedFlag)
                                {
                                    contractSgrps.Add(sg);
                                }
                            }
                        }
                    }
                    // Bracket information is cleared before the undo block opens, matching the
                    // other contract and expand branches.
                    RemoveSgroupsBracketInfo(contractSgrps);
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("contract/expand abbreviation");
                    }
                    if (contractSgrps.Count > 0)
                    {
                        ContractOrExpandAbbrev(contractSgrps, false);
                    }
                }
                else if (menuItemName.Equals(REMOVEFRAG))
                {
                    ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                    if (fragSelection == null)
                    {
                        fragSelection = ((MoleculeRenderer)TheCanvas).Molecule.GetChildrenOfType(Fragment.OTYPE);
                    }
                    ArrayList sgsToremove = new ArrayList(10);
                    for (int pi = 0, pn = fragSelection.Count; pi < pn; pi++)
                    {
                        ArrayList sgSelection = ((Fragment)fragSelection[pi]).GetChildrenOfType(Sgroup.OTYPE);
                        if (sgSelection != null)
                        {
                            for (int si = 0, sn = sgSelection.Count; si < sn; si++)
                            {
                                Sgroup sg = (Sgroup)sgSelection[si];
                                // Every super-atom in the fragments is collected, sequence
                                // residues included. RemoveAbbrev handles residues through their
                                // full form.
                                if (sg.Type == "SUP")
                                {
                                    sgsToremove.Add(sg);
                                }
                            }
                        }
                    }
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("remove abbreviation");
                    }
                    ExpandContractAbbreviationTool.RemoveAbbrev(sgsToremove, this.Editor.Renderer.prefs.LabelHeight);
                }
                else if (menuItemName.Equals(EXPANDFRAG))
                {
                    // Contracted groups are gathered before the undo block opens, from the same
                    // fragments that are reselected below.
                    ArrayList contractSgs = GetContractedSgroups();
                    ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                    RemoveSgroupsBracketInfo(contractSgs);
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("contract/expand abbreviation");
                    }
                    if (contractSgs.Count > 0)
                    {
                        ContractOrExpandAbbrev(contractSgs, true);
                    }
                    if (fragSelection == null)
                    {
                        fragSelection = this.Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
                    }
                    // The fragments are selected again after expansion so that they stay picked.
                    for (int f = 0, n = fragSelection.Count; f < n; f++)
                    {
                        Fragment fragment = (Fragment)fragSelection[f];
                        this.Editor.SelectObject(fragment);
                    }
                }
                else if (menuItemName.Equals(CONVERTONE))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("convert amino acid display");
                    }
                    // Unlike the fragment forms, these act only on directly selected Sgroups, and
                    // they accept class "dAA" as well as "AA".
                    ArrayList sgSelection = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    if (sgSelection != null)
                    {
                        foreach (Sgroup sg in sgSelection)
                        {
                            if (sg.Type.Equals("SUP"))
                            {
                                if ((sg.SuperatomClass.Equals("AA")) || (sg.SuperatomClass.Equals("dAA")))
                                {
                                    // Only labels now in three-letter form are changed. One-letter
                                    // labels are left as they are.
                                    if (sg.ThreeLetterDisplay)
                                    {
                                        SetThreeLetterDisplay(sg, false);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (menuItemName.Equals(CONVERTTHREE))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("convert amino acid display");
                    }
                    ArrayList sgSelection = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    if (sgSelection != null)
                    {
                        foreach (Sgroup sg in sgSelection)
                        {
                            if (sg.Type.Equals("SUP"))
                            {
                                if ((sg.SuperatomClass.Equals("AA")) || (sg.SuperatomClass.Equals("dAA")))
                                {
                                    if (!sg.ThreeLetterDisplay)
                                    {
                                        SetThreeLetterDisplay(sg, true);
                                    }
                                }
                            }
                        }
                    }
                }

                else if (menuItemName.Equals(CONVERTONEFRAG))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("convert amino acid display");
                    }
                    // Every contracted super-atom in the chosen fragments is tried, and groups of
                    // other classes are passed over.
                    ArrayList contractSgs = GetContractedSgroups();
                    if (contractSgs.Count > 0)
                    {
                        foreach (Sgroup sg in contractSgs)
                        {
                            if (sg.Type.Equals("SUP"))
                            {
                                if ((sg.SuperatomClass.Equals("AA")) || (sg.SuperatomClass.Equals("dAA")))
                                {
                                    if (sg.ThreeLetterDisplay)
                                    {
                                        SetThreeLetterDisplay(sg, false);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (menuItemName.Equals(CONVERTTHREEFRAG))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("convert amino acid display");
                    }
                    ArrayList contractSgs = GetContractedSgroups();
                    if (contractSgs.Count > 0)
                    {
                        foreach (Sgroup sg in contractSgs)
                        {
                            if (sg.Type.Equals("SUP"))
                            {
                                if ((sg.SuperatomClass.Equals("AA")) || (sg.SuperatomClass.Equals("dAA")))
                                {
                                    if (!sg.ThreeLetterDisplay)
                                    {
                                        SetThreeLetterDisplay(sg, true);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (menuItemName.Equals(CONVERTDIRFRAG))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("change sequence direction");
                    }
                    // The as-cast keeps a missing selection null, and the molecule's fragments are
                    // then used instead.
                    ArrayList fragSelection = selectedObjectsHash[Fragment.OTYPE] as ArrayList;
                    if (fragSelection == null)
                    {
                        fragSelection = this.Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
                    }
                    if (fragSelection != null)
                    {
                        foreach (Fragment f in fragSelection)
                        {
                            Sgroup.ChangeSequenceDirection(f);
                        }
                    }
                }

                else if (menuItemName.Equals(CONVERTSENSEFRAG))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("Sense/Antisense Sequence Conversion");
                    }
                    ArrayList fragSelection = selectedObjectsHash[Fragment.OTYPE] as ArrayList;
                    if (fragSelection == null)
                    {
                        fragSelection = this.Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
                    }
                    // The whole fragment list goes into one call, and its bool result is not read
                    // here.
                    Sgroup.SenseAntisenseSequenceConversion(fragSelection);
                }
                else if (menuItemName.Equals(MAKEOPPOSITESENSEFRAG))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("Make Opposite Sense Sequence");
                    }                                        
                    MakeOppositeSenseSequence();
                }
                else if (menuItemName.Equals(SPROUTLG))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("sprout leaving group");
                    }
                   
                    // Each empty attachment point of a selected group gets its leaving group
                    // restored, and the modified state is refreshed after each one.
                    ArrayList allSgs = (ArrayList)selectedObjectsHash[Sgroup.OTYPE];
                    // Only directly selected groups are sprouted. For each empty attachment point,
                    // the leaving group is restored on its attachment atom.
                    if (allSgs != null)
                    {
                        foreach (Sgroup s in allSgs)
                        {
                            ArrayList attachmentSgroups = s.GetEmptyAttachmentGroups();
                            if (attachmentSgroups != null)
                            {
                                foreach (AttachmentPointSgroup attachSg in attachmentSgroups)
                                {
                                    SequenceSupport.RestoreLeavingGroup(s, attachSg, attachSg.AttachmentAtom, this.Editor, null, this.Editor.Renderer.Preferences.LabelHeight);
                                    s.RefreshSequenceModified(this.Editor.Renderer.Preferences.LabelHeight);
                                }
                            }                           
                        }
                    }
                }
                else if (menuItemName.Equals(DISPLAYTERMINI))
                {
                    // The global setting is only changed from hide to display. The local flag
                    // records the menu choice either way.
                    if (this.Editor.Renderer.Preferences.DisplayTerminalGroup == Renderer.Preferences.InternalTerminalGroupDisplay.Off)
                    {
                        this.Editor.Renderer.Preferences.DisplayTerminalGroup = Renderer.Preferences.InternalTerminalGroupDisplay.ShortForm;

                    }
                    this.Editor.Renderer.Preferences.DisplayTerminalGroupLocal = false;
                    return;
                }
                else if (menuItemName.Equals(HIDETERMINI))
                {
                    if (this.Editor.Renderer.Preferences.DisplayTerminalGroup == Renderer.Preferences.InternalTerminalGroupDisplay.ShortForm)
                    {
                        this.Editor.Renderer.Preferences.DisplayTerminalGroup = Renderer.Preferences.InternalTerminalGroupDisplay.Off;

                    }
                    this.Editor.Renderer.Preferences.DisplayTerminalGroupLocal = true;
                    return;
                }
                else if (menuItemName.Equals(FLIPSEQUENCEATOM) || menuItemName.Equals(FLIPSEQUENCEBOND))
                {
                    // The undo block opens only when pickedSgroups exists. The groups flipped are
                    // those it held after the menu build.
                    if (this.Editor != null && pickedSgroups != null)
                    {
                        this.Editor.BeginUndoBlock("flip sequence abbreviation");
                        FlipSequenceAbbrevs(pickedSgroups);
                    }
                }
                else if (menuItemName.Equals(SIDECHAINORIENTATION))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("side chain display");
                    }
                    SideChainDisplay();
                }
                else if (menuItemName.Equals(ALIGNFRAG))
                {
                    if (this.Editor != null)
                    {
                        this.Editor.BeginUndoBlock("Align Sequence");
                    }
                    ReAlignSequence();
                }

                if (this.Editor != null)
                {
                    this.Editor.EndUndoBlock();
                }
            }
            this.Editor.Renderer.Refresh();
            this.Editor.HideFormattingToolbar();
            
        }

        /// <summary>
        /// Returns the abbreviations in one library whose structure matches currentMol once their
        /// own leaving atoms are removed. Only entries with a main abbreviation are compared, and
        /// the shared library is only read through copies.
        /// </summary>
        private List<CALSARIX.Draw.Utils.Abbreviations.Abbreviation> GetIdenticalStructures(Molecule currentMol, CALSARIX.Draw.Utils.Abbreviations.StandardAbbreviationContent content)
        {
            List<CALSARIX.Draw.Utils.Abbreviations.Abbreviation> current = new List<CALSARIX.Draw.Utils.Abbreviations.Abbreviation>();            
            ArrayList cloned = content.AbbreviationList.Clone() as ArrayList;
            foreach (CALSARIX.Draw.Utils.Abbreviations.Abbreviation abbr in new ArrayList(cloned))
            {
                if (abbr.MolFileContent != null)
                {
                    Molecule lclMol = abbr.MolFileContent.Copy;
                    if (lclMol.GetMainAbbrev() != null)
                    {
                        ArrayList attachmentAtomList = lclMol.GetMainAbbrev().GetLeavingAtoms();
                        if (attachmentAtomList != null)
                        {
                            foreach (Atom atom in attachmentAtomList)
                            {
                                lclMol.RemoveChild(atom);
                            }
                        }
                        // The comparison is made only after the library entry's leaving atoms are
                        // gone, matching the caller, which removed the selection's leaving atoms
                        // as well.
                        if (lclMol != null && IsIdenticalStructure(lclMol, currentMol))
                        {
                            current.Add(abbr);
                        }
                    }
                }
            }
            return current;
        }
       
        /// <summary>
        /// Two structures count as identical when their SMILES strings compare equal,
        /// case-sensitive and culture-aware, so the result depends on canonical SMILES output.
        /// </summary>
        private bool IsIdenticalStructure(Molecule mol1, Molecule mo2)
        {
            string mol1SMILES = CaldaDexAPIIO.MoleculeToSMILES(mol1);
            string mol2SMILES = CaldaDexAPIIO.MoleculeToSMILES(mo2);
            // ignoreCase is false, so for example "CCO" and "cco" count as different structures.
            int check = string.Compare(mol1SMILES, mol2SMILES, false);
            return check == 0;
        }

        /// <summary>
        /// Realigns each sequence fragment in turn. Each call returns the point where the next
        /// fragment starts, so the fragments are laid out one after another. Errors are logged and
        /// not rethrown.
        /// </summary>
        private void ReAlignSequence()
        {
            try
            {
                ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
                if (fragSelection == null)
                {
                    fragSelection = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
                }
                // Wrap and block sizes come from the editor preferences. The label bond length is
                // 0.8 times the standard bond length, the same factor ContractOrExpandAbbrev
                // passes to the molecule.
                int wrapSize = this.Editor.prefs.SequenceGroupWrapSize;
                int blockSize = this.Editor.prefs.SequenceGroupBlockSize;
                double labelBondLength = this.Editor.prefs.StandardBondLength * 0.8;
                double fontLabelHeight = Sgroup.BaseSequenceHeight;
                var sequenceMode = true;

                // A block size of the wrap size or more is turned off. For example, wrap 10 with
                // block 10 gives block 0.
                if (wrapSize > 0)
                {
                    if (blockSize >= wrapSize)
                    {
                        blockSize = 0;
                    }
                }

                // xyz starts as a default Point3d and is replaced by each call's return value.
                Point3d xyz = new Point3d();

                if (fragSelection != null)
                {
                    foreach (Fragment fragment in fragSelection)
                    {
                        // Fragments without a sequence are skipped and do not move the start
                        // point.
                        if (fragment.HasSequence())
                        {
                            xyz = Editor.Molecule.RealignSequenceInFragment(fragment, wrapSize, blockSize, labelBondLength, fontLabelHeight, xyz, sequenceMode);
                        }
                    }
                    // All considered fragments are reselected, whether or not they have a
                    // sequence.
                    for (int f = 0, n = fragSelection.Count; f < n; f++)
                    {
                        Fragment fragment = (Fragment)fragSelection[f];
                        this.Editor.SelectObject(fragment);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ReAlignSequence");
            }
        }

        /// <summary>
        /// Alternates side-chain orientation along each selected sequence, so neighbouring residues
        /// point opposite ways. Residues are ordered by SequenceID, or by Number when no SequenceID
        /// is set. Errors are ignored.
        /// </summary>
        private void SideChainDisplay()
        {
            try
            {
                // The menu offers this command only when a fragment selection exists, and that
                // selection is what is read here.
                var framentSelection = selectedObjectsHash[Fragment.OTYPE] as ArrayList;
                for (int i = 0, n = framentSelection.Count; i < n; i++)
                {
                    ArrayList sgSelection = ((Fragment)framentSelection[i]).GetChildrenOfType(Sgroup.OTYPE);
                    if (sgSelection != null)
                    {
                        // Groups with a non-zero SequenceID are used first, in ID order.
                        var seqSgs = sgSelection.OfType<Sgroup>().Where(s => s.SequenceID != 0).OrderBy(r => r.SequenceID);
                        if (seqSgs == null || !seqSgs.Any())
                        {
                            // Fallback: groups with a non-zero Number, leaving groups excluded,
                            // ordered by Number.
                            seqSgs = sgSelection.OfType<Sgroup>().Where(s => s.Number != 0 && s.SuperatomClass != "LGRP").OrderBy(s => s.Number);
                            // OrderBy never returns null, so this last fallback never runs.
                            if (seqSgs == null)
                            {
                                seqSgs = sgSelection.OfType<Sgroup>().Where(s => s.Number >= 0).OrderBy(s => s.Number);
                            }
                        }
                        // Example with residues R1, R2, R3 whose FlipResidue is false, false,
                        // true. R1: flip is true and R1 is not flipped, so it is flipped and flip
                        // becomes false. R2: flip is false and R2 is not flipped, so nothing
                        // changes and flip becomes true. R3: flip is true and R3 is already
                        // flipped, so flip becomes false. FlipResidue itself is not updated here.
                        bool flip = true;
                        foreach (Sgroup sg in seqSgs)
                        {
                            // CheckMarks runs on every ordered group and can open dialogs before
                            // the flip decision is made.
                            CheckMarks(sg);
                            if (sg.IsSequenceAbbreviation())
                            {
                                // flip says whether the next residue should be flipped. When a
                                // flip fails, the same residue position is tried again on the next
                                // residue.
                                if (flip)
                                {
                                    if (!sg.FlipResidue)
                                    {
                                        if (sg.FlipSequenceAbbrev())
                                        {
                                            flip = false;
                                        }
                                    }
                                    else
                                    {
                                        flip = false;
                                    }
                                }
                                else if (!flip && sg.FlipResidue)
                                {
                                    sg.FlipSequenceAbbrev();
                                    flip = true;
                                }
                                else
                                {
                                    flip = true;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Flips every sequence residue in the list after CheckMarks, without touching FlipResidue.
        /// A null or empty list returns at once, and any exception ends the loop silently.
        /// </summary>
        private void FlipFullSequence(ArrayList flipThese)
        {           
            if (flipThese == null)
                return;
            if (flipThese.Count <= 0)
                return;
            try
            {
                foreach (Sgroup sg in flipThese)
                {
                    CheckMarks(sg);
                    if (sg.IsSequenceAbbreviation())
                    {                       
                        sg.FlipSequenceAbbrev();
                    }
                }
            }catch { }
        }

        /// <summary>
        /// Builds an opposite-sense copy of the selection, or of the whole molecule when nothing is
        /// selected, and attaches it to the cursor for placement. Nothing is added when conversion
        /// fails.
        /// </summary>
        public void MakeOppositeSenseSequence()
        {            
            // Cached selection data is refreshed before the selection is read as a molecule.
            Editor.DrawingPanel.RendererCanvas.UpdateCachedData_Selection();
            Molecule mol = Editor.GetSelectionAsMolecule(Editor.Selection).Copy;
            if (mol != null)
                mol = mol.Copy;            
            // With no selection copy, everything is selected through SelectAllAction and the whole
            // molecule is copied instead, so the editor selection changes as a side effect.
            if(mol == null)
            {  
                Editor.GetAction(typeof(SelectAllAction)).ActionPerformed(this, null);
                mol = Editor.Molecule.Copy;                
            }

            // Fragments are perceived on the copy, because the conversion below works from its
            // fragment list.
            Fragment.PerceiveFragments(mol);                        
           
            if (mol.SequenceView == Molecule.SequenceViewEnum.SequenceView ||
                (mol.SequenceView == Molecule.SequenceViewEnum.None && Editor.Renderer.prefs.ShowSequenceView))
            {                   
                // The internal sequence structure is built only when the copy is shown as a
                // sequence, since the conversion works on that structure.
                mol.BuildInternalSequenceStructure();
            }            
            // A failed conversion returns before anything is added to the editor.
            if (!Sgroup.SenseAntisenseSequenceConversion(mol.GetChildrenOfType(Fragment.OTYPE)))
                return;
         
            ArrayList subtreeList;
            Point3d topLeft;
            // Appending yields the new objects and their top-left corner, which the translation
            // below uses.
            if (StructureHoverTool.AppendStructureToEditor(mol, Editor, out subtreeList, out topLeft))
            {
                Editor.Renderer.UpdateContents();                
                Point mousePosition = Editor.DrawingPanel.PointToClient(Control.MousePosition);
                // The mouse position is converted from screen coordinates to model coordinates.
                double x = Editor.Renderer.objectx(mousePosition.X);
                double y = Editor.Renderer.objecty(mousePosition.Y);                
                Point3d p3 = topLeft;
                // Moves the appended copy so its top-left corner sits under the mouse, then hands
                // it to a hover tool for the final drop.
                double dx = p3.x, dy = p3.y;
                TranslateObjectTool.TranslateChemGraphicsObjects(subtreeList, null, Editor, x - dx, y - dy);

                Editor.Renderer.Refresh();

                StructureHoverTool tool = new StructureHoverTool(Editor.GenericTool, mol, subtreeList, mousePosition.X, mousePosition.Y);
                // The top-left corner is converted back to screen coordinates for the hover tool's
                // original location.
                tool.OriginalLocation = new Point((int)Editor.Renderer.screenx(p3.x), (int)Editor.Renderer.screeny(p3.y));
                Editor.GenericTool = tool;                
            }
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Flips each sequence residue, toggles its FlipResidue record, and counts the successes. A
        /// non-sequence group shows a cancel message instead.
        /// </summary>
        private int FlipSequenceAbbrevs(ArrayList flipThese)
        {
            int flipCount = 0;
            if (flipThese != null && flipThese.Count > 0)
            {
                foreach (Sgroup sg in flipThese)
                {
                    // CheckMarks runs first and may show dialogs. The sequence test is made after
                    // it.
                    CheckMarks(sg);
                    if (sg.IsSequenceAbbreviation())
                    {                        
                        if (sg.FlipSequenceAbbrev())
                        {                            
                           
                            // FlipResidue is toggled only when the flip succeeds. For example,
                            // true becomes false after one successful flip, and a failed flip
                            // leaves it and the count unchanged.
                            if (sg.FlipResidue)
                            {
                                sg.FlipResidue = false;
                            }
                            else
                            {
                                sg.FlipResidue = true;
                            }
                            flipCount++;
                        }
                    }
                    else
                    {
                        // The cancel message concerns only this group, and the loop goes on to the
                        // next one.
                        MessageBox.Show(this.Editor.Integrator as Form, "Flip cancelled because this is no longer a sequence residue", "Flip cancelled");
                    }
                }
            }
            return flipCount;
        }


        /// <summary>
        /// Collects contracted super-atoms from the selected fragments, or from every fragment when
        /// none are selected. The list is never null.
        /// </summary>
        private ArrayList GetContractedSgroups()
        {
            ArrayList fragSelection = (ArrayList)selectedObjectsHash[Fragment.OTYPE];
            if (fragSelection == null)
            {
                fragSelection = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
            }
            // A synchronized wrapper is returned, as in the static lookup helpers.
            ArrayList sgList = ArrayList.Synchronized(new ArrayList(10));
            for (int f = 0, n = fragSelection.Count; f < n; f++)
            {
                ArrayList sgSelection = ((Fragment)fragSelection[f]).GetChildrenOfType(Sgroup.OTYPE);
                if (sgSelection != null)
                {
                    for (int i = 0, m = sgSelection.Count; i < m; i++)
                    {
                        Sgroup sg = (Sgroup)sgSelection[i];
                        string type = sg.GetStringProperty(Sgroup.TYPE);
                        // Only contracted super-atoms are collected.
                        if ("SUP".Equals(type) && !sg.ExpandedFlag)
                        {
                            sgList.Add(sg);
                        }
                    }
                }
            }
            return sgList;
        }
        /// <summary>
        /// Removes abbreviation groups, leaving their atoms and bonds in place. The list is walked
        /// backwards, and the index is checked again because destroying a group can shrink the
        /// list.
        /// </summary>
        internal static void RemoveAbbrev(ArrayList abbs, double labelHeight)
        {
            if (abbs != null && abbs.Count > 0)
            {
                for (int l = abbs.Count - 1; l >= 0; l--)
                {
                    if (l < abbs.Count)
                    {
                        // Every entry is assumed to be an Sgroup. Any other entry gives null, and
                        // calling the next line on it throws.
                        Sgroup abb = abbs[l] as Sgroup;
                        // A sequence residue is first converted to its full form and expanded, so
                        // its atoms are placed where they will stay. Its leaving groups are then
                        // destroyed along with it.
                        if (abb.IsSequenceAbbreviation())
                        {
                            // ConvertInternalToFullSequence returns the full-structure group. That
                            // group, not abb, is expanded if needed and then destroyed.
                            Sgroup full = Sgroup.ConvertInternalToFullSequence(abb, abb.Molecule);
                            if (!full.ExpandedFlag)
                            {
                                full.ExpandedFlag = true;
                                full.RepositionStructureOnExpandContract(true, labelHeight);
                            }

                            // Leaving groups on the full group's attachment points are destroyed
                            // first, then the full group itself.
                            ArrayList attachmentPointsSgs = full.GetChildrenOfType(AttachmentPointSgroup.OTYPE);                                
                            if (attachmentPointsSgs != null)
                            {
                                foreach (AttachmentPointSgroup aps in attachmentPointsSgs)
                                {
                                    Atom leavingAtom = aps.LeavingAtom;
                                    if (leavingAtom != null)
                                    {
                                        Sgroup leavingAtomSgroup = leavingAtom.GetLeavingSgroupParent();
                                        if (leavingAtomSgroup != null)
                                        {
                                            // A group is marked expanded before it is destroyed.
                                            // The same is done for every group removed here, so no
                                            // group is destroyed in contracted state.
                                            leavingAtomSgroup.ExpandedFlag = true;
                                            leavingAtomSgroup.Destroy();
                                        }
                                    }
                                }
                            }

                            full.Destroy();
                        }
                        else
                        {
                            if (!abb.ExpandedFlag)
                            {
                                abb.ExpandedFlag = true;
                            }
                            abb.Destroy();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Switches an amino acid label between three-letter and one-letter form. The abbreviation
        /// is looked up by the current text in the current style, and the structure is moved by the
        /// change in text length. For example, "Ala" to "A" moves it by -2.
        /// </summary>
        private void SetThreeLetterDisplay(Sgroup sgroup, bool threeLetterValue)
        {
            if(Sgroup.StandardAbbreviations != null)
            {
                // Asking for the style already shown, or passing a null group, does nothing.
                if ((sgroup != null) && (threeLetterValue != sgroup.ThreeLetterDisplay))
                {
                    // Three-letter text is looked up by display name and one-letter text by
                    // one-letter name, so the lookup matches the label as it is shown.
                    Abbreviation abbr = sgroup.ThreeLetterDisplay ? Sgroup.GetAbbreviationWithDisplayName(sgroup.Text, sgroup.SuperatomClass, true, sgroup.Molecule) :
                        Sgroup.GetAbbreviationWithOneLetterDisplayName(sgroup.Text, sgroup.SuperatomClass, true, sgroup.Molecule);
                    if (abbr != null)
                    {
                        string newText = threeLetterValue ? abbr.DisplayName : abbr.GetOneLetterDisplayName();
                        // A missing or empty target name leaves the label and the position
                        // unchanged.
                        if (newText != null && newText.Length > 0)
                        {
                            // The shift is computed from the old text length, so it has to run
                            // before the text is replaced.
                            sgroup.RepositionStructureOnTextChange(newText.Length - sgroup.Text.Length, this.Editor.Renderer.Preferences.LabelHeight);
                            sgroup.Text = newText;
                            sgroup.ThreeLetterDisplay = threeLetterValue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds a toolbar template by text through the editor's template store, which is cached in
        /// templateStore on first use. usePseudoAtomCode is passed through unchanged.
        /// </summary>
        private Molecule FindTemplate(string text, bool usePseudoAtomCode)
        {
            if (templateStore == null)
            {
                templateStore = this.Editor.TemplateStore;
            }
            return templateStore.FindTemplateInToolbar(text, true, usePseudoAtomCode);
        }

        /// <summary>
        /// Depth-first walk that adds every atom reachable from atom to the group, stopping at
        /// atoms in atoms. Because it checks atoms rather than the group, it relies on AddChild
        /// adding to that same list. If it did not, a cycle would recurse without end.
        /// </summary>
        private void followandadd(Sgroup sgroup, ArrayList atoms, Atom atom)
        {
            if (!atoms.Contains(atom))
            {
                sgroup.AddChild(atom);
                foreach (Bond bond in atom.Bonds)
                {
                    followandadd(sgroup, atoms, bond.GetOtherAtom(atom));
                }
            }
        }

        private DialogResult DisplayWarning(Sgroup sgroup)
        {
            string warning;
            // A non-empty pseudo-atom code adds a line saying the modification may be lost. The
            // user answers Yes or No.
            if (sgroup.PseudoatomCode.Length > 0)
            {
                warning = "You may lose your modification by using the same name.\nAre you sure you want to use the modified abbreviation with the same name ?";
            }
            else
            {
                warning = "Are you sure you want to use the modified abbreviation with the same name ?";
            }
            // The owner is the integrator form when it is a Form. Otherwise the as-cast passes
            // null.
            return MessageBox.Show(this.Editor.Integrator as Form, warning, "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Asks before removing, unless the user chose not to be asked again. That choice is
        /// static, so it lasts for every tool instance in the process.
        /// </summary>
        private DialogResult DisplayRemoveWarning(Sgroup sgroup)
        {
            if(bWarnRemoveAbbreviation)
            {
                string warning = "Are you sure you want to remove the modified abbreviation?\n Atoms and bonds will stay after abbreviation is removed.";
                MsgBoxEx mb = new MsgBoxEx(Editor.Integrator as Form, warning, "Warning", 2, true);
                DialogResult res = mb.ShowDialog(this.Editor);
                // Ticking DontWarn in the box clears the static flag for all later calls.
                bWarnRemoveAbbreviation = !mb.DontWarn;
                return res;
            }

            // With the warning turned off, removal proceeds as if Yes had been chosen.
            return DialogResult.Yes;
        }

        /// <summary>
        /// True when the atom selection points to exactly one sequence residue that differs from
        /// its template and has no loose leaving atom. This overwrites pickedSgroups.
        /// </summary>
        private bool HasAnyExpandedAtom(CALSARIX.Draw.Rendering.Canvas canvas)
        {
            Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
            ArrayList atomSelection = (ArrayList)selectedObjectsHash[Atom.OTYPE];
            // Same fallback as the menu branches: with nothing selected and no cursor object,
            // every atom of the molecule counts.
            if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.AtomCount > 0)
            {
                atomSelection = molecule.Atoms;
            }
            if (atomSelection != null)
            {
                pickedSgroups = GetSuperSgroupParentsWithLeastChildren(atomSelection);

                if (pickedSgroups.Count > 0)
                {
                    bool isValid = false;
                    for (int pi = 0, n = pickedSgroups.Count; pi < n; pi++)
                    {
                        // if sgroup is an uncontracted expansion of an abbreviation, then don't show the contract menu option
                        Sgroup sgroup = (Sgroup)pickedSgroups[pi];
                        // The leaving-group and expanded tests match the CONTRACTATOM branch,
                        // without its sequence exception.
                        if (sgroup.ExpandedFlag)
                        {

                            if (sgroup.Type == "SUP" && sgroup.SuperatomClass.Equals("LGRP"))
                            {
                                if (sgroup.AtomCount != 1 || sgroup.HasChangedMark() != 0)
                                {
                                    continue;
                                }
                            }                            
                            isValid = true;
                            break;                                                     
                        }
                    }
                    if (isValid)
                    {
                        bool lGroupExist = false;
                        if (pickedSgroups != null && pickedSgroups.Count == 1)
                        {
                            SequenceUnit su = (pickedSgroups[0] as Sgroup).RelatedSeqUnit;
                            ArrayList attachmentPointsSgs = (pickedSgroups[0] as Sgroup).GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                            if (attachmentPointsSgs != null)
                            {
                                foreach (AttachmentPointSgroup aps in attachmentPointsSgs)
                                {
                                    Atom leavingAtom = aps.LeavingAtom;
                                    if ((leavingAtom != null) && (leavingAtom.GetSequenceParent() == null) && (leavingAtom.GetLeavingSgroupParent() == null))
                                        lGroupExist = true;
                                }
                            }

                            // The final test needs one picked group, no loose leaving atom, a
                            // sequence unit, a sequence residue, and a structure that differs from
                            // its template.
                            if (!lGroupExist && (pickedSgroups != null && pickedSgroups.Count == 1) && (su != null) && (pickedSgroups[0] as Sgroup).IsSequenceAbbreviation() && Sgroup.IsDifferentStructureFromTemplate(pickedSgroups[0] as Sgroup, Editor.Molecule))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Bond form of HasAnyExpandedAtom, with the same tests and the same overwrite of
        /// pickedSgroups. The groups come from each bond's first atom.
        /// </summary>
        private bool HasAnyExpandedBond(CALSARIX.Draw.Rendering.Canvas canvas)
        {
            Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
            ArrayList bondSelection = (ArrayList)selectedObjectsHash[Bond.OTYPE];
            if (childObject == null && (selectedObjectsHash.Count == 0) && molecule.BondCount > 0)
            {
                bondSelection = molecule.Bonds;
            }
            if (bondSelection != null)
            {
                pickedSgroups = GetSuperSgroupParentsWithLeastChildren(bondSelection);

                if (pickedSgroups.Count > 0)
                {
                    bool isValid = false;
                    for (int pi = 0, n = pickedSgroups.Count; pi < n; pi++)
                    {
                        // if the parent is an uncontracted expansion of an abbreviation the don't show the contract menu option
                        Sgroup sgroup = (Sgroup)pickedSgroups[pi];
                        if (sgroup.ExpandedFlag)
                        {
                            if (sgroup.Type == "SUP" && sgroup.SuperatomClass.Equals("LGRP"))
                            {
                                if (sgroup.AtomCount != 1 || sgroup.HasChangedMark() != 0)
                                {
                                    continue;
                                }
                            }                        
                            isValid = true;
                            break;                                                     
                        }
                    }
                    if (isValid)
                    {
                        bool lGroupExist = false;
                        if (pickedSgroups != null && pickedSgroups.Count == 1)
                        {
                            SequenceUnit su = (pickedSgroups[0] as Sgroup).RelatedSeqUnit;
                            ArrayList attachmentPointsSgs = (pickedSgroups[0] as Sgroup).GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                            if (attachmentPointsSgs != null)
                            {
                                foreach (AttachmentPointSgroup aps in attachmentPointsSgs)
                                {
                                    Atom leavingAtom = aps.LeavingAtom;
                                    if ((leavingAtom != null) && (leavingAtom.GetSequenceParent() == null) && (leavingAtom.GetLeavingSgroupParent() == null))
                                        lGroupExist = true;
                                }
                            }

                            if (!lGroupExist && (pickedSgroups != null && pickedSgroups.Count == 1) && (su != null) && (pickedSgroups[0] as Sgroup).IsSequenceAbbreviation() && Sgroup.IsDifferentStructureFromTemplate(pickedSgroups[0] as Sgroup, Editor.Molecule))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Runs change-mark checks on a molecule's groups. It is skipped in sequence view, while a
        /// template is being saved, and when the preference shows sequences and no view is set.
        /// </summary>
        public void CheckAbbreviationsAreValid(Molecule m)
        {
            // Skip if in sequence view
            if (this.Editor.Molecule == null || this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.SequenceView
                || this.Editor.IsSavingSCSRTemplate) // when saving SCSR template, no check mark or color for attachement point should appear
            {
                return;
            }
            // no explicit view, but the preference is to show sequence
            if (this.Editor.Molecule.SequenceView == Molecule.SequenceViewEnum.None && this.Editor.Renderer.prefs.ShowSequenceView)
            {
                // nothing to do indeed
                return;
            }
            // Sgroup children of the molecule argument. The skip tests above read the editor's
            // molecule instead.
            ArrayList children = m.GetChildrenOfType(Sgroup.OTYPE);
            if (children != null)
            {

                foreach (Sgroup sg in children)
                {
                    // Returns as soon as any group is a standard residue tied to a sequence unit,
                    // or has a display name, so nothing in such a molecule is checked.
                    if ((sg.IsStandardAminoAcidsDNARNA && sg.RelatedSeqUnit != null) || sg.DisplayName != string.Empty)
                    {
                        return;
                    }
                }
            }
            ArrayList todelete = new ArrayList();
            if (children != null)
            {
                // Walks backwards with a bounds check, since CheckMarks can destroy groups during
                // the pass.
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    if (i < children.Count)
                    {
                        Sgroup sg = children[i] as Sgroup;
                        // A leaving group with exactly one atom and a change mark of at least 2 is
                        // deleted. Every other group is checked and has its marks cleared.
                        if ((!sg.SuperatomClass.Equals("LGRP") || ((int)sg.HasChangedMark() < 2) || sg.AtomCount != 1))
                        {
                            CheckMarks(sg);
                            sg.RemoveChangedMarks();
                        }
                        else
                        {
                            todelete.Add(sg);
                        }
                    }
                }
                // Deletion waits until after the pass so that the children list is not changed
                // while it is walked.
                foreach (Sgroup _todelete in todelete)
                {
                    // Groups are destroyed in the order they were collected, which is last child
                    // first because the scan ran backwards.
                    _todelete.Destroy();
                }
            }
        }
        /// <summary>
        /// Returns the distinct atoms bonded to fromAtom that are not in theSgroup's atom list,
        /// found through fromAtom's bond parents. The list is empty, never null, when there are
        /// none.
        /// </summary>
        protected ArrayList GetAlphaAtomsNotInSgroup(Sgroup theSgroup, Atom fromAtom)
        {
            ArrayList nAtoms = new ArrayList();

            //Get the bonds
            ArrayList bonds = fromAtom.GetParentsOfType(Bond.OTYPE);

            //If any bonds
            if (bonds != null && bonds.Count > 0)
            {
                //Go through them
                foreach (Bond bond in bonds)
                {
                    //Get the other atom
                    Atom otherAtom = bond.GetOtherAtom(fromAtom);
                    //If not in sgroup
                    if (!theSgroup.Atoms.Contains(otherAtom))
                    {
                        if (!nAtoms.Contains(otherAtom))
                        {
                            nAtoms.Add(otherAtom);
                        }
                    }
                }
            }
            return nAtoms;
        }
        /// <summary>
        /// Returns the attachment-point groups of theSgroup whose attachment atom is attachAtom,
        /// compared by reference. The list is empty when none match.
        /// </summary>
        protected ArrayList GetAttachmentPointSgroups(Sgroup theSgroup, Atom attachAtom)
        {
            System.Collections.ArrayList ret = new ArrayList();
            System.Collections.ArrayList attachSgroups = theSgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (attachSgroups != null)
            {
                //Go through all the attach points
                foreach (AttachmentPointSgroup aps in attachSgroups)
                {
                    if (aps.AttachmentAtom == attachAtom)
                    {
                        ret.Add(aps);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Relabels a group as the given abbreviation. One-letter groups use the one-letter name
        /// when there is one and fall back to the display name.
        /// </summary>
        protected Sgroup ProcessSgroup(Sgroup toProcess, Abbreviation processInto, Molecule useForCorrespondence)
        {
            Sgroup ret = toProcess;
            // set text
            if (toProcess != null && processInto != null)
            {
                ret.DisplayName = processInto.DisplayName;
                // Example: with ThreeLetterDisplay false and no one-letter name, the text becomes
                // the display name. A null group or abbreviation returns toProcess unchanged.
                ret.Text = !ret.ThreeLetterDisplay ? (processInto.OneLetterDisplayName != null ? processInto.OneLetterDisplayName : processInto.DisplayName) : processInto.DisplayName;
                ret.SuperatomClass = processInto.MolType;
            }
            return ret;
        }

        /// <summary>
        /// Checks one group for structural change marks and, for an unclassed group, asks the user
        /// to rename it, keep the name, or remove the abbreviation. Groups whose class starts with
        /// "MOD" or "XLINK" are never touched.
        /// </summary>
        public void CheckMarks(Sgroup sgroup)
        {
            // The label is saved before any change, so both dialogs suggest and compare against
            // the original name.
            string previousLabel = sgroup.Text;
            if (sgroup.SuperatomClass.StartsWith("MOD") || sgroup.SuperatomClass.StartsWith("XLINK"))
            {
                return;
            }
            bool workingWithDuplicate = false;
            // An expanded sequence residue with any change mark is first updated through the
            // molecule. Then, because it has a class, the method returns.
            if (sgroup.IsSequenceAbbreviation() && sgroup.ExpandedFlag && sgroup.HasChangedMark() != 0)
            {
                Editor.Molecule.CheckSequenceSgroupUpdate(sgroup, this.Editor.Renderer.prefs.LabelHeight);
            }
            // If we enter this sharp bracket, then no work is done.
            if (sgroup.SuperatomClass.Length > 0)
            {
                return;
            }


            // The change mark is read after the class test, so only groups with an empty class
            // reach the dialogs.
            Sgroup.AbbrevChangeMarks changedMark = sgroup.HasChangedMark();

            // Bits in mask 12 trigger the first rename dialog. Yes renames, OK removes the
            // abbreviation, and any other result leaves it unchanged.
            if (((int)changedMark & 12) != 0)
            {
                bool continuing = false;
                RenameAbbreviationDialog2 rad = new RenameAbbreviationDialog2(this.Editor.Integrator as Form, "Rename Abbreviation");
                // The loop shows the dialog again after a refused name or a declined confirmation.
                // It ends on an accepted name, a removal, or any other dialog result.
                while (true)
                {
                    // Suggests the old label with "*" appended, unless the label is already 68
                    // characters or longer.
                    rad.AbbreviationName = previousLabel.Length < 68 ? previousLabel + "*" : previousLabel;
                    // The group is highlighted only while the modal dialog is open.
                    SetHighlightOnSgroup(sgroup, true);
                    rad.ShowDialog();
                    SetHighlightOnSgroup(sgroup, false);
                    if (rad.DialogResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The typed name is compared with the original label, ignoring case unless
                        // MakeSequenceToolCaseSensitive is set. With that preference off, "Boc"
                        // and "boc" count as the same name.
                        string val = rad.AbbreviationName;
                        // At this point, duplicate names are possible - so we appear to be working with one.
                        if (string.Compare(previousLabel, val, !this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive) == 0)
                        {
                            if (!workingWithDuplicate)
                            {
                                if (Sgroup.StandardAbbreviations != null)
                                {
                                    if ((Sgroup.GetAbbreviationWithDisplayName(val, sgroup.SuperatomClass, true, sgroup.Molecule) != null) ||
                                    (Sgroup.GetAbbreviationWithOneLetterDisplayName(val, sgroup.SuperatomClass, true, sgroup.Molecule) != null))
                                    {
                                        MessageBox.Show(ExpandContractAbbreviationTool._sequenceNamingDuplication, "Duplicate naming of Sequence Abbreviation");
                                        continue;
                                    }
                                }
                                // Keeping the same name needs Yes in DisplayWarning. Anything else
                                // reopens the dialog.
                                if (DisplayWarning(sgroup) != DialogResult.Yes)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (MessageBox.Show(_sequenceRenameWarning, "Duplicate naming of Sequence Abbreviation", MessageBoxButtons.OKCancel) != DialogResult.OK)
                                {
                                    continue;
                                }
                            }
                        }

                        // Any name that matches a standard abbreviation, whether three-letter or
                        // one-letter display, is refused and the dialog opens again.
                        if (Sgroup.StandardAbbreviations != null)
                        {
                            if ((Sgroup.GetAbbreviationWithDisplayName(val, sgroup.SuperatomClass, true, sgroup.Molecule) != null) ||
                            (Sgroup.GetAbbreviationWithOneLetterDisplayName(val, sgroup.SuperatomClass, true, sgroup.Molecule) != null))
                            {
                                MessageBox.Show(ExpandContractAbbreviationTool._sequenceNamingDuplication, "Duplicate naming of Sequence Abbreviation");
                                continue;
                            }
                        }
                        // continuing is true only for an accepted name, whether new or kept.
                        continuing = true;
                        break;
                    }
                    else if (rad.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        // OK means remove, after the remove warning. A declined warning reopens
                        // the rename dialog.
                        if (DisplayRemoveWarning(sgroup) != DialogResult.Yes)
                        {
                            continue;
                        }
                        sgroup.Destroy();
                        // The return skips the bond cleanup and the second dialog block.
                        return;
                    }
                    else
                    {
                        break;
                    }
                }
                if (continuing)
                {
                    // Text and display name become the accepted name, and any pseudo-atom code is
                    // dropped.
                    sgroup.Text = rad.AbbreviationName;
                    sgroup.DisplayName = sgroup.Text;
                    if (sgroup.PseudoatomCode.Length > 0)
                    {
                        sgroup.RemoveProperty(Sgroup.PSEUDOATOMCODE);
                    }
                    // collect all atoms that connect to.

                    ArrayList atoms = sgroup.Atoms;

                    // max is read once, so entries appended to atoms during this loop are not
                    // visited by the loop itself. They are reached through followandadd's own
                    // recursion.
                    int max = atoms.Count;
                    for (int j = 0; j < max; j++)
                    {
                        Atom atom = (Atom)atoms[j];
                        if (atom != null)
                        {
                            if (atom.BondCount != 0)
                            {
                                ArrayList listOfBonds = atom.Bonds;
                                foreach (Bond b in listOfBonds)
                                {
                                    // Only bonds the group does not own lead outward. followandadd
                                    // then pulls in the atoms reachable from the atom at the far
                                    // end.
                                    if (!sgroup.HasChild(b))
                                    {
                                        followandadd(sgroup, atoms, b.GetOtherAtom(atom));
                                    }
                                }
                            }
                        }
                    }
                    // Nesting is fixed before the connecting bonds are rebuilt.
                    UpdateSgroupHierarchy(sgroup);
                    sgroup.UpdateConnectingBond();
                    return;
                }

                // Bonds with both ends inside or both ends outside the group are dropped from the
                // list that was fetched. The connecting bonds are then rebuilt.
                ArrayList sgroupBonds = sgroup.GetChildrenOfType(Bond.OTYPE);
                ArrayList sgroupAtoms = sgroup.Atoms;
                if (sgroupBonds != null)
                {
                    for (int i = sgroupBonds.Count - 1; i >= 0; i--)
                    {
                        Bond bond = (Bond)sgroupBonds[i];
                        bool firstInside = sgroupAtoms.Contains(bond.Atoms[0]);
                        bool secondInside = sgroupAtoms.Contains(bond.Atoms[1]);
                        if (firstInside == secondInside)
                        {
                            sgroupBonds.RemoveAt(i);
                        }
                    }
                }
                // This cleanup path is reached only when the first dialog closed with a result
                // other than Yes or OK.
                sgroup.UpdateConnectingBond();
            }
            
            // Looking for a modification of this group
            if (((int)changedMark & 50) != 0)
            {
                // A mark that matches both masks reaches this second dialog only after the first
                // one closed without Yes or OK.
                bool continuing = false;
                // can modify this name!
                RenameAbbreviationDialog rad = new RenameAbbreviationDialog(this.Editor.Integrator as Form, "Rename Abbreviation");
                while (true)
                {
                    // Unlike the first dialog, the suggestion is the old label itself, with no "*"
                    // added.
                    rad.AbbreviationName = previousLabel;
                    SetHighlightOnSgroup(sgroup, true);
                    rad.ShowDialog();
                    SetHighlightOnSgroup(sgroup, false);
                    if (rad.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        string val = rad.AbbreviationName;
                        // Keeping the same name with workingWithDuplicate false asks for
                        // confirmation. That variable is never set to true above.
                        if (string.Compare(previousLabel, val, !this.Editor.Renderer.prefs.MakeSequenceToolCaseSensitive) == 0)
                        {
                            if (!workingWithDuplicate)
                            {
                                if (DisplayWarning(sgroup) != DialogResult.Yes)
                                {
                                    continue;
                                }
                                continuing = true;
                            }
                            else
                            {
                                sgroup.SetSequenceModified();
                                sgroup.RemoveChangedMarks();
                            }
                            break;
                        }

                        if (Sgroup.StandardAbbreviations != null)
                        {
                            if ((Sgroup.GetAbbreviationWithDisplayName(val, sgroup.SuperatomClass, true, sgroup.Molecule) != null) ||
                            (Sgroup.GetAbbreviationWithOneLetterDisplayName(val, sgroup.SuperatomClass, true, sgroup.Molecule) != null))
                            {
                                MessageBox.Show(_sequenceNamingDuplication, "Duplicate naming of Sequence Abbreviation");
                                continue;
                            }
                        }

                        // At this point, duplicate names are possible
                        continuing = true;
                        // Renaming a sequence residue drops its attachment points and their
                        // leaving groups, then clears the class, so the group is no longer a
                        // sequence abbreviation.
                        if (!sgroup.IsSequenceAbbreviation())
                        {
                            // A non-sequence group just takes the new name.
                            break;
                        }
                        ArrayList attachmentPointsSgs = sgroup.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                        if (attachmentPointsSgs != null)
                        {
                            // Walks backwards because destroying attachment points can change the
                            // child list.
                            for (int i = attachmentPointsSgs.Count - 1; i >= 0; i--)
                            {
                                AttachmentPointSgroup aps = attachmentPointsSgs[i] as AttachmentPointSgroup;
                                if (aps.LeavingAtom != null)
                                {
                                    if (aps.LeavingAtom.GetLeavingSgroupParent() != null)
                                    {
                                        aps.LeavingAtom.GetLeavingSgroupParent().Destroy();
                                    }
                                }
                                aps.Destroy();
                            }
                        }
                        sgroup.SuperatomClass = "";
                        break;
                    }
                    else if (rad.DialogResult == System.Windows.Forms.DialogResult.No)
                    {
                        // No removes the group after confirmation. continuing stays false, so only
                        // the dispose below runs.
                        if (DisplayRemoveWarning(sgroup) != DialogResult.Yes)
                        {
                            continue;
                        }
                        sgroup.Destroy();
                        break;
                    }
                    else
                    {
                        break;
                    }
                }
                if (continuing)
                {
                    sgroup.Text = rad.AbbreviationName;
                    sgroup.DisplayName = sgroup.Text;
                    if (sgroup.PseudoatomCode.Length > 0)
                    {
                        sgroup.RemoveProperty(Sgroup.PSEUDOATOMCODE);
                    }
                    // collect all atoms that connect to.

                    if(((int)changedMark & 48) != 0 )
                    {
                        // Atoms are pulled in only when the mark shares a bit with 48. A rename
                        // with other bits changes just the text.
                        ArrayList atoms = sgroup.Atoms;

                        int max = atoms.Count;
                        for (int j = 0; j < max; j++)
                        {
                            Atom atom = (Atom)atoms[j];

                            if (atom != null)
                            {
                                if (atom.BondCount != 0)
                                {
                                    ArrayList listOfBonds = atom.Bonds;
                                    foreach (Bond b in listOfBonds)
                                    {
                                        if (!sgroup.HasChild(b))
                                        {
                                            followandadd(sgroup, atoms, b.GetOtherAtom(atom));
                                        }
                                    }
                                }
                            }
                        }
                        UpdateSgroupHierarchy(sgroup);
                        sgroup.UpdateConnectingBond();
                    }
                }
                // Only this dialog is disposed. The one in the first branch is not.
                rad.Dispose();
            }
        }
        /// <summary>
        /// Adds to exclusion every bond and atom reachable from outerAtom without going back
        /// through pickedBond.
        /// </summary>
        private void GetConnected(Bond pickedBond, Atom outerAtom, ref ArrayList exclusion)
        {
            if (pickedBond != null && outerAtom != null && exclusion != null)
            {
                if (!exclusion.Contains(pickedBond))
                {
                    exclusion.Add(pickedBond);
                }
                if (!exclusion.Contains(outerAtom))
                {
                    exclusion.Add(outerAtom);
                }
                ArrayList outerBondList = outerAtom.Bonds;
                if (outerBondList != null)
                {
                    for (int i = 0, n = outerBondList.Count; i < n; i++)
                    {
                        Bond outerBond = (Bond)outerBondList[i];
                        // A bond already in exclusion is not followed again, and that stops
                        // cycles. In a ring, the walk ends when it reaches an atom already added.
                        if (outerBond != pickedBond && !exclusion.Contains(outerBond))
                        {
                            Atom otherAtom = outerBond.GetOtherAtom(outerAtom);
                            if (!(exclusion.Contains(otherAtom)))
                            {
                                GetConnected(outerBond, otherAtom, ref exclusion);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fixes nesting with other groups that share this group's atoms. A group with the same
        /// atoms and no group parent is made a child of this one. A group with different atoms
        /// loses any direct link in either direction.
        /// </summary>
        private void UpdateSgroupHierarchy(Sgroup sgroup)
        {
            if (sgroup.AtomCount <= 0)
            {
                return;
            }
            ArrayList parents = null;
            // Other groups that share any atom with this one are collected once each.
            foreach (Atom a in sgroup.Atoms)
            {
                ArrayList pars = a.GetParentsOfType(Sgroup.OTYPE);
                if (pars != null)
                {
                    if (parents == null)
                    {
                        parents = new ArrayList();
                    }
                    foreach (Sgroup pg in pars)
                    {
                        if (pg != sgroup && parents.IndexOf(pg) < 0)
                        {
                            parents.Add(pg);
                        }
                    }
                }
            }
            if (parents != null)
            {
                foreach (Sgroup pg in parents)
                {
                    bool hasSameAtoms = Sgroup.HasSameAtoms(sgroup, pg);
                    if (hasSameAtoms)
                    {
                        // A same-atom group that already has an Sgroup parent is left where it is.
                        if (pg.GetParent(Sgroup.OTYPE) == null)
                        {
                            // should be parent
                            sgroup.AddChild(pg);
                        }
                    }
                    else
                    {
                        // Only a direct child link in either direction is removed.
                        if (sgroup.HasChild(pg))
                        {
                            sgroup.RemoveChild(pg);
                        }
                        else if (pg.HasChild(sgroup))
                        {
                            pg.RemoveChild(sgroup);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Highlights a group's atoms and inner bonds while a dialog is open, using a thin dot
        /// width. The old width is kept in a field, so calls must come in on/off pairs. Two "on"
        /// calls in a row would store the thin width as the one to restore.
        /// </summary>
        private void SetHighlightOnSgroup(Sgroup toHighlight, bool toValue)
        {
            if (toHighlight != null && toHighlight.AtomCount > 0)
            {
				ArrayList altered = toHighlight.InsideBonds;

                // Highlights go to the group's own molecule, or to the editor's molecule when the
                // group has none.
                Molecule highlightInMol = toHighlight.Molecule != null ? toHighlight.Molecule : this.Editor.Molecule;
                if (toValue)
                {                    
                    highlightInMol.AddHighlightChildren(toHighlight.Atoms, false);
                    if (altered != null && altered.Count > 0)
                    {
                        highlightInMol.AddHighlightChildren(altered, false);
                    }
					atomhighlightdotwidth = this.Editor.Renderer.Preferences.AtomHighlightDotWidth;
					this.Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
				}
                else
                {
                    highlightInMol.RemoveHighlightChildren(toHighlight.Atoms);
                    if (altered != null && altered.Count > 0)
                    {
                        highlightInMol.RemoveHighlightChildren(altered);
                    }
                    this.Editor.Renderer.Preferences.AtomHighlightDotWidth = atomhighlightdotwidth;
                }
                // Redrawing shows the highlight change at once.
                this.Editor.Renderer.Refresh();
            }
        }

        /// <summary>
        /// Same pairing rule as the group highlight: the saved dot width is overwritten by each
        /// "on" call.
        /// </summary>
        private void SetHighlight(ArrayList objs, bool toValue)
        {
			if (toValue)
            {
                this.Editor.Molecule.AddHighlightChildren(objs, false);
                atomhighlightdotwidth = this.Editor.Renderer.Preferences.AtomHighlightDotWidth;
                this.Editor.Renderer.Preferences.AtomHighlightDotWidth = 0.1;
            }
            else
            {
                this.Editor.Molecule.RemoveHighlightChildren(objs);
                this.Editor.Renderer.Preferences.AtomHighlightDotWidth = atomhighlightdotwidth;
            }
            this.Editor.Renderer.Refresh();
        }

        /// <summary>
        /// Sets hasBondStereo when the bond is a stereo bond. The flag is never cleared here.
        /// </summary>
        private void SetSpecialCharacteristics(CheckSpecialCharacteristics characteristics, Bond b)
        {
            if (b.IsStereoBond())
            {
                characteristics.hasBondStereo = true;
            }
        }
        /// <summary>
        /// A non-zero charge, valence, radical, isotope or mapping number, and any DAT, LINKNODE or
        /// MUL parent group, each set their own flag.
        /// </summary>
        private void SetSpecialCharacteristics(CheckSpecialCharacteristics characteristics, Atom a)
        {
            if (a.Charge != 0)
            {
                characteristics.hasAtomCharge = true;
            }
            if (a.Valence != 0)
            {
                characteristics.hasAtomValence = true;
            }
            if (a.Radical != 0)
            {
                characteristics.hasAtomRadical = true;
            }
            if (a.Isotope != 0)
            {
                characteristics.hasAtomMassDifference = true;
            }
            if (a.AtomAtomMappingNumber != 0)
            {
                characteristics.hasAtomAtomMappingNumber = true;
            }
            if (this.HasSgroupsOfType(a, "DAT"))
            {
                characteristics.hasDataSgroup = true;
            }
            if (this.HasSgroupsOfType(a, "LINKNODE"))
            {
                characteristics.hasLinknodeSgroup = true;
            }
            if (this.HasSgroupsOfType(a, "MUL"))
            {
                characteristics.hasMultiSgroup = true;
            }
        }
        /// <summary>
        /// True when an Sgroup parent has the given type. Data groups with the residue attachment
        /// order field are ignored.
        /// </summary>
        private bool HasSgroupsOfType(ChemObject a, string theType)
        {
            ArrayList parents = a.GetParentsOfType(Sgroup.OTYPE);
            if (parents != null)
            {
                foreach (Sgroup parent in parents)
                {
                    if (parent.Type.Equals(theType))
                    {
                        if (theType.Equals("DAT"))
                        {
                            string fieldDesc = parent.GetStringProperty(Sgroup.FIELDDESCRIPTION);
                            if (fieldDesc != null && fieldDesc.Equals("CALSARIX_RESIDUE_ATTACHMENT_ORDER"))
                            {
                                // Residue attachment-order data groups are passed over, so they
                                // never count as data groups.
                                continue;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Copies atoms outside the group, reached from a, into sgroupCopy and sgFrag, along with
        /// bonds and their order and stereo. Special features found on the way are recorded.
        /// </summary>
        private void CollectAtomsAndBonds(Sgroup sgroup, Molecule sgroupCopy, Fragment sgFrag, Atom a, Atom aCopy, Bond b, ArrayList dealtWith, CheckSpecialCharacteristics characteristics)
        {
            // dealtWith stops revisits. Atoms inside the group are not copied, so the walk stops
            // at the group boundary.
            if (!sgroup.Atoms.Contains(a) && !dealtWith.Contains(a))
            {
                Atom aCopy1 = new Atom(a);
                SetSpecialCharacteristics(characteristics, a);
                sgroupCopy.AddChild(aCopy1);
                sgFrag.AddChild(aCopy1);
                // The new bond joins the previous copy to this one with the original order. Stereo
                // is copied after the bond is added to the fragment.
                Bond copiedBond = sgroupCopy.AddBond(aCopy, aCopy1, b.Order);
                sgFrag.AddChild(copiedBond);
                copiedBond.Stereo = b.Stereo; 
                SetSpecialCharacteristics(characteristics, b);
                dealtWith.Add(a);
                foreach (Bond bb in a.Bonds)
                {
                    // Every neighbour is visited, including the atom the walk came from, which the
                    // group test or dealtWith then stops.
                    CollectAtomsAndBonds(sgroup, sgroupCopy, sgFrag, bb.GetOtherAtom(a), aCopy1, bb, dealtWith, characteristics);
                }
            }
        }
        /// <summary>
        /// Calls AgeUp on the group and on each of its direct atom and bond children.
        /// </summary>
        private void InvalidateSGroup(Sgroup sgroup)
        {
            sgroup.AgeUp();
            ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                foreach (Atom a in atoms)
                {
                    a.AgeUp();
                }
            }
            ArrayList bonds = sgroup.GetChildrenOfType(Bond.OTYPE);
            if (bonds != null)
            {
                foreach (Bond b in bonds)
                {
                    b.AgeUp();
                }
            }
        }
        /// <summary>
        /// Contracts the Sgroups of a fragment that has a sequence. A null fragment, or one without
        /// a sequence, is ignored. Groups already contracted are filtered out inside
        /// ContractOrExpandAbbrev.
        /// </summary>
        private void ContractAbbrev(Fragment frag)
        {
            if (frag == null || !frag.HasSequence())
            {
                return;
            }
            ArrayList sgList = frag.GetChildrenOfType(Sgroup.OTYPE); ;
            if (sgList != null)
            {
                ContractAbbrev(sgList);
            }
        }
        /// <summary>
        /// Contract wrapper over ContractOrExpandAbbrev.
        /// </summary>
        private void ContractAbbrev(ArrayList currentSgroups)
        {
            bool expand = false;
            ContractOrExpandAbbrev(currentSgroups, expand);
        }
        /// <summary>
        /// Expand wrapper over ContractOrExpandAbbrev.
        /// </summary>
        private void ExpandAbbrev(ArrayList currentSgroups)
        {
            bool expand = true;
            ContractOrExpandAbbrev(currentSgroups, expand);
        }

        /// <summary>
        /// Expands (expand = true) or contracts a set of abbreviations. Nested groups are handled
        /// from the inside out. Sequence residues are rebuilt through their sequence unit, and
        /// leaving groups that border the result are pulled in.
        /// </summary>
        private void ContractOrExpandAbbrev(ArrayList currentSgroups, bool expand)
        {
            ArrayList expandSgroups = new ArrayList();
            // First pass keeps only groups that would change state and have atoms. A group is
            // dropped when one of its parents in the same request also needs the change, because
            // acting on the parent covers it.
            foreach (Sgroup s in currentSgroups)
            {
                if (s.ExpandedFlag != expand && s.AtomCount > 0)
                {
                    ArrayList parBig = s.GetParentsOfType(Sgroup.OTYPE);
                    bool onlyAdd = true;
                    if (parBig != null && parBig.Count > 0)
                    {
                        foreach (Sgroup parentSgroup in parBig)
                        {
                            if (currentSgroups.Contains(parentSgroup) && expand != parentSgroup.ExpandedFlag)
                            {
                                onlyAdd = false;
                                break;
                            }
                        }
                    }
                    if (onlyAdd)
                    {
                        expandSgroups.Add(s);
                    }
                }
            }
            // If nothing would change, the method returns before the stereo, realignment and
            // data-label steps at the end.
            if (expandSgroups.Count == 0)
            {
                return;
            }
            currentSgroups = expandSgroups;
            ArrayList canAct = new ArrayList();
            ArrayList cantAct = new ArrayList();
            // Second pass splits the groups. A group with none of its own child groups in the
            // request can act now (canAct). One that still holds such a child must wait (cantAct).
            foreach (Sgroup s in currentSgroups)
            {
                if (s.ExpandedFlag != expand)
                {
                    ArrayList childBig = s.GetChildrenOfType(Sgroup.OTYPE);
                    ArrayList parBig = s.GetParentsOfType(Sgroup.OTYPE);
                    bool onlyCan = true;
                    if (childBig != null && childBig.Count > 0)
                    {
                        foreach (Sgroup childSgroup in childBig)
                        {
                            if (currentSgroups.Contains(childSgroup))
                            {
                                onlyCan = false;
                                break;
                            }
                        }
                    }
                    if (onlyCan)
                    {
                        canAct.Add(s);
                    }
                    else
                    {
                        cantAct.Add(s);
                    }
                }
            }
            // If only waiting groups exist, they are processed anyway rather than recursing
            // forever.
            if (canAct.Count == 0)
            {
                if (cantAct.Count == 0)
                {
                    return;
                }
            }
            else
            {
                // When both lists have groups, the ready ones are processed by a recursive call
                // first, and this call then goes on with the waiting ones. That way inner groups
                // change state before their outer groups.
                if (cantAct.Count != 0)
                {
                    ContractOrExpandAbbrev(canAct, expand);
                    currentSgroups = cantAct;
                }
            }
            ArrayList toExpand = new ArrayList();
            // Ages every affected group, with its atoms and bonds, so cached drawing data is
            // rebuilt after the change.
            foreach (Sgroup s in currentSgroups)
            {
                this.InvalidateSGroup(s);
            }
            if (!expand)
            {
                // On contract, groups are inserted at the front, so they are handled in reverse of
                // request order. Non-sequence groups get their rename or modify prompt before
                // contraction.
                foreach (Sgroup s in currentSgroups)
                {
                    if (!toExpand.Contains(s))
                    {
                        toExpand.Insert(0, s);
                        if (!s.IsSequenceAbbreviation())
                        {
                            this.CheckMarks(s);
                        }
                    }
                }
            }
            else
            {
                // On expand, a clone is used because the loop below replaces and inserts entries
                // in toExpand.
                toExpand = currentSgroups.Clone() as ArrayList;
            }
            if (toExpand != null)
            {
                // The count is read on every pass, since neighbouring leaving groups and
                // replacement groups can be added to toExpand while it is walked.
                for (int i = 0; i < toExpand.Count; i++)
                {
                    Sgroup sg = (Sgroup)toExpand[i];
                    // The change mark is read before this pass changes the group. That value
                    // decides the named-abbreviation step below.
                    Sgroup.AbbrevChangeMarks cm = sg.HasChangedMark();
                    // Set when a contracted residue matches its template and has nothing that
                    // keeps it modified. It can lead to RemoveModification below.
                    bool lgAttached = false;
                    // Groups already in the target state, such as neighbours pulled in below, skip
                    // the state change but still pass through the neighbour and contract steps.
                    if (sg.ExpandedFlag != expand)
                    {
                        if (!expand)
                        {
                            if (sg.IsSequenceAbbreviation())
                            {
                                // The sequence structure is rebuilt before the template
                                // comparison, so that the comparison sees the current atoms.
                                Sgroup.UpdateSequenceStructure(sg, toExpand, this.Editor.Molecule);
                                if (Sgroup.IsDifferentStructureFromTemplate(sg, Editor.Molecule))
                                {
                                    SequenceUnit su = sg.RelatedSeqUnit;
                                    if (su != null)
                                    {
                                        // A unit already modified, or one that carries a mutated
                                        // label, keeps its state. Only a plain unit is newly
                                        // marked as modified.
                                        if (!su.IsModified && su.MutatedLabel == string.Empty)
                                        {
                                            su.SetModified();
                                        }
                                    }
                                    else
                                    {
                                        sg.SetSequenceModified();
                                    }
                                }
                                else
                                {
                                    // Matches the template. It is still marked modified if other
                                    // structure is attached. Otherwise, when there is no crosslink
                                    // partner (or the partner is itself) and no modification that
                                    // the granular template group can keep, the modification is
                                    // dropped further down (lgAttached).
                                    ArrayList attchedStruct = sg.GetAttachedStructure();
                                    if (attchedStruct != null && attchedStruct.Count > 0)
                                    {
                                        SequenceUnit su = sg.RelatedSeqUnit;
                                        if (su != null && !su.IsModified)                                        
                                            su.SetModified();                                        
                                        else
                                            sg.SetSequenceModified();
                                    }
                                    else if ((sg.GetOtherCrosslinkedResidue() == null || sg.GetOtherCrosslinkedResidue() == sg)
                                        && (sg.RelatedSeqUnit == null || !sg.RelatedSeqUnit.IsModified || !Sgroup.IsAvailableInGranularBaseTemplateGroup(sg)))
                                    {
                                        lgAttached = true;
                                    }
                                }
                            }
                            else
                            {
                                // On non-sequence contraction, bonds from this group's atoms to
                                // atoms in other groups are first added to this group.
                                this.UpdateConnectingBonds(sg);
                            }
                        }
                        else
                        {
                            // Expansion can return a new group object. The new one replaces the
                            // old in toExpand at the same index, so the loop index stays valid.
                            Sgroup newSgs = this.ExpandFromAbbreviationName(sg, Editor.Molecule);
                            
                            if (newSgs != sg)
                            {
                                // The flipped state is carried over to the expanded copy, and the
                                // flag is then cleared on the result.
                                if (sg.IsSequenceAbbreviation() && sg.FlippedFlag)
                                {
                                    newSgs.FlipSequenceAbbrev();
                                }
                                toExpand.Remove(sg);
                                CheckMarks(newSgs);
                                toExpand.Insert(i, newSgs);
                                // The expanded copy starts with no initial change mark, so later
                                // checks compare against the state after expansion.
                                newSgs.InitialChangedMark = 0;
							}
                            sg = newSgs;
                            // FlippedFlag is cleared on the group in use, whether or not it was
                            // replaced.
                            sg.FlippedFlag = false;
                        }
                        // The state is written as a property here, and the ExpandedFlag setter is
                        // applied to all of toExpand after the loop.
                        sg.SetProperty(Sgroup.EXPANDEDFLAG, expand ? true : false);
                        // Repositioning uses the renderer's label height.
                        sg.RepositionStructureOnExpandContract(expand, this.Editor.Renderer.Preferences.LabelHeight);
                        if (lgAttached)
                        {
                            SequenceUnit sru = sg.RelatedSeqUnit;
                            if (sru != null)
                            {
                                if (sru.IsModified)
                                {
                                    // Removing the modification gives back a different
                                    // abbreviation, and that one takes the slot in toExpand.
                                    toExpand.Remove(sg);
                                    sru.RemoveModification(Editor.Renderer.prefs.LabelHeight);
                                    toExpand.Insert(i, sru.RelatedAbbrev);
                                }
                            }
                        }
                        // Cys residues have their coordinates cleaned after repositioning.
                        if (sg.IsCysSequence)
                        {
                            Sgroup.CleanCysCoordinates(sg);
                        }
                        // Contracting merges fragments and expanding separates them. Both run
                        // after the repositioning above.
                        if (!expand)
                        {
                            sg.MergeFragmentsOnContract();
                        }
                        else
                        {
                            sg.SeparateFragmentsOnExpand();
                        }

                        // Brackets of connected groups are updated after the state change.
                        sg.UpdateConnectedSgroupBracket();
                    }

                    // Neighbouring leaving groups ("LGRP"), or every neighbour when this group is
                    // itself a leaving group, join the same operation. A leaving-group neighbour
                    // whose change mark is at least 2 and that has exactly one atom is left out.
                    ArrayList nbrBigS = sg.GetNeighborAbbrev();

                    if (nbrBigS != null)
                    {
                        foreach (Sgroup bigS in nbrBigS)
                        {
                            if ("LGRP".Equals(bigS.SuperatomClass) || "LGRP".Equals(sg.SuperatomClass))
                            {
                                if (toExpand.IndexOf(bigS) < 0 && !toExpand.Contains(bigS))
                                {
                                    if ("LGRP".Equals(bigS.SuperatomClass))
                                    {
                                        if ((int)bigS.HasChangedMark() < 2 || bigS.AtomCount != 1)
                                        {
                                            CheckMarks(bigS);
                                            toExpand.Add(bigS);
                                        }
                                    }
                                    else
                                    {
                                        CheckMarks(bigS);
                                        toExpand.Add(bigS);
                                    }
                                }
                            }
                        }
                    }

                    if (!expand)
                    {
                        // Only groups without bit 2 in their change mark are contracted to a named
                        // abbreviation. A marked group keeps its own structure.
                        bool markedChanged = ((int)cm & 2) != 0;
                        bool sharedNeighbor = false;
                        if (!markedChanged)
                        {
                            ArrayList outerAtoms = new ArrayList();
                            ArrayList outerAbbrevs = new ArrayList();
                            // An outer atom reached twice, or two outer atoms inside the same
                            // neighbouring abbreviation, makes a shared neighbour. Such a group is
                            // not converted to a named abbreviation, because it could not be drawn
                            // as a single label.
                            foreach (Atom atom in sg.Atoms)
                            {
                                if (atom.BondCount > 0)
                                {
                                    foreach (Bond bond in atom.Bonds)
                                    {
                                        Atom otherAtom = bond.GetOtherAtom(atom);
                                        if (!sg.Atoms.Contains(otherAtom))
                                        {
                                            if (outerAtoms.Contains(otherAtom))
                                            {
                                                sharedNeighbor = true;
                                                break;
                                            }
                                            outerAtoms.Add(otherAtom);
                                            Sgroup otherAbbrev = otherAtom.GetAbbrevSgroupParent();
                                            if (outerAbbrevs.Contains(otherAbbrev))
                                            {
                                                sharedNeighbor = true;
                                                break;
                                            }
                                            outerAbbrevs.Add(otherAbbrev);
                                        }
                                    }
                                }
                            }
                            if (!sharedNeighbor)
                            {
                                // Contraction to a named form goes through
                                // ConvertFullToInternalSequence. When that returns a different
                                // group, the new group takes this slot in toExpand with its
                                // expanded property written as false.
                                Sgroup contracted = ContractToAbbreviationName(sg);
                                if (contracted != sg)
                                {
                                    contracted.SetProperty(Sgroup.EXPANDEDFLAG, expand ? true : false);
                                    toExpand.Remove(sg);
                                    CheckMarks(contracted);
                                    toExpand.Insert(i, contracted);
                                }
                            }
                        }
                        // A sequence residue is turned into its internal sequence form only when
                        // no shared neighbour was found. Its mutation mark is made drawable again.
                        if (!sharedNeighbor && sg.IsSequenceAbbreviation())
                        {
                            if (!sg.ExpandedFlag && sg.Molecule != null)
                            {
                                Sgroup.ConvertFullToInternalSequence(sg, sg.Molecule);
                            }
                            Sgroup mutationMark = sg.GetMutationData();
                            if (mutationMark != null)
                            {
                                mutationMark.DataRenderFlag = true;
                            }
                        }
                    }
                }

                // The flag is set on every group in the final list, including neighbours and
                // replacement groups added during the loop.
                foreach(Sgroup sg in toExpand)
                {
                    sg.ExpandedFlag = expand;
                }
                ArrayList affectedAtoms = new ArrayList();

                foreach (Sgroup sg in toExpand)
                {                    
                    // Only expansion can expose atoms whose valence is exceeded. Drawing is
                    // refreshed before the valence dialog so that the user sees the new atoms.
                    if (expand && sg.AtomCount > 0)
                    {
                        affectedAtoms.AddRange(sg.Atoms);
                    }
                }
                if (affectedAtoms.Count > 0)
                {
                    // Only atoms whose valence is exceeded are returned. A null result means the
                    // valence dialog is not shown.
                    ICollection offValence = this.Editor.GetExceededValenceAtoms(affectedAtoms);
                    if (offValence != null)
                    {
                        this.Editor.Renderer.UpdateContents();
                        this.Editor.Refresh();

                        this.Editor.DoValenceChange(offValence);
                    }
                }
            }
            Molecule mol = this.Editor.Molecule;
            // Stereo is rebuilt after every expand or contract, even when nothing in the list
            // changed state.
            if (mol.StereoFlag != null)
            {
                mol.StereoFlag.UpdateNeeded = false;
                mol.RebuildAndUpdateStereo(false);
            }
            // Contraction always realigns the sequence. Expansion realigns only granular
            // sequences, and then only the selected fragments.
            if (!expand)
            {
                mol.ReAlignSequence(this.Editor.prefs.SequenceGroupWrapSize, this.Editor.prefs.SequenceGroupBlockSize, this.Editor.prefs.StandardBondLength * 0.8, Sgroup.BaseSequenceHeight);
            }

            if (expand && mol.IsGranularSequence())
            {
                ReAlignSequence();
            }
            // Data labels are removed from the molecule of the first processed group when it has
            // one, otherwise from the editor's molecule.
            if(toExpand != null && toExpand.Count > 0 && (toExpand[0] as Sgroup).Molecule != null)
            {
                mol = (toExpand[0] as Sgroup).Molecule;
            }
            TemplateEditor.RemoveDataLabels(mol);
        }

        /// <summary>
        /// Adds to the group each bond from one of its atoms to an atom that has Sgroup parents,
        /// not including this group. Atoms with no Sgroup parent add nothing.
        /// </summary>
        private void UpdateConnectingBonds(Sgroup sgroup)
        {
            ArrayList atoms = sgroup.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
            {
                for (int i = 0; i < atoms.Count; i++)
                {
                    Atom atom = (Atom)atoms[i];
                    ArrayList bonds = atom.Bonds;
                    if (bonds != null)
                    {
                        for (int j = 0; j < bonds.Count; j++)
                        {
                            Bond bond = (Bond)bonds[j];
                            ArrayList pars = bond.GetOtherAtom(atom).GetParentsOfType(Sgroup.OTYPE);
                            // Example: atom a of this group bonds to atom b, which belongs to
                            // group G. b's Sgroup parents do not include this group, so the bond
                            // is added. A bond to an atom with no Sgroup parent, or to another
                            // atom of this same group, is not added.
                            if (pars != null && pars.IndexOf(sgroup) < 0 && !sgroup.HasChild(bond))
                            {
                                sgroup.AddChild(bond);
                            }
                        }
                    }
                }
            }

        }
        public Sgroup ContractToAbbreviationName(Sgroup sgroup)
        {
            // Contraction delegates to ConvertFullToInternalSequence, using the group's molecule,
            // or the editor's molecule when the group has none.
            return Sgroup.ConvertFullToInternalSequence(sgroup, (sgroup.Molecule != null) ? sgroup.Molecule : this.Editor.Molecule);
        }

        /// <summary>
        /// Turns a contracted group into its full structure, hiding a sequence residue's mutation
        /// mark first. The result is null when no molecule is available.
        /// </summary>
        public Sgroup ExpandFromAbbreviationName(Sgroup sgroup, Molecule molecule)
        {
            if (sgroup.IsSequenceAbbreviation())
            {
                Sgroup maingroup = sgroup.GetMutationData();
                if (maingroup != null)
                {
                    maingroup.DataRenderFlag = false;
                }
            }
            Molecule mol = molecule;
            if (mol == null)
            {
                mol = sgroup.Molecule;
            }
            Sgroup newsg = null;
            if (mol != null)
            {
                // The standard bond length from the preferences is passed for the rebuilt
                // structure.
                newsg = Sgroup.ConvertInternalToFullSequence(sgroup, mol, this.Editor.prefs.StandardBondLength);
            }
            return newsg;                   
        }

        /// <summary>
        /// Places a template at the abbreviation's label position and swaps the main abbreviation
        /// in. If the group showed its pseudo-atom code, the new one shows its own code in
        /// three-letter style.
        /// </summary>
        private Sgroup ReplaceAbbrevWithTemplate(Sgroup sgroup, Molecule template)
        {
            // The template is added at the origin and then centred on the group's label
            // coordinates.
            Molecule resulting = TemplateSupport.AddTemplateToMolecule(sgroup.Molecule != null ? sgroup.Molecule : this.Editor.Molecule, template, 0, 0);

            if (resulting != null)
            {
                resulting.CenterAbbrevTo(sgroup.DataCoord.x, sgroup.DataCoord.y);
                Sgroup abb = resulting.GetMainAbbrev();
                if (abb != null)
                {
                    // ReplaceWithOtherAbbreviation swaps the main abbreviation in. The original
                    // group is returned when no molecule or main abbreviation comes back.
                    sgroup.ReplaceWithOtherAbbreviation(abb);
                    if (sgroup.PseudoatomCode.Length > 0 && sgroup.Text == abb.PseudoatomCode)
                    {
                        abb.Text = abb.PseudoatomCode;
                        abb.ThreeLetterDisplay = true;
                    }
                    return abb;
                }
            }
            return sgroup;
        }

        
        /// <summary>
        /// Single-object form of the lookup. For an atom, the last super-atom parent in the list
        /// wins. For a bond, a result comes only from the fallback through its first atom.
        /// </summary>
        public static Sgroup GetSuperSgroupParent(Node node)
        {
            // Parents might be sgroups that are not superatom - but we care only about superatoms
            Sgroup returnSg = null;
            if (node is Bond)
            {
                ArrayList parents = node.GetParentsOfType(Sgroup.OTYPE);
                bool superfound = false;
                if (parents != null)
                {
                    for (int i = 0; i < parents.Count; i++)
                        {
                        Sgroup sg = (Sgroup)parents[i];
                        if (sg != null)
                        {
                            if ("SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)))
                            {
                                superfound = true;
                            }
                        }
                    }
                }
                // Even when the bond has a super-atom parent of its own, returnSg stays null,
                // because only the fallback path assigns it.
                if (parents == null || !superfound)
                {
                    // try getting atom's sg parent
                    Sgroup sup = (Sgroup)((Bond)node).GetAtom(0).GetParent(Sgroup.OTYPE);
                    if (sup != null)
                    {
                        if ("SUP".Equals(sup.GetStringProperty(Sgroup.TYPE)))
                        {
                            returnSg = sup;
                        }
                    }
                }
            }
            else if (node is Atom)
            {
                ArrayList parents = node.GetParentsOfType(Sgroup.OTYPE);
                if (parents != null)
                {
                    for (int i = 0; i < parents.Count; i++)
                    {
                        Sgroup sg = (Sgroup)parents[i];
                        if (sg != null)
                        {
                            if ("SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)))
                            {
                                returnSg = sg;
                            }
                        }
                    }
                }
            }
            return returnSg;
        }
        /// <summary>
        /// Maps picked atoms, bonds or groups to their super-atom ("SUP") groups, without
        /// duplicates and in first-seen order. A null list gives an empty result, never null.
        /// </summary>
        public static ArrayList GetSuperSgroupParents(ArrayList children)
        {
            // Parents might be sgroups that are not superatom - but we care only about superatoms
            ArrayList ret = ArrayList.Synchronized(new ArrayList(10));
            if (children != null)
            {
                for (int j = 0; j < children.Count; j++)
                {
                    Node child = (Node)children[j];
                    if (child is Bond)
                    {
                        ArrayList parents = child.GetParentsOfType(Sgroup.OTYPE);
                        bool superfound = false;
                        if (parents != null)
                        {
                            for (int i = 0; i < parents.Count; i++)
                            {
                                Sgroup sg = (Sgroup)parents[i];
                                if (sg != null)
                                {
                                    if ("SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)))
                                    {
                                        superfound = true;
                                    }
                                }
                            }
                        }
                        // A bond with no super-atom parent of its own falls back to the single
                        // Sgroup parent of its first atom, and that parent counts only if it is
                        // itself a super-atom.
                        if (parents == null || !superfound)
                        {
                            // try getting atom's sg parent
                            Sgroup sup = (Sgroup)((Bond)child).GetAtom(0).GetParent(Sgroup.OTYPE);
                            if (sup != null)
                            {
                                if ("SUP".Equals(sup.GetStringProperty(Sgroup.TYPE)) && ret.IndexOf(sup) < 0)
                                {
                                    ret.Add(sup);
                                }
                            }
                        }
                    }
                    else if (child is Atom)
                    {
                        ArrayList parents = child.GetParentsOfType(Sgroup.OTYPE);
                        if (parents != null)
                        {
                            for (int i = 0; i < parents.Count; i++)
                            {
                                Sgroup sg = (Sgroup)parents[i];
                                if (sg != null)
                                {
                                    if ("SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)) && ret.IndexOf(sg) < 0)
                                    {
                                        ret.Add(sg);
                                    }
                                }
                            }
                        }
                    }
                    else if (child is Sgroup)
                    {
                        string type = child.GetStringProperty(Sgroup.TYPE);
                        // A picked Sgroup counts only when its own type is "SUP".
                        if ("SUP".Equals(type) && ret.IndexOf(child) < 0)
                        {
                            ret.Add(child);
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Maps picked atoms or bonds to their innermost super-atom groups, meaning the ones with
        /// the fewest atoms. Children of any other kind add nothing, and a null list gives an empty
        /// result.
        /// </summary>
        public static ArrayList GetSuperSgroupParentsWithLeastChildren(ArrayList children)
        {
            // Parents might be sgroups that are not superatom - but we care only about superatoms
			// Get super sgroup parents with least children
			ArrayList ret = ArrayList.Synchronized(new ArrayList(10));
            // The result list is built across all inputs, while res holds only the candidates for
            // the current child and is cleared at the start of each pass.
            ArrayList res = ArrayList.Synchronized(new ArrayList(10));
            if (children != null)
            {
                for (int j = 0; j < children.Count; j++)
                {
                    Node child = (Node)children[j];
                    res.Clear();
                    if (child is Bond)
                    {
                        // Parents are looked up on the bond's first atom only, not on the bond, so
                        // the second atom's groups never count here.
                        ArrayList parents = ((Bond)child).GetAtom(0).GetParentsOfType(Sgroup.OTYPE);
                        if (parents != null)
                        {
                            for (int i = 0; i < parents.Count; i++)
                            {
                                Sgroup sg = (Sgroup)parents[i];
                                if (sg != null)
                                {
                                    // A super-atom that already owns this bond is skipped, so a
                                    // bond only picks groups that contain its first atom without
                                    // containing the bond itself.
                                    if ("SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)) && res.IndexOf(sg) < 0 && !sg.HasChild(child))
                                    {                                        
                                        // Keeps only the super-atom parents with the fewest atoms,
                                        // and ties are all kept. For example, parents with 3, 1
                                        // and 1 atoms leave the two 1-atom groups.
                                        if (res.Count >= 1)
                                        {
											int newchildren = sg.AtomCount;
                                            int currentNum = ((Sgroup)(res[0])).AtomCount;
											if (newchildren < currentNum)
                                            {
                                                res.Clear();
                                                res.Add(sg);
                                            }
											else if (newchildren == currentNum)
											{
												res.Add(sg);
											}
                                        }
                                        else if (res.Count < 1)
                                        {
                                            res.Add(sg);
                                        }
                                    }
                                }
                            }
                        }
                    }
					else if (child is Atom)
					{
						// Atoms use their own Sgroup parents, with the same fewest-atoms rule and
						// no ownership exclusion.
						ArrayList parents = child.GetParentsOfType(Sgroup.OTYPE);
						if (parents != null)
						{
							for (int i = 0; i < parents.Count; i++)
							{
								Sgroup sg = (Sgroup)parents[i];
								if (sg != null)
								{
									if ("SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)) && res.IndexOf(sg) < 0)
									{										
										if (res.Count >= 1)
										{
											int newchildren = sg.AtomCount;
											int currentNum = ((Sgroup)(res[0])).AtomCount;
											if (newchildren < currentNum)
											{
												res.Clear();
												res.Add(sg);
											}
											else if (newchildren == currentNum)
											{
												res.Add(sg);
											}
										}
										else if (res.Count < 1)
										{
											res.Add(sg);
										}
									}
								}
							}
						}
					}

                    // Do not consider the sgroup for expansion, which is already set for expansion in previous iteration.
                    if (res.Count > 0)
                    {
                        // This child's candidates join the result only once, so a group found from
                        // two atoms appears a single time.
                        for (int i = 0, n = res.Count; i < n; i++)
                        {
                            if (!ret.Contains(res[i]))
                            {
                                ret.Add(res[i]);
                            }
                        }
                    }
                }
            }
			return ret;
        }
        /// <summary>
        /// Writes the renderer preferences as XML to the given stream, using the serializer from
        /// PreferenceConverter. Failures are logged, not thrown.
        /// </summary>
        protected internal void SavePreferenceChange(System.IO.Stream s)
        {
            System.Xml.Serialization.XmlSerializer ser = CALSARIX.Draw.Renderer.Preferences.PreferenceConverter.GetXmlSerializer();

            try
            {
                // The serializer instance is locked so that concurrent saves do not use it at the
                // same time.
                lock (ser)
                {
                    ser.Serialize(s, this.Editor.Renderer.Preferences);
                }
            }
            catch (Exception ex)
            {
                CALSARIX.Draw.Utils.Log.Error(ex, "Error while saving preferences");
            }

        }

        /// <summary>
        /// Writes the preferences over the preferences file, which is created or truncated.
        /// Serialization errors are logged, not thrown.
        /// </summary>
        protected internal void SavePreferenceChange()
        {
            //To Save the new preferences to preferencespath
            string prefPathFileName = this.Editor.PreferencesPathFileName;
            // A null path saves nothing.
            if (prefPathFileName != null)
            {
                // FileMode.Create truncates an existing file. The using block closes the stream
                // even when serialization fails.
                using (System.IO.Stream prefStream = new System.IO.FileStream(prefPathFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    this.SavePreferenceChange(prefStream);
                }
            }
            
        }
        #endregion
        #endregion
    }
}
