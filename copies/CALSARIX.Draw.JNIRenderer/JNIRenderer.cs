using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using CALSARIX.Draw.Editor;
using CALSARIX.Draw.Foundation;
using System.Windows.Forms;


// This attribute is inserted by the Visual Studio GUID generator tool.
[Guid("ED88979F-921A-4c8b-9BF1-F26EBA9536DE"),ComVisible(true)] 
/// <summary>
/// Provides a Chem draw rendering. The rendering allows to draw open structures and export them as molFiles.
/// </summary>
[InterfaceType(ComInterfaceType.InterfaceIsDual)] 
public interface IJNIRenderer {
	
	/// <summary>
	/// Sets the contents of the structure as a byte array. The input format is specified by the hint string.
	/// </summary>
	/// <param name="theContents">the content to be rendered.</param>
	/// <param name="theHint">the content format (like chemical/x-pdb or chemical/x-calsarix-molfile).</param>
	/// <returns>true, if content was set and redered successfully.</returns>
	bool SetStructureContents(byte[] theContents, string theHint);
	
	/// <summary>
	/// Gets the structure as a byte array as the specifies structure type.
	/// </summary>
	/// <param name="format">the format (like chemical/x-pdb or chemical/x-calsarix-molfile).</param>
	/// <returns>the structure binary data sample formats are chemical/x-pdb or chemical/x-calsarix-molfile.</returns>
	byte[] GetStructureContents(string format);
	
	/// <summary>
	/// Sets the height of the rendering area in pixels
	/// </summary>
	int Height
	{
		get;
		set;
	}
	
	/// <summary>
	/// Sets the width of the rendering area in pixels.
	/// </summary>
	int Width
	{
		get;
		set;
	}
	
	/// <summary>
	/// Sets the contents of an xml configuration file.
	/// </summary>
	byte[] ConfigurationXML
	{
		set;
	}
	
	/// <summary>
	/// Sets the preferences to a value of warious settings (see CALSARIX_DrawPrefs.cs)
	/// </summary>
	/// <param name="value">a byte-array (see DrawPrefConsts)</param>
	bool SetPreferences(byte[] value);
	
	/// <summary>
	/// Pastes a structure from the clipboard.
	/// </summary>
	/// <returns>true, if pasting was successfull.</returns>
	bool PasteFromClipboard();

	/// <summary>
	/// Checks, weather a structure might be pastable from the clipboard.
	/// </summary>
	/// <returns>true, if pasting a structure from the clipboard seems to be possible.</returns>
	bool CanPasteFromClipboard();
	
	/// <summary>
	/// Copy the structure to the clipboard.
	/// </summary>
	/// <returns>true, if operation was successful.</returns>
	bool CopyToClipboard();
	
	/// <summary>
	/// Unloads the rendering area. Should be called before object releases.
	/// </summary>
	void DrawFree();
}

/// <summary>
/// Event interface exposed through IDispatch so script hosts can receive StructureChanged
/// notifications.
/// </summary>
[Guid("2D4CD168-3894-4ba1-8E1A-07FE8092E27B")] 
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)] 
public interface DJNIRenderer
{
	/// <summary>
	/// Raised when the drawn structure changes, letting the host re-read it with
	/// GetStructureContents.
	/// </summary>
	void			StructureChanged();
}

/// <summary>
/// Not visible to COM; it is used only for the managed event that is surfaced through DJNIRenderer.
/// </summary>
[ComVisible(false)] 
public delegate void			StructChanged();
