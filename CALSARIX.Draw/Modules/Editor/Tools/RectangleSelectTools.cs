/*
 * Provides rubber-band selection and arc drawing for the editor. RectangleSelectImplTool opens an
 * undo block on press, then on each drag replaces a temporary CanvasRectangle and selects what it
 * contains. On release it removes the rectangle, commits the selection to the editor, closes the
 * block, and shows or hides the formatting toolbar. RectangleSelectTool installs that tool as the
 * selection tool of a LassoTool. GraphicsArcTool turns the pressed and dragged points into a
 * quarter-ellipse GraphicsArc, taking its arrow settings from the widget attributes and the editor
 * preferences.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Rubber-band selection: dragging spans a rectangle, and what lies inside it is selected
    /// (Shift adds to the selection). The selection is one undo step.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RectangleSelectImplTool : EditorTool
    {
        /// <summary>
        /// rectangle exists only between press and release. lastSelectedObjects holds what the
        /// current drag has selected so far.
        /// </summary>
        internal CanvasRectangle rectangle;
        private Point3d start;
        internal ArrayList lastSelectedObjects = new ArrayList();

        public RectangleSelectImplTool(GenericEditorModule editor, Widget w) : base(editor, w) { }

        public override CALSARIX.Draw.Nodes.NodeProperty[] HandledObjectTypes { get { return LassoImplTool.SelectAllButRings; } }

        public override bool IsSnap2GridEnabled() { return false; }

        /// <summary>The canvas objects inside the rectangle.</summary>
        protected virtual ArrayList FindCanvasObjectsInRectangle(Canvas d)
        {
            return d.FindObjectsContainedBy(rectangle, true);
        }

        private void SetRectangle(Canvas d, double x, double y)
        {
            // The previous band is removed first, so only one rectangle is ever on the canvas.
            if (rectangle != null) d.Remove(rectangle);
            // Corners are normalised with Min and Max, so dragging up or left still gives a proper
            // rectangle; e.g. start (5, 5) and pointer (2, 8) give (2, 5)-(5, 8).
            rectangle = new CanvasRectangle(Math.Min(start.x, x), Math.Min(start.y, y), Math.Max(start.x, x), Math.Max(start.y, y), Color.Empty, d.ContrastingColor);
            rectangle.Selectable = false;
            d.Add(rectangle);
        }

        public override bool MousePressed(MouseEventArgs e, Canvas d)
        {
            // The undo block opened here is closed in MouseReleased, so every press must be
            // followed by a release.
            Editor.BeginUndoBlock("selection");
            Highlighting = false;
            d.Cursor = Cursors.Cross;
            // The old selection is cleared first unless Shift is held or the right button is used.
            if (e.Button != MouseButtons.Right && (Control.ModifierKeys & Keys.Shift) == 0)
                Editor.UnselectAll();
            lastSelectedObjects.Clear();
            start = new Point3d(d.objectx(e.X), d.objecty(e.Y));
            SetRectangle(d, start.x, start.y);
            return false;
        }

        public override bool MousePressed(MouseEventArgs e, CanvasObject canvasObject)
        {
            bool b = base.MousePressed(e, canvasObject);
            Canvas d = canvasObject.TheCanvas;
            // The base handler runs first; the press is then always handled as a canvas press, so
            // the band starts even over an object.
            return (d != null && MousePressed(e, d)) || b;
        }

        public override bool MouseDragged(MouseEventArgs e, Canvas d)
        {
            if (rectangle == null) return false;
            // Negative pixel positions are clamped to 0, so the band never reaches past the
            // control's left or top edge.
            SetRectangle(d, d.objectx(Math.Max(0, e.X)), d.objecty(Math.Max(0, e.Y)));
            ArrayList objs = FindCanvasObjectsInRectangle(d) ?? new ArrayList();
            // Objects selected earlier in this drag but no longer inside the band are unselected,
            // so shrinking the band drops them.
            foreach (CanvasObject o in lastSelectedObjects)
                if (!objs.Contains(o)) o.Unselect();
            d.Select(objs);
            // With Shift held, the list only grows, so every object covered during the drag is
            // selected again on release. Without Shift, the list becomes exactly the band's
            // current contents.
            if ((Control.ModifierKeys & Keys.Shift) != 0)
            {
                foreach (CanvasObject o in objs)
                    if (!lastSelectedObjects.Contains(o)) lastSelectedObjects.Add(o);
            }
            else
                lastSelectedObjects = objs;
            return true;
        }

        public override bool MouseDragged(MouseEventArgs e, CanvasObject canvasObject)
        {
            return MouseDragged(e, canvasObject.TheCanvas);
        }

        public override bool MouseReleased(MouseEventArgs e, Canvas d)
        {
            Highlighting = true;
            if (rectangle != null)
            {
                if (d != null) d.Remove(rectangle);
                rectangle = null;
            }
            // The gathered objects become the editor's selection before the undo block closes, so
            // the selection is part of the same step.
            Editor.SelectObjects(lastSelectedObjects);
            Editor.EditorCursor = Cursors.Default;
            Editor.EndUndoBlock();
            // The formatting toolbar is shown only when something ends up selected.
            if (Editor.Selection != null && Editor.Selection.Count > 0) Editor.ShowFormattingToolbar();
            else Editor.HideFormattingToolbar();
            return true;
        }

        public override bool MouseReleased(MouseEventArgs e, CanvasObject canvasObject)
        {
            return MouseReleased(e, canvasObject.TheCanvas);
        }
    }

    /// <summary>The selection tool with a rubber-band rectangle instead of a lasso.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class RectangleSelectTool : LassoTool
    {
        public RectangleSelectTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            // The rectangle tool is both the selection tool and the tool that starts out active.
            selectionTool = new RectangleSelectImplTool(editor, null);
            currentTool = selectionTool;
        }

        public override ArrayList GetContainedCanvasObjects(Canvas canvas)
        {
            // Reads the band of the drag in progress, through the same cast the lasso code relies
            // on.
            return canvas.FindObjectsContainedBy(((RectangleSelectImplTool)selectionTool).rectangle);
        }
    }

    /// <summary>
    /// Draws a quarter-ellipse arc (optionally with arrowheads) from the pressed point to the
    /// released point.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GraphicsArcTool : GraphicsShapeTool
    {
        internal ArrowDirType arrowDir = ArrowDirType.No;
        internal ArrowStyleType arrowStyle = ArrowStyleType.FilledTriangle;

        public GraphicsArcTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            // Without a widget, the defaults stay: no arrowheads, filled-triangle style.
            if (w == null) return;
            // An unknown name makes Enum.Parse throw ArgumentException, which is ignored; a bad
            // arrowstyle also skips reading arrowdir.
            try
            {
                string s = w.GetAttributeValue("arrowstyle");
                if (!string.IsNullOrEmpty(s)) arrowStyle = (ArrowStyleType)Enum.Parse(typeof(ArrowStyleType), s);
                s = w.GetAttributeValue("arrowdir");
                if (!string.IsNullOrEmpty(s)) arrowDir = (ArrowDirType)Enum.Parse(typeof(ArrowDirType), s);
            }
            catch (ArgumentException) { }
        }

        public override bool shCanEdit(CanvasObject co) { return co is CanvasArc; }

        public override GraphicsObject shGetGraphicsObject(CanvasObject co)
        {
            return co is CanvasArc ? co.RenderedObject as GraphicsArc : null;
        }

        public override GraphicsObject shCreateObject(MouseInfo inf)
        {
            // A drag that is too small creates nothing, and shCreateObjectOutline then shows no
            // outline either.
            if (!IsDragRectLargeEnough(inf)) return null;
            Point3d p1 = inf.Clicked, p2 = inf.Dragged;
            // The ellipse is centred on the corner (p1.x, p2.y), so the arc is the quarter between the points.
            double rx = Math.Abs(p2.x - p1.x), ry = Math.Abs(p2.y - p1.y);
            GraphicsArc arc = new GraphicsArc();
            // The bounding box spans rx and ry each way from the corner; e.g. p1 (0, 0) and p2 (4,
            // 3) give corner (0, 3) and box (-4, 0)-(4, 6), and both points lie on that ellipse.
            arc.Coords = new Point3d[] { new Point3d(p1.x - rx, p2.y - ry), new Point3d(p1.x + rx, p2.y + ry) };
            Point3d[] ends = { new Point3d(p1), new Point3d(p2) };
            Point3d o; double a, sweep;
            GraphicsArc.GetArcParams(arc.Coords, ends, out o, out a, out sweep);
            // When the sweep from the first end to the second is more than a half turn, the ends
            // are swapped, so the short quarter is drawn instead of the long way round.
            arc.EndPoints = sweep <= Math.PI ? ends : new Point3d[] { ends[1], ends[0] };
            arc.ArrowDir = arrowDir;
            arc.ArrowStyle = arrowStyle;
            arc.ArrowSize = CALSARIX.Draw.Modules.Editor.Dialogs.ArrowSettings.NumberUnitsToArrowSizeStruct(Editor.prefs.ArrowHeadWidthWithUnit, Editor.prefs.ArrowHeadLengthWithUnit);
            // Shaft spacing is set only for arrow kinds that need it.
            if (ChemGraphicsObject.ArrowNeededShaftSpace(arc.ArrowDir, arc.ArrowStyle))
                arc.ArrowShaftSpace = CALSARIX.Draw.Modules.Editor.Dialogs.ArrowSettings.NumberUnitsToSizeStruct(Editor.prefs.ArrowDoubleShaftSpacingWithUnit);
            return arc;
        }

        public override CanvasObject shCreateObjectOutline(MouseInfo inf)
        {
            GraphicsArc g = (GraphicsArc)shCreateObject(inf);
            if (g == null) return null;
            // The outline reuses shCreateObject's geometry, drawn as a one-wide solid line in
            // OutlineColor.
            return new CanvasArc(g.Coords[0], g.Coords[1], g.EndPoints[0], g.EndPoints[1], null, 0f, OutlineColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
        }
    }
}
