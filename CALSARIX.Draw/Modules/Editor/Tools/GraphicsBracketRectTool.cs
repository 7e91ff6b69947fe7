/*
 * Implements the editor tool for bracket rectangles. It recognises CanvasBracketRect objects and
 * hands back their rendered GraphicsBracketRect, builds a new bracket from a mouse drag, and
 * reshapes an existing bracket when one of its markers is dragged. Each mouse action has a pair of
 * paths: one produces or changes the GraphicsBracketRect, and the other builds a thin, solid
 * CanvasBracketRect in OutlineColor as a preview. Point markers move a single corner directly,
 * while other markers rescale all four corners through getTransformedBracket.
 */
using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /// <summary>
    /// Summary description for GraphicsBracketRectTool.
    /// </summary>
    public class GraphicsBracketRectTool : GraphicsShapeTool
    {
        public GraphicsBracketRectTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override bool shCanEdit(CanvasObject co)
        {
            if (co is CanvasBracketRect)
                return true;
            return false;
        }

        /// <summary>
        /// The cast to GraphicsObject is applied first and then "as" is applied, so a rendered
        /// GraphicsObject of another kind yields null, and any other canvas object also gives null.
        /// </summary>
        public override GraphicsObject shGetGraphicsObject(CanvasObject co)
        {
            if (co is CanvasBracketRect)
                return (GraphicsObject)co.RenderedObject as GraphicsBracketRect;
            return null;
        }

        public override GraphicsObject shCreateObject(MouseInfo inf)
        {
            // Returns null when IsDragRectLargeEnough fails, so both callers of this method must
            // handle a null result.
            if (IsDragRectLargeEnough(inf))
            {
                GraphicsBracketRect graphic = new GraphicsBracketRect();
                // Clicked and dragged are normalised to min and max corners, so the bracket comes
                // out the same whichever direction the mouse was dragged.
                Point3d p1 = new Point3d(Math.Min(inf.Clicked.x, inf.Dragged.x), Math.Min(inf.Clicked.y, inf.Dragged.y));
                Point3d p2 = new Point3d(Math.Max(inf.Clicked.x, inf.Dragged.x), Math.Max(inf.Clicked.y, inf.Dragged.y));
                // Corner order is min x/max y, min x/min y, max x/max y, max x/min y. A click at
                // (3,1) dragged to (1,4) gives (1,4), (1,1), (3,4), (3,1), and the outline
                // constructor receives the corners in this order.
                graphic.Coords = new Point3d[] { new Point3d(p1.x, p2.y), new Point3d(p1.x, p1.y), new Point3d(p2.x, p2.y), new Point3d(p2.x, p1.y) };
                // New brackets start with an arm length of 0.1, and Style is not set here.
                graphic.ArmsLength = 0.1;
                return graphic;
            }

            return null;
        }

        public override CanvasObject shCreateObjectOutline(MouseInfo inf)
        {
            // The preview reuses shCreateObject, so preview and created bracket share the same
            // corners and arm length, and both are null under the same size condition.
            GraphicsBracketRect g = (GraphicsBracketRect)shCreateObject(inf);
            if (g == null) return null;
            // The curved flag is true only for BracketStyle.Curve; line width 1 and a solid dash
            // give the outline look.
            return new CanvasBracketRect(g.Coords[0], g.Coords[1], g.Coords[2], g.Coords[3],
                                            g.ArmsLength, OutlineColor,
                                                g.Style == GraphicsBracketRect.BracketStyle.Curve,
                                                     1, System.Drawing.Drawing2D.DashStyle.Solid);
        }

        public override GraphicsObject shChangeObject(MouseInfo inf,
                                                      CanvasRectangleMarker.MarkerInfo controlmarker,
                                                      GraphicsObject _object)
        {

            if (_object != null)
            {
                GraphicsBracketRect grect = (GraphicsBracketRect)_object;
                Point3d dv = inf.dV;
                Point3d[] crds = grect.Coords;
                // A point marker moves one corner to the dragged position, and any other marker
                // rescales the whole bracket.
                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    // Marker point indices are offset by 8 from the Coords slots, so marker index
                    // 8 moves Coords[0] and marker index 11 moves Coords[3].
                    crds[controlmarker._pntIndex - 8] = new Point3d(inf.Dragged);
                }
                else
                {
                    crds = getTransformedBracket(crds, controlmarker, dv);
                }

                grect.Coords = crds;
                return grect;
            }

            return _object;
        }

        /// <summary>
        /// Fits the four corners in their bounding box, lets TransformRect move the box's
        /// lower-left and upper-right corners by dv for the given marker type, and maps each corner
        /// linearly from the old box into the new one.
        /// </summary>
        static Point3d[] getTransformedBracket(Point3d[] oldCoords, CanvasRectangleMarker.MarkerInfo controlmarker, Point3d dv)
        {
            BoundingBox b = new BoundingBox();
            foreach (Point3d p in oldCoords)
                b.IncorporatePoint(p);
            Point3d[] srcCrds = new Point3d[] { new Point3d(b.Left, b.Bottom), 
                                                    new Point3d(b.Right, b.Top) };

            Point3d[] dstCrds = TransformRect(srcCrds, dv, controlmarker._type);

            // Each corner keeps its relative position: x' = (x - Left) / Width * newWidth +
            // newLeft, and the same for y. With an old box from x 0 to 2 and a new one from 4 to
            // 8, a corner at x 1 (halfway) lands at x 6.
            Point3d[] newCrds = new Point3d[] 
                                    {
                                        new Point3d((oldCoords[0].x - b.Left) / b.Width * (dstCrds[1].x - dstCrds[0].x) + dstCrds[0].x, 
                                                        (oldCoords[0].y - b.Bottom) / b.Height * (dstCrds[1].y - dstCrds[0].y) + dstCrds[0].y),
                                        new Point3d((oldCoords[1].x - b.Left) / b.Width * (dstCrds[1].x - dstCrds[0].x) + dstCrds[0].x, 
                                                        (oldCoords[1].y - b.Bottom) / b.Height * (dstCrds[1].y - dstCrds[0].y) + dstCrds[0].y),
                                        new Point3d((oldCoords[2].x - b.Left) / b.Width * (dstCrds[1].x - dstCrds[0].x) + dstCrds[0].x, 
                                                        (oldCoords[2].y - b.Bottom) / b.Height * (dstCrds[1].y - dstCrds[0].y) + dstCrds[0].y),
                                        new Point3d((oldCoords[3].x - b.Left) / b.Width * (dstCrds[1].x - dstCrds[0].x) + dstCrds[0].x, 
                                                        (oldCoords[3].y - b.Bottom) / b.Height * (dstCrds[1].y - dstCrds[0].y) + dstCrds[0].y)
                                    };

            return newCrds;
        }



        /// <summary>
        /// Builds the preview for a marker drag using the same corner logic as shChangeObject, but
        /// returns a new CanvasBracketRect that keeps the bracket's arm length and curve style
        /// instead of returning the bracket itself.
        /// </summary>
        public override CanvasObject shCreateObjectOutline(MouseInfo inf,
                                                              CanvasRectangleMarker.MarkerInfo controlmarker,
                                                                 GraphicsObject _object)
        {

            if (_object != null)
            {
                GraphicsBracketRect grect = (GraphicsBracketRect)_object;
                Point3d dv = inf.dV;
                Point3d[] crds = grect.Coords;
                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    crds[controlmarker._pntIndex - 8] = new Point3d(inf.Dragged);
                }
                else
                {
                    crds = getTransformedBracket(crds, controlmarker, dv);
                }

                return new CanvasBracketRect(crds[0], crds[1], crds[2], crds[3],
                                                grect.ArmsLength, OutlineColor,
                                                grect.Style == GraphicsBracketRect.BracketStyle.Curve,
                                                    1, System.Drawing.Drawing2D.DashStyle.Solid);
            }

            return null;
        }
    }
}
