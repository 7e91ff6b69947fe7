using System;
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using Math = System.Math;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// <p>Allows instantiation of the <c>AllPurposeDrawingTool</c>.</p>
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class AllPurposeDrawingTool : EditorTool
	{
		#region Type Members

		/// <summary>
		/// <p>Holds an Instance of the Multi/Chain-Tool as specified by the user.</p>
		/// </summary>
		internal EditorTool multiBond_or_chainTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>ChainTool</c> used in this Tool.</p>
		/// </summary>
		internal ChainTool chainTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>MultiBondTool</c> used in this Tool.</p>
		/// </summary>
		internal MultiBondTool multiBondTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>KeyboardTool</c> used in this Tool.</p>
		/// </summary>
		private KeyboardTool keyboardTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>RingTool</c> used in this Tool.</p>
		/// </summary>
		private RingTool ringTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>BondOrderTool</c> used in this Tool.</p>
		/// </summary>
		private BondOrderTool bondOrderTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>TranslateObjectTool</c> used in this Tool.</p>
		/// </summary>
		private TranslateObjectTool translateTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>LassoTool</c> used in this Tool.</p>
		/// </summary>
		private LassoTool lassoTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>BondTool</c> used in this Tool.</p>
		/// </summary>
		private BondTool bondTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>CanvasAdapter</c> used actually used in this Tool.</p>
		/// </summary>
		private CanvasAdapter currentTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>EditorTool</c> last released in this Tool.</p>
		/// </summary>
		internal CanvasAdapter lastReleasedTool;

		/// <summary>
		/// <p>Holds an Instance of the <c>MousePressedEvent</c> when
		/// the mousebutton is pressed.</p>
		/// </summary>
		internal MouseEventArgs mousePressedEvent;

		/// <summary>
		/// <p>Defines Ctrl + Shift keys pressed during mousepressed.</p>
		/// </summary>
		internal bool ControlShiftDownDuringMousepressed;

		/// <summary>
		/// <p>Defines Shift key pressed during mousepressed.</p>
		/// </summary>
		internal bool ShiftDownDuringMousepressed;

		/// <summary>
		/// <p>Holds an Instance of the <c>CanvasObject</c> actually under the mouse.</p>
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private CanvasObject canvasObjectUnderMouseOnClick;

		/// <summary>
		/// <p>Holds an Instance of the <c>Canvas</c> actually under the mouse.</p>
		/// </summary>
		private Canvas canvasUnderMouse;

		/// <summary>
		/// <p>Defines a Variable which is true if we are dragging.</p>
		/// </summary>
		private bool isDragging;

		/// <summary>
		/// <p>Holds an Instance of the <c>ChemObject</c> actually picked as Fragment.</p>
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private ChemObject pickedFragment;

		/// <summary>
		/// <p>Defines a Variable to true when the Mouse moves for the first time.</p>
		/// </summary>
		private bool mouseMovedSinceClick = false;

		/// <summary>
		/// <p>Defines a Variable to true when First Mousemove is done for Use</p>
		/// </summary>
		private bool firstMouseMoveUsedSinceClick = false;

		/// <summary>
		/// <p>Defines a Variable to true when a popup menu was visible at the last click.</p>
		/// </summary>
		private bool popupMenuOnScreenAtLastClick;

		/// <summary>
		/// <p>Holds the X coordinate of the mouse on click.</p>
		/// </summary>
		private int clickX = 0;
		
		/// <summary>
		/// <p>Holds the Y coordinate of the mouse on click.</p>
		/// </summary>
		private int clickY = 0;
		
		/// <summary>
		/// <p>Defines the allowed move distance on mouse down.</p>
		/// </summary>
		private const int MAX_MOUSE_MOVE_DELTA = 0;
		
		/// <summary>
		/// <p>Defines the allowed move distance to show pop up menu.</p>
		/// </summary>
		private const int MAX_MOUSE_MOVE_DELTA_FOR_MENU = 10;
		
		/// <summary>
		/// <p>Defines if a mouse button is pressed on click.</p>
		/// </summary>
		private bool menuButtonDownOnClick;

		/// <summary>
		/// <p>Defines if Ring is clicked.</p>
		/// </summary>
		internal bool ringClicked;

		/// <summary>
		/// <p>Holds an array of tool types.</p>
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private NodeProperty[] toolObjectTypes;

		#endregion

		#region NodeType specific Members


		/// <value>
		/// <p>Returns the Type of Objects handled by this Tool implementation.</p>
		/// </value>
		public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
		{
			get { return toolObjectTypes; }
		}

		private static readonly CALSARIX.Draw.Nodes.NodeProperty[] defaultSelection =new CALSARIX.Draw.Nodes.NodeProperty[] {
														 										Sgroup.OTYPE,
																								Atom.OTYPE,
																								Bond.OTYPE,
																								ChemText.OTYPE,
																								ConfigLabel.OTYPE,
																								Fragment.OTYPE,
																								FragmentGroup.OTYPE,
																								Rgroup.OTYPE,
			                                                                                    ChemObject.OTYPE_STEXT
																							};
	private static readonly CALSARIX.Draw.Nodes.NodeProperty[] selectRgroups = new CALSARIX.Draw.Nodes.NodeProperty[] {
																										Rgroup.OTYPE
																									};

		#endregion

		private bool controlShiftPressed
		{
			get
			{
				// Exact Ctrl+Shift combination. The other two properties return false when it
				// holds, so the three are mutually exclusive.
				return (Control.ModifierKeys & (Keys.Shift | Keys.Control)) == (Keys.Shift | Keys.Control);
			}
		}

		private bool shiftPressed
		{
			get
			{
				bool b;
				b = (Control.ModifierKeys	& Keys.Shift) == Keys.Shift;
				if (b)
				{
					if(controlShiftPressed)
					{
						b = false;
					}
				}
				return b;
			}
		}	

		private bool controlPressed
		{
			get
			{
				bool b;
				b = (Control.ModifierKeys & Keys.Control) == Keys.Control;
				if (b)
				{
					if(controlShiftPressed)
					{
						b = false;
					}
				}
				return b;
			}
		}	

		/// <summary>
		/// <p>The <c>standard class constructrtor</c> used by the Renderer to
		/// instantiate the Tool see the <c>Rendering.Canvas</c> class for details.</p>
		/// </summary>
		/// <param name="editor">
		/// <p>An <c>GenericEditorModule</c> to built this Tool.</p>
		/// </param>
		/// <param name="w">
		/// <p>An <c>Widget</c> who called this Tool.</p>
		/// </param>
		public AllPurposeDrawingTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			toolObjectTypes = defaultSelection;
		}

		/*********************************************************
		 *         MOUSE EVENTS FOR SPECIFIC OBJECTS
		 *
		 * *******************************************************/ 

		/// <summary>
		/// <p>This method is called by <c>Canvas</c> when the Mousebutton is pressed
		/// on a certain Canvasobject. Here the current tool is handed over to the <c>Canvas</c>.</p>
		/// </summary>
		/// <param name="event">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-click.</p>
		/// </param>
		/// <param name="canvasObject">
		/// <p>A <c>Canvasobject</c> Instance which describes the
		/// associated mouse-clicked Object.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
		{
			// Shift keeps the current selection. Clicking an already selected object also keeps
			// it, so that object can be dragged as part of the group.
			if (!shiftPressed && !canvasObject.Selected)
			{
				Editor.UnselectAll();
			}

			// Ctrl at press time picks the chain tool, otherwise the multi-bond tool is used. The
			// choice is remade on every press.
			if (controlPressed)
			{
				multiBond_or_chainTool = chainTool;
			}
			else
				multiBond_or_chainTool = multiBondTool;

			Chemistry.Atom chemAtom = canvasObject.GetRenderedAtom();
			if (chemAtom != null)
			{
				System.Collections.ArrayList apGroup = chemAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				Sgroup sParent = chemAtom.GetSequenceParent();
				Sgroup sLeaveParent = chemAtom.GetLeavingSgroupParent();
				// Clicking an atom that is an attachment point of a leaving group inside a
				// sequence is swallowed. All picks are cleared, so no sub-tool starts and
				// DealWithSequenceAsPickedAtom has nothing to act on.
				if (apGroup != null && apGroup.Count > 0 && sParent != null && sLeaveParent != null)
				{
					pickedAtom = null;
					pickedBond = null;
					pickedFragment = null;
					pickedMolecule = null;
					return true;
				}
			}
			
			keyboardTool.MousePressed(e, canvasObject);
			
			if (canvasObject != null && canvasObject.RenderedObject != null)
			{
				if(canvasObject.RenderedObject is Fragment || canvasObject.RenderedObject is FragmentGroup)
				{
					// Only Ctrl+press on a Fragment or FragmentGroup starts a whole-fragment drag.
					// isDragging then routes every drag and release to translateTool until
					// release.
					if(controlPressed)
					{//start DragFragment only with CTRL held.
						if(translateTool == null)
						{
							translateTool = new TranslateObjectTool(Editor, null);
						}
						isDragging = true;
						pickedFragment = canvasObject.GetRenderedFragment();
						if(pickedFragment == null)
						{
							// A FragmentGroup has no rendered fragment of its own, so the group
							// itself becomes the dragged node.
							pickedFragment = (FragmentGroup)canvasObject.GetRenderedOfType(typeof(FragmentGroup));
						}
						// While dragging a fragment, only R-groups are treated as handled objects.
						// Both MouseReleased overloads restore defaultSelection.
						toolObjectTypes = selectRgroups;
						return translateTool.MousePressed(e, canvasObject);
					}

					// A plain press on a fragment is treated like a press on empty canvas, so the
					// drag that follows draws bonds or chains from that point.
					return MousePressed (e, canvasObject.TheCanvas);
				}
			}
			if (!isDragging)
			{
				bool ret;
				ret = base.MousePressed(e, canvasObject);
				popupMenuOnScreenAtLastClick = false;
				// The popup state of the previous gesture's tool is sampled before currentTool is
				// cleared. The release handlers use it so that a click which only dismisses a menu
				// draws nothing.
				if (lastReleasedTool != null && lastReleasedTool is IGetPopupVisible)
				{
					if(((IGetPopupVisible)lastReleasedTool).PopupVisible)
					{
						popupMenuOnScreenAtLastClick = true;
					}
				}
				currentTool = null;
				mousePressedEvent = e;
				ControlShiftDownDuringMousepressed = controlShiftPressed;
				ShiftDownDuringMousepressed = shiftPressed;
				canvasUnderMouse = null;
				canvasObjectUnderMouseOnClick = canvasObject;
				ringClicked = false;
				if(canvasObjectUnderMouseOnClick.GetRenderedOfType(typeof(Ring)) != null)
				{
					ringClicked = true;
				}
				mouseMovedSinceClick = false;
				firstMouseMoveUsedSinceClick = false;
				clickX = e.X;
				clickY = e.Y;
				// A right press marks the mouse as already moved. The release then never treats it
				// as a plain click that draws a bond.
				if ( e.Button == MouseButtons.Right )
				{
					menuButtonDownOnClick = true;
					mouseMovedSinceClick = true;
					return ret;
				}
				else
				{
					menuButtonDownOnClick = false;
				}

				return ret;
			}

			return false;
		}

		/// <summary>
		/// <p>This method is called by <c>Canvas</c> when the Mousebutton is pressed
		/// on a certain Canvas. Here the current tool is handed over to the <c>Canvas</c>.</p>
		/// </summary>
		/// <param name="event">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-click.</p>
		/// </param>
		/// <param name="canvas">
		/// <p>A <c>Canvasobject</c> Instance which describes the
		/// associated mouse-clicked <c>Canvas</c>.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool MousePressed(MouseEventArgs e, Canvas canvas)
		{
			// A left or middle click on empty canvas clears the selection unless Shift is held.
			// The flag records that a selection existed before clearing.
			if (e.Button != MouseButtons.Right && !shiftPressed == true)
			{
				if (Editor.Selection.Count > 0)
				{
					Editor.AllPurposeDrawingToolSelctionFlag = true;
				}
				Editor.UnselectAll();
			}
			
			if (controlPressed)
			{
				multiBond_or_chainTool = chainTool;
			}
			else
				multiBond_or_chainTool = multiBondTool;
			
			keyboardTool.MousePressed(e, canvas);
			popupMenuOnScreenAtLastClick = false;
					if (lastReleasedTool != null && lastReleasedTool is IGetPopupVisible)
					{
						if(((IGetPopupVisible)lastReleasedTool).PopupVisible)
						{
							popupMenuOnScreenAtLastClick = true;
						}
					}
			currentTool = null;
			mousePressedEvent = e;
			ControlShiftDownDuringMousepressed = controlShiftPressed; 
			ShiftDownDuringMousepressed = shiftPressed;
			// Exactly one of canvasUnderMouse and canvasObjectUnderMouseOnClick is set per press.
			// The first drag uses this to choose between empty-space and object tools.
			canvasUnderMouse = canvas;
			canvasObjectUnderMouseOnClick = null;
			mouseMovedSinceClick = false;
			firstMouseMoveUsedSinceClick = false;
			ringClicked = false;
			clickX = e.X;
			clickY = e.Y;

			if ( e.Button == MouseButtons.Right )
			{
				menuButtonDownOnClick = true;
				mouseMovedSinceClick = true;
			}
			else
			{
				menuButtonDownOnClick = false;
			}

			return false;
		}

		/// <summary>
		/// <p>This method is called by <c>Canvas</c> while the Mouse is dragged
		/// over a certain CanvasObject. Here the current tool is handed over to the <c>Canvas</c>.</p>
		/// </summary>
		/// <param name="event">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-drag.</p>
		/// </param>
		/// <param name="canvasObject">
		/// <p>A <c>Canvasobject</c> Instance which describes the
		/// associated draged-over Object.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
		{
			// Dragging on any attachment-point atom is ignored, matching the guards in
			// MousePressed and MouseReleased.
			Chemistry.Atom chemAtom = canvasObject.GetRenderedAtom();
			if (chemAtom != null)
			{
				System.Collections.ArrayList apGroup = chemAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				if (apGroup != null && apGroup.Count > 0)
				{
					return false;
				}
			}
			if( canvasObject.RenderedObject != null)
			{
				if(canvasObject.RenderedObject is Fragment || canvasObject.RenderedObject is FragmentGroup)
				{
					if(isDragging)
					{
						return translateTool.MouseDragged(e, canvasObject);
					}
				}
			}
			// A right-button drag that started with a right press only records movement. No
			// sub-tool is started, so the menu decision stays with the release.
			if ( menuButtonDownOnClick && e.Button == MouseButtons.Right)
			{
				mouseMovedSinceClick = true;
				return false;
			}
			menuButtonDownOnClick = false;
			if (! mouseMovedSinceClick)
			{
				// With a delta of 0, any drag event whose x or y has not decreased counts as
				// movement.
				if(e.X - clickX >= MAX_MOUSE_MOVE_DELTA ||
					e.Y - clickY >= MAX_MOUSE_MOVE_DELTA)
				{
					mouseMovedSinceClick = true;
				}
			}
			return MouseDragged(e, canvasObject.TheCanvas);
		}
		/// <summary>
		/// <p>This method is called by <c>Canvas</c> while Mouse is dragged
		/// over a certain Canvas. Here the current tool is handed over to the <c>Canvas</c>.</p>
		/// </summary>
		/// <param name="event">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-drag.</p>
		/// </param>
		/// <param name="canvas">
		/// <p>A <c>Canvasobject</c> Instance which describes the
		/// associated drag-over <c>Canvas</c>.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
		{
			// A fragment drag is sent to the fragment's own canvas object, whatever the pointer is
			// over now.
			if (isDragging && pickedFragment != null)
			{
				return translateTool.MouseDragged(e, Editor.Renderer.GetFirstCanvasObjectForNode(pickedFragment));
			}
			if (! isDragging)
			{
				if ( menuButtonDownOnClick && e.Button == MouseButtons.Right)
				{
					mouseMovedSinceClick = true;
					return false;
				}
				menuButtonDownOnClick = false;
				if (! mouseMovedSinceClick)
				{
					if(e.X - clickX >= MAX_MOUSE_MOVE_DELTA ||
						e.Y - clickY >= MAX_MOUSE_MOVE_DELTA)
					{
						mouseMovedSinceClick = true;
					}
				}
				// The sub-tool is chosen once per gesture, on the first drag event. Later drag
				// events go straight to currentTool.
				if (! firstMouseMoveUsedSinceClick)
				{
					firstMouseMoveUsedSinceClick = true;
					mouseMovedSinceClick = true;
					if (canvasObjectUnderMouseOnClick != null)//single click. decide which tool to deligate to based
					{
						//on state of click and whether there's an object to decide which tool to use
						if (canvasObjectUnderMouseOnClick.GetRenderedAtom() != null || 
							ringClicked == true)
						{
							if(ControlShiftDownDuringMousepressed)
							{
								currentTool = bondTool;
							}
							else
							{
								currentTool = multiBond_or_chainTool;
							}
						}
						else if (canvasObjectUnderMouseOnClick.GetRenderedBond() != null)
						{
							// Dragging from a bond hands off to the ring tool.
							currentTool = ringTool;
						}
						else if(canvasObjectUnderMouseOnClick.GetRenderedSgroup() != null &&
							canvasObjectUnderMouseOnClick.GetRenderedSgroup().IsSingleAbbreviation() == true)
						{
							if(ControlShiftDownDuringMousepressed)
							{
								currentTool = bondTool;
							}
							else
							{
								currentTool = multiBond_or_chainTool;
							}
						}
						else 
						{
							// Any other object is moved.
							currentTool = translateTool;
						}
					} 
					else if (canvasUnderMouse != null)//dragging free space
					{
						if(ControlShiftDownDuringMousepressed)
						{
							currentTool = bondTool;
						}
						else
						{
							currentTool = multiBond_or_chainTool;
						}
					}
					if (currentTool != null)
					{
						//call mouse pressed with deligate so it can get its
						//own feedback started properly
						if (canvasObjectUnderMouseOnClick != null && 
							canvasObjectUnderMouseOnClick.RenderedObject != null)
						{
							currentTool.MousePressed(mousePressedEvent, canvasObjectUnderMouseOnClick);
						}
						else if (canvasUnderMouse != null)
						{
							currentTool.MousePressed(mousePressedEvent, canvasUnderMouse);
						}
					}
				}
				if(currentTool != null)
				{
					mouseMovedSinceClick = true;
					return currentTool.MouseDragged(e, canvas);
				}
			}
			return false;
		}
		/// <summary>
		/// <p>This method is called by <c>Canvas</c> while the Mouse is Released
		/// over a certain CanvasObject. Here the current tool is handed over to the <c>Canvas</c>.</p>
		/// </summary>
		/// <param name="event">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-release.</p>
		/// </param>
		/// <param name="canvasObject">
		/// <p>A <c>Canvasobject</c> Instance which describes the
		/// associated released-over Object.</p>
		/// </param>
		/// <returns>true if a modification hast to be performed in Document.</returns>
		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
		{
			Chemistry.Atom chemAtom = canvasObject.GetRenderedAtom();

			if (chemAtom != null)
			{
				System.Collections.ArrayList apGroup = chemAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
				if(apGroup != null && apGroup.Count > 0)
				{
					return false;
				}
			}

			bool ret;
			ret = base.MouseReleased(e, canvasObject);
			Highlighting = true;
			toolObjectTypes = defaultSelection;
			// Ends a Ctrl fragment drag. The flags are cleared before translateTool gets the
			// release, so a later gesture starts clean even if that call throws.
			if(isDragging && pickedFragment != null)
			{
				isDragging = false;
				pickedFragment = null;
				Canvas canvas = canvasObject.TheCanvas;
				Editor.EditorCursor = Cursors.Default;
				return translateTool.MouseReleased(e, canvasObject);
			}
			// A plain release over an unhighlighted, unselected fragment atom without Ctrl is
			// handled as a canvas release. The fragment stays whole instead of the atom being
			// picked.
			if(canvasObject.GetRenderedFragment() != null || canvasObject.GetRenderedOfType(typeof(FragmentGroup)) != null)
			{
				//don't deselect a selected fragment - bypass individual atoms to give
				//user chance to drag single atoms around within the fragment.
				if(canvasObject.Highlighted == false && 
					canvasObject.Selected == false &&
					(Control.ModifierKeys & Keys.Control) == 0
					)
				{
					return MouseReleased (e, canvasObject.TheCanvas);
				}
			}
			// The context menu is abandoned when the pointer moved 10 or more pixels right or down
			// from the press. A shorter move over another object retargets the release to the
			// pressed object.
			if ( menuButtonDownOnClick && e.Button == MouseButtons.Right)
			{
				if(canvasObject != canvasObjectUnderMouseOnClick)
				{
					if(e.X - clickX >= MAX_MOUSE_MOVE_DELTA_FOR_MENU ||
						e.Y - clickY >= MAX_MOUSE_MOVE_DELTA_FOR_MENU)
					{
						return ret;
					}
					canvasObject = canvasObjectUnderMouseOnClick;
				}
			} 
			else if (! firstMouseMoveUsedSinceClick)
			{
				firstMouseMoveUsedSinceClick = true;
				if (canvasObjectUnderMouseOnClick != null)//single click. decide which tool to deligate to based
				{
					//on state of click and whether there's an object to decide which tool to use
					if (canvasObjectUnderMouseOnClick.GetRenderedAtom() != null)
					{
						currentTool = lassoTool;
					}
					else if (canvasObjectUnderMouseOnClick.GetRenderedBond() != null)
					{
						if (ShiftDownDuringMousepressed)
						{
							currentTool = lassoTool;
						}
						else
						{
							currentTool = bondOrderTool;
						}
					}
                    else if( (canvasObjectUnderMouseOnClick.RenderedObject != null) && (canvasObjectUnderMouseOnClick.RenderedObject is ChemObject) )
                    {
                        currentTool = lassoTool;
                    }						
					if (currentTool != null)
					{
						//call mouse deligate tool with canvasObject?
						if (currentTool.MousePressed(mousePressedEvent, canvasObjectUnderMouseOnClick))
						{
							canvasObject.TheCanvas.UpdateContents();
						}
						
						//in other cases deligate tool with canvasObject?
						if (currentTool.MouseReleased(e, canvasObject))
						{
							ret = true;
						}
					}
				}
				else
				{
					if(canvasObject.GetRenderedFragment() != null)
					{
						currentTool = lassoTool;
					}
					if (currentTool != null)
					{
						//call mouse deligate tool with canvasObject?
						if (currentTool.MousePressed(mousePressedEvent, canvasObject))
						{
							canvasObject.TheCanvas.UpdateContents();
						}
						
						//in other cases deligate tool with canvasObject?
						if (currentTool.MouseReleased(e, canvasObject))
						{
							ret = true;
						}
					}
				}

			} 
			else if (currentTool != null) 
			{
				// After a drag, the sub-tool chosen on the first drag event finishes the gesture.
				ret = currentTool.MouseReleased(e, canvasObject) || ret;
			}

			DealWithSequenceAsPickedAtom();

			// Remembered so the next press can see whether this tool left a popup on screen.
			lastReleasedTool = currentTool;

			return ret;
		}

		/// <summary>
		/// <p>Moves the attachment of an abbreviation group to the other end of the bond
		/// when its attachment point atom has been picked.</p>
		/// </summary>
		protected void DealWithSequenceAsPickedAtom()
		{
			//if we are picking an attachment point atom in an sgroup/monomer, we should
			//change the sgroups attachment to the other end of the bond, and also
			//change the atom that the attachment point Sgroup belonging to the atom.

			if(pickedAtom != null)
			{
				Sgroup s = pickedAtom.GetAbbrevSgroupParent();
				if(s != null) 
				{
					// Only free attachment points count. The move happens only when the picked
					// atom is the attachment atom of one of them.
					ArrayList aps = s.GetFreeAttachmentGroups();
					bool found = false;
					if (aps != null && aps.Count > 0)
					{
						foreach (object ap in aps)
						{
							if (((AttachmentPointSgroup)ap).AttachmentAtom == pickedAtom)
							{
								found = true;
								break;
							}
						}
					}
					if(found)
					{
						ArrayList bonds = pickedAtom.GetParentsOfType(Bond.OTYPE);
						Bond attachmentBond = null;
						Atom otherAtom = null;
						foreach (Bond b in bonds)
						{
							// Only two-atom bonds are considered. The first bond leading out of
							// the group to an atom that is not already a leaving atom of a free
							// point becomes the new attachment bond.
							if (b.AtomCount == 2)
							{
								otherAtom = b.GetOtherAtom(pickedAtom);
								if(!(s.HasChild(otherAtom)))
								{
									//if otheratom has AP attachment point anyway, don't use it.
									bool atomHasAttachment = false;
									foreach (object ap in aps)
									{
										if(((AttachmentPointSgroup)ap).LeavingAtom == otherAtom)
										{
											atomHasAttachment = true;
											break;
										}
									}
									if(atomHasAttachment)
									{
										otherAtom = null;
									}
								}
								else
								{
									otherAtom = null;
								}
								if(otherAtom != null)
								{
									attachmentBond = b;
									break;
								}
							}
						}
						if (attachmentBond != null)
						{
							if(s != null)
							{
								s.UpdateAttachmentInfoFrom(pickedAtom, attachmentBond, true);
							}
							if(otherAtom != null)
							{
								// When the atom on the other end belongs to another abbreviation
								// group, that group is re-anchored on the same bond so both sides
								// agree.
								Sgroup other = otherAtom.GetAbbrevSgroupParent();
								if(other != null)
								{
									other.UpdateAttachmentInfoFrom(otherAtom, attachmentBond, true);
								}
							}

						}
					}
				}
			}
		}

		/// <summary>
		/// <p>This method is called by <c>Canvas</c> while the Mouse is Released
		/// over a certain Canvas. Here the current tool is handed over to the <c>Canvas</c>.</p>
		/// </summary>
		/// <param name="event">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-release.</p>
		/// </param>
		/// <param name="canvas">
		/// <p>A <c>Canvasobject</c> Instance which describes the
		/// associated released-over <c>Canvas</c>.</p>
		/// </param>
		/// <returns>true if a modification hast to be performed in Document.</returns>
		public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
		{
			bool ret = base.MouseReleased(e, canvas);
			Highlighting = true;
			toolObjectTypes = defaultSelection;
			if(isDragging && pickedFragment != null)
			{
				bool b = translateTool.MouseReleased(e, Editor.Renderer.GetFirstCanvasObjectForNode(pickedFragment));
				isDragging = false;
				pickedFragment = null;
				return b;
			}
			if ( menuButtonDownOnClick && e.Button == MouseButtons.Right)
			{
				if(canvasObjectUnderMouseOnClick != null)
				{
					if(e.X - clickX >= MAX_MOUSE_MOVE_DELTA_FOR_MENU ||
						e.Y - clickY >= MAX_MOUSE_MOVE_DELTA_FOR_MENU)
					{
						return ret;
					}
				}
				else
				{
					// A right release on empty canvas sets stopMultiLoop, a member of the base
					// class.
					stopMultiLoop = true;
				}
			}

			// A click with no movement on empty canvas draws with the chain or multi-bond tool at
			// the press point. This is skipped when the click only closed a popup.
			if (! mouseMovedSinceClick && !menuButtonDownOnClick)
			{
				if (!popupMenuOnScreenAtLastClick
					&& multiBond_or_chainTool.MousePressed(mousePressedEvent, canvas))//is drawing or bonding performed on atom
				{
					multiBond_or_chainTool.MouseReleased(e, canvas);
					ret = true;
				}
			} 
			else if(!popupMenuOnScreenAtLastClick && currentTool != null) 
			{
				ret = currentTool.MouseReleased(e, canvas) || ret;
			}


			DealWithSequenceAsPickedAtom();
			lastReleasedTool = currentTool;			
			return ret;
		}

		/*********************************************************
		 *          KEYBOARD EVENTS
		 *
		 * *******************************************************/ 

		/// <summary>
		/// <p>This method is called by <c>Canvas</c>when the Key was pressed.</p>
		/// </summary>
		/// <param name="ev">
		/// <p>A <c>KeyEvent</c> Instance which describes the
		/// associated keystroke.</p>
		/// </param>
		/// <param name="canvas">
		/// <p>A <c>CanvasObject</c> Instance which describes the
		/// <c>CanvasObject</c> which received the keystroke.</p>
		/// </param>
		/// <returns>true if a modification hast to be performed in Document.</returns>
		public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
		{
			Canvas c = canvasObj.TheCanvas;
			if(c != null)
			{
				return KeyDown(ev, c);
			}
			return base.KeyDown(ev, canvasObj);
		}
		
		/// <summary>
		/// <p>This method is called by <c>Canvas</c>when the Key was pressed.</p>
		/// </summary>
		/// <param name="ev">
		/// <p>A <c>KeyEvent</c> Instance which describes the
		/// associated keystroke.</p>
		/// </param>
		/// <param name="canvas">
		/// <p>A <c>Canvas</c> Instance which describes the
		/// <c>Canvas</c> which received the keystroke.</p>
		/// </param>
		/// <returns>true if a modification hast to be performed in Document.</returns>
		public override bool KeyDown(KeyEventArgs e, Canvas canvas)
		{
			if (e.KeyCode == Keys.V)
			{
				if (this.Editor != null)
				{
					// The begin and end calls are paired on every path through this branch, so the
					// rotation undoes as one step.
					this.Editor.BeginUndoBlock("Rotate bond to be vertical");
				}
				System.Collections.ArrayList selectObjects = this.Editor.Selection;
				if (selectObjects != null && selectObjects.Count > 0)
				{
					ArrayList bondObjects = (System.Collections.ArrayList)this.Editor.GetSelectedObjectsHash()[Bond.OTYPE];
					ArrayList atomObjects = (System.Collections.ArrayList)this.Editor.GetSelectedObjectsHash()[Atom.OTYPE];
					// Rotation runs only when exactly one bond and no atoms are selected.
					// Selecting the endpoint atoms too turns the key into a no-op.
					if (bondObjects != null && bondObjects.Count == 1)
					{
						if (atomObjects == null || atomObjects.Count <= 0)
						{
							Nodes.Node n = (Nodes.Node)bondObjects[0];
							if (n is Bond)
							{
								Bond b = (Bond)n;
								Atom endPoint1 = b.GetAtom(0);
								Atom endPoint2 = b.GetAtom(1);
								double centerX = (endPoint1.Xyz.x + endPoint2.Xyz.x)/2;
								double centerY = (endPoint1.Xyz.y + endPoint2.Xyz.y)/2;
								Atom rotateToAtom;
								// The endpoint with the larger (or equal) y is the one swung onto
								// the vertical, so the bond turns by the smaller angle.
								if (endPoint1.Xyz.y >= centerY)
								{
									rotateToAtom = endPoint1;
								}
								else 
								{
									rotateToAtom = endPoint2;
								}
								double length = Math.Sqrt(Math.Pow((rotateToAtom.Xyz.x-centerX), 2) + Math.Pow((rotateToAtom.Xyz.y-centerY), 2));
								// Target for the chosen endpoint: the same distance from the
								// midpoint, straight up along y. For a bond of length 2 centred at
								// (0,0), the target is (0,1).
								Utils.Point3d center = new Utils.Point3d(centerX, centerY + length);
								Utils.Point3d centerRotate = new Utils.Point3d(centerX, centerY);
								Utils.Point3d upper = new Utils.Point3d(centerRotate.x, centerRotate.y, -1.0);
								Utils.Point3d lower = new Utils.Point3d(rotateToAtom.Xyz.x, rotateToAtom.Xyz.y);
								// Angle is measured at the bond midpoint between the endpoint now
								// and its target straight above the midpoint. The -1 z of the
								// third point gives the rotation its direction. The result is in
								// degrees, because line 966 converts it to radians.
								double radian = centerRotate.Angle(lower, center, upper);
								Fragment f = (Fragment) b.GetParent(Fragment.OTYPE);
								if (f != null)
								{
									// The whole Fragment is rotated about the bond midpoint, so
									// every atom attached to the bond moves with it. A bond
									// outside a Fragment is left unrotated.
									f.Rotate(centerRotate, -radian* Math.PI / 180);
								}
								canvas.UpdateContents();
								canvas.ParentComponent.Invalidate();
							}
						}
					}
				}
				if (this.Editor != null)
				{
					this.Editor.EndUndoBlock();

				}
			}
			else if (e.KeyCode == Keys.H)
			{
				if (this.Editor != null)
				{
					this.Editor.BeginUndoBlock("Rotate bond to be horizontal");
				}
				System.Collections.ArrayList selectObjects = this.Editor.Selection;
				if (selectObjects != null && selectObjects.Count > 0)
				{
					ArrayList bondObjects = (System.Collections.ArrayList)this.Editor.GetSelectedObjectsHash()[Bond.OTYPE];
					ArrayList atomObjects = (System.Collections.ArrayList)this.Editor.GetSelectedObjectsHash()[Atom.OTYPE];
					if (bondObjects != null && bondObjects.Count == 1)
					{
						if (atomObjects == null || atomObjects.Count <= 0)
						{
							Nodes.Node n = (Nodes.Node)bondObjects[0];
							if (n is Bond)
							{
								Bond b = (Bond)n;
								Atom endPoint1 = b.GetAtom(0);
								Atom endPoint2 = b.GetAtom(1);
								double centerX = (endPoint1.Xyz.x + endPoint2.Xyz.x)/2;
								double centerY = (endPoint1.Xyz.y + endPoint2.Xyz.y)/2;
								Atom rotateToAtom;
								// The endpoint with the smaller (or equal) x is swung to the left
								// of the midpoint, so the bond lies horizontal with the same
								// length.
								if (endPoint1.Xyz.x <= centerX)
								{
									rotateToAtom = endPoint1;
								}
								else
								{
									rotateToAtom = endPoint2;
								}
								double length = Math.Sqrt(Math.Pow((rotateToAtom.Xyz.x-centerX), 2) + Math.Pow((rotateToAtom.Xyz.y-centerY), 2));
								// Target point: the same distance as the endpoint, to the left of
								// the midpoint along x. For a bond of length 2 centred at (0,0),
								// the target is (-1,0).
								Utils.Point3d center = new Utils.Point3d(centerX- length, centerY);
								Utils.Point3d centerRotate = new Utils.Point3d(centerX, centerY);
								Utils.Point3d upper = new Utils.Point3d(centerRotate.x, centerRotate.y, -1.0);
								Utils.Point3d lower = new Utils.Point3d(rotateToAtom.Xyz.x, rotateToAtom.Xyz.y);
								double radian = centerRotate.Angle(lower, center, upper);
								Fragment f = (Fragment) b.GetParent(Fragment.OTYPE);
								if (f != null)
								{
									f.Rotate(centerRotate, -radian* Math.PI / 180);
								}
								canvas.UpdateContents();
								canvas.ParentComponent.Invalidate();
							}
						}
					}
				}
				if (this.Editor != null)
				{
					this.Editor.EndUndoBlock();

				}
			}
			// Arrow-key moves are tried first. The base handler only sees the key when
			// MoveWithArrowKey did not consume it. This includes V and H after a rotation.
			return Editor.MoveWithArrowKey(e, canvas) || (base.KeyDown(e,canvas));
		}
		/// <summary>
		/// <p>this handles special keystrokes</p>
		/// </summary>
		public override bool KeyPressed(KeyPressEventArgs ev, Canvas canvas)
		{
			return keyboardTool.KeyPressed(ev, canvas);
		}

		public override bool KeyPressed(KeyPressEventArgs ev, CanvasObject canvasObject)
		{
			return keyboardTool.KeyPressed(ev, canvasObject);
		}

		/*********************************************************
		 *              Object ENTER/EXIT EVENTS
		 *
		 * *******************************************************/ 

		/// <summary>
		/// <p>Called by Canvas when a object is entered.</p>
		/// </summary>
		/// <param name="e">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-click.</p>
		/// </param>
		/// <param name="o">
		/// <p>The <c>Canvas ChemObject</c>.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			keyboardTool.ObjectEntered(e, canvasObject);
			if(canvasObject != null && isDragging == false)
			{
				return HighlightFragmentOnObjectEntered(e, canvasObject);
			}

			return base.ObjectEntered (e, canvasObject);
		}

		/// <summary>
		/// <p>Called by Canvas when a object is exited.</p>
		/// </summary>
		/// <param name="e">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-click.</p>
		/// </param>
		/// <param name="o">
		/// <p>The <c>Canvas ChemObject</c>.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool ObjectExited(MouseEventArgs e, CanvasObject canvasObject)
		{
			bool keyboardHandled = keyboardTool.ObjectExited(e, canvasObject);
			bool baseHandled = base.ObjectExited(e, canvasObject);
			return keyboardHandled || baseHandled;
		}

		/*********************************************************
		 *              Motion EVENTS
		 *
		 * *******************************************************/ 

		/// <summary>
		/// <p>Called by Canvas when the mouse moved.</p>
		/// </summary>
		/// <param name="e">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-click.</p>
		/// </param>
		/// <param name="o">
		/// <p>The <c>Canvas ChemObject</c>.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool MouseMoved(MouseEventArgs e, Canvas canvas)
		{
			keyboardTool.MouseMoved(e, canvas);
			return base.MouseMoved (e, canvas);
		}

		/// <summary>
		/// <p>Called by Canvas when the mouse moved.</p>
		/// </summary>
		/// <param name="e">
		/// <p>A <c>MouseEvent</c> Instance which describes the
		/// associated mouse-click.</p>
		/// </param>
		/// <param name="o">
		/// <p>The <c>Canvas ChemObject</c>.</p>
		/// </param>
		/// <returns>the boolean return Value of the Called Tool.</returns>
		public override bool MouseMoved(MouseEventArgs e, CanvasObject canvasObject)
		{
			keyboardTool.MouseMoved(e, canvasObject);
			return base.MouseMoved (e, canvasObject);
		}

		/*********************************************************
		 *
		 *          Internal Member methods
		 *
		 * *******************************************************/ 

		/// <summary>
		/// <p>Plugin all Tools used in this Tool implemenation.</p>
		/// </summary>
		/// <returns>true if a modification hast to be performed in Document.</returns>
		public override bool Init()
		{
			// Sub-tools are created only once. lassoTool acts as the marker, so Init can be called
			// again without replacing tool state.
			if (lassoTool == null) 
			{
				chainTool = new ChainTool(Editor, null);
				multiBondTool = new MultiBondTool(Editor, null);
				// This default is overwritten by every press, according to Ctrl.
				multiBond_or_chainTool = chainTool;
				keyboardTool = new KeyboardTool(Editor, null);
				ringTool = new RingTool(Editor, null);
				bondOrderTool = new BondOrderTool(Editor, null);
				translateTool = new TranslateObjectTool(Editor, null);
				lassoTool = new LassoTool(Editor, null);
				bondTool = new BondTool(Editor, null);
				
			}
			bool ret = base.Init();
			if (ret)
			{
				Editor.UnselectAll();
			}
			// Set after base.Init. Later tool inits then keep the selection.
			Editor.DontUnselectDuringToolInit = true;

			return ret;
		}

		/// <summary>
		/// <p>Cleanup all Tools used in this Tool implemenation.</p>
		/// </summary>
		public override void CleanUp() 
		{
			keyboardTool.CleanUp();
		}
	}
}
