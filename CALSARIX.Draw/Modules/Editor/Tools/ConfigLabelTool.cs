/*
 * Builds the right-click menu for stereo configuration labels and carries out the chosen entry:
 * show or hide the labels for atoms, bonds, whole fragments or a mixed selection, or reset label
 * positions. AddMenuItemsToPopup decides which entries appear, works out each entry's checked
 * state, and caches the atoms, bonds and fragments it scanned in instance fields. menuItem_click
 * later reads those same fields, so a click acts on the objects and checked state computed by the
 * most recent popup. Each change is wrapped in an undo block and followed by a renderer refresh.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ConfigLabelTool : EditorTool
    {
        /// <summary>
        /// Menu names; each popup entry's DrawMenuItem.MenuName is matched against these to decide
        /// how it is handled.
        /// </summary>
        public const string RESET = "reset";
        public const string SHOW_ATOM = "showatom";
        public const string SHOW_BOND = "showbond";
        public const string SHOW_FRAG = "showfrag";
        public const string SHOW_COL = "showcol";
        /// <summary>
        /// Atoms, bonds and fragments cached while the popup is built and reused by menuItem_click;
        /// they stay null until a matching entry has been prepared.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList atoms;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList bonds;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private ArrayList frags;
        /// <summary>
        /// Checked state computed for each entry when the popup opens; a click sets
        /// ShowConfiguration to the negation of this value, so the action toggles the shown state.
        /// </summary>
        private bool showAtomVal;
        private bool showBondVal;
        private bool showFragVal;
        private bool showColVal;

        public ConfigLabelTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        /// <summary>
        /// Registers this tool for ConfigLabel objects only, through one static array shared by
        /// every instance.
        /// </summary>
        public override NodeProperty[] HandledObjectTypes => toolObjectTypes;

        internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{ConfigLabel.OTYPE};
        /// <summary>
        /// Rebuilds the active menu entries from the candidate items, then always displays the
        /// popup unless a scan below returns early.
        /// </summary>
        public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
        {
            // With a reagent fragment, or with no candidate list, no entries are added, but the
            // popup is still displayed below.
            bool reagentFrag = CheckForReagentFragment();
            if ((currentMenuItems != null) && (!reagentFrag))
            {
                // Active entries from a previous popup are cleared so only the entries chosen this
                // time are shown.
                ClearActiveMenuItems();
                for (int i = 0; i < currentMenuItems.Count; i++)
                {
                    // Every candidate must be a DrawMenuItem, or the casts here throw
                    // InvalidCastException.
                    var item = (Component) currentMenuItems[i];
                    string name = ((DrawMenuItem) currentMenuItems[i]).MenuName;
                    if (String.Compare(SHOW_ATOM, name) == 0)
                    {
                        // The atom entry appears only for a clicked atom that is not a multi-end
                        // atom, with both the RS and MP display preferences off, and when neither
                        // the fragment entry nor the collection entry applies.
                        if (childObject is Atom && !(Editor.prefs.DisplayRS || Editor.prefs.DisplayMP) && !(IsFragMenuVisible() || IsColMenuVisible()) && !((Atom)childObject).MultiEndAtom)
                        {
                            //sets initial value for this item when hover starts :
                            showAtomVal = false;
                            showAtomsMenu(item as ToolStripMenuItem);
                        }
                    }
                    else if (String.Compare(SHOW_BOND, name) == 0)
                    {
                        // Same gating for bonds, using the EZ and MP preferences; a bond has no
                        // multi-end check.
                        if (childObject is Bond && !(Editor.prefs.DisplayEZ || Editor.prefs.DisplayMP) && !(IsFragMenuVisible() || IsColMenuVisible()))
                        {
                            showBondVal = false;
                            showBondsMenu(item as ToolStripMenuItem);
                        }
                    }
                    else if ((string.Compare(SHOW_FRAG, name) == 0) && !IsColMenuVisible())
                    {
                        // The fragment entry is dropped only when the EZ, RS and MP preferences
                        // are all on; any one off keeps it.
                        if (!(Editor.prefs.DisplayEZ && Editor.prefs.DisplayRS && Editor.prefs.DisplayMP))
                        {
                            showFragVal = false;
                            if (IsFragMenuVisible())
                            {
                                //sets initial value for this item when hover starts :
                                frags = (ArrayList) selectedObjectsHash[Fragment.OTYPE];
                                if (frags == null)
                                {
                                    frags = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
                                }
                                // Records whether any stereocenter, allene center, possible E/Z
                                // bond or atropisomer bond was found; without one the entry is not
                                // offered.
                                bool userConfigFound = false;
                                if ((frags != null) && (frags.Count > 0))
                                {
                                    foreach (Fragment frag in frags)
                                    {
                                        bool unconfiguredAtomFound = false;
                                        if (frag.AtomCount > 0)
                                        {
                                            foreach (Atom atom in frag.Atoms)
                                            {
                                                // Atoms that sit inside a contracted super parent
                                                // are skipped, which matches the atoms the click
                                                // handler changes.
                                                if (atom.GetContractedSuperParent() == null)
                                                {
                                                    // Each configurable atom sets the checked value: a
                                                    // shown one sets true, and the first hidden one sets
                                                    // false and stops the scan. Example: centers A
                                                    // shown, B shown and C hidden give true, true, then
                                                    // false, so the entry is unchecked and a click shows
                                                    // them all.
                                                    if (atom.IsStereoCenter() || atom.IsAlleneCenter())
                                                    {
                                                        userConfigFound = true;
                                                        if (!atom.ShowConfiguration)
                                                        {
                                                            showFragVal = false;
                                                            unconfiguredAtomFound = true;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            if (atom.MultiEndAtom)
                                                            {
                                                                // A shown multi-end atom ends the whole method at
                                                                // once, so the popup is not displayed.
                                                                return;
                                                            }
                                                            showFragVal = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // A hidden atom stops the scan of all remaining fragments,
                                        // and this fragment's bonds are skipped.
                                        if (unconfiguredAtomFound)
                                        {
                                            break;
                                        }
                                        // Bonds are still scanned after all atoms proved
                                        // configured; an unconfigured bond sets false and
                                        // likewise stops the outer loop.
                                        if (frag.BondCount > 0)
                                        {
                                            foreach (Bond bond in frag.Bonds)
                                            {
                                                // The AtomCount check keeps GetAtom(0) from being
                                                // called on a bond with no atoms.
                                                if (bond.AtomCount > 0 && bond.GetAtom(0).GetContractedSuperParent() == null)
                                                {
                                                    if (bond.IsPossibleEZ || bond.IsAtropisomerBond())
                                                    {
                                                        userConfigFound = true;
                                                        if (!bond.ShowConfiguration)
                                                        {
                                                            showFragVal = false;
                                                            unconfiguredAtomFound = true;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            showFragVal = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (unconfiguredAtomFound)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // When the fragments hold nothing configurable, the fragment entry
                                // is skipped and the loop moves to the next candidate.
                                if (!userConfigFound)
                                {
                                    continue;
                                }
                                (item as ToolStripMenuItem).Checked = showFragVal;
                                // The fragment entry is registered under Fragment.OTYPE with the
                                // checked value computed above.
                                AddToActiveMenuItems(item, Fragment.OTYPE);
                            }
                        }
                    }
                    else if (name.Equals(SHOW_COL))
                    {
                        // The collection entry applies only when the clicked object is neither an
                        // atom nor a bond, and when the RS and EZ preferences are not both on.
                        if (!(childObject is Atom) && !(childObject is Bond))
                        {
                            if (!(Editor.prefs.DisplayEZ && Editor.prefs.DisplayRS))
                            {
                                // The selection hash must hold more than one type key, for example
                                // both atoms and bonds.
                                if (selectedObjectsHash.Count > 1)
                                {
                                    if (IsColMenuVisible())
                                    {
                                        showColVal = false;
                                        //sets initial value for this item when hover starts :
                                        atoms = (ArrayList) Editor.GetSelectedObjectsHash()[Atom.OTYPE];
                                        bonds = (ArrayList) Editor.GetSelectedObjectsHash()[Bond.OTYPE];

                                        // Checked only if at least one configurable atom or bond
                                        // is shown and none scanned is hidden. A hidden atom skips
                                        // the bond scan, which keeps the false result.
                                        bool atomWithoutConfigFound = false;
                                        if ((atoms != null) && (atoms.Count > 0))
                                        {
                                            foreach (Atom atom in atoms)
                                            {
                                                if (atom.IsStereoCenter() || atom.IsAlleneCenter())
                                                {
                                                    if (!atom.ShowConfiguration)
                                                    {
                                                        showColVal = false;
                                                        atomWithoutConfigFound = true;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        if (atom.MultiEndAtom)
                                                        {
                                                            // As in the fragment scan, a shown multi-end atom
                                                            // returns before the popup is displayed.
                                                            return;
                                                        }
                                                        showColVal = true;
                                                    }
                                                }
                                            }
                                        }
                                        if (!atomWithoutConfigFound && (bonds != null) && (bonds.Count > 0))
                                        {
                                            foreach (Bond bond in bonds)
                                            {
                                                if (bond.IsPossibleEZ || bond.IsAtropisomerBond())
                                                {
                                                    if (!bond.ShowConfiguration)
                                                    {
                                                        showColVal = false;
                                                        break;
                                                    }
                                                    else
                                                    {
                                                        showColVal = true;
                                                    }
                                                }
                                            }
                                        }
                                        (item as ToolStripMenuItem).Checked = showColVal;
                                        // The collection entry is registered under the generic
                                        // Node type, not a specific object type.
                                        AddToActiveMenuItems(item, Node.OTYPE);
                                    }
                                }
                            }
                        }
                    }
                    else if (string.Compare(RESET, name) == 0)
                    {
                        // The reset entry is offered only when the clicked object is itself a
                        // configuration label.
                        if (childObject is ConfigLabel)
                        {
                            AddToActiveMenuItems(item, childObject.TypeName);
                        }
                    }
                }
            }
            // The popup opens at the triggering event's coordinates when an event is stored, and
            // at 0,0 otherwise.
            if (event_Renamed != null)
            {
                DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false);
            }
            else
            {
                DisplayMenuItems(0, 0, false);
            }
        }

        /// <summary>
        /// Decides whether the mixed-selection entry applies. With fragments in the selection hash,
        /// one selected atom or bond is enough; without them, both a selected atom and a selected
        /// bond are needed. Atoms and bonds are counted by their Selected flag, not from the hash.
        /// </summary>
        private bool IsColMenuVisible()
        {
            // GetSelectedObjectsOfGivenType never returns null, so the Count reads below cannot
            // fail.
            var atoms = GetSelectedObjectsOfGivenType(Atom.OTYPE);
            var bonds = GetSelectedObjectsOfGivenType(Bond.OTYPE);
            if (selectedObjectsHash[Fragment.OTYPE] != null)
            {
                if (atoms.Count > 0 || bonds.Count > 0)
                {
                    return true;
                }
            }
            else
            {
                if (atoms.Count > 0 && bonds.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when fragments are selected, or when nothing at all is selected and the molecule
        /// contains at least one fragment; the fragment entry then covers the whole molecule.
        /// </summary>
        private bool IsFragMenuVisible()
        {
            var firstFragment = Editor.Molecule.GetChild(Fragment.OTYPE);
            if (selectedObjectsHash[Fragment.OTYPE] != null)
            {
                return true;
            }
            else if (firstFragment != null && selectedObjectsHash.Count <= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the molecule's children of the given type whose Selected flag is set. It
        /// returns an empty list, never null, when the molecule has none or none are selected.
        /// </summary>
        private ArrayList GetSelectedObjectsOfGivenType(NodeProperty type)
        {
            var selectedObjectList = new ArrayList();

            var childsOnCanvas = Editor.Molecule.GetChildrenOfType(type);
            if (childsOnCanvas != null)
            {
                if (childsOnCanvas.Count > 0)
                {
                    foreach (ChemGraphicsObject chemObject in childsOnCanvas)
                    {
                        if (chemObject.Selected)
                        {
                            selectedObjectList.Add(chemObject);
                        }
                    }
                }
            }
            return selectedObjectList;
        }

        /// <summary>
        /// Caches the atoms the atom entry will act on and sets the entry's checked state from
        /// them.
        /// </summary>
        private void showAtomsMenu(ToolStripMenuItem item)
        {
            /* Show  config/unconfigure all atoms */
            atoms = (ArrayList)Editor.GetSelectedObjectsHash()[Atom.OTYPE];
            // Falls back to every atom in the molecule only when the selection hash is empty, no
            // child object is set and the molecule has atoms.
            if ((Editor.GetSelectedObjectsHash().Count <= 0) && childObject == null && Editor.Molecule.AtomCount > 0)
            {
                atoms = Editor.Molecule.Atoms;
            }
            // With no atoms to act on, the entry is not added to the active menu.
            if ((atoms != null) && (atoms.Count > 0))
            {
                foreach (Atom atom in atoms)
                {
                    // Atoms that are neither stereocenters nor allene centers do not affect the
                    // checked state. If no atom qualifies, the value stays false and the entry is
                    // unchecked.
                    if (atom.IsStereoCenter() || atom.IsAlleneCenter())
                    {
                        if (!atom.ShowConfiguration)
                        {
                            showAtomVal = false;
                            break;
                        }
                        else
                        {
                            showAtomVal = true;
                        }
                    }
                }
                // The checked state is applied and the entry is registered under Atom.OTYPE.
                item.Checked = showAtomVal;
                AddToActiveMenuItems(item, Atom.OTYPE);
            }
        }

        /// <summary>
        /// Bond counterpart of showAtomsMenu: it caches the bond list and checks the entry only if
        /// every possible E/Z or atropisomer bond scanned shows its configuration.
        /// </summary>
        private void showBondsMenu(ToolStripMenuItem item)
        {
            /* Show/Unshow configureations of all bonds */
            bonds = (ArrayList)Editor.GetSelectedObjectsHash()[Bond.OTYPE];
            // Falls back to all molecule bonds under the same empty-selection and no-child
            // conditions as the atom case.
            if ((Editor.GetSelectedObjectsHash().Count <= 0) && childObject == null && Editor.Molecule.BondCount > 0)
            {
                bonds = Editor.Molecule.Bonds;
            }
            // An empty or missing bond list leaves the entry unregistered.
            if ((bonds != null) && (bonds.Count > 0))
            {
                foreach (Bond bond in bonds)
                {
                    if (bond.IsPossibleEZ || bond.IsAtropisomerBond())
                    {
                        if (!bond.ShowConfiguration)
                        {
                            showBondVal = false;
                            break;
                        }
                        else
                        {
                            showBondVal = true;
                        }
                    }
                }
                // The entry is registered under Bond.OTYPE.
                item.Checked = showBondVal;
                AddToActiveMenuItems(item, Bond.OTYPE);
            }
        }

        /// <summary>
        /// Carries out the clicked entry using the lists and checked values cached when the popup
        /// was built; an entry never prepared leaves its list null and changes nothing.
        /// </summary>
        public override void menuItem_click(Object sender, EventArgs e)
        {
            string name = ((DrawMenuItem) sender).MenuName;
            _ = ((DrawMenuItem) sender).Text;
            // Reset acts on the selected configuration labels, or on all labels of the molecule
            // when none are selected, and removes each label's XYZ property inside one undo block.
            if (name.Equals(RESET))
            {
                var configLabels = (ArrayList)Editor.GetSelectedObjectsHash()[ConfigLabel.OTYPE];
                if (configLabels == null || configLabels.Count == 0)
                {
                    configLabels = Editor.Molecule.GetChildrenOfType(ConfigLabel.OTYPE);
                }
                Editor.BeginUndoBlock("automatic position");
                if (configLabels != null)
                {
                    foreach (ConfigLabel label in configLabels)
                    {
                        label.RemoveProperty(ChemGraphicsObject.XYZ);
                    }
                }
                Editor.EndUndoBlock();
                Editor.Renderer.Refresh();
            }

            else if (name.Equals(SHOW_ATOM))
            {
                // Every cached atom gets the same new value, not only stereocenters, and the
                // single undo block lets one undo revert them all.
                Editor.BeginUndoBlock("show stereoconfiguration");
                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                    {
                        atom.ShowConfiguration = !showAtomVal;
                    }
                }
                Editor.EndUndoBlock();
                Editor.Renderer.Refresh();
                // A checked entry means the labels were just hidden, so no stereo check follows;
                // the check below runs only after showing.
                if (((DrawMenuItem) sender).Checked)
                    return;
                bool flag_AtomConfiguration = false;
                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                    {
                        // A non-empty stereo configuration on any atom is enough to skip the
                        // notice.
                        if (atom.GetStereoConfig().Length > 0)
                        {
                            flag_AtomConfiguration = true;
                            break;
                        }
                    }
                }
                // When no atom has a stereo configuration, nothing visible changed, so a modal
                // message box tells the user no stereo center was found.
                if (!flag_AtomConfiguration)
                {
                    var dlg = new MsgBoxExSimple(Editor.Integrator as Form, "No stereo center has been found", "Show Stereoconfiguration", 1);
                    dlg.ShowDialog(Editor);
                }
            }
            else if (name.Equals(SHOW_BOND))
            {
                // Bond version of the same steps: set every cached bond, refresh, and warn only
                // after showing with no configured bond.
                Editor.BeginUndoBlock("show stereoconfiguration");
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        bond.ShowConfiguration = !showBondVal;
                    }
                }
                Editor.EndUndoBlock();
                Editor.Renderer.Refresh();
                if (((DrawMenuItem) sender).Checked)
                    return;
                bool flag_BondConfiguration = false;
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        if (bond.GetStereoConfig().Length > 0)
                        {
                            flag_BondConfiguration = true;
                            break;
                        }
                    }
                }
                if (!flag_BondConfiguration)
                {
                    var dlg = new MsgBoxExSimple(Editor.Integrator as Form, "No stereo center has been found", "Show Stereoconfiguration", 1);
                    dlg.ShowDialog(Editor);
                }
            }
            else if (name.Equals(SHOW_FRAG))
            {
                // Fragment atoms inside a contracted super parent, and bonds whose first atom is
                // inside one, keep their current state; the same filter was used when computing
                // the checked value.
                Editor.BeginUndoBlock("show stereoconfiguration");
                if (frags != null && frags.Count > 0)
                {
                    foreach (Fragment frag in frags)
                    {
                        if (frag.AtomCount > 0)
                        {
                            foreach (Atom atom in frag.Atoms)
                            {
                                if (atom.GetContractedSuperParent() == null)
                                {
                                    atom.ShowConfiguration = !showFragVal;
                                }
                            }
                        }
                        if (frag.BondCount > 0)
                        {
                            foreach (Bond bond in frag.Bonds)
                            {
                                // The AtomCount check keeps GetAtom(0) safe for bonds without
                                // atoms.
                                if (bond.AtomCount > 0 && bond.GetAtom(0).GetContractedSuperParent() == null)
                                {
                                    bond.ShowConfiguration = !showFragVal;
                                }
                            }
                        }
                    }
                }
                Editor.EndUndoBlock();
                Editor.Renderer.Refresh();
                if (((DrawMenuItem) sender).Checked)
                    return;
                // Searches atoms first and then bonds of each fragment, stopping at the first
                // non-empty stereo configuration found anywhere.
                bool flag_FragConfiguration = false;
                if (frags != null && frags.Count > 0)
                {
                    foreach (Fragment frag in frags)
                    {
                        if (frag.AtomCount > 0)
                        {
                            foreach (Atom atom in frag.Atoms)
                            {
                                if (atom.GetStereoConfig().Length > 0)
                                {
                                    flag_FragConfiguration = true;
                                    break;
                                }
                            }
                        }
                        // A hit among the atoms ends the outer loop so no further fragment is
                        // scanned.
                        if (flag_FragConfiguration)
                            break;
                        if (frag.BondCount > 0)
                        {
                            foreach (Bond bond in frag.Bonds)
                            {
                                if (bond.GetStereoConfig().Length > 0)
                                {
                                    flag_FragConfiguration = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                if (!flag_FragConfiguration)
                {
                    var dlg = new MsgBoxExSimple(Editor.Integrator as Form, "No stereo center has been found", "Show Stereoconfiguration", 1);
                    dlg.ShowDialog(Editor);
                }
            }
            else if (name.Equals(SHOW_COL))
            {
                // For the mixed selection, a bond changes only when neither the bond nor its first
                // atom is inside a contracted super parent.
                Editor.BeginUndoBlock("show stereoconfiguration");
                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                    {
                        if (atom.GetContractedSuperParent() == null)
                        {
                            atom.ShowConfiguration = !showColVal;
                        }
                    }
                }
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        if (bond.GetContractedSuperParent() == null && bond.GetAtom(0).GetContractedSuperParent() == null)
                        {
                            bond.ShowConfiguration = !showColVal;
                        }
                    }
                }
                Editor.EndUndoBlock();
                Editor.Renderer.Refresh();
                if (((DrawMenuItem) sender).Checked)
                    return;
                // The notice appears only when no cached atom and no cached bond has a stereo
                // configuration.
                bool flag_ColConfiguration = false;
                if (atoms != null)
                {
                    foreach (Atom atom in atoms)
                    {
                        if (atom.GetStereoConfig().Length>0)
                        {
                            flag_ColConfiguration = true;
                            break;
                        }
                    }
                }
                if (bonds != null)
                {
                    foreach (Bond bond in bonds)
                    {
                        if (bond.GetStereoConfig().Length > 0)
                        {
                            flag_ColConfiguration = true;
                            break;
                        }
                    }
                }
                if (!flag_ColConfiguration)
                {
                    var dlg = new MsgBoxExSimple(Editor.Integrator as Form, "No stereo center has been found", "Show Stereoconfiguration", 1);
                    dlg.ShowDialog(Editor);
                }
            }
        }

    }
}
