/*
 * A spline shape that turns on polygon smoothing when built and clones into its own type.
 */
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class GraphicsSmoothSpline : GraphicsSpline
    {
        /// <summary>
        /// Type key passed to the base constructor for every instance.
        /// </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("chem smooth spline");
        public GraphicsSmoothSpline()
            : base(OTYPE)
        {
            Poly_Smoothed = true;
        }

        public override object Clone()
        {
            // Build a new instance of this type first, so the clone's type matches, then copy this
            // shape's properties onto it.
            var r = new GraphicsSmoothSpline();
            r.CopyProperties(this);
            return r;
        }
    }
}
