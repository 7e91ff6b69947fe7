/*
 * Declares the abstract contract for a super atom tied to a molecule, which is reached through
 * GetMolecule. Each super atom has identity values (ID, parent ID, sequence ID), a label, a class
 * name and an expanded flag, plus integer index lists of member atoms, link bonds and attachment
 * points. Implementations must also provide Dispose, since the type is IDisposable.
 */
using System;

namespace CytaTor
{
	public abstract class SuperAtom : IDisposable
	{
		public abstract void Dispose();
		public abstract int GetID();
		public abstract int GetParentID();
		public abstract int GetSeqID();
		public abstract String GetLabel();
		public abstract String GetClassName();
		public abstract bool GetIsExpanded();
		public abstract Molecule GetMolecule();

		// Atoms
		public abstract int GetNumAtoms();
		public abstract int[] GetAtoms();
		public abstract int GetAtom(int index);

		// Link bonds
		public abstract int GetNumLinkBonds();
		public abstract int[] GetLinkBonds();
		public abstract int GetLinkBond(int index);

		// Attachment points
		public abstract int GetNumAttachmentPoints();
		/// <summary>
		/// Each attachment point pairs an apo atom with a leaving atom and a label, all read back
		/// by the same attachmentPointIndex.
		/// </summary>
		public abstract int GetAttachmentPointApoAtom(int attachmentPointIndex);
		public abstract int GetAttachmentPointLeavingAtom(int attachmentPointIndex);
		public abstract String GetAttachmentPointLabel(int attachmentPointIndex);

		public abstract void SetID(int id);
		public abstract void SetParentID(int id);
		public abstract void SetSeqID(int seqid);
		public abstract void SetClassName(String className);
		public abstract void SetIsExpanded(bool flag);
		public abstract void SetLabel(String label);

		/// <summary>
		/// Atoms and link bonds are added by integer index, either singly or as an array.
		/// </summary>
		public abstract void AddAtoms(int[] atomIndices);
		public abstract void AddAtom(int atom);

		public abstract void AddLinkBonds(int[] linkBondIndices);
		public abstract void AddLinkBond(int bond);

		public abstract void AddAttachmentPoint(int apoAtom, int leavingAtom, String label);

		/// <summary>
		/// Bond vectors can only be added or cleared, because the contract offers no getter for
		/// them.
		/// </summary>
		public abstract void AddBondVector(int bond);

		public abstract void ClearAtoms();

		public abstract void ClearLinkBonds();

		public abstract void ClearAttachmentPoints();

		public abstract void ClearBondVectors();
	}
};
