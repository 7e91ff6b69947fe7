/*
 * Switches the display of stereo configuration labels on atoms and bonds, and keeps a menu check
 * mark in step with that display. MenuPopup sets the item's enabled and checked states through
 * SetMenuItemState, which reads the display preferences, the molecule and the selection.
 * ActionPerformed writes the opposite of the current check mark either to a filtered selection or
 * to the whole molecule, inside one undo block. The List field carries that target from the write
 * pass to the later label check. MenuItem must be assigned before either method runs, because both
 * read it.
 */
using System;
using CALSARIX.Draw.Chemistry;
using System.Collections;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    public class ShowStereoConfigAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Holds what GetSelection returned during ActionPerformed, so the label check after the
        /// refresh looks at the same objects the write pass used. It is null or empty when the
        /// whole molecule was the target.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList List;
        private ToolStripMenuItem menuItem;

        public ShowStereoConfigAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }


        /// <summary>
        /// The undo block opens before GetSelection, so a possible UnselectAll inside GetSelection
        /// also falls within the block. The labels are read only after the flags are written and
        /// both views are refreshed.
        /// </summary>
        public override void ActionPerformed(object sender, EventArgs e)
        {

            // The new state is the opposite of the current check mark.
            bool newShowFlag = !(MenuItem.Checked);
            // Records whether any flag was written. The refresh and the no-label message run only
            // when it is true, so a target made up only of contracted atoms does nothing visible.
            bool changed = false;
            this.Editor.BeginUndoBlock("show stereoconfiguration");

            //We only handle single atoms or single bonds
            List = GetSelection();
            if (List != null && List.Count > 0)
            {
                // A bond is judged by its first atom alone: it is changed only when that atom has
                // no contracted super-parent. Entries that are neither atoms nor bonds, such as
                // fragments, are skipped.
                foreach (Node node in List)
                {
                    // Atoms inside a contracted super-parent are left unchanged.
                    if (node is Atom && (node as Atom).GetContractedSuperParent() == null)
                    {
                        (node as Atom).ShowConfiguration = newShowFlag;
                        if (!changed)
                            changed = true;
                    }
                    else if (node is Bond && (node as Bond).AtomCount > 0 && (node as Bond).GetAtom(0).GetContractedSuperParent() == null)
                    {
                        (node as Bond).ShowConfiguration = newShowFlag;
                        if (!changed)
                            changed = true;
                    }
                }
            }
            else
            {
                // With no usable selection, every uncontracted atom and every bond whose first
                // atom is uncontracted gets the new flag. An empty molecule leaves changed false.
                if (this.Editor.Molecule.AtomCount > 0)
                {
                    foreach (Atom atom in this.Editor.Molecule.Atoms)
                    {
                        if (atom.GetContractedSuperParent() == null)
                        {
                            atom.ShowConfiguration = newShowFlag;
                            if (!changed)
                                changed = true;
                        }
                    }
                }
                if (this.Editor.Molecule.BondCount > 0)
                {
                    foreach (Bond bond in this.Editor.Molecule.Bonds)
                    {
                        if (bond.AtomCount > 0 && bond.GetAtom(0).GetContractedSuperParent() == null)
                        {
                            bond.ShowConfiguration = newShowFlag;
                            if (!changed)
                                changed = true;
                        }
                    }
                }
            }

            // The block is closed even when nothing changed, before any refresh or message.
            this.Editor.EndUndoBlock();

            if (changed)
            {
                this.Editor.Refresh();
                this.Editor.Renderer.Refresh();
                // After showing labels, a message box is raised if none of the affected objects
                // actually gets a stereo label.
                if (newShowFlag)
                {
                    // A label counts as found when GetStereoConfig returns a non-empty string.
                    // Each loop stops at the first one.
                    bool foundLabel = false;
                    // This branch repeats the write pass's filters, so only objects whose flag was
                    // just set are checked.
                    if (List != null && List.Count > 0)
                    {
                        foreach (Node node in List)
                        {
                            if (node is Atom && (node as Atom).GetContractedSuperParent() == null)
                            {
                                if ((node as Atom).GetStereoConfig().Length > 0)
                                {
                                    foundLabel = true;
                                    break;
                                }
                            }
                            else if (node is Bond && (node as Bond).AtomCount > 0 && (node as Bond).GetAtom(0).GetContractedSuperParent() == null && (node as Bond).GetStereoConfig().Length > 0)
                            {
                                foundLabel = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Unlike the write pass, the whole-molecule check does not skip contracted
                        // atoms or bonds. The break in the atom loop leaves only that loop, so the
                        // bond loop still runs, but it can only set foundLabel to true.
                        if (this.Editor.Molecule.AtomCount > 0)
                        {
                            foreach (Atom atom in this.Editor.Molecule.Atoms)
                            {
                                if (atom.GetStereoConfig().Length > 0)
                                {
                                    foundLabel = true;
                                    break;
                                }
                            }
                        }
                        if (this.Editor.Molecule.BondCount > 0)
                        {
                            foreach (Bond bond in this.Editor.Molecule.Bonds)
                            {
                                if ((bond.GetStereoConfig().Length > 0))
                                {
                                    foundLabel = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!foundLabel)
                    {
                        MsgBoxExSimple mbex = new MsgBoxExSimple(this.Editor.Integrator as Form,
                            "No stereo center has been found", "Show Stereoconfiguration", 1);
                        // A CIP timeout reported in preferences replaces the "not found" text, and
                        // the flag is cleared so the timeout message appears only once.
                        if (this.Editor.prefs.HasCIPTimeOut == true)
                        {
                            mbex = new MsgBoxExSimple(this.Editor.Integrator as Form,
                            "CIP stereo configuration timed out, labels not displayed", "Show Stereoconfiguration", 1);
                            this.Editor.prefs.HasCIPTimeOut = false;
                        }
                        else
                        {
                            mbex = new MsgBoxExSimple(this.Editor.Integrator as Form,
                            "No stereo center has been found", "Show Stereoconfiguration", 1);
                        }
                        mbex.ShowDialog(this.Editor); 
                    }
                }
            }
        }
        /// <summary>
        /// Plain storage: assigning it does not change the item's state. Enabled and Checked are
        /// set only in MenuPopup and SetMenuItemState.
        /// </summary>
        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set
            {
                menuItem = value;
            }
        }

        /// <summary>
        /// Without tabs in the editor, the item is disabled and unchecked without inspecting the
        /// molecule. Otherwise SetMenuItemState decides both states.
        /// </summary>
        public void MenuPopup(object sender, EventArgs e)
        {
            if (this.Editor.HasTabs)
            {
                SetMenuItemState();
            }
            else
            {
                menuItem.Enabled = false;
                menuItem.Checked = false;
            }
        }

        /// <summary>
        /// Returns the selection, except that a two-object selection with no stereo centre and no
        /// double bond is cleared and null is returned.
        /// </summary>
        private ArrayList GetSelection()
        {
            ArrayList selection = this.Editor.Selection;
            // Only selections of exactly two objects are filtered; any other size is returned as
            // is.
            if (selection != null && selection.Count > 0 && selection.Count == 2)
            {
                //StereoCHem only work with tetrahedral centre and cis trans typ bonds.
                bool bselect = true;
                // bselect ends true when either object is a stereo-centre atom or a double bond,
                // because the loop breaks at the first match. A non-matching object sets it false
                // only until a later one matches. Example: a plain atom followed by a double bond
                // gives false, then true, and the pair is kept. Two plain atoms give false, and
                // the pair is rejected.
                foreach (ChemObject ccObj in selection)
                {
                    if (ccObj is Atom && (ccObj as Atom).IsStereoCenter()
                        || ccObj is Bond && (ccObj as Bond).Order == Bond.BondTypeEnum.DOUBLE)
                    {
                        bselect = true;
                        break;
                    }
                    else
                        bselect = false;
                }
                // Rejecting the pair also clears the editor's selection, so the caller falls back
                // to the whole molecule.
                if (!bselect)
                {
                    this.Editor.UnselectAll();
                    return null;
                }
            }
            return selection;
        }

        /// <summary>
        /// Settles the item's state in a fixed order, returning as soon as one step decides it. The
        /// order is: all three display preferences on, then allene centres with a wedge, then
        /// atropisomer centres with a wedge, then a scan of the selection or of the molecule's
        /// atoms.
        /// </summary>
        private void SetMenuItemState()
        {
            // if user has already set the option to show both R/S and E/Z 
            // dont show checkbox as checked since it is disabled
            if (this.Editor.prefs.DisplayEZ == true && this.Editor.prefs.DisplayRS == true 
                && this.Editor.prefs.DisplayMP == true)
            {
                menuItem.Enabled = false; 
                menuItem.Checked = false;
                return;
            }

            // check if any bonds or atoms has wedge stereo indication
            // set enabled to true
            bool stereoIndication = false;
            // stereoIndication becomes true when any bond has an UP stereo value. It is used only
            // by the allene and atropisomer steps below.
            if (this.Editor.Molecule != null && this.Editor.Molecule.Bonds != null)
            {
                foreach (Bond b in this.Editor.Molecule.Bonds)
                {
                    if (b != null)
                    {
                        if (b.Stereo == Bond.StereoBondTypeEnum.UP || b.Stereo == Bond.StereoBondTypeEnum.UP)
                        {
                            stereoIndication = true;
                            break;
                        }
                    }
                }
            }

            // If there are any allene type molecules
            if (!Editor.Molecule.HasSequence() && this.Editor.Molecule != null
                && this.Editor.Molecule.Atoms != null &&
                 CALSARIX.Draw.Chemistry.IO.CaldaDexAPIIO.HasAnyAlleneCenters(this.Editor.Molecule))
            {
                // With allene centres and a wedge bond present, the item is checked only when
                // every uncontracted atom shows its configuration.
                if (stereoIndication)
                {
                    menuItem.Enabled = true;
                    // Example: uncontracted atoms with ShowConfiguration true, true, false leave
                    // the item enabled and return unchecked at the third. If all are true, it ends
                    // checked. When every atom is contracted, Checked keeps whatever value it had
                    // before.
                    foreach (Atom a in this.Editor.Molecule.Atoms)
                    {
                        if (a.GetContractedSuperParent() == null)
                        {
                            menuItem.Enabled = true;
                            if (a.ShowConfiguration == false)
                            {
                                menuItem.Checked = false;
                                return;
                            }
                            menuItem.Checked = true;
                        }
                    }
                    return;
                }
            }

            // Allene centres without a wedge fall through to this step. The same holds here:
            // atropisomer centres without a wedge fall through to the general scan.
            if (!Editor.Molecule.HasSequence() && (this.Editor.Molecule != null 
                && CALSARIX.Draw.Chemistry.IO.CaldaDexAPIIO.HasAnyAtropisomerCenters(this.Editor.Molecule)))
            {
                // The atropisomer case does the same check over bonds.
                if (stereoIndication)
                {
                    menuItem.Enabled = true;
                    // Bonds are checked with the same first-atom rule used in ActionPerformed, and
                    // an all-contracted molecule again leaves Checked unchanged.
                    foreach (Bond a in this.Editor.Molecule.Bonds)
                    {
                        if (a.AtomCount > 0 && (a.GetAtom(0)).GetContractedSuperParent() == null)
                        {
                            menuItem.Enabled = true;
                            if (a.ShowConfiguration == false)
                            {
                                menuItem.Checked = false;
                                return;
                            }
                            menuItem.Checked = true;
                        }
                    }
                    return;
                }
            }


            // The general scan starts with the item disabled. It enables the item at the first
            // uncontracted stereo-centre atom or possible E/Z bond, and any such object with a
            // hidden label returns at once, unchecked.
            ArrayList selObj = this.Editor.Selection;

            bool bOneConfigShown = false;
            menuItem.Enabled = false;
            // For a selection, one stereo object with its label hidden unchecks the item;
            // otherwise it is checked if any label is shown.
            if (selObj != null && selObj.Count > 0)
            {
                foreach (Node node in selObj)
                {
                    if (node is Atom && (node as Atom).GetContractedSuperParent() == null && (node as Atom).IsStereoCenter())
                    {
                        menuItem.Enabled = true;
                        if ((node as Atom).ShowConfiguration == false)
                        {
                            menuItem.Checked = false;
                            return;
                        }
                        else
                        {
                            bOneConfigShown = true;
                        }
                    }
                    else if (node is Bond && (node as Bond).AtomCount > 0 && (node as Bond).GetAtom(0).GetContractedSuperParent() == null
                        && (node as Bond).IsPossibleEZ)
                    {
                        menuItem.Enabled = true;
                        if ((node as Bond).ShowConfiguration == false)
                        {
                            menuItem.Checked = false;
                            return;
                        }
                        else
                        {
                            bOneConfigShown = true;
                        }
                    }
                    else if (node is Fragment)
                    {
                        Fragment f = node as Fragment;
                        if (f.AtomCount > 0)
                        {
                            foreach (Atom a in f.Atoms)
                            {
                                if (a.GetContractedSuperParent() == null && a.IsStereoCenter())
                                {
                                    menuItem.Enabled = true;
                                    if (a.ShowConfiguration == false)
                                    {
                                        menuItem.Checked = false;
                                        return;
                                    }
                                }

                            }
                        }

                        if (f.BondCount > 0)
                        {
                            foreach (Bond b in f.Bonds)
                            {
                                if (b.AtomCount > 0 && b.GetAtom(0).GetContractedSuperParent() == null && b.IsPossibleEZ)
                                {
                                    menuItem.Enabled = true;
                                    if (b.ShowConfiguration == false)
                                    {
                                        menuItem.Checked = false;
                                        return;
                                    }
                                }

                            }
                        }

                        // A fragment counts as shown once none of its stereo objects has a hidden
                        // label, even when it has no stereo objects at all.
                        bOneConfigShown = true;
                    }
                }
            }
            else if (this.Editor.Molecule.AtomCount > 0)
            {
                foreach (Atom a in this.Editor.Molecule.Atoms)
                {
                    if (a.GetContractedSuperParent() == null && a.IsStereoCenter())
                    {
                        menuItem.Enabled = true;
                        if (a.ShowConfiguration == false)
                        {
                            menuItem.Checked = false;
                            return;
                        }
                        else
                        {
                            bOneConfigShown = true;
                        }
                    }
                }
            }
            else
            {
                // A molecule with no atoms and no selection disables and unchecks the item.
                menuItem.Enabled = false;
                menuItem.Checked = false;
                return;
            }

            //If none of the selected compounds has a stereo flag showsign we uncheck the menu
            if (menuItem.Enabled)
                menuItem.Checked = bOneConfigShown;
            else
                menuItem.Checked = false;
        }

        private bool HasVisibleConfigLabel(Node node)
        {
            ConfigLabel cl = node.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
            if (cl != null)
            {
                if (cl.Visible)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
