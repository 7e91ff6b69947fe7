/*
 * Parses the V3000 connection-table dialect of molfiles and rxnfiles into the program's Molecule
 * node tree. Small helpers walk to each "M  V30" line, strip the prefix, join continued lines, and
 * split the text into tokens and KEY=VALUE pairs. ReadCtab loops over these logical lines,
 * tracking the current BEGIN/END block, builds atoms and bonds, then rescales the coordinates and
 * attaches everything to the molecule and, for reactions, to a component Fragment.
 * ReadV3000Rxnfile calls ReadCtab once per CTAB inside the REACTANT, PRODUCT and AGENT blocks, and
 * every call advances the same shared reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Reads the V3000 connection table (the "M  V30" lines) of a molfile or rxnfile. Called by
    /// MoleculeReaderMolfile when the counts line or the $RXN line says V3000. Atoms (type,
    /// coordinates, map number, CHG, RAD, CFG, MASS, VAL, HCOUNT, RGROUPS), bonds (type, CFG,
    /// TOPO, RXCTR, STBOX), the chiral flag and the highlighted atoms (MDLV30/HILITE collection) are read;
    /// other blocks are passed over.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class MoleculeReaderV3000Molfile
    {
        /// <summary>
        /// The V2000 reader that supplies the atom table holder for new atoms and the rxnfile
        /// header parsing.
        /// </summary>
        private readonly MoleculeReaderMolfile v2000;
        /// <summary>
        /// Seven characters including the trailing space; Body strips exactly this much from each
        /// physical line.
        /// </summary>
        private const string Prefix = "M  V30 ";

        public MoleculeReaderV3000Molfile(MoleculeReaderMolfile reader)
        {
            v2000 = reader;
        }

        /// <summary>Moves to the next "M  V30" line; false at the end of the data or at "M  END".</summary>
        public bool AdvanceToNextV3000Line(MolGenericArrayReader reader)
        {
            // Lines without the V30 prefix are skipped; "M  END" returns false, so the callers'
            // read loops stop there.
            while (reader.AdvanceToNextLine())
            {
                string line = reader.CurLineAsString;
                if (line.StartsWith("M  END"))
                    return false;
                if (line.StartsWith("M  V30"))
                    return true;
            }
            // Running out of data also returns false, and NextLogicalLine then yields null, which
            // ReadCtab treats as a failed read.
            return false;
        }

        /// <summary>The current V3000 line without its prefix, with continued lines ('-' at the end) joined.</summary>
        private string LogicalLine(MolGenericArrayReader reader)
        {
            string line = Body(reader.CurLineAsString);
            // A trailing '-' is dropped and the next physical line's body is appended, e.g. "M
            // V30 1 C 0 0 0 0 -" then "M  V30 CHG=1" gives "1 C 0 0 0 0 CHG=1"; the next physical
            // line is taken as is, without checking its prefix.
            while (line.EndsWith("-") && reader.AdvanceToNextLine())
                line = line.Substring(0, line.Length - 1) + Body(reader.CurLineAsString);
            return line.Trim();
        }

        private static string Body(string line)
        {
            // A line of exactly "M  V30 " yields a single space and a bare "M  V30" yields an
            // empty string, both of which Trim in LogicalLine reduces to empty.
            return line.Length > Prefix.Length ? line.Substring(Prefix.Length) : (line.Length > 6 ? line.Substring(6) : string.Empty);
        }

        private string NextLogicalLine(MolGenericArrayReader reader)
        {
            // Null marks the end of the V3000 data for the read loops.
            return AdvanceToNextV3000Line(reader) ? LogicalLine(reader) : null;
        }

        /// <summary>Splits a V3000 line into tokens; quoted tokens and parenthesised lists stay whole.</summary>
        internal static List<string> Tokens(string line)
        {
            List<string> result = new List<string>();
            int i = 0;
            while (i < line.Length)
            {
                while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
                if (i >= line.Length) break;
                int start = i, depth = 0;
                bool quoted = false;
                // Whitespace ends a token only outside quotes and parentheses, so "1 C 0 0 0 0
                // RGROUPS=(2 1 2)" gives seven tokens, the last "RGROUPS=(2 1 2)"; an unclosed '('
                // or '"' runs the token to the end of the line.
                while (i < line.Length && (quoted || depth > 0 || !char.IsWhiteSpace(line[i])))
                {
                    char c = line[i];
                    if (c == '"') quoted = !quoted;
                    else if (!quoted && c == '(') depth++;
                    else if (!quoted && c == ')') depth--;
                    i++;
                }
                result.Add(line.Substring(start, i - start));
            }
            return result;
        }

        private static Dictionary<string, string> Keywords(List<string> tokens, int from)
        {
            // Keys match case-insensitively; a repeated key keeps its last value, and tokens with
            // no '=' or starting with '=' are skipped.
            Dictionary<string, string> kv = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = from; i < tokens.Count; i++)
            {
                int eq = tokens[i].IndexOf('=');
                if (eq > 0)
                    kv[tokens[i].Substring(0, eq)] = tokens[i].Substring(eq + 1);
            }
            return kv;
        }

        /// <summary>
        /// Both parse with the invariant culture and throw on malformed numbers; nothing here
        /// catches that, so the exception leaves the reader methods.
        /// </summary>
        private static int Int(string s) { return int.Parse(s, CultureInfo.InvariantCulture); }
        private static double Dbl(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>Reads "BEGIN CTAB" … "END CTAB" (the reader is on the BEGIN CTAB line) into m.</summary>
        public MoleculeIO.CTReadReport ReadV3000Molfile(Molecule m, MolGenericArrayReader reader)
        {
            return ReadCtab(m, reader, null);
        }

        private MoleculeIO.CTReadReport ReadCtab(Molecule m, MolGenericArrayReader reader, Fragment frag)
        {
            // Precondition: the reader is on the BEGIN CTAB line; anything else fails before the
            // molecule is touched.
            string line = LogicalLine(reader);
            if (!line.StartsWith("BEGIN CTAB", StringComparison.OrdinalIgnoreCase))
                return MoleculeIO.CTReadReport.Fail;
            m.SetProperty(Molecule.VERSION, "V3000");
            List<Atom> atoms = new List<Atom>();
            Dictionary<int, Atom> atomByIndex = new Dictionary<int, Atom>();
            ArrayList bonds = new ArrayList();
            bool chiral = false;
            // block holds the upper-cased name of the current block; hilite holds the raw ATOMS
            // value of the highlight collection.
            string block = null, hilite = null;
            PTable ptable = m.MoleculePTable;
            while ((line = NextLogicalLine(reader)) != null)
            {
                if (line.StartsWith("END CTAB", StringComparison.OrdinalIgnoreCase))
                    break;
                if (line.StartsWith("BEGIN ", StringComparison.OrdinalIgnoreCase))
                {
                    // "BEGIN ATOM" gives "ATOM"; any END line resets block to null, so blocks are
                    // not tracked as nested.
                    block = line.Substring(6).Trim().ToUpperInvariant();
                    continue;
                }
                if (line.StartsWith("END ", StringComparison.OrdinalIgnoreCase))
                {
                    block = null;
                    continue;
                }
                List<string> t = Tokens(line);
                if (t.Count == 0) continue;
                if (block == null && t[0].Equals("COUNTS", StringComparison.OrdinalIgnoreCase))
                {
                    // t[0] is "COUNTS", so t[5] is the fifth count, the chiral flag; "COUNTS 6 6 0
                    // 0 1" sets chiral.
                    chiral = t.Count > 5 && t[5] == "1";
                }
                else if (block == "ATOM" && t.Count >= 6)
                {
                    Atom atom = CreateAtom(t, ptable);
                    atoms.Add(atom);
                    // Atoms are keyed by their index in the file so bonds and the highlight list
                    // can refer to them; a repeated index replaces the map entry while both atoms
                    // stay in the list.
                    atomByIndex[Int(t[0])] = atom;
                }
                else if (block == "BOND" && t.Count >= 4)
                {
                    Bond bond = CreateBond(t, atomByIndex);
                    // A bond naming an atom index not yet read is dropped without a report.
                    if (bond != null) bonds.Add(bond);
                }
                else if (block == "COLLECTION" && t[0].Equals("MDLV30/HILITE", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the ATOMS value is kept; a later highlight line replaces an earlier
                    // one.
                    Keywords(t, 1).TryGetValue("ATOMS", out hilite);
                }
            }
            // Null here means the data or "M  END" came before END CTAB.
            if (line == null)
                return MoleculeIO.CTReadReport.Fail;

            bool threeD = false;
            // The structure counts as 3D as soon as any atom has a nonzero z.
            foreach (Atom a in atoms)
                if (a.Xyz.z != 0.0) { threeD = true; break; }
            if (threeD) m.IsAModel = true;
            foreach (Atom a in atoms)
            {
                // OriginalCoords keep the file's values before the rescaling below.
                if (threeD) a.OriginalCoords = new Point3d(a.Xyz);
                a.Xyz.x = a.Xyz.x / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                // All three axes are divided by the same factor, and y also changes sign.
                a.Xyz.y = -(a.Xyz.y / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT);
                a.Xyz.z = a.Xyz.z / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
            }
            // An empty CTAB still leaves a NoStruct child in the molecule.
            if (atoms.Count == 0)
                m.AddChild(new NoStruct(NoStruct.OTYPE));
            ArrayList atomList = new ArrayList(atoms);
            // The same atom and bond lists go to the molecule and, for a reaction component, to
            // its fragment as well.
            m.AddArrayListOfChildren(Atom.OTYPE, atomList, frag != null);
            m.AddArrayListOfChildren(Bond.OTYPE, bonds, frag != null);
            Molecule owner = m;
            if (frag != null)
            {
                frag.AddArrayListOfChildren(Atom.OTYPE, atomList, false);
                frag.AddArrayListOfChildren(Bond.OTYPE, bonds, false);
                // From here the highlight, chiral and stereo-group children go to owner, the
                // fragment when there is one.
                owner = frag;
            }
            if (hilite != null)
            {
                // ATOMS=(n i1 i2 …): the highlighted atoms
                ArrayList lit = new ArrayList();
                // "(3 1 4 5)" splits to ["3","1","4","5"]; the leading count is skipped, so atoms
                // 1, 4 and 5 are highlighted, and unknown indices are ignored.
                string[] parts = hilite.Trim('(', ')').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 1; i < parts.Length; i++) { Atom a; if (atomByIndex.TryGetValue(Int(parts[i]), out a)) lit.Add(a); }
                owner.AddHighlightChildren(lit, false);
            }
            if (chiral)
            {
                owner.AddChild(new Chiral());
                // Inside a fragment the Chiral node is also added as a child of the molecule.
                if (frag != null) m.AddChild(owner.GetChild(Chiral.OTYPE));
                // With the chiral flag set, stereo centres go in an absolute group; otherwise in
                // an implicit AND group.
                MoleculeReaderMolfile.AddAbsGroup(owner);
            }
            else
            {
                MoleculeReaderMolfile.AddImplicitAndGroup(owner);
            }
            return threeD ? MoleculeIO.CTReadReport.Exist3D : MoleculeIO.CTReadReport.Success;
        }

        private Atom CreateAtom(List<string> t, PTable ptable)
        {
            // Token layout: index, type, x, y, z, map number, then keywords from t[6]; the ptable
            // argument is used only for MASS.
            Atom atom = new Atom(v2000.ptableholder);
            string name = t[1].Trim('"');
            Dictionary<string, string> kv = Keywords(t, 6);
            atom.Xyz.x = Dbl(t[2]);
            atom.Xyz.y = Dbl(t[3]);
            atom.Xyz.z = Dbl(t[4]);
            string rgroups;
            if (kv.TryGetValue("RGROUPS", out rgroups))
            {
                // RGROUPS=(n r1 r2 …): an R-group atom with these labels.
                string[] parts = rgroups.Trim('(', ')').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                ArrayList labels = new ArrayList();
                for (int i = 1; i < parts.Length; i++) labels.Add(Int(parts[i]));
                atom.SetProperty(Atom.RGROUP_LABELLOCATION, labels);
                // "RGROUPS=(2 1 3)" stores the labels [1, 3] after skipping the count, and the
                // atom's name becomes "R".
                name = "R";
            }
            atom.SetProperty(Atom.NAME, name);
            int aamap = Int(t[5]);
            // A map number of zero leaves the atom unmapped.
            if (aamap > 0) atom.AtomAtomMappingNumber = aamap;
            string v;
            if (kv.TryGetValue("CHG", out v) && Int(v) != 0) atom.Charge = Int(v);
            if (kv.TryGetValue("RAD", out v) && Int(v) != 0) atom.Radical = Int(v);
            if (kv.TryGetValue("CFG", out v) && Int(v) != 0) atom.Stereo_Config = Int(v);
            // VAL=-1 is stored as 15; other nonzero values are stored unchanged.
            if (kv.TryGetValue("VAL", out v) && Int(v) != 0) atom.Valence = Int(v) == -1 ? 15 : Int(v);
            if (kv.TryGetValue("HCOUNT", out v) && Int(v) != 0)
            {
                atom.HydrogenCount = Int(v);
                // HCOUNT sets both the hydrogen count and its minimum to the same value.
                atom.HydrogenCount_Min = Int(v);
            }
            if (kv.TryGetValue("INVRET", out v) && Int(v) != 0) atom.InversionRetentionFlag = Int(v);
            if (kv.TryGetValue("EXACHG", out v) && Int(v) != 0) atom.ExactChangeFlag = true;
            if (kv.TryGetValue("MASS", out v))
            {
                int mass = Int(v);
                int natural = ptable.InstanceAtomTypeCalcMass(ptable.InstanceGetAtomTypeFromSymbol(name));
                // MASS equal to the table's mass for the symbol gives ISOTOPE_EXPLICIT, otherwise
                // the difference: with a table mass of 12, MASS=13 stores 1.
                atom.Isotope = mass == natural ? Atom.ISOTOPE_EXPLICIT : mass - natural;
            }
            return atom;
        }

        private static Bond CreateBond(List<string> t, Dictionary<int, Atom> atomByIndex)
        {
            Atom a1, a2;
            // Token layout: index, type, first atom, second atom, then keywords from t[4]; an
            // unknown atom index returns null.
            if (!atomByIndex.TryGetValue(Int(t[2]), out a1) || !atomByIndex.TryGetValue(Int(t[3]), out a2))
                return null;
            int order = Int(t[1]);
            Dictionary<string, string> kv = Keywords(t, 4);
            string v;
            int stereo = 0;
            if (kv.TryGetValue("CFG", out v))
            {
                // V3000 CFG: 1 wedge, 2 either, 3 hash; the V2000 codes are 1, 4 (3 on a double bond), 6.
                int cfg = Int(v);
                // Traced: CFG=1 gives 1, CFG=3 gives 6, CFG=2 gives 3 on a double bond and 4
                // otherwise, and any other value gives 0.
                stereo = cfg == 1 ? 1 : cfg == 3 ? 6 : cfg == 2 ? (order == 2 ? 3 : 4) : 0;
            }
            // The bond type enum is built from the file's numeric type as is.
            Bond bond = new Bond((Bond.BondTypeEnum)Enum.ToObject(typeof(Bond.BondTypeEnum), order),
                (Bond.StereoBondTypeEnum)Enum.ToObject(typeof(Bond.StereoBondTypeEnum), stereo));
            if (kv.TryGetValue("TOPO", out v) && Int(v) != 0)
                bond.Topology = (Bond.BondTopologyEnum)Enum.ToObject(typeof(Bond.BondTopologyEnum), Int(v));
            if (kv.TryGetValue("RXCTR", out v) && Int(v) != 0)
                bond.ReactingCenterStatus = Int(v);
            // Both atoms become the bond's children, in file order.
            bond.AddArrayOfChildren(2, new Node[] { a1, a2 });
            // A nonzero STBOX marks the bond's stereo as cared for.
            if (kv.TryGetValue("STBOX", out v) && Int(v) != 0)
                bond.Stereo_Care = true;
            return bond;
        }

        /// <summary>
        /// Reads a V3000 rxnfile (the reader is on the "$RXN V3000" line): header, COUNTS and the
        /// REACTANT, PRODUCT and AGENT blocks, each with one CTAB per component. The reaction is
        /// built like the V2000 one: an arrow holding a container Fragment per side.
        /// </summary>
        public bool ReadV3000Rxnfile(Molecule m, MolGenericArrayReader reader, out MoleculeIO.CTReadReport result)
        {
            result = MoleculeIO.CTReadReport.Fail;
            // Moves off the "$RXN V3000" line before the header is read.
            reader.AdvanceToNextLine();
            v2000.ReadRxnfileHeader(m, reader);
            ReactionArrow arrow = new ReactionArrow();
            // The arrow gets fixed start and end points, and Layout is set.
            arrow.StartCoordinate = new Point3d(1.0, 0.0, 0.0);
            arrow.EndCoordinate = new Point3d(1.5, 0.0, 0.0);
            arrow.Layout = true;
            Fragment reactants = new Fragment(), products = new Fragment();
            Fragment agents = null;
            // Each side's container is a child of both the arrow and the molecule.
            arrow.AddChild(reactants);
            arrow.AddChild(products);
            m.AddChild(reactants);
            m.AddChild(products);
            m.AddChild(arrow);
            Fragment container = null;
            // Components are numbered from 0 in file order across all sides.
            int component = 0;
            bool threeD = false;
            string line;
            while ((line = NextLogicalLine(reader)) != null)
            {
                string upper = line.ToUpperInvariant();
                if (upper.StartsWith("BEGIN REACTANT")) container = reactants;
                else if (upper.StartsWith("BEGIN PRODUCT")) container = products;
                else if (upper.StartsWith("BEGIN AGENT"))
                {
                    // The agent container is created on the first AGENT block and reused by any
                    // later one.
                    if (agents == null)
                    {
                        agents = new Fragment();
                        agents.IsReagent = true;
                        arrow.AddChild(agents);
                        m.AddChild(agents);
                    }
                    container = agents;
                }
                else if (upper.StartsWith("END REACTANT") || upper.StartsWith("END PRODUCT") || upper.StartsWith("END AGENT"))
                    container = null;
                else if (upper.StartsWith("BEGIN CTAB") && container != null)
                {
                    ArrayList existing = container.GetChildrenOfType(Fragment.OTYPE);
                    // From the second reactant or product onward a plus sign goes before the new
                    // component; agents never get one.
                    if (existing != null && existing.Count > 0 && container != agents)
                    {
                        ReactionPlus plus = new ReactionPlus();
                        m.AddChild(plus);
                        container.AddChild(plus);
                    }
                    Fragment frag = new Fragment();
                    frag.IsGroup = true;
                    if (container == agents) frag.IsReagent = true;
                    container.AddChild(frag);
                    m.AddChild(frag);
                    frag.Component_Num = component++;
                    // ReadCtab starts on this BEGIN CTAB line and leaves the reader on its END
                    // CTAB line.
                    MoleculeIO.CTReadReport r = ReadCtab(m, reader, frag);
                    // On failure result stays Fail, and the nodes already attached to the molecule
                    // are left there.
                    if (r == MoleculeIO.CTReadReport.Fail) return false;
                    if (r == MoleculeIO.CTReadReport.Exist3D) threeD = true;
                }
            }
            // Sides with no CTAB still end in success; 3D is reported if any component was 3D.
            result = threeD ? MoleculeIO.CTReadReport.Exist3D : MoleculeIO.CTReadReport.Success;
            return true;
        }

        /// <summary>Puts each stereo centre of the molecule in an absolute stereo group.</summary>
        public static void AddAbsGroup(Molecule molecule)
        {
            // Delegates to the V2000 reader's implementation.
            MoleculeReaderMolfile.AddAbsGroup(molecule);
        }
    }
}
