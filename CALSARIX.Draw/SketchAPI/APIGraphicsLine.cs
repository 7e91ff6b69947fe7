using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This APIGraphicsLine is created and passed to the Editor as a reference to a 
    /// graphical line that is in the Sketch. 
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsLine : APIContent, IGraphicsLine
    {
        /// <summary>
        /// Constructor taking location, color and thickness for a graphics line.
        /// </summary>
        public APIGraphicsLine(System.Drawing.PointF first, System.Drawing.PointF second,
                                ArrowDirType arrowDirType, ArrowStyleType arrowStyleType,
                                System.Drawing.Color color, int lineThicknessInPoints)
            : base()
        {
            m_content = new GraphicsLine();
            // Coords holds exactly two points: index 0 is the start and index 1 the end.
            Point3d[] c = new Point3d[] { new Point3d((Double)Convert.ToSingle(first.X), (Double)Convert.ToSingle(first.Y)), new Point3d((Double)Convert.ToSingle(second.X), (Double)Convert.ToSingle(second.Y)) };

            ((GraphicsLine)m_content).Coords = c;
            this.ArrowDir = arrowDirType;
            this.ArrowStyle = arrowStyleType;
            this.PenColor = color;
            // The byte cast wraps values above 255, e.g. 256 becomes 0.
            this.PenWidth = (byte)lineThicknessInPoints;
        }

        /// <summary>
        /// Constructor that takes the Framework GraphicsLine object
        /// </summary>
        public APIGraphicsLine(GraphicsLine gl)
            : base()
        {
            // This assigns through Content, while the other constructor sets m_content directly.
            this.Content = gl;
        }

        /// <summary>
        /// The starting location of the line.
        /// </summary>
        public System.Drawing.PointF Start
        {
            get
            {
                Point3d[] c = ((GraphicsLine)m_content).Coords;
                return new System.Drawing.PointF((float) c[0].x, (float) c[0].y);
            }
            set
            {
                // The coordinate array is read, one end is replaced, and the array is written back
                // so GraphicsLine sees the assignment.
                Point3d[] c = ((GraphicsLine)m_content).Coords;
                c[0] = new Point3d((Double)Convert.ToSingle(value.X), (Double)Convert.ToSingle(value.Y));
                ((GraphicsLine)m_content).Coords = c;
            }
        }

        /// <summary>
        /// The ending location of the line.
        /// </summary>
        public System.Drawing.PointF End
        {
            get
            {
                Point3d[] c = ((GraphicsLine)m_content).Coords;
                // Throws if Coords holds fewer than two points.
                return new System.Drawing.PointF((float)c[1].x, (float)c[1].y);
            }
            set
            {
                Point3d[] c = ((GraphicsLine)m_content).Coords;
                c[1] = new Point3d((Double)Convert.ToSingle(value.X), (Double)Convert.ToSingle(value.Y));
                ((GraphicsLine)m_content).Coords = c;
            }
        }

        /// <summary>
        /// Allowed arrow directions for this GraphicsLine.
        /// </summary>

        public ArrowDirType ArrowDir
        {
            get
            {
                return ((GraphicsLine)m_content).ArrowDir;
            }
            set
            {
                ((GraphicsLine)m_content).ArrowDir = value;
            }
        }

        /// <summary>
        /// The Arrow Style for the current GraphicsLine
        /// </summary>

        public ArrowStyleType ArrowStyle
        {
            get
            {
                return ((GraphicsLine)m_content).ArrowStyle;
            }
            set
            {
                ((GraphicsLine)m_content).ArrowStyle = value;
            }
        }

        /// <summary>
        /// The pen color for the current GraphicsLine.
        /// </summary>
        public System.Drawing.Color PenColor
        {
            get
            {
                return ((GraphicsLine)m_content).PenColor;
            }
            set
            {
                ((GraphicsLine)m_content).PenColor = value;
            }
        }
        /// <summary>
        /// Gets the thickness (in tenths of a point) of the line used to draw the GraphicsLine.
        /// The line is used to draw the arrow 
        /// </summary>
        public int PenWidth
        {
            get
            {
                return ((GraphicsLine)m_content).PenWidth;
            }
            set
            {
                ((GraphicsLine)m_content).PenWidth = (byte)value;
            }
        }

    }
}
