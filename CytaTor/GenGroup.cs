/*
 * Declares an abstract, disposable group tied to a Molecule, holding an ID, a parent ID, int index
 * lists of internal atoms, internal bonds and link bonds, and brackets stored as two corner points
 * each. Each list can be read whole as an array, as a count, or one element at a time by index.
 */
using System;

namespace CytaTor
{

	public abstract class GenGroup : IDisposable {
		public abstract void Dispose();
		public abstract Molecule GetMolecule();
		public abstract int GetID();
		public abstract int GetParentID();
		public abstract int GetNumInternalBonds();
		public abstract int GetNumInternalAtoms();
		public abstract int GetNumLinkBonds();
		public abstract int[] GetInternalAtoms();
		public abstract int[] GetInternalBonds();
		public abstract int[] GetLinkBonds();
		public abstract int GetInternalAtom(int index);
		public abstract int GetInternalBond(int index);
		public abstract int GetLinkBond(int index);
		public abstract int GetNumBrackets();
		public abstract double GetBracketX1(int index);
		public abstract double GetBracketX2(int index);
		public abstract double GetBracketY1(int index);
		public abstract double GetBracketY2(int index);

		public abstract void SetID(int id);
		public abstract void SetParentID(int id);

		public abstract void AddInternalAtoms(int[] atomIndices);
		public abstract void AddInternalAtom(int atom);
		public abstract void AddLinkBonds(int[] linkBondIndices);
		public abstract void AddLinkBond(int bond);

		/// <summary>
		/// Brackets go in as x1, y1, x2, y2 here and in SetBracketCoordinates, but the four getters
		/// return each coordinate separately for one bracket index.
		/// </summary>
		public abstract void AddBracket(double x1, double y1, double x2, double y2);
		public abstract void AddAutoBrackets(double paddingFactor);

		public abstract void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2);

		public abstract void ClearInternalAtoms();
		public abstract void ClearLinkBonds();
	}

}
