/*
 * Declares the dual, COM-visible interface for setting and reading structure contents, sizing,
 * configuration and preferences, clipboard copy and paste, and DrawFree.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MDLDRAWOLELib
{
	/// <summary>
	/// Summary description for IJNIRenderer.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType( ComInterfaceType.InterfaceIsDual )]
	[Guid("ED88979F-921A-4c8b-9BF1-F26EBA9536DE")]
	public interface IJNIRenderer 
	{
		bool SetStructureContents(byte[] theContents, string theHint);
        byte[] GetStructureContents(string format);

		int Height {get; set;}

		int Width {get; set;}

		byte[] ConfigurationXML {set;}

		bool SetPreferences(byte[] value);

		bool PasteFromClipboard();

		bool CanPasteFromClipboard();

		bool CopyToClipboard();

		void DrawFree();
	}

	
	/// <summary>
	/// ComVisible(false) keeps this delegate out of what COM clients see.
	/// </summary>
	[ComVisible(false)]
	public  delegate void StructChanged();
}
