/*
 * Sets the style that lone pairs are drawn with on atoms, from a submenu. UpdateMenuItemChecked
 * enables the submenu items and checks the one that matches the first selected atom, showing Off
 * when that atom has no lone pairs. A click goes through menuItem_click to ActionPerformed.
 * ActionPerformed maps the item's MenuName to a style, applies it to the selected atoms inside one
 * undo block, and refreshes the renderer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Gui;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class LonePairTool : AtomAnnotationTool
	{
		public LonePairTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}

		public override void menuItem_click(object sender, EventArgs e)
		{
			ActionPerformed(sender, e);
		}

		/// <summary>
		/// These names must equal the menu items' MenuName values, since both the checked state and
		/// the click handling match on them.
		/// </summary>
		private const string LINE = "line";
		private const string TWOPT = "twopoint";
		private const string ORBI = "orbital";
		private const string OFF = "off";

		public override void UpdateMenuItemChecked(ToolStripMenuItem item, ArrayList selectedObjs)
		{
			if (item is DrawMenuItem && selectedObjs != null)
			{

				// The checked style is taken from the first selected atom.

				int style = -1;
				// With no atom in the selection, lpnum stays 0 and the check below turns the style
				// into Off.
				int lpnum = 0;
				foreach(Node node in selectedObjs)
				{
					if (node is Atom)
					{
						style = ((Atom) node).LonePairStyle;
						lpnum = ((Atom) node).LonePairs;
						break;
					}
				}

				// A count of zero or less overrides the stored style, so such an atom is shown as
				// Off.
				if (lpnum <= 0 ) style = Atom.LP_Style_Off;

				ToolStripItemCollection items = item.DropDown.Items;
				// enable all items
				if (items != null)
				{
					// Every dropdown item must be a DrawMenuItem, because the foreach casts each
					// one.
					foreach (DrawMenuItem subItem in items)
					{
						subItem.Enabled = true;
						string itemName = subItem.MenuName;
						if (itemName.Equals(TWOPT))
						{
							subItem.Checked = (style == Atom.LP_Style_TwoPoint);
						}
						else if (itemName.Equals(ORBI))
						{
							subItem.Checked = (style == Atom.LP_Style_Orbital);
						}
						else if (itemName.Equals(LINE))
						{
							subItem.Checked = (style == Atom.LP_Style_Line);
						}
						else if (itemName.Equals(OFF))
						{
							subItem.Checked = (style == Atom.LP_Style_Off);
						}
					}
				}
			}
		}

		private void ActionPerformed(object sender, EventArgs e)
		{
			# region obtan selected style
			ArrayList atoms = new ArrayList();

			if (sender is DrawMenuItem)
			{
				string menuName = ((DrawMenuItem) sender).MenuName;
				// An unrecognised menu name leaves style at 0.
				int style = 0;
				if (menuName.Equals(LINE))
				{
					style = Atom.LP_Style_Line;
				}	
				else if (menuName.Equals(TWOPT))
				{
					style = Atom.LP_Style_TwoPoint;
				}
				else if (menuName.Equals(ORBI))
				{
					style = Atom.LP_Style_Orbital;
				}
				else if (menuName.Equals(OFF))
				{
					style = Atom.LP_Style_Off;
				}

				if (this.Editor != null)
					this.Editor.BeginUndoBlock("Atom Lone Pair set to " + menuName);
				atoms = (ArrayList) selectedObjectsHash[Atom.OTYPE];
                // When the selection holds no atom list, every atom of the molecule gets the
                // style.
                if (atoms == null) atoms = ((MoleculeRenderer)TheCanvas).Molecule.Atoms;

                for (int i = 0; i < atoms.Count; i++)
				{
					Atom currentAtm = (Atom) atoms[i];
					currentAtm.LonePairStyle = style;

                    // set the lone pair number to zero when assigning an inactive lonepair state handle to an atom
                    if (currentAtm.LonePairStyle  == Atom.LP_Style_Off)
                    {
                        currentAtm.LonePairs = 0;
                    }
                }

				this.Editor.Renderer.Refresh();
                if (this.Editor != null)
					this.Editor.EndUndoBlock();
			}
			#endregion
		}
	}
}
