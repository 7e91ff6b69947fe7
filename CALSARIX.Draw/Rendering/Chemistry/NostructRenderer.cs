/*
 * Renders a "no structure" placeholder as text at the node's XYZ position, followed by a hidden,
 * selectable rectangle around that text. The position, label, font size and colour each come from
 * the node when set, and otherwise from the origin or from preferences. A "%regno%" token is
 * replaced with the owning fragment's or molecule's registry number. The text is split into one
 * CanvasText per line, and the boxes of all lines are merged. GenerateNoStructureBoundingBox then
 * appends the selection rectangle, grown by a border, as the last object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    class NostructRenderer : ObjectRenderer
    {
        public NostructRenderer()
            : base(NoStruct.OTYPE)
        {
        }

        /// <summary>
        /// Rendering needs both a NoStruct node and the NoStructureDisplay preference.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            if (!(node is NoStruct)) return false;
            if (!prefs.NoStructureDisplay) return false;
            return true;
        }

        public override List<CanvasObject> GetCanvasObjects(Node textObj)
        {
            //The rendered text text needs to be placed in the XYZ
            //position.  In case this is not the case, find the
            //place at which to render the text
            double averageBondLength = AverageBondLength;

            Point3d noxyz = new Point3d();
            string invalid_structure_string = "\n";

            // XYZ can be missing, a string, or a Point3d. A missing value is replaced by the
            // renderer origin and stored on the node. A string is parsed and stored back as a
            // Point3d, so later calls skip the parsing.
            if (textObj.GetProperty(ChemGraphicsObject.XYZ) == null)
            {
                //Need to calculate an origin
                noxyz.Set(molRenderer.XOriginObj, molRenderer.YOriginObj, 0);
                textObj.SetProperty(ChemGraphicsObject.XYZ, noxyz);
            }
            else
            {
                Point3d xyz;
                object prop = textObj.GetProperty(ChemGraphicsObject.XYZ);
                if (prop is string)
                {
                    xyz = Point3d.FromString((string)prop);
                    textObj.SetProperty(ChemGraphicsObject.XYZ, xyz);
                }
                else
                {
                    xyz = (Point3d)prop;
                }
                // Only the x and y of the stored position are copied into the drawing origin.
                noxyz = new Point3d(xyz.x, xyz.y);
            }

            //Use either the text item given, or go with preferences
            string noText = ((NoStruct)textObj).Label;
            // A null or empty label falls back to the NoStructureText preference.
            if (noText == null || noText.Length == 0)
            {
                noText = prefs.NoStructureText;
            }

            //If we need to plug in the regno, do it
            int regno;
            // The registry number comes from the nearest Fragment ancestor, or from the Molecule
            // ancestor when there is no fragment.
            Fragment fragConstraint = (Fragment)textObj.GetParent(Fragment.OTYPE);
            if (fragConstraint != null)
            {
                regno = fragConstraint.Regno;
            }
            else
            {
                regno = ((Molecule)textObj.GetParent(Molecule.OTYPE)).Regno;
            }

            // The seven characters after the first "%" are replaced by the number. For example,
            // "Reg %regno% n/a" with regno 42 becomes "Reg 42 n/a".
            if (noText.IndexOf("%regno%") >= 0)
            {
                string front = noText.Substring(0, noText.IndexOf("%"));
                string rear = noText.Substring(noText.IndexOf("%") + 7);
                noText = front + Convert.ToString(regno) + rear;
            }

            //Get rendering options
            FontFamily fontFamily = prefs.NoStructureTextFont;
            double fontSize = ((NoStruct)textObj).Size;
            // A Size of 0 falls back to the NoStructureTextSize preference. Any other size is
            // scaled by SkcWriter.POINTS_PER_OBJECT_UNIT.
            if (fontSize == 0)
            {
                fontSize = prefs.NoStructureTextSize;
            }
            else
            {
                fontSize *= CALSARIX.Draw.Chemistry.IO.SkcWriter.POINTS_PER_OBJECT_UNIT;
            }
            Color penColor = ((NoStruct)textObj).PenColor;
            if (penColor.IsEmpty)
            {
                penColor = prefs.NoStructureTextColor;
            }

            //Render it
            List<CanvasObject> objs = new List<CanvasObject>();
            BoundingBox noBbox = new BoundingBox();

            // Each line break ends one text object, and any text after the last break forms one
            // more; all are drawn from the same origin point.
            if (noText.IndexOf(invalid_structure_string) >= 0)
            {
                string cur_line = "";
                // For example, "A\r\nB" produces "A" inside the loop (its '\r' trimmed) and leaves
                // "B" for the check below. "A\n" produces only "A", with no empty trailing object.
                while (noText.IndexOf(invalid_structure_string) >= 0)
                {
                    // A carriage return just before each break is dropped from the line.
                    cur_line = noText.Substring(0, noText.IndexOf(invalid_structure_string)).TrimEnd('\r');
                    noText = noText.Substring(noText.IndexOf(invalid_structure_string) + 1);
                    CanvasText lineText = new CanvasText(noxyz.x, noxyz.y, (float)fontSize, molRenderer, cur_line, CanvasText.Left, fontFamily, FontStyle.Regular, penColor);

                    lineText.Selectable = false;

                    objs.Add(lineText);

                    //Accumulate the bounding box
                    BoundingBox bbox = lineText.BBox;
                    noBbox.IncorporateBoundingBox(bbox);
                }
                // Text after the last break is rendered only if it is non-empty.
                if (noText.Length > 0)
                {
                    CanvasText lastText = new CanvasText(noxyz.x, noxyz.y, (float)fontSize, molRenderer, noText, CanvasText.Left, fontFamily, FontStyle.Regular, penColor);
                    lastText.Selectable = false;
                    objs.Add(lastText);
                    noBbox.IncorporateBoundingBox(lastText.BBox);
                }
            }
            else
            {
                CanvasText labelText = new CanvasText(noxyz.x, noxyz.y, (float)fontSize, molRenderer, noText, CanvasText.Left, fontFamily, FontStyle.Regular, penColor);

                labelText.Selectable = false;
                objs.Add(labelText);


                //Accumulate the bounding box
                BoundingBox bbox = labelText.BBox;
                noBbox.IncorporateBoundingBox(bbox);
            }
            return GenerateNoStructureBoundingBox(objs, textObj, noBbox);
        }

        private List<CanvasObject> GenerateNoStructureBoundingBox(List<CanvasObject> v, Node textObj, BoundingBox logicBoundingBox)
        {
            // The rectangle grows each side by HighlightBorder times the average bond length. It
            // is hidden but selectable, with square selection marks and the NOSTRUCT_LAYER layer.
            double prefBorder = (prefs.HighlightBorder) * AverageBondLength;
            CanvasRectangle canvasRectangle = new CanvasRectangle(logicBoundingBox.Right + prefBorder, logicBoundingBox.Top + prefBorder, logicBoundingBox.Left - prefBorder, logicBoundingBox.Bottom - prefBorder, Color.Empty, molRenderer.ContrastingColor);
            canvasRectangle.SelectMarkStyle = SELECTSTYLE.SELECT_SQUARE;
            canvasRectangle.Selectable = true;
            canvasRectangle.Visible = false;
            canvasRectangle.CanvasLayer = MoleculeRenderer.NOSTRUCT_LAYER;
            // The rectangle is appended after the text objects, so it is always the last item in
            // the returned list.
            v.Add(canvasRectangle);
            return v;
        }
    }
}
