// CalcPPCartKeys.cs
// CalcPPCartKeys class (base of PPCalcPPCartKeys, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract calculator of search keys, fingerprints and fragment hashes for a molecule or reaction.
    /// </summary>
    public abstract class CalcPPCartKeys : IDisposable
    {
        /// <summary>
        /// Abstract, so each subclass decides what disposing releases; callers can wrap an instance
        /// in a using block so that this runs on leaving it.
        /// </summary>
        public abstract void Dispose();
        public abstract void SetMolecule(Molecule mol);
        public abstract void SetReaction(Reaction rxn);
        /// <summary>
        /// Takes one option and its on or off value per call, so setting several options takes
        /// several calls.
        /// </summary>
        public abstract void SetSearchOption(SGMap.SearchOption option, bool value);
        public abstract Boolean GetQueryPostMatchAll();
        public abstract Boolean GetQueryPostMatchPi();
        public abstract String GetQueryTermsListAll();
        public abstract String GetQueryTermsListFull();
        public abstract String GetQueryTermsListPi();
        /// <summary>
        /// Returns a single int, and the flag chooses whether only the primary fragment counts;
        /// GetFragmentHashes below returns an array instead.
        /// </summary>
        public abstract int GetFragmentHash(bool primaryFragmentOnly);
        public abstract int[] GetFragmentHashes();
        public abstract void SetIncludeBondOrderInFragmentHashes(Boolean includeBondOrder);
        public abstract int GetTargetFingerprintBitLength();
        public abstract int[] GetTargetFingerprint();
        public abstract String[] GetTargetTerms();
        public abstract int[] GetDirectQueryKeys();
        public abstract int[] GetDirectTargetKeys();
        public abstract int[] GetDirectTargetKeys166();
        public abstract int[] GetDirectFragmentHashes();
        /// <summary>
        /// The only getter that takes an argument, a string of flexmatch switches.
        /// </summary>
        public abstract int[] GetDirectQueryFragmentHashes(String flexmatchSwitches);
    }
}
