/*
 * Wraps one scripting engine object (cheshire) behind calls that load a structure or variable into
 * it, run a script and read back the result text or the changed structure. Every static member
 * forwards to the shared StaticInstance, which the static constructor creates. Most methods build
 * the engine lazily through GetCheshire, which also records isInitialized. Optional script
 * packages are loaded on the first read of their Is...Initialized property and cached once they
 * succeed. Molecules cross the boundary as molfile strings: MoleculeIO writes them before
 * SetTarget and parses the text that GetTarget returns.
 */
using System;
using System.Collections;
using System.IO;

using CALSARIX.Cheshire;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using Molecule = CALSARIX.Draw.Chemistry.Molecule;

namespace CALSARIX.Draw
{
    public class CheshireAccess
    {
        /// <summary>
        /// Lock object of this instance, but SyncRoot returns the one belonging to _StaticInstance,
        /// so every instance locks on the shared instance's object and calls from separate
        /// instances are serialized together.
        /// </summary>
        public object SyncRootInstance = new object();
        /// <summary>
        /// Reads _StaticInstance on each access, so assigning StaticInstance changes the lock
        /// object for later callers, while a lock already held on the old object stays in force.
        /// </summary>
        public static object SyncRoot
        {
            get
            {
                return _StaticInstance.SyncRootInstance;
            }
        }

        /// <summary>
        /// Engine handle, null until GetCheshire succeeds; GetCheshire returns null when
        /// construction throws or the main script fails, so a later access that checks for null
        /// retries creation.
        /// </summary>
        private volatile Cheshire.Cheshire cheshire;
        /// <summary>
        /// Parser shared by the methods that turn molfile strings back into Molecule objects;
        /// GetTargetAsMoleculeInstance changes its runSequenceBuilding flag around one read.
        /// </summary>
        CALSARIX.Draw.Chemistry.IO.MoleculeIO mio = new CALSARIX.Draw.Chemistry.IO.MoleculeIO();

        private static CheshireAccess _StaticInstance;
        /// <summary>
        /// Shared instance behind every static member; replacing it redirects all static calls and
        /// SyncRoot to the new object.
        /// </summary>
        public static CheshireAccess StaticInstance
        {
            get
            {
                return _StaticInstance;
            }
            set
            {
                _StaticInstance = value;
            }
        }

        /// <summary>
        /// Runs once before the first static member is used, so StaticInstance is non-null for all
        /// the static forwards.
        /// </summary>
        static CheshireAccess()
        {
            StaticInstance = new CheshireAccess();
        }

        /// <summary>
        /// Full path of the InChI library inside the install directory's bin folder, handed to the
        /// engine as the STDINCHILIB environment entry.
        /// </summary>
        private static string InChILocation
        {
            get
            {
                return DrawUtil.GetInstallDirectoryFileOrFolder("bin"+Path.DirectorySeparatorChar  +"InChI"+
                  Path.DirectorySeparatorChar + "libstdinchi.dll");
            }
        }

        /// <summary>
        /// Set only through the out argument of GetCheshire: true once an engine was built and its
        /// main script ran.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Each of these flags caches the success of one package load; while a flag is false, the
        /// matching property retries the load on every read.
        /// </summary>
        private bool isInChIInitialized = false;
        private bool isUniprotInitialized = false;
        private bool isFormulaInitialized = false;
        internal bool CALSARIXWeightsInitialized = false;
        private bool cleanInitializedInstance = false;
        /// <summary>
        /// Returns a separate instance with its own lazily created engine and flags; it still locks
        /// on the shared SyncRoot.
        /// </summary>
        public static CheshireAccess GetCheshireAccess()
        {
            return new CheshireAccess();
        }

