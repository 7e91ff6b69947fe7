/*
 * Declares the disposable, getter-only contract for an SCSR template: its molecule, index, local
 * flag, template class, name and alternate name.
 */
using System;

namespace CytaTor
{
    public abstract class SCSRTemplate : IDisposable
    {
        public abstract void Dispose();
        public abstract Molecule GetMolecule();
        public abstract int GetIndex();
        public abstract bool GetIsLocal();
        public abstract String GetTemplateClass();
        public abstract String GetName();
        public abstract String GetAltName();
    }
}
