/*
 * Declares the disposable contract for validating structures. A register check and a query check
 * each have their own context enum, return bool, and come with a matching getter for error
 * strings. The contract also covers PrepareForDirect, a meso test, an isotope data path, and
 * checks that return int arrays for bad isotopes, bad valence, non-organic atoms, bad stereo
 * atoms, bump atoms and crossing bonds. The check and PrepareForDirect methods each accept either
 * a molecule or a reaction.
 */
using System;

namespace CytaTor
{
    public abstract class StructureChecker : IDisposable
    {

        /// <summary>
        /// The values run 1 through 9, so an implementation that passes them on as integers depends
        /// on these exact numbers.
        /// </summary>
        public enum RegisterContext
        {
            Auto = 1,
            Auto_MOL = 2,
            Auto_RXN = 3,
            MOL_2D = 4,
            Generic = 5,
            Sequence = 6,
            Generic_Or_Sequence = 7,
            MOL_3D = 8,
            RXN_2D = 9
        };

        /// <summary>
        /// The numbering skips 5 and 6, so members cannot be treated as contiguous when iterating
        /// or when converting from an int.
        /// </summary>
        public enum QueryContext
        {
            Auto = 1,
            Auto_SSS = 2,
            Auto_RSS = 3,
            Auto_Exact = 4,
            Overlap = 7,
            FlexMatch = 8
        };


        public abstract void Dispose();
        public abstract void SetRegisterCheckContext(RegisterContext context);
        public abstract void SetQueryCheckContext(QueryContext context);
        public abstract bool QueryCheck(Molecule molecule);
        public abstract bool QueryCheck(Reaction reaction);
        public abstract bool RegisterCheck(Molecule molecule);
        public abstract bool RegisterCheck(Reaction reaction);
        public abstract String[] GetQueryCheckErrorStrings();
        public abstract String[] GetRegisterCheckErrorStrings();
        public abstract void SetIncludeStereoInRegisterCheck(bool includeStereo);
        public abstract void SetAllowQueryAtomsInRegisterCheck(bool allowQueryAtoms);
        public abstract void PrepareForDirect(Molecule mol);
        public abstract void PrepareForDirect(Reaction rxn);
        public abstract String[] GetPerceiveStructureWarningStrings();
        public abstract bool MoleculeIsMeso(Molecule mol);
        public abstract void SetIsotopeDataFilePath(String isotopeFilePath);
        public abstract int[] CheckForBadIsotopes(Molecule mol);
        public abstract int[] CheckForBadValence(Molecule mol);
        public abstract int[] CheckForNonOrganicAtoms(Molecule mol);
        public abstract int[] CheckForBadStereoAtoms(Molecule mol);
        public abstract void SetBumpDistance(double bumpDistance);
        public abstract int[] GetBumpAtoms(Molecule mol);
        public abstract int[] GetCrossingBonds(Molecule mol);
    }
}
