/*
 * Implements a concrete polygon shape and a variant that moves up one canvas layer while
 * highlighted. CanvasPolygon sets fill and outline colors and can build its Points from a flat
 * coordinate list. Clone copies the style settings and a new Points array. CanvasFGBox changes
 * CanvasLayer whenever its highlight state actually changes.
 */
using System.ComponentModel;
using System.Drawing; // need Graphics class
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CanvasPolygon : CanvasObject
    {
        public CanvasPolygon()
            : this(Color.White, Color.Black)
        { }

        public CanvasPolygon(Color fill, Color outline)
        {
            FillColor = fill;
            OutlineColor = outline;
        }
        public CanvasPolygon(double[] pts, Color fill, Color outline)
            : this(fill, outline)
        {
            // Reads coordinates in pairs x0, y0, x1, y1. An odd trailing value is dropped by the
            // integer division. Example: {0,0, 10,0, 10,10} gives three points.
            Points = new Point3d[pts.Length / 2];
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i] = new Point3d(pts[2 * i], pts[2 * i + 1]);
            }
        }

        /// <summary>
        /// Copies the style fields and a new Points array. Outline, Visible, Selected, TheCanvas
        /// and the rendered-object links are not carried over. Highlighted is assigned directly,
        /// bypassing the Selectable check.
        /// </summary>
        public override object Clone()
        {
            return new CanvasPolygon()
            {
                smooth = this.smooth,
                CanvasLayer = this.CanvasLayer,
                DrawWhenPanning = this.DrawWhenPanning,
                FillBrushType = this.FillBrushType,
                FillColor = this.FillColor,
                FillStyle = this.FillStyle,
                Highlighted = this.Highlighted,
                LineStyle = this.LineStyle,
                LineWidth = this.LineWidth,
                OutlineColor = this.OutlineColor,
                Points = this.Points.Clone() as Point3d[],
                Selectable = this.Selectable
            };
        }
    }

    public class CanvasFGBox : CanvasPolygon
    {
        public CanvasFGBox() : base() { }

        public override bool Highlight
        {
            get { return base.Highlight; }
            set
            {
                // Only an actual change moves the layer. Turning the highlight on at layer 3 gives
                // layer 4, and turning it off returns to 3; setting the same value again does
                // nothing.
                if (base.Highlight != value)
                {
                    if (value) CanvasLayer++;
                    else CanvasLayer--;
                }
                base.Highlight = value;
            }
        }
    }
}
