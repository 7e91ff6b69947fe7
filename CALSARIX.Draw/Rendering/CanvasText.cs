using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;

#if UWP
using System.Graphics;
#else
using Point = System.Drawing.Point;
#endif

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Enable the <see cref="Canvas"/> class to paint string of text.
    /// </summary>
    /// <remarks>It is here for internal using only - do not change save if you really know 
    /// what you're doing</remarks>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class CanvasText : CanvasPolygon
    {
        #region private fields

        #region Text Handling
        static TextRenderer tszhlp = new TextRenderer();
        #endregion

        #endregion

        #region Text Justification
        // Constants to define the CALSARIX Draw Text Justification Modes
        public static int VerticalCenter = 2;
        public static int HorizontalCenter = 16;
        public static int Centre = VerticalCenter | HorizontalCenter;
        public static int Center = Centre;
        #endregion

        #region internal fields
        TextRenderer.TextMetrics _metric;

        private FontStyle fontStyle;
        private string text;
        internal double x;
        internal double y;
        internal Font font;
        internal float fontSize;
        private FontFamily fontFamily = FontFamily.GenericSansSerif;
        internal RectangleF measuredRect;
        internal int Justification;
        internal SizeF textSize = SizeF.Empty;

        public bool OpaqueBackground;
        #endregion

        #region ctors & public fields

        public TextRenderer.TextMetrics Metrics {
            get{return _metric;}
        }
        
        public const int Top = 0x1;
        public const int VerticalCentre = 0x2;
        public const int Bottom = 0x4;
        public const int Left = 0x8;
        public const int HorizontalCentre = 0x10;
        public const int Right = 0x20;
        public const int TopLeft = Top | Left;
        public const int TopRight = Top | Right;
        public const int BottomLeft = Bottom | Left;
        public const int BottomRight = Bottom | Right;

        public override string ToString ()
        {
            return base.ToString() + " " + text;
        }

        public double Height {
            get {
                if (_metric == null)
                    return 0;
                return _metric._glyph.Height;
            }
        }

        public double Width {
            get {
                if (_metric == null)
                    return 0;
                return _metric._glyph.Width;
            }
        }

        internal override void AppendCanvasObjectToString (StringBuilder sb)
        {
            base.AppendCanvasObjectToString (sb);
            sb.Append (" Text: " + text);
            sb.Append (" FontSize: " + fontSize);
            sb.Append (" FontStyle: " + fontStyle);
            sb.Append (" FontFamilyName: " + fontFamily.Name);
        }

        public CanvasText () { }

        public CanvasText (double x, double y, Canvas mtc, string text) 
            : this(x, y, 10f, mtc, text, FontFamily.GenericSansSerif, FontStyle.Regular, Color.Black) 
        { }
        public CanvasText (double x, double y, float fsize, Canvas mtc, string text) 
            : this(x, y, fsize, mtc, text, FontFamily.GenericSansSerif, FontStyle.Regular, Color.Black) 
        { }
        public CanvasText (double x, double y, float fsize, Canvas mtc, string text, Color outline) 
            : this(x, y, fsize, mtc, text, FontFamily.GenericSansSerif, FontStyle.Regular, outline) 
        { }        
        public CanvasText (double x, double y, float fsize, Canvas mtc, string text, FontFamily family, FontStyle style, Color outline) 
            : this(x, y, fsize, mtc, text, Centre, family, style, outline) 
        { }
        
        public CanvasText (double x, double y, float fsize, Canvas mtc, string s,  int justify, FontFamily family, FontStyle style, Color outline)
            : this ()
        {
            this.x = x;
            this.y = y;
            fontSize = fsize;
            TheCanvas = mtc;
            DrawWhenPanning = false;
            OutlineColor = outline;
            Justification = justify;
            fontFamily = family;
            fontStyle = style;
            text = s;

            Graphics g = null;
            if(TheCanvas != null && TheCanvas.ParentComponent != null && !TheCanvas.ParentComponent.IsDisposed){
                try{
                    g = TheCanvas.ParentComponent.CreateGraphics();
                    if(TheCanvas.MatrixHelper != null)g.Transform = TheCanvas.MatrixHelper.ObjectToControl;
                }catch(OutOfMemoryException){
                }
            }

            if(g == null && _fontMeasurer == null) {
                _fontMeasurer = new Control ();
                _fontMeasurerGraphics = _fontMeasurer.CreateGraphics ();
                using(CanvasMatrixHelper cmh = new CanvasMatrixHelper (_fontMeasurer)){
                    _fontMeasurerGraphics.Transform = cmh.ObjectToControl;
                };
            }
            
            if (g != null) {
                MeasureString (g);
                g.Dispose ();
            } else if(_fontMeasurerGraphics != null){
                MeasureString(_fontMeasurerGraphics);
            }

            textSize = SizeF.Empty;
        }
        #endregion

        private static Control _fontMeasurer = null;
        private static Graphics _fontMeasurerGraphics = null;

        #region internal methods

        protected void MeasureString (Graphics g)
        {
            _metric = tszhlp.getTextMetrics(g, text, TheCanvas.GetFont (g, fontFamily, fontStyle, fontSize), x, y);
            double dx = x - _metric._box.Center.x;
            double dy = y - _metric._box.Center.y;
            _metric.Translate (dx, dy);

            double H = _metric._box.Height / 2;
            double W = _metric._box.Width / 2;

            if ((Justification & Left) != 0)
                _metric.Translate (W, 0);

            if ((Justification & Right) != 0)
                _metric.Translate (-W, 0);

            if ((Justification & Top) != 0)
                _metric.Translate (0, H);

            if ((Justification & Bottom) != 0)
                _metric.Translate (0, -H);

            Points = new Utils.Point3d[4];
            Points [0] = new Utils.Point3d (_metric._box.Left, _metric._box.Bottom);
            Points [1] = new Utils.Point3d (_metric._box.Right, _metric._box.Bottom);
            Points [2] = new Utils.Point3d (_metric._box.Right, _metric._box.Top);
            Points [3] = new Utils.Point3d (_metric._box.Left, _metric._box.Top);
        }
        #endregion

        #region public overrides

        public override void PaintObject (Graphics g, System.Drawing.Color shadowColor)
        {
            if (Points == null || Points.Length < 4) {
                MeasureString (g);
            }

            if (OpaqueBackground) {
                Brush brush;
                Color color;
                if (FillColor != Color.Empty) {
                    color = FillColor;
                } else {
                    color = TheCanvas.Background;
                }
                if (color == Color.Black) {
                    brush = Brushes.Black;
                } else {
                    brush = new SolidBrush (color);
                }
                g.FillRectangle (brush,
                    (float)Points [0].x, (float)Points [0].y,
                    (float)(Points [2].x - Points [0].x), (float)(Points [2].y - Points [0].y));
                if (color != Color.Black) {
                    brush.Dispose ();
                }
            }
            Canvas mtc = TheCanvas;
            Color c = shadowColor != Color.Empty ? shadowColor : OutlineColor;
            if (Points != null && text != null && text.Length > 0 && _metric._valid) {
                tszhlp.drawText (g,
                    mtc.GetFont(g, fontFamily, fontStyle, fontSize),
                    text, c, _metric._box.Left, _metric._box.Bottom);
            }
            ChemText ct = GetRenderedOfType(typeof (ChemText)) as ChemText;
            if (ct != null) {
                ct.sizeX = Width;
                ct.sizeY = Height;
            }
        }

        public override void Translate (double dx, double dy)
        {
            base.Translate (dx, dy);
            x += dx;
            y += dy;
            _metric.Translate (dx, dy);
        }
        #endregion

        #region public methods
        public Utils.Point3d[] getTextRegion (double margin)
        {
            if (_metric != null) {
                return new Utils.Point3d[]{
                    new Utils.Point3d (_metric._glyph.Left - margin, _metric._glyph.Bottom - margin),
                    new Utils.Point3d (_metric._glyph.Right + margin, _metric._glyph.Bottom - margin),
                    new Utils.Point3d (_metric._glyph.Right + margin, _metric._glyph.Top + margin),
                    new Utils.Point3d (_metric._glyph.Left - margin, _metric._glyph.Top + margin)
                };
            }
            return new Utils.Point3d[]{};
        }
        #endregion
    }
}
