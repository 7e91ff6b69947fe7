/*
 * Moves structure data to and from the clipboard, mostly through late-bound calls on a COM object
 * created from a ProgID. That object is built on first use and cached. Two registered clipboard
 * formats are checked directly before the object is asked. Static helpers convert text to and from
 * byte-length-prefixed lines and pull raw EMF or WMF bytes from a Metafile.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing.Imaging;
using CALSARIX.Draw.Editor;

public class JNIClipboard
{

    [DllImport("ole32.dll")]
    static extern UInt32 CoInitialize(IntPtr pvReserved);
    [DllImport("ole32.dll")]
    static extern void CoUninitialize();
    [DllImport("gdi32.dll")]
    static extern UInt32 GetEnhMetaFileBits(IntPtr hemf, UInt32 cbBuffer, [MarshalAs(UnmanagedType.LPArray)] Byte[] lpbBuffer);

    [DllImport("gdiplus.dll")]
    static extern UInt32 GdipEmfToWmfBits(IntPtr _hEmf, UInt32 _bufferSize, byte[] _buffer, int _mappingMode, int _flags);

    [DllImport("Kernel32.dll")]
    static extern UInt32 GlobalSize(IntPtr hMem);
    [DllImport("Kernel32.dll")]
    static extern IntPtr GlobalLock(IntPtr hMem);
    [DllImport("Kernel32.dll")]
    static extern UInt32 GlobalUnlock(IntPtr hMem);
    [DllImport("Kernel32.dll")]
    static extern IntPtr GlobalFree(IntPtr hMem);
    [DllImport("user32.dll")]
    static extern UInt32 RegisterClipboardFormat(string lpszFormat);
    [DllImport("user32.dll")]
    static extern bool IsClipboardFormatAvailable(UInt32 format);

    /// <summary>
    /// Registered once when the type initializes. The same name gives the same id in every process,
    /// so these match data placed by other programs.
    /// </summary>
    public static UInt32 MDLCT = RegisterClipboardFormat("MDLCT");
    public static UInt32 MDLSK = RegisterClipboardFormat("MDLSK");

    /// <summary>
    /// Stays null until CreateCALSARIXDrawOLEObj succeeds, then is reused.
    /// </summary>
    private Object objOLE;

    /// <summary>
    /// Returns true at once if the object exists. Otherwise it initializes COM and instantiates the
    /// ProgID. On failure it calls CoUninitialize to balance the init and returns false, so a later
    /// call retries.
    /// </summary>
    private bool CreateCALSARIXDrawOLEObj()
    {
        if (objOLE != null)
            return true;

        CoInitialize(IntPtr.Zero);

        // Find the ProgID of the CALSARIXDrawOLEServer class
        Type theType = Type.GetTypeFromProgID("CALSARIXDrawOLE.CALSARIXDrawObject");
        if (theType != null)
        {
            objOLE = Activator.CreateInstance(theType); 
            if (objOLE != null)
                return true;
        }
        CoUninitialize();
        return false;
    }

    /// <summary>
    /// Initializes COM for the thread; Dispose releases this one initialization.
    /// </summary>
    public JNIClipboard()
    { 
        objOLE = null;
        CoInitialize(IntPtr.Zero);
    }

    public void Dispose()
    {
        CoUninitialize();
    }

    public byte[] ReadFromClipboard(uint format)
    {
        if (CreateCALSARIXDrawOLEObj())
            return (byte[])objOLE.GetType().InvokeMember("DataFromClipboard", System.Reflection.BindingFlags.GetProperty, null, objOLE, new object[] { format });
        return null;
    }

    /// <summary>
    /// Reads records from the current position to the end, each a length byte and that many bytes,
    /// adding a newline after each. The zero terminator becomes a final empty line:
    /// 2,'A','B',1,'C',0 gives "AB\nC\n\n".
    /// </summary>
    public string BufferedMolfileToMolfile(MemoryStream ms, Encoding enc)
    {
        StringBuilder sb = new StringBuilder();
        while (ms.Position < ms.Length)
        {
            byte length = (byte)ms.ReadByte();
            byte[] s = new byte[length];
            ms.Read(s, 0, length);
            String line = enc.GetString(s);
            sb.Append(line);
            sb.Append("\n");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Writes each '\n'-separated line as one length byte plus ASCII bytes, then a zero byte. For
    /// example, "AB\nC" gives 2,'A','B',1,'C',0. Text ending in '\n' adds only the 0, and an empty
    /// string writes nothing.
    /// </summary>
    public static MemoryStream FileToBufferedFile(string s)
    {
        int slen = s.Length;
        MemoryStream memstream = new MemoryStream();
        BinaryWriter b = new BinaryWriter(memstream);
        
        int pos = 0;
        int pos1 = 0;
        while (pos < slen)
        {
            pos = pos1;
            pos1 = s.IndexOf('\n', pos);
            // With no newline left, any trailing text after the last newline is written as a
            // last line, then the zero terminator.
            if (pos1 == -1)
            {
                if (pos < slen)
                {
                    b.Write((byte)(slen - pos));
                    b.Write(Encoding.ASCII.GetBytes(s.Substring(pos)));
                }
                b.Write((byte)0);
                // Closing the writer also closes memstream, though ToArray still works on it.
                b.Close();
                break;
            }
            String line = s.Substring(pos, pos1 - pos);
            pos1++;
            b.Write((byte)line.Length);
            if (line.Length > 0)
            {
                byte[] bytes = Encoding.ASCII.GetBytes(line);
                b.Write(bytes);
            }
        }
        return memstream;
    }

    /// <summary>
    /// Uses a two-call pattern: the first call gets the size, the second fills the buffer. Returns
    /// null on a zero handle or any exception.
    /// </summary>
    public static byte[] GetEnhancedMetafileBytes(System.Drawing.Imaging.Metafile mf)
    {
        try
        {
            IntPtr hemf = mf.GetHenhmetafile();
            if (!hemf.Equals(IntPtr.Zero))
            {
                UInt32 size = GetEnhMetaFileBits(hemf, 0, null);
                byte[] bytes = new byte[size];
                size = GetEnhMetaFileBits(hemf, size, bytes);
                return bytes;
            }
        }
        catch { }
        return null;

    }

    public static byte[] GetWindowsMetafileBytes(System.Drawing.Imaging.Metafile mf)
    {
        try
        {
            IntPtr hemf = mf.GetHenhmetafile();
            if (!hemf.Equals(IntPtr.Zero))
            {
                // Follows the same size-then-fill pattern with mapping mode 8 and no flags.
                UInt32 size = GdipEmfToWmfBits(hemf, 0, null, 8, 0);
                byte[] bytes = new byte[size];
                size = GdipEmfToWmfBits(hemf, size, bytes, 8, 0);
                return bytes;
            }
        }
        catch { }
        return null;
    }

    /// <summary>
    /// The parms are passed unchanged to CopyObjectToClipboard. True only means the call did not
    /// throw.
    /// </summary>
    public bool WriteToClipboard(Object[] parms)
    {
        bool res = false;
        try
        {
            if (CreateCALSARIXDrawOLEObj())
            {
                objOLE.GetType().InvokeMember("CopyObjectToClipboard", System.Reflection.BindingFlags.InvokeMethod, null, objOLE, parms);
                res = true;
            }
        }
        catch { }
        return res;
    }

    public bool CanPasteFrom()
    {
        // This check needs no COM object, which is created only if neither format is present.
        if (IsClipboardFormatAvailable(MDLSK) || IsClipboardFormatAvailable(MDLCT))
            return true;
        try
        {
            bool present = false;
            if (CreateCALSARIXDrawOLEObj())
                present = ((bool)objOLE.GetType().InvokeMember("IsClipboardFormatPresent", System.Reflection.BindingFlags.GetProperty, null, objOLE, new object[] { MDLSK }));
            return present;
        }
        catch { }
        return false;
    }
    /// <summary>
    /// Returns EnhancedMetafilePrivateData when MetafilePrivateData is null. Returns null if the
    /// object is unavailable or a call throws.
    /// </summary>
    public byte[] GetMetafilePrivateData()
    {
        try
        {
            byte[] buffer = null;
            if (!CreateCALSARIXDrawOLEObj())
                return null;
            buffer = (byte[])objOLE.GetType().InvokeMember("MetafilePrivateData", System.Reflection.BindingFlags.GetProperty, null, objOLE, null);
            if (buffer == null)
                buffer = (byte[])objOLE.GetType().InvokeMember("EnhancedMetafilePrivateData", System.Reflection.BindingFlags.GetProperty, null, objOLE, null);
            return buffer;
        }
        catch { }
        return null;
    }

}
