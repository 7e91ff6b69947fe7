/*
 * Places the R-group definitions of an R-group fragment info as rows below its core structures,
 * once per request, by translating model objects; it returns no drawables. A first pass finds the
 * tallest fragment for each R-group number and the highest number in use. A second pass walks the
 * numbers upward, moving each R label, its logic item and its fragments onto a cursor. That cursor
 * starts at the core's left edge and steps to a new row for each R-group. Clearing the LAYOUT
 * property ends the work, since ShouldRender requires the flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class RgroupLayoutRenderer : ObjectRenderer
    {
        public RgroupLayoutRenderer() : base(RgroupFragmentInfo.OTYPE)
        {
        }

        public override bool ShouldRender(Node node)
        {
            // True only while the Layout flag is set.
            return (node is RgroupFragmentInfo && (node as RgroupFragmentInfo).Layout);
        }

        public override List<CanvasObject> GetCanvasObjects(Node rgroupFragInfo)
        {
            var result = new List<CanvasObject>();
            // Union of the core fragment boxes; it stays null when there are no core fragments or
            // none of them has a box.
            BoundingBox coreBox = null;
            BoundingBox rgroupBox;
            var coreFrags = RGroupSupport.GetCore(rgroupFragInfo);
            if (coreFrags != null)
            {
                foreach (Fragment coreFrag in coreFrags)
                {
                    var fragBox = molRenderer.CalcFragmentCanvasBoundingBox(coreFrag);
                    if (fragBox != null)
                    {
                        if (coreBox == null)
                            coreBox = new BoundingBox();
                        coreBox.IncorporateBoundingBox(fragBox);
                    }
                }
            }
            //no core frags, so calc a position for the Rgroup layout based on display center
            if (coreBox == null)
            {
                // With no core, a zero-size box at the display centre anchors the rows.
                var xy = molRenderer.CenterOfDisplay;
                coreBox = new BoundingBox(xy.x, xy.x, xy.y, xy.y);
            }

            // figure out the height of the tallest Rgroup fragment for each R1, R2 etc
            var rGroupFragHeights = new double[1000];
            var maxRgroupNumber = 0;
            // Numbers 1 to 999 are scanned, and index 0 of the heights array is unused.
            // maxRgroupNumber becomes the highest number that has an R-group, even one without
            // fragments, and it bounds the second pass.
            for (var rgroupNum = 1; rgroupNum <= 999; rgroupNum++)
            {
                rGroupFragHeights[rgroupNum] = 0;
                var rgroup = RGroupSupport.GetRgroupNum(rgroupFragInfo, rgroupNum);
                var rFrags = RGroupSupport.GetFragmentVectorFromRGroupNum(rgroupFragInfo, rgroupNum);
                if (rgroup != null)
                {
                    if (rgroupNum > maxRgroupNumber)
                        maxRgroupNumber = rgroupNum;
                    if (rFrags != null)
                    {
                        if (rgroupNum > maxRgroupNumber)
                            maxRgroupNumber = rgroupNum;
                        for (var j = 0; j < rFrags.Count; j++)
                        {
                            var rFragObj = (Node)rFrags[j];
                            rgroupBox = molRenderer.CalcFragmentCanvasBoundingBox(rFragObj);
                            if (rgroupBox.Height > rGroupFragHeights[rgroupNum])
                                rGroupFragHeights[rgroupNum] = rgroupBox.Height;
                        }
                    }
                }
            }

            //work out offsets based on AverageBondLength etc.
            var startPt = new Point3d(coreBox.Left, Math.Max(coreBox.Bottom, coreBox.Top));
            // Horizontal and vertical steps scale with the average bond length.
            var rgroupHorizontalOffset = AverageBondLength * prefs.RGMemberHorizontalOffset;
            var rgroupVerticalOffset = AverageBondLength * prefs.RGMemberVerticalOffset;
            var hitText = AverageBondLength;
            var rgroupLogicFontSize = prefs.RgLogicLabelSize;

            //layout each Rgroup with its fragments
            for (var rgroupNum = 1; rgroupNum <= maxRgroupNumber; rgroupNum++)
            {
                var rgroup = RGroupSupport.GetRgroupNum(rgroupFragInfo, rgroupNum);
                if (rgroup == null) continue;
                var rFrags = rgroup.GetChildrenOfType(Fragment.OTYPE);
                // Each row is centred on half its tallest fragment height: the cursor moves half
                // the height plus one vertical step before placing and the other half afterwards.
                // Example: height 400 and step 100 move y by 300 before and 200 after, 500 per
                // row. A row with no fragment height uses 2.5 steps for the first half.
                var rGroupFragOffsetY = rGroupFragHeights[rgroupNum] / 2;
                startPt.y += (rGroupFragOffsetY == 0) ? (rgroupVerticalOffset * 2.5) : rGroupFragOffsetY;
                startPt.y += rgroupVerticalOffset;

                // the x will get fixed inside while looping thru objects below
                var rGroupNumberStartXY = (Point3d)(rgroup.GetProperty(ChemGraphicsObject.XYZ));
                // The label moves by the difference between the cursor and its stored position,
                // and the logic item gets the same delta.
                var xDelta = startPt.x - rGroupNumberStartXY.x;
                var yDelta = startPt.y - rGroupNumberStartXY.y;
                rgroup.Translate(xDelta, yDelta);
                double labelWidth = 0;
                // The label is revalidated and its drawables regenerated. Each drawable is then
                // shifted so its left edge and vertical middle sit on the cursor.
                molRenderer.ValidateFoundationObject(rgroup);
                var drawnObjects = GetCanvasObjectsForNode(rgroup);
                if (drawnObjects != null)
                {
                    for (int j = 0; j < drawnObjects.Count; j++)
                    {
                        var drawnObject = drawnObjects[j];
                        var objBox = drawnObject.BBox;
                        if (objBox != null)
                        {
                            if (objBox.Right - objBox.Left > labelWidth)
                                labelWidth = objBox.Right - objBox.Left;
                            var offsetBetweenRandObject = new Point3d(startPt);
                            var objectOffsetY = new Point3d(objBox.Left, ((objBox.Top + objBox.Bottom) / 2));
                            offsetBetweenRandObject.Subtract(objectOffsetY);
                            drawnObject.Translate(offsetBetweenRandObject.x, offsetBetweenRandObject.y);
                        }

                    }
                }
                else
                {
                    labelWidth = molRenderer.objectx(2200f);
                }


                //translate the logic items
                var logicItem = (RgroupLogicItem)rgroup.GetChild(RgroupLogicItem.OTYPE);
                if (logicItem != null)
                    logicItem.Translate(xDelta, yDelta);

                //layout the Rgroup fragments
                if (rFrags != null)
                {
                    // Fragments start two horizontal steps right of the core edge and run left to
                    // right with one step after each. x then returns to the core's left for the
                    // next row.
                    startPt.x += rgroupHorizontalOffset * 2;
                    for (var j = 0; j < rFrags.Count; j++)
                    {
                        var frag = (Fragment)rFrags[j];
                        var fragMaxWidth = molRenderer.TranslateFragmentCanvasBoundingBox(startPt, frag); // adds the left bearing
                        startPt.x += fragMaxWidth;
                        startPt.x += rgroupHorizontalOffset;
                    }
                    startPt.x = coreBox.Left;
                }

                //needed in case the bounding box was offset too high, since we align TOP.
                startPt.y += rGroupFragOffsetY;
            }
            // Clearing the flag keeps ShouldRender from running this layout again.
            rgroupFragInfo.SetBooleanProperty(RgroupFragmentInfo.LAYOUT, false);

            return result; //no canvas objects to return, since already done in molRenderer, not ObjectRenderer
        }
    }
}
