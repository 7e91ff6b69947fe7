using System;

namespace CytaTor
{
    /// <summary>
    /// A delocalized pi-system in a molecule. Its atoms and bonds are integer indices, and it holds
    /// the electron count, charge, radical count and centroid.
    /// </summary>
    public abstract class PiSystem : IDisposable
    {
        public abstract void Dispose();
        /// <summary>
        /// Retrieve the molecule that contains this PiSystem.
        /// </summary>
        /// <returns>
        /// The molecule that contains this PiSystem.
        /// </returns>
        public abstract Molecule GetMolecule();
        /// <summary>
        /// Retrieve the number of pi-bonds that make up this PiSystem.
        /// </summary>
        /// <returns>
        /// The number of pi-bonds that make up this PiSystem.
        /// </returns>
        public abstract int GetNumBonds();
        /// <summary>
        /// Retrieve the number of atoms that make up this PiSystem.
        /// </summary>
        /// <returns>
        /// The number of atoms that make up this PiSystem.
        /// </returns>
        public abstract int GetNumAtoms();
        /// <summary>
        /// Retrieve the atoms that make up this PiSystem.
        /// </summary>
        /// <returns>
        /// The atoms that make up this PiSystem.
        /// </returns>
        public abstract int[] GetAtoms();
        /// <summary>
        /// Retrieve the bonds that make up this PiSystem.
        /// </summary>
        /// <returns>
        /// The bonds that make up this PiSystem.
        /// </returns>
        public abstract int[] GetBonds();
        /// <summary>
        /// Retrieve an atom that makes up this PiSystem.
        /// </summary>
        /// <param name='index'>
        /// The index of the atom to retrieve.
        /// </param>
        /// <returns>
        /// An atom that makes up this PiSystem.
        /// </returns>
        public abstract int GetAtom(int index);
        /// <summary>
        /// Retrieve an bond that makes up this PiSystem.
        /// </summary>
        /// <param name='index'>
        /// The index of the bond to retrieve.
        /// </param>
        /// <returns>
        /// An bond that makes up this PiSystem.
        /// </returns>
        public abstract int GetBond(int index);
        /// <summary>
        /// Retrieve the value of the haptic ring.
        /// </summary>
        /// <returns>
        /// The value of the haptic ring.
        /// </returns>
        public abstract int GetHapticity();
        /// <summary>
        /// Retrieve the number of pi electrons.
        /// </summary>
        /// <returns>
        /// The number of pi electrons this PiSystem has.
        /// </returns>
        public abstract int GetNumPiElectrons();
        /// <summary>
        /// Retrieve the charge on this PiSystem.
        /// </summary>
        /// <returns>
        /// The charge on this PiSystem.
        /// </returns>
        public abstract int GetCharge();
        /// <summary>
        /// Retrieve the number of radical electrons.
        /// </summary>
        /// <returns>
        /// The number of radical electrons this PiSystem has.
        /// </returns>
        public abstract int GetRadical();
        /// <summary>
        /// Retrieve the X coordinate of the center of this PiSystem.
        /// </summary>
        /// <returns>
        /// The X coordinate of the center of this PiSystem.
        /// </returns>
        public abstract double GetCentroidX();
        /// <summary>
        /// Retrieve the Y coordinate of the center of this PiSystem.
        /// </summary>
        /// <returns>
        /// The Y coordinate of the center of this PiSystem.
        /// </returns>
        public abstract double GetCentroidY();
        /// <summary>
        /// Retrieve the Z coordinate of the center of this PiSystem.
        /// </summary>
        /// <returns>
        /// The Z coordinate of the center of this PiSystem.
        /// </returns>
        public abstract double GetCentroidZ();
    }
}
