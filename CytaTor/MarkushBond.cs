/*
 * Declares an abstract, disposable bond on a Molecule with two endpoint atom indices, a
 * Bond.BondType, and basis atom indices that can be read whole, by count or by index.
 */
using System;

namespace CytaTor {

	public abstract class MarkushBond : IDisposable {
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

		public abstract void SetBasisAtoms(int[] atomIndices);
	}

}
