/*
 * Numbers seven structure kinds from 1 to 7, leaving 0 unnamed, and imports the COM IObjectSafety
 * interface by its IID so that managed code can call or implement it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CALSARIX.Draw.HeadlessRenderer;

namespace CALSARIX.Draw.HeadlessRenderer
{
    public enum StructureType
    {
        CTFile = 1,
        Smiles = 2,
        Chime = 3,
        SketchFile = 4,
        StructureHandle = 5,
        IUPAC = 6,
        CDX = 7,
    }
}

[ComImportAttribute()]
[GuidAttribute("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
[EditorBrowsable(EditorBrowsableState.Never)]
public interface IObjectSafety
{
    /// <summary>
    /// PreserveSig returns the HRESULT as the int instead of turning a failure into an exception;
    /// the declared method order is the vtable order.
    /// </summary>
    [PreserveSig]
    int GetInterfaceSafetyOptions(ref Guid riid,
        [MarshalAs(UnmanagedType.U4)]ref int pdwSupportedOptions,
        [MarshalAs(UnmanagedType.U4)]ref int pdwEnabledOptions);

    [PreserveSig]
    void SetInterfaceSafetyOptions(ref Guid riid,
        [MarshalAs(UnmanagedType.U4)]int dwOptionSetMask,
        [MarshalAs(UnmanagedType.U4)]int dwEnabledOptions);
}
