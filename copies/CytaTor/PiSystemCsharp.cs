/*
 * Declares abstract, disposable views of a pi system and of a pi bond, each reporting the Molecule
 * it belongs to. A pi system's atoms and bonds are read either as whole int arrays or one at a
 * time by index, and its centroid comes back as three separate coordinates.
 */
using System;

namespace CytaTor
{
    public abstract class PiSystem : System.IDisposable
    {
        public abstract void Dispose();

        public abstract Molecule GetMolecule();

        public abstract int GetNumBonds();

        public abstract int GetNumAtoms();

        public abstract int[] GetAtoms();

        public abstract int[] GetBonds();

        public abstract int GetAtom(int index);

        public abstract int GetBond(int index);

        public abstract int GetHapticity();

        public abstract int GetNumPiElectrons();

        public abstract int GetCharge();

        public abstract int GetRadical();

        public abstract double GetCentroidX();

        public abstract double GetCentroidY();

        public abstract double GetCentroidZ();
    }

    public abstract class PiBond : System.IDisposable
    {
        public abstract void Dispose();

        public abstract Molecule GetMolecule();

        public abstract int GetPiSystemIndex();

        public abstract int GetAtomIndex();
    }
}
