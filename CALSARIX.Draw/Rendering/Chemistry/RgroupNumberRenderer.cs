/*
 * Draws the "Rn = " label of one R-group at its stored position, in a highlight colour when it
 * sits under a highlight. With a UI attached, it also adds an invisible, selectable rectangle
 * around the label. The parent R-group fragment info is validated before anything is drawn.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class RgroupNumberRenderer : ObjectRenderer
    {
        public RgroupNumberRenderer() : base(Rgroup.OTYPE)
        {
        }

        public override List<CanvasObject> GetCanvasObjects(Node rgroup)
        {
            var result = new List<CanvasObject>();
            var rgroupObj = (Rgroup)rgroup;
            var rgroupFragInfo = rgroupObj.GetParent(RgroupFragmentInfo.OTYPE) as RgroupFragmentInfo;
            if (rgroupFragInfo != null)
                molRenderer.ValidateFoundationObject(rgroupFragInfo);

            // The colour is the highlight's own colour, then the preferences' highlight colour,
            // then the foreground. If both are empty, the foreground stays.
            var fgColor = molRenderer.prefs.ForeColor;
            HighlightInfo highlight = rgroup.GetParent(HighlightInfo.OTYPE) as HighlightInfo;

            if (highlight != null)
            {
                Color highlightColor = highlight.HighlightColor;
                if (highlightColor == Color.Empty)
                    highlightColor = prefs.HighlightColor;
                if (highlightColor != Color.Empty)
                    fgColor = highlightColor;
            }


            if (rgroupObj != null)
            {
                var x = (Point3d)rgroupObj.GetProperty(ChemGraphicsObject.XYZ);
                var rgroupNumber = rgroupObj.Number;
                // The label size is the logic-label preference scaled by POINTS_PER_ANGSTROM.
                var rgroupLogicFontSize =
                    prefs.RgLogicLabelSize * SkcWriter.POINTS_PER_ANGSTROM;
                var rgroupText = "R" + rgroupNumber + " = ";
                var drawText = molRenderer.GetText(rgroupObj, this, x.x, x.y, (float)rgroupLogicFontSize,
                                   rgroupText, CanvasText.VerticalCenter | CanvasText.Left, fgColor);
                drawText.CanvasLayer = MoleculeRenderer.RGROUPNUMBER_LAYER;
                // The text itself cannot be selected; selection goes through the rectangle added
                // below.
                drawText.Selectable = false;
                result.Add(drawText);
                var objBox = drawText.BBox;

                //for selecting purposes(if we only want to select on greek letters,make a different rectangle
                if (AssociatedUI)
                {
                    // The bounds start at positive and negative infinity so the first point sets
                    // both corners; Min and Max then widen them over every point of the text.
                    var ul = new Point3d(double.PositiveInfinity);
                    var lr = new Point3d(double.NegativeInfinity);
                    if (result.Count > 0)
                    {
                        var markObj = result[0];
                        for (var j = 0; j < markObj.Points.Length; j++)
                        {
                            var point = markObj.Points[j];
                            ul.Min(point);
                            lr.Max(point);

                        }
                    }
                    // The border margin scales with the average bond length; for example, points
                    // spanning x 100 to 300 with a margin of 20 give a rectangle from 80 to 320.
                    var dbl = AverageBondLength * prefs.RgroupDefnBorder;

                    CanvasRectangle rgroupNumRect = new CanvasRectangle(
                        ul.x - dbl, ul.y - dbl,
                        lr.x + dbl, lr.y + dbl,
                        System.Drawing.Color.Empty, molRenderer.ContrastingColor);
                    // Hidden but selectable, on the same layer as the label.
                    rgroupNumRect.SelectMarkStyle = 1;
                    rgroupNumRect.Visible = false;
                    rgroupNumRect.Selectable = true;
                    rgroupNumRect.CanvasLayer = MoleculeRenderer.RGROUPNUMBER_LAYER;
                    result.Add(rgroupNumRect);
                }



            }
            return result;
        }
    }
}
