using System;

using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace LandaTia.OEMetaChem {
public class OEMetaChem {
  /// <summary>
  /// This is evaluated once during type initialization, so the native getter runs before the field
  /// is first read. A failure there surfaces as a TypeInitializationException.
  /// </summary>
  public static readonly int OE_OEMETACHEM_VERSION = OEMetaChemPINVOKE.OE_OEMETACHEM_VERSION_get();

  /// <summary>
  /// Decodes escapes of a backslash, u or U, and exactly four hex digits into single UTF-16 chars.
  /// Shorter runs are left as they are, and a fifth hex digit stays as literal text after the
  /// decoded char. Characters beyond the BMP need two escapes, one per surrogate. The Regex is
  /// rebuilt on every call, and Regex.Replace throws on null input.
  /// </summary>
  public static string ConvertToUnicode(string input)
 {
   Regex regex = new Regex(@"\\[Uu]([0-9A-Fa-f]{4})");
   string res = regex.Replace(input,
                            match => ((char) int.Parse(match.Value.Substring(2),
                                                       NumberStyles.AllowHexSpecifier)).ToString()
                           );
   return res;
 }

 /// <summary>
 /// Escapes every UTF-16 code unit above 127, so a surrogate pair becomes two escapes, and leaves
 /// ASCII unchanged. ConvertToUnicode reverses this, but it would also decode any literal
 /// backslash-u-hex text already present in ASCII input.
 /// </summary>
 public static string ConvertFromUnicode(string value)
 {
   StringBuilder sb = new StringBuilder();
   foreach (char ch in value)
     {
       if (ch > 127)
         {
           string unicode = @"\u" + ((int)ch).ToString("x4");
           sb.Append(unicode);
         }
       else
         {
           sb.Append(ch);
         }
     }
   return sb.ToString();
 }

  public static bool OEMolFileToName(OEMetaChemResult name, string molfile, uint nameStyle, uint language, uint charset) {
    // getCPtr hands the native side the result object's pointer, so the output lands in that
    // object rather than in the return value.
    bool ret = OEMetaChemPINVOKE.OEMolFileToName__SWIG_0(OEMetaChemResult.getCPtr(name), molfile, nameStyle, language, charset);
    // The native layer can record an exception instead of throwing across the boundary. Checking
    // right after the call turns it into a managed throw, and the bool is then discarded.
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OEMolFileToName(OEMetaChemResult name, string molfile, uint nameStyle, uint language) {
    bool ret = OEMetaChemPINVOKE.OEMolFileToName__SWIG_1(OEMetaChemResult.getCPtr(name), molfile, nameStyle, language);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OEMolFileToName(OEMetaChemResult name, string molfile, uint nameStyle) {
    bool ret = OEMetaChemPINVOKE.OEMolFileToName__SWIG_2(OEMetaChemResult.getCPtr(name), molfile, nameStyle);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OEMolFileToName(OEMetaChemResult name, string molfile) {
    bool ret = OEMetaChemPINVOKE.OEMolFileToName__SWIG_3(OEMetaChemResult.getCPtr(name), molfile);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OENameToMolFile(OEMetaChemResult molfile, string name, uint language) {
    bool ret = OEMetaChemPINVOKE.OENameToMolFile__SWIG_0(OEMetaChemResult.getCPtr(molfile), name, language);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OENameToMolFile(OEMetaChemResult molfile, string name) {
    bool ret = OEMetaChemPINVOKE.OENameToMolFile__SWIG_1(OEMetaChemResult.getCPtr(molfile), name);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OETranslateName(OEMetaChemResult name, string inputName, uint fromLanguage, uint toLanguage, uint charset) {
    bool ret = OEMetaChemPINVOKE.OETranslateName__SWIG_0(OEMetaChemResult.getCPtr(name), inputName, fromLanguage, toLanguage, charset);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OETranslateName(OEMetaChemResult name, string inputName, uint fromLanguage, uint toLanguage) {
    bool ret = OEMetaChemPINVOKE.OETranslateName__SWIG_1(OEMetaChemResult.getCPtr(name), inputName, fromLanguage, toLanguage);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Name-to-code and code-to-name lookups come in pairs for language, name style and character
  /// set; each passes the value through with no pending-exception check.
  /// </summary>
  public static uint OEGetLanguageFromString(string lang) {
    return OEMetaChemPINVOKE.OEGetLanguageFromString(lang);
  }

  public static string OEGetLanguageString(uint lang) {
    return OEMetaChemPINVOKE.OEGetLanguageString(lang);
  }

  public static uint OEGetNameStyleFromString(string style) {
    return OEMetaChemPINVOKE.OEGetNameStyleFromString(style);
  }

  public static string OEGetNameStyleString(uint style) {
    return OEMetaChemPINVOKE.OEGetNameStyleString(style);
  }

  public static uint OEGetCharSetFromString(string charset) {
    return OEMetaChemPINVOKE.OEGetCharSetFromString(charset);
  }

  public static string OEGetCharSetString(uint charset) {
    return OEMetaChemPINVOKE.OEGetCharSetString(charset);
  }

  public static uint OEMetaChemGetLexichemVersion() {
    return OEMetaChemPINVOKE.OEMetaChemGetLexichemVersion();
  }

  public static string OEMetaChemGetLexichemRelease() {
    return OEMetaChemPINVOKE.OEMetaChemGetLexichemRelease();
  }

  public static bool OESmilesToMolFile(OEMetaChemResult molfile, string smiles, bool strict) {
    bool ret = OEMetaChemPINVOKE.OESmilesToMolFile__SWIG_0(OEMetaChemResult.getCPtr(molfile), smiles, strict);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OESmilesToMolFile(OEMetaChemResult molfile, string smiles) {
    bool ret = OEMetaChemPINVOKE.OESmilesToMolFile__SWIG_1(OEMetaChemResult.getCPtr(molfile), smiles);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OEMolFileToSmiles(OEMetaChemResult smiles, string molfile, uint flavor) {
    bool ret = OEMetaChemPINVOKE.OEMolFileToSmiles__SWIG_0(OEMetaChemResult.getCPtr(smiles), molfile, flavor);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public static bool OEMolFileToSmiles(OEMetaChemResult smiles, string molfile) {
    bool ret = OEMetaChemPINVOKE.OEMolFileToSmiles__SWIG_1(OEMetaChemResult.getCPtr(smiles), molfile);
    if (OEMetaChemPINVOKE.SWIGPendingException.Pending) throw OEMetaChemPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The uint status comes straight from the native call. Unlike the conversions, no pending native
  /// exception is checked here.
  /// </summary>
  public static uint OEAddToDictionary(string insmi, string name, string delim) {
    return OEMetaChemPINVOKE.OEAddToDictionary__SWIG_0(insmi, name, delim);
  }

  public static uint OEAddToDictionary(string insmi, string name) {
    return OEMetaChemPINVOKE.OEAddToDictionary__SWIG_1(insmi, name);
  }

  public static uint OEAddMolFileToDictionary(string molfile, string name) {
    return OEMetaChemPINVOKE.OEAddMolFileToDictionary(molfile, name);
  }

  public static uint OEAddToNameDictionary(string smi, string name, string delim) {
    return OEMetaChemPINVOKE.OEAddToNameDictionary__SWIG_0(smi, name, delim);
  }

  public static uint OEAddToNameDictionary(string smi, string name) {
    return OEMetaChemPINVOKE.OEAddToNameDictionary__SWIG_1(smi, name);
  }

  public static uint OEAddToMolDictionary(string insmi, string name) {
    return OEMetaChemPINVOKE.OEAddToMolDictionary(insmi, name);
  }

  public static uint OEAddMolfileToDictionary(string molfile, string name) {
    return OEMetaChemPINVOKE.OEAddMolfileToDictionary(molfile, name);
  }

  public static void OEClearMolDictionary() {
    OEMetaChemPINVOKE.OEClearMolDictionary();
  }

  public static void OEClearNameDictionary() {
    OEMetaChemPINVOKE.OEClearNameDictionary();
  }

  public static string OEMetaChemGetRelease() {
    return OEMetaChemPINVOKE.OEMetaChemGetRelease();
  }

  public static uint OEMetaChemGetVersion() {
    return OEMetaChemPINVOKE.OEMetaChemGetVersion();
  }

  public static string OEMetaChemGetArch() {
    return OEMetaChemPINVOKE.OEMetaChemGetArch();
  }

  public static string OEMetaChemGetPlatform() {
    return OEMetaChemPINVOKE.OEMetaChemGetPlatform();
  }

  /// <summary>
  /// Key, licensee and site go to native code unchanged, and the bool result is returned as is.
  /// </summary>
  public static bool OEAddMetaChemLicense(string key, string licensee, string site) {
    bool ret = OEMetaChemPINVOKE.OEAddMetaChemLicense(key, licensee, site);
    return ret;
  }

  /// <summary>
  /// The uint array is passed as given to the native call, so its length and contents must suit
  /// that call.
  /// </summary>
  public static bool OEMetaChemIsLicensed(string feature, uint[] expdate) {
    bool ret = OEMetaChemPINVOKE.OEMetaChemIsLicensed__SWIG_0(feature, expdate);
    return ret;
  }

  public static bool OEMetaChemIsLicensed(string feature) {
    bool ret = OEMetaChemPINVOKE.OEMetaChemIsLicensed__SWIG_1(feature);
    return ret;
  }

  public static bool OEMetaChemIsLicensed() {
    bool ret = OEMetaChemPINVOKE.OEMetaChemIsLicensed__SWIG_2();
    return ret;
  }

  public static string OEMetaChemGetLicensee() {
    string ret = OEMetaChemPINVOKE.OEMetaChemGetLicensee();
    return ret;
  }

  public static string OEMetaChemGetSite() {
    string ret = OEMetaChemPINVOKE.OEMetaChemGetSite();
    return ret;
  }

}

}
