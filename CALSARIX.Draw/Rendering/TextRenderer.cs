using System;
using System.Drawing;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Measures and draws single-line labels with GDI+ in the world units of the Graphics.
    /// A TextMetrics _box is the layout box (left at x, baseline at y: Bottom = y - ascent,
    /// Top = y + descent, Bottom being the smaller y); _glyph is the ink box of the string.
    /// </summary>
    public class TextRenderer
    {
        static readonly StringFormat Format = CreateFormat();

        static StringFormat CreateFormat()
        {
            StringFormat f = (StringFormat)StringFormat.GenericTypographic.Clone();
            f.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            return f;
        }

        public class TextMetrics
        {
            public BoundingBox _box = new BoundingBox();
            public BoundingBox _glyph = new BoundingBox();
            public bool _valid;

            public void Translate(double dx, double dy)
            {
                _box.Translate(dx, dy);
                _glyph.Translate(dx, dy);
            }
        }

        public TextMetrics getTextMetrics(Graphics g, string text, Font font, double x, double y)
        {
            TextMetrics m = new TextMetrics();
            if (g == null || font == null || string.IsNullOrEmpty(text)) return m;
            FontFamily ff = font.FontFamily;
            float em = font.Size;
            double ascent = em * ff.GetCellAscent(font.Style) / ff.GetEmHeight(font.Style);
            double descent = em * ff.GetCellDescent(font.Style) / ff.GetEmHeight(font.Style);
            SizeF size = g.MeasureString(text, font, PointF.Empty, Format);
            m._box = new BoundingBox(x, x + size.Width, y + descent, y - ascent);
            // the ink box: the measured character ranges of the whole string
            RectangleF ink = RectangleF.Empty;
            try
            {
                StringFormat f = (StringFormat)Format.Clone();
                f.SetMeasurableCharacterRanges(new[] { new CharacterRange(0, Math.Min(text.Length, 32)) });
                Region[] r = g.MeasureCharacterRanges(text.Length > 32 ? text.Substring(0, 32) : text, font, new RectangleF(0, 0, 1e6f, 1e6f), f);
                if (r.Length > 0) ink = r[0].GetBounds(g);
            }
            catch (Exception) { }
            if (ink.IsEmpty || ink.Width <= 0)
                m._glyph = new BoundingBox(x, x + size.Width, y + descent, y - ascent);
            else
                m._glyph = new BoundingBox(x + ink.Left, x + Math.Max(ink.Right, size.Width), y - ascent + ink.Bottom, y - ascent + ink.Top);
            m._valid = true;
            return m;
        }

        /// <summary>Draws the string with its layout box's upper-left corner at (left, bottom).</summary>
        public void drawText(Graphics g, Font font, string text, Color color, double left, double bottom)
        {
            if (g == null || font == null || string.IsNullOrEmpty(text)) return;
            using (Brush b = new SolidBrush(color))
                g.DrawString(text, font, b, (float)left, (float)bottom, Format);
        }
    }
}
