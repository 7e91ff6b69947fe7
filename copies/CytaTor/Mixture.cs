/*
 * Abstract, disposable contract for a mixture on a Molecule that carries an ID, a parent ID, a
 * MixtureType, atom and bond index lists, brackets and a list of MixtureComponent objects.
 * Components point back to it through GetParentMixture and can hold child Mixtures, so mixtures
 * and components nest into a tree.
 */
using System;

namespace CytaTor
{
    public abstract class Mixture: IDisposable
    {
        // Mixture Types for the mixture bracket
        public enum MixtureType
        {
            /// <summary>
            /// The values are fixed as UNK 0, MIX 1, FOR 2 and NONE 3, so casting to int gives
            /// these numbers.
            /// </summary>
            UNK = 0, // unknown (default)
            MIX = 1, // mixture
            FOR = 2, // formulation
            NONE = 3 // no type, and no mixture text displayed
        };
    
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetID();
        public abstract int GetParentID();
        public abstract int GetNumAtoms();
        public abstract int GetAtom(int index);
        public abstract int[] GetAtoms();
        public abstract MixtureType GetMixtureType();
        public abstract int GetNumComponents();
        public abstract MixtureComponent GetComponent(int index);
        public abstract int GetNumBonds();
        public abstract int GetBond(int index);
        public abstract int[] GetBonds();
        public abstract void SetMixtureType(MixtureType type);
        public abstract void SetID(int id);
        public abstract void SetParentID(int id);
        /// <summary>
        /// AddComponent returns the new component object, which the caller fills through its own
        /// members such as SetProportion and AddAtoms.
        /// </summary>
        public abstract MixtureComponent AddComponent();
        public abstract void AddBracket(double x1, double y1, double x2, double y2);
        public abstract void AddAutoBrackets(double paddingFactor);
    
    } // end class Mixture
}
