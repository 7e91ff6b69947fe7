using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.SketchAPI
{
    /// <summary>
    /// This APIRectangularContent class is returned by various calls to the ISketch interface
    /// </summary>
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class APIRectangularContent : APIContent, ISketchRectangularContent
    {

        /// <summary>
        /// Returns the Rectangle used to surround this object in the Editor.
        /// </summary>
        public virtual System.Drawing.RectangleF Rectangle
        {
            get
            {
                // The value is m_rectangle as it stands; this getter does not recompute it from
                // the content.
                return m_rectangle;
            }
        }

        /// <summary>
        /// Size of the object. Empty when the object has no rectangle.
        /// </summary>
        public virtual System.Drawing.SizeF Size
        {
            get
            {
                // Size is read from ObjectRectangle, not from Rectangle, so the two can disagree.
                System.Drawing.RectangleF cbox = ObjectRectangle;
                System.Drawing.SizeF size = System.Drawing.SizeF.Empty;
                // An empty rectangle yields SizeF.Empty rather than a zero-sized value built from
                // it.
                if (cbox != System.Drawing.RectangleF.Empty)
                {
                    size = new System.Drawing.SizeF(cbox.Width, cbox.Height); ;
                }
                return size;
            }
        }
    }
}
