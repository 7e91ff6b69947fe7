/*
 * Wraps a native picture-rendering object through P/Invoke so that molecules and reactions can be
 * rendered to image bytes. The constructor creates the native object and a PPException, and keeps
 * both handles in fields. Each public setter forwards one display option to the native object by
 * its handle; colour setters first turn three integers into an "r,g,b" string. The two
 * CalculatePicture overloads pass the native handle of the molecule or reaction, read back a
 * pointer and a length, and raise the stored exception when the native call returns 0. Dispose
 * releases both objects, so it should come after all setter and render calls.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    /// <summary>
    /// Concrete CalcPicture that keeps no option values itself: every override ends in a native
    /// call that carries m_handle, so the option state exists only inside the native object.
    /// </summary>
    class PPCalcPicture : CalcPicture
    {
        /// <summary>
        /// Native object handle: 0 until the constructor stores the result of PPCalcPicture_create,
        /// and -1 after Dispose. Dispose calls destroy only while the value is above 0, so it is
        /// freed at most once.
        /// </summary>
        int m_handle = 0;
        /// <summary>
        /// Error object whose native handle goes into each render call. When a render returns 0,
        /// Throw is called on it to raise the error. It is null after Dispose.
        /// </summary>
        PPException m_ppException = null;

        /// <summary>
        /// Allocates the native picture object and returns the integer handle that every other
        /// import in this class takes as its first argument.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern int PPCalcPicture_create();
        
        /// <summary>
        /// Frees the native object for a handle; Dispose is the only caller and it only passes
        /// handles above 0.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern int PPCalcPicture_destroy(int handle);
        
        /// <summary>
        /// Renders a molecule. The native side sets the out pointer and byte count for the image,
        /// and returns 0 on failure, in which case the exception handle holds the error.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern int PPCalcPicture_GetMolecularPicture_JNA(int handle, int molhandle, out IntPtr molecularImageBytes, out int molecularImageBytesLength, int exceptionHandle);
        
        /// <summary>
        /// Reaction counterpart of the molecular import, with the same signature. The second
        /// argument carries a reaction handle, despite its parameter name.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern int PPCalcPicture_GetReactionPicture_JNA(int handle, int molhandle, out IntPtr molecularImageBytes, out int molecularImageBytesLength, int exceptionHandle);

        /// <summary>
        /// String parameters marked LPStr are marshalled as null-terminated ANSI strings, so
        /// characters outside the ANSI code page may not reach the native side intact.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSVGFont(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string svgfont);

        /// <summary>
        /// Font-size values cross the boundary as doubles and are not range-checked on the managed
        /// side.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetFixedFontSizeToDrawLabels(int handle, double fixedFontSize);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMinFontSizeToDrawLabels(int handle, double minFontSize);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetCaptionFontSize(int handle, double fontSize);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetChemistryLabelsFont(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string font);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetCaptionsFont(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string font);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetStereoConfigurationFont(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string font);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSequenceLabelFont(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string font);
        
        /// <summary>
        /// Takes the integer value of a CalcPicture.ImageType member. The wrapper casts the enum
        /// directly, so the enum values must match what the native side expects.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetImageType(int handle, int imageType);
        
        /// <summary>
        /// Image size is sent as a plain int; zero or negative values are not filtered here.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetImageSize(int handle, int imageSize);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetWidthToHeightRatio(int handle, double wToH);
        
        /// <summary>
        /// This import and the two colour imports after it carry no explicit MarshalAs. Their
        /// strings therefore use the default DllImport string marshalling rather than the explicit
        /// LPStr used elsewhere.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetCaptionProperty(int handle, string captionProperty);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetBackgroundColor(int handle, string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetForegroundColor(int handle, string colorString);
        
        /// <summary>
        /// bool parameters without MarshalAs are marshalled by default as 4-byte Win32 BOOL values,
        /// which the native functions must accept.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetUseColor(int handle, bool useColor);
        
        /// <summary>
        /// Element colour imports from here through SetColorHg take the "r,g,b" string built by
        /// GetColorStringFromRGB, not three separate integers.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorH(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorLi(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorB(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorC(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorN(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorO(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorF(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorNa(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorMg(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorAl(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorSi(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorP(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorS(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorCl(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorK(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorCa(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorSe(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorBr(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorSn(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorI(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorFe(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorCu(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorAg(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorCd(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorAu(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorHg(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        /// <summary>
        /// Group colours for halogens and for every element without its own setter; the native side
        /// decides how these interact with the per-element colours.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorHalogen(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorOther(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorString);
        
        /// <summary>
        /// Bond length and the related size options are integers, passed through unchanged.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetBondLengthSize(int handle, int bondLengthSize);
        
        /// <summary>
        /// Aromatic ring display mode arrives as the int value of a CalcPicture enum member.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAromaticRingDisplay(int handle, int aromRingDisplay);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetCrossedUnknownDoubleBonds(int handle, bool crossedUnknownDouble);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDrawFunctionalGroups(int handle, bool drawFunctionalGroups);

        /// <summary>
        /// Directory path string sent as ANSI. The path is not checked for existence on the managed
        /// side.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetFunctionalGroupQueryDirPath(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string functionalGroupQueryDirPath);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomLabelsScaleFactor(int handle, double scale);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetHighlightAtomMode(int handle, int highlightAtomMode);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplayAllHydrogens(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplayHeteroHydrogens(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplayTerminalCarbonHydrogens(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomLabelPadding(int handle, int atomLabelPadding);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomDisplayCharge(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomDisplayValence(int handle, bool display);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomDisplayStarAtomAsZigZag(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomDisplayPolAtomsAsCircles(int handle, bool display);

        /// <summary>
        /// Display flags for atoms are individual bool imports, one native call per flag.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomDisplay2H3H(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAtomAttributeProperty(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string atomAttributeProperty);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetIncludeDoubleBondsInSmallRings(int handle, bool include);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetBondThickness(int handle, double thickness);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDoubleBondWidth(int handle, double width);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetWedgeBondWidth(int handle, double width);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSpacingOfDownBondHashes(int handle, double spacing);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDrawBondQueryLabels(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetPositionBondLabelsOnTop(int handle, bool onTop);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetHighlightBondMode(int handle, int highlightBondMode);
        
        /// <summary>
        /// Unlike the other on/off options, antialiasing is declared with an int parameter. The
        /// wrapper converts its bool argument to 1 or 0 before the call.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetAntialiasing(int handle, int antialiasing);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetTransparent(int handle, bool isTransparent);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetHapticBondDisplay(int handle, int hapticBondDisplay);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMarkushAttachmentPointShape(int handle, int markushAttachmentPointShape);
        
        /// <summary>
        /// The four Markush colour slots are separate entry points, each taking an "r,g,b" string.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMarkushColor1(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMarkushColor2(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMarkushColor3(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMarkushColor4(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        /// <summary>
        /// Reaction-only display flags; they are forwarded in the same way as the molecule options.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetReactionDisplayAtomAtomMapping(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetReactionDisplayStereoMarkers(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetReactingCenterMarksDisplay(int handle, int reactingCenterMarksDisplay);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetRgroupAttachmentPointShape(int handle, int rgroupAttachmentPointShape);
        
        /// <summary>
        /// Count limit passed as a raw int with no lower or upper bound applied here.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMaximumNumberOfRgroupMembersToDisplay(int handle, int maxMembers);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetHydrogenBondColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDativeBondColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);
        
        /// <summary>
        /// Scaling mode is the int value of CalcPicture.MolScalingMode.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMoleculeScaling(int handle, int scalingMode);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMaxBondLengthSize(int handle, int maxBondLength);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMaxImageSize(int handle, int maxImageSize);

        /// <summary>
        /// Chirality label text is passed as a single ANSI string; any internal format is
        /// interpreted natively.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetChiralityLabels(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string labels);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetChiralityLabelMode(int handle, int chiralityLabelsMode);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplayAbbreviationsFilePath(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string filepath);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorStereoCentersAbs(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorAbs);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorStereoCentersAnd(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorAnd);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetColorStereoCentersOr(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string colorOr);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetStereoCentersColorMode(int handle, int colorMode);

        /// <summary>
        /// Takes two independent flags in one call, so both must be supplied together whenever
        /// either one changes.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplayStereogenicCentersLabels(int handle, bool displayAll, bool displayAbs);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetRAndSLabels(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string labels);

        /// <summary>
        /// Imports from here to the end configure sequence-view rendering, including chain colours,
        /// crosslink colours, block and line layout, and expanded residues.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetShowSequenceView(int handle, bool show);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetFirstChainColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSecondChainColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetOtherChainColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetMutationsColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetModificationsColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDefaultCrosslinksColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisulfideCrosslinksColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetLactamCrosslinksColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetLactoneCrosslinksColor(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string color);
        
        /// <summary>
        /// Block size and wrap length are integers, while the spacing imports below take doubles.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSequenceBlockSize(int handle, int blockSize);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSequenceWrapLength(int handle, int wrapLength);
        
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSpacingBetweenSequenceLabels(int handle, double spacing);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSpacingBetweenSequenceBlocks(int handle, double spacing);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetSpacingBetweenSequenceLines(int handle, double spacing);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplaySequenceBlockNumbers(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplaySequenceLineNumbers(int handle, bool display);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetShowExpandedSequenceStructure(int handle, bool show);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetCalc2DCoordsForExpandedResidues(int handle, bool flag);

        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetShowSUPWithExpandedFlag(int handle, bool flag);

        /// <summary>
        /// Last native option. It takes a single bool flag, marshalled as a 4-byte BOOL like the
        /// others.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPCalcPicture_SetDisplayInterResidueBondsNonSequenceView(int handle, bool flag);

        /// <summary>
        /// Both native objects are created up front, so every setter and render call on a live
        /// instance has valid handles to pass.
        /// </summary>
        public PPCalcPicture()
        {
            // The returned handle is stored as-is. Dispose checks it against 0 before destroying
            // it.
            m_handle = PPCalcPicture_create();
            // Created once per picture object and reused across all render calls, so an error from
            // one render uses the same exception object as the next.
            m_ppException = new PPException();
        }
        
        /// <summary>
        /// The finalizer runs the same cleanup as an explicit Dispose. Because Dispose resets the
        /// handle to -1 and nulls the exception field, a finalizer run after an explicit Dispose
        /// skips both releases.
        /// </summary>
        ~PPCalcPicture()
        {
            Dispose();
        }

        /// <summary>
        /// Releases the native picture object, then the exception object. It can be called
        /// repeatedly: later calls find the handle at -1 and the field null, and do nothing.
        /// </summary>
        public override void Dispose()
        {
            // Only positive handles are destroyed; 0 (never created) and -1 (already disposed) are
            // skipped.
            if (m_handle > 0)
                PPCalcPicture_destroy(m_handle);
            // Marks the object as disposed, so later Dispose calls and the finalizer skip the
            // destroy call. GetHandle returns -1 from then on.
            m_handle = -1;
            // A null check is needed because a previous Dispose has already cleared this field.
            if (m_ppException != null)
            {
                m_ppException.Dispose();
                m_ppException = null;
            }
        }

        /// <summary>
        /// Returns the raw native handle: a positive value while the object is live, and -1 after
        /// Dispose.
        /// </summary>
        public int GetHandle()
        {
            return m_handle;
        }
        
        /// <summary>
        /// Builds the colour string sent to every colour import. For example, (255, 128, 0) gives
        /// "255,128,0". Values are not clamped, so -1 or 300 are sent as written.
        /// </summary>
        string GetColorStringFromRGB(int r, int g, int b)
        {
            return String.Concat(r, ",", g, ",", b);
        }

        /// <summary>
        /// Renders a molecule to bytes. The molecule must be a PPMolecule, because its native
        /// handle is what the native function reads. Native failure is reported through the stored
        /// exception object.
        /// </summary>
        public override byte[] CalculatePicture(Molecule mol)
        {            
            // The pointer, length and status are declared outside the try block because they are
            // used after it.
            IntPtr ptr;
            int dataLength;
            int ret;            
            try
            {
                // A Molecule that is not a PPMolecule throws InvalidCastException here; the catch
                // below turns it into an SEHException.
                PPMolecule ppmol = (PPMolecule)mol;
                // After Dispose, m_ppException is null, so GetHandle throws NullReferenceException
                // here. That exception is also wrapped by the catch below.
                ret = PPCalcPicture_GetMolecularPicture_JNA(m_handle, ppmol.GetHandle(), out ptr, out dataLength, m_ppException.GetHandle());
            }
            catch(Exception e)
            {
                // Any managed exception from the cast or the call, such as a missing library or
                // entry point, becomes an SEHException. Only the original message is kept, not the
                // original exception object.
                throw new System.Runtime.InteropServices.SEHException("Failed to get molecular picture: " + e.Message);
            }
            // A return of 0 means the native render failed. The exception is raised outside the
            // try block, so it reaches the caller without being wrapped in SEHException.
            if (ret == 0)
                m_ppException.Throw();
            // Turns the native pointer and byte count into the managed byte array returned to the
            // caller; the image format follows the last SetImageType call.
            return NativeUtils.GetBytesFromIntPtr(ptr, dataLength);
        }

        /// <summary>
        /// Reaction counterpart of the molecule overload, with the same cast, wrapping and error
        /// rules, using PPReaction and the reaction import.
        /// </summary>
        public override byte[] CalculatePicture(Reaction rxn)
        {
            IntPtr ptr;
            int dataLength;
            int ret;            
            try
            {
                // A Reaction that is not a PPReaction fails the cast here and is reported as an
                // SEHException.
                PPReaction pprxn = (PPReaction)rxn;
                ret = PPCalcPicture_GetReactionPicture_JNA(m_handle, pprxn.GetHandle(), out ptr, out dataLength, m_ppException.GetHandle());
            }
            catch(Exception e)
            {
                // As in the molecule overload, only the message text of the caught exception
                // survives in the new SEHException.
                throw new System.Runtime.InteropServices.SEHException("Failed to get reaction picture: " + e.Message);
            }
            if (ret == 0)
                m_ppException.Throw();
            return NativeUtils.GetBytesFromIntPtr(ptr, dataLength);
        }

        /// <summary>
        /// Setters from here on take effect only on the native object. Nothing is stored in managed
        /// fields, so the current values cannot be read back from this class.
        /// </summary>
        public override void SetSVGFont(string svgFont)
        {
            PPCalcPicture_SetSVGFont(m_handle, svgFont);
        }

        public override void SetFixedFontSizeToDrawLabels(double fixedFontSize)
        {
            PPCalcPicture_SetFixedFontSizeToDrawLabels(m_handle, fixedFontSize);
        }

        public override void SetMinFontSizeToDrawLabels(double minFontSize)
        {
            PPCalcPicture_SetMinFontSizeToDrawLabels(m_handle, minFontSize);
        }

        public override void SetCaptionFontSize(double fontSize)
        {
            PPCalcPicture_SetCaptionFontSize(m_handle, fontSize);
        }

        public override void SetChemistryLabelsFont(string font)
        {
            PPCalcPicture_SetChemistryLabelsFont(m_handle, font);
        }

        public override void SetCaptionsFont(string font)
        {
            PPCalcPicture_SetCaptionsFont(m_handle, font);
        }

        public override void SetStereoConfigurationFont(string font)
        {
            PPCalcPicture_SetStereoConfigurationFont(m_handle, font);
        }

        public override void SetSequenceLabelFont(string font)
        {
            PPCalcPicture_SetSequenceLabelFont(m_handle, font);
        }

        /// <summary>
        /// Passes the enum's underlying int value, so changing member values in
        /// CalcPicture.ImageType changes what the native side receives.
        /// </summary>
        public override void SetImageType(CalcPicture.ImageType imageType)
        {
            PPCalcPicture_SetImageType(m_handle, (int)imageType);
        }

        public override void SetImageSize(int imageSize)
        {
            PPCalcPicture_SetImageSize(m_handle, imageSize);
        }

        public override void SetWidthToHeightRatio(double wToH)
        {
            PPCalcPicture_SetWidthToHeightRatio(m_handle, wToH);
        }

        public override void SetCaptionProperty(string captionProperty)
        {
            PPCalcPicture_SetCaptionProperty(m_handle, captionProperty);
        }

        /// <summary>
        /// Background and foreground colours go through the same "r,g,b" conversion as the element
        /// colours, before reaching imports that use default string marshalling.
        /// </summary>
        public override void SetBackgroundColor(int r, int g, int b)
        {
            PPCalcPicture_SetBackgroundColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetForegroundColor(int r, int g, int b)
        {
            PPCalcPicture_SetForegroundColor(m_handle, GetColorStringFromRGB(r, g, b));

        }

        public override void SetUseColor(bool useColor)
        {
            PPCalcPicture_SetUseColor(m_handle, useColor);
        }

        /// <summary>
        /// Each per-element colour setter follows the same pattern: format r, g, b as one string,
        /// then pass it with the handle. For example, SetColorH(0, 0, 255) sends "0,0,255".
        /// </summary>
        public override void SetColorH(int r, int g, int b)
        {
            PPCalcPicture_SetColorH(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorLi(int r, int g, int b)
        {
            PPCalcPicture_SetColorLi(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorB(int r, int g, int b)
        {
            PPCalcPicture_SetColorB(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorC(int r, int g, int b)
        {
            PPCalcPicture_SetColorC(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorN(int r, int g, int b)
        {
            PPCalcPicture_SetColorN(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorO(int r, int g, int b)
        {
            PPCalcPicture_SetColorO(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorF(int r, int g, int b)
        {
            PPCalcPicture_SetColorF(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorNa(int r, int g, int b)
        {
            PPCalcPicture_SetColorNa(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorMg(int r, int g, int b)
        {
            PPCalcPicture_SetColorMg(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorAl(int r, int g, int b)
        {
            PPCalcPicture_SetColorAl(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorSi(int r, int g, int b)
        {
            PPCalcPicture_SetColorSi(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorP(int r, int g, int b)
        {
            PPCalcPicture_SetColorP(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorS(int r, int g, int b)
        {
            PPCalcPicture_SetColorS(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorCl(int r, int g, int b)
        {
            PPCalcPicture_SetColorCl(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorK(int r, int g, int b)
        {
            PPCalcPicture_SetColorK(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorCa(int r, int g, int b)
        {
            PPCalcPicture_SetColorCa(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorSe(int r, int g, int b)
        {
            PPCalcPicture_SetColorSe(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorBr(int r, int g, int b)
        {
            PPCalcPicture_SetColorBr(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorSn(int r, int g, int b)
        {
            PPCalcPicture_SetColorSn(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorI(int r, int g, int b)
        {
            PPCalcPicture_SetColorI(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorFe(int r, int g, int b)
        {
            PPCalcPicture_SetColorFe(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorCu(int r, int g, int b)
        {
            PPCalcPicture_SetColorCu(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorAg(int r, int g, int b)
        {
            PPCalcPicture_SetColorAg(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorCd(int r, int g, int b)
        {
            PPCalcPicture_SetColorCd(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorAu(int r, int g, int b)
        {
            PPCalcPicture_SetColorAu(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorHg(int r, int g, int b)
        {
            PPCalcPicture_SetColorHg(m_handle, GetColorStringFromRGB(r, g, b));
        }

        /// <summary>
        /// Sets the shared halogen colour; SetColorOther below covers the remaining elements.
        /// </summary>
        public override void SetColorHalogen(int r, int g, int b)
        {
            PPCalcPicture_SetColorHalogen(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorOther(int r, int g, int b)
        {
            PPCalcPicture_SetColorOther(m_handle, GetColorStringFromRGB(r, g, b));
        }

        /// <summary>
        /// Bond length is passed unchanged; SetMaxBondLengthSize further down sends a separate
        /// upper limit.
        /// </summary>
        public override void SetBondLengthSize(int bondLengthSize)
        {
            PPCalcPicture_SetBondLengthSize(m_handle, bondLengthSize);
        }

        /// <summary>
        /// Enum-typed options are cast to int before crossing the boundary, as with the image type.
        /// </summary>
        public override void SetAromaticRingDisplay(CalcPicture.AromaticRingDisplay aromRingDisplay)
        {
            PPCalcPicture_SetAromaticRingDisplay(m_handle, (int)aromRingDisplay);
        }

        public override void SetCrossedUnknownDoubleBonds(bool crossedUnknownDouble)
        {
            PPCalcPicture_SetCrossedUnknownDoubleBonds(m_handle, crossedUnknownDouble);
        }

        public override void SetDrawFunctionalGroups(bool drawFunctionalGroups)
        {
            PPCalcPicture_SetDrawFunctionalGroups(m_handle, drawFunctionalGroups);
        }

        /// <summary>
        /// The directory path is sent as given. Whether relative paths work depends on the native
        /// side's working directory.
        /// </summary>
        public override void SetFunctionalGroupQueryDirPath(string functionalGroupQueryDirPath)
        {
            PPCalcPicture_SetFunctionalGroupQueryDirPath(m_handle, functionalGroupQueryDirPath);
        }

        
        public override void SetAtomLabelsScaleFactor(double scale)
        {
            PPCalcPicture_SetAtomLabelsScaleFactor(m_handle, scale);
        }

        public override void SetHighlightAtomMode(CalcPicture.HighlightAtomMode mode)
        {
            PPCalcPicture_SetHighlightAtomMode(m_handle, (int)mode);
        }

        public override void SetDisplayAllHydrogens(bool display)
        {
            PPCalcPicture_SetDisplayAllHydrogens(m_handle, display);
        }

        public override void SetDisplayHeteroHydrogens(bool display)
        {
            PPCalcPicture_SetDisplayHeteroHydrogens(m_handle, display);
        }

        /// <summary>
        /// Same forwarding as the other display flags, even though the modifier order is written as
        /// "override public".
        /// </summary>
        override public void SetDisplayTerminalCarbonHydrogens(bool display)
        {
            PPCalcPicture_SetDisplayTerminalCarbonHydrogens(m_handle, display);
        }

        public override void SetAtomLabelPadding(int atomLabelPadding)
        {
            PPCalcPicture_SetAtomLabelPadding(m_handle, atomLabelPadding);
        }

        public override void SetAtomDisplayCharge(bool display)
        {
            PPCalcPicture_SetAtomDisplayCharge(m_handle, display);
        }

        public override void SetAtomDisplayValence(bool display)
        {
            PPCalcPicture_SetAtomDisplayValence(m_handle, display);
        }

        public override void SetAtomDisplayStarAtomAsZigZag(bool display)
        {
            PPCalcPicture_SetAtomDisplayStarAtomAsZigZag(m_handle, display);
        }

        public override void SetAtomDisplayPolAtomsAsCircles(bool display)
        {
            PPCalcPicture_SetAtomDisplayPolAtomsAsCircles(m_handle, display);
        }

        public override void SetAtomDisplay2H3H(bool display)
        {
            PPCalcPicture_SetAtomDisplay2H3H(m_handle, display);

        }

        public override void SetAtomAttributeProperty(string atomAttributeProperty)
        {
            PPCalcPicture_SetAtomAttributeProperty(m_handle, atomAttributeProperty);
        }

        public override void SetIncludeDoubleBondsInSmallRings(bool include)
        {
            PPCalcPicture_SetIncludeDoubleBondsInSmallRings(m_handle, include);
        }

        public override void SetBondThickness(double thickness)
        {
            PPCalcPicture_SetBondThickness(m_handle, thickness);
        }

        public override void SetDoubleBondWidth(double width)
        {
            PPCalcPicture_SetDoubleBondWidth(m_handle, width);
        }

        public override void SetWedgeBondWidth(double width)
        {
            PPCalcPicture_SetWedgeBondWidth(m_handle, width);
        }

        public override void SetSpacingOfDownBondHashes(double spacing)
        {
            PPCalcPicture_SetSpacingOfDownBondHashes(m_handle, spacing);
        }

        public override void SetDrawBondQueryLabels(bool display)
        {
            PPCalcPicture_SetDrawBondQueryLabels(m_handle, display);
        }

        public override void SetPositionBondLabelsOnTop(bool onTop)
        {
            PPCalcPicture_SetPositionBondLabelsOnTop(m_handle, onTop);
        }

        public override void SetHighlightBondMode(CalcPicture.HighlightBondMode mode)
        {
            PPCalcPicture_SetHighlightBondMode(m_handle, (int)mode);
        }

        /// <summary>
        /// Converts the managed bool to the int the native import declares.
        /// </summary>
        public override void SetAntialiasing(bool antialiasing)
        {
            // true becomes 1 and false becomes 0; no other values are ever sent.
            int antialiasingint = antialiasing ? 1 : 0;
            PPCalcPicture_SetAntialiasing(m_handle, antialiasingint);
        }

        public override void SetTransparent(bool transparent)
        {
            PPCalcPicture_SetTransparent(m_handle, transparent);
        }

        /// <summary>
        /// The haptic bond display option arrives as a CalcPicture.HapticBondLine value and is sent
        /// as its int.
        /// </summary>
        public override void SetHapticBondDisplay(CalcPicture.HapticBondLine hapticBondLine)
        {
            PPCalcPicture_SetHapticBondDisplay(m_handle, (int)hapticBondLine);
        }

        public override void SetMarkushAttachmentPointShape(CalcPicture.MarkushPointShape shape)
        {
            PPCalcPicture_SetMarkushAttachmentPointShape(m_handle, (int)shape);
        }

        /// <summary>
        /// Markush colours 1 to 4 each map to their own native slot, using the same "r,g,b" string
        /// conversion.
        /// </summary>
        public override void SetMarkushColor1(int r, int g, int b)
        {
            PPCalcPicture_SetMarkushColor1(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetMarkushColor2(int r, int g, int b)
        {
            PPCalcPicture_SetMarkushColor2(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetMarkushColor3(int r, int g, int b)
        {
            PPCalcPicture_SetMarkushColor3(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetMarkushColor4(int r, int g, int b)
        {
            PPCalcPicture_SetMarkushColor4(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetReactionDisplayAtomAtomMapping(bool display)
        {
            PPCalcPicture_SetReactionDisplayAtomAtomMapping(m_handle, display);
        }

        public override void SetReactionDisplayStereoMarkers(bool display)
        {
            PPCalcPicture_SetReactionDisplayStereoMarkers(m_handle, display);
        }

        /// <summary>
        /// The reacting-centre display option is sent as the int value of the enum member.
        /// </summary>
        public override void SetReactingCenterMarksDisplay(CalcPicture.ReactingCenterDisplay reactingCenterDisplay)
        {
            PPCalcPicture_SetReactingCenterMarksDisplay(m_handle, (int)reactingCenterDisplay);
        }

        public override void SetRgroupAttachmentPointShape(CalcPicture.RgroupAttachmentPointShape shape)
        {
            PPCalcPicture_SetRgroupAttachmentPointShape(m_handle, (int)shape);
        }

        public override void SetMaximumNumberOfRgroupMembersToDisplay(int maxMembers)
        {
            PPCalcPicture_SetMaximumNumberOfRgroupMembersToDisplay(m_handle, maxMembers);
        }

        public override void SetHydrogenBondColor(int r, int g, int b)
        {
            PPCalcPicture_SetHydrogenBondColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetDativeBondColor(int r, int g, int b)
        {
            PPCalcPicture_SetDativeBondColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        /// <summary>
        /// The scaling mode is cast to int. The size limits set just below are separate calls.
        /// </summary>
        public override void SetMoleculeScaling(CalcPicture.MolScalingMode scalingMode)
        {
            PPCalcPicture_SetMoleculeScaling(m_handle, (int)scalingMode);
        }

        public override void SetMaxBondLengthSize(int maxBondLength)
        {
            PPCalcPicture_SetMaxBondLengthSize(m_handle, maxBondLength);
        }

        public override void SetMaxImageSize(int maxImageSize)
        {
            PPCalcPicture_SetMaxImageSize(m_handle, maxImageSize);
        }

        public override void SetChiralityLabels(string labels)
        {
            // Uses GetHandle() instead of the field directly, which gives the same value: the live
            // handle, or -1 after Dispose.
            PPCalcPicture_SetChiralityLabels(GetHandle(), labels);
        }

        public override void SetChiralityLabelMode(CalcPicture.ChiralityLabelMode mode)
        {
            PPCalcPicture_SetChiralityLabelMode(GetHandle(), (int)mode);
        }

        public override void SetDisplayAbbreviationsFilePath(string filepath)
        {
            PPCalcPicture_SetDisplayAbbreviationsFilePath(GetHandle(), filepath);
        }

        /// <summary>
        /// Stereo-centre colours for the Abs, And and Or groups each take their own "r,g,b" string;
        /// SetStereoCentersColorMode selects how they are applied.
        /// </summary>
        public override void SetColorStereoCentersAbs(int r, int g, int b)
        {
            PPCalcPicture_SetColorStereoCentersAbs(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorStereoCentersAnd(int r, int g, int b)
        {
            PPCalcPicture_SetColorStereoCentersAnd(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetColorStereoCentersOr(int r, int g, int b)
        {
            PPCalcPicture_SetColorStereoCentersOr(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetStereoCentersColorMode(CalcPicture.StereoCenterColorMode colorMode)
        {
            PPCalcPicture_SetStereoCentersColorMode(m_handle, (int)colorMode);
        }

        /// <summary>
        /// Both flags are forwarded in a single native call.
        /// </summary>
        public override void SetDisplayStereogenicCentersLabels(bool displayAll, bool displayAbs)
        {
            PPCalcPicture_SetDisplayStereogenicCentersLabels(m_handle, displayAll, displayAbs);
        }

        /// <summary>
        /// The R and S label text is passed through unchanged as an ANSI string.
        /// </summary>
        public override void SetRAndSLabels(string labels)
        {
            PPCalcPicture_SetRAndSLabels(m_handle, labels);
        }

        /// <summary>
        /// Switches sequence-view rendering on or off. The sequence colour and layout setters below
        /// are forwarded regardless of this flag.
        /// </summary>
        public override void SetShowSequenceView(bool showSeqView)
        {
            PPCalcPicture_SetShowSequenceView(m_handle, showSeqView);
        }

        /// <summary>
        /// Chain colours for the first, second and remaining chains are separate calls, each taking
        /// an "r,g,b" string.
        /// </summary>
        public override void SetFirstChainColor(int r, int g, int b)
        {
            PPCalcPicture_SetFirstChainColor(m_handle, GetColorStringFromRGB(r, g, b));
        }
        
        public override void SetSecondChainColor(int r, int g, int b)
        {
            PPCalcPicture_SetSecondChainColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetOtherChainColor(int r, int g, int b)
        {
            PPCalcPicture_SetOtherChainColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetMutationsColor(int r, int g, int b)
        {
            PPCalcPicture_SetMutationsColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetModificationsColor(int r, int g, int b)
        {
            PPCalcPicture_SetModificationsColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetDefaultCrosslinksColor(int r, int g, int b)
        {
            PPCalcPicture_SetDefaultCrosslinksColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetDisulfideCrosslinksColor(int r, int g, int b)
        {
            PPCalcPicture_SetDisulfideCrosslinksColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        public override void SetLactamCrosslinksColor(int r, int g, int b)
        {
            PPCalcPicture_SetLactamCrosslinksColor(m_handle, GetColorStringFromRGB(r, g, b));
        }
        
        public override void SetLactoneCrosslinksColor(int r, int g, int b)
        {
            PPCalcPicture_SetLactoneCrosslinksColor(m_handle, GetColorStringFromRGB(r, g, b));
        }

        /// <summary>
        /// Sequence block size and wrap length are sent as raw ints, with no check that one fits
        /// inside the other.
        /// </summary>
        public override void SetSequenceBlockSize(int blockSize)
        {
            PPCalcPicture_SetSequenceBlockSize(m_handle, blockSize);
        }

        public override void SetSequenceWrapLength(int wrapLength)
        {
            PPCalcPicture_SetSequenceWrapLength(m_handle, wrapLength);
        }

        public override void SetSpacingBetweenSequenceLabels(double spacing)
        {
            PPCalcPicture_SetSpacingBetweenSequenceLabels(m_handle, spacing);
        }

        public override void SetSpacingBetweenSequenceBlocks(double spacing)
        {
            PPCalcPicture_SetSpacingBetweenSequenceBlocks(m_handle, spacing);
        }

        public override void SetSpacingBetweenSequenceLines(double spacing)
        {
            PPCalcPicture_SetSpacingBetweenSequenceLines(m_handle, spacing);
        }
        
        public override void SetDisplaySequenceBlockNumbers(bool display)
        {
            PPCalcPicture_SetDisplaySequenceBlockNumbers(m_handle, display);
        }

        public override void SetDisplaySequenceLineNumbers(bool display)
        {
            PPCalcPicture_SetDisplaySequenceLineNumbers(m_handle, display);
        }

        public override void SetShowExpandedSequenceStructure(bool show)
        {
            PPCalcPicture_SetShowExpandedSequenceStructure(m_handle, show);
        }

        public override void SetCalc2DCoordsForExpandedResidues(bool flag)
        {
            PPCalcPicture_SetCalc2DCoordsForExpandedResidues(m_handle, flag);
        }

        /// <summary>
        /// Plain bool forwarding, like the other expanded-sequence flags.
        /// </summary>
        public override void SetShowSUPWithExpandedFlag(bool flag)
        {
            PPCalcPicture_SetShowSUPWithExpandedFlag(m_handle, flag);
        }

        /// <summary>
        /// Last setter; like the others, it only forwards its flag to the native object by handle.
        /// </summary>
        public override void SetDisplayInterResidueBondsNonSequenceView(bool flag)
        {
            PPCalcPicture_SetDisplayInterResidueBondsNonSequenceView(m_handle, flag);
        }
    }
}
