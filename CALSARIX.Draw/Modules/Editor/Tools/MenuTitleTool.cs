/*
 * Decides which entries of a popup menu stay active, based on the object under the pointer or,
 * when nothing is under the pointer, on the current selection. Each DrawMenuItem is matched by its
 * MenuName against the constants below and added under the object type it applies to. Extra tests
 * apply to aromatic rings, SUP Sgroups, single selections and reagent fragments. ReagentFragment
 * is the shared test that keeps fragment items away from reagent selections.
 */
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	using Atom = CALSARIX.Draw.Chemistry.Atom;
	using Bond = CALSARIX.Draw.Chemistry.Bond;
	using ChemText = CALSARIX.Draw.Chemistry.ChemText;
	using Feature3D = CALSARIX.Draw.Chemistry.Feature3D;
	using Fragment = CALSARIX.Draw.Chemistry.Fragment;
	using FragmentGroup = CALSARIX.Draw.Chemistry.FragmentGroup;
	using GraphicsArc = CALSARIX.Draw.Chemistry.GraphicsArc;
	using GraphicsCircularArc = CALSARIX.Draw.Chemistry.GraphicsCircularArc;
	using GraphicsEllipse = CALSARIX.Draw.Chemistry.GraphicsEllipse;
	using GraphicsGenericLine = CALSARIX.Draw.Chemistry.GraphicsGenericLine;
	using GraphicsLine = CALSARIX.Draw.Chemistry.GraphicsLine;
	using GraphicsObject = CALSARIX.Draw.Chemistry.GraphicsObject;
	using GraphicsPolygon = CALSARIX.Draw.Chemistry.GraphicsPolygon;
	using GraphicsRectangle = CALSARIX.Draw.Chemistry.GraphicsRectangle;
	using GraphicsRoundedRectangle = CALSARIX.Draw.Chemistry.GraphicsRoundedRectangle;
	using GraphicsShape = CALSARIX.Draw.Chemistry.GraphicsShape;
	using GraphicsSpline = CALSARIX.Draw.Chemistry.GraphicsSpline;
	using GraphicsRectanglePictureBox = CALSARIX.Draw.Chemistry.GraphicsRectanglePictureBox;
	using Molecule = CALSARIX.Draw.Chemistry.Molecule;
	using OleObj = CALSARIX.Draw.Chemistry.OleObj;
	using ReagentText = CALSARIX.Draw.Chemistry.ReagentText;
	using Rgroup = CALSARIX.Draw.Chemistry.Rgroup;
	using Ring = CALSARIX.Draw.Chemistry.Ring;
	using Sgroup = CALSARIX.Draw.Chemistry.Sgroup;
	using NodeProperty = CALSARIX.Draw.Nodes.NodeProperty;
	using DrawMenuItem = CALSARIX.Draw.Gui.DrawMenuItem;
	using CanvasObject = CALSARIX.Draw.Rendering.CanvasObject;
	using Canvas = CALSARIX.Draw.Rendering.Canvas;
	using ArrayList = System.Collections.ArrayList;
	using Component = System.ComponentModel.Component;
	using EditorBrowsable = System.ComponentModel.EditorBrowsableAttribute;
	using EditorBrowsableState = System.ComponentModel.EditorBrowsableState;

	/// <summary>
	/// Generic class to handle other menu tools.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MenuTitleTool : EditorTool
	{
		/// <summary>
		/// Empty, so HandledObjectTypes reports no object types for this tool.
		/// </summary>
		internal static NodeProperty[] toolObjectTypes = new NodeProperty[]{};

	  /// <summary>
	  /// Names compared with DrawMenuItem.MenuName; each name selects the branch that decides
	  /// whether that item is added.
	  /// </summary>
	  public const string ATOM = "atom";
	  public const string BOND = "bond";
	  public const string RING = "ring";
	  public const string FRAGMENT = "fragment";
	  public const string CHEMTEXT = "chemtext";
	  public const string SGROUP = "fragmesgroup";
	  public const string MOLECULE = "molecule";
	  public const string TEXT = "text";
	  public const string GRAPHICS = "graphics";
	  public const string OLEOBJECT = "oleObject";
	  public const string SGROUPBRACKET = "sgroupbracket";
	  public const string THREEDOBJECT = "3DObject";
	  public const string RGROUP = "Rgroup";

	  public MenuTitleTool(GenericEditorModule editor, Widget w) : base(editor, w)
	  {
	  }

	  public override NodeProperty[] HandledObjectTypes
	  {
		  get
		  {
			return toolObjectTypes;
		  }
	  }

	  /// <summary>
	  /// Used to add menu itmes to the Popup menu.
	  /// </summary>
	  public override void AddMenuItemsToPopup(ArrayList currentMenuItems, System.EventArgs ev, CanvasObject canvasObject, Canvas canvas)
	  {
		// With a reagent fragment or no menu items, nothing is cleared, filtered or displayed.
		bool reagentFragment = CheckForReagentFragment();
		if (currentMenuItems != null && !reagentFragment)
		{
		  ClearActiveMenuItems();
		  for (int i = 0; i < currentMenuItems.Count; i++)
		  {
			Component component = (Component) currentMenuItems[i];
			// Components that are not DrawMenuItems keep an empty name, match no constant and are
			// never added.
			string name = string.Empty;

			if (component is DrawMenuItem)
			{
			  name = ((DrawMenuItem) component).MenuName;
			}

			// With an object under the pointer, items follow the type of childObject. Otherwise
			// the branches below look for type keys in selectedObjectsHash.
			if (canvasObject != null)
			{
			  if (childObject is Atom && name.Equals(ATOM))
			  {
				AddToActiveMenuItems(component, Atom.OTYPE);
			  }
			  else if (childObject is Bond && name.Equals(BOND))
			  {
				AddToActiveMenuItems(component, Bond.OTYPE);
			  }
			  else if (childObject is Ring && name.Equals(RING))
			  {
				// The ring item is offered only for aromatic rings.
				if (((Ring) childObject).IsRingAromatic())
				{
						  AddToActiveMenuItems(component, Ring.OTYPE);
				}
			  }
			  else if ((childObject is Fragment || childObject is FragmentGroup) && name.Equals(FRAGMENT))
			  {
						// When the selection holds exactly three object types, the fragment's
						// child types are inspected. A fragment whose only two child types are
						// Graphics_ellipse and chem_line loses the item; in every other case the
						// item is added.
						if (selectedObjectsHash != null && selectedObjectsHash.Count == 3 && childObject != null)
						{
							bool isOK = true;
							try
							{
								System.Collections.ArrayList keyList = childObject.ChildrenTypes;

								if (keyList != null && keyList.Count == 2)
								{
									bool gr_ellipse = false;
									bool ch_line = false;

									//iterate through the properties and look for sub-keys
									foreach (object key in keyList)
									{
										// A property key with any other non-empty name stops the
										// scan, so both flags can be set only when the two keys
										// have exactly these names.
										if (key is CALSARIX.Draw.Nodes.NodeProperty && !string.IsNullOrEmpty(((CALSARIX.Draw.Nodes.NodeProperty)key).PropertyName))
										{
											if (((CALSARIX.Draw.Nodes.NodeProperty)key).PropertyName.Equals("Graphics_ellipse"))
											{
												gr_ellipse = true;
											}
											else if (((CALSARIX.Draw.Nodes.NodeProperty)key).PropertyName.Equals("chem_line"))
											{
												ch_line = true;	}
											else
											{
												break;
											}
										}
									}
									if (gr_ellipse & ch_line)
									{
										isOK = false;
									}
								}
							}
							catch (System.Exception exp)
							{
								// Any exception while reading the child types leaves the item
								// allowed.
								isOK = true;
							}
							if (!isOK)
							{
								continue;
							}

							AddToActiveMenuItems(component, Fragment.OTYPE);
							continue;
						}
				else if (selectedObjectsHash != null && selectedObjectsHash.Count <= 2 && selectedObjectsHash[GraphicsRectanglePictureBox.OTYPE] != null)
				{
					// With at most two selected types, one of them a picture box, the fragment
					// item is skipped.
					continue;
				}
				else if (!ReagentFragment(selectedObjectsHash))
				{
				  // Otherwise the item is skipped when ReagentFragment returns false.
				  continue;
				}
				AddToActiveMenuItems(component, Fragment.OTYPE);
			  }
			  else if (childObject is ChemText && name.Equals(CHEMTEXT))
			  {
				AddToActiveMenuItems(component, ChemText.OTYPE);
			  }
			  else if (childObject is Sgroup && name.Equals(SGROUP))
			  {
				// Only Sgroups whose TYPE property is "SUP" get this item.
				string sgroupType = ((Sgroup) childObject).GetStringProperty(CALSARIX.Draw.Chemistry.Sgroup.TYPE);
				if ("SUP".Equals(sgroupType))
				{
				  AddToActiveMenuItems(component, Sgroup.OTYPE);
				}
			  }
			  else if (childObject is GraphicsGenericLine && name.Equals(GRAPHICS))
			  {
				AddToActiveMenuItems(component, GraphicsObject.OTYPE);
			  }
			  else if (childObject is GraphicsShape && name.Equals(GRAPHICS))
			  {
				AddToActiveMenuItems(component, GraphicsObject.OTYPE);
			  }
			  else if (childObject is Feature3D && name.Equals(THREEDOBJECT))
			  {
				// 3D features, Rgroups and OLE objects get their item only when exactly one object
				// is selected in the editor.
				if (this.Editor.Selection.Count == 1)
				{
				  AddToActiveMenuItems(component, Feature3D.OTYPE);
				}
			  }
			  else if (childObject is Rgroup && name.Equals(RGROUP))
			  {
				if (this.Editor.Selection.Count == 1)
				{
				  AddToActiveMenuItems(component, Rgroup.OTYPE);
				}
			  }
			  else if (childObject is OleObj && name.Equals(OLEOBJECT))
			  {
				if (this.Editor.Selection.Count == 1)
				{
				  AddToActiveMenuItems(component, OleObj.OTYPE);
				}
			  }
			  else if (childObject is Sgroup && name.Equals(SGROUPBRACKET) && this.Editor.Selection.Count == 1)
			  {
				// The bracket item reads the editor's single selected object rather than
				// childObject. It skips Sgroups of type "DAT" and those inside a reagent fragment;
				// a bracket with no parent fragment qualifies.
				Sgroup bracket = this.Editor.Selection[0] as Sgroup;
				if (bracket != null)
				{
				  Fragment frag = bracket.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE) as Fragment;
				  if (((frag == null) || !(frag.IsReagent)) && (bracket.Type != "DAT"))
				  {
					AddToActiveMenuItems(component, Sgroup.OTYPE);
				  }
				}
			  }
			}
			else if (name.Equals(ATOM) && selectedObjectsHash[Atom.OTYPE] != null)
			{
			  // Without an object under the pointer, an item is offered when its type key is
			  // present in the selection table.
			  AddToActiveMenuItems(component, Atom.OTYPE);
			}
			else if (name.Equals(BOND) && selectedObjectsHash[Bond.OTYPE] != null)
			{
			  AddToActiveMenuItems(component, Bond.OTYPE);
			}
			else if (name.Equals(FRAGMENT) && selectedObjectsHash[Fragment.OTYPE] != null)
			{
			  // Fragment items also need ReagentFragment to return true.
			  if (ReagentFragment(selectedObjectsHash))
			  {
				AddToActiveMenuItems(component, Fragment.OTYPE);
			  }
			}
			else if (name.Equals(CHEMTEXT) && selectedObjectsHash[ChemText.OTYPE] != null)
			{
			  AddToActiveMenuItems(component, ChemText.OTYPE);
			}
			else if (name.Equals(SGROUP) && selectedObjectsHash[Sgroup.OTYPE] != null)
			{
			  System.Collections.ArrayList sgroups = (System.Collections.ArrayList) selectedObjectsHash[Sgroup.OTYPE];
			  // One SUP Sgroup anywhere in the selection is enough; the loop stops after adding
			  // the item once.
			  for (int j = 0, k = sgroups.Count; j < k; j++)
			  {
				Sgroup sgroup = (Sgroup) sgroups[j];
				string sgroupType = sgroup.GetStringProperty(CALSARIX.Draw.Chemistry.Sgroup.TYPE);
				if ("SUP".Equals(sgroupType))
				{
				  AddToActiveMenuItems(component, Sgroup.OTYPE);
				  break;
				}
			  }
			}
			else if (name.Equals(MOLECULE) && selectedObjectsHash.Count == 0)
			{
			  // The molecule item applies only when nothing is selected.
			  AddToActiveMenuItems(component, Molecule.OTYPE);
			}
			else if (name.Equals(GRAPHICS))
			{
			  // Any of eight graphics types in the selection turns on the graphics item.
			  if (selectedObjectsHash[GraphicsLine.OTYPE] != null || selectedObjectsHash[GraphicsSpline.OTYPE] != null || selectedObjectsHash[GraphicsArc.OTYPE] != null || selectedObjectsHash[GraphicsRectangle.OTYPE] != null || selectedObjectsHash[GraphicsPolygon.OTYPE] != null || selectedObjectsHash[GraphicsRoundedRectangle.OTYPE] != null || selectedObjectsHash[GraphicsCircularArc.OTYPE] != null || selectedObjectsHash[GraphicsEllipse.OTYPE] != null)
			  {
				AddToActiveMenuItems(component, GraphicsObject.OTYPE);
			  }
			}
			else if (name.Equals(THREEDOBJECT) && selectedObjectsHash[Feature3D.OTYPE] != null)
			{
			  if (this.Editor.Selection.Count == 1)
			  {
				AddToActiveMenuItems(component, Feature3D.OTYPE);
			  }
			}
			else if (name.Equals(RGROUP) && selectedObjectsHash[Rgroup.OTYPE] != null)
			{
			  if (this.Editor.Selection.Count == 1)
			  {
				AddToActiveMenuItems(component, Rgroup.OTYPE);
			  }
			}
			else if (name.Equals(OLEOBJECT) && selectedObjectsHash[OleObj.OTYPE] != null && this.Editor.Selection.Count == 1)
			{
			  AddToActiveMenuItems(component, OleObj.OTYPE);
			}
		  }
		  // The menu is displayed only on this path, after every component has been filtered.
		  DisplayMenuItems(event_Renamed.X, event_Renamed.Y, false, true);
		}
	  }

	  /// <summary>
	  /// Returns true, which allows fragment items, when the table is null or empty or holds no
	  /// reagent object. It returns false when reagent text is selected or when the Fragment entry
	  /// is a reagent fragment. Any exception is swallowed and the result is true.
	  /// </summary>
	  private bool ReagentFragment(System.Collections.Hashtable selectedObjectsHash)
	  {
		if (selectedObjectsHash == null)
		{
		  return true;
		}
		if (selectedObjectsHash.Count == 0)
		{
		  return true;
		}

		try
		{
		  if (selectedObjectsHash[ReagentText.OTYPE] != null)
		  {
			return false;
		  }
		  if (selectedObjectsHash[Fragment.OTYPE] != null)
		  {
			// The entry is read with "as Fragment", so an entry of another type gives null and is
			// not treated as a reagent.
			Fragment frag = selectedObjectsHash[Fragment.OTYPE] as Fragment;
			if (frag != null && frag.IsReagent)
			{
			  return false;
			}
		  }
		}
		catch (System.Exception ex)
		{
		}

		return true;
	  }
	}
}
