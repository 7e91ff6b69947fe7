/*
 * Reads a sketch into a Molecule in one forward pass over tagged properties. readBinarySketchFile
 * reads each tag and takes the body length that UnpackDataLength stored in bodyLength. It handles
 * the tag and then always moves to the end of that body, so bodies it does not read, or reads only
 * in part, never shift the stream. An Obj tag makes the current object, and the properties after
 * it go to ReadAtomProperty, ReadBondProperty or ReadTextProperty. Begsketch and Endsketch push
 * and pop a stack of Level objects, and FinishLevel resolves bond atom indexes when a level
 * closes. Atoms, bonds, the chiral flag and texts reach the molecule only after the loop ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;
using P = CALSARIX.Draw.Chemistry.IO.SkcWriter.SkPropertiesType;
using O = CALSARIX.Draw.Chemistry.IO.SkcWriter.SkObjectsType;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Reads a binary sketch (.skc) as SkcWriter writes it, over the SkPacklib unpack primitives:
    /// a list of properties (tag, length, body); an Obj property starts an object, Begsketch and
    /// Endsketch open and close the object list of a mol object. Molecules (atoms, bonds, chiral
    /// flags), text boxes, the sketch name and the stored preferences are read. Objects of other kinds
    /// (graphics, brackets, 3D features …) are passed over and reported in Warning; the
    /// result is then -10 instead of 0. -1 means the data is not a sketch, -3 that it is empty.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Serializable]
    public class SkPack : SkPacklib
    {
        /// <summary>
        /// Gives new atoms their table holder and supplies the periodic table for Atom_type. The
        /// constructor's fallback keeps it non-null.
        /// </summary>
        private readonly IPTableHolder ptableholder;
        /// <summary>
        /// Holds the result of the most recent UnpackDataLength call. readBinarySketchFile reads it
        /// just after UnpackDataType as the length of that tag's body.
        /// </summary>
        private int bodyLength;

        /// <summary>Notice about the objects left out by the last read, or empty.</summary>
        public string Warning { get; private set; }

        /// <summary>
        /// A null holder falls back to PTable.DefaultPTableHolder, and Warning starts as an empty
        /// string rather than null.
        /// </summary>
        public SkPack(IPTableHolder pth)
        {
            ptableholder = pth ?? PTable.DefaultPTableHolder;
            Warning = string.Empty;
        }

        /// <summary>
        /// Keeps the length so the reader can later jump over the whole body, however much of it
        /// was read.
        /// </summary>
        public override int UnpackDataLength()
        {
            bodyLength = base.UnpackDataLength();
            return bodyLength;
        }

        /// <summary>One level of objects: the top of the sketch, or the object list of a mol object.</summary>
        private sealed class Level
        {
            /// <summary>
            /// Holds one entry per Obj property in stream order, including null for objects that
            /// are not kept. This keeps list positions equal to the indexes stored in bond records.
            /// </summary>
            public readonly ArrayList Items = new ArrayList();
            /// <summary>
            /// The Fragment made for the mol or subsketch object that opened this level. It is null
            /// when another kind of object opened the level, and null at the top level. It only
            /// marks the level; the molecule's fragments are rebuilt at the end.
            /// </summary>
            public Fragment Fragment;
        }

        /// <summary>
        /// Same read as the overload below, with the stored preferences discarded.
        /// </summary>
        internal int readBinarySketchFile(Molecule mol, MolByteArrayReader fk)
        {
            string pref;
            return readBinarySketchFile(mol, fk, out pref);
        }

        internal int readBinarySketchFile(Molecule mol, MolByteArrayReader fk, out string pref)
        {
            // Both outputs are reset first, so nothing from an earlier read survives a failed or
            // partial one.
            pref = string.Empty;
            Warning = string.Empty;
            // The reader must be initialised before UnpackAtEnd is asked. Input with no bytes at
            // all returns -3 before any tag is read.
            PackUnpackBinaryFileInit(fk);
            if (UnpackAtEnd())
                return -3;
            PTable ptable = ptableholder.ThePTable ?? PTable.Singleton;
            // Distinct names of left-out object kinds, in the order they were first seen.
            ArrayList skipped = new ArrayList();
            // Holds the enclosing levels. Its Count is the nesting depth, so 0 means the top of
            // the sketch.
            Stack levels = new Stack();
            Level level = new Level();
            object current = null;           // the object whose properties follow
            int currentType = -1;
            // first makes the first tag be checked against Version. ended is set by an Endsketch
            // at the top level and stops the loop.
            bool first = true, chiral = false, ended = false;
            // These collect objects from every level. They are added to mol only after the loop,
            // so a read that returns -1 partway leaves mol unchanged apart from a sketch name
            // already read.
            ArrayList atoms = new ArrayList(), bonds = new ArrayList(), texts = new ArrayList();

            while (!UnpackAtEnd() && !ended)
            {
                int tag = UnpackDataType();
                // Any first tag other than Version means the data is not a sketch.
                if (tag == INCORRECTBINARYFILEFORMAT || (first && tag != (int)P.Version))
                    return -1;
                first = false;
                long bodyStart = getPosition();
                int len = bodyLength;
                // Stops when the stored length is negative or runs past the data. For example, a
                // body starting at 100 with length 50 in 120 bytes of data returns -1 instead of
                // seeking past the end.
                if (len < 0 || bodyStart + len > fk.origLength)
                    return -1;
                switch ((P)tag)
                {
                    case P.Obj:
                        // The object kind is the first byte of the Obj body. Whatever follows it
                        // is skipped by the final repositioning.
                        currentType = UnpackByte();
                        current = null;
                        if (currentType == (int)O.atom)
                        {
                            // A new atom is carbon until an Atom_type or Atom_symbol property
                            // renames it.
                            Atom atom = new Atom(ptableholder);
                            atom.SetProperty(Atom.NAME, "C");
                            current = atom;
                        }
                        else if (currentType == (int)O.bond)
                            current = new BondData();
                        else if (currentType == (int)O.mol || currentType == (int)O.subsketch)
                            current = new Fragment();
                        else if (currentType == (int)O.chiral)
                            chiral = true;
                        else if (currentType == (int)O.text && (levels.Count == 0 || level.Fragment != null))
                            texts.Add(current = new GraphicsSkText { Transparent = false });
                        else if (levels.Count == 0 || level.Fragment != null)
                        {
                            // Kinds missing from the enum are reported by their number.
                            string name = Enum.GetName(typeof(O), (O)currentType) ?? currentType.ToString();
                            if (!skipped.Contains(name)) skipped.Add(name);
                        }
                        // Null is added too, so later objects keep their positions for the bond
                        // indexes.
                        level.Items.Add(current);
                        break;
                    case P.Begsketch:
                        levels.Push(level);
                        // The inner level belongs to the current object. Its Fragment is null
                        // unless that object is a mol or subsketch.
                        level = new Level { Fragment = current as Fragment };
                        break;
                    case P.Endsketch:
                        // An Endsketch with nothing open ends the read. Any data after it is
                        // ignored.
                        if (levels.Count == 0) { ended = true; break; }
                        // The level is finished before it is popped, so its bond records resolve
                        // against its own Items list.
                        FinishLevel(level, atoms, bonds);
                        level = (Level)levels.Pop();
                        // Clearing current stops the properties that follow from attaching to the
                        // last object of the inner list.
                        current = null;
                        break;
                    case P.Name:
                        // The name is taken only at the top level while no kept object is current,
                        // so names belonging to atoms or other objects are not taken as the sketch
                        // name.
                        if (levels.Count == 0 && current == null)
                            mol.SetProperty(Molecule.NAME, UnpackString());
                        break;
                    case P.SKPrefs:
                        if (levels.Count == 0)
                            pref = Gunzip(UnpackByteBuffer((ushort)UnpackWord()));
                        break;
                    default:
                        // Properties of objects that are not kept, or that arrive before any
                        // object, are ignored, and the repositioning below skips their bodies.
                        if (current is Atom)
                            ReadAtomProperty((Atom)current, (P)tag, len, ptable);
                        else if (current is BondData)
                            ReadBondProperty((BondData)current, (P)tag);
                        else if (current is GraphicsSkText)
                            ReadTextProperty((GraphicsSkText)current, (P)tag);
                        break;
                }
                // Every property body is skipped to its stored length, read or not.
                if (!ended)
                    setPosition(bodyStart + len);
            }
            // Atoms are added before the bonds that point at them, and texts are added last.
            foreach (Atom a in atoms) mol.AddChild(a);
            foreach (Bond b in bonds) mol.AddChild(b);
            if (chiral) mol.AddChild(new Chiral());
            foreach (GraphicsSkText t in texts) mol.AddChild(t);
            // Fragments are rebuilt from the added atoms and bonds, since the Fragment objects
            // made while reading are never added to mol.
            Fragment.RebuildFragments(mol);
            if (skipped.Count > 0)
            {
                // Any left-out kind changes the result to -10, even though everything readable has
                // been added.
                Warning = "Objects of these kinds in the sketch could not be read and were left out: " + string.Join(", ", (string[])skipped.ToArray(typeof(string)));
                return -10;
            }
            return 0;
        }

        /// <summary>Turns the bond records of a finished level into bonds between the level's atoms.</summary>
        private static void FinishLevel(Level level, ArrayList atoms, ArrayList bonds)
        {
            // Atoms are taken only from mol or subsketch levels.
            if (level.Fragment == null)
                return;   // the inner list of an atom (its label objects) is not read
            foreach (object o in level.Items)
                if (o is Atom) atoms.Add(o);
            foreach (object o in level.Items)
            {
                BondData d = o as BondData;
                // A1 and A2 are 0-based positions in Items, counting every Obj including skipped
                // ones. For Items [atom, atom, bond] with A1=0 and A2=1, the two atoms are bonded.
                // An index out of range, or one that points at something other than an atom, drops
                // the bond.
                if (d == null || d.A1 < 0 || d.A2 < 0 || d.A1 >= level.Items.Count || d.A2 >= level.Items.Count) continue;
                Atom a1 = level.Items[d.A1] as Atom, a2 = level.Items[d.A2] as Atom;
                if (a1 == null || a2 == null) continue;
                // Order and Stereo are converted to the bond enums as stored numbers. Order
                // defaults to 1 when the record had no Bond_type.
                Bond bond = new Bond((Bond.BondTypeEnum)Enum.ToObject(typeof(Bond.BondTypeEnum), d.Order),
                    (Bond.StereoBondTypeEnum)Enum.ToObject(typeof(Bond.StereoBondTypeEnum), d.Stereo));
                // A zero value leaves the new bond's own default in place.
                if (d.Topology != 0) bond.Topology = (Bond.BondTopologyEnum)Enum.ToObject(typeof(Bond.BondTopologyEnum), d.Topology);
                if (d.RxnCenter != 0) bond.ReactingCenterStatus = d.RxnCenter;
                // The bond's children are set to its two end atoms.
                bond.AddArrayOfChildren(2, new Node[] { a1, a2 });
                if (d.StereoCare) bond.Stereo_Care = true;
                bonds.Add(bond);
            }
        }

        private sealed class BondData
        {
            /// <summary>
            /// A1 and A2 start at -1, so a bond with no Bond_atoms property fails the index check
            /// and is dropped.
            /// </summary>
            public int A1 = -1, A2 = -1, Order = 1, Stereo, Topology, RxnCenter;
            public bool StereoCare;
        }

        private void ReadAtomProperty(Atom atom, P tag, int len, PTable ptable)
        {
            switch (tag)
            {
                case P.Atom_coords:
                    // Sketch coordinates are turned back into object units through SkcWriter's
                    // conversion functions.
                    atom.Xyz.x = SkcWriter.skx2objx((float)UnpackFloat());
                    atom.Xyz.y = SkcWriter.sky2objy((float)UnpackFloat());
                    break;
                case P.Atom_zcoord: atom.Xyz.z = SkcWriter.skz2objz((float)UnpackFloat()); break;
                case P.Atom_type:
                    // Only a 2-byte type body is read. Types outside 1 to 199 leave the atom's
                    // current name.
                    if (len == 2)
                    {
                        int type = UnpackWord();
                        if (type > 0 && type < 200)
                            atom.SetProperty(Atom.NAME, ptable.InstanceGetAtomSymbolFromType(type));
                    }
                    break;
                case P.Atom_symbol: atom.SetProperty(Atom.NAME, UnpackString()); break;
                case P.Atom_alias: atom.Alias = UnpackString(); break;
                // The stored byte is offset by 16, so 17 gives charge +1 and 14 gives -2.
                case P.Atom_chg: atom.Charge = UnpackByte() - 16; break;
                case P.Atom_rad: atom.Radical = UnpackByte(); break;
                case P.Atom_msdif:
                    // The byte is offset by 19, so 21 gives a mass difference of +2. A byte of 0
                    // gives -19, which marks an explicit isotope.
                    int msdif = UnpackByte() - 19;
                    atom.Isotope = msdif == -19 ? Atom.ISOTOPE_EXPLICIT : msdif;
                    break;
                case P.Atom_valence: atom.Valence = UnpackByte(); break;
                // The flag carries no value; its presence alone sets the hydrogen count to -1.
                case P.Atom_h0bit: atom.HydrogenCount = -1; break;
                case P.Atom_number: atom.Number = UnpackWord(); break;
                case P.Atom_aamap_num: atom.AtomAtomMappingNumber = UnpackWord(); break;
                case P.Atom_rxn_stereo: atom.InversionRetentionFlag = UnpackByte(); break;
                case P.Atom_exact_change: atom.ExactChangeFlag = true; break;
            }
        }

        private void ReadBondProperty(BondData bond, P tag)
        {
            switch (tag)
            {
                // The two atom positions are read as words, in order.
                case P.Bond_atoms: bond.A1 = UnpackWord(); bond.A2 = UnpackWord(); break;
                case P.Bond_type: bond.Order = UnpackByte(); break;
                case P.Bond_stereo_type: bond.Stereo = UnpackByte(); break;
                case P.Bond_qtopo: bond.Topology = UnpackByte(); break;
                case P.Bond_rxncenter: bond.RxnCenter = UnpackByte(); break;
                case P.Bond_stereo_care: bond.StereoCare = true; break;
            }
        }

        /// <summary>A property of a text object, as GraphicsSkText.Write writes it.</summary>
        private void ReadTextProperty(GraphicsSkText text, P tag)
        {
            switch (tag)
            {
                // Two points are read: the first is stored at index 0 and the second at index 1.
                case P.Obj_coords: text.Coords = new[] { UnpackPoint(), UnpackPoint() }; break;
                // The length word is masked to 16 bits, so the byte count is always between 0 and
                // 65535.
                case P.CALSARIXEditRTFOrPartColortext: text.rtf_text = DrawUtil.Encoding.GetString(UnpackByteBuffer(UnpackWord() & 0xFFFF)); break;
                case P.CALSARIXEdittext: text.rtf_text = ReadEditText(text); break;
                case P.Pen_RGB2Color: text.PenColor = UnpackColor(); break;
                case P.Fill_RGB2Color: text.FillColor = UnpackColor(); break;
                case P.Transparent: text.Transparent = true; break;
            }
        }

        /// <summary>
        /// The CALSARIXEdittext record of SkcWriter.writeCALSARIXTextProperty (styles and symbols as
        /// SkcTextLib makes them from RTF), turned back into RTF by CDXText with the style bits mapped
        /// to CDX's: bold 1, italic 2, underline 4, superscript 8, subscript 16; formula 32 on every
        /// style is the box's formula mode. Sizes are tenths of a point; a size the RTF left out is 12 pt.
        /// </summary>
        private string ReadEditText(GraphicsSkText text)
        {
            // The ordering matters: the fields below are read in the exact order they follow in
            // the record.
            UnpackWord();                      // record size
            UnpackPtrSkip(12);
            int symbolCount = UnpackLong(), styleCount = UnpackLong(), wrap = UnpackLong(), align = UnpackWord();
            // AutoResizeFlag is set only when wrap is exactly 0xC000; any other value clears it.
            text.AutoResizeFlag = wrap == 0xC000;
            // The bit 2 flag takes precedence over the bit 4 flag. When neither is set, the box
            // keeps its existing alignment.
            if ((align & 2) != 0) text.text_align_type = TextAlignType.Center;
            else if ((align & 4) != 0) text.text_align_type = TextAlignType.Right;
            Dictionary<uint, Font> fonts = new Dictionary<uint, Font>();   // one id per font: CDXText lists each Font.Name once
            List<string> names = new List<string>();
            CDXText.FontStyle[] styles = new CDXText.FontStyle[styleCount];
            // formula starts true only when there are styles. It is then and-ed over every style,
            // so a single style without the formula bit turns formula mode off.
            bool formula = styleCount > 0;
            for (int i = 0; i < styleCount; i++)
            {
                // Font names fill fixed 32-byte fields ending at the first zero byte. A name with
                // no zero byte uses all 32 bytes.
                byte[] name = UnpackByteBuffer(32);
                int end = Array.IndexOf(name, (byte)0);
                int emphasis = UnpackByte(), size = UnpackWord();
                formula &= (emphasis & SkcWriter.CALSARIX_FONT_FORMULA) != 0;
                // The low three emphasis bits pass through unchanged. Superscript is checked
                // first, so it wins when both superscript and subscript are set.
                uint type = (uint)(emphasis & 7) | ((emphasis & SkcWriter.CALSARIX_FONT_SUPERSCRIPT) != 0 ? CDXText.CDXSuperscript
                    : (emphasis & SkcWriter.CALSARIX_FONT_SUBSCRIPT) != 0 ? CDXText.CDXSubscript : 0);
                Font font = new Font(Encoding.Default.GetString(name, 0, end < 0 ? 32 : end), 10);   // a font not installed gives its substitute's name
                // Fonts are matched by their resolved name. The id is that name's position in
                // names and also its key in fonts; a duplicate Font is disposed at once.
                int id = names.IndexOf(font.Name);
                if (id >= 0) font.Dispose();
                else { fonts[(uint)(id = names.Count)] = font; names.Add(font.Name); }
                // Tenths of a point are rounded to whole points with a minimum of 1. For example,
                // 120 gives 12, 4 gives 1, and a size of 0 or less gives 12.
                styles[i] = new CDXText.FontStyle((uint)id, type, size > 0 ? (uint)Math.Max(1, Math.Round(size / 10.0)) : 12, 0);
            }
            // The text holds one byte per symbol, so only the low byte of each symbol word is
            // kept.
            CDXText cdx = new CDXText(0, 0) { Text = new byte[symbolCount] };
            for (int i = 0, last = -1; i < symbolCount; i++)
            {
                // The style index comes from the high byte, masked with TE_STYLE_BITS.
                int symbol = UnpackWord(), style = (symbol >> 8) & SkcTextLib.TE_STYLE_BITS;
                cdx.Text[i] = (byte)symbol == SkcTextLib.EOLN ? (byte)13 : (byte)symbol;   // a line break (\par) is CDX's 13
                // A run starts only where the style changes. For styles 0, 0, 1 the runs start at
                // 0 and 2. An index of styleCount or more adds no run, and the previous run
                // continues.
                if (style != last && style < styleCount) cdx.AddStyleRun((uint)i, styles[last = style]);
            }
            text.formula_mode = formula;
            // The fonts map is keyed by the ids stored in the runs. The fonts are disposed only
            // after the RTF has been built.
            string rtf = cdx.GetRTF(fonts);
            foreach (Font font in fonts.Values) font.Dispose();
            return rtf;
        }

        /// <summary>
        /// The data is decoded as UTF-8. Data that is not valid gzip gives an empty string instead
        /// of an exception.
        /// </summary>
        private static string Gunzip(byte[] data)
        {
            try
            {
                using (GZipStream gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                using (StreamReader r = new StreamReader(gz, Encoding.UTF8))
                    return r.ReadToEnd();
            }
            catch (InvalidDataException)
            {
                return string.Empty;
            }
        }
    }
}
