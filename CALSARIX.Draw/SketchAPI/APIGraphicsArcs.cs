/*
 * Wraps sketch graphics objects behind the public sketch interfaces: each wrapper keeps its model
 * object in m_content and forwards every property to it. The arc constructors turn either a
 * bounding box or a centre and radius, plus two angles, into the point arrays the model stores,
 * then set pen and arrow settings through Init. The second constructor of each class only wraps an
 * existing model object and leaves it unchanged. The bracket wrapper copies the given points as
 * coordinates and maps Curved onto the bracket style.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>A graphical line in the sketch.</summary>
    public interface IGraphicsLine : ISketchContent, ILineContent { }

    /// <summary>A reaction arrow in the sketch.</summary>
    public interface IReactionArrow : ISketchContent, ILineContent { }

    /// <summary>An elliptical arc (optionally with arrowheads) in the sketch.</summary>
    public interface IGraphicsArc : ISketchContent
    {
        ArrowDirType ArrowDir { get; set; }
        ArrowStyleType ArrowStyle { get; set; }
        Color PenColor { get; set; }
        int PenWidth { get; set; }
    }

    /// <summary>A circular arc (optionally with arrowheads) in the sketch.</summary>
    public interface IGraphicsCircularArc : IGraphicsArc { }

    /// <summary>Pen and arrow settings shared by the arc wrappers.</summary>
    public abstract class APIGraphicsArcBase : APIContent
    {
        /// <summary>
        /// m_content is cast on every access, so every property below needs m_content to be a
        /// ChemGraphicsObject.
        /// </summary>
        private ChemGraphicsObject G { get { return (ChemGraphicsObject)m_content; } }
        public ArrowDirType ArrowDir { get { return G.ArrowDir; } set { G.ArrowDir = value; } }
        public ArrowStyleType ArrowStyle { get { return G.ArrowStyle; } set { G.ArrowStyle = value; } }
        public Color PenColor { get { return G.PenColor; } set { G.PenColor = value; } }
        /// <summary>
        /// The width is cast to a byte, which keeps only the low 8 bits in an unchecked context:
        /// 300 is stored as 44.
        /// </summary>
        public int PenWidth { get { return G.PenWidth; } set { G.PenWidth = (byte)value; } }

        /// <summary>
        /// m_content is stored first because the four setters write through G and need it.
        /// </summary>
        protected void Init(ChemGraphicsObject g, ArrowDirType dir, ArrowStyleType style, Color color, int thickness)
        {
            m_content = g;
            ArrowDir = dir; ArrowStyle = style; PenColor = color; PenWidth = thickness;
        }

        /// <summary>
        /// Returns the point at the given angle on an axis-aligned ellipse centred at c, with
        /// angles in radians from +x toward +y: for c=(10,10), rx=5, ry=2 and angle π/2 it gives
        /// (10,12).
        /// </summary>
        protected static Point3d OnEllipse(PointF c, double rx, double ry, double angle)
        {
            return new Point3d(c.X + rx * Math.Cos(angle), c.Y + ry * Math.Sin(angle));
        }
    }

    /// <summary>An elliptical arc: the ellipse fills origin/size, the arc runs between the two angles.</summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsArc : APIGraphicsArcBase, IGraphicsArc
    {
        public APIGraphicsArc(PointF origin, SizeF size, float startAngleInRadians, float endAngleInRadians,
                              ArrowDirType arrowDirType, ArrowStyleType arrowStyleType, Color color, int lineThicknessInPoints)
        {
            GraphicsArc arc = new GraphicsArc();
            // Coords holds the ellipse's bounding box as two opposite corners: origin, and origin
            // plus size.
            arc.Coords = new Point3d[] { new Point3d(origin.X, origin.Y), new Point3d(origin.X + size.Width, origin.Y + size.Height) };
            // The centre is the midpoint of the box and the radii are half its width and height,
            // so the end points lie on the ellipse inscribed in the box: for origin (0,0), size
            // (20,10) and start angle 0, the start point is (20,5).
            PointF c = new PointF(origin.X + size.Width / 2, origin.Y + size.Height / 2);
            arc.EndPoints = new Point3d[] { OnEllipse(c, size.Width / 2.0, size.Height / 2.0, startAngleInRadians),
                                            OnEllipse(c, size.Width / 2.0, size.Height / 2.0, endAngleInRadians) };
            Init(arc, arrowDirType, arrowStyleType, color, lineThicknessInPoints);
        }

        /// <summary>
        /// Wraps an existing arc without touching its points or pen settings.
        /// </summary>
        public APIGraphicsArc(GraphicsArc ga) { m_content = ga; }
    }

    /// <summary>A circular arc about origin: start point, end point and the point half way along.</summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsCircularArc : APIGraphicsArcBase, IGraphicsCircularArc
    {
        public APIGraphicsCircularArc(PointF origin, float radius, float startAngleInRadians, float endAngleInRadians,
                                      ArrowDirType arrowDirType, ArrowStyleType arrowStyleType, Color color, int lineThicknessInPoints)
        {
            // The end angle is raised by whole turns until it is not below the start, so the arc
            // always runs toward increasing angle: start 3π/2 with end π/2 becomes end 5π/2, and
            // the middle point is taken at 2π.
            double end = endAngleInRadians;
            while (end < startAngleInRadians) end += 2 * Math.PI;
            GraphicsCircularArc arc = new GraphicsCircularArc();
            // The points are start, end, then the point at the mean angle. Adding whole turns
            // leaves the end point where the original end angle puts it; only the middle point
            // depends on the adjusted end.
            arc.CircArcPoints = new Point3d[] { OnEllipse(origin, radius, radius, startAngleInRadians), OnEllipse(origin, radius, radius, end),
                                                OnEllipse(origin, radius, radius, (startAngleInRadians + end) / 2) };
            Init(arc, arrowDirType, arrowStyleType, color, lineThicknessInPoints);
        }

        public APIGraphicsCircularArc(GraphicsCircularArc gca) { m_content = gca; }
    }

    /// <summary>A bracket rectangle through the given points.</summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsBracketRectangle : APIContent, IGraphicsBracketRectangle
    {
        private GraphicsBracketRect B { get { return (GraphicsBracketRect)m_content; } }

        public APIGraphicsBracketRectangle(PointF[] points, double armLength, Color color, bool curved)
        {
            GraphicsBracketRect b = new GraphicsBracketRect();
            // Each point is copied into a Point3d. An empty array gives empty Coords, and a null
            // array throws at points.Length.
            Point3d[] c = new Point3d[points.Length];
            for (int i = 0; i < points.Length; i++) c[i] = new Point3d(points[i].X, points[i].Y);
            b.Coords = c;
            m_content = b;
            // These are set only after m_content, because the setters write through B.
            ArmsLength = armLength; PenColor = color; Curved = curved;
        }

        public APIGraphicsBracketRectangle(GraphicsBracketRect gbr) { m_content = gbr; }

        public Color PenColor { get { return B.PenColor; } set { B.PenColor = value; } }
        /// <summary>
        /// The same byte narrowing as the arc pen width applies here.
        /// </summary>
        public int PenWidth { get { return B.PenWidth; } set { B.PenWidth = (byte)value; } }
        public DashStyle PenStyle { get { return B.PenStyle; } set { B.PenStyle = value; } }
        public double ArmsLength { get { return B.ArmsLength; } set { B.ArmsLength = value; } }
        public bool Curved
        {
            // Any style other than Curve reads as false, and setting false always chooses Rect.
            get { return B.Style == GraphicsBracketRect.BracketStyle.Curve; }
            set { B.Style = value ? GraphicsBracketRect.BracketStyle.Curve : GraphicsBracketRect.BracketStyle.Rect; }
        }
    }
}
