/*
 * Holds a curve's type, line width, closed flag and control points, and shifts them into the
 * parent's coordinates.
 */
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Class for parsing cdx curve objects.
    /// </summary>
    internal class CDXCurve : CDXGraphic
    {
        public CDXCurve(uint id, uint parentid)
            : base(id, parentid)
        { }

        public int CurveType { get; set; }

        public int LineWidth { get; set; }

        public Point3d[] Points { get; set; }

        /// <summary>
        /// Curve is closed, if true.
        /// </summary>
        public bool Closed { get; set; }

        /// <summary>
        /// The base call moves BoundingRect, and then each control point is translated by the same
        /// parent offset; a null Points array is skipped.
        /// </summary>
        internal override void Offset(System.Drawing.Point parentPosition)
        {
 	        base.Offset(parentPosition);

            if(Points != null)
            {
                foreach (Point3d p in Points)
                    p.Translate(parentPosition.X, parentPosition.Y);
            }
        }
    }
}
