using System;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This APIGraphicsSketchText is returned by various calls to the ISketch interface
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIGraphicsSketchText : APIRectangularContent, IGraphicsSketchText
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rect">position of the text</param>
        /// <param name="rtfText">rtf text</param>
        /// <param name="foregroundColor">text color</param>
        /// <param name="backgroundColor">fill color</param>
        /// <param name="autoWrapAllowed">true if automatic line wrapping is turned on</param>
        /// <param name="text_align">text alignment</param>
        /// <param name="formula_mode">true if the text is part of a molecular formula</param>
        /// <param name="transparent">true for a transparent background</param>
        public APIGraphicsSketchText(System.Drawing.RectangleF rect, string rtfText, System.Drawing.Color foregroundColor, 
            System.Drawing.Color backgroundColor, bool autoWrapAllowed, TextAlignType text_align, bool formula_mode, bool transparent)
        {
            GraphicsSkText sym = new GraphicsSkText();
            // The stored points are the left-top corner and the right-top corner, so only the
            // width comes from rect; e.g. rect (10,20,50,30) stores (10,20) and (60,20).
            Point3d[] c = new Point3d[] { new Point3d((Double)Convert.ToSingle(rect.X),
                (Double)Convert.ToSingle(rect.Y)), new Point3d((Double)Convert.ToSingle(rect.Right),
                (Double)Convert.ToSingle(rect.Top)) };
            sym.Coords = c;
            // Content must be set before the setters below, which do nothing while Content is
            // null.
            this.Content = sym;
            this.Text = rtfText;
            this.ForegroundColor = foregroundColor;
            this.BackgroundColor = backgroundColor;
            // Stored in AutoResizeFlag.
            this.AutowrapAllowed = autoWrapAllowed;
            this.TextAlign = text_align;
            this.FormulaMode = formula_mode;
            this.Transparent = transparent;
        }

        /// <summary>
        /// Constructor that takes the Framework GraphicsSkText object
        /// </summary>
        public APIGraphicsSketchText(GraphicsSkText gst)
            : base()
        {
            this.Content = gst;
        }

        /// <summary>
        /// Gets/Sets the RTF Text for the current label.
        /// </summary>
        public string Text
        {
            get
            {
                // With no content, reads return defaults: empty text, Color.Empty, false, or left
                // alignment.
                string text = String.Empty;
                if (Content != null)
                {
                    text = ((GraphicsSkText)Content).rtf_text;
                }
                return text;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsSkText)Content).rtf_text = value;
                }
            }
        }

        /// <summary>
        /// The text foreground color for the current label.
        /// </summary>
        public System.Drawing.Color ForegroundColor
        {
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsSkText)Content).PenColor;
                }
                return color;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsSkText)Content).PenColor = value;
                }
            }
        }

        /// <summary>
        /// The text background color for the current label.
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                System.Drawing.Color color = System.Drawing.Color.Empty;
                if (Content != null)
                {
                    color = ((GraphicsSkText)Content).FillColor;
                }
                return color;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsSkText)Content).FillColor = value;
                }
            }
        }

        /// <summary>
        /// Gets the autowrap allowed flag - true if automatic line wrapping is turned on, else false
        /// </summary>
        /// <returns></returns>
        public bool AutowrapAllowed
        {
            get
            {
                bool ret = false;
                if (Content != null)
                {
                    ret = ((GraphicsSkText)Content).AutoResizeFlag;
                }
                return ret;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsSkText)Content).AutoResizeFlag = value;
                }
            }
        }

        /// <summary>
        /// Gets the text alignment type - eg left, right, or center.
        /// </summary>
        /// <returns></returns>
        public TextAlignType TextAlign
        {
            get
            {
                TextAlignType ret = TextAlignType.Left;
                if (Content != null)
                {
                    ret = ((GraphicsSkText)Content).text_align_type;
                }
                return ret;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsSkText)Content).text_align_type = value;
                }
            }
        }

        /// <summary>
        /// Gets the formula mode type, to indicate the text is part of a molecular formula
        /// </summary>
        /// <returns></returns>
        public bool FormulaMode
        {
            get
            {
                bool ret = false;
                if (Content != null)
                {
                    ret = ((GraphicsSkText)Content).formula_mode;
                }
                return ret;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsSkText)Content).formula_mode = value;
                }
            }
        }

        /// <summary>
        /// Indicates whether a transparent background should be used
        /// </summary>
        /// <returns></returns>
        public bool Transparent
        {
            get
            {
                bool ret = false;
                if (Content != null)
                {
                    ret = ((GraphicsSkText)Content).Transparent;
                }
                return ret;
            }
            set
            {
                if (Content != null)
                {
                    ((GraphicsSkText)Content).Transparent = value;
                }
            }
        }

    }
}