        /// <summary>
        /// Builds an engine with one environment entry pointing at the InChI library, then runs the
        /// main script. A constructor exception is written to the console and yields null; a failed
        /// main script also yields null with initialized false, so callers never receive an engine
        /// whose main script did not run.
        /// </summary>
        private static Cheshire.Cheshire GetCheshire(out bool initialized)
        {
            Cheshire.Cheshire aCheshire = null;
            initialized = false;
            try
            {
                EnvironmentObject eo = new EnvironmentObject("STDINCHILIB", InChILocation);
                aCheshire = new Cheshire.Cheshire( true, new EnvironmentObject[] { eo } );
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
            if (aCheshire != null)
            {
                initialized = aCheshire.RunScript(CheshireScripts.CALSARIXDrawMain);
            }
            if (!initialized)
            {
                aCheshire = null;
            }
            return aCheshire;
        }

        public static bool IsInitialized
        {
            get
            {
                return StaticInstance.IsInitializedInstance;
            }
        }

        public bool IsInitializedInstance
        {
            get
            {
                return isInitialized;
            }
        }

        public static bool IsInChIInitialized
        {
            get
            {
                return StaticInstance.IsInChIInitializedInstance;
            }
        }
        /// <summary>
        /// Loads the InChI script and then runs the IgnoreFeatures call; both must succeed before
        /// the flag is cached. The getter creates the engine itself if needed and takes no lock
        /// apart from the one inside RunScriptInstance.
        /// </summary>
        public bool IsInChIInitializedInstance
        {
            get
            {
                if(!isInChIInitialized)
                {
                    if (cheshire == null)
                    {
                        cheshire = GetCheshire( out isInitialized );
                    }
                    isInChIInitialized = cheshire != null && cheshire.RunScript( CheshireScripts.VelnorioDrawInChI );
                    if( isInChIInitialized )
                    {
                        // Runs without error checking, so success means only that the script ran,
                        // whatever result text it left.
                        isInChIInitialized = RunScriptInstance(
                            "iIgnoreOption = VelnorioDrawInChI.IgnoreFeatures('DIRECT') ;");
                    }
                }
                return isInChIInitialized;
            }
        }

        public static bool IsUniprotInitialized
        {
            get
            {
                return StaticInstance.IsUniprotInitializedInstance;
            }
        }
        /// <summary>
        /// Three steps in order: the sequence script, the modified-sequence script, then the
        /// TEMPLATES variable loaded from a molfile string. Each step runs only if the one before
        /// succeeded, and any failure leaves the flag false for a retry on the next read.
        /// </summary>
        public bool IsUniprotInitializedInstance
        {
            get
            {
                if( !isUniprotInitialized )
                {
                    if( cheshire == null )
                    {
                        cheshire = GetCheshire( out isInitialized );
                    }
                    isUniprotInitialized = cheshire != null && cheshire.RunScript(CheshireScripts.UniprotSequence);
                    if (isUniprotInitialized)
                    {
                        isUniprotInitialized = cheshire.RunScript(CheshireScripts.UniprotModSequence);
                    }
                    if (isUniprotInitialized)
                    {
                        isUniprotInitialized = SetVariableInstance(("TEMPLATES"), CheshireScripts.UniprotTemplatesMol);
                    }
                }
                return isUniprotInitialized;
            }
        }


        public static bool IsFormulaInitialized
        {
            get
            {
                return StaticInstance.IsFormulaInitializedInstance;
            }
        }
        /// <summary>
        /// Loads the formula script and then switches its markup mode to RTF; the mode call runs
        /// only after a successful load.
        /// </summary>
        public bool IsFormulaInitializedInstance
        {
            get
            {
                if( !isFormulaInitialized )
                {
                    if (cheshire == null)
                    {
                        cheshire = GetCheshire( out isInitialized );
                    }
                    isFormulaInitialized = cheshire != null && cheshire.RunScript(CheshireScripts.CALSARIXEnhancedFormula);
                    if (isFormulaInitialized)
                    {
                        isFormulaInitialized = cheshire.RunScript( "SetFormulaMarkupMode(\"RTF\");" );
                    }
                }
                return isFormulaInitialized;
            }
        }

        public static string Version
        {
            get
            {
                return StaticInstance.VersionInstance;
            }
        }
        /// <summary>
        /// Reads cheshire directly without creating it, so an earlier call must have built the
        /// engine.
        /// </summary>
        public string VersionInstance
        {
            get
            {
                return cheshire.Version;
            }
        }

        public static bool calcStructure(string script, Molecule mol, out string scriptResult)
        {
            return StaticInstance.calcStructureInstance(script, mol, out scriptResult);
        }
        /// <summary>
        /// Serializes the molecule to a molfile string and delegates to the string overload.
        /// </summary>
        public bool calcStructureInstance(string script, CALSARIX.Draw.Chemistry.Molecule mol, out string scriptResult)
        {
            string ctfile = MoleculeIO.GenerateMolfileString(mol);
            return calcStructureInstance(script, ctfile, out scriptResult);
        }

        public static bool calcStructure(string script, string ctfile, out string scriptResult)
        {
            return StaticInstance.calcStructureInstance(script, ctfile, out scriptResult);
        }
        /// <summary>
        /// Under the shared lock, loads the molfile as target and runs the script. A SetTarget
        /// exception skips the script and returns false with a fixed error text in scriptResult.
        /// Otherwise the return value is the script's own success flag and scriptResult is the
        /// engine's ScriptResult, with no check for an error prefix. The engine is not created
        /// here, so an earlier call must have built it.
        /// </summary>
        public bool calcStructureInstance(string script, string ctfile, out string scriptResult)
        {
            bool rc = false;
            bool bOK = true;
            lock( SyncRoot )
            {
                try
                {
                    cheshire.SetTarget(ctfile);
                }
                catch
                {
                    bOK = false;
                }
                if (bOK)
                {
                    rc = cheshire.RunScript(script);
                    scriptResult = cheshire.ScriptResult;
                }
                else
                {
                    scriptResult = "error: loading structure to Cheshire has failed.";
                }
            }
            return rc;
        }

        public static bool modStructure(string script, ref Chemistry.Molecule mol)
        {
            return StaticInstance.modStructureInstance(script, ref mol);
        }
        /// <summary>
        /// Round trip: the molfile goes out, the string overload runs the script and replaces
        /// ctfile with the engine's target, and that text is parsed into a new Molecule that
        /// replaces mol. On any failure mol becomes null, so callers that must keep the original
        /// pass a copy of the reference, as CleanInstance does.
        /// </summary>
        public bool modStructureInstance(string script, ref Chemistry.Molecule mol)
        {
            string ctfile = MoleculeIO.GenerateMolfileString(mol);
            bool bOK = modStructureInstance(script, ref ctfile);
            if (bOK)
            {
                if ( cheshire == null )
                {
                    cheshire = GetCheshire( out isInitialized );
                }
                // Repeats the error-prefix check on ScriptResult after the string overload has
                // released the lock.
                bOK = !cheshire.ScriptResult.StartsWith("error");
            }
            if (bOK)
            {
                mol = mio.ReadMoleculeFromString(ctfile);
            } 
            else
            {
                mol = null;
            }
            return bOK;
        }

        public static bool modStructure(string script, ref string ctfile)
        {
            return StaticInstance.modStructureInstance(script, ref ctfile);
        }
        /// <summary>
        /// Success needs three things: SetTarget does not throw, RunScript returns true, and
        /// ScriptResult does not start with "error". Then ctfile is replaced by the engine's
        /// target, while a failed script or error text sets it to the empty string. An exception is
        /// caught below, and the method returns the bOK value reached by then.
        /// </summary>
        public bool modStructureInstance(string script, ref string ctfile)
        {
            bool bOK = false;
            lock( SyncRoot )
            {
                try
                {
                    if ( cheshire == null )
                    {
                        cheshire = GetCheshire( out isInitialized );
                    }
                    cheshire.SetTarget(ctfile);
                    bOK = cheshire.RunScript(script);
                    if (bOK)
                    {
                        bOK = !cheshire.ScriptResult.StartsWith("error");
                    }
                    if (bOK)
                    {
                        ctfile = cheshire.GetTarget();
                    }
                    else
                    {
                        ctfile = string.Empty;
                    }
                }
                catch
                {
                }
            }
            return bOK;
        }

        public static bool SetTarget(string s)
        {
            return StaticInstance.SetTargetInstance(s);
        }
        /// <summary>
        /// Takes no lock; only CheshireException is turned into false, and other exceptions reach
        /// the caller.
        /// </summary>
        public bool SetTargetInstance(string s)
        {
            bool bOK = true;
            try
            {
                if ( cheshire == null )
                {
                    cheshire = GetCheshire( out isInitialized );
                }
                cheshire.SetTarget(s);
            }
            catch (CheshireException)
            {
                bOK = false;
            }
            return bOK;
        }

        public static bool SetTarget(CALSARIX.Draw.Chemistry.Molecule mol)
        {
            return StaticInstance.SetTargetInstance(mol);
        }
        public bool SetTargetInstance(CALSARIX.Draw.Chemistry.Molecule mol)
        {
            string ctfile = MoleculeIO.GenerateMolfileString(mol);
            return SetTargetInstance(ctfile);
        }

        public static string GetTarget()
        {
            return StaticInstance.GetTargetInstance();
        }
        /// <summary>
        /// Returns the target molfile text, or an empty string when the engine throws
        /// CheshireException.
        /// </summary>
        public string GetTargetInstance()
        {
            try
            {
                if ( cheshire == null )
                {
                    cheshire = GetCheshire( out isInitialized );
                }
                return cheshire.GetTarget();
            }
            catch (CheshireException)
            {
                return string.Empty;
            }
        }

        public static CALSARIX.Draw.Chemistry.Molecule GetTargetAsMolecule()
        {
            return StaticInstance.GetTargetAsMoleculeInstance();
        }
        /// <summary>
        /// Parses the target into a Molecule with sequence building switched off for that read and
        /// set back to true afterwards; an empty target yields null.
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule GetTargetAsMoleculeInstance()
        {
            if ( cheshire == null )
            {
                cheshire = GetCheshire( out isInitialized );
            }
            CALSARIX.Draw.Chemistry.Molecule m = null;
            string ctfile = GetTargetInstance();
            if (ctfile != null && ctfile.Length > 0)
            {
                mio.runSequenceBuilding = false;
                m = mio.ReadMoleculeFromString(ctfile);
                mio.runSequenceBuilding = true;
            }
            return m;
        }

        public static bool SetVariable(string vname, string data)
        {
            return StaticInstance.SetVariableInstance(vname, data);
        }
        /// <summary>
        /// Loads the string with ChemicalType.UNDEFINED; the other Set...VariableInstance methods
        /// call the LoadVariable overload picked by the data's type. These, like the Get...Variable
        /// methods, read cheshire without creating it or taking the lock.
        /// </summary>
        public bool SetVariableInstance(string vname, string data)
        {
            return cheshire.LoadVariable(vname, data, ChemicalObject.ChemicalType.UNDEFINED);
        }

        public static bool SetStringVariable(string vname, string data)
        {
            return StaticInstance.SetStringVariableInstance(vname, data);
        }
        public bool SetStringVariableInstance(string vname, string data)
        {
            return cheshire.LoadVariable(vname, data);
        }

        public static bool SetArrayListVariable(string vname, ArrayList data)
        {
            return StaticInstance.SetArrayListVariableInstance(vname, data);
        }
        public bool SetArrayListVariableInstance(string vname, System.Collections.ArrayList data)
        {
            return cheshire.LoadVariable(vname, data);
        }

        public static bool SetBooleanVariable(string vname, bool data)
        {
            return StaticInstance.SetBooleanVariableInstance(vname, data);
        }
        public bool SetBooleanVariableInstance(string vname, bool data)
        {
            return cheshire.LoadVariable(vname, data);
        }

        public static bool SetChemicalObjectVariable(string vname, ChemicalObject data)
        {
            return StaticInstance.SetChemicalObjectVariableInstance(vname, data);
        }
        public bool SetChemicalObjectVariableInstance(string vname, ChemicalObject data)
        {
            return cheshire.LoadVariable(vname, data);
        }

        public static bool SetIntVariable(string vname, int data)
        {
            return StaticInstance.SetIntVariableInstance(vname, data);
        }
        public bool SetIntVariableInstance(string vname, int data)
        {
            return cheshire.LoadVariable(vname, data);
        }

        public static bool SetDoubleVariable(string vname, double data)
        {
            return StaticInstance.SetDoubleVariableInstance(vname, data);
        }
        public bool SetDoubleVariableInstance(string vname, double data)
        {
            return cheshire.LoadVariable(vname, data);
        }

        public static bool SetHashtableVariable(string vname, System.Collections.Hashtable data)
        {
            return StaticInstance.SetHashtableVariableInstance( vname, data );
        }
        public bool SetHashtableVariableInstance(string vname, System.Collections.Hashtable data)
        {
            return cheshire.LoadVariable( vname, data );
        }


        public static bool SetChemicalTypeVariable( string vname, string data, ChemicalObject.ChemicalType expectedType )
        {
            return StaticInstance.SetChemicalTypeVariableInstance( vname, data, expectedType );
        }
        public bool SetChemicalTypeVariableInstance(string vname, string data, ChemicalObject.ChemicalType expectedType )
        {
            return cheshire.LoadVariable(vname, data, expectedType);
        }


        public static bool SetVariable(string vname, CALSARIX.Draw.Chemistry.Molecule mol)
        {
            return StaticInstance.SetVariableInstance(vname, mol);
        }
        /// <summary>
        /// Passes the molecule as a molfile string through the UNDEFINED-type string loader.
        /// </summary>
        public bool SetVariableInstance(string vname, CALSARIX.Draw.Chemistry.Molecule mol)
        {
            string ctfile = MoleculeIO.GenerateMolfileString(mol);
            return SetVariableInstance(vname, ctfile);
        }

        public static string GetVariable(string vname)
        {
            return StaticInstance.GetVariableInstance(vname);
        }
        public string GetVariableInstance(string vname)
        {
            return cheshire.UnloadVariableAsString(vname);
        }

        public static object GetVariableAsObject(string vname)
        {
            return StaticInstance.GetVariableAsObjectInstance(vname);
        }
        public object GetVariableAsObjectInstance(string vname)
        {
            return cheshire.UnloadVariable(vname);
        }

        public static CALSARIX.Draw.Chemistry.Molecule GetVariableAsMolecule(string vname)
        {
            return StaticInstance.GetVariableAsMoleculeInstance(vname);
        }
        /// <summary>
        /// Returns null when the variable unloads as null or empty text, and otherwise a Molecule
        /// parsed from that text.
        /// </summary>
        public CALSARIX.Draw.Chemistry.Molecule GetVariableAsMoleculeInstance(string vname)
        {
            CALSARIX.Draw.Chemistry.Molecule m = null;
            string ctfile = cheshire.UnloadVariableAsString(vname);
            if (ctfile != null && ctfile.Length > 0)
            {
                m = mio.ReadMoleculeFromString(ctfile);
            }
            return m;
        }

        public static bool RunScript(string script)
        {
            return StaticInstance.RunScriptInstance(script);
        }
        /// <summary>
        /// Runs without error checking; every RunScript overload ends in the three-argument version
        /// below.
        /// </summary>
        public bool RunScriptInstance(string script)
        {
            return RunScriptInstance(script, false);
        }

        public static bool RunScript(string script, bool CheckErrors, out string Result)
        {
            return StaticInstance.RunScriptInstance( script, CheckErrors, out Result);
        }
        /// <summary>
        /// Creates the engine if needed and runs the script under the lock. With CheckErrors, a
        /// true result turns false when ScriptResult starts with "error" or is empty: a run
        /// returning true with result "" gives false, while without CheckErrors it gives true.
        /// Result is set to ScriptResult in every case.
        /// </summary>
        public bool RunScriptInstance(string script, bool CheckErrors, out string Result)
        {
            lock( SyncRoot )
            {
                if ( cheshire == null )
                {
                    cheshire = GetCheshire( out isInitialized );
                }
                bool result = cheshire.RunScript(script);
                if (CheckErrors)
                {
                    if (result)
                    {
                        string tmpStr = cheshire.ScriptResult;
                        result = !(tmpStr.StartsWith("error") || (tmpStr.Length == 0));
                    }
                }
                Result = cheshire.ScriptResult;
                return result;
            }
        }

        /// <summary>
        /// Uses a different success rule: with CheckErrors, a true run becomes false when
        /// ScriptResult is non-empty and does not start with "TRUE", and an empty result keeps
        /// true. Unlike RunScriptInstance it does not create the engine, so
        /// IsUniprotInitializedInstance or another call must have built it.
        /// </summary>
        public bool RunScriptInstanceUniprot(string script, bool CheckErrors, out string Result)
        {
            lock (SyncRoot)
            {
                bool result = cheshire.RunScript(script);
                if (CheckErrors)
                {
                    if (result)
                    {
                        string tmpStr = cheshire.ScriptResult;
                        if ((tmpStr.Length > 0) && (!(tmpStr.StartsWith("TRUE"))))
                        {
                            result = !result;
                        }
                    }
                }
                Result = cheshire.ScriptResult;
                return result;
            }
        }

        public static bool RunScript(string script, out string Result)
        {
            return StaticInstance.RunScriptInstance(script, out Result);
        }
        public bool RunScriptInstance(string script, out string Result)
        {
            return RunScriptInstance(script, false, out Result);
        }

        public static bool RunScript(string script, bool CheckErrors)
        {
            return StaticInstance.RunScriptInstance(script, CheckErrors);
        }
        public bool RunScriptInstance(string script, bool CheckErrors)
        {
            string Result;
            return RunScriptInstance(script, CheckErrors, out Result);
        }

        public static string ScriptResult
        {
            get
            {
                return StaticInstance.ScriptResultInstance;
            }
        }
        public string ScriptResultInstance
        {
            get
            {
                return cheshire.ScriptResult;
            }
        }

        public static bool CleanIsInitialized
        {
            get
            {
                return StaticInstance.CleanIsInitializedInstance;
            }
        }
        /// <summary>
        /// Double-checked: the unlocked test avoids the lock once cleaning is loaded, and the
        /// locked test stops two threads from loading the script twice. It needs
        /// IsInitializedInstance, which only GetCheshire sets, so until an earlier call has built
        /// the engine this stays false and the clean methods return their input unchanged.
        /// </summary>
        public bool CleanIsInitializedInstance
        {
            get
            {
                if( !cleanInitializedInstance )
                {
                    lock( SyncRoot )
                    {
                        if( !cleanInitializedInstance && IsInitializedInstance )
                        {
                            cleanInitializedInstance = RunScriptInstance(CheshireScripts.CALSARIXEnhancedClean);
                        }
                    }
                }
                return cleanInitializedInstance;
            }
        }

        public static Molecule CleanZeroedCoordinates(CALSARIX.Draw.Chemistry.Molecule mol)
        {
            return StaticInstance.CleanZeroedCoordinatesInstance(mol);
        }
        /// <summary>
        /// Runs the zeroed-coordinates clean script on a copy of the reference; mol is replaced
        /// only when modStructureInstance succeeds, so a failed clean returns the caller's molecule
        /// instead of null.
        /// </summary>
        public Molecule CleanZeroedCoordinatesInstance(CALSARIX.Draw.Chemistry.Molecule mol)
        {
            if (CleanIsInitializedInstance)
            {
                CALSARIX.Draw.Chemistry.Molecule tmpMol = mol;
                if( modStructureInstance(
                    CheshireScripts.invokeCALSARIXEnhancedCleanWZeroedCoordinates, ref tmpMol) )
                {
                    mol = tmpMol;
                }
            }
            return mol;
        }

        public static Molecule Clean(CALSARIX.Draw.Chemistry.Molecule mol)
        {
            return StaticInstance.CleanInstance(mol);
        }
        /// <summary>
        /// Same pattern as CleanZeroedCoordinatesInstance, with the
        /// invokeCALSARIXEnhancedCleanWOPrescale script.
        /// </summary>
        public Molecule CleanInstance(CALSARIX.Draw.Chemistry.Molecule mol)
        {
            if (CleanIsInitializedInstance)
            {
                CALSARIX.Draw.Chemistry.Molecule tmpMol = mol;
                if( modStructureInstance(
                    CheshireScripts.invokeCALSARIXEnhancedCleanWOPrescale, ref tmpMol) )
                {
                    mol = tmpMol;
                }
            }
            return mol;
        }

    }
}
