using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using WeltaTix.Cheshire;

namespace CALSARIX.Cheshire
{
    /// <summary>
    /// The Cheshire scripting engine: one engine environment reached through the CCat calls of the
    /// licensed plug-in CheshireLic. CCat calls give nonzero on success and 0 on failure; strings
    /// come back in engine buffers that are released with CCatFreeBuffer.
    /// </summary>
    public class Cheshire
    {
        const int MaxOut = 65536;
        unsafe delegate int BufferCall(IntPtr* buffer);

        readonly ICheshNativeC cat = new CheshireLic();
        readonly int env;
        string scriptResult = string.Empty;

        /// <summary>
        /// Throws CheshireException when the engine is not licensed or no environment can be made.
        /// withDefinitions: create the environment with the given code/definition pairs.
        /// </summary>
        public Cheshire(bool withDefinitions, EnvironmentObject[] definitions)
        {
            if (cat.CCatIsLicensed() == 0)
                throw new CheshireException("Cheshire is not licensed");
            if (withDefinitions && definitions != null)
                env = cat.CCatCreateEnvironmentWithDefinitions(definitions.Length,
                    Array.ConvertAll(definitions, d => d.code), Array.ConvertAll(definitions, d => d.definition));
            else
                env = cat.CCatCreateEnvironment();
            if (env == 0)
                throw new CheshireException("Cheshire environment could not be created");
        }

        public string Version
        {
            get { StringBuilder sb = new StringBuilder(256); cat.CCatGetVersion(sb.Capacity, sb); return sb.ToString(); }
        }

        /// <summary>Output of the last RunScript, including any part longer than one buffer.</summary>
        public string ScriptResult
        {
            get { return scriptResult; }
        }

        public bool RunScript(string script)
        {
            StringBuilder sb = new StringBuilder(MaxOut);
            bool ok = cat.CCatRunScript(env, script, MaxOut, sb) != 0;
            int rest = cat.CCatGetLeftoverResultStringLength(env);
            if (rest > 0)
            {
                StringBuilder more = new StringBuilder(rest + 1);
                cat.CCatGetLeftoverResultString(env, rest + 1, more);
                sb.Append(more.ToString());
            }
            scriptResult = sb.ToString();
            return ok;
        }

        /// <summary>Loads a molfile, rxnfile or chime string as the script target.</summary>
        public void SetTarget(string structure)
        {
            ChemicalObject co = new ChemicalObject(ChemicalObject.ChemicalType.UNDEFINED, structure);
            int rc = co.Type == ChemicalObject.ChemicalType.REACTION ? cat.CCatLoadTargetRxn(env, co.Value)
                : co.Type == ChemicalObject.ChemicalType.CHIMESTRING ? cat.CCatLoadTargetFromChime(env, (int)co.Type, co.Value)
                : cat.CCatLoadTargetMol(env, co.Value);
            if (rc == 0)
                throw new CheshireException("Cheshire could not load the target structure");
        }

        public unsafe string GetTarget()
        {
            string s = Take(b => cat.CCatUnLoadTargetMol(env, b)) ?? Take(b => cat.CCatUnLoadTargetRxn(env, b));
            if (s == null)
                throw new CheshireException("Cheshire has no target structure");
            return s;
        }

        public bool LoadVariable(string name, string data, ChemicalObject.ChemicalType type)
        {
            return LoadVariable(name, new ChemicalObject(type, data));
        }

        public bool LoadVariable(string name, ChemicalObject data)
        {
            switch (data.Type)
            {
                case ChemicalObject.ChemicalType.REACTION: return cat.CCatLoadRxn(env, name, data.Value) != 0;
                case ChemicalObject.ChemicalType.CHIMESTRING: return cat.CCatLoadStructureFromChime(env, (int)data.Type, name, data.Value) != 0;
                default: return cat.CCatLoadMol(env, name, data.Value) != 0;
            }
        }

        public bool LoadVariable(string name, string data) { return cat.CCatLoadVarString(env, name, data) != 0; }
        public bool LoadVariable(string name, int data) { return cat.CCatLoadVarInt(env, name, data) != 0; }
        public bool LoadVariable(string name, double data) { return cat.CCatLoadVarDouble(env, name, data) != 0; }
        public bool LoadVariable(string name, bool data) { return cat.CCatLoadVarBoolean(env, name, data ? 1 : 0) != 0; }

        /// <summary>Loads the list as an array variable keyed 1..n.</summary>
        public bool LoadVariable(string name, ArrayList data)
        {
            Hashtable keyed = new Hashtable();
            for (int i = 0; i < data.Count; i++)
                keyed[i + 1] = data[i];
            return LoadVariable(name, keyed);
        }

        /// <summary>Loads the table as an array variable; int keys stay numeric, others become text keys.</summary>
        public unsafe bool LoadVariable(string name, Hashtable data)
        {
            int it = 0;
            if (cat.CCatCreateVarArrayIterator(env, name, &it) == 0)
                return false;
            bool ok = true;
            foreach (DictionaryEntry e in data)
            {
                ok &= (e.Key is int ? cat.CCatAddArrayKey(it, (int)e.Key, null) : cat.CCatAddArrayKey(it, 0, e.Key.ToString())) != 0;
                object v = e.Value;
                ok &= (v is int ? cat.CCatSetArrayElementInt(it, (int)v)
                    : v is double ? cat.CCatSetArrayElementDouble(it, (double)v)
                    : v is bool ? cat.CCatSetArrayElementBoolean(it, (bool)v ? 1 : 0)
                    : v is Reaction ? cat.CCatSetArrayElementRxn(it, ((ChemicalObject)v).Value)
                    : v is ChemicalObject ? cat.CCatSetArrayElementMol(it, ((ChemicalObject)v).Value)
                    : cat.CCatSetArrayElementString(it, Convert.ToString(v))) != 0;
            }
            cat.CCatFreeVarArrayIterator(it);
            return ok;
        }

        /// <summary>The variable's text: its molfile, rxnfile or string value; null when it has none.</summary>
        public unsafe string UnloadVariableAsString(string name)
        {
            return Take(b => cat.CCatUnLoadMol(env, name, b)) ?? Take(b => cat.CCatUnLoadRxn(env, name, b))
                ?? Take(b => cat.CCatUnLoadVarString(env, name, b));
        }

        /// <summary>The variable as int, double, bool, Molecule, Reaction or string, by the type the engine names.</summary>
        public unsafe object UnloadVariable(string name)
        {
            StringBuilder sb = new StringBuilder(64);
            cat.CCatTypeOf(env, name, sb.Capacity, sb);
            string type = sb.ToString().Trim().ToUpperInvariant();
            int i = 0; double d = 0;
            if (type == "INTEGER" && cat.CCatUnLoadVarInt(env, name, &i) != 0) return i;
            if (type == "DOUBLE" && cat.CCatUnLoadVarDouble(env, name, &d) != 0) return d;
            if (type == "BOOLEAN" && cat.CCatUnLoadVarBoolean(env, name, &i) != 0) return i != 0;
            string s = UnloadVariableAsString(name);
            if (type == "MOLECULE" && s != null) return new Molecule(s);
            if (type == "REACTION" && s != null) return new Reaction(s);
            return s;
        }

        unsafe string Take(BufferCall call)
        {
            IntPtr p = IntPtr.Zero;
            if (call(&p) == 0 || p == IntPtr.Zero)
                return null;
            try { return Marshal.PtrToStringAnsi(p); }
            finally { cat.CCatFreeBuffer(p); }
        }
    }
}
