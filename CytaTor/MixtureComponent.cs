/*
 * Declares an abstract, disposable component that links mixtures. GetParentMixture points up to a
 * Mixture, and GetChildMixture points down by index, so mixtures can nest through the two types.
 * It also carries atom and bond index lists, a double proportion, an ID and a parent ID.
 */
using System;

namespace CytaTor
{

	public abstract class MixtureComponent : IDisposable {
		public abstract void Dispose();
		public abstract Molecule GetMolecule();
		public abstract int GetID();
		public abstract int GetParentID();
		public abstract int GetNumAtoms();
		public abstract int GetAtom(int index);
		public abstract int[] GetAtoms();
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

		/// <summary>
		/// Atoms are added one at a time or as an int array. They are read back as a count, by
		/// index or as an array, as in Mixture.
		/// </summary>
		public abstract void AddAtoms(int[] atomIndices);
		public abstract void AddAtom(int atom);

		public abstract void AddBracket(double x1, double y1, double x2, double y2);
		public abstract void AddAutoBrackets(double paddingFactor);
		public abstract void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2);
	}

}
