/*
 * Builds the outline for a fragment group: one hidden, selectable eight-point polygon that
 * encloses everything the group's child nodes render to. GetCanvasObjects creates the polygon with
 * placeholder points, and UpdateBoundingRectangle then moves those points. To size the outline,
 * each child is first validated through molRenderer, then its canvas objects are fetched and
 * merged into one box. That box is grown by a border scaled to bond length.
 */
using System.Collections.Generic;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    class FragmentGroupRenderer : ObjectRenderer
    {
        public FragmentGroupRenderer()
            : base(FragmentGroup.OTYPE)
        {
        }


        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            FragmentGroup fg = (FragmentGroup)node;
            CanvasPolygon bboxroundcorner = new CanvasFGBox();
            bboxroundcorner.Visible = false;
            bboxroundcorner.Selectable = true;
            // Eight placeholder points must exist first, because UpdateBoundingRectangle writes
            // Points[0] through Points[7] by index and adds no points itself.
            for (int i = 0; i < 8; i++)
            {
                bboxroundcorner.AddPoint(new Point3d());
            }
            // A layer of -10000 keeps this box apart from the layers numbered 0 and up that
            // FragmentRenderer gives fragment boxes.
            bboxroundcorner.CanvasLayer = -10000;
            UpdateBoundingRectangle(fg, bboxroundcorner);

            return new List<CanvasObject> { bboxroundcorner };
        }

        #region private methods

        //Updates the bounding rectangle to encompass all the rendered shapes for
        //the fragment
        private void UpdateBoundingRectangle(FragmentGroup fg, CanvasPolygon boundingRectangle)
        {
            BoundingBox bbox = new BoundingBox();

            // out of bond length includes molecules with different bond length than that of the frag
            foreach (Node child in fg)
            {
                // Each child is validated before its rendered shapes are read. A child that yields
                // no canvas objects adds nothing to the box.
                molRenderer.ValidateFoundationObject(child);
                List<CanvasObject> canvasObjs = GetCanvasObjectsForNode(child);
                if (canvasObjs == null) continue;
                foreach (CanvasObject canvasObj in canvasObjs)
                {
                    bbox.IncorporateBoundingBox(canvasObj.BBox);
                }
            }
            // The border is FragmentBorder times the average bond length, or times
            // StandardBondLength when the average is NaN. For example, 0.5 × 2.0 grows each side
            // by 1.0.
            double bwidth = (prefs.FragmentBorder) * (double.IsNaN(AverageBondLength) ? molRenderer.Preferences.StandardBondLength : AverageBondLength);
            bbox.Grow(bwidth);
            // The points run from the bottom-left corner along the bottom, up the right side, back
            // along the top and down the left. Corners fall at even indexes and edge midpoints at
            // odd ones.
            boundingRectangle.Points[0].Set(bbox.Left, bbox.Bottom, 0);
            boundingRectangle.Points[1].Set((bbox.Right + bbox.Left) / 2, bbox.Bottom, 0);
            boundingRectangle.Points[2].Set(bbox.Right, bbox.Bottom, 0);
            boundingRectangle.Points[3].Set(bbox.Right, (bbox.Top + bbox.Bottom) / 2, 0);
            boundingRectangle.Points[4].Set(bbox.Right, bbox.Top, 0);
            boundingRectangle.Points[5].Set((bbox.Right + bbox.Left) / 2, bbox.Top, 0);
            boundingRectangle.Points[6].Set(bbox.Left, bbox.Top, 0);
            boundingRectangle.Points[7].Set(bbox.Left, (bbox.Top + bbox.Bottom) / 2, 0);
            boundingRectangle.UpdateBoundingBox();
        }
        #endregion
    }
}
