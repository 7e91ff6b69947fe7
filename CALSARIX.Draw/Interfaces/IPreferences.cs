/*
 * Declares the COM-visible set of display preferences read by the renderers: colours, fonts,
 * sizes, offsets and on/off switches, most of them settable. It has no InterfaceType attribute, so
 * COM sees it as a dual interface. Its members take their COM slots in declaration order, so
 * inserting or reordering members changes the layout that existing COM clients bind to.
 */
#region Using directives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;

using CALSARIX.Draw.Renderer.Preferences;
#endregion Using directives

namespace CALSARIX.Draw.Interfaces
{
	/// <summary>
	/// IPreferences.
	/// </summary>
	[Guid("ADD8116C-3664-4fdd-9427-628FCD1983C9")]
	[ComVisible(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IPreferences
	{
		/// <summary>
		/// Takes Off, ShortForm or LongForm; the enum is marked Flags, so the combined value 3 can
		/// be held although it has no name.
		/// </summary>
		InternalTerminalGroupDisplay DisplayTerminalGroup { get; set; }

		bool DisplayInternalLeavingGroup { get; set; }

		bool RenderingForSequences { get; set; }

		double AromaticRingSize { get; set; }

		bool AtomAtomMappingDisplay { get; set; }

		AtomAtomMappingDisplayMode AtomAtomDisplayMode { get; set; }

		bool AtomChargeDisplay { get; set; }

		bool AtomValenceDisplay { get; set; }

		double AttachmentArrowBevel { get; set; }

		double AttachmentArrowLength { get; set; }

		double AttachmentArrowWidth { get; set; }

		double AttachmentOffset { get; set; }

		Color BackColor { get; set; }

		bool BondChangeMarkerDisplay { get; set; }

		BondChangeMarkerMode BondChangeMarkerDisplayISIS { get; set; }

		double BondLabelSize { get; set; }

		bool CarbonLabelDisplay { get; set; }

		double ChiralLabelHorizontalOffset { get; set; }

		double ChiralLabelSize { get; set; }

		double DashSpacing { get; set; }

		bool DataSGroupAutoLayout { get; set; }

		bool DataSGroupDisplay { get; set; }

		StereoLabelsDisplayMode DisplayChiralStereoLabels { get; set; }

		bool DisplayDandT { get; set; }

		bool DisplayImplicitAndGroup { get; set; }

		int PiBondWriting { get; set; }

		bool DisplayRS { get; set; }

		bool DisplayEZ { get; set; }

		bool DisplayMP { get; set; }

		double DoubleBondWidth { get; set; }

		bool DrawChiralLabel { get; set; }

		Color ForeColor { get; set; }

		double HighlightBorder { get; set; }

		Color HighlightColor { get; set; }

		/// <summary>
		/// HeteroOrTerminal (3) is Hetero and Terminal together; All is its own bit, 4.
		/// </summary>
		HydrogenDisplayMode HydrogenDisplayMode { get; set; }

		bool NoStructureDisplay { get; set; }

		Color NoStructureTextColor { get; set; }

		string NoStructureText { get; set; }

		FontFamily NoStructureTextFont { get; set; }

		double NoStructureTextSize { get; set; }

		Color OutlineColor { get; set; }

		PiBondRenderingMode PiBondRendering { get; set; }

		bool PolBead { get; set; }

		double ReactionCenterSize { get; set; }

		double RGMemberHorizontalOffset { get; set; }

		double RGMemberVerticalOffset { get; set; }

		bool ShowAbbrevIndicator { get; set; }

		/// <summary>
		/// Read-only through this interface, unlike the size and offset properties around it.
		/// </summary>
		double StandardBondLength { get; }

		Color StereoAbsColor { get; set; }

		string StereoAbsLabel { get; set; }

		Color StereoAndColor { get; set; }

		string StereoAndLabel { get; set; }

		double StereoBoxSize { get; set; }

		StereoGroupDisplayMode StereoGroupDisplay { get; set; }

		Color StereoOrColor { get; set; }

		string StereoOrLabel { get; set; }

		/// <summary>
		/// MoleculeRenderer.ScaleMolecule reads a property of this name from its
		/// DisplayPreferences: ScaleToFitBox fills the area, ScaleToStdBondAbs keeps the
		/// standard-bond scale, and any other value takes the smaller of that scale and the fit.
		/// </summary>
		StructureScalingMode StructureScalingMode { get; set; }

		double WedgeWidth { get; set; }

		AbbreviationDisplayMode AbbreviationDisplay { get; set; }

		bool AlignBonds { get; set; }

		double AtomBoxBorder { get; set; }

		double AtomHighlightDotWidth { get; set; }

		bool AtomRxnStereoMarkerDisplay { get; set; }

		double BondAlignmentTolerance { get; set; }

		double BondLineThickness { get; set; }

		double LineThickness { get; set; }

		double FragmentBorder { get; set; }

		/// <summary>
		/// One of Ixlarix, Isis, Cs or ELM, numbered 0 to 3.
		/// </summary>
		ApplicationMode Mode { get; set; }

		double PolymerBeadRadius { get; set; }

		bool PurityDefinedForCenter { get; set; }

		double ReactionCenterLabelSize { get; set; }

		string RendererVersionText { get; set; }

		double RgLogicLabelSize { get; set; }

		double RgLogicLabelHorizontalOffset { get; set; }

		double RgroupDefnBorder { get; set; }

		double RxnArrowLength { get; set; }

		double RxnLabelSize { get; set; }

		double RxnMemberHorizontalOffset { get; set; }

		bool SelectLastDrawnItems { get; set; }

		TemplateEditorInvokingGestures TemplateEditorInvokingGesture { get; set; }

		bool ShowVersion { get; set; }

		double TextBorder { get; set; }

		/// <summary>
		/// Each colour also has a string form; this interface does not fix the text format of these
		/// strings.
		/// </summary>
		string BackColorString { get; set; }

		string ForeColorString { get; set; }

		string HighlightColorString { get; set; }

		string NoStructureTextColorString { get; set; }

		string OutlineColorString { get; set; }

		string StereoAbsColorString { get; set; }

		string StereoOrColorString { get; set; }

		string StereoAndColorString { get; set; }

		/// <summary>
		/// Four colours numbered 1 to 4 that exist only as strings, with no Color counterpart in
		/// this interface.
		/// </summary>
		string ColorForMarkushSubstituent1String { get; set; }

		string ColorForMarkushSubstituent2String { get; set; }

		string ColorForMarkushSubstituent3String { get; set; }

		string ColorForMarkushSubstituent4String { get; set; }

		/// <summary>
		/// Get-only, as is StandardBondLength; the text-control border settings below are plain
		/// Color and int values.
		/// </summary>
		Font TextControlInitialFont { get; }

		Color TextControlBorderColorForEditMode { get; set; }

		Color TextControlBorderColorForEditAutoResize { get; set; }

		int TextControlBorderPenWidth { get; set; }

		int TextControlBorderGap { get; set; }

		Color TextControlBorderColorInactive { get; set; }

		bool TextControlResetAttributesInNewControl { get; set; }
	}
}
