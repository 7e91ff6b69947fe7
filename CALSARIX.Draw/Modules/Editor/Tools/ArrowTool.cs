/*
 * Lets the user draw reaction arrows and edit existing ones on the molecule canvas. MouseMoved
 * hit-tests arrow endpoints and sets a Mode that the press, drag and release handlers branch on.
 * Off any object, a press opens an undo block and records a start point, each drag rebuilds the
 * arrow through CreateArrow, and the release validates the arrow and closes the block. On an arrow
 * body a drag translates the arrow, and on an endpoint a drag moves that endpoint. setupArrow
 * copies the tool's style fields onto every new arrow, and the release can warn when the molecule
 * holds more than one reaction arrow.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	///<summary>Editor Tool for Adding an Arrow to the Renderer.Molecule.</summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never) ] 
	public class ArrowTool : EditorTool
	{
		/// <summary>
		/// Style fields that setupArrow copies onto each new arrow; the constructor may override
		/// the first three from widget attributes.
		/// </summary>
		internal ArrowStyleType arrowStyle = ArrowStyleType.FilledTriangle;
        internal ArrowDirType arrowDir = ReactionArrow.ARROW_RIGHT;
        internal DashStyle dashStyle = DashStyle.Solid;
        internal FailedArrowType failedStyle = FailedArrowType.None;
        /// <summary>
        /// Head width and length an arrow toolbar row sets; null keeps the preference sizes.
        /// </summary>
        internal NumberUnit headWidth, headLength;
        /// <summary>
        /// Reaction arrows are the only object type this tool reports handling.
        /// </summary>
        internal static readonly NodeProperty[] toolObjectTypes = new NodeProperty[] {ReactionArrow.OTYPE};

        public ArrowTool (GenericEditorModule editor, Widget w)
			: base(editor, w)
		{
            // Each attribute is parsed separately with case-sensitive Enum.Parse; an empty,
            // missing or unknown value keeps the field default, because the parse exception is
            // swallowed.
            if (w != null)
            {
                try
                {
                    string attribValue = w.GetAttributeValue("arrowstyle");
                    if (attribValue != null && attribValue.Length > 0)
                        arrowStyle = (ArrowStyleType)Enum.Parse(typeof(ArrowStyleType), attribValue);
                }
                catch (Exception) { }
                try
                {
                    string attribValue = w.GetAttributeValue("arrowdir");
                    if (attribValue != null && attribValue.Length > 0)
                        arrowDir = (ArrowDirType)Enum.Parse(typeof(ArrowDirType), attribValue);
                }
                catch (Exception) { }
                try
                {
                    string attribValue = w.GetAttributeValue("dashstyle");
                    if (attribValue != null && attribValue.Length > 0)
                        dashStyle = (DashStyle)Enum.Parse(typeof(DashStyle), attribValue);
                }
                catch (Exception) { }
            }
        }

        public override NodeProperty[] HandledObjectTypes
		{
			get
			{
				return ArrowTool.toolObjectTypes;
			}
		}

		/// <summary>
		/// determines if we are in an arrow edit mode (start/end)
		/// </summary>
		/// <returns> true, if its in the mode mode_START or mode_END</returns>
		public override bool IsInEditingObjectMode ()
		{
			return mode == Mode.mode_END || mode == Mode.mode_START;
		}

		/// <summary> motion indicates that nothing could be done with the current movement
		/// </summary> 
		public override bool MouseMoved (System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
			int x = e.X;
			int y = e.Y;
			Mode oldMode = mode;
			// Starting from the plain on/off-object mode means an endpoint mode from the previous
			// move never lingers once the pointer leaves that endpoint.
			mode = inobject ? Mode.mode_ON_OBJ : Mode.mode_OFF_OBJ;
			ArrayList canvasObjects = canvas.CanvasObjects;
			if (canvasObjects != null)
			{
				// determines if we have a start or end point
				const int distance = 5;
				// The hit area is an 11 by 11 pixel square around each endpoint, so a point 5
				// pixels off on both axes still counts; start is tested before end, and the first
				// hit stops the scan.
				for (int i = 0; i < canvasObjects.Count; ++i)
				{
					CanvasObject canvasObj = (CanvasObject)canvasObjects[i];
					// This overwrites the tool's arrow field for every canvas object scanned.
					// After the loop it holds the arrow whose endpoint was hit, or else null.
					arrow = (ReactionArrow)canvasObj.GetRenderedOfType(typeof(ReactionArrow));
					if (arrow != null)
					{
						Point3d p = arrow.StartCoordinate;
						if (Math.Abs(canvas.screenx(p.x) - x) <= distance && Math.Abs(canvas.screeny(p.y) - y) <= distance)
						{
							mode = Mode.mode_START;
							break;
						}
						p = arrow.EndCoordinate;
						if (Math.Abs(canvas.screenx(p.x) - x) <= distance && Math.Abs(canvas.screeny(p.y) - y) <= distance)
						{
							mode = Mode.mode_END;
							break;
						}
					}
				}
			}
			if (mode < Mode.mode_START)
				arrow = null;
			// The cursor is reassigned only when the mode changes, so repeated moves inside one
			// region don't reset it.
			if (mode != oldMode)
			{
				if (mode == Mode.mode_START || mode == Mode.mode_END)
					this.Editor.EditorCursor = Cursors.SizeAll;
				else
				{
					if (mode == Mode.mode_ON_OBJ)
						this.Editor.EditorCursor = Cursors.Hand;
					else
						this.Editor.EditorCursor = Cursors.Default;
				}
			}
			return true;
		}

		/// <summary> motion indicates that nothing could be done with the current movement
		/// </summary> 
		public override bool MouseMoved (System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			return MouseMoved(e, canvasObject.TheCanvas);
		}

		/// <summary> create the Arrow
		/// </summary>
		public override bool MousePressed (System.Windows.Forms.MouseEventArgs e, CanvasObject o)
		{
            // On an arrow body, the pressed object's own arrow becomes the one to translate; in
            // endpoint modes the arrow found by MouseMoved is kept.
            if (mode==Mode.mode_ON_OBJ)
			    arrow = (ReactionArrow)o.GetRenderedOfType(typeof(ReactionArrow));
			return MousePressed(e, o.TheCanvas);
		}

		/// <summary> create the Arrow
		/// </summary>
		public override bool MousePressed (System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
            this.Editor.UnselectAll();
            isDragged = true;
            down = canvas.GetObjectCoordinate(e);
			// Only a press that is off every object and is not a right click starts a new arrow;
			// the undo block opened here is ended or aborted in MouseReleased, and a non-null
			// mousePressedEvent marks the gesture as a creation for the drag and release handlers.
			if (mode < Mode.mode_ON_OBJ && e.Button != MouseButtons.Right)
			{
                this.Editor.BeginUndoBlock("add arrow");
				arrow = null;
				arrowStart = canvas.GetObjectCoordinate(e);
				mousePressedEvent = e;
			}
            // For moves and endpoint drags, the target arrow is selected while it is being edited.
            if (arrow != null && !arrow.Selected)
            {
                this.Editor.SelectObject(arrow);
            }
            return false;
		}

		public override bool ObjectEntered (MouseEventArgs e, CanvasObject canvasObject)
		{
			inobject = true;
            // While dragging, the mode is frozen so that crossing other objects can't switch the
            // gesture; endpoint modes are also left alone.
            if (!isDragged)
            {
                if (mode == Mode.mode_OFF_OBJ || mode == Mode.mode_ON_OBJ)
                {
                    this.Editor.EditorCursor = Cursors.Hand;
                    mode = Mode.mode_ON_OBJ;
                }
            }
            return base.ObjectEntered(e, canvasObject);

		}

		public override bool ObjectExited (MouseEventArgs e, CanvasObject canvas)
		{
			inobject = false;
            // The base result is passed back only in the plain off/on-object case; otherwise base
            // still runs but false is returned.
            if (!isDragged)
            {
                if (mode == Mode.mode_OFF_OBJ || mode == Mode.mode_ON_OBJ)
                {
                    this.Editor.EditorCursor = Cursors.Default;
                    mode = Mode.mode_OFF_OBJ;
                    return base.ObjectExited(e, canvas);
                }
            }
			base.ObjectExited(e, canvas);
			return false;
		}

		public override bool KeyDown (System.Windows.Forms.KeyEventArgs ev, Canvas canvas)
		{
            // Arrow keys are first offered to the editor's move handling; other keys fall through
            // to the base tool.
            if (this.Editor.MoveWithArrowKey(ev, canvas))
			{
				return true;
			}
			return base.KeyDown(ev, canvas);
		}

		public override bool KeyDown (System.Windows.Forms.KeyEventArgs ev, CanvasObject canvasObj)
		{
			Canvas canvas = canvasObj.TheCanvas;
			if (canvas != null)
				return KeyDown(ev, canvas);
			return base.KeyDown(ev, canvasObj);
		}

		/// <summary> mouse drag indicates placing the end of the arrow.</summary>
		public override bool MouseDragged (System.Windows.Forms.MouseEventArgs e, CanvasObject canvasObject)
		{
			return MouseDragged(e, canvasObject.TheCanvas);
		}

        /// <summary>
        /// Current hit-test state; its numeric order is used by the less-than checks in the mouse
        /// handlers.
        /// </summary>
        private Mode mode = Mode.mode_OFF_OBJ;
        /// <summary>
        /// Start of an arrow being created, in object coordinates; set on press and cleared on
        /// release.
        /// </summary>
        private Point3d arrowStart;
        /// <summary>
        /// Last pointer position in object coordinates, used as the reference point when dragging
        /// an arrow body.
        /// </summary>
        private Point3d down;

        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Fragment pickedFragment = null;
        [CleanupHint(CleanupHint.Hint.SetNull)]
        internal Molecule currentMolecule = null;
        /// <summary>
        /// True while the pointer is over a canvas object, as tracked by ObjectEntered and
        /// ObjectExited.
        /// </summary>
        private bool inobject = false;
		/// <summary>
		/// Non-null only between a creating press and its release; it also supplies the press pixel
		/// position for click detection.
		/// </summary>
		private MouseEventArgs mousePressedEvent = null;
		/// <summary>
		/// Arrow being created or edited; CreateArrow destroys whichever arrow this holds before
		/// building a new one.
		/// </summary>
		[CleanupHint(CleanupHint.Hint.SetNull)]
		private ReactionArrow arrow = null;
		/// <summary> indicates if member is dragged after a press event</summary>
		protected internal bool isDragged = false;

		/// <summary> mouse drag indicates placing the end of the arrow.</summary>
		public override bool MouseDragged (System.Windows.Forms.MouseEventArgs e, Canvas canvas)
        {
						// In creation mode, every drag event rebuilds the arrow from the fixed
						// start to the current pointer position, so only one in-progress arrow
						// exists at a time.
						if ( mode < Mode.mode_ON_OBJ ) {
							// create new arrow if we got a mouse pressed event
							if ( mousePressedEvent != null ) {
								Point3d arrowEnd = canvas.GetObjectCoordinate(e);
								this.CreateArrow(canvas, arrowStart, arrowEnd);
								return true;
							}
							return false;
						}

						switch (mode)
						{

							case Mode.mode_END:
								arrow.EndCoordinate = canvas.GetObjectCoordinate(e);
								break;

							case Mode.mode_START:
								arrow.StartCoordinate = canvas.GetObjectCoordinate(e);
								break;

							case Mode.mode_ON_OBJ:
								// The arrow shifts by the pointer's movement since the last event,
								// and down then becomes the new reference; for example, with down
								// at (2,3) and the pointer at (2.5,3), the arrow shifts 0.5 along
								// x.
								if(down != null){
                                    arrow.Translate(canvas.GetObjectCoordinate(e).x - down.x, canvas.GetObjectCoordinate(e).y - down.y);
								}
								down = canvas.GetObjectCoordinate(e);
								break;
						}
						return true;
        }

		public override bool MouseReleased(System.Windows.Forms.MouseEventArgs e, CanvasObject o)
        {
            return MouseReleased(e, o.TheCanvas);
        }

		/// <summary> stops dragging, revalidates arrow</summary>
		public override bool MouseReleased(System.Windows.Forms.MouseEventArgs e, Canvas canvas)
		{
            isDragged = false;
			if (mousePressedEvent != null)
			{
                // A release within 1 pixel of the press on both axes counts as a click and
                // produces a default-length arrow from the press point.
                if (Math.Abs(e.X - mousePressedEvent.X) <= 1 && Math.Abs(e.Y - mousePressedEvent.Y) <= 1)
                {
                    CreateArrow(canvas, arrowStart, null);
                }
                mousePressedEvent = null;
				this.arrowStart = null;
				// A dragged arrow that is too short is replaced here, before the check below
				// counts the molecule's arrows.
				this.ValidateArrow(canvas);
                // bWarn is static, so ticking the dialog's don't-warn option turns the warning off
                // for every ArrowTool instance in the process.
                if (!DrawUtil.SketchEnabled && bWarn)
                {
                    ArrayList rxnarrows = this.Editor.Molecule.GetChildrenOfType(ReactionArrow.OTYPE);
                    if (rxnarrows != null && rxnarrows.Count > 1)
                    {
                       MsgBoxEx msgEx = new MsgBoxEx(this.Editor.Integrator as Form, ResourceFormatter.GetString("Arrow_Rxn_Warn") + ResourceFormatter.GetString("YesNo_Question"), "Mutiple reaction arrows", 2);
                        DialogResult result =  msgEx.ShowDialog(this.Editor);
                        bWarn = !msgEx.DontWarn;
                        // Answering No aborts the undo block and destroys the new arrow, then
                        // returns without ending the block.
                        if (result == DialogResult.No)
                        {
                            this.Editor.AbortUndoBlock();
                            arrow.Destroy();
                            arrow = null;
                            this.Editor.Renderer.UpdateContents();
                            this.Editor.Renderer.Refresh();
                            return false;
                        }
                    }
                }
				this.Editor.Renderer.Refresh();
				this.Editor.EndUndoBlock();
				arrow = null;
				return true;
			}

			// Edit gestures end here: the edited arrow stays selected, and a picked fragment over
			// a molecule is passed to ReagentAction as a drag-and-drop in its own undo block, with
			// any failure only logged.
			if (arrow != null && !arrow.Selected)
			{
				this.Editor.SelectObject(arrow);
			}
            if (this.currentMolecule != null && this.pickedFragment != null)
            {
                this.Editor.BeginUndoBlock("Reagent ArrowTool");
                try
                {
                    ReagentAction action = this.Editor.GetAction(typeof(ReagentAction)) as ReagentAction;
                    if (action != null)
                    {
                        action.pickedFragment = this.pickedFragment;
                        action.IsDragDrop = true;
                        action.ActionPerformed(this, null);
                    }
                }
                catch (System.Exception e1)
                {
                    CALSARIX.Draw.Utils.Log.Error(e1);
                }
                this.Editor.EndUndoBlock();
            }
            return false;
        }

		private void ValidateArrow(Canvas canvas)
		{
			// If Arrow is too short set it to default, else go on
			if (arrow != null)
			{
				MoleculeRenderer mr = (MoleculeRenderer)canvas;
                // An arrow shorter than half the renderer's ObjectLength is replaced by a default
                // arrow from the same start; with ObjectLength 30, any arrow under 15 units is
                // replaced.
                if (arrow.StartCoordinate.Distance(arrow.EndCoordinate) < (mr.ObjectLength / 2d))
				{
					this.CreateArrow(canvas, arrow.StartCoordinate, null);
				}
			}

		}
        /// <summary>
        /// Copies the tool's style onto a new arrow; headWidth and headLength override the
        /// preference sizes when they are set.
        /// </summary>
        private void setupArrow(ReactionArrow r)
        {
            r.ArrowStyle = this.arrowStyle;
            r.ArrowDir = this.arrowDir;
            r.PenStyle = this.dashStyle;
            r.FailedArrow = this.failedStyle;
            // For styles that need shaft space, the head width is widened by the double-shaft
            // spacing. The head width is first converted to the spacing's unit so the two numbers
            // can be added: spacing 0.1 cm and head width 2 mm give 0.1 + 0.2 = 0.3 cm.
            if (ChemGraphicsObject.ArrowNeededShaftSpace(r.ArrowDir, r.ArrowStyle))
            {
                r.ArrowShaftSpace = ArrowSettings.NumberUnitsToSizeStruct(this.Editor.prefs.ArrowDoubleShaftSpacingWithUnit);
                NumberUnit tempLength = new NumberUnit(headWidth ?? this.Editor.prefs.ArrowHeadWidthWithUnit);
                tempLength.ConvertUnit(this.Editor.prefs.ArrowDoubleShaftSpacingWithUnit.Unit);
                NumberUnit arrowwidth = new NumberUnit(this.Editor.prefs.ArrowDoubleShaftSpacingWithUnit.Number + tempLength.Number, this.Editor.prefs.ArrowDoubleShaftSpacingWithUnit.Unit);
                r.ArrowSize = ArrowSettings.NumberUnitsToArrowSizeStruct(arrowwidth, headLength ?? this.Editor.prefs.ArrowHeadLengthWithUnit);
            }
            else
                r.ArrowSize = ArrowSettings.NumberUnitsToArrowSizeStruct(headWidth ?? this.Editor.prefs.ArrowHeadWidthWithUnit, headLength ?? this.Editor.prefs.ArrowHeadLengthWithUnit);
        }

		/// <summary> create the arrow.</summary>
		public virtual void CreateArrow(Canvas canvas, Point3d start, Point3d end)
		{
			// Destroying the held arrow first is what keeps drag-time rebuilding from leaving
			// extra arrows behind.
			if (arrow != null)
			{
				arrow.Destroy();
			}
			MoleculeRenderer moleculerenderer = (MoleculeRenderer)canvas;
			Molecule molecule = moleculerenderer.Molecule;
			DisplayPreferences preferences = moleculerenderer.Preferences;
			arrow = new ReactionArrow();
			this.Editor.SetGraphicObjectDefaults(arrow);
            setupArrow(arrow);
			// Only filled-triangle arrows get the editor's foreground colour as their fill.
			if(arrow.ArrowStyle ==  ArrowStyleType.FilledTriangle)
			{
				arrow.FillColor = this.Editor.graphicsFGColor;
			}
			// A missing or nearly coincident end gives a horizontal arrow pointing right,
			// RxnArrowLength times ObjectLength long; with 2 and 30, the end lies 60 units to the
			// right of start.
			if (end == null || start.AlmostEquals(end))
			{
				// constructs default arrow
				end = new Point3d(start);
				double size = moleculerenderer.ObjectLength;
				end.x += preferences.RxnArrowLength * size;
			}
			else
			{
				// snap the arrow to an angle
				double length = start.Distance(end);
				Point3d unit = Point3d.UnitVector(start, end);
				unit.SnapToAngle(DrawUtil.DegreesToRadians(15));
				unit.Normalise();
				unit.Scale(length);
				end.Set(start);
				end.Add(unit);
			}
			arrow.StartCoordinate = start;
			arrow.EndCoordinate = end;
			molecule.AddChild(arrow);

			if (preferences.SelectLastDrawnItems)
			{
				this.Editor.SelectObject(arrow);
			}
			this.Editor.Renderer.UpdateContents();
			this.Editor.Renderer.Refresh();
		}

		/// <summary> initializes the tool</summary>
		public override bool Init()
		{
			// Resetting the hover state keeps a mode left over from an earlier use of the tool out
			// of the next gesture.
			inobject = false;
			mode = Mode.mode_OFF_OBJ;

            MoleculeRenderer moleculeRenderer = this.Editor.Renderer;
            this.Editor.UnselectAll();
            if (moleculeRenderer != null)
            {
                moleculeRenderer.Refresh();
            }
            return true;
		}
        /// <summary>
        /// Shared by all instances; cleared when the user opts out of the multiple-arrow warning.
        /// </summary>
        private static bool bWarn = true;
		/// <summary>
		/// The handlers depend on this order: values below mode_START are non-endpoint modes, and
		/// only mode_OFF_OBJ lies below mode_ON_OBJ.
		/// </summary>
		private enum Mode
		{
			mode_OFF_OBJ = 0, 
			mode_ON_OBJ = 1, 
			mode_START = 2, 
			mode_END = 3
		}
	}
}
