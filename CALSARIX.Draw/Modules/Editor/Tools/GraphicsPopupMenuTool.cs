/*
 * Builds and handles the right-click menu for selected drawing objects. AddMenuItemsToPopup reads
 * the editor's selection and the inherited selectedObjectsHash, which maps object types to
 * ArrayLists of selected objects. From them it sets show-flags and a list of menu names to leave
 * out. It then copies the remaining entries of the supplied menu into the active menu, fills or
 * checks their submenus, and displays the result. Clicks return either to the lazily built
 * submenus' ItemClicked handlers, which pass the choice to the editor, or to menuItem_click, which
 * dispatches on the clicked item's MenuName.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using CALSARIX.Draw;
using CALSARIX.Draw.Utils;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;

using CALSARIX.Draw.Chemistry;

using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.ClrPicker;
using CALSARIX.Draw.Modules.Editor.Actions;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// interaction Graphics... on such objects as SelectionCircle
	/// </summary>
	public class GraphicsPopupMenuTool : EditorTool
	{
		/// <summary>
		/// Object types reported through HandledObjectTypes: plain rectangles and ellipses.
		/// </summary>
		internal static readonly NodeProperty[] toolObjectTypes = 
			new NodeProperty[] { 
								   GraphicsRectangle.OTYPE, 
								   GraphicsEllipse.OTYPE
			                   }; 
		/// <summary>
		/// The submenus are created the first time their parent item has an empty drop-down. They
		/// are kept in fields so the click handlers can pass the same instance back to the editor.
		/// </summary>
		private LineThicknessMenu lineThicknessMenu;
		private LineStyleMenu lineStyleMenu;
		private FillStyleMenu fillStyleMenu;
		private ArrowStyleMenu arrowStyleMenu; 

		/// <summary>
		/// Set from Editor.Selection each time the popup is built; lineThicknessMenu_ItemClicked
		/// later applies the thickness to this list.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private ArrayList objects; // array to memorize current selected objects...		

		/// <summary>
		/// Serves both as the menu name matched in menuItem_click and as the label of the undo
		/// block for the conversion.
		/// </summary>
		private string ConvertToChemistryArrow = "Convert To Chemistry Arrow";
	
		/// <summary>
		/// creates an instance of GraphicsPopupMenuTool
		/// </summary>
		/// <param name="editor">the current editor</param>
		/// <param name="w">the canvas widget to interact with</param>
		public GraphicsPopupMenuTool(GenericEditorModule editor, Widget w) : 
			base(editor, w)
		{
			// Construction fails with DisabledToolException when sketching is off, so the tool
			// cannot be created at all in that mode.
			if (!DrawUtil.SketchEnabled)
			{
				throw new DisabledToolException("Sketch is not enabled");
			}
		}
		
		/// <summary>
		/// Initialize the tool. Called after the tool constructor and after 
		/// installation by the Editor.
		/// </summary>
		/// <returns>true if successful</returns>
		public override bool Init()
		{
			bool ret = base.Init ();
			
			// Clears the selection only when the base Init succeeded, a drawing panel exists and
			// the editor has not asked to keep the selection during tool init.
			if (ret && Editor.DrawingPanel != null
			    && !Editor.DontUnselectDuringToolInit)
			{
				Editor.UnselectAll();

				// Redraws so the cleared selection marks disappear right away.
				Editor.Renderer.Refresh();
			}
			
			return ret;
		}
		
		public override NodeProperty[] HandledObjectTypes
		{
			get 
			{ 
				return toolObjectTypes; 
			}
		}

		/// <summary>
		/// Append menu items for the object which are located under mouse cursor.
		/// </summary>
		/// <param name="currentMenuItems">current  menu items collections</param> 
		/// <param name="ev">mouse event</param> 
		/// <param name="canvasObject">canvas object at mouse position</param> 
		/// <param name="canvas">current canvas</param> 
		public override void AddMenuItemsToPopup(ArrayList currentMenuItems, EventArgs ev, 
		                                         CanvasObject canvasObject, Canvas canvas)
		{
			Molecule mol = Editor.Molecule;
			objects = Editor.Selection;
			
			try
			{
				// Only a single selected object is checked for a reagent fragment. When it is one,
				// the method returns before any menu is built or shown.
				if (objects != null 
				    && objects.Count >0 
				    && objects.Count == 1)
				{
				    Node node = objects[0] as Node;
					if (CheckForReagentFragment(node))
					{
						return;
					}
				}
			}
			catch
			{
			}
			
			// Collects MenuName strings that are left out when currentMenuItems is copied into the
			// active menu.
			ArrayList addedObjects = new ArrayList();
			
			Editor.UpdateToolbarState();
			
			bool showBrackStyle = false;
			bool showLineStyle = false;
			bool showFillColor = false;
			bool showArrowSx = false;
			bool showSmoothLine = false;
			
			bool showCnvtToChemistryArrow = true;
			bool showFillStyle = true;
			bool showLineThickness = true;
			bool showArrowSizes = true;
			
			ArrayList selections = Editor.Selection;
			    
			// For a lone GraphicsLine whose arrow is at the first end or at both ends, the
			// conversion flag is cleared.
			if (selections.Count == 1 && selections[0] is GraphicsLine)
			{
				GraphicsLine line = (GraphicsLine) selections[0];
				if (line.ArrowDir == ArrowDirType.AtFirst 
				    || line.ArrowDir == ArrowDirType.AtBoth)
				{
					showCnvtToChemistryArrow = false;
				}
			}
			
			bool failedArrow = false;
			// Scans the selection in order. The first object whose ArrowDir is not No hides arrow
			// sizes and stops the scan, so failedArrow reflects only the objects up to and
			// including that one.
			foreach (Node node in selections)
			{
				if ((node as ChemGraphicsObject).ArrowDir == ArrowDirType.AtBoth 
				    || (node as ChemGraphicsObject).ArrowDir == ArrowDirType.AtBoth)
				{
					failedArrow = true;
				}

				if ((node as ChemGraphicsObject).ArrowDir != ArrowDirType.No)
				{
					showArrowSizes = false;
					break;
				}
			}
			
			// Smoothing is offered only when a spline or polygon is selected. Otherwise the
			// "Smooth Line" entry is left out.
			if (selectedObjectsHash[GraphicsSpline.OTYPE] != null 
			    || selectedObjectsHash[GraphicsPolygon.OTYPE] != null)
			{
				showSmoothLine = true;
			}
			else
			{
				addedObjects.Add("Smooth Line");
			}

			if (selectedObjectsHash[GraphicsBracketRect.OTYPE] != null)
			{
				showBrackStyle = true;
				showLineStyle = true;
			}

			// Sgroups get line-style options as soon as any one of them has a first bracket point
			// list.
			if (selectedObjectsHash[Sgroup.OTYPE] != null)
			{
				ArrayList arr_sg = (ArrayList) selectedObjectsHash[Sgroup.OTYPE];
				
				for (int i=0; i< arr_sg.Count; ++i)
				{
					if (((Sgroup) arr_sg[i]).BracketPointList1 != null)
					{
						showLineStyle = true;
						break;
					}				
				}
			}

			// Closed shapes normally enable fill colour and line style. The exception is a
			// selection spanning exactly three types that include an ellipse and a line, where all
			// three flags are cleared.
			if (selectedObjectsHash[GraphicsRectangle.OTYPE] != null 
			    || selectedObjectsHash[GraphicsRoundedRectangle.OTYPE] != null 
			    || selectedObjectsHash[GraphicsEllipse.OTYPE] != null 
			    || selectedObjectsHash[GraphicsPolygon.OTYPE] != null)
			{
				if (selectedObjectsHash.Count == 3 
				    && selectedObjectsHash[GraphicsEllipse.OTYPE] != null
				    && selectedObjectsHash[GraphicsLine.OTYPE] != null) 
				{
					showFillColor = false;					
					showLineStyle = false;
					showFillStyle = false; 
				}
				else
				{
					showFillColor = true;
					showLineStyle = true;
					showFillStyle = false;
				}
			}

			// Open strokes enable line style and arrow style and clear showLineThickness. The same
			// three-type ellipse-plus-line case clears the style flags instead.
			if (selectedObjectsHash[GraphicsLine.OTYPE] != null 
			    || selectedObjectsHash[GraphicsCircularArc.OTYPE] != null 
			    || selectedObjectsHash[GraphicsArc.OTYPE] != null 
			    || selectedObjectsHash[GraphicsSpline.OTYPE] != null)
			{
				
				if (selectedObjectsHash.Count == 3 
				    && selectedObjectsHash[GraphicsEllipse.OTYPE]!=null
				    && selectedObjectsHash[GraphicsLine.OTYPE]!=null) 
				{
					showArrowSx = false;					
					showLineStyle = false;
					showFillStyle = false; 
				}				
				else
				{
					showLineStyle = true;
					showArrowSx = true;
					showLineThickness = false;
				}
			}
		
			if (selectedObjectsHash[ReactionArrow.OTYPE] != null)
			{
				showLineStyle = true;
				showArrowSx = true;
				showLineThickness = false;
			}
			
			// If neither line style nor arrow options apply, the method returns without displaying
			// any menu.
			if (!showLineStyle && !showArrowSx)
			{
				return;
			}
			
			if (currentMenuItems != null)
			{
				// Clears the active menu before the exclusion list is finished; it is cleared
				// again just before the copy loop.
				ClearActiveMenuItems();
				
				if (showCnvtToChemistryArrow)
				{
					addedObjects.Add(ConvertToChemistryArrow);
				}
				if (showLineThickness)
				{
					addedObjects.Add("Arrow Style");
				}

				if (showFillStyle)
				{
					addedObjects.Add("Fill Color");
					addedObjects.Add("Fill Style");
					addedObjects.Add("Fill Style Opacity");
				}
				
				if (!showBrackStyle)
				{
					addedObjects.Add("Bracket Style");
				}
				
				if (showArrowSizes)
				{
					addedObjects.Add("Arrow Sizes");
				}
				
				// The z-order entries are left out when the ZOrderAction reports no enabled
				// actions.
				ZOrderAction ztodact = 
					Editor.GetAction(typeof(ZOrderAction), true) as ZOrderAction;
				
				if (!ztodact.IsEnabledActions())
				{
					addedObjects.Add("Send To Back");
					addedObjects.Add("Bring To Front");
				}
				
				ClearActiveMenuItems();
				// Each incoming item whose MenuName is not in addedObjects is registered under
				// GraphicsObject.OTYPE. Every entry must be both a Component and a DrawMenuItem,
				// because of the casts.
				for (int i = 0; i < currentMenuItems.Count; i++)
				{
					System.ComponentModel.Component _co = (System.ComponentModel.Component)currentMenuItems[i];
					string _tmp = ((DrawMenuItem)currentMenuItems[i]).MenuName;
					
					if (addedObjects.IndexOf(_tmp) == -1)
					{
						AddToActiveMenuItems(_co, GraphicsObject.OTYPE); 
					}
				}
				
				// Second pass: adjusts submenus of items by name. Several branches act only when
				// the drop-down has exactly two items, or is still empty so a custom menu can be
				// attached.
				for (int i = 0; i < currentMenuItems.Count; i++)
				{
					string _tmp = ((DrawMenuItem)currentMenuItems[i]).MenuName;

					if (_tmp.Equals("Bracket Style") && showBrackStyle 
					    && ((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items.Count == 2)
					{
						// All selected brackets are compared with the first. Any difference turns
						// brs into -1, which matches neither style, so both Square and Curve end
						// up unchecked. Example: one Rect and one Curve bracket leaves neither
						// item ticked.
						ArrayList arr = (ArrayList) selectedObjectsHash[GraphicsBracketRect.OTYPE];
						GraphicsBracketRect.BracketStyle brs = 
							(arr[0] as GraphicsBracketRect).Style;
						
						foreach (GraphicsBracketRect gbrk in arr)
						{
							if (brs != gbrk.Style)
							{
								brs = (GraphicsBracketRect.BracketStyle)(-1);
								break;
							}
						}

						foreach (DrawMenuItem item in ((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items)
						{
							if (item.MenuName.Equals("Square"))
							{
								item.Checked = (brs == GraphicsBracketRect.BracketStyle.Rect);
							}
							
							if (item.MenuName.Equals("Curve"))
							{
								item.Checked = (brs == GraphicsBracketRect.BracketStyle.Curve);
							}
						}
					}
					
					if (_tmp.Equals("Line Thickness") && showLineStyle)
					{
						// The handler is attached only when the submenu is created, so it is wired
						// once per created menu. Later popups only refresh the preselected value.
						if (((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items.Count == 0)
						{
							lineThicknessMenu = new LineThicknessMenu();
							lineThicknessMenu.ItemClicked += 
								new ToolStripItemClickedEventHandler(lineThicknessMenu_ItemClicked);
							
							((ToolStripMenuItem)currentMenuItems[i]).DropDown = 
								lineThicknessMenu;
						}
						
						if (lineThicknessMenu != null)
						{
							lineThicknessMenu.setPreselectedLineThickness(Editor.preselected_line_thickness);
						}
					}

					if (_tmp.Equals("Line Style") && showLineStyle)
					{
						if (((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items.Count == 0)
						{
							lineStyleMenu = new LineStyleMenu();
							lineStyleMenu.ItemClicked += 
								new ToolStripItemClickedEventHandler(lineStyleMenu_ItemClicked);
							
							((ToolStripMenuItem)currentMenuItems[i]).DropDown = 
								lineStyleMenu;
						}
						
						if (lineStyleMenu != null)
						{
							lineStyleMenu.setPreselectedLineStyle(Editor.preselected_line_style);
						}
					}
					
					if (_tmp.Equals("Fill Style") && showFillColor)
					{
						if (((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items.Count == 0)
						{
							fillStyleMenu = new FillStyleMenu();
							fillStyleMenu.ItemClicked += 
								new ToolStripItemClickedEventHandler(fillStyleMenu_ItemClicked);
							
							((ToolStripMenuItem)currentMenuItems[i]).DropDown = 
								fillStyleMenu;
						}
					
						if (fillStyleMenu != null)
						{
							fillStyleMenu.setPreselectedFillStyle(Editor.preselected_fill_style);
						}
					}
					
					if (_tmp.Equals("Fill Style Opacity") && showFillColor 
					    && ((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items.Count == 2)
					{	
						// Counts polygons and ellipses by Transparent. An item is ticked only when
						// every counted shape agrees. Example: three shapes with two transparent
						// gives 3 != 1 and 3 != 2, so neither Opaque nor Transparent is checked.
						ArrayList arr_obj = new ArrayList();
						
						ArrayList tmp_str = (ArrayList) selectedObjectsHash[GraphicsPolygon.OTYPE];
						if (tmp_str != null)
						{
							arr_obj.AddRange(tmp_str);
						}
						
						tmp_str = (ArrayList) selectedObjectsHash[GraphicsEllipse.OTYPE];
						if (tmp_str != null)
						{
							arr_obj.AddRange(tmp_str);
						}

						int _total = 0;
						int _opaque_num = 0;
						int _trans_num = 0;
						
						if (arr_obj != null)
						{
							_total += arr_obj.Count;
							foreach (GraphicsShape gs in arr_obj)
							{
								// All of the graphic shape objects have transparent or opaque
								// done at the object shape level, but otherwise we have no reason 
								// to believe there are other possibilities.
								// So just checking transparency
								if (gs.Transparent)
								{
									++_trans_num;
								}
								else
								{
									++_opaque_num;
								}
							}
						}

						// With no polygons or ellipses selected, the existing check marks are left
						// unchanged.
						if (_opaque_num > 0 || _trans_num > 0)
						{
							foreach (DrawMenuItem item in ((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items)
							{
								if (item.MenuName.Equals("Opaque"))
								{
									item.Checked = (_total == _opaque_num);
								}
								
								if (item.MenuName.Equals("Transparent"))
								{
									item.Checked = (_total == _trans_num);
								}
							}
						}
					}
					
					if (_tmp.Equals("Arrow Style") && showArrowSx)
					{
						if (((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items.Count == 0)
						{
							arrowStyleMenu = new ArrowStyleMenu();
							arrowStyleMenu.ItemClicked += 
								new ToolStripItemClickedEventHandler(arrowStyleMenu_ItemClicked);
							
							((ToolStripMenuItem)currentMenuItems[i]).DropDown = 
								arrowStyleMenu;
						}
						
						if (arrowStyleMenu != null)
						{
							arrowStyleMenu.setPreselectedChoice(Editor.preselected_arrow_direction,
							                                    Editor.preselected_arrow_style);
							arrowStyleMenu.EnableEquilibriumArrows(Editor.have_equilibrium_arrows);
							
							// When the scan found a failed arrow, the editor's have_failed_arrows
							// flag is cleared before it is used to enable the mark-reaction
							// option.
							if (failedArrow)
							{
								Editor.have_failed_arrows = false;
							}
							
							arrowStyleMenu.EnableMarkReaction(Editor.have_failed_arrows);
							arrowStyleMenu.setPreselectedChoiceFArrow(Editor.preselected_failed_arrow);
						}
					}
					
					if (_tmp.Equals("Smooth Line") && showSmoothLine 
					    && ((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items.Count == 2)
					{
						ArrayList arr_spline = 
							               (ArrayList) selectedObjectsHash[GraphicsSpline.OTYPE];
						ArrayList arr_poly = 
							               (ArrayList) selectedObjectsHash[GraphicsPolygon.OTYPE];
						
						// Same all-or-nothing tick rule as opacity, over the selected splines and
						// polygons combined by Poly_Smoothed.
						int _total = 0;
						int _original_sm_num = 0;
						int _original_usm_num = 0;
						
						if (arr_spline != null)
						{
							_total += arr_spline.Count;
							foreach (GraphicsSpline gs in arr_spline)
							{
								if (gs.Poly_Smoothed)
								{
									++_original_sm_num;
								}
								else
								{
									++_original_usm_num;
								}
							}
						}
						
						if (arr_poly != null)
						{
							_total += arr_poly.Count;
							foreach (GraphicsPolygon gp in arr_poly)
							{
								if (gp.Poly_Smoothed)
								{
									++_original_sm_num;
								}
								else
								{
									++_original_usm_num;
								}
							}
						}
						
						if (_original_sm_num > 0 || _original_usm_num > 0)
						{
							foreach (DrawMenuItem item in ((ToolStripMenuItem)currentMenuItems[i]).DropDown.Items)
							{
								if (item.MenuName.Equals("Smooth"))
								{
									item.Checked = (_total == _original_sm_num);
								}
								
								if (item.MenuName.Equals("Unsmooth"))
								{
									item.Checked = (_total == _original_usm_num);
								}
							}
						}
					}
				}
			}

			// A mouse-triggered popup opens at the event's coordinates. Any other trigger opens it
			// at (0, 0).
			if (ev is MouseEventArgs)
			{
				DisplayMenuItems(((MouseEventArgs)ev).X, ((MouseEventArgs)ev).Y, false);
			}
			else
			{
				DisplayMenuItems(0 ,0, false);
			}
		}
		
		protected void lineThicknessMenu_ItemClicked(Object sender, ToolStripItemClickedEventArgs e)
		{
			// Uses the selection remembered when the popup was built, not a fresh read.
			Editor.ApplyLineThickness(lineThicknessMenu, objects);
		}
		
		protected void lineStyleMenu_ItemClicked(Object sender, ToolStripItemClickedEventArgs e)
		{
			Editor.ApplyLineStyle(lineStyleMenu);
		}

		protected void fillStyleMenu_ItemClicked(Object sender, ToolStripItemClickedEventArgs e)
		{
			Editor.ApplyFillStyle(fillStyleMenu.MyFillStyleChoice);
		}
		
		protected void arrowStyleMenu_ItemClicked(Object sender, ToolStripItemClickedEventArgs e)
		{
			Editor.ApplyArrowStyle(arrowStyleMenu);
		}

		/// <summary>
		/// Dispatches by the clicked item's MenuName. The checks are separate ifs, so every
		/// matching branch runs, and the colour handling below runs for every DrawMenuItem click.
		/// </summary>
		public override void menuItem_click(Object sender, EventArgs e) 
        { 		
            // convert to chemistry arrow
			Console.WriteLine("menu-item clicked");
						
			if (sender is DrawMenuItem)
			{
				if ((sender as DrawMenuItem).MenuName.Equals(ConvertToChemistryArrow))
				{
					// Assumes the first selected object is a GraphicsLine. Its style, direction
					// and pen are copied onto a new ReactionArrow, and its first two coordinates
					// become the arrow's start and end.
					GraphicsLine _lin = Editor.Selection[0] as GraphicsLine;
					
					// The arrow is added and the line removed inside one undo block, so a single
					// undo reverts the whole conversion.
					Editor.BeginUndoBlock(ConvertToChemistryArrow);
						
					ReactionArrow _rxnArr = new ReactionArrow();
					Editor.SetGraphicObjectDefaults(_rxnArr);
					
					_rxnArr.ArrowStyle = _lin.ArrowStyle;
					_rxnArr.ArrowDir = _lin.ArrowDir; 
					_rxnArr.PenStyle = _lin.PenStyle;
					
					// Setting a reasonable arrow head size and a spacing between 
					// arrow head and shaft.
					_rxnArr.ArrowSize = 
						new ChemGraphicsObject.ArrowSizeStruct(5.0d, 10.0d);
					_rxnArr.ArrowShaftSpace = 
						new ChemGraphicsObject.SizeStruct(5.0d);
					
					Point3d[] tmp = _lin.Coords;
					_rxnArr.StartCoordinate = tmp[0];
					_rxnArr.EndCoordinate = tmp[1];
				
					Editor.Molecule.AddChild(_rxnArr);					
					_lin.RemoveAllChildren();
					_lin.RemoveFromParents();
					
					Editor.EndUndoBlock();
				}
				
				// Send To Back
				if ((sender as DrawMenuItem).MenuName.Equals("Send To Back"))
				{
					ZOrderAction ztbact = 
						Editor.GetAction(typeof(ZOrderAction), true) as ZOrderAction;
					ztbact.ActionPerformed(ZOrderAction.Mode.ToBack, null);
				}

				// Smooth Line				
				if ((sender as DrawMenuItem).MenuName.Equals("Smooth"))
				{
					// Smooth and Unsmooth both call the same SmoothAction and pass the clicked
					// item as sender; FillOpacityAction below works the same way for Opaque and
					// Transparent.
					SmoothAction smact = 
						Editor.GetAction(typeof(SmoothAction), true) as SmoothAction;
					smact.ActionPerformed(sender, null);
				}

				// Unsmooth Line				
				if ((sender as DrawMenuItem).MenuName.Equals("Unsmooth"))
				{
					SmoothAction smact = 
						Editor.GetAction(typeof(SmoothAction), true) as SmoothAction;
					smact.ActionPerformed(sender, null);
				}

				// Fill Styke Opque				
				if ((sender as DrawMenuItem).MenuName.Equals("Opaque"))
				{
					FillOpacityAction foact = 
						Editor.GetAction(typeof(FillOpacityAction), true) as FillOpacityAction;
					foact.ActionPerformed(sender, null);

				}
				
				// Fill Styke Transparent				
				if ((sender as DrawMenuItem).MenuName.Equals("Transparent"))
				{
					FillOpacityAction foact = 
						Editor.GetAction(typeof(FillOpacityAction), true) as FillOpacityAction;
					foact.ActionPerformed(sender, null);
				}

				// Bring To Front
				if ((sender as DrawMenuItem).MenuName.Equals("Bring To Front"))
				{
					ZOrderAction ztfact =
						Editor.GetAction(typeof(ZOrderAction), true) as ZOrderAction;
					ztfact.ActionPerformed(ZOrderAction.Mode.ToFront, null);
				}

                // Arrow Sizes
				if ((sender as DrawMenuItem).MenuName.Equals("Arrow Sizes"))
				{
					// Arrow settings open as a modal dialog, unlike the colour picker below.
					ArrowSettings dtmp = new ArrowSettings(Editor);
					dtmp.ShowDialog();
				}

				
				// Square and Curve are handled only when their owner item is the "Bracket Style"
				// DrawMenuItem, so same-named items elsewhere are ignored.
				if ((sender as DrawMenuItem).OwnerItem != null 
				    && (sender as DrawMenuItem).OwnerItem is DrawMenuItem 
				    && ((sender as DrawMenuItem).OwnerItem as DrawMenuItem).MenuName.Equals("Bracket Style"))
				{
					if ((sender as DrawMenuItem).MenuName.Equals("Square"))
					{
						Editor.ApplyGraphicsBracketStyle(GraphicsBracketRect.BracketStyle.Rect);
					}
					else if ((sender as DrawMenuItem).MenuName.Equals("Curve"))
					{
						Editor.ApplyGraphicsBracketStyle(GraphicsBracketRect.BracketStyle.Curve);
					}
				}

				// get title of DrawMenuItem
				string _str_cmd = ((DrawMenuItem)sender).MenuName;

				Color prefCol = Color.Empty;
				
				if (_str_cmd.Equals("Line Color"))
				{
					// lastToolbarCommand records which colour is being edited. GetSelectionColor
					// receives true only for "bgcolor", the fill colour.
					Editor.lastToolbarCommand = "fgcolor";
					prefCol = Editor.prefs.ForeColor;
				}
				else if (_str_cmd.Equals("Fill Color"))
				{
					Editor.lastToolbarCommand = "bgcolor";
					prefCol = Editor.prefs.BackColor;
				}
				
				if (_str_cmd.Equals("Line Color") || _str_cmd.Equals("Fill Color"))
				{
					MyColorPicker _col = new MyColorPicker(true, true, true, prefCol); 
					_col.MainWindow = Editor.GetTopForm();
					
					Color _selColor = 
						Editor.GetSelectionColor(Editor.lastToolbarCommand == "bgcolor");
				    _col.selectedColor = _selColor;
					
					// Picker state follows the selection's colour: Empty means no common colour
					// and selects nothing, alpha 0 selects the transparent button, and any other
					// colour selects that colour.
					if (_col.selectedColor == Color.Empty)
					{
						_col.whatIsSelected = MyColorPicker.WhatIsSelected.None;
					}
					else if (_selColor.A == 0)
					{
						// Selection is transparent. Turn transparent button on 
						// regardless of what was initially set
						_col.whatIsSelected = MyColorPicker.WhatIsSelected.Transparent;
					}
					else
					{
						_col.whatIsSelected = MyColorPicker.WhatIsSelected.Color;
					}

					_col.PopulateControl(Cursor.Position.X, Cursor.Position.Y);
					
					// The drawing panel must be a MoleculeRendererContainer here. Its grab focus
					// is locked before the picker is shown.
					MoleculeRendererContainer owner = Editor.DrawingPanel as 
						MoleculeRendererContainer;
					owner.LockGrabFocus();
					
					_col.ControlBox = true;					
					_col.FormBorderStyle = FormBorderStyle.FixedToolWindow;
					
					// The picker is modeless, so this method returns at once. The editor's
					// ColorPicker_Closing handler receives the outcome when the window closes.
					_col.Show();
					_col.Activate();
					
					_col.Closing += new CancelEventHandler(Editor.ColorPicker_Closing);
				}
			}
        } 
	}
}
