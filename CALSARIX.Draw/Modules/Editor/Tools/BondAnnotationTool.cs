/*
 * Builds and runs the bond context menu of the drawing editor. AddMenuItemsToPopup picks the menu
 * entries that fit the selected bonds and has UpdateMenuItemChecked tick each choice that every
 * selected bond shares. menuItem_click maps the clicked entry's MenuName to an edit of the bonds
 * inside one undo block, then runs valence checks, ring perception and a redraw. The order-to/from
 * entry opens a modal dialog built by CreateBondRxnChangePopup. Through actionPerformed, that
 * dialog's controls set the static rxnOrder and rxnAromatic values and the commitchanges flag,
 * which menuItem_click reads once the dialog closes.
 */
using System;

using CALSARIX.Draw.Gui;
using CALSARIX.Draw;

using CALSARIX.Draw.Rendering;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Menu tool for bond properties. The string constants below are the MenuName values that its
	/// handlers compare against with exact string equality, so an entry reaches a branch only when
	/// its MenuName matches one of them character for character.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BondAnnotationTool : BondAnnotationBaseTool
	{
		/// <summary>
		/// Keeps no state of its own at construction; both arguments go straight to the base tool.
		/// </summary>
		public BondAnnotationTool(GenericEditorModule editor, Widget w):base(editor, w)
		{}

		/// <summary>
		/// UpdateMenuItemChecked ticks SORDER, DORDER or TORDER when every selected bond's integer
		/// order is 1, 2 or 3. menuItem_click turns them into SINGLE, DOUBLE and TRIPLE.
		/// </summary>
		public const string ANY ="any";
		public const string ORDER ="order";
		public const string SORDER ="order_single";
		public const string DORDER ="order_double";
		public const string TORDER ="order_triple";
		
		/// <summary>
		/// HBOND and COORDBOND set HYDROGEN_BOND and COORDINATION_BOND in menuItem_click. Their
		/// check marks follow the integer orders 10 and 9 in UpdateMenuItemChecked.
		/// </summary>
		public const string ZEROORDER ="zeroorder";
		public const string HBOND ="hydrogen_bond";
		public const string COORDBOND ="coordination_bond";

		/// <summary>
		/// menuItem_click sends these names to HandleStereoMenu, where STEREOOFF clears the bond's
		/// stereo to Empty and the others set a wedge type.
		/// </summary>
		public const string STEREO ="stereo";
		public const string STEREOUP ="stereo_up";
		public const string STEREODOWN ="stereo_down";
		public const string STEREOEITHER ="stereo_either";
		public const string STEREODOUBLEEITHER ="stereo_double_either";
		public const string STEREOOFF ="stereooff";

		/// <summary>
		/// Each query name maps to one BondTypeEnum value in menuItem_click; QDORT is ticked when
		/// the shared integer order is 23.
		/// </summary>
		public const string QUERY ="query";
		public const string QANY ="query_any";
		public const string QARO ="query_aro";
		public const string QSORD ="query_s_d";
		public const string QDORT ="query_d_t";
		public const string QSORA ="query_s_a";
		public const string QDORA ="query_d_a";

		/// <summary>
		/// CHAINORRING has the same text as CHAIN further down, so an entry named with either
		/// constant is matched by every CHAIN comparison. CHAINONLY, RINGONLY and CHAINOFF write
		/// the bond's Topology.
		/// </summary>
		public const string CHAINORRING ="chain";
		public const string CHAINONLY ="chainonly";
		public const string RINGONLY ="ringonly";
		public const string CHAINOFF ="chainoff";

		/// <summary>
		/// EZ sets Stereo_Care on the bond and StereoCareBox on both of its atoms; EZOFF removes
		/// those same properties.
		/// </summary>
		public const string EZ		= "ez";
		public const string EZOFF	= "ezoff";

		/// <summary>
		/// BREAK, FORM and the names from CENTER to ROLEOFF below write or clear
		/// ReactingCenterStatus as fixed integers. The combined entries use sums such as 4 + 8 =
		/// 12.
		/// </summary>
		public const string BONDROLE	="bondrole";
		public const string BREAK	="breaks";
		public const string FORM ="forms";

		/// <summary>
		/// UpdateReactionItems rewrites the last word of these entries' text to "to...", "from..."
		/// or "to/from...", depending on which side of the reaction the selection lies. ORDERTOFROM
		/// opens the reaction order dialog.
		/// </summary>
		public const string ORDERTOFROM = "ordertofrom";
		public const string TOPTOFROM	= "toptofrom";


		public const string RING		= "ring";
		public const string CHAIN		= "chain";

		public const string TOPOFF		= "topoff";
		public const string CHANGEOFF	= "changeoff";
		public const string REMOVE		= "remove";
		public const string CENTER		= "center";
		public const string NOTCENTER	= "notcenter";
		public const string NOTCHANGE	= "notchange";
		/// <summary>
		/// BREAKFORM is a prefix of the three BREAKFORM... combination names, so the
		/// StartsWith(BREAKFORM) tests in UpdateReactionItems also match those entries.
		/// </summary>
		public const string BREAKFORM	= "breakform";
		public const string CHANGE		= "change";
		/// <summary>
		/// COMBINATIONS is a parent entry. UpdateMenuItemChecked ticks one of its children only
		/// when every selected bond's ReactingCenterStatus equals that child's exact summed value.
		/// </summary>
		public const string COMBINATIONS = "combinations";
		public const string BREAKFORMNOTCHANGE = "breakformnotchange";
		public const string CHANGENOTCHANGE = "changenotchange";
		public const string BREAKFORMCHANGE = "breakformchange";
		public const string BREAKFORMCHANGENOTCHANGE = "breakformchangenotchange";
		public const string ROLEOFF = "roleoff";

		/// <summary>
		/// THICKNESS receives a LineThicknessMenu drop-down. ALTERNATEON and ALTERNATEOFF set
		/// AltStereoDisplay and are offered only when every selected bond is a wedge.
		/// </summary>
		public const string THICKNESS = "thickness";
		public const string ALTERNATE = "alternate";
		public const string ALTERNATEON = "alternateOn";
		public const string ALTERNATEOFF = "alternateOff";
		

		/// <summary>
		/// Set by createPaletteDialog and closed by actionPerformed when OK or Cancel is pressed.
		/// It stays null until the order dialog has been opened once.
		/// </summary>
		internal PropertiesDialog dialog;
		
		/// <summary>
		/// Texts of the four order radio buttons. actionPerformed identifies the pressed button by
		/// comparing its Text with these entries, so a label here decides both what the button
		/// shows and the value it maps to: indexes 0 to 3 give 1, 2, 3 and 23.
		/// </summary>
		static public string[] rxnOrderLabel = {"Single", "Double",
			"Triple", "Double or Triple"};
		static public string[] rxnAromaticLabel = {"Exclude reactions in which",
			"the corresponding bond in",
			"the product is aromatic"};
		
		/// <summary>
		/// Shared by all instances because it is static. CreateBondRxnChangePopup seeds it from the
		/// clicked bond, the radio buttons overwrite it through actionPerformed, and menuItem_click
		/// copies it into each bond's Rxn_Order. The value 0 means off; otherwise it is 1, 2, 3 or
		/// 23.
		/// </summary>
		internal static int rxnOrder = 0;
		/// <summary>
		/// Follows the same cycle as rxnOrder, but for the aromatic checkbox: it is 4 when the box
		/// is checked and 0 when it is not. A 0 makes menuItem_click remove RXN_AROMATIC instead of
		/// setting it.
		/// </summary>
		internal static int rxnAromatic = 0;
		public const string RXNTITLE = "Selected bond changes to a bond of the following type in the product:";
		/// <summary>
		/// Also serves as an identity key: actionPerformed recognises the checkbox by comparing its
		/// Text with this string.
		/// </summary>
		public const string RXNCHECK = "Exclude reactions in which the corresponding bond in the product is aromatic";

		/// <summary>
		/// The crossed-bond toggle and the hydrogen and coordination display menus. The suffixed
		/// names are the child choices that UpdateMenuItemChecked ticks and menuItem_click applies.
		/// </summary>
		public const string CROSSED = "bondcrossed";
		public const string HBONDDISPLAY = "hbonddisplay";
		public const string HBONDDISPLAY0 = "hbonddisplay_0";
		public const string HBONDDISPLAY1 = "hbonddisplay_1";
		public const string HBONDDISPLAY2 = "hbonddisplay_2";
		public const string COORDBONDDISPLAY = "coorddisplay";
		public const string COORDBONDDISPLAY0 = "coorddisplay_Off";
		public const string COORDBONDDISPLAY1 = "coorddisplay_coordination";
		public const string COORDBONDDISPLAY2 = "coorddisplay_dative";
				
		/// <summary>
		/// True only after OK is pressed in the order dialog. menuItem_click clears it before
		/// showing the dialog and applies rxnOrder and rxnAromatic only if it is true once
		/// ShowDialog returns.
		/// </summary>
		private bool commitchanges = false;
		/// <summary>
		/// Created the first time the thickness entry has an empty drop-down, and kept so that the
		/// click handler passes this same menu to ApplyLineThickness.
		/// </summary>
		private LineThicknessMenu lineThicknessMenu;
		
		/// <summary>
		/// Rebuilds the active menu for the current selection. Each entry in currentMenuItems is
		/// kept only if it fits the selected bonds, has its checks set, and the kept set is then
		/// displayed. Nothing is shown when no bonds are selected, when CheckForReagentFragment
		/// returns true, or when currentMenuItems is null.
		/// </summary>
		public override void AddMenuItemsToPopup(System.Collections.ArrayList currentMenuItems,System.EventArgs ev, CanvasObject canvasObject, Canvas canvas)
		{
			Molecule currentMolecule= Editor.Molecule;
			// UpdateBonds runs before anything reads bonds, so the counts and checks below
			// describe the current selection.
			UpdateBonds();
			
			bool bTag = CheckForReagentFragment();
			Editor.UpdateToolbarState();
            bool bNullSelection = childObject == null;

			// With nothing under the cursor, the first selected bond becomes childObject. The
			// reaction lookups below use childObject, and menuItem_click later reuses it.
			if (bNullSelection && bonds != null && bonds.Count > 0)
                childObject = (ChemObject)bonds[0];

			// singleBond stays non-null only for a single, double or triple bond with Empty
			// stereo, and it gates the crossed-bond entry. For example, a wedged single bond gets
			// no crossed entry.
			Bond singleBond = null;
			if (childObject != null)
			{
				singleBond = childObject as Bond;
				if (singleBond != null)
				{
					if (singleBond.Order != Bond.BondTypeEnum.SINGLE && singleBond.Order != Bond.BondTypeEnum.DOUBLE && singleBond.Order != Bond.BondTypeEnum.TRIPLE)
						singleBond = null;
					else if (singleBond.Stereo != Bond.StereoBondTypeEnum.Empty)
						singleBond = null;
				}
			}
			
			if (bonds != null && bonds.Count > 0 && !bTag)
			{
				// singleBond mixes meaning with its name here: singleReaction becomes true as soon
				// as one selected bond lies on a different side of the arrow than childObject. In
				// that mixed case neither isAllProduct nor isAllReactant is set. Example:
				// locations REACT, REACT, PROD give a mismatch at index 2.
				bool isAllProduct = false;
				bool isAllReactant = false;
				bool singleReaction = false;
				ReactionArrow arrow = ReactionSupport.GetArrow(currentMolecule);
				ReactionSupport.ReactionType rType = ReactionSupport.GetReactionType(arrow);
				ReactionSupport.ObjectReactionType oType = ReactionSupport.ObjectReactionType.NONE;
				
				// GetObjectLocation is asked only when childObject is a ChemObject; otherwise
				// oType stays NONE. With no reaction (rType NONE), both flags stay false.
				if (childObject is ChemObject)
				{
					oType = ReactionSupport.GetObjectLocation(arrow, (ChemObject)childObject);
				}

				if (rType != ReactionSupport.ReactionType.NONE)
				{
					for (int i = 0;i < bonds.Count; i++)
					{
						ReactionSupport.ObjectReactionType otype = ReactionSupport.GetObjectLocation(arrow, (ChemObject)bonds[i]);
						if (oType != otype)
						{
							singleReaction = true;
							break;
						}
					}
					
					if (!singleReaction)
					{
						if (oType == ReactionSupport.ObjectReactionType.PROD)
							isAllProduct = true;
						else if (oType == ReactionSupport.ObjectReactionType.REACT)
							isAllReactant = true;
					}
				}

				if (currentMenuItems != null)
				{
					ClearActiveMenuItems();
					
					// These counts decide whether the hydrogen and coordination display menus
					// appear; one matching bond in the selection is enough.
					int hydrogencount = 0;
					int coordcount = 0;
                    foreach (Bond bond in bonds)
                    {
                        Bond.BondTypeEnum bt = bond.Order;
                        if (bt == Bond.BondTypeEnum.HYDROGEN_BOND)
                            hydrogencount++;
                        if (bt == Bond.BondTypeEnum.COORDINATION_BOND)
                            coordcount++;
                    }
					
					// Each entry is routed by MenuName. A component that is not a DrawMenuItem
					// keeps menuname "" and falls through to the final else, where
					// UpdateMenuItemChecked does nothing with it but the component is still added.
					for(int i=0;i<currentMenuItems.Count;i++)
					{
						Component item = (Component)currentMenuItems[i];
						String menuname = "";
						if (item is DrawMenuItem)
							menuname = (((DrawMenuItem)item).MenuName);
						if (menuname != null)
						{
							if (menuname.Equals(BONDROLE))
							{
								// The bond role menu is offered only when the molecule holds a
								// reaction. Its texts are rewritten for the reactant, product or
								// mixed case before its checks are set.
								if(rType != ReactionSupport.ReactionType.NONE)
								{
									// Arguments are passed in the callee's declared order,
									// (isAllProduct, isAllReactant).
									UpdateReactionItems(item,isAllProduct,isAllReactant);
									UpdateMenuItemChecked(item as System.Windows.Forms.ToolStripMenuItem,bonds);
									AddToActiveMenuItems(item, Bond.OTYPE);
								}
                                    
							}
							else if (menuname.Equals(EZ)||menuname.Equals(EZOFF))
							{
								// E/Z is offered only when every selected bond is double, and the
								// scan stops at the first bond that is not. allStereo stays true
								// only if every bond has Stereo_Care, and allNonStereo only if
								// none does, so a mixed selection ticks neither child.
								bool allDouble = true;
								bool allStereo = true;
								bool allNonStereo = true;
								for (int i1 = 0; i1 < bonds.Count; i1++)
								{
									if(((Bond)bonds[i1]).Order != Bond.BondTypeEnum.DOUBLE)
									{
										allDouble = false;
										break;
									}
									if (!((Bond)bonds[i1]).Stereo_Care)
										allStereo = false;
									else allNonStereo = false;
								}
								if (allDouble == true)
								{
									if(((item as System.Windows.Forms.ToolStripMenuItem).DropDown.Items)!= null)
									{
										// Every child of this drop-down must be a DrawMenuItem,
										// because foreach casts each one.
										foreach ( DrawMenuItem childItem in (item as System.Windows.Forms.ToolStripMenuItem).DropDown.Items)
										{
											menuname = childItem.MenuName;
											
											if (menuname.Equals(EZ))
											{
												childItem.Checked = allStereo;
											}
											else if (menuname.Equals(EZOFF))
											{
												childItem.Checked = allNonStereo;
											}
										}
									}
									AddToActiveMenuItems(item, Bond.OTYPE);
								}
								
							}
							//now update the bond thickness
							else if (menuname.Equals(THICKNESS))
							{
								// The LineThicknessMenu is built only while the entry has no
								// drop-down items yet, so later popups reuse it. Its preselected
								// value is refreshed from the editor on every popup.
								if(((DrawMenuItem)item).DropDown.Items.Count == 0)
								{
									lineThicknessMenu = new LineThicknessMenu();
									lineThicknessMenu.ItemClicked += new ToolStripItemClickedEventHandler(lineThicknessMenu_ItemClicked);
									((ToolStripMenuItem)currentMenuItems[i]).DropDown = lineThicknessMenu;
								}
								AddToActiveMenuItems(item, Bond.OTYPE);
								if (lineThicknessMenu != null)
									lineThicknessMenu.setPreselectedLineThickness(Editor.preselected_line_thickness);
							}
							else if (menuname.Equals(ALTERNATE))
							{
								// Alternate display is offered only when every bond is an UP or
								// DOWN wedge. checkedOn means all have AltStereoDisplay set and
								// checkOff means none do; a mix leaves both children unchecked.
								bool bStereo = true;
								bool checkedOn = true;
								bool checkOff = true;
								foreach (Bond tmpbond in bonds)
								{
									if(tmpbond.Stereo == Bond.StereoBondTypeEnum.DOWN || tmpbond.Stereo == Bond.StereoBondTypeEnum.UP)
									{}
									else
                                    {
										bStereo = false;
										break;
									}
									if(tmpbond.AltStereoDisplay == true) 
										checkOff = false;
									else
										checkedOn = false;
								} 
								if(bStereo)
								{									
									AddToActiveMenuItems(item, Bond.OTYPE);
									ToolStripMenuItem dmItem = item as ToolStripMenuItem;
									if (dmItem!=null && dmItem.DropDown !=null)
									{
										foreach (ToolStripMenuItem childItem in dmItem.DropDown.Items)
										{
											if(childItem is DrawMenuItem)
											{
											menuname = ((DrawMenuItem)(childItem)).MenuName;
											if(menuname.Equals(ALTERNATEON))
												childItem.Checked = checkedOn;
											else if(menuname.Equals(ALTERNATEOFF))
												childItem.Checked = checkOff;
											}
										}
									}
								}
								

							}
							else if (menuname.Equals(CROSSED))
							{
								// Shown only for the plain bond held in singleBond, with its check
								// mark mirroring that bond's Crossed flag.
								if (singleBond != null)
								{
									((ToolStripMenuItem)item).Checked = singleBond.Crossed;
									AddToActiveMenuItems(item, Bond.OTYPE);
								}								
							}
							else if (menuname.Equals(HBONDDISPLAY)
								|| menuname.Equals(HBONDDISPLAY0)
								|| menuname.Equals(HBONDDISPLAY1)
								|| menuname.Equals(HBONDDISPLAY2)
								)
							{
								// The four hydrogen display entries appear only if at least one
								// hydrogen bond is selected. Only the parent entry goes to
								// UpdateMenuItemChecked, which sets its children.
								if (hydrogencount > 0)
								{
									if (menuname.Equals(HBONDDISPLAY))
										UpdateMenuItemChecked(item as System.Windows.Forms.ToolStripMenuItem, bonds);
									AddToActiveMenuItems(item, Bond.OTYPE);
								}
							}
							else if (menuname.Equals(COORDBONDDISPLAY)
								|| menuname.Equals(COORDBONDDISPLAY0)
								|| menuname.Equals(COORDBONDDISPLAY1)
								|| menuname.Equals(COORDBONDDISPLAY2)
								)
							{
								// Same rule as the hydrogen entries, keyed on the count of
								// coordination bonds.
								if (coordcount > 0)
								{
									if (menuname.Equals(COORDBONDDISPLAY))
										UpdateMenuItemChecked(item as System.Windows.Forms.ToolStripMenuItem, bonds);
									AddToActiveMenuItems(item, Bond.OTYPE);
								}
							}
							else
							{
								// Any other entry, such as order, query, stereo or chain, is
								// always added, with its children's checks set from the selection.
								UpdateMenuItemChecked(item as System.Windows.Forms.ToolStripMenuItem,bonds);
								AddToActiveMenuItems(item, Bond.OTYPE);
							}
						}
					}
					// A non-mouse event opens the menu at 0,0.
					if (ev is System.Windows.Forms.MouseEventArgs)
						DisplayMenuItems(((System.Windows.Forms.MouseEventArgs)ev).X, ((System.Windows.Forms.MouseEventArgs)ev).Y, false);
					else
						DisplayMenuItems(0,0,false);
				}
			}

		}


 

		/// <summary>
		/// Sets child check marks on one parent entry from the selection. For a single-valued
		/// property, it keeps the first bond's value and drops to -1 on the first mismatch, so a
		/// child is ticked only when all bonds agree. Example: integer orders 2, 2, 1 give 2, then
		/// 2, then -1, and no child is ticked. With no bonds the value stays -1 and every child is
		/// unchecked.
		/// </summary>
		public override void UpdateMenuItemChecked(ToolStripMenuItem item, System.Collections.ArrayList selectedObjs)
		{
			if (item is DrawMenuItem)
			{
				if (selectedObjs != null)
				{
					String itemName = (item as DrawMenuItem).MenuName;
					if (itemName.Equals(ORDER) || itemName.Equals(QUERY) || itemName.Equals(ZEROORDER))
					{
						int order = -1;
						foreach (object o in selectedObjs)
						{
							if (o is Bond)
							{
								// A negative value doubles as "no value read yet", so the first
								// Bond met always sets it.
								if (order < 0)
								{
									order = (int)(o as Bond).Order;
								}
								else if (order != (int)(o as Bond).Order)
								{
									order = -1;
									break;
								}
							}
						}

                        // The same shared integer feeds the order, query and zero-order submenus.
                        // Only the submenu named by itemName is updated, by comparing the integer
                        // with a fixed number per child.
                        if (itemName.Equals(ORDER))
                        {
                            System.Windows.Forms.ToolStripItemCollection items = item.DropDown.Items;
                            if (items != null)
                            {
                                foreach (DrawMenuItem child in items)
                                {
                                    itemName = child.MenuName;
                                    if (itemName.Equals(SORDER))
                                        child.Checked = order == 1;
                                    else if (itemName.Equals(DORDER))
                                        child.Checked = order == 2;
                                    else if (itemName.Equals(TORDER))
                                        child.Checked = order == 3;

                                }
                            }
                        }
                        else if (itemName.Equals(QUERY))
                        {
                            System.Windows.Forms.ToolStripItemCollection items = item.DropDown.Items;
                            if (items != null)
                            {
                                foreach (DrawMenuItem child in items)
                                {
                                    itemName = child.MenuName;
                                    if (itemName.Equals(QANY))
                                        child.Checked = order == 8;
                                    else if (itemName.Equals(QARO))
                                        child.Checked = order == 4;
                                    else if (itemName.Equals(QSORD))
                                        child.Checked = order == 5;
                                    else if (itemName.Equals(QDORT))
                                        child.Checked = order == 23;
                                    else if (itemName.Equals(QSORA))
                                        child.Checked = order == 6;
                                    else if (itemName.Equals(QDORA))
                                        child.Checked = order == 7;
                                }
                            }
                        }
                        else if (itemName.Equals(ZEROORDER))
                        {
                            System.Windows.Forms.ToolStripItemCollection items = item.DropDown.Items;
                            if (items != null)
                            {
                                foreach (DrawMenuItem child in items)
                                {
                                    itemName = child.MenuName;
                                    if (itemName.Equals(HBOND))
                                        child.Checked = order == 10;
                                    else if (itemName.Equals(COORDBOND))
                                        child.Checked = order == 9;
                                }
                            }

                        }
					}
					else if (itemName.Equals(HBONDDISPLAY) || itemName.Equals(COORDBONDDISPLAY))
					{
						// Every selected bond counts toward bondTotal, including bonds of other
						// orders, so a child is ticked only when every selected bond falls in its
						// bucket. Example: two hydrogen bonds without a display property plus one
						// coordination bond give hZeroOrder0 = 2, cZeroOrder = 1 and bondTotal =
						// 3, so nothing is ticked.
						int cZeroOrder = 0;
						int hZeroOrder0 = 0;
						int hZeroOrder1 = 0;
						int hZeroOrder2 = 0;
                        int cZeroOrderIn = 0;
                        int cZeroOrderOut = 0;
                        int bondTotal = 0;
						foreach (object o in selectedObjs)
						{
							Bond bond = o as Bond;
							if (bond == null)
								continue;
							bondTotal++;
							// A bond without the display property counts in the default bucket
							// (hZeroOrder0 or cZeroOrder), whatever ZeroOrderBondDisplay would
							// return.
							bool hasDisplay = bond.HasProperty(Bond.ZEROORDERBONDDISPLAY);
							if (bond.Order == Bond.BondTypeEnum.COORDINATION_BOND)
							{
								if (hasDisplay && bond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.DATIVE)
									cZeroOrderIn++;
								else if (hasDisplay && bond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.COORD)
									cZeroOrderOut++;
								else
									cZeroOrder++;
							}
							else if (bond.Order == Bond.BondTypeEnum.HYDROGEN_BOND)
							{
								if (hasDisplay && bond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.HBOND1)
									hZeroOrder1++;
								else if (hasDisplay && bond.ZeroOrderBondDisplay == Bond.ZeroOrderBondDisplayEnum.HBOND2)
									hZeroOrder2++;
								else
									hZeroOrder0++;
							}
						}

                        System.Windows.Forms.ToolStripItemCollection items = item.DropDown.Items;
                        if (items != null)
                        {
                            foreach (DrawMenuItem child in items)
                            {
                                itemName = child.MenuName;
                                if (itemName.Equals(HBONDDISPLAY0))
                                    child.Checked = (hZeroOrder0 == bondTotal);
                                else if (itemName.Equals(HBONDDISPLAY1))
                                    child.Checked = (hZeroOrder1 == bondTotal);
                                else if (itemName.Equals(HBONDDISPLAY2))
                                    child.Checked = (hZeroOrder2 == bondTotal);
                                else if (itemName.Equals(COORDBONDDISPLAY0))
                                    child.Checked = (cZeroOrder == bondTotal);
                                else if (itemName.Equals(COORDBONDDISPLAY1))
                                    child.Checked = (cZeroOrderIn == bondTotal);
                                else if (itemName.Equals(COORDBONDDISPLAY2))
                                    child.Checked = (cZeroOrderOut == bondTotal);

                            }
                        }

                    }
					else if (itemName.Equals(STEREO))
					{
						// Uses the same agreement scan on the integer Stereo value. For example,
						// when every bond reads 1, only STEREOUP is ticked, and a selection that
						// reads 0 throughout ticks STEREOOFF.
						int order = -1;
						foreach (object o in selectedObjs)
						{
							if (o is Bond)
							{
								if (order < 0)
								{
									order = (int)(o as Bond).Stereo;
								}
								else if (order != (int)(o as Bond).Stereo)
								{
									order = -1;
									break;
								}
							}
						}

                        System.Windows.Forms.ToolStripItemCollection items = item.DropDown.Items;
                        if (items != null)
                        {
                            foreach (DrawMenuItem child in items)
                            {
                                itemName = child.MenuName;
                                if (itemName.Equals(STEREOUP))
                                    child.Checked = (order == 1);
                                else if (itemName.Equals(STEREODOWN))
                                    child.Checked = (order == 6);
                                else if (itemName.Equals(STEREOEITHER))
                                    child.Checked = (order == 4);
                                else if (itemName.Equals(STEREODOUBLEEITHER))
                                    child.Checked = (order == 3);
                                else if (itemName.Equals(STEREOOFF))
                                    child.Checked = (order == 0);

                            }
                        }
					}
					else if (itemName.Equals(CHAIN))
					{
						// Uses the same agreement scan on Topology, where 2 ticks chain-only, 1
						// ticks ring-only and 0 ticks off.
						int order = -1;
						foreach (object o in selectedObjs)
						{
							if (o is Bond)
							{
								if (order < 0)
								{
									order = (int)(o as Bond).Topology;
								}
								else if (order != (int)(o as Bond).Topology)
								{
									order = -1;
									break;
								}
							}
						}
                        System.Windows.Forms.ToolStripItemCollection items = item.DropDown.Items;
                        if (items != null)
                        {
                            foreach (DrawMenuItem child in items)
                            {
                                itemName = child.MenuName;
                                if (itemName.Equals(CHAINONLY))
                                    child.Checked = (order == 2);
                                else if (itemName.Equals(RINGONLY))
                                    child.Checked = (order == 1);
                                else if (itemName.Equals(CHAINOFF))
                                    child.Checked = (order == 0);
                            }
                        }
					}
					else if (itemName.Equals(BONDROLE))
					{
						// Each test is an exact match, so a bond lands in at most one counter. A
						// bond with 12 (4 + 8) counts only toward changeFormCount, not formCount
						// or changeCount. count includes every bond, so one bond with an unlisted
						// status leaves all children unchecked.
						int centerCount = 0;
						int noncenterCount = 0;
						int changeCount = 0;
						int unchangeCount = 0;
						int formCount = 0;
						int changeFormCount = 0;
						int changeNChangeFormCount = 0;
						int noChangeFormCount = 0;
						int changeNChangeCount = 0;
						int count = 0;

						foreach (object o in selectedObjs)
						{
							if (o is Bond)
							{
								Bond b = (o as Bond);
								count ++;
								if (b.ReactingCenterStatus == 1)
									centerCount ++;
								if (b.ReactingCenterStatus == -1)
									noncenterCount ++;
								if (b.ReactingCenterStatus == 2)
									unchangeCount ++;
								if (b.ReactingCenterStatus == 4)
									formCount ++;
								if (b.ReactingCenterStatus == 8)
									changeCount ++;
								if (b.ReactingCenterStatus == 4+8)
									changeFormCount ++;
								if (b.ReactingCenterStatus == 4+8+2)
									changeNChangeFormCount ++;
								if (b.ReactingCenterStatus == 4+2)
									noChangeFormCount ++;
								if (b.ReactingCenterStatus == 8+2)
									changeNChangeCount ++;
							}
						}
                        System.Windows.Forms.ToolStripItemCollection items = item.DropDown.Items;
                        if (items != null)
                        {
                            foreach (DrawMenuItem child in items)
                            {
                                itemName = child.MenuName;
                                if (itemName.Equals(CENTER))
                                    child.Checked = (centerCount == count);
                                else if (itemName.Equals(NOTCENTER))
                                    child.Checked = (noncenterCount == count);
                                else if (itemName.Equals(NOTCHANGE))
                                    child.Checked = (unchangeCount == count);
                                else if (itemName.Equals(BREAKFORM))
                                    child.Checked = (formCount == count);
                                else if (itemName.Equals(CHANGE))
                                    child.Checked = (changeCount == count);
                                else if (itemName.Equals(COMBINATIONS))
                                {
                                    if (child.DropDown.Items != null)
                                    {
                                        foreach (DrawMenuItem subchild in child.DropDown.Items)
                                        {
                                            string cItemName = subchild.MenuName;
                                            if (cItemName.Equals(BREAKFORMCHANGE))
                                                subchild.Checked = (changeFormCount == count);
                                            else if (cItemName.Equals(BREAKFORMCHANGENOTCHANGE))
                                                subchild.Checked = (changeNChangeFormCount == count);
                                            else if (cItemName.Equals(BREAKFORMNOTCHANGE))
                                                subchild.Checked = (noChangeFormCount == count);
                                            else if (cItemName.Equals(CHANGENOTCHANGE))
                                                subchild.Checked = (changeNChangeCount == count);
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
		/// The parameters come in the order (isAllProduct, isAllReactant). Any edit here has to
		/// keep that order in mind, or the
		/// reactant and product wording will trade places.
		/// </summary>
		private void UpdateReactionItems(Component item, bool isAllProduct, bool isAllReactant)
		{
			// Reactant wording wins if both flags are true; with neither flag set, the mixed
			// "reaction" wording is used.
			if (isAllReactant == true)
				((ToolStripMenuItem)item).Text = "Bond role in reactant";
			else if (isAllProduct == true)
				((ToolStripMenuItem)item).Text = "Bond role in product";
			else
				((ToolStripMenuItem)item).Text = "Bond role in reaction";

			// Every category entry must be a ToolStripMenuItem, and each of its children a
			// DrawMenuItem, because both loops cast.
			foreach (ToolStripMenuItem categoryItem in ((ToolStripMenuItem)item).DropDown.Items)
			{
				ToolStripItemCollection items = categoryItem.DropDown.Items;
				String menuname = "";
				foreach (DrawMenuItem childItem in items)
				{
					menuname = childItem.MenuName;
					// Keeps the text up to and including its last space and replaces the final
					// word. Example: "Changes to..." becomes "Changes from..." for a product-only
					// selection. Text without a space is replaced entirely.
					if (menuname.Equals(ORDERTOFROM) || menuname.Equals(TOPTOFROM))
					{
						String temp = childItem.Text;
						int index = temp.LastIndexOf(" ");
						String afterStr = "";
						if (isAllReactant == true)
							afterStr = "to...";
						else if (isAllProduct == true)
							afterStr = "from...";
						else
							afterStr = "to/from...";

						if (index < 0)
							childItem.Text = afterStr;
						else
						{
							temp = temp.Substring(0, index+1);
							childItem.Text = temp + afterStr;
						}
					}
					else if (menuname.StartsWith(BREAKFORM))
					{
						String temp = childItem.Text;
						int index = temp.IndexOf("OR");
						String afterStr = "";
						if (isAllReactant == true)
							afterStr = "Breaks ";
						else if (isAllProduct == true)
							afterStr = "Forms ";
						else
							afterStr = "Breaks/Forms ";

						if (index < 0)
							childItem.Text = afterStr;
						else
						{
							temp = temp.Substring(index);
							childItem.Text = afterStr + temp;
						}
					}
					// Setting Visible to false and then true leaves the child visible whatever its
					// state was before.
					childItem.Visible = false;
					childItem.Visible = true;
			}
				if (categoryItem is DrawMenuItem)
					menuname = ((DrawMenuItem)(categoryItem)).MenuName;

				// A reactant-only selection enables BREAK and disables FORM, a product-only
				// selection does the reverse, and a mixed selection disables both.
				if (isAllReactant == true)
				{
					if (menuname.Equals(FORM))
						categoryItem.Enabled = false;
					else if (menuname.Equals(BREAK))
						categoryItem.Enabled = true;
					else if (menuname.StartsWith(BREAKFORM))
					{
						String temp = categoryItem.Text;
						int index = temp.IndexOf("OR");
						if (index < 0)
							categoryItem.Text = "Breaks";
						else
						{
							temp = temp.Substring(index);
							categoryItem.Text = "Breaks " + temp ;
						}
					}
				}
				else if (isAllProduct == true)
				{
					if (menuname.Equals(BREAK))
						categoryItem.Enabled = false;
					else if (menuname.Equals(FORM))
						categoryItem.Enabled = true;
					else if (menuname.StartsWith(BREAKFORM))
					{
						String temp = categoryItem.Text;
						int index = temp.IndexOf("OR");
						if (index < 0)
							categoryItem.Text = "Forms";
						else
						{
							temp = temp.Substring(index);
							categoryItem.Text = "Forms " + temp ;
						}
					}
				}
				else
				{
					if (menuname.Equals(BREAK))
						categoryItem.Enabled = false;
					else if (menuname.Equals(FORM))
						categoryItem.Enabled = false;
					else if (menuname.Equals(BREAKFORM))
					{
						String temp = categoryItem.Text;
						int index = temp.IndexOf("OR");
						if (index < 0)
							categoryItem.Text = "Breaks/Forms";
						else
						{
							temp = temp.Substring(index);
							categoryItem.Text = "Breaks/Forms " + temp ;
						}
					}
				}
				
				categoryItem.Visible = false;
				categoryItem.Visible = true;
			}
		}

		/// <summary>
		/// Passes the LineThicknessMenu itself and the selected bonds to the editor; the event
		/// arguments are not read.
		/// </summary>
		protected void lineThicknessMenu_ItemClicked(object sender, EventArgs e)
		{
			this.Editor.ApplyLineThickness(lineThicknessMenu, bonds);
		}


		/// <summary>
		/// One handler serves every control of the order dialog and tells them apart by control
		/// type and text. OK and Cancel set commitchanges and close the dialog, the radio buttons
		/// map their label to rxnOrder, and the checkbox sets rxnAromatic.
		/// </summary>
		public void actionPerformed(Object source, EventArgs e)
		{
			if (source is ToggleButton)
			{
				String com = (((ToggleButton) source).Text);
					if (com.Equals ("OK"))
					{
						commitchanges = true;
					}
					else if (com.Equals ("Cancel"))
					{
						commitchanges = false;
					}
					if (dialog != null)
					{
						dialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Visible = false alone leaves the editor disabled
						dialog.Visible = false;
					}
				return;
			}
			else if (source is RadioButton)
			{
				// Labels map by their position in rxnOrderLabel: "Single" gives 1, "Double" 2,
				// "Triple" 3 and "Double or Triple" 23, while "Off" gives 0. Only Text is read,
				// not Checked.
				String com = (((RadioButton) source).Text);
					if (com.Equals ("Off"))
						rxnOrder = 0;
					else if (com.Equals (rxnOrderLabel[0]))
					{
						rxnOrder = 1;
						return;
					}
					else if (com.Equals (rxnOrderLabel[1]))
					{
						rxnOrder = 2;
						return;
					}
					else if (com.Equals (rxnOrderLabel[2]))
					{
						rxnOrder = 3;
						return;
					}
					else if (com.Equals (rxnOrderLabel[3]))
					{
						rxnOrder = 23;
						return;
					}
			}
			else if (source is CheckBox)
			{
				CheckBox cButton = ((CheckBox) source);
				// For a CheckBox, Click is raised after AutoCheck has flipped Checked, so the new
				// state is read here.
				if (cButton.Text == RXNCHECK)
				{
					if (cButton.Checked)
					{
					    rxnAromatic = 4;
					    return;
					}
				    else
						rxnAromatic = 0;
			    }
			}
		}

		/// <summary>
		/// Strips a bond back to its basics. It walks the list from the end so that removals do not
		/// shift entries not yet visited, and removes each property except names containing
		/// "rgroup" and the order and stereo properties (compared case-insensitively). It finally
		/// calls RemoveRelatedSgroup.
		/// </summary>
		public static void removeProperties(Bond bond)
		{
			ArrayList properties = bond.Properties;
			if (properties != null)
				for (int i = properties.Count-1;i>=0;i--)
				{
					NodeProperty np = (NodeProperty)properties[i];
					string pname = np.PropertyName;
					if (pname.IndexOf("rgroup") < 0 && !pname.ToUpper().Equals(Bond.ORDER.PropertyName.ToUpper()) && !pname.ToUpper().Equals(Bond.STEREO.PropertyName.ToUpper()))
					{	
						bond.RemoveProperty(np);
					}
					// An order whose integer value is above 3 is reset to SINGLE when the order
					// property is visited; for example, 4 becomes SINGLE while 1 to 3 are kept.
					if (pname.ToUpper().Equals(Bond.ORDER.PropertyName.ToUpper()) && ((int)bond.Order) > 3)
						bond.Order = Bond.BondTypeEnum.SINGLE;

					if (np == Bond.STEREO_CARE)
					{
						// Reads indexes 0 and 1 directly, so the bond must have two atom children.
						ArrayList children = bond.GetChildrenOfType(Atom.OTYPE);
						((Atom)(children[0])).RemoveProperty(Atom.STEREOCAREBOX);
						((Atom)(children[1])).RemoveProperty(Atom.STEREOCAREBOX);
					}
				}
			bond.RemoveRelatedSgroup();
		}

		/// <summary>
		/// Applies the clicked entry to the selected bonds. If childObject is null, bonds must be
		/// non-empty, because bonds[0] is read. Most commands skip bonds whose Ring_Bond_Type is
		/// MARKUSH. After the edit, valence, rings and aromaticity are recomputed and the view is
		/// refreshed.
		/// </summary>
		public override void menuItem_click(Object source, System.EventArgs evt)
		{
			Molecule currentMolecule =  ((MoleculeRenderer)TheCanvas).Molecule;
				
			ReactionArrow arrow = null;
			if (childObject != null)
			{
				 arrow = ReactionSupport.GetArrow((Molecule)childObject.GetParent(Molecule.OTYPE));
			}
			else
			{
				childObject = (ChemObject)bonds[0];
				arrow = ReactionSupport.GetArrow((Molecule)childObject.GetParent(Molecule.OTYPE));
			}

			String command = (((DrawMenuItem) source).MenuName);
	
			// CleanUpReaction runs before rType and oType are read, so both describe the cleaned
			// reaction.
			if (arrow != null)
			{
				arrow.CleanUpReaction(arrow.Molecule);
			}

			ReactionSupport.ReactionType rType = ReactionSupport.GetReactionType(arrow);
			ReactionSupport.ObjectReactionType oType = ReactionSupport.GetObjectLocation(arrow,childObject);

			// Paired with EndUndoBlock at the end of the method, so every bond change from one
			// click falls in a single undo block.
			if (Editor != null)
				Editor.BeginUndoBlock("Change Bond Property");
			
			// Every selected bond is aged before any edit, whatever the command.
			for (int i = 0;i < bonds.Count; i++)
			{
				((Bond)bonds[i]).AgeUp();
			}
			if ((String.Equals(command,SORDER))||
				(String.Equals(command,DORDER))||
				(String.Equals(command,TORDER))||
				(String.Equals(command,QANY))||
				(String.Equals(command,QSORD))||
				(String.Equals(command,QDORT))||
				(String.Equals(command,QARO))||
                (String.Equals(command, QSORA)) ||
                (String.Equals(command, QDORA)) ||
                (String.Equals(command, HBOND)) ||
                (String.Equals(command, COORDBOND)))
            {
                Bond.BondTypeEnum order = Bond.BondTypeEnum.SINGLE;
				if (String.Equals(command,SORDER))
					order = Bond.BondTypeEnum.SINGLE;
                else if (String.Equals(command, DORDER))
                    order = Bond.BondTypeEnum.DOUBLE;
                else if (String.Equals(command, TORDER))
                    order = Bond.BondTypeEnum.TRIPLE;
                else if (String.Equals(command, QANY))
                    order = Bond.BondTypeEnum.ANY;
                else if (String.Equals(command, QARO))
                    order = Bond.BondTypeEnum.AROMATIC;
                else if (String.Equals(command, QSORD))
                    order = Bond.BondTypeEnum.SINGLE_OR_DOUBLE;
                else if (String.Equals(command, QDORT))
                    order = Bond.BondTypeEnum.DOUBLE_OR_TRIPLE;
                else if (String.Equals(command, QSORA))
                    order = Bond.BondTypeEnum.SINGLE_OR_AROMATIC;
                else if (String.Equals(command, QDORA))
                    order = Bond.BondTypeEnum.DOUBLE_OR_AROMATIC;
                else if (String.Equals(command, HBOND))
                    order = Bond.BondTypeEnum.HYDROGEN_BOND;
                else if (String.Equals(command, COORDBOND))
                    order = Bond.BondTypeEnum.COORDINATION_BOND;
                // Setting an order always clears stereo to Empty. Inside a reaction (oType not
                // NONE), a bond whose Rxn_Order equals the integer of the new order loses
                // RXN_ORDER and RXN_AROMATIC. Both atoms of each changed bond are aged.
                for(int i = 0;i<bonds.Count;i++)
                {
                    Bond bond = (Bond)bonds[i];
                    if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
                    {
                        bond.Order = order;
                        bond.Stereo = Bond.StereoBondTypeEnum.Empty;
                        if (oType != ReactionSupport.ObjectReactionType.NONE && bond.Rxn_Order == (int)order)
                        {
                            bond.RemoveProperty(Bond.RXN_ORDER);
                            bond.RemoveProperty(Bond.RXN_AROMATIC);
                        }
                        foreach (Atom atom in bond.Atoms)
                        {
                            atom.AgeUp();
                        }
                    }
                }
                // Aromaticity is recomputed here only if some selected bond has a Ring parent; it
                // is recomputed again for the whole molecule at the end.
                bool isRing = false;
                foreach (Bond tmpbond in bonds)
                {
                    if (tmpbond.GetParent(Ring.OTYPE) != null)
                    {
                        isRing = true;
                        break;
                    }
                }

                if (isRing)
                {
                    Editor.Renderer.Molecule.MakeRingsAromatic();
                }
            }
			else if(command.Equals(STEREOOFF) || command.Equals(STEREOUP) ||command.Equals(STEREODOWN)
				 || command.Equals(STEREOEITHER) || command.Equals(STEREODOUBLEEITHER))
			{
				HandleStereoMenu(command, bonds);
			}
			else if((String.Equals(command,CHAINONLY))||(String.Equals(command,RINGONLY))||(String.Equals(command, CHAINOFF)))
			{
				// CHAINOFF leaves temp at Empty.
				Bond.BondTopologyEnum temp = Bond.BondTopologyEnum.Empty;
				if(String.Equals(command,CHAINONLY))
					temp = Bond.BondTopologyEnum.CHAIN;
				else if(String.Equals(command, RINGONLY))
					temp = Bond.BondTopologyEnum.RING;
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.Topology = temp;
				}
			}
				else if (command.Equals(EZ) || command.Equals(EZOFF))
				{
					for(int i = 0;i<bonds.Count;i++)
					{
						Bond bond = (Bond)bonds[i];
						if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						{
							// Both EZ and EZOFF read children 0 and 1, so each bond must have two
							// atoms.
							ArrayList children = bond.GetChildrenOfType(Atom.OTYPE);
							if (command.Equals(EZ))
							{
								bond.Stereo_Care = true;
								((Atom)(children[0])).StereoCareBox=1;
								((Atom)(children[1])).StereoCareBox=1;
							}
							else if (command.Equals(EZOFF))
							{
								bond.RemoveProperty(Bond.STEREO_CARE);
								((Atom)(children[0])).RemoveProperty(Atom.STEREOCAREBOX);
								((Atom)(children[1])).RemoveProperty(Atom.STEREOCAREBOX);
							}
						}
					}
				}
			//rxn changes
			else if (command.Equals(CENTER))
			{
				// CENTER, NOTCENTER, NOTCHANGE and BREAK also drop RXN_ORDER and RXN_TOPOLOGY.
				// FORM, BREAKFORM, CHANGE and the combined entries below change only
				// ReactingCenterStatus and keep those properties.
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					{
						bond.ReactingCenterStatus = 1;
						bond.RemoveProperty(Bond.RXN_ORDER);
						bond.RemoveProperty(Bond.RXN_TOPOLOGY);
					}
				}
			}
			else if (command.Equals(NOTCENTER))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					{
						bond.ReactingCenterStatus = -1;
						bond.RemoveProperty(Bond.RXN_ORDER);
						bond.RemoveProperty(Bond.RXN_TOPOLOGY);
					}
				}
			}
			else if (command.Equals(NOTCHANGE))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					{
						bond.ReactingCenterStatus = 2;
						bond.RemoveProperty(Bond.RXN_ORDER);
						bond.RemoveProperty(Bond.RXN_TOPOLOGY);
					}
				}
			}
			else if (command.Equals(BREAK))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					{
						bond.ReactingCenterStatus = 4;
						bond.RemoveProperty(Bond.RXN_ORDER);
						bond.RemoveProperty(Bond.RXN_TOPOLOGY);
					}
				}
			}
			else if (command.Equals(FORM))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.ReactingCenterStatus = 4;
				}
			}
			else if (command.Equals(BREAKFORM))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.ReactingCenterStatus = 4;
				}
			}
			else if (command.Equals(CHANGE))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.ReactingCenterStatus = 8;
				}
			}
			else if (command.Equals(BREAKFORMNOTCHANGE))
			{
				// The combined statuses are the sums 6, 10, 12 and 14. These are the exact values
				// that UpdateMenuItemChecked counts for the COMBINATIONS children.
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.ReactingCenterStatus = 4 + 2;
				}
			}
			else if (command.Equals(CHANGENOTCHANGE))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.ReactingCenterStatus = 8 + 2;
				}
			}
			else if (command.Equals(BREAKFORMCHANGE))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.ReactingCenterStatus = 4 + 8;
				}
			}
			else if (command.Equals(BREAKFORMCHANGENOTCHANGE))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
						bond.ReactingCenterStatus = 4 + 8 + 2;
				}
			}
			else if (command.Equals(ORDERTOFROM) )
			{
				// The entry's text becomes the dialog title. commitchanges is cleared first, so
				// closing the dialog any way other than OK leaves the bonds untouched. ShowDialog
				// inside createPaletteDialog blocks until the dialog closes, so the test below
				// sees the final state.
				String title = (((DrawMenuItem) source).Text);
				commitchanges = false;
				createPaletteDialog(Bond.RXN_ORDER.PropertyName, title);
				
				if (commitchanges)
				{
					// Applies to every selected bond, Markush bonds included, from the static
					// values the dialog left. A nonzero value in either field also sets
					// ReactingCenterStatus to 8. Example: Triple chosen with the checkbox clear
					// gives Rxn_Order 3, removes RXN_AROMATIC and sets status 8.
					for(int i = 0;i<bonds.Count;i++)
					{
						Bond bond = (Bond)bonds[i];
						if (rxnOrder != 0)
							bond.Rxn_Order = rxnOrder;
						else
							bond.RemoveProperty(Bond.RXN_ORDER);
						if (rxnAromatic != 0)
							bond.Rxn_Aromatic = rxnAromatic;
						else
							bond.RemoveProperty(Bond.RXN_AROMATIC);
						if (rxnOrder != 0 || rxnAromatic != 0)
							bond.ReactingCenterStatus = 8;
					}
				}
			}
			else if (command.Equals(RING) )
			{
				// RING and CHAIN mark the bond as changed (status 8) and set its reaction
				// topology.
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					{
						bond.ReactingCenterStatus = 8;
						bond.Rxn_Topology = Bond.BondReactionTopologyEnum.RING;
					}
				}
			}
			else if (command.Equals(CHAIN) )
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					{
						bond.ReactingCenterStatus = 8;
						bond.Rxn_Topology = Bond.BondReactionTopologyEnum.CHAIN;
					}
				}
			}
			else if (command.Equals(TOPOFF) )
			{
				// Applies to every bond, Markush included. It removes status and topology but
				// keeps RXN_ORDER.
				for(int i = 0;i<bonds.Count;i++)
				{
					Node bond = (Bond)bonds[i];
					bond.RemoveProperty(Bond.REACTINGCENTERSTATUS);
					bond.RemoveProperty(Bond.RXN_TOPOLOGY);
				}
			}
			else if (command.Equals(CHANGEOFF) || command.Equals(ROLEOFF))
			{
				// Removes status, reaction order and reaction topology from every selected bond.
				for(int i = 0;i<bonds.Count;i++)
				{
					Node bond = (Bond)bonds[i];
					bond.RemoveProperty(Bond.REACTINGCENTERSTATUS);
					bond.RemoveProperty(Bond.RXN_ORDER);
					bond.RemoveProperty(Bond.RXN_TOPOLOGY);
				}
			}
			else if (command.Equals(ALTERNATEON) || command.Equals(ALTERNATEOFF))
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					{
						if (command.Equals(ALTERNATEON))
							bond.AltStereoDisplay = true;
						else
							bond.AltStereoDisplay = false;
					}
				}
			}
			else if (command.Equals(REMOVE) )
			{
				for(int i = 0;i<bonds.Count;i++)
				{
					removeProperties((Bond)bonds[i]);
				}
			}
			else if (command.Equals(CROSSED))
			{
				// Only the first selected bond is toggled.
				Bond bond = (Bond)bonds[0];
				if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
					bond.Crossed = !bond.Crossed;
			}
			else if (command.Equals(HBONDDISPLAY0)
				|| command.Equals(HBONDDISPLAY1)
				|| command.Equals(HBONDDISPLAY2)
				|| command.Equals(COORDBONDDISPLAY0)
				|| command.Equals(COORDBONDDISPLAY1)
				|| command.Equals(COORDBONDDISPLAY2)
				)
			{
				// Exactly one of these six flags is true. Hydrogen commands change only hydrogen
				// bonds and coordination commands only coordination bonds, so a mixed selection
				// changes just the matching bonds. The "0" entries remove the display property
				// rather than setting a value, which UpdateMenuItemChecked then counts as the
				// default.
				bool hIn = command.Equals(HBONDDISPLAY0);
				bool hWedge = command.Equals(HBONDDISPLAY1);
				bool hDash = command.Equals(HBONDDISPLAY2);
				
				bool cNone = command.Equals(COORDBONDDISPLAY0);
				bool cUp = command.Equals(COORDBONDDISPLAY1);
				bool cDown = command.Equals(COORDBONDDISPLAY2);
				for (int i = 0; i < bonds.Count; i++)
				{
					Bond bond = (Bond)bonds[i];
					if (bond.Order == Bond.BondTypeEnum.HYDROGEN_BOND)
					{
						if (hIn)
							bond.RemoveProperty(Bond.ZEROORDERBONDDISPLAY);
						else if (hWedge)
							bond.ZeroOrderBondDisplay = Bond.ZeroOrderBondDisplayEnum.HBOND1;
						else if (hDash)
							bond.ZeroOrderBondDisplay = Bond.ZeroOrderBondDisplayEnum.HBOND2;
					}
					else if (bond.Order == Bond.BondTypeEnum.COORDINATION_BOND)
					{
						if (cNone)
							bond.RemoveProperty(Bond.ZEROORDERBONDDISPLAY);
						if (cUp)
							bond.ZeroOrderBondDisplay = Bond.ZeroOrderBondDisplayEnum.DATIVE;
						else if (cDown)
							bond.ZeroOrderBondDisplay = Bond.ZeroOrderBondDisplayEnum.COORD;
					}
				}
			}
			// Every bond is flagged Newly_Added before any ValenceCheck(true) call and unflagged
			// only after all checks have run, so the flag is present during each check.
			if (!Editor.Renderer.Preferences.PromptInvalidValence)
			{
				if (bonds != null)
				{
					foreach (object bond in bonds)
						((Bond)bond).Newly_Added = true;
				}

				if (bonds != null)
				{
					foreach (object bond in bonds)
						((Bond)bond).ValenceCheck(true);
				}

				if (bonds != null)
				{
					foreach (object bond in bonds)
						((Bond)bond).Newly_Added = false;
				}
			}


				// The exceeded-valence atoms are collected before the canvas refresh and passed to
				// DoValenceChange only when the collection is non-empty.
				System.Collections.ICollection exceededValenceBonds = Editor.GetExceededValenceAtoms(bonds);
				TheCanvas.UpdateContents();
				TheCanvas.ParentComponent.Refresh();
				if (exceededValenceBonds != null && exceededValenceBonds.Count > 0)
					Editor.DoValenceChange(exceededValenceBonds);

			// FindRings runs before MakeRingsAromatic, so aromaticity is computed on the rings of
			// the edited molecule.
			Editor.Molecule.FindRings();
			Editor.Molecule.MakeRingsAromatic();

			if (Editor != null)
				Editor.EndUndoBlock();

			this.Editor.Renderer.Refresh();
		}

		/// <summary>
		/// Applies one stereo command to each non-Markush bond. Choosing the stereo a bond already
		/// has reverses its two atoms. Otherwise the atoms are reversed only when the second atom
		/// has more bonds, so the first ends with at least as many: a first atom with 1 bond and a
		/// second with 3 are swapped.
		/// </summary>
		private void HandleStereoMenu(String command, ArrayList bonds)
		{
			for(int i = 0;i<bonds.Count;i++)
			{
				Bond bond = (Bond)bonds[i];
				if (bond.Ring_Bond_Type != Bond.RingBondTypeEnum.MARKUSH)
				{
					if (command.Equals(STEREOOFF))
						bond.Stereo = Bond.StereoBondTypeEnum.Empty;
					else
					{
						Bond.StereoBondTypeEnum st = Bond.StereoBondTypeEnum.UP;
						
						if (command.Equals(STEREOUP))
							st = Bond.StereoBondTypeEnum.UP;
						else if (command.Equals(STEREODOWN))
							st = Bond.StereoBondTypeEnum.DOWN;
						else if (command.Equals(STEREOEITHER))
							st = Bond.StereoBondTypeEnum.DOUBLE_EITHER;
						else if (command.Equals(STEREODOUBLEEITHER))
							st = Bond.StereoBondTypeEnum.DOUBLE_EITHER;

						if (bond.Stereo == st)
						{
							ArrayList children = bond.GetChildrenOfType(Atom.OTYPE);
							Atom firstAtom = (Atom)children[0];
							Atom lastAtom = (Atom)children[1];
							// Three ReplaceChild calls through a new placeholder Atom swap the two
							// atoms in the bond's child list. StereoCenterChanged is then called
							// on the atom now in first place with the other atom.
							Atom newAtom = new Atom(Editor);
							bond.ReplaceChild(firstAtom,newAtom);
							bond.ReplaceChild(lastAtom,firstAtom);
							bond.ReplaceChild(newAtom,lastAtom);
							firstAtom.StereoCenterChanged(lastAtom);
						}
						else
						{
							ArrayList children = bond.GetChildrenOfType(Atom.OTYPE);
							Atom firstAtom = (Atom)children[0];
							Atom lastAtom = (Atom)children[1];
							if (lastAtom.BondCount > firstAtom.BondCount)
							{
								Atom newAtom = new Atom(Editor);
								bond.ReplaceChild(firstAtom,newAtom);
								bond.ReplaceChild(lastAtom,firstAtom);
								bond.ReplaceChild(newAtom,lastAtom);
								firstAtom.StereoCenterChanged(lastAtom);
							}
						}
						bond.Stereo = st;
						
						// UP, DOWN and DOUBLE_EITHER all force the order to SINGLE;
						// CheckStereoStatus runs on both atoms only for UP and DOWN.
						if (st == Bond.StereoBondTypeEnum.UP || st == Bond.StereoBondTypeEnum.DOWN ||
							st == Bond.StereoBondTypeEnum.DOUBLE_EITHER)
							bond.Order = Bond.BondTypeEnum.SINGLE;
						else if (st == Bond.StereoBondTypeEnum.DOUBLE_EITHER)
							bond.Order = Bond.BondTypeEnum.DOUBLE;
						if (st == Bond.StereoBondTypeEnum.UP || st == Bond.StereoBondTypeEnum.DOWN)
						{
							foreach(Atom lAtom in bond.Atoms)
								lAtom.CheckStereoStatus();
						}
							
					}
				}
			}
		}
		
		/// <summary>
		/// Fills panel with the order dialog's controls and seeds rxnOrder and rxnAromatic from
		/// childObject, which must be a Bond. Layout is absolute: the label on top, five radio
		/// buttons in their own sub-panel, then the checkbox and the OK and Cancel buttons, with
		/// the panel height following the last control.
		/// </summary>
		private Panel CreateBondRxnChangePopup(Panel panel)
		{
			panel.SuspendLayout();
			
			int pixelsPerUnit = 24;
			
			// The bond's current order disables the matching radio button, so a double bond cannot
			// pick Double; the other buttons reflect the stored Rxn_Order.
			CALSARIX.Draw.Chemistry.Bond.BondTypeEnum order = ((Bond) childObject).Order;
			rxnOrder = ((Bond) childObject).Rxn_Order;
			rxnAromatic = ((Bond) childObject).Rxn_Aromatic;
			
			//label
			Label instructionLabel = new Label();
			instructionLabel.Text = RXNTITLE;
			instructionLabel.Font = GenericEditorTool.ButtonFont8R;
			instructionLabel.Size = new System.Drawing.Size(180,50);
			instructionLabel.Left = 15;
			panel.Controls.Add(instructionLabel);
			
			//radio buttons, and panel to hold them
			Panel rxnBondOrderPanel = new Panel();
			RadioButton singleOrderButton = new RadioButton();
			singleOrderButton.Text = rxnOrderLabel[0];
			singleOrderButton.Font = GenericEditorTool.ButtonFont8R;
			singleOrderButton.Size = new System.Drawing.Size(pixelsPerUnit * (5), pixelsPerUnit );
			// The handler is attached before Checked is set below, so checking the preselected
			// button runs actionPerformed, which writes the same value back to rxnOrder.
			singleOrderButton.CheckedChanged += new System.EventHandler(actionPerformed);
			
			if (order == Bond.BondTypeEnum.SINGLE)
				singleOrderButton.Enabled = false;
			else if (rxnOrder == 1)
				singleOrderButton.Checked = true;
			
			// Coordinates are inside rxnBondOrderPanel, which sits at 0,0 in panel. With the
			// 50-pixel label, the buttons occupy rows 50–74, 75–99, 100–124, 125–149 and 150–174.
			singleOrderButton.Top = instructionLabel.Bottom;
			singleOrderButton.Left = 50;
			rxnBondOrderPanel.Controls.Add(singleOrderButton);
			
			RadioButton doubleOrderButton = new RadioButton();
			doubleOrderButton.Text = rxnOrderLabel[1];
			doubleOrderButton.Font = GenericEditorTool.ButtonFont8R;
			doubleOrderButton.Size = new System.Drawing.Size(pixelsPerUnit * (5), pixelsPerUnit );
			doubleOrderButton.CheckedChanged += new System.EventHandler(actionPerformed);
			
			if (order == Bond.BondTypeEnum.DOUBLE)
				doubleOrderButton.Enabled = false;
			else if (rxnOrder == 2)
				doubleOrderButton.Checked = true;
			
			doubleOrderButton.Top = singleOrderButton.Bottom + 1;
			doubleOrderButton.Left = 50;
			rxnBondOrderPanel.Controls.Add(doubleOrderButton);
			
			RadioButton tripleOrderButton = new RadioButton();
			tripleOrderButton.Text = rxnOrderLabel[2];
			tripleOrderButton.Font = GenericEditorTool.ButtonFont8R;
			tripleOrderButton.Size = new System.Drawing.Size(pixelsPerUnit * (5), pixelsPerUnit );
			tripleOrderButton.CheckedChanged += new System.EventHandler(actionPerformed);
			
			if (order == Bond.BondTypeEnum.TRIPLE)
				tripleOrderButton.Enabled = false;
			else if (rxnOrder == 3)
				tripleOrderButton.Checked = true;
			
			tripleOrderButton.Top = doubleOrderButton.Bottom + 1;
			tripleOrderButton.Left = 50;
			rxnBondOrderPanel.Controls.Add(tripleOrderButton);
			
			RadioButton doubleOrTripleOrderButton = new RadioButton();
			doubleOrTripleOrderButton.Text = rxnOrderLabel[3];
			doubleOrTripleOrderButton.Font = GenericEditorTool.ButtonFont8R;
			doubleOrTripleOrderButton.Size = new System.Drawing.Size(pixelsPerUnit * (5), pixelsPerUnit );
			doubleOrTripleOrderButton.CheckedChanged += new System.EventHandler(actionPerformed);
			
			// Double or Triple is never disabled; 23 is its stored value.
			if (rxnOrder == 23)
				doubleOrTripleOrderButton.Checked = true;
			
			doubleOrTripleOrderButton.Top = tripleOrderButton.Bottom + 1;
			doubleOrTripleOrderButton.Left = 50;
			rxnBondOrderPanel.Controls.Add(doubleOrTripleOrderButton);
			
			RadioButton offButton = new RadioButton();
			offButton.Text = "Off";
			offButton.Font = GenericEditorTool.ButtonFont8R;
			offButton.Size = new System.Drawing.Size(pixelsPerUnit * (5), pixelsPerUnit );
			offButton.CheckedChanged += new System.EventHandler(actionPerformed);
			if (rxnOrder == 0)
				offButton.Checked = true;
			
			offButton.Top = doubleOrTripleOrderButton.Bottom + 1;
			offButton.Left = 50;
			rxnBondOrderPanel.Controls.Add(offButton);
			// The sub-panel is sized to its last button: 50 + 120 + 10 = 180 wide and 174 + 3 =
			// 177 high.
			rxnBondOrderPanel.Size = new System.Drawing.Size(offButton.Right + 10, offButton.Bottom + 3);

			panel.Controls.Add(rxnBondOrderPanel);
			
			//checkbox
			CheckBox rxnCheck = new CheckBox();
			rxnCheck.Text = RXNCHECK;
			rxnCheck.Font = GenericEditorTool.ButtonFont8R;
			rxnCheck.Size = new System.Drawing.Size(180,60);
			// Uses Click rather than CheckedChanged, so setting the initial Checked value below
			// does not call actionPerformed.
			rxnCheck.Click += new System.EventHandler(actionPerformed);
			
			if (rxnAromatic == 4)
				rxnCheck.Checked = true;
			else
				rxnCheck.Checked = false;
			
			// offButton.Bottom is in sub-panel coordinates, which equal panel coordinates because
			// the sub-panel is at 0,0. The checkbox spans 176 to 236, which puts the buttons at
			// 244.
			rxnCheck.Top = offButton.Bottom + 2;
			rxnCheck.Left = 15;
			panel.Controls.Add(rxnCheck);
			
			//buttons
			ToggleButton OKButton = new ToggleButton("OK", pixelsPerUnit * 2, pixelsPerUnit);
			// actionPerformed identifies the two buttons by the texts "OK" and "Cancel" given to
			// their constructors.
			OKButton.Click += new System.EventHandler(actionPerformed);
			OKButton.Location = new System.Drawing.Point(54, rxnCheck.Bottom + 8);
			panel.Controls.Add(OKButton);

			ToggleButton cancelButton = new ToggleButton("Cancel", pixelsPerUnit * 2, pixelsPerUnit);
			cancelButton.Click += new System.EventHandler(actionPerformed);
			cancelButton.Location = new System.Drawing.Point(OKButton.Right + 1, rxnCheck.Bottom + 8);
			panel.Controls.Add(cancelButton);
			
			// The width is fixed at 200 and the height ends 5 pixels below Cancel;
			// createPaletteDialog sizes the dialog's client area from these values.
			panel.Size = new System.Drawing.Size(200, cancelButton.Bottom + 5);
			panel.ResumeLayout(false);
			
			return panel;
		}

		
		/// <summary>
		/// Opens the order dialog modally, owned by the editor's Integrator form, and stores it in
		/// dialog so that actionPerformed can close it. ShowDialog blocks, so the dialog is
		/// returned only after it has closed.
		/// </summary>
		public virtual PropertiesDialog createPaletteDialog(String propertyString, String title)
		{

			dialog = new PropertiesDialog((Form)Editor.Integrator, title);
			Panel p = new Panel();
			p = CreateBondRxnChangePopup(p);
			dialog.SuspendLayout();
			dialog.Controls.Add(p);
			// Fits the client area exactly to the panel built above.
			dialog.ClientSize = new System.Drawing.Size(p.Width, p.Height);

			dialog.ResumeLayout(false);
			dialog.ShowDialog();

			return dialog;
		}


	}
}
