// Stand-in for the outside chime string codec com.rallebex.csinline.CSInline (its own code is not
// available). Own, self-consistent text encoding: "CYAAF" + base64(gzip(UTF-8 text)), on one line.
// decode(encode(s)) == s; text that is not such a string decodes to "". Chime strings made by the
// original codec cannot be read by it. This is a data encoding only: it checks no licence.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace com.rallebex.csinline
{
    public static class CSInline
    {
        const string Marker = "CYAAF";
        static bool verbose;

        public static void SetVerbose(bool b) { verbose = b; }

        // This encoding has no random padding and carries no structure flags: both calls change nothing.
        public static void csSetRandomSeed(long seed) { }
        public static void csSetInlineStructFlags(int flags) { }

        // Licence keys of the original codec cannot be read here: no key decodes.
        public static string csDecodeLicenseKey(string key) { return null; }

        public static string csEncodeChimeString(string text)
        {
            if (text == null) return null;
            var ms = new MemoryStream();
            using (var gz = new GZipStream(ms, CompressionMode.Compress))
            {
                byte[] b = Encoding.UTF8.GetBytes(text);
                gz.Write(b, 0, b.Length);
            }
            return Marker + Convert.ToBase64String(ms.ToArray());
        }

        public static string csDecodeChimeString(string chime)
        {
            string s = chime == null ? "" : chime.Trim();
            if (!s.StartsWith(Marker, StringComparison.Ordinal) || s.Length == Marker.Length) return "";
            try
            {
                using (var gz = new GZipStream(new MemoryStream(Convert.FromBase64String(s.Substring(Marker.Length))), CompressionMode.Decompress))
                using (var r = new StreamReader(gz, new UTF8Encoding(false, true), false))
                    return r.ReadToEnd();
            }
            catch (Exception e)
            {
                if (verbose) Console.Error.WriteLine("csDecodeChimeString: " + e.Message);
                return "";
            }
        }
    }
}
