/*
 * Turns a stereo configuration label that belongs to an atom or bond into positioned canvas text,
 * plus, when a UI is attached, a hidden highlight rectangle. ShouldRender decides whether a label
 * is drawn at all, and GetCanvasObjects builds its text and returns null when the text is empty.
 * When the label has no stored position, or is flagged for reset, GetCanvasObjects takes a default
 * from GetAtomLabelPosition or GetBondLabelPosition and writes it back to the label. Later passes
 * then reuse that stored position. PreRenderHook caches the label height from the preferences
 * before rendering.
 */
namespace CALSARIX.Draw.Rendering.Chemistry
{
    using CALSARIX.Draw.Chemistry;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Rendering.Chemistry;
    using CALSARIX.Draw.Utils;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// ConfigLabelRenderer class definition.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    internal class ConfigLabelRenderer : ObjectRenderer
    {
        /// <summary>
        /// Declare label height as double.
        /// </summary>
        private double labelHeight;
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigLabelRenderer()
            : base(ConfigLabel.OTYPE)
        {
        }
        /// <summary>
        /// Renderer pre render hook.
        /// </summary>
        override public void PreRenderHook()
        {
            labelHeight = this.prefs.LabelHeight;
        }
        /// <summary>
        /// Render config label.
        /// </summary>
        /// <param name="node">Node object.</param>
        /// <returns>boolean</returns>
        override public bool ShouldRender(Node node)
        {
            ConfigLabel cLabel = node as ConfigLabel;
            if (cLabel == null)
                return false;
            // The label must hang off an atom or bond; a label without one is never drawn.
            ChemObject parent = cLabel.GetAtomOrBondChild();
            if (parent == null)
                return false;
            // Labels inside a contracted abbreviation are hidden, and the sulfur-in-cys preference
            // is passed into that test.
            if (CALSARIX.Draw.Chemistry.Sgroup.ObjectInContractedAbbrev(parent, this.prefs.DisplaySulfurInCysSequence))
                return false;
            // While sequence view is on and not temporarily off, labels are suppressed when the
            // parent belongs to a sequence.
            if (parent.GetSequenceParent() != null && this.prefs.ShowSequenceView
                && !this.prefs.TemporaryTurnOffSequenceView)
                return false;
            Fragment frag = parent.GetParent(Fragment.OTYPE) as Fragment;
            if (frag == null)
                // atom is not a child of a fragment;
                return false;
            // The same sequence-view condition also hides labels whose enclosing fragment holds a
            // sequence.
            if (frag != null && (frag.HasSequence()
             && this.prefs.ShowSequenceView && !this.prefs.TemporaryTurnOffSequenceView))
                return false;

            // When any of the RS, EZ or MP display preferences is set, the label is drawn even if
            // its own Visible flag is false. The flag is consulted only when all three are off.
            if (this.prefs.DisplayRS || this.prefs.DisplayEZ || this.prefs.DisplayMP)
                return true;
            if (!cLabel.Visible)
                return false;
            return true;
        }
        /// <summary>
        /// Method returns canvas objects in to list. 
        /// </summary>
        /// <param name="node">Node object.</param>
        /// <returns>list</returns>
        override public List<CanvasObject> GetCanvasObjects(Node node)
        {
            // The cast relies on ShouldRender having accepted this node.
            ConfigLabel cLabel = (ConfigLabel)node;
            if (cLabel.Text.Length <= 0)
                return null;
            Color color = this.molRenderer.prefs.ForeColor;
            // Color.Empty means the label has no pen color of its own, so the preference
            // foreground color is kept.
            if (cLabel.PenColor != Color.Empty)
                color = cLabel.PenColor;
            System.Drawing.FontFamily fontFamily = this.prefs.ConfigLabelFont.FontFamily;
            System.Drawing.FontStyle fontStyle = cLabel.GetFontStyle(this.prefs.ConfigLabelFont.Style);
            int size = 0;
            // The label may replace the font family taken from the preference font.
            cLabel.GetFontFamilyAndSize(ref fontFamily, ref size);
            double fontSize = this.prefs.ConfigLabelFont.Size;
            // Size is held in tenths, so a Size of 120 gives a 12.0 font. Zero or less keeps the
            // preference font size.
            if (cLabel.Size > 0)
                fontSize = cLabel.Size / 10d;

            ChemObject parentNode = cLabel.GetAtomOrBondChild();
            bool resetLabelPosition = false;

            // The position is recomputed when it is missing, is the null vector, or a reset was
            // requested. An exception while placing an atom label falls back to the atom's own
            // coordinates. Clearing ResetPosition makes later passes reuse the stored position.
            if (cLabel.Xyz == null || cLabel.Xyz.IsNullVector() || cLabel.ResetPosition)
            {
                Point3d parentLabelPt = null;
                if (parentNode is Atom)
                {
                    try
                    {
                        parentLabelPt = this.GetAtomLabelPosition(parentNode as Atom);
                    }
                    catch { parentLabelPt = (parentNode as Atom).Xyz; }
                }
                else if (parentNode is Bond)
                    parentLabelPt = this.GetBondLabelPosition(parentNode as Bond);

                cLabel.Xyz = parentLabelPt;
                resetLabelPosition = true;
                cLabel.ResetPosition = false;
            }
            Point3d textXYZ = new Point3d();
            Point3d p = cLabel.GetBasePoint();
            // The text anchor is the label position plus its base point, component by component.
            // For example, Xyz (1,2,0) with a base point of (0.5,0,0) gives (1.5,2,0).
            textXYZ.Set(cLabel.Xyz.x + p.x, cLabel.Xyz.y + p.y, cLabel.Xyz.z + p.z);

            string text = cLabel.Text;
            // Only the exact texts "R" and "S" are swapped for preference strings, chosen by the
            // stereo group type of the enclosing ChemText. Any other text, or any group type
            // besides And, Or and Absolute, is left unchanged. Without a ChemText, the
            // absolute-center strings are used.
            ChemText cText = parentNode.GetParent(ChemText.OTYPE) as ChemText;
            if (cText != null)
            {
                StereoGroup.StereoGroupType textST = cText.StereoType;
                if (textST == StereoGroup.StereoGroupType.And)
                {
                    if (text.Equals("R"))
                        text = this.prefs.RLabelAtAndCenter;
                    else if (text.Equals("S"))
                        text = this.prefs.SLabelAtAndCenter;
                }
                else if (textST == StereoGroup.StereoGroupType.Or)
                {
                    if (text.Equals("R"))
                        text = this.prefs.RLabelAtOrCenter;
                    else if (text.Equals("S"))
                        text = this.prefs.SLabelAtOrCenter;
                }
                else if (textST == StereoGroup.StereoGroupType.Absolute)
                {
                    if (text.Equals("R"))
                        text = this.prefs.RLabelAtAbsCenter;
                    else if (text.Equals("S"))
                        text = this.prefs.SLabelAtAbsCenter;
                }
            }
            else
            {
                if (text.Equals("R"))
                    text = this.prefs.RLabelAtAbsCenter;
                else if (text.Equals("S"))
                    text = this.prefs.SLabelAtAbsCenter;
            }
            CanvasText cText1 = this.molRenderer.GetTextwithStyleAndFamily(cLabel,
                this, textXYZ.x, textXYZ.y, (float)fontSize, text,
                CanvasText.TopLeft, color,
                null, fontStyle, fontFamily);
            // For a freshly computed position, the stored position moves left by the text width
            // and the text moves left by half its width. Otherwise the text moves right by half
            // its width. Both cases shift y by minus half the height, so a 10×6 text moves by
            // (-5,-3) or (5,-3).
            if (resetLabelPosition)
            {
                cLabel.Xyz = new Point3d(cLabel.Xyz.x - cText1.Width, cLabel.Xyz.y, cLabel.Xyz.z);
                cText1.Translate(-cText1.Width / 2, -cText1.Height / 2);
            }
            else
            {
                cText1.Translate(cText1.Width / 2, -cText1.Height / 2);
            }
            // The text is selectable, tagged "stereo config" and drawn on the chiral layer.
            cText1.Selectable = true;
            cText1.AddTag("stereo config");
            cText1.CanvasLayer = MoleculeRenderer.CHIRAL_LAYER;
            List<CanvasObject> retList = new List<CanvasObject>();
            retList.Add(cText1);


            // The rectangle surrounds the text's bounding box, grown on every side by
            // HighlightBorder times the average bond length. For example, 0.1 × 30 gives 3 units.
            // It is created invisible and unselectable.
            if (this.AssociatedUI)
            {
                BoundingBox bbox = cText1.BBox;
                if (bbox != null)
                {
                    double border = this.prefs.HighlightBorder * this.AverageBondLength;
                    CanvasRectangle cRectangle = new CanvasRectangle(bbox.Right + border,
                                    bbox.Top + border,
                                    bbox.Left - border,
                                    bbox.Bottom - border, Color.Empty, this.molRenderer.ContrastingColor);
                    //doesn't select canvas when clicked on entire area                    
                    cRectangle.SelectMarkStyle = 4;
                    cRectangle.Visible = false;
                    cRectangle.Selectable = false;
                    cRectangle.CanvasLayer = MoleculeRenderer.CHIRAL_LAYER;
                    retList.Add(cRectangle);
                }
            }
            return retList;
        }
        /// <summary>
        /// Get the label position of atom object.
        /// </summary>
        /// <param name="atomParent">Atom object.</param>
        /// <returns>Point3d</returns>
        private Point3d GetAtomLabelPosition(Atom atomParent)
        {
            // This border is half of the one used for the highlight rectangle in GetCanvasObjects.
            double border = this.prefs.HighlightBorder * this.AverageBondLength / 2;

            // A neighbour is looked up only when the atom already has canvas objects. The stereo
            // bond is preferred, and the first bond is used when there is none.
            List<CanvasObject> canvasObjs = this.GetCanvasObjectsForNode(atomParent);

            Atom adjacentAtom = null;
            if (canvasObjs != null && canvasObjs.Count >= 1)
            {
                Bond stereoBond = atomParent.StereoBond;
                if (stereoBond == null) stereoBond = atomParent.GetBond(0);
                if (stereoBond != null)
                    adjacentAtom = stereoBond.GetOtherAtom(atomParent);
            }

            // When the first two bonds are both double, the method calls NormalToLine with the
            // atom as both endpoints and a distance of 80. A non-null result is returned at once.
            if (atomParent.BondCount > 1 && atomParent.GetBond(0).Order == Bond.BondTypeEnum.DOUBLE && atomParent.GetBond(1).Order == Bond.BondTypeEnum.DOUBLE)
            {
                Point3d ptNew = Point3d.NormalToLine(atomParent.Xyz.x, atomParent.Xyz.y, atomParent.Xyz.x, atomParent.Xyz.y, 80);
                if (ptNew != null)
                    return new Point3d(ptNew.x, ptNew.y);
            }

            Point3d atomLabelPt = atomParent.Xyz;
            if (atomLabelPt == null)
                atomLabelPt = new Point3d();

            CanvasObject canvasObj = molRenderer.GetFirstCanvasObjectForNode(atomParent);

            // The shift starts at the border and then adds half the diagonal of the atom's drawn
            // box, shrunk by the border on each side. For example, a 10×8 box with border 1 leaves
            // 8×6, whose half-diagonal is sqrt(16+9)=5, so the shift is 6.
            double leftShift = border;

            if (canvasObj != null)
            {
                BoundingBox bbox = canvasObj.BBox;
                double bboxHeight = bbox.Top - bbox.Bottom - 2 * border;
                double bboxWidth = bbox.Right - bbox.Left - 2 * border;

                double hWidth = System.Math.Sqrt((bboxHeight / 2 * (bboxHeight / 2) + bboxWidth / 2 * (bboxWidth / 2)));
                leftShift += hWidth;
            }

            ChemText chemTextParent = atomParent.GetParent(ChemText.OTYPE) as ChemText;
            if (chemTextParent != null)
            {
                // The enclosing text is validated before its canvas objects are read. Only the
                // first CanvasText counts: 1.3 times its box height is added. A missing box, or a
                // height not below double.MaxValue, adds nothing, and the loop stops at that first
                // CanvasText either way.
                this.molRenderer.ValidateFoundationObject(chemTextParent);
                List<CanvasObject> chemTextObjs = this.GetCanvasObjectsForNode(chemTextParent);
                if (chemTextObjs != null)
                    foreach (CanvasObject o in chemTextObjs)
                        if (o != null && o is CanvasText)
                        {
                            BoundingBox bbox = o.BBox;
                            if (bbox == null || !(bbox.Height < double.MaxValue))
                                break;
                            leftShift += bbox.Height * 1.3;
                            break;
                        }
            }

            // The reference direction points at the neighbour atom, or at a point 5 units above
            // the atom when there is no neighbour.
            Point3d adjacentPt;
            if (adjacentAtom != null)
            {
                adjacentPt = adjacentAtom.Xyz;
            }
            else
            {
                adjacentPt = new Point3d(atomLabelPt.x, atomLabelPt.y + 5);
            }
            //just to make it negative angle so that top is clockwise.
            //easy to do calcs for label position
            Point3d adjacentPtMirror = new Point3d(atomLabelPt.x, atomLabelPt.y + 5);
            Point3d atomLabelPtMirror = new Point3d(atomLabelPt.x, atomLabelPt.y, 1);

            // The angle is measured between the neighbour direction and the vertical through the
            // atom. The z-offset point is passed as a third point so the angle's sign follows the
            // orientation described above.
            double angle1 = atomLabelPt.Angle(adjacentPt,
                adjacentPtMirror, atomLabelPtMirror);

            // tempX is leftShift·sin(a) and tempY reduces to leftShift·cos(a). Negating both puts
            // the point opposite the neighbour direction. For a=90° and a shift of 6 the result is
            // about (-6,0), which is stored directly as the label's Xyz.
            double tempX = leftShift * System.Math.Sin(DrawUtil.DegreesToRadians(angle1));
            double tempY = tempX / System.Math.Tan(DrawUtil.DegreesToRadians(angle1));
            return new Point3d(-tempX, -tempY);
        }
        /// <summary>
        /// Get the label position of bond object.
        /// </summary>
        /// <param name="bondParent">Bond object.</param>
        /// <returns>Point3d</returns>
        private Point3d GetBondLabelPosition(Bond bondParent)
        {
            Point3d bondLabelPt;
            Atom atom0 = bondParent.GetAtom(0);
            Atom atom1 = bondParent.GetAtom(1);

            // The label point lies half an average bond length off the line from the first atom to
            // the second, along its normal. Its z is dropped.
            Point3d ptNew = Point3d.NormalToLine(atom0.Xyz.x, atom0.Xyz.y,
                atom1.Xyz.x, atom1.Xyz.y, AverageBondLength / 2);

            bondLabelPt = new Point3d(ptNew.x, ptNew.y);
            return bondLabelPt;
        }
    }
}
