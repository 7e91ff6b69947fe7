/*
 * Handles the hydrogen-position submenu for atoms, showing and setting where each atom's hydrogen
 * label is drawn. It builds on AtomAnnotationTool, whose popup handling fills the atoms list and
 * calls UpdateMenuItemChecked for each menu item before the menu is shown. UpdateMenuItemChecked
 * ticks the submenu entry that matches the hydrogen position the selected atoms share, using
 * NeedsHydrogenLabel to decide how a hidden position should be reported. menuItem_click later
 * reads that same atoms list, so it does nothing unless the popup has filled it first.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never) ] 
	public class HPositionTool : AtomAnnotationTool
	{
        /// <summary>
        /// These names are matched against DrawMenuItem.MenuName both when ticking entries and when
        /// handling a click; "above" maps to TOP and "below" maps to BOTTOM.
        /// </summary>
        public const string HPOSITION = "hposition",
            OFF = "off",
            AUTO = "auto",
            ABOVE = "above",
            BELOW = "below",
            LEFT = "left",
            RIGHT = "right";

        public HPositionTool(GenericEditorModule editor, Widget w) : base(editor, w) { }

        /// <summary>
        /// Decides whether the atom would draw a hydrogen label at all; per-atom settings other
        /// than OFF decide this on their own, without reading the global preference.
        /// </summary>
        private bool NeedsHydrogenLabel(Atom a)
        {
            // A per-atom OFF defers entirely to the renderer's global HydrogenDisplayMode.
            if (a.DisplayHydrogens == Atom.HDisplayEnum.OFF)
            {
                // A global Off wins, so no atom in this branch is labelled.
                if (this.Editor.Renderer.prefs.HydrogenDisplayMode == Renderer.Preferences.HydrogenDisplayMode.Off)
                    return false;
                // HydrogenDisplayMode is tested as bit flags: hetero means not carbon (Type 6),
                // and terminal means fewer than two bonds.
                if (this.Editor.Renderer.prefs.HydrogenDisplayMode == Renderer.Preferences.HydrogenDisplayMode.All ||
                    ((this.Editor.Renderer.prefs.HydrogenDisplayMode & Renderer.Preferences.HydrogenDisplayMode.Hetero) == Renderer.Preferences.HydrogenDisplayMode.Hetero && a.Type != 6) ||
                    ((this.Editor.Renderer.prefs.HydrogenDisplayMode & Renderer.Preferences.HydrogenDisplayMode.Terminal) == Renderer.Preferences.HydrogenDisplayMode.Terminal && a.BondCount < 2))
                    return true;
            }
            else if (a.DisplayHydrogens == Atom.HDisplayEnum.ALL || 
                ((a.DisplayHydrogens == Atom.HDisplayEnum.HETERO || a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL) && a.Type != 6) ||
                 (a.DisplayHydrogens == Atom.HDisplayEnum.HETEROTERMINAL && a.BondCount < 2))
            {
                // For example, a nitrogen set to HETERO returns true, and a carbon set to
                // HETEROTERMINAL with one bond also returns true through the terminal test.
                return true;
            }
            // A per-atom NONE, and any setting whose conditions fail, such as a two-bonded carbon
            // under HETEROTERMINAL, ends here.
            return false;
        }

        /// <summary>
        /// Items that are not DrawMenuItem, or a null selection, are left untouched.
        /// </summary>
        public override void UpdateMenuItemChecked(ToolStripMenuItem item, ArrayList selectedObjs)
        {
            if (item is DrawMenuItem && selectedObjs != null)
            {
                int atomhPos = (int)Atom.HPositionEnum.AUTO;               
                foreach (Node node in selectedObjs)
                {
                    Atom a = node as Atom;
                    // Selections can hold other node types; only atoms take part in the
                    // comparison.
                    if (a == null)
                        continue;
                    // The first atom seeds the value. A later atom that differs resets it to
                    // Unspecified, so no item is checked for a mixed selection.
                    if (atomhPos <= (int)Atom.HPositionEnum.AUTO)
                    {
                        atomhPos = (int)a.HPosition;
                        // An atom with no position that still shows hydrogens is reported as Auto,
                        // matching what is drawn.
                        if (atomhPos == (int)Atom.HPositionEnum.OFF)
                        {
                            if (NeedsHydrogenLabel(a))
                                atomhPos = (int)Atom.HPositionEnum.AUTO; // user doesn't see if it was auto
                        }
                    }
                    else if (atomhPos != (int)a.HPosition)
                    {
                        // Once a mismatch is found, later atoms cannot change the result, so the
                        // scan stops.
                        atomhPos = (int)Atom.HPositionEnum.AUTO;
                        break;
                    }
                }
                
                // Each entry is checked only when its mapped enum value equals the combined value;
                // an entry whose name matches none of the constants keeps its current check state.
                ToolStripItemCollection coll = item.DropDown.Items;
                if (coll != null)
                {
                    foreach (DrawMenuItem citem in coll)
                    {
                        string name = citem.MenuName;
                        if (name.Equals(AUTO))
                            citem.Checked = (atomhPos == (int)Atom.HPositionEnum.AUTO);
                        else if (name.Equals(ABOVE))
                            citem.Checked = (atomhPos == (int)Atom.HPositionEnum.TOP);
                        else if (name.Equals(BELOW))
                            citem.Checked = (atomhPos == (int)Atom.HPositionEnum.BOTTOM);
                        else if (name.Equals(LEFT))
                            citem.Checked = (atomhPos == (int)Atom.HPositionEnum.LEFT);
                        else if (name.Equals(RIGHT))
                            citem.Checked = (atomhPos == (int)Atom.HPositionEnum.RIGHT);
                        else if (name.Equals(OFF))
                            citem.Checked = (atomhPos == (int)Atom.HPositionEnum.OFF);
                    }
                }
            }
        }

		/// <summary>
		/// Acts on the atoms list computed when the popup opened, not on the selection at click
		/// time.
		/// </summary>
		public override void menuItem_click(object sender, System.EventArgs e)
		{
            if (atoms == null)
                return;
            if (sender is DrawMenuItem)
            {
                string name = ((DrawMenuItem)sender).MenuName;
                Atom.HPositionEnum val;
                // Any unknown menu name falls back to None.
                if (name == HPositionTool.OFF) val = Atom.HPositionEnum.OFF;
                else if (name == HPositionTool.AUTO) val = Atom.HPositionEnum.AUTO;
                else if (name == HPositionTool.ABOVE) val = Atom.HPositionEnum.TOP;
                else if (name == HPositionTool.BELOW) val = Atom.HPositionEnum.BOTTOM;
                else if (name == HPositionTool.LEFT) val = Atom.HPositionEnum.LEFT;
                else if (name == HPositionTool.RIGHT) val = Atom.HPositionEnum.RIGHT;
                else val = Atom.HPositionEnum.OFF;

                // The undo label includes the raw menu name, for example "atom hposition set to
                // left".
                if (this.Editor != null)
                {
                    // With no editor the block is never opened, but EndUndoBlock below still
                    // dereferences Editor.
                    this.Editor.BeginUndoBlock("atom hposition set to " + name);
                }

                // Every atom in the list receives the same value, including atoms whose position
                // was already that value.
                for (int x = 0; x < atoms.Count; x++)
                {
                    Atom a = (Atom)atoms[x];
                    a.HPosition = val;
                    // Setting a position forces hydrogens to be shown on every atom, and "off"
                    // hides them, overriding the global display preference.
                    if (val == Atom.HPositionEnum.OFF)
                        a.DisplayHydrogens = Atom.HDisplayEnum.NONE;
                    else
                        a.DisplayHydrogens = Atom.HDisplayEnum.ALL;
                }

                // Ending the block after the loop makes the whole group of atom changes a single
                // undo step, and Refresh then redraws the labels in their new places.
                this.Editor.EndUndoBlock();
                this.Editor.Renderer.Refresh();
            }
        }
	}
}
