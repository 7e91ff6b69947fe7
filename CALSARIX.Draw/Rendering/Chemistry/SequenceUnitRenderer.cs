/*
 * Builds the canvas objects for one residue in sequence view. Besides the label, these can include
 * a crosslink box, a mutation background, a hidden selection box, and leaving-group text at the
 * sequence ends. As with SequenceRenderer, PreRenderHook must run first to fill the sketch-unit
 * layout fields. The unit's position always comes from molRenderer.GetSequenceUnitPosition with
 * those values, with only the spacing widened for long labels. Objects are added in a fixed order,
 * the crosslink box before the label, and each is assigned a canvas layer.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.Chemistry
{
	[EditorBrowsable(EditorBrowsableState.Never)] // only intended to be used by CALSARIX.Draw assembly
	class SequenceUnitRenderer : ObjectRenderer
	{
        private double labelHeight;
        private double textWidth; 
        private double spacing; 
        private double blockSpacing;
        private double lineSpacing;

        public SequenceUnitRenderer () : base (SequenceUnit.OTYPE)
        {
        }

        /// <summary>
        /// These values are computed the same way as in SequenceRenderer.PreRenderHook, so residue
        /// labels and the chain boxes and numbers come from the same layout values.
        /// </summary>
        public override void PreRenderHook ()
        {
            labelHeight = prefs.LabelHeight;
            textWidth = prefs.SequenceLabelFont.Size * 0.02d * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            spacing = prefs.SequenceSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            blockSpacing = prefs.SequenceBlockSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            lineSpacing = prefs.SequenceLineSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
        }

        public override bool ShouldRender (Node node)
        {
            // This is the same visibility rule as SequenceRenderer's, applied to SequenceUnit
            // nodes.
            if (!( node is SequenceUnit )) return false;
            else if ( molRenderer.Molecule.SequenceView == Molecule.SequenceViewEnum.SequenceView ||
                     (molRenderer.Molecule.SequenceView == Molecule.SequenceViewEnum.None && (prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView))) return true;

            else return false;
        }

        public override List<CanvasObject> GetCanvasObjects (Node node)
        {
            SequenceUnit sequnit = (SequenceUnit)node;
            String label = sequnit.Name;

            // This is the same default origin as in SequenceRenderer, so the first renderer to see
            // the sequence sets the shared point.
            if (sequnit.Sequence != null && sequnit.Sequence.Xyz == null)
            {
                sequnit.Sequence.Xyz = new CALSARIX.Draw.Utils.Point3d (prefs.SequenceSpacing * 2.0 * SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                                                                   prefs.SequenceLineSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM);
            }

            // Longer labels widen this unit's spacing by 30 sketch units, and only while it is at
            // most 120. The field set by PreRenderHook is left as it is, so the units after it keep
            // the pass's spacing.
            double unitSpacing = spacing;
            if (label.Length > 10 && unitSpacing <= 120)  unitSpacing += 30;
            
            float fontSize = prefs.SequenceLabelFont.Size;
            Point3d targetPt = sequnit.Sequence != null ? molRenderer.GetSequenceUnitPosition (sequnit, sequnit.Sequence, textWidth, unitSpacing, blockSpacing, lineSpacing) : null;
            // With no parent sequence, targetPt is null and the unit yields null, as it does for
            // an empty name. Past this return, sequnit.Sequence is therefore known to be set.
            if (label.Length <= 0 || targetPt == null) return null;

            String toolTip = null;
            List<CanvasObject> objs = new List<CanvasObject> ();
            // The colour precedence is the modified flag, then a non-empty mutated label, then the
            // normal label colour.
            Color lColor = sequnit.MutatedLabel != String.Empty ? molRenderer.prefs.MutatedSequenceLabelColor : molRenderer.prefs.SequenceLabelColor;
            lColor = sequnit.ModifiedFlag ? molRenderer.prefs.ModifiedSequenceColor : lColor;

            FontFamily fFamily = prefs.SequenceLabelFont.FontFamily;
            FontStyle fStyle = sequnit.GetFontStyle (prefs.SequenceLabelFont.Style);
            // Style flags are OR-ed onto the font's base style, so bold can combine with the DNA
            // underline or the RNA italic.
            if (sequnit.MutatedLabel != String.Empty || sequnit.ModifiedFlag)  fStyle |= System.Drawing.FontStyle.Bold; // add bold to the original style
            if (sequnit.RelatedAbbrev != null && sequnit.RelatedAbbrev.SuperatomClass.EndsWith("DNA")) fStyle |= System.Drawing.FontStyle.Underline; // add underline to the original DNA style
            else if (sequnit.RelatedAbbrev != null && sequnit.RelatedAbbrev.SuperatomClass.EndsWith("RNA")) fStyle |= System.Drawing.FontStyle.Italic; // add Italic to the original RNA style

            #region Draw highlighted stuff first
            // Draw crosslinking highlighting
            if (sequnit.TemporaryCrosslinkUnit != SequenceUnit.CrossLinkStateEnum.None)
            {
                // The crosslink box covers the unit from half a border before it to one text width
                // plus a quarter border past it. Its height is 1.2 text widths plus half a border.
                // It sits on the attachment layer and is added before the label.
                double temporaryHighlightBorder = prefs.HighlightBorder * prefs.StandardBondLength / 2;
                double temporaryHighlightHeight = textWidth * 1.2d;
                Color crossLinkColor = Color.Empty;

                // Start and EndGood show green and either bad state shows red. Any other state
                // leaves the colour empty.
                switch( sequnit.TemporaryCrosslinkUnit)
                {
                    case SequenceUnit.CrossLinkStateEnum.Start:
                        {
                            crossLinkColor = Color.Green;
                            break;
                        }
                    case SequenceUnit.CrossLinkStateEnum.EndBad:
                    case SequenceUnit.CrossLinkStateEnum.StartBad:
                        {
                            crossLinkColor = Color.Red;
                            break;
                        }
                    case SequenceUnit.CrossLinkStateEnum.EndGood:
                        {
                            crossLinkColor = Color.Green;
                            break;
                        }
                    default :
                        {
                            crossLinkColor = Color.Empty;
                            break;
                        }
                }
                // These are the same arguments as for targetPt, so this is the same point.
                Point3d position = molRenderer.GetSequenceUnitPosition (sequnit, sequnit.Sequence, textWidth, unitSpacing, blockSpacing, lineSpacing);
                CanvasRectangle temporaryCrosslinkHighlight = new CanvasRectangle (position.x - temporaryHighlightBorder, position.y,
                                                                                   position.x + textWidth + temporaryHighlightBorder/2, position.y + temporaryHighlightHeight + temporaryHighlightBorder,
                                                                                   crossLinkColor, crossLinkColor);
                temporaryCrosslinkHighlight.CanvasLayer = MoleculeRenderer.ATTACHMENT_LAYER;
                objs.Add(temporaryCrosslinkHighlight);
            }
            #endregion Draw highlighted stuff first

            bool isSpecialCase = false;
            // A label is special when annotation rewriting or chemical-formula formatting changes
            // it. Greek symbol replacement alone does not set the flag, so a label changed only by
            // that still uses plain text.
            if (molRenderer._annotationPatterns != null && molRenderer._annotationPatterns.Count > 0 && label.Length > 0)
            {
                String ChangedLabel = molRenderer.ChangeAnnotation (label);
                if (!ChangedLabel.Equals (label)) { isSpecialCase = true; label = ChangedLabel; }
            }
            label = GreekAlphabet.ReplaceSymbolWithUnicode (label); 
            String newLabel = CanvasComplexText.FormatAsChemicalFormula (label, true);
            if (!newLabel.Equals (label)) { label = newLabel; isSpecialCase = true; };

            CanvasText lablel = null;
            CanvasComplexText complexLabel = null;
            // Special labels are drawn as CanvasComplexText. Both label kinds share one anchor: a
            // quarter text width before the unit position and one text width along y.
            if (isSpecialCase)
            {
                complexLabel = molRenderer.GetComplexText (sequnit, this, targetPt.x - textWidth/4, targetPt.y + textWidth,
                                                    fontSize, label, CanvasText.VerticalCenter | CanvasText.Left, lColor, toolTip, fStyle, fFamily);
                complexLabel.Selectable = true;
                complexLabel.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                objs.Add(complexLabel);
            }
            else
            {
                lablel = molRenderer.GetTextwithStyleAndFamily (sequnit, this, targetPt.x - textWidth/4, targetPt.y + textWidth,
                                                    fontSize, label, CanvasText.VerticalCenter | CanvasText.Left, lColor, toolTip, fStyle, fFamily);
                lablel.Selectable = true;
                lablel.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                objs.Add(lablel);
            }

            #region Draw stuff on end attachments 
            // Leaving-group text appears only at the ends of a reverse-directional sequence. The
            // first unit shows attachment point B's text four text widths before it, and the last
            // unit shows attachment point A's text three text widths after it. A one-unit sequence
            // matches only the first branch, so it shows only the B text.
            if ( sequnit.Sequence.SequenceList.IndexOf(sequnit) == 0)
            {
                if (Sgroup.IsReverseDirectionalSequence(sequnit.RelatedAbbrev, prefs.StandardBondLength))
                {
                    double temporaryHighlightX = targetPt.x - textWidth*4;
                    AttachmentPointSgroup apointB = sequnit.RelatedAbbrev.GetAttachmentPointSgroup_B();
                    if (apointB != null && apointB.LeavingAtom != null && apointB.LeavingAtom.GetLeavingSgroupParent() != null)
                    { 
                        // This text is one point smaller than the label, centred, and made italic
                        // on top of the label style.
                        CanvasText temporaryText = molRenderer.GetTextwithStyleAndFamily (sequnit, this, temporaryHighlightX, targetPt.y + textWidth,
                                                                                          fontSize - 1, apointB.LeavingAtom.GetLeavingSgroupParent().Text, 
                                                                                          CanvasText.VerticalCenter | CanvasText.Center, lColor, null, fStyle | FontStyle.Italic, fFamily);
                        temporaryText.Selectable = true;
                        temporaryText.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                        objs.Add(temporaryText);
                    }
                }
            }
            else if ( sequnit.Sequence.SequenceList.IndexOf(sequnit) == sequnit.Sequence.SequenceList.Count-1 
                      && Sgroup.IsReverseDirectionalSequence(sequnit.RelatedAbbrev, prefs.StandardBondLength))
            {
                double temporaryHighlightX = targetPt.x + textWidth*3;
                AttachmentPointSgroup apointA = sequnit.RelatedAbbrev.GetAttachmentPointSgroup_A();
                if (apointA != null && apointA.LeavingAtom != null && apointA.LeavingAtom.GetLeavingSgroupParent() != null)
                {  
                    CanvasText temporaryText = molRenderer.GetTextwithStyleAndFamily (sequnit, this, temporaryHighlightX, targetPt.y + textWidth,
                                                                                       fontSize - 1, apointA.LeavingAtom.GetLeavingSgroupParent().Text, 
                                                                                       CanvasText.VerticalCenter | CanvasText.Center, lColor, null, fStyle | FontStyle.Italic, fFamily);
                    temporaryText.Selectable = true;
                    temporaryText.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    objs.Add (temporaryText);
                }
            }
            #endregion Draw stuff on end attachments

            // Mutated units get a background box built from whichever label was created, extended
            // by half a border along y on the attachment layer.
            if (sequnit.MutatedLabel != String.Empty)
            {
                double temporaryHighlightBorder = prefs.HighlightBorder * prefs.StandardBondLength / 2;
                BoundingBox lBbox = (lablel != null) ? lablel.BBox : complexLabel.BBox;
                CanvasRectangle temporaryCrosslinkHighlight = new CanvasRectangle (lBbox.Right, lBbox.Top -  temporaryHighlightBorder,
                                                                                   lBbox.Left, lBbox.Bottom + temporaryHighlightBorder,
                                                                                   molRenderer.prefs.MutatedSequenceBackColor, molRenderer.prefs.MutatedSequenceBackColor);
                temporaryCrosslinkHighlight.CanvasLayer = MoleculeRenderer.ATTACHMENT_LAYER;
                objs.Add (temporaryCrosslinkHighlight);
            }

            if (AssociatedUI)
            {
                // With the border at zero, the hidden selection box matches the label box exactly.
                // It uses SelectMarkStyle 4 and the atom layer, whereas the whole-sequence box
                // uses style 1 and layer 0.
                BoundingBox lBbox = (lablel != null) ? lablel.BBox : complexLabel.BBox;
                if (lBbox != null)
                {
                    double highLightBorder = prefs.HighlightBorder * prefs.StandardBondLength;
                    highLightBorder = 0;
                    CanvasRectangle highlightRect = new CanvasRectangle(lBbox.Right + highLightBorder, lBbox.Top + highLightBorder, lBbox.Left - highLightBorder, lBbox.Bottom - highLightBorder,
                        Color.Empty, molRenderer.ContrastingColor);
		            highlightRect.SelectMarkStyle = 4;
		            highlightRect.Visible = false;
		            highlightRect.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
		            objs.Add(highlightRect);
		        }
		    }

		return objs;

    }
 }
}
