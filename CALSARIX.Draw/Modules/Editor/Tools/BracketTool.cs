/*
 * Creates and edits bracketed Sgroups interactively on a molecule drawing. Dragging draws a
 * temporary rectangular bracket. On release, the bonds cut by its two vertical edges become
 * crossing bonds, the enclosed atoms are derived from them or from the rectangle, and a new Sgroup
 * is built, nested among existing groups and positioned, all in one undo step. A click on a bond
 * adds or removes it as a crossing bond of the current group and rebuilds the atom set, while a
 * click on an Sgroup opens it for editing. One properties dialog per editor lives in a static
 * table, is rebound to whichever tool instance uses it, and is refreshed through the current
 * group's property-changed event, while RunBeforeAction and RunAfterAction hide and restore the
 * dialog and highlight around other actions.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// This class provides methods for adding s-groups to chem objects.
    /// </summary>
    public class BracketTool : EditorTool
    {
        /// <summary>
        /// Undo block names used by this tool. FindStarAtoms compares the editor's current undo
        /// presentation name against AddBracketToSgroup and CreateSgroup to decide whether
        /// star-atom marking is reopened into that step or starts its own MarkStarAtoms block.
        /// </summary>
        private static string AddBracketToSgroup = "add bracket to Sgroup";
        private static string CreateSgroup = "create Sgroup";
        private static string MarkStarAtoms = "mark star atoms";
        /// <summary>
        /// Shared by all BracketTool instances and editors. Every assignment through the sgroup
        /// property writes the new value here, null included, and LastSgroupSet exposes it
        /// read-only.
        /// </summary>
        private static CALSARIX.Draw.Chemistry.Sgroup _lastSetSgroup = null;
        // PROPERTIES //
        [CleanupHint(CleanupHint.Hint.NoChange)]
        NodeProperty[] CurrentlyHandledObjectTypes;
        /// <summary>
        /// Returns the array held in CurrentlyHandledObjectTypes. Init and each mouse release set
        /// it to SgroupsandBonds, and MouseDragged switches it to NoObjectsHandled once a drag
        /// starts, so bonds and Sgroups under the pointer are not picked while a rectangle is
        /// drawn.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes
        {
            get { return this.CurrentlyHandledObjectTypes; }
        }

        /// <summary>
        /// Accepts what the base tool accepts, then narrows Sgroups further: an Sgroup whose type
        /// HandledSgroup rejects is reported as not handled, so this tool ignores it.
        /// </summary>
        public override bool ObjectIsHandled(CanvasObject canvasObject)
        {
            bool retval = base.ObjectIsHandled(canvasObject);
            if (retval && canvasObject.RenderedObject is Sgroup)
            {
                retval = HandledSgroup((Sgroup)canvasObject.RenderedObject);
            }
            return retval;
        }

        /// <summary>
        /// Returns false for the types DAT, SUP and LINKNODE and true for any other type string.
        /// SgroupIsValid, the popup menu and the Sgroup click path all use it to leave those groups
        /// alone.
        /// </summary>
        private static bool HandledSgroup(CALSARIX.Draw.Chemistry.Sgroup sgroup)
        {
            bool handled = true;
            switch (sgroup.Type)
            {
                case "DAT":
                case "SUP":
                case "LINKNODE":
                    handled = false;
                    break;
            }
            return handled;
        }
        public override bool CanResetToDefaultToolAfterUsingAnotherTool { get { return false; } }

        /// <summary>
        /// Cached delegate, so the sgroup setter subscribes and later unsubscribes the very same
        /// instance. It is created on first use and not replaced afterwards.
        /// </summary>
        private SgroupPropertyChangedEventHandler MySgroupPropertyChangedEventHandler;

        /// <summary>
        /// Default handled object types, bonds and Sgroups. Init and every release path restore
        /// them so that later clicks reach MouseReleased with a bond or an Sgroup again.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        NodeProperty[] SgroupsandBonds = new NodeProperty[] { Bond.OTYPE, Sgroup.OTYPE };

        /// <summary>
        /// Created lazily in Init. Recomputes a group's bracket positions after its crossing bonds
        /// or atoms change.
        /// </summary>
        private SgroupRendererHelper BracketHelper;

        /// <summary>
        /// Information about highlighted atoms and bonds.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private CALSARIX.Draw.Chemistry.HighlightInfo highlight = null;

        /// <summary>
        /// Flag to indicate that dialog should be reinstantiated and made visible at the end of a method despite it being destroyed in the middle of it.
        /// </summary>
        private bool reshowdialog = false;

        /// <summary>
        /// Flag to indicate whether the hightlighting should be removed after the Apply button is clicked
        /// </summary>
        internal bool HideOnApply = false;

        /// <summary>
        /// Temporary bracket attached to the molecule in order to preview output.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private GraphicsBracketRect tempobracket = null;

        /// <summary>
        /// Set by MouseDragged once the pointer leaves the grab distance around the press point.
        /// MouseReleased uses it to choose between the rectangle path and the click path, and every
        /// release path resets it.
        /// </summary>
        private bool dragged;
        /// <summary>
        /// Press position in object coordinates, written by MousePressed and used as the fixed
        /// corner of the rectangle in MouseDragged. It stays at -1 until the first press.
        /// </summary>
        private double downx = -1d;
        private double downy = -1d;

        internal static CALSARIX.Draw.Chemistry.Sgroup LastSgroupSet
        {
            get { return _lastSetSgroup; }
        }

        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal CALSARIX.Draw.Chemistry.Sgroup _sgroup = null;
        /// <summary>
        /// Changing the current group runs a fixed sequence. The outgoing group gets star-atom
        /// marking and loses its dialog-refresh subscription, and then the new group is stored,
        /// snapshotted and subscribed. Setting null, as CleanUp and the bond path do, still marks
        /// star atoms on the group being left.
        /// </summary>
        internal CALSARIX.Draw.Chemistry.Sgroup sgroup
        {
            get { return _sgroup; }
            set
            {
                if (_sgroup != null)
                {
                    // Within this tool, star atoms are marked here when the tool leaves a group,
                    // so crossing-bond edits made while the group is current do not relabel atoms
                    // one by one.
                    FindStarAtoms(_sgroup);
                    _sgroup.SgroupPropertyChangedEvent -= MySgroupPropertyChangedEventHandler;
                }
                // Also records the value in the static _lastSetSgroup, so LastSgroupSet reflects
                // the most recent assignment made by any tool instance.
                _lastSetSgroup = _sgroup = value;
                if (_sgroup != null)
                {
                    // Snapshot of the group as it stood when it became current. It is cleared
                    // again whenever the current group is set to null.
                    _sgrouporiginal = _sgroup.Clone1() as CALSARIX.Draw.Chemistry.Sgroup;
                    if (MySgroupPropertyChangedEventHandler == null) MySgroupPropertyChangedEventHandler = SgroupPropertyChangedEventCallBack;
                    _sgroup.SgroupPropertyChangedEvent += MySgroupPropertyChangedEventHandler;
                }
                else
                    _sgrouporiginal = null;
            }
        }
        /// <summary>
        /// Snapshot kept alongside sgroup. The sgroup setter fills it from Clone1 and resets it to
        /// null together with the group.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal CALSARIX.Draw.Chemistry.Sgroup _sgrouporiginal = null;

        private bool _DeleteSgroupOnCancel = true;
        /// <summary>
        /// True while a newly drawn or newly created group is being defined, and false when an
        /// existing group is opened for editing. The setter relabels the dialog's Cancel tooltip to
        /// match, so the dialog must already exist when this is assigned. ShowTheDialog enables
        /// Cancel only when this is true.
        /// </summary>
        internal bool DeleteSgroupOnCancel
        {
            get { return this._DeleteSgroupOnCancel; }
            set { this._DeleteSgroupOnCancel = value; BracketToolDialogInstance.toolTip1.SetToolTip(BracketToolDialogInstance.Cancel, value ? "Cancel Sgroup Creation" : "Cancel Sgroup Property Change"); }
        }

        /// <summary>
        /// When true, RunBeforeAction strips every invalid Sgroup before another action runs.
        /// CleanUp calls RemoveInvalidSgroups whatever this flag holds.
        /// </summary>
        internal static bool RemoveInvalidSgroupsDuringRunBeforeAction = true;
        /// <summary>
        /// Holds one BracketToolDialog2 per editor, keyed by the editor object and shared by all
        /// BracketTool instances on that editor. The BracketToolDialogInstance property reads and
        /// replaces entries, and the dialog's brackettool field records which instance currently
        /// drives it.
        /// </summary>
        internal static System.Collections.Hashtable BracketToolDialogInstanceHashTable = new System.Collections.Hashtable();

        /// <summary>
        /// Initialize the bracket tool and make sure its dialog exists.
        /// </summary>
        public BracketTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            // Reuses the editor's existing dialog when another instance has already created one.
            if (BracketToolDialogInstance == null) { BracketToolDialogInstance = new BracketToolDialog2(this); }
        }

        /// <summary>
        /// Assigning null through BracketToolDialogInstance disposes the editor's shared dialog and
        /// removes its table entry. Disposing any tool instance therefore tears down the dialog for
        /// every other instance on the same editor, and the next instance that needs it recreates
        /// it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.Editor != null)
            {
                BracketToolDialogInstance = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Resets HideOnApply, so a caller that wants the highlight removed on Apply must set that
        /// flag after this call returns, as menuItem_click does.
        /// </summary>
        public void ShowTheDialog()
        {
            this.HideOnApply = false;
            if (BracketToolDialogInstance == null) { BracketToolDialogInstance = new BracketToolDialog2(this); }
            if (BracketToolDialogInstance == null || !BracketToolDialogInstance.Visible)
            {
                System.Windows.Forms.Form ParentForm = this.Editor.Integrator as System.Windows.Forms.Form;
                BracketToolDialogInstance.Show(ParentForm);
                // The Tag marks a dialog that has already been positioned. Only the first show
                // centres it over the editor's form, and later shows keep wherever the user moved
                // it. Example: a form at X 100 with width 800 and a dialog 300 wide gives x = 100
                // + 400 - 150 = 350.
                if (BracketToolDialogInstance.Tag == null)
                {
                    BracketToolDialogInstance.Tag = "shown at least once";
                    int x = ParentForm.Location.X + ParentForm.Width / 2 - BracketToolDialogInstance.Width / 2;
                    int y = ParentForm.Location.Y + ParentForm.Height / 2 - BracketToolDialogInstance.Height / 2;
                    BracketToolDialogInstance.Location = new System.Drawing.Point(x, y);
                }
            }
            // The dialog is shared per editor, so it is rebound to this instance on every show and
            // its callbacks then act on this tool's sgroup.
            BracketToolDialogInstance.brackettool = this;
            BracketToolDialogInstance.Visible = true;
            BracketToolDialogInstance.Activate();
            if (null != BracketToolDialogInstance)
            {
                // The flip and no-flip options appear only while the repeat-pattern box is visible
                // and the current group has a CROSSINGBONDLIST entry. MouseReleased(Canvas) writes
                // that entry when a rectangle meets two bonds at each edge. The checked option
                // mirrors RepeatPatternFlipped.
                if (BracketToolDialogInstance.PolymerRepeatPatternComboBox.Visible)
                {
                    if (sgroup != null && sgroup.HasProperty(CALSARIX.Draw.Chemistry.Sgroup.CROSSINGBONDLIST))
                    {
                        BracketToolDialogInstance.radioButtonFlip.Visible = BracketToolDialogInstance.radioButtonNoFlip.Visible = true;
                        if (sgroup.RepeatPatternFlipped)
                            BracketToolDialogInstance.radioButtonFlip.Select();
                        else
                            BracketToolDialogInstance.radioButtonNoFlip.Select();
                    }
                    else
                    {
                        BracketToolDialogInstance.radioButtonFlip.Visible = BracketToolDialogInstance.radioButtonNoFlip.Visible = false;
                    }
                }
                else
                {
                    BracketToolDialogInstance.radioButtonFlip.Visible = BracketToolDialogInstance.radioButtonNoFlip.Visible = false;
                }
                // Cancel is usable only for a group that is still being defined. An opened
                // existing group has DeleteSgroupOnCancel false and so gets a disabled Cancel.
                BracketToolDialogInstance.Cancel.Enabled = DeleteSgroupOnCancel;
            }
        }

        /// <summary>
        /// Does nothing when the dialog is missing or already hidden. Otherwise it clears the
        /// highlight and returns focus to the editor form before hiding the dialog.
        /// </summary>
        public void HideTheDialog()
        {
            if (BracketToolDialogInstance != null && BracketToolDialogInstance.Visible)
            {
                RemoveHighlight();
                Form ParentForm = this.Editor.Integrator as Form;
                ParentForm.Focus();
                BracketToolDialogInstance.Hide();
            }
        }

        /// <summary>
        /// Reads and writes this editor's entry in the static table. The getter yields null when no
        /// dialog is stored. The setter disposes and removes a different stored dialog before
        /// storing the new one, and assigning null only removes the entry.
        /// </summary>
        protected BracketToolDialog2 BracketToolDialogInstance
        {
            get { return BracketToolDialogInstanceHashTable[this.Editor] as BracketToolDialog2; }
            set
            {
                BracketToolDialog2 bracketToolDialogInstance = BracketToolDialogInstanceHashTable[this.Editor] as BracketToolDialog2;
                if (bracketToolDialogInstance != null && bracketToolDialogInstance != value)
                {
                    bracketToolDialogInstance.Dispose();
                    BracketToolDialogInstanceHashTable.Remove(this.Editor);
                }
                if (value != null)
                    BracketToolDialogInstanceHashTable[this.Editor] = value;
            }
        }

        /// <summary>
        /// Runs whenever a property of the current group changes, because the sgroup setter
        /// subscribes it. It forwards the changed property to the dialog.
        /// </summary>
        private void SgroupPropertyChangedEventCallBack(object sender, SgroupPropertyChangedEventArgs args)
        {
            UpdateDialog(args.ChangedProperty);
        }

        /// <summary>
        /// Recreates the dialog if it has been disposed and otherwise rebinds it to this tool, then
        /// asks it to refresh for the given property. Callers pass null after switching groups.
        /// </summary>
        public void UpdateDialog(NodeProperty n)
        {
            if (BracketToolDialogInstance == null)
            {
                BracketToolDialogInstance = new BracketToolDialog2(this);
            }
            else
                BracketToolDialogInstance.brackettool = this;
            if (BracketToolDialogInstance != null)
            {
                BracketToolDialogInstance.UpdateDialog(n);
            }
        }

        /// <summary>
        /// Find all star atoms in the given sgroup and change the atom label to "*".
        /// </summary>
        protected void FindStarAtoms(CALSARIX.Draw.Chemistry.Sgroup CurrentSgroup)
        {

            // Honours the renderer preference, so with it off no atom is relabelled. For each
            // crossing bond the walk takes the end that is not one of the group's atoms, and
            // collects that end when its Type is 6 and it has exactly one bond.
            if (Editor.Renderer.prefs.AutomaticallyAddStarAtoms)
            {
                string currentType = CurrentSgroup.Type;
                // Groups of these types leave atoms untouched, whatever their crossing bonds.
                if (currentType.Equals("COM") || currentType.Equals("GEN") || currentType.Equals("MER") ||
                    currentType.Equals("MIX") || currentType.Equals("FOR") || currentType.Equals("MON") || currentType.Equals("MUL"))
                {
                    return; // star atoms should no be marked for these sgroup types
                }
                ArrayList starAtoms = null;
                // When a crossing bond's atom 0 is in the group, atom 1 is taken as the outside
                // end; otherwise atom 0 is taken. An atom reached through two crossing bonds is
                // listed twice and simply gets the same assignment twice.
                if (CurrentSgroup.BondCount > 0)
                {
                    foreach (Bond b in CurrentSgroup.Bonds)
                    {
                        CALSARIX.Draw.Chemistry.Atom a;
                        if (CurrentSgroup.Atoms.Contains(b.GetAtom(0)))
                        {
                            a = b.GetAtom(1);
                        }
                        else
                        {
                            a = b.GetAtom(0);
                        }

                        if (a.Type == 6 && a.BondCount == 1)
                        {
                            if (starAtoms == null) { starAtoms = new ArrayList(); }
                            starAtoms.Add(a);
                        }
                    }
                }
                if (starAtoms != null)
                {
                    // If the editor's current undo step is this tool's own add or create step, the
                    // relabelling is reopened into that step as housekeeping. Otherwise it is
                    // recorded as a separate MarkStarAtoms step.
                    string CurrentUndoBlockName = Editor.UndoManager.ToUndoPresentationName;
                    if (CurrentUndoBlockName == AddBracketToSgroup || CurrentUndoBlockName == CreateSgroup)
                        Editor.ReOpenUndoBlock("House keeping: " + MarkStarAtoms);
                    else 
                        Editor.BeginUndoBlock(MarkStarAtoms);
                    foreach (CALSARIX.Draw.Chemistry.Atom a in starAtoms)
                    {
                        // Each collected atom gets the name "*" and Type 259 while the undo block
                        // is open.
                        a.Name = "*";
                        a.Type = 259;
                    }
                    Editor.EndUndoBlock();
                }
            }
        }

        /// <summary>
        /// Links a newly built group into the Sgroup hierarchy. Top-level groups that own one of
        /// its inside bonds become children at once. Every other top-level non-DAT group is then
        /// tested as a candidate to nest inside it, and a group with exactly the same atoms and
        /// crossing bonds is made a child directly. Surviving candidates are adopted only when
        /// their summed atom and inside-bond counts equal the group's own.
        /// </summary>
        protected void CheckNestedSgroups(CALSARIX.Draw.Chemistry.Sgroup sgroup)
        {
            int InsideBondsCount = 0;
            int AtomCount = 0;
            System.Collections.Generic.List<CALSARIX.Draw.Chemistry.Sgroup> potenialParents = new System.Collections.Generic.List<CALSARIX.Draw.Chemistry.Sgroup>();
            if ((Editor.Molecule).Sgroups != null)
            {
                if (sgroup.InsideBonds != null)
                {
                    // Inside bonds with two atoms whose owning Sgroup has no Sgroup parent are
                    // adopted, so an existing top-level group lying inside the new brackets nests
                    // under it.
                    foreach (CALSARIX.Draw.Chemistry.Bond b in sgroup.InsideBonds)
                    {
                        if (b.AtomCount > 1 && b.Sgroup != null
                            && b.Sgroup.GetParent(CALSARIX.Draw.Chemistry.Sgroup.OTYPE) == null)
                        {
                            sgroup.AddChild(b.Sgroup);
                        }
                    }
                }
                foreach (CALSARIX.Draw.Chemistry.Sgroup s in (Editor.Molecule).Sgroups)
                {
                    // The new group itself, DAT groups and groups that already have an Sgroup
                    // parent are never candidates.
                    if (s == sgroup || s.Type == "DAT" || s.GetParent(CALSARIX.Draw.Chemistry.Sgroup.OTYPE) != null) continue;
                    potenialParents.Add(s);
                    // parentList holds the candidate's own child Sgroups. A candidate with
                    // children stays only if one of those children shares at least one inside bond
                    // with the new group; when a child has children of its own, those
                    // grandchildren are tested instead.
                    ArrayList parentList = s.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                    if (parentList != null && parentList.Count > 0)
                    {
                        bool stayInList = false;
                        foreach (CALSARIX.Draw.Chemistry.Sgroup parent in parentList)
                        {
                            if (stayInList) break;
                            if (parent.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE) != null)
                            {
                                ArrayList sgroups = parent.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                                if (sgroups != null)
                                    foreach (CALSARIX.Draw.Chemistry.Sgroup leftOver in sgroups)
                                    {
                                        if (stayInList) break;
                                        if (sgroup.InsideBonds != null && leftOver.InsideBonds != null)
                                            foreach (CALSARIX.Draw.Chemistry.Bond leftOverBond in leftOver.InsideBonds)
                                            {
                                                if (sgroup.InsideBonds.Contains(leftOverBond))
                                                {
                                                    stayInList = true;
                                                    break;
                                                }
                                            }
                                    }
                            }
                            else
                            {
                                if (sgroup.InsideBonds != null && parent.InsideBonds != null)
                                    foreach (CALSARIX.Draw.Chemistry.Bond b in parent.InsideBonds)
                                    {
                                        if (sgroup.InsideBonds.Contains(b))
                                        {
                                            stayInList = true;
                                            break;
                                        }
                                    }
                            }
                        }
                        if (!stayInList)
                        {
                            potenialParents.Remove(s);
                            continue;
                        }
                    }
                    else if (potenialParents.Count > 0)
                    {
                        // A childless candidate is dropped when it has as many inside bonds as the
                        // new group, or when any of its atoms or inside bonds lies outside the new
                        // group. What survives is smaller and wholly contained. Example: a
                        // candidate with 3 atoms and 2 inside bonds, all within a new group of 6
                        // atoms and 5 inside bonds, stays.
                        bool takeOutFamilyTree = false;
                        if (sgroup.InsideBonds != null && s.InsideBonds != null && sgroup.InsideBonds.Count == s.InsideBonds.Count)
                            takeOutFamilyTree = true;
                        else
                        {
                            foreach (CALSARIX.Draw.Chemistry.Atom a in s.Atoms)
                                if (!sgroup.Atoms.Contains(a))
                                {
                                    takeOutFamilyTree = true;
                                    break;
                                }
                            if (!takeOutFamilyTree && sgroup.InsideBonds != null && s.InsideBonds != null)
                                foreach (CALSARIX.Draw.Chemistry.Bond inb in s.InsideBonds)
                                    if (!sgroup.InsideBonds.Contains(inb))
                                    {
                                        takeOutFamilyTree = true;
                                        break;
                                    }
                        }
                        if (takeOutFamilyTree && potenialParents.Contains(s)) potenialParents.Remove(s);
                    }
                    // Each surviving candidate adds its counts to running totals, which are
                    // compared with the new group's own counts after the loop.
                    if (potenialParents.Contains(s))
                    {
                        InsideBondsCount += (s.InsideBonds == null ? 0 : s.InsideBonds.Count);
                        AtomCount += s.AtomCount;
                    }
                    ArrayList satoms = null;
                    ArrayList iatoms = null;
                    ArrayList sbonds = null;
                    ArrayList ibonds = null;
                    satoms = s.Atoms;
                    iatoms = sgroup.Atoms;
                    // Tests whether s and the new group have identical atom sets and identical
                    // crossing-bond sets. Counts are checked first and then containment in both
                    // directions, and two groups without crossing bonds compare equal on bonds.
                    bool identical = satoms != null && iatoms != null && satoms.Count == iatoms.Count;
                    if (identical)
                    {
                        sbonds = s.Bonds;
                        ibonds = sgroup.Bonds;
                        identical = sbonds == null && ibonds == null || sbonds != null && ibonds != null && sbonds.Count == ibonds.Count;
                    }
                    if (identical)
                    {
                        foreach (CALSARIX.Draw.Chemistry.Atom a in satoms)
                        {
                            identical = iatoms.Contains(a);
                            if (!identical) break;
                        }
                    }
                    if (identical)
                    {
                        foreach (CALSARIX.Draw.Chemistry.Atom a in iatoms)
                        {
                            identical = satoms.Contains(a);
                            if (!identical) break;
                        }
                    }
                    if (identical && sbonds != null && ibonds != null)
                    {
                        foreach (CALSARIX.Draw.Chemistry.Bond b in sbonds)
                        {
                            identical = ibonds.Contains(b);
                            if (!identical) break;
                        }
                    }
                    if (identical && sbonds != null && ibonds != null)
                    {
                        foreach (CALSARIX.Draw.Chemistry.Bond b in ibonds)
                        {
                            identical = sbonds.Contains(b);
                            if (!identical) break;
                        }
                    }
                    if (identical)
                    {
                        sgroup.AddChild(s);
                    }
                    // A candidate that is now nested under the new group, either by identity or by
                    // earlier adoption, has its counts backed out of the totals.
                    if (sgroup.HasChild(s))
                    {
                        InsideBondsCount -= (s.InsideBonds == null ? 0 : s.InsideBonds.Count);
                        AtomCount -= s.AtomCount;
                    }
                }
                // Example: candidates with 4 atoms and 3 inside bonds and with 2 atoms and 1
                // inside bond sum to 6 and 4, so a new group with 6 atoms and 4 inside bonds
                // adopts both. Any mismatch in either total adopts none.
                if (sgroup.InsideBonds != null && sgroup.InsideBonds.Count == InsideBondsCount && sgroup.AtomCount == AtomCount)
                    foreach (CALSARIX.Draw.Chemistry.Sgroup s in potenialParents)
                    {
                        sgroup.AddChild(s);
                    }
            }
        }

        /// <summary>
        /// Splits each crossing bond into an inside end and an outside end, filling both lists in
        /// bond order so that index i in each list belongs to the same bond. A null list yields two
        /// empty lists. With a single crossing bond, its atom 1 counts as inside. Otherwise atom 1
        /// is inside when a walk from it, not crossing this bond, reaches another crossing bond.
        /// Example: for chain A-B-C-D-E with crossing bonds A-B then D-E, and atom 1 being B and E,
        /// B reaches D-E and is inside, while E reaches nothing, so E is outside and D inside.
        /// </summary>
        protected void FillInsideAndOutsideAtomsArrays(System.Collections.ArrayList CrossingBonds, out System.Collections.ArrayList InsideAtoms, out System.Collections.ArrayList OutsideAtoms)
        {
            InsideAtoms = new System.Collections.ArrayList();
            OutsideAtoms = new System.Collections.ArrayList();
            if (CrossingBonds != null)
            {
                foreach (CALSARIX.Draw.Chemistry.Bond b in CrossingBonds)
                {
                    CALSARIX.Draw.Chemistry.Atom basedBondAtom = b.GetAtom(1);
                    CALSARIX.Draw.Chemistry.Atom otherBondAtom = b.GetOtherAtom(basedBondAtom);
                    bool IsInside = (CrossingBonds.Count == 1);
                    if (!IsInside)
                    {
                        ArrayList visited = new ArrayList();
                        // A fresh visited list is used for each bond. The outside atoms gathered
                        // for earlier bonds act as barriers, so earlier decisions bound later
                        // walks.
                        IsInside = AtomLeadsToAnotherCrossingBond(b, basedBondAtom, CrossingBonds, OutsideAtoms, visited, string.Empty);
                    }
                    if (IsInside)
                    {
                        InsideAtoms.Add(basedBondAtom);
                        OutsideAtoms.Add(otherBondAtom);
                    }
                    else
                    {
                        InsideAtoms.Add(otherBondAtom);
                        OutsideAtoms.Add(basedBondAtom);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk from atom that skips the starting bond and returns true at the first
        /// bond that is another crossing bond. Atoms already visited, or already classified as
        /// outside, end a branch, which also stops rings from looping.
        /// </summary>
        private bool AtomLeadsToAnotherCrossingBond(Bond bond, Atom atom, ArrayList CrossingBonds, ArrayList OutsideAtoms, ArrayList visited, string tabs)
        {
            tabs += "  ";
            if (visited.Contains(atom)) return false;
            if (OutsideAtoms.Contains(atom)) return false;
            visited.Add(atom);
            foreach (CALSARIX.Draw.Chemistry.Bond b in atom.Bonds)
            {
                if (b == bond) continue;
                if (CrossingBonds.Contains(b)) return true;
                if (AtomLeadsToAnotherCrossingBond(bond, b.GetOtherAtom(atom), CrossingBonds, OutsideAtoms, visited, tabs)) return true;
            }
            return false;
        }

        /// <summary>
        /// Used for a freshly drawn rectangle, whose two lists hold the bonds cut by its minimum-x
        /// edge and its maximum-x edge. For the first list the end with the larger x is inside, and
        /// for the second list the end with the smaller x is inside. Example: a first-list bond
        /// from x 1.0 at atom 0 to x 2.5 at atom 1 puts atom 0 outside and atom 1 inside.
        /// </summary>
        protected void FillInsideAndOutsideAtomsArrays(System.Collections.ArrayList[] CrossingBonds, out System.Collections.ArrayList InsideAtoms, out System.Collections.ArrayList OutsideAtoms)
        {
            InsideAtoms = new System.Collections.ArrayList();
            OutsideAtoms = new System.Collections.ArrayList();
            foreach (CALSARIX.Draw.Chemistry.Bond b in CrossingBonds[0])
            {
                CALSARIX.Draw.Chemistry.Atom InsideBondAtom;
                CALSARIX.Draw.Chemistry.Atom OutsideBondAtom;
                CALSARIX.Draw.Chemistry.Atom atom1 = b.GetAtom(0);
                CALSARIX.Draw.Chemistry.Atom atom2 = b.GetAtom(1);
                CALSARIX.Draw.Utils.Point3d p1;
                // Compares positions as drawn: an atom inside a contracted abbreviation is placed
                // at its contracted parent's DataCoord rather than at its own hidden coordinates.
                if (CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atom1, this.Editor.Renderer.Molecule.DisplaySinCys))
                {
                    CALSARIX.Draw.Chemistry.Sgroup f = atom1.GetContractedSuperParent();
                    p1 = f.DataCoord;
                }
                else
                    p1 = atom1.Xyz;
                CALSARIX.Draw.Utils.Point3d p2;
                if (CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atom2, this.Editor.Renderer.Molecule.DisplaySinCys))
                {
                    CALSARIX.Draw.Chemistry.Sgroup f = atom2.GetContractedSuperParent();
                    p2 = f.DataCoord;
                }
                else
                    p2 = atom2.Xyz;
                // On equal x, atom 0 is taken as inside.
                if (p1.x < p2.x)
                {
                    OutsideBondAtom = b.GetAtom(0);
                    InsideBondAtom = b.GetAtom(1);
                }
                else
                {
                    InsideBondAtom = b.GetAtom(0);
                    OutsideBondAtom = b.GetAtom(1);
                }
                InsideAtoms.Add(InsideBondAtom);
                OutsideAtoms.Add(OutsideBondAtom);
            }
            foreach (CALSARIX.Draw.Chemistry.Bond b in CrossingBonds[1])
            {
                CALSARIX.Draw.Chemistry.Atom InsideBondAtom;
                CALSARIX.Draw.Chemistry.Atom OutsideBondAtom;
                CALSARIX.Draw.Chemistry.Atom atom1 = b.GetAtom(0);
                CALSARIX.Draw.Chemistry.Atom atom2 = b.GetAtom(1);
                CALSARIX.Draw.Utils.Point3d p1;
                if (CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atom1, this.Editor.Renderer.Molecule.DisplaySinCys))
                {
                    CALSARIX.Draw.Chemistry.Sgroup f = atom1.GetContractedSuperParent();
                    p1 = f.DataCoord;
                }
                else
                    p1 = atom1.Xyz;
                CALSARIX.Draw.Utils.Point3d p2;
                if (CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atom2, this.Editor.Renderer.Molecule.DisplaySinCys))
                {
                    CALSARIX.Draw.Chemistry.Sgroup f = atom2.GetContractedSuperParent();
                    p2 = f.DataCoord;
                }
                else
                    p2 = atom2.Xyz;
                // Mirror of the first edge: atom 0 is outside when it lies further right, and on
                // equal x atom 0 is inside.
                if (p1.x > p2.x)
                {
                    OutsideBondAtom = b.GetAtom(0);
                    InsideBondAtom = b.GetAtom(1);
                }
                else
                {
                    InsideBondAtom = b.GetAtom(0);
                    OutsideBondAtom = b.GetAtom(1);
                }
                InsideAtoms.Add(InsideBondAtom);
                OutsideAtoms.Add(OutsideBondAtom);
            }
        }
        /// <summary>
        /// Combines the connectivity result of Sgroup.FindAtomsWithinBrackets with geometry. Any
        /// atom not yet listed whose own coordinates lie within the bracket's bounding box, edges
        /// included, pulls in every atom of its fragment. Duplicates are skipped, so a fragment
        /// that is already partly listed only gains its missing atoms.
        /// </summary>
        private ArrayList FindAtomsWithinBrackets(GraphicsBracketRect tempobracket, ArrayList InsideAtoms, ArrayList OutsideAtoms)
        {
            ArrayList atomslist = CALSARIX.Draw.Chemistry.Sgroup.FindAtomsWithinBrackets(InsideAtoms, OutsideAtoms);

            // Bounding box over the bracket's four corner points. The starting extremes ensure the
            // first point sets all four bounds.
            double minx = double.MaxValue;
            double maxx = double.MinValue;
            double miny = double.MaxValue;
            double maxy = double.MinValue;
            foreach (CALSARIX.Draw.Utils.Point3d pp in tempobracket.Coords)
            {
                if (pp.x < minx) minx = pp.x;
                if (pp.x > maxx) maxx = pp.x;
                if (pp.y < miny) miny = pp.y;
                if (pp.y > maxy) maxy = pp.y;
            }
            // Include atoms at the opening of the brackets

            foreach (CALSARIX.Draw.Chemistry.Atom atom in Editor.Molecule.Atoms)
            {
                CALSARIX.Draw.Utils.Point3d point = atom.Xyz;
                if (point.x >= minx && point.x <= maxx && point.y >= miny && point.y <= maxy &&
                    !atomslist.Contains(atom))
                    foreach (CALSARIX.Draw.Chemistry.Atom atom2 in atom.Fragment.Atoms)
                    {
                        if (!atomslist.Contains(atom2))
                            atomslist.Add(atom2);
                    }
            }

            return atomslist;
        }

        /// <summary>
        /// Highlights the bracket atoms and crossing bonds when the mouse is released after the bracket user event.
        /// </summary>
        /// <param name="Atoms">Atoms list</param>
        /// <param name="InsideAtoms">InsideAtoms list</param>
        /// <param name="OutsideAtoms">OutsideAtoms list</param>
        public void HighlightAtomsAndCrossingBonds(CALSARIX.Draw.Chemistry.Sgroup sgroup, ArrayList Atoms, ArrayList InsideAtoms, ArrayList OutsideAtoms)
        {
            // The preference colour is read on every call, so a changed preference shows on the
            // next highlight.
            string hiliteColor = DrawUtil.ColorToString(Editor.Renderer.prefs.SgroupHighlightColor);
            // A single HighlightInfo node is reused. The first call creates it, and later calls
            // recolour it when needed, age up its previous members and empty it before filling it
            // again.
            if (highlight == null)
            {
                highlight = new CALSARIX.Draw.Chemistry.HighlightInfo();
                highlight.SetProperty(HighlightInfo.COLOR, hiliteColor);
            }
            else
            {
                if (!hiliteColor.Equals(highlight.GetProperty(HighlightInfo.COLOR)))
                {
                    highlight.SetProperty(HighlightInfo.COLOR, hiliteColor);
                }
                // to trigger updates, touch the old versions of highlights before replacing them.
                if (highlight.Bonds != null)
                    foreach (CALSARIX.Draw.Chemistry.Bond b in highlight.Bonds)
                        b.AgeUp();
                if (highlight.Sgroups != null)
                    foreach (CALSARIX.Draw.Chemistry.Sgroup b in highlight.Sgroups)
                        b.AgeUp();
                if (highlight.Atoms != null)
                    foreach (CALSARIX.Draw.Chemistry.Atom b in highlight.Atoms)
                        b.AgeUp();
                highlight.RemoveAllChildren();
            }
            // Detaching the highlight before adding it back means the molecule holds it only once.
            // Aging the molecule then marks it as changed.
            if (Editor.Molecule.HasChild(highlight))
            {
                Editor.Molecule.RemoveChild(highlight);
            }
            Editor.Molecule.AddChild(highlight);
            Editor.Molecule.AgeUp();

            // With crossing bonds, the highlight covers the given atoms and only those bonds whose
            // two ends are both among them, and nothing is added unless the group's first bracket
            // list has at least two points. Without crossing bonds, every bond touching a listed
            // atom is highlighted, including bonds that lead outside.
            if (InsideAtoms != null && InsideAtoms.Count > 0)  //crossing bonds
            {
                if (sgroup.BracketPointList1 != null && sgroup.BracketPointList1.Count > 1) // brackets defined
                {
                    foreach (CALSARIX.Draw.Chemistry.Atom a in Atoms)
                    {
                        highlight.AddChild(a);
                        a.AgeUp();
                        IList bonds = a.Bonds;
                        if (bonds != null)
                        {
                            foreach (CALSARIX.Draw.Chemistry.Bond b in bonds)
                            {
                                CALSARIX.Draw.Chemistry.Atom otherAtom = b.GetOtherAtom(a);
                                if (Atoms.Contains(otherAtom))
                                {
                                    highlight.AddChild(b);
                                    b.AgeUp();
                                }
                            }
                        }
                    }
                }
            }
            else // atom highlights only
            {
                ArrayList AtomsWithBonds = new ArrayList();
                if (Atoms != null)
                {
                    foreach (CALSARIX.Draw.Chemistry.Atom a in Atoms)
                    {
                        if (a != null && a.Bonds != null)
                        {
                            foreach (CALSARIX.Draw.Chemistry.Bond b in a.Bonds)
                            {
                                if (!AtomsWithBonds.Contains(b))
                                    AtomsWithBonds.Add(b);
                            }
                        }
                        AtomsWithBonds.Add(a);
                    }
                }
                foreach (CALSARIX.Draw.Chemistry.ChemObject o in AtomsWithBonds)
                {
                    highlight.AddChild(o);
                    o.AgeUp();
                }
            }

            // The group itself is added last on both paths, so its bracket is highlighted even
            // when no atoms were.
            highlight.AddChild(sgroup);
            sgroup.AgeUp();
            this.Editor.Renderer.ValidateAllObjects();
            this.Editor.Renderer.UpdateContents();
        }

        /// <summary>
        /// The order matters. Hiding the dialog clears the highlight, invalid groups are removed
        /// next, and clearing sgroup then runs star-atom marking on the group being left before any
        /// leftover highlight is cleared.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            this.HideTheDialog();
            this.RemoveInvalidSgroups();
            this.sgroup = null;
            this.RemoveHighlight();
            if (Editor.HasTabs)
            {
                this.Editor.Renderer.Refresh();
            }
        }

        /// <summary>
        /// Scans the molecule's Sgroups from the end and detaches each group for which
        /// SgroupIsValid returns a message, also dropping that group's children. Scanning backwards
        /// keeps the remaining indices valid if detaching shortens the list. Types that
        /// HandledSgroup rejects report as valid and are kept. Nothing happens when the editor or
        /// its renderer is missing.
        /// </summary>
        internal void RemoveInvalidSgroups()
        {
            if (Editor != null && Editor.Renderer != null)
            {
                ArrayList sgroups = Editor.Molecule.Sgroups;
                if (sgroups != null)
                {
                    for (int i = sgroups.Count - 1; i >= 0; i--)
                    {
                        Sgroup o = sgroups[i] as Sgroup;
                        if (o != null && SgroupIsValid(o).Length > 0)
                        {
                            o.RemoveFromParents();
                            o.RemoveAllChildren();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ages every bond, atom and Sgroup in the highlight so they are redrawn without it, then
        /// detaches and forgets the node. A later HighlightAtomsAndCrossingBonds call creates a new
        /// one. Nothing happens when no highlight exists.
        /// </summary>
        public void RemoveHighlight()
        {
            if (highlight != null)
            {
                ArrayList tmp;
                tmp = highlight.GetChildrenOfType(CALSARIX.Draw.Chemistry.Bond.OTYPE);
                if (tmp != null)
                    foreach (CALSARIX.Draw.Chemistry.Bond b in tmp) b.AgeUp();
                tmp = highlight.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
                if (tmp != null)
                    foreach (CALSARIX.Draw.Chemistry.Atom a in tmp) a.AgeUp();
                tmp = highlight.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                if (tmp != null)
                    foreach (CALSARIX.Draw.Chemistry.Sgroup sg in tmp) sg.AgeUp();
                highlight.RemoveAllChildren();
                Editor.Molecule.RemoveChild(highlight);
                highlight = null;
                this.Editor.Renderer.ValidateAllObjects();
                this.Editor.Renderer.Refresh();
            }
        }

        // MOUSE ACTIONS //
        public override void RunBeforeAction(object sender, EventArgs e)
        {
            base.RunBeforeAction(sender, e);
            // A visible dialog is hidden while another tool's action runs, and reshowdialog
            // records that RunAfterAction must bring it back.
            if (BracketToolDialogInstance != null && BracketToolDialogInstance.Visible)
            {
                reshowdialog = true;
                Form ParentForm = this.Editor.Integrator as Form;
                ParentForm.Focus();
                BracketToolDialogInstance.Hide();
            }
            // The highlight is removed on every call, even when the dialog was not visible.
            if (RemoveInvalidSgroupsDuringRunBeforeAction) RemoveInvalidSgroups();
            RemoveHighlight();
        }

        public override void RunAfterAction(object sender, EventArgs e)
        {
            base.RunAfterAction(sender, e);
            // The dialog comes back only if RunBeforeAction hid it and the editor form is visible.
            // Otherwise the flag stays set for a later call.
            if (reshowdialog && ((Form)this.Editor.Integrator).Visible)
            {
                reshowdialog = false;
                // re-show the dialog
                this.ShowTheDialog();
            }

            // Rebuilds the highlight after another action only when the molecule holds no
            // HighlightInfo and the current group has crossing bonds. Inside atoms are derived by
            // connectivity, as on the click paths.
            if (Editor.Molecule.GetChild(HighlightInfo.OTYPE) == null && this.sgroup != null && sgroup.BondCount > 0)
            {
                System.Collections.ArrayList Atoms;
                System.Collections.ArrayList InsideAtoms;
                System.Collections.ArrayList OutsideAtoms;
                FillInsideAndOutsideAtomsArrays(sgroup.Bonds, out InsideAtoms, out OutsideAtoms);
                Atoms = sgroup.Atoms;
                this.HighlightAtomsAndCrossingBonds(this.sgroup, Atoms, InsideAtoms, OutsideAtoms);
                this.Editor.Renderer.Refresh();
            }
        }

        /// <summary>
        /// Checks a bond proposed as an extra crossing bond of the current group against every
        /// other Sgroup on the bond's fragment, using the current group's first crossing bond as a
        /// reference. If the reference bond does not cross another group, the new bond must lie
        /// inside that group exactly when the reference bond does. A new bond that crosses that
        /// group ends the checks and is accepted. Example: another group holding both atoms of the
        /// reference bond but neither atom of the new bond rejects the position.
        /// </summary>
        protected bool ValidCrossingBondPosition(Bond bond)
        {
            // Rule (1, 5a):
            // If there are multiple Sgroups defined on the same fragment and if there are crossing bonds, 
            // a) No Sgroup may have crossing bonds, that span the region inside the brackets of another Sgroup.
            // We call such crossing bonds "bad crossing bonds".  An Sgroup's "own crossing bonds" are those that DO NOT form a bad crossing bond.
            // b) All atoms inside the brackets of an Sgroup must not be outside the brackets of any other Sgroup.  
            // (that is, your atom brackets must strictly nest vertically).  Atoms that do meet this condition are called "good atoms".
            ArrayList sgroups = bond.Fragment.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
            if (sgroups != null)
            {
                // A fragment with a single Sgroup, or a current group without crossing bonds,
                // leaves nothing to compare against, so the bond is accepted.
                if (sgroups.Count == 1) return true;
                ArrayList sgroupBonds = this.sgroup.GetChildrenOfType(Bond.OTYPE);
                if (sgroupBonds == null || sgroupBonds.Count < 1) return true;
                Bond sgroupBond = sgroupBonds[0] as Bond;
                foreach (CALSARIX.Draw.Chemistry.Sgroup otherSgroup in sgroups)
                {
                    if (otherSgroup == this.sgroup) continue;
                    //T1.1
                    bool ProposedBondForIs1AcrossingOtherBondOfSgroup = otherSgroup.HasChild(sgroupBond.GetAtom(0)) ^ otherSgroup.HasChild(sgroupBond.GetAtom(1));
                    //T1.2
                    bool ProposedBondForIsNotCrossing_otherBondOfSgroup = otherSgroup.HasChild(sgroupBond.GetAtom(0)) && otherSgroup.HasChild(sgroupBond.GetAtom(1));
                    if (!ProposedBondForIs1AcrossingOtherBondOfSgroup)
                    {
                        //T2.1
                        bool otherBondOfSgroup11AcrossingBond = otherSgroup.HasChild(bond.GetAtom(0)) ^ otherSgroup.HasChild(bond.GetAtom(1));
                        // Leaves the loop, so groups later in the list are not checked and the
                        // position is accepted.
                        if (otherBondOfSgroup11AcrossingBond)
                            break;
                        //T2.2
                        bool otherBondOfSgroup11InsideFrame = otherSgroup.HasChild(bond.GetAtom(0)) && otherSgroup.HasChild(bond.GetAtom(1));
                        if (ProposedBondForIsNotCrossing_otherBondOfSgroup ^ otherBondOfSgroup11InsideFrame) return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Depth-first search from bond1, through its atoms, for bond2, with atomlist collecting
        /// the visited atoms. A bond is followed unless a member of sgroups appears in its parent
        /// Sgroup list before sgroup itself does. A bond that lists sgroup first, or has no parent
        /// groups, stays passable.
        /// </summary>
        private bool CanTraverseFromBondToBondInSgroupAvoidingBondsFromOtherSgroups(Bond bond1, Bond bond2, ArrayList atomlist, Sgroup sgroup, ArrayList sgroups)
        {
            foreach (Atom atom in bond1.Atoms)
                if (!atomlist.Contains(atom))
                {
                    atomlist.Add(atom);
                    foreach (CALSARIX.Draw.Chemistry.Bond b in atom.Bonds)
                    {
                        if (b == bond2) return true;
                        if (b != bond1)
                        {
                            ArrayList parentSgroups = b.GetParentsOfType(Sgroup.OTYPE);
                            bool otherSgroup = true;
                            if (parentSgroups != null)
                                foreach (Sgroup sg in parentSgroups)
                                {
                                    if (sg == sgroup) break;
                                    if (sgroups.Contains(sg))
                                    {
                                        otherSgroup = false;
                                        break;
                                    }
                                }
                            if (otherSgroup && CanTraverseFromBondToBondInSgroupAvoidingBondsFromOtherSgroups(b, bond2, atomlist, sgroup, sgroups))
                                return true;
                        }
                    }
                }
            return false;
        }

        /// <summary>
        /// Decides between extending the current group and starting a new one for a clicked bond. A
        /// new group is needed when there is no current group. With a current group, a new one is
        /// also needed when no other bond of the clicked bond's fragment belongs to an Sgroup, or
        /// when both ends of the bond, each walking away from the other, reach a crossing bond of
        /// the current group. A current group with exactly one crossing bond is extended instead.
        /// </summary>
        private bool NeedToCreateNewSgroup(Bond bond)
        {
            bool createNewSgroup = (this.sgroup == null);
            if (!createNewSgroup)
            {
                CALSARIX.Draw.Chemistry.Fragment fragment = bond.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE) as CALSARIX.Draw.Chemistry.Fragment;
                bool InAnotherBracket = false;
                // look at all bonds in the target fragment for a parent sgroup.
                foreach (Bond b in fragment.Bonds)
                {
                    if (b != bond && b.GetParent(CALSARIX.Draw.Chemistry.Sgroup.OTYPE) is CALSARIX.Draw.Chemistry.Sgroup)
                    {
                        InAnotherBracket = true;
                        break;
                    }
                }
                // only create the new sgroup if the bond isn't already in another one
                createNewSgroup = (!InAnotherBracket);
            }
            if (!createNewSgroup)
            {
                CALSARIX.Draw.Chemistry.Atom atom0 = bond.GetAtom(0);
                CALSARIX.Draw.Chemistry.Atom atom1 = bond.GetAtom(1);
                bool atom0IsntOn = this.AtomIsConnectedToCrossingBond(this.sgroup, atom0, atom1);
                bool atom1IsntOn = this.AtomIsConnectedToCrossingBond(this.sgroup, atom1, atom0);
                createNewSgroup = atom0IsntOn && atom1IsntOn;
            }
            if (this.sgroup != null && this.sgroup.Bonds != null && this.sgroup.Bonds.Count == 1) createNewSgroup = false;
            return createNewSgroup;
        }

        /// <summary>
        /// True only when sg is non-null and one of its Fragment parents is the same fragment that
        /// owns b.
        /// </summary>
        protected bool BondAndSgroupOnSameFragment(Bond b, Sgroup sg)
        {
            if (sg != null)
            {
                CALSARIX.Draw.Chemistry.Fragment f = b.Fragment;
                bool foundFrag = false;
                IList parent = sg.GetParentsOfType(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
                if (parent != null)
                {
                    foreach (CALSARIX.Draw.Chemistry.Fragment frag in parent)
                    {
                        if (frag == f)
                        {
                            foundFrag = true;
                            break;
                        }
                    }
                }
                return foundFrag;
            }
            return false;
        }

        /// <summary>
        /// Answers whether b may join sg as a crossing bond instead of starting a new group. A
        /// missing group, or one on another fragment, gives false. A group with fewer than two
        /// crossing bonds accepts any bond. Otherwise both ends of b must be among the atoms of the
        /// tool's current group, and at least one end must fail to reach a crossing bond of sg when
        /// walking away from the other end. Example: a bond to a dead-end atom inside is accepted,
        /// but a bond whose two sides each lead to a crossing bond is refused.
        /// </summary>
        protected bool ValidCrossingBondForSgroup(Bond b, Sgroup sg)
        {
            //validity:
            //in the sgroup or not at all on the same fragment
            //rings:
            //ring member being on exactly both sides
            if (sg == null) return false;
            if (!BondAndSgroupOnSameFragment(b, sg)) return false;
            if (sg.Bonds == null || sg.Bonds.Count < 2) return true;
            Atom atom0 = b.GetAtom(0);
            Atom atom1 = b.GetAtom(1);
            ArrayList atoms = this.sgroup.Atoms;
            if (atoms != null && atoms.Contains(atom0) && atoms.Contains(atom1))
            {
                bool atom0IsntOn = this.AtomIsConnectedToCrossingBond(sg, atom0, atom1);
                bool atom1IsntOn = this.AtomIsConnectedToCrossingBond(sg, atom1, atom0);
                if (!atom0IsntOn || !atom1IsntOn) return true;
            }
            return false;
        }

        /// <summary>
        /// Starts the walk with an empty visited list.
        /// </summary>
        private bool AtomIsConnectedToCrossingBond(Sgroup sg, Atom a1, Atom a2)
        {
            return AtomIsConnectedToCrossingBond(sg, a1, a2, new ArrayList());
        }

        /// <summary>
        /// Depth-first walk from a1 that never steps straight back to a2, the atom it came from, so
        /// the bond between them is not crossed at the start. It returns true as soon as a
        /// traversed bond is one of sg's crossing bonds. Visited atoms are not re-entered, so rings
        /// terminate. sg.Bonds is read directly and must not be null.
        /// </summary>
        private bool AtomIsConnectedToCrossingBond(Sgroup sg, Atom a1, Atom a2, ArrayList visited)
        {
            ArrayList crossingBonds = sg.Bonds;
            IList bondsConnectedToAtom = a1.Bonds;
            foreach (CALSARIX.Draw.Chemistry.Bond b in bondsConnectedToAtom)
            {
                Atom oppositeAtom = b.GetOtherAtom(a1);
                if (oppositeAtom != a2 && !visited.Contains(oppositeAtom))
                {
                    visited.Add(oppositeAtom);
                    if (crossingBonds.Contains(b) || AtomIsConnectedToCrossingBond(sg, oppositeAtom, a1, visited))
                        return true;
                }
            }
            return false;
        }
        // POPUP //

        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            // Adds menu items only when exactly one object is selected and that object is an
            // Sgroup of a handled type.
            if (this.Editor.Selection.Count != 1) return;
            CALSARIX.Draw.Chemistry.Sgroup sgroup = this.Editor.Selection[0] as CALSARIX.Draw.Chemistry.Sgroup;
            if (sgroup == null) return;
            if (!HandledSgroup(sgroup)) return;

            if (currentMenuItems != null)
            {
                // While the dialog is open, the items are withheld for the group it is editing.
                // Otherwise every current item is added under the Sgroup type.
                ClearActiveMenuItems();
                for (int i = 0; i < currentMenuItems.Count; i++)
                {
                    System.ComponentModel.Component c = (System.ComponentModel.Component)currentMenuItems[i];
                    bool addit = true;
                    if (BracketToolDialogInstance != null && BracketToolDialogInstance.Visible)
                    {
                        CALSARIX.Draw.Chemistry.Sgroup sg = canvasObject.GetRenderedSgroup();
                        addit = (BracketToolDialogInstance.brackettool.sgroup != sg);
                    }
                    if (addit)
                        AddToActiveMenuItems(c, Sgroup.OTYPE);
                }
            }

            // display menu items
            DisplayMenuItems(0, 0, false);
        }

        public override void menuItem_click(object sender, System.EventArgs e)
        {
            // The dialog is shared per editor, so when another tool instance owns it, the click is
            // forwarded to that instance and the dialog stays with the group it edits.
            BracketTool t = BracketToolDialogInstance.brackettool;
            if (t != null && this != t)
            {
                t.menuItem_click(sender, e);
                return;
            }
            // Opens the selected existing group for editing. From here on Cancel no longer deletes
            // the group, and the highlight is rebuilt from its crossing bonds.
            sgroup = this.Editor.Selection[0] as CALSARIX.Draw.Chemistry.Sgroup;
            this.UpdateDialog(null);
            DeleteSgroupOnCancel = false;
            System.Collections.ArrayList Atoms;
            System.Collections.ArrayList InsideAtoms;
            System.Collections.ArrayList OutsideAtoms;
            FillInsideAndOutsideAtomsArrays(sgroup.Bonds, out InsideAtoms, out OutsideAtoms);
            Atoms = sgroup.Atoms;
            RemoveHighlight();
            ShowTheDialog();
            HighlightAtomsAndCrossingBonds(this.sgroup, Atoms, InsideAtoms, OutsideAtoms);
            this.Editor.Renderer.Refresh();
            // Set after ShowTheDialog because that call resets the flag to false. With the flag
            // true, Apply is meant to remove the highlight.
            this.HideOnApply = true;
        }

        /// <summary>
        /// Creates the bracket helper on first use and clears the selection unless the editor asks
        /// otherwise. It also restores the default handled types, in case a drag left them switched
        /// off.
        /// </summary>
        public override bool Init()
        {
            if (BracketHelper == null)
            {
                BracketHelper = new SgroupRendererHelper(this.Editor);
            }
            if (!this.Editor.DontUnselectDuringToolInit)
            {
                this.Editor.UnselectAll();
            }
            this.CurrentlyHandledObjectTypes = SgroupsandBonds;  // always reset in any case
            return base.Init();
        }

        /// <summary>
        /// Entry point for a release over a canvas object. After a drag, the rectangle path builds
        /// a new group. A plain left click on a bond adds or removes that bond as a crossing bond,
        /// and a plain left click on an Sgroup opens that group. The temporary bracket is removed
        /// on every exit path, and any button other than the left does nothing else and returns
        /// false.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs event_, CanvasObject canvasObject)
        {
            //Validate must be perfomed whenenever MouseReleased is called
            if (BracketToolDialogInstance != null && BracketToolDialogInstance.Visible)
                BracketToolDialogInstance.Validate();
            // Default for this release. Opening an existing Sgroup sets it back to false.
            DeleteSgroupOnCancel = true;
            base.MouseReleased(event_, canvasObject);
            bool bn = false;
            // The source also skipped this when a PropertiesTool shared the multi-tool's first
            // layer; no such tool exists in the sources or the configuration, so that test was
            // always false and is left out.
            if (event_.Button == MouseButtons.Left)
            {
                if (dragged)
                {
                    // Hands over to the Canvas overload, which validates, builds the group from
                    // the rectangle and removes the temporary bracket itself.
                    bn = MouseReleased(event_, canvasObject.TheCanvas);

                }
                else
                {
                    Node n = canvasObject.RenderedObject;
                    if (n is Bond)
                    {
                        Bond bond = n as Bond;
                        bn = MouseReleased(bond);
                    }
                    else if (n is Sgroup)
                    {
                        // Switching to another group is refused while the current one has crossing
                        // bonds and fails validation, so an unfinished definition cannot be
                        // abandoned by clicking elsewhere.
                        bool currentSgroupInvalid = false;
                        if (sgroup != null && sgroup.BondCount != 0)
                        {
                            string validity = SgroupIsValid();
                            if (validity.Length > 0)
                            {
                                System.Windows.Forms.MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, "Please finish definition of the current Sgroup first :\n" + validity, "Invalid action", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                currentSgroupInvalid = true;
                            }
                        }
                        if (!currentSgroupInvalid)
                        {
                            sgroup = n as Sgroup;
                            // UpdateAtomChildrenNew returns an error message or an empty string.
                            // Comparing the crossing-bond count before and after shows whether it
                            // changed the group's bonds. When it did, the bracket positions are
                            // recomputed inside a housekeeping undo block.
                            int bondcount = sgroup.BondCount; //count before
                            string valid = sgroup.UpdateAtomChildrenNew(false);
                            if (valid.Length > 0)
                                System.Windows.Forms.MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, "Sgroup is not valid: " + valid);
                            else
                            {
                                if (sgroup.BondCount != bondcount)
                                {
                                    this.Editor.ReOpenUndoBlock("House keeping: update brackets");
                                    sgroup.ResetBracketCoordinate();
                                    BracketHelper.UpdateBracketsPosition(sgroup);
                                    this.Editor.Refresh();
                                    this.Editor.EndUndoBlock();
                                }
                                bn = MouseReleased(sgroup);
                            }
                        }
                    }
                }
                // The rectangle path has already removed its bracket, so this check covers the
                // click paths.
                if (tempobracket != null)
                {
                    Editor.Molecule.RemoveChild(tempobracket);
                    tempobracket = null;
                }
                return bn;
            }
            if (tempobracket != null)
            {
                Editor.Molecule.RemoveChild(tempobracket);
                tempobracket = null;
            }
            return false;
        }

        /// <summary>
        /// Delete with the canvas focused destroys the current group and clears the highlight.
        /// Without a current group, the key is left unhandled.
        /// </summary>
        public override bool KeyUp(System.Windows.Forms.KeyEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Delete)
            {
                if (this.sgroup != null)
                {
                    this.sgroup.Destroy();
                    this.RemoveHighlight();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Delete over a canvas object destroys the Sgroup that object renders, whether or not it
        /// is the current group.
        /// </summary>
        public override bool KeyUp(System.Windows.Forms.KeyEventArgs e, CanvasObject o)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Delete)
            {
                Sgroup sgroup = o.RenderedObject as CALSARIX.Draw.Chemistry.Sgroup;
                if (sgroup != null)
                {
                    sgroup.Destroy();
                    this.RemoveHighlight();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Opens an existing group: marks it as being edited rather than new, refreshes and shows
        /// the dialog, and highlights its atoms. Unhandled types return false before the dialog is
        /// touched. The final AbortUndoBlock call abandons the undo block that is open at that
        /// point.
        /// </summary>
        private bool MouseReleased(CALSARIX.Draw.Chemistry.Sgroup sgroup)
        {
            this.DeleteSgroupOnCancel = false;
            if (!HandledSgroup(sgroup))
                return false;
            UpdateDialog(null);
            RemoveHighlight();
            ShowTheDialog();
            System.Collections.ArrayList Atoms;
            System.Collections.ArrayList InsideAtoms;
            System.Collections.ArrayList OutsideAtoms;
            FillInsideAndOutsideAtomsArrays(sgroup.Bonds, out InsideAtoms, out OutsideAtoms);
            Atoms = sgroup.Atoms;
            this.HighlightAtomsAndCrossingBonds(sgroup, Atoms, InsideAtoms, OutsideAtoms);
            this.Editor.AbortUndoBlock();
            return true;
        }

        /// <summary>
        /// Toggles a clicked bond as a crossing bond. A bond already in the current group is
        /// removed, and the group itself is detached when no crossing bonds remain. Otherwise the
        /// bond joins the current group or, when ValidCrossingBondForSgroup refuses it, a newly
        /// created group on the bond's fragment. Either way, the atoms derived from the old
        /// crossing bonds are replaced by those derived from the new set, within one undo block.
        /// </summary>
        private bool MouseReleased(CALSARIX.Draw.Chemistry.Bond bond)
        {
            System.Collections.ArrayList oldInsideAtoms = null;// better than Atoms because crossing bonds only count when they add atoms to the bracket
            if (this.sgroup != null)
            {
                System.Collections.ArrayList tInsideAtoms;
                System.Collections.ArrayList tOutsideAtoms;
                // Captured before any change, so that the atoms derived from the old crossing
                // bonds can be taken out later.
                FillInsideAndOutsideAtomsArrays(sgroup.Bonds, out tInsideAtoms, out tOutsideAtoms);
                oldInsideAtoms = CALSARIX.Draw.Chemistry.Sgroup.FindAtomsWithinBrackets(tInsideAtoms, tOutsideAtoms);
            }
            if (this.sgroup != null && this.sgroup.HasChild(bond))
            {
                // The block opened here stays open while bonds remain, and it is closed after the
                // atom set has been rebuilt.
                this.Editor.BeginUndoBlock("remove crossing bond from Sgroup.");
                this.sgroup.RemoveChild(bond);
                ArrayList bonds = this.sgroup.GetChildrenOfType(CALSARIX.Draw.Chemistry.Bond.OTYPE);
                // Removing the last crossing bond detaches the group, clears the highlight and
                // leaves the tool with no current group.
                if (bonds == null || bonds.Count <= 0)
                {
                    this.sgroup.RemoveFromParents();
                    this.RemoveHighlight();
                    this.sgroup = null;
                    this.Editor.EndUndoBlock();
                    this.Editor.Renderer.UpdateContents();
                    return true;
                }
            }
            else
            {
                // A bond on a different fragment from an unfinished current group is refused until
                // that group validates.
                if (this.sgroup != null && this.sgroup.BondCount > 0)
                {
                    if (!BondAndSgroupOnSameFragment(bond, this.sgroup))  //check existing sgroup isn't in an invalid state.
                    {
                        string thisSgroupValidity = SgroupIsValid();
                        if (thisSgroupValidity.Length > 0) //check current sgroup validity
                        {
                            System.Windows.Forms.MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, "Please finish definition of the current Sgroup first :\n" + thisSgroupValidity, "Invalid action", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return false;
                        }
                    }
                }
                //check the new crossingbond validity
                bool createNewSgroup = !this.ValidCrossingBondForSgroup(bond, this.sgroup);
                // Only bonds that join the current group are checked against the nesting rules in
                // ValidCrossingBondPosition. A new group starts without that check.
                if (!createNewSgroup)
                {
                    if (!this.ValidCrossingBondPosition(bond))
                    {
                        System.Windows.Forms.MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, "Invalid crossing bond position", "Invalid action", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return false;
                    }
                }
                this.Editor.BeginUndoBlock(AddBracketToSgroup);
                if (createNewSgroup)
                {
                    // Clearing sgroup first lets the setter mark star atoms on the previous group
                    // and drop its dialog subscription before the new group takes over.
                    this.sgroup = null;
                    // When the bracket type box is at index 1, the dialog's IncrementOrder runs
                    // before the next group is made.
                    if (BracketToolDialogInstance.BracketTypeComboBox.SelectedIndex == 1)
                    {
                        BracketToolDialogInstance.IncrementOrder();
                    }
                    this.sgroup = new CALSARIX.Draw.Chemistry.Sgroup();
                    this.Editor.Molecule.AddChild(this.sgroup);
                    // Re-syncs fragment membership for all Sgroups of the molecule, then attaches
                    // the new group to the clicked bond's fragment explicitly.
                    CALSARIX.Draw.Chemistry.Fragment.AddSgroupToFragment(Editor.Molecule.Sgroups, Editor.Molecule);

                    bond.Fragment.AddChild(this.sgroup);
                }
                this.ShowTheDialog();
                this.BracketToolDialogInstance.UpdateSgroup();
                this.BracketToolDialogInstance.UpdateDialog(null);
                sgroup.AddChild(bond);
            }
            CALSARIX.Draw.Chemistry.Atom ouratom = new CALSARIX.Draw.Chemistry.Atom(this.Editor);
            // NeverLooseWillTolive is forced true while atoms are removed and re-added, and is
            // then restored to its earlier value.
            bool state = sgroup.NeverLooseWillTolive;
            sgroup.NeverLooseWillTolive = true;
            // Takes out each atom derived from the old crossing bonds, walking backwards through
            // the list.
            if (oldInsideAtoms != null)
            {
                for (int i = oldInsideAtoms.Count - 1; i >= 0; i--)
                {
                    Node item = oldInsideAtoms[i] as Node;
                    if (item != ouratom)
                        this.sgroup.RemoveChild(item);
                }
            }
            System.Collections.ArrayList InsideAtoms;
            System.Collections.ArrayList OutsideAtoms;
            // The new atom set comes from connectivity over the updated crossing bonds, now
            // including the clicked bond or lacking the removed one.
            FillInsideAndOutsideAtomsArrays(sgroup.Bonds, out InsideAtoms, out OutsideAtoms);
            ArrayList atomslist = CALSARIX.Draw.Chemistry.Sgroup.FindAtomsWithinBrackets(InsideAtoms, OutsideAtoms);
            sgroup.AddArrayListOfChildren(CALSARIX.Draw.Chemistry.Atom.OTYPE, atomslist, false);

            sgroup.NeverLooseWillTolive = state;
            // Bracket coordinates are reset and recomputed before the undo block closes, so the
            // step includes the new bracket position.
            sgroup.ResetBracketCoordinate();
            BracketHelper.UpdateBracketsPosition(sgroup, null, false);
            this.Editor.EndUndoBlock();
            this.HighlightAtomsAndCrossingBonds(sgroup, sgroup.Atoms, InsideAtoms, OutsideAtoms);
            return true;
        }

        /// <summary>
        /// Return a string that defines whether the given sgroup is valid.
        /// </summary>
        /// <param name="s">Sgroup to validate</param>
        /// <returns>Returns string of validation message, or empty string if valid.</returns>
        internal string SgroupIsValid(CALSARIX.Draw.Chemistry.Sgroup s)
        {
            // Checks run in a fixed order and the first failure is returned, so a group with
            // several problems reports only one.
            if (s == null) return "No Sgroup set";
            string sgType = s.Type;
            // Types that HandledSgroup rejects count as valid here, so RemoveInvalidSgroups and
            // the release paths never block on them.
            if (!HandledSgroup(s))
            {
                return string.Empty;
            }
            // An expanded group needs at least two points in its first bracket list.
            if (s.ExpandedFlag)
            {
                if (s.BracketPointList1 == null || s.BracketPointList1.Count <= 1)
                    return "Sgroup must have at least two brackets";
            }
            if (sgType == "COM" && s.ComponentOrder < 0)
                return "Component order must be positive or zero";
            // Groups of these four types may enclose atoms but may have no crossing bonds at all.
            if (s.BondCount > 0)
            {
                if (sgType == "FOR")
                    return "Formulation type Sgroup cannot have crossing bonds";
                if (sgType == "COM")
                    return "Component type Sgroup cannot have crossing bonds";
                if (sgType == "MIX")
                    return "Mixture type Sgroup cannot have crossing bonds";
                if (sgType == "MON")
                    return "Monomer type Sgroup cannot have crossing bonds";
            }
            // This limit applies only from five crossing bonds upwards, and only to the listed
            // types.
            if (s.BondCount > 4)
            {
                if (sgType == "SRU")
                    return "SRU type Sgroup cannot have more than 4 crossing bonds";
                if (sgType == "COP")
                    return "COP type Sgroup cannot have more than 4 crossing bonds";
                if (sgType == "ALT")
                    return "ALT type Sgroup cannot have more than 4 crossing bonds";
                if (sgType == "RAN")
                    return "RAN type Sgroup cannot have more than 4 crossing bonds";
                if (sgType == "BLK")
                    return "BLK type Sgroup cannot have more than 4 crossing bonds";
                if (sgType == "GRA")
                    return "GFT type Sgroup cannot have more than 4 crossing bonds";
                if (sgType == "MOD")
                    return "MOD type Sgroup cannot have more than 4 crossing bonds";
            }
            // MUL groups need an even number of crossing bonds, all of the same order as the
            // first, and no atom that is a MultiEndAtom or has MultiEndAtomParents. Example: three
            // crossing bonds give 3 % 2 = 1 and are rejected before any orders are compared.
            if (sgType == "MUL")
            {
                if (s.BondCount % 2 != 0)
                    return "Mult groups must have an even number of crossing bonds.";
                if (s.BondCount > 0)
                {
                    CALSARIX.Draw.Chemistry.Bond.BondTypeEnum order = (s.Bonds[0] as CALSARIX.Draw.Chemistry.Bond).Order;
                    for (int i = 1; i < s.BondCount; i++)
                    {
                        if ((s.Bonds[i] as CALSARIX.Draw.Chemistry.Bond).Order != order)
                            return "All Mult group bonds must be of same order.";
                    }
                }
                if (s.AtomCount > 0)
                {
                    foreach (Atom a in s.Atoms)
                    {
                        if (a.MultiEndAtom || (a.MultiEndAtomParents != null))
                            return "Mult group cannot contain any atoms in Markush structure";
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Validates the tool's current group. With none set, it returns the "No Sgroup set"
        /// message rather than an empty string.
        /// </summary>
        internal string SgroupIsValid()
        {
            return SgroupIsValid(this.sgroup);
        }
        #region mouse  
        /// <summary>
        /// Pressing over an object starts the same rectangle as pressing on empty canvas.
        /// </summary>
        public override bool MousePressed(MouseEventArgs event_, CanvasObject canvasObject)
        {
            dragged = false;
            return MousePressed(event_, canvasObject.TheCanvas);
        }
        /// <summary>
        /// Converts the press point to object coordinates and adds a degenerate bracket, with all
        /// four corners on that point, to the molecule so that it renders during the drag.
        /// </summary>
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {
            dragged = false;
            downx = canvas.objectx((float)e.X);
            downy = canvas.objecty((float)e.Y);
            tempobracket = new GraphicsBracketRect();
            tempobracket.Coords = new Point3d[4] {
                    new Point3d(downx, downy), 
                    new Point3d(downx, downy),
                    new Point3d(downx, downy),
                    new Point3d(downx, downy)};
            tempobracket.ArmsLength = 0.1;
            Editor.SetGraphicObjectDefaults(tempobracket);
            ((MoleculeRenderer)canvas).Molecule.AddChild(tempobracket);
            this.Editor.Renderer.Refresh();
            return false;
        }
        #endregion

        #region drag
        /// <summary>
        /// Until the pointer moves, in x or y, further from the press point than the object-space
        /// distance that objectdistance gives for 4, nothing changes and false is returned. Beyond
        /// that distance, the first move disables object handling so the release is treated as a
        /// rectangle. Each move then rewrites the bracket as an axis-aligned rectangle from the
        /// press point to the pointer.
        /// </summary>
        public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
        {
            double dragtovalue;
            dragtovalue = canvas.objectx((float)e.X);
            double tograbheight;
            tograbheight = canvas.objecty((float)e.Y);
            var grabdistance = canvas.objectdistance(4);
            if (Math.Abs(dragtovalue - this.downx) > grabdistance || Math.Abs(tograbheight - this.downy) > grabdistance)
            {
                if (!dragged)
                {
                    CurrentlyHandledObjectTypes = NoObjectsHandled;
                    dragged = true;
                }
                Point3d[] ps = new Point3d[4];
                // The corner order is (min x, max y), (min x, min y), (max x, max y), (max x, min
                // y), whatever the drag direction. MouseReleased relies on corners 0 and 1 forming
                // the min-x edge and corners 2 and 3 the max-x edge. Example: pressing at (2, 5)
                // and dragging to (1, 3) gives (1, 5), (1, 3), (2, 5), (2, 3).
                ps[0] = new Point3d(Math.Min(downx, dragtovalue), Math.Max(downy, tograbheight));
                ps[1] = new Point3d(ps[0].x, Math.Min(tograbheight, downy));
                ps[2] = new Point3d(Math.Max(downx, dragtovalue), ps[0].y);
                ps[3] = new Point3d(ps[2].x, ps[1].y);
                tempobracket.Coords = ps;
                tempobracket.ArmsLength = 0.1;
                return true;
            }
            return false;
        }
        public override bool MouseDragged(MouseEventArgs e, CanvasObject o)
        {
            return MouseDragged(e, o.TheCanvas);
        }
        #endregion

        #region Mouse Release
        /// <summary>
        /// Builds a new group from the drawn rectangle. Bonds cut by its min-x edge and by its
        /// max-x edge become the two crossing-bond lists. With no crossing bonds, the group takes
        /// every atom inside the rectangle plus all atoms connected to them. Drag state and handled
        /// types are restored on every return, and the temporary bracket is removed.
        /// </summary>
        public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
        {
            //Validate must be perfomed whenenever MouseReleased is called
            if (BracketToolDialogInstance != null && BracketToolDialogInstance.Visible)
                BracketToolDialogInstance.Validate();
            bool cancelOperation = false;
            // An unfinished current group blocks the new one, and the drag is abandoned after the
            // warning.
            if (sgroup != null && sgroup.BondCount > 0)
            {
                string validity = SgroupIsValid();
                if (validity.Length > 0)
                {
                    System.Windows.Forms.MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, "Please finish definition of the current Sgroup first :\n" + validity, "Invalid action", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    cancelOperation = true;
                }
            }
            // A press and release without dragging, or a cancelled drag, only tears down the
            // temporary bracket and resets the state.
            if (cancelOperation || !dragged)
            {
                if (tempobracket != null)
                {
                    this.Editor.Renderer.Molecule.RemoveChild(tempobracket);
                    tempobracket = null;
                }
                this.DeleteSgroupOnCancel = true;
                dragged = false;
                this.CurrentlyHandledObjectTypes = SgroupsandBonds;
                return true;
            }
            ArrayList atomslist = null;
            ArrayList InsideAtoms = null;
            ArrayList OutsideAtoms = null;
            ArrayList[] CrossingBonds = new ArrayList[2];
            DeleteSgroupOnCancel = true;
            dragged = false;
            CurrentlyHandledObjectTypes = SgroupsandBonds;
            CrossingBonds[0] = new ArrayList();
            CrossingBonds[1] = new ArrayList();
            if (this.Editor.Molecule.BondCount > 0)
            {
                foreach (CALSARIX.Draw.Chemistry.Bond b in this.Editor.Molecule.Bonds)
                {
                    // Bonds inside a contracted abbreviation are skipped. A bond with one end
                    // hidden in an abbreviation uses the superatom's data coordinate for that end.
                    if (!CALSARIX.Draw.Chemistry.Sgroup.BondInContractedAbbrev(b))
                    {
                        CALSARIX.Draw.Chemistry.Atom atom1 = b.GetAtom(0);
                        CALSARIX.Draw.Chemistry.Atom atom2 = b.GetAtom(1);
                        CALSARIX.Draw.Utils.Point3d p1;
                        if (CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atom1, this.Editor.Renderer.Molecule.DisplaySinCys))
                        {
                            CALSARIX.Draw.Chemistry.Sgroup f = atom1.GetContractedSuperParent();
                            p1 = f.DataCoord;
                        }
                        else
                            p1 = atom1.Xyz;
                        CALSARIX.Draw.Utils.Point3d p2;
                        if (CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atom2, this.Editor.Renderer.Molecule.DisplaySinCys))
                        {
                            CALSARIX.Draw.Chemistry.Sgroup f = atom2.GetContractedSuperParent();
                            p2 = f.DataCoord;
                        }
                        else
                            p2 = atom2.Xyz;
                        //bottom
                        Point3d p3 = tempobracket.Coords[0];
                        Point3d p4 = tempobracket.Coords[1];
                        //normal
                        Point3d p5 = tempobracket.Coords[2];
                        Point3d p6 = tempobracket.Coords[3];
                        // A bond counts for an edge when its line meets the edge line at that
                        // edge's x, strictly between the edge's two y values, and its two ends lie
                        // on opposite sides of that x. Example: an edge at x 1 from y 3 to 5 and a
                        // bond from (0.5, 4) to (1.5, 4.2) meet at (1, 4.1), so the bond joins the
                        // first list. A bond that only ends on the edge is not counted.
                        CALSARIX.Draw.Utils.Point3d ip = Point3d.FindLinesIntersection(p1, p2, p3, p4);
                        if (ip != null && ip.x == p3.x && ip.y > p4.y && ip.y < p3.y)
                        {//bottom
                            if (p1.x < ip.x && p2.x > ip.x || p1.x > ip.x && p2.x < ip.x)
                                CrossingBonds[0].Add(b);
                        }
                        ip = Point3d.FindLinesIntersection(p1, p2, p5, p6);
                        if (ip != null && ip.x == p5.x && ip.y > p6.y && ip.y < p5.y)
                        {//normal
                            if (p1.x < ip.x && p2.x > ip.x || p1.x > ip.x && p2.x < ip.x)
                                CrossingBonds[1].Add(b);
                        }
                    }
                }
            }
            // More than two bonds at either edge is refused with a message, and no group is
            // created because atomslist stays null.
            if (CrossingBonds[0].Count > 2 || CrossingBonds[1].Count > 2)
            {
                System.Windows.Forms.MessageBox.Show(this.Editor.Integrator as System.Windows.Forms.Form, "no more than two crossing bonds per bracket");
            }
            else if (ValidBondPositionsForNewSgroup(CrossingBonds))
            {
                if (CrossingBonds[0].Count + CrossingBonds[1].Count > 0)
                {
                    // With crossing bonds, the inside ends are chosen by x against each edge and
                    // then widened by FindAtomsWithinBrackets.
                    FillInsideAndOutsideAtomsArrays(CrossingBonds, out InsideAtoms, out OutsideAtoms);
                    atomslist = FindAtomsWithinBrackets(tempobracket, InsideAtoms, OutsideAtoms);
                }
                else
                {
                    // Without crossing bonds, the rectangle itself selects the atoms.
                    // RectangleF.Contains includes points on the minimum x and y lines but
                    // excludes points on the maximum x and y lines.
                    float x;
                    float y;
                    float w;
                    float h;
                    Point3d[] ps = tempobracket.Coords;
                    x = (float)ps[0].x;
                    y = (float)ps[1].y;
                    w = (float)(ps[2].x - ps[0].x);
                    h = (float)(ps[2].y - ps[1].y);
                    RectangleF r = new RectangleF(x, y, w, h);
                    if (this.Editor.Molecule.Atoms != null)
                    {
                        atomslist = new ArrayList(this.Editor.Molecule.Atoms.Count);
                        foreach (CALSARIX.Draw.Chemistry.Atom a in this.Editor.Molecule.Atoms)
                        {
                            if (r.Contains((float)a.Xyz.x, (float)a.Xyz.y))
                                atomslist.Add(a);
                        }
                        // Iterates only over the atoms found inside the rectangle. Each call adds
                        // the atom's whole connected component, so a fragment that is partly
                        // inside the rectangle is taken in full.
                        for (int i = 0, l = atomslist.Count; i < l; i++)
                        {
                            Atom cur = atomslist[i] as Atom;
                            PropagateAtomList(atomslist, cur);
                        }
                    }
                }
            }
            if (tempobracket != null)
            {
                this.Editor.Renderer.Molecule.RemoveChild(tempobracket);
                tempobracket = null;
            }
            if (atomslist != null && atomslist.Count > 0)
            {
                // If CheckForReagentFragment reports that the first selected atom belongs to a
                // reagent fragment, no group is created.
                if (this.Editor.CheckForReagentFragment(atomslist[0] as Node))
                {
                    DeleteSgroupOnCancel = true;
                    dragged = false;
                    this.CurrentlyHandledObjectTypes = SgroupsandBonds;
                    return true;
                }
                if (BracketToolDialogInstance == null) { BracketToolDialogInstance = new BracketToolDialog2(this); } else BracketToolDialogInstance.brackettool = this;
                // True when a previous group was current. That previous group then gets star-atom
                // marking through the setter, and with bracket type index 1, IncrementOrder runs
                // once before the new group is made.
                bool createNewSgroup = (this.sgroup != null);
                this.sgroup = null;
                if (createNewSgroup && BracketToolDialogInstance.BracketTypeComboBox.SelectedIndex == 1)
                {
                    BracketToolDialogInstance.IncrementOrder();
                }
                // Everything from here to EndUndoBlock forms one CreateSgroup step, which
                // FindStarAtoms may later reopen for housekeeping.
                this.Editor.BeginUndoBlock(CreateSgroup);
                this.sgroup = new CALSARIX.Draw.Chemistry.Sgroup();
                this.Editor.Molecule.AddChild(this.sgroup);
                this.sgroup.AddArrayListOfChildren(CALSARIX.Draw.Chemistry.Atom.OTYPE, atomslist, true);
                if (CrossingBonds[0].Count > 0)
                    this.sgroup.AddArrayListOfChildren(CALSARIX.Draw.Chemistry.Bond.OTYPE, CrossingBonds[0], true);
                if (CrossingBonds[1].Count > 0)
                    this.sgroup.AddArrayListOfChildren(CALSARIX.Draw.Chemistry.Bond.OTYPE, CrossingBonds[1], true);
                // With exactly two bonds on each edge, both min-x edge bonds go to
                // HEADCROSSINGBONDLIST and one max-x edge bond goes to CROSSINGBONDLIST. The
                // second max-x bond is chosen when the flip option is checked and
                // FirstBondAboveSecondBond gives the same answer for both pairs. Otherwise the
                // first is chosen.
                if (CrossingBonds[0].Count == 2 && CrossingBonds[1].Count == 2)
                {
                    this.sgroup.AddItemToVectorProperty(CALSARIX.Draw.Chemistry.Sgroup.HEADCROSSINGBONDLIST, CrossingBonds[0][0]);
                    this.sgroup.AddItemToVectorProperty(CALSARIX.Draw.Chemistry.Sgroup.HEADCROSSINGBONDLIST, CrossingBonds[0][1]);
                    bool Topbondonleft = this.sgroup.FirstBondAboveSecondBond(CrossingBonds[0][0] as CALSARIX.Draw.Chemistry.Bond, CrossingBonds[0][1] as CALSARIX.Draw.Chemistry.Bond);
                    bool Nomalbondonleft = this.sgroup.FirstBondAboveSecondBond(CrossingBonds[1][0] as CALSARIX.Draw.Chemistry.Bond, CrossingBonds[1][1] as CALSARIX.Draw.Chemistry.Bond);
                    Bond b;
                    if (BracketToolDialogInstance.radioButtonFlip.Checked && Topbondonleft == Nomalbondonleft)
                    {
                        b = CrossingBonds[1][1] as CALSARIX.Draw.Chemistry.Bond;
                    }
                    else
                    {
                        b = CrossingBonds[1][0] as CALSARIX.Draw.Chemistry.Bond;
                    }
                    this.sgroup.AddItemToVectorProperty(CALSARIX.Draw.Chemistry.Sgroup.CROSSINGBONDLIST, b);
                }
                this.BracketToolDialogInstance.UpdateSgroup();
                this.BracketToolDialogInstance.UpdateDialog(null);

                // Nesting and fragment membership are settled before BracketHelper positions the
                // brackets from the two edge lists.
                CheckNestedSgroups(this.sgroup);
                CALSARIX.Draw.Chemistry.Fragment.AddSgroupToFragment(Editor.Molecule.Sgroups, Editor.Molecule);
                BracketHelper.UpdateBracketsPosition(sgroup, CrossingBonds);
                this.Editor.Renderer.Refresh();
                this.RemoveHighlight();
                this.ShowTheDialog();
                canvas.UnselectAll();
                this.Editor.EndUndoBlock();
                // InsideAtoms is null when no bonds crossed the rectangle, so the highlight then
                // covers the atoms together with all of their bonds.
                this.HighlightAtomsAndCrossingBonds(sgroup, atomslist, InsideAtoms, OutsideAtoms);
                this.Editor.Renderer.Refresh();
            }
            return true;
        }
        /// <summary>
        /// Recursive depth-first fill that adds every atom reachable through bonds from atom and
        /// skips atoms already listed, so the list ends up holding whole connected components.
        /// </summary>
        private void PropagateAtomList(ArrayList Atoms, Atom atom)
        {
            if (atom.BondCount > 0)
                foreach (CALSARIX.Draw.Chemistry.Bond b in atom.Bonds)
                {
                    CALSARIX.Draw.Chemistry.Atom NewAtom = b.GetOtherAtom(atom);
                    if (!Atoms.Contains(NewAtom))
                    {
                        Atoms.Add(NewAtom);
                        PropagateAtomList(Atoms, NewAtom);
                    }
                }
        }
        /// <summary>
        /// Screens the two edge lists before a group is built. When both lists hold the same bonds,
        /// as when a single bond cuts both edges, the rectangle is rejected. All crossing bonds
        /// must then lie on one fragment. Finally, for each existing Sgroup on that fragment that
        /// the first bond does not cross, the following bonds, up to the first one that crosses
        /// that group, must agree with the first bond about lying wholly inside it.
        /// </summary>
        private bool ValidBondPositionsForNewSgroup(ArrayList[] CrossingBonds)
        {
            // With both lists empty, nothing is compared, and the group may still form from atoms
            // alone.
            if (CrossingBonds[0].Count != 0 || CrossingBonds[1].Count != 0)
            {
                bool invalidBondOrder = true;
                foreach (CALSARIX.Draw.Chemistry.Bond b in CrossingBonds[0])
                {
                    if (!CrossingBonds[1].Contains(b))
                    {
                        invalidBondOrder = false;
                        break;
                    }
                }
                if (invalidBondOrder == true)
                {
                    foreach (CALSARIX.Draw.Chemistry.Bond b in CrossingBonds[1])
                    {
                        if (!CrossingBonds[0].Contains(b))
                        {
                            invalidBondOrder = false;
                            break;
                        }
                    }
                }
                if (invalidBondOrder == true) return false;
            }
            ArrayList unifiedcrossingbond = new ArrayList();
            unifiedcrossingbond.AddRange(CrossingBonds[0]);
            unifiedcrossingbond.AddRange(CrossingBonds[1]);
            if (unifiedcrossingbond.Count > 0)
            {
                Bond b1 = unifiedcrossingbond[0] as CALSARIX.Draw.Chemistry.Bond;
                CALSARIX.Draw.Chemistry.Fragment fragment = b1.Fragment;
                foreach (CALSARIX.Draw.Chemistry.Bond b in unifiedcrossingbond)
                {
                    //R1
                    if (b.Fragment != fragment) return false;
                }
                {
                    ArrayList sgroups = fragment.GetChildrenOfType(CALSARIX.Draw.Chemistry.Sgroup.OTYPE);
                    if (sgroups != null)
                        foreach (CALSARIX.Draw.Chemistry.Sgroup sg in sgroups)
                        {
                            bool a1InsideFrame = sg.HasChild(b1.GetAtom(0)) && sg.HasChild(b1.GetAtom(1));
                            // Example: an existing group holding both atoms of the first bond but
                            // neither atom of a later bond makes a1InsideFrame true and
                            // b1InsideFrame false, so the rectangle is rejected.
                            bool a1IsNotCrossing = sg.HasChild(b1.GetAtom(0)) ^ sg.HasChild(b1.GetAtom(1));
                            if (a1IsNotCrossing) continue;
                            for (int i = 1; i < unifiedcrossingbond.Count; i++)
                            {
                                Bond b2 = unifiedcrossingbond[i] as CALSARIX.Draw.Chemistry.Bond;
                                bool b2IsNotCrossing = sg.HasChild(b2.GetAtom(0)) ^ sg.HasChild(b2.GetAtom(1));
                                if (b2IsNotCrossing) break;
                                bool b1InsideFrame = sg.HasChild(b2.GetAtom(0)) && sg.HasChild(b2.GetAtom(1));
                                //R2
                                if (a1InsideFrame ^ b1InsideFrame)
                                {
                                    return false;
                                }
                            }
                        }
                }
            }
            return true;
        }
        #endregion
    }
}
