// SCSRUtils.cs
// SCSRUtils classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base for nucleotide and sequence operations on Molecule objects. Each method
    /// returns nothing, so any result has to show up through the objects passed in or through the
    /// instance's own state.
    /// </summary>
    public abstract class SCSRUtils : IDisposable
    {
        #region Constructor Methods

        protected SCSRUtils()
        {
        }

        #endregion

        #region Enumerations
        
        /// <summary>
        /// No values are given, so SUGAR is 0, BASE 1, P5 2 and P3 3 by declaration order;
        /// reordering the members changes those numbers.
        /// </summary>
        public enum NucleotideGranuleType
        {
            SUGAR, BASE, P5, P3
        }

        #endregion

        #region Abstract Methods

        // Dispose
        public abstract void Dispose();

        // Nucleotide Methods
        public abstract void ModifyMonolithicNucleotide( Molecule molecule,
                        int nucleotideAtomIndex, NucleotideGranuleType modificationType,
                        Molecule modificationMolecule );

        // Sequence Methods
        public abstract void SetGlobalSCSRTemplateSource( string globalTemplatePath );

        public abstract void ConvertGranularNucleotideToMonolithic( 
                                                        Molecule molecule );
    
        /// <summary>
        /// The phosphate methods take the phosphate kind as a NucleotideGranuleType, the same enum
        /// that also holds SUGAR and BASE. Which of its values each method accepts is up to the
        /// implementation.
        /// </summary>
        public abstract void RemoveMonolithicNucleotidePhosphate( Molecule molecule, 
                int nucleotideAtomIndex, NucleotideGranuleType phosphateType );

        public abstract void AddMonolithicNucleotidePhosphate( Molecule molecule, 
                int nucleotideAtomIndex, NucleotideGranuleType phosphateType, 
                Molecule phosphateMolecule );

        /// <summary>
        /// Layout takes numResPerLine as an int count, the chain and residue spacings as doubles,
        /// and separate flags for alternating chain and residue direction and for calculating 2D
        /// coordinates.
        /// </summary>
        public abstract void CleanSCSRSequence( Molecule molecule, 
                    int numResPerLine, double chainDistance, double resDistance, 
                    bool alternateChainDirection, bool alternateResDirection, 
                    bool calc2DCoords );

        #endregion
    }
}
