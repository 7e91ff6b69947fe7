using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Enables the display of temporary strings over the client area
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasComplexText : CanvasPolygon
    {
        /// <summary>
        /// Text positioning flags
        /// </summary>
        public const int Top = 1, VerticalCentre = 2, Bottom = 4, Left = 8, HorizontalCentre = 16, Right = 32;

        /// <summary>
        /// Text positioning flags
        /// </summary>
        public static int VerticalCenter = 2, HorizontalCenter = 16, Centre = HorizontalCentre | VerticalCentre, Center = Centre;

        /// <summary>
        /// Raw text with its markup tags still in place; PaintComplexString parses the tags again
        /// on every paint, and AppendCanvasObjectToString writes the text out unchanged.
        /// </summary>
        internal string s;
        internal double size;
        internal Font font;
        /// <summary>
        /// One helper shared by every instance; it supplies the text metrics and does the drawing
        /// for each chunk.
        /// </summary>
        static TextRenderer tszhlp = new TextRenderer();
        /// <summary>
        /// When set, PaintObject fills the box held in Points before drawing the text, using
        /// FillColor if it has one and the canvas background otherwise.
        /// </summary>
        internal bool opaqueBackground;
        /// <summary>
        /// Anchor for painting; PaintObject rounds it to whole units before passing it on, and
        /// Translate moves it.
        /// </summary>
        internal CALSARIX.Draw.Utils.Point3d DrawAt;

        /// <summary>
        /// The maximum depth supported
        /// </summary>
        public static int MAX_DEPTH = 10;

        /// <summary>
        /// Pen x, pen y and font size for each nesting level, indexed by depth; the arrays are
        /// sized from MAX_DEPTH when the instance is created, so changing MAX_DEPTH later affects
        /// only new instances.
        /// </summary>
        public double[] x = new double[MAX_DEPTH];
        public double[] y = new double[MAX_DEPTH];
        public double[] tsize = new double[MAX_DEPTH];
        /// <summary>
        /// BIG multiplies and SMALL divides the current level's size by this factor, e.g. 12
        /// becomes 18 inside BIG and returns to 12 at the closing tag.
        /// </summary>
        public const double FONT_SCALE_FACTOR = 1.5;
        /// <summary>
        /// Glyph rectangle of each drawn chunk, cleared at the start of every PaintComplexString
        /// pass.
        /// </summary>
        public List<RectangleF> tinf = new List<RectangleF>();

        /// <summary>
        /// Chain target of the full constructor, which sets the text, font, anchor and points after
        /// it.
        /// </summary>
        public CanvasComplexText() : base()
        {
        }

        /// <summary>
        /// Defaults used by the shorter overloads: height 1, centred on (x, y), generic sans-serif,
        /// regular style, black.
        /// </summary>
        public CanvasComplexText(double x, double y, Canvas mtc, string text) : this(x, y, 1/*size*/, mtc, text, Centre, FontFamily.GenericSansSerif, FontStyle.Regular, Color.Black)
        {
        }

        public CanvasComplexText(double x, double y, double h, Canvas mtc, string text) : this(x, y, h, mtc, text, Centre, FontFamily.GenericSansSerif, FontStyle.Regular, Color.Black)
        {
        }

        public CanvasComplexText(double x, double y, double h, Canvas mtc, string text, Color outline) : this(x, y, h, mtc, text, Centre, FontFamily.GenericSansSerif, FontStyle.Regular, outline)
        {
        }

        public CanvasComplexText(double x, double y, double h, Canvas mtc, string text, FontFamily fontFamily, FontStyle fontStyle, Color outline) : this(x, y, h, mtc, text, Centre, fontFamily, fontStyle, outline)
        {
        }

        /// <summary>
        /// justify combines the Top, Bottom, Left and Right flags; with none of them set, the text
        /// is centred on (x, y).
        /// </summary>
        public CanvasComplexText(double x, double y, double h, Canvas mtc, string text, int justify, FontFamily fontFamily, FontStyle fontStyle, Color outline)
            : this()
        {
            DrawWhenPanning = false;
            OutlineColor = outline;
            TheCanvas = mtc;

            DrawAt = new Point3d(x, y);

            // Whole-number font size: the height is divided by both scale constants and then
            // truncated, so any fraction is dropped.
            int fh = (int)(h / SkcWriter.POINTS_PER_OBJECT_UNIT / Canvas.POINT_SIZE_KLUDGE);

            Font font = FontCache.GetFont(fontFamily, fontStyle, fh);

            s = text;
            this.font = font;

            // Height in object units; only the fallback box below reads it.
            this.size = h / SkcWriter.POINTS_PER_OBJECT_UNIT;
            Points = new Point3d[4];
            Graphics g;

            // With a parent control the box comes from real measurement; without one, a box is
            // guessed from size and character count.
            if (TheCanvas.ParentComponent != null)
            {
                // The measuring Graphics takes the matrix helper's ControlToObject transform when
                // one exists, and it is disposed straight after the measurement.
                Graphics g2 = TheCanvas.ParentComponent.CreateGraphics();
                if (TheCanvas.MatrixHelper != null)
                    g2.Transform = TheCanvas.MatrixHelper.ControlToObject;
                // Drops every character from '<' through the next '>', so "H<SUB>2</SUB>O" is
                // measured as "H2O"; a '<' with no closing '>' drops the rest of the string.
                string withoutTags = string.Empty;

                bool inTag = false;
                foreach (char c in s)
                {
                    if (!inTag)
                    {
                        if (c != '<')
                            withoutTags += c.ToString();
                        else
                            inTag = true;
                    }
                    else if (c == '>')
                        inTag = false;
                }

                // Measured with the base font only, so shrunken subscripts are not counted; this
                // box is replaced by the drawn bounds after the bitmap paint below.
                SizeF sf = g2.MeasureString(withoutTags, font);

                g2.Dispose();

                double dy = sf.Height / 2;
                double dx_2 = sf.Width / 2;

                // Right takes precedence over Left. For width 40 and x 100: Right spans 60 to 100,
                // Left spans 100 to 140, and centred spans 80 to 120; Bottom and Top choose the
                // vertical span the same way.
                double left = (justify & Right) != 0 ? x - sf.Width :
                      (justify & Left) != 0 ? x : x - dx_2;
                double right = left + sf.Width;
                double bottom = (justify & Bottom) != 0 ? y - sf.Height :
                    (justify & Top) != 0 ? y : y - dy;
                double top = bottom + sf.Height;


                Points[0] = new Point3d(left, bottom);
                Points[1] = new Point3d(right, bottom);
                Points[2] = new Point3d(right, top);
                Points[3] = new Point3d(left, top);
            }
            else
            {
                // The multiply by dy and later divide by dy cancel, so the box runs from y -
                // hshrunk to y + hshrunk; e.g. size 2 gives y - 1 to y + 1.
                double hshrunk = size * 0.5;
                double dy = 16 / size;
                Points[0] = new Point3d(x, hshrunk * dy);
                Points[1] = new Point3d(x, hshrunk * dy);
                Points[2] = new Point3d(x, -hshrunk * dy);
                Points[3] = new Point3d(x, -hshrunk * dy);
                for (int i = 0; i < 4; i++)
                {
                    Points[i].y /= dy;
                    Points[i].y += y;
                }

                // Top moves the whole box down by half its height and Bottom moves it up by the
                // same amount.
                if ((justify & Top) != 0)
                {
                    for (int i = 0; i < 4; i++) Points[i].y -= hshrunk;
                }
                else if ((justify & Bottom) != 0)
                {
                    for (int i = 0; i < 4; i++) Points[i].y += hshrunk;
                }

                // Half-width guess grows with character count, tags included; e.g. size 2 and 8
                // characters give dy 8 and sh 0.5, so a centred box spans x - 0.5 to x + 0.5.
                double sh = 0.5 * s.Length / dy;
                if ((justify & Right) != 0)
                {
                    Points[0].x -= 2 * sh;
                    Points[3].x -= 2 * sh;
                }
                else if ((justify & Left) != 0)
                {
                    Points[1].x += 2 * sh;
                    Points[2].x += 2 * sh;
                }
                else
                {
                    Points[0].x -= sh;
                    Points[1].x += sh;
                    Points[2].x += sh;
                    Points[3].x -= sh;
                }
            }

            // While measured is still false, this paint makes PaintComplexString overwrite Points
            // with the real drawn bounds; the bitmap itself is discarded.
            Bitmap bm = new Bitmap(200, 200);
            g = Graphics.FromImage(bm);

            PaintObject(g, Color.Empty);

            g.Dispose();
            bm.Dispose();

            // From here on, paints leave Points alone, and only Translate moves them.
            measured = true;
        }

        private bool measured = false;

        /// <summary>
        /// True if the text has been measured
        /// </summary>
        public bool IsMeasured { get { return measured; } }

        /// <summary>
        /// Translates the text by the specified amounts
        /// </summary>
        /// <param name="dx">Horizontal translation amount</param>
        /// <param name="dy">Vertical translation amount</param>
        public override void Translate(double dx, double dy)
        {
            // RectangleF is a struct, so each cached rectangle is copied, shifted and written back
            // into the list.
            base.Translate(dx, dy);
            DrawAt.Translate(dx, dy);
            for (int i = 0; i < tinf.Count; i++)
            {
                RectangleF tf = tinf[i];
                tf.X += (float)dx;
                tf.Y += (float)dy;
                tinf[i] = tf;
            }
        }

        /// <summary>
        /// Splits s at each '&lt;', draws (when draw is set) and measures every run between tags at
        /// the current level's position and size, and advances that level's pen. With draw false it
        /// returns a point whose x is the furthest pen x reached. With draw true it returns the
        /// bounds' corner only on the first, unmeasured pass, and null otherwise.
        /// </summary>
        CALSARIX.Draw.Utils.Point3d PaintComplexString(Graphics g, int altDPI, int xpos, int ypos, bool draw)
        {
            int depth = 0;
            int			len = s.Length;
            double max_width			= xpos;
            int				chunkStart			= 0;

            CALSARIX.Draw.Utils.Point3d p = null;

            // Starts as an empty rectangle at the anchor, so the union built below always contains
            // the anchor point.
            RectangleF stringbounds = new RectangleF(xpos, ypos, 0, 0);
            // x, y and tsize hold per-depth state. Nesting deeper than MAX_DEPTH - 1 stays at the
            // deepest level, and a close tag at base level leaves the depth at zero.
            x[depth] = xpos;
            y[depth] = ypos;

            tinf.Clear();

            // The base level uses the font's absolute size; tags then scale it per level.
            this.tsize[depth] = Math.Abs(this.font.Size);
            int chunkStartRec = chunkStart = 0;

            if (!draw)
            {
                p = new CALSARIX.Draw.Utils.Point3d();
            }

            // theFont carries the bold and italic state across tags; each chunk is drawn with that
            // style but at the size held in tsize for the current level.
            var theFont = font;
            FontFamily fontFamily = theFont.FontFamily;

            while (true)
            {
                // A chunk ends at the end of the string or at any '<', whether or not a known tag
                // follows.
                if (chunkStartRec >= len ||
                    (s[chunkStartRec] == '<'))
                {
                    if (chunkStart != chunkStartRec)
                    {
                        string wrk = s.Substring(chunkStart, (chunkStartRec - chunkStart));

                        Font fnt = FontCache.GetFont(
                            fontFamily,
                            theFont.Style,
                            (int)tsize[depth]);

                        // Back at base level, the pen jumps to the widest x reached, so text after
                        // "H<SUB>2</SUB>" starts past the subscript; e.g. x[0] at 10 after "H",
                        // x[1] at 15 after "2", so "O" starts at 15.
                        if (depth == 0 && max_width > x[0]) x[0] = max_width;

                        if (draw)
                        {
                            // Metrics are taken at the pen position, then shifted up by half the
                            // box height so the run sits centred on the pen's y.
                            TextRenderer.TextMetrics tm = tszhlp.getTextMetrics(g, wrk, fnt, x[depth], y[depth]);
                            
                            // Centre the text vertically, 
                            // which we want when rendering chemical formulae etc.
                            tm.Translate(0, -tm._box.Height / 2);
                            
                            tszhlp.drawText(g, fnt, wrk, OutlineColor, tm._box.Left,tm._box.Bottom);

                            this.tinf.Add(tm._glyph.AsRectangleF);

                            // Grows the running bounds to cover this chunk's box together with
                            // everything drawn so far.
                            BoundingBox bg = new BoundingBox();
                            bg.IncorporateBoundingBox(tm._box);
                            bg.IncorporatePoint(new Point3d(stringbounds.Left, stringbounds.Top));
                            bg.IncorporatePoint(new Point3d(stringbounds.Right, stringbounds.Bottom));
                            stringbounds = bg.AsRectangleF;

                        }

                        SizeF fsz;
                        // Without a Graphics, the width is measured on the parent control or a
                        // temporary Control. The typographic format leaves out padding, so the
                        // widths of consecutive chunks add up.
                        if (g == null && TheCanvas.ParentComponent != null)
                        {
                            g = TheCanvas.ParentComponent.CreateGraphics();
                            fsz = g.MeasureString(wrk, fnt, int.MaxValue, StringFormat.GenericTypographic);
                            g.Dispose();
                            g = null;
                        }
                        if (g == null)
                        {
                            using (Control control = new Control())
                            {
                                g = control.CreateGraphics();
                                fsz = g.MeasureString(wrk, fnt, int.MaxValue, StringFormat.GenericTypographic);
                                g.Dispose();
                                g = null;
                            }
                        }
                        else
                        {
                            fsz = g.MeasureString(wrk, fnt, int.MaxValue, StringFormat.GenericTypographic);
                        }

                        x[depth] += fsz.Width;
                        if (x[depth] > max_width) max_width = x[depth];

                        // In measuring mode, p.x keeps the furthest pen x over all levels.
                        if (!draw && x[depth] > p.x) p.x = x[depth];

                    }

                    if (chunkStartRec >= len)
                    {
                        break;
                    }

                    // Tag names match only exactly and in upper case; any other '<' falls through
                    // to the last branch and is treated as ordinary text.
                    string str = s.Substring(chunkStartRec);
                    bool advanceChunkStart = true;

                    if (str.StartsWith("<SUB>"))
                    {
                        chunkStartRec += 5;
                        // Depth stops at MAX_DEPTH - 1; past that, each new SUB writes over the
                        // deepest level. From size 10, a SUB gives size 8, drawn 4 units lower (y
                        // + 8 * 0.5).
                        if (depth < tsize.Length - 1) depth++;
                        tsize[depth] = tsize[depth - 1] * 0.8;
                        x[depth] = x[depth - 1];
                        y[depth] = y[depth - 1] + tsize[depth] * 0.5;
                    }
                    else if (str.StartsWith("<SUP>"))
                    {
                        chunkStartRec += 5;
                        if (depth < tsize.Length - 1) depth++;
                        tsize[depth] = tsize[depth - 1] * 0.8;
                        x[depth] = x[depth - 1];
                        // A superscript is raised by its full new size, e.g. 8 units above the
                        // parent line when the parent size is 10.
                        y[depth] = y[depth - 1] - 2 * tsize[depth] * 0.5;
                    }
                    else if (str.StartsWith("<SMALL>"))
                    {
                        chunkStartRec += 7;
                        // SMALL and BIG change only the current level, so closing a SUB or SUP
                        // drops their effect; an unmatched tag leaves the size changed. Sizes are
                        // truncated when fetching the font, so 10 / 1.5 gives font size 6.
                        tsize[depth] /= FONT_SCALE_FACTOR;
                    }
                    else if (str.StartsWith("</SMALL>"))
                    {
                        chunkStartRec += 8;
                        tsize[depth] *= FONT_SCALE_FACTOR;
                    }
                    else if (str.StartsWith("<BIG>"))
                    {
                        chunkStartRec += 5;
                        tsize[depth] *= FONT_SCALE_FACTOR;
                    }
                    else if (str.StartsWith("</BIG>"))
                    {
                        chunkStartRec += 6;
                        tsize[depth] /= FONT_SCALE_FACTOR;
                    }
                    else if (str.StartsWith("<I>"))
                    {
                        // Only the style is carried forward in theFont; its truncated size does
                        // not matter, because chunks take their size from tsize.
                        FontStyle fs = theFont.Style | FontStyle.Italic;
                        int fsize = (int)theFont.Size;
                        theFont = FontCache.GetFont(fontFamily, fs, fsize);
                        chunkStartRec += 3;
                    }
                    else if (str.StartsWith("<B>"))
                    {
                        FontStyle fs = theFont.Style | FontStyle.Bold;
                        int fsize = (int)theFont.Size;
                        theFont = FontCache.GetFont(fontFamily, fs, fsize);
                        chunkStartRec += 3;
                    }
                    else if (str.StartsWith("</I>"))
                    {
                        FontStyle fs = theFont.Style & ~FontStyle.Italic;
                        int fsize = (int)theFont.Size;
                        theFont = FontCache.GetFont(fontFamily, fs, fsize);
                        chunkStartRec += 4;
                    }
                    else if (str.StartsWith("</B>"))
                    {
                        FontStyle fs = theFont.Style & ~FontStyle.Bold;
                        int fsize = (int)theFont.Size;
                        theFont = FontCache.GetFont(fontFamily, fs, fsize);
                        chunkStartRec += 4;
                    }
                    else if (str.StartsWith("</SUB>"))
                    {
                        // Closing SUB or SUP only lowers the depth; the base pen catches up to the
                        // widest x at the next base-level chunk.
                        chunkStartRec += 6;
                        if (depth > 0) depth--;
                    }
                    else if (str.StartsWith("</SUP>"))
                    {
                        chunkStartRec += 6;
                        if (depth > 0) depth--;
                    }
                    else
                    {
                        // The unknown '<' becomes the start of the next text chunk, and the scan
                        // steps past it so the same '<' is not matched as a tag again.
                        chunkStart = chunkStartRec;
                        chunkStartRec++;
                        advanceChunkStart = false;
                    }
                    if (advanceChunkStart) chunkStart = chunkStartRec;
                    continue;
                }
                chunkStartRec++;
            }

            // Runs only on a drawing pass while measured is false. It rebuilds Points from the
            // drawn bounds and sets the flag, so later paints keep the box.
            if (p == null && measured == false)
            {
                ResetBoundingBox();

                this.Points[0] = new Point3d(stringbounds.Left, stringbounds.Top);
                this.Points[1] = new Point3d(stringbounds.Right, stringbounds.Top);
                this.Points[2] = new Point3d(stringbounds.Right, stringbounds.Bottom);
                this.Points[3] = new Point3d(stringbounds.Left, stringbounds.Bottom);
                p = new Point3d(stringbounds.X, stringbounds.Y);
                measured = true;
            }

            return p;
        }

        /// <summary>
        /// The fill covers the box from Points[0] to Points[2] in pixel coordinates, widened by one
        /// pixel on each side.
        /// </summary>
        public virtual void PaintObject(Graphics g, Color shadowColor, int altDPI)
        {
            if (opaqueBackground)
            {

                Brush tb;
                if (FillColor != Color.Empty)
                    tb = new SolidBrush(FillColor);
                else
                    tb = new SolidBrush(TheCanvas.Background);

                g.FillRectangle(tb, Canvas.pixelCoordinate(this.Points[0].x) - 1, Canvas.pixelCoordinate(this.Points[2].y) - 1,
                    Canvas.pixelCoordinate(this.Points[2].x - this.Points[0].x) + 2,
                    Canvas.pixelCoordinate(this.Points[0].y - this.Points[2].y) + 2);
                tb.Dispose();
            }

            // The anchor is rounded to the nearest whole unit because PaintComplexString takes
            // integer positions.
            PaintComplexString(g, altDPI, (int)Math.Round(DrawAt.x), (int)Math.Round(DrawAt.y), true);
        }

        public override void PaintObject(Graphics g, Color shadowColor)
        {
            PaintObject(g, shadowColor, 0);
        }

        /// <summary>
        /// Reports a hit for every point, with no geometry test.
        /// </summary>
        public virtual bool Intersects2(int x, int y)
        {
            return true;
        }

        /// <summary>
        /// Digits and '.' are accepted anywhere. '(' and ')' set and clear a single flag rather
        /// than counting nesting, and x, X, '+' and '-' are allowed only while it is set. Every
        /// other character must be an upper-case letter starting an element symbol that ptable
        /// knows, optionally followed by one lower-case letter. E.g. "H2O" passes when H and O are
        /// known, "h2o" fails, and text of length 1 or less fails.
        /// </summary>
        public static bool IsChemicalFormula(string text, PTable ptable)
        {
            int len = text.Length;
            if (len <= 1)
                return false;
            bool parended = false;

            for (int i = 0; i < len; i++)
            {
                char next = text[i];

                if (!Char.IsDigit(next) && next != '.')
                {
                    if (next == '(') parended = true;
                    else if (next == ')') parended = false;
                    else if (next == 'x' || next == 'X' || next == '-' || next == '+')
                    {
                        if (!parended) return false;
                    }
                    else if (!Char.IsLetter(next) || Char.IsLower(next)) return false;
                    else
                    {
                        if (i < len - 1 && Char.IsLower(text[i + 1]))
                        {
                            // Tries the two-letter symbol; the length works out to 2, and the
                            // index skip below consumes the lower-case letter.
                            if (ptable.InstanceGetAtomTypeFromSymbol(text.Substring(i, i + 2 - i)) == -1)
                                return false;
                            i++;
                        }
                        else if (ptable.InstanceGetAtomTypeFromSymbol(string.Empty + next.ToString()) == -1)
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reverses the order of element groups, each element keeping the digits that follow it;
        /// parenthesised groups are reversed recursively and keep their trailing counts. Input that
        /// fails the formula test, contains x, X, '+' or '-', or starts with a digit or '.' is
        /// returned unchanged.
        /// </summary>
        public static string ReverseChemicalFormula(string toReverse, PTable ptable)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder cvwrkstrp = null;

            string wrkstr = toReverse;
            if (IsChemicalFormula(toReverse, ptable) && toReverse.IndexOf("x") < 0 && toReverse.IndexOf("X") < 0 && toReverse.IndexOf("+") < 0 && toReverse.IndexOf("-") < 0 && !Char.IsDigit(toReverse[0]) && toReverse[0] != '.')
            {
                int depth = 0;
                int sbIdx = 0;

                int len = toReverse.Length;

                for (int startIdx = 0; startIdx < len; startIdx++)
                {
                    char c = toReverse[startIdx];
                    // sbIdx is the insertion point just after the group now at the front. E.g.
                    // "CH4": C gives "C", H goes in front to give "HC", and 4 goes at index 1, so
                    // the result is "H4C".
                    if (depth == 0)
                    {
                        if (!Char.IsDigit(c) && c != '.')
                        {
                            if (c == '(')
                            {
                                // The '(' goes to the front, and the group's contents collect in
                                // cvwrkstrp until the matching ')'. E.g. "Ca(OH)2" becomes "(Ca",
                                // then "(HO)Ca", then "(HO)2Ca".
                                depth++;
                                sb.Insert(0, c);
                                sbIdx = 1;
                                cvwrkstrp = new StringBuilder();
                            }
                            else if (c == ')')
                            {
                                depth--;
                                sb.Insert(sbIdx, c);
                                sbIdx++;
                            }
                            else if (startIdx < len - 1 && Char.IsLower(toReverse[startIdx + 1]))
                            {
                                string sym = toReverse.Substring(startIdx, 2);
                                sb.Insert(0, sym);
                                sbIdx = 2;
                                startIdx++;
                            }
                            else
                            {
                                string sym = toReverse.Substring(startIdx, 1);
                                sb.Insert(0, sym);
                                sbIdx = 1;
                            }
                        }
                        else
                        {
                            sb.Insert(sbIdx, c);
                            sbIdx++;
                        }
                    }
                    else
                    {
                        if (c == ')')
                        {
                            depth--;
                            if (depth == 0 && cvwrkstrp != null)
                            {
                                string tmps = ReverseChemicalFormula(cvwrkstrp.ToString(), ptable);
                                sb.Insert(sbIdx, tmps + ")");
                                sbIdx += tmps.Length + 1;
                                cvwrkstrp = null;
                            }
                        }
                        else if (c == '(')
                            depth++;

                        // Nested parentheses are copied into the collected text as well, so the
                        // recursive call reverses them in turn.
                        if (cvwrkstrp != null)
                            cvwrkstrp.Append(c);
                    }
                }

                wrkstr = sb.ToString();
            }

            return wrkstr;
        }

        /// <summary>
        /// Splits text into runs of digits (with '.') and runs of other characters, wrapping each
        /// digit run in SUB tags; a group ending at ')' is formatted recursively. E.g. "H2O" gives
        /// "H&lt;SUB&gt;2&lt;/SUB&gt;O", and "Ca(OH)2" gives "Ca(OH)&lt;SUB&gt;2&lt;/SUB&gt;".
        /// </summary>
        public static string FormatAsChemicalFormula(string text)
        { 
            StringBuilder returns = new StringBuilder();

            int depth = 0;
            int	stretch_start = 0, 
                stretch_len = text.Length;
            bool prev_chr_digit = false, 
                 chr_digit = false;
            bool parended = false;
            // The extra pass at idx == stretch_len flushes the last run, because chr_digit keeps
            // its value from the final character.
            for (int idx = 0; idx <= stretch_len; idx++)
            {
                if (idx < stretch_len)
                {
                    char chr = text[idx];
                    chr_digit = Char.IsDigit(text[idx]) || chr == '.';

                    if (chr == ')')
                    {
                        returns.Append("(" + FormatAsChemicalFormula(text.Substring(stretch_start + 1, idx - 1 - stretch_start)) + ")");
                        stretch_start = idx + 1;

                        parended = false;
                        continue;
                    }
                    else if (chr == '(')
                    {
                        // Flushes the run before the '(' and starts a new stretch at the '('
                        // itself; the following ')' then formats the text between them.
                        if (idx != 0 && stretch_start < stretch_len)
                        {
                            if (prev_chr_digit)
                                returns.Append("<SUB>" + text.Substring(stretch_start, idx - stretch_start) + "</SUB>");
                            else
                                returns.Append(text.Substring(stretch_start, idx - stretch_start));
                        }

                        depth++;

                        prev_chr_digit = chr_digit;
                        stretch_start = idx;

                        parended = true;
                    }
                }

                // Inside parentheses, run changes are ignored, so nothing is appended until the
                // ')'.
                if (!parended)
                {
                    if (chr_digit != prev_chr_digit || idx == 0 || idx == stretch_len)
                    {
                        if (idx != 0 && stretch_start < stretch_len)
                        {
                            if (prev_chr_digit)
                                returns.Append("<SUB>" + text.Substring(stretch_start, idx - stretch_start) + "</SUB>");
                            else
                                returns.Append(text.Substring(stretch_start, idx - stretch_start));
                        }

                        depth++;

                        prev_chr_digit = chr_digit;
                        stretch_start = idx;
                    }
                }
            }

            return returns.ToString();
        }

        /// <summary>
        /// IsSequence true makes every character count as a non-digit, so the text is copied
        /// through in parenthesised groups with no SUB tags. Neither branch of this overload adds
        /// SUB tags itself; with IsSequence false, groups inside parentheses go to the one-argument
        /// overload, which does.
        /// </summary>
        public static string FormatAsChemicalFormula(string text, bool IsSequence)
        {
            StringBuilder returns = new StringBuilder();

            int depth = 0;
            int	stretch_start = 0, 
                stretch_len = text.Length;
            bool prev_chr_digit = false, 
                 chr_digit = false;
            bool parended = false;
            for (int idx = 0; idx <= stretch_len; idx++)
            {
                if (idx < stretch_len)
                {
                    char chr = text[idx];
                    if (!IsSequence)
                        chr_digit = Char.IsDigit(text[idx]) || chr == '.';
                    else
                        chr_digit = false;

                    if (chr == ')')
                    {
                        if (!IsSequence)
                            returns.Append("(" + FormatAsChemicalFormula(text.Substring(stretch_start + 1, idx - 1 - stretch_start)) + ")");
                        else
                            returns.Append("(" + FormatAsChemicalFormula(text.Substring(stretch_start + 1, idx - 1 - stretch_start), true) + ")");

                        stretch_start = idx + 1;

                        parended = false;
                        continue;
                    }
                    else if (chr == '(')
                    {
                        if (idx != 0 && stretch_start < stretch_len)
                        {
                            returns.Append(text.Substring(stretch_start, idx - stretch_start));
                        }

                        depth++;

                        prev_chr_digit = chr_digit;
                        stretch_start = idx;

                        parended = true;
                    }
                }

                if (!parended)
                {
                    if (chr_digit != prev_chr_digit || idx == 0 || idx == stretch_len)
                    {
                        if (idx != 0 && stretch_start < stretch_len)
                        {
                            returns.Append(text.Substring(stretch_start, idx - stretch_start));
                        }

                        depth++;

                        prev_chr_digit = chr_digit;
                        stretch_start = idx;
                    }
                }
            }

            return returns.ToString();
        }

        internal override void AppendCanvasObjectToString(StringBuilder sb)
        {
            base.AppendCanvasObjectToString(sb);

            // The text is written with its markup tags left in place.
            sb.Append(" text: " + s);
        }
    }
}
