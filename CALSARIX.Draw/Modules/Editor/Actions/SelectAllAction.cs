/*
 * Holds editor actions for selecting everything, setting the stereo mode and undoing.
 * SelectAllAction clears the selection and then selects the outermost fragments and the other
 * free-standing objects. StereoAction maps its widget name to a stereo mode, enables its menu item
 * only when the target fragments hold an explicit stereo or atropisomer bond, and checks the item
 * when the molecule's mode matches. StereoAbsAction, StereoAndAction and StereoOrAction apply
 * their mode to the selected fragments, or to the whole molecule when none is selected, inside an
 * undo block. UndoAction runs the undo manager, rebuilds derived data afterwards, and keeps its
 * menu item or toolbar button in step with the undo queue.
 */
namespace CALSARIX.Draw.Modules.Editor.Actions
{
    using CALSARIX.Draw.Chemistry;
    using CALSARIX.Draw.Interfaces;
    using CALSARIX.Draw.Modules.Editor;
    using CALSARIX.Draw.Modules.Editor.Dialogs;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Rendering;
    using System.Windows.Forms;
    using System;
    using System.Collections;
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SelectAllAction : EditorAction, IMenuPopupListener
    {

        public SelectAllAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        ToolStripMenuItem menuItem;

        /// <summary>
        /// Clears the selection and stops in-place editing first, so the result holds only what
        /// this pass picks.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            Canvas renderer = Editor.Renderer;
            Editor.UnselectAll();
            renderer.StopEditingMode();

            Molecule currentMol = Editor.Molecule;
            // A fragment is selected when it is not in a FragmentGroup and either has no parent
            // fragment or its parent fragment lies under a reaction arrow. Fragments nested in any
            // other fragment are not selected on their own.
            ArrayList molecules = currentMol.GetChildrenOfType(Fragment.OTYPE);
            if (molecules != null)
            {
                for (int i = 0, imax = molecules.Count; i < imax; i++)
                {
                    Fragment molecule = (Fragment)molecules[i];
                    if (molecule != null)
                    {
                        Fragment mol = (Fragment)molecule.GetParent(Fragment.OTYPE);
                        if (mol != null)
                        {
                            if ((ReactionArrow)mol.GetParent(ReactionArrow.OTYPE) != null)
                            {
                                mol = null;
                            }
                        }

                        if (molecule.GetParent(FragmentGroup.OTYPE) == null && mol == null)
                        {
                            Editor.SelectObject(molecule);
                        }
                    }
                }
            }

            // Every other child type is then walked, skipping atoms, bonds, fragments, rings,
            // ChemText and sequence units. An object is selected if it is a ReactionPlus, or has
            // no parent fragment, or its parent fragment lies under a reaction arrow. In every
            // case it must not be inside a FragmentGroup.
            ArrayList types = currentMol.ChildrenTypes;
            if (types != null)
            {
                foreach (NodeProperty type in types)
                {
                    if ((type != null) &&
                        (type != Atom.OTYPE) &&
                        (type != Bond.OTYPE) &&
                        (type != Fragment.OTYPE) &&
                        (type != Ring.OTYPE) &&
                        (type != ChemText.OTYPE) &&
                        (type != SequenceUnit.OTYPE))
                    {
                        ArrayList objects = currentMol.GetChildrenOfType(type);
                        if (objects != null)
                        {
                            foreach (Node node in objects)
                            {
                                bool selectObj = false;

                                Fragment v = (Fragment)node.GetParent(Fragment.OTYPE);
                                if (node.TypeName == ReactionPlus.OTYPE)
                                {
                                    selectObj = true;
                                }
                                else if (v == null || v.GetParent(ReactionArrow.OTYPE) != null)
                                {
                                    selectObj = true;
                                }
                                if (node.GetParent(FragmentGroup.OTYPE) == null)
                                {
                                    if (selectObj)
                                    {
                                        Editor.SelectObject(node);
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // During undo/redo we don't want to refresh the canvas, because we don't want to reset it.
            DoneAction done = null;
            // Only a DoneAction sender marks an undo/redo replay; any other sender, including
            // null, leads to a refresh.
            if (sender != null)
            {
                done = sender as DoneAction;
            }

            if (done == null)
            {
                renderer.Refresh();
            }
        }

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

        /// <summary>
        /// Enabled only when a tab is open and the molecule is not empty.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            menuItem.Enabled = (Editor.HasTabs && !Editor.Molecule.IsEmpty());
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StereoAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// The widget's name attribute is turned into a StereoModeEnum name for the three known
        /// labels, and any other name is kept as given. MenuPopup compares this string with the
        /// molecule's current mode to decide the check mark.
        /// </summary>
        public StereoAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            action = w.GetAttributeValue("name");
            if (action.Equals("Absolute"))
            {
                action = StereoFlag.StereoModeEnum.Abs.ToString();
            }
            else if (action.Equals("And Enantiomer"))
            {
                action = StereoFlag.StereoModeEnum.And.ToString();
            }
            else if (action.Equals("Or Enantiomer"))
            {
                action = StereoFlag.StereoModeEnum.Or.ToString();
            }
        }

        /// <summary>
        /// Does nothing in the base class; the subclasses supply the behavior.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs action)
        {

        }

        ToolStripMenuItem menuItem;
        string action = string.Empty;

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

        /// <summary>
        /// Checks the selected fragments when any are selected, and otherwise every fragment of the
        /// molecule. Enabled is set on every popup, so the item turns off again once no stereo bond
        /// remains.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            bool enable = false;
            if (Editor != null && Editor.Molecule != null)
            {
                ArrayList frags = null;
                if (Editor.Selection != null)
                {
                    foreach (Node n in Editor.Selection)
                    {
                        if (n as Fragment != null)
                        {
                            if (frags == null)
                            {
                                frags = new ArrayList();
                            }
                            frags.Add(n);
                        }
                    }
                }
                if (frags == null)
                {
                    frags = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
                }
                // only enable stereo commands if there is an explicit stereo bond in the fragments
                if ((frags != null) && HasExplicitStereoBonds(frags))
                {
                    enable = true;
                }
            }
            menuItem.Enabled = enable;
            // The molecule-level flag is counted again from the fragment flags first, since the
            // actions on selected fragments change only theirs.
            if (Editor != null && Editor.Molecule != null && Editor.Molecule.StereoFlag != null)
            {
                Editor.Molecule.RebuildAndUpdateStereo(true);
                menuItem.Checked = false;
                if (action.Equals(Editor.Molecule.StereoFlag.StereoMode.ToString()))
                {
                    menuItem.Checked = true;
                }
            }
        }

        /// <summary>
        /// Returns true at the first bond that has at least two atoms, whose first two atoms are
        /// both outside any contracted superatom, and that is a stereo or atropisomer bond. A null
        /// list, or fragments with no such bond, give false.
        /// </summary>
        bool HasExplicitStereoBonds(ArrayList frags)
        {
            if (frags == null)
            {
                return false;
            }
            foreach (Fragment frag in frags)
            {
                ArrayList bonds = frag.Bonds;
                if (bonds != null)
                    foreach (Bond b in bonds)
                    {
                        if (b.AtomCount >= 2)
                        {
                            if (b.GetAtom(0).GetContractedSuperParent() == null && b.GetAtom(1).GetContractedSuperParent() == null)
                            {
                                if (b.IsStereoBond() || b.IsAtropisomerBond())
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
        /// With a fragment list, warns once if any fragment holds a contracted abbreviation; with
        /// null, asks the whole molecule instead. The box only informs, and the caller goes on to
        /// set the stereo mode either way.
        /// </summary>
        protected void DisplayInfoDialog(ArrayList fragments)
        {
            if (fragments != null)
            {
                bool contAbb = false;
                for (int i = 0, imax = fragments.Count; i < imax; i++)
                {
                    if (((Fragment)fragments[i]).HasContractedAbbreviation())
                        contAbb = true;
                }
                if (contAbb)
                {
                    MsgBoxExSimple dlg = new MsgBoxExSimple(Editor.Integrator as Form, "Stereochemistry change will NOT be applied to structure under contracted abbreviation.", "Stereochemistry", (int)MsgBoxExButType.Ok);
                    dlg.ShowDialog(Editor);
                }
            }
            else
            {
                if (Editor.Molecule.HasContractedAbbreviation())
                {
                    MsgBoxExSimple dlg = new MsgBoxExSimple(Editor.Integrator as Form, "Stereochemistry change will NOT be applied to structure under contracted abbreviation.", "Stereochemistry", (int)MsgBoxExButType.Ok);
                    dlg.ShowDialog(Editor);
                }
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StereoAbsAction : StereoAction
    {
        public StereoAbsAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        /// <summary>
        /// Shows the abbreviation warning, then sets absolute stereo on each selected fragment, or
        /// on the whole molecule when no fragment is selected. The refresh happens before the undo
        /// block closes.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs action)
        {
            if (Editor != null)
            {
                Editor.BeginUndoBlock("Set Stereochemistry to absolute");

                ArrayList frags = null;
                if (Editor.Selection != null)
                {
                    foreach (Node n in Editor.Selection)
                    {
                        if (n as Fragment != null)
                        {
                            if (frags == null)
                            {
                                frags = new ArrayList();
                            }
                            frags.Add(n);
                        }
                    }
                }
                DisplayInfoDialog(frags);
                if (frags != null)
                {
                    for (int i = 0, imax = frags.Count; i < imax; i++)
                    {
                        ((Fragment)frags[i]).SetStereo(StereoFlag.StereoModeEnum.Abs);
                    }
                }
                else
                {
                    Editor.Molecule.SetStereo(StereoFlag.StereoModeEnum.Abs, false);
                }

                Editor.Renderer.Refresh();

                Editor.EndUndoBlock();
            }
        }
    }

    public class StereoAndAction : StereoAction
    {
        public StereoAndAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {

        }

        /// <summary>
        /// Follows the same flow as StereoAbsAction, using the And mode.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs action)
        {
            if (Editor != null)
            {
                Editor.BeginUndoBlock("Set Stereochemistry to And");

                ArrayList frags = null;
                if (Editor.Selection != null)
                {
                    foreach (Node n in Editor.Selection)
                    {
                        if (n as Fragment != null)
                        {
                            if (frags == null)
                            {
                                frags = new ArrayList();
                            }
                            frags.Add(n);
                        }
                    }
                }
                DisplayInfoDialog(frags);
                if (frags != null)
                {
                    StereoGroup.GetGroupList(Editor.Molecule, StereoGroup.StereoGroupType.And);
                    for (int i = 0, imax = frags.Count; i < imax; i++)
                    {
                        ((Fragment)frags[i]).SetStereo(StereoFlag.StereoModeEnum.And);
                    }
                }
                else
                {
                    Editor.Molecule.SetStereo(StereoFlag.StereoModeEnum.And, false);
                }

                Editor.Renderer.Refresh();

                Editor.EndUndoBlock();
            }
        }
    }

    public class StereoOrAction : StereoAction
    {
        public StereoOrAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {

        }

        /// <summary>
        /// Follows the same flow as StereoAbsAction, using the Or mode.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs action)
        {
            if (Editor != null)
            {
                Editor.BeginUndoBlock("Set Stereochemistry to Or");

                ArrayList frags = null;
                if (Editor.Selection != null)
                {
                    foreach (Node n in Editor.Selection)
                    {
                        if (n as Fragment != null)
                        {
                            if (frags == null)
                            {
                                frags = new ArrayList();
                            }
                            frags.Add(n);
                        }
                    }
                }
                DisplayInfoDialog(frags);
                if (frags != null)
                {
                    StereoGroup.GetGroupList(Editor.Molecule, StereoGroup.StereoGroupType.Or);
                    for (int i = 0, imax = frags.Count; i < imax; i++)
                    {
                        ((Fragment)frags[i]).SetStereo(StereoFlag.StereoModeEnum.Or);
                    }
                }
                else
                {
                    Editor.Molecule.SetStereo(StereoFlag.StereoModeEnum.Or, false);
                }

                Editor.Renderer.Refresh();

                Editor.EndUndoBlock();
            }
        }
    }

    /// <summary>
    /// The MenuItem reference serves popups, while the attached Component is updated from undo
    /// queue events.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class UndoAction : EditorAction, IMenuPopupListener
    {
        ToolStripMenuItem _MenuItem;

        /// <summary>
        /// The enabled state tracks the undo queue only when the editor is an EditorModule; any
        /// other editor gets no subscription.
        /// </summary>
        public UndoAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            if (GenericEditor != null)
            {
                if (GenericEditor as EditorModule != null)
                {
                    ((EditorModule)GenericEditor).UndoQueueChange += new System.EventHandler(this.UndoAction_StateChanged);
                }
            }
        }

        /// <summary>
        /// Unsubscribing with a new delegate works because delegates to the same method on the same
        /// instance compare equal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && GenericEditor != null && GenericEditor as EditorModule != null)
            {
                ((EditorModule)GenericEditor).UndoQueueChange -= new System.EventHandler(this.UndoAction_StateChanged);
            }
            base.Dispose(disposing);
        }

        public override void Init(Component c)
        {
            base.Init(c);
        }

        /// <summary>
        /// Does nothing when there is nothing to undo, and hides any open bracket dialog first. A
        /// failing Undo is only written to the console, and the rebuild steps below still run on
        /// whatever state it left.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs e)
        {
            CALSARIX.Draw.Undo.DrawUndoManager2 undoManager = Editor.UndoManager;
            if (undoManager.CanUndo)
            {
                CALSARIX.Draw.Modules.Editor.Tools.BracketTool tool = Editor.GetTool(typeof(CALSARIX.Draw.Modules.Editor.Tools.BracketTool)) as CALSARIX.Draw.Modules.Editor.Tools.BracketTool;
                if (tool != null)
                {
                    tool.HideTheDialog();
                }

                using (new CALSARIX.Draw.Utils.CWaitCursor())
                {
                    try
                    {
                        undoManager.Undo();
                    }
                    catch (Exception horror)
                    {
                        Console.Write(horror.Message);
                        Console.Write(horror.StackTrace);
                    }
                    
                    // Temp data stays locked from here until UnlockTempData below. The lock spans
                    // the whole rebuild: rings and aromaticity, stereo groups and flag, Sgroups,
                    // atom ages and sequence order.
                    ChemGraphicsObject.LockTempData();
                    Editor.Molecule.FindRings();
                    Editor.Molecule.MakeRingsAromatic();

                    resetStereoGroups(Editor.Molecule);

                    if (Editor.Molecule.StereoFlag != null)
                    {
                        Editor.Molecule.StereoFlag.UpdateNeeded = false;
                        Editor.Molecule.RebuildAndUpdateStereo(false);
                    }

                    Fragment.AddSgroupToFragment(Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE), Editor.Molecule);

                    if (Editor.Molecule.AtomCount > 0)
                    {
                        // re-age up atoms after an undo has been performed
                        foreach (Atom a in Editor.Molecule.Atoms)
                            a.AgeUp();
                    }

                    // Update sequence Position Index
                    ArrayList allSequence = Editor.Molecule.GetChildrenOfType(Sequence.OTYPE);
                    if (allSequence != null)
                    {
                        foreach (Sequence seq in allSequence)
                        {
                            seq.SortSequence();
                            seq.maxLabelUpdated = false;
                        }
                    }

                    ArrayList allSGroup = Editor.Molecule.GetChildrenOfType(Sgroup.OTYPE);
                    if (allSGroup != null)
                    {
                        foreach (Sgroup sg in allSGroup)
                        {
                            // For each leaving group, every atom is removed and added back, with
                            // NeverLooseWillTolive set around each pair of calls. The walk runs
                            // over a clone so the enumeration stays valid while sg.Atoms changes.
                            if (sg.IsLeavingGroup() && sg.AtomCount > 0)
                            {
                                ArrayList atms = sg.Atoms.Clone() as ArrayList;
                                foreach (Atom a in atms)
                                {
                                    sg.NeverLooseWillTolive = true;
                                    sg.RemoveChild(a);
                                    sg.AddChild(a);
                                    sg.NeverLooseWillTolive = false;
                                }
                            }
                        }
                    }
                    // Contents are rebuilt and redrawn before the temp data is unlocked, and the
                    // editor control is invalidated last.
                    Editor.Renderer.UpdateContents();
                    Editor.Renderer.Refresh();
                    ChemGraphicsObject.UnlockTempData();
                    Editor.Invalidate();
                }
            }
        }

        /// <summary>
        /// A null molecule is ignored. For each atom held by a ChemText label of a stereo group,
        /// gathers that atom's two-atom bonds with SPECIAL stereo and stops at the first one whose
        /// first atom is that atom. If none starts there, it walks the gathered bonds whose first
        /// atom is outside any stereo group. It reverses the atom list GetChildrenOfType returns
        /// for each, stopping once a bond's first atom is the label's atom.
        /// </summary>
        private void resetStereoGroups(Molecule mol)
        {
            if (mol != null)
            {
                // Remove any invalid StereoGroups. An invalid stereo group is a bond that can no longer
                // be calculated assuming the first atom is closest to the viewer.
                System.Collections.ArrayList stereoGroups = mol.GetChildrenOfType(StereoGroup.OTYPE);
                if (stereoGroups != null && stereoGroups.Count > 0)
                {
                    foreach (StereoGroup stereoGr in stereoGroups)
                    {
                        System.Collections.ArrayList stereoChemLabels = stereoGr.GetChildrenOfType(ChemText.OTYPE);

                        // Get all endpoint atoms.
                        if (stereoChemLabels != null && stereoChemLabels.Count > 0)
                        {
                            foreach (ChemText chemText in stereoChemLabels)
                            {
                                ArrayList atomsStereoEndPoints = chemText.GetChildrenOfType(Atom.OTYPE);
                                if (atomsStereoEndPoints != null && atomsStereoEndPoints.Count > 0)
                                {
                                    foreach (Atom a in atomsStereoEndPoints)
                                    {
                                        // examine the bonds to the attachment atoms
                                        System.Collections.ArrayList bonds = a.GetParentsOfType(Bond.OTYPE);
                                        if (bonds != null && bonds.Count > 0)
                                        {
                                            Bond bnd = null;
                                            System.Collections.ArrayList shadedBonds = new System.Collections.ArrayList();
                                            foreach (Bond b in bonds)
                                            {
                                                if (b.AtomCount == 2)
                                                {
                                                    if (b.Stereo == Bond.StereoBondTypeEnum.SPECIAL ||
                                                        b.Stereo == Bond.StereoBondTypeEnum.SPECIAL ||
                                                        b.Stereo == Bond.StereoBondTypeEnum.SPECIAL)
                                                    {
                                                        shadedBonds.Add(b);
                                                        if (bnd == null && b.Atoms[0] == a)
                                                        {
                                                            bnd = b;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                            if (bnd == null && shadedBonds.Count > 0)
                                            {
                                                // we didn't find a shaded bond 
                                                foreach (Bond b in shadedBonds)
                                                {
                                                    if ((b.Atoms[0] as Atom).GetParent(StereoGroup.OTYPE) == null)
                                                    {
                                                        System.Collections.ArrayList atms = b.GetChildrenOfType(Atom.OTYPE);
                                                        if (atms != null)
                                                        {
                                                            // reverse the atoms
                                                            atms.Reverse();
                                                            if (b.Atoms[0] == a)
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
                }
            }
        }

        /// <summary>
        /// Runs on each UndoQueueChange. A menu item only has Enabled set, while a toolbar button
        /// also gets the next undo step's name as its tooltip. Other component types are left
        /// alone.
        /// </summary>
        private void UndoAction_StateChanged(object sender, System.EventArgs e)
        {
            CALSARIX.Draw.Undo.DrawUndoManager2 undoManager = Editor.UndoManager;
            bool isEnabled = undoManager.CanUndo;
            if (Component as ToolStripMenuItem != null)
            {
                ((ToolStripMenuItem)Component).Enabled = isEnabled;
            }
            else if (Component as ToolStripButton != null)
            {
                ((ToolStripButton)Component).Enabled = isEnabled;
                ((ToolStripButton)Component).ToolTipText = undoManager.UndoPresentationName;
            }
        }

        public ToolStripMenuItem MenuItem
        {
            get
            {
                return _MenuItem;
            }
            set
            {
                _MenuItem = value;
            }
        }

        /// <summary>
        /// Enabled only when a tab is open and the undo manager has a step to undo.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            MenuItem.Enabled = this.Editor.HasTabs && this.Editor.UndoManager.CanUndo;
        }
    }
}
