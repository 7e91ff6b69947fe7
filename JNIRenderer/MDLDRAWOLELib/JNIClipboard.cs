/*
 * Moves structure data to and from the clipboard through a late-bound COM drawing object, and
 * falls back to a native clipboard library when that object returns nothing. CreateElnoLia creates
 * the object on first use and keeps it in objOLE. ReadFromClipboard, WriteToClipboard,
 * CanPasteFrom and GetMetafilePrivateData each call it first. The constructor's COM initialization
 * is paired with the release in Dispose. The static helpers convert molfile text to and from a
 * length-prefixed line layout and get enhanced or Windows metafile bytes through gdi32 and
 * gdiplus.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

/// <summary>
/// Summary description for Clipboard.
/// </summary>
public class JNIClipboard
{
	/*
	 * DLL imports
	 */
	//COM
	[DllImport("ole32.dll")] 
	private static extern uint CoInitialize(IntPtr pvReserved);
	[DllImport("ole32.dll")]
	private static extern void CoUninitialize();

    //Metafiles
    [DllImport("gdi32.dll")]
    private static extern UInt32 GetEnhMetaFileBits(IntPtr hemf, UInt32 cbBuffer, Byte[] lpbBuffer);
    [DllImport("gdiplus.dll")]
    private static extern UInt32 GdipEmfToWmfBits(IntPtr _hEmf, UInt32 _bufferSize, byte[] _buffer, Int32  _mappingMode, Int32 _flags);

	//memory functions
	[DllImport("Kernel32.dll")]
	private static extern UInt32 GlobalSize(IntPtr hMem);
	[DllImport("Kernel32.dll")]
	private static extern IntPtr GlobalLock(IntPtr hMem);
	[DllImport("Kernel32.dll")]
	private static extern UInt32 GlobalUnlock(IntPtr hMem);
	[DllImport("Kernel32.dll")]
	private static extern IntPtr GlobalFree(IntPtr hMem);

	//clipboard dll
	[DllImport("mdlclipboard.dll")]
	private static extern System.UInt32 registerClipboardFormat(System.String sName);
	[DllImport("mdlclipboard.dll")]
	public static extern IntPtr getFromClipboard(System.UInt32 type);
	[DllImport("mdlclipboard.dll")]
	public static extern bool isClipboardFormatAvailable(System.UInt32 format);

	/// <summary>
	/// The native library supplies these format ids when the class is first used; CanPasteFrom
	/// checks them and ReadFromClipboard takes one as its format.
	/// </summary>
	public static UInt32 MDLCT = registerClipboardFormat("MDLCT");
	public static UInt32 MDLSK = registerClipboardFormat("MDLSK");

	/// <summary>
	/// Creates an instance of the drawing COM class if it does not exist yet.
	/// </summary>
	/// <returns>
	/// true if object was successfully created, false otherwise.
	/// </returns>
	private bool CreateElnoLia()
	{
		bool retval;
		if (objOLE != null)
		{
			retval = true;
		}
		else
		{
			// A failed attempt releases its own COM initialization and leaves objOLE null, so the
			// next call tries again; once created, the object is reused.
			CoInitialize(IntPtr.Zero);
		
			Type t = Type.GetTypeFromProgID("CALSARIXDrawOLE.CALSARIXDrawObject");
			if (t != null)
			{
				objOLE = Activator.CreateInstance(t);
				if (objOLE != null)
				{
					return (true);
				}
			}
		
			CoUninitialize();
			retval = false;
		}
		return (retval);
	}

	/// <summary>
	/// Null until CreateElnoLia succeeds, then shared by every later call on this instance.
	/// </summary>
	private object objOLE;

	public JNIClipboard()
	{
		objOLE = null;
		CoInitialize(IntPtr.Zero);
	}

	public void Dispose()
	{
		CoUninitialize();
	}

	public byte[] ReadFromClipboard(UInt32 format)
	{
		byte[] contents = null;
		bool created = CreateElnoLia();

		if (!created)
		{
			return (null);
		}

		Type objType = objOLE.GetType();
		// A late-bound call by name; a null result sends the read on to the native clipboard.
		contents = (byte[])(objType.InvokeMember("DataFromClipboard", BindingFlags.InvokeMethod, null, objOLE, new object[] {format}));
        
		if (contents != null)
			return (contents);
        
		//try to get it from the Windows clipboard with C#
		if (isClipboardFormatAvailable(format))
		{
			IntPtr hMem = getFromClipboard(format);
			if (hMem != IntPtr.Zero)
			{
				IntPtr p = GlobalLock(hMem);
				if (p != IntPtr.Zero)
				{
					contents = new byte[(uint)GlobalSize(hMem)];
					System.Runtime.InteropServices.Marshal.Copy(p, contents, 0, contents.Length);
				}
				GlobalUnlock(hMem);
			}
		}
		return (contents);
	}

	public string BufferedMolfileToMolfile (MemoryStream ms, Encoding enc)
	{
		StringBuilder sb = new StringBuilder();

		// Each record is one length byte followed by that many bytes, decoded with enc and ended
		// with "\n"; a zero length byte, such as the terminator FileToBufferedFile writes, gives
		// an empty line.
		while (ms.Position < ms.Length)
		{
			byte length;
			byte[] buffer;
			length =(byte) ms.ReadByte();
			buffer = new byte[length];
			ms.Read(buffer, 0, length);
			string s = enc.GetString(buffer);

			sb.Append (s);
			sb.Append ("\n");
		}

		return (sb.ToString());
	}

	public static MemoryStream FileToBufferedFile(string s)
	{
		int size = s.Length;

		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);

		int last=0, p=0;
		while (last < size)
		{
			p = last;
			// Text after the last newline is written as a last line; a zero length byte is
			// written as the terminator and the writer flushed.
			last = s.IndexOf('\n',p);
			if (last == -1)
			{
				bw.Write((Byte)(size - p));
				bw.Write(System.Text.Encoding.ASCII.GetBytes(s.Substring(p)));
				bw.Write((Byte)0);
				bw.Flush();
				break;
			}
			// The line stops before the '\n' and last++ steps past it, while a '\r' before it
			// stays in the line; for "ab\ncd" the bytes are 2,'a','b',2,'c','d',0.
			string line = s.Substring(p, last++ - p);
			bw.Write ((Byte)line.Length);
			if (line.Length > 0)
			{
				Byte[] byt=System.Text.Encoding.ASCII.GetBytes(line);
				bw.Write(byt);
			}

		}

		// The stream comes back positioned at its end, so a reader must rewind it before reading.
		return(ms);
	}

    /// <summary>
    /// retrieves the bytes for an "enhanced metafile"
    /// </summary>
    public static Byte[] GetEnhancedMetafileBytes(System.Drawing.Imaging.Metafile mf)
    {
        try
        {
            IntPtr henhmf = mf.GetHenhmetafile();
                
            // The first call, with zero size and a null buffer, returns the byte count, and the
            // second fills a buffer of that size; any exception, such as a missing gdi32, gives
            // null.
            if (!henhmf.Equals(IntPtr.Zero))
            {
                //get the size first
                UInt32 bufferSize = GetEnhMetaFileBits(henhmf, 0, null);
                //now get the bytes proper
                var buffer = new Byte[bufferSize];
                bufferSize = GetEnhMetaFileBits(henhmf, bufferSize, buffer);
                return (buffer);
            }
        }
        catch
        {
        }

        return (null);
    }

    /// <summary>
    /// retrieves the bytes for a "windows metafile"
    /// </summary>
    public static Byte[] GetWindowsMetafileBytes(System.Drawing.Imaging.Metafile mf)
    {
        try
        {
            IntPtr henhmf = mf.GetHenhmetafile();

            // Uses the same two-call pattern through GdipEmfToWmfBits, converting with mapping
            // mode 8 (MM_ANISOTROPIC) and no flags.
            if (!henhmf.Equals(IntPtr.Zero))
            {
                //get the size first
                UInt32 bufferSize = GdipEmfToWmfBits(henhmf, 0, null, 8, 0);
                //now get the bytes proper
                var buffer = new Byte[bufferSize];
                bufferSize = GdipEmfToWmfBits(henhmf, bufferSize, buffer, 8, 0);
                return (buffer);
            }
        }
        catch
        {
        }

        return (null);
    }

	public  bool WriteToClipboard (object[] parms)
	{
		bool success = false;
		try
		{
			if (CreateElnoLia())
			{
				// parms is passed unchanged as the method's arguments and its return value is
				// ignored, so success only means that the call did not throw.
				objOLE.GetType().InvokeMember("CopyObjectToClipboard",
					BindingFlags.InvokeMethod, null, objOLE, parms);
				success = true;
			}
		}
		catch
		{
		}

		return(success);
	}
	
	public bool CanPasteFrom()
	{
		try
		{
			bool success = false;
			if (CreateElnoLia())
			{
				// The COM object is asked about MDLSK only; when it answers no or cannot be
				// created, the native library is checked for MDLCT or MDLSK.
				success =(bool) objOLE.GetType().InvokeMember("IsClipboardFormatPresent",
					BindingFlags.InvokeMethod, null, objOLE, new object[] {MDLSK});
			}
			
			if (!success)
			{
				success = isClipboardFormatAvailable(MDLCT) || isClipboardFormatAvailable(MDLSK);
			}
			
			return (success);
		}
		catch
		{
		}

		return(false);
	}

	public byte[] GetMetafilePrivateData()
	{
		try
		{
			byte[] buffer = null;

			if (!CreateElnoLia())
				return(null);

			// MetafilePrivateData is read first, and EnhancedMetafilePrivateData only when that is
			// null; any exception gives null.
			buffer = (byte[]) (objOLE.GetType().InvokeMember("MetafilePrivateData",
				BindingFlags.GetProperty, null, objOLE, null));

			if (buffer == null)
				buffer =(byte[]) (objOLE.GetType().InvokeMember("EnhancedMetafilePrivateData",
					BindingFlags.GetProperty, null, objOLE, null));
		    
			return (buffer);
		}
		catch
		{
		}

		return(null);
	}
}
