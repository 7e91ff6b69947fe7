/*
 * Offers "cshow" and "chide" items in the atom context menu and applies the chosen one.
 * AddMenuItemsToPopup calls UpdateAtoms, then keeps each offered item that applies to at least one
 * carbon in the atoms list, and displays the result. menuItem_click then sets or clears Cexplicit
 * on those atoms within one undo block. AtomNeedsLabel and NeedsHydrogenLabel decide, from atom
 * properties and the renderer preferences, whether a carbon's label would be drawn anyway, which
 * makes "cshow" pointless for it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]public class CExplicitTool : AtomAnnotationTool
	{
		public const string CSHOW = "cshow";
		public const string CHIDE = "chide";

		public CExplicitTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}

		/// <summary>
		/// Called when the context-sensitive menu pops up.
		/// </summary>
		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
			UpdateAtoms();
			
			//The cexplicit tool does nothing for reagent fragments and we don't want a menu item showing for them
			bool isReagentFragment = CheckForReagentFragment();

			// No menu is shown when the list is null or empty, or when a reagent fragment is
			// involved.
			if (atoms != null && atoms.Count > 0 && !isReagentFragment)
			{
				if(currentMenuItems != null)
				{
					// Active items are cleared before rebuilding, so items from an earlier popup
					// do not carry over.
					ClearActiveMenuItems();
					for(int i=0; i<currentMenuItems.Count;i++)
					{
						Component j = (Component)currentMenuItems[i];
						string menuName = string.Empty;
						if (j is DrawMenuItem)
						{
							menuName = ((DrawMenuItem)j).MenuName;
						}
						bool isPolymer = false;
						bool isBelow = false;
						// isBelow turns true if any carbon qualifies. For "cshow" that is a carbon
						// whose label is not already needed, and for "chide" a carbon that is
						// already explicit. For example, one explicit carbon plus one carbon that
						// AtomNeedsLabel rejects means both items are offered. Items with any
						// other name are never added.
						for (int k = 0;k<atoms.Count;k++)
						{
							Atom a = (Atom)atoms[k];
							if ("Pol".Equals((string)a.GetProperty(Atom.NAME))) 
							{
								isPolymer = true;
							} 
							else if(a.Type == CALSARIX.Draw.Chemistry.Atom.ATOM_C)
							{
								if(menuName.Equals(CSHOW) && !AtomNeedsLabel(a))
									isBelow = true;
								else if(menuName.Equals(CHIDE) && a.Cexplicit)
									isBelow = true;
							}
						}
						// A single "Pol" atom, or a list that IxlarixTool treats as a generic
						// group, suppresses every item for the whole list.
						if (!isPolymer && !IxlarixTool.IsIxlarixGenericGroup(atoms))
						{
							// A Carbon that does not need its label should not show these choices.
							if (isBelow)
								AddToActiveMenuItems(j, Atom.OTYPE);
						}
					}
				}

				// Events other than mouse events place the menu at 0,0.
				if (ev is MouseEventArgs) 
				{
					DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
				} else 
				{
					DisplayMenuItems(0, 0, false);
				}
			}
		}
	
		/// <summary>
		/// Returns true when a label would be drawn regardless of Cexplicit. Causes include the
		/// global carbon-label preference, a non-carbon type, an isolated atom with no bonds, and
		/// hydrogen, valence, charge or stereo marks enabled by preferences. Query, reaction,
		/// isotope and radical properties also count. Only carbons that give false here are
		/// eligible for "cshow".
		/// </summary>
		private bool AtomNeedsLabel(Atom a)
		{
			int numHydrogens = a.ImplicitHydrogenCount;
			if(this.Editor.Renderer.prefs.CarbonLabelDisplay ||
				a.Cexplicit ||
				a.Type != Atom.ATOM_C ||
				a.BondCount == 0 ||
				(numHydrogens != 0 &&
				NeedsHydrogenLabel(a)) ||
				(a.Valence != 0 &&
				this.Editor.Renderer.prefs.AtomValenceDisplay &&
				!a.Dont_DisplayValence) ||
				(a.Charge != 0 &&
				this.Editor.Renderer.prefs.AtomChargeDisplay) ||
				a.Isotope != 0 ||
				a.SubstitutionCount != 0 ||
				a.HydrogenCount_Min != 0 ||
				a.HydrogenCount_Max != 0 ||
				a.RingBondCount != 0 ||
				a.Unsaturated ||
				(a.InversionRetentionFlag != 0 &&
				this.Editor.Renderer.prefs.AtomRxnStereoMarkerDisplay) ||
				a.ExactChangeFlag ||
				a.ChangeFlag != 0 ||
				a.Radical != 0 ||
				a.Rgroup_LabelLocation != null ||
				a.HasProperty(Atom.VALUE) ||
				a.AtomNameList != null ||
				a.HasBondsOfSameTypeInParallel())
				return true;
			return false;
		}
		
		/// <summary>
		/// HydrogenCount wins first. The atom's own DisplayHydrogens setting overrides the renderer
		/// preference, which is read only when that setting is OFF. For example, a HETEROTERMINAL
		/// carbon with one bond returns true, while a HETERO carbon returns false.
		/// </summary>
		private bool NeedsHydrogenLabel(Atom a)
		{
			if(a.HydrogenCount != 0)
				return true;
			if(a.DisplayHydrogens != Atom.HDisplayEnum.OFF)
			{
				Atom.HDisplayEnum hDisplay = a.DisplayHydrogens;
				if(hDisplay == Atom.HDisplayEnum.ALL)
					return true;
				else if((hDisplay == Atom.HDisplayEnum.HETERO || hDisplay == Atom.HDisplayEnum.HETEROTERMINAL)
					&& a.Type != Atom.ATOM_C)
					return true;
				else if(hDisplay == Atom.HDisplayEnum.HETEROTERMINAL && a.BondCount < 2)
					return true;
			}
			else if(this.Editor.Renderer.prefs.HydrogenDisplayMode != Renderer.Preferences.HydrogenDisplayMode.HeteroOrTerminal)
			{
				Renderer.Preferences.HydrogenDisplayMode displayMode = this.Editor.Renderer.prefs.HydrogenDisplayMode;
				if(displayMode == Renderer.Preferences.HydrogenDisplayMode.All)
					return true;
				else if((Renderer.Preferences.HydrogenDisplayMode.Hetero & displayMode) == Renderer.Preferences.HydrogenDisplayMode.Hetero && a.Type != Atom.ATOM_C)
					return true;
				else if((Renderer.Preferences.HydrogenDisplayMode.Terminal & displayMode) == Renderer.Preferences.HydrogenDisplayMode.Terminal && 
					a.BondCount < 2)
					return true;
			}
			return false;
		}
			
		/// <summary>
		/// This method handles menu selections in the atom tool popup menu.
		/// </summary>
		public override void menuItem_click(System.Object sender, System.EventArgs e) 
		{
			// Without an atoms list there is nothing to apply the choice to.
			if (atoms == null) 
				return;

			Object menuSource = sender;
			if (menuSource is DrawMenuItem) 
			{
				String selection = ((DrawMenuItem)menuSource).MenuName;
				// One undo block, so a single undo step does not undo multiple actions.
				Editor.BeginUndoBlock("Show/Hide carbon");
				if (selection.Equals(CSHOW))
				{
					// Atoms that AtomNeedsLabel accepts, including every non-carbon, keep their
					// Cexplicit value unchanged.
					for (int i = 0; i < atoms.Count; i++)
					{
						Atom a = (Atom)atoms[i];
						if(!AtomNeedsLabel(a))
							a.Cexplicit = true;
					}
				}
				else if(selection.Equals(CHIDE))
				{
					// "chide" clears the flag on every explicit atom in the list, whatever its
					// type.
					for (int i = 0; i < atoms.Count; i++)
					{
						Atom a = (Atom)atoms[i];
						if (a.Cexplicit)
							a.Cexplicit = false;	
					}
				}
				// One undo block, so a single undo step does not undo multiple actions.
				Editor.EndUndoBlock();
				// The redraw comes after the undo block closes, so it shows the state of the whole
				// grouped edit.
				Editor.Renderer.Refresh();
			}
		}
	}
}
