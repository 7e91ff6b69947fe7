using System;
using System.IO;
using System.Text;

namespace CALSARIX.Draw.TextServicesWrapper
{
    /// <summary>
    /// The other half of CMDLTextServices: creates and frees the text services and host, and streams
    /// RTF or plain text in and out (EM_STREAMIN/EM_STREAMOUT). The text is held by a RichTextDocument
    /// (stubs/TextServices) instead of the riched20 COM objects.
    /// </summary>
    unsafe public partial class CMDLTextServices
    {
        private RichTextDocument document;

        private void DoCreateTextHost()
        {
            this.document = new RichTextDocument();
            *(int*)this.serv = 1;
            *(int*)this.host = 1;
        }

        private void DoDisposeTextServices()
        {
            NativeMethods.delete(this.serv);
            this.serv = null;
        }

        private void DoDisposeTextHost()
        {
            NativeMethods.delete(this.host);
            this.host = null;
            this.document = null;
        }

        // uFormat: SF_TEXT 1, SF_RTF 2, SF_UNICODE 16, SFF_SELECTION 0x8000 (there is no selection here: the whole text).
        private static Encoding EncodingOf(int uFormat)
        {
            if ((uFormat & 16) != 0) return Encoding.Unicode;
            try { return Encoding.GetEncoding(1252); } catch { return Encoding.GetEncoding(28591); }
        }

        private long PerformStreamTo(Stream writeTo, int uFormat)
        {
            if (this.document == null) return 0;
            string s = (uFormat & 2) != 0 ? this.document.ToRtf() : this.document.Text.ToString().Replace("\n", "\r\n");
            byte[] bytes = EncodingOf(uFormat).GetBytes(s);
            writeTo.Write(bytes, 0, bytes.Length);
            return bytes.Length;
        }

        private bool PerformStreamFrom(Stream readFrom, int uFormat)
        {
            if (this.document == null) return false;
            string s;
            using (var reader = new StreamReader(readFrom, EncodingOf(uFormat), false, 4096, true)) s = reader.ReadToEnd();
            if ((uFormat & 2) != 0)
            {
                this.document.CopyFrom(RichTextDocument.FromRtf(s, this.document.DefaultFormat));
            }
            else
            {
                this.document.Clear();
                this.document.Insert(0, s, this.document.DefaultFormat);
            }
            return true;
        }
    }
}
