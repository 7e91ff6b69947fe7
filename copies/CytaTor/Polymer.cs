/*
 * Declares an abstract, disposable polymer record tied to a Molecule, carrying an ID, a parent ID,
 * a type and a repeat pattern. Member atoms and link bonds are held as int indices that can be
 * added singly or as arrays, read back whole or by position, and cleared. Brackets are stored as
 * coordinate pairs, either added explicitly or generated from a padding factor.
 */
using System;

namespace CytaTor
{
    public abstract class Polymer : System.IDisposable
    {

        /// <summary>
        /// Only UNK is numbered explicitly and the rest count up from it, so inserting a member
        /// shifts the values of every member after it.
        /// </summary>
        public enum PolymerType {
            UNK = 0,
            COP,
            ALT,
            BLK,
            BLO,
            RAN,
            XL,
            CRO,
            MOD,
            GRF,
            GRA,
            ANY
        };

        public enum PolymerRepeatPattern {
            UNK = 0, 
            HT,
            HH,
            EU 
        };

        public abstract void Dispose();

        public abstract Molecule GetMolecule();

        public abstract int GetID();

        public abstract int GetParentID();

        public abstract PolymerType GetPolymerType();

        public abstract PolymerRepeatPattern GetRepeatPattern();

        public abstract int GetNumLinkBonds();

        public abstract int[] GetLinkBonds();
        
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
        /// Arguments run x1, y1, then x2, y2; each is read back by its own getter using the
        /// bracket's index.
        /// </summary>
        public abstract void AddBracket(double x1, double y1,double x2, double y2);

        public abstract void AddAutoBrackets(double paddingFactor);

        public abstract void ClearInternalAtoms();
        
        public abstract void ClearLinkBonds();
    }

    
}
