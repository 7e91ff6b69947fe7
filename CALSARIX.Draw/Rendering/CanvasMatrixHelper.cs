using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering
{
    /// <summary>
    /// Maps object units (decipoints, 720 per inch, y down) to the pixels of a control:
    /// control = (object - ControlOrigin) * ControlZoom / ControlScale.
    /// ControlScale is object units per pixel at 100% zoom; PageSize is the document in inches.
    /// </summary>
    public class CanvasMatrixHelper : IDisposable
    {
        float _scale, _zoom = 1f;
        PointF _origin = PointF.Empty;
        SizeF _pageSize = new SizeF(8.5f, 11f);

        public event EventHandler ScalingChanged;

        public CanvasMatrixHelper(Control control)
        {
            TheControl = control;
            float dpi = 96f;
            try { using (Graphics g = control.CreateGraphics()) dpi = g.DpiX; } catch (Exception) { }
            _scale = Canvas.OBJECTUNITSPERINCH / dpi;
        }

        public Control TheControl { get; set; }

        // ScalingChanged only on a real change: the editor's scroll container sets PageSize from its handler.
        public float ControlScale { get { return _scale; } set { if (_scale != value) { _scale = value; OnChanged(); } } }
        public float ControlZoom { get { return _zoom; } set { if (_zoom != value) { _zoom = value; OnChanged(); } } }
        public PointF ControlOrigin { get { return _origin; } set { if (_origin != value) { _origin = value; OnChanged(); } } }
        public SizeF PageSize { get { return _pageSize; } set { if (_pageSize != value) { _pageSize = value; OnChanged(); } } }

        /// <summary>Pixels per object unit.</summary>
        public float PixelsPerObjectUnit => _zoom / _scale;

        void OnChanged() { ScalingChanged?.Invoke(this, EventArgs.Empty); }

        public Matrix ObjectToControl
        {
            get
            {
                Matrix m = new Matrix();
                m.Scale(PixelsPerObjectUnit, PixelsPerObjectUnit);
                m.Translate(-_origin.X, -_origin.Y);
                return m;
            }
        }

        public Matrix ControlToObject
        {
            get { Matrix m = ObjectToControl; m.Invert(); return m; }
        }

        public PointF ObjectToControlCoordinate(float x, float y)
            => new PointF((x - _origin.X) * PixelsPerObjectUnit, (y - _origin.Y) * PixelsPerObjectUnit);
        public PointF ObjectToControlCoordinate(PointF p) => ObjectToControlCoordinate(p.X, p.Y);
        public PointF ControlToObjectCoordinate(float x, float y)
            => new PointF(x / PixelsPerObjectUnit + _origin.X, y / PixelsPerObjectUnit + _origin.Y);
        public PointF ControlToObjectCoordinate(PointF p) => ControlToObjectCoordinate(p.X, p.Y);

        public Rectangle ControlRectangle => TheControl != null ? TheControl.ClientRectangle : Rectangle.Empty;

        /// <summary>The part of object space the control shows.</summary>
        public RectangleF ObjectRectangle
        {
            get
            {
                Rectangle r = ControlRectangle;
                PointF a = ControlToObjectCoordinate(r.Left, r.Top), b = ControlToObjectCoordinate(r.Right, r.Bottom);
                return RectangleF.FromLTRB(a.X, a.Y, b.X, b.Y);
            }
        }

        /// <summary>The document page in object units, starting at the object origin.</summary>
        public RectangleF PageRectangle
            => new RectangleF(0f, 0f, _pageSize.Width * Canvas.OBJECTUNITSPERINCH, _pageSize.Height * Canvas.OBJECTUNITSPERINCH);

        public void Dispose() { TheControl = null; ScalingChanged = null; }
    }
}
