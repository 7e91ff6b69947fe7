// SuperAtom.cs
// SuperAtom class

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base that declares, for subclasses to implement, a group of atoms and link bonds
    /// held as int values. It also has attachment points, bond vectors, ID, parent ID and sequence
    /// ID, a label, a class name and an expanded flag.
    /// </summary>
    public abstract class SuperAtom : IDisposable
    {
        #region Constructor Methods

        protected SuperAtom()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose Method
        public abstract void Dispose();

        public abstract int GetID();

        public abstract int GetParentID();

        public abstract int GetSeqID();

        public abstract string GetLabel();

        public abstract string GetClassName();

        public abstract bool GetIsExpanded();

        public abstract Molecule GetMolecule();

        public abstract int GetNumAtoms();

        /// <summary>
        /// Atoms and link bonds are each read either as a whole array or one entry by index, and
        /// written either as an array or one at a time.
        /// </summary>
        public abstract int[] GetAtoms();

        public abstract int GetAtom(int index);

        public abstract int GetNumLinkBonds();

        public abstract int[] GetLinkBonds();

        public abstract int GetLinkBond(int index);

        /// <summary>
        /// Attachment points are read by index through three getters (apo atom, leaving atom and
        /// label), which match the three arguments of AddAttachmentPoint.
        /// </summary>
        public abstract int GetNumAttachmentPoints();

        public abstract int GetAttachmentPointApoAtom(int attachmentPointIndex);

        public abstract int GetAttachmentPointLeavingAtom(int attachmentPointIndex);

        public abstract string GetAttachmentPointLabel(int attachmentPointIndex);

        public abstract void SetID( int id );

        public abstract void SetParentID( int id );

        public abstract void SetSeqID(int seqid);

        public abstract void SetClassName( string className );

        public abstract void SetIsExpanded( bool flag );

        public abstract void SetLabel( string label );

        public abstract void AddAtoms(int[] atomIndices);

        public abstract void AddAtom(int atom);

        public abstract void AddLinkBonds(int[] linkBondIndices);

        public abstract void AddLinkBond(int bond);

        public abstract void AddAttachmentPoint(int apoAtom, int leavingAtom,string label);

        /// <summary>
        /// Bond vectors are touched only by AddBondVector and ClearBondVectors among the declared
        /// members.
        /// </summary>
        public abstract void AddBondVector(int bond);

        public abstract void ClearAtoms();

        public abstract void ClearLinkBonds();

        public abstract void ClearAttachmentPoints();

        public abstract void ClearBondVectors();

        #endregion
    }
}
