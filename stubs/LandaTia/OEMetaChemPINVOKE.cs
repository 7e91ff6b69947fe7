// Stands in for the SWIG glue of the native LandaTia OEMetaChem library (outside code, can't be
// had); see LandaTiaNative.cs. The licence check refuses, so conversions answer false; the
// language, name style and charset codes are looked up in the OEMC* constant classes.
using System;
using System.Reflection;

namespace LandaTia.OEMetaChem
{
    /// <summary>Result holder handed to the toolkit (SWIG proxy); nothing is written to it here.</summary>
    public class OEMetaChemResult
    {
        /// <summary>
        /// getCPtr hands back the holder itself in this stub, whereas SWIG-generated proxies return
        /// a HandleRef that wraps the native pointer.
        /// </summary>
        internal static OEMetaChemResult getCPtr(OEMetaChemResult r) { return r; }
    }

    /// <summary>
    /// Every entry point here is a C# method that answers from inherited helpers, whereas a SWIG
    /// PINVOKE class declares them as extern DllImport calls into the native library.
    /// </summary>
    internal class OEMetaChemPINVOKE : LandaTiaNative
    {
        const BindingFlags Consts = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
        static uint Code(Type t, string s) { FieldInfo f = t.GetField((s ?? "").Trim(), Consts); return (uint)(f ?? t.GetField("UNKNOWN")).GetValue(null); }
        static string Name(Type t, uint v) { foreach (FieldInfo f in t.GetFields(Consts)) if ((uint)f.GetValue(null) == v) return f.Name; return "UNKNOWN"; }

        public static int OE_OEMETACHEM_VERSION_get() { return 0; }
        public static bool OEMolFileToName__SWIG_0(OEMetaChemResult name, string molfile, uint nameStyle, uint language, uint charset) { return Licensed(); }
        public static bool OEMolFileToName__SWIG_1(OEMetaChemResult name, string molfile, uint nameStyle, uint language) { return Licensed(); }
        public static bool OEMolFileToName__SWIG_2(OEMetaChemResult name, string molfile, uint nameStyle) { return Licensed(); }
        public static bool OEMolFileToName__SWIG_3(OEMetaChemResult name, string molfile) { return Licensed(); }
        public static bool OENameToMolFile__SWIG_0(OEMetaChemResult molfile, string name, uint language) { return Licensed(); }
        public static bool OENameToMolFile__SWIG_1(OEMetaChemResult molfile, string name) { return Licensed(); }
        public static bool OETranslateName__SWIG_0(OEMetaChemResult name, string inputName, uint fromLanguage, uint toLanguage, uint charset) { return Licensed(); }
        public static bool OETranslateName__SWIG_1(OEMetaChemResult name, string inputName, uint fromLanguage, uint toLanguage) { return Licensed(); }
        public static uint OEGetLanguageFromString(string lang) { return Code(typeof(OEMCLanguage), lang); }
        public static string OEGetLanguageString(uint lang) { return Name(typeof(OEMCLanguage), lang); }
        public static uint OEGetNameStyleFromString(string style) { return Code(typeof(OEMCNameStyle), style); }
        public static string OEGetNameStyleString(uint style) { return Name(typeof(OEMCNameStyle), style); }
        public static uint OEGetCharSetFromString(string charset) { return Code(typeof(OEMCCharSet), charset); }
        public static string OEGetCharSetString(uint charset) { return Name(typeof(OEMCCharSet), charset); }
        public static uint OEMetaChemGetLexichemVersion() { return 0; }
        public static string OEMetaChemGetLexichemRelease() { return ""; }
        public static bool OESmilesToMolFile__SWIG_0(OEMetaChemResult molfile, string smiles, bool strict) { return Licensed(); }
        public static bool OESmilesToMolFile__SWIG_1(OEMetaChemResult molfile, string smiles) { return Licensed(); }
        public static bool OEMolFileToSmiles__SWIG_0(OEMetaChemResult smiles, string molfile, uint flavor) { return Licensed(); }
        public static bool OEMolFileToSmiles__SWIG_1(OEMetaChemResult smiles, string molfile) { return Licensed(); }
        public static uint OEAddToDictionary__SWIG_0(string insmi, string name, string delim) { return Add(insmi, name, true, true); }
        public static uint OEAddToDictionary__SWIG_1(string insmi, string name) { return Add(insmi, name, true, true); }
        public static uint OEAddMolFileToDictionary(string molfile, string name) { return Add(MolfileKey(molfile), name, true, true); }
        public static uint OEAddMolfileToDictionary(string molfile, string name) { return Add(MolfileKey(molfile), name, true, true); }
        public static uint OEAddToNameDictionary__SWIG_0(string smi, string name, string delim) { return Add(smi, name, true, false); }
        public static uint OEAddToNameDictionary__SWIG_1(string smi, string name) { return Add(smi, name, true, false); }
        public static uint OEAddToMolDictionary(string insmi, string name) { return Add(insmi, name, false, true); }
        public static void OEClearMolDictionary() { Clear(false); }
        public static void OEClearNameDictionary() { Clear(true); }
        public static string OEMetaChemGetRelease() { return ""; }
        public static uint OEMetaChemGetVersion() { return 0; }
        public static string OEMetaChemGetArch() { return ""; }
        public static string OEMetaChemGetPlatform() { return ""; }
        public static bool OEAddMetaChemLicense(string key, string licensee, string site) { return Licensed(key, licensee, site); }
        public static bool OEMetaChemIsLicensed__SWIG_0(string feature, uint[] expdate) { return Licensed(feature); }
        public static bool OEMetaChemIsLicensed__SWIG_1(string feature) { return Licensed(feature); }
        public static bool OEMetaChemIsLicensed__SWIG_2() { return Licensed(); }
        public static string OEMetaChemGetLicensee() { return ""; }
        public static string OEMetaChemGetSite() { return ""; }
    }
}
