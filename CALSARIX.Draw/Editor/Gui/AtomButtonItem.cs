/*
 * Renders an atom symbol as toolbar button art. The constructor sets the symbol, colour and
 * tooltip. PaintButton then draws the text into a large bitmap, keeps it as the held image, and
 * asks ResizableToolbar.ResizeImage to scale it to the button height. Because the large drawing is
 * kept, later resizes start from it rather than from an already shrunk copy.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using TD.SandBar;

namespace CALSARIX.Draw.Editor.Gui {
    /// <summary>
    /// ButtonItem subclass with customized painting to accomodate atom symbols.     
    /// </summary>
    public sealed class AtomButtonItem : ButtonItem, ImageHolder {
        internal String Symbol;

        private static Font ButtonFont;
        private static StringFormat sf;
        const int imageheight = 64;

        /// <summary>
        /// The font and format are shared by all instances. Centred alignment places the symbol
        /// horizontally within the bitmap rectangle.
        /// </summary>
        static AtomButtonItem() {
            ButtonFont = new Font("Arial", 48, FontStyle.Bold, GraphicsUnit.Pixel);
            sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
        }

        public AtomButtonItem(string atomsymbol, Color c, int buttonheight) {
            this.Symbol = atomsymbol;
            this.ForeColor = c;
            CALSARIX.Draw.Chemistry.AtomicElement element = CALSARIX.Draw.Chemistry.PTable.DefaultPTableHolder.ThePTable.InstanceElementAt(CALSARIX.Draw.Chemistry.PTable.DefaultPTableHolder.ThePTable.InstanceGetAtomTypeFromSymbol(this.Symbol));
            // Symbols with no periodic table entry get fixed tooltips for A, Q, Mod and *. Any
            // other unknown symbol gets none, and a known element gets its own tooltip only when
            // that tooltip is not empty.
            if (element == null) {
                if (atomsymbol == "A") {
                    this.ToolTipText = "Any Heavy Atom";
                } else if (atomsymbol == "Q") {
                    this.ToolTipText = "Query Atom (not C nor H)";
                } else if (atomsymbol == "Mod") {
                    this.ToolTipText = "Modification Atom";
                } else if (atomsymbol == "*") {
                    this.ToolTipText = "Star (any) Atom";
                }
            } else if (element.Tooltip != string.Empty) {
                this.ToolTipText = element.Tooltip;
            }
            this.PaintButton(buttonheight);
        }

        internal void PaintButton(int buttonheight) {
            //specifying a size of 18 gave weird results, apparently have to specify a larger size even though we then downsample at the very end
            Bitmap b = new Bitmap(imageheight, imageheight);    
            Graphics g = Graphics.FromImage(b);
            SizeF s = g.MeasureString(this.Symbol, ButtonFont);
            // The bitmap is widened to 1.2 times the measured text width when that exceeds 64. For
            // example, a text width of 60 gives 72, which is more than 64, so the bitmap becomes
            // 72 by 64.
            if (s.Width * 1.2 > b.Width) {
                b = new Bitmap((int)(s.Width * 1.2), imageheight);
                g.Dispose();
                g = Graphics.FromImage(b);
            }
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            Brush bh = new SolidBrush(this.ForeColor != Color.Empty ? this.ForeColor : Color.Black);
            g.DrawString(this.Symbol, ButtonFont, bh, new RectangleF(0.0f, 0.0f, (float)b.Width, (float)b.Height), sf);
            bh.Dispose();
            // The held image must be set before the resize call, because that call reads it and
            // assigns the scaled copy to Image.
            this.heldImage = b;
            ResizableToolbar.ResizeImage(buttonheight, this);
            g.Dispose();
        }

        private Image heldImage;
        #region ImageHolder Members

        public Image HeldImage {
            get {
                return this.heldImage;
            }
            set {
                this.heldImage = value;
            }
        }
        #endregion
    }
}
