/*
 * Abstract, disposable contract for one component of a Mixture. It holds an ID, a parent ID, a
 * double proportion, atom indices added in bulk or singly, bracket data and a list of nested child
 * Mixtures.
 */
using System;

namespace CytaTor
{
    public abstract class MixtureComponent: IDisposable
    {
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetID();
        public abstract int GetParentID();
        public abstract int GetNumAtoms();
        public abstract int GetAtom(int index);
        public abstract int[] GetAtoms();
        /// <summary>
        /// Together with GetChildMixture, this lets a caller walk the Mixture and MixtureComponent
        /// tree both upward and downward.
        /// </summary>
        public abstract Mixture GetParentMixture();
        public abstract double GetProportion();
        public abstract int GetNumChildMixtures();
        public abstract Mixture GetChildMixture(int index);
        public abstract int GetNumBonds();
        public abstract int GetBond(int index);
        public abstract int[] GetBonds();
        public abstract void SetProportion(double proportion);
        public abstract void SetID(int id);
        public abstract void SetParentID(int id);
        public abstract void AddAtoms(int[] atomIndices);
        public abstract void AddAtom(int atom);
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        /// <summary>
        /// AddAutoBrackets takes only a padding factor, whereas AddBracket needs all four
        /// coordinates.
        /// </summary>
        public abstract void AddAutoBrackets(double paddingFactor);
    
    } // end class MixtureComponent
}
