/*
 * Implements the editor tool for straight graphics lines. It recognises CanvasGraphicsLine
 * objects, builds a two-point GraphicsLine from a drag, and moves one end point when a point
 * marker is dragged. Each action has a preview path that builds a thin, solid CanvasGraphicsLine
 * in OutlineColor. Holding Shift while creating snaps the line's direction through getEndPoint.
 */
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Summary description for GraphicsLineTool.
    /// </summary>
    public class GraphicsLineTool : GraphicsShapeTool
    {
        public GraphicsLineTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override bool shCanEdit(CanvasObject co)
        {
            if (co is CanvasGraphicsLine)
                return true;
            return false;
        }

        public override GraphicsObject shGetGraphicsObject(CanvasObject co)
        {
            if (co is CanvasGraphicsLine)
                return (GraphicsObject)co.RenderedObject as GraphicsLine;
            return null;
        }

        public override GraphicsObject shCreateObject(MouseInfo inf)
        {
            // Returns null unless IsDragLenghtLargeEnough passes; shCreateObjectOutline then
            // returns null too.
            if (IsDragLenghtLargeEnough(inf))
            {
                GraphicsLine graphic = new GraphicsLine();
                Point3d endPoint = getEndPoint(inf);

                // Coords[0] is a copy of the click point and Coords[1] is the computed end.
                graphic.Coords = new Point3d[] { new Point3d(inf.Clicked), endPoint };
                return graphic;
            }

            return null;
        }

        /// <summary>
        /// Without Shift, the end is simply the drag point. With Shift, the click-to-drag direction
        /// goes through SnapToAngle with a 15 degree step and is rescaled to the drag length, so a
        /// drag of length 5 still yields a line of length 5 from the click point.
        /// </summary>
        private static Point3d getEndPoint(MouseInfo inf)
        {
            Point3d endPoint = new Point3d(inf.Dragged);
            if ((Control.ModifierKeys & Keys.Shift) != 0)
            {
                double length = inf.Dragged.Distance(inf.Clicked);
                Point3d dragDirection = Point3d.UnitVector(inf.Clicked, inf.Dragged);
                dragDirection.SnapToAngle(DrawUtil.DegreesToRadians(15));
                dragDirection.ScaleTo(length);
                endPoint.Set(inf.Clicked);
                endPoint.Add(dragDirection);
            }
            return endPoint;
        }

        public override CanvasObject shCreateObjectOutline(MouseInfo inf)
        {
            GraphicsLine g = (GraphicsLine)shCreateObject(inf);
            if (g == null) return null;
            return new CanvasGraphicsLine(g.Coords, OutlineColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
        }

        public override GraphicsObject shChangeObject(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            if (_object != null)
            {
                GraphicsLine gline = (GraphicsLine)_object;
                Point3d[] crds = gline.Coords;
                // Only point markers change the line. _pntIndex is used directly as the Coords
                // slot (0 for the start, 1 for the end), and other markers leave the coordinates
                // as they are.
                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    crds[controlmarker._pntIndex] = new Point3d(inf.Dragged);
                }
                gline.Coords = crds;

                return gline;
            }

            return _object;
        }

        /// <summary>
        /// Builds the preview for a marker drag using the same end-point rule as shChangeObject,
        /// but returns a new CanvasGraphicsLine instead of the line itself.
        /// </summary>
        public override CanvasObject shCreateObjectOutline(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            if (_object != null)
            {
                GraphicsLine gline = (GraphicsLine)_object;
                Point3d[] crds = gline.Coords;
                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    crds[controlmarker._pntIndex] = new Point3d(inf.Dragged);
                }

                return new CanvasGraphicsLine(crds, OutlineColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
            }

            return null;
        }
    }
}
