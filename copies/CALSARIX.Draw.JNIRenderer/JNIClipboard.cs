using System;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Wraps the COM drawing object for clipboard exchange; the object is created lazily on first use
/// and reused afterwards.
/// </summary>
public unsafe class JNIClipboard
{
	[DllImport("ole32.dll")]
	private static extern uint CoInitialize (IntPtr pvReserved);
	[DllImport("ole32.dll")]
	private static extern void CoUninitialize ();

	[DllImport("gdi32.dll")]
	private static extern uint GetEnhMetaFileBits(
		IntPtr hemf,                   // handle to an enhanced metafile
		uint cbBuffer,                 // size of the buffer
		byte[] lpbBuffer               // data buffer
	);

	[DllImport("gdiplus.dll")]
	private static extern uint GdipEmfToWmfBits(
		IntPtr _hEmf,           // Windows Enhanced Metafile
		uint _bufferSize,       // Size of the buffer into which the WMF bits should be saved
		byte[] _buffer,         // Buffer into which the WMF bits should be saved
		int _mappingMode,       // Mapping mode of output WMF
		int _flags              // Flags for conversion
	);

	[DllImport("Kernel32.dll")]
	private static extern uint GlobalSize(
		IntPtr hMem              // handle to global memory object 
	);

	[DllImport("Kernel32.dll")]
	private static extern IntPtr GlobalLock(
		IntPtr hMem              // handle to global memory object 
	);

	[DllImport("Kernel32.dll")]
	private static extern uint GlobalUnlock(
		IntPtr hMem              // handle to global memory object 
	);

	[DllImport("Kernel32.dll")]
	private static extern IntPtr GlobalFree(
		IntPtr hMem        // handle to global memory object 
	);
	[DllImport("user32.dll")]
	private static extern uint RegisterClipboardFormat(string lpszFormat);
	[DllImport("user32.dll")]
	private static extern bool IsClipboardFormatAvailable(uint format);

	/// <summary>
	/// Registered once per process; calling again with the same name returns the same format id, so
	/// these match the ids other programs register.
	/// </summary>
	public static uint MDLCT = RegisterClipboardFormat("MDLCT");
	public static uint MDLSK = RegisterClipboardFormat("MDLSK");

	private Object objOLE;
	/// <summary>
	/// Returns true at once if the object already exists. On failure the extra CoInitialize from
	/// this call is balanced by CoUninitialize before returning false.
	/// </summary>
	private bool CreateCALSARIXDrawOLEObj()
	{
		if(objOLE != null)
			return true;
		CoInitialize((IntPtr)0);
		Type t = Type.GetTypeFromProgID("CALSARIXDrawOLE.CALSARIXDrawObject");
		if(t != null)
		{
			objOLE = Activator.CreateInstance(t);
			if(objOLE!=null)
				return true;
		}
		CoUninitialize();
		return false;
	}
	public JNIClipboard()
	{
		objOLE = null;
		// Balanced by CoUninitialize in Dispose, so each instance should be disposed exactly once.
		CoInitialize((IntPtr)0);
	}
	public void Dispose()
	{
		CoUninitialize();
	}
	public byte[] ReadFromClipboard(uint format)
	{
		// Returns null when the COM object cannot be created; callers must handle a null array.
		if(!CreateCALSARIXDrawOLEObj())
			return null;
		Type poType = objOLE.GetType();
		return (byte[])(poType.InvokeMember("DataFromClipboard", System.Reflection.BindingFlags.InvokeMethod, null,  /* Binder */
			objOLE, new Object[]{format}));
	}

	// copies bytearray of molfile
	// to ANSI string
	public string BufferedMolfileToMolfile(MemoryStream ms, Encoding enc)
	{
		StringBuilder sb = new StringBuilder();

		// Each record is one length byte followed by that many bytes. A zero length yields an
		// empty line, so the zero terminator written by FileToBufferedFile adds a final newline.
		while (ms.Position < ms.Length)
		{
			// Read the length.
			byte length = (byte)ms.ReadByte();

			// Read the data.
			byte[] data = new byte[length];
			// Read may return fewer bytes than asked at the end of the stream; any unread tail
			// stays zero in data.
			ms.Read( data, 0, length );

			// Append what we read
			String str = enc.GetString( data );
			sb.Append( str );
			sb.Append( "\n" );
		}
		return sb.ToString();
	}

