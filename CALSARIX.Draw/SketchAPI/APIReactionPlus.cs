using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This APIReactionPlus is a reference to a reaction plus symbol that is in the Sketch. 
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIReactionPlus : APIContent, IReactionPlus
    {
        /// <summary>
        /// Constructor that takes the origin of the symbol
        /// </summary>
        public APIReactionPlus(System.Drawing.PointF origin)
            : base()
        {
             // A new plus symbol is created here; the other constructor wraps an existing one.
             m_content = new ReactionPlus();
            ((ReactionPlus)m_content).Coordinate = new Point3d(origin.X, origin.Y);
        }

        /// <summary>
        /// Constructor that takes the Framework ReactionPlus object
        /// </summary>
        public APIReactionPlus(ReactionPlus plus)
            : base()
        {
            m_content = plus;
        }

        /// <summary>
        /// The origin of the symbol where it is placed in a Sketch.
        /// </summary>
        public override System.Drawing.PointF Origin
        {
            get
            {
                Point3d coord = ((ReactionPlus)m_content).Coordinate;
                // Coordinates are held as doubles and narrowed to float, so precision beyond float
                // is lost on read; z is dropped.
                return  new System.Drawing.PointF((float)coord.x, (float)coord.y);
            }

            set
            {
                ((ReactionPlus)m_content).Coordinate = new Point3d(value.X,value.Y);
            }
        }

        internal override CanvasObject CanvasObj
        {
            get
            {
                CanvasText ret = null;
                if (m_content != null)
                {
                    // The on-screen shape is the first text object for the plus; this needs Parent
                    // and its Renderer to be set.
                    ret = (CanvasText)Parent.Renderer.GetFirstCanvasObjectOfTypeForNode(m_content, typeof(CanvasText));
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets/Sets the font size in tenths of a point. Eg 100 is a 10 point font. 
        /// </summary>
        public int FontSizeInDecipoints
        {
            get
            {
                // Units are decipoints, so 120 means a 12 point font.
                return ((ReactionPlus)m_content).Size;
            }
            set
            {
                ((ReactionPlus)m_content).Size = value;
            }
        }

    }
}
