/*
 * A dual COM interface for passing a structure in and out as bytes with a hint or format name,
 * setting size, configuration and preferences, and using the clipboard.
 */
using System;
using System.Runtime.InteropServices;

[Guid("ED88979F-921A-4c8b-9BF1-F26EBA9536DE")]
[ComVisible(true)]
[InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IJNIRenderer
{
    bool SetStructureContents(byte[] theContents, string theHint);
    byte[] GetStructureContents(string format);
    int Height { get; set; }
    int Width { get; set; }
    byte[] ConfigurationXML { set; }

    bool SetPreferences(byte[] value);
    bool PasteFromClipboard();
    bool CanPasteFromClipboard();
    bool CopyToClipboard();
    void DrawFree();
}
