/*
 * Declares an abstract, disposable mixture on a Molecule with an ID, a parent ID, atom and bond
 * index lists, a type, and MixtureComponent children. AddComponent returns the new component.
 */
using System;

namespace CytaTor
{

	public abstract class Mixture : IDisposable {
		/// <summary>
		/// UNK is pinned to 0, so MIX, FOR and NONE take 1, 2 and 3.
		/// </summary>
		public enum MixtureType {
			UNK = 0,
			MIX,
			FOR,
			NONE
		}

		public abstract void Dispose();
		public abstract Molecule GetMolecule();
		public abstract int GetID();
		public abstract int GetParentID();
		public abstract int GetNumAtoms();
		public abstract int GetAtom(int index);
		public abstract int[] GetAtoms();
		public abstract Mixture.MixtureType GetMixtureType();
		public abstract int GetNumComponents();
		public abstract MixtureComponent GetComponent(int index);
		public abstract int GetNumBonds();
		public abstract int GetBond(int index);
		public abstract int[] GetBonds();

		public abstract void SetMixtureType(Mixture.MixtureType type);
		public abstract void SetID(int id);
		public abstract void SetParentID(int id);

		public abstract MixtureComponent AddComponent();

		public abstract void AddBracket(double x1, double y1, double x2, double y2);
		public abstract void AddAutoBrackets(double paddingFactor);
		public abstract void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2);
	}

}
