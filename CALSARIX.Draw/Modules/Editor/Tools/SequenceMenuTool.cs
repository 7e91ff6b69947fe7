/*
 * Builds and handles the right-click menu for sequence residues and whole sequences.
 * AddMenuItemsToPopup takes the candidate menu items offered by the editor. It keeps those whose
 * MenuName suits the clicked childObject and the current selection, registers them under
 * SequenceUnit.OTYPE or Sequence.OTYPE, and then shows the menu. menuItem_click later matches the
 * chosen item's name against the same constants and runs the action, mostly inside an editor undo
 * block followed by a renderer refresh. The private helpers check selections, collect modification
 * lists, match structures for residue mapping and scroll the view. State shared across calls lives
 * on the editor, such as SequenceStructureTab and SequenceEditTab, plus the static bWarnEdit flag.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Abbreviations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Linq;
using System.Security.Cryptography;
using TD.SandDock;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Context-menu tool for residues (SequenceUnit) and sequences (Sequence). The attribute only
    /// hides the class from IDE member lists. The tool decides which of the editor's menu items to
    /// show and carries out the one the user picks, working on the editor's selection hash and the
    /// childObject provided by the EditorTool base.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SequenceMenuTool : EditorTool
    {
        #region Menu item properties

        /// <summary>
        /// Menu-name constants. AddMenuItemsToPopup compares them with MenuName case-insensitively,
        /// while menuItem_click matches most of them by StartsWith, which is case-sensitive.
        /// Because "edit_name" starts with "edit", the handler must test EDITNAME before EDIT, or
        /// renaming would open the residue editor instead.
        /// </summary>
        internal static string DEL_MOD = "delete modification";
        internal static string DEL_MUT = "delete mutation";
        internal static string DEL_CROSS = "delete crosslink";
        internal static string VIEW = "view";
        internal static string MAKE_MOD = "make modification";
        internal static string EDIT = "edit";
        internal static string MODIFY = "modify residue";
        internal static string EDITNAME = "edit_name";
        /// <summary>
        /// The value is matched exactly as written, including its spelling, so any change here must
        /// match the menu item's MenuName.
        /// </summary>
        internal static string LDCONVERSION = "LD convertsion";
        internal static string DIRCHANGE = "convert_direction_seq";
        internal static string CONVERTSENSESEQ = "convert_sense_antisense_seq";
        internal static string MAKEOPPOSITESENSESEQ = "make_opposite_sense_seq";
        internal static string SAVEAS_SCSRTEMPLATE = "saveas_scsrtemplate";

        /// <summary>
        /// Unlike the other names, this one is a const, and the click handler matches it with
        /// Equals rather than by prefix.
        /// </summary>
        internal const string MAPRESIDUE = "mapresidue";

        #endregion

        #region CALSARIX.Draw.Modules.Editor.EditorTool Members

        /*
         * Tell the editor what types of objects we accept context menu requests for.
         */
        public override NodeProperty[] HandledObjectTypes
        {
            // Returns null, so no object types are listed here; the menus are chosen by inspecting
            // childObject inside AddMenuItemsToPopup instead.
            get { return null; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Passes the editor and widget straight to EditorTool; this tool keeps no per-instance
        /// state of its own.
        /// </summary>
        public SequenceMenuTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        #endregion

        #region Tool interface

        /// <summary>
        /// Filters the editor's candidate items for the clicked object, then shows them. Each
        /// item's MenuName is compared with the constants above. An item survives when the state of
        /// childObject and of the selected residues allows that action, and it is then registered
        /// through AddToActiveMenuItems. After the loop, the kept items are shown at the mouse
        /// position, or at 0,0 when the request did not come from a mouse event.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs e, CanvasObject canvasObject, Canvas canvas)
        {
            // A null list returns before ClearActiveMenuItems, so nothing is shown and the
            // previous active items are left as they were.
            if (currentMenuItems == null)
                return;
            // This should always be called
            ClearActiveMenuItems();

            //
            // Menus for selected residue unit
            // Currently support single residue unit and multi residue units
            //
            ArrayList selectedUnits = (ArrayList)this.Editor.GetSelectedObjectsHash()[SequenceUnit.OTYPE];

            // Since we are restricting this to this call we can only
            // see menu items that we provide.
            for (int i = 0; i < currentMenuItems.Count; i++)
            {
                // Some menu item classes just can't be used in this 
                // technique, such as the inline edit box.
                DrawMenuItem dmi = currentMenuItems[i] as DrawMenuItem;
                // Items that are not DrawMenuItem keep an empty name, which equals none of the
                // constants, so the name checks below never add them.
                String mName = string.Empty;
                if (dmi != null)
                {
                    mName = dmi.MenuName;
                }

                // Residue branch. The selected residues in selectedUnits may be null when the
                // selection hash holds no SequenceUnit entry, and the checks below treat null like
                // an empty selection.
                if (childObject is SequenceUnit)
                {
                    // check for modified unit
                    if (string.Compare(mName, VIEW, true) == 0)
                    {
                        // View is offered for every residue click, whatever the selection.
                        AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                    }
                    // Offered only when IsSelectionValidForAntiSenseConversion accepts the
                    // selection. That call sorts selectedUnits in place, and selectedUnits is the
                    // editor's own selection list.
                    if (string.Compare(mName, MAKEOPPOSITESENSESEQ, true) == 0)
                    {
                        if (IsSelectionValidForAntiSenseConversion(selectedUnits))
                            AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                    }

                    // Edit is offered for any residue with an abbreviation that is not a sequence
                    // linker. It stays visible but is disabled while the editor records a
                    // SequenceStructureTab, which the EDIT handler sets when it opens a
                    // residue-edit tab.
                    if (string.Compare(mName, EDIT, true) == 0
                        && (childObject as SequenceUnit).RelatedAbbrev != null
                        && !(childObject as SequenceUnit).RelatedAbbrev.IsSequenceLinker())
                    {
                        if (this.Editor.SequenceStructureTab != null)
                        {
                            dmi.Enabled = false;
                        }
                        else
                        {
                            dmi.Enabled = true;
                        }

                        AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                    }

                    // The remaining residue items appear only for zero or one selected residue.
                    // For example, with two residues selected, only View, Edit and the
                    // opposite-sense item can survive this pass.
                    if (selectedUnits == null || selectedUnits.Count <= 1)
                    {
                        SequenceUnit unit = childObject as SequenceUnit;
                        // Modify is offered here only for residues whose class is exactly DNA or
                        // RNA. The modified-residue branch below also offers it for MODDNA and
                        // MODRNA.
                        if (string.Compare(mName, MODIFY, true) == 0)
                        {
                            if (unit.RelatedAbbrev.SuperatomClass.Equals("DNA") || unit.RelatedAbbrev.SuperatomClass.Equals("RNA"))
                            {
                                AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                            }
                        }
                        // Modified residues fall into three cases: part of a group modification,
                        // crosslinked, or modified in some other way. Unmodified residues go to
                        // the else branch and can only get Make Modification.
                        if (unit.ModifiedFlag)
                        {
                            // For a residue that belongs to a group modification, Delete
                            // Modification, Save as SCSR template and Map Residue may be offered.
                            if (unit.GetGroupModification() != null)
                            {
                                if (string.Compare(mName, DEL_MOD, true) == 0)
                                {
                                    if (unit.CanPerformDeleteModification())
                                    {
                                        AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                    }
                                }
                                if (string.Compare(mName, SAVEAS_SCSRTEMPLATE, true) == 0)
                                {
                                    // Saving as a template needs exactly one selected residue that
                                    // sits in a sequence and has no attachment reaching outside
                                    // sequences and leaving groups, as HasAbbreviationAttachment
                                    // tests. The Count == 1 test also rules out a null or empty
                                    // selection.
                                    if (selectedUnits != null && selectedUnits.Count == 1)
                                    {
                                        if ((selectedUnits[0] as SequenceUnit).Sequence != null)
                                        {
                                            if (!HasAbbreviationAttachment(selectedUnits[0] as SequenceUnit))
                                            {
                                                AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                            }
                                        }
                                    }

                                }
                                // Map Residue needs the single selected residue to belong to a
                                // sequence; attachments are not checked here.
                                if (string.Compare(mName, MAPRESIDUE, true) == 0)
                                {
                                    if (selectedUnits != null && selectedUnits.Count == 1)
                                    {
                                        if ((selectedUnits[0] as SequenceUnit).Sequence != null)
                                        {
                                            AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                        }
                                    }
                                }
                            }
                            else if (unit.IsCrosslinked)
                            {
                                // A crosslinked residue that has no group modification gets only
                                // Delete Crosslink from this branch.
                                if (string.Compare(mName, DEL_CROSS, true) == 0)
                                {
                                    AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                }
                            }
                            else
                            {
                                // Every item that reaches this branch is re-enabled, whatever its
                                // name, before any name is checked.
                                dmi.Enabled = true;
                                if (string.Compare(mName, DEL_MOD, true) == 0)
                                {
                                    if (unit.CanPerformDeleteModification())
                                    {
                                        AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                    }
                                }
                                // Renaming is offered only in this branch: a modified residue with
                                // no group modification that is not crosslinked.
                                if (string.Compare(mName, EDITNAME, true) == 0)
                                {
                                    AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                }
                                if (string.Compare(mName, SAVEAS_SCSRTEMPLATE, true) == 0)
                                {
                                    if (selectedUnits != null && selectedUnits.Count == 1)
                                    {
                                        if ((selectedUnits[0] as SequenceUnit).Sequence != null)
                                        {
                                            if (!HasAbbreviationAttachment(selectedUnits[0] as SequenceUnit))
                                            {
                                                AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                            }
                                        }
                                    }

                                }
                                if (string.Compare(mName, MAPRESIDUE, true) == 0)
                                {
                                    if (selectedUnits != null && selectedUnits.Count == 1)
                                    {
                                        if ((selectedUnits[0] as SequenceUnit).Sequence != null)
                                        {
                                            AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                        }
                                    }
                                }
                                // Modify is also offered for modified nucleotide classes, so the
                                // residue can be changed again after a first modification.
                                if (string.Compare(mName, MODIFY, true) == 0)
                                {
                                    if (unit.RelatedAbbrev.SuperatomClass.Equals("MODDNA") || unit.RelatedAbbrev.SuperatomClass.Equals("MODRNA"))
                                    {
                                        AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Make Modification is offered for unmodified residues only, and only
                            // through the checks below.
                            if (string.Compare(mName, MAKE_MOD, true) == 0)
                            {
                                bool showMenuItem = true;

                                // A sequence of one residue or none suppresses the item. A unit
                                // with no sequence, or no sequence list, still passes this check.
                                if (unit != null && unit.Sequence != null && unit.Sequence.SequenceList != null &&
                                    unit.Sequence.SequenceList.Count <= 1)
                                {
                                    showMenuItem = false;

                                }

                                if (showMenuItem)
                                {
                                    // Three sources, tried in order, can justify the item. Any AA
                                    // residue qualifies. Otherwise the residue's name must be a
                                    // key of the editor's PTM list. Failing both, the custom
                                    // modification list is reloaded and searched.
                                    Sgroup attr = unit.RelatedAbbrev;
                                    if (attr.SuperatomClass.Equals("AA"))
                                    {
                                        AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                    }
                                    else if (this.Editor.PTMList != null && this.Editor.PTMList.PTMElements != null &&
                                        this.Editor.PTMList.PTMElements.ContainsKey(unit.Name))
                                    {
                                        AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                    }
                                    else
                                    {
                                        this.Editor.LoadCMList();
                                        foreach (CMElement element in this.Editor.CMlist.CMElements)
                                        {
                                            // A custom element matches when its ClassName ends
                                            // with the residue's class and it has exactly one
                                            // target equal to the abbreviation's DisplayName. For
                                            // example, a class name ending in "DNA" can match a
                                            // residue of class "DNA".
                                            if (element.ClassName.EndsWith(attr.SuperatomClass) && element.Target.Count == 1 &&
                                                (((element.Target[0]) as string).Equals(attr.DisplayName)))
                                            {
                                                AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                                                // Stops at the first match so the item is added only
                                                // once.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Delete Mutation depends only on a non-empty MutatedLabel, so it can
                        // appear alongside the modification items above.
                        if (unit.MutatedLabel != string.Empty && string.Compare(mName, DEL_MUT, true) == 0)
                        {
                            AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                        }

                        // The same menu item is reused with its Text rewritten for the residue's
                        // class. AA, MODAA and XLINKAA read "Convert to D-form", while dAA, MODdAA
                        // and XLINKdAA read "Convert to L-form". Any other class leaves the item
                        // out.
                        if (string.Compare(mName, LDCONVERSION, true) == 0)
                        {
                            Sgroup attr = unit.RelatedAbbrev;
                            if (attr.SuperatomClass.Equals("AA") ||
                                attr.SuperatomClass.Equals("MODAA") ||
                                attr.SuperatomClass.Equals("XLINKAA"))
                            {
                                dmi.Text = "Convert to D-form";
                                AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                            }
                            else if (attr.SuperatomClass.Equals("dAA") ||
                                attr.SuperatomClass.Equals("MODdAA") ||
                                attr.SuperatomClass.Equals("XLINKdAA"))
                            {
                                dmi.Text = "Convert to L-form";
                                AddToActiveMenuItems(dmi, SequenceUnit.OTYPE);
                            }
                        }
                    }
                }
                else if (childObject is Sequence)
                {
                    // Sequence branch: the direction change is offered for any clicked sequence.
                    if (string.Compare(mName, DIRCHANGE, true) == 0)
                    {
                        AddToActiveMenuItems(dmi, Sequence.OTYPE);
                    }
                    else if (string.Compare(mName, CONVERTSENSESEQ, true) == 0 || string.Compare(mName, MAKEOPPOSITESENSESEQ, true) == 0)
                    {
                        // sequence list contains DNA/RNA
                        for (int n = 0; n < (childObject as Sequence).SequenceList.Count; n++)
                        {
                            // Both sense items need at least one DNA or RNA residue in the clicked
                            // sequence. The loop breaks on the first such residue so the item is
                            // added only once. Here the contiguity check used for residues does
                            // not apply.
                            SequenceUnit unit = (childObject as Sequence).SequenceList[n];
                            if (unit.RelatedAbbrev.SuperatomClass.Equals("DNA") || unit.RelatedAbbrev.SuperatomClass.Equals("RNA"))
                            {
                                AddToActiveMenuItems(dmi, Sequence.OTYPE);
                                break;
                            }
                        }
                    }
                }
            }

            // Keyboard or other non-mouse requests have no coordinates, so the menu is placed at
            // 0,0.
            if (e is MouseEventArgs)
            {
                DisplayMenuItems(((MouseEventArgs)e).X, ((MouseEventArgs)e).Y, false);
            }
            else
            {
                DisplayMenuItems(0, 0, false);
            }
        }
        /// <summary>
        /// True only when the selection is non-empty, every unit belongs to the same non-null
        /// sequence, the units' SequenceIndex values are consecutive after sorting, and at least
        /// one unit is DNA or RNA. For example, indexes 4,5,6 with one DNA residue pass, while 4,6
        /// fail on the gap.
        /// </summary>
        private bool IsSelectionValidForAntiSenseConversion(ArrayList selectedUnits)
        {
            if (selectedUnits == null || selectedUnits.Count <= 0)
                return false;

            Sequence selectedSequence = (selectedUnits[0] as SequenceUnit).Sequence;
            if (selectedSequence == null)
                return false;

            foreach (SequenceUnit unit in selectedUnits)
            {
                if (unit.Sequence != selectedSequence)
                    return false;
            }

            // Sorts the caller's list in place, so the editor's selection order changes as a side
            // effect. The consecutive check below relies on this order.
            selectedUnits.Sort(new Sequence.SequenceUnitListComparer());

            // Each following index must be exactly one more than the previous one. For example,
            // 4,5,6 gives pIndex 4, then 5, then 6, and the loop ends without returning false.
            int pIndex = (selectedUnits[0] as SequenceUnit).SequenceIndex;
            for (int i = 1; i < selectedUnits.Count; i++)
            {
                SequenceUnit sUnit = selectedUnits[i] as SequenceUnit;
                if (sUnit.SequenceIndex != pIndex + 1)
                    return false;
                pIndex = sUnit.SequenceIndex;
            }

            // Contiguity alone is not enough: a run made only of non-nucleotide residues ends at
            // the final return false.
            foreach (SequenceUnit sUnit in selectedUnits)
            {
                if (sUnit.RelatedAbbrev.SuperatomClass.Equals("DNA") || sUnit.RelatedAbbrev.SuperatomClass.Equals("RNA"))
                    return true;
            }

            return false;
        }

        // See how we were clicked, and perform appropriate action
        public override void menuItem_click(object sender, EventArgs e)
        {
            SequenceUnit unit = childObject as SequenceUnit;
            // The selected residues are the ones most actions loop over; the clicked unit is only
            // used where a single target is needed.
            ArrayList seqUnitList = (ArrayList)this.Editor.GetSelectedObjectsHash()[SequenceUnit.OTYPE];
            if (sender is DrawMenuItem)
            {
                String mName = ((DrawMenuItem)sender).MenuName;
                if (unit != null)
                {
                    if (mName.StartsWith(VIEW))
                    {
                        // Opens view dialogs for every selected residue at once, not just the
                        // clicked one.
                        if (seqUnitList.Count >= 1)
                        {
                            this.Editor.OpenViewStructureDialogs(seqUnitList, null);
                        }
                    }
                    else if (mName.StartsWith(MODIFY))
                    {
                        if (seqUnitList != null && seqUnitList.Count == 1)
                        {
                            // The undo block is opened before the modal dialog, which receives the
                            // editor and the single selected residue.
                            this.Editor.BeginUndoBlock("modify residue granular");
                            ModfiyResidueDialog mrd = new ModfiyResidueDialog(this.Editor,
                                seqUnitList[0] as SequenceUnit);
                            mrd.ShowDialog();
                        }
                        
                    }
                    else if (mName.StartsWith(SAVEAS_SCSRTEMPLATE))
                    {
                        // Fetches the shared action from the editor and runs it. The argument
                        // depends on whether the residue's sequence has more than one residue:
                        // "FromRightClickMenu_SeqChain" for a chain, "FromRightClickMenu"
                        // otherwise.
                        SaveAsSCSRTemplateAction saveAsAction = this.Editor.GetAction(typeof(SaveAsSCSRTemplateAction), true) as SaveAsSCSRTemplateAction;
                        if((seqUnitList[0] as SequenceUnit).Sequence.SequenceList.Count > 1)
                        {
                            saveAsAction.PerformAction("FromRightClickMenu_SeqChain", EventArgs.Empty);
                        }
                        else
                        {
                            saveAsAction.PerformAction("FromRightClickMenu", EventArgs.Empty);
                        }
                        
                    }
                    else if (mName.Equals(MAPRESIDUE))
                    {
                        // Map Residue searches standard abbreviation libraries for entries with
                        // the same core structure as the selected residue. It converts the residue
                        // to a molecule, removes its leaving atoms, compares the result with every
                        // library entry treated the same way, and shows the matches in
                        // MapResidueDialog. If there are no matches, it shows a message box
                        // instead.
                        try
                        {
                            if (seqUnitList.Count == 1 && (seqUnitList[0] as SequenceUnit).RelatedAbbrev != null)
                            {
                                ArrayList matchSeqUnitList = new ArrayList();
                                Sgroup sg = (seqUnitList[0] as SequenceUnit).RelatedAbbrev;
                                // The abbreviation's RelatedSeqUnit is what
                                // GetSelectionAsMolfileString turns into molfile text.
                                matchSeqUnitList.Add(sg.RelatedSeqUnit);

                                string expandedMolfile = string.Empty;
                                ArrayList listOfAtomsToDel = null;
                                string selString = this.Editor.GetSelectionAsMolfileString(matchSeqUnitList);

                                // The text is parsed back into a molecule so that its leaving
                                // atoms can be removed before comparing.
                                Molecule selMolMatch = new MoleculeIO().ReadMoleculeFromString(selString);
                                if (selMolMatch.GetMainAbbrev() != null)
                                {
                                    listOfAtomsToDel = selMolMatch.GetMainAbbrev().GetLeavingAtoms();
                                }

                                if (sg != null)
                                {
                                    // The expanded structure is requested separately from
                                    // selMolMatch. It is the one passed to the dialog, so removing
                                    // atoms below does not touch it.
                                    expandedMolfile = this.Editor.GetAbbrevExpandedStructure(sg, sg.RelatedSeqUnit).MolfileString;
                                }
                                if (listOfAtomsToDel != null)
                                {
                                    foreach (Atom atom in listOfAtomsToDel)
                                    {
                                        selMolMatch.RemoveChild(atom);
                                    }
                                }

                                // Shows the wait cursor while the libraries are searched; the
                                // default cursor is restored after the search or in the catch
                                // block.
                                this.Editor.Cursor = Cursors.WaitCursor;
                                // The same five library classes are searched for every residue,
                                // whatever the residue's own class.
                                List<string> duplicateStruc = new List<string>();
                                duplicateStruc.Add("AA");
                                duplicateStruc.Add("dAA");
                                duplicateStruc.Add("DNA");
                                duplicateStruc.Add("RNA");
                                duplicateStruc.Add("HELM-AA");

                                List<Abbreviation> matchedAbbrev = new List<Abbreviation>();
                                StandardAbbreviationContent standardContent;
                                foreach (string duStrucMem in duplicateStruc)
                                {
                                    // Names are mapped through GetOriginalSuperAtomClassName
                                    // before lookup, and a class with no library content is
                                    // skipped.
                                    standardContent = Sgroup.StandardAbbreviations.GetStandardAbbreviationContent
                                        (Sgroup.GetOriginalSuperAtomClassName(duStrucMem));
                                    if (standardContent != null)
                                    {
                                        matchedAbbrev.AddRange(GetIdenticalStructures(selMolMatch, standardContent));
                                    }
                                }

                                // The residue's own class with "-HUB" appended is searched as
                                // well; for a residue of class "AA", the name looked up comes from
                                // "AA-HUB".
                                standardContent =
                                        Sgroup.StandardAbbreviations.GetStandardAbbreviationContent
                                        (Sgroup.GetOriginalSuperAtomClassName((seqUnitList[0] as SequenceUnit).RelatedAbbrev.SuperatomClass + "-HUB"));
                                if (standardContent != null)
                                {
                                    matchedAbbrev.AddRange(GetIdenticalStructures(selMolMatch, standardContent));
                                }

                                this.Editor.Cursor = Cursors.Default;

                                // The dialog is modal and is disposed as soon as it closes.
                                if (matchedAbbrev.Count > 0)
                                {
                                    MapResidueDialog matchResidueDlg = new MapResidueDialog(this.Editor,
                                        seqUnitList[0] as SequenceUnit, matchedAbbrev, expandedMolfile);
                                    matchResidueDlg.ShowDialog();
                                    matchResidueDlg.Dispose();
                                }
                                else
                                {
                                    MessageBox.Show("No residue found for mapping!", "Map Residue", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                }

                            }
                        }
                        catch
                        {
                            // Any failure during mapping only restores the cursor; nothing is
                            // logged or shown.
                            this.Editor.Cursor = Cursors.Default;
                        }
                    }
                    else if (mName.StartsWith(DEL_MOD))
                    {
                        // Removes the modification from every selected residue. Leaving groups are
                        // restored on attachment points left empty, and then any other residues in
                        // the same group modification get the same treatment before the group is
                        // destroyed. The whole change is one undo step. Errors are logged, and the
                        // undo block is still closed and the view refreshed.
                        this.Editor.BeginUndoBlock("remove modification");
                        try
                        {
                            foreach (SequenceUnit u in seqUnitList)
                            {
                                u.RemoveModification(this.Editor.Renderer.prefs.LabelHeight, true);

                                if (u.RelatedAbbrev != null)
                                {
                                    ArrayList empAttGroups = u.RelatedAbbrev.GetEmptyAttachmentGroups();
                                    if (empAttGroups != null)
                                    {
                                        foreach (AttachmentPointSgroup attPtSG in empAttGroups)
                                        {
                                            SequenceSupport.RestoreLeavingGroup(u.RelatedAbbrev, attPtSG, attPtSG.AttachmentAtom, this.Editor, null, Editor.Renderer.Preferences.LabelHeight );
                                        }
                                    }
                                }

                                // The group is looked up after RemoveModification. When one is
                                // still returned, its unselected members are cleared and then the
                                // group itself is destroyed.
                                GroupModification mod = u.GetGroupModification();
                                if (mod != null)
                                {
                                    ArrayList seqList = mod.GetChildrenOfType(SequenceUnit.OTYPE);
                                    if (seqList != null)
                                    {
                                        foreach (SequenceUnit seqU in seqList)
                                        {
                                            // Selected residues are skipped here because the outer
                                            // loop handles them, which avoids clearing a residue
                                            // twice.
                                            if (!seqUnitList.Contains(seqU))
                                            {
                                                seqU.RemoveModification(this.Editor.Renderer.prefs.LabelHeight, true);
                                                if (seqU.RelatedAbbrev != null)
                                                {
                                                    ArrayList empAttGroups = seqU.RelatedAbbrev.GetEmptyAttachmentGroups();
                                                    if (empAttGroups != null)
                                                    {
                                                        foreach (AttachmentPointSgroup attPtSG in empAttGroups)
                                                        {
                                                            SequenceSupport.RestoreLeavingGroup(seqU.RelatedAbbrev, attPtSG, attPtSG.AttachmentAtom, this.Editor, null, Editor.Renderer.Preferences.LabelHeight);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    mod.Destroy();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                        // Runs after the try/catch, so the undo block is closed even when a step
                        // above throws.
                        this.Editor.EndUndoBlock();
                        Editor.Renderer.Refresh();
                    }
                    else if (mName.StartsWith(DEL_MUT))
                    {
                        // Clears the mutation on every selected residue as one undo step; errors
                        // are logged and the block is still closed.
                        this.Editor.BeginUndoBlock("remove mutation");
                        try
                        {
                            foreach (SequenceUnit u in seqUnitList)
                            {
                                u.RemoveMutation();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                        this.Editor.EndUndoBlock();
                        Editor.Renderer.Refresh();
                    }
                    
                    else if (mName.StartsWith(EDITNAME))
                    {
                        // Renames a single selected residue. The dialog is seeded with the current
                        // name, and on OK the new markup becomes both the unit's Name and its
                        // abbreviation's Text in one undo step.
                        try
                        {
                            if (seqUnitList != null && seqUnitList.Count == 1)
                            {
                                EditAbbreviationNameDialog dlg = new EditAbbreviationNameDialog((seqUnitList[0] as SequenceUnit).Name);

                                if (dlg != null)
                                {
                                    dlg.EditMode = true;
                                    dlg.SequenceMode = true;

                                    dlg.BringToFront();
                                    // Shown modally with the drawing panel as owner.
                                    dlg.ShowDialog(this.Editor.DrawingPanel);

                                    if (dlg.DialogResult == DialogResult.OK)
                                    {
                                        String uName = dlg.Markup;
                                        // An empty name or an unchanged name does nothing and
                                        // opens no undo block.
                                        if (uName.Length > 0 && (!uName.Equals((seqUnitList[0] as SequenceUnit).Name)))
                                        {
                                            if (this.Editor != null)
                                            {
                                                this.Editor.BeginUndoBlock("edit residue name");
                                            }
                                            (seqUnitList[0] as SequenceUnit).Name = uName;
                                            (seqUnitList[0] as SequenceUnit).RelatedAbbrev.Text = uName;

                                            this.Editor.EndUndoBlock();
                                            Editor.Renderer.Refresh();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                    }

                    else if (mName.StartsWith(DEL_CROSS))
                    {
                        // Removes crosslinks from every selected residue. A residue with no
                        // Disulfide parent just gets RemoveCrosslink. For the others, each
                        // disulfide is removed, and each end residue left without any disulfide is
                        // contracted and converted back to its internal sequence form. Attachment
                        // points with at most one atom then get their leaving group restored.
                        // Everything is one undo step; errors are logged and the block still
                        // closes.
                        this.Editor.BeginUndoBlock("remove crosslink");
                        try
                        {

                            foreach (SequenceUnit u in seqUnitList)
                            {
                                ArrayList disulfideList = u.GetParentsOfType(Disulfide.OTYPE);
                                if (disulfideList == null || disulfideList.Count <= 0)
                                {
                                    u.RemoveCrosslink();
                                    continue;
                                }

                                // Each disulfide parent of the residue is handled in turn, from
                                // the last in the list to the first.
                                for (int index = disulfideList.Count - 1; index >= 0; index--)
                                {
                                    Disulfide currDisulfide = disulfideList[index] as Disulfide;
                                    if (currDisulfide != null)
                                    {
                                        
                                        // Both ends are read before RemoveDisulfide so they are
                                        // still reachable once the link is gone.
                                        SequenceUnit start = currDisulfide.Start;
                                        SequenceUnit stop = currDisulfide.Stop;

                                        Disulfide.RemoveDisulfide(currDisulfide);

                                        // A residue that is still in another disulfide keeps its
                                        // current form; only residues with no crosslink left are
                                        // contracted and converted.
                                        if (start.GetDisulfide() == null)
                                        {
                                            if (start.RelatedAbbrev.ExpandedFlag && !start.RelatedAbbrev.SuperatomClass.StartsWith("MOD"))   // no need to contract modifications
                                            {
                                                // Contract abbreviation
                                                start.RelatedAbbrev.RepositionStructureOnExpandContract(false, this.Editor.Renderer.prefs.LabelHeight);
                                                start.RelatedAbbrev.ExpandedFlag = false;
                                            }

                                            // convert to name abbreviation if not crosslinked
                                            start.RelatedAbbrev = Sgroup.ConvertFullToInternalSequence(start.RelatedAbbrev, this.Editor.Renderer.Molecule);
                                        }

                                        if (stop.GetDisulfide() == null)
                                        {
                                            if (stop.RelatedAbbrev.ExpandedFlag && !stop.RelatedAbbrev.SuperatomClass.StartsWith("MOD"))
                                            {
                                                // Contract abbreviation
                                                stop.RelatedAbbrev.RepositionStructureOnExpandContract(false, this.Editor.Renderer.prefs.LabelHeight);
                                                stop.RelatedAbbrev.ExpandedFlag = false;
                                            }
                                            // convert to name abbreviation if not crosslinked
                                            stop.RelatedAbbrev = Sgroup.ConvertFullToInternalSequence(stop.RelatedAbbrev, this.Editor.Renderer.Molecule);
                                        }

                                        // remove possible hangling attachment point on residues
                                        if (start != null && start.RelatedAbbrev != null)
                                        {
                                            // Attachment points with one atom or none get their
                                            // original leaving group back. Unlike the modification
                                            // branch, the height passed here is the label height
                                            // multiplied by the abbreviation's AverageBondLength.
                                            ArrayList attPtList = start.RelatedAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                                            if (attPtList != null)
                                            {
                                                foreach (AttachmentPointSgroup attPtSG in attPtList)
                                                {
                                                    Atom attAtom = attPtSG.AttachmentAtom;
                                                    if (attPtSG.AtomCount <= 1)
                                                    {
                                                        // restore original leaving group
                                                        SequenceSupport.RestoreLeavingGroup(start.RelatedAbbrev, attPtSG, attAtom, this.Editor, null, Editor.Renderer.Preferences.LabelHeight * start.RelatedAbbrev.AverageBondLength);
                                                    }
                                                }
                                            }
                                        }

                                        if (stop != null && stop.RelatedAbbrev != null)
                                        {
                                            ArrayList attPtList = stop.RelatedAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
                                            if (attPtList != null)
                                            {
                                                foreach (AttachmentPointSgroup attPtSG in attPtList)
                                                {
                                                    Atom attAtom = attPtSG.AttachmentAtom;
                                                    if (attPtSG.AtomCount <= 1)
                                                    {
                                                        // restore original leaving group
                                                        SequenceSupport.RestoreLeavingGroup(stop.RelatedAbbrev, attPtSG, attAtom, this.Editor, null, Editor.Renderer.Preferences.LabelHeight * stop.RelatedAbbrev.AverageBondLength);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                        this.Editor.EndUndoBlock();
                        Editor.Renderer.Refresh();
                    }
                    else if (mName.StartsWith(MAKE_MOD))
                    {
                        // With exactly one residue selected, the single-residue dialog runs.
                        // Otherwise the selection is copied into a typed list and checked by
                        // IsValidSelection. A valid selection goes to MakeModificationMulti;
                        // anything else ends in an information box. Errors are logged.
                        try
                        {
                            if (seqUnitList.Count == 1)
                            {
                                MakeModificationSingle(unit);
                                return;
                            }
                            else
                            {
                                List<SequenceUnit> unitList = new List<SequenceUnit>();
                                foreach (SequenceUnit su in seqUnitList)
                                {
                                    unitList.Add(su);
                                }
                                // IsValidSelection may sort unitList, but MakeModificationMulti
                                // receives the unsorted seqUnitList and sorts it itself.
                                if (IsValidSelection(ref unitList))
                                {
                                    MakeModificationMulti(seqUnitList, unit);
                                    return;
                                }

                                MsgBoxExSimple warning = new MsgBoxExSimple(this.Editor.Integrator as Form, "No modification is defined", "Make Modification",
                                        MessageBoxIcon.Information);
                                warning.ShowDialog(this.Editor);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                    }
                    else if (mName.StartsWith(EDIT))
                    {
                        // Opens the clicked residue's structure in a new "Edit Residue" tab, but
                        // only while no such tab is recorded in SequenceEditTab. The molecule to
                        // edit comes either from several residues together or from the clicked
                        // residue alone. The editor then records the current tab, tool and layout,
                        // creates and splits a new tab, and loads the molecule into it.
                        SequenceUnit currSeqUnit = childObject as SequenceUnit;
                        if (currSeqUnit != null && currSeqUnit.RelatedAbbrev != null && this.Editor.SequenceEditTab == null)
                        {
                            Molecule mol = null;
                            // Both cached targets are cleared first so only the one set below is
                            // current.
                            this.Editor.SequenceStructureUnit = null;
                            this.Editor.SequenceStructureUnits = null;

                            if (seqUnitList != null)
                            {
                                List<SequenceUnit> seqUnitAndParentList = new List<SequenceUnit>();
                                foreach (SequenceUnit su in seqUnitList)
                                {
                                    seqUnitAndParentList.Add(su);
                                }

                                // Adds the other members of each selected residue's group
                                // modification, so a modification spanning several residues is
                                // edited together. For example, selecting one of two residues
                                // joined by a group modification gives a list of two.
                                foreach (SequenceUnit su in seqUnitList)
                                {
                                    GroupModification gMod = su.GetGroupModification();
                                    if (gMod != null)
                                    {
                                        ArrayList ary = gMod.GetChildrenOfType(SequenceUnit.OTYPE);
                                        if (ary != null)
                                        {
                                            foreach (SequenceUnit su3 in ary)
                                            {
                                                if (!seqUnitAndParentList.Contains(su3))
                                                {
                                                    seqUnitAndParentList.Add(su3);
                                                }
                                            }
                                        }
                                    }
                                }

                                // The multi-residue structure is used only for two or three units
                                // of one sequence that IsValidSelection accepts. That call may
                                // reorder the list before it is stored as SequenceStructureUnits.
                                if (seqUnitAndParentList.Count > 1 && IsValidSelection(ref seqUnitAndParentList))
                                {
                                    mol = this.Editor.GetMultipleAbbrevsExpandedStructure(seqUnitAndParentList);
                                    this.Editor.SequenceStructureUnits = seqUnitAndParentList;
                                }

                                else
                                {
                                    // Otherwise only the clicked residue is expanded, it becomes
                                    // SequenceStructureUnit, and every other selected residue is
                                    // unselected.
                                    mol = this.Editor.GetAbbrevExpandedStructure(currSeqUnit.RelatedAbbrev, currSeqUnit);
                                    Sgroup parentAbbrev = mol.GetMainAbbrev();
                                    // Set to false to bring the correct selection back
                                    if (parentAbbrev != null)
                                    {
                                        parentAbbrev.SetSequenceModified();
                                    }
                                    // Cache the object that was double clicked
                                    this.Editor.SequenceStructureUnit = unit;

                                    // Now Deselect other selections in this tab
                                    foreach (SequenceUnit subSeqUnit in seqUnitList)
                                    {
                                        if (subSeqUnit != unit)
                                        {
                                            this.Editor.UnselectObject(subSeqUnit);
                                        }
                                    }
                                    this.Editor.Renderer.Refresh();
                                }
                            }

                            if (mol != null)
                            {
                                // The active tab is recorded before CreateNewTab, because the new
                                // tab becomes active. AddMenuItemsToPopup reads this field to
                                // disable Edit, and MakeSureSequenceIsVisible reads it to find the
                                // original renderer.
                                this.Editor.SequenceStructureTab = this.Editor.SandDockManager.ActiveTabbedDocument as TabbedDocument;

                                // Stores the current generic tool and the original tab's layout
                                // system on the editor; this file only writes them.
                                this.Editor.SequenceToolToReturn = this.Editor.GenericTool;
                                this.Editor.OriginalLayoutSystemOnMouseDown = this.Editor.SequenceStructureTab.LayoutSystem;

                                // Create a new tab next to current one
                                this.Editor.CreateNewTab();

                                // Kind of a hack but need to use the newly created tab
                                if (this.Editor.SandDockManager.ActiveTabbedDocument != null)
                                {
                                    // The new tab is split to the top and titled "Edit Residue";
                                    // it can be closed only when the integrator is not standalone.
                                    this.Editor.SandDockManager.ActiveTabbedDocument.Split(DockSide.Top);
                                    this.Editor.SandDockManager.ActiveTabbedDocument.Text = "Edit Residue";
                                    if (!this.Editor.Integrator.IsStandalone)
                                    {
                                        this.Editor.SandDockManager.ActiveTabbedDocument.AllowClose = true;
                                    }
                                    // Scrolls the original tab so the residue being edited is in
                                    // view.
                                    MakeSureSequenceIsVisible(currSeqUnit);

                                }

                                mol.SequenceView = Molecule.SequenceViewEnum.StructureView;   // RESIDUE in the first commit (no such member): the residue is edited as a structure

                                // Shares the current document's periodic table holder with the new
                                // molecule.
                                mol.PTableHolder = this.Editor.Molecule.PTableHolder;

                                // The molecule becomes the editor's current molecule only when
                                // AdjustStructureToDocument returns true.
                                if (this.Editor.AdjustStructureToDocument(mol, true, true))
                                {
                                    this.Editor.Molecule = mol;
                                }

                                // The warning is shown until the user ticks its "don't warn"
                                // option. Because bWarnEdit is static, that choice holds for every
                                // instance of this tool.
                                if (bWarnEdit)
                                {
                                    MsgBoxEx warning = new MsgBoxEx(this.Editor.Integrator as Form, "To edit the residue, click OK, make your edits, and then click the “X” to close the tab.", "Edit Residue",
                                        MessageBoxIcon.Information, true);
                                    warning.ShowDialog(this.Editor);
                                    bWarnEdit = !(warning.DontWarn);
                                }

                                // Recording the edit tab blocks further Edit Residue requests here
                                // until the field is cleared.
                                this.Editor.SequenceEditTab = this.Editor.SandDockManager.ActiveTabbedDocument as TabbedDocument;
                            }
                        }
                    }

                    else if (mName.StartsWith(LDCONVERSION))
                    {
                        // Flips the residue's chirality form by class, each direction in its own
                        // undo block. A residue of any other class just triggers the refresh.
                        SequenceUnit currSeqUnit = childObject as SequenceUnit;
                        if (currSeqUnit != null && currSeqUnit.RelatedAbbrev != null)
                        {
                            if (currSeqUnit.RelatedAbbrev.SuperatomClass.Equals("AA") ||
                                currSeqUnit.RelatedAbbrev.SuperatomClass.Equals("MODAA") ||
                                currSeqUnit.RelatedAbbrev.SuperatomClass.Equals("XLINKAA"))
                            {
                                this.Editor.BeginUndoBlock("convert to D-form");
                                SequenceUnit.ConvertToD(currSeqUnit, false, this.Editor.Renderer.prefs.StandardBondLength, this.Editor.Renderer.Preferences.LabelHeight);
                                this.Editor.EndUndoBlock();
                            }
                            else if (currSeqUnit.RelatedAbbrev.SuperatomClass.Equals("dAA") ||
                                    currSeqUnit.RelatedAbbrev.SuperatomClass.Equals("MODdAA") ||
                                    currSeqUnit.RelatedAbbrev.SuperatomClass.Equals("XLINKdAA"))
                            {
                                this.Editor.BeginUndoBlock("convert to L-form");
                                SequenceUnit.ConvertToL(currSeqUnit, false, this.Editor.Renderer.prefs.StandardBondLength, this.Editor.Renderer.Preferences.LabelHeight);
                                this.Editor.EndUndoBlock();
                            }
                            this.Editor.Renderer.Refresh();
                        }
                    }
                    else if( mName.StartsWith(MAKEOPPOSITESENSESEQ))
                    {
                        (this.Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool).MakeOppositeSenseSequence();
                    }
                }
                else if (mName.StartsWith(DIRCHANGE))
                {
                    // Sequence-level direction change: each fragment of each selected sequence is
                    // reversed, all within one undo step. Nothing happens if no Sequence is
                    // selected.
                    ArrayList seqList = selectedObjectsHash[Sequence.OTYPE] as ArrayList;
                    if (seqList != null)
                    {
                        if (this.Editor != null)
                        {
                            this.Editor.BeginUndoBlock("change sequence direction");
                        }
                        foreach (Sequence seq in seqList)
                        {
                            ArrayList frags = seq.GetFragments();
                            if (frags != null)
                            {
                                foreach (Fragment frag in frags)
                                {
                                    Sgroup.ChangeSequenceDirection(frag);
                                }
                            }
                        }
                        this.Editor.EndUndoBlock();
                        Editor.Renderer.Refresh();
                    }
                }
                else if (mName.StartsWith(CONVERTSENSESEQ))
                {
                    // Runs the sense/antisense conversion on every fragment of the selected
                    // sequences as one undo step.
                    ArrayList seqList = selectedObjectsHash[Sequence.OTYPE] as ArrayList;
                    if (seqList != null)
                    {
                        if (this.Editor != null)
                        {
                            this.Editor.BeginUndoBlock("Sense/Antisense Sequence Conversion");
                        }
                        foreach (Sequence seq in seqList)
                        {
                            ArrayList frags = seq.GetFragments();
                            if (frags != null)
                            {
                                foreach (Fragment frag in frags)
                                {
                                    Sgroup.SenseAntisenseSequenceConversion(frag);
                                }
                            }
                        }
                        this.Editor.EndUndoBlock();
                        Editor.Renderer.Refresh();
                    }
                }
                else if (mName.StartsWith(MAKEOPPOSITESENSESEQ))
                {
                    // The opposite-sense sequence is built by ExpandContractAbbreviationTool. This
                    // branch wraps that call in an undo block, which the residue branch above does
                    // not.
                    ArrayList seqList = selectedObjectsHash[Sequence.OTYPE] as ArrayList;
                    if (seqList != null)
                    {
                        if (this.Editor != null)
                        {
                            this.Editor.BeginUndoBlock("Make Opposite Sense Sequence");
                        }
                        (this.Editor.GetTool(typeof(ExpandContractAbbreviationTool)) as ExpandContractAbbreviationTool).MakeOppositeSenseSequence();
                        this.Editor.EndUndoBlock();
                        Editor.Renderer.Refresh();
                    }
                }



            }
        }
        /// <summary>
        /// Gathers the standard modifications (PTMs) that suit the residue, plus the custom ones,
        /// into SequenceModificationDialog. The dialog opens only when either list has entries. A
        /// standard choice becomes a D-form conversion or a modification, and a custom choice is
        /// applied through AddCustomModification, all within one undo step. When both lists are
        /// empty, a message tells the user how to define a custom modification.
        /// </summary>
        private void MakeModificationSingle(SequenceUnit unit)
        {

            // get the modifications
            ArrayList availModList = null;
            string abbrevName = unit.Name;
            // For three-letter display, the one-letter name is looked up so the PTM dictionary is
            // keyed the same way in either display mode.
            if (unit.RelatedAbbrev.ThreeLetterDisplay)
            {
                Abbreviation theAbbreviation =
                    Sgroup.GetAbbreviationWithDisplayName(unit.RelatedAbbrev.DisplayName, unit.RelatedAbbrev.SuperatomClass, true, this.Editor.Molecule);
                if (theAbbreviation != null)
                {
                    abbrevName = theAbbreviation.GetOneLetterDisplayName();
                }
            }
            // PTMs are considered only for classes not ending in DNA or RNA, so MODDNA and MODRNA
            // residues are excluded as well.
            if (this.Editor.PTMList != null && this.Editor.PTMList.PTMElements != null &&
                this.Editor.PTMList.PTMElements.ContainsKey(abbrevName)
                && (!(unit.RelatedAbbrev.SuperatomClass.EndsWith("DNA") || unit.RelatedAbbrev.SuperatomClass.EndsWith("RNA"))))
            {
                ArrayList ptms = this.Editor.PTMList.PTMElements[abbrevName] as ArrayList;
                SequenceModificationElement.PositionEnum currentPosition = unit.GetCurrentPosition();
                // At a terminus, PTMs for that same terminus and all non-terminal PTMs are
                // offered. For an interior residue, every terminal PTM is dropped. For example, an
                // N-terminal residue gets the N-terminal and general PTMs but not the C-terminal
                // ones.
                if ((currentPosition == SequenceModificationElement.PositionEnum.NTerminal) || (currentPosition == SequenceModificationElement.PositionEnum.CTerminal))
                {
                    foreach (PTMElement ptm in ptms)
                    {
                        if ((ptm.Position_PP == currentPosition) || !(ptm.Position_PP == SequenceModificationElement.PositionEnum.CTerminal || ptm.Position_PP == SequenceModificationElement.PositionEnum.NTerminal))
                        {
                            if (availModList == null)
                            {
                                availModList = new ArrayList();
                            }
                            availModList.Add(ptm);
                        }
                    }
                }
                else
                {
                    foreach (PTMElement ptm in ptms)
                    {
                        if ((ptm.Position_PP == SequenceModificationElement.PositionEnum.CTerminal || ptm.Position_PP == SequenceModificationElement.PositionEnum.NTerminal))
                        {
                            continue;
                        }
                        if (availModList == null)
                        {
                            availModList = new ArrayList();
                        }
                        availModList.Add(ptm);
                    }
                }
            }

            // The dialog title names the residue and, when present, its abbreviation's display
            // name.
            string mString = "Make Modification to " + unit.Name;
            if (unit.RelatedAbbrev != null)
            {
                mString += " (" + unit.RelatedAbbrev.DisplayName + ")";
            }
            SequenceModificationDialog modDlg = new SequenceModificationDialog(this.Editor.Integrator as Form, mString);
            if (availModList != null && availModList.Count > 0)
            {
                modDlg.UpdateList(availModList);
            }

            // The custom list is reloaded on every call and handed to the dialog together with the
            // unit.
            this.Editor.LoadCMList();
            modDlg.UpdateCustomList(this.Editor.CMlist.CMElements, unit);

            // comboBox1 holds the standard list; when it and the custom combo box are both empty,
            // the dialog is skipped.
            if (modDlg.comboBox1.Items.Count > 0 || modDlg.CustomModificationComboBox.Items.Count > 0)
            {
                if (modDlg.ShowDialog() == DialogResult.OK)
                {
                    this.Editor.BeginUndoBlock("make modification");
                    if (modDlg.IsStandardModification)
                    {
                        // A standard choice naming the D-form of this residue becomes a chirality
                        // conversion instead of a modification.
                        if (IsDConversion(unit, modDlg.ModValue))
                        {
                            SequenceUnit.ConvertToD(unit, true, this.Editor.Renderer.prefs.StandardBondLength, this.Editor.Renderer.Preferences.LabelHeight);
                        }
                        else
                        {
                            SequenceUnit.CreateModification(unit, modDlg.ModValue, this.Editor.Renderer.prefs.StandardBondLength, this.Editor.Renderer.Preferences.LabelHeight, this.Editor.Molecule);
                        }
                    }
                    else
                    {
                        SequenceUnit.AddCustomModification(unit, modDlg.CustomModValue, this.Editor.Renderer.prefs.StandardBondLength, this.Editor.Renderer.Preferences.LabelHeight, this.Editor.Molecule);
                    }

                    this.Editor.EndUndoBlock();
                    Editor.Renderer.Refresh();
                }
            }
            else
            {
                MsgBoxExSimple warning = new MsgBoxExSimple(this.Editor.Integrator as Form, "No modification is defined.  To define a custom modification, \nclick OK, then use 'Edit Residue' from the context menu.", "Make Modification",
                                        MessageBoxIcon.Information);
                warning.ShowDialog(this.Editor);

            }
        }

        /// <summary>
        /// True when any attachment point's leaving atom belongs neither to a sequence nor to a
        /// leaving-group sgroup. In that case the residue is connected to outside structure, and
        /// Save as SCSR template is hidden.
        /// </summary>
        private bool HasAbbreviationAttachment(SequenceUnit seqUnit)
        {
            ArrayList attPtList = seqUnit.RelatedAbbrev.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
            if (attPtList != null)
            {
                foreach (AttachmentPointSgroup attPtSG in attPtList)
                {
                    Atom attAtom = attPtSG.LeavingAtom;
                    if (attAtom != null && attAtom.GetSequenceParent() == null && attAtom.GetLeavingSgroupParent() == null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
         
        /// <summary>
        /// Returns the content's abbreviations whose structure, with the main abbreviation's
        /// leaving atoms removed, matches currentMol. Entries whose molecule has no main
        /// abbreviation are never matched. The loop runs over a copy of the list.
        /// </summary>
        private List<Abbreviation> GetIdenticalStructures(Molecule currentMol, StandardAbbreviationContent content)
        {

            List<Abbreviation> matched = new List<Abbreviation>();
            

            ArrayList allAbbrevs = (content.AbbreviationList.Clone() as ArrayList);

            foreach (Abbreviation currAbbrev in new ArrayList(allAbbrevs))
            {
                // Leaving atoms are removed from the molecule returned by Copy, not from the
                // library entry itself.
                Molecule mol = currAbbrev.MolFileContent.Copy;
                if (mol.GetMainAbbrev() != null)
                {
                    ArrayList listOfAtomsToDel = mol.GetMainAbbrev().GetLeavingAtoms();
                    if (listOfAtomsToDel != null)
                    {
                        foreach (Atom atom in listOfAtomsToDel)
                        {
                            mol.RemoveChild(atom);
                        }
                    }
                    if (mol != null && IsIdenticalStructure(mol, currentMol))
                    {
                        matched.Add(currAbbrev);
                    }
                }
            }
            return matched;
        }

        /// <summary>
        /// Two molecules count as identical only when their MoleculeToSMILES strings are equal
        /// under a case-sensitive string.Compare.
        /// </summary>
        private bool IsIdenticalStructure(Molecule mol1, Molecule mo2)
        {
            string smiles = CaldaDexAPIIO.MoleculeToSMILES(mol1);
            string smiles2 = CaldaDexAPIIO.MoleculeToSMILES(mo2);
            return (string.Compare(smiles, smiles2, false) == 0);
        }

        /// <summary>
        /// Sorts the selected residues head to tail by SequenceIndex and asks
        /// CMElement.GetMatchList for the custom modifications that fit that run. If any fit, they
        /// are offered in the dialog; only a custom choice is applied, through
        /// AddCustomModificationMultiple. Otherwise the same "No modification is defined" message
        /// as the single case is shown.
        /// </summary>
        private void MakeModificationMulti(ArrayList seqList, SequenceUnit unit)
        {
            this.Editor.LoadCMList();
            // sort with head to tail order
            ArrayList sortedList = new ArrayList(seqList.Count);
            foreach (SequenceUnit su in seqList)
            {
                if (sortedList.Count <= 0)
                {
                    sortedList.Add(su);
                }
                else
                {
                    int insertAt = -1;
                    // The unit goes before the first element with a larger index, which keeps the
                    // list ascending. Example: with [2,5,7], adding 3 gives insertAt = 1.
                    foreach (SequenceUnit su1 in sortedList)
                    {
                        if (su1.SequenceIndex > su.SequenceIndex)
                        {
                            insertAt = sortedList.IndexOf(su1);
                            break;
                        }
                    }
                    // No larger index was found, so the unit goes at the end; with [2,5,7], adding
                    // 9 appends it. Equal indexes go after the existing one, because the
                    // comparison is strict.
                    if (insertAt >= 0)
                    {
                        sortedList.Insert(insertAt, su);
                    }
                    else
                    {
                        sortedList.Add(su);
                    }
                }
            }
            // The match list receives the residues in head-to-tail order.
            ArrayList availModList = CMElement.GetMatchList(sortedList, this.Editor.CMlist);
            if (availModList != null && availModList.Count > 0)
            {
                SequenceModificationDialog modDlg = new SequenceModificationDialog(this.Editor.Integrator as Form, "Make Modification");
                modDlg.UpdateCustomList(availModList);

                if (modDlg.ShowDialog() == DialogResult.OK)
                {
                    this.Editor.BeginUndoBlock("make modification");
                    // A standard choice opens and closes the undo block without changing anything.
                    if (!modDlg.IsStandardModification)
                    {
                        List<SequenceUnit> unitlist = new List<SequenceUnit>();
                        foreach (SequenceUnit su in sortedList)
                        {
                            unitlist.Add(su);
                        }
                        SequenceUnit.AddCustomModificationMultiple(unitlist, modDlg.CustomModValue, this.Editor.Renderer.prefs.StandardBondLength, this.Editor.Renderer.Preferences.LabelHeight, this.Editor.Molecule);
                    }
                    this.Editor.EndUndoBlock();
                    Editor.Renderer.Refresh();
                }
            }
            else
            {
                MsgBoxExSimple warning = new MsgBoxExSimple(this.Editor.Integrator as Form, "No modification is defined.  To define a custom modification, \nclick OK, then use 'Edit Residue' from the context menu.", "Make Modification",
                                        MessageBoxIcon.Information);
                warning.ShowDialog(this.Editor);

            }
        }
        /// <summary>
        /// True when the text starts with "D-" and, after its first two characters, starts with the
        /// residue abbreviation's FullName minus its first two characters. For example, a FullName
        /// of "L-Xyz" and the text "D-Xyz" both reduce to "Xyz", so the result is true.
        /// </summary>
        private bool IsDConversion(SequenceUnit unit, string modificationText)
        {
            if (modificationText.StartsWith("D-"))
            {
                string abbrevName = unit.Name;
                if (unit.RelatedAbbrev.ThreeLetterDisplay)
                {
                    Abbreviation theAbbreviation =
                        Sgroup.GetAbbreviationWithDisplayName(unit.RelatedAbbrev.DisplayName, unit.RelatedAbbrev.SuperatomClass, true, this.Editor.Molecule);
                    if (theAbbreviation != null)
                    {
                        abbrevName = theAbbreviation.GetOneLetterDisplayName();
                    }
                }
                // Looks up the abbreviation by one-letter name within the residue's own molecule.
                Abbreviation abbrev = Sgroup.GetAbbreviationWithOneLetterDisplayName(abbrevName,
                    unit.RelatedAbbrev.SuperatomClass, false, unit.Molecule);

                if (abbrev != null && modificationText.Substring(2).StartsWith(abbrev.FullName.Substring(2)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only for two or three units that share one non-null sequence, have every disulfide
        /// partner inside the list, and have SequenceIndex steps of at most one after sorting.
        /// Indexes 3,4,5 pass, 3,5 fail, and four units fail at once. The list passed by ref is
        /// sorted in place.
        /// </summary>
        private bool IsValidSelection(ref List<SequenceUnit> unitList)
        {
            if (unitList.Count > 3)
            {
                return false;
            }
            else if (unitList.Count <= 1)
            {
                return false;
            }

            Sequence s = unitList[0].Sequence;
            if (s == null)
            {
                return false;
            }

            foreach (SequenceUnit su in unitList)
            {
                // A residue in a disulfide needs its crosslinked partner in the list too. For
                // example, selecting only one end of a bridge rejects the selection.
                if (su.GetDisulfide() != null)
                {
                    if (!unitList.Contains(su.GetCrosslinkedUnit()))
                    {
                        return false;
                    }
                }
            }

            // All units must share the first unit's sequence; with only two units, the third
            // comparison is skipped.
            if (s == unitList[1].Sequence)
            {
                if (unitList.Count < 3 || s == unitList[2].Sequence)
                {
                    unitList.Sort(new Sequence.SequenceUnitComparer());

                    // The step test is "at most one", so equal indexes also pass.
                    if (unitList[1].SequenceIndex - unitList[0].SequenceIndex <= 1)
                    {
                        if (unitList.Count < 3 || unitList[2].SequenceIndex - unitList[1].SequenceIndex <= 1)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Scrolls the original residue tab so a residue's drawn position lies inside its control.
        /// The position comes from the editor renderer and is converted to control coordinates
        /// through the matrix helper of the first control in SequenceStructureTab. Nothing moves
        /// when the point is already visible or the unit has no sequence.
        /// </summary>
        private void MakeSureSequenceIsVisible(SequenceUnit su)
        {
            ScrollableMoleculeRendererContainer renderer = null;
            renderer = this.Editor.SequenceStructureTab.Controls[0] as ScrollableMoleculeRendererContainer;

            double labelHeight = renderer.DrawingPanel.Preferences.LabelHeight;
            
            Point3d structurePoint = null;

            if (su.Sequence != null)
            {
                structurePoint = this.Editor.Renderer.GetSequenceUnitPosition(su, su.Sequence);
            }

            if (structurePoint != null)
            {
                CanvasMatrixHelper helper = renderer.DrawingPanel.RendererCanvas.MatrixHelper;
                PointF point = helper.ObjectToControlCoordinate((float)structurePoint.x, (float)structurePoint.y);

                // need this to calc the upper-left corner
                RectangleF rect = helper.ControlRectangle;

                if (!rect.Contains(point))
                {
                    // need this to convert from glyph point to control point
                    PointF origin = helper.ControlOrigin;

                    Console.WriteLine("origin: " + origin.ToString());

                    float factor = 7.5f; // empirical value, may need to change

                    // Each off-screen axis shifts the origin by 7.5 times an offset. To the left
                    // or above, the offset is the point's distance past the edge: point.X = -10
                    // adds 75 to origin.X. To the right or below, it is measured from the middle:
                    // point.X = 500 with width 400 adds (500 - 200) × 7.5 = 2250.
                    if (point.X < 0)
                    {
                        origin.X -= (point.X) * factor;// Proper scaling
                    }
                    else if (point.X > rect.Width)
                    {
                        origin.X += (point.X - rect.Width / 2) * factor;
                    }

                    if (point.Y < 0)
                    {
                        origin.Y -= (point.Y) * factor;// Proper scaling
                    }
                    else if (point.Y > rect.Height)
                    {
                        origin.Y += (point.Y - rect.Height / 2) * factor;
                    }
                    // The origin is written back to the helper only after both axes are adjusted,
                    // so one update covers both moves.
                    helper.ControlOrigin = origin;
                }
            }
        }




        /// <summary>
        /// Shared by every instance of this tool and starts true. The EDIT handler clears it once
        /// the user ticks "don't warn", and this code never sets it back.
        /// </summary>
        private static bool bWarnEdit = true;

        #endregion
    }
}
