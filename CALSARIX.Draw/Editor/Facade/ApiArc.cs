/*
 * Exposes a GraphicsArc through 2D PointF arrays. The Coords and EndPoints getters read the arc's
 * Point3d arrays and copy only x and y, cast from double to float. Their setters wrap each PointF
 * in a Point3d and assign the whole array back. When the wrapped object is not a GraphicsArc, the
 * getters return null and the setters drop the value.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using System.Drawing;


namespace CALSARIX.Draw.Editor.Facade
{
    public class ApiArc : ApiCroppedGenericLine
    {
        internal ApiArc(GraphicsArc arc)
            : base(arc) { }
        /// <summary>
        /// The public constructor wraps a new GraphicsArc, so the `as GraphicsArc` casts in both
        /// properties succeed for instances made this way.
        /// </summary>
        public ApiArc()
            : this(new GraphicsArc())
        { }
        public PointF[] Coords
        {
            get
            {
                GraphicsArc arc = _chemgraphicobject as GraphicsArc;
                PointF[] pts = null;
                if (null != arc)
                {
                    Point3d[] coords = arc.Coords;
                    pts = new PointF[coords.Length];
                    for (int i = 0; i < coords.Length; ++i)
                        pts[i] = new PointF((float)coords[i].x, (float)coords[i].y);
                }
                return pts;
            }
            set
            {
                // The conversion runs before the type check, so a null value throws even when
                // there is no arc to assign to.
                Point3d[] coords = new Point3d[value.Length];
                for (int i = 0; i < value.Length; ++i)
                    coords[i] = new Point3d(value[i]);

                GraphicsArc arc = _chemgraphicobject as GraphicsArc;
                if (null != arc)
                {
                    arc.Coords = coords;
                }

            }
        }

        public PointF[] EndPoints
        {
            get
            {
                GraphicsArc arc = _chemgraphicobject as GraphicsArc;
                PointF[] pts = null;
                if (null != arc)
                {
                    Point3d[] coords = arc.EndPoints;
                    pts = new PointF[coords.Length];
                    for (int i = 0; i < coords.Length; ++i)
                        pts[i] = new PointF((float)coords[i].x, (float)coords[i].y);
                }
                return pts;
            }
            set
            {
                Point3d[] coords = new Point3d[value.Length];
                for (int i = 0; i < value.Length; ++i)
                    coords[i] = new Point3d(value[i]);

                GraphicsArc arc = _chemgraphicobject as GraphicsArc;
                if (null != arc)
                {
                    arc.EndPoints = coords;
                }
            }
        }

    }
}
