using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// Settings, program paths, encodings and small conversions shared by the whole program.
    /// Settings live under Software\Seltezo Software Inc.\Seltezo Draw: the user's key for the
    /// user settings and the machine's key for what an installer wrote (Mono keeps both in files).
    /// Paths end with a directory separator.
    /// </summary>
    public static class DrawUtil
    {
        const string SettingsKey = @"Software\Seltezo Software Inc.\Seltezo Draw";
        static readonly char Sep = Path.DirectorySeparatorChar;

        #region settings

        /// <summary>The user's setting, or null when it is not stored.</summary>
        public static string GetUserKey(string name) { return GetUserKey(name, null); }
        public static string GetUserKey(string name, string defaultValue)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                object v = k == null ? null : k.GetValue(name);
                return v == null ? defaultValue : v.ToString();
            }
        }
        public static void SetUserKey(string name, string value)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(SettingsKey))
                k.SetValue(name, value ?? string.Empty);
        }
        public static void DeleteUserKey(string name)
        {
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(SettingsKey, true))
                if (k != null) k.DeleteValue(name, false);
        }
        /// <summary>What the machine's key holds for name (written by an installer), or null.</summary>
        public static string GetKey(string name)
        {
            try
            {
                using (RegistryKey k = Registry.LocalMachine.OpenSubKey(SettingsKey))
                {
                    object v = k == null ? null : k.GetValue(name);
                    return v == null ? null : v.ToString();
                }
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is IOException)
            {
                return null;
            }
        }

        /// <summary>Encodes a user name for storing in the settings (per-user data protection).</summary>
        public static string EncryptUserName(string s) { return Protect(s); }
        public static string DecryptUserName(string s) { return Unprotect(s); }
        public static string EncryptPassword(string s) { return Protect(s); }
        public static string DecryptPassword(string s) { return Unprotect(s); }

        static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Seltezo Draw settings");
        static string Protect(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(s), Entropy, DataProtectionScope.CurrentUser));
        }
        /// <summary>A value that was not stored encoded (such as a default) is returned as it is.</summary>
        static string Unprotect(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            try { return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(s), Entropy, DataProtectionScope.CurrentUser)); }
            catch (FormatException) { return s; }
            catch (CryptographicException) { return s; }
        }

        #endregion

        #region licence

        public static LicenseKey.License GetLicense() { return LicenseKey.GetLicense(); }

        /// <summary>Sketch (graphics, text and .skc) features come with a valid licence.</summary>
        public static bool SketchEnabled
        {
            get
            {
                LicenseKey.License l = LicenseKey.GetLicense();
                return l != LicenseKey.License.Empty && l != LicenseKey.License.ExpiredTrial;
            }
        }

        /// <summary>True while no installed copy is registered (no machine key "Path").</summary>
        public static bool PortableMode { get { return GetKey("Path") == null; } }

        /// <summary>Set for structures coming from Excel (OLE Render hint 1): stereo is not perceived on load.</summary>
        public static bool I4XLDonotPerceiveStereo;

        #endregion

        #region paths

        static string Dir(string path)
        {
            Directory.CreateDirectory(path);
            return path.EndsWith(Sep.ToString()) ? path : path + Sep;
        }
        static string appData, templates, preferences, toolbars;
        /// <summary>The user's data folder of the program, created when first asked for.</summary>
        public static string ApplicationDataPathString
        {
            get { return appData ?? (appData = Dir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Seltezo Software Inc.", "Seltezo Draw"))); }
        }
        public static string PersonalTemplatesPathString { get { return templates ?? (templates = Dir(ApplicationDataPathString + "Templates")); } }
        public static string DefaultPreferencesPathString { get { return preferences ?? (preferences = Dir(ApplicationDataPathString + "Preferences")); } }
        public static string ToolbarsPathString { get { return toolbars ?? (toolbars = Dir(ApplicationDataPathString + "Toolbars")); } }

        /// <summary>The folder holding the program's assemblies and data files.</summary>
        public static string GetInstallDirectory()
        {
            string d = Path.GetDirectoryName(typeof(DrawUtil).Assembly.Location);
            return d.EndsWith(Sep.ToString()) ? d : d + Sep;
        }
        /// <summary>The folder the application was started from (where a deployment puts license.txt).</summary>
        public static string GetDeployDirectory()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            return d.EndsWith(Sep.ToString()) ? d : d + Sep;
        }
        /// <summary>A file or folder given relative to the install directory, in this system's separators.</summary>
        public static string GetInstallDirectoryFileOrFolder(string relative)
        {
            return GetInstallDirectory() + LocalSeparators(relative).TrimStart(Sep);
        }
        /// <summary>Expands %MDLDRAW% (the install directory, or the MDLDRAW environment variable) and other environment variables.</summary>
        public static string MapDirectory(string path)
        {
            return path == null ? null : LocalSeparators(Environment.ExpandEnvironmentVariables(ReplaceMDLDRAW(path)));
        }
        public static string ReplaceMDLDRAW(string path)
        {
            if (path == null || path.IndexOf("%MDLDRAW%", StringComparison.OrdinalIgnoreCase) < 0) return path;
            string root = Environment.GetEnvironmentVariable("MDLDRAW");
            root = string.IsNullOrEmpty(root) ? GetInstallDirectory() : root.TrimEnd('/', '\\') + Sep;
            int i = path.IndexOf("%MDLDRAW%", StringComparison.OrdinalIgnoreCase);
            return LocalSeparators(path.Substring(0, i) + root + path.Substring(i + 9).TrimStart('/', '\\'));
        }
        static string LocalSeparators(string path) { return Sep == '\\' ? path : path.Replace('\\', Sep); }

        public static IsolatedStorageFile GetIsolatedStore() { return IsolatedStorageFile.GetUserStoreForAssembly(); }

        /// <summary>A new file name prefix_yyyyMMdd_HHmmss[_n].ext in the application data folder.</summary>
        public static string GenerateFileName(string prefix, string ext)
        {
            string b = ApplicationDataPathString + prefix + DateTime.Now.ToString("_yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
            string f = b + "." + ext;
            for (int n = 1; File.Exists(f); n++) f = b + "_" + n + "." + ext;
            return f;
        }

        public static string ReadFileToString(string file) { return File.ReadAllText(file, Encoding); }

        static readonly char[] IllegalNameChars = "\\/:*?\"<>|".ToCharArray();
        public static bool IsLegalFileName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name.IndexOfAny(IllegalNameChars) >= 0) return false;
            foreach (char c in name) if (c < ' ') return false;
            return true;
        }
        public static bool IsLegalDirectoryName(string name) { return IsLegalFileName(name) && name != "." && name != ".."; }

        /// <summary>True when the file's extension is the given type, such as "xml".</summary>
        public static bool IsMimeType(FileInfo file, string type)
        {
            return string.Equals(file.Extension.TrimStart('.'), type, StringComparison.OrdinalIgnoreCase);
        }

        static readonly string[] StructureExtensions = { ".mol", ".rxn", ".skc", ".tgf", ".cdx", ".smi", ".sdf", ".rdf" };
        public static bool IsStructureFile(string file) { return IsStructureFile(file, false); }
        /// <summary>By extension; singleStructure leaves out the multi-record files (.sdf, .rdf).</summary>
        public static bool IsStructureFile(string file, bool singleStructure)
        {
            if (string.IsNullOrEmpty(file) || Directory.Exists(file)) return false;
            int i = Array.IndexOf(StructureExtensions, Path.GetExtension(file).ToLowerInvariant());
            return i >= 0 && !(singleStructure && i >= 6);
        }
        static string[] DroppedFiles(DragEventArgs e)
        {
            return e.Data != null && e.Data.GetDataPresent(DataFormats.FileDrop) ? e.Data.GetData(DataFormats.FileDrop) as string[] : null;
        }
        /// <summary>True when files are dragged and all of them are structure files.</summary>
        public static bool IsStructureFile(DragEventArgs e)
        {
            string[] files = DroppedFiles(e);
            if (files == null || files.Length == 0) return false;
            foreach (string f in files) if (!IsStructureFile(f)) return false;
            return true;
        }
        /// <summary>True when the drag carries a structure: structure files, or molfile/sketch data.</summary>
        public static bool IsStructureEvent(DragEventArgs e)
        {
            return IsStructureFile(e) || (e.Data != null && (e.Data.GetDataPresent("MDLCT") || e.Data.GetDataPresent("MDLSK")));
        }
        /// <summary>True when the first dragged item is a folder.</summary>
        public static bool IsFolder(DragEventArgs e)
        {
            string[] files = DroppedFiles(e);
            return files != null && files.Length > 0 && Directory.Exists(files[0]);
        }
        /// <summary>The molecules read from the dragged structure files (unreadable files are skipped).</summary>
        public static List<Molecule> GetMoleculesFromEvent(DragEventArgs e)
        {
            List<Molecule> molecules = new List<Molecule>();
            string[] files = DroppedFiles(e);
            if (files == null) return molecules;
            MoleculeIO io = new MoleculeIO(PTable.DefaultPTableHolder);
            foreach (string f in files)
            {
                if (!IsStructureFile(f)) continue;
                Molecule m = io.ReadMolecule(f);
                if (m != null)
                {
                    if (string.IsNullOrEmpty(m.Name)) m.Name = Path.GetFileNameWithoutExtension(f);
                    molecules.Add(m);
                }
            }
            return molecules;
        }

        #endregion

        #region encodings

        static Encoding encoding = LocalEncoding;
        /// <summary>The encoding of strings in sketch and molfile data (set from the preferences).</summary>
        public static Encoding Encoding { get { return encoding; } set { encoding = value ?? LocalEncoding; } }
        // the system code page; Mono's UTF-8 default would write a byte-order mark ahead of a molfile's name line
        public static Encoding LocalEncoding { get { return Encoding.Default.CodePage == 65001 ? new System.Text.UTF8Encoding(false) : Encoding.Default; } }
        public static Encoding UTF8Encoding { get { return Encoding.UTF8; } }
        static Encoding sjis, w1252;
        public static Encoding SJisEncoding { get { return sjis ?? (sjis = Encoding.GetEncoding(932)); } }
        public static Encoding Windows1252Encoding { get { return w1252 ?? (w1252 = Encoding.GetEncoding(1252)); } }

        /// <summary>True when one of the first length bytes is outside 7-bit ASCII.</summary>
        public static bool ByteArrayContains8bitChars(byte[] bytes, int length)
        {
            for (int i = 0; i < length && i < bytes.Length; i++) if (bytes[i] > 0x7F) return true;
            return false;
        }
        /// <summary>Line ends as CR LF.</summary>
        public static string Unix2Dos(string s)
        {
            return s == null ? null : s.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        #endregion

        #region conversions

        /// <summary>"true", "yes", "on" or "1" in any case; anything else (and null) is false.</summary>
        public static bool StringToBoolean(this string s)
        {
            if (s == null) return false;
            switch (s.Trim().ToLowerInvariant()) { case "true": case "yes": case "on": case "1": return true; default: return false; }
        }
        public static bool ParseBoolean(string s) { return ParseBoolean(s, false); }
        /// <summary>A missing or empty value gives defaultValue.</summary>
        public static bool ParseBoolean(string s, bool defaultValue) { return string.IsNullOrEmpty(s) ? defaultValue : StringToBoolean(s); }

        /// <summary>A colour name or "R, G, B" as the colour converter writes them; empty or unreadable text gives Color.Empty.</summary>
        public static Color StringToColor(this string s)
        {
            if (string.IsNullOrEmpty(s)) return Color.Empty;
            try { return (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(null, CultureInfo.InvariantCulture, s); }
            catch (Exception) { return Color.Empty; }   // the converter reports unreadable text with several exception types
        }
        public static string ColorToString(Color c)
        {
            return TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(null, CultureInfo.InvariantCulture, c);
        }
        /// <summary>Hexadecimal text, with or without 0x.</summary>
        public static int HexStringToInt(string s) { return Convert.ToInt32(s.Trim(), 16); }

        public static double DegreesToRadians(double d) { return d * Math.PI / 180.0; }
        public static double RadiansToDegrees(double r) { return r * 180.0 / Math.PI; }
        public static bool IsZero(double d) { return Math.Abs(d) < 1e-10; }

        public static Point3d GetPoint3dFromArrayList(ArrayList v, int index) { return VectorUtil.GetPoint3dFromArrayList(v, index); }
        public static int GetIntFromArrayList(ArrayList v, int index) { return VectorUtil.GetIntFromArrayList(v, index); }

        /// <summary>Adds the items of more that list does not hold yet.</summary>
        public static void AppendNewArrayList(ArrayList list, ArrayList more)
        {
            if (more == null) return;
            foreach (object o in more) if (!list.Contains(o)) list.Add(o);
        }

        /// <summary>
        /// Inertia tensor of the first n points about their centroid, diagonalised: eigenvalues in
        /// ascending order, eigenvectors[k] the unit eigenvector of eigenvalues[k] (the last one is
        /// the normal of the best plane).
        /// </summary>
        public static void InertiaTensor(double[][] points, int n, double[] eigenvalues, double[][] eigenvectors)
        {
            double[] c = new double[3];
            for (int i = 0; i < n; i++) for (int k = 0; k < 3; k++) c[k] += points[i][k] / n;
            double[,] t = new double[3, 3];
            for (int i = 0; i < n; i++)
            {
                double[] r = { points[i][0] - c[0], points[i][1] - c[1], points[i][2] - c[2] };
                double r2 = r[0] * r[0] + r[1] * r[1] + r[2] * r[2];
                for (int a = 0; a < 3; a++) for (int b = 0; b < 3; b++) t[a, b] += (a == b ? r2 : 0) - r[a] * r[b];
            }
            double[,] v = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            for (int sweep = 0; sweep < 50; sweep++)   // cyclic Jacobi rotations
            {
                double off = Math.Abs(t[0, 1]) + Math.Abs(t[0, 2]) + Math.Abs(t[1, 2]);
                if (off < 1e-15) break;
                for (int p = 0; p < 2; p++)
                    for (int q = p + 1; q < 3; q++)
                    {
                        if (t[p, q] == 0) continue;
                        double th = (t[q, q] - t[p, p]) / (2 * t[p, q]);
                        double tn = Math.Sign(th == 0 ? 1 : th) / (Math.Abs(th) + Math.Sqrt(th * th + 1));
                        double cs = 1 / Math.Sqrt(tn * tn + 1), sn = tn * cs;
                        for (int k = 0; k < 3; k++)
                        {
                            double kp = t[k, p], kq = t[k, q];
                            t[k, p] = cs * kp - sn * kq; t[k, q] = sn * kp + cs * kq;
                        }
                        for (int k = 0; k < 3; k++)
                        {
                            double pk = t[p, k], qk = t[q, k];
                            t[p, k] = cs * pk - sn * qk; t[q, k] = sn * pk + cs * qk;
                            double vp = v[k, p], vq = v[k, q];
                            v[k, p] = cs * vp - sn * vq; v[k, q] = sn * vp + cs * vq;
                        }
                    }
            }
            int[] order = { 0, 1, 2 };
            Array.Sort(order, (a, b) => t[a, a].CompareTo(t[b, b]));
            for (int k = 0; k < 3; k++)
            {
                eigenvalues[k] = t[order[k], order[k]];
                for (int j = 0; j < 3; j++) eigenvectors[k][j] = v[j, order[k]];
            }
        }

        #endregion

        #region paper sizes

        // PaperKind raw values with their sizes in hundredths of an inch, for when no printer lists them.
        static readonly int[,] Papers = { { 1, 850, 1100 }, { 3, 1100, 1700 }, { 5, 850, 1400 }, { 7, 725, 1050 },
            { 8, 1169, 1654 }, { 9, 827, 1169 }, { 11, 583, 827 }, { 12, 1012, 1433 }, { 13, 717, 1012 } };

        /// <summary>The raw paper kind of a PaperKind name such as "A4"; 0 when unknown.</summary>
        public static int GetPaperSizeRawByName(string name)
        {
            PaperKind k;
            return !string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out k) && Enum.IsDefined(typeof(PaperKind), k) ? (int)k : 0;
        }
        /// <summary>The paper size of a raw paper kind, from the default printer or the standard sizes; null when unknown.</summary>
        public static PaperSize GetPaperSizeByRaw(int raw)
        {
            try
            {
                foreach (PaperSize p in new PrinterSettings().PaperSizes) if (p.RawKind == raw) return p;
            }
            catch (Exception e) when (e is InvalidPrinterException || e is Win32Exception || e is InvalidOperationException) { }
            for (int i = 0; i < Papers.GetLength(0); i++)
                if (Papers[i, 0] == raw)
                    return new PaperSize(((PaperKind)raw).ToString(), Papers[i, 1], Papers[i, 2]) { RawKind = raw };
            return null;
        }

        #endregion

        #region version, add-ins, localisation

        public static System.Version Version { get { return typeof(DrawUtil).Assembly.GetName().Version; } }

        static readonly List<Assembly> addIns = new List<Assembly>();
        /// <summary>Remembers a loaded add-in assembly for the release description of error reports.</summary>
        public static void NoteAddIn(Assembly a) { lock (addIns) if (!addIns.Contains(a)) addIns.Add(a); }
        public static string GetReleaseDescription(Assembly a)
        {
            StringBuilder sb = new StringBuilder();
            AssemblyName n = (a ?? typeof(DrawUtil).Assembly).GetName();
            sb.Append(n.Name).Append(' ').Append(n.Version);
            lock (addIns) foreach (Assembly x in addIns) sb.Append(Environment.NewLine).Append("Add-in: ").Append(x.GetName().Name).Append(' ').Append(x.GetName().Version);
            return sb.ToString();
        }

        static readonly Dictionary<Type, ResourceManager> resources = new Dictionary<Type, ResourceManager>();
        /// <summary>The text for key from the resources of type t; the key itself when there is none.</summary>
        public static string LocalizeString(this string key, Type t)
        {
            if (key == null || t == null) return key;
            try
            {
                ResourceManager rm;
                lock (resources) if (!resources.TryGetValue(t, out rm)) resources[t] = rm = new ResourceManager(t);
                return rm.GetString(key) ?? key;
            }
            catch (MissingManifestResourceException) { return key; }
        }

        #endregion
    }
}
