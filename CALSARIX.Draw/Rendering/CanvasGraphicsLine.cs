using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Plain line on the canvas; every constructor only hands its arguments to the base line.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasGraphicsLine : GenericCanvasLine
    {
         public CanvasGraphicsLine()
        {
            
        }
         ///<summary>Create a line with color and pen settings </summary>
         ///<param name="c">line color</param>
        public CanvasGraphicsLine(Color c, int penwidth, DashStyle penstyle)
            : base(c, penwidth, penstyle) 
        { 
        }

        ///<summary>Create line from two points, new-style </summary>
        public CanvasGraphicsLine(double x1, double y1, double x2, double y2, Color c, int penwidth, DashStyle penstyle)
            : base(x1, y1, x2, y2, c, penwidth, penstyle) 
        { 
        }

        ///<summary>Create line from two points, old-style </summary>
        ///<param name="pts">point array</param>
        ///<param name="c">line color </param>
        public CanvasGraphicsLine(double[] pts, Color c)
            : base(pts, c)
        {
        }
        ///<summary>Create line from two points, new style </summary>
        ///<param name="pts">point array</param>
        ///<param name="c">line color </param>
        public CanvasGraphicsLine(double[] pts, Color c, int penwidth, DashStyle penstyle)
            : base(pts, c, penwidth, penstyle)
        {
        }

        /// <summary>
        /// Takes the end points as Point3d values instead of a flat coordinate array.
        /// </summary>
        public CanvasGraphicsLine(Point3d[] pts, Color c, int penwidth, DashStyle penstyle)
            : base(pts, c, penwidth, penstyle)
        {
        }


    }

}
