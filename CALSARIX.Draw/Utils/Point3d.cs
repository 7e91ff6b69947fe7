using System;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// A mutable point or vector in object units (y grows downward on the page). Angles are in
    /// radians unless a member says degrees. XML-serialisable through the public fields; ToString
    /// writes "x,y,z" and FromString reads it back.
    /// </summary>
    public class Point3d : ICloneable
    {
        /// <summary>Coordinates closer than this count as equal.</summary>
        public const double ZERO_INTERVAL = 0.0001;

        public double x, y, z;

        /// <summary>Half crossing widths a bond keeps on its crossing points (Bond.cs); not stored.</summary>
        [XmlIgnore] public float xs, ys;

        public Point3d() { }
        public Point3d(double v) { x = y = z = v; }
        public Point3d(double x, double y) { this.x = x; this.y = y; }
        public Point3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public Point3d(Point3d p) { Set(p); }
        public Point3d(PointF p) { x = p.X; y = p.Y; }

        [XmlIgnore] public PointF AsPointF { get { return new PointF((float)x, (float)y); } }
        [XmlIgnore] public double Length { get { return Math.Sqrt(x * x + y * y + z * z); } }

        public Point3d Clone() { return new Point3d(this); }
        object ICloneable.Clone() { return Clone(); }
        public void Set(Point3d p) { x = p.x; y = p.y; z = p.z; }
        public void Set(double v) { x = y = z = v; }
        public void Set(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public void Add(Point3d p) { x += p.x; y += p.y; z += p.z; }
        public void Subtract(Point3d p) { x -= p.x; y -= p.y; z -= p.z; }
        public Point3d Diff(Point3d p) { return new Point3d(x - p.x, y - p.y, z - p.z); }
        public void Scale(double f) { x *= f; y *= f; z *= f; }
        public void Divide(int n) { x /= n; y /= n; z /= n; }
        public void Negate() { Scale(-1.0); }
        public void Translate(double dx, double dy) { x += dx; y += dy; }
        public void Translate(double dx, double dy, double dz) { x += dx; y += dy; z += dz; }

        /// <summary>Sets the length to len, keeping the direction; a null vector stays null.</summary>
        public void ScaleTo(double len) { double l = Length; if (l > 0) Scale(len / l); }
        public void Normalise() { ScaleTo(1.0); }
        public bool IsNullVector() { return x == 0 && y == 0 && z == 0; }
        public bool AlmostEquals(Point3d p)
        {
            return Math.Abs(x - p.x) < ZERO_INTERVAL && Math.Abs(y - p.y) < ZERO_INTERVAL && Math.Abs(z - p.z) < ZERO_INTERVAL;
        }

        public double Dot(Point3d p) { return x * p.x + y * p.y + z * p.z; }
        public Point3d Cross(Point3d p) { return new Point3d(y * p.z - z * p.y, z * p.x - x * p.z, x * p.y - y * p.x); }
        public double Distancesq(Point3d p) { double dx = x - p.x, dy = y - p.y, dz = z - p.z; return dx * dx + dy * dy + dz * dz; }
        public double Distancesq(double px, double py) { double dx = x - px, dy = y - py; return dx * dx + dy * dy; }
        public double Distance(Point3d p) { return Math.Sqrt(Distancesq(p)); }
        public double Distance(double px, double py) { return DistanceXY(new Point3d(px, py)); }
        public double DistanceXY(Point3d p) { double dx = x - p.x, dy = y - p.y; return Math.Sqrt(dx * dx + dy * dy); }

        /// <summary>Keeps the componentwise minimum (maximum) of this point and p.</summary>
        public void Min(Point3d p) { x = Math.Min(x, p.x); y = Math.Min(y, p.y); z = Math.Min(z, p.z); }
        public void Max(Point3d p) { x = Math.Max(x, p.x); y = Math.Max(y, p.y); z = Math.Max(z, p.z); }

        /// <summary>Takes p when it lies further right, or as far right and lower (y down).</summary>
        public void TakeLowerRightPoint(Point3d p) { if (p.x > x || (p.x == x && p.y > y)) Set(p); }

        /// <summary>Angle between this and p as vectors, in degrees (0..180).</summary>
        public double Angle(Point3d p)
        {
            double d = Length * p.Length;
            return d == 0 ? 0 : RadiansToDegrees(Math.Acos(Clamp(Dot(p) / d)));
        }
        /// <summary>Angle at this point between the directions to a and b, in degrees (0..180).</summary>
        public double Angle(Point3d a, Point3d b) { return a.Diff(this).Angle(b.Diff(this)); }
        /// <summary>
        /// Angle at this point from the direction to a to the direction to b, in degrees
        /// (0..360), counterclockwise when seen from the point normal (right-hand rule).
        /// </summary>
        public double Angle(Point3d a, Point3d b, Point3d normal)
        {
            Point3d u = a.Diff(this), v = b.Diff(this);
            double ang = u.Angle(v);
            return u.Cross(v).Dot(normal.Diff(this)) < 0 ? 360.0 - ang : ang;
        }
        public double AngleInRadians(Point3d a, Point3d b) { return Angle(a, b) * Math.PI / 180.0; }

        /// <summary>Turns the point by theta radians in the xy plane about center.</summary>
        public void RotateAround(Point3d center, double theta)
        {
            double c = Math.Cos(theta), s = Math.Sin(theta), dx = x - center.x, dy = y - center.y;
            x = center.x + dx * c - dy * s;
            y = center.y + dx * s + dy * c;
        }
        public void RotateAroundOrigin(double theta) { RotateAround(new Point3d(), theta); }
        /// <summary>Turns the point by theta radians about the x axis through center.</summary>
        public void RotateX(Point3d center, double theta)
        {
            double c = Math.Cos(theta), s = Math.Sin(theta), dy = y - center.y, dz = z - center.z;
            y = center.y + dy * c - dz * s;
            z = center.z + dy * s + dz * c;
        }
        /// <summary>Turns the point by theta radians about the y axis through center.</summary>
        public void RotateY(Point3d center, double theta)
        {
            double c = Math.Cos(theta), s = Math.Sin(theta), dz = z - center.z, dx = x - center.x;
            z = center.z + dz * c - dx * s;
            x = center.x + dz * s + dx * c;
        }
        public static Point3d Rotate(Point3d v, double theta) { Point3d r = new Point3d(v); r.RotateAroundOrigin(theta); return r; }

        /// <summary>Turns the vector to the nearest multiple of step radians, keeping its length.</summary>
        public void SnapToAngle(double step)
        {
            double len = Math.Sqrt(x * x + y * y);
            if (len == 0 || step <= 0) return;
            double a = Math.Round(Math.Atan2(y, x) / step) * step;
            x = len * Math.Cos(a);
            y = len * Math.Sin(a);
        }

        public static Point3d Mid(Point3d a, Point3d b) { return new Point3d((a.x + b.x) / 2, (a.y + b.y) / 2, (a.z + b.z) / 2); }
        /// <summary>The vector from a to b.</summary>
        public static Point3d Vector(Point3d a, Point3d b) { return b.Diff(a); }
        /// <summary>The unit vector from a to b.</summary>
        public static Point3d UnitVector(Point3d a, Point3d b) { Point3d v = b.Diff(a); v.Normalise(); return v; }
        public static Point3d UnitVector(double x1, double y1, double x2, double y2) { return UnitVector(new Point3d(x1, y1), new Point3d(x2, y2)); }
        /// <summary>The linear combination t a + (1-t) b.</summary>
        public static Point3d LC(Point3d a, Point3d b, float t) { return new Point3d(t * a.x + (1 - t) * b.x, t * a.y + (1 - t) * b.y, t * a.z + (1 - t) * b.z); }

        /// <summary>The unit normal of the direction (dx, dy), turned a quarter counterclockwise.</summary>
        public static Point3d NormalToLine(double dx, double dy)
        {
            double l = Math.Sqrt(dx * dx + dy * dy);
            return l == 0 ? new Point3d() : new Point3d(-dy / l, dx / l);
        }
        public static Point3d NormalToLine(Point3d d) { return NormalToLine(d.x, d.y); }
        /// <summary>The normal of the line from (x1,y1) to (x2,y2), of length len.</summary>
        public static Point3d NormalToLine(double x1, double y1, double x2, double y2, double len)
        {
            Point3d n = NormalToLine(x2 - x1, y2 - y1);
            n.Scale(len);
            return n;
        }
        public static Point3d NormalToLine(Point3d a, Point3d b, double len) { return NormalToLine(a.x, a.y, b.x, b.y, len); }

        /// <summary>The point d away from p, at right angles to the line from p to q.</summary>
        public static Point3d PerpPoint(Point3d p, double d, Point3d q) { return PerpPointRel(p, q, p, d); }
        /// <summary>The point d away from at, at right angles to the line from a to b.</summary>
        public static Point3d PerpPointRel(Point3d a, Point3d b, Point3d at, double d)
        {
            Point3d n = NormalToLine(a.x, a.y, b.x, b.y, d);
            n.Add(at);
            n.z = at.z;
            return n;
        }
        /// <summary>The point d away from p toward q.</summary>
        public static Point3d ProjectPoint(Point3d p, double d, Point3d q)
        {
            Point3d v = UnitVector(p, q);
            v.Scale(d);
            v.Add(p);
            return v;
        }

        /// <summary>Where the lines a1-a2 and b1-b2 cross in the xy plane; null when they are parallel.</summary>
        public static Point3d FindLinesIntersection(Point3d a1, Point3d a2, Point3d b1, Point3d b2)
        {
            double dax = a2.x - a1.x, day = a2.y - a1.y, dbx = b2.x - b1.x, dby = b2.y - b1.y;
            double den = dax * dby - day * dbx;
            if (den == 0) return null;
            double t = ((b1.x - a1.x) * dby - (b1.y - a1.y) * dbx) / den;
            Point3d p = new Point3d(a1.x + t * dax, a1.y + t * day);
            // a vertical or horizontal line gives its own coordinate exactly
            if (dbx == 0) p.x = b1.x; else if (dax == 0) p.x = a1.x;
            if (dby == 0) p.y = b1.y; else if (day == 0) p.y = a1.y;
            return p;
        }

        /// <summary>Half the z of (b-a)x(c-a): positive when a, b, c turn counterclockwise in x-right, y-up terms.</summary>
        public static double GetSignedAreaOfTriangle(Point3d a, Point3d b, Point3d c)
        {
            return ((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2.0;
        }

        /// <summary>Centre of the circle through a, b, c in the xy plane; null when they lie on a line.</summary>
        public static Point3d GetCircleCenterXY(Point3d a, Point3d b, Point3d c)
        {
            double d = 2 * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
            if (d == 0) return null;
            double a2 = a.x * a.x + a.y * a.y, b2 = b.x * b.x + b.y * b.y, c2 = c.x * c.x + c.y * c.y;
            return new Point3d((a2 * (b.y - c.y) + b2 * (c.y - a.y) + c2 * (a.y - b.y)) / d,
                               (a2 * (c.x - b.x) + b2 * (a.x - c.x) + c2 * (b.x - a.x)) / d);
        }

        /// <summary>Distance from p to the line through a and b.</summary>
        public static double ClosestDistancePointLine(Point3d p, Point3d a, Point3d b)
        {
            Point3d ab = b.Diff(a);
            double l = ab.Length;
            return l == 0 ? p.Distance(a) : ab.Cross(p.Diff(a)).Length / l;
        }

        /// <summary>Distance from p to the plane through o with normal n.</summary>
        public static double DistanceToPlane(Point3d p, Point3d o, Point3d n) { return Math.Abs(p.Diff(o).Dot(n)) / n.Length; }

        /// <summary>Direction of the unit vector (cos, sin) in radians, 0..2PI; NaN outside the domain of acos.</summary>
        public static double getAngle(double cos, double sin)
        {
            double a = Math.Acos(cos);
            return sin < 0 ? 2 * Math.PI - a : a;
        }
        /// <summary>Angle between the vectors a and b in radians (0..PI).</summary>
        public static double getAngle(Point3d a, Point3d b) { return a.Angle(b) * Math.PI / 180.0; }
        /// <summary>The angle brought into 0..2PI.</summary>
        public static double roundAngle(double a)
        {
            a %= 2 * Math.PI;
            return a < 0 ? a + 2 * Math.PI : a;
        }

        public override bool Equals(object obj)
        {
            Point3d p = obj as Point3d;
            return p != null && p.x == x && p.y == y && p.z == z;
        }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() * 31) ^ (z.GetHashCode() * 17); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:R},{1:R},{2:R}", x, y, z);
        }
        /// <summary>Reads what ToString writes ("x,y,z"; a missing z is 0).</summary>
        public static Point3d FromString(string s)
        {
            string[] f = s.Trim('(', ')', ' ').Split(',');
            return new Point3d(double.Parse(f[0], CultureInfo.InvariantCulture), double.Parse(f[1], CultureInfo.InvariantCulture),
                f.Length > 2 ? double.Parse(f[2], CultureInfo.InvariantCulture) : 0.0);
        }

        static double Clamp(double c) { return c > 1 ? 1 : c < -1 ? -1 : c; }
        static double RadiansToDegrees(double r) { return r * 180.0 / Math.PI; }
    }
}