	/// <summary>
	/// Writes every newline-terminated line as a length byte plus ASCII bytes, then a zero byte.
	/// For "ab\nc\n" the stream holds 2,'a','b',1,'c',0. Text after the last newline is
	/// written as a last line.
	/// </summary>
	public static MemoryStream FileToBufferedFile(String s)
	{
		int stop = s.Length;
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);
		int prev = 0;
		int next = 0;
		// Change the following line for different
		// file formats, of course.
		while (prev < stop)
		{
			prev = next;
			// IndexOf returning -1 means no more line endings and ends the loop.
			next = s.IndexOf('\n', prev);
			if (next == -1)
			{
				// there are no more line endings so
				// write the rest and tell reader that we are done
				if (prev < stop)
				{
					bw.Write((byte) (stop - prev));
					bw.Write(Encoding.ASCII.GetBytes(s.Substring(prev)));
				}
				bw.Write((byte) 0);
				// Closing the writer also closes ms, so callers get a closed stream that ToArray
				// can still read.
				bw.Close();
				break;
			}
			// next++ steps past the newline so the next search starts on the following line.
			String line = s.Substring(prev, (next++) - prev);
			// The length is cast to a byte, so a line over 255 characters wraps its stored length.
			bw.Write((byte) line.Length);
			if (line.Length > 0)
			{
				// ASCII is OK here -- the length of
				// the getBytes() array may not be
				// the same as line.Length() if your
				// default char set is wider than 8-bit.
				byte[] bytes = Encoding.ASCII.GetBytes (line);
				bw.Write (bytes);
			}

		}
		return ms;
	}
	
	public static byte[] GetEnhancedMetafileBytes(Metafile mf)
	{
		try
		{
			IntPtr hemf = mf.GetHenhmetafile();
			if(!hemf.Equals(IntPtr.Zero))
			{
				// The first call with a null buffer only asks for the size; the second fills a
				// buffer of that size.
				uint size = GetEnhMetaFileBits(hemf, 0, null);
				byte[] emf_buf = new byte[size];
				size = GetEnhMetaFileBits(hemf, size, emf_buf);
				return emf_buf;
			}
		}
		catch{}
		return null;
	}

	public static byte[] GetWindowsMetafileBytes(Metafile mf)
	{
		try
		{
			IntPtr hemf = mf.GetHenhmetafile();
			if(!hemf.Equals(IntPtr.Zero))
			{
				// Mapping mode 8 is passed to both calls; the first call with a null buffer
				// returns the needed size.
				uint size = GdipEmfToWmfBits(hemf, 0, null, 8, 0);
				byte[] emf_buf = new byte[size];
				size = GdipEmfToWmfBits(hemf, size, emf_buf, 8, 0);
				return emf_buf;
			}
		}
		catch{}
		return null;
	}
	public bool WriteToClipboard(object[] parms)
	{
		bool blSuccess = false;
		try
		{
			if(CreateCALSARIXDrawOLEObj())
			{
				objOLE.GetType().InvokeMember("CopyObjectToClipboard", System.Reflection.BindingFlags.InvokeMethod,
					null,  /* Binder */objOLE, parms);
				blSuccess = true;
			}
		}
		catch{}
		return blSuccess;
	}

	public bool CanPasteFrom()
	{
		// Checks the registered formats locally before falling back to asking the COM object.
		if(IsClipboardFormatAvailable(MDLSK) || IsClipboardFormatAvailable(MDLCT))
			return true;
		try
		{
			bool ret = false;
			if(CreateCALSARIXDrawOLEObj())
			{
				Type poType = objOLE.GetType();
				ret = (bool)poType.InvokeMember("IsClipboardFormatPresent",
					System.Reflection.BindingFlags.InvokeMethod, null,  /* Binder */
					objOLE, new Object[]{MDLSK});
			}
			return ret;
		}
		catch{}
		return false;
	}

	public byte[] GetMetafilePrivateData()
	{
		try
		{
			byte[] buf = null;
			if(!CreateCALSARIXDrawOLEObj())
				return null;
			buf = (byte[])objOLE.GetType().InvokeMember("MetafilePrivateData", System.Reflection.BindingFlags.GetProperty,
				null, /* Binder */objOLE, null  /* parms */);
			// Falls back to the enhanced-metafile property when the plain metafile property
			// returns null.
			if(buf == null)
				buf = (byte[])objOLE.GetType().InvokeMember("EnhancedMetafilePrivateData", System.Reflection.BindingFlags.GetProperty,
					null, /* Binder */objOLE, null  /* parms */);
			return buf;
		}
		catch{}
		return null;
	}
}
