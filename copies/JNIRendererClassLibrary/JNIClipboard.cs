using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using System.IO;

    public class JNIClipboard
    {
        private object objOLE = null;

        #region P/Invokes

        [DllImport("ole32.dll")]
        static extern uint CoInitialize(IntPtr pvReserved);

        [DllImport("ole32.dll")]
        static extern void CoUninitialize();

        /// <summary>
        /// For EMF data only. Gets the specified
        /// enhanced-format metafile bits.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern uint GetEnhMetaFileBits(IntPtr hemf, uint cbBuffer, [Out] byte[] lpbBuffer);

        /// <summary>
        /// For WMF data only. Converts enhanced-format records to
        /// Windows-format records and stores the converted records
        /// in the specified buffer.
        /// </summary>
        [DllImport("gdiplus.dll")]
        static extern uint GdipEmfToWmfBits(IntPtr _hEmf, uint _bufferSize, [Out] byte[] _buffer, int _mappingMode, int _flags);


        [DllImport("Kernel32.dll")]
        private static extern uint GlobalSize(IntPtr hMem);

        [DllImport("Kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("Kernel32.dll")]
        private static extern uint GlobalUnlock(IntPtr hMem);

        [DllImport("Kernel32.dll")]
        private static extern IntPtr GlobalFree(IntPtr hMem);

        [DllImport("user32.dll")]
        static extern uint RegisterClipboardFormat(string lpszFormat);

        [DllImport("user32.dll")]
        static extern bool IsClipboardFormatAvailable(uint format);

        // Custom clipboard formats
        public static uint MDLCT = RegisterClipboardFormat("MDLCT");
        /// <summary>
        /// Registering the same name again returns the same format id, so these values match those
        /// registered by any other process.
        /// </summary>
        public static uint MDLSK = RegisterClipboardFormat("MDLSK");
        #endregion

        #region internal methods

        /// <summary>
        /// Creates the CALSARIXDrawOLE.CALSARIXDrawObject coclass and keeps a reference
        /// to it. All COM interaction is routed through this
        /// object via late binding (IDispatch::Invoke), thereby avoiding a
        /// primary-interop (tlbimp) assembly.
        /// </summary>
        /// <returns>true if the object is available</returns>
        private bool CreateCALSARIXDrawOLEObj()
        {
            // The object is created once and reused for every later clipboard call on this
            // instance.
            if (objOLE != null)
            {
                return true;
            }

            // CoInitialize is called again on top of the constructor's call; each successful call
            // must be matched by a CoUninitialize, and this one is not released when creation
            // succeeds.
            CoInitialize(IntPtr.Zero);
            Type coclass = Type.GetTypeFromProgID("CALSARIXDrawOLE.CALSARIXDrawObject");
            if (coclass != null)
            {
                objOLE = Activator.CreateInstance(coclass);
                if (objOLE != null)
                {
                    return true;
                }
            }
            // Undoes only this method's own CoInitialize when the ProgID is not registered or
            // creation fails.
            CoUninitialize();
            return false;
        }
        #endregion

        #region public methods

        public JNIClipboard()
        {
            // Pairs with Dispose; the class does not implement IDisposable, so the call must be
            // made explicitly.
            CoInitialize(IntPtr.Zero);
        }

        public void Dispose()
        {
            CoUninitialize();
        }

        /// <summary>
        /// Retrieves Chime content from the OS clipboard, going through CALSARIXDrawOLE.dll,
        /// using JNI/OLE.
        /// </summary>
        /// <param name="format">type of content being retrieved; e.g. MDLSK</param>
        public byte[] ReadFromClipboard(UInt32 format)
        {
            if (!CreateCALSARIXDrawOLEObj())
            {
                return null;
            }

            // The clipboard format is passed as the property index; a COM failure surfaces as a
            // TargetInvocationException, since no catch is present here.
            return (byte[])objOLE.GetType().InvokeMember(
                "DataFromClipboard", BindingFlags.GetProperty, null, objOLE, new object[] { format });
        }

        /// <param name="ms">A MemoryStream of binary array data where every 256-byte buffer begins
        /// with a byte that contains the count of "real" bytes in that buffer</param>
        /// <param name="enc">Character encoding; typically ASCII</param>
        public string BufferedMolfileToMolfile(MemoryStream ms, Encoding enc)
        {
            StringBuilder sb = new StringBuilder();

            while (ms.Position < ms.Length)
            {
                // The count byte is read as 0..255; ReadByte returning -1 at end cannot happen
                // here because the loop checks Position first.
                byte nMolViewNumChars = (byte)ms.ReadByte();
                byte[] aBytes = new byte[nMolViewNumChars];
                // Each chunk is appended with a trailing "\n", so a zero-length chunk yields an
                // empty line and the final terminator written by FileToBufferedFile adds one extra
                // newline.
                ms.Read(aBytes, 0, nMolViewNumChars);
                string sMF = enc.GetString(aBytes);

                sb.Append(sMF);
                sb.Append("\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts a normal file into a binary-array file where every 'line' is preceded by a byte
        /// that counts how many bytes are in the 'line'. The result is a MemoryStream where every 256-byte
        /// buffer begins with a byte that contains the count of "real" bytes in that buffer.
        /// </summary>
        /// <param name="s">string to convert (includes 'pseudo' newline formatting).</param>
        /// <returns>A MemoryStream; in a real file, each newline ('\n') would be replaced by a length
        /// byte for the next line.</returns>
        public static MemoryStream FileToBufferedFile(string s)
        {
            int nLength = s.Length;
            MemoryStream ms = new MemoryStream();
            BinaryWriter bwtr = new BinaryWriter(ms);
            int index0 = 0;
            int index1 = 0;
            // A line longer than 255 characters overflows the single length byte: the cast keeps
            // only the low 8 bits while all characters are still written, so the reader would
            // split the stream wrongly.
            while (index0 < nLength)
            {
                // index1 already points one past the previous '\n', so the next line starts there.
                index0 = index1;
                index1 = s.IndexOf('\n', index0);
                // Text after the last '\n' is written as a final line, then a zero length byte
                // marks the end. A string ending in '\n' leaves the loop without writing that terminator,
                // and an empty string writes nothing.
                if (index1 == -1)
                {
                    string sLast = s.Substring(index0);
                    if (sLast.Length > 0)
                    {
                        bwtr.Write((byte)(sLast.Length));
                        bwtr.Write(Encoding.ASCII.GetBytes(sLast));
                    }
                    bwtr.Write((byte)0);
                    // The writer is flushed but not closed, so the returned MemoryStream stays
                    // readable.
                    bwtr.Flush();
                    break;
                }

                // The post-increment takes the length up to the '\n' and then moves index1 past
                // it, so the newline itself is not stored.
                string sLine = s.Substring(index0, index1++ - index0);
                bwtr.Write((byte)(sLine.Length));
                if (sLine.Length > 0)
                {
                    // ASCII encoding turns non-ASCII characters into '?', one byte each, so the
                    // byte count still matches sLine.Length.
                    byte[] byteLine = Encoding.ASCII.GetBytes(sLine);
                    bwtr.Write(byteLine);
                }
            }
            return ms;
        }

        /// <summary>
        /// Returns a byte array of enhanced format metafile data
        /// </summary>
        public static byte[] GetEnhancedMetafileBytes(Metafile mf)
        {
            try
            {
                // The handle from GetHenhmetafile becomes the caller's to release, and this method
                // never frees it.
                IntPtr emfHandle = mf.GetHenhmetafile();
                if (!emfHandle.Equals(IntPtr.Zero))
                {
                    // The first call with a null buffer returns only the size needed; the second
                    // fills a buffer of that size.
                    uint bufferSize = GetEnhMetaFileBits(emfHandle, 0, null);
                    byte[] buffer = new byte[bufferSize];
                    bufferSize = GetEnhMetaFileBits(emfHandle, bufferSize, buffer);
                    return buffer;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns a byte array of Windows metafile data
        /// </summary>
        /// <remarks>Win32 GDI can not play enhanced metafiles with
        /// the Metafile.SetClipboard() method so we must convert it to 
        /// Window-formatted metafile and set that on the clipboard
        /// </remarks>
        public static byte[] GetWindowsMetafileBytes(Metafile mf)
        {
            try
            {
                IntPtr emfHandle = mf.GetHenhmetafile();	//GetHenhmetafile is the vehicle for getting a WMF
                if (!emfHandle.Equals(IntPtr.Zero))
                {
                    // Same two-call pattern as the EMF case: size first, then fill. Any exception
                    // makes the method return null.
                    uint bufferSize = GdipEmfToWmfBits(emfHandle, 0, null, 8, 0);	//map mode is 8. NOT YET DOCUMENTED
                    byte[] buffer = new byte[bufferSize];
                    bufferSize = GdipEmfToWmfBits(emfHandle, bufferSize, buffer, 8, 0);
                    return buffer;
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Writes structure contents to native clipboard using CALSARIXDrawOLE object methods.
        /// </summary>
        /// <param name="parms">data to copy to the clipboard, and flags</param>
        /// <returns>True if data is routed. OLE contract is that the system does not
        /// validate the data.</returns>
        public bool WriteToClipboard(object[] parms)
        {
            bool ret=false;
            try
            {
                if (CreateCALSARIXDrawOLEObj())
                {
                    // parms is passed through unchanged as the method's argument list, so its
                    // count and order must match what CopyObjectToClipboard expects.
                    objOLE.GetType().InvokeMember(
                            "CopyObjectToClipboard", BindingFlags.InvokeMethod, null, objOLE, parms);
                    ret = true;
                }
            }
            catch {}
            return ret;
        }

        public bool CanPasteFrom()
        {
            // Native clipboard formats are checked first, which needs no COM object; the OLE query
            // is only the fallback.
            if (IsClipboardFormatAvailable(JNIClipboard.MDLSK) ||
                IsClipboardFormatAvailable(JNIClipboard.MDLCT))
                return true;

            // look on the clipboard to see if any of our (OLE) recognized formats are present
            try
            {
                bool ret = false;
                    if (CreateCALSARIXDrawOLEObj())
                    {
                        // Only MDLSK is asked of the OLE object, even though MDLCT is checked
                        // natively above.
                        ret = (bool)objOLE.GetType().InvokeMember(
                                    "IsClipboardFormatPresent", BindingFlags.GetProperty, null, objOLE, new object[] { MDLSK });
                    }
                return ret;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Gets the binary-array form of the Chime contents, as was pasted in from the clipboard
        /// </summary>
        public byte[] GetMetafilePrivateData()
        {
            try
            {
                byte[] pData = null;
                if (!CreateCALSARIXDrawOLEObj())
                    return null;

                pData = (byte[])objOLE.GetType().InvokeMember(
                            "MetafilePrivateData", BindingFlags.GetProperty, null, objOLE, null);
                // Falls back to enhanced metafile private data when none is stored with the
                // Windows metafile.
                if (pData == null)
                {
                    pData = (byte[])objOLE.GetType().InvokeMember(
                                "EnhancedMetafilePrivateData", BindingFlags.GetProperty, null, objOLE, null);
                }
                return pData;
            }
            catch { }
            return null;
        }
        #endregion

    }
