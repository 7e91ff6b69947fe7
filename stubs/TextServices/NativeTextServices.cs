// Stands in for the native side of CALSARIX.Draw.TextServicesWrapper (C++/CLI over riched20): the Win32
// structs RECT, CHARFORMATW, CHARFORMAT2W and PARAFORMAT (as blocks of their native sizes), the cells
// that held the ITextServices/ITextHost COM pointers, C++ operator new/delete, ole32 RevokeDragDrop, and
// the IMDLTextServices interface. The text itself lives in a RichTextDocument.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CALSARIX.Draw.TextServicesWrapper
{
    [StructLayout(LayoutKind.Sequential, Size = 16)] public struct tagRECT { }
    [StructLayout(LayoutKind.Sequential, Size = 92)] public struct _charformatw { }
    [StructLayout(LayoutKind.Sequential, Size = 116)] public struct CHARFORMAT2W { }
    [StructLayout(LayoutKind.Sequential, Size = 156)] public struct _paraformat { }

    /// <summary>Cell that held the ITextServices pointer; nonzero once created.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct NativeTextServices { }
    /// <summary>Cell that held the ITextHost pointer; nonzero once created.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)] public struct NativeTextHost { }

    public static unsafe class NativeMethods
    {
        /// <summary>C++ operator new: unmanaged memory of the given size.</summary>
        public static void* @new(uint size) { return (void*)Marshal.AllocHGlobal((int)size); }
        /// <summary>C++ operator delete.</summary>
        public static void delete(void* p) { if (p != null) Marshal.FreeHGlobal((IntPtr)p); }
        /// <summary>ole32 RevokeDragDrop: there is no OLE drop target to revoke here; S_OK.</summary>
        public static int RevokeDragDrop(int hwnd) { return 0; }
    }

    public interface IMDLTextServices
    {
        long GetRtfContents(bool bSelection, bool bGetAsUnicode, Stream writeTo);
        bool SetRtfContents(Stream readFrom, bool bIsUnicode);
        long GetTextContents(bool bSelection, bool bGetAsUnicode, Stream writeTo);
        bool SetTextContents(Stream readFrom, bool bIsUnicode);
        void RevokeDragDrop(IntPtr hwnd);
    }
}
