/*
 * Serializes a Molecule into a sketch document, either as binary tagged records or as one text
 * line per property. Every static Generate* entry point ends in GenerateStream on the shared
 * Singleton instance. That method locks the instance, stores the chosen Mode in WriterMode and a
 * BinaryWriter or StreamWriter in writer, and prepares the molecule. It then emits header records,
 * each prepared object, optional paper settings and an end record. The Write*Property helpers all
 * read WriterMode and writer, so they work only while GenerateStream holds them. In binary form
 * each record is a tag from WritePropertyTag, then an Int16 size that counts its own two bytes,
 * then the payload.
 */
using System;
using System.Text;
using System.Drawing;
using System.IO;
using System.Collections;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using System.Linq;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// This class writes out ChemDraw objects into a .skc file format, which is then
    /// taken by the ChemDraw Client application.
    /// </summary>
    public partial class SkcWriter: IDisposable
    {
        #region Internal and Class Variables

        /// <summary>
        /// Bit values for the emphasis byte of font records; they combine with OR, so bold, italic
        /// and underlined text gives 1 | 2 | 4 = 7.
        /// </summary>
        public const int CALSARIX_FONT_BOLD = 1;
        public const int CALSARIX_FONT_ITALIC = 2;
        public const int CALSARIX_FONT_UNDERSCORE = 4;
        public const int CALSARIX_FONT_SUPERSCRIPT = 8;
        public const int CALSARIX_FONT_SUBSCRIPT = 16;
        public const int CALSARIX_FONT_FORMULA = 32;

        /// <summary>
        /// Byte widths used to build the size field that leads each binary record; every size adds
        /// sizeofshort once for the size field itself, so a one-byte record declares 2 + 1 = 3.
        /// </summary>
        internal static byte sizeofshort = 2;
        internal static byte sizeofbyte = 1;
        internal static byte sizeoffloat = 4;

        /// <summary>
        /// GenerateStream overwrites this instance's writer and WriterMode on every export, so all
        /// static entry points share that state and depend on the lock in GenerateStream to keep
        /// one export from changing it under another.
        /// </summary>
        private static SkcWriter Singleton = new SkcWriter();
        // Singleton construct is used for file locking while the export is occuring and because there is no need to create a new instance every time we export a file.

        private static string[] BondTypeStrings = {"Empty", "single", "double", "triple", "aromatic", 
			"sgl/dbl", "sgl/arom", "dbl/arom", "any"};
        /// <summary>
        /// Text-mode names indexed by the raw value passed to WriteProperty: for stereo, 1 gives
        /// "up", 3 "dbleither" and 6 "down", and the "Empty" slots fill values that have no name;
        /// BondTypeStrings above works the same way, so 2 gives "double".
        /// </summary>
        private static string[] BondStereoStrings = {"Empty", "up", "Empty", "dbleither", "Empty",
			"Empty", "down"};
        /// <summary>
        /// Index 0 gives "chain", 1 "arom" and 2 "ring" for the text form of Bond_topo.
        /// </summary>
        private static string[] BondTopoStrings = {"chain", "arom", "ring"};
        private static string[] BondQTopoStrings = {"Empty", "ring", "chain"};
        /// <summary>
        /// Pen style names for text mode, indexed 0 to 3; WriteProperty checks the index against
        /// this length before using it.
        /// </summary>
        private static string[] PenStyleTokenStrings = {"SOLID", "DASH", "DOT", "DASH_DOT"};

        //mode // 0- Binary format 1 - Text format 
        public enum Mode
        {
            /// <summary>
            /// With Empty in WriterMode, every helper skips both its binary and its text branch and
            /// writes nothing.
            /// </summary>
            Empty = -1,
            Binary,
            Text
        }
        /// <summary>
        /// Every helper branches on this field; GenerateStream sets it from its mode argument at
        /// the start of each export, so the Text default matters only for helpers called outside an
        /// export.
        /// </summary>
        public Mode WriterMode = Mode.Text;

#endregion

        /// <summary>
        /// Creates a Sketch file in memory stream.
        /// </summary>
        /// <param name="mol">The Molecule to write out as a sketch file.</param>
        /// <returns>Returns memorystream containing the sketch file binary stream.</returns>
        public static MemoryStream GenerateSkcStream(Molecule mol) 
		{
			// Uses the shared defaultMolPrefs, which GenerateStream hands to ConvertRingBond when
			// the molecule contains ring bonds.
			return GenerateSkcStream(mol,defaultMolPrefs);
		}
        /// <summary>
        /// MemoryStream.ToArray still returns the contents after Close, so the stream is closed
        /// first and the bytes are read afterwards.
        /// </summary>
        public static byte[] GenerateSkcByteArray(Molecule mol)
        {
            MemoryStream skcStream = GenerateSkcStream(mol);
            skcStream.Close();
            return skcStream.ToArray();
        }

        public static MemoryStream GenerateSkcStream(Molecule mol, MoleculePrefs molPrefs)
        {
            // Passing null preferences means GenerateStream writes no compressed preferences
            // record.
            return GenerateSkcStream(mol, molPrefs, null);
        }

        public static MemoryStream GenerateSkcStream(Molecule mol, MoleculePrefs molPrefs, string preferences)
        {
            // All Skc entry points produce binary output, which is the only mode that also writes
            // the preferences and paper settings records.
            return Singleton.GenerateStream(mol, Mode.Binary, molPrefs, preferences);
        }
        public static byte[] GenerateSkcByteArray(Molecule mol, MoleculePrefs molPrefs)
        {
            return GenerateSkcByteArray(mol, molPrefs, null);
        }

        public static byte[] GenerateSkcByteArray(Molecule mol, MoleculePrefs molPrefs, string preferences)
        {
            MemoryStream skcStream = null;

            // Both branches reach the same GenerateStream call; GenerateStream also skips empty
            // preferences, so null and "" both give output without a preferences record.
            if (string.IsNullOrEmpty(preferences))
                skcStream = GenerateSkcStream(mol, molPrefs);
            else
                skcStream = GenerateSkcStream(mol, molPrefs, preferences);
            skcStream.Close();
            return skcStream.ToArray();
        }

        /// <summary>
        /// The Tgf entry points differ from the Skc ones only in producing text-mode output.
        /// </summary>
        public static MemoryStream GenerateTgfStream(Molecule mol) 
		{
			return GenerateTgfStream(mol,defaultMolPrefs);
		}
        public static byte[] GenerateTgfByteArray(Molecule mol)
        {
            MemoryStream skcStream = GenerateTgfStream(mol);
            skcStream.Close();
            return skcStream.ToArray();
        }

        /// <summary>
        /// Preferences go in as null, so text output never reaches WritePropertyBinary, which casts
        /// writer to BinaryWriter.
        /// </summary>
        public static MemoryStream GenerateTgfStream(Molecule mol, MoleculePrefs molPrefs)
        {
            // Right now the Tgf method just calls Skc writer in text mode.
            return Singleton.GenerateStream(mol, Mode.Text, molPrefs, null);
        }

        public static byte[] GenerateTgfByteArray(Molecule mol, MoleculePrefs molPrefs)
        {
            MemoryStream tgfStream = GenerateTgfStream(mol, molPrefs);
            tgfStream.Close();
            return tgfStream.ToArray();
        }

        /// <summary>
        /// Steps run in a fixed order: mark the caller's objects, switch to the copy, check for
        /// early exits, convert and rebuild the copy, mark its objects, then write records. The
        /// return is an empty zero-capacity stream if an early exit is taken, otherwise the filled
        /// stream with its position at the end.
        /// </summary>
        private MemoryStream GenerateStream(Molecule mol, Mode mode, MoleculePrefs molPrefs, string preferences)
		{
			// All static entry points use Singleton, so this lock runs exports one at a time and
			// keeps writer and WriterMode from being replaced in the middle of a write.
			lock (this)
			{
				WriterMode = mode;

				ArrayList ringbonds;
				ArrayList skobjlist = new ArrayList();
                // This first pass calls InitSkcWrite(false) on the caller's molecule, before the
                // local variable is switched to the copy below.
                foreach (NodeProperty nodeProp in mol.ChildrenTypes)
                {
                    foreach (Node node in mol.GetChildrenOfType(nodeProp))
                    {
                        ChemGraphicsObject obj = node as ChemGraphicsObject;

                        if (obj != null && obj.writeToSketch)
                        {
                            obj.InitSkcWrite(false);
                        }
                    }
                }
                // From here on the local mol is the object returned by Copy, and every following
                // step works on that object rather than on the argument.
                mol = mol.Copy;
                mol.DisableAgeUp = true;
                // don't write anything if the polymer ends have connections to external structures
                if (mol.SgroupCount > 0)
                {
                    // A bracket Sgroup whose UpdateAtomChildrenNew(false) returns a non-empty
                    // array ends the export at once with a zero-capacity stream, so callers get
                    // zero bytes instead of an exception.
                    foreach (Sgroup sgroup in mol.GetChildrenOfType(Sgroup.OTYPE))
                    {
                        if (sgroup.IsBracketSgroupType() && sgroup.UpdateAtomChildrenNew(false).Length > 0)
                            return new MemoryStream(0);
                    }
                }
                //Expand abbreviaitons on copy.
                if (mol.HasAbbreviationToConvert())
                    mol.ConvertSequenceRepresentationOnExport(true);
				mol.StoreSequencePositionData();
                mol.StoreSideChainData();

                // now figure out how the bonds are just to be sure.
                Chain.CreateChainDataForSketch(mol, mol);
				// Ring bonds are looked up after chain data has been built. If any exist and
				// ConvertRingBond returns false, the export also ends with an empty stream.
				ringbonds = Molecule.FindRingBonds(mol);
				if (ringbonds != null && ringbonds.Count > 0)
				{
					if (!mol.ConvertRingBond(molPrefs))
						return new MemoryStream(0);
				}
                mol.AttachSeqIDData();
                mol.AttachMultiEndPointBondData();		
				mol.AttachMultiVariableRepeatData();
                Fragment.RebuildFragments(mol);
                mol.RebuildAndUpdateStereo(true);
                mol.CheckAndSetChiralFlag(true, false);

                // The second pass calls InitSkcWrite(true) on the copy's writable children after
                // all conversions and rebuilds above, and before PrepareSkObjects gathers the
                // objects to write.
                foreach (NodeProperty nodeProp in mol.ChildrenTypes)
                {
                    foreach (Node n in mol.GetChildrenOfType(nodeProp))
                    {
                        if (n is ChemGraphicsObject && (n as ChemGraphicsObject).writeToSketch)
                        {
                            ((ChemGraphicsObject)n).InitSkcWrite(true);
                        }
                    }
                }

                // 2048 is only the initial capacity; the MemoryStream grows as records are added.
                // The writer type chosen here decides which helper branches can run, because
                // WritePropertyTag and WritePropertyBinary cast writer to BinaryWriter.
                MemoryStream datastream = new MemoryStream(2048);
				if (WriterMode == Mode.Binary)
					writer = new BinaryWriter(datastream);
				else if (WriterMode == Mode.Text)
					writer = new StreamWriter(datastream);

				// The count of this list goes out as the Totobjs record further down, before any
				// of the objects themselves.
				mol.PrepareSkObjects(this, skobjlist);

                //A file needs at least:  Begin with version property, Name, list of objects and sketch end.
                WritePropertyList(SkPropertiesType.Version, WRITERVERSION);
				// The version list holds the single byte WRITERVERSION, so in binary it becomes
				// tag 0x01, size 2 + 1 = 3 and the value 4. Name is written only when the molecule
				// has that property.
				if (mol.HasProperty(Molecule.NAME))
					WriteStringProperty(SkPropertiesType.Name, mol.GetStringProperty(Molecule.NAME), true);
				// write comments
				WriteStringProperty(SkPropertiesType.Comments, "Created by OBTAVIK Draw " + DrawUtil.Version.ToString(), true);

                // write prefereneces
                if (preferences != null && !String.IsNullOrEmpty(preferences))
                {
                    // Any exception raised inside this block is caught and ignored, and the export
                    // goes on with the records after it.
                    try
                    {
                        WriteStringProperty(SkPropertiesType.Comments, "Next tag is gziped pref file", true);
                        byte[] prefBytes = Encoding.UTF8.GetBytes(preferences);
                        using (MemoryStream memStream = new MemoryStream())
                        {
                            // leaveOpen is true so that memStream can still be read after this
                            // GZipStream is disposed. Disposing it at the end of the using block
                            // flushes the final compressed data, so the ToArray call below sees
                            // the whole output.
                            using (System.IO.Compression.GZipStream compressionStream = new System.IO.Compression.GZipStream(memStream, System.IO.Compression.CompressionMode.Compress, true))
                            {
                                compressionStream.Write(prefBytes, 0, prefBytes.Length);
                            }
                            prefBytes = memStream.ToArray();
                        }
                        // With writesize set, a compressed payload of n bytes gets size 2 + n + 2,
                        // followed by a UInt16 holding n. SKPrefs is above OneByteLimit, so its
                        // tag goes out as 255 and then 0x0C.
                        WritePropertyBinary(SkPropertiesType.SKPrefs, prefBytes, true);
                    }
                    catch
                    {
                    }            
                }
				// Written as a word record: in binary that is tag 0x02, size 4 and the Int16
				// count.
				WriteWordProperty(SkPropertiesType.Totobjs, (short)skobjlist.Count);
                // BaseFormBoxSetting is narrowed to a byte, so the record carries one payload
                // byte.
                if (mol.HasProperty(Molecule.BASE_FORM_BOX_SETTING))
					WriteByteProperty(SkPropertiesType.SKPACKDT_BASEFORMBOXSETTING, (byte)mol.BaseFormBoxSetting);
                if (mol.HasProperty(Molecule.IS_A_MODEL))
                {
                    // write out IsAModel property
                    WriteByteProperty(SkPropertiesType.Is_A_Model, (mol.IsAModel ? (byte)1 : (byte)0));								
                }
                if (mol.HasProperty(Molecule.IS_A_ROTATED_MODEL))
                {
                    // write IsARotatedModel property
                    WriteByteProperty(SkPropertiesType.Model_Rotated, (mol.IsARotatedModel ? (byte)1 : (byte)0));								
                }
                // The pen color comes from the molecule, while the fill color written next is
                // always black.
                WriteColorProperty(SkPropertiesType.Pen_RGB2Color, mol.ForeColor);
				WriteColorProperty(SkPropertiesType.Fill_RGB2Color, Color.Black);
				// Without a label font the default record is "Arial" at 120, which is 12 points in
				// tenths, with no emphasis flags.
				if (mol.ChemLabelFont != null) 
					WriteFontProperty(SkPropertiesType.Font, mol.ChemLabelFont);
				else
					WriteFontProperty(SkPropertiesType.Font, "Arial", 12 * 10, 0);

				// PackDT_DocData is not written out to the skc file.			

                foreach (ChemGraphicsObject obj in skobjlist)
                {
                    // Each listed object is written by this loop at most once. Entries that are
                    // not marked for the sketch, or whose SkcWritten flag is already true when
                    // reached, are skipped; each Write call receives the whole list.
                    if (obj.writeToSketch && !obj.SkcWritten)
                        obj.Write(this, skobjlist);
                }

                int paperKindRaw = mol.PaperKindRaw;
                // write Paper_Settings if Paper_SetupInfo is not "undefined" 
                // (paperKindRaw wil be zero if the info is not defined in ChemDraw )
                // note that custom papers have paperKindRaw greater than 255
                if (paperKindRaw > 0 && mode == Mode.Binary)
                {
                    bool paperLandscape = mol.PaperLandscape;
                    byte[] paperSettings = new byte[6];
                    // The payload is six bytes: bytes 2 and 3 carry the paper code, byte 4 holds
                    // 'L' or 'P', and byte 5 is zero.
                    paperSettings[0] = 4;
                    paperSettings[1] = 0;
                    // Convert raw value to ChemDraw 7 paperKind values
                    if (paperKindRaw == 1) // UnknownPaper(raw) to Unknownpaper(ChemDraw 7)
                    {
                        paperSettings[2] = System.Convert.ToByte('L');
                        paperSettings[3] = System.Convert.ToByte('T');
                    }
                    else if (paperKindRaw == 5) // Tabloid(raw) to Ledger(ChemDraw 7)
                    {
                        paperSettings[2] = System.Convert.ToByte('L');
                        paperSettings[3] = System.Convert.ToByte('G');
                    }
                    else if (paperKindRaw == 9) // A4(raw) to A4(ChemDraw 7)
                    {
                        paperSettings[2] = System.Convert.ToByte('A');
                        paperSettings[3] = System.Convert.ToByte('4');
                    }
                    else if (paperKindRaw == 13) // B5(raw) to B5(ChemDraw 7)
                    {
                        paperSettings[2] = System.Convert.ToByte('B');
                        paperSettings[3] = System.Convert.ToByte('5');
                    }
                    else // the rest are same for raw and ChemDraw 7
                    {
                        // Other raw values are split into low and high bytes, so a raw 300 gives
                        // 44 and 1, and a raw 8 gives 8 and 0.
                        paperSettings[2] = System.Convert.ToByte(paperKindRaw % 256); // low byte
                        paperSettings[3] = System.Convert.ToByte(paperKindRaw / 256); // high byte
                    }
                    // set 3rd char to "L" landscape, "P" if portrait and add a 6th null byte
                    paperSettings[4] = paperLandscape ? System.Convert.ToByte('L') : System.Convert.ToByte('P');
                    paperSettings[5] = 0;
                    // No inner length is written, so the size field is 2 + 6 = 8. Paper_Settings
                    // is 0x102, above OneByteLimit, so its tag goes out as 255 and then 4.
                    WritePropertyBinary(SkPropertiesType.Paper_Settings, paperSettings);
                }
                // The end record carries no payload: binary tag 0x14 with size 2, or the text line
                // "$Endsketch:".
                WriteProperty(SkPropertiesType.Endsketch);
				// StreamWriter holds text in its buffer, so without this Flush the last lines
				// would never reach datastream; BinaryWriter passes each write on to the stream.
				if (mode == Mode.Text)
				{
					((StreamWriter)writer).Flush();
				}
				// The writer is dropped without being closed, so datastream stays open for the
				// caller. Its position is left at the end, so a caller that reads the stream has
				// to seek to 0 first; ToArray ignores the position.
				writer = null;

				return datastream;
			}
		}
        #region Writing Properties

        /// <summary>
        /// Codes up to OneByteLimit (0xFE) take one byte; larger codes take 255 followed by code
        /// minus 0xFE. So 0xFE gives FE, 0xFF gives 255 1, and 0x10A gives 255 12. This works only
        /// in binary mode.
        /// </summary>
        internal void WritePropertyTag(SkPropertiesType property)
        {
            if (property > SkPropertiesType.OneByteLimit)
            {
                ((BinaryWriter)writer).Write((byte)255);
                ((BinaryWriter)writer).Write((byte)((Int16)property - (Int16)SkPropertiesType.OneByteLimit));
            }
            else
            {
                ((BinaryWriter)writer).Write((byte)property);
            }
        }

        /// <summary>
        /// Writes a record with no payload: the tag plus size 2 in binary, or "$Name:" in text.
        /// </summary>
        internal void WriteProperty(SkPropertiesType property)
        {
            if (WriterMode == Mode.Binary)
            {
                WritePropertyTag(property);
                ((BinaryWriter)writer).Write((Int16)2);
            }
            else if (WriterMode == Mode.Text)
            {
                ((TextWriter)writer).WriteLine("${0}:", property);
            }
        }

        /// <summary>
        /// Writes enumerated bond and pen values. Binary goes through Convert.ToByte, which accepts
        /// any numeric type. Text mode unboxes with (int), so the value there has to be a boxed
        /// Int32. Unhandled types print a console message and write nothing.
        /// </summary>
        internal void WriteProperty(SkPropertiesType propertytype, object propertyvalue)
        {
            switch (propertytype)
            {
                case SkPropertiesType.Pen_Style_Token:
                    // each pen has one of the following style, hidden in 3 high bits of pen_thickness. 
                    if (WriterMode == Mode.Binary)
                    {
                        WriteByteProperty(SkPropertiesType.Pen_Style_Token, System.Convert.ToByte(propertyvalue));
                    }
                    // The text format names only tokens 0 to 3, so DashDotDot (4) is left out there.
                    else if (WriterMode == Mode.Text && (int)propertyvalue < PenStyleTokenStrings.Length)
                    {
                        WriteStringProperty(SkPropertiesType.Pen_Style_Token, PenStyleTokenStrings[((int)propertyvalue)], false);
                    }
                    break;
                case SkPropertiesType.Bond_stereo_type:
                    if (WriterMode == Mode.Binary)
                    {
                        WriteByteProperty(SkPropertiesType.Bond_stereo_type, System.Convert.ToByte(propertyvalue));
                    }
                    else if (WriterMode == Mode.Text)
                    {
                        // Maps the stereo value to its name, for example 6 becomes
                        // "$Bond_stereo_type: down".
                        WriteStringProperty(SkPropertiesType.Bond_stereo_type, BondStereoStrings[((int)propertyvalue)], false);
                    }
                    break;
                case SkPropertiesType.Bond_type:
                    if (WriterMode == Mode.Binary)
                    {
                        WriteByteProperty(SkPropertiesType.Bond_type, System.Convert.ToByte(propertyvalue));
                    }
                    else if (WriterMode == Mode.Text)
                    {
                        // Maps the bond type to its name, for example 3 becomes "$Bond_type:
                        // triple".
                        WriteStringProperty(SkPropertiesType.Bond_type, BondTypeStrings[((int)propertyvalue)], false);
                    }
                    break;
                // Text mode has no form for this value, so nothing is written there.
                case SkPropertiesType.Bond_zero_order_display:
                    if (WriterMode == Mode.Binary)
                        WriteByteProperty(SkPropertiesType.Bond_zero_order_display, System.Convert.ToByte(propertyvalue));
                    break;
                case SkPropertiesType.Bond_topo:
                    if (WriterMode == Mode.Binary)
                    {
                        WriteByteProperty(SkPropertiesType.Bond_topo, System.Convert.ToByte(propertyvalue));
                    }
                    else if (WriterMode == Mode.Text)
                    {
                        WriteStringProperty(SkPropertiesType.Bond_topo, BondTopoStrings[((int)propertyvalue)], false);
                    }
                    break;

                case SkPropertiesType.Bond_rxncenter:
                    if (WriterMode == Mode.Binary)
                    {
                        WriteByteProperty(SkPropertiesType.Bond_rxncenter, System.Convert.ToByte(propertyvalue));
                    }
                    else if (WriterMode == Mode.Text)
                    {
                        string rxncenters;
                        // The codes 1, 2, 4 and 8 are single bits, 12 is 4 and 8 together, and 15
                        // is all four. Any other value still writes the property line, with an
                        // empty value.
                        switch ((int)propertyvalue)
                        {
                            case 1:
                                rxncenters = "center"; break;
                            case 2:
                                rxncenters = "nochange"; break;
                            case 4:
                                rxncenters = "make/break"; break;
                            case 8:
                                rxncenters = "change"; break;
                            case 15:
                                rxncenters = "notcenter"; break;
                            case 12:
                                rxncenters = "make/break&change"; break;
                            default:
                                rxncenters = String.Empty; break;
                        }
                        WriteStringProperty(SkPropertiesType.Bond_rxncenter, rxncenters, false);
                    }
                    break;
                case SkPropertiesType.Bond_qtopo:
                    if (WriterMode == Mode.Binary)
                    {
                        WriteByteProperty(SkPropertiesType.Bond_qtopo, System.Convert.ToByte(propertyvalue));
                    }
                    else if (WriterMode == Mode.Text)
                    {
                        string qtopo;
                        // Only 1 and 2 have names here; any other value writes the property with
                        // an empty value.
                        switch ((int)propertyvalue)
                        {
                            case 1:
                                qtopo = "ring"; break;
                            case 2:
                                qtopo = "chain"; break;
                            default:
                                qtopo = String.Empty; break;
                        }
                        WriteStringProperty(SkPropertiesType.Bond_qtopo, qtopo, false);
                    }
                    break;

                default:
                    Console.WriteLine("Error: no case for {0}", propertytype);
                    break;
            }
        }

        /// <summary>
        /// The params form packs its arguments into an array and always writes the size field.
        /// </summary>
        internal void WritePropertyList(SkPropertiesType property, params object[] p)
        {
            WritePropertyArray(property, false, p, true);
        }

        internal void WritePropertyArray(SkPropertiesType property, object[] p)
        {
            WritePropertyArray(property, false, p, true);
        }
        /// <summary>
        /// Forwards with unquoted strings and lets the caller decide whether a size field is
        /// written.
        /// </summary>
        internal void WritePropertyArray(SkPropertiesType property, object[] p, bool writesize)
        {
            WritePropertyArray(property, false, p, writesize);
        }

        /// <summary>
        /// Writes the raw bytes with no inner length field; the outer size becomes 2 + length.
        /// </summary>
        internal void WritePropertyBinary(SkPropertiesType property, byte[] data)
        {
            WritePropertyBinary(property, data, false);
        }

        /// <summary>
        /// This works only in binary mode. The outer Int16 size counts the size field itself, the
        /// data and the optional UInt16 length, so 10 bytes with writesize set give 14.
        /// </summary>
        internal void WritePropertyBinary(SkPropertiesType property, byte[] data, bool writesize)
        {
            BinaryWriter writertyped = (BinaryWriter)writer;
            WritePropertyTag(property);
            writertyped.Write((Int16)(sizeofshort + data.Length + (writesize ? sizeofshort : 0)));
            if (writesize)
                writertyped.Write((UInt16)data.Length);
            writertyped.Write(data);
        }  
        /// <summary>
        /// Same layout as WritePropertyBinary, except that the outer size and the optional inner
        /// length are written as four-byte unsigned values. The outer value is still computed with
        /// the sizeofshort terms.
        /// </summary>
        internal void WritePropertyBinaryArray(SkPropertiesType property, byte[] data, bool writesize)
        {
            BinaryWriter writertyped = (BinaryWriter)writer;
            WritePropertyTag(property);
            writertyped.Write((UInt32)(sizeofshort + data.Length + (writesize ? sizeofshort : 0)));
            if (writesize)
                writertyped.Write((UInt32)data.Length);
            writertyped.Write(data);
        }

        internal void WritePropertyArray(SkPropertiesType property, bool quotedstrings, object[] p, bool writesize)
        {
            if (WriterMode == Mode.Binary)
            {
                WritePropertyTag(property);
                if (writesize)
                {
                    // Sums the payload: strings count 1 + length, and other values count
                    // Marshal.SizeOf of their runtime type. For "Arial", (Int16)120 and (byte)0
                    // that is 6 + 2 + 1 = 9, so the size field is 11. A null element throws at
                    // GetType.
                    Int16 size = 0;
                    foreach (object value in p)
                    {
                        if ((value as string) != null)
                        {
                            size += (Int16)(1 + (value as string).Length);
                        }
                        else
                        {
                            System.Type objtype = value.GetType();
                            size += (Int16)System.Runtime.InteropServices.Marshal.SizeOf(objtype);
                        }
                    }
                    ((BinaryWriter)writer).Write((Int16)(sizeofshort + size));
                }
                // Only bool, Int16, Int32, float, byte, UInt32 and string values produce bytes
                // here; values of other types are passed over.
                foreach (object value in p)
                {
                    if (value is bool) 
						((BinaryWriter)writer).Write((bool)value);
                    else if (value is Int16) 
						((BinaryWriter)writer).Write((Int16)value);
					else if (value is System.Int32) 
						((BinaryWriter)writer).Write((System.Int32)value);
					else if (value is float) 
						((BinaryWriter)writer).Write((float)value);
					else if (value is Byte) 
						((BinaryWriter)writer).Write((Byte)value);
					else if (value is System.UInt32) 
						((BinaryWriter)writer).Write((System.UInt32)value);
					else if (value is string) 
					{
						// Writes a one-byte length and then each character cast to byte, which
						// keeps only its low 8 bits.
						string s = (string)value;
						((BinaryWriter)writer).Write((byte)s.Length);
						for (int i = 0; i < s.Length; i++)
							((BinaryWriter)writer).Write((byte)s[i]);
					}
				}
			}
			else if (WriterMode == Mode.Text)
			{
				// Text form quotes strings and puts a space after every value, so the font list
				// above becomes the line $Font: "Arial" 120 0 with a trailing space.
				StringBuilder strb = new StringBuilder();
				foreach (object value in p)
				{
					object written = value;
					if (written is string) 
						written = "\"" + value + "\""; 
					strb.AppendFormat("{0} ", written);
				}
				((TextWriter)writer).WriteLine("${0}: {1}", property.ToString("F"), strb.ToString());
			}
		}

		/// <summary>
		/// Binary layout is the tag, size 3, then the byte; text prints the enum name and the
		/// decimal value.
		/// </summary>
		internal void WriteByteProperty(SkPropertiesType property, byte b)
		{
			if (WriterMode == Mode.Binary)
			{
				WritePropertyTag(property);
				((BinaryWriter)writer).Write((Int16)(sizeofshort + sizeofbyte));
				((BinaryWriter)writer).Write(b);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).WriteLine("${0}: {1}", property.ToString("F"), b);
			}
		}

		/// <summary>
		/// A null point writes nothing. Coordinates are scaled and truncated toward zero into
		/// Int16, so at the default factor of 1 an x of 12.7 is written as 12. The binary size is
		/// 6: two for the size field plus two Int16 values.
		/// </summary>
		internal void WritePointProperty(SkPropertiesType property, Point3d p)
		{
			if (p != null) 
			{
				if (WriterMode == Mode.Binary)
				{
					BinaryWriter writertyped = (BinaryWriter)writer;
					WritePropertyTag(property);
					writertyped.Write((Int16)(sizeofshort * 3));
					writertyped.Write((Int16)(p.x * SKETCH_UNITS_PER_OBJECT_UNIT));
					writertyped.Write((Int16)(p.y * SKETCH_UNITS_PER_OBJECT_UNIT));
				}
				else if (WriterMode == Mode.Text)
				{
					StringBuilder strb = new StringBuilder();
					strb.AppendFormat("{0} {1} ", (Int16)(p.x * SKETCH_UNITS_PER_OBJECT_UNIT), (Int16)(p.y * SKETCH_UNITS_PER_OBJECT_UNIT));
					WriteStringProperty(property, strb.ToString(), false);
				}
			}
		}

		/// <summary>
		/// For 3 points the binary record is prop_size 18, poly_points_size 14 and count 3,
		/// followed by six Int16 coordinates. A null list writes nothing.
		/// </summary>
		internal void WritePolyPointsProperty(SkPropertiesType property, ArrayList al)
		{
			if (al != null) 
			{
				Int16 n = (Int16)al.Count;
				if (WriterMode == Mode.Binary)
				{
					BinaryWriter writertyped = (BinaryWriter)writer;
					WritePropertyTag(property);
					Int16 poly_point_num_size = (Int16)(2 * sizeofshort);
					Int16 poly_points_size = (Int16)(sizeofshort + poly_point_num_size * n);
					Int16 prop_size = (Int16)(poly_points_size + 2 * sizeofshort);
					writertyped.Write(prop_size);
					writertyped.Write(poly_points_size);
					writertyped.Write(n);
					for (int i = 0; i < al.Count; i++)
					{
						Point3d p = (Point3d)al[i];
						writertyped.Write((Int16)(p.x * SKETCH_UNITS_PER_OBJECT_UNIT));
						writertyped.Write((Int16)(p.y * SKETCH_UNITS_PER_OBJECT_UNIT));
					}
				}
				else if (WriterMode == Mode.Text)
				{
					// Text form puts the count first and then the x and y pairs, for example "2 10
					// 20 30 40 ".
					StringBuilder str = new StringBuilder(n.ToString() + " ");
					for (int i = 0; i < al.Count; i++)
					{
						Point3d p = (Point3d)al[i];
                        str.AppendFormat("{0} {1} ", (Int16)objx2skx(p.x), (Int16)objx2skx(p.y));
					}
					WriteStringProperty(property, str.ToString(), false);
				}
			}
		}

		/// <summary>
		/// Word record: in binary the tag, size 4, then the Int16.
		/// </summary>
		internal void WriteWordProperty(SkPropertiesType property, Int16 s)
		{
			if (WriterMode == Mode.Binary)
			{
				WritePropertyTag(property);
				((BinaryWriter)writer).Write((Int16)(sizeofshort + sizeofshort));
				((BinaryWriter)writer).Write(s);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).WriteLine("${0}: {1}", property.ToString("F"), s);
			}
		}

		/// <summary>
		/// Float record: in binary the tag, size 6, then the four-byte float.
		/// </summary>
		internal void WriteFloatProperty(SkPropertiesType property, float f)
		{
			if (WriterMode == Mode.Binary)
			{
				WritePropertyTag(property);
				((BinaryWriter)writer).Write((Int16)(sizeofshort + sizeoffloat));
				((BinaryWriter)writer).Write(f);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).WriteLine("${0}: {1}", property, f);
			}
		}

        /// <summary>
        /// Three-float record: in binary the tag, size 2 + 12 = 14; in text the values are
        /// separated by commas.
        /// </summary>
        internal void Write3FloatProperty(SkPropertiesType property, float f1, float f2, float f3)
        {
            if (WriterMode == Mode.Binary)
            {
                WritePropertyTag(property);
                ((BinaryWriter)writer).Write((Int16)(sizeofshort + sizeoffloat * 3));
                ((BinaryWriter)writer).Write(f1);
                ((BinaryWriter)writer).Write(f2);
                ((BinaryWriter)writer).Write(f3);
            }
            else if (WriterMode == Mode.Text)
            {
                ((TextWriter)writer).WriteLine("${0}: {1}, {2}, {3}", property, f1, f2, f3);
            }
        }


        /// <summary>
        /// Builds flags starting from bold = 1, then toggles 2 for italic and 4 for underline.
        /// Starting from 0 or 1, those toggles give the same result as OR. The size goes out in
        /// tenths of a point, so 10.5 pt becomes 105.
        /// </summary>
        internal void WriteFontProperty(SkPropertiesType property, Font f)
		{
			byte flags = 0;
			if (f.Bold) flags = 1;
			if (f.Italic) flags ^= 2;
			if (f.Underline) flags ^= 4;
			WriteFontProperty(property, f.Name, (Int16)(f.SizeInPoints * 10.0f), flags);
		}

		/// <summary>
		/// Binary payload is a one-byte name length, the name one byte per character, an Int16 size
		/// and the flags byte. For "Arial" the size field is 2 + 6 + 2 + 1 = 11.
		/// </summary>
		internal void WriteFontProperty(SkPropertiesType property, string s, Int16 size, byte flags)
		{
			if (WriterMode == Mode.Binary)
			{
				char[] c = s.ToCharArray();
				WritePropertyTag(property);
				Int16 fontnamesize = (Int16)(sizeofbyte + (sizeofbyte * c.Length));
				((BinaryWriter)writer).Write((Int16)(sizeofshort + fontnamesize + sizeofshort + sizeofbyte));
				((BinaryWriter)writer).Write((byte)c.Length);
				for (int i = 0; i < c.Length; i++)
					((BinaryWriter)writer).Write((byte)c[i]);
				((BinaryWriter)writer).Write(size);
				((BinaryWriter)writer).Write(flags);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).WriteLine("${0}: \"{1}\" {2} {3}", property, s, size, flags);
			}
		}

		/// <summary>
		/// The length byte and the size field count the bytes produced by DrawUtil.Encoding, not
		/// the characters, so a character that encodes to several bytes adds several to both.
		/// </summary>
		internal void WriteStringProperty(SkPropertiesType property, string s, bool quoted)
		{
			if (WriterMode == Mode.Binary)
			{
				WritePropertyTag(property);
				byte[] bytes = DrawUtil.Encoding.GetBytes(s);
				((BinaryWriter)writer).Write((Int16)(sizeofshort + sizeofbyte + sizeofbyte * bytes.Length));
				((BinaryWriter)writer).Write((byte)bytes.Length);
				((BinaryWriter)writer).Write(bytes);
			}
			else if (WriterMode == Mode.Text)
			{
				if (quoted)
				{
					((TextWriter)writer).WriteLine("${0}: \"{1}\"", property, s);
				}
				else
				{
					((TextWriter)writer).WriteLine("${0}: {1}", property, s);
				}
			}
		}

		/// <summary>
		/// Only R, G and B are written and alpha is dropped; in binary the size is 2 + 3 = 5.
		/// </summary>
		internal void WriteColorProperty(SkPropertiesType property, Color c)
		{
			if (WriterMode == Mode.Binary)
			{
				WritePropertyTag(property);
				((BinaryWriter)writer).Write((Int16)(sizeofshort + 3 * sizeofbyte));
				((BinaryWriter)writer).Write(c.R);
				((BinaryWriter)writer).Write(c.G);
				((BinaryWriter)writer).Write(c.B);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).WriteLine("${0}: {1} {2} {3}", property, c.R, c.G, c.B);
			}
		}

		/// <summary>
		/// Starts an object. In text mode a blank line comes before the "$Obj:" line, so each
		/// object begins a new block.
		/// </summary>
		internal void WriteObjectProperty(SkObjectsType objid)
		{
			if (WriterMode == Mode.Binary)
			{
				WriteByteProperty(SkPropertiesType.Obj, (byte)objid);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).WriteLine();
				WriteStringProperty(SkPropertiesType.Obj, objid.ToString(), false);
			}
		}

		/// <summary>
		/// Each element must be a boxed Int16, since unboxing with (Int16) throws for any other
		/// boxed type. The binary size is 2 + 2 × count.
		/// </summary>
		internal void writeWordArrayProperty(SkPropertiesType property, ArrayList l)
		{
			if (WriterMode == Mode.Binary)
			{
				WritePropertyTag(property);
				((BinaryWriter)writer).Write((Int16)(sizeofshort + sizeofshort * l.Count));
				foreach (object word in l)
					((BinaryWriter)writer).Write((Int16)word);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).Write("${0}:", property);
				foreach (object word in l)
					((TextWriter)writer).Write(" {0}", (Int16)word);
				((TextWriter)writer).WriteLine();
			}
		}

		/// <summary>
		/// Writes a font list only when the size is above 1, the name is non-empty or a flag is
		/// set. For size 0 with name "Times", the size falls back to 120 and the record is "Times",
		/// 120 and the flags.
		/// </summary>
		internal void WriteObjectFontProperty(ChemObject obj)
		{
			int size = obj.Size;
			string fontName = obj.Font_Name;
			int flags = 0;
			if (obj.Bold) flags |= CALSARIX_FONT_BOLD;
			if (obj.Italic) flags |= CALSARIX_FONT_ITALIC;
			if (obj.Underline) flags |= CALSARIX_FONT_UNDERSCORE;
			if (size > 1 || fontName != String.Empty || flags != 0)
			{
				if (size < 1)
					size = 120;
				// A null name also passes the check at 753, since null is not equal to
				// String.Empty, and it gets the same fallback as an empty name.
				if (string.IsNullOrEmpty(fontName))
					fontName = FontFamily.GenericSansSerif.GetName(0);
				WritePropertyList(SkPropertiesType.Font, fontName, (Int16)size, (byte)flags);
			}
		}

		/// <summary>
		/// Binary record layout: 12 reserved zero bytes, the symbol count, the style count, the
		/// wrap flags and the alignment. Then come one style block, each encoded text byte widened
		/// to Int16, and 14 zero trailer bytes.
		/// </summary>
		internal void writeCALSARIXTextProperty_Plain(string text, bool autoWrapAllowed, int text_align, string font_name, short font_size, FontStyle font_style)
		{
			SkPropertiesType property = SkPropertiesType.CALSARIXEdittext;
			if (WriterMode == Mode.Binary)
			{
				BinaryWriter writertyped = (BinaryWriter)writer;
				byte[] reserved = new byte[12];
				byte[] symbols = DrawUtil.Encoding.GetBytes(text);
				int symbolCount = symbols.Length;
				int wrapFlags = autoWrapAllowed ? 0xC000 : 0x2000;
				// An alignment of 0 is replaced by 17, which is also the value the text branch
				// always writes; other alignments pass through unchanged.
				ushort alignment = text_align == 0 ? (ushort)17 : (ushort)text_align;
				byte[] trailer = new byte[14];
				int styleCount = 1;
				byte emphasis = 0;
				if ((font_style & FontStyle.Bold) != 0) emphasis |= CALSARIX_FONT_BOLD;
				if ((font_style & FontStyle.Italic) != 0) emphasis |= CALSARIX_FONT_ITALIC;
				if ((font_style & FontStyle.Underline) != 0) emphasis |= CALSARIX_FONT_UNDERSCORE;
				// 26 covers 12 reserved bytes, three Int32 fields and the ushort alignment; 35 is
				// one style block of 32 + 1 + 2 bytes. For text "CH3" this gives 26 + 35 + 6 + 14
				// = 81, and the outer size becomes 2 + 2 + 81 = 85.
				Int16 recordSize = (Int16)(26 + styleCount * 35 + symbolCount * 2 + 14);
				WritePropertyTag(property);
				writertyped.Write((Int16)(sizeofshort + sizeofshort + recordSize));
				writertyped.Write(recordSize);
				writertyped.Write(reserved);
				writertyped.Write(symbolCount);
				writertyped.Write(styleCount);
				writertyped.Write(wrapFlags);
				writertyped.Write(alignment);
				for (int i = 0; i < styleCount; i++)
				{
					// PadRight pads the name to 32 characters with NULs. BinaryWriter encodes
					// characters with its own encoding, UTF-8 by default, so an ASCII name gives
					// exactly 32 bytes.
					writertyped.Write(font_name.PadRight(32, '\0').ToCharArray());
					writertyped.Write(emphasis);
					writertyped.Write(font_size);
				}
				for (int i = 0; i < symbolCount; i++)
					writertyped.Write((Int16)symbols[i]);
				writertyped.Write(trailer);
			}
			else if (WriterMode == Mode.Text)
			{
				((TextWriter)writer).WriteLine("${0}: {1} {2}", property, 1, 17);
				((TextWriter)writer).WriteLine("{0}", text);
			}
		}

		/// <summary>
		/// Forwards to the six-argument overload with false and a factor of 1f for the two extra
		/// parameters.
		/// </summary>
		internal void writeCALSARIXTextProperty(string text, bool isRtf, bool autoWrapAllowed, int text_align)
		{
			writeCALSARIXTextProperty(text, isRtf, autoWrapAllowed, text_align, false, 1f);
		}
        #endregion

        /// <summary>
        /// Closes whichever writer is held; after each finished export writer is null, so this then
        /// does nothing.
        /// </summary>
        public void Dispose()
        {
            if (writer is BinaryWriter)
                (writer as BinaryWriter).Close();
            else if (writer is StreamWriter)
                (writer as StreamWriter).Close();
        }

        #region Scaling properties
        /// <summary>
        /// Recomputes the derived factors from SKETCH_UNITS_PER_INCH and ANGSTROMS_PER_INCH. At 3
        /// angstroms per inch that is 240 sketch units per angstrom, 24 points per angstrom and
        /// MIN_OBJECT_DISTANCE 48. SKETCH_UNITS_PER_OBJECT_UNIT is left as it is.
        /// </summary>
        public static void ResetScaling()
		{
			SKETCH_UNITS_PER_ANGSTROM = SKETCH_UNITS_PER_INCH / ANGSTROMS_PER_INCH;
			POINTS_PER_ANGSTROM = SKETCH_UNITS_PER_ANGSTROM / 10f;
			OBJECT_UNITS_PER_INCH = SKETCH_UNITS_PER_INCH;
			OBJECT_UNITS_PER_CENTIMETER = OBJECT_UNITS_PER_INCH / 2.54f;
			ANGSTROMS_PER_OBJECT_UNIT = 1f / SKETCH_UNITS_PER_ANGSTROM;
			POINTS_PER_OBJECT_UNIT = SKETCH_UNITS_PER_OBJECT_UNIT / 10f;
			MIN_OBJECT_DISTANCE = 0.2f / ANGSTROMS_PER_OBJECT_UNIT;
			//  min_object_distance equivaelent to .2 angstroms.
		}
		/// <summary>
		/// Zero and negative values are ignored. Setting 4 gives 720 / 4 = 180 sketch units per
		/// angstrom and a minimum distance of 0.2 × 180 = 36.
		/// </summary>
		public static float AngstromsPerInch
		{
			get	
            { 				
				return ANGSTROMS_PER_INCH; 
			}
			set	
            {
				if( value > 0f )
				{
					ANGSTROMS_PER_INCH = value; 
					ResetScaling();
				}
			}
		}
