using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    /*#Doc#
    Tool for work with Rounded Rectangle shape
    #Doc#*/
    public class GraphicsRoundedRectangleTool : GraphicsShapeTool
    {
        public GraphicsRoundedRectangleTool(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {

        }

        public override bool shCanEdit(CanvasObject co)
        {
            if (co is CanvasRoundedRectangle)
                return true;

            return false;
        }

        public override GraphicsObject shGetGraphicsObject(CanvasObject co)
        {
            if (co is CanvasRoundedRectangle)
                return co.RenderedObject as GraphicsRoundedRectangle;

            return null;
        }

        public override GraphicsObject shCreateObject(MouseInfo inf)
        {
            if (IsDragRectLargeEnough(inf))
            {
                GraphicsRoundedRectangle gro = new GraphicsRoundedRectangle();
                gro.RoundedRectCurve = new Point3d(Math.Abs(inf.dV.x / 4), Math.Abs(inf.dV.y / 4));
                gro.Coords = new Point3d[] { new Point3d(Math.Min(inf.Clicked.x, inf.Dragged.x), Math.Min(inf.Clicked.y, inf.Dragged.y)),
                    new Point3d(Math.Max(inf.Clicked.x, inf.Dragged.x), Math.Max(inf.Clicked.y, inf.Dragged.y))};

                return gro;
            }

            return null;
        }


        // shCreateObjectOutline
        public override CanvasObject shCreateObjectOutline(MouseInfo inf)
        {
            GraphicsRoundedRectangle gro = (GraphicsRoundedRectangle)shCreateObject(inf);
            if (gro == null)
                return null;
            return new CanvasRoundedRectangle(gro.Coords[0], gro.Coords[1], gro.RoundedRectCurve, gro.RotationAngle, true, Color.Empty, OutlineColor, 1, DashStyle.Solid);
        }



        public override GraphicsObject shChangeObject(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            if (_object != null)
            {
                GraphicsRoundedRectangle grr = (GraphicsRoundedRectangle)_object;
                Point3d realDv = inf.dV;
                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    realDv.RotateAroundOrigin(grr.RotationAngle);
                    realDv = getDVChange4Curve(realDv, controlmarker);
                    Point3d pt = new Point3d(grr.RoundedRectCurve);
                    pt.Translate(realDv.x * 2, realDv.y * 2);
                    grr.RoundedRectCurve = pt;
                    grr.RoundedRectCurve = GraphicsRoundedRectangle.CorrectCurve(grr);

                }
                else
                {
                    grr.RoundedRectCurve = new Point3d(grr.RoundedRectCurve.x / (grr.Coords[0].x - grr.Coords[1].x), grr.RoundedRectCurve.y / (grr.Coords[0].y - grr.Coords[1].y));
                    grr.Coords = TransformRotatedRect(grr.Coords, grr.RotationAngle, realDv, controlmarker._type);
                    grr.RoundedRectCurve = new Point3d(grr.RoundedRectCurve.x * (grr.Coords[0].x - grr.Coords[1].x), grr.RoundedRectCurve.y * (grr.Coords[0].y - grr.Coords[1].y));

                }
                
                return grr;
            }
            else
                return _object;
        }
        private Point3d getDVChange4Curve(Point3d realDv, CanvasRectangleMarker.MarkerInfo controlmarker)
        {
            Point3d realDv1 = new Point3d(realDv);
            if (controlmarker._pntIndex == 8)
            {

            }
            else if (controlmarker._pntIndex == 9)
            {
                realDv1.x = -realDv1.x;
            }
            else if (controlmarker._pntIndex == 10)
            {
                realDv1.x = -realDv1.x;
                realDv1.y = -realDv1.y;
            }
            else if (controlmarker._pntIndex == 11)
            {
                realDv1.y = -realDv1.y;
            }

            return realDv1;
        }

        // shCreateObjectOutline
        public override CanvasObject shCreateObjectOutline(MouseInfo inf, CanvasRectangleMarker.MarkerInfo controlmarker, GraphicsObject _object)
        {
            if (_object != null)
            {
                GraphicsRoundedRectangle grr = (GraphicsRoundedRectangle)_object;
                Point3d realDv = inf.dV;
                Point3d curve = grr.RoundedRectCurve;
                Point3d[] coords = grr.Coords;
                if (controlmarker._type == CanvasObject.MarkerType.MT_POINT)
                {
                    realDv.RotateAroundOrigin(grr.RotationAngle);
                    realDv = getDVChange4Curve(realDv, controlmarker);
                    curve = new Point3d(grr.RoundedRectCurve);
                    curve.Translate(realDv.x * 2, realDv.y * 2);
                    curve = GraphicsRoundedRectangle.CorrectCurve(coords[0], coords[1], curve);

                }
                else
                {
                    curve = new Point3d(grr.RoundedRectCurve.x / (coords[0].x - coords[1].x), grr.RoundedRectCurve.y / (coords[0].y - coords[1].y));
                    coords = TransformRotatedRect(grr.Coords, grr.RotationAngle, realDv, controlmarker._type);
                    curve = new Point3d(curve.x * (coords[0].x - coords[1].x), curve.y * (coords[0].y - coords[1].y));

                }
                CanvasRoundedRectangle shape = new CanvasRoundedRectangle(coords[0], coords[1], curve, grr.RotationAngle, true, Color.Empty, OutlineColor, 1, DashStyle.Solid);
               
                return shape;
            }
            return null;
        }

    }

}
