using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using WinClipboard = System.Windows.Forms.Clipboard;

namespace CALSARIX.Draw.ClipboardAccess
{
    /// <summary>
    /// The program's clipboard formats over the WinForms clipboard: "MDLSK" (sketch bytes),
    /// "MDLCT" (molfile as length-prefixed lines), metafiles and text; and the store of embedded
    /// OLE objects and metafiles, kept as byte buffers by object id. There is no OLE server here:
    /// embedded objects are kept and drawn as a framed box, and cannot be inserted or activated.
    /// Metafile bytes come from gdi32/gdiplus where those exist (Windows), otherwise null.
    /// The bridge's MDLDRAWOLELib/JNIClipboard.cs is the older, native-only copy of the format half of this class.
    /// </summary>
    public static class Clipboard
    {
        public static readonly uint MDLCT = (uint)DataFormats.GetFormat("MDLCT").Id;
        public static readonly uint MDLSK = (uint)DataFormats.GetFormat("MDLSK").Id;
        private const string SkcCommentMarker = "MDLSK";

        private static readonly Dictionary<int, byte[]> oleObjects = new Dictionary<int, byte[]>();
        private static readonly Dictionary<int, byte[]> metafiles = new Dictionary<int, byte[]>();

        #region Object store

        public static void LoadOLEObject(int id, byte[] buffer)
        {
            lock (oleObjects) oleObjects[id] = buffer == null ? null : (byte[])buffer.Clone();
        }

        public static byte[] GetOLEObjectBuffer(int id)
        {
            byte[] b;
            lock (oleObjects) return oleObjects.TryGetValue(id, out b) ? b : null;
        }

        public static void LoadMetafile(int id, byte[] buffer)
        {
            lock (metafiles) metafiles[id] = buffer == null ? null : (byte[])buffer.Clone();
        }

        public static byte[] GetMetafileBuffer(int id)
        {
            byte[] b;
            lock (metafiles) return metafiles.TryGetValue(id, out b) ? b : null;
        }

        /// <summary>Copies the object or metafile stored under id to newId; false when id holds nothing.</summary>
        public static bool CloneOLEObject(int id, int newId)
        {
            byte[] b = GetOLEObjectBuffer(id);
            byte[] m = GetMetafileBuffer(id);
            if (b != null) LoadOLEObject(newId, b);
            if (m != null) LoadMetafile(newId, m);
            return b != null || m != null;
        }

        public static void CloseOLEObject(int id)
        {
            lock (oleObjects) oleObjects.Remove(id);
            lock (metafiles) metafiles.Remove(id);
        }

        /// <summary>Inserting a new embedded object needs an OLE server: nothing is inserted (null).</summary>
        public static object InsertOLEObject(int id, IntPtr hWnd, int x, int y)
        {
            return null;
        }

        /// <summary>Activating an embedded object needs its OLE server: false.</summary>
        public static bool ActivateOLEObject(int id, IntPtr hWnd)
        {
            return false;
        }

