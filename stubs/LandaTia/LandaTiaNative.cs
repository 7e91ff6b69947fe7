// Stands in for the native side of the LandaTia naming toolkits (the SWIG glue oedrawaddinPINVOKE
// and OEMetaChemPINVOKE over the native oedrawaddin/OEMetaChem libraries), which are outside code
// and can't be had. Shared part: the toolkit is not licensed and accepts no licence, so every
// name/structure conversion answers false; no native error is ever left pending; the custom
// dictionary is kept in memory and answers with the codes of LandaTia.oedrawaddin.OECustomDictResult.
using System;
using System.Collections.Generic;

namespace LandaTia
{
    internal class LandaTiaNative
    {
        protected LandaTiaNative() { }

        internal static class SWIGPendingException
        {
            public static bool Pending { get { return false; } }
            public static Exception Retrieve() { return null; }
        }

        /// <summary>No licence is held and none is accepted.</summary>
        protected static bool Licensed(params object[] ignored) { return false; }

        static readonly Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, string> mols = new Dictionary<string, string>();

        /// <summary>
        /// Adds name -> structure (toName) and structure -> name (toMol). Nothing is added when a key
        /// is taken: the answer is DuplicateName and/or DuplicateMol, else Success.
        /// </summary>
        protected static uint Add(string structure, string name, bool toName, bool toMol)
        {
            lock (names)
            {
                string s = (structure ?? "").Trim(), n = (name ?? "").Trim();
                uint r = (uint)oedrawaddin.OECustomDictResult.Success;
                if (toName && names.ContainsKey(n)) r |= (uint)oedrawaddin.OECustomDictResult.DuplicateName;
                if (toMol && mols.ContainsKey(s)) r |= (uint)oedrawaddin.OECustomDictResult.DuplicateMol;
                if (r != 0) return r;
                if (toName) names[n] = s;
                if (toMol) mols[s] = n;
                return r;
            }
        }

        /// <summary>A molfile's structure key: its connection table without the three header lines.</summary>
        protected static string MolfileKey(string molfile)
        {
            string[] lines = (molfile ?? "").Replace("\r", "").Split('\n');
            return string.Join("\n", lines, Math.Min(3, lines.Length), Math.Max(0, lines.Length - 3));
        }

        protected static void Clear(bool nameDictionary)
        {
            lock (names) (nameDictionary ? names : mols).Clear();
        }
    }
}
