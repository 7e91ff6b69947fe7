/*
 * Builds the canvas objects for a whole sequence in sequence view. These are optional line-start
 * numbers, block-end numbers, coloured boxes behind each chain, and a hidden selection rectangle
 * around the sequence. PreRenderHook must run before GetCanvasObjects, because it turns the
 * spacing and font preferences into the sketch-unit fields that every layout call passes to
 * molRenderer.GetSequenceUnitPosition. The chain pass shares three list fields: ChainList holds
 * the sequence's chains, colorList holds one colour per ChainList entry in the same order, and
 * ChainListMain holds the main-type chains used for alternating colours. ChainBoxHeight then nests
 * overlapping chains by shrinking their heights, and RendererChain draws one rectangle per wrapped
 * line each chain covers.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Renderer.Preferences;
using System.ComponentModel;

namespace CALSARIX.Draw.Rendering.Chemistry
{
	[EditorBrowsable(EditorBrowsableState.Never)] // only intended to be used by CALSARIX.Draw assembly
	class SequenceRenderer : ObjectRenderer
	{
        private double labelHeight;
        /// <summary>
        /// Width of one residue label in sketch units: 0.02 times the label font size, scaled by
        /// sketch units per angstrom. Chain box heights and label offsets are multiples of it.
        /// </summary>
        private double textWidth; 
        private double spacing; 
        private double blockSpacing;
        private double lineSpacing;
        /// <summary>
        /// These scratch lists are rebuilt on each chain pass. colorList is indexed in step with
        /// ChainList, not with ChainListMain.
        /// </summary>
        ArrayList ChainListMain = new ArrayList();
        List<Color> colorList = new List<Color>();
        ArrayList ChainList = new ArrayList();

        public SequenceRenderer () : base (Sequence.OTYPE)
        {
        }

        /// <summary>
        /// Caches the preferences converted from angstroms to sketch units. Until this runs, the
        /// layout fields hold their default zero or the values from the last pass.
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
            // Only Sequence nodes render. They render when the molecule forces sequence view, or
            // when its view is None while preferences show sequence view and it is not turned off
            // temporarily.
            if (!( node is Sequence )) return false;
            else if ( molRenderer.Molecule.SequenceView == Molecule.SequenceViewEnum.SequenceView ||
                     (molRenderer.Molecule.SequenceView == Molecule.SequenceViewEnum.None && (prefs.ShowSequenceView && !prefs.TemporaryTurnOffSequenceView))) return true;
            else return false;
        }

        public override List<CanvasObject> GetCanvasObjects (Node node)
        {
            Sequence seq = (Sequence)node;
            // An empty or missing unit list yields null rather than an empty list, so callers must
            // handle null.
            if (seq.SequenceList == null || seq.SequenceList.Count <= 0) return null;

            List<CanvasObject> canrectP = new List<CanvasObject>();
            // A sequence without an origin is placed two sequence spacings along x and one line
            // spacing along y. SequenceUnitRenderer applies the same default, so the point is the
            // same whichever renderer sees the sequence first.
            if (seq.Xyz == null)
                seq.Xyz = new CALSARIX.Draw.Utils.Point3d(prefs.SequenceSpacing * 2.0 * SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                                                     prefs.SequenceLineSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM);

            // Line numbers appear only when the sequence actually wraps, that is, when it has more
            // units than the wrap size. For example, 25 units with wrap size 30 get none.
            if (prefs.DisplaySequenceLineNumber && prefs.SequenceGroupWrapSize > 0 && seq.SequenceList.Count > 1 && seq.SequenceList.Count > prefs.SequenceGroupWrapSize)
            {
                List<CanvasObject> drawNumber = DisplaySequenceLineNumber(seq);
                if (drawNumber != null) canrectP.AddRange(drawNumber);
            }

            // The positive block-size check guards the division in DisplaySequenceBlockNumber.
            if (prefs.DisplaySequenceBlockNumber && prefs.SequenceGroupBlockSize > 0 && seq.SequenceList.Count > 1)
            {
                List<CanvasObject> blocknumber = DisplaySequenceBlockNumber(seq);
                if (blocknumber != null) canrectP.AddRange(blocknumber);
            }

            #region chains
            if (prefs.DisplayChain)
            {
                // Clearing first keeps chains and colours from an earlier render out of this pass.
                ChainListMain.Clear();
                colorList.Clear();
                ChainList = seq.GetChildrenOfType(Chain.OTYPE);
                if ( ChainList != null && ChainList.Count > 0)
                {
                    // This sort fixes the order that both colorList and the overlap stacking in
                    // ChainBoxHeight follow.
                    Chain.SortChainByLengthStartStopIndexes(ChainList);
                    
                    Color chainAlternateColor = prefs.ChainColor;
                    // Every chain first gets the base chain colour, so colorList has exactly one
                    // slot per ChainList entry before any alternation.
                    foreach (Chain eachChain in ChainList)
                    {
                        if (eachChain.IsMainType) ChainListMain.Add(eachChain);
                        colorList.Add(chainAlternateColor);
                    }

                    // Main chains without an explicit colour alternate in ChainListMain order:
                    // three such chains get ChainColor, ChainAlternateColor, ChainColor. The slot
                    // is found by ChainList.IndexOf because colorList follows ChainList order.
                    Chain.SortChain(ChainListMain);
                    foreach (Chain cc in ChainListMain)
                    {
                        if (cc.Color.Length <= 0)
                        {
                            colorList[ChainList.IndexOf(cc)] = chainAlternateColor;
                            chainAlternateColor = chainAlternateColor.ToArgb() == prefs.ChainColor.ToArgb() ? prefs.ChainAlternateColor : prefs.ChainColor; 
                        }
                    } 
                    // Heights must be assigned before drawing, because RendererChain reads
                    // chain.BoxHeight for each rectangle's extent.
                    ChainBoxHeight(ChainList); // Collision detection
  
                    Color chainColor = prefs.ChainColor;;
                    for (int k = 0; k < ChainList.Count; k++ )
                    {
                        Chain chain = (Chain)ChainList[k];
                        if (chain != null)
                        {
                            // The colour precedence is an explicit colour string, then the
                            // alternating main colour, then blue for temporary chains, then the
                            // additional colour. Temporary chains without a colour string also get
                            // a fixed height of 1.8 text widths, which replaces what
                            // ChainBoxHeight set.
                            if (chain.Color.Length > 0) chainColor = DisplayPreferences._StringToColor(chain.Color);
                            else if (chain.IsMainType) chainColor = colorList[ChainList.IndexOf(chain)]; // default is Alternate colors 
                            else if (chain.IsTemporaryType) { chainColor = Color.Blue; chain.BoxHeight = textWidth*1.8; } // temporary Chain for highlight app                          
                            else chainColor = prefs.ChainAdditionalColor;

                            List<CanvasObject> chainCanvas = RendererChain(chain, chainColor);
                            if (chainCanvas != null) canrectP.AddRange(chainCanvas); 
                        }
                    }
                }

            }
            #endregion chains

            if (AssociatedUI)
            {
                // The overall extent comes from the same layout inputs and sizes the fallback
                // selection rectangle.
                double totalWidth = molRenderer.GetSequenceWidth(seq, textWidth, spacing, blockSpacing, lineSpacing);
                double totalHeight = molRenderer.GetSequenceHeight(seq, textWidth, spacing, blockSpacing, lineSpacing);
                double highLightBorder = prefs.HighlightBorder * prefs.StandardBondLength;

                CanvasRectangle highlightRect = null;
                // For a one-unit sequence, the selection box wraps that unit's own rectangle grown
                // by the border. If that unit yields several rectangles with boxes, the last one
                // wins.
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
                                highlightRect = new CanvasRectangle(sequenceUnitCanvasObject.BBox.Right + highLightBorder, sequenceUnitCanvasObject.BBox.Top + highLightBorder, 
                                                                    sequenceUnitCanvasObject.BBox.Left - highLightBorder, sequenceUnitCanvasObject.BBox.Bottom - highLightBorder,
                                                               Color.Empty, molRenderer.prefs.ForeColor);
                            }
                        }
                    }
                }

                // Otherwise the box spans from the origin to the origin plus the total width and
                // height, grown by the highlight border on every side.
                if (highlightRect == null) highlightRect = new CanvasRectangle(seq.Xyz.x + totalWidth + highLightBorder, seq.Xyz.y + totalHeight + highLightBorder, seq.Xyz.x - highLightBorder, seq.Xyz.y - highLightBorder,
                                                               Color.Empty, molRenderer.ContrastingColor);
                // The hidden selection marker stays on layer 0 and is placed at the front of the
                // returned list.
                highlightRect.SelectMarkStyle = 1;
		        highlightRect.Visible = false;
		        highlightRect.CanvasLayer = 0;
		        canrectP.Insert(0, highlightRect);
            }
            
		    return canrectP;
        }

        /// <summary>
        /// Gives each chain a box height so that overlapping chains nest. The maximum is 2.6 text
        /// widths, split into six intervals, with a step of half an interval. With textWidth 10,
        /// the maximum is 26, the interval about 4.33 and the step about 2.17. Take sorted chains
        /// A, B and C, where A overlaps B and C and B overlaps C. A gets 26 and B gets 26 - 4.33 =
        /// 21.67. C first gets 21.67 from A, then B, as the second counted chain, overwrites it
        /// with 21.67 - 2 × 2.17 = 17.33.
        /// </summary>
        private void ChainBoxHeight (ArrayList chainList)
        {
	        if (chainList.Count > 0)
            {
	            int chainDivision = 6;
	            double maxBoxHeight = textWidth*2.6;
	            double boxIntervalSize = maxBoxHeight / chainDivision;
	            double boxSpacing = boxIntervalSize / 2;

                // All heights are reset so values from a previous pass don't leak in. A lone chain
                // takes the full height and the method returns at once.
                foreach (Chain chain in chainList)
                {
                    chain.BoxHeight = 0;
                    if (chainList.Count == 1) {chain.BoxHeight = maxBoxHeight; return;}
                }

                // This counts the from-chains with usable endpoints so far. It is not reset per
                // overlap, so later from-chains subtract larger steps.
                int inChainNum = 0;
	            for (int i=0; i < ChainList.Count - 1; i++)
                {
	                Chain fromChain = (Chain)ChainList[i];
	                if (fromChain != null && fromChain.Start != null && fromChain.Stop != null)
                    {
	                    if (fromChain.IsTemporaryType) fromChain.BoxHeight = maxBoxHeight;
	                    // A from-chain still at zero was not overlapped by any earlier chain, so
	                    // it starts a new stack at full height.
	                    if (fromChain.BoxHeight <= 0) fromChain.BoxHeight = maxBoxHeight;

	                    inChainNum++;      
	                    for (int j=i+1; j < chainList.Count; j++)
                        {
	                        Chain toChain = (Chain)ChainList[j];
	                        if (toChain != null && toChain.Start != null && toChain.Stop != null) 
                            {
	                            // Temporary chains always keep full height. Two ranges overlap
	                            // when each chain starts no later than the other stops, compared
	                            // by unit index.
	                            if (toChain.IsTemporaryType) toChain.BoxHeight = maxBoxHeight;
	                            else if (fromChain.Start.Index <= toChain.Stop.Index && fromChain.Stop.Index >= toChain.Start.Index)
                                {
	                                if (fromChain.IsTemporaryType) toChain.BoxHeight = maxBoxHeight;
                                    else
                                    {
	                                    if (inChainNum == 1) toChain.BoxHeight = fromChain.BoxHeight - boxIntervalSize; 
	                                    else toChain.BoxHeight = fromChain.BoxHeight - (boxSpacing * inChainNum);

                                        // This clamp keeps deep nesting from shrinking a box below
                                        // one interval.
                                        toChain.BoxHeight = toChain.BoxHeight <= boxIntervalSize ? boxIntervalSize : toChain.BoxHeight;
                                    }   
	                            }
                            }
                        }
                    }
                }
	            // The last chain is never a from-chain, so if nothing overlapped it, its height is
	            // still zero; it then gets full height.
	            Chain lastChain = (Chain)ChainList[ChainList.Count - 1];
                if (lastChain != null && lastChain.BoxHeight <= 0) lastChain.BoxHeight = maxBoxHeight;
            }
        }

        public List<CanvasObject> DisplaySequenceLineNumber (Sequence seq)
        {
            if (seq.SequenceList == null || seq.SequenceList.Count <= 0) return null;

            List<CanvasObject> rectP = new List<CanvasObject>();
            // The number of lines is the line number of the last unit.
            int totalLine = seq.GetLineNumber (seq.SequenceList[seq.SequenceList.Count-1], this.prefs.SequenceGroupWrapSize);
            
            if (totalLine > 0)
            {
                FontFamily fFamily = prefs.SequenceLabelFont.FontFamily;
                FontStyle fStyle = seq.GetFontStyle (prefs.SequenceLabelFont.Style);
                Color selColor = molRenderer.prefs.ForeColor;
                float fontSize = prefs.SequenceLabelFont.Size - 3;
                for (int i = 1; i <= totalLine; i++)
                {
                    SequenceUnit seqUnit = seq.SequenceList[(i-1) * this.prefs.SequenceGroupWrapSize];  
                    Point3d startPt = molRenderer.GetSequenceUnitPosition (seqUnit, seq, textWidth, spacing, blockSpacing, lineSpacing);
                    startPt.x -= spacing/2;
                    int index = (i-1) * this.prefs.SequenceGroupWrapSize + 1;
                    CanvasText linesText = molRenderer.GetTextwithStyleAndFamily (seq, this, startPt.x, startPt.y, fontSize, index.ToString (), CanvasText.TopRight, selColor, null, fStyle, fFamily);
                    linesText.Selectable = true;
                    linesText.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    rectP.Add (linesText); 
                }
            }
            return rectP;
        }

        /// <summary>
        /// Labels the last unit of each block with the running count, shifted half a line spacing
        /// toward lower y. When the sequence wraps, only the first line's blocks are numbered: wrap
        /// 50 and block 10 give labels 10 to 50 whatever the length. Otherwise count / block is
        /// truncated, so 37 units with block 10 give 10, 20 and 30. SequenceGroupBlockSize must be
        /// non-zero; GetCanvasObjects checks this before calling.
        /// </summary>
        public List<CanvasObject> DisplaySequenceBlockNumber (Sequence seq)
        {
            List<CanvasObject> rectP = new List<CanvasObject> ();
            int totalBlocks = 0;
            
            if (prefs.SequenceGroupWrapSize > 0 && seq.SequenceList.Count > prefs.SequenceGroupWrapSize)
                totalBlocks = prefs.SequenceGroupWrapSize / prefs.SequenceGroupBlockSize;
            else
                totalBlocks = seq.SequenceList.Count / prefs.SequenceGroupBlockSize;

            if (totalBlocks > 0)
            {
                FontFamily fFamily = prefs.SequenceLabelFont.FontFamily;
                FontStyle fStyle = seq.GetFontStyle (prefs.SequenceLabelFont.Style);
                Color selColor = molRenderer.prefs.ForeColor;
                float fontSize = prefs.SequenceLabelFont.Size - 3;
                for (int i = 1; i <= totalBlocks; i++)
                {
                    // Index i × block - 1 stays inside the list. In the wrapped case it is at most
                    // wrap - 1, and wrap is less than the count; otherwise totalBlocks is at most
                    // count / block.
                    SequenceUnit seqUnit = seq.SequenceList[i*prefs.SequenceGroupBlockSize-1];
                    Point3d startPt = molRenderer.GetSequenceUnitPosition (seqUnit, seq, textWidth, spacing, blockSpacing, lineSpacing);
                    startPt.y -= lineSpacing/2;
                    int index = i * prefs.SequenceGroupBlockSize;
                    CanvasText blocksText = molRenderer.GetTextwithStyleAndFamily (seq, this, startPt.x, startPt.y, fontSize, index.ToString(), CanvasText.TopLeft, selColor, null, fStyle, fFamily);
                    blocksText.CanvasLayer = MoleculeRenderer.ATOM_LAYER;
                    rectP.Add (blocksText);
                }
            }
            return rectP;
        }

        /// <summary>
        /// Builds one rectangle per wrapped line the chain spans. Each carries the chain as
        /// RealRenderedObject, so selecting a box maps back to the chain. Returns null when either
        /// endpoint or its sequence is missing.
        /// </summary>
        private List<CanvasObject> RendererChain (Chain chain, Color chainColor)  
        {
            SequenceUnit startu = chain.Start;
            SequenceUnit stopu = chain.Stop;
            if (startu == null || stopu == null || startu.Sequence == null || stopu.Sequence == null) return null;
            
            Sequence seq = startu.Sequence;
            if (seq == null) return null;
            List<CanvasObject> canrectP = new List<CanvasObject> ();

            int startLine = seq.GetLineNumber (startu, this.prefs.SequenceGroupWrapSize);
            int stopLine = seq.GetLineNumber (stopu, this.prefs.SequenceGroupWrapSize);
            int index = startLine; // from where

            double boxHeight = chain.BoxHeight;
            // This uses half the border of the sequence's selection box.
            double highLightBorder = prefs.HighlightBorder * prefs.StandardBondLength / 2;
            CanvasRectangle canvasRect = null;
            
            for ( ; index <= stopLine; index++)
            {
                SequenceUnit startSeqUnit = index == startLine ? startu : (((index-1) * this.prefs.SequenceGroupWrapSize) < seq.SequenceList.Count) ?
                                                                          seq.SequenceList[(index-1) * this.prefs.SequenceGroupWrapSize] : seq.SequenceList[seq.SequenceList.Count-1];

                SequenceUnit stopSeqUnit = index == stopLine ? stopu : ((index*this.prefs.SequenceGroupWrapSize) < seq.SequenceList.Count+1) ? seq.SequenceList[index*this.prefs.SequenceGroupWrapSize-1] : seq.SequenceList[seq.SequenceList.Count - 1];

                Point3d startPt = molRenderer.GetSequenceUnitPosition (startSeqUnit, seq, textWidth, spacing, blockSpacing, lineSpacing);
                Point3d stopPt = molRenderer.GetSequenceUnitPosition (stopSeqUnit, seq, textWidth, spacing, blockSpacing, lineSpacing);

                // Each box runs from the start unit's x to one text width plus the border past the
                // stop unit. Along y it runs from the start unit's y less the border to the stop
                // unit's y plus the box height. Additional chains extend twice the border on the
                // start side.
                if (chain.IsMainType || chain.IsTemporaryType)
                    canvasRect = new CanvasChainRectangle(startPt.x, startPt.y - highLightBorder, stopPt.x + textWidth + highLightBorder, stopPt.y + boxHeight, chainColor, chainColor);
                else 
                    canvasRect = new CanvasChainRectangle(startPt.x, startPt.y - highLightBorder*2, stopPt.x + textWidth + highLightBorder, stopPt.y + boxHeight, 
                                    chainColor, chainColor);  
 
		        if (chain.IsTemporaryType) canvasRect.CanvasLayer = MoleculeRenderer.BOND_LAYER; // even over atom_layer
                else canvasRect.CanvasLayer = 0;
                
		        canvasRect.Selectable = true;
                canvasRect.RealRenderedObject = chain;
		        canrectP.Add(canvasRect);
	        }

		    return canrectP;
	    } 
    }
}
