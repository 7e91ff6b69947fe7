/*
 * Draws the word "Chiral" as a label beside a structure in the classic stereo label mode. If the
 * Chiral node has no stored position, GetCanvasObjects takes the largest x and the largest y
 * separately over the visible atoms and contracted superatom groups. It uses the node's fragment,
 * or its molecule when there is no fragment, and stores that corner on the node so later renders
 * reuse it. The text is placed at that corner shifted by a preference-scaled distance in x and one
 * average bond length in y. With an associated UI, a hidden selectable rectangle around the text
 * is added for selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable( EditorBrowsableState.Never )]
    internal class ChiralRenderer : ObjectRenderer
    {
        public ChiralRenderer () : base(CALSARIX.Draw.Chemistry.Chiral.OTYPE)
        {
        }


        /// <summary>
        /// Tells whether this renderer should render the supplied object.
        /// Should be overridden by subclasses to add additional behavior.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            return ( node is Chiral && prefs.ClassicStereoLabelsDisplayMode);
        }

       
        public override List<CanvasObject> GetCanvasObjects(Node node)
        {
            Chiral chiral = (Chiral) node;
            // The horizontal shift is a preference fraction of the average bond length, so 0.5
            // with a bond length of 1.5 gives 0.75.
            double horOffset = this.AverageBondLength * prefs.ChiralLabelHorizontalOffset;
            Point3d offset = null;
            
            // get the color of the font
            Fragment frag = (Fragment)chiral.GetParent(Fragment.OTYPE);

            Color color = molRenderer.prefs.ForeColor;
            // The COLOR property overrides the foreground color; an empty string, or one that
            // converts to Color.Empty, keeps the foreground.
            string colorString = chiral.GetStringProperty(ChemGraphicsObject.COLOR);
            Color chiralColor = Utils.DrawUtil.StringToColor(colorString);
            if (chiralColor == Color.Empty || colorString == string.Empty)
                chiralColor = color;

            // get the font style, size, and family
            int fontSize = (int)(this.prefs.ChiralLabelSize * 10);
            FontFamily fontFamily  = this.prefs.ChemLabelFont.FontFamily;
            chiral.GetFontFamilyAndSize(ref fontFamily, ref fontSize);
            FontStyle fontStyle = chiral.GetFontStyle(this.prefs.ChemLabelFont.Style);
            float resizedText = (float)(fontSize / 10.0);
            if (frag != null)
                resizedText = frag.ScaleFontToBondLength(resizedText, prefs.StandardBondLength);

            Point3d voffset= new Point3d();

            if (chiral.Xyz == null)
            {
                ArrayList ats = null;
                ArrayList sps = null;
                if (frag == null)
                {
                    Molecule mol = (Molecule) chiral.GetParent(Molecule.OTYPE);
                    if (mol != null)
                    {
                        ats = mol.GetChildrenOfType(Atom.OTYPE);
                        sps = mol.GetChildrenOfType(Sgroup.OTYPE);
                    }
                }
                else
                {
                    ats = frag.GetChildrenOfType(Atom.OTYPE);
                    sps = frag.GetChildrenOfType(Sgroup.OTYPE);
                }

                if (ats != null)
                {
                    int l = ats.Count;
                    for (int i = 0; i < l; i++)
                    {
                        Atom atom = (Atom) ats[i];
                        // An atom counts as hidden when any of its Sgroups is an unexpanded SUP
                        // group. Hidden atoms are left out here, and the group's own coordinate is
                        // used instead in the loop below.
                        ArrayList sgs = atom.GetParentsOfType(Sgroup.OTYPE);
                        bool isValidSuper = false;
                        if (sgs != null)
                        {
                            foreach (Sgroup sg in sgs)
                            {
                                if ("SUP".Equals(sg.Type) && !sg.ExpandedFlag)
                                {
                                    isValidSuper = true;
                                }
                            }
                        }
                        Point3d where = atom.Xyz;
                        // The x and y maxima are tracked separately, so the result is the maximum
                        // corner rather than an atom position; atoms at (1, 5) and (4, 2) give (4,
                        // 5).
                        if (!isValidSuper)
                        {
                            if (offset == null)
                            {
                                offset = new Point3d(where);
                            }
                            if (offset.x < where.x)
                            {
                                offset.x = where.x;
                            }
                            if (offset.y < where.y)
                            {
                                offset.y = where.y;
                            }
                        }
                    }
                    // Superatom groups are considered only when the atom list exists, because this
                    // loop sits inside the atom check.
                    if (sps != null)
                    {
                        foreach (Sgroup sg in sps)
                        {
                            if ("SUP".Equals(sg.Type) && !sg.ExpandedFlag)
                            {
                                Point3d where = sg.Coordinate;
                                if (offset == null)
                                {
                                    offset = new Point3d(where);
                                }
                                if (offset.x < where.x)
                                {
                                    offset.x = where.x;
                                }
                                if (offset.y < where.y)
                                {
                                    offset.y = where.y;
                                }
                            }
                        }
                    }
                }

                // The computed corner is saved on the node, so this search runs only while Xyz is
                // null.
                if (offset != null)
                {
                    chiral.Xyz = offset;
                    voffset.x = offset.x;
                    voffset.y = offset.y;
                }
            }
            else
            {
                offset = chiral.Xyz;
                if (offset != null)
                {
                    voffset.x = offset.x;
                    voffset.y = offset.y;
                }
            }
            // The final point is the corner shifted by horOffset in x and by one average bond
            // length in y.
            voffset.Translate(horOffset, this.AverageBondLength);
            // Left, vertically centered alignment makes the text start at that point.
            CanvasText canvasChiralText = new CanvasText(voffset.x, voffset.y, (float)resizedText, this.molRenderer, "Chiral", CanvasText.VerticalCenter | CanvasText.Left, fontFamily, fontStyle, chiralColor);
            canvasChiralText.CanvasLayer = MoleculeRenderer.CHIRAL_LAYER;
            canvasChiralText.Selectable = false;
            List<CanvasObject> retValue = new List<CanvasObject>();
            retValue.Add(canvasChiralText);
                                                
            if (AssociatedUI && retValue != null)
            {
                // boxMin and offset, reused here as the maximum corner, start at plus and minus
                // infinity so the first point sets both. The check boxMin.x < offset.x holds only
                // once the points span some width.
                Point3d boxMin = new Point3d(double.PositiveInfinity);
                offset = new Point3d(double.NegativeInfinity);
                if (retValue.Count > 0)
                {
                    foreach (CanvasObject canvasObject in retValue)
                    {
                        if (canvasObject.Points != null)
                        {
                            for (int i = 0; i < canvasObject.Points.Length; i++)
                            {
                                Point3d point = canvasObject.Points[i];
                                boxMin.Min(point);
                                offset.Max(point);
                            }
                        }
                    }
                }
                
                if (boxMin.x < offset.x)
                {
                    //We will provide a default border for chiral labels even though there is no data of border size in chiral label
                    double defaultBorder = prefs.RgroupDefnBorder;
                    // The rectangle is hidden but selectable and shares the chiral layer with the
                    // text.
                    CanvasRectangle rectangle = new CanvasRectangle(boxMin.x - defaultBorder, boxMin.y - defaultBorder, offset.x + defaultBorder, offset.y + defaultBorder, Color.Empty, molRenderer.ContrastingColor);
                    rectangle.SelectMarkStyle = 1;
                    rectangle.Visible = false;
                    rectangle.Selectable = true;                                        
                    rectangle.CanvasLayer = MoleculeRenderer.CHIRAL_LAYER;
                    retValue.Add(rectangle);
                }
            }
            return retValue;
        }
    }
}
