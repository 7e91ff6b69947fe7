using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>Base of the 3D-feature drawings (angles): a cached path and 3D helpers.</summary>
    public class CanvasBase3DFeature : CanvasObject
    {
        protected GraphicsPath _gp;

        protected virtual void initGP() { }

        static double Dot(Point3d a, Point3d b) => a.x * b.x + a.y * b.y + a.z * b.z;
        static Point3d Cross(Point3d a, Point3d b) => new Point3d(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        /// <summary>
        /// The point of the line where plane 1 (through p1, normal n1) meets plane 2 (through p2,
        /// normal n2) that lies nearest p1; null when the planes are parallel.
        /// </summary>
        protected static Point3d getPlaneCross(Point3d p1, Point3d n1, Point3d p2, Point3d n2)
        {
            Point3d d = Cross(n1, n2);
            if (Dot(d, d) < 1e-12) return null;
            Point3d u = Cross(d, n1);
            double den = Dot(n2, u);
            if (Math.Abs(den) < 1e-12) return null;
            double t = Dot(n2, new Point3d(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z)) / den;
            return new Point3d(p1.x + t * u.x, p1.y + t * u.y, p1.z + t * u.z);
        }

        /// <summary>The two mutually nearest points of the lines p1+s*n1 and p2+t*n2.</summary>
        protected static Point3d[] getLineNearestPoints(Point3d p1, Point3d n1, Point3d p2, Point3d n2)
        {
            Point3d w = new Point3d(p1.x - p2.x, p1.y - p2.y, p1.z - p2.z);
            double a = Dot(n1, n1), b = Dot(n1, n2), c = Dot(n2, n2), d = Dot(n1, w), e = Dot(n2, w);
            double den = a * c - b * b, s, t;
            if (Math.Abs(den) < 1e-12) { s = 0; t = c > 0 ? e / c : 0; }
            else { s = (b * e - c * d) / den; t = (a * e - b * d) / den; }
            return new Point3d[] {
                new Point3d(p1.x + s * n1.x, p1.y + s * n1.y, p1.z + s * n1.z),
                new Point3d(p2.x + t * n2.x, p2.y + t * n2.y, p2.z + t * n2.z) };
        }

        public override void Translate(double dx, double dy)
        {
            base.Translate(dx, dy);
            _gp = null;
        }
    }

    /// <summary>The angle p1-p0-p2 at the vertex p0: the two arms and an arc between them.</summary>
    public class Canvas3PointAngle : CanvasAngleBase
    {
        readonly Point3d _p1, _p2;
        bool _line1 = true, _line2 = true;

        public Canvas3PointAngle(Point3d p1, Point3d p0, Point3d p2, Color color)
        {
            OutlineColor = color;
            _p1 = new Point3d(p1.x, p1.y, p1.z);
            _p_mid = new Point3d(p0.x, p0.y, p0.z);
            _p2 = new Point3d(p2.x, p2.y, p2.z);
            UpdateBoundingBox();
        }

        public void SetLinesVisible(bool first, bool second) { _line1 = first; _line2 = second; _gp = null; }

        public override void MakeOutline() { MakeOutline(new Point3d[] { _p1, _p_mid, _p2 }); }

        protected override void initGP()
        {
            _gp = new GraphicsPath();
            if (_line1) { _gp.StartFigure(); _gp.AddLine((float)_p_mid.x, (float)_p_mid.y, (float)_p1.x, (float)_p1.y); }
            if (_line2) { _gp.StartFigure(); _gp.AddLine((float)_p_mid.x, (float)_p_mid.y, (float)_p2.x, (float)_p2.y); }
            double l1 = Math.Sqrt(Sq(_p1.x - _p_mid.x) + Sq(_p1.y - _p_mid.y)), l2 = Math.Sqrt(Sq(_p2.x - _p_mid.x) + Sq(_p2.y - _p_mid.y));
            _ang_start = l1 > 1e-6 ? Math.Atan2(_p1.y - _p_mid.y, _p1.x - _p_mid.x) : 0;
            double end = l2 > 1e-6 ? Math.Atan2(_p2.y - _p_mid.y, _p2.x - _p_mid.x) : 0;
            _ang_sweep = end - _ang_start;
            while (_ang_sweep > Math.PI) _ang_sweep -= 2 * Math.PI;
            while (_ang_sweep < -Math.PI) _ang_sweep += 2 * Math.PI;
            // the arc diameter is half the shorter arm
            _d = Math.Max(0.001, Math.Min(l1, l2) / 2.0);
            createMarkers();
        }

        static double Sq(double v) => v * v;
    }
}
