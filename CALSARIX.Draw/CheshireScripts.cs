/*
 * Supplies the text that CheshireAccess runs in the Cheshire engine. It has two kinds of members:
 * constants that each hold a one-statement call to a script function, and static properties that
 * each load a resource file embedded in this assembly on first read and cache it in a private
 * static field. The loaded scripts define the functions, so a caller must run the defining script
 * in an engine before running any call constant that needs it. CheshireAccess does this by running
 * CALSARIXDrawMain in GetCheshire, and the clean, formula, InChI and Uniprot scripts in its
 * Is...Initialized getters. A missing resource leaves its field null, so every later read tries
 * the load again and the caller gets null.
 */
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

namespace CALSARIX.Draw
{
	/// <summary>
	/// Summary description for CheshireScripts.
	/// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class CheshireScripts
    {
        #region invoke scripts

        /// <summary>
        /// These constants call functions that the loaded script files define, so they only work
        /// after the matching script has been run.
        /// </summary>
        public const string invokeCALSARIXEnhancedCleanWZeroedCoordinates =
            "CALSARIXEnhancedClean(\"ZEROED_COORDINATES\");\n";
        /// <summary>
        /// The empty option string gives the plain clean; CheshireAccess itself passes only the
        /// ZEROED_COORDINATES and !PRESCALE variants to modStructureInstance.
        /// </summary>
        public const string invokeCALSARIXEnhancedClean =
            "CALSARIXEnhancedClean(\"\");\n";
        public const string invokeCALSARIXEnhancedCleanWOPrescale =
            "CALSARIXEnhancedClean(\"!PRESCALE\");\n";
        /// <summary>
        /// Like every constant here, this is a complete statement ending in a semicolon and a
        /// newline, and it is passed unchanged to RunScript or modStructureInstance.
        /// </summary>
        public const string InvokeCALSARIXMonoIsotopicMasses =
            "CALSARIXMonoIsotopicMass();\n";
        public const string CALSARIXDrawAutoMapRxn =
            "CALSARIXDrawAutoMapRxn();\n";
        public const string CALSARIXDrawAutoMapRxnClear =
            "CALSARIXDrawAutoMapRxnClear();\n";
        public const string CALSARIXDrawCheckQuery =
            "CALSARIXDrawCheckQuery();\n";
        public const string CALSARIXDrawCheckRegister =
            "CALSARIXDrawCheckRegister();\n";
        public const string CALSARIXDrawCheckTransform =
            "CALSARIXDrawCheckTransform();\n";
        public const string CALSARIXDrawCheckDirect2D =
            "CALSARIXDrawCheckDirect2D();\n";
        public const string CALSARIXDrawCheckDirect3D =
            "CALSARIXDrawCheckDirect3D();\n";
        public const string CALSARIXDrawCheckDirectRxn =
            "CALSARIXDrawCheckDirectRxn();\n";
        /// <summary>
        /// The called name is spelled "Chceck" and must match the function name defined in the
        /// script, not the constant's name.
        /// </summary>
        public const string CALSARIXDrawCheckV3000 =
            "CALSARIXDrawChceckV3000();\n";
        /// <summary>
        /// This uses the same "Chceck" spelling as the call above, so both names must change
        /// together with the script function.
        /// </summary>
        public const string CALSARIXDrawCheckV3000Return =
            "CALSARIXDrawChceckV3000Return();\n";
        /// <summary>
        /// The constant's name and the called function's name differ; only the function name inside
        /// the string reaches the engine.
        /// </summary>
        public const string CALSARIXDrawComposition =
            "CALSARIXEnhancedComposition();\n";
        public const string CALSARIXDrawFormula =
            "CALSARIXEnhancedFormula();\n";
        public const string CALSARIXDrawWeight =
            "CALSARIXDrawWeight();\n";
        /// <summary>
        /// This asks a script function for the version, while CheshireAccess.VersionInstance reads
        /// the engine's Version property and needs an engine to exist already.
        /// </summary>
        public const string CALSARIXDrawGetCheshireVersion =
            "CALSARIXDrawGetCheshireVersion();\n";
        /// <summary>
        /// The empty second argument selects the plain mode and "export" selects the export
        /// variant.
        /// </summary>
        public const string CALSARIXDrawOverlappingAtomsCount =
            "CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"\");\n";
        public const string CALSARIXDrawOverlappingAtomsCountExport =
            "CALSARIXDrawOverlappingAtomsCountAux(TRUE, \"export\");\n";
        public const string CALSARIXDrawOverlappingBondsCount =
            "CALSARIXDrawOverlappingBondsCountAux(TRUE, \"\");\n";
        public const string CALSARIXDrawOverlappingBondsCountExport =
            "CALSARIXDrawOverlappingBondsCountAux(TRUE, \"export\");\n";
        public const string CALSARIXDrawPerceiveCentersForCIP =
            "CALSARIXDrawPerceiveCentersForCIP();\n";
        public const string CALSARIXDrawPerceiveEZ =
            "CALSARIXDrawPerceiveEZ();\n";
        /// <summary>
        /// Unlike the overlapping counts, the valence checks take only the mode string, with "" for
        /// plain and "export" for the export variant.
        /// </summary>
        public const string CALSARIXDrawValenceCheck =
            "CALSARIXDrawValenceCheck(\"\");\n";
        public const string CALSARIXDrawValenceCheckExport =
            "CALSARIXDrawValenceCheck(\"export\");\n";
        public const string CALSARIXDrawValenceUnknownCheck =
            "CALSARIXDrawValenceUnknownCheck(\"\");\n";
        public const string CALSARIXDrawValenceUnknownCheckExport =
            "CALSARIXDrawValenceUnknownCheck(\"export\");\n";
        /// <summary>
        /// R and S share one script function and differ only in the one-letter argument.
        /// </summary>
        public const string CALSARIXDrawSetR =
            "CALSARIXDrawSetRorS(\"R\");\n";
        public const string CALSARIXDrawSetS =
            "CALSARIXDrawSetRorS(\"S\");\n";
        /// <summary>
        /// These are the caches behind the script properties below; each one stays null until its
        /// property is first read and its resource is found.
        /// </summary>
        private static string main;
        private static string clean;
        private static string enhancedformula;
        private static string perceiveSequences;
        private static string uniprotSequence;
        private static string uniprotModSequence;
        private static string uniprotTemplatesMol;

        public const string CALSARIXSequenceAbbreviationAdd =
            "CALSARIXSequenceAbbreviationAdd();\n";
        public const string CALSARIXSequenceAbbreviationCountLoaded =
            "CALSARIXSequenceAbbreviationCountLoaded();\n";
        public const string CALSARIXSequenceAbbreviationCreateAbbreviations =
            "CALSARIXSequenceAbbreviationCreateAbbreviations();\n";
        public const string CALSARIXSequenceAbbreviationReset =
            "CALSARIXSequenceAbbreviationReset();\n";

        /// <summary>
        /// This is the same call as CALSARIXDrawWeight.
        /// </summary>
        public const string CALSARIXDrawWeights = "CALSARIXDrawWeight();\n";
        /// <summary>
        /// The two atomic weight caches load separate resources, CALSARIXAtomicWeights.cct and
        /// CALSARIXAllAtomicWeights.cct.
        /// </summary>
        private static string atomicweights;
        private static string allatomicweights;

        /// <summary>
        /// This calls CALSARIXFormulaWeight, a different function from the CALSARIXDrawWeight
        /// called by CALSARIXDrawWeight and CALSARIXDrawWeights.
        /// </summary>
        public const string invokeCALSARIXFormulaWeights = "CALSARIXFormulaWeight();\n";
        private static string weights;
        private static string polarSurfaceAreaScript;
        private static string alogpScript;
        private static string mDLHBondsScript;
        /// <summary>
        /// This field and the three after it load from the other_scripts resource folder, while
        /// VelnorioDrawInChIScript loads from catlib_scripts.
        /// </summary>
        private static string knime_CTformatsplitterScript;
        private static string NextStereoTargetScript;
        private static string RemoveAllStereoMarksScript;
        private static string SetInChISLayerScript;
        /// <summary>
        /// IsInChIInitializedInstance runs this script before calling
        /// VelnorioDrawInChI.IgnoreFeatures, which is one of the functions the script provides.
        /// </summary>
        private static string VelnorioDrawInChIScript;
        #endregion


        /// <summary>
        /// Reads an embedded resource by its full manifest name, which is the default namespace
        /// plus the folder path with dots. It returns null if the resource is missing, and the
        /// stream is not disposed.
        /// </summary>
        public static string getScript(string s)
        {
            string rv = null;
            // Resources are looked up only in the assembly that contains this class, so every
            // script named below must be embedded there.
            Assembly thisAssem = Assembly.GetExecutingAssembly();
            if (thisAssem != null)
            {
                // The name must match the manifest name exactly; an unknown name gives a null
                // stream, not an exception.
                Stream strm = thisAssem.GetManifestResourceStream(s);
                if (strm != null)
                {
                    // With no encoding given, StreamReader reads UTF-8 and switches encoding if
                    // the resource starts with a byte order mark.
                    StreamReader reader = new StreamReader(strm);
                    if (reader != null)
                    {
                        // The whole resource is returned as one string, with its line endings
                        // unchanged.
                        rv = reader.ReadToEnd();
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Installs the Draw specific functions in Cheshire. 
        /// </summary>
        public static string CALSARIXDrawMain
        {
            get
            {
                // Each script is read from the assembly once and cached in its static field; the
                // lazy load has no lock, so two threads can both read it, which is harmless.
                if (main == null)
                {
                    // GetCheshire runs this on each new engine and discards the engine if the
                    // script fails, so none of the other scripts is run on an engine without it.
                    main = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.CH50_CALSARIXDrawMain.cct");
                }
                return main;
            }
        }

        /// <summary>
        /// Sets up the cleaning Algorithm in Cheshire
        /// </summary>
        public static string CALSARIXEnhancedClean
        {
            get
            {
                if (clean == null)
                {
                    // CleanIsInitializedInstance runs this once, and only after the main script
                    // has succeeded; the three invokeCALSARIXEnhancedClean constants need it
                    // first.
                    clean = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.scripts.CALSARIXEnhancedCleanPatched.cct");
                }
                return clean;
            }
        }

        /// <summary>
        /// Sets up the formula algorithm in Cheshire
        /// </summary>
        public static string CALSARIXEnhancedFormula
        {
            get
            {
                if (enhancedformula == null)
                {
                    // IsFormulaInitializedInstance runs this and then sets the formula markup mode
                    // to RTF, so the formula script must load before that call.
                    enhancedformula = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.CALSARIXEnhancedFormula.cct");
                }
                return enhancedformula;
            }
        }

        public static string CALSARIXDrawPerceiveSequences
        {
            get
            {
                if (perceiveSequences == null)
                {
                    // No getter in CheshireAccess runs this one, so a caller has to run it through
                    // RunScript before using the functions it defines.
                    perceiveSequences = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.CALSARIXDrawPerceiveSequences.cct");
                }
                return perceiveSequences;
            }
        }

        /// <summary>
        /// Sets up the uniprot algorithm in Cheshire
        /// </summary>
        public static string UniprotSequence
        {
            get
            {
                if (uniprotSequence == null)
                {
                    // This is the first of the three Uniprot steps; IsUniprotInitializedInstance
                    // runs it before UniprotModSequence and before it loads TEMPLATES.
                    uniprotSequence = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.uniprot.cct");
                }
                return uniprotSequence;
            }
        }

        /// <summary>
        /// Sets up the uniprot PTM algorithm in Cheshire
        /// </summary>
        public static string UniprotModSequence
        {
            get
            {
                if (uniprotModSequence == null)
                {
                    // This runs second, and only if UniprotSequence returned true.
                    uniprotModSequence = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.uniprot_ptm.cct");
                }

                return uniprotModSequence;
            }
        }

        /// <summary>
        /// Templates.mol
        /// </summary>
        public static string UniprotTemplatesMol
        {
          // Because the cached value has already been converted, the \r removal runs only once.
          get
          {
            if (uniprotTemplatesMol == null)
            {
              // The resource is molfile data, not a script; IsUniprotInitializedInstance loads it
              // into the TEMPLATES variable instead of running it.
              uniprotTemplatesMol = CheshireScripts.getScript(
                  "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.TEMPLATES.mol");
              // convert the dos style file to unix format
              uniprotTemplatesMol = dosToUnix(uniprotTemplatesMol);
            }
            return uniprotTemplatesMol;
          }
        }

        /// <summary>
        /// Removes the \r characters so that the text uses Unix line endings,
        /// as the Cheshire variables expect.
        /// </summary>
        /// <param name="inputStr"></param>
        /// <returns></returns>
        public static string dosToUnix(string inputStr)
        {
          // A null input throws here at Length, and an empty input returns an empty string.
          int inputStrLength = inputStr.Length;
          // The output can never be longer than the input, so the input length is enough capacity
          // and the builder never grows.
          StringBuilder aStringBuilder = new StringBuilder(inputStrLength);
          for (int i = 0; i < inputStrLength; i++)
          {
            // Every \r is dropped, including a lone one, so "a\r\nb" (4 chars) becomes "a\nb" (3
            // chars) and "x\ry" becomes "xy"; a lone \r is not turned into \n.
            char c = inputStr[i];
            // if the current char is not \r then append it to the 
            // string builder chars.
            if (c != '\r')
            {
              aStringBuilder.Append(c);
            }
          }
          // Characters other than \r keep their order, so a text with no \r comes back equal to
          // the input.
          return (aStringBuilder.ToString());
        }

        /// <summary>
        /// catlib_scripts/CALSARIXAtomicWeights.cct
        /// </summary>
        public static string CALSARIXAtomicWeights
        {
            get
            {
                if (atomicweights == null)
                {
                    // The atomic weights script has no loader in CheshireAccess, so a caller runs
                    // it directly with RunScript.
                    atomicweights = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.CALSARIXAtomicWeights.cct");
                }
                return atomicweights;
            }
        }

        public static string CALSARIXAllAtomicWeights
        {
            get
            {
                if( allatomicweights == null )
                {
                    allatomicweights = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.CALSARIXAllAtomicWeights.cct" );
                }
                return allatomicweights;
            }
        }

        /// <summary>
        /// catlib_scripts/CH50_CALSARIXWeights.cct
        /// </summary>
        public static string CALSARIXWeights
        {
            get
            {
                if (weights == null)
                {
                    // CheshireAccess has a CALSARIXWeightsInitialized flag, but none of its
                    // getters runs this script.
                    weights = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.CH50_CALSARIXWeights.cct");
                }
                return weights;
            }
        }

        public static string PolarSurface
        {
            get
            {
                if (polarSurfaceAreaScript == null)
                {
                    // Like the other property scripts, this is loaded and cached only; running it
                    // in an engine is left to the caller.
                    polarSurfaceAreaScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.PolarSurface.cct");
                }
                return polarSurfaceAreaScript;
            }
        }

        public static string VelnorioALogP
        {
            get
            {
                if (alogpScript == null)
                {
                    alogpScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.VelnorioALogP.cct");
                }
                return alogpScript;
            }
        }

        public static string MDLHBonds
        {
            get
            {
                if (mDLHBondsScript == null)
                {
                    mDLHBondsScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.MDLHBonds.cct");
                }
                return mDLHBondsScript;
            }
        }

        public static string knime_CTformatsplitter
        {
            get
            {
                if (knime_CTformatsplitterScript == null)
                {
                    // This is read from other_scripts, so its manifest name differs from the
                    // catlib_scripts entries in that folder segment.
                    knime_CTformatsplitterScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.other_scripts.knime_CTformatsplitter.cct");
                }
                return knime_CTformatsplitterScript;
            }
        }

        public static string NextStereoTarget
        {
            get
            {
                if (NextStereoTargetScript == null)
                {
                    NextStereoTargetScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.other_scripts.NextStereoTarget.cct");
                }
                return NextStereoTargetScript;
            }
        }

        public static string RemoveAllStereoMarks
        {
            get
            {
                if (RemoveAllStereoMarksScript == null)
                {
                    RemoveAllStereoMarksScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.other_scripts.RemoveAllStereoMarks.cct");
                }
                return RemoveAllStereoMarksScript;
            }
        }

        public static string SetInChISLayer
        {
            get
            {
                if (SetInChISLayerScript == null)
                {
                    SetInChISLayerScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.other_scripts.SetInChISLayer.cct");
                }
                return SetInChISLayerScript;
            }
        }

        public static string VelnorioDrawInChI
        {
            get
            {
                if (VelnorioDrawInChIScript == null)
                {
                    // A failed load here makes IsInChIInitializedInstance report false, and that
                    // getter tries again on its next read.
                    VelnorioDrawInChIScript = CheshireScripts.getScript(
                        "CALSARIX.Draw.Foundation.Util.cheshire.catlib_scripts.VelnorioDrawInChI.cct");
                }
                return VelnorioDrawInChIScript;
            }
        }
    }
}
