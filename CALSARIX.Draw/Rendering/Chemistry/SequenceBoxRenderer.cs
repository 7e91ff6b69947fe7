/*
 * Draws one outline box around a sequence while its molecule is dragged. PreRenderHook caches
 * preference-derived sizes in sketch units once per pass. ShouldRender gates on the drag state and
 * the sequence-view settings. GetCanvasObjects passes the cached sizes to the molecule renderer to
 * measure the sequence. For a one-unit sequence, the box follows that unit's own rendered
 * rectangle instead of the whole sequence.
 */
using System.Collections.Generic;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using System.Drawing;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.Chemistry
{
	[EditorBrowsable (EditorBrowsableState.Never)]  // only intended to be used by CALSARIX.Draw assembly
	class SequenceBoxRenderer : ObjectRenderer
	{
        /// <summary>
        /// Used only to derive textWidth, and read from preferences on every pass.
        /// </summary>
        private double labelHeight;
        private double textWidth; 
        private double spacing; 
        private double blockSpacing;
        private double lineSpacing;

        /// <summary>
        /// Registers this renderer for Sequence nodes, which is why GetCanvasObjects can cast
        /// without checking.
        /// </summary>
        public SequenceBoxRenderer () : base (Sequence.OTYPE)
        {
        }

        public override void PreRenderHook ()
        {
            labelHeight = prefs.LabelHeight;
            // This width is derived from the label height, unlike the font-based width in the
            // other sequence renderers, so the drag box can differ from the laid-out size.
            textWidth = labelHeight * 0.7d * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            // Each spacing preference is scaled by the same sketch-units-per-angstrom factor, so
            // all layout values share one unit.
            spacing = prefs.SequenceSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            blockSpacing = prefs.SequenceBlockSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
            lineSpacing = prefs.SequenceLineSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM;
        }

        public override bool ShouldRender (Node node)
        {
            // Draws only while the molecule is being dragged and the sequence view is enabled.
            if (!( node is Sequence && molRenderer.isDragging)) return false;
            else if ( molRenderer.Molecule.SequenceView == Molecule.SequenceViewEnum.SequenceView ||
                     (molRenderer.Molecule.SequenceView == Molecule.SequenceViewEnum.None && (prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView))) return true;
            else return false;
        }

        public override List<CanvasObject> GetCanvasObjects (Node node)
        {
            Sequence seq = (Sequence)node;

            List<CanvasObject> objs = new List<CanvasObject> ();
            
            // These measurements use the values cached by PreRenderHook, so that hook must run
            // first in the pass or every size is zero.
            double totalWidth = molRenderer.GetSequenceWidth(seq, textWidth, spacing, blockSpacing, lineSpacing);
            double totalHeight = molRenderer.GetSequenceHeight(seq, textWidth, spacing, blockSpacing, lineSpacing);
            // The border scales with bond length, for example a HighlightBorder of 0.2 with a
            // 30-unit bond gives 6 units.
            double highLightBorder = prefs.HighlightBorder * prefs.StandardBondLength;

            CanvasRectangle highlightRect = null;
            // If the unit yields several rectangles, the last one with a bounding box wins.
            if (seq.SequenceList.Count == 1)
            {
                var sequenceUnit = seq.SequenceList[0];
                List<CanvasObject> sequenceUnitCanvasObjects = GetCanvasObjectsForNode (sequenceUnit);
                if (sequenceUnitCanvasObjects != null && sequenceUnitCanvasObjects.Count > 0) 
                { 
                    foreach (var sequenceUnitCanvasObject in sequenceUnitCanvasObjects) 
                    { 
                        if (sequenceUnitCanvasObject is CanvasRectangle && sequenceUnitCanvasObject.BBox != null)
                        {
                            highlightRect = new CanvasRectangle (sequenceUnitCanvasObject.BBox.Right + highLightBorder, sequenceUnitCanvasObject.BBox.Top + highLightBorder, 
                                                        sequenceUnitCanvasObject.BBox.Left - highLightBorder, sequenceUnitCanvasObject.BBox.Bottom - highLightBorder,
                                                        Color.Empty, molRenderer.prefs.ForeColor);
                        }
                    }
                }
            }

            // The fallback spans the sequence from its origin, padded on every side, for example
            // origin (100, 50), width 400, height 60 and border 6 give corners (506, 116) and (94,
            // 44).
            if (highlightRect == null) highlightRect = new CanvasRectangle (seq.Xyz.x + totalWidth + highLightBorder, seq.Xyz.y + totalHeight + highLightBorder, seq.Xyz.x - highLightBorder, seq.Xyz.y - highLightBorder,
                                                        Color.Empty, molRenderer.prefs.ForeColor);
            // Unlike the selection outline, this box is visible at once, because it serves as the
            // drag feedback.
            highlightRect.Visible = true;
            highlightRect.CanvasLayer = 0;
            objs.Add (highlightRect);
            
		    // Always holds exactly one rectangle, because a fallback box is built whenever no unit
		    // rectangle was found.
		    return objs;
        }  
    }
}
