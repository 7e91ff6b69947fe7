#region Using directives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Security;
using System.Security.Permissions;

using System.Xml.XPath;

using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Rendering.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;

using System.Runtime.InteropServices;
#endregion Using directives

namespace CALSARIX.Draw.Renderer
{
	/// <summary>
	/// IRendererEvents.
	/// </summary>
	[Description("Contains the ComDoubleClicked method to support tracking the user action of a double-click on a renderer")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComVisible(true)]
	[Guid("53DE64C9-BAAC-496e-AAE2-348A9B002E14")]
	public interface IRendererEvents
	{
		/// <summary>
		/// Called when the user double-clicks on a renderer.
		/// </summary>
		[DispId(8)]
		void ComDoubleClicked();
	}

	/// <summary>
	/// RendererEvents.
	/// </summary>
	public delegate void DoubleClickedEventHandler();
}

namespace CALSARIX.Draw.Interfaces
{
	/// <summary>
	/// IRenderer.
	/// </summary>
	[ComVisible(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Guid("E21AB211-2001-41af-B459-C3D1905EF0BF")]
	public interface IRenderer
	{
		/// <summary>
		/// Gets or sets for the FileName.
		/// </summary>
		string FileName { get; set; }

		/// <summary>
		///	Gets or sets for the MolfileString.
		/// </summary>
		string MolfileString { get; set; }

		/// <summary>
		/// Gets the BSDString.
		/// </summary>
		string BSDString { get; }

		/// <summary>
		/// Gets the RosdalString.
		/// </summary>
		string RosdalString { get; }

		/// <summary>
		/// GetBSDString.
		/// </summary>
		string GetBSDString(string options, bool ignoreAAMap);

		/// <summary>
		/// Gets or sets for the ChimeString.
		/// </summary>
		string ChimeString { get; set; }

		/// <summary>
		/// Gets or sets for the SmilesString.
		/// </summary>
		string SmilesString { get; set; }

		/// <summary>
		/// Gets or sets for the DisplayPreferences.
		/// </summary>
		DisplayPreferences Preferences { get; set; }

		/// <summary>
		/// Gets or sets for the HighlightInfo.
		/// </summary>
		string HighlightInfo { get; set; }

		/// <summary>
		/// Gets or sets for the BackColor.
		/// </summary>
		Color BackColor { get; set; }

		/// <summary>
		/// Gets or sets for the ForeColor.
		/// </summary>
		Color ForeColor { get; set; }

		/// <summary>
		/// Gets the StructureRectangle.
		/// </summary>
		Rectangle StructureRectangle { get; }

		/// <summary>
		/// DoPrint.
		/// </summary>
		void DoPrint();

		/// <summary>
		/// DoPrintPreview.
		/// </summary>
		void DoPrintPreview();

		/// <summary>
		/// CopyToClipboard.
		/// </summary>
		void CopyToClipboard();

		/// <summary>
		/// Returns the graphical boundaries a fragment occupies.
		/// </summary>
		/// <param name="theFragment">molobj containing the fragment</param>
		/// <returns>Rectangle defines boundaries that exactly contain the atoms in the fragment.</returns>
		/// <ShortSummary>Returns the boundaries a fragment occupies.</ShortSummary>
		Rectangle CalcFragmentRectangle(object theFragment);
	}
}
