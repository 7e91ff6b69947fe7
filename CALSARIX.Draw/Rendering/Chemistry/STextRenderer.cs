/*
 * Renders a free-standing STEXT object as left-aligned canvas text, one CanvasText per line, plus
 * a hidden selectable rectangle on the Sgroup layer around all the lines. The colour comes from
 * the object's pen, falling back to the foreground preference, and a highlight colour from an
 * enclosing HighlightInfo overrides both. The position comes from the stored XYZ property. When
 * XYZ is missing, a position is derived from the atoms and written back; a string value is parsed
 * and replaced by a Point3d, so later passes reuse it.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{

    // FSTEXT: floating text, like abstract text
    // STEXT: complex SRU text

    [EditorBrowsable(EditorBrowsableState.Never)]
    class STextRenderer : ObjectRenderer
    {
        public STextRenderer(): base(ChemObject.OTYPE_STEXT)
        {
            
        }
        
        
        public override List<CanvasObject> GetCanvasObjects(Node textObj)
        {

            // some rendering should move to the default
            var color = ((ChemObject)textObj).PenColor;

            if (color == Color.Empty)
            {
                color = molRenderer.prefs.ForeColor;
            }

            // Every line uses the initial font size of the text control, and that size also sets
            // the line pitch below.
            var fqsize = prefs.TextControlInitialFont.Size;
            var spacing = AverageBondLength;
            var highlightInfo = (textObj.GetParent(HighlightInfo.OTYPE) as HighlightInfo);

            if (highlightInfo != null)
            {

                var hcolor = highlightInfo.HighlightColor;

                // The highlight colour falls back to the preference highlight colour; if both are
                // empty, the pen colour is kept.
                if (hcolor == Color.Empty)
                {
                    hcolor = prefs.HighlightColor;
                }

                if (hcolor != Color.Empty)
                {
                    color = hcolor;
                }
            }

            Point3d pt = new Point3d();
            CanvasText  ct = null;

            var text = textObj.GetStringProperty(Sgroup.DATATEXT);
            const string lineSeperator = "\n";
            var bbox = new BoundingBox();

            
            // absolute places, because stext has no sub-objects, offset with bondspacing
            if (textObj.GetProperty(ChemGraphicsObject.XYZ) == null)
            {
                // The scan starts from the default-constructed point and only ever lowers x and y
                // to the smallest atom coordinates found.
                var atoms = molRenderer.Molecule.GetChildrenOfType(Atom.OTYPE);


                if (atoms != null)
                {
                    for (int k = atoms.Count, i = 0; i < k; ++i)
                    {
                        var atom = (Atom)atoms[i];

                        if (pt.x > atom.Xyz.x)
                        {
                            pt.x = atom.Xyz.x;
                        }

                        if (pt.y > atom.Xyz.y)
                        {
                            pt.y = atom.Xyz.y;
                        }
                    }
                }
                else
                {
                    // Without atoms, the renderer's object origin is used instead.
                    pt.Set(molRenderer.XOriginObj, molRenderer.YOriginObj, 0);
                }
                
                

                // The point is shifted by -spacing in both x and y, then stored, so the text keeps
                // this place on later renders.
                pt.Translate(-spacing, -spacing);
                textObj.SetProperty(ChemGraphicsObject.XYZ, pt);
            }
            else
            {
                Point3d p = null;
                var prop = textObj.GetProperty(ChemGraphicsObject.XYZ);

                // A string XYZ is parsed once and stored back as a Point3d.
                if (prop is string)
                {
                    p = Point3d.FromString((string) prop);
                    textObj.SetProperty(ChemGraphicsObject.XYZ, p);
                }
                else
                {
                    p = (Point3d)prop;
                }
                

                // Copies x and y into a new point, so translating pt for each line does not move
                // the stored Point3d.
                pt = new Point3d(p.x, p.y);
            }

            var ctxts = new List<CanvasObject>();

            // Each line ends at a newline or at the end of the text; a trailing newline adds no
            // empty line.
            if (text.IndexOf(lineSeperator) >= 0)
            {
                // read multiple lines
                while (text.IndexOf(lineSeperator) >= 0)
                {
                    var line = text.Substring(0, text.IndexOf(lineSeperator));
                    text = text.Substring(text.IndexOf(lineSeperator) + 1);

                    ct = molRenderer.GetText(textObj, this, pt.x, pt.y, (float)fqsize, line, CanvasText.Left, color, null);

                    var cbbox = ct.BBox;
                    bbox.IncorporateBoundingBox(cbbox);
                    // Each following line is moved by -1.3 times the font size in y; for example,
                    // size 10 gives a pitch of 13.
                    pt.Translate(0, -fqsize * 1.3);
                    
                    ctxts.Add(ct);
                }

                if (text.Length > 0)
                {
                    ct = molRenderer.GetText(textObj, this, pt.x, pt.y, (float)fqsize, text, CanvasText.Left, color, null);

                    bbox.IncorporateBoundingBox(ct.BBox);
                    ctxts.Add(ct);
                }
            }
            else
            {
                // Text without a newline, including an empty string, still yields exactly one
                // CanvasText.
                ct = molRenderer.GetText(textObj, this, pt.x, pt.y, (float)fqsize, text, CanvasText.Left, color, null);

                var cbbox = ct.BBox;
                bbox.IncorporateBoundingBox(cbbox);
                ctxts.Add(ct);
            }

            // bbox, the union of all the line boxes, sizes the Sgroup rectangle.
            ctxts.AddRange(GenerateSgroupBoundingBox(textObj, bbox));

            return ctxts;

        }

        /// <summary>
        /// Builds the hidden but selectable rectangle, padded on each side by HighlightBorder times
        /// the average bond length, with mark style 1 on the Sgroup layer. Being virtual and
        /// protected internal, it can be overridden to change the frame.
        /// </summary>
        protected internal virtual List<CanvasObject> GenerateSgroupBoundingBox(Node textObj, BoundingBox logicBoundingBox)
        {
            var spare = prefs.HighlightBorder * AverageBondLength;

            CanvasRectangle background = new CanvasRectangle((logicBoundingBox.Right + spare), (logicBoundingBox.Top + spare), (logicBoundingBox.Left - spare), (logicBoundingBox.Bottom - spare), Color.Empty, molRenderer.ContrastingColor);
            background.SelectMarkStyle = 1;
            background.Selectable = true;
            background.Visible = false;
            background.CanvasLayer = MoleculeRenderer.SGROUP_LAYER;

            return new List<CanvasObject>(){background};
        }
    }
}
