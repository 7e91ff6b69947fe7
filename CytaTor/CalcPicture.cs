// CalcPicture.cs
// CalcPicture class (base of PPCalcPicture, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract picture maker for molecules and reactions; the options set last apply to each later picture.
    /// </summary>
    public abstract class CalcPicture : IDisposable
    {
        // Codes of the native engine, passed across as ints; the repo names none of their members.
        public enum ImageType { }
        /// <summary>
        /// Like ImageType, these enums declare no members, so every value of them comes from
        /// casting an int, and a field or default(T) left unset holds 0.
        /// </summary>
        public enum AromaticRingDisplay { }
        public enum HighlightAtomMode { }
        public enum HighlightBondMode { }
        public enum HapticBondLine { }
        public enum MarkushPointShape { }
        public enum ReactingCenterDisplay { }
        public enum RgroupAttachmentPointShape { }
        public enum MolScalingMode { }
        public enum ChiralityLabelMode { }
        public enum StereoCenterColorMode { }

        /// <summary>
        /// Abstract, so what is released is up to each subclass; a using block over an instance
        /// calls it on leaving the block.
        /// </summary>
        public abstract void Dispose();
        /// <summary>
        /// Returns the finished picture as a byte array rather than an image object; the overload
        /// below does the same for a Reaction.
        /// </summary>
        public abstract byte[] CalculatePicture(Molecule mol);
        public abstract byte[] CalculatePicture(Reaction rxn);
        public abstract void SetSVGFont(string svgFont);
        /// <summary>
        /// Font sizes here and in the two setters below are doubles, so a fractional size such as
        /// 9.5 can be given.
        /// </summary>
        public abstract void SetFixedFontSizeToDrawLabels(double fixedFontSize);
        public abstract void SetMinFontSizeToDrawLabels(double minFontSize);
        public abstract void SetCaptionFontSize(double fontSize);
        /// <summary>
        /// Four font setters by label kind, for chemistry labels, captions, stereo configuration
        /// and sequence labels, each taking the font as a string.
        /// </summary>
        public abstract void SetChemistryLabelsFont(string font);
        public abstract void SetCaptionsFont(string font);
        public abstract void SetStereoConfigurationFont(string font);
        public abstract void SetSequenceLabelFont(string font);
        /// <summary>
        /// Takes an ImageType, which has no named members, so callers write a cast such as
        /// (ImageType)code.
        /// </summary>
        public abstract void SetImageType(ImageType imageType);
        /// <summary>
        /// The size is one int, and the shape is set separately as a double by
        /// SetWidthToHeightRatio below.
        /// </summary>
        public abstract void SetImageSize(int imageSize);
        public abstract void SetWidthToHeightRatio(double wToH);
        public abstract void SetCaptionProperty(string captionProperty);
        /// <summary>
        /// Every colour setter in this class takes red, green and blue as three separate ints
        /// rather than one packed value, and the signature sets no range on them.
        /// </summary>
        public abstract void SetBackgroundColor(int r, int g, int b);
        public abstract void SetForegroundColor(int r, int g, int b);
        public abstract void SetUseColor(bool useColor);
        /// <summary>
        /// One setter per element from H to Hg, in that order, then one for halogens as a group and
        /// one named Other.
        /// </summary>
        public abstract void SetColorH(int r, int g, int b);
        public abstract void SetColorLi(int r, int g, int b);
        public abstract void SetColorB(int r, int g, int b);
        public abstract void SetColorC(int r, int g, int b);
        public abstract void SetColorN(int r, int g, int b);
        public abstract void SetColorO(int r, int g, int b);
        public abstract void SetColorF(int r, int g, int b);
        public abstract void SetColorNa(int r, int g, int b);
        public abstract void SetColorMg(int r, int g, int b);
        public abstract void SetColorAl(int r, int g, int b);
        public abstract void SetColorSi(int r, int g, int b);
        public abstract void SetColorP(int r, int g, int b);
        public abstract void SetColorS(int r, int g, int b);
        public abstract void SetColorCl(int r, int g, int b);
        public abstract void SetColorK(int r, int g, int b);
        public abstract void SetColorCa(int r, int g, int b);
        public abstract void SetColorSe(int r, int g, int b);
        public abstract void SetColorBr(int r, int g, int b);
        public abstract void SetColorSn(int r, int g, int b);
        public abstract void SetColorI(int r, int g, int b);
        public abstract void SetColorFe(int r, int g, int b);
        public abstract void SetColorCu(int r, int g, int b);
        public abstract void SetColorAg(int r, int g, int b);
        public abstract void SetColorCd(int r, int g, int b);
        public abstract void SetColorAu(int r, int g, int b);
        public abstract void SetColorHg(int r, int g, int b);
        public abstract void SetColorHalogen(int r, int g, int b);
        public abstract void SetColorOther(int r, int g, int b);
        /// <summary>
        /// Bond length sizes are ints, here and in SetMaxBondLengthSize, while the thickness,
        /// widths and hash spacing of bonds further down are doubles.
        /// </summary>
        public abstract void SetBondLengthSize(int bondLengthSize);
        /// <summary>
        /// Aromatic ring display, like the other enum-typed options, is chosen by an int cast to
        /// its member-less enum.
        /// </summary>
        public abstract void SetAromaticRingDisplay(AromaticRingDisplay aromRingDisplay);
        public abstract void SetCrossedUnknownDoubleBonds(bool crossedUnknownDouble);
        public abstract void SetDrawFunctionalGroups(bool drawFunctionalGroups);
        /// <summary>
        /// Takes a directory path, unlike SetDisplayAbbreviationsFilePath below, which takes the
        /// path of one file.
        /// </summary>
        public abstract void SetFunctionalGroupQueryDirPath(string functionalGroupQueryDirPath);
        public abstract void SetAtomLabelsScaleFactor(double scale);
        public abstract void SetHighlightAtomMode(HighlightAtomMode mode);
        /// <summary>
        /// Hydrogen display is split into three bools, for all, hetero and terminal carbon
        /// hydrogens, each set by its own call.
        /// </summary>
        public abstract void SetDisplayAllHydrogens(bool display);
        public abstract void SetDisplayHeteroHydrogens(bool display);
        public abstract void SetDisplayTerminalCarbonHydrogens(bool display);
        public abstract void SetAtomLabelPadding(int atomLabelPadding);
        /// <summary>
        /// The atom display switches from here to SetAtomDisplay2H3H are independent bools, so
        /// enabling several takes one call each.
        /// </summary>
        public abstract void SetAtomDisplayCharge(bool display);
        public abstract void SetAtomDisplayValence(bool display);
        public abstract void SetAtomDisplayStarAtomAsZigZag(bool display);
        public abstract void SetAtomDisplayPolAtomsAsCircles(bool display);
        public abstract void SetAtomDisplay2H3H(bool display);
        /// <summary>
        /// The only atom option given as a string property name rather than as a flag or a number.
        /// </summary>
        public abstract void SetAtomAttributeProperty(string atomAttributeProperty);
        public abstract void SetIncludeDoubleBondsInSmallRings(bool include);
        public abstract void SetBondThickness(double thickness);
        public abstract void SetDoubleBondWidth(double width);
        public abstract void SetWedgeBondWidth(double width);
        public abstract void SetSpacingOfDownBondHashes(double spacing);
        public abstract void SetDrawBondQueryLabels(bool display);
        public abstract void SetPositionBondLabelsOnTop(bool onTop);
        public abstract void SetHighlightBondMode(HighlightBondMode mode);
        public abstract void SetAntialiasing(bool antialiasing);
        public abstract void SetTransparent(bool transparent);
        public abstract void SetHapticBondDisplay(HapticBondLine hapticBondLine);
        public abstract void SetMarkushAttachmentPointShape(MarkushPointShape shape);
        /// <summary>
        /// Four numbered Markush colours, each set by its own call with an RGB triple.
        /// </summary>
        public abstract void SetMarkushColor1(int r, int g, int b);
        public abstract void SetMarkushColor2(int r, int g, int b);
        public abstract void SetMarkushColor3(int r, int g, int b);
        public abstract void SetMarkushColor4(int r, int g, int b);
        public abstract void SetReactionDisplayAtomAtomMapping(bool display);
        public abstract void SetReactionDisplayStereoMarkers(bool display);
        /// <summary>
        /// Reacting centre marks use a member-less enum, while the two reaction settings just above
        /// are plain bools.
        /// </summary>
        public abstract void SetReactingCenterMarksDisplay(ReactingCenterDisplay reactingCenterDisplay);
        public abstract void SetRgroupAttachmentPointShape(RgroupAttachmentPointShape shape);
        public abstract void SetMaximumNumberOfRgroupMembersToDisplay(int maxMembers);
        public abstract void SetHydrogenBondColor(int r, int g, int b);
        public abstract void SetDativeBondColor(int r, int g, int b);
        public abstract void SetMoleculeScaling(MolScalingMode scalingMode);
        public abstract void SetMaxBondLengthSize(int maxBondLength);
        public abstract void SetMaxImageSize(int maxImageSize);
        /// <summary>
        /// Chirality labels, and the R and S labels further down, arrive as one string each; how
        /// that string is split is left to the subclass.
        /// </summary>
        public abstract void SetChiralityLabels(string labels);
        public abstract void SetChiralityLabelMode(ChiralityLabelMode mode);
        public abstract void SetDisplayAbbreviationsFilePath(string filepath);
        public abstract void SetColorStereoCentersAbs(int r, int g, int b);
        public abstract void SetColorStereoCentersAnd(int r, int g, int b);
        public abstract void SetColorStereoCentersOr(int r, int g, int b);
        public abstract void SetStereoCentersColorMode(StereoCenterColorMode colorMode);
        /// <summary>
        /// The only setter that takes two flags at once: one for all stereogenic centre labels and
        /// one for the Abs ones.
        /// </summary>
        public abstract void SetDisplayStereogenicCentersLabels(bool displayAll, bool displayAbs);
        public abstract void SetRAndSLabels(string labels);
        /// <summary>
        /// The setters from here on are for sequence display: chain and crosslink colours as RGB
        /// triples, block size and wrap length as ints, spacings as doubles and numbering as bools.
        /// </summary>
        public abstract void SetShowSequenceView(bool showSeqView);
        public abstract void SetFirstChainColor(int r, int g, int b);
        public abstract void SetSecondChainColor(int r, int g, int b);
        public abstract void SetOtherChainColor(int r, int g, int b);
        public abstract void SetMutationsColor(int r, int g, int b);
        public abstract void SetModificationsColor(int r, int g, int b);
        public abstract void SetDefaultCrosslinksColor(int r, int g, int b);
        public abstract void SetDisulfideCrosslinksColor(int r, int g, int b);
        public abstract void SetLactamCrosslinksColor(int r, int g, int b);
        public abstract void SetLactoneCrosslinksColor(int r, int g, int b);
        /// <summary>
        /// Block size and wrap length are both int counts, while the three spacing setters below
        /// take doubles.
        /// </summary>
        public abstract void SetSequenceBlockSize(int blockSize);
        public abstract void SetSequenceWrapLength(int wrapLength);
        public abstract void SetSpacingBetweenSequenceLabels(double spacing);
        public abstract void SetSpacingBetweenSequenceBlocks(double spacing);
        public abstract void SetSpacingBetweenSequenceLines(double spacing);
        public abstract void SetDisplaySequenceBlockNumbers(bool display);
        public abstract void SetDisplaySequenceLineNumbers(bool display);
        /// <summary>
        /// The last four setters are single flags for expanded sequence structures and
        /// inter-residue bonds.
        /// </summary>
        public abstract void SetShowExpandedSequenceStructure(bool show);
        public abstract void SetCalc2DCoordsForExpandedResidues(bool flag);
        public abstract void SetShowSUPWithExpandedFlag(bool flag);
        public abstract void SetDisplayInterResidueBondsNonSequenceView(bool flag);
    }
}
