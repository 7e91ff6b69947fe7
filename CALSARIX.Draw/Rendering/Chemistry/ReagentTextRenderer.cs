/*
 * Renders a free reagent text node as rich text with a hidden selection rectangle.
 * GetCanvasObjects resolves the node's position from its XYZ property, rewrites the text through
 * the molecule renderer's annotation patterns, picks font and color, and builds a complex text
 * object. GenerateReagentTextBoundingBox then adds the rectangle around the text's box. The
 * annotation patterns are shared on molRenderer and loaded when first needed by
 * LoadAvailableAnnotationPattern, from the XML abbreviations file named in preferences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using System.IO;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering.Chemistry;
using static CALSARIX.Draw.Rendering.MoleculeRenderer;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Rendering.Chemistry
{
    [EditorBrowsable( EditorBrowsableState.Never )]
    internal class ReagentTextRenderer : ObjectRenderer
    {
        public ReagentTextRenderer() : base(CALSARIX.Draw.Chemistry.ReagentText.OTYPE)
        {
        }

        /// <summary>
        /// Tells whether this renderer should render the supplied object.
        /// Should be overridden by subclasses to add additional behavior.
        /// </summary>
        public override bool ShouldRender(Node node)
        {
            return node is ReagentText;
        }


        public override List<CanvasObject> GetCanvasObjects(Node textObj)
        {
            double ABL = this.AverageBondLength;
            Point3d where = new Point3d();

            BoundingBox logicBoundingBox = new BoundingBox();

            // A missing XYZ is set to the renderer's object origin and stored. A string XYZ is
            // parsed and stored back as a Point3d, so the parse happens only once. Only x and y
            // are used for drawing.
            if (textObj.GetProperty(ChemGraphicsObject.XYZ) == null)
            {
                where.Set(molRenderer.XOriginObj, molRenderer.YOriginObj, 0);
                textObj.SetProperty(ChemGraphicsObject.XYZ, where);
            }
            else
            {
                Point3d where3d;
                Object whereobj = textObj.GetProperty(ChemGraphicsObject.XYZ);
                if (whereobj is String)
                {
                    where3d = Point3d.FromString((String)whereobj);
                    textObj.SetProperty(ChemGraphicsObject.XYZ, where3d);
                }
                else
                {
                    where3d = (Point3d)whereobj;
                }

                where = new Point3d(where3d.x, where3d.y);
            }

            String t = ((ReagentText)textObj).Text;

            //set the values for the annotation if it is not already done so
            if (molRenderer != null)
            {
                // Patterns load whenever the shared list is null or empty, so with no usable file
                // the load is tried again on every render.
                if (molRenderer._annotationPatterns == null || molRenderer._annotationPatterns.Count < 1)
                    LoadAvailableAnnotationPattern();
            }

            //change the match strings
            if (molRenderer._annotationPatterns != null && molRenderer._annotationPatterns.Count > 0 && t.Length > 0)
            {
                // ChangeAnnotation applies the patterns to the text, and its result replaces the
                // text only when it differs.
                string annotationText = molRenderer.ChangeAnnotation(t);
                if (!annotationText.Equals(t))
                    t = annotationText;
            }

            int fontTenths = 100;
            // The complex text is given the size that the node reports, in points.
            float sizeTenths;
            FontFamily family = prefs.ChemLabelFont.FontFamily;
            FontStyle style = ((ReagentText)textObj).GetFontStyle(prefs.ChemLabelFont.Style);

            ((ReagentText)textObj).GetFontFamilyAndSize(ref family, ref fontTenths, ((ReagentText)textObj).Size < 0.0001 ? fontTenths : ((ReagentText)textObj).Size);
            // A node size below 0.0001 counts as unset and the default 100 is passed instead,
            // which becomes a size of 10.0 after dividing by ten.
            sizeTenths = (float)(fontTenths / 10.0);
            Color color = ((ReagentText)textObj).PenColor;
            if (color.IsEmpty)
            {
                color = prefs.ForeColor;
            }

            List<CanvasObject> v = new List<CanvasObject>();

            // Null or empty text yields no text object, and the rectangle is still built from the
            // unexpanded box.
            if (!string.IsNullOrEmpty(t))
            {
                CanvasComplexText o = molRenderer.GetComplexText((ReagentText)textObj, this, where.x, where.y, sizeTenths, t, CanvasText.Left, color, null, style, family);
                v.Add(o);
                BoundingBox bb = o.BBox;
                logicBoundingBox.IncorporateBoundingBox(bb);
            }

            return GenerateReagentTextBoundingBox(v, textObj, logicBoundingBox);
        }

        private List<CanvasObject> GenerateReagentTextBoundingBox(List<CanvasObject> v, Node textObj, BoundingBox logicBoundingBox)
        {

            // Padding on each side is HighlightBorder times the average bond length, so 0.1 and
            // 1.5 give 0.15.
            double hiliteBorderInAngs = (prefs.HighlightBorder * AverageBondLength);

            // Rather than get fancy, we'll just provide a rectangle to hilite the entire object.
            CanvasRectangle rectangle = new CanvasRectangle(
                logicBoundingBox.Right + hiliteBorderInAngs,
                logicBoundingBox.Top + hiliteBorderInAngs,
                logicBoundingBox.Left - hiliteBorderInAngs,
                logicBoundingBox.Bottom - hiliteBorderInAngs,
                Color.Empty,
                molRenderer.ContrastingColor);
            rectangle.SelectMarkStyle = 1;
            rectangle.Selectable = true;
            rectangle.Visible = false;
            //CanvasLayer set because without, rectangles interfere with subscripts & superscripts.
            rectangle.CanvasLayer = MoleculeRenderer.NOSTRUCT_LAYER;
            v.Add(rectangle);
            return v;
        }

        /// <summary>
        /// load annotation patterns from the abbreviations file
        /// </summary>
        protected void LoadAvailableAnnotationPattern()
        {
            try
            {
                // Nothing is loaded unless both the data path and the file name are non-empty and
                // the combined path exists; the name is appended to the path as given.
                if (prefs.ApplicationDataPathString != null && prefs.ApplicationDataPathString.Length > 0 && prefs.DisplayAbbreviationsFileString != null && prefs.DisplayAbbreviationsFileString.Length > 0)
                {
                    string sourceFileName = this.prefs.ApplicationDataPathString + prefs.DisplayAbbreviationsFileString;
                    if (File.Exists(sourceFileName))
                    {
                        XmlTextReader xtr = new XmlTextReader(sourceFileName);
                        if (xtr != null)
                        {
                            // External references are not resolved and DTDs are ignored while
                            // reading the file.
                            xtr.XmlResolver = null;
                            xtr.DtdProcessing = DtdProcessing.Ignore;
                            // The shared list is replaced before reading, so patterns from an
                            // earlier load are dropped.
                            molRenderer._annotationPatterns = new ArrayList();
                            while (xtr.Read())
                            {
                                // Only AnnotationPattern elements that carry the LOCATE_PATTERN
                                // attribute become patterns, each built from the reader positioned
                                // at that element.
                                if (xtr.NodeType == XmlNodeType.Element && xtr.Name.Equals("AnnotationPattern") && xtr.HasAttributes)
                                {
                                    // Get attributes
                                    if (xtr.GetAttribute(AnnotationPattern.LOCATE_PATTERN) != null)
                                    {
                                        AnnotationPattern ap = new AnnotationPattern(xtr);
                                        molRenderer._annotationPatterns.Add(ap);
                                    }
                                }
                            }
                            xtr.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so rendering continues with whatever
                // patterns were read before it.
                Log.Error(e);
                return;
            }
        }

    }
}
