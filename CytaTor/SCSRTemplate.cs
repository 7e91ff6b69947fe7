// SCSRTemplate.cs
// SCSRTemplate classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base in which every declared member other than Dispose is a getter, so nothing
    /// declared here can change a template after a subclass creates it.
    /// </summary>
    public abstract class SCSRTemplate : IDisposable
    {
        #region Constructor Methods

        protected SCSRTemplate()
        {
        }

        #endregion

        #region Abstract Methods

        // Dispose
        public abstract void Dispose();

        // Accessors
        public abstract Molecule GetMolecule();

        public abstract int GetIndex();

        public abstract bool GetIsLocal();

        public abstract string GetTemplateClass();

        public abstract string GetName();

        public abstract string GetAltName();
             
        #endregion
    }
}
