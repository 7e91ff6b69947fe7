/*
 * Turns a smooth-spline node into a single selectable canvas spline, filling in a default color
 * and width when the node leaves them unset, then runs the base line renderer's arrow-head step on
 * it.
 */
using System.Collections.Generic;
using System.Drawing;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Rendering.GraphicsRendering
{
    internal class GraphicsSmoothSplineRenderer : GenericGraphicsLineRenderer
    {
        public GraphicsSmoothSplineRenderer()
            : base(GraphicsSmoothSpline.OTYPE)
        { }

        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            List<CanvasObject> res = new List<CanvasObject>();
            GraphicsSmoothSpline gso = (GraphicsSmoothSpline)node;

            Color penColor = gso.PenColor;
            // An empty node color falls back to the renderer preferences' foreground color.
            if (penColor == Color.Empty)
                penColor = molRenderer.prefs.ForeColor;

            int penwidth = gso.PenWidth;
            // The cast applies before the multiply, so a LineThickness of 1.5 gives 10, not 15.
            if (penwidth < 1)
                penwidth = (int)prefs.LineThickness * 10;

            CanvasSpline spline = new CanvasSpline(gso.PolyPoints, penColor, false);
            spline.Selectable = true;
            spline.LineWidth = penwidth;
            spline.CanvasLayer = gso.ZLayer;

            base.PrepareArrowHeads(gso, spline);

            res.Add(spline);

            return res;
        }
    }
}
