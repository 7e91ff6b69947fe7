// CalcFingerprints.cs
// CalcFingerprints class (base of PPCalcFingerprints, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract integer fingerprint calculator for molecules and reactions.
    /// </summary>
    public abstract class CalcFingerprints : IDisposable
    {
        // Codes of the native engine, passed across as ints. The members are those the
        // implementation names; the letters in a fingerprint name such as "ECFP_6" pick them.
        public enum AtomAbstraction { AtomType, FunctionalClass, ALogPCode, Sybyl, InChI, InChIFunction, Reaction, ReactionSiteOnly }
        public enum ExtensionType { ExtendedConnectivity, Path, HashedAtomEnvironment }
        public enum OutputType { Counts, Fingerprint }

        public abstract void Dispose();
        public abstract void SetFingerprintType(AtomAbstraction abstr, ExtensionType extType, OutputType outType, int maxDistance);
        public abstract void SetFingerprintType(string fingerprintName);
        public abstract int[] CalcFingerprint(Molecule mol);
        public abstract int[] CalcFingerprint(Reaction rxn);
        public abstract string GetFingerprintName();
    }
}
