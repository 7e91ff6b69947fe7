// SCSRSeqAtom.cs
// SCSRSeqAtom classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base for a sequence atom that holds a label, a sequence ID, a template class and a
    /// list of attachments. Each attachment pairs an atom index with a label string, and subclasses
    /// implement all members.
    /// </summary>
    public abstract class SCSRSeqAtom : IDisposable
    {
        #region Constructor Methods

        protected SCSRSeqAtom()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose
        public abstract void Dispose();

        // Accessors
        public abstract int GetSeqID();

        public abstract int GetNumAttachments();

        public abstract int GetAttachmentAtom( int index );

        public abstract string GetAtomLabel();

        public abstract string GetTemplateClass();

        public abstract string GetAttachmentLabel( int index );

        // Modifiers
        public abstract void SetAtomLabel( string labelStr );

        public abstract void SetSeqID( int id );

        public abstract void SetTemplateClass( string templateClassStr );

        /// <summary>
        /// Adds one attachment as an atom index plus a label. The attIndex later passed to
        /// SetAttachmentAtom, SetAttachmentLabel and DeleteAttachment picks one of these
        /// attachments, while atomIndex is the atom stored inside it.
        /// </summary>
        public abstract void AddAttachment( int atomIndex, string attLabelStr );

        public abstract void SetAttachmentAtom( int attIndex, int atomIndex );

        public abstract void SetAttachmentLabel( int attIndex, 
                                                string attLabelStr );

        public abstract void DeleteAttachments();

        public abstract void DeleteAttachment( int attIndex );

        #endregion
    }
}
