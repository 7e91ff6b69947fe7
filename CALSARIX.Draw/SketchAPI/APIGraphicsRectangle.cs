using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This GraphicsRectangle is a graphical representation of a rectangle that is in the Sketch. 
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsRectangle : APIRectangularContent, IGraphicsRectangle
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="origin">position</param>
        /// <param name="size">size</param>
        /// <param name="foregroundColor">line color</param>
        /// <param name="backgroundColor">fill color</param>
        /// <param name="lineThicknessInPoints">line thickness</param>
        public APIGraphicsRectangle(System.Drawing.PointF origin, System.Drawing.SizeF size, System.Drawing.Color foregroundColor, System.Drawing.Color backgroundColor, int lineThicknessInPoints)
        {
            // Corners are origin and origin plus size, e.g. origin (10,20) with size (30,40) gives
            // (10,20) and (40,60).
            GraphicsRectangle gr = new GraphicsRectangle(new Point3d(origin.X, origin.Y), new Point3d(origin.X + size.Width, origin.Y + size.Height));
            // Content is set first because the colour setters below do nothing while Content is
            // null.
            this.Content = gr;
            this.ForegroundColor = foregroundColor;
            this.BackgroundColor = backgroundColor;
            this.PenWidth = lineThicknessInPoints;
        }

        /// <summary>
        /// Constructor that takes the Framework GraphicsRectangle object
        /// </summary>
        public APIGraphicsRectangle(GraphicsRectangle gr)
            : base()
        {
            this.Content = gr;
        }

        /// <summary>
        /// The pen color for the current GraphicsRectangle.
        /// </summary>
        public System.Drawing.Color ForegroundColor
        {
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsRectangle)Content).PenColor;
                }
                return color;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsRectangle)Content).PenColor = value;
                }
            }
        }

        /// <summary>
        /// The Background Color for the current GraphicsRectangle
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsRectangle)Content).FillColor;
                }
                return color;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsRectangle)Content).FillColor = value;
                    ((GraphicsRectangle)Content).FillStyle = value == System.Drawing.Color.Empty ? ChemGraphicsObject.FillStyles.NONE : ChemGraphicsObject.FillStyles.SOLID;
                }
            }
        }
        /// <summary>
        /// Gets the thickness (in tenths of a point) of the line used to draw the GraphicsRectangle.
        /// </summary>
        public int PenWidth
        {
            get
            {
                return ((GraphicsRectangle)m_content).PenWidth;
            }
            set
            {
                ((GraphicsRectangle)m_content).PenWidth = (byte)value;
            }
        }

        internal override CanvasObject CanvasObj
        {
            get
            {
                // Refresh runs before the canvas lookup so the drawn shape matches the current
                // content.
                Refresh();
                CanvasObject ret = null;
                Node node = Content;
                if (node != null && ((APISketch)Sketch).Renderer != null)
                {
                    foreach (CanvasObject co in ((APISketch)Sketch).Renderer.GetCanvasObjectsForNode(node))
                    {
                        // The first polygon or rectangle drawn for this node is returned; null if
                        // none exists or no renderer is set.
                        if (co is CanvasPolygon || co is CanvasRectangle)
                        {
                            ret = co;
                            break;
                        }

                    }
                }
                return ret;
            }
        }
    }
}
