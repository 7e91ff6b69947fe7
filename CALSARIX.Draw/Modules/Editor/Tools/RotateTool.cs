/*
 * Rotates chemistry objects around a center point when the left button is dragged, and hands every
 * right-button event to a FlipTool that it fetches from the editor. A press outside the rotation
 * box starts a lasso that selects objects. A press inside the box, or on an object, arms a
 * rotation and opens an undo block. The first drag event fills rotatingObjects from the selection,
 * or from the drawing's top-level objects for a box press with nothing selected; later events turn
 * each object by the angle swept since the previous event and refresh an angle label. On release
 * the tool either places the center (for a click or a lasso) or finishes the rotation, re-fuses
 * the moved atoms through a TranslateObjectTool and closes every undo block still open. Init must
 * run before any mouse event, because Preinit creates transTool, rotatingObjects and mousePoint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using CALSARIX.Draw;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Actions;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RotateTool:RotateFlipTool
	{
        /// <summary>
        /// Cursor shown while the tool is active. InitCursor sets it once from Preinit, and
        /// release, Init and presses inside the box put it back on the editor.
        /// </summary>
        internal Cursor rotateCursor;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private Node objectPressed;
		/// <summary>
		/// Press position in screen pixels. Release compares the raw release pixels with this for
		/// the 10-pixel click test; other code converts it with objectx and objecty before use.
		/// </summary>
		private int xpressed;
		private int ypressed;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private ArrayList lastSelection;
		/// <summary>
		/// True from a press that lands strictly inside the rotation box until the end of the
		/// release handler. While it is true, dragging rotates instead of drawing a lasso.
		/// </summary>
		private bool insideRectanglePressed;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private CanvasPolygon lasso;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private ArrayList lastSelectedObjects;
		/// <summary>
		/// False until the first drag event has gathered rotatingObjects; after that, each drag
		/// event turns them. Reset at the end of release.
		/// </summary>
		private bool rotating;
		/// <summary>
		/// Number of undo blocks opened by presses and not yet closed. Release ends them all, so
		/// every rotation step of a drag lands in one undoable action.
		/// </summary>
		private int openUndoBlocks;
		/// <summary>
		/// Object-coordinate mouse position of the previous drag event, or of the press before the
		/// first one; each angle increment is measured from it.
		/// </summary>
		private Point3d mousePoint;
		[CleanupHint(CleanupHint.Hint.ClearList)]
		private ArrayList rotatingObjects;

		/// <summary>
		/// Helper created once in Preinit. Its chemGraphicsObjects list carries a copy of the
		/// rotated objects from drag to release, and it also performs snap cleanup and atom fusing.
		/// </summary>
		private TranslateObjectTool transTool;
		[CleanupHint(CleanupHint.Hint.SetNull)]
		internal Atom rotateCenterAtom;

		[CleanupHint(CleanupHint.Hint.ClearList)]
		private ArrayList interesting = new ArrayList();

		/// <summary>
		/// Created on first use and cached in flTool.
		/// </summary>
		private FlipTool flipTool
		{
			// Fetched from the editor on first access and kept afterwards, so every right-button
			// event reaches the same FlipTool instance.
			get
			{
				if (flTool == null)
				{
					flTool = Editor.GetTool (typeof(FlipTool), true) as FlipTool;
				}

				return flTool;
			}
		}
		
		private FlipTool flTool;
		
        
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private CanvasText rotationLabel;
		/// <summary>
		/// Running angle in degrees, kept within -180 to 180 by CreateRatioLabel and reset to zero
		/// by DestroyRatioLabel.
		/// </summary>
		private double angle;

		[CleanupHint(CleanupHint.Hint.NoChange)]
        protected NodeProperty[] toolObjectTypes;

		/// <summary>
		/// Does no setup of its own; the fields are created later by Init through Preinit.
		/// </summary>
		public RotateTool (GenericEditorModule editor, Widget w) : base(editor, w)
		{
		}

        /// <summary>
        /// Loads the rotate cursor from a resource embedded in the executing assembly.
        /// </summary>
        private void InitCursor()
        {
            try
            {
                System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
                rotateCursor = new Cursor(assem.GetManifestResourceStream("CALSARIX.Draw.Editor.Rotate.cur"));
            }
            catch (Exception)
            {
                // Falls back to the standard move cursor when the cursor resource cannot be
                // loaded.
                rotateCursor = Cursors.SizeAll;
            }
        }

		/// <summary>
		/// Left button rotates, right button flips; any other button is left unhandled and returns
		/// false.
		/// </summary>
		public override bool MousePressed(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			if (e.Button == MouseButtons.Left)
			{
				return MousePressedRotate(e, canvas);
			}
				
			if (e.Button == MouseButtons.Right)
			{
				return flipTool.MousePressedFlip (e, canvas);
			}
				
			return false;
		}
		
		public override bool MousePressed(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			if (e.Button == MouseButtons.Left)
			{
				return MousePressedRotate(e, canvasObject);
			}
				
			if (e.Button == MouseButtons.Right)
			{
				return flipTool.MousePressedFlip (e, canvasObject);
			}
				
			return false;
		}

		/// <summary>
		/// The cursor is restored before the release is dispatched, so it is reset even when the
		/// button is neither left nor right.
		/// </summary>
		public override bool MouseReleased(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
            Editor.EditorCursor = rotateCursor;
			if (e.Button == MouseButtons.Left)
			{
				return MouseReleasedRotate(e, canvasObject);
			}
				
			if (e.Button == MouseButtons.Right)
			{
				return flipTool.MouseReleasedFlip (e, canvasObject);
			}
				
			return false;
		}
		
		
		public override bool MouseReleased(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
            Editor.EditorCursor = rotateCursor;
			if (e.Button == MouseButtons.Left)
			{
				return MouseReleasedRotate(e, canvas);
			}
				
			if (e.Button == MouseButtons.Right)
			{ 
				return flipTool.MouseReleasedFlip (e, canvas);
			}
				
			return false;
		}

		/// <summary>
		/// Only keeps the rotate cursor on the canvas during hover; it reports the move as handled.
		/// </summary>
		public override bool MouseMoved(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			canvas.Cursor = rotateCursor;
			return true;
		}

		public override bool MouseDragged(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			if (e.Button == MouseButtons.Left)
			{
				return MouseDraggedRotate(e, canvas);
			}
				
			if (e.Button == MouseButtons.Right)
			{
				return flipTool.MouseDraggedFlip (e, canvas);
			}
				
			return false;
		}
		
		public override bool MouseDragged(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			if (e.Button == MouseButtons.Left)
			{
				return MouseDraggedRotate(e, canvasObject);
			}
				
			if (e.Button == MouseButtons.Right)
			{
				return flipTool.MouseDraggedFlip (e, canvasObject);
			}
				
			return false;
		}

		/// <summary>
		/// Handles a left press on empty canvas and needs a MoleculeRenderer canvas, because the
		/// cast fails otherwise. It records the press pixels and decides between lasso and rotation
		/// from the rotation box bounds.
		/// </summary>
		internal bool MousePressedRotate(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			MoleculeRenderer mr = (MoleculeRenderer) canvas;
			TheCanvas = canvas;
            
			objectPressed = null;
			xpressed = e.X;
			ypressed = e.Y;

			MoleculeRenderer.GetAtomCoordinateCenter(mr.Molecule);
			Highlighting = false;
            // While the button is down the tool reports no handled object types.
            toolObjectTypes = selectNone;
            // Without a box, insideRectanglePressed keeps its earlier value, which the previous
            // release left false.
            if (rotationRectangle != null)
            {
                BoundingBox bCanvasRectangle = rotationRectangle.BBox;
                // Object y grows upward here, so a press is inside the rotation box when y lies
                // above Bottom and below Top.
                if (canvas.objecty(e.Y) > bCanvasRectangle.Bottom && canvas.objecty(e.Y) < bCanvasRectangle.Top && canvas.objectx(e.X) > bCanvasRectangle.Left && canvas.objectx(e.X) < bCanvasRectangle.Right)
                {
                    insideRectanglePressed = true;
                }
            }
			if (!(insideRectanglePressed))
			{
                // Lasso mode: the selection being drawn replaces or extends the editor selection
                // on every drag event.
                Editor.EditorCursor = Cursors.Cross;
				lastSelectedObjects = null;
				lasso = new CanvasPolygon(Color.Empty, canvas.ContrastingColor);
				lasso.Selectable = false;
                
				double x = canvas.objectx(e.X);
				double y = canvas.objecty(e.Y);
				Point3d pt = new Point3d(x, y);
				lasso.AddPoint(pt);
				// The lasso starts with two equal points so the last point can be dragged as the
				// open edge.
				lasso.AddPoint(pt);
				
				canvas.Add(lasso, null);
				// Without Shift or Control a new lasso replaces the selection; with either key it
				// extends it.
				if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) == 0)
				{
				    Editor.UnselectAll();
				}
			}
			else
			{
                Editor.EditorCursor = rotateCursor;
				// The first drag increment is measured from the press point, converted to object
				// coordinates.
				mousePoint.Set(canvas.objectx(xpressed), canvas.objecty(ypressed), 0.0);
                if (Editor != null)
                {
                    // Every rotation step until release falls into this block; the counter lets
                    // release close it.
                    Editor.BeginUndoBlock("rotation");
                    openUndoBlocks++;
                }
			}
	
			return false;
		}

		/// <summary>
		/// Rotation turns objects to arbitrary angles, so grid snapping is reported as off for this
		/// tool.
		/// </summary>
		public override bool IsSnap2GridEnabled() {
			return false;
		}

		/// <summary>
		/// Handles a left press on a drawn object; a press on a canvas object without a rendered
		/// node returns false. The undo block is opened before the box test, so it also opens when
		/// the press later turns into a lasso.
		/// </summary>
		internal bool MousePressedRotate(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			if (canvasObject != null && canvasObject.RenderedObject != null)
			{
				objectPressed = canvasObject.RenderedObject;
				TheCanvas = canvasObject.TheCanvas;
                Editor.EditorCursor = rotateCursor; 
                
				// When no center marker exists yet, the first press places the center at the
				// weighted centroid of the current selection.
				if (centerPointObject == null)
				{
					ArrayList selection = Editor.Selection;
				    if( selection != null && selection.Count > 0 )
				    {
				      CenterPointAtCOM = selection;
				    }
				}
				
				xpressed = e.X;
				ypressed = e.Y;
				TheCanvas = canvasObject.TheCanvas;

                // The first drag increment is measured from the press point.
                mousePoint.Set(TheCanvas.objectx(xpressed), TheCanvas.objecty(ypressed), 0.0);
                if (Editor != null)
                {
                    Editor.BeginUndoBlock("rotation");
                    openUndoBlocks++;
                }
                if (rotationRectangle != null)
                {
                    BoundingBox bCanvasRectangle = rotationRectangle.BBox;
                    if (TheCanvas.objecty(e.Y) > bCanvasRectangle.Bottom && TheCanvas.objecty(e.Y) < bCanvasRectangle.Top && TheCanvas.objectx(e.X) > bCanvasRectangle.Left && TheCanvas.objectx(e.X) < bCanvasRectangle.Right)
                    {
                        insideRectanglePressed = true;
                    }
                }

				if (!(insideRectanglePressed))
				{
                    if (canvasObject != null && canvasObject.RenderedObject != null)
                    {
                        objectPressed = canvasObject.RenderedObject;
                    }

                    // Pressing an unselected object without Shift or Control starts a new
                    // selection. Pressing an already selected object keeps the group, so the whole
                    // group can be dragged round.
                    if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) == 0
                        && !canvasObject.Selected)
                    {
                        Editor.UnselectAll();
                    }

					// Set only when this press changed the selection; only then does the center
					// move to the pressed item.
					bool pickedSomething = false;
                    if (canvasObject != null && !canvasObject.Selected)
					{
                        // Pressing an unhighlighted fragment falls back to the canvas handler and
                        // starts a lasso.
                        if (objectPressed is Fragment && !canvasObject.Highlighted)
                        {
                            return MousePressedRotate(e, TheCanvas);
                        }
                        else if ((Control.ModifierKeys & (Keys.Shift | Keys.Control)) == 0)
                        {
                            Editor.SelectObject(objectPressed);
                        }
                        else
                        {
                            Editor.SelectObject(objectPressed);

                            // With a modifier key the pressed item joins the selection while its
                            // whole fragment is unselected, so only the part is rotated.
                            Fragment fragment = (Fragment)objectPressed.GetParent(Fragment.OTYPE);
                            if (fragment != null)
                            {
                                Editor.UnselectObject(fragment);
                            }
                        }
                        pickedSomething = true;
					}
                    else if (canvasObject != null && canvasObject.Selected && (Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0)
					{
                        if (!(objectPressed is Fragment))
                        {
                            Editor.UnselectObject(objectPressed);
                        }
                        pickedSomething = true;
					}

                    if (pickedSomething)
                    {
                        double x = TheCanvas.objectx(xpressed);
                        double y = TheCanvas.objecty(ypressed);

                        // The center goes to the middle of a pressed bond; for example, atoms at
                        // (0,0) and (2,0) give a center of (1,0). The box is then removed, since
                        // the center sits on the structure.
                        if (objectPressed is Bond)
                        {
                            ChemGraphicsObject atomPress0 = ((Bond)objectPressed).GetAtom(0);
                            Atom atomPress1 = ((Bond)objectPressed).GetAtom(1);
                            double xBondCenter = (atomPress0.Xyz.x + atomPress1.Xyz.x) / 2;
                            double yBondCenter = (atomPress0.Xyz.y + atomPress1.Xyz.y) / 2;

                            setRotateCenterPoint(xBondCenter, yBondCenter);
                            if (rotationRectangle != null)
                            {
                                rotationRectangle.Destroy();
                            }
                        }
                        else if (objectPressed is Atom)
                        {
                            ChemGraphicsObject atomPressed = (Atom)objectPressed;
                            double xAtom = atomPressed.Xyz.x;
                            double yAtom = atomPressed.Xyz.y;

                            setRotateCenterPoint(xAtom, yAtom);
                            if (rotationRectangle != null)
                            {
                                rotationRectangle.Destroy();
                            }
                        }
                        else
                        {
                            // For other items the center is the press point, and a new box is
                            // drawn there.
                            setRotateCenterPoint(x, y);
                            drawRotationBoxAt(x, y, TheCanvas);
                        }
                    }

				}
				// Clears the set left by the last rotation so the next drag records a new one.
				transTool.chemGraphicsObjects = null;
				return true;
			}
			
			return false;
		}

        /// <summary>
        /// Object release: when the object belongs to a selected fragment, every child of that
        /// fragment is unselected, leaving the fragment as the selection. It then finishes through
        /// the canvas handler, using the canvas stored at press time.
        /// </summary>
        internal bool MouseReleasedRotate(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
        {
            Molecule molecule = ((MoleculeRenderer)canvasObject.TheCanvas).Molecule;
            transTool.CleanUpAfterSnapTo(molecule);
            Fragment f = canvasObject.GetRenderedFragment();
            if (f != null && canvasObject.Selected)
            {
                ArrayList childTypes = f.ChildrenTypes;
                if (childTypes != null)
                {
                    for (int i = 0; i < childTypes.Count; i++)
                    {
                        NodeProperty nodeProperty = (NodeProperty)childTypes[i];
                        if (nodeProperty != null)
                        {
                            ArrayList gToolCO = f.GetChildrenOfType(nodeProperty);
                            if (gToolCO != null)
                            {
                                for (int j = 0; j < gToolCO.Count; j++)
                                {
                                    Node n = (Node)gToolCO[j];
                                    Editor.UnselectObject(n);
                                }
                            }
                        }
                    }
                }
            }
            if (canvasObject != null) { 
                return MouseReleasedRotate(e, TheCanvas); 
            } else { 
                return true; 
            }
        }

		/// <summary>
		/// Canvas release: clears snap marks and the label, restores highlighting and handled
		/// types, applies the lasso result, places the center for a click or lasso, re-fuses moved
		/// atoms, closes the undo blocks and resets the gesture state.
		/// </summary>
		internal bool MouseReleasedRotate(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			double x, y, xPressed, yPressed;

            Molecule molecule = ((MoleculeRenderer)canvas).Molecule;
            transTool.CleanUpAfterSnapTo(molecule);
			DestroyRatioLabel();
			Highlighting = true;
            toolObjectTypes = LassoImplTool.SelectAllButRings;
            // Only a lasso drag sets this; the lasso tool filters the objects and the editor then
            // selects the result.
            if (lastSelectedObjects != null)
            {
                object selectionTool = Editor.GetTool(typeof(LassoImplTool), true);
                if (selectionTool != null)
                {
                    Editor.SelectObjects(((LassoImplTool)selectionTool).UnselectNonFragObject(lastSelectedObjects, Editor));
                }
            }
			// x and y stay in pixels for the click test; xPressed and yPressed are object
			// coordinates for placing the box. For example, a press at (100,100) released at
			// (105,108) moves less than 10 on both axes and counts as a click.
			x = e.X;
			y = e.Y;
			xPressed = canvas.objectx(xpressed);
			yPressed = canvas.objecty(ypressed);
			// Releases that move less than 10 pixels on both axes count as a click: the rotation
			// center is placed at the press point instead of rotating.
			double rotThreshold = 10;
			if (!(rotating))
			{
				if (Math.Abs(x - xpressed) < rotThreshold && Math.Abs(y - ypressed) < rotThreshold)
				{
					if (objectPressed == null)
					{
						drawRotationBoxAt(xPressed, yPressed, canvas);
                        setRotateCenterPoint(xPressed, yPressed);
					}
					// After a plain lasso, the center moves to the single atom joining the
					// selection to the rest of the structure, or to the selection's centroid when
					// there is no such atom.
					if (lasso != null && (Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != Keys.Control))
					{
                        ArrayList selection = Editor.Selection;
                        if (selection != null && selection.Count > 0)
                        {
                            Atom connectAtom = findConnectAtom(selection);
                            if (connectAtom == null)
                            {
                                CenterPointAtCOM = selection;
                            }
                            else
                            {
                                double x1 = connectAtom.Xyz.x;
                                double y1 = connectAtom.Xyz.y;
                                setRotateCenterPoint(x1, y1);
                                if (rotationRectangle != null)
                                {
                                    rotationRectangle.Destroy();
                                }
                            }
                        }
					}
				}
				else
				{
					// After a lasso drag, the same centre rule as for a click applies. The test
					// compares the whole modifier state, so Shift and Control held together still
					// count as a plain lasso.
					if (lasso != null && (Control.ModifierKeys != Keys.Shift && Control.ModifierKeys != Keys.Control))
					{
                        ArrayList selection = Editor.Selection;
					    if( selection != null && selection.Count > 0 )
					    {
                            Atom connectAtom = findConnectAtom(selection);
                            if (connectAtom == null)
                            {
                                CenterPointAtCOM = selection;
                            }
                            else
                            {
                                double x1 = connectAtom.Xyz.x;
                                double y1 = connectAtom.Xyz.y;
                                setRotateCenterPoint(x1, y1);
                                if (rotationRectangle != null)
                                {
                                    rotationRectangle.Destroy();
                                }
                            }
					    }
					}
				}
			}
            

            if (transTool.chemGraphicsObjects != null)
            {
                // Walk backwards because non-atom entries are removed while fragment atoms are
                // appended; appended atoms lie beyond the current index and are never revisited.
                // Only atoms reach FuseMolecule.
                for (int i = transTool.chemGraphicsObjects.Count - 1; i >= 0; i--)
                {
                    ChemGraphicsObject cgo = (ChemGraphicsObject)transTool.chemGraphicsObjects[i];
                    if (!(cgo is Atom))
                    {
                        if (cgo is Fragment)
                        {
                            ArrayList atoms = ((Fragment)cgo).GetChildrenOfType(Atom.OTYPE);
                            if (atoms != null)
                            {
                                for (int j = 0; j < atoms.Count; j++)
                                {
                                    Atom atom = (Atom)atoms[j];
                                    
                                    if (!(transTool.chemGraphicsObjects.Contains(atom)))
                                    {
                                        transTool.chemGraphicsObjects.Add(atom);
                                    }
                                }
                            }
                        }
                        transTool.chemGraphicsObjects.RemoveAt(i);
                    }
                }

                // The moved atoms are copied into the buffer and the copy on transTool is dropped,
                // so the next drag records a fresh one.
                interesting.Clear();
                interesting.AddRange(transTool.chemGraphicsObjects);
                transTool.FuseMolecule(Editor.Molecule, interesting, -1, null, false, null, true);
                transTool.chemGraphicsObjects = null;
            }	

			// Closes the undo block opened on press, whether or not the press became a rotation.
			if (rotating)
			{
				// Emptied so the next drag gathers its own set; without a drag nothing was
				// gathered, so there is nothing to clear.
				rotatingObjects.Clear();
				// After a bond-driven rotation, the pressed bond is unselected and the fixed atom
				// and box are dropped.
				if (rotateCenterAtom != null)
				{
					if (objectPressed is Bond)
					{
						Editor.UnselectObject(objectPressed);
					}
					rotateCenterAtom = null;
					if (rotationRectangle != null)
					{
						rotationRectangle.Destroy();
					}
				}
			}
            // Closes the block whether the press opened it through the canvas handler or the
            // object handler.
            while (Editor != null && openUndoBlocks > 0)
            {
                Editor.EndUndoBlock();
                openUndoBlocks--;
            }
			// Clears the highlight left on the pressed object's first canvas object.
			if (objectPressed != null)
			{
				CanvasObject co = canvas.GetFirstCanvasObjectForNode(objectPressed);
				if (co != null && co.Highlighted)
				{
					co.Highlight = false;
				}
			}
			if (rotating)
			{
				rotating = false;
			}
			if (lasso != null && canvas != null)
			{
				canvas.Remove(lasso);
				lasso = null;
			}
			// Reset so the next press tests the box again.
			insideRectanglePressed = false;
			return true;
		}
		
		/// <summary>
		/// Canvas drag has three modes. It grows the lasso and reselects; or, on the first event
		/// after a box press, it gathers rotatingObjects without turning anything; or, once
		/// rotating, it turns them. It returns false when none of these applies.
		/// </summary>
		internal bool MouseDraggedRotate(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			if (!(rotating))
			{
				if (lasso != null)
				{
					// Negative screen coordinates are clamped to zero so the lasso stays within
					// the canvas.
					lasso.AddPoint(canvas.objectx(e.X > 0 ? e.X : 0), canvas.objecty(e.Y > 0 ? e.Y : 0));
					ArrayList encompased = canvas.FindObjectsContainedBy(lasso, true);
					if (encompased != null)
					{
						// Rings are removed from the lasso result because the tool does not select
						// them.
						for (int i = encompased.Count - 1; i >= 0; i--)
						{
							if (((CanvasObject)encompased[i]).GetRenderedOfType(typeof (Ring)) != null)
							{
								encompased.RemoveAt(i);
							}
						}
					}
					
					// Objects that the lasso held on the previous event but no longer encloses are
					// unselected, so shrinking the lasso shrinks the selection.
					if (lastSelectedObjects != null)
					{
						foreach (CanvasObject co in lastSelectedObjects)
						{
							if (!(encompased.Contains(co)))
							{
								co.Unselect();
							}
						}
					}
					
					canvas.Select(encompased);
					lastSelectedObjects = encompased;
					return true;
				}
					
				else if (insideRectanglePressed == true)
				{
					// Non-bond items join rotatingObjects directly, and each bond adds its two
					// atoms once. For example, a selection of bond A-B followed by atom B gives
					// rotatingObjects B then A, because B is already present when the bond's atoms
					// are added.
					ArrayList selection = Editor.Selection;
					ArrayList atoms = null;
					if (selection != null && selection.Count > 0)
					{
						lastSelection = selection;
					    for (int i = 0, selectionCountCount = selection.Count; i < selectionCountCount; i++)
					    {
					        ChemGraphicsObject chemGraphicsObject = (ChemGraphicsObject) selection[i];
					        if (chemGraphicsObject is Bond)
					        {
					            if (atoms == null)
					            {
					                atoms = new ArrayList();
					            }

					            atoms.Add(chemGraphicsObject);
					        }
					        else
					        {
					            rotatingObjects.Add(chemGraphicsObject);
					        }
					    }

					    if (atoms != null)
					    {
					        for (int i = 0, atomsCount = atoms.Count; i < atomsCount; i++)
					        {
					            Bond bond = (Bond) atoms[i];
					            if (bond != null)
					            {
					                Atom a1 = bond.GetAtom(0);
					                Atom a2 = bond.GetAtom(1);
					                if (rotatingObjects.IndexOf(a1) < 0)
					                {
					                    rotatingObjects.Add(a1);
					                }
					                if (rotatingObjects.IndexOf(a2) < 0)
					                {
					                    rotatingObjects.Add(a2);
					                }
					            }
					        }
					    }
					}
					else
					{
					    // With nothing selected, the molecule's fragments, reaction signs and the
					    // listed graphics are all turned.
					    CALSARIX.Draw.Nodes.Node.ChildIterator moduleselection = ((MoleculeRenderer) canvas).Molecule.getChildIterator(new NodeProperty[] 
                        { 
                            CALSARIX.Draw.Chemistry.Fragment.OTYPE,
							CALSARIX.Draw.Chemistry.ReactionPlus.OTYPE,
							CALSARIX.Draw.Chemistry.ReactionArrow.OTYPE,
							CALSARIX.Draw.Chemistry.GraphicsArc.OTYPE,
							CALSARIX.Draw.Chemistry.GraphicsCircularArc.OTYPE,
							CALSARIX.Draw.Chemistry.GraphicsLine.OTYPE,
							CALSARIX.Draw.Chemistry.GraphicsSpline.OTYPE,
							CALSARIX.Draw.Chemistry.GraphicsPolygon.OTYPE,							
							CALSARIX.Draw.Chemistry.GraphicsBracketRect.OTYPE
                        }, true);

                        while (moduleselection.MoveNext())
					    {
					        rotatingObjects.Add(moduleselection.Current);
					    }
					}

					// From the next event on, the rotation branch runs; this event itself turns
					// nothing.
					rotating = true;
					Highlighting = false;
                    toolObjectTypes = selectNone;
				}
			}
			else
			{
				// The center comes from the XYZ property of centerPoint. ptPerp lies one unit
				// below the plane at the center and serves as the reference for the signed angle.
				Point3d ptCenter = (Point3d) centerPoint.GetProperty(ChemGraphicsObject.XYZ);
				Point3d ptPerp = new Point3d(ptCenter.x, ptCenter.y, -1);
				Point3d ptCurrent = new Point3d(canvas.objectx(e.X), canvas.objecty(e.Y));
				
				// Angle is measured from the previous mouse point, not from the press point, so
				// each drag event yields only the increment since the last event; mousePoint is
				// advanced at the end of this branch to keep that true.
				double angleRatio = ptCenter.Angle(mousePoint, ptCurrent, ptPerp);
                //while moving mouse for rotation, the label should be shifted
				CreateRatioLabel(ptCenter.x + SkcWriter.MIN_OBJECT_DISTANCE,  ptCenter.y + SkcWriter.MIN_OBJECT_DISTANCE, angleRatio, canvas);
				if (rotatingObjects != null)
				{
					for (int i = 0, rotatingObjectsCount = rotatingObjects.Count; i < rotatingObjectsCount; i++)
					{
						ChemGraphicsObject cgo = (ChemGraphicsObject) rotatingObjects[i];
					    
						// Parent fragment, used to skip objects whose fragment is already turning.
						Fragment fragCGO = cgo.GetParent(Fragment.OTYPE) as Fragment;

						// Skip any object whose parent fragment is also in the rotating set, since
						// rotating the fragment already moves it; rotating it again would double
						// the angle.
						if ( fragCGO == null || (cgo is Fragment) || rotatingObjects.IndexOf(fragCGO) <= (-1) )
						{

                            // Atoms are turned one by one, except those covered by a rotating
                            // superatom group.
                            if (cgo is Atom)
                            {
                                bool insideExpandedSuper = false;
                                // Superatom groups that contain this atom.
                                ArrayList parents = ((Atom)cgo).GetParentsOfType(Sgroup.OTYPE);
                                if (parents != null && parents.Count > 0)
                                {
                                    foreach (Sgroup sgroup in parents)
                                    {
                                        // An atom inside a contracted superatom group that is
                                        // itself being rotated is moved by the group, so rotating
                                        // the atom too would turn it twice.
                                        if (sgroup.Type == "SUP" && !sgroup.ExpandedFlag && rotatingObjects.Contains(sgroup))
                                        {
                                            insideExpandedSuper = true;
                                            break;
                                        }
                                    }
                                }
                                if (!insideExpandedSuper)
                                {
                                    ((Atom)cgo).Rotate(ptCenter, (-angleRatio * Math.PI / 180));
                                }
                            }
                            else if (cgo is Fragment)
                            {
                                ((Fragment)cgo).Rotate(ptCenter, (-angleRatio * Math.PI / 180));
                            }
                            else if (cgo is Sgroup)
                            {
                                // Data groups are tested by their TYPE property.
                                Sgroup sgroup = (Sgroup)cgo;
                                string type = sgroup.GetStringProperty(Sgroup.TYPE);
                                // A data group is skipped only when it has relative placement and
                                // one of its children is already rotating, because then it follows
                                // that child.
                                if (!("DAT".Equals(type)) || !(isChildIncludedInVector(sgroup)))
                                {
                                    ((Sgroup)cgo).Rotate(ptCenter, (-angleRatio * Math.PI / 180));
                                }
                            }

                            else if (cgo is ReactionArrow)
                            {
                                ((ReactionArrow)cgo).Rotate(ptCenter, (-angleRatio * Math.PI / 180));
                            }
                            else if (cgo is ReactionPlus)
                            {
                                ((ReactionPlus)cgo).Rotate(ptCenter, (-angleRatio * Math.PI / 180));
                            }
                            else if (cgo != null)
                            {
                                // Any other object type uses the general Rotate. The angle goes
                                // from degrees to radians with its sign reversed; for example, 15
                                // degrees becomes about -0.2618.
                                cgo.Rotate(ptCenter, (-angleRatio * Math.PI / 180));
                            }
						}
					}
					
					if (transTool.chemGraphicsObjects == null)
					{
						// Kept so the release handler can re-fuse the moved atoms with the
						// molecule; set only on the first rotating event of a drag.
						transTool.chemGraphicsObjects = rotatingObjects.Clone() as ArrayList;
					}
				}
				// Must stay after the rotation loop: the next event measures its increment from
				// here. Moving it earlier would make every increment zero.
				mousePoint = ptCurrent;
				return true;
			}
			
			// Reached when there is no lasso, the press was not inside the box and no rotation has
			// started.
			return false;
		}

		/// <summary>
		/// Removes the angle label and resets the running angle, so the next drag's label starts at
		/// 0. Release and CleanUpRotate call it.
		/// </summary>
		private void DestroyRatioLabel()
		{
			angle = 0.0;
			if (rotationLabel != null)
			{
				rotationLabel.Destroy();
				rotationLabel = null;
			}
		}

		/// <summary>
		/// Rebuilds the angle label at (x, y) with the running total. The cast to int truncates
		/// toward zero, so -170.6 shows as -170.
		/// </summary>
		private void CreateRatioLabel(double x, double y, double ratio, Canvas pCanvas)
		{
			if (rotationLabel != null)
			{
				rotationLabel.Destroy();
				rotationLabel = null;
			}

			// The label shows the running total of the increments, wrapped into the range -180 to
			// 180. For example 170 plus 20 gives 190, which becomes -170.
			angle = angle + ratio;
			if (angle > 180)
			{
				angle = angle - 360;
			}
			if (angle < - 180)
			{
				angle = angle + 360;
			}

		    // Text sizes - screen pixels should be constant
		    rotationLabel = new CanvasText(x, y, (float)(0.4 / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT * SkcWriter.POINTS_PER_OBJECT_UNIT), pCanvas, System.String.Empty + (int) angle + "°", 8, FontFamily.GenericSansSerif, FontStyle.Regular, Color.Black);

			// Not selectable, so the lasso never picks it up; it is still drawn while the view
			// pans.
			rotationLabel.Selectable = false;
            rotationLabel.DrawWhenPanning = true;
			pCanvas.Add(rotationLabel, null);
		}

		/// <summary>
		/// Object drag: on the first event it gathers rotatingObjects, either for a box press or
		/// for a press on an object, then always delegates to the canvas handler. Because rotating
		/// is already true by then, this first event also turns the objects, unlike the canvas
		/// path.
		/// </summary>
		internal bool MouseDraggedRotate(System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			if (insideRectanglePressed && !(rotating))
			{
				ArrayList selection = Editor.Selection;
				ArrayList atoms = null;
				if (selection != null && selection.Count > 0)
				{
                    // Text and stereo group entries are taken out of the selection so they are not
                    // rotated with it.
                    RemoveStereoObjects(selection);
					lastSelection = selection;
					// A single selected atom or graphic rotates its whole parent fragment; a
					// single bond turns only the part on one side of it around one end atom.
					if(selection.Count == 1)
					{
						Node n = (Node)selection[0];
						if(n is Fragment)
							rotatingObjects.Add((Fragment)n);
						else if(!(n is Bond))
						{
						    Fragment f = (Fragment)n.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
						    if (f != null)
						        rotatingObjects.Add(f);
						}
						else if (n is Bond)
						    RotateBond(n as Bond, true);
					}
				    else
					{
					    // With several items selected, bonds give their end atoms once each, and
					    // everything else is added as is.
					    for (int i = 0, selectionCount = selection.Count; i < selectionCount; i++)
					    {
					        ChemGraphicsObject chemGraphicsObject = (ChemGraphicsObject) selection[i];
					        if (!(chemGraphicsObject is Bond))
					        {
					            rotatingObjects.Add(chemGraphicsObject);
					        }
					        else
					        {
					            if (atoms == null)
					            {
					                atoms = new ArrayList();
					            }
					            atoms.Add(chemGraphicsObject);
					        }
					    }

					    if (atoms != null)
					    {
					        for (int i = 0, atomsCount = atoms.Count; i < atomsCount; i++)
					        {
					            Bond bond = (Bond) atoms[i];
					            if (bond != null)
					            {
					                Atom a1 = bond.GetAtom(0);
					                Atom a2 = bond.GetAtom(1);
					                if (rotatingObjects.IndexOf(a1) < 0)
					                {
					                    rotatingObjects.Add(a1);
					                }
					                if (rotatingObjects.IndexOf(a2) < 0)
					                {
					                    rotatingObjects.Add(a2);
					                }
					            }
					        }
					    }
					}
				}
				else
				{
					CALSARIX.Draw.Chemistry.Molecule molecule = ((MoleculeRenderer)TheCanvas).Molecule;
					Node moduleselection = molecule;
					ArrayList fragments = moduleselection.GetChildrenOfType(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
					ArrayList reasPluses = moduleselection.GetChildrenOfType(CALSARIX.Draw.Chemistry.ReactionPlus.OTYPE);
					ArrayList reasArrows = moduleselection.GetChildrenOfType(CALSARIX.Draw.Chemistry.ReactionArrow.OTYPE);
				
					if (fragments != null)
					{
						for (int i = 0, fragmentsCount = fragments.Count; i < fragmentsCount; i++)
						{
							Fragment fragment = (Fragment) fragments[i];
							if (fragment != null)
							{
								rotatingObjects.Add(fragment);
							}
						}
					}

					if (reasPluses != null)
					{
						for (int i = 0, reasPlusesCount = reasPluses.Count; i < reasPlusesCount; i++)
						{
							ReactionPlus reasPlus = (ReactionPlus) reasPluses[i];
							if (reasPlus != null)
							{
								rotatingObjects.Add(reasPlus);
							}
						}
					}
					
					if (reasArrows != null)
					{
						for (int i = 0, reasArrowsCount = reasArrows.Count; i < reasArrowsCount; i++)
						{
							ReactionArrow reasArrow = (ReactionArrow) reasArrows[i];
							if (reasArrow != null)
							{
								rotatingObjects.Add(reasArrow);
							}
						}
					}
				}
				rotating = true;
				Highlighting = false;
                toolObjectTypes = selectNone;
			}
			else if (lasso == null && !(rotating))
			{
				ArrayList selection = Editor.Selection;
				ArrayList atoms = null;
				if (selection != null && selection.Count > 0)
				{
                    RemoveStereoObjects(selection);
					lastSelection = selection;
					if(selection.Count == 1)
					{
						// A lone item without a parent fragment turns by itself; a lone bond is
						// handled by RotateBond with inside set to false.
						Node n = (Node)selection[0];
						if(n is Fragment)
							rotatingObjects.Add((Fragment)n);
						else if(!(n is Bond))
						{
						    Fragment f = (Fragment)n.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
						    if (f != null)
						        rotatingObjects.Add(f);
						    else if (n is ChemGraphicsObject)
						        rotatingObjects.Add(n);
						}
						else if (n is Bond)
						    RotateBond(n as Bond, false);
					}
				    else
					{
					    for (int i = 0, selectionCount = selection.Count; i < selectionCount; i++)
					        if (selection[i] is ChemGraphicsObject)
					        {
					            ChemGraphicsObject chemGraphicsObject = (ChemGraphicsObject) selection[i];
					            if (!(chemGraphicsObject is Bond))
					            {
					                rotatingObjects.Add(chemGraphicsObject);
					            }
					            else
					            {
					                if (atoms == null)
					                {
					                    atoms = new ArrayList();
					                }
					                atoms.Add(chemGraphicsObject);
					            }
					        }

					    if (atoms != null)
					    {
					        for (int i = 0, atomsCount = atoms.Count; i < atomsCount; i++)
					        {
					            Bond bond = (Bond) atoms[i];
					            if (bond != null)
					            {
					                Atom a1 = bond.GetAtom(0);
					                Atom a2 = bond.GetAtom(1);
					                if (rotatingObjects.IndexOf(a1) < 0)
					                {
					                    rotatingObjects.Add(a1);
					                }
					                if (rotatingObjects.IndexOf(a2) < 0)
					                {
					                    rotatingObjects.Add(a2);
					                }
					            }

					        }
					    }
					}
				}
				rotating = true;
				Highlighting = false;
                toolObjectTypes = selectNone;
			}
			// Runs the canvas handler, which turns the objects using the canvas of the dragged
			// object.
			return MouseDraggedRotate(e, canvasObject.TheCanvas);
		}

        /// <summary>
        /// Walks backward, so removing an entry never shifts an index that has not been visited
        /// yet.
        /// </summary>
        private void RemoveStereoObjects(ArrayList selection)
        {
            if (selection != null)
            {
                for (int i = selection.Count - 1; i >= 0; i--)
                {
                    Node n = selection[i] as Node;
                    if (n is ChemText || n is StereoGroup)
                    {
                        selection.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the bond end that stays fixed from the side of the press, puts the center there,
        /// removes the box and adds to rotatingObjects the moving atom plus the atoms that
        /// getSelectedPartOfAtoms returns from it. The side is tested against the line through the
        /// bond's box center perpendicular to the bond.
        /// </summary>
        private void RotateBond(Node bond, bool inside)
        {
            Atom bondAtom1 = ((Bond)bond).GetAtom(0);
            Atom bondAtom2 = ((Bond)bond).GetAtom(1);
            CALSARIX.Draw.Utils.Point3d pt1 = bondAtom1.Xyz;
            CALSARIX.Draw.Utils.Point3d pt2 = bondAtom2.Xyz;

            // The bond's first canvas object gives the box whose center splits the bond into two
            // halves.
            CanvasObject bondCanvasObject = Editor.Renderer.GetFirstCanvasObjectForNode(bond);

            BoundingBox box = bondCanvasObject.BBox;
            double xCenterClick = box.Left + (box.Width / 2);
            double yCenterClick = box.Bottom + (box.Height / 2);
            double slopeBond = ((pt1.y - pt2.y) / (pt1.x - pt2.x));

                    // A vertical bond divides by 0.00001 instead of zero; for example, atoms at
                    // (0,0) and (0,2) give a slope of -200000. A horizontal bond gets slope
                    // 0.00001, so 1/slope stays finite.
                    if (pt1.x == pt2.x)
                    {
                        slopeBond = (pt1.y - pt2.y) / 0.00001;
                    }
                    if (pt1.y == pt2.y)
                    {
                        slopeBond = 0.00001;
                    }

            // Intercept of the line through the bond's box center, used to tell which side of the
            // bond the press fell on.
            double perpBond = yCenterClick + (1 / slopeBond) * xCenterClick;

            // For a horizontal bond the side test uses x only; the inside flag reverses which atom
            // becomes the center.
            if (pt1.y == pt2.y)
            {
                // The atom with the smaller x; a tie picks the first atom.
                Atom leftAtom = null;
                if (bondAtom1.Xyz.x <= bondAtom2.Xyz.x)
                {
                    leftAtom = bondAtom1;
                }
                else if (bondAtom1.Xyz.x > bondAtom2.Xyz.x)
                {
                    leftAtom = bondAtom2;
                }
                // With inside true, a press right of the center keeps the left atom fixed, and a
                // press left of it keeps the right atom fixed; inside false swaps this. For
                // example, a bond from x=0 to x=2 pressed at 1.5 with inside true fixes the atom
                // at x=0.
                if ((inside && TheCanvas.objectx(xpressed) > xCenterClick) || (!inside && TheCanvas.objectx(xpressed) < xCenterClick))
                {
                    rotateCenterAtom = leftAtom;
                }
                else
                {
                    rotateCenterAtom = ((Bond)bond).GetOtherAtom(leftAtom);
                }
            }
            else
            {
                // lowestAtom holds the atom with the larger y; a tie picks the first atom.
                Atom lowestAtom = null;
                if (bondAtom1.Xyz.y >= bondAtom2.Xyz.y)
                {
                    lowestAtom = bondAtom1;
                }
                else if (bondAtom1.Xyz.y < bondAtom2.Xyz.y)
                {
                    lowestAtom = bondAtom2;
                }

                // The press side picks the fixed atom: presses above the perpendicular keep the
                // lower atom fixed, otherwise the upper one. Only atoms on the far side of the
                // bond then rotate.
                if ((-1 / slopeBond * TheCanvas.objectx(xpressed) + perpBond) > TheCanvas.objecty(ypressed))
                {
                    rotateCenterAtom = lowestAtom;
                }
                else
                {
                    rotateCenterAtom = ((Bond)bond).GetOtherAtom(lowestAtom);
                } 
            }

            // The center sits on the fixed atom, so the box is removed.
            if (rotateCenterAtom != null)
            {
                xCenterClick = rotateCenterAtom.Xyz.x;
                yCenterClick = rotateCenterAtom.Xyz.y;
                setRotateCenterPoint(xCenterClick, yCenterClick);
                if (rotationRectangle != null)
                {
                    rotationRectangle.Destroy();
                }
            }

            if (rotateCenterAtom != null)
            {
                // When getSelectedPartOfAtoms returns null, neither those atoms nor the moving
                // atom are added, and nothing turns.
                ArrayList foundAtoms = getSelectedPartOfAtoms((Bond)bond, (Fragment)((Bond)bond).GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE), ((Bond)bond).GetOtherAtom(rotateCenterAtom), false);
                if (foundAtoms != null)
                {
                    for (int i = 0, foundAtomsCount = foundAtoms.Count; i < foundAtomsCount; i++)
                    {
                        rotatingObjects.Add(foundAtoms[i]);
                    }
                    rotatingObjects.Add(((Bond)bond).GetOtherAtom(rotateCenterAtom));
                }
            }
        }

		/// <summary>
		/// Arrow keys move the selection through the editor; other keys go to the base tool.
		/// </summary>
		public override bool KeyDown(KeyEventArgs ev, Canvas canvas) {

            // Tests a bit of the key code against the Alt flag, not the modifier state.
            if ((ev.KeyCode & Keys.Alt) != 0)
            {
                Editor.EditorCursor = Cursors.Default;
            }
            if (Editor.MoveWithArrowKey(ev, canvas))
            {
                return true;
            }

			return base.KeyDown(ev, canvas);
		}

		/// <summary>
		/// Tests a bit of the key code against the Control flag; when set, it shows the hand cursor
		/// and leaves the key unhandled. Otherwise the canvas handler takes the key.
		/// </summary>
		public override bool KeyDown(KeyEventArgs ev, CanvasObject canvasObject) {
            if ((ev.KeyCode & Keys.Control) != 0)
            {
                Editor.EditorCursor = Cursors.Hand;
                return false;
            }
			else if(canvasObject.TheCanvas != null)
			    return KeyDown(ev, canvasObject.TheCanvas);

			return base.KeyDown(ev, canvasObject);
		}
		
		/// <summary>
		/// C moves the center to the renderer's object origin inside its own undo block. V or H
		/// turns the fragment of a single selected bond so that the bond becomes vertical or
		/// horizontal; with no single selected bond, nothing happens.
		/// </summary>
		public override bool KeyUp(KeyEventArgs e, Canvas canvas)
		{
			if (e.KeyCode == Keys.C)
			{
                if (Editor != null)
                {
                    Editor.BeginUndoBlock("Set rotation point to COM");
                }
                MoleculeRenderer rr = Editor.Renderer;
				// Places the center at the renderer's object origin and shows the box there.
				double x = rr.XOriginObj;
				double y = rr.YOriginObj;
                setRotateCenterPoint(x, y);
					
				drawRotationBoxAt(x, y, rr);
                if (Editor != null)
                {
                    Editor.EndUndoBlock();
                }
			}
            else if (e.KeyCode == Keys.V)
            {
                Bond bond = RotateBondAction.FindSingleSelectedBond(Editor);
                if (bond != null)
                    RotateBondAction.RotateFragmentAlignBond(bond, "vertical", Editor, TheCanvas);
            }
            else if (e.KeyCode == Keys.H)
            {
                Bond bond = RotateBondAction.FindSingleSelectedBond(Editor);
                if (bond != null)
                    RotateBondAction.RotateFragmentAlignBond(bond, "horizontal", Editor, TheCanvas);
            }

            // Always reports the key as handled, including keys other than C, V and H.
            return true;
		}

		/// <summary>
		/// Keys pressed over an object behave exactly as over the canvas.
		/// </summary>
		public override bool KeyUp(KeyEventArgs e, CanvasObject canvasObject)
		{
			return KeyUp(e, canvasObject.TheCanvas);
		}

		private bool isAllSelected(ArrayList atoms)
		{
			bool allSelected = true;
			if (atoms != null)
			{
				for (int i = 0, atomsCount = atoms.Count; i < atomsCount; i++)
				{
					Atom atom = (Atom) atoms[i];
					CanvasObject c = Editor.Renderer.GetFirstCanvasObjectForNode(atom);
					if (c != null && !(c.Selected))
					{
						allSelected = false;
						return allSelected;
					}
				}
			}
			return allSelected;
		}

		private void selectFragment(ArrayList selected)
		{
			if (selected != null && selected.Count == 1)
			{
				Node n = (Node)selected[0];
				Fragment f = null;
				if(!(n is Fragment))
				{
				    f = (Fragment)n.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
				}
			}
		}

		/// <summary>
		/// Creates the per-tool state, including centerPoint as a ChemObject whose XYZ property
		/// holds the rotation center. It also loads the cursor if it is missing, and is safe to
		/// call on every Init.
		/// </summary>
		internal virtual void Preinit()
		{
			// Runs the setup only once, since transTool is set here and never cleared.
			if (transTool == null)
			{
				lastSelection = new ArrayList();
				centerPoint = new ChemObject(CALSARIX.Draw.Chemistry.ChemObject.OTYPE_STEXT);
				mousePoint = new Point3d();
				rotatingObjects = new ArrayList();

				transTool = new TranslateObjectTool(Editor, null);				
			}
            if (rotateCursor == null)
            {
                InitCursor();
            }
		}
		
		/// <summary>
		/// Activates the tool: sets up this tool and the flip tool, shows the cursor and places the
		/// center by the same rule a lasso release uses, so an existing selection can be turned
		/// right away.
		/// </summary>
		public override bool Init()
		{
			Preinit();
			if (flipTool != null)
			{
				flipTool.Preinit ();
			}
			
			Editor.EditorCursor = rotateCursor;
			ArrayList selection = Editor.Selection;
		    if( selection != null && selection.Count > 0 )
		    {
		        Atom connectAtom = findConnectAtom(selection);
		        if (connectAtom == null)
		        {
		            CenterPointAtCOM = selection;
		        }
		        else
		        {
		            double x1 = connectAtom.Xyz.x;
		            double y1 = connectAtom.Xyz.y;
		            setRotateCenterPoint(x1, y1);
		            if (rotationRectangle != null)
		            {
		                rotationRectangle.Destroy();
		            }
		        }

		    }
			toolObjectTypes = LassoImplTool.SelectAllButRings;
			return true;
		}

		/// <summary>
		/// Object types the editor passes to this tool; which set is reported depends on the
		/// current gesture, as described for toolObjectTypes.
		/// </summary>
		public override NodeProperty[] HandledObjectTypes
		{
			get
			{
                return toolObjectTypes;
			}
		}

		/// <summary>
		/// Sets the center to a weighted centroid of the given nodes. A fragment adds its box
		/// center once per atom, an item with XYZ adds that point, a text adds its center and a
		/// bond adds its midpoint. For example, a bond (0,0)-(2,0) and an atom at (4,3) sum to
		/// (5,3) with n = 2, giving a center of (2.5,1.5).
		/// </summary>
		private ArrayList CenterPointAtCOM
		{
		    set
			{
				Point3d COM = new Point3d();
				if (value != null)
				{
					int count = value.Count;
					int n = 0;
					Point3d ptTemp = new Point3d();
					for (int i = 0; i < count; i++)
					{
						Node item = (Node)value[i];
						if (item is ChemGraphicsObject)
						{
							// A fragment is not a text or a bond, so it also reaches the XYZ
							// branch below and adds that point when its XYZ property is set.
							if (item is Fragment)
							{
								BoundingBox b = Editor.Renderer.GetFirstCanvasObjectForNode(item).BBox;
								double x = b.Left + (b.Width / 2);
								double y = b.Bottom + (b.Height / 2);
								ptTemp.Set(x, y, 0);
								ArrayList atoms = item.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE);
								if (atoms != null)
								{
									for (int j = atoms.Count - 1; j >= 0; j--)
									{
										COM.Add(ptTemp);
									}
									n += atoms.Count;
								}
								else 
								{
									COM.Add(ptTemp);
									n++;
								}
							}
							
							if (item is GraphicsSkText)
							{
							    if ((item as GraphicsSkText).ObjectCenter != null)
							    {
							        COM.Add((item as GraphicsSkText).ObjectCenter);
							        n++;
							    }
							}
							else if (!(item is Bond))
							{
							    Point3d xyz = (Point3d)item.GetProperty(ChemGraphicsObject.XYZ);
							    if (xyz != null)
							    {
							        COM.Add(xyz);
							        n++;
							    }
							}
							else if (item is Bond)
							{
							    ChemGraphicsObject atom0 = ((Bond)item).GetAtom(0);
							    Atom atom1 = ((Bond)item).GetAtom(1);
							    double xBondCenter = (atom0.Xyz.x + atom1.Xyz.x) / 2;
							    double yBondCenter = (atom0.Xyz.y + atom1.Xyz.y) / 2;
							    Point3d bondCenter = new Point3d(xBondCenter, yBondCenter);
							    COM.Add(bondCenter);
							    n++;
							}
						}
					}
					// Each fragment contributes its bounding box center once per atom it holds, so
					// larger fragments weigh more. If no item contributed a point n is 0 and the
					// scale is a division by zero.
					COM.Scale(1.0 / n);
					setRotateCenterPoint(COM.x, COM.y);

                    if (rotationRectangle != null)
                    {
                        rotationRectangle.Destroy();
                    }
				}
			}
		}

		/// <summary>
		/// Looks for the one atom that links the selection to unselected structure. Unselected
		/// neighbours inside a contracted abbreviation are ignored. For example, with A and B
		/// selected and B bonded to an unselected C, C is returned; if B were bonded to unselected
		/// C and D, B itself would be returned while no other candidate had been recorded yet.
		/// </summary>
		private CALSARIX.Draw.Chemistry.Atom findConnectAtom(ArrayList selection)
		{
			ArrayList retVal = new ArrayList();
			
			for (int i = 0, selectionCount = selection.Count; i < selectionCount; i++)
			{
				if (selection[i] is ChemGraphicsObject)
				{
					ChemGraphicsObject atomPressed = (ChemGraphicsObject) selection[i];
					if (atomPressed is Atom)
					{
						ArrayList bonds = ((Atom)atomPressed).Bonds;
						ArrayList connectedAtoms = new ArrayList();
						if (bonds != null)
						{
							for (int j = 0, bondsCount = bonds.Count; j < bondsCount; j++)
							{
								Atom tempAtom = ((Bond)bonds[j]).GetOtherAtom(((Atom)atomPressed));
								if (Editor != null && Editor.Renderer != null)
								{
									List<CanvasObject> canvObjs = Editor.Renderer.GetCanvasObjectsForNode(tempAtom);
									bool tempAtomSelected = false;
									if (canvObjs != null)
									{
										for (int k = 0, canvObjsCount = canvObjs.Count; k < canvObjsCount; k++)
										{
											CanvasObject canvObj = canvObjs[k];
											if (canvObj != null && canvObj.Selected)
											{
												tempAtomSelected = true;
												break;
											}
										}
									}
						
									if (!tempAtomSelected && connectedAtoms.IndexOf(tempAtom) < 0 &&
										 !(Sgroup.ObjectInContractedAbbrev(tempAtom)))
									{
										connectedAtoms.Add(tempAtom);
									}
								}
							}
						}
						// An atom with more than one unselected neighbour is taken as the
						// connecting atom, but only while no candidate has been recorded yet.
						if (retVal.Count < 1 && retVal.IndexOf((Atom)atomPressed) < 0 && connectedAtoms != null && connectedAtoms.Count > 1)
						{
							retVal.Add((Atom)atomPressed);
						}
						else
						{
							for (int k = 0, connectedAtomsCount = connectedAtoms.Count; k < connectedAtomsCount; k++)
							{
							    Atom atom = (Atom) connectedAtoms[k];
							    if (retVal.IndexOf(atom) < 0)
							    {
							        retVal.Add(atom);
							    }
							}
						}
					}
					else if (atomPressed is Bond)
					{
						// For a selected bond, each unselected end atom becomes a candidate.
						ArrayList atoms = ((Bond)atomPressed).Atoms;
					    if (atoms != null)
					    {
					        for (int i1 = 0, atomsCount = atoms.Count; i1 < atomsCount; i1++)
					        {
					            Atom atom = (Atom) atoms[i1];
					            if (atom != null && Editor != null && Editor.Renderer != null)
					            {
					                List<CanvasObject> canvObjs = Editor.Renderer.GetCanvasObjectsForNode(atom);
					                bool tempAtomSelected = false;
					                if (canvObjs != null)
					                {
					                    for (int j = 0, canvObjsCount = canvObjs.Count; j < canvObjsCount; j++)
					                    {
					                        CanvasObject canvObj = canvObjs[j];
					                        if (canvObj != null && canvObj.Selected)
					                        {
					                            tempAtomSelected = true;
					                            break;
					                        }
					                    }
					                }
					                if (!tempAtomSelected && 
					                    retVal.IndexOf(atom) < 0 && 
					                    !(Sgroup.ObjectInContractedAbbrev(atom)))
					                {
					                    retVal.Add(atom);
					                }
					            }
					        }
					    }
					}
				}
			}
			// A connecting atom is returned only when exactly one candidate exists; zero or
			// several candidates leave the center to the centroid.
			if (retVal.Count == 1)
			{
				return (Atom)retVal[0];
			}
			return null;
		}

		/// <summary>
		/// True only for a group with relative data placement where some child is itself rotating
		/// or belongs to a rotating fragment; such a group follows that child.
		/// </summary>
		private bool isChildIncludedInVector(Sgroup sgroup)
		{
			if (!(sgroup.DataRelativePlacementFlag))
			{
				return false;
			}
			ArrayList childTypes = sgroup.ChildrenTypes;
			if (childTypes != null)
			{
				for (int i = 0, childTypesCount = childTypes.Count; i < childTypesCount; i++)
				{
					NodeProperty nodeProperty = (NodeProperty) childTypes[i];
					ArrayList children = sgroup.GetChildrenOfType(nodeProperty);
					if (children != null)
					{
						for (int j = 0, childrenCount = children.Count; j < childrenCount; j++)
						{
							ChemGraphicsObject child = (ChemGraphicsObject) children[j];
							if (rotatingObjects.IndexOf(child) >= 0)
							{
							    return true;
							}
							else
							{
							    foreach (ChemGraphicsObject cgo in rotatingObjects)
							    {
							        if (cgo is Fragment && cgo.HasChild(child))
							        {
							            return true;
							        }
							    }
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Removes the angle label, the center marker and the rotation box from the canvas.
		/// </summary>
		internal void CleanUpRotate()
		{
			DestroyRatioLabel();
			
			if (centerPointObject != null)
			{
				centerPointObject.Destroy();
			}

			if (rotationRectangle != null)
			{
				rotationRectangle.Destroy();
			}
		}
		
		/// <summary>
		/// Deactivates the tool: clears rotate and flip markers, resets the cursor and redraws the
		/// renderer.
		/// </summary>
		public override void CleanUp ()
		{
			CleanUpRotate ();
			// Flip state is cleaned as well, since the right button uses the flip tool.
			flipTool.CleanUpFlip ();
			
			MoleculeRenderer mr = Editor.Renderer;
			Editor.EditorCursor = Cursors.Default;

			if (mr != null)
			{
				mr.UpdateContents();
				mr.ParentComponent.Refresh();
			}
		}
	}
}
