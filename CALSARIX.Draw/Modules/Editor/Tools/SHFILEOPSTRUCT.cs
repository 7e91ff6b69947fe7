/*
 * Mirrors the Win32 SHFILEOPSTRUCT used by SHFileOperation, laid out sequentially with 1-byte
 * packing, with strings marshalled in the platform's character set.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Auto)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public struct SHFILEOPSTRUCT
    {
        public IntPtr hwnd;
        [MarshalAs(UnmanagedType.U4)] 
        public int wFunc;
        public string pFrom;
        public string pTo;
        public short fFlags;
        /// <summary>
        /// UnmanagedType.Bool marshals this flag as a 4-byte Win32 BOOL.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)] 
        public bool fAnyOperationsAborted;
        public IntPtr hNameMappings;
        public string lpszProgressTitle;
    }
}
