/*
 * Abstract, disposable contract for a group on a Molecule with an ID and a parent ID. It has three
 * editable index lists (internal atoms, unique atoms and link bonds) and internal bonds that can
 * only be read. It also holds a repeat value as an int count or as a string, plus bracket
 * coordinates.
 */
using System;

namespace CytaTor
{
    public abstract class MulGroup: IDisposable
    {
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetID();
        public abstract int GetParentID();
        public abstract int GetNumInternalBonds();
        public abstract int GetNumInternalAtoms();
        /// <summary>
        /// Unique atoms form a list separate from internal atoms, with their own count, getters,
        /// adders and clear member.
        /// </summary>
        public abstract int GetNumUniqueAtoms();
        public abstract int GetNumLinkBonds();
        public abstract int[] GetInternalAtoms();
        public abstract int[] GetUniqueAtoms();
        public abstract int[] GetInternalBonds();
        public abstract int[] GetLinkBonds();
        public abstract int GetInternalAtom(int index);
        public abstract int GetUniqueAtom(int index);
        public abstract int GetInternalBond(int index);
        public abstract int GetLinkBond(int index);
        /// <summary>
        /// There are two repeat forms, an int from GetRepeatCount and a string from
        /// GetVariableRepeat, and HasVariableRepeat is the bool check paired with the string form.
        /// </summary>
        public abstract int GetRepeatCount();
        public abstract bool HasVariableRepeat();
        public abstract string GetVariableRepeat();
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
        public abstract void AddInternalAtoms(int[] atomIndices);
        public abstract void AddInternalAtom(int atom);
        public abstract void AddUniqueAtoms(int[] atomIndices);
        public abstract void AddUniqueAtom(int atom);
        public abstract void AddLinkBonds(int[] linkBondIndices);
        public abstract void AddLinkBond(int bond);
        /// <summary>
        /// Each repeat form has its own setter: an int through SetRepeatCount and a string through
        /// SetVariableRepeat.
        /// </summary>
        public abstract void SetRepeatCount(int count);
        public abstract void SetVariableRepeat(string varRepeatStr);
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        public abstract void AddAutoBrackets(double paddingFactor);
        /// <summary>
        /// Each of the three editable lists has its own clear member, so emptying one leaves the
        /// others untouched.
        /// </summary>
        public abstract void ClearInternalAtoms();
        public abstract void ClearUniqueAtoms();
        public abstract void ClearLinkBonds();
    
    } // end class MulGroup
}
