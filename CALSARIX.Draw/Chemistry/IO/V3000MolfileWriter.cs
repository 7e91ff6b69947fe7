/*
 * Builds V3000 molfile text in StringBuilders and keeps no state between calls.
 * GenerateMolfileString either wraps a single CTAB in a molfile header or writes an rxnfile in
 * which each reaction component gets its own CTAB inside REACTANT, PRODUCT and AGENT blocks.
 * GenerateCTAB numbers atoms and written bonds from 1 in list order, and those numbers feed the
 * bond lines and the collection block. Every V30 line goes through Line, which puts eol before it,
 * adds the prefix and splits long lines. Because eol comes before each line, callers add the eol
 * that ends the text themselves.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils.Abbreviations;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Writes V3000 molfiles and rxnfiles: atoms (type, coordinates, map number, CHG, RAD, CFG,
    /// MASS, VAL, HCOUNT, RGROUPS), bonds (type, CFG, TOPO, RXCTR, STBOX), the chiral flag and an
    /// optional collection block. Lines longer than 80 characters are continued with '-'.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class V3000MolfileWriter
    {
        /// <summary>
        /// Every V30 line, and every continuation piece, starts with this 7-character prefix.
        /// </summary>
        public const string lineStart = "M  V30 ";

        /// <summary>
        /// Writes up to four decimals with the invariant culture and no trailing zeros, so 1.50000
        /// gives "1.5" and 2.0 gives "2".
        /// </summary>
        private static string N(double d) { return d.ToString("0.####", CultureInfo.InvariantCulture); }

        /// <summary>
        /// Splits text over 80 characters into 79 characters plus '-', then starts the rest with
        /// the prefix again. A 100-character line becomes 80 characters and then 7 + 21 = 28
        /// characters.
        /// </summary>
        private static void Line(StringBuilder sb, string body, string eol)
        {
            string full = lineStart + body;
            while (full.Length > 80)
            {
                sb.Append(eol).Append(full, 0, 79).Append('-');
                full = lineStart + full.Substring(79);
            }
            sb.Append(eol).Append(full);
        }

        /// <summary>
        /// "BEGIN CTAB" … "END CTAB" of a molecule, each line preceded by eol (no eol at the end).
        /// The collection, when given, names its atoms, bonds or S-groups (by collectionType) in a
        /// collection block called collectionName. selectedOnly limits the table to the fragments
        /// that hold collection members.
        /// </summary>
        public static string GenerateCTAB(Molecule mol, ArrayList collection, string collectionName, NodeProperty collectionType,
            bool selectedOnly, string eol)
        {
            StringBuilder sb = new StringBuilder();
            // A null child list is treated as an empty one.
            ArrayList atoms = mol.GetChildrenOfType(Atom.OTYPE) ?? new ArrayList();
            ArrayList bonds = mol.GetChildrenOfType(Bond.OTYPE) ?? new ArrayList();
            // Only the atoms are filtered here. Bonds drop out below once one of their end atoms
            // is gone.
            if (selectedOnly && collection != null && collection.Count > 0)
            {
                Hashtable frags = new Hashtable();
                foreach (Node n in collection)
                {
                    Node f = n.GetParent(Fragment.OTYPE);
                    if (f != null) frags[f] = f;
                }
                // When no collection member lies inside a fragment, all atoms are kept.
                if (frags.Count > 0)
                {
                    ArrayList keep = new ArrayList();
                    foreach (Atom a in atoms)
                        if (a.GetParent(Fragment.OTYPE) != null && frags.Contains(a.GetParent(Fragment.OTYPE))) keep.Add(a);
                    atoms = keep;
                }
            }
            Hashtable atomNumbers = new Hashtable();
            // Atom numbers are 1-based positions in the kept list, and bond lines and collections
            // look them up here.
            for (int i = 0; i < atoms.Count; i++) atomNumbers[atoms[i]] = i + 1;
            ArrayList written = new ArrayList();
            Hashtable bondNumbers = new Hashtable();
            // Only bonds with both end atoms numbered are written. Bond numbers count written
            // bonds alone, so when the second of three bonds is dropped, the third is numbered 2.
            foreach (Bond b in bonds)
            {
                if (b.AtomCount < 2 || !atomNumbers.Contains(b.GetAtom(0)) || !atomNumbers.Contains(b.GetAtom(1))) continue;
                written.Add(b);
                bondNumbers[b] = written.Count;
            }
            bool chiral = mol.GetChild(Chiral.OTYPE) != null;
            Line(sb, "BEGIN CTAB", eol);
            // The fifth field is the chiral flag, 1 when the molecule has a Chiral child.
            Line(sb, string.Format(CultureInfo.InvariantCulture, "COUNTS {0} {1} 0 0 {2}", atoms.Count, written.Count, chiral ? 1 : 0), eol);
            Line(sb, "BEGIN ATOM", eol);
            for (int i = 0; i < atoms.Count; i++)
                Line(sb, AtomLine((Atom)atoms[i], i + 1), eol);
            Line(sb, "END ATOM", eol);
            // The bond block is left out entirely when no bond is written.
            if (written.Count > 0)
            {
                Line(sb, "BEGIN BOND", eol);
                for (int i = 0; i < written.Count; i++)
                    Line(sb, BondLine((Bond)written[i], i + 1, atomNumbers), eol);
                Line(sb, "END BOND", eol);
            }
            if (collection != null && collection.Count > 0 && !string.IsNullOrEmpty(collectionName))
            {
                // Members are looked up in the numbering for their kind. Members without a number,
                // such as atoms outside the kept fragments, are left out and not counted; two
                // atoms numbered 1 and 3 give "ATOMS=(2 1 3)".
                Hashtable numbers = collectionType == Bond.OTYPE ? bondNumbers : atomNumbers;
                string kind = collectionType == Bond.OTYPE ? "BONDS" : collectionType == Sgroup.OTYPE ? "SGROUPS" : "ATOMS";
                // S-groups are numbered by their order among the molecule's Sgroup children.
                if (collectionType == Sgroup.OTYPE)
                {
                    numbers = new Hashtable();
                    ArrayList sgroups = mol.GetChildrenOfType(Sgroup.OTYPE);
                    if (sgroups != null) for (int i = 0; i < sgroups.Count; i++) numbers[sgroups[i]] = i + 1;
                }
                StringBuilder items = new StringBuilder();
                int count = 0;
                foreach (object o in collection)
                    if (numbers.Contains(o)) { items.Append(' ').Append(numbers[o]); count++; }
                Line(sb, "BEGIN COLLECTION", eol);
                Line(sb, collectionName + " " + kind + "=(" + count + items + ")", eol);
                Line(sb, "END COLLECTION", eol);
            }
            Line(sb, "END CTAB", eol);
            return sb.ToString();
        }

        private static string AtomLine(Atom atom, int index)
        {
            ArrayList labels = atom.GetArrayListProperty(Atom.RGROUP_LABELLOCATION);
            string name = atom.GetStringProperty(Atom.NAME);
            // An atom with R-group label locations is always written as R#, whatever its name.
            if (labels != null && labels.Count > 0) name = "R#";
            if (string.IsNullOrEmpty(name)) name = "C";
            // A name containing a space is quoted so it stays one field.
            if (name.IndexOf(' ') >= 0) name = "\"" + name + "\"";
            StringBuilder sb = new StringBuilder();
            sb.Append(index).Append(' ').Append(name);
            sb.Append(' ').Append(N(atom.Xyz.x * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
            // Coordinates are scaled to angstroms, and y is negated.
            sb.Append(' ').Append(N(-atom.Xyz.y * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
            sb.Append(' ').Append(N(atom.Xyz.z * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT));
            // The mapping number is always written, even when it is 0.
            sb.Append(' ').Append(atom.AtomAtomMappingNumber);
            if (atom.Charge != 0) sb.Append(" CHG=").Append(atom.Charge);
            // RAD is written only for values 1 to 3.
            if (atom.Radical > 0 && atom.Radical < 4) sb.Append(" RAD=").Append(atom.Radical);
            if (atom.StereoParity != 0) sb.Append(" CFG=").Append((int)atom.StereoParity);
            int isotope = atom.Isotope;
            // MASS is left out for aliased atoms and for isotope values 0 and ISOTOPE_NIM.
            // ISOTOPE_EXPLICIT writes the calculated mass; otherwise the stored difference is
            // added, so a mass of 12 with isotope 2 writes 14.
            if (isotope != 0 && isotope != Atom.ISOTOPE_NIM && atom.GetProperty(Atom.ALIAS) == null)
            {
                PTable pt = atom.ParentMoleculePTable;
                int mass = pt.InstanceAtomTypeCalcMass(pt.InstanceGetAtomTypeFromSymbol(atom.GetStringProperty(Atom.NAME)));
                sb.Append(" MASS=").Append(isotope == Atom.ISOTOPE_EXPLICIT ? mass : mass + isotope);
            }
            // A stored valence of 15 is written as -1.
            if (atom.Valence != 0) sb.Append(" VAL=").Append(atom.Valence == 15 ? -1 : atom.Valence);
            // When HydrogenCount is 0, HydrogenCount_Min is used instead.
            int h = atom.HydrogenCount == 0 ? atom.HydrogenCount_Min : atom.HydrogenCount;
            if (h != 0) sb.Append(" HCOUNT=").Append(h);
            if (atom.InversionRetentionFlag != 0) sb.Append(" INVRET=").Append(atom.InversionRetentionFlag);
            if (atom.ExactChangeFlag) sb.Append(" EXACHG=1");
            if (labels != null && labels.Count > 0)
            {
                sb.Append(" RGROUPS=(").Append(labels.Count);
                // RGROUPS lists the label count first, then each label converted to an int.
                foreach (object l in labels) sb.Append(' ').Append(Convert.ToInt32(l));
                sb.Append(')');
            }
            return sb.ToString();
        }

        private static string BondLine(Bond bond, int index, Hashtable atomNumbers)
        {
            StringBuilder sb = new StringBuilder();
            // The bond order is written as its enum number.
            int order = (int)bond.Order;
            sb.Append(index).Append(' ').Append(order).Append(' ')
              .Append(atomNumbers[bond.GetAtom(0)]).Append(' ').Append(atomNumbers[bond.GetAtom(1)]);
            int stereo = (int)bond.Stereo;
            // Stereo 1 gives CFG=1, 6 gives CFG=3, and 3 or 4 give CFG=2. Any other value writes
            // no CFG.
            int cfg = stereo == 1 ? 1 : stereo == 6 ? 3 : (stereo == 4 || stereo == 3) ? 2 : 0;
            if (cfg != 0) sb.Append(" CFG=").Append(cfg);
            if (bond.Topology != 0) sb.Append(" TOPO=").Append((int)bond.Topology);
            if (bond.ReactingCenterStatus != 0) sb.Append(" RXCTR=").Append(bond.ReactingCenterStatus);
            if (bond.Stereo_Care) sb.Append(" STBOX=1");
            return sb.ToString();
        }

        private static string Header(Molecule mol, string eol)
        {
            // The header has four lines with no trailing eol, since the CTAB's first line starts
            // with one. The program line holds the current local time in MMddyyHHmm form.
            return (mol.GetStringProperty(Molecule.NAME) ?? "") + eol
                + "  CALSARIX" + DateTime.Now.ToString("MMddyyHHmm", CultureInfo.InvariantCulture) + "2D" + eol
                + (mol.Comments ?? "") + eol
                + "  0  0  0     0  0            999 V3000";
        }

        /// <summary>A whole V3000 molfile of one molecule (header, CTAB, "M  END"), with an optional collection.</summary>
        public static string GenerateSimpleMolfileString(Molecule mol, ArrayList collection, string collectionName, NodeProperty collectionType,
            bool selectedOnly, string eol)
        {
            // The eol before M END is needed because the CTAB text does not end with one.
            return Header(mol, eol) + GenerateCTAB(mol, collection, collectionName, collectionType, selectedOnly, eol) + eol + "M  END" + eol;
        }

        /// <summary>A V3000 molfile, or a V3000 rxnfile for a reaction.</summary>
        public static string GenerateMolfileString(Molecule mol, string eol, MoleculePrefs prefs)
        {
            ArrayList components;
            int reactants, products;
            // When the molecule is not a reaction, a plain molfile is written with no collection.
            if (!MoleculeIO.GetReactionComponents(mol, out components, out reactants, out products))
                return GenerateSimpleMolfileString(mol, null, null, null, false, eol);
            StringBuilder sb = new StringBuilder();
            sb.Append("$RXN V3000").Append(eol);
            sb.Append(mol.GetStringProperty(Molecule.NAME) ?? "").Append(eol);
            sb.Append("  CALSARIX").Append(DateTime.Now.ToString("MMddyyHHmm", CultureInfo.InvariantCulture)).Append(eol);
            // The comment line gets no eol here; the COUNTS line that follows supplies one.
            sb.Append(mol.Comments ?? "");
            // Components are used in order: reactants first, then products, and the rest count as
            // agents.
            int agents = components.Count - reactants - products;
            // The agent count is written only when it is greater than 0.
            Line(sb, "COUNTS " + reactants + " " + products + (agents > 0 ? " " + agents : ""), eol);
            string[] blocks = { "REACTANT", "PRODUCT", "AGENT" };
            int[] counts = { reactants, products, agents };
            int k = 0;
            for (int b = 0; b < 3; b++)
            {
                // An empty AGENT block is skipped. REACTANT and PRODUCT blocks are always written,
                // even with no members.
                if (counts[b] == 0 && b == 2) continue;
                Line(sb, "BEGIN " + blocks[b], eol);
                for (int i = 0; i < counts[b]; i++)
                    sb.Append(GenerateCTAB((Molecule)components[k++], null, null, null, false, eol));
                Line(sb, "END " + blocks[b], eol);
            }
            sb.Append(eol).Append("M  END").Append(eol);
            return sb.ToString();
        }

        /// <summary>"TEMPLATE n class/name/alternative/" line body of an SCSR template, with NATREPLACE when known.</summary>
        public static string GetTemplateHeader(Abbreviation abbreviation, Molecule mol, int index)
        {
            StringBuilder sb = new StringBuilder();
            // Each name part is closed with '/'. The one-letter name is added only when it is set
            // and differs from the display name.
            sb.Append("TEMPLATE ").Append(index).Append(' ').Append(abbreviation.ClassName).Append('/').Append(abbreviation.DisplayName).Append('/');
            string one = abbreviation.OneLetterDisplayName;
            if (!string.IsNullOrEmpty(one) && one != abbreviation.DisplayName)
                sb.Append(one).Append('/');
            // NATREPLACE is added only when both its class and display names are set.
            if (!string.IsNullOrEmpty(abbreviation.NatreClassName) && !string.IsNullOrEmpty(abbreviation.NatreDisplayName))
                sb.Append(" NATREPLACE=").Append(abbreviation.NatreClassName).Append('/').Append(abbreviation.NatreDisplayName);
            return sb.ToString();
        }
    }
}
