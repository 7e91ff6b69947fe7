using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This APIReactionArrow is a reference to a reaction arrow that is in the Sketch. 
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIReactionArrow : APIContent, IReactionArrow
    {
        /// <summary>
        /// Constructor taking location, direction, color and thickness parameters for a ReactionArrow
        /// </summary>
        public APIReactionArrow(System.Drawing.PointF first, System.Drawing.PointF second, ArrowDirType arrowDir, ArrowStyleType arrowStyle, System.Drawing.Color color, int lineThicknessInPoints)
            : base()
        {
            m_content = new ReactionArrow();
            // Each setter writes into the new ReactionArrow, so m_content must be assigned before
            // them.
            this.Start = first;
            this.End = second;
            this.ArrowDir = arrowDir;
            this.ArrowStyle = arrowStyle;
            this.PenColor = color;
            // The thickness is cast to byte, so values above 255 wrap, e.g. 300 becomes 44.
            this.PenWidth = (byte)lineThicknessInPoints;
        }


        /// <summary>
        /// Constructor that takes the Framework ReactionArrow object
        /// </summary>
        public APIReactionArrow(ReactionArrow a)
            : base()
        {
            m_content = a;
        }

        /// <summary>
        /// The starting location of the arrow.
        /// </summary>
        public System.Drawing.PointF Start
        {
            get
            {
                return new System.Drawing.PointF((float)((ReactionArrow)m_content).StartCoordinate.x,
                                              (float)((ReactionArrow)m_content).StartCoordinate.y);
            }
            set
            {
                ((ReactionArrow)m_content).StartCoordinate = new Point3d((Double)Convert.ToSingle(value.X), (Double)Convert.ToSingle(value.Y));
            }
        }

        /// <summary>
        /// The ending location of the arrow.
        /// </summary>
        public System.Drawing.PointF End
        {
            get
            {
                return new System.Drawing.PointF((float)((ReactionArrow)m_content).EndCoordinate.x,
                                              (float)((ReactionArrow)m_content).EndCoordinate.y);
            }
            set
            {
                ((ReactionArrow)m_content).EndCoordinate = new Point3d((Double)Convert.ToSingle(value.X), (Double)Convert.ToSingle(value.Y));
            }
        }

        /// <summary>
        /// Allowed arrow directions for this ReactionArrow.
        /// </summary>
        public ArrowDirType ArrowDir
        {
            get
            {
                return ((ReactionArrow)m_content).ArrowDir;
            }
            set
            {
                ((ReactionArrow)m_content).ArrowDir = value;
            }
        }

        /// <summary>
        /// The Arrow Style for the current ReactionArrow
        /// </summary>
        public ArrowStyleType ArrowStyle
        {
            get
            {
                return ((ReactionArrow)m_content).ArrowStyle;
            }
            set
            {
                ((ReactionArrow)m_content).ArrowStyle = value;
            }
        }

        /// <summary>
        /// The pen color for the current ReactionArrow.
        /// </summary>
        public System.Drawing.Color PenColor
        {
            get
            {
                return ((ReactionArrow)m_content).PenColor;
            }
            set
            {
                ((ReactionArrow)m_content).PenColor = value;
            }
        }
        /// <summary>
        /// Gets the thickness (in tenths of a point) of the line used to draw the Arrow.
        /// The line is used to draw the arrow 
        /// </summary>
        public int PenWidth
        {
            get
            {
                return ((ReactionArrow)m_content).PenWidth;
            }
            set
            {
                ((ReactionArrow)m_content).PenWidth = (byte)value;
            }
        }
    }
}
