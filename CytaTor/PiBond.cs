using System;

namespace CytaTor
{
    /// <summary>
    /// A pi-bond joins an atom to a pi-system. Both are identified by index, not by object.
    /// </summary>
    public abstract class PiBond : IDisposable
    {
        public abstract void Dispose();
        
        /// <summary>
        /// Retrieve the molecule that contains this pi-bond.
        /// </summary>
        /// <returns>
        /// The molecule that contains this pi-bond.
        /// </returns>
        public abstract Molecule GetMolecule();
        /// <summary>
        /// Retrieve the pi-system that contains this pi-bond.
        /// </summary>
        /// <returns>
        /// The pi-system that contains this pi-bond.
        /// </returns>
        public abstract int GetPiSystemIndex();
        /// <summary>
        /// Retrieve the atom to which the pi-bond is connected.
        /// </summary>
        /// <returns>
        /// The atom to which this pi-bond is connected.
        /// </returns>
        public abstract int GetAtomIndex();
    }
}
