// Stands in for the SWIG glue of the native LandaTia oedrawaddin library (outside code, can't be
// had); see LandaTiaNative.cs. The licence check refuses, so conversions answer false.
namespace LandaTia.oedrawaddin
{
    /// <summary>Result holder handed to the toolkit (SWIG proxy); nothing is written to it here.</summary>
    public class OEDrawResult
    {
        /// <summary>
        /// As in the other stub, getCPtr returns the object itself, not the HandleRef a SWIG proxy
        /// gives.
        /// </summary>
        internal static OEDrawResult getCPtr(OEDrawResult r) { return r; }
    }

    /// <summary>Pointer to an int (SWIG proxy).</summary>
    public class SWIGTYPE_p_int
    {
        internal static SWIGTYPE_p_int getCPtr(SWIGTYPE_p_int p) { return p; }
    }

    /// <summary>
    /// The methods have C# bodies here instead of the extern DllImport declarations that SWIG
    /// generates.
    /// </summary>
    internal class oedrawaddinPINVOKE : LandaTiaNative
    {
        public static bool OEAddDrawAddinLicense(string key) { return Licensed(key); }
        public static bool OEIsDrawAddinLicensed__SWIG_0(SWIGTYPE_p_int expdate) { return Licensed(); }
        public static bool OEIsDrawAddinLicensed__SWIG_1() { return Licensed(); }
        public static bool OEMolFileToName(OEDrawResult name, string molfile) { return Licensed(); }
        public static bool OENameToMolFile(OEDrawResult molfile, string name) { return Licensed(); }
        public static bool OESmilesToMolFile__SWIG_0(OEDrawResult molfile, string smiles, bool strict) { return Licensed(); }
        public static bool OESmilesToMolFile__SWIG_1(OEDrawResult molfile, string smiles) { return Licensed(); }
        public static bool OEMolFileToIsoSmiles(OEDrawResult smiles, string molfile) { return Licensed(); }
        public static bool OEMolFileToCanSmiles(OEDrawResult smiles, string molfile) { return Licensed(); }
        public static uint OEAddToDictionary__SWIG_0(string insmi, string name, string delim) { return Add(insmi, name, true, true); }
        public static uint OEAddToDictionary__SWIG_1(string insmi, string name) { return Add(insmi, name, true, true); }
        public static uint OEAddMolfileToDictionary(string molfile, string name) { return Add(MolfileKey(molfile), name, true, true); }
        public static uint OEAddToNameDictionary__SWIG_0(string smi, string name, string delim) { return Add(smi, name, true, false); }
        public static uint OEAddToNameDictionary__SWIG_1(string smi, string name) { return Add(smi, name, true, false); }
        public static uint OEAddToMolDictionary(string insmi, string name) { return Add(insmi, name, false, true); }
        public static string OEDrawAddinGetRelease() { return ""; }
        public static int OE_OEDRAWADDIN_VERSION_get() { return 0; }
        public static uint OEDrawAddinGetVersion() { return 0; }
        public static string OEDrawAddinGetArch() { return ""; }
        public static string OEDrawAddinGetPlatform() { return ""; }
    }
}
