/*
 * Abstract, disposable contract for a monomer record on a Molecule, with an ID, a parent ID and a
 * MonomerType. It keeps atom and bond index lists that can be added to in bulk or singly and then
 * cleared, plus bracket coordinates that are given directly or through AddAutoBrackets.
 */
using System;

namespace CytaTor
{
    public abstract class Monomer: IDisposable
    {
        public enum MonomerType
        {
            /// <summary>
            /// The values are fixed as UNK 0, MON 1 and MER 2, so casting to and from int uses
            /// these numbers.
            /// </summary>
            UNK = 0,
            MON = 1,
            MER = 2
        };
    
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetID();
        public abstract int GetParentID();
        public abstract MonomerType GetMonomerType();
        public abstract int GetNumBonds();
        public abstract int GetNumAtoms();
        public abstract int[] GetAtoms();
        public abstract int[] GetBonds();
        /// <summary>
        /// The index is a position in the monomer's own list, bounded by GetNumAtoms or
        /// GetNumBonds; the value returned has the same meaning as the value passed to AddAtom or
        /// AddBond.
        /// </summary>
        public abstract int GetAtom(int index);
        public abstract int GetBond(int index);
        public abstract int GetNumBrackets();
        /// <summary>
        /// Bracket coordinates are read per bracket index, one component at a time, whereas
        /// AddBracket takes x1, y1, x2, y2 together.
        /// </summary>
        public abstract double GetBracketX1(int index);
        public abstract double GetBracketX2(int index);
        public abstract double GetBracketY1(int index);
        public abstract double GetBracketY2(int index);
        public abstract void SetID(int id);
        public abstract void SetParentID(int id);
        public abstract void SetMonomerType(MonomerType type);
        public abstract void AddAtoms(int[] atomIndices);
        public abstract void AddAtom(int atom);
        public abstract void AddBonds(int[] bondIndices);
        public abstract void AddBond(int bond);
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        public abstract void AddAutoBrackets( double paddingFactor);
        /// <summary>
        /// ClearAtoms and ClearBonds are separate, so one list can be emptied while the other is
        /// kept.
        /// </summary>
        public abstract void ClearAtoms();
        public abstract void ClearBonds();
    
    } // end class Monomer
}
