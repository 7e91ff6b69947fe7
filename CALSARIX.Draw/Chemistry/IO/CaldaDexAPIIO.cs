using System;
using System.IO;
using CALSARIX.Draw.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using CALSARIX.Draw.Foundation.CaldaDexAPI;


namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Summary description for CaldaDexAPIIO.
    /// </summary>
    /// 
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CaldaDexAPIIO
    {
        private static bool _available = false;
        private static bool _availablechecked = false;

        private static string _ptablePath = string.Empty;
        private static string _isotopePath = string.Empty;

        public static string IsotopePath
        {
            get
            {
                return DrawUtil.GetInstallDirectoryFileOrFolder(@"CaldaDexAPI\IsotopeData.txt");
            }
            set
            {
                _isotopePath = value;
            }
        }

        public static string PtablePath
        {
            get
            {
                return DrawUtil.GetInstallDirectoryFileOrFolder(@"PTable\PeriodicTable.txt");
            }
            set
            {
                _ptablePath = value;
            }
        }


        public static bool Available
        {
            get
            {

                // The probe and path setup run whenever _availablechecked is false; they touch
                // only static state, so every caller shares the same result.
                if (!_availablechecked)
                {
                    try
                    {
                        _available = CaldaDexAPIHelper.IsAvailable;

                        if (_available)
                        {
                            // All three central library paths are assigned together, and only when
                            // every one of the three files exists under Custom Sequence Templates,
                            // so a partial set is never handed to the library.
                            if (HasCentralLibraryConfigFiles())
                            {
                                CaldaDexAPIHelper.CentralLibMonomersFilePath = Path.Combine(DrawUtil.ApplicationDataPathString, "Custom Sequence Templates", "HELMMonomers.sd");
                                CaldaDexAPIHelper.CentralLibScsrFilePath = Path.Combine(DrawUtil.ApplicationDataPathString, "Custom Sequence Templates", "SCSRTemplates.mol");
                                CaldaDexAPIHelper.CentralLibHelmScsrMapFilePath = Path.Combine(DrawUtil.ApplicationDataPathString, "Custom Sequence Templates", "HELM_SCSR_Map.txt");
                            }

                            // The install-directory monomer, template and map files are always
                            // assigned whenever the library is available, regardless of whether
                            // the central library files were found.
                            CaldaDexAPIHelper.MonomersFilePath = DrawUtil.GetInstallDirectoryFileOrFolder(@"CaldaDexAPI\HELMMonomers.sd");
                            CaldaDexAPIHelper.ScsrFilePath = DrawUtil.GetInstallDirectoryFileOrFolder(@"CaldaDexAPI\Draw41Templates.mol");
                            CaldaDexAPIHelper.HelmScsrMapFilePath = DrawUtil.GetInstallDirectoryFileOrFolder(@"CaldaDexAPI\HELM_SCSR_MonomerMap.txt");


                            // The template directory is given with a trailing separator because it
                            // is built by string concatenation rather than Path.Combine.
                            CaldaDexAPIHelper.SetScitegicTemplateDirectory(DrawUtil.GetInstallDirectoryFileOrFolder(@"CaldaDexAPI\"));
                            CaldaDexAPIHelper.CheshireTemplatePath = DrawUtil.GetInstallDirectoryFileOrFolder(@"CaldaDexAPI\enhancedCleanSortedStructures.sdf");
                        }
                    }
                    catch { }
                }
                return _available;
            }
        }

        /// <summary>
        /// Returns false as soon as one of the three required files is missing; returns true only
        /// when all three exist.
        /// </summary>
        private static bool HasCentralLibraryConfigFiles()
        {
            // These names must match the file names assigned in Available, otherwise the check and
            // the paths would disagree.
            string[] requiredFiles =
            {
                "HELM_SCSR_Map.txt",
                "HELMMonomers.sd",
                "SCSRTemplates.mol"
            };

            foreach (string fileName in requiredFiles)
            {
                if (!File.Exists(Path.Combine(DrawUtil.ApplicationDataPathString, "Custom Sequence Templates", fileName)))
                {
                    return false;
                }
            }

            return true;
        }

        public static string Version
        {
            get
            {
                return CaldaDexAPIHelper.Version;
            }
        }

        /// <summary>
        /// Accepts either a path to a molfile on disk or the molfile text itself; returns null for
        /// null or empty input and when neither reading succeeds.
        /// </summary>
        private static Molecule MolFileToMolecule(string molfile)
        {
            Molecule mol = null;
            if (string.IsNullOrEmpty(molfile))
            {
                return mol;
            }
            MoleculeIO io = new MoleculeIO();
            // A path is tried first; if the file does not exist or cannot be parsed, the same text
            // is then tried as molfile content.
            if (File.Exists(molfile))
            {
                try
                {
                    mol = io.ReadMolecule(molfile);
                }
                catch (Exception) { }//do nothing, as the molfile could be just a string.
            }
            if (mol == null)
            {
                try
                {
                    mol = io.ReadMoleculeFromString(molfile);
                }
                catch (Exception)
                {
                    //do nothing. it is a invalied molfile string.
                }
            }
            return mol;
        }


        /// <summary>
        /// This function converts a molecule object to a smiles string
        /// </summary>
        /// <param name="inMol">molecule object</param>
        /// <returns>smiles string</returns>
        public static string MoleculeToSMILES(Molecule inMol)
        {
            if (inMol == null)
            {
                throw new ApplicationException("Null molfile cannot be converted to SMILES string");
            }
            // A clone is serialised so that generating the molfile cannot alter the caller's
            // molecule; sequences are written with their residues' full structures.
            string molfile = MoleculeIO.GenerateMolfileString((Molecule)inMol.Clone(), null, true);
            string smiles = string.Empty;
            // Reactions need the reaction-file converter; the plain molfile converter is used only
            // for single molecules.
            if (inMol.IsReaction())
            {
                smiles = RxnFileStringToSmilesString(molfile);
            }
            else
            {
                smiles = MolfileStringToSMILES(molfile);
            }
            return smiles;
        }

        /// <summary>
        /// This function converts a molfile string to a smiles string
        /// </summary>
        /// <param name="molfile">molfile string</param>
        /// <returns>smiles string</returns>
        public static string MolfileStringToSMILES(string molfile)
        {
            string smiles = string.Empty;
            // The string is parsed once only to decide between reaction and molecule, so a string
            // that cannot be read as a molecule fails here before any conversion.
            if (new MoleculeIO().ReadMoleculeFromString(molfile).IsReaction())
            {
                smiles = RxnFileStringToSmilesString(molfile);
            }
            else
            {
                smiles = CaldaDexAPIHelper.MolfileStringToSMILES(molfile);
            }
            return smiles;
        }

        /// <summary>
        /// This function converts a reaction file string to a smiles string
        /// </summary>
        /// <param name="molfile">molfile</param>
        /// <returns>smiles string</returns>
        public static string RxnFileStringToSmilesString(string molfile)
        {
            string smilesString = string.Empty;
            return CaldaDexAPIHelper.RxnfileStringToSMILES(molfile);
        }
        #region inChI
        /// <summary>
        /// This function converts a molecule object to INCHI Key string
        /// </summary>
        /// <param name="mol">molecule object</param>
        /// <returns>inchi key string</returns>
        public static string MoleculeToInChIKey(Molecule inMol)
        {
            if (inMol == null)
            {
                throw new ApplicationException("Null molfile cannot be converted to inChI Key");
            }

            // Unlike MoleculeToSMILES, the molecule itself is serialised here, not a clone (a sequence is written
            // from a copy, with its residues' full structures).
            string molfile = MoleculeIO.GenerateMolfileString(inMol, null, true);
            string inChiKey = string.Empty;
            if (inMol.IsReaction())
            {
                inChiKey = RxnFileStringToInchiKey(molfile);
            }
            else
            {
                inChiKey = MolfileStringToInChIKey(molfile);
            }
            return inChiKey;
        }

        /// <summary>
        /// This function converts a reaction file string to a inchi key string
        /// </summary>
        /// <param name="molfile">molfile</param>
        /// <returns>inchi key string</returns>
        private static string RxnFileStringToInchiKey(string molfile)
        {
            string inchikeyString = string.Empty;
            return CaldaDexAPIHelper.RxnfileStringToInChIKey(molfile);
        }

        /// <summary>
        /// This function converts a reaction file string to a inchi string
        /// </summary>
        /// <param name="molfile">molfile</param>
        /// <param name="includeAuxInfo">Indication whether auxinfo should be included or not</param>
        /// <returns>inchi string</returns>
        public static string RxnfileStringToInChIString(string molfile, bool includeAuxInfo)
        {
            string inChiString = string.Empty;
            return CaldaDexAPIHelper.RxnfileStringToInChIString(molfile, includeAuxInfo);
        }

        /// <summary>
        /// This function generates a InChI string and InChI Auxiliary info for 
        /// a given reaction transformation
        /// </summary>
        /// <param name="rxnfile">RXN file String</param>
        /// <param name="InChIString">InChI string</param>
        /// <param name="InChIAuxInfo">InChI Auxillary Information</param>
        /// <returns>True if an InChI string was successfully created, False otherwise</returns>
        public static bool RxnfileStringToInChIString(string rxnfile, out string InChIString, out string InChIAuxInfo)
        {
            return CaldaDexAPIHelper.RxnfileStringToInChIString(rxnfile, out InChIString, out InChIAuxInfo);
        }

        /// <summary>
        /// Converts a Molecule object to an InChI string
        /// </summary>
        /// <param name="inMol">Molecule</param>
        /// <param name="includeAuxInfo">Indicator whether or not Auxillary information should be included</param>
        /// <returns>InChI string</returns>
        public static string MoleculeToInChIString(Molecule inMol, bool includeAuxInfo)
        {
            if (inMol == null)
            {
                throw new ApplicationException("Null molfile cannot be converted to inChI Key");
            }

            string molfile = MoleculeIO.GenerateMolfileString(inMol, null, true);
            string inChiString = string.Empty;

            if (inMol.IsReaction())
            {
                inChiString = RxnfileStringToInChIString(molfile, includeAuxInfo);
            }
            else
            {
                inChiString = MolfileStringToInChIString(molfile, includeAuxInfo);
            }

            return inChiString;
        }

        /// <summary>
        /// Converts a mol file string to a corresponding InChI Key string
        /// </summary>
        /// <param name="molfile">mol file string to convert</param>
        /// <returns>Corresponding InChI Key string for the input mol space</returns>
        public static string MolfileStringToInChIKey(string molfile)
        {
            string inChiKey = string.Empty;

            // The parse decides the route: reaction text goes to the reaction InChIKey call,
            // anything else to the molecule call.
            if (new MoleculeIO().ReadMoleculeFromString(molfile).IsReaction())
            {
                inChiKey = CaldaDexAPIHelper.RxnfileStringToInChIKey(molfile);
            }
            else
            {
                inChiKey = CaldaDexAPIHelper.MolfileStringToInChIKey(molfile);
            }

            return inChiKey;
        }

        /// <summary>
        /// Converts a mol file string into an InChI string
        /// </summary>
        /// <param name="molfile">mol file string</param>
        /// <param name="includeAuxInfo">whether or not Auxillary information should be included</param>
        /// <returns>InChI string representation of the mol file string</returns>
        public static string MolfileStringToInChIString(string molfile, bool includeAuxInfo)
        {
            string inChiString = string.Empty;

            if (new MoleculeIO().ReadMoleculeFromString(molfile).IsReaction())
            {
                inChiString = CaldaDexAPIHelper.RxnfileStringToInChIString(molfile, includeAuxInfo);
            }
            else
            {
                inChiString = CaldaDexAPIHelper.MolfileStringToInChIString(molfile, includeAuxInfo);
            }

            return inChiString;
        }

        /// <summary>
        /// This function calculates an InChI String and InChI Aux info string for a molecule
        /// </summary>
        /// <param name="molfile">molecule string</param>
        /// <param name="InChIString">InChI String</param>
        /// <param name="InChIAuxInfo">InChIAuxInfo</param>
        /// <returns>True if string was created, False otherwise</returns>
        public static bool MolfileStringToInChIString(string molfile, out string InChIString, out string InChIAuxInfo)
        {
            if (new MoleculeIO().ReadMoleculeFromString(molfile).IsReaction())
            {
                return CaldaDexAPIHelper.RxnfileStringToInChIString(molfile, out InChIString, out InChIAuxInfo);
            }
            else
            {
                return CaldaDexAPIHelper.MolfileStringToInChIString(molfile, out InChIString, out InChIAuxInfo);
            }
        }

        /// <summary>
        /// Converts InChI string to corresponding mol file string
        /// </summary>
        /// <param name="InChIString">InChI string</param>
        /// <returns>corresponding mol file string</returns>
        public static string InChIStringToMolfileString(string InChIString)
        {
            string molfile = string.Empty;
            // An input beginning with "RInChI=" is treated as a reaction InChI and converted to a
            // reaction file; any other text goes to the molecule converter. A null input throws on
            // StartsWith.
            if (InChIString.StartsWith("RInChI="))
            {
                molfile = CaldaDexAPIHelper.InChIStringRxnfileString(InChIString);
            }
            else
            {
                molfile = CaldaDexAPIHelper.InChIStringMolfileString(InChIString);
            }

            return molfile;
        }

        /// <summary>
        /// Converts the InChI string to a Molecule
        /// </summary>
        /// <param name="InChIString">InChI string</param>
        /// <returns>Molecule</returns>
        public static Molecule InChIStringToMolecule(string InChIString)
        {
            string molfile = string.Empty;

            // Same prefix rule as InChIStringToMolfileString: "RInChI=" means a reaction.
            if (InChIString.StartsWith("RInChI="))
            {
                molfile = CaldaDexAPIHelper.InChIStringRxnfileString(InChIString);
            }
            else
            {
                molfile = CaldaDexAPIHelper.InChIStringMolfileString(InChIString);
            }

            // The returned molecule is read from whichever molfile or reaction file the conversion
            // produced.
            return new MoleculeIO().ReadMoleculeFromString(molfile);
        }
        #endregion


        #region SMILESTOMOLECULE

        /// <summary>
        /// Converts a SMILES string to an CALSARIX Molfile
        /// </summary>
        /// <param name="SMILES">SMILES string</param>
        /// <returns>CALSARIX Molfile representation of the SMILES string</returns>
        public static Molecule SMILESToMolecule(string SMILES)
        {
            string molStr = SMILESToMolfileString(SMILES);
            return new MoleculeIO().ReadMoleculeFromString(molStr);
        }

        /// <summary>
        /// Converts a SMILES string to an CALSARIX Molfile
        /// </summary>
        /// <param name="SMILES">SMILES string</param>
        /// <returns>CALSARIX Molfile string</returns>
        public static string SMILESToMolfileString(string SMILES)
        {
            string molString = string.Empty;

            // Any SMILES containing ">>" is treated as a reaction and converted to a reaction
            // file; a null input throws on Contains.
            if (SMILES.Contains(">>"))
            {
                molString = CaldaDexAPIHelper.SMILESToRxnfileString(SMILES);
            }
            else
            {
                molString = CaldaDexAPIHelper.SMILESToMolfileString(SMILES);
            }

            return molString;
        }

        #endregion

        #region Helm Support
        /// <summary>
        /// Converts a Helm string to a Molecule
        /// HELM specs are available at http://pistoiaalliance.orgHELM
        /// </summary>
        /// <param name="helm">Helm string to be converted</param>
        /// <returns>CALSARIX Molfile string</returns>
        public static string HelmToMolfileString(string helm)
        {
            string molfile = string.Empty;
            // Null or empty HELM yields an empty string without calling the library.
            if (!string.IsNullOrEmpty(helm))
            {
                // The library output is first folded from granular nucleotides to monolithic form,
                // and residue names are fixed only if that result is non-empty.
                string granularMolfile = ConvertGranularNucleotideToMonolithic(CaldaDexAPIHelper.HelmToMolfileString(helm));
                if (!string.IsNullOrEmpty(granularMolfile))
                {
                    molfile = GetMolFileWithCorrectResidueNames(granularMolfile);
                }
            }
            return molfile;
        }

        /// <summary>
        /// Converts a Helm string to a Molecule
        /// HELM specs are available at http://pistoiaalliance.orgHELM
        /// </summary>
        /// <param name="helm">Helm string to be converted</param>
        /// <returns>CALSARIX Molfile string</returns>
        public static string HelmToGranularMolfileString(string helm)
        {
            string molfile = string.Empty;
            if (!string.IsNullOrEmpty(helm))
            {
                // Unlike HelmToMolfileString, the granular form is kept; only residue names are
                // normalised.
                string granularMolfile = CaldaDexAPIHelper.HelmToMolfileString(helm);
                if (!string.IsNullOrEmpty(granularMolfile))
                {

                    molfile = GetMolFileWithCorrectResidueNames(granularMolfile);


                }
            }
            return molfile;
        }

        /// <summary>
        /// This function converts the the residue information in molfile to correct format. For example AA/ala/A -> AA/Ala/A 
        /// </summary>
        /// <param name="molfile"></param>
        /// <returns>Correct RESIDUE format</returns>
        private static string GetMolFileWithCorrectResidueNames(string molfile)
        {

            // Each entry rewrites only the exact class/name/letter triple, so a residue named in
            // lower case in any other position is left as is. Example: "AA/ala/A" becomes
            // "AA/Ala/A", while "AA/ala/X" is unchanged.
            if (molfile.Contains(@"AA/ala/A")) molfile = molfile.Replace(@"AA/ala/A", @"AA/Ala/A");
            if (molfile.Contains(@"AA/cys/C")) molfile = molfile.Replace(@"AA/cys/C", @"AA/Cys/C");
            if (molfile.Contains(@"AA/asp/D")) molfile = molfile.Replace(@"AA/asp/D", @"AA/Asp/D");
            if (molfile.Contains(@"AA/glu/E")) molfile = molfile.Replace(@"AA/glu/E", @"AA/Glu/E");
            if (molfile.Contains(@"AA/phe/F")) molfile = molfile.Replace(@"AA/phe/F", @"AA/Phe/F");
            if (molfile.Contains(@"AA/gly/G")) molfile = molfile.Replace(@"AA/gly/G", @"AA/Gly/G");
            if (molfile.Contains(@"AA/his/H")) molfile = molfile.Replace(@"AA/his/H", @"AA/His/H");
            if (molfile.Contains(@"AA/ile/I")) molfile = molfile.Replace(@"AA/ile/I", @"AA/Ile/I");
            if (molfile.Contains(@"AA/lys/K")) molfile = molfile.Replace(@"AA/lys/K", @"AA/Lys/K");
            if (molfile.Contains(@"AA/leu/L")) molfile = molfile.Replace(@"AA/leu/L", @"AA/Leu/L");
            if (molfile.Contains(@"AA/met/M")) molfile = molfile.Replace(@"AA/met/M", @"AA/Met/M");
            if (molfile.Contains(@"AA/asn/N")) molfile = molfile.Replace(@"AA/asn/N", @"AA/Asn/N");
            if (molfile.Contains(@"AA/pyl/O")) molfile = molfile.Replace(@"AA/pyl/O", @"AA/Pyl/O");
            if (molfile.Contains(@"AA/pro/P")) molfile = molfile.Replace(@"AA/pro/P", @"AA/Pro/P");
            if (molfile.Contains(@"AA/gln/Q")) molfile = molfile.Replace(@"AA/gln/Q", @"AA/Gln/Q");
            if (molfile.Contains(@"AA/arg/R")) molfile = molfile.Replace(@"AA/arg/R", @"AA/Arg/R");
            if (molfile.Contains(@"AA/ser/S")) molfile = molfile.Replace(@"AA/ser/S", @"AA/Ser/S");
            if (molfile.Contains(@"AA/thr/T")) molfile = molfile.Replace(@"AA/thr/T", @"AA/Thr/T");
            if (molfile.Contains(@"AA/sec/U")) molfile = molfile.Replace(@"AA/sec/U", @"AA/Sec/U");
            if (molfile.Contains(@"AA/val/V")) molfile = molfile.Replace(@"AA/val/V", @"AA/Val/V");
            if (molfile.Contains(@"AA/trp/W")) molfile = molfile.Replace(@"AA/trp/W", @"AA/Trp/W");
            if (molfile.Contains(@"AA/tyr/Y")) molfile = molfile.Replace(@"AA/tyr/Y", @"AA/Tyr/Y");
            return molfile;

        }

        /// <summary>
        /// Converts a Helm string to a Molecule
        /// HELM specs are available at http://pistoiaalliance.orgHELM
        /// </summary>
        /// <param name="helm">Helm string to be converted</param>
        /// <returns>Molecule</returns>
        public static Molecule HelmToMolecule(string helm)
        {
            string molfile = HelmToMolfileString(helm);
            return new MoleculeIO().ReadMoleculeFromString(molfile);
        }

        /// <summary>
        /// Converts a Helm string to a Molecule
        /// HELM specs are available at http://pistoiaalliance.orgHELM
        /// </summary>
        /// <param name="helm">Helm string to be converted</param>
        /// <returns>Molecule</returns>
        public static Molecule HelmToGranularMolecule(string helm)
        {
            string molfile = HelmToGranularMolfileString(helm);
            // The granular string is read with the granular reader; reading it with
            // ReadMoleculeFromString would not be the same path.
            return new MoleculeIO().ReadGranularMolString(molfile);
        }

        /// <summary>
        /// This function converts a molecule object into a corresponding Helm string
        /// converting a molecule to a helm string can loose the information in a molecule
        /// if the molecule is not a valid HELM molecule.
        /// if showError is passed, we first need to check whether the molecule is valid helm or not
        /// if it is not valid helm molecule we will give a warning to the user to make sure the molecule
        /// is valid helm
        /// </summary>
        /// <param name="inMol">molecule string, assuming this is not a reaction</param>
        /// <param name="showError"> indication whether to show error if the molecule is not a valid helm molecule</param>
        /// <returns>Helm string</returns>
        public static string MoleculeToHelm(Molecule inMol, bool showError)
        {
            if (inMol == null)
            {
                throw new ApplicationException("Null molfile cannot be converted to SMILES string");
            }
            // A clone is serialised so the caller's molecule is not changed by molfile generation.
            string molfile = MoleculeIO.GenerateMolfileString((Molecule)inMol.Clone());
            string helmString = MolfileStringToHelm(molfile);

            if (showError)
            {
                bool valid = true;
                // The validity check runs on the generated HELM, not on the molecule, so a
                // conversion that dropped information is caught here.
                string helmError = CaldaDexAPIHelper.CheckForValidHelm(helmString, out valid);
                // A message alone does not throw; an exception is raised only when a message is
                // present and valid is false. A false result with an empty message returns the
                // HELM string unchanged.
                if (!string.IsNullOrEmpty(helmError))
                {
                    if (!valid)
                    {
                        throw new ApplicationException(helmError);
                    }
                }
            }
            return helmString;
        }

        /// <summary>
        /// This function converts a molecule object into a corresponding Helm string
        /// converting a molecule to a helm string can loose the information in a molecule
        /// if the molecule is not a valid HELM molecule.
        /// </summary>
        /// <param name="inMol">molecule string, assuming this is not a reaction</param>
        /// <returns>Helm string</returns>
        public static string MoleculeToHelm(Molecule inMol)
        {
            // The single-argument overload always validates, so it can throw on invalid HELM.
            return MoleculeToHelm(inMol, true);
        }

        /// <summary>
        /// This function converts a molecule object into a corresponding Xhelm string
        /// converting a molecule to a Xhelm string can loose the information in a molecule
        /// if the molecule is not a valid Xhelm molecule.
        /// </summary>
        /// <param name="inMol">molecule</param>
        /// <returns>Xhelm string</returns>
        public static string MoleculeToXHelm(Molecule inMol)
        {
            if (inMol == null)
            {
                throw new ApplicationException("Null molfile cannot be converted to SMILES string");
            }
            string molfile = MoleculeIO.GenerateMolfileString((Molecule)inMol.Clone());
            return MolfileStringToXHelm(molfile);
        }

        /// <summary>
        /// This function converts a molfile String object into a corresponding Xhelm string
        /// converting a molecule to a Xhelm string can loose the information in a molecule
        /// if the molecule is not a valid Xhelm molecule.
        /// </summary>
        /// <param name="inMol">molfileString</param>
        /// <returns>Xhelm string</returns>
        public static string MolfileStringToXHelm(string molfile)
        {
            string xHelmString = string.Empty;
            return CaldaDexAPIHelper.MolfileStringToXHelm(molfile);
        }

        /// <summary>
        /// This function converts a molecule object into a corresponding Helm string
        /// </summary>
        /// <param name="inMol">Molfile string</param>
        /// <returns>Helm string</returns>
        public static string MolfileStringToHelm(string molfile)
        {
            string helmString = string.Empty;
            // If the library is not available the call returns an empty string rather than
            // throwing.
            if (Available)
            {
                helmString = CaldaDexAPIHelper.MolfileStringToHelm(molfile);
            }
            return helmString;
        }

        #endregion Helm Support

        /// <summary>
        /// Checks whether the molecule in context has structure that cannot be converted to SMILES
        /// </summary>
        /// <param name="mol">molecule object</param>
        /// <returns>flag whether the molecule can be converted into a SMILES string</returns>
        public static bool ValidCaldaDexAPIStructureCheck(Molecule mol)
        {
            // A null molecule is reported as not convertible rather than throwing.
            if (mol == null)
            {
                return false;
            }
            // Sequences, query features, multiple-endpoint bonds and V3000 zero-order bonds each
            // make the molecule unfit for SMILES; any one of them gives false.
            if (mol.HasSequence() || mol.ContainsQueryFeature || mol.HasMultipleEndBond || mol.HasV3000ZeroOrderBonds)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This function returns NEMA Key for a given molfile
        /// </summary>
        /// <param name="molecule">Molecule for which NEMA Key should be returned</param>
        /// <returns>NEMA Key for the Molecule</returns>
        public static string GetNEMAKey(Molecule molecule)
        {
            return CaldaDexAPIHelper.GetNEMAKey(MoleculeIO.GenerateMolfileString(molecule, null, true));
        }

        /// <summary>
        /// This function returns NEMA Key for a given molfile
        /// </summary>
        /// <param name="molfile">Molecule file string for which NEMA Key should be returned</param>
        /// <returns>NEMA Key for the MolFile</returns>
        public static string GetNEMAKey(string molfile)
        {
            return CaldaDexAPIHelper.GetNEMAKey(molfile);
        }

        /// <summary>
        /// This function return molecule weight for a given molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="molWeight">Molecule weight</param>
        /// <returns>true if the molecular weight could be calculate, false otherwise</returns>
        public static bool GetMolecularWeight(string moleculeString, out string molWeight)
        {
            try
            {
                if (string.IsNullOrEmpty(moleculeString))
                {
                    molWeight = string.Empty;
                    return false;
                }
                else
                {
                    // The string is parsed to pick the reaction or molecule weight call; both
                    // receive the periodic table and isotope paths from the install directory.
                    if (new MoleculeIO().ReadMoleculeFromString(moleculeString).IsReaction())
                    {
                        return CaldaDexAPIHelper.GetMolecularWeightForReactions(moleculeString, out molWeight, PtablePath, IsotopePath);
                    }
                    else
                    {
                        return CaldaDexAPIHelper.GetMolecularWeight(moleculeString, out molWeight, PtablePath, IsotopePath);
                    }
                }
            }
            catch (Exception ex)
            {
                //cancel the exception as it is indicating that there is an invalid element in the structure
                if (ex != null && ex.Message.Contains("Incomplete element information"))
                {
                    throw new Exception("PT");
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// This function return molecule weight for a given molecule object
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="molWeight">Molecule weight</param>
        /// <returns>true if the molecular weight could be calculate, false otherwise</returns>
        public static bool GetMolecularWeight(Molecule molecule, out string molWeight)
        {
            try
            {
                // An empty generated molfile gives false with an empty weight, without calling the
                // library.
                string molfile = MoleculeIO.GenerateMolfileString(molecule);
                if (string.IsNullOrEmpty(molfile))
                {
                    molWeight = string.Empty;
                    return false;
                }
                else
                {
                    // The reaction test uses the Molecule itself rather than reparsing the molfile
                    // text.
                    if (molecule.IsReaction())
                    {
                        return CaldaDexAPIHelper.GetMolecularWeightForReactions(molfile, out molWeight, PtablePath, IsotopePath);
                    }
                    else
                    {
                        return CaldaDexAPIHelper.GetMolecularWeight(molfile, out molWeight, PtablePath, IsotopePath);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function return molecule weight for a given molecule string with 
        /// customized  decimal rounding
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="roundToDecimal">no: of decimals to round</param>
        /// <param name="molWeight">Molecule weight</param>
        /// <returns>true if the molecular weight could be calculate, false otherwise</returns>
        public static bool GetMolecularWeight(string moleculeString, int roundToDecimal, out string molWeight)
        {
            try
            {
                if (string.IsNullOrEmpty(moleculeString))
                {
                    molWeight = string.Empty;
                    return false;
                }
                else
                {
                    // roundToDecimal is passed through unchanged to the library, which does the
                    // rounding.
                    if (new MoleculeIO().ReadMoleculeFromString(moleculeString).IsReaction())
                    {
                        return CaldaDexAPIHelper.GetMolecularWeightForReactions(moleculeString, roundToDecimal, out molWeight, PtablePath, IsotopePath);
                    }
                    else
                    {
                        return CaldaDexAPIHelper.GetMolecularWeight(moleculeString, roundToDecimal, out molWeight, PtablePath, IsotopePath);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function return molecule weight for a given molecule object
        /// with customized decimal rounding.
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="roundtoDecimal">no: of decimals to round</param>
        /// <param name="molWeight">Molecule weight</param>
        /// <returns>true if the molecular weight could be calculate, false otherwise</returns>
        public static bool GetMolecularWeight(Molecule molecule, int roundToDecimal, out string molWeight)
        {
            try
            {
                string molfile = MoleculeIO.GenerateMolfileString(molecule);
                if (string.IsNullOrEmpty(molfile))
                {
                    molWeight = string.Empty;
                    return false;
                }
                else
                {
                    if (molecule.IsReaction())
                    {
                        return CaldaDexAPIHelper.GetMolecularWeightForReactions(molfile, roundToDecimal, out molWeight, PtablePath, IsotopePath);
                    }
                    else
                    {
                        return CaldaDexAPIHelper.GetMolecularWeight(molfile, roundToDecimal, out molWeight, PtablePath, IsotopePath);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function return molecule mass for a given molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="molMass">Molecule Mass</param>
        /// <returns>true if the molecular mass could be calculate, false otherwise</returns>
        public static bool GetMolecularMass(string moleculeString, out string molMass)
        {
            // Mass calls, unlike weight calls, pass no periodic table or isotope paths.
            if (string.IsNullOrEmpty(moleculeString))
            {
                molMass = string.Empty;
                return false;
            }
            else
            {
                if (new MoleculeIO().ReadMoleculeFromString(moleculeString).IsReaction())
                {
                    return CaldaDexAPIHelper.GetMolecularMassForReactions(moleculeString, out molMass);
                }
                else
                {
                    return CaldaDexAPIHelper.GetMolecularMass(moleculeString, out molMass);
                }
            }
        }

        /// <summary>
        /// This function return molecule mass for a given molecule object
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="molMass">Molecule mass</param>
        /// <returns>true if the molecular mass could be calculate, false otherwise</returns>
        public static bool GetMolecularMass(Molecule molecule, out string molMass)
        {
            string molfile = MoleculeIO.GenerateMolfileString(molecule);
            if (string.IsNullOrEmpty(molfile))
            {
                molMass = string.Empty;
                return false;
            }
            else
            {
                if (molecule.IsReaction())
                {
                    return CaldaDexAPIHelper.GetMolecularMassForReactions(molfile, out molMass);
                }
                else
                {
                    return CaldaDexAPIHelper.GetMolecularMass(molfile, out molMass);
                }
            }
        }

        /// <summary>
        /// This function return molecular mass for a given molecule string with 
        /// customized  decimal rounding
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="roundToDecimal">no: of decimals to round</param>
        /// <param name="molWeight">Molecularmass</param>
        /// <returns>true if the molecular mass could be calculate, false otherwise</returns>
        public static bool GetMolecularMass(string moleculeString, int roundToDecimal, out string molMass)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                molMass = string.Empty;
                return false;
            }
            else
            {
                if (new MoleculeIO().ReadMoleculeFromString(moleculeString).IsReaction())
                {
                    return CaldaDexAPIHelper.GetMolecularMassForReactions(moleculeString, roundToDecimal, out molMass);
                }
                else
                {
                    return CaldaDexAPIHelper.GetMolecularMass(moleculeString, roundToDecimal, out molMass);
                }
            }
        }

        /// <summary>
        /// This function returns Molecular Formula for a molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="formula">molecule formula</param>
        /// <returns>true if the molecule formula could be computed, false otherwise</returns>
        public static bool GetMolecularFormula(string moleculeString, out string formula)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                formula = string.Empty;
                return false;
            }
            else
            {
                // The string is parsed once and reused for both the reaction test and the isotope
                // test.
                Molecule m = new MoleculeIO().ReadMoleculeFromString(moleculeString);
                if (m.IsReaction())
                {
                    return CaldaDexAPIHelper.GetMolecularFormulaForReactions(moleculeString, out formula);
                }
                else
                {
                    // Molecules that carry isotopes use the formula overload with an extra false
                    // argument; molecules without isotopes use the default overload.
                    if (m.HasIsotopes())
                    {
                        return CaldaDexAPIHelper.GetMolecularFormula(moleculeString, out formula, false);
                    }
                    else
                    {
                        return CaldaDexAPIHelper.GetMolecularFormula(moleculeString, out formula);
                    }
                }
            }
        }

        /// <summary>
        /// This funciton returns Molecular formula for a Molecule object
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <param name="formula">molecule formula</param>
        /// <returns>true if the Molccule formula could be computed, false otherwise</returns>
        public static bool GetMolecularFormula(Molecule molecule, out string formula)
        {
            string molfile = MoleculeIO.GenerateMolfileString(molecule);
            if (string.IsNullOrEmpty(molfile))
            {
                formula = string.Empty;
                return false;
            }
            else
            {
                if (molecule.IsReaction())
                {
                    return CaldaDexAPIHelper.GetMolecularFormulaForReactions(molfile, out formula);
                }
                else
                {
                    if (molecule.HasIsotopes())
                    {
                        return CaldaDexAPIHelper.GetMolecularFormula(molfile, out formula, false);
                    }
                    else
                    {
                        return CaldaDexAPIHelper.GetMolecularFormula(molfile, out formula);
                    }
                }
            }
        }

        /// <summary>
        /// This function returns Molecular composition for a molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="formula">molecular composition</param>
        /// <returns>true if the molecule formula could be computed, false otherwise</returns>
        public static bool GetMolecularComposition(string moleculeString, out string composition)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                composition = string.Empty;
                return false;
            }
            else
            {
                if (new MoleculeIO().ReadMoleculeFromString(moleculeString).IsReaction())
                {
                    return CaldaDexAPIHelper.GetMolecularCompositionForReactions(moleculeString, out composition);
                }
                else
                {
                    return CaldaDexAPIHelper.GetMolecularComposition(moleculeString, out composition);
                }
            }
        }

        /// <summary>
        /// This function sets the no. of blocked/end polymer connections 
        /// </summary>
        /// <param name="numConn">no. of connections</param>
        public static void SetNumBlockedConnections(int numConn)
        {
            CaldaDexAPIHelper.SetNumBlockedConnections(numConn);
        }

        /// <summary>
        /// This function returns polar surface area for a molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="area">polar surface area</param>
        /// <returns>true if the polar surface area could be computed, otherwise false</returns>
        public static bool GetPolarSurfaceArea(string moleculeString, out string area)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                area = string.Empty;
                return false;
            }
            // Reactions are rejected with false and an empty area; polar surface area is computed
            // only for single molecules.
            Molecule m = new MoleculeIO().ReadMoleculeFromString(moleculeString);
            if (m.IsReaction())
            {
                area = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetPolarSurfaceArea(moleculeString, out area);
        }

        /// <summary>
        /// This function returns polar surface area for a molecule
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <param name="area">polar surface area</param>
        /// <returns>true if the polar surface area could be computed, otherwise false</returns>
        public static bool GetPolarSurfaceArea(Molecule molecule, out string area)
        {
            string molfile = MoleculeIO.GenerateMolfileString(molecule);
            // Both an empty molfile and a reaction give false and an empty area.
            if (string.IsNullOrEmpty(molfile) || molecule.IsReaction())
            {
                area = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetPolarSurfaceArea(molfile, out area);
        }

        /// <summary>
        /// This function calculates polar surface area for a molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <returns>polar surface area, or an empty string if it could not be computed</returns>
        public static string GetPolarSurfaceArea(string moleculeString)
        {
            // This overload does not check for reactions and ignores the library's success flag;
            // the caller sees only the area, which is empty when nothing was produced.
            string area = string.Empty;
            if (string.IsNullOrEmpty(moleculeString))
            {
                return string.Empty;
            }
            CaldaDexAPIHelper.GetPolarSurfaceArea(moleculeString, out area);
            return area;
        }

        /// <summary>
        /// This function returns Alogp for a molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="alogP">alog descriptor for the molecule string</param>
        /// <returns>true if the alogp could be computed, otherwise false</returns>
        public static bool GetAlogP(string moleculeString, out string alogP)
        {
            // Only null or empty input is screened here; reactions are passed to the library as
            // they are.
            if (string.IsNullOrEmpty(moleculeString))
            {
                alogP = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetAlogP(moleculeString, out alogP);
        }

        /// <summary>
        /// This function returns number of rotatable bonds for a molecule string
        /// </summary>
        /// <param name="moleculeString">molecule string</param>
        /// <param name="numRotBonds">number of rotatable bonds</param>
        /// <returns>true if the number of rotatable bonds could be computed, otherwise false</returns>
        public static bool GetRotatableBonds(string moleculeString, out int numRotBonds)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                // On empty input the count is 0 and the result false, so a 0 with true means the
                // library found no rotatable bonds.
                numRotBonds = 0;
                return false;
            }
            return CaldaDexAPIHelper.GetRotatableBonds(moleculeString, out numRotBonds);
        }

        /// <summary>
        /// This function returns Alogp for a molecule
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <param name="alogP">alog descriptor for the molecule</param>
        /// <returns>true if the alogp could be computed, otherwise false</returns>
        public static bool GetAlogP(Molecule molecule, out string alogP)
        {
            string molfile = MoleculeIO.GenerateMolfileString(molecule);
            if (string.IsNullOrEmpty(molfile) || molecule.IsReaction())
            {
                alogP = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetAlogP(molfile, out alogP);
        }

        /// <summary>
        /// This function returns number of hydrogen donors for a molecule
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <param name="HdonorsNum">hydrogen donors</param>
        /// <returns>true if the number of donors could be computed, otherwise false</returns>
        public static bool GetNumDonors(Molecule molecule, out string HdonorsNum)
        {
            string molfile = MoleculeIO.GenerateMolfileString(molecule);
            if (string.IsNullOrEmpty(molfile) || molecule.IsReaction())
            {
                HdonorsNum = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetNumDonors(molfile, out HdonorsNum);
        }

        /// <summary>
        /// This function returns number of hydrogen acceptors for a molecule
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <param name="HacceptorsNum">hydrogen acceptors</param>
        /// <returns>true if the number of acceptors could be computed, otherwise false</returns>
        public static bool GetNumAcceptors(Molecule molecule, out string HacceptorsNum)
        {
            string molfile = MoleculeIO.GenerateMolfileString(molecule);
            if (string.IsNullOrEmpty(molfile) || molecule.IsReaction())
            {
                HacceptorsNum = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetNumAcceptors(molfile, out HacceptorsNum);
        }

        /// <summary>
        /// This function returns number of stereocenters for a molecule
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <param name="stereoCount">number of stereocenters</param>
        /// <returns>true if the stereo count could be computed, otherwise false</returns>
        public static bool GetStereoCount(Molecule molecule, out int stereoCount)
        {
            // No empty-molfile check is made here, unlike the other Molecule overloads; reactions
            // go to the reaction stereo count.
            string molfile = MoleculeIO.GenerateMolfileString(molecule);
            if (molecule.IsReaction())
            {
                return CaldaDexAPIHelper.GetStereoCountForReactions(molfile, out stereoCount);
            }
            else
            {
                return CaldaDexAPIHelper.GetStereoCount(molfile, out stereoCount);
            }
        }

        /// <summary>
        /// This function returns number of hydrogen donors for a molecule
        /// </summary>
        /// <param name="moleculeString">moleculeString</param>
        /// <param name="HdonorsNum">hydrogen donors</param>
        /// <returns>true if the number of donors could be computed, otherwise false</returns>
        public static bool GetNumDonors(string moleculeString, out string HdonorsNum)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                HdonorsNum = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetNumDonors(moleculeString, out HdonorsNum);
        }

        /// <summary>
        /// This function returns number of hydrogen acceptors for a molecule
        /// </summary>
        /// <param name="moleculeString">moleculeString</param>
        /// <param name="HacceptorsNum">hydrogen acceptors</param>
        /// <returns>true if the number of acceptors could be computed, otherwise false</returns>
        public static bool GetNumAcceptors(string moleculeString, out string HacceptorsNum)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                HacceptorsNum = string.Empty;
                return false;
            }
            return CaldaDexAPIHelper.GetNumAcceptors(moleculeString, out HacceptorsNum);
        }

        /// <summary>
        /// This function returns number of stereocenters for a molecule
        /// </summary>
        /// <param name="moleculeString">moleculeString</param>
        /// <param name="stereoCount">number of stereocenters</param>
        /// <returns>true if the stereo count could be computed, otherwise false</returns>
        public static bool GetStereoCount(string moleculeString, out int stereoCount)
        {
            if (string.IsNullOrEmpty(moleculeString))
            {
                stereoCount = 0;
                return false;
            }
            return CaldaDexAPIHelper.GetStereoCount(moleculeString, out stereoCount);
        }

        /// <summary>
        /// This function would initialize the search against a query molecule
        /// </summary>
        /// <param name="queryMolecule">query molecule</param>
        /// <returns>whether atleast one match was found</returns>
        public static bool InitializeSearch(string queryMolecule, bool exactMatch)
        {
            // Sets the query that later HasAnyMatch calls compare against, so it must be called
            // before them.
            return CaldaDexAPIHelper.InitializeSearch(queryMolecule, exactMatch);
        }

        /// <summary>
        /// This function returns if the target molecule has a match with the
        /// query molecule defined during the initialize search
        /// </summary>
        /// <param name="targetMolecule">target molecule</param>
        /// <returns>flag whether there is a match in the target molecule based on the query 
        /// molecule defined in the initialize seach call</returns>
        public static bool HasAnyMatch(string targetMolecule)
        {
            // Matches against the query stored by the most recent InitializeSearch call.
            return CaldaDexAPIHelper.HasAnyMatch(targetMolecule);
        }


        /// <summary>
        /// This function returns all the individual molfileString from a reaction string
        /// </summary>
        /// <param name="molfileString">molfile string</param>
        /// <returns>Dictionary object, key is the role and the value is the molfile string</returns>
        public static Dictionary<string, string> GetMolStringsFromReaction(string molfileString)
        {
            try
            {
                return CaldaDexAPIHelper.GetMolStringsFromReaction(molfileString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///     This function returns all the atoms in the molfileString
        ///     that reflect potentially a stereo atom center
        /// </summary>
        /// <param name="molfileString">molfile string</param>
        /// <returns>list of atom indexes</returns>
        public static List<int> GetPotentialStereoAtomIndexes(string molfileString)
        {
            try
            {
                return CaldaDexAPIHelper.GetPotentialStereoAtomIndexes(molfileString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///     This function returns all the atoms in the molfileString
        ///     that reflect a potentially stereo atom center
        /// </summary>
        /// <param name="molfileString">molfile string for the reaction</param>
        /// <returns>Dictionary</returns>
        public static Dictionary<string, int> GetPotentialStereoAtomIndexesReaction(string molfileString)
        {
            try
            {
                return CaldaDexAPIHelper.GetPotentialStereoAtomIndexesReaction(molfileString);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// This function returns all the atoms in the molfileString
        /// that reflect a stereo atom center
        /// </summary>
        /// <param name="molfileString">molecule (or retcon)</param>
        /// <param name="reRun">should this become a reRun operation; used to regain the R's (after S/R flip)</param>
        /// <param name="errMessage">message out</param>
        /// <returns>list of atom indexes</returns>
        public static Dictionary<int, string> GetStereoAtomIndexesRS(string molfileString, bool reRun, out string errMessage)
        {
            try
            {
                return CaldaDexAPIHelper.GetStereoAtomIndexesRS(molfileString, reRun, out errMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///     This function returns all the atoms in the molfileString
        ///     that reflect a allene center
        /// <param name="molfileString">molfile string for the molecule</param>
        /// <param name="reRun">should this become a reRun operation; used to regain enantio states (after shift in state)</param>
        /// <param name="errMessage">message out</param>
        /// </summary>
        public static Dictionary<int, string> GetAlleneCenters(string molfileString, bool reRun, out string errMessage)
        {
            try
            {
                return CaldaDexAPIHelper.GetAlleneCenters(molfileString, reRun, out errMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        ///     This function returns all the atoms in the molfileString
        ///     that reflect a allene center
        ///                  OVERLOAD returns state of NULL for error input requests
        /// <param name="molfileString">molfile string for the molecule</param>
        /// <param name="errMessage">message out</param>
        /// </summary>
        public static Dictionary<int, string> GetAlleneCenters(string molfileString, out string errMessage)
        {
            try
            {
                // Same as the three-argument overload with reRun false.
                return CaldaDexAPIHelper.GetAlleneCenters(molfileString, false, out errMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///     This function returns all the bonds in the molfileString
        ///     that reflect a atropisomer 
        /// </summary>
        /// <param name="molfileString">molfile string for the molecule</param>
        /// <param name="reRun">should this become a reRun operation; used to regain atropisomer bond states (after shift in state)</param>
        /// <param name="errMessage">message out</param>
        public static Dictionary<int, string> GetAtropisomerBonds(string molfileString, bool reRun, out string errMessage)
        {
            try
            {
                return CaldaDexAPIHelper.GetAtropisomerBonds(molfileString, reRun, out errMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        ///     This function returns all the bonds in the molfileString
        ///     that reflect a atropisomer center
        ///                  OVERLOAD returns state of NULL for error input requests
        /// <param name="molfileString">molfile string for the molecule</param>
        /// <param name="errMessage">message out</param>
        /// </summary>
        public static Dictionary<int, string> GetAtropisomerBonds(string molfileString, out string errMessage)
        {
            try
            {
                // Same as the three-argument overload with reRun false.
                return CaldaDexAPIHelper.GetAtropisomerBonds(molfileString, false, out errMessage);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function returns if the molecule has any alllene center
        /// useful in disallowing specific stereo additions
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <returns>flag, whether the molecule has allene center</returns>
        public static bool HasAnyAlleneCenters(Molecule molecule)
        {
            try
            {
                string molfileString = MoleculeIO.GenerateMolfileString(molecule);
                // Reactions are sent to the library even when the generated molfile is empty; the
                // empty check applies only to single molecules.
                if (molecule.IsReaction())
                {
                    return CaldaDexAPIHelper.HasAnyAlleneCentersForReaction(molfileString);
                }
                else
                {
                    if (!string.IsNullOrEmpty(molfileString))
                    {
                        return CaldaDexAPIHelper.HasAnyAlleneCenters(molfileString);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function returns if the molecule has any axial stereo atom
        /// useful in disallowing specific stereo additions
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <returns>flag, whether the molecule has axial stereo</returns>
        public static bool HasAnyAxialStereo(Molecule molecule)
        {
            try
            {
                string molfileString = MoleculeIO.GenerateMolfileString(molecule);
                // Here the empty check comes before the reaction test, so an empty molfile gives
                // false for reactions too.
                if (!string.IsNullOrEmpty(molfileString))
                {
                    if (molecule.IsReaction())
                    {
                        return CaldaDexAPIHelper.HasAnyAxialStereoForReaction(molfileString);
                    }
                    else
                    {
                        return CaldaDexAPIHelper.HasAnyAxialStereo(molfileString);
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function returns atom indexes if the molecule has any axial stereo atom
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <returns>list of atom indexes for axial stereo centers</returns>
        public static List<int> GetAxialStereoAtoms(Molecule molecule)
        {
            try
            {
                string molfileString = MoleculeIO.GenerateMolfileString(molecule);
                // As in HasAnyAlleneCenters, reactions skip the empty check; an empty
                // single-molecule molfile gives an empty list, not null.
                if (molecule.IsReaction())
                {
                    return CaldaDexAPIHelper.GetAxialStereoAtomsForReactions(molfileString);
                }
                else
                {
                    if (!string.IsNullOrEmpty(molfileString))
                    {
                        return CaldaDexAPIHelper.GetAxialStereoAtoms(molfileString);
                    }
                    else
                    {
                        return new List<int>();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function returns if the molecule has any atropisomer bonds
        /// useful in disallowing specific stereo additions
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <returns>flag, whether the molecule has atropisomer bonds</returns>
        public static bool HasAnyAtropisomerCenters(Molecule molecule)
        {
            try
            {
                string molfileString = MoleculeIO.GenerateMolfileString(molecule);
                // Reactions skip the empty check; an empty single-molecule molfile gives false.
                if (molecule.IsReaction())
                {
                    return CaldaDexAPIHelper.HasAnyAtropisomerCentersForReaction(molfileString);
                }
                else
                {
                    if (!string.IsNullOrEmpty(molfileString))
                    {
                        return CaldaDexAPIHelper.HasAnyAtropisomerCenters(molfileString);
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///     This function returns all the bonds in the molfileString
        ///     that reflect a stereo atom center
        /// </summary>
        /// <param name="molfileString">Molfile string</param>
        /// <param name="reRun">should this become a reRun operation; used to regain the C/T (after C/C flip)</param>
        /// <param name="errMessage">message out</param>
        /// <returns>list of atom indexes</returns>
        public static Dictionary<int, string> GetStereoBondIndexesEZ(string molfileString, bool reRun, out string errMessage)
        {
            return CaldaDexAPIHelper.GetStereoBondIndexesEZ(molfileString, reRun, out errMessage);
        }

        /// <summary>
        /// This function converts the reaction molecule by running atom mapping on the reaction
        /// and provide a mapped molecule file
        /// </summary>
        /// <param name="molfile">Molecule file string for the reaction molecule for which atom mapping has to be done</param>
        /// <param name="newMolFileString">new mol file string for which atom mapping is performed</param>
        /// <returns>true if there was a successful reaction mapping, otherwise false</returns>
        public static bool DoReactionMapping(string molfile, out string newMolFileString)
        {
            return CaldaDexAPIHelper.DoReactionMapping(molfile, out newMolFileString);
        }


        /// <summary>
        /// This function converts the reaction molecule by running atom mapping on the reaction
        /// and provide a mapped molecule file. This function basically tries to clear the current
        /// reaciton for accurate atom mapping
        /// </summary>
        /// <param name="molfile">Molecule file string for the reaction molecule for which atom mapping has to be done</param>
        /// <param name="newMolFileString">new mol file string for which atom mapping is performed</param>
        /// <returns>true if there was a successful reaction mapping, otherwise false</returns>
        public static bool ClearReactionMapping(string molfile, out string newMolFileString)
        {
            return CaldaDexAPIHelper.ClearReactionMapping(molfile, out newMolFileString);
        }

        /// <summary>
        /// This function performs general query check against a molecule or reaction
        /// depending on the context of the input molecule; Also IsQuery/IsRegister billing
        /// can be specified
        /// </summary>
        /// <param name="molfileString">mol file string</param>
        /// <param name="IsReaction">flag, whether the molfileString is a reaction molecule file string</param>
        /// <param name="IsQuery">if the request is for providing Query or Registration Strings</param>
        /// <param name="result">result of the Query check</param>
        /// <returns>PPAPI call status</returns>
        public static bool GeneralQueryCheck(string molfileString, bool IsReaction, bool IsQuery, out string[] result)
        {
            // Exceptions from either check become a one-element result holding the message, and
            // the return value stays false.
            bool callRes = false;
            result = null;
            try
            {
                // IsQuery chooses the query check; otherwise the registration check is run.
                if (IsQuery)
                {
                    callRes = QueryCheck(molfileString, IsReaction, out result);
                }
                else
                {
                    callRes = RegisterCheck(molfileString, IsReaction, out result);
                }
            }
            catch (Exception ex)
            {
                result = new string[] { ex.Message };
            }
            return callRes;
        }

        /// <summary>
        /// This function performs general query check against a molecule or reaction
        /// depending on the context of the input molecule
        /// </summary>
        /// <param name="molfileString">mol file string</param>
        /// <param name="IsReaction">flag, whether the molfileString is a reaction molecule file string</param>
        /// <param name="result">result of the Query check</param>
        /// <returns>PPAPI call status</returns>
        internal static bool QueryCheck(string molfileString, bool IsReaction, out string[] result)
        {
            // A thrown exception leaves callRes false and puts the message into a one-element
            // result array.
            bool callRes = false;
            result = null;
            try
            {
                if (IsReaction)
                {
                    callRes = CaldaDexAPIHelper.QueryCheckReaction(molfileString, out result);
                }
                else
                {
                    callRes = CaldaDexAPIHelper.QueryCheckMolecule(molfileString, out result);
                }
            }
            catch (Exception ex)
            {
                result = new string[] { ex.Message };
            }
            return callRes;
        }

        /// <summary>
        /// This function performs general Registration check against a molecule or reaction
        /// depending on the context of the input molecule
        /// </summary>
        /// <param name="molfileString">mol file string</param>
        /// <param name="IsReaction">flag, whether the molfileString is a reaction molecule file string</param>
        /// <param name="result">result of the RegisterationCheck</param>
        /// <returns>PPAPI call status</returns>
        internal static bool RegisterCheck(string molfileString, bool IsReaction, out string[] result)
        {
            // Failure handling matches QueryCheck: false plus a one-element array holding the
            // exception message.
            bool callRes = false;
            result = null;
            try
            {
                if (IsReaction)
                {
                    callRes = CaldaDexAPIHelper.RegisterCheckReaction(molfileString, out result);
                }
                else
                {
                    callRes = CaldaDexAPIHelper.RegisterCheckMolecule(molfileString, out result);
                }
            }
            catch (Exception ex)
            {
                result = new string[] { ex.Message };
            }
            return callRes;
        }

        /// <summary>
        /// This function saves the molFileString as an image in the new file
        /// </summary>
        /// <param name="molfileString">molecule file string</param>
        /// <param name="fileName">file name where image has to be saved</param>
        /// <param name="IsReaction">flag, whether it is a reaction or molecule</param>
        /// <param name="imgFormat">Image Format 0-Meta, 1-BMP, 2-PNG, 3-SVG, 4-JPEG 5-GIF</param>
        /// <returns>true if the picutre was created succesfully, otherwise false</returns>
        public static bool CreateCalPicture(string molfileString, string fileName, bool IsReaction, int imgFormat)
        {
            // Returns true even when the library produced no image, because nothing is written and
            // no exception is raised in that case.
            bool callRes = true;
            try
            {
                byte[] image = null;
                // imgFormat is passed to the library as it stands: 0 meta, 1 BMP, 2 PNG, 3 SVG, 4
                // JPEG, 5 GIF.
                if (!IsReaction)
                {
                    image = CaldaDexAPIHelper.CreateCalPictureMolecule(molfileString, imgFormat);
                }
                else
                {
                    image = CaldaDexAPIHelper.CreateCalPictureReaction(molfileString, imgFormat);
                }
                // A null image writes no file, so an existing file at fileName is left as it was.
                if (image != null)
                {
                    // FileMode.Create truncates any existing file before the image bytes are
                    // written.
                    BinaryWriter binaryW = new BinaryWriter(new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite));
                    binaryW.Write(image);
                    binaryW.Close();
                }
            }
            catch (Exception ex)
            {
                // The false assignment is followed by a rethrow, so callers see the exception
                // rather than a false return.
                callRes = false;
                throw ex;
            }
            return callRes;
        }

        /// <summary>
        /// This function converts a XHelm string into a Molecule string
        /// XHelm specs are available at http://www.openhelm.org/home
        /// </summary>
        /// <param name="xHelm">Helm string to be converted</param>
        /// <returns>Molecule</returns>
        public static Molecule XHelmToMolecule(string xHelm)
        {
            string molfile = XHelmToMolfileString(xHelm);
            return new MoleculeIO().ReadMoleculeFromString(molfile);
        }

        /// <summary>
        /// This function converts a XHelm string into a molecule string
        /// XHelm specs are available at http://www.openhelm.org/home
        /// </summary>
        /// <param name="xHelm">xHelm string to be converted</param>
        /// <returns>molecule string</returns>
        public static string XHelmToMolfileString(string xHelm)
        {
            string molFileString = string.Empty;
            return CaldaDexAPIHelper.XHelmToMolfileString(xHelm);
        }

        /// <summary>
        /// This function checks the molecule for bad valence
        /// </summary>
        /// <param name="molFileString">mol file string</param>
        /// <param name="IsReaction">flag, whether it is a reaction or molecule</param>
        /// <param name="result">result of the bad valence check</param>
        /// <param name="updatedMolfilestring">updated mol file string after the bad valence check</param>
        /// <returns>flag, whether the PPAPI call was successful</returns>
        public static bool CheckforBadValence(string molFileString, bool IsReaction, out string result, out string updatedMolfilestring)
        {
            bool callRes = true;
            result = string.Empty;
            int[] badValenceAtoms = null;
            updatedMolfilestring = string.Empty;
            try
            {
                if (IsReaction)
                {
                    badValenceAtoms = CaldaDexAPIHelper.CheckForBadValenceReaction(molFileString, out updatedMolfilestring);
                }
                else
                {
                    badValenceAtoms = CaldaDexAPIHelper.CheckForBadValenceMolecule(molFileString, out updatedMolfilestring);
                }
                // Null and empty arrays both mean no bad valence. Example: an array of 3 indexes
                // gives "3 atom(s) has exceeded valence".
                if (badValenceAtoms != null && badValenceAtoms.Length != 0)
                {
                    result = badValenceAtoms.Length.ToString() + " atom(s) has exceeded valence";
                }
                else
                {
                    result = "0 illegal valence center(s) detected.";
                }
            }
            catch (Exception ex)
            {
                // On failure the exception message replaces the result text and the call reports
                // false; updatedMolfilestring stays whatever was set before the throw.
                result = ex.Message;
                callRes = false;
            }
            return callRes;
        }

        /// <summary>
        /// This function does check to see if the molText is Valid V3000 format
        /// </summary>
        /// <param name="molFileString">mol file string</param>
        /// <param name="IsReaction">flag, whether reaction or molecule string</param>
        /// <param name="resultString">string indicating whether its valid V3000 format or not</param>
        /// <returns>true or false</returns>
        public static bool V3000FormatCheck(string molfileString, bool IsReaction, out string resultString)
        {
            bool PPAPICall = true;
            resultString = string.Empty;
            // Unlike the other checks, exceptions from the library are not caught here and reach
            // the caller.
            if (IsReaction)
            {
                PPAPICall = CaldaDexAPIHelper.V3000FormatCheckReaction(molfileString, out resultString);
            }
            else
            {
                PPAPICall = CaldaDexAPIHelper.V3000FormatCheckMolecule(molfileString, out resultString);
            }
            return PPAPICall;
        }

        /// <summary>
        /// This function detects atoms overlap
        /// </summary>
        /// <param name="molFileString">mol filestring</param>
        /// <param name="IsReaction">flag, whether molecule is a reaction or not</param>
        /// <param name="updatedMolfilestring">updated molfile string</param>
        /// <returns>indexes of the overlapping atoms</returns>
        public static int[] AtomOverlapCheck(string molfileString, bool IsReaction, out string updatedMolfilestring)
        {
            // The result is null when the library returns null; the updated molfile starts empty
            // and is filled by the library call.
            int[] atomIndexes = null;
            updatedMolfilestring = string.Empty;
            try
            {
                if (IsReaction)
                {
                    atomIndexes = CaldaDexAPIHelper.AtomOverlapCheckReaction(molfileString, out updatedMolfilestring);
                }
                else
                {
                    atomIndexes = CaldaDexAPIHelper.AtomOverlapCheckMolecule(molfileString, out updatedMolfilestring);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return atomIndexes;
        }

        /// <summary>
        /// This function detects Bond with zero length overlap
        /// </summary>
        /// <param name="molFileString">mol filestring</param>
        /// <param name="IsReaction">flag, whether molecule is a reaction or not</param>
        /// <param name="updatedMolfilestring">updated molfile string</param>
        /// <returns>indexes of the overlapping bonds</returns>
        public static int[] BondOverlapCheck(string molfileString, bool IsReaction, out string updatedMolfilestring)
        {
            // Despite the variable name, these are the indexes returned by the bond overlap check.
            int[] atomIndexes = null;
            updatedMolfilestring = string.Empty;
            try
            {
                if (IsReaction)
                {
                    atomIndexes = CaldaDexAPIHelper.BondOverlapCheckReaction(molfileString, out updatedMolfilestring);
                }
                else
                {
                    atomIndexes = CaldaDexAPIHelper.BondOverlapCheckMolecule(molfileString, out updatedMolfilestring);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return atomIndexes;
        }

        /// <summary>
        /// This function checks for Meso Molecules
        /// </summary>
        /// <param name="molfileString">Molecule to be checked for meso</param>
        /// <returns>whether the molecule is meso or not</returns>
        public static bool CheckForMesoMolecule(string molfileString)
        {
            try
            {
                return CaldaDexAPIHelper.CheckForMesoMolecule(molfileString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        ///CheckForMesoReactionMolecule
        ///updated optimized version of CheckForMesoReaction
        ///What the function does is, it separate the reaction ensemble 
        ///into '+' delimited component(s)
        /// then processes each reactant and product independently, verifying
        /// if either component does in fact contain Cis/Trans near meso
        /// stereo atoms.
        /// what this return is (as an 0-99 corresponding to a component)
        ///      then t/f value corresponding to status of near meso
        /// </summary>
        /// <param name="molfileString">Molecule to be checked for near meso</param>
        /// <returns>map of reaction components:tf_near_meso</returns>
        public static Dictionary<int, bool> CheckForMesoReactionMolecule(string molfileString)
        {
            try
            {
                // Keys are reaction component numbers from 0 to 99, and each value tells whether
                // that component is near meso.
                return CaldaDexAPIHelper.CheckForMesoReactionMolecule(molfileString);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This function Returns no of lone pairs in given atom if applicable
        /// </summary>
        /// <param name="selectedAtom">Selected atom</param>
        /// <param name="molecule"></param>
        /// <param name="IsReaction"></param>
        /// <returns>return no of lone pairs for given atom</returns>
        public static int GetAtomLonePairs(Atom selectedAtom, Molecule molecule, bool IsReaction)
        {
            // Null atoms, unnamed atoms and carbon atoms return 0 without calling the library.
            int loneElectrons = 0;
            if (selectedAtom == null)
            {
                return loneElectrons;
            }
            if (string.IsNullOrEmpty(selectedAtom.Name))
            {
                return loneElectrons;
            }
            // The carbon test is case-insensitive, so "C" and "c" are both skipped.
            if (selectedAtom.Name.ToLower().Equals("c"))
            {
                return loneElectrons;
            }
            try
            {
                // Errors are logged and 0 is returned, so a failure cannot be told apart from an
                // atom with no lone pairs.
                loneElectrons = CaldaDexAPIHelper.GetAtomLonePairs(MoleculeIO.GenerateMolfileString(molecule), selectedAtom.Name, selectedAtom.Charge, selectedAtom.BondCount, IsReaction);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CaldaDexAPIIO.cs-GetAtomLonePairs");
            }
            return loneElectrons;
        }

        /// <summary>
        /// The member names are passed as text to the library through ToString, so renaming a
        /// member changes the value it receives.
        /// </summary>
        public enum NucleotideGranuleType
        {
            BASE,
            P3,
            P5,
            SUGAR
        }
        public static string ModifyMonolithicNucleotide(string molfile, int atomIndex, NucleotideGranuleType granuleType, string templatemolfile)
        {
            try
            {
                // granuleType is sent as its enum name, for example "SUGAR".
                return CaldaDexAPIHelper.ModifyMonolithicNucleotide(molfile, atomIndex, granuleType.ToString(), templatemolfile);
            }
            catch (Exception pEx)
            {
                throw pEx;
            }
        }

        public static string ConvertGranularNucleotideToMonolithic(string molfile)
        {
            try
            {
                return CaldaDexAPIHelper.ConvertGranularNucleotideToMonolithic(molfile);
            }
            catch (Exception pEx)
            {
                throw pEx;
            }
        }

        /// <summary>
        /// This calls PPAPI call performs a cheshire cattype maintaining the same scale in
        /// the molfile
        /// </summary>
        /// <param name="molecule">molecule</param>
        /// <param name="bondlength">Bondlength</param>
        /// <param name="setCheshireScaleToUnselected">whether the cheshire scale should be applied to unselected parts</param>
        /// <returns></returns>
        public static string PerformCheshireModeClean(Molecule molecule, double bondlength, bool setCheshireScaleToUnselected)
        {
            string molfileString = MoleculeIO.GenerateMolfileString(molecule);
            try
            {
                // The molecule is serialised outside the try block, so a failure there is thrown
                // before the library is called.
                return CaldaDexAPIHelper.PerformCheshireModeCleanMolecule(molfileString, setCheshireScaleToUnselected, bondlength);
            }
            catch (Exception pEx)
            {
                throw pEx;
            }
        }
        public static string CleanSCSRSequence(Molecule molecule, int numResPerLine, double chainDistance, bool alternateResidueDirection)
        {
            string molfileString = MoleculeIO.GenerateMolfileString(molecule);
            try
            {
                // The scale argument is fixed at 1.0 and the two other flags at false and true;
                // only the residues per line, chain distance and direction come from the caller.
                return CaldaDexAPIHelper.CleanSCSRSequence(molfileString, numResPerLine, chainDistance, 1.0, false, alternateResidueDirection, true);
            }
            catch (Exception pEx)
            {
                throw pEx;
            }
        }
    }
}
