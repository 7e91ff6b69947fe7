using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract tautomer generator. Configure it with the Set methods, call GenerateTautomers, then
    /// read the results by index.
    /// </summary>
    public abstract class GenTautomers: IDisposable
    {
        // Tautomerization flags for specific tautomerization cases
        public enum CarbonAsDonorFlag
        {
            Never = 0,                        // never allow C as a proton donor (default for V71 and earlier)
            BondedToOneOrMoreTautomericAtom = 1,  // C atoms bonded directly to one or more other tautomeric atoms
            BondedToTwoOrMoreTautomericAtoms = 2, // C atoms bonded directly to two or more other tautomeric atoms
            BondedToAcceptor_1_3 = 3              // C atoms separated from an acceptor atom by 1 sp3 C
        };
        /// <summary>
        /// Explicit values. SkipAllAmides is 0, so an unset field of this type means amides are
        /// skipped.
        /// </summary>
        public enum AmideFlag
        {
            SkipAllAmides = 0,           // skip tautomerization of all amide and thio-amide groups (default for V71 and earlier)
            TautomerizeOnlyDiamides = 1, // tautomerize diamide and dithioamide groups only
            TautomerizeAllAmides = 2     // tautomerize all amide and thio-amide groups
        };
    
        
        // Set tautomerization flag for specific cases
        public abstract void Dispose();
        public abstract void SetCarbonAsDonorFlag(CarbonAsDonorFlag flag);
        public abstract void SetAmideFlag(AmideFlag flag);
        /// <summary>
        /// The maximum number of tautomers kept, as distinct from the maximum tried in
        /// SetMaxTautomersToTry.
        /// </summary>
        public abstract void SetMaxTautomers(int maxTautomers);
        public abstract void SetMaxTautomersToTry(int maxTautomersToTry);
        public abstract void SetMakeAllSp2Acceptors(bool makeAllSp2Acceptors);
        public abstract void SetEstimateNumberOfTautomers(bool estimateNumberOfTautomers);
        public abstract void SetPerceiveChargeTautomerization(bool perceiveChargeTautomerization);
        public abstract void SetTautomerizeHydrogenIsotopes(bool tautomerizeHydrogenIsotopes);
        /// <summary>
        /// Must run before GetNumTautomers, GetTautomer or GetCanonicalTautomer have anything to
        /// return. IsEngineLoadedWithTautomers reports whether results are held.
        /// </summary>
        public abstract bool GenerateTautomers(Molecule mol);
        public abstract int GetNumTautomers();
        public abstract bool IsEngineLoadedWithTautomers();
        public abstract void ClearLoadedTautomers();
        /// <summary>
        /// Writes into the caller-supplied molecule instead of returning one, so the caller owns
        /// and disposes it.
        /// </summary>
        public abstract void GetCanonicalTautomer(Molecule outputCanonicalTautomer);
        /// <summary>
        /// index runs from 0 to GetNumTautomers minus one. Output goes into the supplied molecule.
        /// </summary>
        public abstract void GetTautomer(int index, Molecule outputTautomer);
        public abstract double GetTautomerScore(int index);
    
    } // end class GenTautomers
}