#endregion

        /// <summary>
        /// At the default factor of 1 this returns x unchanged apart from narrowing to float.
        /// </summary>
        public static float objx2skx(double x)
		{
			return (float)(x * SKETCH_UNITS_PER_OBJECT_UNIT);
		}

		/// <summary>
		/// With invert_y_unit false, which is the default, y is scaled without changing its sign.
		/// </summary>
		public static float objy2sky(double y)
		{
			if (!invert_y_unit)
				return (float)(y * SKETCH_UNITS_PER_OBJECT_UNIT);
			else
				return (float)(-y * SKETCH_UNITS_PER_OBJECT_UNIT);
		}

		public static float objz2skz(double z)
		{
			return (float)(z * SKETCH_UNITS_PER_OBJECT_UNIT);
		}

		/// <summary>
		/// Divides by the same factor objx2skx multiplies by, so the two are inverses.
		/// </summary>
		public static double skx2objx(float x)
		{
			return x / SKETCH_UNITS_PER_OBJECT_UNIT;
		}

		public static double sky2objy(float y)
		{
			if (!invert_y_unit)
				return y * SKETCH_UNITS_PER_OBJECT_UNIT;
			else
				return -y * SKETCH_UNITS_PER_OBJECT_UNIT;
		}

		public static double skz2objz(float z)
		{
			return z * SKETCH_UNITS_PER_OBJECT_UNIT;
		}

		/// <summary>
		/// At the default 240 sketch units per angstrom, 1.5 Å becomes 360.
		/// </summary>
		public static float angstromx2skx(double x)
		{
			return (float)(x * SKETCH_UNITS_PER_ANGSTROM);
		}

		/// <summary>
		/// Always negates, whatever invert_y_unit holds, so 1.5 Å becomes -360.
		/// </summary>
		public static float angstromy2sky(double y)
		{
			return (float)(-y * SKETCH_UNITS_PER_ANGSTROM);
		}

		public static float angstromz2skz(double z)
		{
			return (float)(z * SKETCH_UNITS_PER_ANGSTROM);
		}

		/// <summary>
		/// 720 sketch units per inch, so the per-centimeter constant is about 283.46.
		/// </summary>
		public const float SKETCH_UNITS_PER_INCH = 720;
		public const float SKETCH_UNITS_PER_CENTIMETER = SKETCH_UNITS_PER_INCH / 2.54f;
        /// <summary>
        /// A mutable static; the AngstromsPerInch setter recomputes the dependent fields, while
        /// assigning this field directly leaves them stale until ResetScaling runs.
        /// </summary>
        public static float ANGSTROMS_PER_INCH = 3.0f;
        public static float SKETCH_UNITS_PER_ANGSTROM = 720.0f / ANGSTROMS_PER_INCH;
        public static float POINTS_PER_ANGSTROM = SKETCH_UNITS_PER_ANGSTROM / 10;
		/// <summary>
		/// Applied in every obj/sketch conversion and in the point writers. ResetScaling never
		/// recomputes it.
		/// </summary>
		public static float SKETCH_UNITS_PER_OBJECT_UNIT = 1;
		public static float OBJECT_UNITS_PER_INCH = 720f;
		public static float OBJECT_UNITS_PER_CENTIMETER = OBJECT_UNITS_PER_INCH / 2.54f;
		public static float ANGSTROMS_PER_OBJECT_UNIT = 1f / SKETCH_UNITS_PER_ANGSTROM;
		public static float POINTS_PER_OBJECT_UNIT = SKETCH_UNITS_PER_OBJECT_UNIT / 10f;
		/// <summary>
		/// 0.2 Å expressed in object units, which is 48 at the default scale.
		/// </summary>
		public static float MIN_OBJECT_DISTANCE = 0.2f / ANGSTROMS_PER_OBJECT_UNIT; // .2 angstrom = .2f / ANGSTROMS_PER_OBJECT_UNIT;
		public const string CURRENT_OBJECT_UNIT = "Decipoints";
        /// <summary>
        /// False, because "Decipoints" is not "Angstrom", so objy2sky and sky2objy keep the sign of
        /// y.
        /// </summary>
        public static bool invert_y_unit = CURRENT_OBJECT_UNIT.Equals("Angstrom");


		// constants that are used for writing the sketch file.	
		public enum SkObjectsType : byte
		{
			/// <summary>
			/// Empty uses 0xFF; WriteObjectProperty writes the enum value as a byte in binary and
			/// the member name in text.
			/// </summary>
			Empty           = 0xFF,
			rect            = 0x02,
			rounded_rect    = 0x03,
			line            = 0x04,
			polygon         = 0x05,
			ellipse         = 0x06,
			arc             = 0x07,
			spline          = 0x08,
			text            = 0x09,
			subsketch       = 0x0A,
			meta            = 0x0B,
			mol             = 0x0C,
			rxnplus         = 0x0D,
			rxnarrow        = 0x0E,
			ole             = 0x0F,
			rect_picturebox = 0x10,
			rgroupid        = 0x11,
			chiral          = 0x13,
			rlogic          = 0x14,
			bracket_rect    = 0x15,
			circ_arc        = 0x18,
			smooth_spline   = 0x19,
			nostruct        = 0x1A,
			bond            = 0x20,
			atom            = 0x21,
			sgroup          = 0x22,
			datasgroup      = 0x23,
			_3d_point_distance  = 0x30,
			_3d_point_percent    = 0x31,
			_3d_point_normal    = 0x32,
			_3d_line            = 0x33,
			_3d_plane_point     = 0x34,
			_3d_plane_line      = 0x35,
			_3d_centroid        = 0x36,
			_3d_normal          = 0x37,
			_3d_distance_point  = 0x38,
			_3d_distance_line   = 0x39,
			_3d_distance_plane  = 0x3A,
			_3d_angle_point     = 0x3B,
			_3d_angle_line      = 0x3C,
			_3d_angle_plane     = 0x3D,
			_3d_dihedral        = 0x3E,
			_3d_exclusion       = 0x3F,
			_3d_atom_data       = 0x40,
			_3d_atompair_data   = 0x41,
			SK_3D_CORE_OBJ      = 0x42,
			SK_3D_VALUE_OBJ     = 0x43,
			SK_3D_RANGE_OBJ     = 0x44,
			SK_3D_TOLERANCE_OBJ = 0x45,
			SK_3D_POINT_DIST_OBJ= 0x46,
			SK_3D_ATOM_DATA_OBJ = 0x47,
			SK_3D_POINT_OBJ     = 0x48
		};

		public enum SkPropertiesCategoryType
		{
			Empty = -1,
			header = 		0,
			control = 		1,
			display = 		2,
			geometric = 	3,
			atom = 			4,
			bond = 			5,
			threed = 		6,
			sgroup = 		7,
			rgroup =	 	8,
			no_struct =		9,
			datasgroup = 	10
		};

		public enum SkPropertiesDataType
		{
			Empty = -1,
			Byte = 0,
			Word,
			WordPlusWord,
			StringPlusWordPlusByte,
			PointAndPoint,
			PolyPoints,
			FourPoints,
			TwoWordsAndTwoBytes,
			FloatAndByte,
			Float,
			String,
			Point,
			Rect,
			DblPoint,
			Color,
			Ptr,
			NULL,
			Custom
		};

		/// <summary>
		/// Record codes. Values above OneByteLimit take the two-byte tag form in WritePropertyTag;
		/// text mode writes the member name.
		/// </summary>
		public enum SkPropertiesType
		{
			Empty = -1,

			Version				= 0x01,

			Totobjs				= 0x02,
			Name				= 0x40,
			Comments			= 0x41,
			Obj					= 0x03,
			Parent				= 0x0C,
			Begsketch			= 0x13,
			Endsketch			= 0x14,
			CALSARIXEdittext			= 0x15,		// <-- FILE_TYPE_MDLEDITTEXT (15h)
			CALSARIXEditRTFOrPartColortext = 0x10F, // FILE_TYPE_MDLEDITRTF_OR_PARTCOLORTEXT
			
			RxnAtch				= 0x30,
			MetaData			= 0x3A,
			Mol_type			= 0x3B,
			BigMetaData			= 0x55,
			Is_A_Model		    = 0x5C,
			Model_Rotated		= 0xE4,

			Locked				= 0x04,
			Pen_width			= 0x05,
			Pen_style			= 0x06,
			Pen_Color			= 0x07,
			Transparent			= 0x08,
			Fill_style			= 0x09,
			Fill_Color			= 0x0A,
			Font				= 0x0B,
			Obj_coords			= 0x0D,
			Crop_coords			= 0x0E,
			Pen_Style_Token		= 0x54,		// FILE_TYPE_PEN_STYLE_TOKEN	54H /* pen_style is in the 3 high bits */
			Pen_RGB2Color		= 0x58,		// FILE_TYPE_PEN_RGB2COLOR		58H /* RGB value for Pen_Color */
			Fill_RGB2Color		= 0x59,		// FILE_TYPE_FILL_RGB2COLOR		59H /* RGB value for Fill_Color */
			Pen_widthUnit		= 0xE7,
			Paper_Settings		= 0x102,	// official type is 0xE2
			
			Rounderect_curve	= 0x0F,
			Arc_endpts			= 0x10,
			Poly_points			= 0x11,
			Poly_smoothed		= 0x12,
			ArrowDir			= 0x38,
			ArrowStyle			= 0x39,
			Circ_Arc_Points		= 0xCD,
			
			ArrowType			= 0xDC,
			
			ArrowSize			= 0xE5,
			ArrowShaftSp		= 0xE6,
			Arc_Rotation		= 0x104,
			Rect_Rotation		= 0x105,
			Rounderect_Rotation	= 0x106,
			Ellipse_Rotation	= 0x107,
			Failed_Arrow		= 0x10B,	// not official
            
			Atom_coords			= 0x16,
			Atom_zcoord			= 0x4E,
			Atom_type			= 0x17,
			Atom_list			= 0x18,
			Atom_alias			= 0x19,
			Atom_number			= 0x1A,
			Atom_chg			= 0x1B,
			Atom_rad			= 0x1C,
			Atom_msdif			= 0x1D,
			Atom_valence		= 0x1E,
			Atom_rbcount		= 0x1F,
			Atom_substcount		= 0x20,
			Atom_stereo_care	= 0x21,
			Atom_h0bit			= 0x22,
			Atom_unsat			= 0x23,
			Atom_value			= 0x24,
			Atom_displflags		= 0x25,
			Atom_hpos			= 0x26,
			Atom_rgroupAtch		= 0x35,
			Abbrev_atch			= 0x3C,
			Atom_npos			= 0x3E,
			Atom_aamapped		= 0x3F,
			Atom_aamap_num		= 0x60,
			Atom_fixed			= 0x42,
			Atom_exact_change	= 0x4F,
			Atom_rxn_stereo		= 0x50,
			Atom_tplatchpt		= 0x5B,		// FILE_TYPE_ATOM_TPLATCHPT		5BH /* template atch pt */
			Atom_hshow			= 0x62,		// FILE_TYPE_ATOM_HSHOW			62H
			Atom_margin_width	= 0xD0,
			Atom_Orig_coords	= 0xDF,		// FILE_TYPE_ATOM_ORIG_COORDS   DFH /* original position... */
			Atom_AttachLen		= 0xE0,
			Atom_DotWidth		= 0xE1,
			Atom_symbol			= 0xE8,		// FILE_TYPE_ATOM_SYMBOL		E8H  /* used only in dlg boxes */
			Atom_NumSize		= 0xE9,		// FILE_TYPE_ATOM_NUMSIZE		E9H  /* font size for this atom, for Preferences only */
			Atom_can_reverse	= 0xEB,
			Atom_rgroupAtLow	= 0x101,		// not official
			Atom_LonePairStyle  = 0x10c,
			Atom_LonePairs      = 0x10d,

			Bond_atoms			= 0x27,
			Bond_stereo_type	= 0x29,
			Bond_type			= 0x28,
			Bond_topo			= 0x2A,
			Bond_qtopo			= 0x2B,
			Bond_rxncenter		= 0x2C,
			Bond_stereo_care	= 0x2D,
			Bond_dbl_side		= 0x2E,
			Bond_dbl_width		= 0x2F,
			Bond_crossed		= 0x51,
			Bond_alt_stereo		= 0x52,
			Bond_hash_spacing   = 0xCE,
			Bond_bond_spacing   = 0xCF,
			Bond_zero_order_display = 0x109, // not official


			SGroupAtch			= 0x33,
			SGroupName			= 0x34,
			SGroupType			= 0x36,
			SGroupLinkVal		= 0x37,
			SGroupAtchPt		= 0x3D,
			SGroupNewAtch		= 0xA4,
			SGroupContext		= 0xCA,
			SGroupBracketLen	= 0xE2,

			SGroupConfig		= 0xF1,
			SGroupBrackets		= 0xF2,
			SGroupRepeatCount	= 0xF4,
			SGroupCompOrder		= 0xF5,
			SGroupCorres		= 0xF6,
			SGroupBracketStyle	= 0xF7,
			SGroupSRULabel		= 0xF8,
			SGroupBracketWid	= 0xF9,
			SGroupNestLevel		= 0x100,		// not official


			Num_basis_objs		= 0xFA,
			Basis_objs			= 0xFB,
			DataSgrpFieldName	= 0xFC,
			DataSgrpFieldType	= 0xFD,
			DataSgrpUnits		= 0xFE,
			DataSgrpTagAlign	= 0xFF,
			DataSgrpRelativeCoordinates = 0x108, //not official

			RGroupNo			= 0x31,
			RLogic				= 0x32,

			_3D_num_basis_objs	= 0x43,
			_3D_basis_objs		= 0x44,
			_3D_name			= 0x45,
			_3D_minval			= 0x46,
			_3D_maxval			= 0x47,
			_3D_tolerance		= 0x48,
			_3D_point_dist		= 0x49,
			_3D_dihed_chiral	= 0x4A,
			_3D_exclus_radius	= 0x4B,
			_3D_point_dir		= 0x4C,
			_3D_atom_query		= 0x4D,
			_3D_exclus_ignore	= 0x53,
			_3D_marker_rf		= 0xE3,
			_3D_exclus_diradius = 0xEA,	// -- not official
            _3D_point_ddist     = 0xEC, // not official

			Nostruct_label		= 0xCB,
			Nostruct_regno		= 0xCC,

			ISREAGENT			= 0x110, // not official
			REAGENTINDEX		= 0x111, // not official
			REAGENTNAME			= 0x112, // not official
			REAGENTCOMMENT		= 0x113, // not official

			/// <summary>
			/// Boundary for the single-byte tag: codes up to 0xFE fit in one byte, and each code
			/// above it is written as 255 followed by its excess over 0xFE.
			/// </summary>
			OneByteLimit		= 0xFE,

			SKPACKDT_PEN_RGBCOLOR		= 0x56,		// Record = SKRGB
			SKPACKDT_FILL_RGBCOLOR		= 0x57,		// Record = SKRGB
			SKPACKDT_FILL_IMAGE			= 0x10E,	// Record = HBITMAP
			SKPACKDT_ATOM_SERIALNUMBER	= 0x5A,		// Record = USHORT
			SKPACKDT_MODEL_SF			= 0x5D,		// Record = SKMODIFYRECORD 
			SKPACKDT_MODEL_XTRANS		= 0x5E,		// Record = SKMODIFYRECORD 
			SKPACKDT_MODEL_YTRANS		= 0x5F,		// Record = SKMODIFYRECORD 
			SKPACKDT_BASEFORMBOXSETTING	= 0x61,		// Record = USHORT

			///////////////////////////////////////////////////
			// start of preferences
			SKCFG_STDLENGTH			= 0x64,		// Record = USHORT
			SKCFG_UNITS				= 0x65,		// Record = BYTE
			SKCFG_GRIDTYPE			= 0x66,		// Record = BYTE
			SKCFG_SHOWSNAPGRID		= 0x67,		// Record = BYTE
			SKCFG_SHOWRULER			= 0x68,		// Record = BYTE
			SKCFG_SNAPTORULER		= 0x69,		// Record = BYTE
			SKCFG_SNAPTOOBJECT		= 0x6A,		// Record = BYTE
			SKCFG_ZOOMNO			= 0x6B,		// Record = USHORT
			SKCFG_RULERDIVISIONS	= 0x6C,		// Record = USHORT
			
			SKCFG_GRIDORIGIN		= 0x6D,		// Record = SKRULEROFFSETRECORD where SKRULEROFFSETRECORD = {USHORT ush1, USHORT ush2}
			SKCFG_GRIDVECTOR		= 0x6E,		// Record = SKRULEROFFSETRECORD where SKRULEROFFSETRECORD = {USHORT ush1, USHORT ush2}
			SKCFG_DELLONEATOM		= 0x6F,		// Record = BYTE
			SKCFG_RESETMODE			= 0x70,		// Record = BYTE
			SKCFG_SELECTLAST		= 0x71,		// Record = BYTE
			SKCFG_CHMCHK_RGRINRXNORLDB = 0x72,	// Record = BYTE
			SKCFG_VALENCE_CHECK		= 0x73,		// Record = BYTE
			SKCFG_COMPASS_ON		= 0x74,		// Record = BYTE
			SKCFG_ABBREV_TPL		= 0x75,		// Record = STRING
			SKCFG_HARD_COMPASS		= 0x76,		// Record = BYTE
			SKCFG_ATOMNUMSIZE		= 0x77,		// Record = BYTE
			SKCFG_AROMADJUST		= 0x78,		// Record = BYTE
			SKCFG_ALTSTERE			= 0x79,		// Record = BYTE
			SKCFG_VERSION			= 0x7A,		// Record = BYTE
			SKCFG_PEN_WIDTH			= 0x7B,		// Record = BYTE
			SKCFG_PEN_STYLE			= 0x7C,		// Record = BYTE
			SKCFG_PEN_COLOR			= 0x7D,		// Record = BYTE
			SKCFG_ARROW_DIR			= 0x7E,		// Record = BYTE
			SKCFG_ARROW_STYLE		= 0x7F,		// Record = BYTE
			SKCFG_TRANSPARENT		= 0x80,		// Record = BYTE
			SKCFG_FILL_STYLE		= 0x81,		// Record = BYTE
			SKCFG_FILL_COLOR		= 0x82,		// Record = BYTE
			
			SKCFG_OBJ_FONT			= 0x83,		// Record = BYTE
			SKCFG_MARKRXNCENTERS	= 0x84,		// Record = BYTE

            SKCFG_TPLPATH			= 0x85,		// Record = STRING
			SKCFG_HELPPATH			= 0x86,		// Record = STRING
			SKCFG_PLPATH			= 0x87,		// Record = STRING
			SKCFG_3D_ROTATE			= 0x88,		// Record = BYTE
			SKCFG_3D_ROTATE_ANGLE	= 0x89,		// Record = USHORT
			SKCFG_3D_MEASURE		= 0x8A,		// Record = BYTE
			SKCFG_3D_DISTANCE_DELTA	= 0x8B,		// Record = USHORT
			SKCFG_3D_ANGLE_DELTA	= 0x8C,		// Record = BYTE
			SKCFG_3D_TOLERANCE		= 0x8D,		// Record = USHORT
			SKCFG_3D_COLOR			= 0x8E,		// Record = BYTE
			SKCFG_3D_EXCLUS_IGNORE	= 0x8F,		// Record = BYTE

			SKCFG_3D_DISTDELTA_PRCNT  = 0x90,	// Record = FLOAT
			SKCFG_3D_ANGLEDELTA_PRCNT = 0x91,	// Record = FLOAT
			SKCFG_3D_TOLERANCE_PRCNT  = 0x92,	// Record = FLOAT

			SKCFG_FUSEPROMPT		= 0x93,		// Record = BYTE
			SKCFG_CTFILETOCLIPBOARD = 0x94,		// Record = BYTE
			SKCFG_POLY_SELECT		= 0x95,		// Record = BYTE
			SKCFG_PEN_RGBCOLOR		= 0x96,		// Record = SKRGB
			SKCFG_FILL_RGBCOLOR		= 0x97,		// Record = SKRGB
			SKCFG_REVERSE_VIDEO		= 0x98,		// Record = BYTE
			SKCFG_PEN_RGB2COLOR		= 0x99,		// Record = SKRGB
			SKCFG_FILL_RGB2COLOR	= 0x9A,		// Record = SKRGB
			SKCFG_WYSIWYG			= 0x9B,		// Record = BYTE
			SKCFG_ATOM_DISPHYD		= 0x9C,		// Record = BYTE
			
			SKCFG_ATOM_DISPNUM		= 0x9D,		// Record = BYTE
			SKCFG_ATOM_DISPVALN		= 0x9E,		// Record = BYTE
			SKCFG_ATOM_DISPVALU		= 0x9F,		// Record = BYTE
			SKCFG_ATOM_HPOS			= 0xA0,		// Record = BYTE
			SKCFG_ATOM_NPOS			= 0xA1,		// Record = BYTE
            SKCFG_DESTINATION		= 0xA2,		// Record = BYTE
			SKCFG_DESTMODE		    = 0xA3,		// Record = BYTE
			SKCFG_PEN_WIDTH_UNIT	= 0xA5,		// Record = BYTE
			SKCFG_HOR_TXT_ALN		= 0xA6,		// Record = BYTE
			SKCFG_VER_TXT_ALN		= 0xA7,		// Record = BYTE
			SKCFG_SUPRS_OFST		= 0xA8,		// Record = USHORT
			SKCFG_SUPRS_PCNT		= 0xA9,		// Record = FLOAT
			SKCFG_SUBS_OFST			= 0xAA,		// Record = USHORT
			SKCFG_SUBS_PCNT			= 0xAB,		// Record = FLOAT
			SKCFG_ARROW_LENGTH		= 0xAC,		// Record = USHORT
			
			SKCFG_ARROW_LEN_UNIT	= 0xAD,		// Record = BYTE
			SKCFG_COMPASS			= 0xAE,		// Record = BYTE
			SKCFG_CHMCHK_OVLAPATOMS = 0xAF,		// Record = BYTE
			SKCFG_CHMCHK_UNKNATOMSYM= 0xB0,		// Record = BYTE
			SKCFG_CHMCHK_MOLSKGROUP	= 0xB1,		// Record = BYTE
			SKCFG_CHMCHK_VERIFYRXN	= 0xB2,		// Record = BYTE
			SKCFG_CHMCHK_ATOMMAP	= 0xB3,		// Record = BYTE
			SKCFG_CHMCHK_RXNMISSRCTN= 0xB4,		// Record = BYTE
			SKCFG_CHMCHK_RXNMISSPRD = 0xB5,		// Record = BYTE
			SKCFG_CHMCHK_NONCHMOBJ	= 0xB6,		// Record = BYTE
			
			SKCFG_CHMCHK_TEXTLABL	= 0xB7,		// Record = BYTE
			SKCFG_CHMCHK_HYDRNOTSCH = 0xB8,		// Record = BYTE
			SKCFG_CHMCHK_VALENCE	= 0xB9,		// Record = BYTE
			SKCFG_CHMCHK_CTFILEWRN	= 0xBA,		// Record = BYTE
			SKCFG_CHMCHK_RXNINMOL	= 0xBB,		// Record = BYTE
            SKCFG_GENERAL_TOOLBARMSG = 0xBC,	// Record = BYTE
			SKCFG_CHEMDRAW_SHOWHYDR = 0xBD,		// Record = BYTE
			SKCFG_CHEMDRAW_HASHSPACE= 0xBE,		// Record = USHORT
			SKCFG_CHEMDRAW_HSPACE_UNIT = 0xBF,	// Record = BYTE
			SKCFG_CHEMDRAW_STBONDW  = 0xC0,		// Record = USHORT
			SKCFG_CHEMDRAW_STBONDW_UNIT= 0xC1,	// Record = BYTE
			SKCFG_CHEMDRAW_ALBLMRG  = 0xC2,		// Record = USHORT
			SKCFG_CHEMDRAW_ALBLMRG_UNIT= 0xC3,	// Record = BYTE
			SKCFG_CHEMDRAW_BONDSPACE= 0xC4,		// Record = USHORT
			SKCFG_CHEMDRAW_BONDLEN  = 0xC5,		// Record = USHORT
			SKCFG_RLGR_UNITS		= 0xC6,		// Record = BYTE
			SKCFG_CHEMDRAW_BONDLEN_UNIT = 0xC7,	// Record = BYTE
			SKCFG_THICKNESS			= 0xC8,		// Record = USHORT
			SKCFG_THICKNESS_UNIT	= 0xC9,		// Record = BYTE

			// end of preferences.
			///////////////////////////////////////////////

			SKPACKDT_ARROW_DIMENSIONS	= 0xD1,	// Record = SKPOINTSUBRECORD with Arrow-dimension-fractions stored in a point where <point> = {USHORT ush1, USHORT ush2}
			SKCFG_SEQ_SHOW_SEQBONDS		= 0xD2, // Record = BYTE
			SKCFG_SEQ_SHOW_CROSSBONDS	= 0xD3, // Record = BYTE
			SKCFG_SEQ_SHOW_BRACKETS		= 0xD4, // Record = BYTE
			SKCFG_SEQ_SHOW_LEAVINGGROUPS= 0xD5, // Record = BYTE
			SKCFG_SEQ_WRAPAT			= 0xD6, // Record = USHORT
			SKCFG_SEQ_BLOCKSIZE			= 0xD7, // Record = USHORT
			SKCFG_SEQ_DELIMITER			= 0xD8, // Record = STRING
			SKCFG_SEQ_SPACE_RESIDUES	= 0xD9, // Record = USHORT
			SKCFG_SEQ_SPACE_BLOCKS		= 0xDA, // Record = USHORT
			SKCFG_SEQ_SPACE_LINES		= 0xDB, // Record = USHORT
			SKPACKDT_ARROW_SHAFTSP		= 0xDD, // Record = SKPOINTSUBRECORD with Arrow-dimension-fractions stored in a point where <point> = {USHORT ush1, USHORT ush2}
			SKPACKDT_FRESIZE			= 0xDE,	// Record = BYTE

			// more preferences.
			SKCFG_SGROUP_HEIGHT		= 0xED, // Record = USHORT
			SKCFG_SGROUP_HEIGHT_UNIT= 0xEE, // Record = BYTE
			SKCFG_SGROUP_WIDTH		= 0xEF, // Record = USHORT
			SKCFG_SGROUP_SHOWSTARATOMS = 0xF0,// Record = BYTE
			// end more preferences

			SKPACKDT_CIRC_ARC_DRAWNASLINE	= 0xF3,		// Record = BYTE
			
			SKPACKDT_DATASGROUP_DICTIONARY	= 0x103,

			// preferences part 2

			SKPrefs = 0x10A,
        };
        #region Internal Variables
        /// <summary>
        /// Holds a BinaryWriter or a StreamWriter during an export and null otherwise; the helpers
        /// cast it to the type that matches WriterMode.
        /// </summary>
        internal object writer = null;

		/// <summary>
		/// One shared default, passed by the overloads that take no preferences object.
		/// </summary>
		static MoleculePrefs defaultMolPrefs = new MoleculePrefs();

		/// <summary>
		/// Written as the single-byte payload of the Version record that starts every non-empty
		/// output.
		/// </summary>
		internal static byte WRITERVERSION = 4;
        #endregion
    }
}
