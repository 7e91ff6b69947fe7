/*
 * Defines the COM-visible enums behind the display and editing preferences, each with its own
 * Guid, plus the PropertyEventHandler delegate. A member without an explicit number takes the next
 * value after the one before it, starting at 0, so inserting a member shifts every later value
 * that COM clients may have stored. Several enums are marked Flags and also name combined or zero
 * values.
 */
#region Using directives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Resources;
using System.Runtime.InteropServices;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Renderer;
#endregion Using directives

namespace CALSARIX.Draw.Renderer.Preferences
{
	/// <summary>
	/// ApplicationMode
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Guid("30A83B1C-6613-46c0-A733-93B9E5135E93")]
	[ComVisible(true)]
	public enum ApplicationMode
	{
		/// <summary>
		/// Ixlarix is 0 and so is default(ApplicationMode); MoleculeRenderer also starts its Mode
		/// field at Ixlarix.
		/// </summary>
		Ixlarix,
		Isis,
		Cs, ELM, // modes the renderers test
	}

	/// <summary>
	/// HydrogenDisplayMode
	/// </summary>
	[Flags]
	[Guid("2536559D-9EAA-4222-872C-36AF6ABEDF9C")]
	[ComVisible(true)]
	public enum HydrogenDisplayMode
	{
		/// <summary>
		/// HeteroOrTerminal equals Hetero | Terminal; All is a separate bit, so All | Hetero (5) is
		/// a valid value with no name.
		/// </summary>
		Off = 0x0,
		Hetero = 0x1,
		Terminal = 0x2,
		HeteroOrTerminal = 0x3,
		All = 0x4,
	}

	/// <summary>
	/// InternalTerminalGroupDisplay
	/// </summary>
	[Flags]
	[Guid("FA3E8DD4-B02B-43CB-BAD1-BAD71ED993FC")]
	[ComVisible(true)]
	public enum InternalTerminalGroupDisplay
	{
		Off = 0x0,
		ShortForm = 0x1,
		LongForm = 0x2,
	}

	/// <summary>
	/// InternalGroupDisplayMode
	/// </summary>
	[Flags]
	[Guid("944B3D74-214C-443c-9600-69B12A114DBC")]
	[ComVisible(true)]
	public enum InternalGroupDisplayMode
	{
		/// <summary>
		/// On is 0, the value with no bits set, so HasFlag(On) is true for every value and only an
		/// equality test tells On apart.
		/// </summary>
		On = 0x0,
		HideHydrogenOnly = 0x1,
		HideAll = 0x2
	}

	/// <summary>
	/// AtomAtomMappingDisplayMode
	/// </summary>
	[Flags]
	[Guid("09743ADA-0DB3-4ac5-9A9D-55C3A4A6FAD9")]
	[ComVisible(true)]
	public enum AtomAtomMappingDisplayMode
	{
		/// <summary>
		/// TagDataRenderer only checks for Off: any other value, including SolelyAtReactionCenter,
		/// moves a data tag 1.6 times further from an atom that carries a mapping number.
		/// </summary>
		Off = 0x0,
		On = 0x1,
		SolelyAtReactionCenter = 0x2,
	}

	/// <summary>
	/// BondChangeMarkerMode
	/// </summary>
	[Guid("981F70F7-3A4F-4de2-A727-73D9C5D2DDE4")]
	[ComVisible(true)]
	public enum BondChangeMarkerMode
	{
		/// <summary>
		/// Not marked Flags, yet AllMarks (3) equals HashMarks | Color numerically; Thicker (4)
		/// stands alone.
		/// </summary>
		Off = 0x00,
		HashMarks = 0x01,
		Color = 0x02,
		AllMarks = 0x03,
		Thicker = 0x04
	}

	/// <summary>
	/// AbbreviationDisplayMode
	/// </summary>
	[Guid("D6FF04BC-32A3-4dc6-8D28-431EDEA36D8D")]
	[ComVisible(true)]
	public enum AbbreviationDisplayMode
	{
		Abbreviated,
		Expanded
	}

	/// <summary>
	/// AttachmentDisplayMode
	/// </summary>
	[Guid("6C6EB6F3-A58E-4b54-A5E2-91C1A855C1A8")]
	[ComVisible(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum AttachmentDisplayMode
	{
		/// <summary>
		/// ArrowAndStar is 0 and LineAndZigZag is 1; AttachmentPointShape below has its own Guid
		/// and counts Circle, Square and Star from 0.
		/// </summary>
		ArrowAndStar,
		LineAndZigZag
	}

	[Guid("0AC918D8-A8DB-4693-85B1-3D534117C416")]
	[ComVisible(true)]
	public enum AttachmentPointShape
	{
		Circle,
		Square,
		Star
	}

	/// <summary>
	/// DefaultFileFormatMode
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Guid("DA82AFB9-E1EC-42df-8E88-2777B5CDD8F8")]
	[ComVisible(true)]
	public enum DefaultFileFormatMode
	{
		Automatic,
		SketchFormat
	}

	/// <summary>
	/// SketchStringEncodingMode
	/// </summary>
	[Guid("27355D5C-AF49-400f-9A9E-20B03D913C06")]
	[ComVisible(true)]
	public enum SketchStringEncodingMode
	{
		/// <summary>
		/// Values run 0 to 3 in declaration order, so Local is the default.
		/// </summary>
		Local,
		Utf8,
		S_Jis,
		Windows_1252
	}

	/// <summary>
	/// SketchHeaderPropertyMode
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	[Guid("AB92C916-375A-4045-A7E1-5F83B4C3D13D")]
	[ComVisible(true)]
	public enum SketchHeaderPropertyMode
	{
		FollowHeaderProps,
		IgnoreHeaderProps,
		Ask
	}

	/// <summary>
	/// PropertyEventHandler
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public delegate void PropertyEventHandler(object sender, PropertyEventArgs e);

	/// <summary>
	/// DefaultDrawingTool
	/// </summary>
	[Guid("021BC3E4-3046-4669-A7B4-5DAB9FFFA147")]
	[ComVisible(true)]
	public enum DefaultDrawingTool
	{
		/// <summary>
		/// Starts at 1, so default(DefaultDrawingTool), which is 0, has no name.
		/// </summary>
		Automatic = 1,
		LassoTool = 2,
		SequenceTool = 3
	}

	/// <summary>
	/// HapticBondStyleMode
	/// </summary>
	[ComVisible(true)]
	[Guid("1414D9FA-E99C-4ddc-AB7E-6C5C55E652F7")]
	public enum HapticBondStyleMode
	{
		Solid = 0,
		Dotted = 1
	}

	/// <summary>
	/// ImageDPI
	/// </summary>
	[ComVisible(true)]
	[Guid("31B7B3AA-4C2A-4DA2-9D87-5498B3DE0A60")]
	public enum ImageDPI
	{
		/// <summary>
		/// Each value is the resolution itself, so casting to int gives the dots per inch; Default
		/// is 96.
		/// </summary>
		Default = 96,
		DPI300 = 300,
		DPI600 = 600,
		DPI1200 = 1200,
	};

	/// <summary>
	/// PiBondRenderingMode
	/// </summary>
	[ComVisible(true)]
	[Guid("A8C476DA-2D85-4d4d-BF96-BB2F30515E41")]
	public enum PiBondRenderingMode
	{
		SingleBond = 0,
		DottedBonds = 1,
		Radicals = 2
	}

	/// <summary>
	/// ConvertHighlightColorToHighlightOnLoadMode
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ComVisible(true)]
	[Guid("2EB7B80F-B72E-4fb6-B334-1348E40F9E82")]
	public enum ConvertHighlightColorToHighlightOnLoadMode
	{
		No = 0,
		Yes = 1,
		Ask = 2
	}
}
