// StructureChecker.cs
// StructureChecker class

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base for checking molecules and reactions. It has context setters and flags,
    /// QueryCheck and RegisterCheck returning a bool, getters for error and warning strings, and
    /// per-molecule checks that return int arrays.
    /// </summary>
    public abstract class StructureChecker : IDisposable
    {
        #region Enumerations

        /// <summary>
        /// Numbered explicitly from 1, so the default value 0 names no context.
        /// </summary>
        public enum RegisterContext
        {
            Auto = 1, Auto_MOL = 2, Auto_RXN = 3,
            MOL_2D = 4, Generic = 5, Sequence = 6,
            Generic_Or_Sequence = 7, MOL_3D = 8, RXN_2D = 9
        }

        /// <summary>
        /// The values jump from 4 to 7, so 5 and 6 name no QueryContext; keep the explicit numbers
        /// as they are.
        /// </summary>
        public enum QueryContext
        {
            Auto = 1, Auto_SSS = 2, Auto_RSS = 3,
            Auto_Exact = 4, Overlap = 7, FlexMatch = 8
        }

        #endregion

        #region Constructor Methods

        protected StructureChecker()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose Method
        public abstract void Dispose();

        public abstract void SetRegisterCheckContext(
                    RegisterContext context );

        public abstract void SetQueryCheckContext(
                    QueryContext context );

        /// <summary>
        /// Each kind of check comes as a Molecule overload and a Reaction overload. Query checks
        /// have their own error-string getter, just as register checks do.
        /// </summary>
        public abstract bool QueryCheck( Molecule molecule );

        public abstract bool QueryCheck( Reaction reaction );

        public abstract bool RegisterCheck( Molecule molecule );

        public abstract bool RegisterCheck( Reaction reaction );

        public abstract string[] GetQueryCheckErrorStrings();

        public abstract string[] GetRegisterCheckErrorStrings();

        public abstract void SetIncludeStereoInRegisterCheck( 
                    bool includeStereo );

        public abstract void SetAllowQueryAtomsInRegisterCheck(
                    bool allowQueryAtoms );

        public abstract void PrepareForDirect(
                    Molecule mol );

        public abstract void PrepareForDirect(
                    Reaction rxn );

        public abstract string[] GetPerceiveStructureWarningStrings();

        public abstract bool MoleculeIsMeso( 
                    Molecule mol );

        public abstract void SetIsotopeDataFilePath( string isotopeFilePath );

        /// <summary>
        /// Bad isotopes, bad valence, non-organic atoms and bad stereo atoms are each reported as
        /// an int array rather than a bool.
        /// </summary>
        public abstract int[] CheckForBadIsotopes( 
                    Molecule mol );

        public abstract int[] CheckForBadValence( 
                    Molecule mol );

        public abstract int[] CheckForNonOrganicAtoms( 
                    Molecule mol );

        public abstract int[] CheckForBadStereoAtoms( 
                    Molecule mol );

        /// <summary>
        /// The bump distance is a double set on the instance, apart from GetBumpAtoms, which takes
        /// only a molecule.
        /// </summary>
        public abstract void SetBumpDistance( double bumpDistance );
        
        public abstract int[] GetBumpAtoms( 
                    Molecule mol );

        public abstract int[] GetCrossingBonds( 
                    Molecule mol );

        #endregion
    }
}
