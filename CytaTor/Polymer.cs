using System;

namespace CytaTor
{
    /// <summary>
    /// A polymer groups internal atoms and link bonds, by index, within its molecule, with a type,
    /// a repeat pattern, brackets and a parent id for nesting.
    /// </summary>
    public abstract class Polymer : IDisposable
    {        
        /// <summary>
        /// UNK comes first, so it has the value 0 and is the default. Keep new members at the end
        /// to preserve the existing values.
        /// </summary>
        public enum PolymerRepeatPattern {
            UNK, /// The repeat pattern has not been defined.
            HT,  /// Head-to-tail
            HH,  /// Head-to-head
            EU   /// Either unspecified
        }

        /// <summary>
        /// BLK and BLO, and GRF and GRA, are separate values with the same meaning. Keep both,
        /// since stored data may use either.
        /// </summary>
        public enum PolymerType {
            UNK, /// The type has not been defined.
            COP, /// Co-polymer
            ALT, /// Alternating co-polymer
            BLK, /// Block co-polymer
            BLO, /// Block co-polymer
            RAN, /// Random co-polymer
            XL,  /// Crosslinked polymer
            CRO, /// Crosslink bonds are not part of backbone
            MOD, /// Modified
            GRF, /// Grafted link bonds are not part of backbone
            GRA, /// Grafted link bonds are not part of backbone
            ANY  /// Any polymer unit possible
        }

        public abstract void Dispose();
        
        public abstract Molecule GetMolecule();
        public abstract int GetID();
        /// <summary>
        /// Parent id 0 follows the convention used by Monomer and MulGroup for no known parent.
        /// </summary>
        public abstract int GetParentID();
        public abstract PolymerType GetPolymerType();
        public abstract PolymerRepeatPattern GetRepeatPattern();
        public abstract int GetNumLinkBonds();
        public abstract int[] GetLinkBonds();
        /// <summary>
        /// The indexed getters expect 0 &lt;= index &lt; the matching GetNum count.
        /// </summary>
        public abstract int GetLinkBond(int index);
        public abstract int GetNumInternalAtoms();
        public abstract int[] GetInternalAtoms();
        public abstract int GetInternalAtom(int index);

        public abstract int GetNumBrackets();
        public abstract double GetBracketX1(int index);
        public abstract double GetBracketX2(int index);
        public abstract double GetBracketY1(int index);
        public abstract double GetBracketY2(int index);
        
        public abstract void SetID(int id);
        public abstract void SetParentID(int id);
        public abstract void SetPolymerType(PolymerType type);
        public abstract void SetRepeatPattern(PolymerRepeatPattern pattern);
        public abstract void AddInternalAtoms(int[] atomIndices);
        public abstract void AddInternalAtom(int atom);
        public abstract void AddLinkBonds(int[] bondIndices);
        public abstract void AddLinkBond(int bond);

        /// <summary>
        /// Adds a new bracket. To change an existing bracket by index, use SetBracketCoordinates.
        /// </summary>
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        /// <summary>
        /// Calculates the bracket surrounding the polymer based on the
        /// location of the atoms in this monomer. The padding factor is used
        /// to alter the space around the monomer. A value of 0.0 will result
        /// in a bracket that just barely touches the closest atoms to the
        /// brackets. A smaller number such as 0.15 will give a bracket that
        /// gives a little breathing room. A larger number will be apropriate
        /// for large groups of elipsed atoms.
        /// </summary>
        /// <param name='paddingFactor'>
        /// A factor to add whitespace around the monomer.
        /// </param>
        public abstract void AddAutoBrackets(double paddingFactor);

        /// <summary>
        /// Clearing atoms or link bonds leaves the brackets in place, so refit them with
        /// AddAutoBrackets.
        /// </summary>
        public abstract void ClearInternalAtoms();
        public abstract void ClearLinkBonds();
        public abstract void SetBracketCoordinates(int index,
			double x1, double y1, double x2, double y2);
    }
}
