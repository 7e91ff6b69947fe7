// Stands in for the layout and drawing of the Windows RichEdit text services (ITextServices::TxDraw,
// TxGetNaturalSize, hit testing): lines with word wrap, alignment, sub/superscript, colours and
// background, selection and caret, measured and drawn with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.TextServicesWrapper
{
    public class RichTextLayout
    {
        public class Line { public int Start, End; public float Y, Ascent, Height, Width, Left; }

        public readonly List<Line> Lines = new List<Line>();
        public float[] X, W;       // per character: left offset in its line and advance width
        public int[] LineOf;
        public SizeF Extent;       // natural size of the text
        readonly float pxPerPoint;

        static readonly StringFormat Typo;
        static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();
        static readonly Dictionary<string, float> widths = new Dictionary<string, float>();
        static readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));

        static RichTextLayout()
        {
            Typo = (StringFormat)StringFormat.GenericTypographic.Clone();
            Typo.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
        }

        public static Font GetFont(string face, FontStyle style, float px)
        {
            px = Math.Max(0.5f, (float)Math.Round(px, 2));
            string key = face + "|" + (int)style + "|" + px;
            Font f;
            lock (fonts)
            {
                if (!fonts.TryGetValue(key, out f))
                {
                    try { f = new Font(face ?? "Arial", px, style, GraphicsUnit.Pixel); }
                    catch (ArgumentException) { f = new Font(FontFamily.GenericSansSerif, px, style, GraphicsUnit.Pixel); }
                    fonts[key] = f;
                }
            }
            return f;
        }

        float BaseSize(RichCharFormat f) { return f.Twips / 20f * pxPerPoint; }
        Font FontOf(RichCharFormat f) { return GetFont(f.Face, f.Style, BaseSize(f) * (f.Script != 0 ? 0.66f : 1f)); }
        float Shift(RichCharFormat f) { return f.Script > 0 ? -BaseSize(f) * 0.35f : f.Script < 0 ? BaseSize(f) * 0.2f : 0f; }

        static float Ascent(Font f)
        {
            var ff = f.FontFamily;
            return f.Size * ff.GetCellAscent(f.Style) / ff.GetEmHeight(f.Style);
        }
        static float Descent(Font f)
        {
            var ff = f.FontFamily;
            return f.Size * ff.GetCellDescent(f.Style) / ff.GetEmHeight(f.Style);
        }

        static float CharWidth(Font f, char c)
        {
            if (c == '\n') return 0;
            if (c == '\t') return CharWidth(f, ' ') * 4;
            string key = f.Name + "|" + (int)f.Style + "|" + f.Size + "|" + c;
            float w;
            lock (widths)
            {
                if (!widths.TryGetValue(key, out w))
                {
                    w = measure.MeasureString(c.ToString(), f, PointF.Empty, Typo).Width;
                    widths[key] = w;
                }
            }
            return w;
        }

        /// <param name="wrapWidth">width to wrap lines at in pixels; 0 or less: no wrap</param>
        /// <param name="pxPerPoint">pixels per point: zoom * dpi / 72</param>
        public RichTextLayout(RichTextDocument d, float wrapWidth, float pxPerPoint)
        {
            this.pxPerPoint = pxPerPoint;
            int n = d.Length;
            X = new float[n + 1]; W = new float[n + 1]; LineOf = new int[n + 1];
            string t = d.Text.ToString();
            int start = 0;
            float y = 0, maxW = 0;
            while (true)
            {
                // one line from start: up to a paragraph mark, the end, or the wrap point
                float x = 0; int i = start, lastBreak = -1;
                while (i < n && t[i] != '\n')
                {
                    float w = CharWidth(FontOf(d.Formats[i]), t[i]);
                    if (wrapWidth > 0 && x + w > wrapWidth && i > start && t[i] != ' ')
                    {
                        if (lastBreak > start) i = lastBreak;
                        break;
                    }
                    X[i] = x; W[i] = w; x += w;
                    if (t[i] == ' ' || t[i] == '\t') lastBreak = i + 1;
                    i++;
                }
                bool hard = i < n && t[i] == '\n';
                var line = new Line { Start = start, End = i, Y = y };
                float asc = 0, desc = 0;
                for (int k = start; k < i + (hard ? 1 : 0); k++)
                {
                    var f = d.Formats[k]; Font fo = FontOf(f); float sh = Shift(f);
                    asc = Math.Max(asc, Ascent(fo) - sh); desc = Math.Max(desc, Descent(fo) + sh);
                }
                if (asc == 0 && desc == 0)
                {
                    Font fo = FontOf(n > 0 ? d.FormatAt(start - 1) : d.DefaultFormat);
                    asc = Ascent(fo); desc = Descent(fo);
                }
                line.Ascent = asc; line.Height = asc + desc;
                line.Width = i > start ? X[i - 1] + W[i - 1] : 0;
                for (int k = start; k < i; k++) LineOf[k] = Lines.Count;
                if (hard) { X[i] = line.Width; LineOf[i] = Lines.Count; i++; }
                Lines.Add(line);
                y += line.Height; maxW = Math.Max(maxW, line.Width);
                start = i;
                if (!hard && i >= n) break;
            }
            X[n] = Lines[Lines.Count - 1].Width; LineOf[n] = Lines.Count - 1;
            Extent = new SizeF((float)Math.Ceiling(maxW) + 1, (float)Math.Ceiling(y));
            float boxW = wrapWidth > 0 ? wrapWidth : Extent.Width;
            foreach (Line l in Lines)
            {
                int align = l.End > l.Start ? d.Formats[l.Start].Align : l.End < n ? d.Formats[l.End].Align : d.FormatAt(l.Start - 1).Align;
                if (n == 0) align = d.DefaultFormat.Align;
                l.Left = align == 3 ? (boxW - l.Width) / 2 : align == 2 ? boxW - l.Width : 0;
            }
        }

        /// <summary>Draws the text with its top-left corner at (ox, oy); auto colour for characters without one.</summary>
        public void Draw(Graphics g, RichTextDocument d, float ox, float oy, Color autoColor, int selStart, int selEnd, bool caret)
        {
            string t = d.Text.ToString();
            foreach (Line l in Lines)
            {
                float baseline = oy + l.Y + l.Ascent;
                int i = l.Start;
                while (i < l.End)
                {
                    var f = d.Formats[i];
                    int j = i + 1;
                    while (j < l.End && Same(d.Formats[j], f)) j++;
                    Font fo = FontOf(f);
                    float x = ox + l.Left + X[i];
                    if (!f.BackColor.IsEmpty)
                        using (var bb = new SolidBrush(f.BackColor)) g.FillRectangle(bb, x, oy + l.Y, X[j - 1] + W[j - 1] - X[i], l.Height);
                    using (var br = new SolidBrush(f.Color.IsEmpty ? autoColor : f.Color))
                        g.DrawString(t.Substring(i, j - i).Replace('\t', ' '), fo, br, x, baseline - Ascent(fo) + Shift(f), Typo);
                    i = j;
                }
            }
            if (selEnd > selStart)
            {
                using (var hb = new SolidBrush(Color.FromArgb(90, SystemColors.Highlight)))
                    for (int k = Math.Max(0, selStart); k < Math.Min(selEnd, t.Length); k++)
                    {
                        Line l = Lines[LineOf[k]];
                        float w = t[k] == '\n' ? 4 : W[k];
                        g.FillRectangle(hb, ox + l.Left + X[k], oy + l.Y, w, l.Height);
                    }
            }
            else if (caret)
            {
                int k = Math.Max(0, Math.Min(selEnd, t.Length));
                Line l = Lines[LineOf[k]];
                float x = ox + l.Left + X[k];
                using (var p = new Pen(autoColor)) g.DrawLine(p, x, oy + l.Y, x, oy + l.Y + l.Height);
            }
        }

        /// <summary>Character position nearest to (x, y), relative to the text's top-left corner.</summary>
        public int HitTest(float x, float y)
        {
            int li = 0;
            while (li < Lines.Count - 1 && y >= Lines[li].Y + Lines[li].Height) li++;
            Line l = Lines[li];
            x -= l.Left;
            for (int k = l.Start; k < l.End; k++)
                if (x < X[k] + W[k] / 2) return k;
            return l.End;
        }

        /// <summary>Position on the line above (-1) or below (+1) of pos, at the same x.</summary>
        public int LineMove(int pos, int dir)
        {
            int li = LineOf[Math.Max(0, Math.Min(pos, LineOf.Length - 1))] + dir;
            if (li < 0 || li >= Lines.Count) return pos;
            Line from = Lines[li - dir];
            float x = from.Left + X[pos];
            return HitTest(x, Lines[li].Y + 0.5f);
        }

        static bool Same(RichCharFormat a, RichCharFormat b)
        {
            return a.Face == b.Face && a.Twips == b.Twips && a.Style == b.Style && a.Script == b.Script
                && a.Color == b.Color && a.BackColor == b.BackColor;
        }
    }
}
