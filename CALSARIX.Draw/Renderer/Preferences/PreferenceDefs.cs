/*
 * Declares COM-visible enumerations for drawing preferences: stereochemistry, stereo labels and
 * groups, structure scaling, template editing and display, measurement units and star atoms. Each
 * enum carries a fixed Guid so its COM type identity stays constant. Values marked
 * Browsable(false) stay out of property grids.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CALSARIX.Draw.Renderer.Preferences
{
    [ComVisible(true), Guid("FD34F4AF-C614-4c13-ACD8-8001D769CBD5")]
    public enum StereoChemistryModeEnum
    {
        Absolute,
        And,
    }

    /// <summary>
    /// Flags is set, but the values overlap rather than being single bits: Off is 3 (On 2 | Classic
    /// 1), Enhanced 6, ChiralOnly 7, AbsOnly 8 and Both 9. So Off also passes HasFlag(On) and
    /// HasFlag(Classic), and because IUPAC is 0, HasFlag(IUPAC) is true for every value. Equality
    /// tests tell the modes apart where HasFlag cannot.
    /// </summary>
    [Flags]
    [ComVisible(true), Guid("19E6B990-0B3C-4a24-AA65-A2D508FB32BF")]
    public enum StereoLabelsDisplayMode
    {
        IUPAC       = 0,
        Classic     = 1,
        On          = 1 << 1,
        Off         = 1 << 1 | 1,
        [Browsable(false)]
        Enhanced    = 1 << 1 | 1 << 2,
        [Obsolete("ChiralOnly is obsolete")]
        [Browsable(false)]
        ChiralOnly  = 1 << 1 | 1 << 2 | 1,
        [Obsolete("AbsOnly is obsolete")]
        [Browsable(false)]
        AbsOnly     = 1 << 3,
        [Obsolete("Both is obsolete")]
        [Browsable(false)]
        Both        = 1 << 3 | 1,
    }

    [ComVisible(true), Guid("36A09175-89E7-4719-B906-2FDBB9222D56")]
    public enum StructureScalingMode
    {
        ScaleToFitBox = 1,
        ScaleToStdBond = 2,
        ScaleToStdBondAbs = 3,
    }

    [ComVisible(true), Guid("0DBF5D65-20BD-4f9f-9C18-8B7EE06263FA")]
    public enum TemplateEditorInvokingGestures
    {
        DoubleClick,
        RightClick,
    }

    [ComVisible(true), Guid("13D2FB53-D5BE-4338-AA18-E07097E53968")]
    public enum TemplatesDisplayStyle
    {
        Classic = 1,
        Modern = 2,
        [Browsable(false)]
        None = 3,
    }

    [ComVisible(true), Guid("304DE5EC-0977-49a6-8031-A3F683F97822")]
    public enum Units
    {
        /// <summary>
        /// Empty is -1, which lies outside the 0 to 3 range used by the real units.
        /// </summary>
        Empty = -1,
        Cm = 0,
        Inch = 1,
        Point = 2,
        Decipoint = 3,
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    [ComVisible(true), Guid("67D5F20E-6341-4051-87C7-22B00A1B856A")]
    public enum StarAtomDisplayMode
    {
        Star,
        ZigZag,
    }

    [ComVisible(true), Guid("051076B6-A340-4a04-BD9F-2837D06F7E6C")]
    public enum StereoGroupDisplayMode
    {
        Off,
        BondsOnly,
        LabelsOnly,
        LabelsAndBonds
    }

}
