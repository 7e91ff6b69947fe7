/*
 * Wraps a sketch ellipse for the editor API. The ellipse is stored as the two opposite corners of
 * its bounding box. The colour properties read and write the wrapped GraphicsEllipse and do
 * nothing when there is no content. CanvasObj finds the shape the renderer drew for it.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;
using System;
using System.Drawing;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This GraphicsEllipse is a graphical representation of a ellipse that is in the Sketch. 
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsEllipse : APIRectangularContent, IGraphicsEllipse
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public APIGraphicsEllipse(PointF origin, SizeF size, Color foregroundColor, Color backgroundColor, int lineThicknessInPoints)
        {
            GraphicsEllipse gr = new GraphicsEllipse();
            // The corners are the origin and the origin plus the size; for example, origin (10,20)
            // with size (30,40) gives (10,20) and (40,60).
            Point3d[] c = new Point3d[] { new Point3d((Double)origin.X, (Double)origin.Y), new Point3d((Double)(origin.X + size.Width), (Double)(origin.Y + size.Height)) };
            gr.Coords = c;
            // Content has to be assigned before the properties below are set, because the colour
            // setters do nothing while Content is null.
            this.Content = gr;
            this.ForegroundColor = foregroundColor;
            this.BackgroundColor = backgroundColor;
            this.PenWidth = lineThicknessInPoints;
        }

        /// <summary>
        /// Constructor that takes the Framework GraphicsEllipse object
        /// </summary>
        public APIGraphicsEllipse(GraphicsEllipse gr) : base()
        {
            this.Content = gr;
        }

        /// <summary>
        /// The pen color for the current GraphicsEllipse.
        /// </summary>
        public System.Drawing.Color ForegroundColor
        {
            get
            {
                // Color.Empty is returned when there is no content.
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsEllipse)Content).PenColor;
                }
                return color;
            }
            set
            {
                // With no content the assignment is silently dropped.
                if (Content != null)
                {
                    ((GraphicsEllipse)Content).PenColor = value;
                }
            }
        }

        /// <summary>
        /// The Background Color for the current GraphicsEllipse
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsEllipse)Content).FillColor;
                }
                return color;
            }
            set
            {
                // An empty colour turns the fill off (FillStyles.NONE), and any other colour gives
                // a solid fill, so setting the fill colour also decides whether the ellipse is
                // filled.
                if (Content != null)
                {
                    ((GraphicsEllipse)Content).FillColor = value;
                    ((GraphicsEllipse)Content).FillStyle = value == System.Drawing.Color.Empty ? ChemGraphicsObject.FillStyles.NONE : ChemGraphicsObject.FillStyles.SOLID;
                }
            }
        }
        /// <summary>
        /// Gets the thickness (in tenths of a point) of the line used to draw the GraphicsEllipse.
        /// </summary>
        public int PenWidth
        {
            get
            {
                return ((GraphicsEllipse)m_content).PenWidth;
            }
            // The value is cast to byte, which in the default unchecked context keeps only the low
            // 8 bits, so 300 is stored as 44.
            set
            {
                ((GraphicsEllipse)m_content).PenWidth = (byte)value;
            }
        }

        internal override CanvasObject CanvasObj
        {
            get
            {
                // Refreshes first, then returns the first polygon or rectangle canvas object drawn
                // for the ellipse, or null if there is none or there is no renderer.
                Refresh();
                CanvasObject ret = null;
                Node node = Content;
                if (node != null && ((APISketch)Sketch).Renderer != null)
                {
                    foreach (CanvasObject co in ((APISketch)Sketch).Renderer.GetCanvasObjectsForNode(node))
                    {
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
