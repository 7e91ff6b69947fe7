/*
 * Abstract, disposable contract for a group tied to a Molecule and identified by an integer ID and
 * a parent ID. It holds internal atoms, internal bonds and link bonds as integer index lists, plus
 * bracket coordinates that are given directly or through AddAutoBrackets.
 */
using System;

namespace CytaTor
{
    public abstract class GenGroup: IDisposable
    {
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetID();
        public abstract int GetParentID();
        public abstract int GetNumInternalBonds();
        public abstract int GetNumInternalAtoms();
        public abstract int GetNumLinkBonds();
        public abstract int[] GetInternalAtoms();
        public abstract int[] GetInternalBonds();
        public abstract int[] GetLinkBonds();
        /// <summary>
        /// The index argument is a position in the group's own list, bounded by the matching GetNum
        /// count; the int returned has the same meaning as the value passed to AddInternalAtom.
        /// </summary>
        public abstract int GetInternalAtom(int index);
        public abstract int GetInternalBond(int index);
        public abstract int GetLinkBond(int index);
        public abstract int GetNumBrackets();
        /// <summary>
        /// Bracket coordinates are read one at a time by bracket index, in the order X1, X2, Y1,
        /// Y2, whereas AddBracket takes all four at once as x1, y1, x2, y2.
        /// </summary>
        public abstract double GetBracketX1(int index);
        public abstract double GetBracketX2(int index);
        public abstract double GetBracketY1(int index);
        public abstract double GetBracketY2(int index);
        public abstract void SetID(int id);
        public abstract void SetParentID(int id);
        /// <summary>
        /// Internal atoms and link bonds have add and clear members, while internal bonds are only
        /// readable through this contract.
        /// </summary>
        public abstract void AddInternalAtoms(int[] atomIndices);
        public abstract void AddInternalAtom(int atom);
        public abstract void AddLinkBonds(int[] linkBondIndices);
        public abstract void AddLinkBond(int bond);
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        public abstract void AddAutoBrackets(double paddingFactor);
        public abstract void ClearInternalAtoms();
        public abstract void ClearLinkBonds();
    
    } // end class GenGroup
}
