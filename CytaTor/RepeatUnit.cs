// RepeatUnit.cs
// RepeatUnit classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base that declares repeat-unit data for subclasses to implement: internal atoms and
    /// bonds, link bonds, minimum and maximum repeat counts, a multiplier string, bracket geometry
    /// and a pair of IDs.
    /// </summary>
    public abstract class RepeatUnit : IDisposable
    {
        #region Enumerations

        /// <summary>
        /// Every value is set explicitly, starting at -1. Any code that stores or compares these as
        /// integers depends on those exact numbers, so changing or reordering them alters what is
        /// read back.
        /// </summary>
        public enum RepetitionType
        {
            HeadToTailNoLabel = -1, HeadToTail = 0,
            HeadToHead = 1, TailToTail = 2, TailToHead = 3,
            Random = 4, Unknown = 5
        }

        /// <summary>
        /// The numbers are explicit here as well. None is 0, which is the value a field of this
        /// type holds before anything is assigned.
        /// </summary>
        public enum BracketType
        {
            None = 0, Auto = 1, Square = 2, Round = 3
        }

        #endregion

        #region Constructor Methods

        protected RepeatUnit()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose Method
        public abstract void Dispose();

        public abstract Molecule GetMolecule();

        public abstract int GetNumInternalBonds();

        public abstract int GetNumInternalAtoms();

        public abstract int GetNumLinkBonds();

        /// <summary>
        /// Atoms and bonds are handled as int values, read either as a whole array or one at a time
        /// through the index-taking getters below.
        /// </summary>
        public abstract int[] GetInternalAtoms();

        public abstract int[] GetInternalBonds();

        public abstract int[] GetLinkBonds();

        public abstract int GetInternalAtom( int index );

        public abstract int GetInternalBond( int index );

        public abstract int GetLinkBond( int index );

        public abstract bool HasMultiplier();

        public abstract int GetMinRepeat();

        public abstract int GetMaxRepeat();

        public abstract RepetitionType GetRepetitionType();

        public abstract int GetNumBrackets();

        /// <summary>
        /// Each bracket's four coordinates come from four separate getters that take the same
        /// bracket index. AddBracket and SetBracketCoordinates take them in the order x1, y1, x2,
        /// y2, not in the X1, X2, Y1, Y2 order of these getters.
        /// </summary>
        public abstract double GetBracketX1( int index );

        public abstract double GetBracketX2( int index );

        public abstract double GetBracketY1( int index );

        public abstract double GetBracketY2( int index );

        /// <summary>
        /// Unlike the coordinate getters, this takes no index, so one BracketType applies to the
        /// unit as a whole rather than to each bracket.
        /// </summary>
        public abstract BracketType GetBracketType();

        public abstract int GetID();

        public abstract int GetParentID();

        /// <summary>
        /// The multiplier is a string kept apart from the int minimum and maximum repeat values and
        /// from the bool returned by HasMultiplier.
        /// </summary>
        public abstract string GetMultiplier();

        public abstract void SetID( int id);

        public abstract void SetParentID( int id );

        public abstract void AddInternalAtoms( int[] atomIndices );

        public abstract void AddInternalAtom( int atom );

        public abstract void AddLinkBonds( int[] linkBondIndices );

        public abstract void AddLinkBond( int bond );

        public abstract void SetMinRepeat( int min );

        public abstract void SetMaxRepeat( int max );

        public abstract void SetMultiplier( string multiplierStr );

        public abstract void SetRepetitionType( RepetitionType type );

        public abstract void AddBracket( double x1, double y1, 
                                        double x2, double y2 );
        
        public abstract void AddAutoBrackets( double paddingFactor );

        public abstract void SetBracketCoordinates( int index, double x1, 
                                    double y1, double x2, double y2 );

        public abstract void ClearInternalAtoms();

        public abstract void ClearLinkBonds();

        #endregion
    }
}
