/*
 * Abstract contract for a repeat unit within a molecule. It holds internal atoms, internal bonds
 * and link bonds as integer indices, a minimum and maximum repeat count, an optional multiplier
 * string, a repetition type, brackets with coordinates and a type, and an ID with a parent ID.
 * PPRepeatUnit implements it by forwarding to native code, where both enums cross as their int
 * values.
 */
namespace CytaTor
{
    public abstract class RepeatUnit : System.IDisposable
    {
        /// <summary>
        /// Values are explicit because PPRepeatUnit casts native ints straight to this enum.
        /// Renumbering a member would change which native value it matches.
        /// </summary>
        public enum BracketType
        {
            None = 0,
            Auto = 1,
            Square = 2,
            Round = 3
        };

        /// <summary>
        /// HeadToTailNoLabel sits at -1 so that HeadToTail keeps 0. The remaining members run from
        /// 0 to 5 in the order the native ints are read.
        /// </summary>
        public enum RepetitionType
        {
            HeadToTailNoLabel = -1,
            HeadToTail = 0,
            HeadToHead = 1,
            TailToTail = 2,
            TailToHead = 3,
            Random = 4,
            Unknown = 5
        };


        /// <summary>
        /// Implementations release the underlying object here. PPRepeatUnit also clears its parent
        /// reference, so GetMolecule returns null afterwards.
        /// </summary>
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetNumInternalBonds();
        public abstract int GetNumInternalAtoms();
        public abstract int GetNumLinkBonds();
        public abstract int[] GetInternalAtoms();
        public abstract int[] GetInternalBonds();
        public abstract int[] GetLinkBonds();
        public abstract int GetInternalAtom(int index);
        public abstract int GetInternalBond(int index);
        public abstract int GetLinkBond(int index);
        public abstract bool HasMultiplier();
        public abstract int GetMinRepeat();
        public abstract int GetMaxRepeat();
        public abstract RepetitionType GetRepetitionType();
        public abstract int GetNumBrackets();
        public abstract double GetBracketX1(int index);
        public abstract double GetBracketX2(int index);
        public abstract double GetBracketY1(int index);
        public abstract double GetBracketY2(int index);
        public abstract BracketType GetBracketType();
        public abstract int GetID();
        public abstract int GetParentID();
        public abstract string GetMultiplier();
        public abstract void SetID(int id);
        public abstract void SetParentID(int id);
        /// <summary>
        /// Bulk form of AddInternalAtom. PPRepeatUnit passes the whole array to native code in a
        /// single call.
        /// </summary>
        public abstract void AddInternalAtoms(int[] atomIndices);
        public abstract void AddInternalAtom(int atom);
        public abstract void AddLinkBonds(int[] linkBondIndices);
        public abstract void AddLinkBond(int bond);
        public abstract void SetMinRepeat(int min);
        public abstract void SetMaxRepeat(int max);
        public abstract void SetMultiplier(string multiplierStr);
        public abstract void SetRepetitionType(RepetitionType type);
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        public abstract void AddAutoBrackets(double paddingFactor);
        public abstract void ClearInternalAtoms();
        public abstract void ClearLinkBonds();
    }
}
