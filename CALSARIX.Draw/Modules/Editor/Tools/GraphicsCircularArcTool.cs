/*
 * Implements the editor tool for circular arcs. Each arc is held as four points (end point, start
 * point, a third point on the arc, and the centre) plus a square Coords box around the full
 * circle. createCAPoints derives those points from two ends and a tangent at the start, and
 * getCoords derives the box from them. Creating, marker editing and outline previews all go
 * through these helpers, and the preview paths build a CanvasCircularArc instead of changing the
 * GraphicsCircularArc. Arrow style and direction are read from widget attributes and copied onto
 * each new arc.
 */
using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;

using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
	/// <summary>
	/// Summary description for GraphicsCircularArcTool.
	/// </summary>
	public class GraphicsCircularArcTool : GraphicsShapeTool
	{
        /// <summary>
        /// These fields hold the arrow direction and style that shCreateObject copies onto every
        /// arc this tool creates; the constructor fills them in.
        /// </summary>
        internal ArrowDirType arrowDir;
        internal ArrowStyleType arrowStyle;

        public GraphicsCircularArcTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
            // The defaults FilledTriangle and AtFirst stay in force when the widget is null, when
            // it lacks the attribute, or when the attribute fails to parse.
            arrowStyle = ArrowStyleType.FilledTriangle;
            arrowDir = ArrowDirType.AtFirst;
            if (w != null)
            {
                try
                {
                    // Enum.Parse is case-sensitive here, so the text must match an ArrowStyleType
                    // member name or be a number. Any exception is swallowed, so a bad value
                    // simply leaves the default.
                    string arv = w.GetAttributeValue("arrowstyle");
                    if (arv != null && arv.Length > 0)
                        arrowStyle = (ArrowStyleType)Enum.Parse(typeof(ArrowStyleType), arv);
                }
                catch (Exception)
                {
                }

                try
                {
                    string adv = w.GetAttributeValue("arrowdir");
                    if (adv != null && adv.Length > 0)
                        arrowDir = (ArrowDirType)Enum.Parse(typeof(ArrowDirType), adv);
                }
                catch (Exception)
                {
                }
            }
        }

        public override bool shCanEdit(CanvasObject co)
        {
            if (co is CanvasCircularArc)
                return true;
            return false;
        }

        public override GraphicsObject shGetGraphicsObject(CanvasObject co)
        {
            if (co is CanvasCircularArc)
                return (GraphicsObject)co.RenderedObject as GraphicsCircularArc;
            return null;
        }

        /// <summary>
        /// Builds an arc from start point clicked to end point dragged, with its direction at
        /// clicked following tangent. The centre p0 is where the line through clicked and p1 meets
        /// the line through the chord midpoint and pdrg, and null is returned when no intersection
        /// is found. The result is ordered end, start, middle point, centre.
        /// </summary>
        private static Point3d[] createCAPoints(Point3d clicked, Point3d dragged, Point3d tangent)
        {
            Point3d mid = Point3d.Mid(clicked, dragged);
            Point3d p1 = Point3d.PerpPoint(clicked, 100.0, new Point3d(clicked.x + tangent.x, clicked.y + tangent.y));
            Point3d pdrg = Point3d.PerpPoint(mid, 100.0, dragged);
            Point3d p0 = Point3d.FindLinesIntersection(clicked, p1, mid, pdrg);
            if (p0 == null)
                return null;

            double rad = clicked.Distance(p0);
            // After this subtraction, mid holds the vector from the centre to the chord midpoint.
            mid.Subtract(p0);
            // When the chord passes almost through the centre (vector shorter than 0.01), no side
            // is preferred, so the middle point is placed from the centre along the tangent at
            // radius rad.
            if (mid.Length < 0.01)
            {
                mid.Add(tangent);
                mid.ScaleTo(rad);
                mid.Add(p0);
            }
            else
            {
                // Otherwise the side is chosen by testing which side of the chord the centre and
                // clicked+tangent lie on. When both are on the same side, the middle point goes
                // beyond the centre (-rad), giving the longer arc. When they are on opposite
                // sides, it stays on the chord's side, giving the shorter arc.
                bool midPositive = Point3d.GetSignedAreaOfTriangle(clicked, dragged, p0) > 0;
                Point3d t = new Point3d(clicked);
                t.Add(tangent);
                bool tPositive = Point3d.GetSignedAreaOfTriangle(clicked, dragged, t) > 0;
                mid.ScaleTo(midPositive == tPositive ? -rad : rad);
                mid.Add(p0);
            }
            return new Point3d[] { new Point3d(dragged), new Point3d(clicked), mid, p0 };
        }

        /// <summary>
        /// Returns a square box around the whole circle, centre ± radius, with the radius measured
        /// to the end point. For example, centre (5,5) and end (8,9) give radius 5 and corners
        /// (0,0) and (10,10).
        /// </summary>
        private static Point3d[] getCoords(Point3d[] cap)
        {
            double rad = cap[0].Distance(cap[3]);
            return new Point3d[] { new Point3d(cap[3].x - rad, cap[3].y - rad), new Point3d(cap[3].x + rad, cap[3].y + rad) };
        }

        public override GraphicsObject shCreateObject(MouseInfo inf)
        {
            GraphicsCircularArc graphic = new GraphicsCircularArc();
            graphic.ArrowDir = arrowDir;
            graphic.ArrowStyle = arrowStyle;
            graphic.ArrowSize = CALSARIX.Draw.Modules.Editor.Dialogs.ArrowSettings.NumberUnitsToArrowSizeStruct(Editor.prefs.ArrowHeadWidthWithUnit, Editor.prefs.ArrowHeadLengthWithUnit);
            // Shaft spacing is set only when ArrowNeededShaftSpace reports that this direction and
            // style need it.
            if (ChemGraphicsObject.ArrowNeededShaftSpace(graphic.ArrowDir, graphic.ArrowStyle))
            {
                graphic.ArrowShaftSpace = CALSARIX.Draw.Modules.Editor.Dialogs.ArrowSettings.NumberUnitsToSizeStruct(Editor.prefs.ArrowDoubleShaftSpacingWithUnit);
            }

            if (IsDragLenghtLargeEnough(inf))
            {
                // The first usable drag direction is stored on inf and reused by any later call
                // that sees the same inf, which keeps the start tangent fixed while the end
                // follows the mouse. It is replaced only while it is missing or shorter than
                // 0.000001.
                if (inf._initialDirection == null || inf._initialDirection.Length < 0.000001)
                    inf._initialDirection = Point3d.Vector(inf.Clicked, inf.Dragged);
                graphic.CircArcPoints = createCAPoints(inf.Clicked, inf.Dragged, inf._initialDirection);
                // If no centre was found there is no arc, so the caller gets null.
                if (graphic.CircArcPoints == null)
                    return null;
                graphic.Coords = getCoords(graphic.CircArcPoints);
                return graphic;
            }
            // Without a large enough drag, a default arc is made at the click. Its chord runs rad
            // along +x with tangent (0, -rad/6); rad comes from the object-unit conversion for
            // AtFirst, and otherwise from the renderer's object length times the reaction arrow
            // length preference.
            double rad;
            if (arrowDir == ArrowDirType.AtFirst)
            {
                rad = 1f / CALSARIX.Draw.Chemistry.IO.SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
            }
            else
            {
                rad = Editor.Renderer.ObjectLength * Editor.prefs.RxnArrowLength;
            }
            graphic.CircArcPoints = createCAPoints(inf.Clicked, new Point3d(inf.Clicked.x + rad, inf.Clicked.y), new Point3d(0.0, -rad / 6.0));
            graphic.Coords = getCoords(graphic.CircArcPoints);
            return graphic;
        }

        public override CanvasObject shCreateObjectOutline(MouseInfo inf)
        {
            GraphicsCircularArc g = (GraphicsCircularArc)shCreateObject(inf);
            if (g == null) return null;
            // The outline gets the box and the end, start and middle points; the centre is not
            // passed.
            return new CanvasCircularArc(g.Coords[0], g.Coords[1], g.CircArcPoints[0], g.CircArcPoints[1], g.CircArcPoints[2],
                                            OutlineColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
        }

        /// <summary>
        /// Recomputes the arc points for a point marker whose _pntIndex minus 4 selects the handle:
        /// 0 drags the end, 1 drags the start, and 2 drags the middle point. Other indices return
        /// cap unchanged, and null is returned when the new geometry has no centre.
        /// </summary>
        private static Point3d[] changeArcPoints(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, Point3d[] cap)
        {
            Point3d tg;
            switch (controlmarker._pntIndex - 4)
            {
                case 0:
                    // The new tangent at the fixed start is the normal to the start–centre line.
                    // Its sign comes from the orientation of centre, start and middle point, so
                    // the arc keeps bending to the same side.
                    tg = Point3d.NormalToLine(cap[1], cap[3], Point3d.GetSignedAreaOfTriangle(cap[3], cap[1], cap[2]) > 0 ? 100.0 : -100.0);
                    cap = createCAPoints(cap[1], inf.Dragged, tg);
                    break;
                case 1:
                    // To drag the start, the arc is rebuilt from the fixed end toward the mouse,
                    // and then entries 0 and 1 are swapped to restore end-then-start order. Marker
                    // index 5, for example, lands here.
                    tg = Point3d.NormalToLine(cap[0], cap[3], Point3d.GetSignedAreaOfTriangle(cap[3], cap[1], cap[2]) > 0 ? -100.0 : 100.0);
                    cap = createCAPoints(cap[0], inf.Dragged, tg);
                    if (cap == null)
                        return null;
                    tg = cap[0];
                    cap[0] = cap[1];
                    cap[1] = tg;
                    break;
                case 2:
                    // Dragging the middle point keeps both ends fixed and takes the centre of the
                    // circle through end, start and mouse position; the mouse position becomes the
                    // stored middle point.
                    cap = new Point3d[] { new Point3d(cap[0]), new Point3d(cap[1]), new Point3d(inf.Dragged), Point3d.GetCircleCenterXY(cap[0], cap[1], inf.Dragged) };
                    if (cap[3] == null)
                        return null;
                    break;
            }
            return cap;
        }

        public override GraphicsObject shChangeObject(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            if (_object != null)
            {
                GraphicsCircularArc arc = (GraphicsCircularArc)_object;
                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    Point3d[] cap = changeArcPoints(inf, controlmarker, arc.CircArcPoints);
                    // On failure the arc is left unchanged and null is returned.
                    if (cap == null)
                        return null;
                    arc.CircArcPoints = cap;
                    arc.Coords = getCoords(cap);
                }
                else
                {
                    // Corner handles resize the square box evenly, so both components of dv get
                    // magnitude min(|dx|,|dy|). For NW and SE both signs follow dx; for the other
                    // corners y takes the opposite sign. For example, dV (3,-5) gives (3,3) on NW
                    // and (3,-3) on any other corner.
                    double min = Math.Min(Math.Abs(inf.dV.x), Math.Abs(inf.dV.y));
                    Point3d dv = (controlmarker._type == CanvasObject.MarkerType.MT_NW || controlmarker._type == CanvasObject.MarkerType.MT_SE) ?
                                    new Point3d(inf.dV.x > 0 ? min : -min, inf.dV.x > 0 ? min : -min) :
                                    new Point3d(inf.dV.x > 0 ? min : -min, inf.dV.x > 0 ? -min : min);
                    Point3d[] crds = TransformRect(arc.Coords, dv, controlmarker._type);
                    // Arc points are mapped from the old box to the new one before Coords is
                    // replaced, because TransformPoints needs both boxes.
                    arc.CircArcPoints = TransformPoints(arc.CircArcPoints, arc.Coords, crds);
                    arc.Coords = crds;
                }
            }
            return _object;
        }

        /// <summary>
        /// Uses the same geometry as shChangeObject, but the results go only into a new
        /// CanvasCircularArc; the arc's CircArcPoints and Coords are not reassigned here.
        /// </summary>
        public override CanvasObject shCreateObjectOutline(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            if (_object != null)
            {
                GraphicsCircularArc arc = (GraphicsCircularArc)_object;
                Point3d[] crds = arc.Coords;
                Point3d[] cpnts = arc.CircArcPoints;

                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    cpnts = changeArcPoints(inf, controlmarker, cpnts);
                    if (cpnts == null)
                        return null;
                    crds = getCoords(cpnts);
                }
                else
                {
                    double min = Math.Min(Math.Abs(inf.dV.x), Math.Abs(inf.dV.y));
                    Point3d dv = (controlmarker._type == CanvasObject.MarkerType.MT_NW || controlmarker._type == CanvasObject.MarkerType.MT_SE) ?
                                    new Point3d(inf.dV.x > 0 ? min : -min, inf.dV.x > 0 ? min : -min) :
                                    new Point3d(inf.dV.x > 0 ? min : -min, inf.dV.x > 0 ? -min : min);
                    crds = TransformRect(arc.Coords, dv, controlmarker._type);
                    cpnts = TransformPoints(arc.CircArcPoints, arc.Coords, crds);
                }

                return new CanvasCircularArc(crds[0], crds[1], cpnts[0], cpnts[1], cpnts[2],
                                                OutlineColor, 1, System.Drawing.Drawing2D.DashStyle.Solid);
            }

            return null;
        }
    }
}
