// CaldaDexAPIHelper: the bridge from CaldaDexAPIIO to the CytaTor wrapper (native ppchemapi).
// Written from its callers in Chemistry/IO/CaldaDexAPIIO.cs: only the members they use.
// Text in and out is molfile (SDFile_String) or rxnfile (RXNFile_String); every job is done by a CytaTor object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CALSARIX.Draw.Foundation.CaldaDexAPI
{
    using CytaTor;

    /// <summary>
    /// Every public call parses its string input into a fresh native molecule or reaction, does one
    /// job with short-lived CytaTor objects and returns the result as text or values. Only the file
    /// paths, the template directory, the blocked-connection count, the last element table and the
    /// two search maps persist between calls.
    /// </summary>
    public static class CaldaDexAPIHelper
    {
        /// <summary>
        /// Short aliases for the molfile and rxnfile string formats. Every structure written here
        /// uses them unless a caller asks for SMILES or HELM.
        /// </summary>
        const MolIO.FormatType SD = MolIO.FormatType.SDFile_String, RXN = MolIO.FormatType.RXNFile_String;

        /// <summary>
        /// HELM monomer, SCSR template and map file paths. HelmIO adds each one whose file exists,
        /// so an unset or missing path is skipped rather than raising an error here.
        /// </summary>
        public static string MonomersFilePath { get; set; }
        public static string ScsrFilePath { get; set; }
        public static string HelmScsrMapFilePath { get; set; }
        public static string CentralLibMonomersFilePath { get; set; }
        public static string CentralLibScsrFilePath { get; set; }
        public static string CentralLibHelmScsrMapFilePath { get; set; }
        /// <summary>
        /// Template for the Cheshire clean, passed on only when the file exists.
        /// </summary>
        public static string CheshireTemplatePath { get; set; }
        static string _templateDir;
        /// <summary>
        /// Null until SetNumBlockedConnections is called; Calc applies the value to each new
        /// property calculator only once it has been set.
        /// </summary>
        static int? _numBlocked;
        /// <summary>
        /// Path of the element table last loaded. Tables uses it to avoid loading the same file
        /// again through the factory-wide call.
        /// </summary>
        static string _ptableLoaded;

        public static void SetScitegicTemplateDirectory(string dir) { _templateDir = dir; }
        public static void SetNumBlockedConnections(int numConn) { _numBlocked = numConn; }

        /// <summary>True when the native library answers (a missing library or entry point gives false).</summary>
        public static bool IsAvailable
        {
            // Any exception, such as a missing native library or entry point, counts as
            // unavailable.
            get { try { CytaTorFactory.GetVersionNumbers(); return true; } catch (Exception) { return false; } }
        }

        /// <summary>
        /// Joins every number GetVersionNumbers returns with dots, one part per number.
        /// </summary>
        public static string Version { get { return string.Join(".", CytaTorFactory.GetVersionNumbers()); } }

        #region plumbing
        /// <summary>
        /// Parses the text in the given format into a new molecule, runs f, then disposes both the
        /// MolIO and the molecule. f must therefore return a plain result such as a string or
        /// number, never the molecule itself.
        /// </summary>
        static T OnMol<T>(string molfile, MolIO.FormatType type, Func<MolIO, Molecule, T> f)
        {
            using (MolIO io = NewIO())
            using (Molecule m = CytaTorFactory.CreateMolecule())
            {
                io.ReadMolecule(molfile, type, m);
                return f(io, m);
            }
        }
        static T OnMol<T>(string molfile, Func<MolIO, Molecule, T> f) { return OnMol(molfile, SD, f); }

        /// <summary>
        /// The same parse, run and dispose pattern for reactions.
        /// </summary>
        static T OnRxn<T>(string rxnfile, MolIO.FormatType type, Func<MolIO, Reaction, T> f)
        {
            using (MolIO io = NewIO())
            using (Reaction r = CytaTorFactory.CreateReaction())
            {
                io.ReadReaction(rxnfile, type, r);
                return f(io, r);
            }
        }
        static T OnRxn<T>(string rxnfile, Func<MolIO, Reaction, T> f) { return OnRxn(rxnfile, RXN, f); }

        /// <summary>The reaction's reactants then products, each as its own molecule (disposed after f).</summary>
        static List<T> EachPart<T>(Reaction r, Func<Molecule, T> f)
        {
            var res = new List<T>();
            // Each component is disposed straight after f runs on it. The order, reactants first
            // then products, is what RxnText splits on and what the index offsets in this class
            // add up over.
            for (int i = 0; i < r.GetNumReactants(); i++) using (Molecule m = r.GetReactant(i)) res.Add(f(m));
            for (int i = 0; i < r.GetNumProducts(); i++) using (Molecule m = r.GetProduct(i)) res.Add(f(m));
            return res;
        }

        /// <summary>Per-component values written "r1 + r2 > p1".</summary>
        static string RxnText(string rxnfile, Func<Molecule, string> f)
        {
            // For example, two reactants and one product with values a, b and c give "a + b > c";
            // a reaction with no products ends in " > ".
            return OnRxn(rxnfile, (io, r) =>
            {
                int nr = r.GetNumReactants();
                List<string> parts = EachPart(r, f);
                return string.Join(" + ", parts.Take(nr)) + " > " + string.Join(" + ", parts.Skip(nr));
            });
        }

        static MolIO NewIO()
        {
            return CytaTorFactory.CreateMolIO();
        }

        /// <summary>A MolIO set up with the HELM monomer, template and map files that exist.</summary>
        static MolIO HelmIO()
        {
            MolIO io = NewIO();
            // Both the main and the central-library paths are tried. File.Exists is false for
            // null, so unset properties are simply skipped.
            foreach (string f in new[] { MonomersFilePath, CentralLibMonomersFilePath }) if (File.Exists(f)) io.AddHELMMonomersFile(f);
            foreach (string f in new[] { ScsrFilePath, CentralLibScsrFilePath }) if (File.Exists(f)) io.AddHELMSCSRTemplatesFile(f);
            foreach (string f in new[] { HelmScsrMapFilePath, CentralLibHelmScsrMapFilePath }) if (File.Exists(f)) io.AddHELMSCSRMapFile(f);
            return io;
        }

        static T Calc<T>(Molecule m, Func<MolPropCalc, T> f)
        {
            // Creates a new calculator for each call and disposes it after f. The
            // blocked-connection count is the only setting carried over from static state.
            using (MolPropCalc c = CytaTorFactory.CreateMolPropCalc())
            {
                if (_numBlocked.HasValue) c.SetNumBlockedConnections(_numBlocked.Value);
                return f(c);
            }
        }

        static T Check<T>(Func<StructureChecker, T> f)
        {
            using (StructureChecker c = CytaTorFactory.CreateStructureChecker()) return f(c);
        }

        static void Coords(Molecule m) { using (Calc2DCoords c = NewCoords()) c.Calculate2DCoords(m); }
        static void Coords(Reaction r) { using (Calc2DCoords c = NewCoords()) c.Calculate2DCoords(r); }
        static Calc2DCoords NewCoords()
        {
            Calc2DCoords c = CytaTorFactory.CreateCalc2DCoords();
            // The template directory is passed only when it is set and exists, so a stale path is
            // never handed to the calculator.
            if (!string.IsNullOrEmpty(_templateDir) && Directory.Exists(_templateDir)) c.SetScitegicTemplateDirectory(_templateDir);
            return c;
        }

        /// <summary>Loads the periodic table and isotope data when the files are there.</summary>
        static void Tables(MolPropCalc c, string ptablePath, string isotopePath)
        {
            // LoadCustomElementTable acts through the factory for every later calculation, so it
            // is skipped when the same path was loaded last. A different existing path replaces
            // it, and a missing file changes nothing. Isotope data, in contrast, is set on each
            // calculator.
            if (File.Exists(ptablePath) && ptablePath != _ptableLoaded) { CytaTorFactory.LoadCustomElementTable(ptablePath); _ptableLoaded = ptablePath; }
            if (File.Exists(isotopePath)) c.SetIsotopeDataFilePath(isotopePath);
        }

        /// <summary>
        /// A negative round gives the round-trip "R" format, which keeps every digit. Otherwise the
        /// value gets fixed decimals; for example, 180.156 with round 1 gives "180.2". Invariant
        /// culture keeps a dot as the separator whatever the user's locale.
        /// </summary>
        static string Num(double v, int round) { return round < 0 ? v.ToString("R", CultureInfo.InvariantCulture) : v.ToString("F" + round, CultureInfo.InvariantCulture); }
        /// <summary>
        /// Two decimals, used for polar surface area and AlogP.
        /// </summary>
        static string Num(double v) { return v.ToString("F2", CultureInfo.InvariantCulture); }

        /// <summary>
        /// True only when f gives a non-empty string. value holds f's result either way, and
        /// exceptions from f pass straight through.
        /// </summary>
        static bool Out(Func<string> f, out string value) { value = f(); return !string.IsNullOrEmpty(value); }

        static string Highlighted(MolIO io, Molecule m, int[] atoms)
        {
            // Colors each listed atom red (255, 0, 0) before writing, so the returned molfile
            // carries the marks; a null array marks nothing.
            foreach (int i in atoms ?? new int[0]) using (Atom a = m.GetAtom(i)) a.SetHighlightColor(255, 0, 0);
            return io.WriteMoleculeString(m, SD);
        }

        /// <summary>Runs a per-molecule index check on each reaction component; indices are offset by the atoms before it.</summary>
        static int[] RxnIndexes(string rxnfile, Func<Molecule, int[]> f, out string updated)
        {
            var all = new List<int>();
            updated = OnRxn(rxnfile, (io, r) =>
            {
                int offset = 0;
                // The offset turns per-component indexes into whole-reaction ones. If the first
                // component has 5 atoms, atom 2 of the second component is reported as 7. The 0
                // returned is only there because EachPart needs a value.
                EachPart(r, m => { foreach (int i in f(m) ?? new int[0]) all.Add(i + offset); offset += m.GetNumAtoms(); return 0; });
                return io.WriteReactionString(r, RXN);
            });
            // Read after OnRxn returns, because the lambda fills the list as a side effect.
            return all.ToArray();
        }
        #endregion

        #region SMILES, InChI, HELM
        public static string MolfileStringToSMILES(string molfile) { return OnMol(molfile, (io, m) => io.WriteMoleculeString(m, MolIO.FormatType.SMILES_String)); }
        public static string RxnfileStringToSMILES(string rxnfile) { return OnRxn(rxnfile, (io, r) => io.WriteReactionString(r, MolIO.FormatType.SMILES_String)); }

        public static string SMILESToMolfileString(string smiles)
        {
            // SMILES carries no drawing positions, so Coords lays out 2D coordinates before the
            // molfile is written. The SMILES reaction and InChI paths below do the same.
            return OnMol(smiles, MolIO.FormatType.SMILES_String, (io, m) => { Coords(m); return io.WriteMoleculeString(m, SD); });
        }
        public static string SMILESToRxnfileString(string smiles)
        {
            return OnRxn(smiles, MolIO.FormatType.SMILES_String, (io, r) => { Coords(r); return io.WriteReactionString(r, RXN); });
        }
        public static string InChIStringMolfileString(string inchi)
        {
            return OnMol(inchi, MolIO.FormatType.InChI_String, (io, m) => { Coords(m); return io.WriteMoleculeString(m, SD); });
        }
        public static string InChIStringRxnfileString(string rinchi)
        {
            return OnRxn(rinchi, MolIO.FormatType.InChI_String, (io, r) => { Coords(r); return io.WriteReactionString(r, RXN); });
        }

        /// <summary>InChI, InChI AuxInfo and InChIKey of a molecule.</summary>
        static string[] InChI(string molfile)
        {
            // The three out values come back as an array of InChI, AuxInfo and key; WithAux and
            // the Key methods rely on that order.
            return OnMol(molfile, (io, m) => Calc(m, c => { string i, a, k; c.GetInChI(m, out i, out a, out k); return new[] { i, a, k }; }));
        }
        static string[] RInChI(string rxnfile)
        {
            // Creates its own calculator instead of going through Calc, so the blocked-connection
            // count is not applied to reaction InChI.
            return OnRxn(rxnfile, (io, r) => { using (MolPropCalc c = CytaTorFactory.CreateMolPropCalc()) { string i, a, k; c.GetRInChI(r, out i, out a, out k); return new[] { i, a, k }; } });
        }
        /// <summary>
        /// Appends the AuxInfo on a new line only when it is asked for and is non-empty; otherwise
        /// the result is just the InChI.
        /// </summary>
        static string WithAux(string[] v, bool aux) { return aux && !string.IsNullOrEmpty(v[1]) ? v[0] + Environment.NewLine + v[1] : v[0]; }

        public static string MolfileStringToInChIString(string molfile, bool includeAuxInfo) { return WithAux(InChI(molfile), includeAuxInfo); }
        public static bool MolfileStringToInChIString(string molfile, out string InChIString, out string InChIAuxInfo)
        {
            string[] v = InChI(molfile); InChIString = v[0]; InChIAuxInfo = v[1];
            // True when an InChI string came back, whatever the AuxInfo holds.
            return !string.IsNullOrEmpty(InChIString);
        }
        public static string MolfileStringToInChIKey(string molfile) { return InChI(molfile)[2]; }
        public static string RxnfileStringToInChIString(string rxnfile, bool includeAuxInfo) { return WithAux(RInChI(rxnfile), includeAuxInfo); }
        public static bool RxnfileStringToInChIString(string rxnfile, out string InChIString, out string InChIAuxInfo)
        {
            string[] v = RInChI(rxnfile); InChIString = v[0]; InChIAuxInfo = v[1];
            return !string.IsNullOrEmpty(InChIString);
        }
        public static string RxnfileStringToInChIKey(string rxnfile) { return RInChI(rxnfile)[2]; }

        public static string HelmToMolfileString(string helm)
        {
            // HELM input needs the monomer and template files that HelmIO adds, so these methods
            // build their own reader instead of using OnMol.
            using (MolIO io = HelmIO()) using (Molecule m = CytaTorFactory.CreateMolecule()) { io.ReadMolecule(helm, MolIO.FormatType.HELM_String, m); return io.WriteMoleculeString(m, SD); }
        }
        public static string XHelmToMolfileString(string xhelm)
        {
            using (MolIO io = HelmIO()) using (Molecule m = CytaTorFactory.CreateMolecule()) { io.ReadMolecule(xhelm, MolIO.FormatType.XHELM_String, m); return io.WriteMoleculeString(m, SD); }
        }
        public static string MolfileStringToHelm(string molfile) { return WriteHelm(molfile, MolIO.FormatType.HELM_String); }
        public static string MolfileStringToXHelm(string molfile) { return WriteHelm(molfile, MolIO.FormatType.XHELM_String); }
        static string WriteHelm(string molfile, MolIO.FormatType type)
        {
            using (MolIO io = HelmIO()) using (Molecule m = CytaTorFactory.CreateMolecule()) { io.ReadMolecule(molfile, SD, m); return io.WriteMoleculeString(m, type); }
        }

        /// <summary>Reads the HELM back; returns the reader's message (empty when it reads).</summary>
        public static string CheckForValidHelm(string helm, out bool valid)
        {
            // Only whether reading throws is checked; the parsed molecule is thrown away, and
            // valid stays true unless an exception occurs.
            try
            {
                using (MolIO io = HelmIO()) using (Molecule m = CytaTorFactory.CreateMolecule()) io.ReadMolecule(helm, MolIO.FormatType.HELM_String, m);
                valid = true; return string.Empty;
            }
            catch (Exception ex) { valid = false; return ex.Message; }
        }

        public static string GetNEMAKey(string molfile) { return OnMol(molfile, (io, m) => Calc(m, c => c.GetNEMAKey(m))); }
        #endregion

        #region formula, weight, mass, descriptors
        static bool Weight(string molfile, int round, out string w, string ptable, string iso)
        {
            // Unlike the mass methods, weight first loads the optional element table and isotope
            // file into the calculator.
            return Out(() => OnMol(molfile, (io, m) => Calc(m, c => { Tables(c, ptable, iso); return Num(c.GetMolecularWeight(m), round); })), out w);
        }
        static bool RxnWeight(string rxnfile, int round, out string w, string ptable, string iso)
        {
            // Gives one weight per component in the RxnText form "w1 + w2 > w3", each formatted by
            // Num with the given rounding.
            return Out(() => RxnText(rxnfile, m => Calc(m, c => { Tables(c, ptable, iso); return Num(c.GetMolecularWeight(m), round); })), out w);
        }
        public static bool GetMolecularWeight(string molfile, out string molWeight, string ptablePath, string isotopePath) { return Weight(molfile, -1, out molWeight, ptablePath, isotopePath); }
        public static bool GetMolecularWeight(string molfile, int roundToDecimal, out string molWeight, string ptablePath, string isotopePath) { return Weight(molfile, roundToDecimal, out molWeight, ptablePath, isotopePath); }
        public static bool GetMolecularWeightForReactions(string rxnfile, out string molWeight, string ptablePath, string isotopePath) { return RxnWeight(rxnfile, -1, out molWeight, ptablePath, isotopePath); }
        public static bool GetMolecularWeightForReactions(string rxnfile, int roundToDecimal, out string molWeight, string ptablePath, string isotopePath) { return RxnWeight(rxnfile, roundToDecimal, out molWeight, ptablePath, isotopePath); }

        public static bool GetMolecularMass(string molfile, out string molMass) { return GetMolecularMass(molfile, -1, out molMass); }
        public static bool GetMolecularMass(string molfile, int roundToDecimal, out string molMass)
        {
            // Mass uses no element table or isotope file; a negative round keeps all digits.
            return Out(() => OnMol(molfile, (io, m) => Calc(m, c => Num(c.GetMolecularMass(m), roundToDecimal))), out molMass);
        }
        public static bool GetMolecularMassForReactions(string rxnfile, out string molMass) { return GetMolecularMassForReactions(rxnfile, -1, out molMass); }
        public static bool GetMolecularMassForReactions(string rxnfile, int roundToDecimal, out string molMass)
        {
            return Out(() => RxnText(rxnfile, m => Calc(m, c => Num(c.GetMolecularMass(m), roundToDecimal))), out molMass);
        }

        /// <summary>Formula with a space between elements ("C6 H12 O6"), as the calculator dialog splits it.</summary>
        public static bool GetMolecularFormula(string molfile, out string formula) { return GetMolecularFormula(molfile, out formula, true); }
        public static bool GetMolecularFormula(string molfile, out string formula, bool includeSpacesBetweenElements)
        {
            // The spaces flag is passed through as given; the short overload and the reaction
            // version always ask for spaces.
            return Out(() => OnMol(molfile, (io, m) => Calc(m, c => c.GetMolecularFormula(m, includeSpacesBetweenElements))), out formula);
        }
        public static bool GetMolecularFormulaForReactions(string rxnfile, out string formula)
        {
            return Out(() => RxnText(rxnfile, m => Calc(m, c => c.GetMolecularFormula(m, true))), out formula);
        }
        public static bool GetMolecularComposition(string molfile, out string composition)
        {
            return Out(() => OnMol(molfile, (io, m) => Calc(m, c => c.GetMolecularComposition(m))), out composition);
        }
        public static bool GetMolecularCompositionForReactions(string rxnfile, out string composition)
        {
            return Out(() => RxnText(rxnfile, m => Calc(m, c => c.GetMolecularComposition(m))), out composition);
        }

        public static bool GetPolarSurfaceArea(string molfile, out string area) { return Out(() => OnMol(molfile, (io, m) => Calc(m, c => Num(c.GetPolarSurfaceArea(m)))), out area); }
        public static bool GetAlogP(string molfile, out string alogP) { return Out(() => OnMol(molfile, (io, m) => Calc(m, c => Num(c.GetAlogP(m)))), out alogP); }
        /// <summary>
        /// Counts are turned into text with ToString, which is never empty, so Out returns true
        /// whenever the calculation finishes.
        /// </summary>
        public static bool GetNumDonors(string molfile, out string num) { return Out(() => OnMol(molfile, (io, m) => Calc(m, c => c.GetNumDonors(m).ToString())), out num); }
        public static bool GetNumAcceptors(string molfile, out string num) { return Out(() => OnMol(molfile, (io, m) => Calc(m, c => c.GetNumAcceptors(m).ToString())), out num); }
        public static bool GetRotatableBonds(string molfile, out int num)
        {
            // Returns true whenever parsing and calculation succeed; failures surface as
            // exceptions rather than as false.
            num = OnMol(molfile, (io, m) => Calc(m, c => c.GetNumRotatableBonds(m)));
            return true;
        }
        #endregion

        #region stereo
        /// <summary>
        /// Maps the calculator's CIP values to one-letter labels, upper case for the true forms and
        /// lower case for the pseudo forms. Cip leaves out any value that is not listed here.
        /// </summary>
        static readonly Dictionary<MolPropCalc.CIPValue, string> CipText = new Dictionary<MolPropCalc.CIPValue, string>
        {
            { MolPropCalc.CIPValue.RChiral, "R" }, { MolPropCalc.CIPValue.SChiral, "S" },
            { MolPropCalc.CIPValue.RPseudoChiral, "r" }, { MolPropCalc.CIPValue.SPseudoChiral, "s" },
            { MolPropCalc.CIPValue.ZGeometry, "Z" }, { MolPropCalc.CIPValue.EGeometry, "E" },
            { MolPropCalc.CIPValue.MHelical, "M" }, { MolPropCalc.CIPValue.PHelical, "P" },
            { MolPropCalc.CIPValue.MPseudoHelical, "m" }, { MolPropCalc.CIPValue.PPseudoHelical, "p" },
        };

        /// <summary>CIP labels (atoms or bonds) of the given indexes that have one.</summary>
        static Dictionary<int, string> Cip(MolPropCalc c, Molecule m, IEnumerable<int> indexes, bool bonds)
        {
            // CIP values are calculated once for the whole molecule, and the lookups in the loop
            // below read from that result.
            c.CalculateCIPValues(m);
            var d = new Dictionary<int, string>();
            foreach (int i in indexes)
            {
                string s;
                if (CipText.TryGetValue(bonds ? c.GetBondCIPValue(i) : c.GetAtomCIPValue(i), out s)) d[i] = s;
            }
            return d;
        }

        static Dictionary<int, string> Labelled(string molfile, out string errMessage, Func<Molecule, IEnumerable<int>> indexes, bool bonds)
        {
            errMessage = string.Empty;
            // Unlike most members here, errors become errMessage plus a null result. ToList reads
            // the indexes while the molecule is still open.
            try { return OnMol(molfile, (io, m) => Calc(m, c => Cip(c, m, indexes(m).ToList(), bonds))); }
            catch (Exception ex) { errMessage = ex.Message; return null; }
        }

        /// <summary>Atom index to "R"/"S" ("r"/"s" pseudo). reRun repeats the same perception.</summary>
        public static Dictionary<int, string> GetStereoAtomIndexesRS(string molfile, bool reRun, out string errMessage)
        {
            var d = Labelled(molfile, out errMessage, m => Enumerable.Range(0, m.GetNumAtoms()), false);
            // Keeps only the R, S, r and s labels; any other atom label the lookup gave is
            // dropped.
            return d == null ? null : d.Where(p => "RSrs".Contains(p.Value)).ToDictionary(p => p.Key, p => p.Value);
        }
        /// <summary>Bond index to "E"/"Z".</summary>
        public static Dictionary<int, string> GetStereoBondIndexesEZ(string molfile, bool reRun, out string errMessage)
        {
            var d = Labelled(molfile, out errMessage, m => Enumerable.Range(0, m.GetNumBonds()), true);
            // Keeps only E and Z bond labels.
            return d == null ? null : d.Where(p => "EZ".Contains(p.Value)).ToDictionary(p => p.Key, p => p.Value);
        }
        /// <summary>Central atom of each allene to "M"/"P".</summary>
        public static Dictionary<int, string> GetAlleneCenters(string molfile, bool reRun, out string errMessage)
        {
            // The center is the atom halfway along the allene's atom list; for three atoms a, b
            // and c that is index 1, so b. Its label is read as an atom CIP value.
            return Labelled(molfile, out errMessage, m => Enumerable.Range(0, m.GetNumAlleneCenters()).Select(i => { int[] a = m.GetAlleneAtoms(i); return a[a.Length / 2]; }), false);
        }
        /// <summary>Atropisomer bond index to "M"/"P".</summary>
        public static Dictionary<int, string> GetAtropisomerBonds(string molfile, bool reRun, out string errMessage)
        {
            return Labelled(molfile, out errMessage, m => Enumerable.Range(0, m.GetNumAtropisomerCenters()).Select(m.GetAtropisomerBond), true);
        }

        static int StereoCount(Molecule m)
        {
            // Counts atoms labelled R, S, r or s; the reaction version sums this count over every
            // component.
            return Calc(m, c => Cip(c, m, Enumerable.Range(0, m.GetNumAtoms()), false).Count(p => "RSrs".Contains(p.Value)));
        }
        public static bool GetStereoCount(string molfile, out int stereoCount) { stereoCount = OnMol(molfile, (io, m) => StereoCount(m)); return true; }
        public static bool GetStereoCountForReactions(string rxnfile, out int stereoCount) { stereoCount = OnRxn(rxnfile, (io, r) => EachPart(r, StereoCount).Sum()); return true; }

        static List<int> PotentialStereo(Molecule m)
        {
            var l = new List<int>();
            for (int i = 0; i < m.GetNumAtoms(); i++) using (Atom a = m.GetAtom(i)) if (a.CanHaveStereo()) l.Add(i);
            return l;
        }
        public static List<int> GetPotentialStereoAtomIndexes(string molfile) { return OnMol(molfile, (io, m) => PotentialStereo(m)); }
        /// <summary>Key "component:atom" (components numbered reactants then products from 0), value the atom index.</summary>
        public static Dictionary<string, int> GetPotentialStereoAtomIndexesReaction(string rxnfile)
        {
            var d = new Dictionary<string, int>();
            // k numbers the components across reactants and then products. With two reactants,
            // atom 4 of the first product gets the key "2:4", and the value repeats the atom
            // index. Returning k++ both advances the counter and gives EachPart its value.
            OnRxn(rxnfile, (io, r) => { int k = 0; EachPart(r, m => { foreach (int i in PotentialStereo(m)) d[k + ":" + i] = i; return k++; }); return 0; });
            return d;
        }

        static bool Allene(Molecule m) { return m.GetNumAlleneCenters() > 0; }
        static bool Atrop(Molecule m) { return m.GetNumAtropisomerCenters() > 0; }
        static List<int> Axial(Molecule m)
        {
            var l = new List<int>();
            // An atom shared by two allene or atropisomer centers appears once for each, so the
            // list can hold duplicates.
            for (int i = 0; i < m.GetNumAlleneCenters(); i++) { l.Add(m.GetAlleneEndpoint1(i)); l.Add(m.GetAlleneEndpoint2(i)); }
            for (int i = 0; i < m.GetNumAtropisomerCenters(); i++)
                using (Bond b = m.GetBond(m.GetAtropisomerBond(i))) using (Atom a1 = b.GetAtom1()) using (Atom a2 = b.GetAtom2()) { l.Add(a1.GetIndexInMolecule()); l.Add(a2.GetIndexInMolecule()); }
            return l;
        }
        public static bool HasAnyAlleneCenters(string molfile) { return OnMol(molfile, (io, m) => Allene(m)); }
        /// <summary>
        /// True when any component of the reaction has an allene center.
        /// </summary>
        public static bool HasAnyAlleneCentersForReaction(string rxnfile) { return OnRxn(rxnfile, (io, r) => EachPart(r, Allene).Any(x => x)); }
        public static bool HasAnyAtropisomerCenters(string molfile) { return OnMol(molfile, (io, m) => Atrop(m)); }
        public static bool HasAnyAtropisomerCentersForReaction(string rxnfile) { return OnRxn(rxnfile, (io, r) => EachPart(r, Atrop).Any(x => x)); }
        public static bool HasAnyAxialStereo(string molfile) { return OnMol(molfile, (io, m) => Allene(m) || Atrop(m)); }
        public static bool HasAnyAxialStereoForReaction(string rxnfile) { return OnRxn(rxnfile, (io, r) => EachPart(r, m => Allene(m) || Atrop(m)).Any(x => x)); }
        public static List<int> GetAxialStereoAtoms(string molfile) { return OnMol(molfile, (io, m) => Axial(m)); }
        /// <summary>Atom indexes over the whole reaction (reactants then products).</summary>
        public static List<int> GetAxialStereoAtomsForReactions(string rxnfile)
        {
            // Each component's indexes are shifted by the atom count of the components before it,
            // then flattened into one list.
            return OnRxn(rxnfile, (io, r) => { int offset = 0; return EachPart(r, m => { var l = Axial(m).Select(i => i + offset).ToList(); offset += m.GetNumAtoms(); return l; }).SelectMany(l => l).ToList(); });
        }

        public static bool CheckForMesoMolecule(string molfile) { return OnMol(molfile, (io, m) => Check(c => c.MoleculeIsMeso(m))); }
        /// <summary>Component number (reactants then products, from 0) to whether it is meso.</summary>
        public static Dictionary<int, bool> CheckForMesoReactionMolecule(string rxnfile)
        {
            // The position in EachPart order becomes the key: with two reactants and one product,
            // keys 0 and 1 are the reactants and 2 is the product.
            return OnRxn(rxnfile, (io, r) => EachPart(r, m => Check(c => c.MoleculeIsMeso(m))).Select((v, i) => new { v, i }).ToDictionary(x => x.i, x => x.v));
        }
        #endregion

        #region reactions, checks, pictures, search, clean
        /// <summary>Role ("Reactant1", "Product1", ...) to that component's molfile.</summary>
        public static Dictionary<string, string> GetMolStringsFromReaction(string rxnfile)
        {
            return OnRxn(rxnfile, (io, r) =>
            {
                var d = new Dictionary<string, string>();
                // Keys count from 1 within each role, so the first product is "Product1" however
                // many reactants come before it.
                for (int i = 0; i < r.GetNumReactants(); i++) using (Molecule m = r.GetReactant(i)) d["Reactant" + (i + 1)] = io.WriteMoleculeString(m, SD);
                for (int i = 0; i < r.GetNumProducts(); i++) using (Molecule m = r.GetProduct(i)) d["Product" + (i + 1)] = io.WriteMoleculeString(m, SD);
                return d;
            });
        }

        public static bool DoReactionMapping(string rxnfile, out string newMolFileString)
        {
            // Adds atom mapping to the reaction and returns the rewritten rxnfile; the two numbers
            // are passed to the mapper as they stand.
            newMolFileString = OnRxn(rxnfile, (io, r) => { using (CalcReactionMapping c = CytaTorFactory.CreateCalcReactionMapping()) c.CalcReactionMappings(r, 30, 5); return io.WriteReactionString(r, RXN); });
            return !string.IsNullOrEmpty(newMolFileString);
        }
        public static bool ClearReactionMapping(string rxnfile, out string newMolFileString)
        {
            newMolFileString = OnRxn(rxnfile, (io, r) => { r.ClearReactionMapping(); return io.WriteReactionString(r, RXN); });
            return !string.IsNullOrEmpty(newMolFileString);
        }

        /// <summary>Bad-valence atoms; the updated molfile has them highlighted.</summary>
        public static int[] CheckForBadValenceMolecule(string molfile, out string updated)
        {
            int[] bad = null;
            // The assignment inside the call both keeps the bad atoms for the return value and
            // passes them to Highlighted.
            updated = OnMol(molfile, (io, m) => Highlighted(io, m, bad = Check(c => c.CheckForBadValence(m))));
            return bad;
        }
        /// <summary>
        /// For reactions, RxnIndexes shifts the indexes over the whole reaction, and updated holds
        /// the rewritten rxnfile.
        /// </summary>
        public static int[] CheckForBadValenceReaction(string rxnfile, out string updated) { return RxnIndexes(rxnfile, m => Check(c => c.CheckForBadValence(m)), out updated); }
        public static int[] AtomOverlapCheckMolecule(string molfile, out string updated)
        {
            int[] bumps = null;
            updated = OnMol(molfile, (io, m) => Highlighted(io, m, bumps = Check(c => c.GetBumpAtoms(m))));
            return bumps;
        }
        public static int[] AtomOverlapCheckReaction(string rxnfile, out string updated) { return RxnIndexes(rxnfile, m => Check(c => c.GetBumpAtoms(m)), out updated); }
        public static int[] BondOverlapCheckMolecule(string molfile, out string updated)
        {
            int[] crossing = null;
            updated = OnMol(molfile, (io, m) =>
            {
                crossing = Check(c => c.GetCrossingBonds(m));
                foreach (int i in crossing ?? new int[0]) using (Bond b = m.GetBond(i)) b.SetHighlightColor(255, 0, 0);
                return io.WriteMoleculeString(m, SD);
            });
            return crossing;
        }
        public static int[] BondOverlapCheckReaction(string rxnfile, out string updated)
        {
            var all = new List<int>();
            updated = OnRxn(rxnfile, (io, r) =>
            {
                int offset = 0;
                // Here the offset grows by bond count, not atom count, because the results are
                // bond indexes.
                EachPart(r, m => { foreach (int i in Check(c => c.GetCrossingBonds(m)) ?? new int[0]) all.Add(i + offset); offset += m.GetNumBonds(); return 0; });
                return io.WriteReactionString(r, RXN);
            });
            return all.ToArray();
        }

        const string NeedsV3000 = "The structure needs the V3000 molfile format";
        /// <summary>resultString is empty when V2000 holds the structure.</summary>
        public static bool V3000FormatCheckMolecule(string molfile, out string resultString)
        {
            // The bool result is always true when the method completes; callers read the outcome
            // from whether resultString is empty.
            resultString = OnMol(molfile, (io, m) => io.RequiresV3000Format(m)) ? NeedsV3000 : string.Empty;
            return true;
        }
        public static bool V3000FormatCheckReaction(string rxnfile, out string resultString)
        {
            resultString = OnRxn(rxnfile, (io, r) => io.RequiresV3000Format(r)) ? NeedsV3000 : string.Empty;
            return true;
        }

        /// <summary>Runs the check; result holds the checker's messages (none when it passes).</summary>
        public static bool QueryCheckMolecule(string molfile, out string[] result)
        {
            // Error messages are read only when the check fails; a pass gives an empty array.
            result = OnMol(molfile, (io, m) => Check(c => c.QueryCheck(m) ? new string[0] : c.GetQueryCheckErrorStrings()));
            return true;
        }
        public static bool QueryCheckReaction(string rxnfile, out string[] result)
        {
            result = OnRxn(rxnfile, (io, r) => Check(c => c.QueryCheck(r) ? new string[0] : c.GetQueryCheckErrorStrings()));
            return true;
        }
        public static bool RegisterCheckMolecule(string molfile, out string[] result)
        {
            result = OnMol(molfile, (io, m) => Check(c => c.RegisterCheck(m) ? new string[0] : c.GetRegisterCheckErrorStrings()));
            return true;
        }
        public static bool RegisterCheckReaction(string rxnfile, out string[] result)
        {
            result = OnRxn(rxnfile, (io, r) => Check(c => c.RegisterCheck(r) ? new string[0] : c.GetRegisterCheckErrorStrings()));
            return true;
        }

        /// <summary>Lone pairs of the first atom with this label, charge and bond count.</summary>
        public static int GetAtomLonePairs(string molfile, string atomName, int charge, int bondCount, bool isReaction)
        {
            // Looks only at atoms with the given charge and bond count. The first of those whose
            // label matches, ignoring case, wins at once. If none matches by label, the first atom
            // with that charge and bond count is used. When no atom qualifies the result is null,
            // which becomes 0 at the end.
            Func<Molecule, int?> find = m =>
            {
                int? any = null;
                for (int i = 0; i < m.GetNumAtoms(); i++)
                    using (Atom a = m.GetAtom(i))
                    {
                        if (a.GetCharge() != charge || a.GetNumBonds() != bondCount) continue;
                        if (string.Equals(a.GetLabel(), atomName, StringComparison.OrdinalIgnoreCase)) return a.GetNumLonePairsForDraw();
                        if (any == null) any = a.GetNumLonePairsForDraw();
                    }
                return any;
            };
            // For a reaction, molfile is read as an rxnfile, and the first component with any
            // qualifying atom supplies the answer.
            int? n = isReaction ? OnRxn(molfile, (io, r) => EachPart(r, find).FirstOrDefault(x => x != null)) : OnMol(molfile, (io, m) => find(m));
            return n ?? 0;
        }

        /// <summary>Image bytes; imgFormat 0 meta, 1 BMP, 2 PNG, 3 SVG, 4 JPEG, 5 GIF.</summary>
        public static byte[] CreateCalPictureMolecule(string molfile, int imgFormat)
        {
            // imgFormat is cast straight to CalcPicture.ImageType, so its numbering has to match
            // that enum.
            return OnMol(molfile, (io, m) => { using (CalcPicture p = CytaTorFactory.CreateCalcPicture()) { p.SetImageType((CalcPicture.ImageType)imgFormat); return p.CalculatePicture(m); } });
        }
        public static byte[] CreateCalPictureReaction(string rxnfile, int imgFormat)
        {
            return OnRxn(rxnfile, (io, r) => { using (CalcPicture p = CytaTorFactory.CreateCalcPicture()) { p.SetImageType((CalcPicture.ImageType)imgFormat); return p.CalculatePicture(r); } });
        }

        /// <summary>
        /// The search maps live between calls: InitializeSearch sets one of them, and HasAnyMatch
        /// reuses it for each target until the next initialization.
        /// </summary>
        static SGMap _sgMap;
        static ExactMap _exactMap;
        /// <summary>Sets the query that HasAnyMatch looks for (substructure, or exact match).</summary>
        public static bool InitializeSearch(string queryMolfile, bool exactMatch)
        {
            // Any earlier query is disposed first, so after this at most one map is set.
            if (_sgMap != null) { _sgMap.Dispose(); _sgMap = null; }
            if (_exactMap != null) { _exactMap.Dispose(); _exactMap = null; }
            return OnMol(queryMolfile, (io, q) =>
            {
                // Returns true when the map holds at least one query after AddQuery.
                if (exactMatch) { _exactMap = CytaTorFactory.CreateExactMap(); _exactMap.AddQuery(q); return _exactMap.GetNumQueries() > 0; }
                _sgMap = CytaTorFactory.CreateSGMap(); _sgMap.AddQuery(q); return _sgMap.GetNumQueries() > 0;
            });
        }
        public static bool HasAnyMatch(string targetMolfile)
        {
            // Without an initialized query, every target is reported as not matching.
            if (_sgMap == null && _exactMap == null) return false;
            return OnMol(targetMolfile, (io, t) =>
            {
                // The exact map is checked first, though InitializeSearch leaves only one map set;
                // a CanMap result above zero counts as a match.
                if (_exactMap != null) { _exactMap.SetTarget(t); return _exactMap.CanMap() > 0; }
                _sgMap.SetTarget(t); return _sgMap.CanMap() > 0;
            });
        }

        /// <summary>Cheshire-mode 2D clean at the given bond length; returns the cleaned molfile.</summary>
        public static string PerformCheshireModeCleanMolecule(string molfile, bool scaleToUnselected, double bondLength)
        {
            return OnMol(molfile, (io, m) =>
            {
                using (Calc2DCoords c = NewCoords())
                {
                    // The Cheshire settings go on a calculator from NewCoords, so the template
                    // directory still applies when it is set.
                    c.SetUseCheshireCoords(true);
                    c.SetCheshireBondLength(bondLength);
                    c.SetCheshireScaleToUnselected(scaleToUnselected);
                    if (File.Exists(CheshireTemplatePath)) c.SetCheshireTemplatePath(CheshireTemplatePath);
                    c.Calculate2DCoords(m);
                }
                return io.WriteMoleculeString(m, SD);
            });
        }

        static string OnScsr(string molfile, Action<SCSRUtils, Molecule> f)
        {
            return OnMol(molfile, (io, m) =>
            {
                using (SCSRUtils u = CytaTorFactory.CreateSCSRUtils())
                {
                    // The global template source comes from ScsrFilePath when that file exists;
                    // the central-library SCSR path is not used here.
                    if (File.Exists(ScsrFilePath)) u.SetGlobalSCSRTemplateSource(ScsrFilePath);
                    f(u, m);
                }
                return io.WriteMoleculeString(m, SD);
            });
        }
        public static string CleanSCSRSequence(string molfile, int numResPerLine, double chainDistance, double resDistance, bool alternateChainDirection, bool alternateResDirection, bool calc2DCoords)
        {
            return OnScsr(molfile, (u, m) => u.CleanSCSRSequence(m, numResPerLine, chainDistance, resDistance, alternateChainDirection, alternateResDirection, calc2DCoords));
        }
        public static string ConvertGranularNucleotideToMonolithic(string molfile) { return OnScsr(molfile, (u, m) => u.ConvertGranularNucleotideToMonolithic(m)); }
        /// <summary>granuleType by name (SUGAR, BASE, P5, P3); the two enums order them differently.</summary>
        public static string ModifyMonolithicNucleotide(string molfile, int atomIndex, string granuleType, string templateMolfile)
        {
            // Enum.Parse is case sensitive and throws for a name that is not in
            // NucleotideGranuleType.
            var type = (SCSRUtils.NucleotideGranuleType)Enum.Parse(typeof(SCSRUtils.NucleotideGranuleType), granuleType);
            // The template is read first and stays open while the target molecule is modified; the
            // result is the modified target as a molfile.
            return OnMol(templateMolfile, (io, t) => OnScsr(molfile, (u, m) => u.ModifyMonolithicNucleotide(m, atomIndex, type, t)));
        }
        #endregion
    }
}
