using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This GraphicsRoundedRectangle is a graphical representation of a rounded rectangle that is in the Sketch. 
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsRoundedRectangle : APIRectangularContent, IGraphicsRoundedRectangle
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="origin">position</param>
        /// <param name="size">size</param>
        /// <param name="curvature">width = x radius, height = y radius; (0,0) = rectangle</param>
        /// <param name="foregroundColor">line color</param>
        /// <param name="backgroundColor">fill color (System.Drawing.Color.Empty==none)</param>
        /// <param name="lineThicknessInPoints">line thickness</param>
        public APIGraphicsRoundedRectangle(System.Drawing.PointF origin, System.Drawing.SizeF size, System.Drawing.SizeF curvature, System.Drawing.Color foregroundColor, System.Drawing.Color backgroundColor, int lineThicknessInPoints)
        {
            GraphicsRoundedRectangle gr = new GraphicsRoundedRectangle();
            // Corners are origin and origin plus size, e.g. origin (0,0) with size (20,10) gives
            // (0,0) and (20,10).
            Point3d[] c = new Point3d[] { new Point3d((Double)(origin.X), (Double)(origin.Y)), new Point3d((Double)(origin.X + size.Width), (Double)(origin.Y + size.Height)) };
            gr.Coords = c;
            // Curvature width is the x radius and height the y radius; (0,0) draws a plain
            // rectangle.
            gr.RoundedRectCurve = new Point3d((Double)(curvature.Width), (Double)(curvature.Height));
            // Content is set before the colour setters, which skip work while Content is null.
            this.Content = gr;
            this.ForegroundColor = foregroundColor;
            this.BackgroundColor = backgroundColor;
            this.PenWidth = lineThicknessInPoints;
        }

        /// <summary>
        /// Constructor that takes the Framework GraphicsRoundedRectangle object
        /// </summary>
        public APIGraphicsRoundedRectangle(GraphicsRoundedRectangle grr)
            : base()
        {
            this.Content = grr;
        }

        /// <summary>
        /// The pen color for the current GraphicsRoundedRectangle.
        /// </summary>
        public System.Drawing.Color ForegroundColor
        {
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsRoundedRectangle)Content).PenColor;
                }
                return color;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsRoundedRectangle)Content).PenColor = value;
                }
            }
        }

        /// <summary>
        /// The Background Color for the current GraphicsRoundedRectangle
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsRoundedRectangle)Content).FillColor;
                }
                return color;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsRoundedRectangle)Content).FillColor = value;
                    ((GraphicsRoundedRectangle)Content).FillStyle = value == System.Drawing.Color.Empty ? ChemGraphicsObject.FillStyles.NONE : ChemGraphicsObject.FillStyles.SOLID;
                }
            }
        }
        /// <summary>
        /// Gets the thickness (in tenths of a point) of the line used to draw the GraphicsRoundedRectangle.
        /// </summary>
        public int PenWidth
        {
            get
            {
                return ((GraphicsRoundedRectangle)m_content).PenWidth;
            }
            set
            {
                ((GraphicsRoundedRectangle)m_content).PenWidth = (byte)value;
            }
        }

        internal override CanvasObject CanvasObj
        {
            get
            {
                // Refresh runs before searching so the canvas reflects the current content.
                Refresh();
                CanvasObject ret = null;
                Node node = Content;
                if (node != null && ((APISketch)Sketch).Renderer != null)
                {
                    foreach (CanvasObject co in ((APISketch)Sketch).Renderer.GetCanvasObjectsForNode(node))
                    {
                        // The first polygon or rectangle for the node is used; null when absent or
                        // without a renderer.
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
