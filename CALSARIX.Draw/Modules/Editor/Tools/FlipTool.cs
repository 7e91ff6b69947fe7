/*
 * Mirrors parts of a chemical drawing as the user drags with the left mouse button, and hands
 * right-button events to a RotateTool that is fetched from the editor on first use. A left press
 * records the pointer position and the node under it, then marks a flip center on the canvas. Each
 * drag event checks which side of a boundary the pointer is on. It flips the pressed atom's
 * fragment, one side of the pressed bond or the pressed fragments, and flips again when the
 * pointer comes back. The hFlipped, vFlipped and isFlipped flags hold that state, and release
 * resets them for the next drag. Flips move coordinates across a line or a center, swap UP and
 * DOWN bond stereo and run inside an editor undo block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;


namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Obviate FlipTool is replaced by FlipLmdTool
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FlipTool : RotateFlipTool
	{ 
		/// <summary>
		/// Cursor used while this tool works: set on the editor by Init and by a press on an
		/// object, and set on the canvas after every mouse release.
		/// </summary>
		internal Cursor flipCursor;
		
		/// <summary>
		/// Node types reported through HandledObjectTypes: atoms, bonds and fragments.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.NoChange)]
		protected CALSARIX.Draw.Nodes.NodeProperty[] toolObjectTypes = { CALSARIX.Draw.Chemistry.Atom.OTYPE, CALSARIX.Draw.Chemistry.Bond.OTYPE, CALSARIX.Draw.Chemistry.Fragment.OTYPE };

        private const double NA = 0.0d;

        /// <summary>
        /// Node under the pointer at the last left press on an object. A press on empty canvas sets
        /// it to null, so later drags change nothing. Its runtime type (Atom, Bond or Fragment)
        /// picks the flip behaviour during drags.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        private Node objectPressed;
		/// <summary>
		/// Screen coordinates of the last press. The fragment drag converts them to object space to
		/// find which side of the center the drag began on.
		/// </summary>
		private int xpressed = 0;
		private int ypressed = 0;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private System.Collections.ArrayList selectedFrags = null;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private System.Collections.ArrayList lastSelection = null;
		/// <summary>
		/// True while the bond drag has one side of the bond mirrored; flipBond mirrors that side
		/// again to restore it when the pointer returns to the band around the bond's midpoint.
		/// </summary>
		private bool isFlipped;
		/// <summary>
		/// Whether the horizontal or vertical mirror is currently applied in this drag; each flag
		/// changes only when the pointer crosses its boundary, so crossing back flips again and
		/// restores the drawing.
		/// </summary>
		private bool hFlipped, vFlipped;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private CALSARIX.Draw.Chemistry.Atom flippedBondAtom;
		/// <summary>
		/// Boundaries in object coordinates for the current drag. A value of 0.0 means not computed
		/// yet, so the first drag event fills them and release sets them back to 0.0.
		/// </summary>
		private double imaginaryBoundaryX, imaginaryBoundaryY;
		[CleanupHint(CleanupHint.Hint.NoChange)]
		private ChemObject flipCenterPoint;
		/// <summary>
		/// Bounding-box center of the pressed fragment, cached for the drag so the center stays put
		/// while the fragment moves; null until first needed and cleared on release.
		/// </summary>
		private Point3d fragXyz;
        private RotateTool rotTool;
        /// <summary>
        /// Fetched from the editor on first use and cached; Init, CleanUp and every right-button
        /// event use it.
        /// </summary>
        private RotateTool rotateTool
        {
            get
            {
                if (rotTool == null)
                {
                    rotTool = Editor.GetTool(typeof(RotateTool), true) as RotateTool; 
                }
                return rotTool;
            }
        }

        /// <summary> Construct a Flip tool </summary>
        public FlipTool(GenericEditorModule editor, Widget w) : base(editor, w)
		{
			
			this.lastSelection = new System.Collections.ArrayList();
			imaginaryBoundaryX = 0.0;
			imaginaryBoundaryY = 0.0;
			// The center holder is only given coordinates by setFlipCenterPoint; this class adds
			// no rendering of it to the molecule.
			flipCenterPoint = new ChemObject(ChemObject.OTYPE_STEXT);
		}

		public override bool KeyDown(KeyEventArgs ev, Canvas canvas)
		{
			// Arrow keys move the selection through the editor; the base class gets the key only
			// when the editor does not handle it.
			return Editor.MoveWithArrowKey(ev, canvas) || base.KeyDown(ev, canvas);
		}

		public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObj)
		{
			// Events on an object that belongs to a canvas go to the canvas overload.
			Canvas canvas = canvasObj.TheCanvas;
			if (canvas != null)
				return KeyDown(ev, canvas);
			else
				return base.KeyDown(ev, canvasObj);
		}

		/// <summary> Handles key-up event </summary>
		public override bool KeyUp(System.Windows.Forms.KeyEventArgs e, Canvas canvas)
		{
			// Releasing V or H after a press on a bond rotates that bond's fragment so the bond
			// lies vertical or horizontal. The event is reported as handled whatever key it was.
			if (objectPressed is Bond)
			{
				if (e.KeyCode == Keys.V)
				{
					Bond selectedBond = objectPressed as Bond;
					if (selectedBond != null)
					{
						RotateBondAction.RotateFragmentAlignBond(selectedBond, "vertical", this.Editor, this.TheCanvas);
					}
				}
				if (e.KeyCode == Keys.H)
				{
					Bond selectedBond = objectPressed as Bond;
					if (selectedBond != null)
					{
						RotateBondAction.RotateFragmentAlignBond(selectedBond, "horizontal", this.Editor, this.TheCanvas);
					}
				}
                
			}			
			return true;
		}

		/// <summary> Handles key-up event </summary>
		public override bool KeyUp(System.Windows.Forms.KeyEventArgs e, CanvasObject canvasObject)
		{
			// The overload above rotates on the TheCanvas stored at the last press, not on its
			// canvas argument.
			return KeyUp(e, canvasObject.TheCanvas);			
		}

		/// <summary> Handles mouse down event </summary>
		public override bool MousePressed(MouseEventArgs e, Canvas canvas)
		{
			// Right button rotates through the shared RotateTool and left button flips; any other
			// button returns false.
			if ( e.Button == MouseButtons.Right)
				return rotateTool.MousePressedRotate(e, canvas);

            return ((e.Button == MouseButtons.Left) && MousePressedFlip(e, canvas));
		}

		/// <summary> Handles mouse down event </summary>
		public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
		{
			if (e.Button == MouseButtons.Right)
				return rotateTool.MousePressedRotate(e, canvasObject);

            return ((e.Button == MouseButtons.Left) && MousePressedFlip(e, canvasObject));
		}

		/// <summary> Handles mouse up event </summary>
		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
		{
			// The cursor is reset before dispatch, so it is set whichever button was released.
			canvasObject.TheCanvas.Cursor = flipCursor;
			if (e.Button == MouseButtons.Right)
				return rotateTool.MouseReleasedRotate(e, canvasObject);
            return ((e.Button == MouseButtons.Left) && MouseReleasedFlip(e, canvasObject));
		}

		/// <summary> Handles mouse up event </summary>
		public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
		{
			canvas.Cursor = flipCursor;
			if (e.Button == MouseButtons.Right)
				return rotateTool.MouseReleasedRotate(e, canvas);

            return (e.Button == MouseButtons.Left) && MouseReleasedFlip(e, canvas);
		}

		/// <summary> Handles mouse drag event </summary>
		public override bool MouseDragged(MouseEventArgs e, Canvas canvas)
		{
			if (e.Button == MouseButtons.Right)
				return rotateTool.MouseDraggedRotate(e, canvas);

            return (e.Button == MouseButtons.Left) && MouseDraggedFlip(e, canvas);
		}

		/// <summary> Handles mouse drag event </summary>
		public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
		{
			if (e.Button == MouseButtons.Right)
				return rotateTool.MouseDraggedRotate(e, canvasObject);

            return (e.Button == MouseButtons.Left) && MouseDraggedFlip(e, canvasObject);
		}

		/// <summary>
		/// Hook for subclasses; Init calls it before anything else. Empty here.
		/// </summary>
		internal virtual void Preinit()
		{
		}
		public override bool Init()
		{
			// Order: this tool's hook, then the rotate tool's, then the flip cursor, then the base
			// Init.
			Preinit();

			if (rotateTool != null)
				rotateTool.Preinit();

			Editor.EditorCursor = flipCursor;

			return base.Init();
		}

        /// <summary>
        /// Handles canvas mouse down event for flipping object.
        /// Original FlipTool action.
        /// </summary>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// /// <param name="canvas">The canvas Canvas</param>
        /// <returns>bool</returns>
		internal bool MousePressedFlip(MouseEventArgs e, Canvas canvas)
		{
			// A press on empty canvas starts no flip: objectPressed is cleared so drags change
			// nothing.
			TheCanvas = canvas;
			objectPressed = null;
			xpressed = e.X;
			ypressed = e.Y;

			// Masks only Shift and Control. With Shift held the masked value is Keys.Shift, not
			// None, so the selection is kept.
			if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) == System.Windows.Forms.Keys.None)
				Editor.UnselectAll();

			return true;
		}

		/// <summary>
        /// Handles Canvas Object Pressed/Mouse Down
        /// </summary>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// <param name="canvasObject">The canvas object CanvasObject</param>
        /// <returns>bool</returns>
		internal bool MousePressedFlip(MouseEventArgs e, CanvasObject canvasObject)
		{
			xpressed = e.X;
			ypressed = e.Y;

			// Only an object that renders a node starts a flip; otherwise false is returned and
			// the flipping flag is left as it was.
			if (canvasObject.RenderedObject != null)
			{
				objectPressed = canvasObject.RenderedObject;
				TheCanvas = canvasObject.TheCanvas;

				// Removes the rotation rectangle so it does not stay next to the flip center
				// marker.
				if (rotationRectangle != null)
				{
                    rotationRectangle.Destroy();
				}

				Editor.EditorCursor = flipCursor;
				
				// Compares the whole modifier state, so Shift and Control held together still
				// clear the selection. A press on an object that is already selected keeps the
				// selection.
				if (Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != Keys.Control && !canvasObject.Selected)
					Editor.UnselectAll();

                // if fragment selected
                if (objectPressed is Fragment)
                {
                    // Fragment center is the middle of its bounding box, e.g. Left 10, Width 4,
                    // Bottom 2, Height 6 gives (12, 5).
                    BoundingBox boundingBox = Editor.Renderer.GetFirstCanvasObjectForNode(objectPressed).BBox;
                    double posX = boundingBox.Left + boundingBox.Width / 2;
                    double posY = boundingBox.Bottom + boundingBox.Height / 2;
                    setFlipCenterPoint(posX, posY);
                    HighlighCanvasObject(objectPressed);
                    // Adds each fragment returned by the molecule whose first canvas object is
                    // selected.
                    ArrayList frags = ((MoleculeRenderer)TheCanvas).Molecule.GetChildrenOfType(Fragment.OTYPE);
                    for (int i = 0, n = frags.Count; i < n; i++)
                    {
                        Fragment frag = (Fragment)frags[i];
                        CanvasObject canvasOb = Editor.Renderer.GetFirstCanvasObjectForNode(frag);
                        if (canvasOb != null)
                        {
                            if (canvasOb.Selected)
                            {
                                if (selectedFrags == null)
                                {
                                    selectedFrags = new ArrayList();
                                }
                                selectedFrags.Add(frag);
                            }
                        }
                    }
                    if (selectedFrags == null)
                    {
                        selectedFrags = new ArrayList();
                    }
                    // The pressed fragment is added even when it is not selected, so the list
                    // always holds it.
                    if (selectedFrags.IndexOf(objectPressed) < 0)
                    {
                        selectedFrags.Add((Fragment)objectPressed);
                    }
                }
                else if (objectPressed is Bond)
                {
                    // For a bond the marker goes at the midpoint, e.g. atoms at (0,0) and (2,4)
                    // give (1,2).
                    Atom atom1 = ((Bond)objectPressed).GetAtom(0);
                    Atom atom2 = ((Bond)objectPressed).GetAtom(1);
                    double posX = (atom1.Xyz.x + atom2.Xyz.x) / 2;
                    double posY = (atom1.Xyz.y + atom2.Xyz.y) / 2;
                    setFlipCenterPoint(posX, posY);
                }
                if (objectPressed is Atom)
                {
                    // For an atom the marker sits on the atom itself.
                    ChemGraphicsObject atom = (Atom) objectPressed;
                    double posX = atom.Xyz.x;
                    double posY = atom.Xyz.y;
                    setFlipCenterPoint(posX, posY);
                }
				// While flipping is set, ObjectEntered highlights only the pressed fragment.
				flipping = true;
				return true;
			}
			return false;
		}

		/// <summary>
        /// Handles Mouse Released Up on Canvas Object
        /// </summary>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// <param name="canvasObject">The canvas object CanvasObject</param>
        /// <returns>bool</returns>
		internal bool MouseReleasedFlip(MouseEventArgs e, CanvasObject canvasObject)
		{
			// Release handling does not depend on the object, so it goes to the canvas overload.
			return MouseReleasedFlip(e, canvasObject.TheCanvas);
		}

        /// <summary>
        /// Handles mouse Released Up on Canvas
        /// </summary>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// <param name="canvas">The canvas Canvas</param>
        /// <returns>bool</returns>
		internal bool MouseReleasedFlip(MouseEventArgs e, Canvas canvas)
		{
			// Resets every piece of per-drag state so the next drag starts unflipped and
			// recomputes the boundaries and fragment center; flips already made to the molecule
			// stay.
			isFlipped = false;
			flipping = false;
			vFlipped = false;
			hFlipped = false;
			imaginaryBoundaryX = 0.0;
			imaginaryBoundaryY = 0.0;
			fragXyz = null;
			
			// Emptied rather than dropped, so the next fragment press reuses the list.
			if (selectedFrags != null)
			{
				int count = selectedFrags.Count;
				if (count > 0)
				{
					selectedFrags.Clear();
				}
			}

			// Clears the highlight from the pressed node's first canvas object.
			if (objectPressed != null)
			{
				CanvasObject canvSel = Editor.Renderer.GetFirstCanvasObjectForNode(objectPressed);
				if (canvSel != null)
				{
					if (canvSel.Highlighted)
					{
						canvSel.Highlight = false;
					}
				}
			}

			CanvasText text = null;

            // Destroys a text object shown for the center holder if the renderer has one; the cyan
            // marker square from setFlipCenterPoint is not touched here.
            if ((text = (CanvasText) Editor.Renderer.GetFirstCanvasObjectOfTypeForNode(this.flipCenterPoint, typeof(CanvasText))) != null)
			{
				text.Destroy();
			}
			return true;
		}

		/// <summary>
        /// Handles mouse dragged event on canvas
        /// </summary>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// <param name="canvas">The canvas Canvas</param>
        /// <returns>bool</returns>
		internal bool MouseDraggedFlip(MouseEventArgs e, Canvas canvas)
		{
            // Canvas-level drag handles atoms and bonds; fragments are not handled in this
            // overload, and nothing is refreshed or highlighted here.
            bool dirty = false;
			if (objectPressed is Atom)
			{
				// The pressed atom's bounding box gives the edges the boundary is chosen from.
				BoundingBox boundingBox = Editor.Renderer.GetFirstCanvasObjectForNode(objectPressed).BBox;
				if (imaginaryBoundaryX == 0.0)
				{
					// calculateImaginaryLine gives the x of the fragment atom farthest from the
					// pressed atom. If the box's left edge is below it (the rest lies to the
					// right), the boundary is the left edge, otherwise the right edge. Example:
					// box Left 4, Right 6, farthest atom at x 10 gives boundary 4.
					double distance = (double) (calculateImaginaryLine((Atom) objectPressed, RotateFlipTool.Mode.HORIZONTALFLIP));
					if (boundingBox.Left < distance)
					{
						imaginaryBoundaryX = boundingBox.Left;
					}
					else
					{
						imaginaryBoundaryX = boundingBox.Right;
					}
				}

				if (imaginaryBoundaryY == 0.0)
				{
					double distance = (double) (calculateImaginaryLine((Atom) objectPressed, RotateFlipTool.Mode.VERTICALFLIP));
					if (boundingBox.Bottom < distance)
					{
						imaginaryBoundaryY = boundingBox.Bottom;
					}
					else
					{
						imaginaryBoundaryY = boundingBox.Top;
					}
				}

				// The pointer is converted to object coordinates. The flip applies once when the
				// pointer passes the boundary on the side away from the rest of the fragment; with
				// boundary 4 on the left, x 3 flips and x 5 flips back.
				if ((imaginaryBoundaryX == boundingBox.Left && canvas.objectx((float) e.X) < imaginaryBoundaryX)
					|| (imaginaryBoundaryX == boundingBox.Right && canvas.objectx((float) e.X) > imaginaryBoundaryX))
				{
					if (!hFlipped)
					{	
						flipAtom((Atom) objectPressed, RotateFlipTool.Mode.HORIZONTALFLIP);
						dirty = true;
						hFlipped = true;
					}
				}
				else if (hFlipped)
				{
					flipAtom((Atom) objectPressed, RotateFlipTool.Mode.HORIZONTALFLIP);
					dirty = true;
					hFlipped = false;
				}

				// Same rule on the vertical axis, using the box's Bottom and Top edges.
				if ((imaginaryBoundaryY == boundingBox.Bottom && canvas.objecty((float) e.Y) < imaginaryBoundaryY)
					|| (imaginaryBoundaryY == boundingBox.Top && canvas.objecty((float) e.Y) > imaginaryBoundaryY))
				{
					if (!vFlipped)
					{
						flipAtom((Atom) objectPressed, RotateFlipTool.Mode.VERTICALFLIP);
						dirty = true;
						vFlipped = true;
					}
				}
				else if (vFlipped)
				{
					flipAtom((Atom) objectPressed, RotateFlipTool.Mode.VERTICALFLIP);
					dirty = true;
					vFlipped = false;
				}
			}
			else if (objectPressed is Bond)
			{
				// Bonds use their own boundary logic in flipBond.
				dirty = flipBond((Bond) objectPressed, e);
			}
			
			return dirty;
		}


		/// <summary>
        /// Handles mouse dragged event on canvas Object
        /// </summary>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// <param name="canvasObject">The canvas object CanvasObject</param>
        /// <returns>bool</returns>
		internal bool MouseDraggedFlip(MouseEventArgs e, CanvasObject canvasObject)
		{
			// Object-level drag handles atoms, bonds and fragments, then refreshes and highlights
			// the pressed node.
			bool dirty = false;
			if (objectPressed is Atom)
			{
				// Atom boundaries are chosen as in the canvas overload: the box edge on the side
				// away from the farthest atom.
				BoundingBox boundingBox = Editor.Renderer.GetFirstCanvasObjectForNode(objectPressed).BBox;
				if (imaginaryBoundaryX == 0.0)
				{
					double distance = (double) (calculateImaginaryLine((Atom) objectPressed, RotateFlipTool.Mode.HORIZONTALFLIP));
					if (boundingBox.Left < distance)
					{
						imaginaryBoundaryX = boundingBox.Left;
					}
					else
					{
						imaginaryBoundaryX = boundingBox.Right;
					}
				}

				if (imaginaryBoundaryY == 0.0)
				{
					double distance = (double) (calculateImaginaryLine((Atom) objectPressed, RotateFlipTool.Mode.VERTICALFLIP));
					if (boundingBox.Bottom < distance)
					{
						imaginaryBoundaryY = boundingBox.Bottom;
					}
					else
					{
						imaginaryBoundaryY = boundingBox.Top;
					}
				}

				// Pointer is converted through the TheCanvas stored at the press, not through the
				// object.
				if ((imaginaryBoundaryX == boundingBox.Left && TheCanvas.objectx((float) e.X) < imaginaryBoundaryX)
					|| (imaginaryBoundaryX == boundingBox.Right && TheCanvas.objectx((float) e.X) > imaginaryBoundaryX))
				{
					if (!hFlipped)
					{	
						flipAtom((Atom) objectPressed, RotateFlipTool.Mode.HORIZONTALFLIP);
						dirty = true;
						hFlipped = true;
					}
				}
				else if (hFlipped)
				{
					flipAtom((Atom) objectPressed, RotateFlipTool.Mode.HORIZONTALFLIP);
					dirty = true;
					hFlipped = false;
				}

				if ((imaginaryBoundaryY == boundingBox.Bottom && TheCanvas.objecty((float) e.Y) < imaginaryBoundaryY)
					|| (imaginaryBoundaryY == boundingBox.Top && TheCanvas.objecty((float) e.Y) > imaginaryBoundaryY))
				{
					if (!vFlipped)
					{
						flipAtom((Atom) objectPressed, RotateFlipTool.Mode.VERTICALFLIP);
						dirty = true;
						vFlipped = true;
					}
				}
				else if (vFlipped)
				{
					flipAtom((Atom) objectPressed, RotateFlipTool.Mode.VERTICALFLIP);
					dirty = true;
					vFlipped = false;
				}
			}
			else if (objectPressed is Bond)
			{
				dirty = flipBond((Bond) objectPressed, e);
			}
			else if (objectPressed is Fragment)
			{
				// The center is taken once per drag, before any flip moves the fragment's box.
				if (fragXyz == null)
				{
					BoundingBox boundingBox = Editor.Renderer.GetFirstCanvasObjectForNode(objectPressed).BBox;
					fragXyz = new Point3d();
					fragXyz.x = boundingBox.Left + boundingBox.Width / 2;
					fragXyz.y = boundingBox.Bottom + boundingBox.Height / 2;
				}
				// For fragments both boundaries are simply the box center.
				if (imaginaryBoundaryX == 0.0)
				{
					imaginaryBoundaryX = fragXyz.x;
				}
				if (imaginaryBoundaryY == 0.0)
				{
					imaginaryBoundaryY = fragXyz.y;
				}

				RotateFlipTool.Mode flipMode = RotateFlipTool.Mode.Empty;

				// If the press and the current pointer are on the same side of the center x, the
				// fragment should be unflipped, otherwise flipped. Example: center 5, press at 3,
				// pointer at 7 flips once and sets hFlipped; moving back to 4 flips again. A
				// pointer exactly on the center counts as crossed.
				if (((TheCanvas.objectx((float) xpressed) < imaginaryBoundaryX) && (TheCanvas.objectx((float) e.X) < imaginaryBoundaryX)) || ((TheCanvas.objectx((float) xpressed) > imaginaryBoundaryX) && (TheCanvas.objectx((float) e.X) > imaginaryBoundaryX)))
				{
					if (hFlipped)
					{
						flipMode = RotateFlipTool.Mode.HORIZONTALFLIP;
						dirty = true;
						hFlipped = false;
					}
				}
				else if (!hFlipped)
				{
					flipMode = RotateFlipTool.Mode.HORIZONTALFLIP;
					dirty = true;
					hFlipped = true;
				}

				// Same test on the y axis, using the press y.
				if (((TheCanvas.objecty((float) ypressed) < imaginaryBoundaryY) && (TheCanvas.objecty((float) e.Y) < imaginaryBoundaryY)) || ((TheCanvas.objecty((float) ypressed) > imaginaryBoundaryY) && (TheCanvas.objecty((float) e.Y) > imaginaryBoundaryY)))
				{
					if (vFlipped)
					{
						flipMode = RotateFlipTool.Mode.VERTICALFLIP;
						dirty = true;
						vFlipped = false;
					}
				}
				else if (!vFlipped)
				{
					flipMode = RotateFlipTool.Mode.VERTICALFLIP;
					dirty = true;
					vFlipped = true;
				}

				// flipMode holds one axis. If both axes change in the same event, the vertical one is
				// set last.
				if (flipMode != RotateFlipTool.Mode.Empty)
				{
					// A selected fragment whose parent fragment is also in the list is skipped,
					// because flipping the parent already recurses into it. All of them flip about
					// the pressed fragment's cached center.
					if (selectedFrags != null && selectedFrags.Count > 0)
					{
						for (int i = 0, n = selectedFrags.Count; i < n; i++)
						{
							Fragment frag = (Fragment) selectedFrags[i];
							Fragment parFrag = (Fragment) frag.GetParent(Fragment.OTYPE);
							if (parFrag == null || selectedFrags.IndexOf(parFrag) < 0)
							{
								flip(frag, flipMode);
							}
						}
					}
					else
					{
						flip((Fragment) objectPressed, flipMode);
					}
				}
			}
			// The refresh happens here and dirty is then cleared, so this overload returns false
			// even after a redraw.
			if (dirty)
			{
				Editor.Renderer.Refresh();
				dirty = false;
			}
			// Highlighting is applied again on every drag event, because flipping moves the
			// objects.
			HighlighCanvasObject(objectPressed);
			return dirty;
		}

		///<summary>
        ///Handles mousr entered event on object.
        ///</summary>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// <param name="canvasObject">The canvas object CanvasObject</param>
        /// <returns>bool</returns>
		public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
		{
			// During a flip only objects of the pressed fragment are highlighted on hover, and
			// other objects return false. When not flipping, any object that belongs to a fragment
			// turns on the base Highlighting flag.
			if (flipping)
			{
				Fragment frag = canvasObject.GetRenderedFragment();
                if (frag != null && frag == objectPressed)
                {
                    Highlighting = true;
                }
                else
                {
                    return false;
                }
			}
            else
            {
                if (canvasObject.GetRenderedFragment() != null)
                {
                    Highlighting = true;
                }
            }
            
            if (Highlighting)
            {
                canvasObject.Highlight = true;
                return true;
            }

            return false;
		}

        /// <summary>
        /// Highlights the CanvasObject
        /// </summary>
        /// <param name="objToHighlight">The tolerence required to modify object MUST be Node</param>
        private void HighlighCanvasObject(Node objToHighlight)
        {
            // Highlights every canvas object shown for the node and skips ones already
            // highlighted; a null node, editor or renderer does nothing.
            if ((objToHighlight != null) && (Editor != null) && (Editor.Renderer != null))
            {
                List<CanvasObject> canvasObjects = Editor.Renderer.GetCanvasObjectsForNode(objToHighlight);
                if (canvasObjects != null)
                {
                    for (int i = 0; i < canvasObjects.Count; i++)
                    {
                        CanvasObject canvasObject = canvasObjects[i];
                        if ((canvasObject != null) && (!canvasObject.Highlighted))
                        {
                            canvasObject.Highlight = true;
                        }
                    }
                }
            }
        }

		/// <summary>
        /// flipBond method to flip the bond
        /// </summary>
        /// <param name="childBond">The child bond Bond</param>
        /// <param name="e">The event attributes. Type MouseEventArgs</param>
        /// <returns>bool</returns>
		private bool flipBond(Bond childBond, MouseEventArgs e)
		{
			// The boundaries are two lines perpendicular to the bond, through the points a quarter
			// and three quarters along it. The pointer flips one side of the bond when it leaves
			// the band between them, and flips it back when it returns.
			bool dirty = false;
			Atom atom1 = childBond.GetAtom(0);
			Atom atom2 = childBond.GetAtom(1);
			Point3d firstAtomXyz = atom1.Xyz;
			Point3d secondAtomXyz = atom2.Xyz;

			double posX = (firstAtomXyz.x + secondAtomXyz.x) / 2;
			double posY = (firstAtomXyz.y + secondAtomXyz.y) / 2;

			// Slope of the bond line. For a vertical bond the x difference is replaced by 0.00001,
			// and a horizontal bond gets slope 0.00001, so that -1 / slope below stays finite.
			double slope = (firstAtomXyz.y - secondAtomXyz.y) / (firstAtomXyz.x - secondAtomXyz.x);
			if (firstAtomXyz.x == secondAtomXyz.x)
				slope = (firstAtomXyz.y - secondAtomXyz.y) / 0.00001;
			if (firstAtomXyz.y == secondAtomXyz.y)
				slope = 0.00001;

			// Quarter points of the bond, e.g. atoms (0,0) and (2,2) give (0.5,0.5) and (1.5,1.5).
			Point3d midPoint1 = new Point3d((posX + firstAtomXyz.x) / 2, (posY + firstAtomXyz.y) / 2);
			Point3d midPoint2 = new Point3d((posX + secondAtomXyz.x) / 2, (posY + secondAtomXyz.y) / 2);

			// y-intercepts of the perpendicular lines y = -x / slope + c through the quarter
			// points; in the example slope 1 gives 1 and 3.
			double imaginaryVertex1 = midPoint1.y + 1 / slope * midPoint1.x;
			double imaginaryVertex2 = midPoint2.y + 1 / slope * midPoint2.x;
			// Swapped so imaginaryVertex1 is the larger intercept; the band test below depends on
			// it.
			if (imaginaryVertex1 < imaginaryVertex2)
			{
				double temp = imaginaryVertex2;
				imaginaryVertex2 = imaginaryVertex1;
				imaginaryVertex1 = temp;
			}

			Atom referenceAtom;
			// The reference atom is atom1 if atom1 lies below both perpendicular lines, otherwise
			// atom2. In the example (0,0) is below y = -x + 1 and y = -x + 3, so atom1.
			if ((((-1 / slope) * firstAtomXyz.x + imaginaryVertex1) > (firstAtomXyz.y)) && (((-1 / slope) * firstAtomXyz.x + imaginaryVertex2) > (firstAtomXyz.y)))
			{
				referenceAtom = atom1;
			}
			else
			{
				referenceAtom = atom2;
			}

			if (!isFlipped)
			{
				// Pointer below both lines, on the reference atom's side: mirrors the atoms
				// returned for that side across the bond line.
				if ((((-1 / slope) * TheCanvas.objectx((float) e.X) + imaginaryVertex1) > (TheCanvas.objecty((float) e.Y))) && (((-1 / slope) * TheCanvas.objectx((float) e.X) + imaginaryVertex2) > (TheCanvas.objecty((float) e.Y))))
				{
					flippedBondAtom = referenceAtom;
					ArrayList flipAtoms = getSelectedPartOfAtoms(childBond, (Fragment) childBond.GetParent(Fragment.OTYPE), flippedBondAtom, true);
					flipPart(childBond, flipAtoms);
					dirty = true;
					isFlipped = true;
				}
				else if ((((-1 / slope) * TheCanvas.objectx((float) e.X) + imaginaryVertex1) < (TheCanvas.objecty((float) e.Y))) && (((-1 / slope) * TheCanvas.objectx((float) e.X) + imaginaryVertex2) < (TheCanvas.objecty((float) e.Y))))
				{
					// Pointer above both lines: the other atom's side is mirrored instead.
					flippedBondAtom = childBond.GetOtherAtom(referenceAtom);
					ArrayList flipAtoms = getSelectedPartOfAtoms(childBond, (Fragment) childBond.GetParent(Fragment.OTYPE), flippedBondAtom, true);
					flipPart(childBond, flipAtoms);
					dirty = true;
					isFlipped = true;
				}
			}
			else if (flippedBondAtom != null && ((((-1 / slope) * TheCanvas.objectx((float) e.X) + imaginaryVertex1) >= (TheCanvas.objecty((float) e.Y))) && (((-1 / slope) * TheCanvas.objectx((float) e.X) + imaginaryVertex2) <= (TheCanvas.objecty((float) e.Y)))))
			{
				ArrayList flipAtoms = getSelectedPartOfAtoms(childBond, (Fragment) childBond.GetParent(Fragment.OTYPE), flippedBondAtom, true);
				flipPart(childBond, flipAtoms);
				dirty = true;
				isFlipped = false;
			}

			return dirty;
		}


		/// <summary>
        /// method flip part to flip the part of atoms of the bond
        /// </summary>
        /// <param name="bond">The bond Bond</param>
        /// <param name="atoms">The atoms ArrayList</param>
		private void flipPart(Bond bond, ArrayList atoms)
		{
			Atom atom1 = bond.GetAtom(0);
			Atom atom2 = bond.GetAtom(1);
			Point3d atom1Xyz = atom1.Xyz;
			Point3d atom2Xyz = atom2.Xyz;
			Point3d centerPt = new Point3d();

			// Bond line y = slope * x + origin, with the same guards against vertical and
			// horizontal bonds as flipBond.
			double slope = (atom1Xyz.y - atom2Xyz.y) / (atom1Xyz.x - atom2Xyz.x);
			if (atom1Xyz.x == atom2Xyz.x)
				slope = (atom1Xyz.y - atom2Xyz.y) / 0.00001;
			if (atom1Xyz.y == atom2Xyz.y)
				slope = 0.00001;
			// y-intercept
			double origin = atom1Xyz.y - (slope * atom1Xyz.x);

			if (Editor != null)
			{
				// Groups all moves and stereo changes into one undo step.
				Editor.BeginUndoBlock("flip");
			}
			if (atoms != null)
			{
				for (int i = 0, n = atoms.Count; i < n; i++)
				{
					Atom nextAtom = (Atom) atoms[i];
					Point3d pt = nextAtom.Xyz;
					//	rotate about the line atom1Xyz, atom2Xyz
					double t = pt.y + (1 / slope) * pt.x;
					centerPt.x = (t - origin) * slope / (Math.Pow(slope, 2) + 1);
					centerPt.y = (origin + (Math.Pow(slope, 2) * t)) / (Math.Pow(slope, 2) + 1);
					nextAtom.Rotate(centerPt, DrawUtil.DegreesToRadians(180));
				}

				// UP and DOWN stereo of each other bond touching a moved atom is swapped. visited
				// stops a bond shared by two moved atoms from being swapped back, and the bond the
				// atoms flip about keeps its stereo.
				ArrayList visited = new ArrayList();
				for (int i = 0, n = atoms.Count; i < n; i++)
				{
					ArrayList atomBonds = ((Atom) atoms[i]).Bonds;
					if (atomBonds != null)
					{
						for (int j = 0, nbnds = atomBonds.Count; j < nbnds; j++)
						{
							Bond nextBond = (Bond) atomBonds[j];
							if (nextBond != null && nextBond != bond)
							{
								if (nextBond.Stereo == Bond.StereoBondTypeEnum.DOWN)
								{
									if (visited.IndexOf(nextBond) < 0)
									{
										nextBond.Stereo = Bond.StereoBondTypeEnum.UP;
										visited.Add(nextBond);
									}
								}
								else if (nextBond.Stereo == Bond.StereoBondTypeEnum.UP)
								{
									if (visited.IndexOf(nextBond) < 0)
									{
										nextBond.Stereo = Bond.StereoBondTypeEnum.DOWN;
										visited.Add(nextBond);
									}
								}
							}
						}
					}
				}
			}
			if (Editor != null)
			{
				Editor.EndUndoBlock();
			}
		}

        /// <summary>
        /// method flip to flip the fragment
        /// </summary>
        /// <param name="frag">The fragment Fragment</param>
        /// <param name="flipMode">The flip Mode</param>
        private void flip(Fragment frag, RotateFlipTool.Mode flipMode)
        {
            
            // The center is computed once and then reused, so later calls in the same drag (other
            // selected fragments) mirror about the same point.
            if (fragXyz == null)
            {
                BoundingBox boundingBox;
                boundingBox = Editor.Renderer.GetFirstCanvasObjectForNode(frag).BBox;
                fragXyz = new Point3d();
                fragXyz.x = boundingBox.Left + boundingBox.Width / 2;
                fragXyz.y = boundingBox.Bottom + boundingBox.Height / 2;
            }
            flipFragment(frag, flipMode, fragXyz.x, fragXyz.y);
        }

        /// <summary>
        /// Flip fragment method
        /// </summary>
        /// <param name="frag">The fragment Fragment</param>
        /// <param name="flipMode">RotateFlipTool.Mode flipMode</param>
        /// <param name="centerX">double centerX</param>
        /// <param name="centerY">double centerY</param>
        internal void flipFragment(Fragment frag, RotateFlipTool.Mode flipMode, double centerX, double centerY)
        {
            // Goes through the fragment's child types. Atoms and reaction pluses move by -2(x -
            // center), e.g. x 7 with center 5 moves by -4 to 3. Nested fragments recurse, and
            // those recursive calls open their own undo blocks inside this one.
            ArrayList children = frag.ChildrenTypes;
            if (children != null)
            {
				if (Editor != null)
				{
					Editor.BeginUndoBlock("flip");
				}
                for (int i = 0, childTypeCount = children.Count; i < childTypeCount; i++)
                {
                    NodeProperty t = (NodeProperty)children[i];
                    ArrayList ali = frag.GetChildrenOfType(t);
                    if (flipMode == RotateFlipTool.Mode.HORIZONTALFLIP)
                    {
                        if (ali != null)
                        {
                            for (int j = ali.Count, k = 0; k < j; k++)
                            {
                                Node n = (Node)ali[k];
                                if (t == Atom.OTYPE)
                                {
                                    double newX = -((((Atom)n).Xyz.x - centerX) * 2);
                                    ((Atom)n).Translate(newX, 0);
                                }
                                else if (t == Sgroup.OTYPE)
                                {
                                    // In a horizontal flip, a bracket Sgroup with no bonds is left
                                    // alone; other Sgroups flip about centerX, with 0 passed for
                                    // this mode.
                                    if (!((Sgroup)n).IsBracketSgroupType() || ((Sgroup)n).BondCount != 0)
                                    {
                                        ((Sgroup)n).Flip(centerX, 0);
                                    }
                                }
                                else if (t == Fragment.OTYPE)
                                {
                                    // The child fragment is flipped about its own bounding-box
                                    // center, which is also stored in fragXyz.
                                    if (fragXyz != null)
                                    {
                                        BoundingBox boundingBox = Editor.Renderer.GetFirstCanvasObjectForNode(n).BBox;
                                        fragXyz = new Point3d();
                                        fragXyz.x = boundingBox.Left + boundingBox.Width / 2;
                                        fragXyz.y = boundingBox.Bottom + boundingBox.Height / 2;
                                    }
                                    flipFragment((Fragment)n, flipMode, fragXyz.x, fragXyz.y);
                                }
                                else if (t == ReactionArrow.OTYPE)
                                {
                                    // Swaps the arrow's start and end x values, which reverses its
                                    // direction where it is; it is not moved about the center.
                                    double startCoordX = ((ReactionArrow)n).StartCoordinate.x;
                                    double endCoordX = ((ReactionArrow)n).EndCoordinate.x;
                                    ((ReactionArrow)n).StartCoordinate = new Point3d(endCoordX, ((ReactionArrow)n).StartCoordinate.y);
                                    ((ReactionArrow)n).EndCoordinate = new Point3d(startCoordX, ((ReactionArrow)n).EndCoordinate.y);
                                }
                                else if (t == ReactionPlus.OTYPE)
                                {

                                    double newX = -((((ReactionPlus)n).Coordinate.x - centerX) * 2);
                                    ((ReactionPlus)n).Translate(newX, 0);
                                }
                            }
                        }
                    }
                    else if (flipMode == RotateFlipTool.Mode.VERTICALFLIP)
                    {
                        if (ali != null)
                        {
                            for (int s = ali.Count, r = 0; r < s; r++)
                            {
                                Node n = (Node)ali[r];
                                if (t == Atom.OTYPE)
                                {
                                    // Vertical mode handles atoms, Sgroups (flipped with 1 passed)
                                    // and nested fragments; arrows and pluses are not moved.
                                    double newY = -((((Atom)n).Xyz.y - centerY) * 2);
                                    ((Atom)n).Translate(0, newY);
                                }
                                else if (t == Sgroup.OTYPE)
                                {
                                    ((Sgroup)n).Flip(centerY, 1);
                                }
                                else if (t == Fragment.OTYPE)
                                {
                                    if (fragXyz != null)
                                    {
                                        BoundingBox boundingBox = Editor.Renderer.GetFirstCanvasObjectForNode(n).BBox;
                                        fragXyz = new Point3d();
                                        fragXyz.x = boundingBox.Left + boundingBox.Width / 2;
                                        fragXyz.y = boundingBox.Bottom + boundingBox.Height / 2;
                                    }
                                    flipFragment((Fragment)n, flipMode, fragXyz.x, fragXyz.y);
                                }
                            }
                        }
                    }
                }

                // Mirroring turns wedges into hashes, so UP and DOWN stereo is swapped on each
                // bond of the fragment in either mode.
                ArrayList bonds = frag.GetChildrenOfType(Bond.OTYPE);
                if (bonds != null)
                {
                    for (int l = 0; l < bonds.Count; l++)
                    {
                        Bond childBond = (Bond)bonds[l];
                        if (childBond != null)
                        {
                            if (childBond.Stereo == Bond.StereoBondTypeEnum.DOWN)
                            {
                                childBond.Stereo = Bond.StereoBondTypeEnum.UP;
                            }
                            else if (childBond.Stereo == Bond.StereoBondTypeEnum.UP)
                            {
                                childBond.Stereo = Bond.StereoBondTypeEnum.DOWN;
                            }
                        }
                    }
                }
				if (Editor != null)
				{
					Editor.EndUndoBlock();
				}
            }
        }

        /// <summary>
        /// method to flip the atom
        /// </summary>
        /// <param name="atom">The atom Atom</param>
        /// <param name="flipMode">The flip Mode</param>
        private void flipAtom(Atom atom, RotateFlipTool.Mode flipMode)
        {
            // The atom's whole parent fragment is mirrored about the atom's own position, so the
            // atom stays where it is and the rest moves to the other side.
            Fragment frag = (Fragment)atom.GetParent(Fragment.OTYPE);
            double xpt = atom.Xyz.x;
            double ypt = atom.Xyz.y;
            flipFragment(frag, flipMode, xpt, ypt);
        }

        /// <summary>
        /// method to calculate imaginary line between the two atoms to create the boundary
        /// </summary>
        /// <param name="atom">The atom Atom</param>
        /// <param name="flipMode">The flip Mode</param>
        ///<returns>double</returns>
        private double calculateImaginaryLine(Atom atom, RotateFlipTool.Mode flipMode)
        {
            // Returns the coordinate, on the chosen axis, of the fragment atom farthest from the
            // given atom; the first one found wins a tie. From x 4 with atoms at x 1, 4 and 9, the
            // differences are 3, 0 and 5, giving 9. Returns 0 when no atom differs.
            double distance = 0;
            Fragment parent = (Fragment)atom.GetParent(Fragment.OTYPE);
            ArrayList ali = parent.GetChildrenOfType(Atom.OTYPE);
            if (ali != null)
            {
                double diff = 0.0;
                Point3d pt1 = (Point3d)atom.GetProperty(ChemGraphicsObject.XYZ);
                for (int i = 0, n = ali.Count; i < n; i++)
                {
                    Atom al2 = (Atom)ali[i];
                    if (al2 != null)
                    {
                        Point3d pt2 = (Point3d)al2.GetProperty(ChemGraphicsObject.XYZ);
                        double numToBeCompared;
                        if (flipMode == RotateFlipTool.Mode.HORIZONTALFLIP)
                        {
                            numToBeCompared = Math.Abs(pt1.x - pt2.x);
                        }
                        else
                        {
                            numToBeCompared = Math.Abs(pt1.y - pt2.y);
                        }
                        if (numToBeCompared > diff)
                        {
                            diff = numToBeCompared;
                            if (flipMode == RotateFlipTool.Mode.HORIZONTALFLIP)
                            {
                                distance = pt2.x;
                            }
                            else
                            {
                                distance = pt2.y;
                            }
                        }
                    }
                }
            }

            return distance;
        }

        /// <summary>
        /// method to flip all the fragments in the document editor
        /// </summary>
        /// <param name="flipMode">The flip Mode</param>
        /// <param name="centerSpecified">bool centerSpecified</param>
        private void flipAll(RotateFlipTool.Mode flipMode, bool centerSpecified)
        {
            Point3d coordinateCenter = null;

            if (centerSpecified)
            {
                coordinateCenter = (Point3d)flipCenterPoint.GetProperty(ChemGraphicsObject.XYZ);
            }
            else
            {
                coordinateCenter = MoleculeRenderer.GetAtomCoordinateCenter(((MoleculeRenderer)TheCanvas).Molecule);
            }

            Node node = ((MoleculeRenderer)TheCanvas).Molecule;
            ArrayList fragments = node.GetChildrenOfType(Fragment.OTYPE);
            ArrayList arrows = node.GetChildrenOfType(ReactionArrow.OTYPE);
            ArrayList reactionPluses = node.GetChildrenOfType(ReactionPlus.OTYPE);
            if (Editor != null)
            {
				Editor.BeginUndoBlock("flip"); 
            }
            if (fragments != null)
            {
                for (int i = 0, fragmentCount = fragments.Count; i < fragmentCount; i++)
                {
                    Fragment frag = (Fragment)fragments[i];
                    ArrayList atoms = frag.GetChildrenOfType(Atom.OTYPE);
                    if (flipMode == RotateFlipTool.Mode.HORIZONTALFLIP)
                    {
                        if (atoms != null)
                        {
                            for (int j = atoms.Count, k = 0; k < j; k++)
                            {
                                Atom currentAtom = (Atom)atoms[k];
                                double newX = -((currentAtom.Xyz.x - coordinateCenter.x) * 2);
                                currentAtom.Translate(newX, 0);
                            }
                        }
                    }
                    else if (flipMode == RotateFlipTool.Mode.VERTICALFLIP)
                    {
                        if (atoms != null)
                        {
                            for (int l = atoms.Count, m = 0; m < l; m++)
                            {
                                Atom currentAtom = (Atom)atoms[m];
                                double newY = -((currentAtom.Xyz.y - coordinateCenter.y) * 2);
                                currentAtom.Translate(0, newY);
                            }
                        }
                    }
                    ArrayList bonds = frag.GetChildrenOfType(Bond.OTYPE);
                    if (bonds != null)
                    {
                        for (int o = 0; o < bonds.Count; o++)
                        {
                            Bond childBond = (Bond)bonds[o];
                            if (childBond != null)
                            {
                                if (childBond.Stereo == Bond.StereoBondTypeEnum.DOWN)
                                {
                                    childBond.Stereo = Bond.StereoBondTypeEnum.UP;
                                }
                                else if (childBond.Stereo == Bond.StereoBondTypeEnum.UP)
                                {
                                    childBond.Stereo = Bond.StereoBondTypeEnum.DOWN;
                                }
                            }
                        }
                    }
                }
            }
            if (arrows != null)
            {
                for (int p = 0, n = arrows.Count; p < n; p++)
                {
                    ReactionArrow arrow = (ReactionArrow)arrows[p];
                    if (flipMode == RotateFlipTool.Mode.HORIZONTALFLIP)
                    {
                        double coordX1 = arrow.StartCoordinate.x;
                        double coordX2 = arrow.EndCoordinate.x;
                        arrow.StartCoordinate = new Point3d(coordX2, arrow.StartCoordinate.y);
                        arrow.EndCoordinate = new Point3d(coordX1, arrow.EndCoordinate.y);
                        double newStartX = -((arrow.StartCoordinate.x - coordinateCenter.x) * 2);
                        double newEndX = -((arrow.EndCoordinate.x - coordinateCenter.x) * 2);
                        arrow.Translate((newStartX + newEndX) / 2, 0);
                    }
                    else if (flipMode == RotateFlipTool.Mode.VERTICALFLIP)
                    {
                        double coordY1 = arrow.StartCoordinate.y;
                        double coordY2 = arrow.EndCoordinate.y;
                        arrow.StartCoordinate = new Point3d(arrow.StartCoordinate.x, coordY2);
                        arrow.EndCoordinate = new Point3d(arrow.EndCoordinate.x, coordY1);
                        double newStartY = -((arrow.StartCoordinate.y - coordinateCenter.y) * 2);
                        double newEndY = -((arrow.EndCoordinate.y - coordinateCenter.y) * 2);
                        arrow.Translate(0, (newStartY + newEndY) / 2);
                    }
                }
            }
            if (reactionPluses != null)
            {
                for (int q = 0, n = reactionPluses.Count; q < n; q++)
                {
                    ReactionPlus plus = (ReactionPlus)reactionPluses[q];
                    if (flipMode == RotateFlipTool.Mode.HORIZONTALFLIP)
                    {
                        double newX = -((plus.Coordinate.x - coordinateCenter.x) * 2);
                        plus.Translate(newX, 0);
                    }
                    else if (flipMode == RotateFlipTool.Mode.VERTICALFLIP)
                    {
                        double newY = -((plus.Coordinate.y - coordinateCenter.y) * 2);
                        plus.Translate(0, newY);
                    }
                }
            }
			if (Editor != null)
			{
				Editor.EndUndoBlock();
			}
        }

        /// <summary>
        /// method to set flip center point
        /// </summary>
        /// <param name="centerX">double centerX</param>
        /// <param name="centerY">double centerY</param>
        private void setFlipCenterPoint(double centerX, double centerY)
        {

            // Replaces the cyan center marker with a square whose side is two thirds of the
            // standard bond length, e.g. bond length 1.5 gives halfSize 0.5 and a square 1.0 wide.
            // It cannot be selected and is drawn on the chem-text layer.
            if (centerPointObject != null)
            {
                centerPointObject.Destroy();
            }
            MoleculeRenderer renderer = Editor.Renderer;
            double halfSize = renderer.prefs.StandardBondLength / 3;
            centerPointObject = new CanvasRectangle(
                centerX - halfSize, centerY - halfSize, centerX + halfSize, centerY + halfSize, System.Drawing.Color.Transparent, System.Drawing.Color.Cyan);
            centerPointObject.Selectable = false;
            centerPointObject.CanvasLayer = MoleculeRenderer.CHEMTEXT_LAYER;
            renderer.Add(centerPointObject, null);

            // The center is also kept on flipCenterPoint, apart from the marker drawing.
            flipCenterPoint.SetProperty(ChemGraphicsObject.XYZ, new Point3d(centerX, centerY))  ;
            renderer.UpdateContents();
            
            // Refresh editor window
            renderer.ParentComponent.Refresh();
            
           

        }


        /// <summary>
        /// Removes the flip center marker if there is one.
        /// </summary>
        internal void CleanUpFlip()
        {
            if (centerPointObject != null)
            {
                centerPointObject.Destroy();
            }
        }

        /// <summary>
        /// Clears after the flip tol 
        /// </summary>
        public override void CleanUp()
        {
            // Removes both tools' markers, restores the default cursor and redraws when a renderer
            // exists.
            CleanUpFlip();
            rotateTool.CleanUpRotate();

            Editor.EditorCursor = Cursors.Default;

            MoleculeRenderer renderer = Editor.Renderer;
            if (renderer != null)
            {
                renderer.UpdateContents();
                renderer.ParentComponent.Refresh();
            }
        }

        /// <summary>
        /// Reports the atom, bond and fragment types from toolObjectTypes.
        /// </summary>
        public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes
        {
            get { return toolObjectTypes; }
        }
	}
}