        /// <summary>Puts the stored bytes of the object on the clipboard ("Embedded Object").</summary>
        public static bool CopyOLEObject(int id)
        {
            byte[] b = GetOLEObjectBuffer(id);
            if (b == null) return false;
            try
            {
                DataObject d = new DataObject();
                d.SetData("Embedded Object", new MemoryStream(b));
                WinClipboard.SetDataObject(d, true);
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>Draws the stored metafile of id into the rectangle; a framed box when it cannot be drawn. Returns null: the bounds are unchanged.</summary>
        public static Array DrawMetafile(int id, IntPtr hdc, int x, int y, int width, int height)
        {
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                byte[] b = GetMetafileBuffer(id);
                try
                {
                    if (b != null && b.Length > 0)
                    {
                        using (Metafile mf = new Metafile(new MemoryStream(b)))
                            g.DrawImage(mf, new Rectangle(x, y, width, height));
                        return null;
                    }
                }
                catch (Exception) { }
                DrawBox(g, x, y, width, height, "Metafile");
            }
            return null;
        }

        /// <summary>Draws an embedded object as a framed box (there is no OLE server to draw it). Returns null: the bounds are unchanged.</summary>
        public static Array DrawOLEObject(int id, IntPtr hdc, int x, int y, int width, int height)
        {
            using (Graphics g = Graphics.FromHdc(hdc))
                DrawBox(g, x, y, width, height, "OLE object " + id);
            return null;
        }

        private static void DrawBox(Graphics g, int x, int y, int w, int h, string label)
        {
            Rectangle r = new Rectangle(Math.Min(x, x + w), Math.Min(y, y + h), Math.Abs(w), Math.Abs(h));
            g.DrawRectangle(Pens.Gray, r);
            using (Font f = new Font(FontFamily.GenericSansSerif, 8f))
                g.DrawString(label, f, Brushes.Gray, r);
        }

        #endregion

        #region Clipboard formats

        private static string FormatName(uint format)
        {
            return format == 0 ? null : DataFormats.GetFormat((int)format).Name;
        }

        private static byte[] AsBytes(object data)
        {
            if (data is byte[]) return (byte[])data;
            if (data is MemoryStream) return ((MemoryStream)data).ToArray();
            if (data is Stream)
            {
                MemoryStream ms = new MemoryStream();
                ((Stream)data).CopyTo(ms);
                return ms.ToArray();
            }
            if (data is string) return Encoding.UTF8.GetBytes((string)data);
            return null;
        }

        /// <summary>The clipboard's data in the given registered format (MDLCT, MDLSK …), or null.</summary>
        public static byte[] ReadFromClipboard(uint format, bool portable)
        {
            string name = FormatName(format);
            if (name == null) return null;
            try
            {
                IDataObject d = WinClipboard.GetDataObject();
                if (d == null || !d.GetDataPresent(name)) return null;
                return AsBytes(d.GetData(name));
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Puts a copied structure on the clipboard. data holds, in this order: sketch bytes
        /// (MDLSK), buffered molfile (MDLCT), enhanced metafile bytes, windows metafile bytes and
        /// the molfile text; null entries are left out.
        /// </summary>
        public static bool WriteToClipboard(object[] data, IntPtr hWnd, bool portable)
        {
            if (data == null) return false;
            try
            {
                DataObject d = new DataObject();
                string[] names = { "MDLSK", "MDLCT", "CALSARIXEnhancedMetafile", "CALSARIXWindowsMetafile" };
                for (int i = 0; i < names.Length && i < data.Length; i++)
                {
                    byte[] b = AsBytes(data[i]);
                    if (b != null && b.Length > 0)
                        d.SetData(names[i], new MemoryStream(b));
                }
                if (data.Length > 4)
                {
                    byte[] text = AsBytes(data[4]);
                    if (text != null && text.Length > 0)
                        d.SetData(DataFormats.Text, Encoding.ASCII.GetString(text));
                }
                WinClipboard.SetDataObject(d, true);
                return true;
            }
            catch (Exception) { return false; }
        }

        public static bool CanPasteFrom()
        {
            try
            {
                IDataObject d = WinClipboard.GetDataObject();
                return d != null && (d.GetDataPresent("MDLSK") || d.GetDataPresent("MDLCT"));
            }
            catch (Exception) { return false; }
        }

        /// <summary>The sketch embedded in the metafile on the clipboard, or null.</summary>
        public static byte[] GetMetafilePrivateData(bool portable)
        {
            try
            {
                IDataObject d = WinClipboard.GetDataObject();
                if (d == null) return null;
                Metafile mf = d.GetData(DataFormats.EnhancedMetafile) as Metafile;
                if (mf == null)
                {
                    byte[] b = AsBytes(d.GetData("CALSARIXEnhancedMetafile"));
                    if (b != null) mf = new Metafile(new MemoryStream(b));
                }
                if (mf == null) return null;
                MemoryStream skc = ExtractSKCFromMetafile(mf);
                return skc.Length > 0 ? skc.ToArray() : null;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// True when the data holds the path of an image file (a dropped file or a path as text).
        /// With loadImage the image is read and put into the data as a bitmap.
        /// </summary>
        public static bool CheckForAnyImagePath(IDataObject data, bool loadImage)
        {
            if (data == null) return false;
            List<string> paths = new List<string>();
            if (data.GetDataPresent(DataFormats.FileDrop) && data.GetData(DataFormats.FileDrop) is string[])
                paths.AddRange((string[])data.GetData(DataFormats.FileDrop));
            if (data.GetDataPresent(DataFormats.Text) && data.GetData(DataFormats.Text) is string)
                paths.Add(((string)data.GetData(DataFormats.Text)).Trim().Trim('"'));
            foreach (string p in paths)
            {
                string ext = Path.GetExtension(p ?? string.Empty).ToLowerInvariant();
                if (Array.IndexOf(new[] { ".bmp", ".png", ".jpg", ".jpeg", ".gif", ".tif", ".tiff", ".emf", ".wmf" }, ext) < 0 || !File.Exists(p))
                    continue;
                if (loadImage)
                {
                    try { data.SetData(DataFormats.Bitmap, new Bitmap(p)); }
                    catch (Exception) { continue; }
                }
                return true;
            }
            return false;
        }

        /// <summary>Molfile text from the MDLCT layout (one length byte, then the line, per line).</summary>
        public static string BufferedMolfileToMolfile(MemoryStream ms, Encoding enc)
        {
            StringBuilder sb = new StringBuilder();
            while (ms.Position < ms.Length)
            {
                int length = ms.ReadByte();
                byte[] buffer = new byte[length];
                ms.Read(buffer, 0, length);
                sb.Append(enc.GetString(buffer));
                sb.Append("\n");
            }
            return sb.ToString();
        }

        /// <summary>The MDLCT layout of molfile text: each line as a length byte and its ASCII bytes, ending with a zero byte.</summary>
        public static MemoryStream FileToBufferedFile(string s)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            string[] lines = s.Replace("\r\n", "\n").Split('\n');
            int count = lines[lines.Length - 1].Length == 0 ? lines.Length - 1 : lines.Length;
            for (int i = 0; i < count; i++)
            {
                string line = lines[i].Length > 255 ? lines[i].Substring(0, 255) : lines[i];
                bw.Write((byte)line.Length);
                bw.Write(Encoding.ASCII.GetBytes(line));
            }
            bw.Write((byte)0);
            bw.Flush();
            return ms;
        }

        #endregion

        #region Metafiles

        [DllImport("gdi32.dll")]
        private static extern uint GetEnhMetaFileBits(IntPtr hemf, uint cbBuffer, [Out] byte[] lpbBuffer);

        [DllImport("gdiplus.dll")]
        private static extern uint GdipEmfToWmfBits(IntPtr hEmf, uint bufferSize, byte[] buffer, int mappingMode, int flags);

        /// <summary>The bytes of an enhanced metafile, or null where gdi32 is not there.</summary>
        public static byte[] GetEnghancedMetafileBytes(Metafile mf)
        {
            try
            {
                IntPtr h = mf.GetHenhmetafile();
                if (h == IntPtr.Zero) return null;
                uint size = GetEnhMetaFileBits(h, 0, null);
                byte[] buffer = new byte[size];
                GetEnhMetaFileBits(h, size, buffer);
                return buffer;
            }
            catch (Exception) { return null; }
        }

        /// <summary>The bytes of the metafile as a Windows metafile (MM_ANISOTROPIC), or null where gdiplus.dll is not there.</summary>
        public static byte[] GetWindowsMetafileBytes(Metafile mf)
        {
            try
            {
                IntPtr h = mf.GetHenhmetafile();
                if (h == IntPtr.Zero) return null;
                uint size = GdipEmfToWmfBits(h, 0, null, 8, 0);
                byte[] buffer = new byte[size];
                GdipEmfToWmfBits(h, size, buffer, 8, 0);
                return buffer;
            }
            catch (Exception) { return null; }
        }

        /// <summary>Stores the sketch bytes in the metafile being recorded, as a comment record; Mono's GDI+
        /// has no comment records, so there the metafile holds the picture only.</summary>
        public static void EmbedSKCToMetafile(Graphics metafileGraphics, byte[] skc)
        {
            if (metafileGraphics == null || skc == null) return;
            byte[] marker = Encoding.ASCII.GetBytes(SkcCommentMarker);
            byte[] data = new byte[marker.Length + skc.Length];
            marker.CopyTo(data, 0);
            skc.CopyTo(data, marker.Length);
            try { metafileGraphics.AddMetafileComment(data); }
            catch (NotImplementedException) { }
        }

        /// <summary>The sketch bytes stored by EmbedSKCToMetafile, or an empty stream.</summary>
        public static MemoryStream ExtractSKCFromMetafile(Metafile mf)
        {
            MemoryStream result = new MemoryStream();
            byte[] marker = Encoding.ASCII.GetBytes(SkcCommentMarker);
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.EnumerateMetafile(mf, new Point(0, 0), (type, flags, size, dataPtr, callback) =>
                {
                    if (type != EmfPlusRecordType.Comment && type != EmfPlusRecordType.EmfGdiComment) return true;
                    if (dataPtr == IntPtr.Zero || size <= 0) return true;
                    byte[] rec = new byte[size];
                    Marshal.Copy(dataPtr, rec, 0, size);
                    int at = IndexOf(rec, marker);
                    if (at >= 0 && result.Length == 0)
                        result.Write(rec, at + marker.Length, rec.Length - at - marker.Length);
                    return true;
                });
            }
            result.Position = 0;
            return result;
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        #endregion
    }
}
