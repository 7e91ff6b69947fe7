/*
 * Exposes native draw-addin routines as static C# methods, each forwarding its arguments to
 * oedrawaddinPINVOKE and returning the native result unchanged. The structure conversions take a
 * caller-supplied OEDrawResult, passed to native code as its raw pointer, and return a bool. After
 * the native call they check for an exception recorded on the native side and rethrow it.
 * Licensing, dictionary and release queries skip that check.
 */
namespace LandaTia.oedrawaddin {

public class oedrawaddin {

  public static bool OEAddDrawAddinLicense(string key) { 
    bool ret = oedrawaddinPINVOKE.OEAddDrawAddinLicense(key);
    return ret; 
  }


  /// <summary>
  /// expdate goes to native code as its raw pointer, not by value; the overload without it calls a
  /// separate native entry point.
  /// </summary>
  public static bool OEIsDrawAddinLicensed(SWIGTYPE_p_int expdate) { 
    bool ret = oedrawaddinPINVOKE.OEIsDrawAddinLicensed__SWIG_0(SWIGTYPE_p_int.getCPtr(expdate));
    return ret; 
  }


  public static bool OEIsDrawAddinLicensed() { 
    bool ret = oedrawaddinPINVOKE.OEIsDrawAddinLicensed__SWIG_1();
    return ret; 
  }


  public static bool OEMolFileToName(OEDrawResult name, string molfile) { 
    bool ret = oedrawaddinPINVOKE.OEMolFileToName(OEDrawResult.getCPtr(name), molfile);
    // An exception recorded during the native call is retrieved and thrown here, so the failure
    // surfaces as a managed exception rather than only a false return.
    if (oedrawaddinPINVOKE.SWIGPendingException.Pending) throw oedrawaddinPINVOKE.SWIGPendingException.Retrieve();
    return ret; 
  }


  public static bool OENameToMolFile(OEDrawResult molfile, string name) { 
    bool ret = oedrawaddinPINVOKE.OENameToMolFile(OEDrawResult.getCPtr(molfile), name);
    if (oedrawaddinPINVOKE.SWIGPendingException.Pending) throw oedrawaddinPINVOKE.SWIGPendingException.Retrieve();
    return ret; 
  }


  public static bool OESmilesToMolFile(OEDrawResult molfile, string smiles, bool strict) { 
    bool ret = oedrawaddinPINVOKE.OESmilesToMolFile__SWIG_0(OEDrawResult.getCPtr(molfile), smiles, strict);
    if (oedrawaddinPINVOKE.SWIGPendingException.Pending) throw oedrawaddinPINVOKE.SWIGPendingException.Retrieve();
    return ret; 
  }


  /// <summary>
  /// Omitting strict calls a distinct native entry, so its default is decided natively, not by a C#
  /// default value.
  /// </summary>
  public static bool OESmilesToMolFile(OEDrawResult molfile, string smiles) { 
    bool ret = oedrawaddinPINVOKE.OESmilesToMolFile__SWIG_1(OEDrawResult.getCPtr(molfile), smiles);
    if (oedrawaddinPINVOKE.SWIGPendingException.Pending) throw oedrawaddinPINVOKE.SWIGPendingException.Retrieve();
    return ret; 
  }


  public static bool OEMolFileToIsoSmiles(OEDrawResult smiles, string molfile) { 
    bool ret = oedrawaddinPINVOKE.OEMolFileToIsoSmiles(OEDrawResult.getCPtr(smiles), molfile);
    if (oedrawaddinPINVOKE.SWIGPendingException.Pending) throw oedrawaddinPINVOKE.SWIGPendingException.Retrieve();
    return ret; 
  }


  public static bool OEMolFileToCanSmiles(OEDrawResult smiles, string molfile) { 
    bool ret = oedrawaddinPINVOKE.OEMolFileToCanSmiles(OEDrawResult.getCPtr(smiles), molfile);
    if (oedrawaddinPINVOKE.SWIGPendingException.Pending) throw oedrawaddinPINVOKE.SWIGPendingException.Retrieve();
    return ret; 
  }


  /// <summary>
  /// Unlike the conversion methods, the dictionary calls do no pending-exception check; the uint
  /// comes straight from native code.
  /// </summary>
  public static uint OEAddToDictionary(string insmi, string name, string delim) { 
    return oedrawaddinPINVOKE.OEAddToDictionary__SWIG_0(insmi, name, delim); 
  }


  /// <summary>
  /// Without delim, a different native entry point is called rather than one supplying a separator
  /// in C#.
  /// </summary>
  public static uint OEAddToDictionary(string insmi, string name) { 
    return oedrawaddinPINVOKE.OEAddToDictionary__SWIG_1(insmi, name); 
  }


  public static uint OEAddMolfileToDictionary(string molfile, string name) { 
    return oedrawaddinPINVOKE.OEAddMolfileToDictionary(molfile, name); 
  }


  public static uint OEAddToNameDictionary(string smi, string name, string delim) { 
    return oedrawaddinPINVOKE.OEAddToNameDictionary__SWIG_0(smi, name, delim); 
  }


  public static uint OEAddToNameDictionary(string smi, string name) { 
    return oedrawaddinPINVOKE.OEAddToNameDictionary__SWIG_1(smi, name); 
  }


  public static uint OEAddToMolDictionary(string insmi, string name) { 
    return oedrawaddinPINVOKE.OEAddToMolDictionary(insmi, name); 
  }


  public static string OEDrawAddinGetRelease() { 
    return oedrawaddinPINVOKE.OEDrawAddinGetRelease(); 
  }


  /// <summary>
  /// Read from native code once, when the class is first initialized, whereas OEDrawAddinGetVersion
  /// asks native code again on every call.
  /// </summary>
  public static readonly int OE_OEDRAWADDIN_VERSION = oedrawaddinPINVOKE.OE_OEDRAWADDIN_VERSION_get();

  public static uint OEDrawAddinGetVersion() { 
    return oedrawaddinPINVOKE.OEDrawAddinGetVersion(); 
  }


  public static string OEDrawAddinGetArch() { 
    return oedrawaddinPINVOKE.OEDrawAddinGetArch(); 
  }


  public static string OEDrawAddinGetPlatform() { 
    return oedrawaddinPINVOKE.OEDrawAddinGetPlatform(); 
  }


}

}
