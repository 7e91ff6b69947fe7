/*
 * Builds ellipses from a mouse drag and reshapes them through their handles. A drag becomes an
 * upright box stored as its lower and upper corners, made square when Shift is held, and a drag
 * that is too small gives no ellipse. The preview methods compute the same corners as the methods
 * that create or change the object, then draw them in the outline colour. Resizing passes the
 * ellipse's rotation angle to TransformRotatedRect together with the drag offset and the handle
 * type.
 */
using System;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Summary description for GraphicsEllipseTool.
    /// </summary>
    public class GraphicsEllipseTool : GraphicsShapeTool
    {
        public GraphicsEllipseTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override bool shCanEdit(CanvasObject co)
        {
            if (co is CanvasEllipse)
                return true;
            return false;
        }

        /// <summary>
        /// The as-cast yields null when the rendered object is not a GraphicsEllipse, so a
        /// mismatched object gives null rather than an exception.
        /// </summary>
        public override GraphicsObject shGetGraphicsObject(CanvasObject co)
        {
            if (co is CanvasEllipse)
                return (GraphicsObject)co.RenderedObject as GraphicsEllipse;
            return null;
        }

        /// <summary>
        /// Holding Shift while dragging makes the ellipse a circle.
        /// </summary>
        public virtual bool CreateCircle
        {
            get { return (Control.ModifierKeys & Keys.Shift) > 0; }
        }
        /// <summary>
        /// Coords always holds the smaller x and y first and the larger second, whichever way the
        /// drag went.
        /// </summary>
        public override GraphicsObject shCreateObject(MouseInfo inf)
        {
            if (IsDragRectLargeEnough(inf))
            {
                GraphicsEllipse graphic = new GraphicsEllipse();

                if (CreateCircle)
                {
                    // Both sides use the shorter drag leg, keeping the drag's direction on each
                    // axis. Dragging by (4,-2) from (0,0) gives the box (0,-2) to (2,0). A zero
                    // leg gives 0/0 and non-finite coordinates, so this relies on the size check
                    // above.
                    double min = Math.Min(Math.Abs(inf.dV.x), Math.Abs(inf.dV.y));
                    graphic.Coords = new Point3d[] {new Point3d(Math.Min(inf.Clicked.x, inf.Clicked.x + min * inf.dV.x / Math.Abs(inf.dV.x)), 
                                                                Math.Min(inf.Clicked.y, inf.Clicked.y + min * inf.dV.y / Math.Abs(inf.dV.y))), 
                                                    new Point3d(Math.Max(inf.Clicked.x, inf.Clicked.x + min * inf.dV.x / Math.Abs(inf.dV.x)), 
                                                                Math.Max(inf.Clicked.y, inf.Clicked.y + min * inf.dV.y / Math.Abs(inf.dV.y)))};
                }
                else
                {
                    // Dragging from (5,1) to (2,4) gives the corners (2,1) and (5,4).
                    graphic.Coords = new Point3d[] {new Point3d(Math.Min(inf.Clicked.x, inf.Dragged.x), Math.Min(inf.Clicked.y, inf.Dragged.y)), 
                                                    new Point3d(Math.Max(inf.Clicked.x, inf.Dragged.x), Math.Max(inf.Clicked.y, inf.Dragged.y))};
                }
                return graphic;
            }

            return null;
        }

        public override CanvasObject shCreateObjectOutline(MouseInfo inf)
        {
            GraphicsEllipse g = (GraphicsEllipse)shCreateObject(inf);
            if (g == null) return null;
            // A new ellipse has no rotation yet, so the preview passes angle 0 and an empty fill
            // colour.
            return new CanvasEllipse(g.Coords[0], g.Coords[1], 0.0f, true, System.Drawing.Color.Empty, OutlineColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
        }

        public override GraphicsObject shChangeObject(MouseInfo inf,
                                                      CanvasRectangleMarker.MarkerInfo controlmarker,
                                                      GraphicsObject _object)
        {
            if (_object != null)
            {
                // The cast expects an object that passed shCanEdit; any other graphics type throws
                // InvalidCastException.
                GraphicsEllipse gell = (GraphicsEllipse)_object;
                Point3d dv = inf.dV;

                // Resizing works in the ellipse's rotated frame, so handles follow the rotated
                // outline.
                gell.Coords = TransformRotatedRect(gell.Coords, gell.RotationAngle, dv, controlmarker._type);

                // The same instance is returned with its corners replaced, so callers holding it
                // see the new size.
                return gell;
            }
            return _object;
        }

        public override CanvasObject shCreateObjectOutline(MouseInfo inf,
                                                            CanvasRectangleMarker.MarkerInfo controlmarker,
                                                            GraphicsObject _object)
        {
            if (_object != null)
            {
                GraphicsEllipse gell = (GraphicsEllipse)_object;
                Point3d dv = inf.dV;
                // Unlike shChangeObject, the new corners only feed the preview and gell.Coords is
                // not reassigned here.
                Point3d[] crds = TransformRotatedRect(gell.Coords, gell.RotationAngle, dv, controlmarker._type);

                return new CanvasEllipse(crds[0], crds[1], gell.RotationAngle, true, System.Drawing.Color.Empty, OutlineColor,
                                                1, System.Drawing.Drawing2D.DashStyle.Solid);
            }

            // With no object there is nothing to preview.
            return null;
        }
    }
}
