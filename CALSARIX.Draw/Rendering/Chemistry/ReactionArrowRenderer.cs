/*
 * Renders a reaction arrow as a two-point line from its start to its end coordinate. The line is
 * followed by arrowhead shapes and, for arrows other than equilibrium types, failed-arrow marks.
 * The arrow's direction and style are turned into an integer indicator, a fill flag and a head
 * offset, and these are passed to CanvasLine.GetArrowHeads. Head sizes and the shaft spacing are
 * divided by the renderer's ActualSizeScale. The returned list holds the line first, then the
 * heads, then any fail marks.
 */
using System.Collections.Generic;
using System.Drawing;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    class ReactionArrowRenderer : ObjectRenderer
    {
        public ReactionArrowRenderer()
            : base(ReactionArrow.OTYPE)
        {
        }


        public override List<CanvasObject> GetCanvasObjects(Node arrowObject)
        {
            ReactionArrow arrow = (ReactionArrow)arrowObject;
            double canvasObjectScale = molRenderer.ActualSizeScale;

            Color penColor = arrow.PenColor;
            // An empty pen colour falls back to the ForeColor preference.
            if (penColor == Color.Empty)
                penColor = molRenderer.prefs.ForeColor;
            CanvasLine line = new CanvasLine(penColor);
            line.TheCanvas = molRenderer;
            line.LineStyle = arrow.PenStyle;
            // Widths below 1 are taken from ArrowShaftThickness × 10, truncated to an int. For
            // example, 0.25 gives 2.
            if (arrow.PenWidth < 1)
            {
                line.LineWidth = (int)(prefs.ArrowShaftThickness * 10);
            }
            else
            {
                line.LineWidth = arrow.PenWidth;
            }
            line.AddPoint(arrow.StartCoordinate);
            line.AddPoint(arrow.EndCoordinate);

            //Arrow head orientation
            int lineIndicator = 0;
            bool isProcessArrow = false;
            // A direction not listed leaves the indicator at 0. Equilibrium and HalfEquilibrium
            // also mark the arrow as a process arrow, which skips fail marks later.
            switch (arrow.ArrowDir)
            {
                case ArrowDirType.AtFirst:
                    lineIndicator = 1;
                    break;
                case ArrowDirType.AtSecond:
                    lineIndicator = 2;
                    break;
                case ArrowDirType.AtBoth:
                    lineIndicator = 3;
                    break;
                case ArrowDirType.Equilibrium:
                    lineIndicator = 4;
                    isProcessArrow = true;
                    break;
                case ArrowDirType.HalfEquilibrium:
                    lineIndicator = 68;
                    isProcessArrow = true;
                    break;
            }

            //Include the arrow head in the rendering for
            //all style
            double cwidth = arrow.ArrowSize.WidthValue / canvasObjectScale;
            double cheight = arrow.ArrowSize.LengthValue / canvasObjectScale;

            double cmoffset = (arrow.ArrowShaftSpace.val) / canvasObjectScale;
            // The default offset is 0.3 of the head length; a 10-unit head gives 3. Bow styles and
            // any unlisted style keep this default.
            double cflip_offset = cheight * 0.3;


            bool isFilled = false;
            // Triangle, FilledBlock and Block styles set the offset to 0. Angle styles set it to
            // the full head length, and OpenBlock sets it to half. Every "Half" style ORs 8 into
            // the indicator, the block styles OR 16, and OpenBlock also ORs 32.
            switch (arrow.ArrowStyle)
            {
                case ArrowStyleType.FilledBow:
                    isFilled = true;
                    break;
                case ArrowStyleType.FilledHalfBow:
                    isFilled = true;
                    lineIndicator |= 8;
                    break;
                case ArrowStyleType.FilledHalfTriangle:
                    cflip_offset = 0;
                    isFilled = true;
                    lineIndicator |= 8;
                    break;
                case ArrowStyleType.FilledTriangle:
                    cflip_offset = 0;
                    isFilled = true;
                    break;
                case ArrowStyleType.OpenAngle:
                    cflip_offset = cheight;
                    break;
                case ArrowStyleType.OpenHalfAngle:
                    cflip_offset = cheight;
                    lineIndicator |= 8;
                    break;
                case ArrowStyleType.OpenTriangle:
                    cflip_offset = 0;
                    break;
                case ArrowStyleType.OpenHalfBow:
                    lineIndicator |= 8;
                    break;
                case ArrowStyleType.OpenHalfTriangle:
                    cflip_offset = 0;
                    lineIndicator |= 8;
                    break;
                case ArrowStyleType.FilledBlock:
                    cflip_offset = 0;
                    isFilled = true;
                    lineIndicator |= 16;
                    break;
                case ArrowStyleType.Block:
                    cflip_offset = 0;
                    lineIndicator |= 16;
                    break;
                case ArrowStyleType.OpenBlock:
                    cflip_offset = cheight / 2;
                    lineIndicator |= 16;
                    lineIndicator |= 32;
                    break;
            }

            // failOrient stays -1 for process arrows and for any FailedArrow value not listed.
            double failOrient = -1;
            if (!isProcessArrow)
            {
                switch (arrow.FailedArrow)
                {
                    case FailedArrowType.None:
                        failOrient = 0.0f;
                        break;
                    case FailedArrowType.Cross:
                        failOrient = 1.0f;
                        break;
                }
            }

            line.CanvasLayer = MoleculeRenderer.REACTION_LAYER;
            SetFillStyle(line, arrow);

            // This runs after SetFillStyle, so filled styles other than FilledBlock replace
            // whatever fill it set with the outline colour.
            if (isFilled && arrow.ArrowStyle != ArrowStyleType.FilledBlock)
            {
                line.FillColor = line.OutlineColor;
            }

            // objs return
            List<CanvasObject> objs = new List<CanvasObject>();
            // The line is added first, ahead of the heads and marks.
            objs.Add(line);

            //Add the line orientation to the shape
            objs.AddRange(line.GetArrowHeads(lineIndicator, isFilled, cwidth, cheight, cflip_offset, cmoffset));

            //Check to see if this is a failed arrow
            if (!isProcessArrow)
            {
                List<CanvasObject> failmarks = line.GetFailedArrows(failOrient);

                //Blend them into the canvas object list
                if (failmarks != null && failmarks.Count > 0)
                {
                    objs.AddRange(failmarks);
                }
            }

            return objs;
        }
    }
}
