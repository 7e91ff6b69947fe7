/*
 * Abstract, disposable contract for a bond record on a Molecule, defined by two atom indices, a
 * Bond.BondType and a list of basis atom indices, each of which can be read and set.
 */
using System;

namespace CytaTor
{
    public abstract class MarkushBond: IDisposable
    {
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetAtom1();
        public abstract int GetAtom2();
        public abstract Bond.BondType GetBondType();
        public abstract int GetNumBasisAtoms();
        public abstract int[] GetBasisAtoms();
        public abstract int GetBasisAtom(int index);
        public abstract void SetAtom1(int atom1Index);
        public abstract void SetAtom2(int atom2Index);
        public abstract void SetBondType(Bond.BondType bondType);
        /// <summary>
        /// Basis atoms are replaced as a whole array, whereas Atom1 and Atom2 are set singly; reads
        /// return either the full array or one entry by position, counted by GetNumBasisAtoms.
        /// </summary>
        public abstract void SetBasisAtoms(int[] atomIndices);
    
    } // end class MarkushBond
}
