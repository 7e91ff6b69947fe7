/*
 * Reads chemical structures from files, strings and byte buffers into Molecule objects, and writes
 * them back out as V2000 molfiles or rxnfiles, chime strings and XML. A file read first picks a
 * format hint with GetHint, from the extension or else the leading bytes, then loads the data.
 * ReadMolecule(reader, hint, out ret) then dispatches to a format reader and turns its report into
 * an int read code. Warning is per-instance state that each instance read clears at its start, and
 * CDX and sketch reads fill it, so it describes only the latest read. Molfile writing emits one
 * connection table, or an rxnfile with one table per component when GetReactionComponents finds a
 * reaction arrow. XML writing serializes an isolated clone, and ReadXML reverses that isolation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using Chime = com.rallebex.csinline.CSInline;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>Line end of the platform, for callers that write molfiles to files.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class MolfileWriter
    {
        /// <summary>
        /// Environment.NewLine is the platform's line end; the writers below use "\n" unless a
        /// caller passes this or another eol.
        /// </summary>
        public static readonly string SYSTEM_EOL = Environment.NewLine;
    }

    /// <summary>
    /// Reads structures from molfile/rxnfile text, files, chime strings, SMILES, names, CDX
    /// streams, sketch (.skc) bytes and XML, and writes molfile (V2000, V3000), chime and XML text.
    /// It hands the work on to MoleculeReaderMolfile, MoleculeReaderV3000Molfile,
    /// V3000MolfileWriter, MoleculeReaderSketchFile (SkPack), CDXParser and CaldaDexAPIIO.
    /// Read codes (the int results): 0 read, -2 read with 3D features, -1 unreadable, -3 no data,
    /// -5 format not supported, -6 file not accessible, -10 read with a warning (see Warning);
    /// UniProt files give their UniprotErrorCodes (1, 2) on failure.
    /// </summary>
    public class MoleculeIO
    {
        public enum CTReadReport { Success, Fail, EmptyData, Exist3D }
        public enum CDXReadReport { Success, SuccessWithWarning, Unknown, CannotOpenFile, WrongFileHeader }

        // Format hints given by GetHint and taken by ReadMolecule(reader, hint).
        public const int HINT_UNKNOWN = 0, HINT_MOLFILE = 1, HINT_SKC = 2, HINT_TGF = 3, HINT_SMILES = 4,
            HINT_CHIME = 5, HINT_CDX = 7, HINT_UNIPROT_XML = 8, HINT_UNIPROT_FLAT = 9, HINT_HELM = 10, HINT_NAME = 11;

        /// <summary>
        /// Periodic table given to every Molecule and reader built by instance reads; the
        /// constructor replaces null with the default, so it is never null.
        /// </summary>
        private readonly IPTableHolder ptableholder;

        /// <summary>When false, sequence representations are left as read.</summary>
        public bool runSequenceBuilding = true;

        /// <summary>Notice of the last read (data left out in a CDX or sketch conversion), or empty.</summary>
        public string Warning { get; private set; }

        /// <summary>
        /// Passes null so the default periodic table holder is used.
        /// </summary>
        public MoleculeIO() : this(null) { }

        public MoleculeIO(IPTableHolder pth)
        {
            ptableholder = pth ?? PTable.DefaultPTableHolder;
            // Starts empty so NeedWarning is false before any read.
            Warning = string.Empty;
        }

        /// <summary>True when a read with this result code left a notice in Warning.</summary>
        public bool NeedWarning(int ret)
        {
            // Only the success codes 0, -2 and -10 count, so a leftover notice after a failed read
            // (-1) gives false.
            return !string.IsNullOrEmpty(Warning) && (ret == 0 || ret == -2 || ret == -10);
        }

        #region Reading

        /// <summary>Reads a molfile, rxnfile or RGfile (V2000 or V3000) given as text. A chime
        /// string is decoded first. Returns null for empty text; throws on text that is not a molfile.</summary>
        public Molecule ReadMoleculeFromString(string molString)
        {
            // Null and "" return null; whitespace-only text still goes on to the molfile reader.
            if (string.IsNullOrEmpty(molString))
                return null;
            string trimmed = molString.Trim();
            // Molfile text spans several lines, so single-line text is tried as a chime string; if
            // decoding yields nothing, the original text is parsed as a molfile.
            if (!trimmed.Contains("\n"))
            {
                string decoded = Chime.csDecodeChimeString(trimmed);
                if (!string.IsNullOrEmpty(decoded))
                    molString = decoded;
            }
            int ret;
            // The molfile hint sends the text straight to MoleculeReaderMolfile in the dispatcher.
            Molecule mol = ReadMolecule(CharReader(molString), HINT_MOLFILE, out ret);
            // Only the unreadable code throws; empty data (-3) returns null and a 3D read (-2)
            // still returns the molecule.
            if (ret == -1)
                throw new ApplicationException("Invalid molfile");
            return mol;
        }

        /// <summary>Reads a granular (monomer by monomer) molfile without building sequences from it.</summary>
        public Molecule ReadGranularMolString(string molString)
        {
            // The flag is turned off for one read and restored in finally, even when the read
            // throws "Invalid molfile".
            bool run = runSequenceBuilding;
            runSequenceBuilding = false;
            try { return ReadMoleculeFromString(molString); }
            finally { runSequenceBuilding = run; }
        }

        public Molecule ReadMoleculeFromChimeString(string chime)
        {
            // Accepts both encodings made here: decoded text starting with '<' after leading
            // whitespace is XML from generateCompressedXML, and anything else is molfile text from
            // GenerateChimeString.
            string molfile = Chime.csDecodeChimeString(chime);
            if (string.IsNullOrEmpty(molfile))
                return null;
            return molfile.TrimStart().StartsWith("<") ? ReadXML(molfile) : ReadMoleculeFromString(molfile);
        }

        public Molecule ReadMoleculeFromSmilesString(string smiles)
        {
            // Blank SMILES gives null; otherwise the converted molfile text goes through
            // ReadMoleculeFromString, so text the molfile reader rejects throws the same
            // ApplicationException.
            if (string.IsNullOrEmpty(smiles) || smiles.Trim().Length == 0)
                return null;
            return ReadMoleculeFromString(SmilesIO.SmilesToMolfileString(smiles.Trim()));
        }

        /// <summary>Name to structure through the LandaTia naming add-in; null when the name can't be converted.</summary>
        public Molecule ReadMoleculeFromIUPACName(string name)
        {
            return LandaTiaIO.IUPACToMolecule(name);
        }

        public Molecule ReadCDXMolecule(MemoryStream stream)
        {
            // By default the CDX parser is told to rearrange reactions.
            return ReadCDXMolecule(stream, true);
        }

        public Molecule ReadCDXMolecule(MemoryStream stream, bool rearrangeReaction)
        {
            CDXReadReport status;
            return ReadCDX(stream, rearrangeReaction, out status);
        }

        private Molecule ReadCDX(MemoryStream stream, bool rearrangeReaction, out CDXReadReport status)
        {
            // Warning is cleared and then replaced by the parser's notice even when parsing fails;
            // a molecule is built only when Parse succeeds, using this instance's periodic table.
            Warning = string.Empty;
            CDXParser parser = new CDXParser(stream);
            parser.RearrangeReaction = rearrangeReaction;
            bool ok = parser.Parse();
            status = parser.Status;
            Warning = parser.Warning ?? string.Empty;
            return ok ? parser.GetMolecule(null, ptableholder) : null;
        }

        public Molecule ReadMolecule(string fileName)
        {
            int ret;
            // The read code is dropped; failure shows only as null.
            return ReadMolecule(fileName, out ret);
        }

        /// <summary>Reads a structure file; for a sketch file the preferences stored in it are returned.</summary>
        public Molecule ReadMolecule(string fileName, out string prefsData)
        {
            prefsData = string.Empty;
            // Only an existing sketch file takes this path; any other file, including a sketch
            // path that does not exist, goes to the plain overload, and prefsData stays empty.
            if (GetHint(fileName) == HINT_SKC && File.Exists(fileName))
            {
                int ret; string info;
                // This static ReadSkc overload passes no owner, so this instance's Warning is not
                // set on this path.
                Molecule mol = ReadSkc(File.ReadAllBytes(fileName), out ret, out info, ptableholder, out prefsData);
                // A read with a warning (-10) still counts as success here.
                return (ret == 0 || ret == -10) ? mol : null;
            }
            return ReadMolecule(fileName);
        }

        /// <summary>Reads a structure file of any format GetHint knows; ret is the read code.</summary>
        public Molecule ReadMolecule(string fileName, out int ret)
        {
            // Cleared before the file checks, so a missing file leaves no stale notice.
            Warning = string.Empty;
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                // A null or empty name and a missing file both give -6.
                ret = -6;
                return null;
            }
            int hint = GetHint(fileName);
            Molecule mol = null;
            // The UniProt readers open the file by path themselves, so no bytes are loaded here
            // and the empty-file check does not apply.
            if (hint == HINT_UNIPROT_XML || hint == HINT_UNIPROT_FLAT)
            {
                UniprotErrorCodes code = hint == HINT_UNIPROT_XML
                    ? UniprotXmlReader.GetSequenceFromUniprotXml(fileName, out mol)
                    : UniprotFlatFileReader.GetSequenceFromUniprotFlatFile(fileName, out mol);
                ret = (int)code;
                return code == UniprotErrorCodes.Success ? mol : null;
            }
            // The whole file is loaded; zero bytes give -3 before any parsing.
            byte[] data = File.ReadAllBytes(fileName);
            if (data.Length == 0)
            {
                ret = -3;
                return null;
            }
            // Binary formats get a byte reader over the whole array.
            if (hint == HINT_SKC || hint == HINT_CDX)
            {
                MolByteArrayReader br = new MolByteArrayReader();
                br.SetNewByteArray(data, 0, data.Length);
                return ReadMolecule(br, hint, out ret);
            }
            // Every other hint, including HINT_TGF and HINT_UNKNOWN, is decoded as text with
            // DrawUtil.Encoding; those two end at -5 in the dispatcher unless the text is blank
            // (-3).
            return ReadMolecule(CharReader(DrawUtil.Encoding.GetString(data)), hint, out ret);
        }

        public Molecule ReadMolecule(MolGenericArrayReader reader, int hint)
        {
            int ret;
            return ReadMolecule(reader, hint, out ret);
        }

        /// <summary>Reads from a char reader (text formats) or a byte reader (skc, cdx) in the format of the hint.</summary>
        public Molecule ReadMolecule(MolGenericArrayReader reader, int hint, out int ret)
        {
            // Default -1 means any exception or unmatched path reports unreadable.
            Warning = string.Empty;
            ret = -1;
            try
            {
                switch (hint)
                {
                    case HINT_MOLFILE:
                    // A HELM hint falls back to the molfile reader unless a char reader's text
                    // passes IsHelm; when the guard is false, control reaches the HELM case of the
                    // second switch.
                    case HINT_HELM when !(reader is MolCharArrayReader) || !IsHelm(reader.ToString()):
                        {
                            Molecule mol = new Molecule(ptableholder);
                            MoleculeReaderMolfile molReader = new MoleculeReaderMolfile(ptableholder);
                            molReader.runSequenceBuilding = runSequenceBuilding;
                            CTReadReport report = molReader.ReadMolfile(mol, reader);
                            // Maps the report: Success 0, Exist3D -2, EmptyData -3, Fail -1.
                            ret = report == CTReadReport.Success ? 0 : report == CTReadReport.Exist3D ? -2 : report == CTReadReport.EmptyData ? -3 : -1;
                            // Empty data (-3) and failure return null even though a molecule was
                            // created.
                            return ret == 0 || ret == -2 ? mol : null;
                        }
                    case HINT_SKC:
                        {
                            MolByteArrayReader br = reader as MolByteArrayReader;
                            // A char reader with a sketch or CDX hint cannot be read as bytes,
                            // giving -5.
                            if (br == null) { ret = -5; return null; }
                            string info, prefs;
                            // Passing this as owner makes the sketch reader's notice land in
                            // Warning; ret is set by ReadSkc.
                            return ReadSkc(br.cbuf, br.origOffset, br.origLength, out ret, out info, ptableholder, out prefs, this);
                        }
                    case HINT_CDX:
                        {
                            MolByteArrayReader br = reader as MolByteArrayReader;
                            if (br == null) { ret = -5; return null; }
                            CDXReadReport status;
                            // The stream spans the buffer from origOffset up to cbufLen and is
                            // opened read-only.
                            Molecule mol = ReadCDX(new MemoryStream(br.cbuf, br.origOffset, br.cbufLen - br.origOffset, false), true, out status);
                            // Success 0, SuccessWithWarning -10, CannotOpenFile -6; Unknown and
                            // WrongFileHeader give -1.
                            ret = status == CDXReadReport.Success ? 0 : status == CDXReadReport.SuccessWithWarning ? -10
                                : status == CDXReadReport.CannotOpenFile ? -6 : -1;
                            // Returned whatever the code; it is null only when Parse failed.
                            return mol;
                        }
                }
                if (reader == null) { ret = -5; return null; }  // a file of no known kind gets no reader
                string text = reader.ToString();
                // Whitespace-only text gives -3 for every text format.
                if (text.Trim().Length == 0) { ret = -3; return null; }
                Molecule result;
                switch (hint)
                {
                    // SMILES and name formats take only the first non-blank line; the rest of the
                    // text is ignored.
                    case HINT_SMILES: result = ReadMoleculeFromSmilesString(FirstLine(text)); break;
                    case HINT_CHIME: result = ReadMoleculeFromChimeString(text.Trim()); break;
                    case HINT_HELM: result = CaldaDexAPIIO.HelmToMolecule(text.Trim()); break;
                    case HINT_NAME: result = ReadMoleculeFromIUPACName(FirstLine(text)); break;
                    default: ret = -5; return null;
                }
                // Text formats give only 0 or -1, never a 3D or warning code.
                ret = result != null ? 0 : -1;
                return result;
            }
            catch (Exception e)
            {
                // This also catches the ApplicationException that ReadMoleculeFromString throws
                // for a rejected SMILES conversion, so that case ends as -1.
                Log.Error(e);
                ret = -1;
                return null;
            }
        }

        private static bool IsHelm(string text)
        {
            // HELM text is recognised by a '$' without a molfile terminator; an rxnfile contains
            // both "$RXN" and "M  END", so it is not taken as HELM.
            return text.Contains("$") && !text.Contains("M  END");
        }

        private static string FirstLine(string text)
        {
            // Trimming first skips leading blank lines; for example "\n CCO\r\nxyz" gives "CCO".
            text = text.Trim();
            int n = text.IndexOfAny(new[] { '\r', '\n' });
            return n < 0 ? text : text.Substring(0, n).Trim();
        }

        internal static MolCharArrayReader CharReader(string text)
        {
            // The reader works on a character array copied from the text; string reads and
            // text-file reads both use it.
            MolCharArrayReader reader = new MolCharArrayReader();
            reader.NewCharArray = text.ToCharArray();
            return reader;
        }

        /// <summary>Format hint of a file, by its extension and, when that says nothing, by its first bytes.</summary>
        public static int GetHint(string fileName)
        {
            // A null or empty name gives HINT_UNKNOWN without touching the disk.
            if (string.IsNullOrEmpty(fileName))
                return HINT_UNKNOWN;
            // Extensions are compared case-insensitively; any .xml file gets the UniProt XML hint
            // and any .txt or .dat file the UniProt flat hint, whatever they contain.
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".mol": case ".rxn": case ".sdf": case ".sd": case ".rg": case ".mdl": case ".ctab": return HINT_MOLFILE;
                case ".skc": return HINT_SKC;
                case ".tgf": return HINT_TGF;
                case ".smi": case ".smiles": return HINT_SMILES;
                case ".chm": case ".chime": return HINT_CHIME;
                case ".cdx": return HINT_CDX;
                case ".xml": return HINT_UNIPROT_XML;
                case ".dat": case ".txt": case ".uniprot": return HINT_UNIPROT_FLAT;
                case ".helm": return HINT_HELM;
                case ".iupac": case ".name": return HINT_NAME;
            }
            // Content sniffing runs only for unlisted extensions; I/O and access errors give
            // HINT_UNKNOWN.
            try
            {
                if (!File.Exists(fileName))
                    return HINT_UNKNOWN;
                // Up to eight bytes are read; n is smaller for a shorter file, which skips the
                // checks that need more bytes.
                byte[] head = new byte[8];
                int n;
                using (FileStream fs = File.OpenRead(fileName))
                    n = fs.Read(head, 0, head.Length);
                // The first eight bytes are compared as ASCII text against the CDX header
                // signature.
                if (n >= 8 && Encoding.ASCII.GetString(head) == "VjCD0100")
                    return HINT_CDX;
                // A sketch file starts with the Version property tag followed by the bytes 3 and
                // 0.
                if (n >= 3 && head[0] == (byte)SkcWriter.SkPropertiesType.Version && head[1] == 3 && head[2] == 0)
                    return HINT_SKC;
                // The whole file is then read as text; a molfile terminator anywhere or an rxnfile
                // header at the start marks a molfile.
                string text = File.ReadAllText(fileName);
                if (text.Contains("M  END") || text.StartsWith("$RXN"))
                    return HINT_MOLFILE;
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return HINT_UNKNOWN;
        }

        #endregion

        #region Sketch files

        public static Molecule ReadSkc(byte[] data)
        {
            int ret; string info, prefs;
            Molecule mol = ReadSkc(data, out ret, out info, null, out prefs);
            return (ret == 0 || ret == -10) ? mol : null;
        }

        public static Molecule ReadSkc(byte[] data, IPTableHolder pth)
        {
            int ret; string info, prefs;
            Molecule mol = ReadSkc(data, out ret, out info, pth, out prefs);
            return (ret == 0 || ret == -10) ? mol : null;
        }

        /// <summary>Reads a sketch; prefsData receives the preferences XML stored in it, or empty.</summary>
        public static Molecule ReadSkc(byte[] data, out string prefsData)
        {
            int ret; string info;
            Molecule mol = ReadSkc(data, out ret, out info, null, out prefsData);
            return (ret == 0 || ret == -10) ? mol : null;
        }

        /// <summary>Reads a sketch; status is the read code and info a notice for the user, or empty.</summary>
        public static Molecule ReadSkc(byte[] data, out int status, out string info)
        {
            string prefs;
            return ReadSkc(data, out status, out info, null, out prefs);
        }

        public static Molecule ReadSkc(byte[] data, out int status, out string info, IPTableHolder pth, out string prefsData)
        {
            // Null or empty data gives -3 before any reader is created.
            if (data == null || data.Length == 0)
            {
                status = -3; info = string.Empty; prefsData = string.Empty;
                return null;
            }
            // Reads the whole array and passes no owner, so no instance Warning is set.
            return ReadSkc(data, 0, data.Length, out status, out info, pth, out prefsData, null);
        }

        private static Molecule ReadSkc(byte[] data, int offset, int length, out int status, out string info,
            IPTableHolder pth, out string prefsData, MoleculeIO owner)
        {
            info = string.Empty;
            prefsData = string.Empty;
            // A null table falls back to the default, as the instance constructor does.
            if (pth == null) pth = PTable.DefaultPTableHolder;
            MolByteArrayReader reader = new MolByteArrayReader();
            reader.SetNewByteArray(data, offset, length);
            Molecule mol = new Molecule(pth);
            MoleculeReaderSketchFile sk = new MoleculeReaderSketchFile(pth);
            try
            {
                // The status comes from the sketch reader; any exception it throws is logged and
                // becomes -1.
                status = sk.ReadSketchFile(mol, reader, 2, out prefsData);
            }
            catch (Exception e)
            {
                Log.Error(e);
                status = -1;
            }
            // The reader's notice is taken even when the read failed.
            info = sk.Warning ?? string.Empty;
            if (owner != null) owner.Warning = info;
            // Only 0 and -10 return the molecule; every other status gives null.
            return (status == 0 || status == -10) ? mol : null;
        }

        #endregion

        #region Molfile writing

        /// <summary>
        /// One shared default preferences object, used whenever a caller passes none.
        /// </summary>
        private static readonly MoleculePrefs defaultPrefs = new MoleculePrefs();

        public static string GenerateMolfileString(Molecule mol)
        {
            // The short overloads all default to "\n" line ends, default preferences and no full
            // connection table.
            return GenerateMolfileString(mol, "\n", defaultPrefs, false);
        }

        public static string GenerateMolfileString(Molecule mol, MoleculePrefs prefs)
        {
            return GenerateMolfileString(mol, "\n", prefs, false);
        }

        public static string GenerateMolfileString(Molecule mol, MoleculePrefs prefs, bool fullCTab)
        {
            return GenerateMolfileString(mol, "\n", prefs, fullCTab);
        }

        public static string GenerateMolfileString(Molecule mol, string eol)
        {
            return GenerateMolfileString(mol, eol, defaultPrefs, false);
        }

        public static string GenerateMolfileString(Molecule mol, string eol, MoleculePrefs prefs)
        {
            return GenerateMolfileString(mol, eol, prefs, false);
        }

        /// <summary>
        /// A V2000 molfile, or a V2000 rxnfile for a reaction, with the given line end. V3000 is
        /// written when the preferences ask for it. fullCTab writes sequences as a full
        /// connection table (MoleculePrefs.WriteSequenceMolfileAsFullCTAB).
        /// </summary>
        public static string GenerateMolfileString(Molecule mol, string eol, MoleculePrefs prefs, bool fullCTab)
        {
            // A null molecule gives an empty string.
            if (mol == null)
                return string.Empty;
            if (prefs == null) prefs = defaultPrefs;
            if (eol == null) eol = "\n";
            // ForceV3000 wins: fullCTab is ignored and reactions are written by the V3000 writer
            // too.
            if (prefs.ForceV3000)
                return V3000MolfileWriter.GenerateMolfileString(mol, eol, prefs);
            if (fullCTab && !prefs.WriteSequenceMolfileAsFullCTAB)
            {
                // The caller's preferences are not changed; the new object carries only
                // PiBondWriting and the full-table flag, so every other setting reverts to the
                // MoleculePrefs defaults.
                MoleculePrefs p = new MoleculePrefs { PiBondWriting = prefs.PiBondWriting, WriteSequenceMolfileAsFullCTAB = true };
                prefs = p;
            }
            if (prefs.WriteSequenceMolfileAsFullCTAB && mol.HasAbbreviationToConvert())
            {
                // Sequence conversion works on a copy, so the caller's molecule keeps its sequence
                // representation.
                mol = mol.Copy;
                mol.ConvertSequenceRepresentationOnExport(true);
            }
            ArrayList components;
            int reactants, products;
            // A molecule with a reaction arrow becomes an rxnfile; otherwise one connection table
            // is written, with the molecule as both part and whole.
            if (GetReactionComponents(mol, out components, out reactants, out products))
                return GenerateRxnfile(mol, components, reactants, products, eol);
            return GenerateCtab(mol, mol, eol, "");
        }

        /// <summary>
        /// Components of the first reaction arrow in file order (reactants, products, agents). The
        /// arrow holds a container Fragment for reactants, one for products and, for agents, a
        /// third marked IsReagent; each container holds the component Fragments. Fragments not yet
        /// in the reaction (drawn in the editor) are put in first by where they lie.
        /// </summary>
        internal static bool GetReactionComponents(Molecule mol, out ArrayList components, out int reactants, out int products)
        {
            // Out values are set before any early return, so a false result leaves an empty list
            // and zero counts.
            components = new ArrayList();
            reactants = products = 0;
            // Cleanup changes the molecule passed in, which is the caller's own unless the writer
            // made a copy above.
            mol.CleanUpReaction();
            // Only the first reaction arrow child is used.
            Node arrow = mol.GetChild(ReactionArrow.OTYPE);
            if (arrow == null)
                return false;
            ArrayList containers = arrow.GetChildrenOfType(Fragment.OTYPE);
            if (containers == null || containers.Count == 0)
                return false;
            ArrayList agents = new ArrayList();
            // The first non-agent container sets the reactant count and each later one sets the
            // product count to its own size; for containers of 2 and 1 fragments, reactants is 2
            // and products 1.
            int part = 0;
            foreach (Fragment container in containers)
            {
                ArrayList frags = container.GetChildrenOfType(Fragment.OTYPE);
                if (frags == null) frags = new ArrayList();
                // Agent fragments are held back so they follow reactants and products whatever the
                // container order.
                if (container.IsReagent) { agents.AddRange(frags); continue; }
                if (part == 0) reactants = frags.Count; else products = frags.Count;
                components.AddRange(frags);
                part++;
            }
            components.AddRange(agents);
            return true;
        }

        private static string GenerateRxnfile(Molecule mol, ArrayList components, int reactants, int products, string eol)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("$RXN").Append(eol);
            sb.Append(mol.GetStringProperty(Molecule.NAME) ?? "").Append(eol);
            // The program line stamps the current time as MMddyyHHmm with the invariant culture;
            // unlike Stamp, it adds no 2D or 3D mark.
            sb.Append("  CALSARIX").Append(DateTime.Now.ToString("MMddyyHHmm", CultureInfo.InvariantCulture)).Append(eol);
            sb.Append(mol.Comments ?? "").Append(eol);
            // Agents are what remains; for example 4 components with 2 reactants and 1 product
            // give 1 agent, and the counts line reads "  2  1  1". The agent field is written only
            // when it is above zero.
            int agents = components.Count - reactants - products;
            sb.AppendFormat("{0,3}{1,3}", reactants, products);
            if (agents > 0) sb.AppendFormat("{0,3}", agents);
            sb.Append(eol);
            foreach (Fragment frag in components)
            {
                sb.Append("$MOL").Append(eol);
                // Each component's title is its own NAME, and the whole molecule is passed so the
                // S-group block can refer to it.
                sb.Append(GenerateCtab(frag, mol, eol, frag.GetStringProperty(Molecule.NAME) ?? ""));
            }
            return sb.ToString();
        }

        private static string Stamp(Molecule m)
        {
            // The stamp ends in "3D" when any atom has a nonzero z coordinate, and "2D" when all
            // are zero or there are no atoms.
            bool threeD = false;
            ArrayList atoms = m.GetChildrenOfType(Atom.OTYPE);
            if (atoms != null)
                foreach (Atom a in atoms)
                    if (a.Xyz.z != 0.0) { threeD = true; break; }
            return "  CALSARIX" + DateTime.Now.ToString("MMddyyHHmm", CultureInfo.InvariantCulture) + (threeD ? "3D" : "2D");
        }

        /// <summary>Header, counts line, atom and bond blocks, properties, S-groups and M  END of one molecule or component.</summary>
        private static string GenerateCtab(Molecule part, Molecule whole, string eol, string name)
        {
            StringBuilder sb = new StringBuilder();
            ArrayList atoms = part.GetChildrenOfType(Atom.OTYPE) ?? new ArrayList();
            ArrayList bonds = part.GetChildrenOfType(Bond.OTYPE) ?? new ArrayList();
            Hashtable atomNumbers = new Hashtable();
            // Atoms are numbered from 1 in child order; the bond block, properties, R-group lines
            // and S-groups all use these numbers.
            for (int i = 0; i < atoms.Count; i++)
                atomNumbers[atoms[i]] = i + 1;
            ArrayList writtenBonds = new ArrayList();
            Hashtable bondNumbers = new Hashtable();
            foreach (Bond b in bonds)
            {
                // Bonds with fewer than two atoms, or with an end atom outside this part, are left
                // out, and only written bonds are numbered; if the second of three bonds is
                // skipped, the third gets number 2.
                if (b.AtomCount < 2 || !atomNumbers.Contains(b.GetAtom(0)) || !atomNumbers.Contains(b.GetAtom(1)))
                    continue;
                writtenBonds.Add(b);
                bondNumbers[b] = writtenBonds.Count;
            }
            // The whole molecule uses its own NAME and Comments; a component uses the name passed
            // in and an empty comment line.
            string title = part == whole ? (whole.GetStringProperty(Molecule.NAME) ?? "") : name;
            sb.Append(title).Append(eol);
            sb.Append(Stamp(part)).Append(eol);
            sb.Append(part == whole ? (whole.Comments ?? "") : "").Append(eol);
            // Sets the chiral field of the counts line to 1.
            bool chiral = part.GetChild(Chiral.OTYPE) != null;
            // The Stereo actions set the fragments' stereo flags, so an absolute one sets the flag too.
            ArrayList frags = part.GetChildrenOfType(Fragment.OTYPE);
            if (frags != null)
                foreach (Fragment f in frags)
                    chiral |= (f.GetChild(FragmentStereo.OTYPE) as FragmentStereo)?.StereoMode == StereoFlag.StereoModeEnum.Abs;
            // Counts line in fixed three-wide fields; 6 atoms, 6 written bonds and chiral give "
            // 6  6  0  0  1  0  0  0  0  0999 V2000".
            sb.AppendFormat("{0,3}{1,3}  0  0{2,3}  0  0  0  0  0999 V2000", atoms.Count, writtenBonds.Count, chiral ? 1 : 0).Append(eol);
            foreach (Atom a in atoms)
                sb.Append(Atom.WriteCTv2(a, eol));
            foreach (Bond b in writtenBonds)
                sb.Append(Bond.WriteCTv2(b, atomNumbers, eol));
            // The properties and R-group lines follow the atom and bond blocks and use the same
            // atom numbers.
            sb.Append(Atom.WritePropertiesBlockV2(atoms, atomNumbers, eol));
            AppendRgroupLabels(sb, atoms, atomNumbers, eol);
            ArrayList sgroups = part.GetChildrenOfType(Sgroup.OTYPE);
            sb.Append(Atom.WriteLinkAtomPropertiesV2(atoms, sgroups, eol)); // link nodes, which the S-group block leaves out
            if (sgroups != null && sgroups.Count > 0)
                sb.Append(Sgroup.WriteSgroupBlockCTV2(sgroups, atomNumbers, bondNumbers, whole, eol));
            // This terminator is also what GetHint and IsHelm look for when recognising molfile
            // text.
            sb.Append("M  END").Append(eol);
            return sb.ToString();
        }

        /// <summary>M  RGP lines for R-group atoms (written as "R#" in the atom block).</summary>
        private static void AppendRgroupLabels(StringBuilder sb, ArrayList atoms, Hashtable atomNumbers, string eol)
        {
            // Each label on each atom is one entry: the atom number and the label, each in a
            // four-wide field.
            ArrayList entries = new ArrayList();
            foreach (Atom a in atoms)
            {
                ArrayList labels = a.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
                if (labels == null) continue;
                foreach (object label in labels)
                    entries.Add(string.Format("{0,4}{1,4}", atomNumbers[a], Convert.ToInt32(label)));
            }
            // At most eight entries go on one line; for example 10 entries give an "M  RGP  8"
            // line and then an "M  RGP  2" line.
            for (int i = 0; i < entries.Count; i += 8)
            {
                int n = Math.Min(8, entries.Count - i);
                sb.AppendFormat("M  RGP{0,3}", n);
                for (int j = 0; j < n; j++) sb.Append(entries[i + j]);
                sb.Append(eol);
            }
        }

        /// <summary>A V3000 molfile whose collection block names the given objects (atoms, bonds or S-groups).</summary>
        public static string GenerateV3000MolfileStringWithCollection(Molecule mol, ArrayList collection, string collectionName,
            NodeProperty collectionType, bool selectedOnly, MoleculePrefs prefs)
        {
            // The collection molfile is always written with "\n" line ends.
            return V3000MolfileWriter.GenerateSimpleMolfileString(mol, collection, collectionName, collectionType, selectedOnly, "\n");
        }

        #endregion

        #region Chime and XML

        public static string GenerateChimeString(Molecule mol)
        {
            // Uses the shared default preferences.
            return GenerateChimeString(mol, defaultPrefs);
        }

        public static string GenerateChimeString(Molecule mol, MoleculePrefs prefs)
        {
            if (mol == null) return string.Empty;
            // The chime string encodes the molfile text with "\n" line ends; with ForceV3000 set
            // it encodes V3000 text.
            return Chime.csEncodeChimeString(GenerateMolfileString(mol, "\n", prefs, false));
        }

        /// <summary>The whole object tree (graphics and text included) as XML, through the XmlSerializer attributes of the model.</summary>
        public static string GenerateXML(Molecule mol)
        {
            if (mol == null) return string.Empty;
            // Isolation runs on a clone, so the caller's molecule is not changed; ReadXML undoes
            // it with ReverseIsolation.
            Molecule copy = (Molecule)mol.Clone();
            copy.DoIsolation();
            XmlSerializer ser = new XmlSerializer(copy.GetType());
            StringBuilder sb = new StringBuilder();
            // Written unindented and without an XML declaration into a StringBuilder.
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { Indent = false, OmitXmlDeclaration = true }))
                ser.Serialize(w, copy);
            return sb.ToString();
        }

        /// <summary>The XML of GenerateXML, encoded as a chime string.</summary>
        public static string generateCompressedXML(Molecule mol)
        {
            // ReadMoleculeFromChimeString recognises this encoding because its decoded text starts
            // with '<'.
            return Chime.csEncodeChimeString(GenerateXML(mol));
        }

        /// <summary>Reads XML written by GenerateXML back; the root element decides the type (Molecule, Fragment, …).</summary>
        public static Molecule ReadXML(string xml)
        {
            // Null or empty XML gives null.
            if (string.IsNullOrEmpty(xml)) return null;
            string root;
            using (XmlReader r = XmlReader.Create(new StringReader(xml)))
            {
                // The root element's local name is read with a first reader, then the text is
                // parsed again from the start to deserialize it.
                r.MoveToContent();
                root = r.LocalName;
            }
            // The root name is looked up in Molecule's assembly under CALSARIX.Draw.Chemistry; an
            // unknown root, or one not derived from Molecule, falls back to Molecule.
            Type type = typeof(Molecule).Assembly.GetType("CALSARIX.Draw.Chemistry." + root, false);
            if (type == null || !typeof(Molecule).IsAssignableFrom(type)) type = typeof(Molecule);
            Molecule mol;
            using (StringReader sr = new StringReader(xml))
                mol = (Molecule)new XmlSerializer(type).Deserialize(sr);
            // Undoes the isolation GenerateXML applied before serializing.
            mol.ReverseIsolation();
            return mol;
        }

        #endregion
    }
}
