/*
 * Lets the user move selected chemistry objects on the editor canvas by dragging them. A press
 * resolves the object under the pointer and the current selection into chemGraphicsObject or
 * chemGraphicsObjects. Each drag event then moves them by the pointer increment through DoDrag and
 * TranslateChemGraphicsObjects, moves an outline rectangle, or passes a copy of the selection to
 * Windows Forms drag-and-drop. While moving, CreateAppearanceOfFusion previews fusion by nesting
 * nearby atoms under moved atoms; on release CleanUpAfterSnapTo undoes that nesting before fusion,
 * valence checks and R-group or arrow delegation run. The first drag opens an undo block and the
 * canvas-level release closes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Tool that moves the selected objects of the structure editor.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class TranslateObjectTool : EditorTool
    {
        /// <summary>
        /// Shared by every instance because it is static, hence the lock in
        /// TranslateChemGraphicsObjects. It is cleared at the start of each multi-selection
        /// translation step and records each Chiral node already moved in that step. A chiral label
        /// reached both through its fragment and as a listed object therefore moves only once per
        /// step.
        /// </summary>
        private static ArrayList movedChirals = new ArrayList();
        /// <summary>
        /// Stays null between drags. DoDrag and MouseDragged set it to selectFragment or
        /// selectFragments, depending on whether the molecule holds one forward reaction arrow.
        /// MouseReleased and the finally block of the drag-and-drop path reset it to null.
        /// HandledObjectTypes returns it as it stands.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.NoChange)]
        private NodeProperty[] toolObjectTypes;

        /// <summary>
		/// Does user can move or draw.
		/// </summary>
		internal bool Enabled = true;

		/// <summary>
		/// Filter that suppresses mouse move messages while dragging.
		/// </summary>
		private FilterMouseMove _fmm = new FilterMouseMove();
		
		/// <summary>
		/// Mouse event
		/// </summary>
		internal MouseEventArgs mousePressedEvent = null;

        /// <summary>
        /// last mouse event
        /// </summary>
        internal MouseEventArgs lastMouseEvent = null;

        /// <summary>
		/// whether to find the group for a fragment for dragging a structure(from template panel)
		/// </summary>
		internal bool FindGroupForFragment = false;

        /// <summary>
        /// The item that the mouse was pressed on
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal ChemGraphicsObject chemGraphicsObject = null;

        /// <summary>
        /// Scratch list for FindNearestNonChildAtomWithin. It holds atoms that are taken out of the
        /// molecule during one search, and it is emptied again once they are added back.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal ArrayList retVector = null;

        /// <summary>
        /// Multi-selection being moved; when it is null, only chemGraphicsObject moves.
        /// MousePressed fills it, sets it to null when the pressed object is outside the selection
        /// and Shift is up, and MouseReleased sets it to null again after fusing.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal ArrayList chemGraphicsObjects = null;

        /// <summary>
        /// The mouse event at which the drag started.
        /// </summary>
        private MouseEventArgs pressedAt;

        /// <summary>
        /// Outline rectangle shown while dragging a large selection.
        /// </summary>
        private CanvasRectangle rect;

        /// <summary>
        /// Original coordinates of atoms, used to restore them when a fusion is declined.
        /// </summary>
        [CleanupHint(CleanupHint.Hint.ClearList)]
        private Hashtable coordTable = new Hashtable();

        /// <summary>
        /// Specifices the TypeName, Property pair to be handled by this tool
        /// </summary>
        public static readonly NodeProperty[] selectFragment = new NodeProperty[] { CALSARIX.Draw.Chemistry.Rgroup.OTYPE };

        /// <summary>
        /// Specifices the TypeName, Property pair for the RGroup and Reaction Arrow
        /// </summary>
        public static readonly NodeProperty[] selectFragments = new NodeProperty[] { CALSARIX.Draw.Chemistry.Rgroup.OTYPE, CALSARIX.Draw.Chemistry.ReactionArrow.OTYPE };

		/// <summary>
		/// Constructor for the TranslateObjectTool
		/// </summary>
		/// <param name="editor">Editor module for the Workspace</param>
		/// <param name="w">The Tool widget for the tool being defined</param>
        public TranslateObjectTool(GenericEditorModule editor, Widget w)
			: base(editor, w)
		{             
			// A user setting can replace the default outline threshold of 200. The value is
			// applied only when it is present, non-empty and parses as an integer; otherwise the
			// default is kept. For example, "50" makes a 51-node selection drag as an outline.
			string smallerBoundBoxLimitStr = DrawUtil.GetUserKey("Persistency.DragOutlineLimit");
			int smallerBoundBoxOutlineLimit;
			if(!string.IsNullOrEmpty(smallerBoundBoxLimitStr)
			   && int.TryParse(smallerBoundBoxLimitStr, out smallerBoundBoxOutlineLimit))
				LimitForRectDrag = smallerBoundBoxOutlineLimit;
		}

        /// <summary>
        /// returns the array of tool objects to be translated.
        /// </summary>
        /// <seealso cref="EditorTool.HandledObjectTypes"/>
        public override NodeProperty[] HandledObjectTypes
        {    
            // Returns null whenever no drag has set the handled types, because the field is
            // cleared at the end of every drag.
            get 
            {
                return toolObjectTypes;
            }
        }

		/// <summary>
		/// Gets whether a drag is in progress.
		/// </summary>
		public bool IsDragging
		{
			// Becomes true on the first MouseDragged of a gesture and is reset on press and at the
			// end of the canvas-level release.
			get { return dragging; }
		}
		
		/// <summary>
		/// MouseDragged shows an outline rectangle instead of moving the structure live only when
		/// the selection has strictly more nodes than this limit and Editor.EnableDragOutline is
		/// on. With 200, a selection of 200 nodes still moves live and one of 201 uses the outline.
		/// </summary>
		private int LimitForRectDrag = 200;
		private System.DateTime lastUpdate = System.DateTime.Now;

        /// <summary>
		/// Call back for MousePressed event for the TranslateObjectTool
		/// </summary>
		/// <param name="e">MouseEventArgs for MousePressed event</param>
		/// <param name="canvasObject">The canvas object that the event occurred on</param>
        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
			#region Fix to Alt Key Dragging, #PDB 3007022
			// Before anything else, each selected node for which the renderer's HaveSelectedParent
			// returns true is stored in Editor.TranslatedSelection. The canvas-level MouseReleased
			// later adds the atoms and bonds from that list to the valence check and then sets it
			// to null. When there is no editor or renderer, the previous value is left alone.
			if (Editor != null && Editor.Renderer != null)
			{
				ArrayList selectedItems = Editor.Selection;
				ArrayList parentlessSelected = new ArrayList();

				foreach(Node n in selectedItems)
				{
					if(Editor.Renderer.HaveSelectedParent(n))
					{
						parentlessSelected.Add(n);
					}
				}
				Editor.TranslatedSelection = parentlessSelected;
			}
			#endregion

            Canvas canvas = canvasObject.TheCanvas;

            // The canvas overload resets pressedAt, lastMouseEvent, dragging and
            // chemGraphicsObject. It therefore has to run before the hit object is resolved below,
            // or it would wipe that result.
            MousePressed(e, canvasObject.TheCanvas);

            // With FindGroupForFragment set, a fragment resolves to its root FragmentGroup; a
            // sequence unit that is the only unit of its sequence resolves to the sequence.
            chemGraphicsObject = GetChemGraphicsObjectChild(canvasObject, FindGroupForFragment, true);
            //to select a single node/sequence (only) if Ctrl button pressed for selection
            if (!(chemGraphicsObject is Fragment) && (System.Windows.Forms.Control.ModifierKeys & Keys.Control) != 0)
            {
                // With Ctrl held on anything but a fragment, the lasso tool's fragment-sequence
                // parent replaces the hit object when one exists; a null result keeps the original
                // hit.
                ChemGraphicsObject temp = LassoTool.GetFragmentSequenceParent(canvasObject);
                if (temp != null)
                    chemGraphicsObject = temp;

            }

            // Gathers everything currently selected on the canvas, already expanded into atoms and
            // sgroups, so the branches below can decide whether the drag moves one object or the
            // list.
            chemGraphicsObjects = SelectedChemGraphicsObjects(canvas, chemGraphicsObject, FindGroupForFragment);

            //chemGraphicsObject not in selected objects, unselect selectedobjects by LassoTool.SelectObjects
            if (chemGraphicsObjects.Contains(chemGraphicsObject) == false &&
                (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) == 0)
            {
                // First of three outcomes. The pressed object lies outside the selection and Shift
                // is up, so every gathered object is unselected and the list is dropped, leaving a
                // single-object drag of chemGraphicsObject.
                int n;
                for (n = 0; n < chemGraphicsObjects.Count; n++)
                {
                    Node node = (Node)chemGraphicsObjects[n];
                    this.Editor.UnselectObject(node);
                }
                chemGraphicsObjects = null;
            }
            //chemGraphicsObject in selected objects and Shift key pressed
            else if ((System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
            {
                //not found
                if (chemGraphicsObjects.IndexOf(chemGraphicsObject) < 0)
                {
                    //chemGraphicsObject is fragment or bond, select all the atoms belong to them and selected sgroupss
                    if (chemGraphicsObject is Fragment || chemGraphicsObject is Bond)
                    {
                        // Shift-click on an unselected fragment or bond adds its atoms to the
                        // list. From its parent sgroups it also adds the atoms of an unexpanded
                        // "SUP" sgroup, or the sgroup itself when it is neither "SUP" nor "DAT"
                        // and has bonds.
                        ArrayList atoms = ((ChemObject)chemGraphicsObject).Atoms;
                        ArrayList sgroups = chemGraphicsObject.GetParentsOfType(Sgroup.OTYPE);
                        if (sgroups != null && sgroups.Count > 0)
                        {
                            for (int i = 0, n = sgroups.Count; i < n; i++)
                            {
                                Sgroup parentSgroup = (Sgroup)sgroups[i];
                                if ("SUP".Equals(parentSgroup.GetStringProperty(Sgroup.TYPE)) && !parentSgroup.ExpandedFlag)
                                {
                                    ArrayList supAtoms = parentSgroup.GetChildrenOfType(Atom.OTYPE);
                                    if (supAtoms != null)
                                    {
                                        for (int j = 0; j < supAtoms.Count; j++)
                                        {
                                            Atom atom = (Atom)supAtoms[j];
                                            if (!chemGraphicsObjects.Contains(atom))
                                                chemGraphicsObjects.Add(atom);
                                        }
                                    }
                                }
                                else if (!"SUP".Equals(parentSgroup.Type) && !"DAT".Equals(parentSgroup.Type) && parentSgroup.BondCount > 0)
                                {
                                    if (!chemGraphicsObjects.Contains(parentSgroup))
                                        chemGraphicsObjects.Add(parentSgroup);
                                }
                            }
                        }
                        if (atoms != null)
                        {
                            for (int j = 0; j < atoms.Count; j++)
                            {
                                Atom atom = (Atom)atoms[j];
                                if (!chemGraphicsObjects.Contains(atom))
                                    chemGraphicsObjects.Add(atom);
                            }
                        }
                    }
                    else
                        chemGraphicsObjects.Add(chemGraphicsObject);
                    // After the clicked object has joined the list, clearing chemGraphicsObject
                    // makes DoDrag, fusion and release treat the drag as a multi-selection. If
                    // Shift is held on an object already in the list, both fields stay set and
                    // translation still uses the list, because it is checked first.
                    chemGraphicsObject = null;
                }
            }
            //chemGraphicsObject indelxed found
            else
            {
                // The pressed object is already part of the selection and Shift is up, so the
                // whole list moves and no single object is tracked.
                chemGraphicsObject = null;
            }

            return false;
        }

        /// <summary>
        /// Get selected chemous ojects in canvas object
        /// </summary>
        /// <param name="canvas">selected canvas</param>
        /// <param name="chemGraphicsObject">chemous group</param>
        /// <param name="findGroupForFragment">whether to find the group for a fragment for dragging a structure(from template panel)</param>
        /// <returns>The selected objects.</returns>
        public static ArrayList SelectedChemGraphicsObjects(Canvas canvas,
                                                            ChemGraphicsObject chemGraphicsObject,
                                                            bool findGroupForFragment)
        {
            // Walks every canvas object and resolves each selected one with
            // GetChemGraphicsObjectChild. The result is empty, never null, when nothing is
            // selected. Every insertion checks for an existing entry, so the list holds no
            // duplicates.
            ArrayList canvasObjects = canvas.CanvasObjects;
            ArrayList selectedChemGraphicsObjects = new ArrayList();

            for (int i = 0; i < canvasObjects.Count; i++)
            {
                CanvasObject current = (CanvasObject)canvasObjects[i];
                if (current.Selected)
                {
                    ChemGraphicsObject child = TranslateObjectTool.GetChemGraphicsObjectChild(
                        current, findGroupForFragment, true);
                    // Non-chemistry children, such as other graphics, skip the expansion below and
                    // are added only by the final step.
                    if (child is ChemObject)
                    {
                        ChemObject chemObject = (ChemObject)child;
                        if (chemObject is Fragment || chemObject is Bond)
                        {
                            if (chemObject is Fragment)
                            {
                                if (!selectedChemGraphicsObjects.Contains(chemObject))
                                    selectedChemGraphicsObjects.Add(chemObject);
                            }
                            else
                            {
                                // A selected bond brings in its parent sgroups and its atoms. For
                                // example, a bond between C1 and C2 with no sgroups yields C1, C2
                                // and then the bond itself.
                                ArrayList atoms = chemObject.Atoms;
                                ArrayList sgroups = chemObject.GetParentsOfType(Sgroup.OTYPE);
                                if (sgroups != null && sgroups.Count > 0)
                                {
                                    for (int k = 0, n = sgroups.Count; k < n; k++)
                                    {
                                        Sgroup parentSgroup = (Sgroup)sgroups[k];
                                        // An unexpanded "SUP" sgroup is added as a whole. Any
                                        // other sgroup is added only when it is not "DAT" and has
                                        // bonds.
                                        if ("SUP".Equals(parentSgroup.GetStringProperty(Sgroup.TYPE)) && !parentSgroup.ExpandedFlag)
                                        {
                                            if (selectedChemGraphicsObjects.IndexOf(parentSgroup) < 0)
                                                selectedChemGraphicsObjects.Add(parentSgroup);
                                        }
                                        else if (!"SUP".Equals(parentSgroup.Type) && !"DAT".Equals(parentSgroup.Type) && parentSgroup.BondCount > 0)
                                        {
                                            if (!selectedChemGraphicsObjects.Contains(parentSgroup))
                                                selectedChemGraphicsObjects.Add(parentSgroup);
                                        }
                                    }
                                }
                                if (atoms != null)
                                {
                                    for (int j = 0; j < atoms.Count; j++)
                                    {
                                        CALSARIX.Draw.Chemistry.Atom a = (CALSARIX.Draw.Chemistry.Atom)atoms[j];
                                        // Atoms inside a contracted abbreviation are left out.
                                        // Without Shift, the atom equal to the passed
                                        // chemGraphicsObject is also skipped.
                                        if (selectedChemGraphicsObjects.IndexOf(a) < 0 && !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(a))
                                            if (a != chemGraphicsObject || (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
                                            { 
                                                if (!selectedChemGraphicsObjects.Contains(a))
                                                    selectedChemGraphicsObjects.Add(a);
                                            }
                                    }
                                }
                            }
                        }
                    }
                    // Every resolved child is added after its expansion, so a bond appears after
                    // its atoms, while atoms, sgroups and other objects arrive here directly.
                    if (child != null && !selectedChemGraphicsObjects.Contains(child))
                        selectedChemGraphicsObjects.Add(child);
                }
            }
            return selectedChemGraphicsObjects;
        }

        /// <summary>
		/// Call back for MousePressed event for the TranslateObjectTool
		/// </summary>
		/// <param name="e">MouseEventArgs for MousePressed event</param>
		/// <param name="canvas">The canvas that the event occurred on</param>
        public override bool MousePressed(MouseEventArgs e, Canvas canvas)
        {            
            // All three fields start at the press event. lastMouseEvent then advances with each
            // drag step, while pressedAt keeps the origin for Shift axis locking and
            // mousePressedEvent keeps it for the outline translation on release.
            pressedAt = lastMouseEvent = mousePressedEvent = e;
            chemGraphicsObject = null;
            // Highlighting stays off during the gesture; both release paths turn it back on.
            this.Highlighting = false;
			dragging = false;
            return false;
        }

        /// <summary>
        /// Returns the object child the given canvasobject.
        /// </summary>
        /// <param name="canvasObject">CavasObject to get the child of.</param>
        /// <param name="findGroupForFragment">Whether to find the fragment group.</param>
        /// <param name="findSequenceForSingSequenceUnit">Whether to find the sequnce for single sequence unit.</param>
        /// <returns>The Child object of the given canvasobject.</returns>
        public static ChemGraphicsObject GetChemGraphicsObjectChild(CanvasObject canvasObject, bool findGroupForFragment, bool findSequenceForSingSequenceUnit)
        {
            // Returns null when the canvas object renders nothing or renders something that is not
            // a ChemGraphicsObject.
            if (canvasObject.RenderedObject != null && canvasObject.RenderedObject is ChemGraphicsObject)
            {
                ChemGraphicsObject chemGraphicsObject = (ChemGraphicsObject)canvasObject.RenderedObject;
                FragmentGroup group = FragmentGroup.GetRootFragmentGroup(chemGraphicsObject);
                // The root group replaces the object only when the caller asks for it and the
                // object is a fragment; a bond or atom inside a grouped fragment is returned
                // unchanged.
                if (findGroupForFragment && group != null && chemGraphicsObject is Fragment)
                    return group;

                // Only a one-unit sequence is promoted: with a SequenceList count of 1 the
                // Sequence is returned, and with a count of 3 the unit itself is returned.
                if(findSequenceForSingSequenceUnit && chemGraphicsObject is SequenceUnit)
                {
                    Sequence seq = (chemGraphicsObject as SequenceUnit).Sequence;
                    if (seq != null && seq.SequenceList.Count == 1)
                        return seq;
                }

                return chemGraphicsObject;
            }
            return null;
        }


		/// <summary>
		/// Boolean flag to determine if an object can be moved (applies to atoms, etc).
		/// </summary>
		private bool dragging = false;

        /// <summary>
		/// Overridden to implement dragging for the tool.  For most tools the changes are implemented here, but allows specific
		/// behavior in inheriting tool classes.
		/// </summary>
		public override bool MouseDragged(MouseEventArgs e, CALSARIX.Draw.Rendering.CanvasObject canvasObject)
		{
			// Dragging on an object behaves exactly like dragging on its canvas; only the canvas
			// is used.
			return MouseDragged(e, canvasObject.TheCanvas);
		}
        
        /// <summary>
		/// Call back for MouseDragged event for the TranslateObjectTool
		/// </summary>
		/// <param name="e">MouseEventArgs for MouseDragged event</param>
		/// <param name="canvas">The canvas that the event occurred on</param>
		public override bool MouseDragged(MouseEventArgs e, CALSARIX.Draw.Rendering.Canvas canvas)
		{
			// While Enabled is false, drag events do nothing and return false.
			if (Enabled)
			{
				// The filter stays installed only for the span of this call, including the modal
				// DoDragDrop below. Every path that returns a value removes it first, and the
				// drag-and-drop path removes it at the end.
				Application.AddMessageFilter(_fmm);
			    
				// canvas.Dragging follows the Alt key on every event. When it is set, the
				// drag-and-drop path below skips DoDragDrop and goes straight to the canvas
				// release.
				if(!canvas.Dragging && (System.Windows.Forms.Control.ModifierKeys & Keys.Alt) != 0)
					canvas.Dragging = true;
				else if(canvas.Dragging && (System.Windows.Forms.Control.ModifierKeys & Keys.Alt) == 0)
					canvas.Dragging = false;
                #region lock x - or y axis by dragging with Shift key
				// Shift pins the pointer to the dominant axis from the press point. For a press at
				// (100,100) and a pointer at (130,110), |30| > |10| keeps x and pins y, giving
				// (130,100); on a tie, x is pinned instead.
				if (pressedAt != null && (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
				{
					if (Math.Abs(pressedAt.X - e.X) > Math.Abs(pressedAt.Y - e.Y))
						e = new MouseEventArgs(e.Button, e.Clicks, e.X, pressedAt.Y, e.Delta);
					else
						e = new MouseEventArgs(e.Button, e.Clicks, pressedAt.X, e.Y, e.Delta);
				}
                #endregion
                // Only the first drag event of a gesture opens the "translation" undo block and
                // marks the renderer as dragging. The canvas-level MouseReleased closes the block
                // and clears both flags.
                if (!dragging)
				{
					Editor.BeginUndoBlock("translation");
					dragging = true;
					if(!Editor.Renderer.isDragging)
                        Editor.Renderer.isDragging = true;
				}
				// Incremental path. It is taken while this tool's drag-and-drop is running or when
				// no multi-selection list exists, and it moves either the outline rectangle or the
				// held object by the pointer step.
				if (draggingStructure || chemGraphicsObjects == null)
				{
                    bool isDragged;
                    if (rect != null)
                    {
						// With an outline shown, only the rectangle follows the pointer; the
						// structure itself is moved once on release, by the total distance from
						// mousePressedEvent.
						CALSARIX.Draw.Utils.Point3d startP=canvas.GetObjectCoordinate(lastMouseEvent.X, lastMouseEvent.Y);
						CALSARIX.Draw.Utils.Point3d endP=canvas.GetObjectCoordinate(e.X, e.Y);
						lastMouseEvent = e;
						double xDelta=endP.x-startP.x;
						double yDelta=endP.y-startP.y;
                        rect.Translate(xDelta, yDelta);
                        isDragged = true;
                    }
                    else
                    {
                        // DoDrag moves the objects by the step and advances lastMouseEvent; the
                        // refresh shows the new positions.
                        isDragged = DoDrag(canvas, e);
                        Editor.Renderer.Refresh();
                    }
					Application.RemoveMessageFilter(_fmm);
					return isDragged;
				}
				else
				{
					// Multi-selection path. Any outline from an earlier event is discarded and
					// rebuilt from the current selection's bounding box, so the rectangle never
					// accumulates.
					if (rect != null)
					{
						canvas.Remove(rect);
						rect=null;
					}
					if (Editor.EnableDragOutline && Editor.Selection.Count > LimitForRectDrag)
					{
						BoundingBox panelArea = Editor.GetSelectionBoundingbox(Editor.Selection);
						rect = new CanvasRectangle(panelArea.Left, panelArea.Top, panelArea.Right, panelArea.Bottom);
						rect.LineWidth=5;
						rect.FillColor=Color.Transparent;
						canvas.Add(rect, null);
					}
					// When the selection can be expressed as a molecule, a copy with perceived
					// fragments becomes the drag-and-drop payload. Otherwise the selection is
					// moved directly through DoDrag.
					Molecule reusableMtm = Editor.GetSelectionAsMolecule(chemGraphicsObjects);
					if(reusableMtm!=null)
					{
						Molecule copy = reusableMtm.Copy;
						Fragment.PerceiveFragments(copy);

						// While this flag is set, MouseDragOver on this canvas moves the selection
						// with the pointer. The finally block clears it.
						draggingStructure = true;

						// One visible forward reaction arrow in the copy makes the tool handle
						// both R-groups and reaction arrows; otherwise it handles R-groups only.
						if (CheckReactionArrowForReagent(copy))
						{
							toolObjectTypes = selectFragments;
						}
						else
						{
							toolObjectTypes = selectFragment;
						}
						this.Editor.Integrator.UseDefaultCursors=false;
						this.Editor.EditorCursor = Cursors.Hand;

						try
						{
							// DoDragDrop blocks until the drop ends. Its drag-over events reach
							// MouseDragOver, which moves the selection in place on this canvas.
							if (!canvas.Dragging)
							{
								(this.Editor.FindForm() as IIntegrator).UseDefaultCursors=true;

								DragDropEffects dde = (this.Editor.Integrator as Form).DoDragDrop(
									copy, DragDropEffects.Copy|DragDropEffects.Move);

								// When the drop target reports Copy or Move, the source structure
								// loses its stereo flags and stereo groups, and its nodes are
								// destroyed through DeleteSupport. The stereo groups are removed
								// back to front so removal does not shift entries that have not
								// been visited yet.
								if (dde==DragDropEffects.Copy || dde==DragDropEffects.Move)
								{
									// the drag dropped successfully on another control

									reusableMtm.DestroyStereoFlags ();
									
									ArrayList stereoGroups = reusableMtm.GetChildrenOfType(StereoGroup.OTYPE);
									if(stereoGroups != null)
                                        for(int i = stereoGroups.Count - 1; i >= 0; i--)
										{
											StereoGroup child = stereoGroups[i] as StereoGroup;
											reusableMtm.RemoveChild(child);
										}
									DeleteSupport.DestroyNodeChildren(reusableMtm,Editor);
									Editor.Renderer.Refresh();
								}
							}
							// Runs whether or not DoDragDrop was started, and passes the last
							// recorded pointer event to the canvas release.
							canvas.MouseReleased(this, lastMouseEvent);
						}
                        finally
                        {
                            // Runs whether the drop succeeds, is cancelled or throws. It clears
                            // the handled types and the drag-and-drop flag and restores the arrow
                            // cursor and default cursors.
                            toolObjectTypes = null;
							draggingStructure = false;
							this.Editor.EditorCursor = Cursors.Arrow;
							this.Editor.Integrator.UseDefaultCursors=true;
						}
					}
					else
					{
						bool isDragged = DoDrag(canvas, e);
						Application.RemoveMessageFilter(_fmm);
						return isDragged;
					}
				}
				// Reached only after the drag-and-drop path; that path then returns false.
				Application.RemoveMessageFilter(_fmm);
			}
			
			return false;
		}

		/// <summary>
		/// checks for a react arrow, is visible and has one reactant or one product, return true if found, used to 
        /// determine if reagents of a reaction should be selected instead of just fragments
		/// </summary>
		/// <param name="copy">The molecule to check.</param>
		/// <returns>true if the molecule holds a single solid forward reaction arrow.</returns>
		private bool CheckReactionArrowForReagent(Molecule copy)
		{	
			// Returns true only when the molecule is a reaction with exactly one reaction arrow,
			// and that arrow points right, uses the filled-triangle style and has FailedArrow set
			// to None. A null molecule, a non-reaction or two arrows give false.
			bool isRA=false;
            
			if (copy==null)
				return false;

			if(!copy.IsReaction())
				return false;
            
			ArrayList arrows=copy.GetChildrenOfType(CALSARIX.Draw.Chemistry.ReactionArrow.OTYPE);
			
			if(arrows!=null && arrows.Count==1)
				//there is only one react arrow in the system
			{
				CALSARIX.Draw.Chemistry.ReactionArrow cX=copy.GetChild(CALSARIX.Draw.Chemistry.ReactionArrow.OTYPE) as CALSARIX.Draw.Chemistry.ReactionArrow;
				if(cX!=null 
				   && cX.ArrowDir==CALSARIX.Draw.Chemistry.ReactionArrow.ARROW_RIGHT 
				   && cX.ArrowStyle==ArrowStyleType.FilledTriangle && cX.FailedArrow==FailedArrowType.None)
				{
					//must be forward reaction
					isRA=true;
				}
			}  
			return isRA;
			
		}

		/// <summary>
		/// A selection dragged over its own canvas (the drag-and-drop started in MouseDragged) moves with the pointer.
		/// </summary>
		public override bool MouseDragOver(DragEventArgs dragEvent, CALSARIX.Draw.Rendering.Canvas canvas)
		{
			// Acts only while this tool's own drag-and-drop runs. The drop effect is set to Move,
			// the screen point is converted to client coordinates of the canvas's parent
			// component, and the point is fed to DoDrag as a synthetic left-button event.
			if (!draggingStructure) return false;
			dragEvent.Effect = DragDropEffects.Move;
			Point p = canvas.ParentComponent.PointToClient(new Point(dragEvent.X, dragEvent.Y));
			bool isDragged = DoDrag(canvas, new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
			canvas.Refresh();
			return isDragged;
		}

		private bool draggingStructure=false;

		///<summary>
		///	Performs the actual drag; returns true if a drag took place.
		///</summary>
		private bool DoDrag(CALSARIX.Draw.Rendering.Canvas canvas, MouseEventArgs e)
		{
			// The handled types are recomputed on every step from the live editor molecule, not
			// from the dragged copy.
			Editor.EditorCursor = Cursors.Hand;
			
			if(CheckReactionArrowForReagent(Editor.Molecule))
			{
				toolObjectTypes = selectFragments;
			}
			else
			{
				toolObjectTypes = selectFragment;
			}
			
			// When nothing is held, nothing moves, false is returned and lastMouseEvent stays put,
			// so the next step measures from the older point.
			if (chemGraphicsObject != null || chemGraphicsObjects != null)
			{
				if(canvas==null)return false;
				// The movement is the step from the previous pointer position, in object
				// coordinates, not the distance from the press. For example, object points
				// (1.0,1.0) then (1.4,0.9) give dx = 0.4 and dy = -0.1.
				Point3d st=canvas.GetObjectCoordinate(lastMouseEvent.X, lastMouseEvent.Y);
				Point3d end = canvas.GetObjectCoordinate(e.X, e.Y);

                // With an outline rectangle present, the structure is not moved here; only
                // lastMouseEvent advances.
                if (rect == null)
                {
                    double dx = end.x - st.x;
                    double dy = end.y - st.y;
                    TranslateChemGraphicsObjects(chemGraphicsObjects, chemGraphicsObject, Editor, dx, dy);
                    // Unless Ctrl is held, fusion is previewed within 15 percent of the renderer's
                    // ObjectLength. For example, an ObjectLength of 1.5 gives a tolerance of
                    // 0.225.
                    if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) != Keys.Control)
                    {
                        double tolerance = (0.15) * Editor.Renderer.ObjectLength;
                        CreateAppearanceOfFusion(Editor.Molecule, tolerance);
                    }
                }

				lastMouseEvent = e;
				return true;
			}
			return false;
		}

        /// <summary>
        /// Static, so both DoDrag and the outline release can use it. When the list is non-null it
        /// moves the list, otherwise the single object. Bonds in the list are not moved themselves,
        /// because their atoms are listed beside them.
        /// </summary>
        internal static void TranslateChemGraphicsObjects(ArrayList chemGraphicsObjects, ChemGraphicsObject chemGraphicsObject, 
			EditorModule Editor, double dx, double dy)
        {
            lock(movedChirals)
            {
                if (chemGraphicsObjects != null)
                {
                #region multiple selection drag
                    movedChirals.Clear();
                    Molecule mtm=null;
                    Rgroup rgroup=null;

                    // The selection is flattened by FragmentGroup.GetAllObjectFromSelection.
                    // FragmentGroup entries in the result are skipped, and non-chemistry entries
                    // are translated directly at the end of the loop.
                    ArrayList allFrags = CALSARIX.Draw.Chemistry.FragmentGroup.GetAllObjectFromSelection(chemGraphicsObjects, false);


                    for(int j = 0; j < allFrags.Count; j++)
                    {
                        ChemGraphicsObject cGO = (ChemGraphicsObject)allFrags[j];
                        if(cGO is CALSARIX.Draw.Chemistry.FragmentGroup)
                        {
                            continue;
                        }
						if (cGO is CALSARIX.Draw.Chemistry.ChemObject)
						{
							CALSARIX.Draw.Chemistry.ChemObject atom = (CALSARIX.Draw.Chemistry.ChemObject)cGO;
							// For a fragment inside an R-group, only its own Chiral child moves,
							// once. In a reaction without an R-group, no chiral moves. Otherwise,
							// a molecule-level Chiral outside any fragment moves only when every
							// fragment not in an R-group is listed. With fragments A and B,
							// dragging A alone leaves that label in place, and dragging both moves
							// it once.
							if (atom is CALSARIX.Draw.Chemistry.Fragment)
							{
								mtm = (Molecule)atom.GetParent(CALSARIX.Draw.Chemistry.Molecule.OTYPE);
								rgroup = (Rgroup)atom.GetParent(CALSARIX.Draw.Chemistry.Rgroup.OTYPE);
								if(Editor.Molecule.IsReaction()||rgroup != null)
								{
									if(rgroup != null)
									{
										Node child = atom.GetChild(Chiral.OTYPE);

										if(!movedChirals.Contains(child) && child != null)
										{
											child.Translate(dx, dy);
											movedChirals.Add(child);
										}
									}
								}
								else
								{
									ArrayList chirals = mtm.GetChildrenOfType(Chiral.OTYPE);
									if(chirals!=null)
									{
										for(int i = 0; i < chirals.Count; i++)
										{
											Chiral chr = chirals[i] as Chiral;
											if(!movedChirals.Contains(chr) && chr.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE) == null)
											{
												ArrayList frags = mtm.GetChildrenOfType(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
												bool test = true;
												for(int ii = 0; ii < frags.Count; ii++)
												{
													Fragment thisFrag = (Fragment)frags[ii];
													if(!chemGraphicsObjects.Contains(thisFrag) && thisFrag.GetParent(Rgroup.OTYPE) == null)
													{
														test = false;
														break;
													}
												}
												if(test)
												{
													chr.Translate(dx, dy);
													movedChirals.Add(chr);
												}
											}
										}
									}
								}
								// The fragment itself always moves, whatever happened to the
								// chiral labels.
								atom.Translate(dx, dy);
							}
							else if (!(atom is CALSARIX.Draw.Chemistry.Bond))
							{
								// Reaction plus signs move freely with the selection.
								if (atom is ReactionPlus)
								{
									atom.Translate(dx, dy);
								}
								else if (atom is Sgroup)
								{
									// A "DAT" sgroup placed relative to its anchor moves only when
									// that anchor stays behind. The tests run in order: a child
									// atom not listed, else a child bond not listed, else a parent
									// sgroup not listed. The chosen anchor's fragment must also be
									// unlisted.
									if ("DAT".Equals(atom.GetProperty(Sgroup.TYPE)) && atom.GetBooleanProperty(Sgroup.DATARELATIVEPLACEMENTFLAG))
									{
										CALSARIX.Draw.Chemistry.Atom sgatom = (CALSARIX.Draw.Chemistry.Atom)atom.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
										CALSARIX.Draw.Chemistry.Bond sgbond = (CALSARIX.Draw.Chemistry.Bond)atom.GetChild(Bond.OTYPE);
										if (sgatom != null && chemGraphicsObjects.IndexOf(sgatom) < 0)
										{
											CALSARIX.Draw.Chemistry.Fragment sgatomParentFragment = (Fragment)sgatom.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
											if (sgatomParentFragment == null || chemGraphicsObjects.IndexOf(sgatomParentFragment) < 0)
											{
												atom.Translate(dx, dy);
											}
										}
										else if (sgbond != null && chemGraphicsObjects.IndexOf(sgbond) < 0)
										{
											CALSARIX.Draw.Chemistry.Fragment sgbondParentFragment = (Fragment)sgbond.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
											if (sgbondParentFragment == null || chemGraphicsObjects.IndexOf(sgbondParentFragment) < 0)
											{
												atom.Translate(dx, dy);
											}
										}
										else
										{
											Sgroup sgSgroup = (Sgroup)atom.GetParent(Sgroup.OTYPE);
											if (sgSgroup != null && chemGraphicsObjects.IndexOf(sgSgroup) < 0)
											{
												CALSARIX.Draw.Chemistry.Fragment sgSgroupParentFragment = (Fragment)sgSgroup.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
												if (sgSgroupParentFragment == null || chemGraphicsObjects.IndexOf(sgSgroupParentFragment) < 0)
												{
													atom.Translate(dx, dy);
												}
											}
										}
									}
									else
									{
										// Other sgroups always move. For sequence abbreviations,
										// the leaving-group sgroups reached through attachment
										// points also move, but which ones depends on the display
										// preferences tested below.
										atom.Translate(dx, dy);
										// With short-form terminal display, leaving groups whose
										// polarity is not Cross move along.
										if (Editor.Renderer.prefs.DisplayTerminalGroup ==
											CALSARIX.Draw.Renderer.Preferences.InternalTerminalGroupDisplay.ShortForm)
										{
											Sgroup sg = (Sgroup)atom;
											if (sg.IsSequenceAbbreviation())
											{
												ArrayList aList = atom.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
												if (aList != null && aList.Count > 0)
												{
													foreach (AttachmentPointSgroup aps in aList)
													{
														if (aps.LeavingAtom != null)
														{
															AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = aps.LeavingGroupPolarity;
															if (!polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
															{
																Sgroup leavingSgroup = aps.LeavingAtom.GetLeavingSgroupParent();
																if (leavingSgroup != null)
																{
																	leavingSgroup.Translate(dx, dy);
																}
															}
														}
													}
												}
											}
										}
										// With internal-group display On, leaving groups whose
										// polarity is Cross move along.
										if (Editor.Renderer.prefs.DisplayInternalGroup ==
											CALSARIX.Draw.Renderer.Preferences.InternalGroupDisplayMode.On)
										{
											Sgroup sg = (Sgroup)atom;
											if (sg.IsSequenceAbbreviation())
											{
												ArrayList aList = (atom as Sgroup).GetChildrenOfType(AttachmentPointSgroup.OTYPE);
												if (aList != null && aList.Count > 0)
												{
													foreach (AttachmentPointSgroup aps in aList)
													{
														if (aps.LeavingAtom != null)
														{
															AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = aps.LeavingGroupPolarity;
															if (polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
															{
																Sgroup leavingSgroup = aps.LeavingAtom.GetLeavingSgroupParent();
																if (leavingSgroup != null)
																{
																	leavingSgroup.Translate(dx, dy);
																}
															}
														}
													}
												}
											}
										}
										// With internal-group display HideAll, only Cross leaving
										// groups whose leaving atom has Type 1 move along.
										if (Editor.Renderer.prefs.DisplayInternalGroup ==
											CALSARIX.Draw.Renderer.Preferences.InternalGroupDisplayMode.HideAll)
										{
											Sgroup sg = (Sgroup)atom;
											if (sg.IsSequenceAbbreviation())
											{
												ArrayList aList = atom.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
												if (aList != null && aList.Count > 0)
												{
													foreach (AttachmentPointSgroup aps in aList)
													{
														if (aps.LeavingAtom != null && aps.LeavingAtom.Type == 1)
														{
															AttachmentPointSgroup.LeavingGroupPolarityEnum polarity = aps.LeavingGroupPolarity;
															if (polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross) == true)
															{
																Sgroup leavingSgroup = aps.LeavingAtom.GetLeavingSgroupParent();
																if (leavingSgroup != null)
																{
																	leavingSgroup.Translate(dx, dy);
																}
															}
														}
													}
												}
											}
										}
									}
								}
								else if (atom is ChemText)
								{
									// A ChemText moves only when it has an atom child that is
									// unlisted and not inside a listed fragment. Text without an
									// atom child stays put. The z step is passed explicitly as 0.
									CALSARIX.Draw.Chemistry.Atom txtAtom = (CALSARIX.Draw.Chemistry.Atom)atom.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
									if (txtAtom != null && chemGraphicsObjects.IndexOf(txtAtom) < 0)
									{
										Fragment txtAtomFragment = (Fragment)txtAtom.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
										if (txtAtomFragment == null || chemGraphicsObjects.IndexOf(txtAtomFragment) < 0)
										{
											atom.Translate(dx, dy, 0);
										}
									}
								}
								else if (atom is ConfigLabel)
								{
									// A ConfigLabel follows the same rule as ChemText, with a
									// child bond as a second possible anchor. A label with neither
									// anchor stays put.
									CALSARIX.Draw.Chemistry.Atom ctAtom = (CALSARIX.Draw.Chemistry.Atom)atom.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
									CALSARIX.Draw.Chemistry.Bond ctBond = (CALSARIX.Draw.Chemistry.Bond)atom.GetChild(Bond.OTYPE);
									if (ctAtom != null && chemGraphicsObjects.IndexOf(ctAtom) < 0)
									{
										Fragment ctAtomFragment = (Fragment)ctAtom.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
										if (ctAtomFragment == null || chemGraphicsObjects.IndexOf(ctAtomFragment) < 0)
										{
											atom.Translate(dx, dy);
										}
									}
									else if (ctBond != null && chemGraphicsObjects.IndexOf(ctBond) < 0)
									{
										Fragment ctBondParentFragment = (Fragment)ctBond.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
										if (ctBondParentFragment == null || chemGraphicsObjects.IndexOf(ctBondParentFragment) < 0)
										{
											atom.Translate(dx, dy);
										}
									}
								}
								else if (atom.TypeName == Chiral.OTYPE)
								{
									// Shares movedChirals with the fragment branch, so a label
									// already moved with its fragment in this step is not moved
									// again.
									if (!movedChirals.Contains(atom))
									{
										movedChirals.Add(atom);
										atom.Translate(dx, dy);
									}
								}
								else if (atom.TypeName == NoStruct.OTYPE)
								{
									atom.Translate(dx, dy);
								}
								else 
								{
									// A ring atom that is not a MultiEndAtom also moves each of
									// its atom children that is not listed.
									if (atom.GetBooleanProperty(Atom.RING_ATOM) && atom is CALSARIX.Draw.Chemistry.Atom && !((Atom)atom).MultiEndAtom )
									{
										ArrayList atomChildren = atom.GetChildrenOfType(Atom.OTYPE);
										if(atomChildren!=null)
											for(int a=0, childCount=atomChildren.Count; a < childCount; a++)
											{
												Atom psa=(Atom)atomChildren[a];
												if(chemGraphicsObjects.IndexOf(psa)<0)
													psa.Translate(dx, dy);
											}
									}
									// An object nested under a ring atom moves that parent by its
									// share of the step. With 2 atom children and dx = 0.4, the
									// parent moves 0.2, unless the parent is itself listed.
									if (atom.GetParent(CALSARIX.Draw.Chemistry.Atom.OTYPE) != null)
									{
										Atom aentform =
											(Atom)atom.GetParent(CALSARIX.Draw.Chemistry.Atom.OTYPE);
										if (aentform.Ring_Atom)
										{
											int cnt =
												aentform.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE).Count;
											if(chemGraphicsObjects.IndexOf(aentform)<0)
												aentform.Translate(dx / cnt, dy / cnt);
										}
									}
									// With a one-entry list, a Shift-dragged atom with exactly one
									// bond is placed by DoSingleAtomDrag, and the whole method
									// returns, skipping the plain move below.
									if(chemGraphicsObjects.Count == 1 && DoSingleAtomDrag(atom, dx, dy))
										return;
									if (atom is Atom)
									{	
										// An atom of Type 16 inside an unexpanded Cys sequence
										// sgroup also moves its AdditionalXyz when
										// DisplaySulfurInCysSequence is on.
										Sgroup seqParent=atom.GetSequenceParent();
										if(((Atom)atom).Type==16 && seqParent!=null
											&& Editor.Renderer.prefs.DisplaySulfurInCysSequence && seqParent.ExpandedFlag==false && seqParent.IsCysSequence)
										{
											(atom as Atom).AdditionalXyz.Translate(dx, dy);
										}
									}
									atom.Translate(dx, dy);

									//to retain connectivity of sequence units when dragging fragment that contains a sequence
									if(atom is Sequence)
									{
										// Moving a sequence also moves the fragment of the first
										// atom of the first unit's RelatedAbbrev, unless that
										// fragment is listed, so the sequence stays attached to
										// it.
										Sequence seq=(atom as Sequence);
										if(seq.SequenceList.Count > 0)
										{
											Fragment seqAttachedFrag= (seq.SequenceList[0].RelatedAbbrev!=null)?
												(seq.SequenceList[0].RelatedAbbrev.Atoms[0] as Atom).Fragment : null;
											if(seqAttachedFrag!=null && !chemGraphicsObjects.Contains(seqAttachedFrag))
												seqAttachedFrag.Translate(dx, dy);
										}
									}
								}
							}
						}
						else
						{
							cGO.Translate(dx, dy);
						}
					}
				}
				#endregion
				else
				{
					#region single selection Drag
					// Single-object path: only chemGraphicsObject moves, and the list is ignored.
					if (chemGraphicsObject is ChemObject)
					{
						ChemObject atom = (ChemObject)chemGraphicsObject;
						if (atom is Bond)
						{
							// Both ends of a bond move, so a ring-atom parent moves by twice the
							// share. With 4 atom children and dx = 0.4, it moves 0.2.
							// TranslateBondAtoms then moves the bond's atoms.
							if (atom.GetParent(CALSARIX.Draw.Chemistry.Atom.OTYPE) != null)
							{
								Atom aentform =
									(Atom)atom.GetParent(CALSARIX.Draw.Chemistry.Atom.OTYPE);
								if (aentform.Ring_Atom)
								{
									int cnt =
										aentform.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE).Count;
									aentform.Translate((2 * dx) / cnt, (2 * dy) / cnt);
								}
							}
							((Bond)atom).TranslateBondAtoms(dx, dy);
						}
						else
						{
							// A non-bond object nested under a ring atom moves that parent by its
							// share. Otherwise, a sequence abbreviation in short-form terminal
							// display drags along its leaving groups whose polarity is not Cross.
							if (atom.GetParent(CALSARIX.Draw.Chemistry.Atom.OTYPE) != null)
							{
								Atom aentform =
									(Atom)atom.GetParent(CALSARIX.Draw.Chemistry.Atom.OTYPE);
								if (aentform.Ring_Atom)
								{
									int cnt =
										aentform.GetChildrenOfType(CALSARIX.Draw.Chemistry.Atom.OTYPE).Count;
									aentform.Translate(dx / cnt, dy / cnt);
								}
							}
							else if(Editor.Renderer.prefs.DisplayTerminalGroup ==
						 CALSARIX.Draw.Renderer.Preferences.InternalTerminalGroupDisplay.ShortForm
						 && atom is Sgroup && (atom as Sgroup).IsSequenceAbbreviation()) 
							{
								ArrayList aList=atom.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
								if(aList!=null && aList.Count > 0)
								{
									foreach (AttachmentPointSgroup aps in aList)
									{
										if(aps.LeavingAtom!=null)
										{
											AttachmentPointSgroup.LeavingGroupPolarityEnum polarity=aps.LeavingGroupPolarity;
											if(!polarity.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
											{
												Sgroup leavingSgroup =aps.LeavingAtom.GetLeavingSgroupParent();
												if (leavingSgroup !=null)
												{
													leavingSgroup.Translate(dx, dy);
												}
											}
										}
									}
								}
							}																
							// DoSingleAtomDrag handles the Shift case for a singly bonded atom;
							// every other object is simply translated.
							if (!DoSingleAtomDrag(atom, dx, dy))
							{
								atom.Translate(dx, dy);
								if (atom is Sgroup
									&& "SUP".Equals((atom as Sgroup).Type) == false &&
									"DAT".Equals((atom as Sgroup).Type) == false &&
									(atom as Sgroup).BondCount > 0)
								{
									return;
								}
							}
						}
					}
					else
					{
						// Non-chemistry graphics, such as shapes, are translated directly.
						chemGraphicsObject.Translate(dx, dy);
					}
					#endregion 
				}
			}
        }

        /// <summary>
        /// Returns true only when it moved the atom itself, which tells callers to skip their plain
        /// Translate.
        /// </summary>
        private static bool DoSingleAtomDrag(ChemObject chemGraphicsObject, double dx, double dy)
        {
            //single atom drag
            bool yesDo = false;
            CALSARIX.Draw.Chemistry.Atom singleAtom = chemGraphicsObject as CALSARIX.Draw.Chemistry.Atom;
            if (singleAtom != null)
            {
                bool isShift = (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0;
                // Applies only with Shift held and exactly one bond. The target point is the
                // atom's position plus the step; ProjectPoint then receives the neighbour's
                // position, the current bond length and that target, and the atom is moved to the
                // result. For example, an atom at (1,0) bonded to (0,0) and dragged by (0,0.5)
                // passes (1,0.5) with length 1.
                if (isShift && singleAtom.BondCount == 1)
                {
                    Point3d dest = new Point3d(singleAtom.Xyz.x + dx, singleAtom.Xyz.y + dy);
                    Bond bond = (Bond)singleAtom.Bonds[0];
                    dest = Point3d.ProjectPoint(bond.GetOtherAtom(singleAtom).Xyz, bond.Length(), dest);
                    singleAtom.TranslateTo(dest);
                    yesDo = true;
                }
            }
            return yesDo;
        }

		/// <summary>
		/// For other tools to translate nodesselected by other tools (eg, lassoTool).
		/// Should be declared as interface methods.
		/// </summary>
		/// <param name="canvasObject">The canvas object whose nodes are translated.</param>
		/// <param name="dx">Translation along x.</param>
		/// <param name="dy">Translation along y.</param>
		public virtual void TranslateObjects(CanvasObject canvasObject, double dx, double dy)
		{
		}

		/// <summary>
		/// Call back for MouseReleased event for the TranslateObjectTool
		/// </summary>
		/// <param name="e">MouseEventArgs for MouseReleased event</param>
		/// <param name="canvasObject">The canvas object that the event occurred on</param>
		public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
		{
			// A null canvas object returns false without ending the drag or closing the undo
			// block.
			bool doneEve=false;
			if(canvasObject==null)
				return doneEve;
			{
				// The fusion-preview nesting is undone first, so the fragment checks below see the
				// real structure. The R-group and reaction arrow under the release point are then
				// looked up.
				Molecule tlMol = ((CALSARIX.Draw.Rendering.MoleculeRenderer)canvasObject.TheCanvas).Molecule;
				CleanUpAfterSnapTo(tlMol);
				Rgroup rgrp = (Rgroup)canvasObject.GetRenderedOfType(typeof(Rgroup));
				ReactionArrow ra=(ReactionArrow)canvasObject.GetRenderedOfType(typeof(CALSARIX.Draw.Chemistry.ReactionArrow));
				Fragment toFrag=null;
				// A pressed fragment, or a single listed fragment, becomes the target fragment.
				if(chemGraphicsObject!=null && chemGraphicsObject is Fragment)
				{
					toFrag=chemGraphicsObject as Fragment;
				}
				else if(chemGraphicsObjects!=null && chemGraphicsObjects.Count==1)
				{
					if(chemGraphicsObjects[0] is Fragment)
						toFrag = chemGraphicsObjects[0] as Fragment;
				}
				else if(chemGraphicsObjects!=null && chemGraphicsObjects.Count==2
				        && chemGraphicsObjects[0] is ChemObject && chemGraphicsObjects[1] is ChemObject)
				{
					// A two-object drag yields a target only when one of them is a fragment whose
					// first sgroup child is "LINKNODE"; the other fragment then becomes the
					// target. Two plain fragments give null.
					bool isLinkNodeAbrv=false;
					foreach (ChemObject chemObj in chemGraphicsObjects)
					{
						if(chemObj is Fragment)
						{
							Sgroup linkNodeAbrv=chemObj.GetChild(Sgroup.OTYPE) as Sgroup;
							if(linkNodeAbrv!=null 
							   && "LINKNODE".Equals(linkNodeAbrv.GetStringProperty(Sgroup.TYPE)))
							{
								isLinkNodeAbrv=true;
							}
							else
							{
								toFrag=(CALSARIX.Draw.Chemistry.Fragment) chemObj;
							}
						}
					}
					if(!isLinkNodeAbrv)
						toFrag=null;
				}

				// An atom that is alone in its fragment makes that fragment the target. The checks
				// for bonds, NoStruct and "SUP" sgroups that follow can override it.
				Atom toAtom=null;
				if (chemGraphicsObject != null && chemGraphicsObject is Atom)
				{
					toAtom=chemGraphicsObject as Atom;
				}
				else if(chemGraphicsObjects != null && chemGraphicsObjects.Count == 1)
				{
					if(chemGraphicsObjects[0] is Atom)
						toAtom = chemGraphicsObjects[0] as Atom;
				}
                if(toAtom != null)
				{
					Fragment toAtmFrag = (Fragment)toAtom.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
					if(toAtmFrag != null)
					{
					   ArrayList atomsInThisFrag = toAtmFrag.GetChildrenOfType(Atom.OTYPE);
					   if(atomsInThisFrag != null && atomsInThisFrag.Count == 1)
					   {
						   toFrag = toAtmFrag;
					   }
					}
				}

				// A bond counts only when it is the single bond of its fragment.
				Bond toBond=null;
				if (chemGraphicsObject != null && chemGraphicsObject is Bond)
				{
					toBond=chemGraphicsObject as Bond;
				}
				else if(chemGraphicsObjects != null && chemGraphicsObjects.Count == 1)
				{
					if(chemGraphicsObjects[0] is Bond)
						toBond = chemGraphicsObjects[0] as Bond;
				}
				if(toBond!=null)
				{
					Fragment toBndFrag = (Fragment)toBond.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
					if(toBndFrag != null)
					{
					   ArrayList bondsInFrag = toBndFrag.GetChildrenOfType(Bond.OTYPE);
					   if(bondsInFrag != null && bondsInFrag.Count == 1)
					   {
						   toFrag = toBndFrag;
					   }
					}
				}

				// A NoStruct object always makes its parent fragment the target, whatever the size
				// of the fragment.
				ChemObject toNoStruct = null;
				if(chemGraphicsObject != null && chemGraphicsObject.TypeName == NoStruct.OTYPE)
				{
					toNoStruct = chemGraphicsObject as ChemObject;
				}
				else if(chemGraphicsObjects != null && chemGraphicsObjects.Count == 1 
					&& chemGraphicsObjects[0] is ChemObject)
				{
					ChemObject test = chemGraphicsObjects[0] as ChemObject;
					if(test.TypeName == NoStruct.OTYPE)
					{
						toNoStruct = test;
					}
				}
				if(toNoStruct != null)
				{
					Fragment toNoStrucFrag = (Fragment)toNoStruct.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
					if(toNoStrucFrag != null)
					{
						toFrag = toNoStrucFrag;
					}
				}

				// A "SUP" sgroup makes its fragment the target only when every atom of that
				// fragment is a child of the sgroup. A pressed sgroup of another type skips the
				// list check entirely.
				Sgroup toSuper = null;
				if (chemGraphicsObject != null && chemGraphicsObject is Sgroup)
				{
                    if("SUP".Equals(chemGraphicsObject.GetStringProperty(Sgroup.TYPE)))
					{
						toSuper=chemGraphicsObject as Sgroup;
					}
				}
				else if(chemGraphicsObjects != null && chemGraphicsObjects.Count == 1
					&& chemGraphicsObjects[0] is ChemObject)
				{
					ChemObject so = chemGraphicsObjects[0] as ChemObject;
					if("SUP".Equals(so.GetStringProperty(Sgroup.TYPE)))
					{
						toSuper = so as Sgroup;
					}
				}
				if(toSuper != null)
				{	
					Fragment toSupFrag = (Fragment)toSuper.GetParent(CALSARIX.Draw.Chemistry.Fragment.OTYPE);
					if(toSupFrag != null)
					{
						// make sure all the atoms are a part of this supGrp
						ArrayList atmsInFrag = toSupFrag.GetChildrenOfType(Atom.OTYPE);
						bool containsAll = true;
						if(atmsInFrag != null)
						{
							foreach (Atom atmInFrag in atmsInFrag)
							{
								if(!toSuper.HasChild(atmInFrag))
								{
									containsAll = false;
								}
							}
						}
						if(containsAll)
						{
							toFrag = toSupFrag;
						}
					}
				}


				// Releasing a fragment on an R-group hands the release to RGroupTool with the
				// picked R-group and fragment, and its result becomes doneEve. Any exception from
				// it is caught and ignored, leaving doneEve unchanged.
				if (rgrp!=null && toFrag!=null)
				{
					try
					{
						RGroupTool rgrpt = this.Editor.GetTool (typeof(RGroupTool)) as RGroupTool;
						if (rgrpt != null) 
						{
							rgrpt.pickedRgroup =  rgrp;
							rgrpt.pickedFragment =  toFrag;
							doneEve = rgrpt.MouseReleased(e, this.Editor.Renderer.GetFirstCanvasObjectForNode(rgrp));
						}
					}
					catch(System.Exception) {}
				}
				// Only a right-pointing filled-triangle arrow takes part. Delegation needs a
				// target fragment, plus either an arrow that already has reactants and products or
				// a molecule with more than two fragments. The release then goes to ArrowTool; as
				// with the R-group, exceptions are caught and ignored.
				if(ra != null)
				{
					//plus sign not included in drag
					if(ra.ArrowDir == ReactionArrow.ARROW_RIGHT 
					   && ra.ArrowStyle == ArrowStyleType.FilledTriangle)
					{
						bool doArrow = false;
						if(ra.ReactantCount > 0 && ra.ProductCount > 0 && toFrag != null)
						{
							doArrow = true;
						}
						else
						{
							ArrayList frags = tlMol.GetChildrenOfType(Fragment.OTYPE);
							if(frags != null && frags.Count > 2 && toFrag != null)
							{
								doArrow = true;
							}
						}
						if(doArrow)
						{
							try
							{
								ArrowTool ar = this.Editor.GetTool (typeof(ArrowTool)) as ArrowTool;
								if (ar != null) 
								{
									ar.pickedFragment = toFrag;
									ar.currentMolecule = tlMol;
									doneEve = ar.MouseReleased(e, this.Editor.Renderer.GetFirstCanvasObjectForNode(ra));
								}
							}
							catch(System.Exception) {}
						}
					}
				}
			}

			// Because of short-circuit evaluation, the canvas-level release runs only when no
			// delegated tool reported true.
			return (doneEve || this.MouseReleased(e,canvasObject.TheCanvas));
		}


		/// <summary>
		/// Call back for MouseReleased event for the TranslateObjectTool
		/// </summary>
		/// <param name="e">MouseEventArgs for MouseReleased event</param>
		/// <param name="canvas">The canvas that the event occurred on</param>
		public override bool MouseReleased(MouseEventArgs e, Canvas canvas)
		{            
			// In outline mode, the rectangle is removed and the structure moves once by the whole
			// distance from the press to the release. Object points (0,0) and (2,1) give dx = 2
			// and dy = 1.
			if(rect!=null)
			{
				canvas.Remove(rect);
				rect=null;
				Point3d st=canvas.GetObjectCoordinate(mousePressedEvent.X, mousePressedEvent.Y);
				Point3d end = canvas.GetObjectCoordinate(e.X, e.Y);
				double dx = end.x - st.x;
				double dy = end.y - st.y;
				TranslateChemGraphicsObjects(chemGraphicsObjects, chemGraphicsObject, Editor, dx, dy);
				Editor.Renderer.Refresh();
			}
			// Shift pins the release point to the dominant axis, as MouseDragged does, before the
			// base handler sees it.
			if (pressedAt != null && (System.Windows.Forms.Control.ModifierKeys & Keys.Shift) != 0)
			{
				if (Math.Abs(pressedAt.X - e.X) > Math.Abs(pressedAt.Y - e.Y))
					e = new MouseEventArgs(e.Button, e.Clicks, e.X, pressedAt.Y, e.Delta);
				else
					e = new MouseEventArgs(e.Button, e.Clicks, pressedAt.X, e.Y, e.Delta);
			}
			base.MouseReleased(e, canvas);
			// Ctrl release skips fusion and valence checks, but still ends the drag and closes its undo block.
			if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) == Keys.Control)
			{
				dragging = false;
				Editor.Renderer.isDragging = false;
				toolObjectTypes = null;
				this.Highlighting = true;
				Editor.EndUndoBlock();
				return true;
			}
			// The preview nesting is undone again before fusing, because fusion must work on the
			// real atoms.
			Molecule mol = ((CALSARIX.Draw.Rendering.MoleculeRenderer)canvas).Molecule;
			CleanUpAfterSnapTo(mol);
			ArrayList retVals = new ArrayList();
			if (dragging)
			{
				// Single object: an atom fuses itself, and a bond fuses both its atoms. Any other
				// object fuses its own atoms, or failing that, the atoms of its parent fragment.
				// Only the atom and bond cases set redrawAll on success.
				if (chemGraphicsObject is ChemObject)
				{
					ChemObject atom = (ChemObject)chemGraphicsObject;

                    if (atom is Atom)
                    {
                        retVals.Add(atom);
                        if (FuseMolecule(mol, retVals, -1, null, false, null, true))
                            mol.redrawAll = true;
                    }
                    else if (atom is Bond)
                    {
                        retVals.Add(((Bond)atom).GetAtom(0));
                        retVals.Add(((Bond)atom).GetAtom(1));
                        //fuse the molecule if possible
                        if (FuseMolecule(mol, retVals, -1, null, false, null, true))
                            mol.redrawAll = true;
                    }
					else if(atom.Atoms != null && atom.Atoms.Count > 0)
					{
						retVals.AddRange(atom.Atoms);
						//fuse the molecule if possible
						FuseMolecule(mol, retVals, -1, null, false, null, true);
					}
					else 
					{
						atom = (ChemObject)atom.GetParent(Fragment.OTYPE);
						if(atom != null && atom.Atoms != null && atom.Atoms.Count > 0)
						{
							retVals.AddRange(atom.Atoms);
							//fuse the molecule if possible
							FuseMolecule(mol, retVals, -1, null, false, null, true);
						}
					}
                }
                // Reduces the list to atoms by walking backwards. Each fragment appends its
                // unlisted atoms past the current index, so the loop never revisits them; every
                // non-atom is then removed. For example, [F(a1,a2), a3] becomes [a3, a1, a2].
                if (chemGraphicsObjects != null)
                {
                    for (int i = chemGraphicsObjects.Count - 1; i >= 0; i--)
                    {
                        ChemGraphicsObject cGO = (ChemGraphicsObject)chemGraphicsObjects[i];
                        if (cGO is Atom) {
                            continue;
                        }
                        if (cGO is Fragment)
                        {
                            ArrayList atomsInFrag = ((Fragment)cGO).GetChildrenOfType(Atom.OTYPE);
                            if (atomsInFrag != null)
                            {
                                for (int j = 0; j < atomsInFrag.Count; j++)
                                {
                                    Atom atem = (Atom)atomsInFrag[j];
                                    if (!chemGraphicsObjects.Contains(atem))
                                        chemGraphicsObjects.Add(atem);
                                }
                            }
                        }
                        chemGraphicsObjects.RemoveAt(i);
                    }
                    retVals.AddRange(chemGraphicsObjects);
                    FuseMolecule(mol, retVals, -1, null, false, null, true);
                    // Clearing the list here means the model-coordinate step below treats every
                    // fragment as unlisted.
                    chemGraphicsObjects = null;
                }

                #region   Fuse full rings with naked double bond...
 
                // Rings are perceived again and made aromatic after every completed drag, since
                // fusion may have created new ones.
                this.Editor.Molecule.FindRings();
                this.Editor.Molecule.MakeRingsAromatic();  
                #endregion
            }
            // Runs even without a drag, so the canvas always matches the molecule after a release.
            this.Editor.Renderer.PutChildrenOnCanvas(mol);

            toolObjectTypes = null;
            this.Highlighting = true;
			if(Editor.TranslatedSelection != null)
            {
                // Add structures translated with alt key pressed that are not
                // directly part of the molecule/selection to our list to 
                // update violations.
                if(Editor.TranslatedSelection.Count > 0)
                {
                    foreach(object o in Editor.TranslatedSelection)
                    {
                        if(o is Atom || o is Bond)
                        {
                            if(!retVals.Contains(o))
                            {
                                retVals.Add(o);
                            }
                        }
                    }
                }
            }
			// Because of the redundancy introduced on a reused object...
			// Which leads to ChemGraphicsObjects being in multiple places.
			// Search for the right ones by comparing to the active molecule.
            if(retVals.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift entries that have not been checked
                // yet. Non-chemistry entries are kept.
                for(int j = retVals.Count - 1; j >= 0; j--)
                {
                    object candidate = retVals[j];
                    if(candidate is ChemObject)
                    {
                        if(((ChemObject)candidate).Molecule != Editor.Molecule)
                        {
                            retVals.RemoveAt(j);
                        }
                    }
                }
            }
            if(retVals.Count > 0)
			{
				// Only the atoms and bonds gathered above are checked; any that exceed their
				// valence go to DoValenceChange.
				ICollection exceededAtoms = Editor.GetExceededValenceAtoms(retVals);
                if(exceededAtoms != null && exceededAtoms.Count > 0)
                {
					Editor.DoValenceChange(exceededAtoms);
				} 
			}

			// For a model molecule, the parent fragment of each gathered object is collected when
			// it is not listed, and the collection goes to RemoveOriginalCoords. The collection
			// can contain duplicates, or null for objects without a fragment.
			if (dragging && Editor.Molecule.IsAModel && retVals.Count > 0)
			{
				ArrayList exclude = new ArrayList();
				for(int j =  retVals.Count - 1; j >= 0; j--)
				{
					if(j < retVals.Count)
					{
						Fragment frag = 
							((Node)retVals[j] as ChemObject).GetParent(Fragment.OTYPE) as Fragment;
						if(chemGraphicsObjects == null || !chemGraphicsObjects.Contains(frag))
						{
							exclude.Add(frag);
						}
					}
				}
				Editor.RemoveOriginalCoords(exclude);
			}

			// End-of-drag reset. When the renderer was dragging, stereo perception is also
			// requested, since positions changed.
			dragging = false;
            if (this.Editor.Renderer.isDragging)
            {
                this.Editor.Renderer.isDragging = false;
                this.Editor.Molecule.MustPerceiveStereo = true;
            }
			// Closes the undo block opened by the first MouseDragged, so the whole gesture undoes
			// as one step.
			Editor.EndUndoBlock();
			Editor.Renderer.Refresh();

			//selection objects could be moved by alt-drag previously, so reset it
			Editor.TranslatedSelection = null;
            return true;
        }

        /// <summary>
		/// Fuse two molecules.
		/// </summary>
		/// <param name="molecule">current molecule to be fused.</param>
		/// <param name="currentAtoms">atoms that are to be fused.</param>
		/// <param name="tolerance">tolerance to do the fusion.</param>
		/// <param name="fusedAtoms">atoms that have been fused.</param>
		/// <param name="fuseToContractedAbbrev">true to fuse the atoms to contracted abbreviations.</param>
		/// <param name="fuseAtom">atom to be fused.</param>
		/// <param name="AtomOnTopWins">true if the atom on top wins when fusing.</param>
		/// <returns>true if this operation is successful.</returns>
        internal bool FuseMolecule(Molecule molecule, ArrayList currentAtoms, double tolerance, ArrayList fusedAtoms, bool fuseToContractedAbbrev, CALSARIX.Draw.Chemistry.Atom fuseAtom, bool AtomOnTopWins)
        {
            // The dialog appears only when PromptOnFuse is on and at least one atom overlaps,
            // because && stops at the first false test. Answering No restores the positions
            // recorded in coordTable and returns false without fusing.
            if (Editor.Renderer.Preferences.PromptOnFuse && molecule.GetOverlappedAtomCount(currentAtoms, tolerance, fuseToContractedAbbrev) > 0
                && MessageBox.Show((Editor.Integrator as Form), CALSARIX.Draw.Utils.ResourceFormatter.GetString("Promp_on_Fuse"),
                "Overlapped atom(s)", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            { 				//restore the original coordinates.
				// Each key atom returns to the position of the wrapper atom it had been nested
				// under during the preview; CleanUpAfterSnapTo records these pairs.
				if(coordTable != null)
				{
					System.Collections.IEnumerator ie = coordTable.Keys.GetEnumerator();
					while(ie.MoveNext())
					{
						Atom atm = (Atom)ie.Current;
						Point3d pt = (Point3d)(coordTable[atm]);
                        if (pt != null)
                        {
                            atm.TranslateTo(pt);
                        }
					}
				}
                return false;
            }
            else
            {
                // Any other outcome fuses. On success, and only when PromptInvalidValence is off,
                // an immediate valence check follows.
                bool ok = molecule.FuseMolecule(currentAtoms, tolerance, fusedAtoms,
                    fuseToContractedAbbrev, fuseAtom, AtomOnTopWins);
                if (ok && !Editor.Renderer.Preferences.PromptInvalidValence)
                    molecule.ValenceCheck(true);
                // Put whole fused molecule on canvasObject, so that all fused
                // atoms will be drawn as one molecule
                Editor.Renderer.PutChildrenOnCanvas(molecule);
                return ok;
            }
        }

        /// <summary>
		/// Handles the appropriate connectivity of objects that may have been drag&amp;dropped.
		/// </summary>
		/// <param name="mtm">parent molecule.</param>
		/// <returns>whether a there is an attached atomic structure to keep track of.</returns>
        internal bool CleanUpAfterSnapTo(Molecule mtm)
        {
            // coordTable is cleared first, so a later "No" answer restores only positions recorded
            // during this release. Fragment atoms are visited back to front, and listed atoms pass
            // their index so the list entry can be replaced.
            bool retVal = false;
			coordTable.Clear();
            if (chemGraphicsObjects != null)
            {
                for (int i = 0; i < chemGraphicsObjects.Count; i++)
                {
                    ChemObject chO = chemGraphicsObjects[i] as ChemObject;
                    if (chO is Fragment)
                    {
                        Fragment thisFrag = (Fragment)chO;
                        ArrayList atomsInThisFragment = thisFrag.GetChildrenOfType(Atom.OTYPE);
                        if (atomsInThisFragment != null)
                        {
                            for (int j = atomsInThisFragment.Count - 1; j >= 0; j--)
                            {
								Atom a=(Atom)atomsInThisFragment[j];
								if (CleanUpAfterSnapTo(mtm, a, thisFrag, -1)) retVal=true;
							}
                        }
                    }
                    else if (chO is Atom)
                    {
						Atom a=(Atom)chO;
						if (CleanUpAfterSnapTo(mtm, a, chemGraphicsObjects, i)) retVal=true;
                    }
                }
            }
            else if (chemGraphicsObject is Fragment)
            {
                Fragment sFrag = (Fragment)chemGraphicsObject;
                ArrayList atomsInFrag = sFrag.GetChildrenOfType(Atom.OTYPE);
                if (atomsInFrag != null)
                {
                    for (int j = atomsInFrag.Count - 1; j >= 0; j--)
                    {
						Atom a=(Atom)atomsInFrag[j];
						if (CleanUpAfterSnapTo(mtm, a, sFrag, -1)) retVal=true;
					}
                }
            }
            else if (chemGraphicsObject is Bond)
            {
                Bond sBond = (Bond)chemGraphicsObject;
                ArrayList atomsInBond = sBond.GetChildrenOfType(Atom.OTYPE);
                if (atomsInBond != null)
                {
                    for (int j = atomsInBond.Count - 1; j >= 0; j--)
                    {
						Atom a=(Atom)atomsInBond[j];
						if (CleanUpAfterSnapTo(mtm, a, sBond, -1)) retVal=true;
					}
                }
            }
			else if(chemGraphicsObject is CALSARIX.Draw.Chemistry.Atom)
			{
				if (CleanUpAfterSnapTo(mtm, (CALSARIX.Draw.Chemistry.Atom)chemGraphicsObject, chemGraphicsObject, -1)) retVal=true;
            }
            // True when at least one visited atom was still wrapped around a nested atom.
            return retVal;
        }

        private bool CleanUpAfterSnapTo(Molecule mtm, CALSARIX.Draw.Chemistry.Atom mat, object parentObj, int parentVectorIndex)
        {
            bool retVal = false;
			// Acts only on a non-ring atom that holds an atom child, meaning it is still wrapped
			// by the fusion preview. The child's return position is recorded before unwrapping.
			CALSARIX.Draw.Chemistry.Atom chld = (CALSARIX.Draw.Chemistry.Atom)mat.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
			Atom ch = null;
            if (chld != null && !mat.Ring_Atom)
            {
                retVal = true;
                if (!coordTable.ContainsKey(chld))
                {
                    coordTable.Add(chld, mat.Xyz);
                } 
                // The wrapper is replaced by its child wherever it is held. For a pressed atom,
                // chemGraphicsObject becomes the child and the wrapper is destroyed. For a pressed
                // bond, it becomes the bond's bond child; for another bond, both bond atoms are
                // destroyed.
                if(parentObj is CALSARIX.Draw.Chemistry.Atom)
				{
					parentObj = chld;
					chemGraphicsObject = chld;
							
					mat.Destroy();
				}
				else if(parentObj is Bond)
				{
					Bond bnd=(Bond)parentObj;
					if(bnd==chemGraphicsObject)
					{
						CALSARIX.Draw.Chemistry.Bond at=(CALSARIX.Draw.Chemistry.Bond)bnd.GetChild(Bond.OTYPE);
						chemGraphicsObject=at;
					}else
					{
						CALSARIX.Draw.Chemistry.Atom a1=bnd.GetAtom(0);
						CALSARIX.Draw.Chemistry.Atom a2=bnd.GetAtom(1);
						a1.Destroy();
						a2.Destroy();
					}
				}
                else if (parentObj is ChemObject)
                {
                    ((Node)parentObj).AddChild(chld);
						
					mat.Destroy();
                }
                else if (parentObj is ArrayList)
                {
                    ((ArrayList)parentObj)[parentVectorIndex] = chld;
					mat.Destroy();
                }

				// Any atom captured under the child during the preview is detached. It is added
				// back to the molecule when it has no atom parent left and is not already a child.
				ch = (Atom)chld.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
				if(ch != null)
                {
                    chld.RemoveChild(ch);
                    if (ch.GetParent(CALSARIX.Draw.Chemistry.Atom.OTYPE) == null && !mtm.HasChild(ch))
                    {
                        mtm.AddChild(ch);
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Create appearance of fusion.
        /// </summary>
        /// <param name="mtm">The molecule containing the moved objects.</param>
        /// <param name="tol">tolerance level for fusion.</param>
        internal void CreateAppearanceOfFusion(Molecule mtm, double tol)
        {
            //Iterate through all atoms and look for multiple Molecule parents
            #region Cleanup of extra molecule parents
            foreach (NodeProperty el in mtm.ChildrenTypes)
            {
                // First pass. A child node with several parent molecules is detached from every
                // parent other than mtm, except the one at index 0. Parents [M1, M2, mtm] lose
                // only M2.
                foreach (Node n in mtm.GetChildrenOfType(el))
                {
                    ArrayList parentMolecules = n.GetParentsOfType(CALSARIX.Draw.Chemistry.Molecule.OTYPE);
                    if (parentMolecules != null && parentMolecules.Count > 1)
                    {
                        for (int  i = parentMolecules.Count - 1; i > 0; i--)
                        {
                            Molecule m = parentMolecules[i] as Molecule;
                            if (m != mtm)
                            {
                                n.RemoveParent(m);
                            }
                        }
                    }
                }
            }
            #endregion

            //depiction of fusion (atoms only)
            Point3d maxDelta = new Point3d();
            // Second pass. It counts moving non-ring atoms outside contracted abbreviations that
            // have a stationary non-ring neighbour within tol, and keeps the longest offset from a
            // moving atom to its neighbour in maxDelta. An atom at (1,1) with a neighbour at
            // (1.1,1.05) gives (0.1,0.05).
            int numWithinTol = 0;
            if (chemGraphicsObjects != null)
            {
                //Iterate over objects to find overlaps
                for (int i = 0; i < chemGraphicsObjects.Count; i++)
                {
                    ChemObject chO = chemGraphicsObjects[i] as ChemObject;
                    if (chO is Fragment)
                    {
                        Fragment thisFrag = (Fragment)chO;
                        ArrayList atomsInThisFragment =
                            thisFrag.GetChildrenOfType(Atom.OTYPE);
                        if (atomsInThisFragment != null)
                        {
                            for (int j = 0; j < atomsInThisFragment.Count; j++)
                            {
                                Atom a = (Atom)atomsInThisFragment[j];
                                if (a.Ring_Atom == false
									&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(a))
								{
									Atom frAtom = FindNearestNonChildAtomWithin
										(mtm, a, tol);
									// IsMovingObject excludes atoms that are part of the drag
									// itself, so a selection never appears to fuse with its own
									// atoms.
									if (frAtom != null && !IsMovingObject(frAtom)
									    && frAtom.Ring_Atom == false
										&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(frAtom))
									{
										numWithinTol++;
										//assign Point3d to delta
										Point3d delta =
											new Point3d(frAtom.Xyz);
										delta.Subtract(a.Xyz);
										if (delta.Length > maxDelta.Length)
											maxDelta = delta;
									}
								}
							}
						}
					}
                    else if (chO is Atom)
                    {
                        Atom atm = (Atom)chO;
                        if (!atm.Ring_Atom
							&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atm))
						{
							Atom frAtom = FindNearestNonChildAtomWithin
								(mtm, atm, tol);
							if (frAtom != null && !IsMovingObject(frAtom)
							    && frAtom.Ring_Atom == false
								&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(frAtom))
							{
								numWithinTol++;
								//assign Point3d to delta
								Point3d delta =
									new Point3d(frAtom.Xyz);
								delta.Subtract(atm.Xyz);
								if (delta.Length > maxDelta.Length)
									maxDelta = delta;
							}
						}
					}
				}
            }
            else if (chemGraphicsObject is Fragment)
            {
                Fragment sFrag = (Fragment)chemGraphicsObject;
                ArrayList atomsInSFrag =
                    sFrag.GetChildrenOfType(Atom.OTYPE);
                if (atomsInSFrag != null)
                {
                    for (int j = 0; j < atomsInSFrag.Count; j++)
                    {
                        Atom a = (Atom)atomsInSFrag[j];
                        if (a.Ring_Atom == false
							&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(a))
						{
							Atom frAtom = FindNearestNonChildAtomWithin
								(mtm, a, tol);
							if (frAtom != null && !IsMovingObject(frAtom)
							    && frAtom.Ring_Atom == false
								&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(frAtom))
							{
								numWithinTol++;
								//assign Point3d to delta
								Point3d delta =
									new Point3d(frAtom.Xyz);
								delta.Subtract(a.Xyz);
								if (delta.Length > maxDelta.Length)
									maxDelta = delta;
							}
						}
					}
				}
			}
            else if (chemGraphicsObject is Bond)
            {
                Bond sBond = (Bond)chemGraphicsObject;
                ArrayList atomsInSFrag =
                    sBond.GetChildrenOfType(Atom.OTYPE);
                if (atomsInSFrag != null)
                {
                    for (int j = 0; j < atomsInSFrag.Count; j++)
                    {
                        Atom a = (Atom)atomsInSFrag[j];
                        if (a.Ring_Atom == false
							&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(a))
						{
							Atom frAtom = FindNearestNonChildAtomWithin
								(mtm, a, tol);
							if (frAtom != null && !IsMovingObject(frAtom)
							    && frAtom.Ring_Atom == false
								&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(frAtom))
							{
								numWithinTol++;
								//assign Point3d to delta
								Point3d delta =
									new Point3d(frAtom.Xyz);
								delta.Subtract(a.Xyz);
								if (delta.Length > maxDelta.Length)
									maxDelta = delta;
							}
						}
					}
				}
			}
            else if (chemGraphicsObject is CALSARIX.Draw.Chemistry.Atom)
            {
                Atom atm = (Atom)chemGraphicsObject;
                if (!atm.Ring_Atom
					&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(atm))
				{
					Atom frAtom = FindNearestNonChildAtomWithin
						(mtm, atm, tol);
					if (frAtom != null && !IsMovingObject(frAtom)
					    && frAtom.Ring_Atom == false
						&& !CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(frAtom))
					{
						numWithinTol++;
						//assign Point3d to delta
						Point3d delta =
							new Point3d(frAtom.Xyz);
						delta.Subtract(atm.Xyz);
						if (delta.Length > maxDelta.Length)
							maxDelta = delta;
					}
				}
			}
            //Alter the structure and/or delete atoms that are overlapping
            if (chemGraphicsObjects != null)
            {
                //Iterate over objects to find overlaps
                for (int i = 0; i < chemGraphicsObjects.Count; i++)
                {
                    // Third pass. Each non-ring moving atom goes to the per-atom overload with its
                    // holder and, for lists, its index; fragment and bond atoms are visited in
                    // reverse order. Every call receives the same count and maxDelta.
                    ChemObject chO = chemGraphicsObjects[i] as ChemObject;
                    if (chO is Fragment)
                    {
                        Fragment thisFrag = (Fragment)chO;
                        ArrayList atomsInThisFragment =
                            thisFrag.GetChildrenOfType(Atom.OTYPE);
                        if (atomsInThisFragment != null)
                        {
                            for (int j = atomsInThisFragment.Count - 1; j >= 0;
                                j--)
                            {
                                Atom a = (Atom)atomsInThisFragment[j];
                                if (!a.Ring_Atom)
                                    CreateAppearanceOfFusion(mtm, a, thisFrag,
                                        -1, tol, numWithinTol, maxDelta);
                            }
                        }
                    }
                    else if (chO is Atom)
                    {
                        Atom atm = (Atom)chO;
                        if (!atm.Ring_Atom)
                            CreateAppearanceOfFusion(mtm, atm,
                                chemGraphicsObjects, i, tol, numWithinTol,
                                maxDelta);
                    }
                }
            }
            else if (chemGraphicsObject is Fragment)
            {
                Fragment sFrag = (Fragment)chemGraphicsObject;
                ArrayList atomsInFrag =
                    sFrag.GetChildrenOfType(Atom.OTYPE);
                if (atomsInFrag != null)
                {
                    for (int j = atomsInFrag.Count - 1; j >= 0; j--)
                    {
                        Atom a = (Atom)atomsInFrag[j];
                        if (!a.Ring_Atom)
                            CreateAppearanceOfFusion(mtm, a, sFrag, -1, tol,
                                numWithinTol, maxDelta);
                    }
                }
            }
            else if (chemGraphicsObject is Bond)
            {
                Bond sBond = (Bond)chemGraphicsObject;
                ArrayList atomsInBond =
                    sBond.GetChildrenOfType(Atom.OTYPE);
                if (atomsInBond != null)
                {
                    for (int j = atomsInBond.Count - 1; j >= 0; j--)
                    {
                        Atom a = (Atom)atomsInBond[j];
                        if (!a.Ring_Atom)
                            CreateAppearanceOfFusion(mtm, a, sBond, -1, tol,
                                numWithinTol, maxDelta);
                    }
                }
            }
            else if (chemGraphicsObject is CALSARIX.Draw.Chemistry.Atom)
            {
                Atom atm = (Atom)chemGraphicsObject;
                if (!atm.Ring_Atom)
                    CreateAppearanceOfFusion(mtm, atm, atm, -1, tol,
                        numWithinTol, maxDelta);
            }
        }

        private void CreateAppearanceOfFusion(Molecule mtm, CALSARIX.Draw.Chemistry.Atom mat,
            object matParent, int parentVectorIndex, double tol,
            int numWithinTol, Point3d delta)
        {
            // Wraps, rewires or unwraps a single atom. When any overlap exists, it wraps or
            // rewires to show the fusion; otherwise a wrapped atom is unwrapped.
            CALSARIX.Draw.Chemistry.Atom chld =
                (CALSARIX.Draw.Chemistry.Atom)mat.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
            CALSARIX.Draw.Chemistry.Atom ch = null;
            if (numWithinTol > 0)
            {
                //Cleanup again
                CALSARIX.Draw.Chemistry.Atom overlappedAtm = FindNearestNonChildAtomWithin(mtm, mat, tol);
                // The atom is not wrapped yet, so a new wrapper atom at its position adopts it and
                // replaces it in its holder. A pressed atom makes the wrapper chemGraphicsObject.
                // A bond holder is first nested under a new parent bond, which then holds the
                // wrapper.
                if (chld == null)
                {//build extension
					Atom parAtm = new Atom(this.Editor);
                    parAtm.TranslateTo(mat.Xyz);
                    parAtm.AddChild(mat);
                    if (matParent is CALSARIX.Draw.Chemistry.Atom)
                    {
                        matParent = parAtm;
                        chemGraphicsObject = parAtm;
                    }
                    else if (matParent is Bond)
                    {
                        Bond mb = (Bond)matParent;
                        if(mb.GetParent(Bond.OTYPE)==null)
                        {
                            CALSARIX.Draw.Chemistry.Bond pbnd = new Bond();
                            chemGraphicsObject = pbnd;
                            pbnd.AddChild(mb);
                        }
                        ((Bond)chemGraphicsObject).AddChild(parAtm);
                    }
                    else if (matParent is CALSARIX.Draw.Nodes.Node)
                    {
                        ((Node)matParent).AddChild(parAtm);
                        ((Node)matParent).RemoveChild(mat);
                    }
                    else if (matParent is ArrayList)
                    {
                        ((ArrayList)matParent)[parentVectorIndex] = parAtm;
					}
                    // An eligible stationary neighbour, whose atom parent is either missing or a
                    // ring atom that is its only atom parent, receives the atom at its position,
                    // becomes its child and leaves the molecule. Without such a neighbour, the
                    // atom shifts by maxDelta.
                    if (overlappedAtm != null && !IsMovingObject(overlappedAtm) && !overlappedAtm.Ring_Atom)
                    {
						CALSARIX.Draw.Chemistry.Atom ovParent = (overlappedAtm).GetParent
							(Atom.OTYPE) as CALSARIX.Draw.Chemistry.Atom;
						if(ovParent == null || (ovParent.Ring_Atom && overlappedAtm.GetParentsOfType(Atom.OTYPE).Count <= 1))
						{
							mat.TranslateTo(overlappedAtm.Xyz);
							mat.AddChild(overlappedAtm);
							if (mtm.HasChild(overlappedAtm))
							{
								mtm.RemoveChild(overlappedAtm);
								return;
							}
						}
                    }
                    else
                    {
                        mat.Translate(delta.x, delta.y, delta.z);
                        return;
                    }
                }
                else
                {
                    // The atom is already wrapped, so the previously captured atom is looked up;
                    // for a ring child, it is the second atom child.
                    ch = (Atom)chld.GetChild(Atom.OTYPE);
                    
					if(chld.Ring_Atom)
					{
						ArrayList chldList = chld.GetChildrenOfType(Atom.OTYPE);
						if(chldList != null && chldList.Count > 1) ch = (Atom)chldList[1];
					}

					if (ch != null)
                    {//exchange and move
                        // A new eligible neighbour replaces the captured atom. The old one returns
                        // to the molecule if it has no other qualifying atom parent, and the child
                        // snaps to the new neighbour.
                        if (overlappedAtm != null && !IsMovingObject(overlappedAtm) && !overlappedAtm.Ring_Atom)
                        {
                            if (ch != overlappedAtm)
                            {
                                chld.RemoveChild(ch);
                                chld.AddChild(overlappedAtm);
                                //this block is necessary for "horizontal" fusion
                                Atom chParent = (Atom)ch.GetParent(Atom.OTYPE);
                                if (chParent == null || (chParent.Ring_Atom && ch.GetParentsOfType(Atom.OTYPE).Count <= 1))
                                {
                                    if (!mtm.HasChild(ch)) mtm.AddChild(ch);
                                }
                                if (mtm.HasChild(overlappedAtm))
                                    mtm.RemoveChild(overlappedAtm);
                                chld.TranslateTo(overlappedAtm.Xyz);
                                return;
                            }
                        }
                        else//if overlapped atm is null move fused atm to free position
                        {
                            // With no eligible neighbour, the captured atom is released and the
                            // child moves to the wrapper's position plus maxDelta.
                            chld.RemoveChild(ch);
							Atom chParent = (Atom)ch.GetParent(Atom.OTYPE);
							if(chParent == null || (chParent.Ring_Atom && ch.GetParentsOfType(Atom.OTYPE).Count <= 1))
							{
								if(!mtm.HasChild(ch))mtm.AddChild(ch);
							}
							chld.TranslateTo(mat.Xyz);
							chld.Translate(delta.x, delta.y);
                            return;
                        }

                    }
					else 
						if(overlappedAtm != null && !IsMovingObject(overlappedAtm) && !overlappedAtm.Ring_Atom)
					{
						chld.TranslateTo(overlappedAtm.Xyz);
						chld.AddChild(overlappedAtm);
						if (mtm.HasChild(overlappedAtm))
						{
							mtm.RemoveChild(overlappedAtm);
							return;
						}
					}
				}
			}
			else if (chld != null && !mat.Ring_Atom)
			{
				// No overlap anywhere this step, so a wrapped atom is unwrapped. The child moves
				// back to the wrapper's position and takes its place in the holder, following the
				// same rules as CleanUpAfterSnapTo.
				chld.TranslateTo(mat.Xyz);
				if (matParent is CALSARIX.Draw.Chemistry.Atom)
				{
					chemGraphicsObject = chld;
					matParent = chld;
					mat.Destroy();
				}
				else if (matParent is Bond)
				{
					if (matParent == chemGraphicsObject)
					{
						CALSARIX.Draw.Chemistry.Bond at = (CALSARIX.Draw.Chemistry.Bond)((Bond)matParent).GetChild(Bond.OTYPE);
						chemGraphicsObject = at;
					}
					else
					{
						CALSARIX.Draw.Chemistry.Atom a1 = ((Bond)matParent).GetAtom(0);
						CALSARIX.Draw.Chemistry.Atom a2 = ((Bond)matParent).GetAtom(1);
						a1.Destroy();
						a2.Destroy();
					}
				}
				else if (matParent is Node)
				{
					((Node)matParent).AddChild(chld);
					mat.Destroy();
				}
				else if (matParent is ArrayList)
				{
					((ArrayList)matParent)[parentVectorIndex] = chld;
					mat.Destroy();
				}
				// The captured atom, or the second atom child for a ring child, is released back
				// to the molecule under the same parent condition.
				ch = (Atom)chld.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
				if (chld.Ring_Atom)
				{
					ArrayList chldList = chld.GetChildrenOfType(Atom.OTYPE);
					if (chldList != null && chldList.Count > 1) ch = (Atom)chldList[1];
				}
				if (ch != null)
				{
					chld.RemoveChild(ch);
					Atom chParent = (Atom)ch.GetParent(Atom.OTYPE);
					if(chParent == null || (chParent.Ring_Atom && ch.GetParentsOfType(Atom.OTYPE).Count <= 1))
					{
						if(!mtm.HasChild(ch)) mtm.AddChild(ch);
					}
				}
			}
        }

		private bool IsMovingObject(ChemObject chemObject)
		{
			// With a list, an object counts as moving when it equals a listed fragment or atom, or
			// is a child of a listed fragment; listed bonds are not checked. Without a list, the
			// single pressed fragment, bond or atom is compared the same way.
			if(chemGraphicsObjects != null)
			{
				for(int i = 0; i < chemGraphicsObjects.Count; i++)
				{
					ChemGraphicsObject cGO = (ChemGraphicsObject)chemGraphicsObjects[i];
					if(cGO is Fragment)
					{
						if(cGO.Equals(chemObject) 
						   || (cGO as Fragment).HasChild(chemObject))
						{
							return true;
						}
					}
					else if(cGO is Atom && cGO.Equals(chemObject))
					{
						return true;
					}
				}
			}
			else if(chemGraphicsObject is Fragment)
			{
				Fragment frag = (Fragment)chemGraphicsObject;
				if(frag.Equals(chemObject) || frag.HasChild(chemObject))
				{
					return true;
				}
			}
			else if(chemGraphicsObject is Bond)
			{
				Bond bond = (Bond)chemGraphicsObject;
				if(bond.Equals(chemObject) || bond.HasChild(chemObject))
				{
					return true;
				}
			}
			else if(chemGraphicsObject is Atom && ((Atom)chemGraphicsObject).Equals(chemObject))
			{
				return true;
			}
			return false;
		}

        private CALSARIX.Draw.Chemistry.Atom FindNearestNonChildAtomWithin(Molecule mtm, CALSARIX.Draw.Chemistry.Atom mta, double tol)
        {
            // For a wrapped atom, the search starts at the wrapper's position. The child is moved
            // there temporarily and restored from saveDelta before returning.
            Point3d saveDelta = null;
            CALSARIX.Draw.Chemistry.Atom rtAtom = null;
            if (mtm != null && mta != null)
            {
                CALSARIX.Draw.Chemistry.Atom chld = (CALSARIX.Draw.Chemistry.Atom)mta.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
                if (chld != null)
                {
                    saveDelta = new Point3d(chld.Xyz);
                    chld.TranslateTo(mta.Xyz);
                    // A hit nested exactly one level under an atom is taken out of the molecule,
                    // and the search repeats until the hit is not nested that way. Every removed
                    // atom is then added back.
                    rtAtom = mtm.FindNearestAtomWithin2D(chld.Xyz, tol);
					while(rtAtom != null
						  && rtAtom.GetParent(Atom.OTYPE) != null
						  && rtAtom.GetParent(Atom.OTYPE).GetParent(Atom.OTYPE) == null)
					{
						if(retVector == null) retVector = new ArrayList();
						mtm.RemoveChild(rtAtom);
						retVector.Add(rtAtom);
						rtAtom = mtm.FindNearestAtomWithin2D(chld.Xyz, tol);
					}
					if(retVector != null)
					{
						for(int i =  0, n = retVector.Count;i < n; i++)
						{
							CALSARIX.Draw.Chemistry.Atom atomIn = (CALSARIX.Draw.Chemistry.Atom)retVector[i];
							mtm.AddChild(atomIn);
						}
						retVector.Clear();
					}
                    CALSARIX.Draw.Chemistry.Atom chld1 = (CALSARIX.Draw.Chemistry.Atom)chld.GetChild(CALSARIX.Draw.Chemistry.Atom.OTYPE);
                    // An atom already captured under the child wins when it lies within tol and is
                    // closer than any other hit. Distances of 0.12 for the hit and 0.05 for the
                    // captured atom return the captured atom.
                    if (chld1 != null)
                    {
                        double dst = chld1.Xyz.Distance(chld.Xyz);
                        if (dst < tol)
                        {
                            if (rtAtom == null || rtAtom.Xyz.Distance(chld.Xyz) > dst)
                                rtAtom = chld1;
                        }
                    }
                    chld.TranslateTo(saveDelta);
                }
                else
                {
                    // An unwrapped atom is searched from its own position, in two dimensions,
                    // within tol.
                    rtAtom = mtm.FindNearestAtomWithin2D(mta.Xyz, tol);
                }
            }
            return rtAtom;
        }

        /// <summary>
        /// Class to filter out multiple MouseMove events.
        /// </summary>
		public class FilterMouseMove : IMessageFilter
		{
			/// <summary>
			/// to check whether mouse is moved.
			/// </summary>
			/// <param name="m">Windows message received.</param>
			/// <returns>true if moved or false if not moved.</returns>
			public bool PreFilterMessage(ref Message m)
			{
				// Returns true only for messages whose Msg is 512. A message filter that returns
				// true stops the message from being dispatched, so those messages are dropped
				// while the filter is installed, and all others pass.
				return m.Msg == 512;
			}
		}
	}
}
