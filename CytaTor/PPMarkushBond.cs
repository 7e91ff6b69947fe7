/*
 * Wraps a native bond record holding two atom indices, a bond type and a list of basis atoms,
 * reached through an integer handle. The constructor creates the handle and Dispose releases it at
 * most once. Getters and setters forward straight to ppchemapi.dll. The bond type crosses as an
 * int cast to and from Bond.BondType. Basis atoms go out as a pinned array and come back as a
 * pointer and count that NativeUtils turns into an array.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    class PPMarkushBond : MarkushBond
    {
        // C++ native functions

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMarkushBond_create();

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMarkushBond_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMarkushBond_getAtom1(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMarkushBond_getAtom2(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMarkushBond_getBondType(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMarkushBond_getNumBasisAtoms(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMarkushBond_getBasisAtoms_JNA(int handle, out IntPtr basisAtoms, out int numBasisAtoms);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMarkushBond_getBasisAtom(int handle, int index);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMarkushBond_setAtom1(int handle, int atomIndex);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMarkushBond_setAtom2(int handle, int atomIndex);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMarkushBond_setBondType(int handle, int bondType);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMarkushBond_setBasisAtoms(int handle, IntPtr atomIndices, [MarshalAs(UnmanagedType.I4)] int numAtomIndices);


        // Member variables
        PPMolecule m_parentMolecule = null;
        /// <summary>
        /// Positive while live; Dispose sets it to -1 so that later calls skip the destroy.
        /// </summary>
        private int m_handle;

        // Member functions

        public PPMarkushBond(PPMolecule parent)
        {
            m_handle = PPMarkushBond_create();
            m_parentMolecule = parent;
        }

        /// <summary>
        /// The finalizer reuses Dispose, and the handle guard stops a second destroy.
        /// </summary>
        ~PPMarkushBond()
        {
            Dispose();
        }

        public int GetHandle()
        {
            return m_handle;
        }

        override public void Dispose()
        {
            if (m_handle > 0)
                PPMarkushBond_destroy(m_handle);
            m_handle = -1;
            // Clearing the parent reference keeps a disposed bond from holding its molecule
            // reachable.
            m_parentMolecule = null;
        }

        override public Molecule GetMolecule()
        {
            return m_parentMolecule;
        }

        override public int GetAtom1()
        {
            return PPMarkushBond_getAtom1(m_handle);
        }

        override public int GetAtom2()
        {
            return PPMarkushBond_getAtom2(m_handle);
        }

        override public Bond.BondType GetBondType()
        {
            int type = PPMarkushBond_getBondType(m_handle);
            // The cast accepts any integer, so a native value outside the enum's named members
            // still converts without error.
            return (Bond.BondType)type;
        }

        override public int GetNumBasisAtoms()
        {
            return PPMarkushBond_getNumBasisAtoms(m_handle);
        }

        override public int[] GetBasisAtoms()
        {
            System.IntPtr resultPtr;
            int sizeOfResultArray;
            PPMarkushBond_getBasisAtoms_JNA(m_handle, out resultPtr, out sizeOfResultArray);
            // The native call fills the pointer and count first; the helper then builds the basis
            // atom array from them.
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(resultPtr, sizeOfResultArray);
        }

        override public int GetBasisAtom(int index)
        {
            return PPMarkushBond_getBasisAtom(m_handle, index);
        }

        override public void SetAtom1(int atom1Index)
        {
            PPMarkushBond_setAtom1(m_handle, atom1Index);
        }

        override public void SetAtom2(int atom2Index)
        {
            PPMarkushBond_setAtom2(m_handle, atom2Index);
        }

        override public void SetBondType(Bond.BondType bondType)
        {
            // The enum's numeric value is what native code receives.
            int bType = (int)bondType;
            PPMarkushBond_setBondType(m_handle, bType);
        }

        override public void SetBasisAtoms(int[] atomIndices)
        {
            // Pinning keeps the array at a fixed address while native code reads it.
            GCHandle atomIndicesHandle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr atomIndicesPtr = atomIndicesHandle.AddrOfPinnedObject();

            try
            {
                // The whole list goes in one set call with atomIndices.Length as the count, unlike
                // the group's add methods.
                PPMarkushBond_setBasisAtoms(m_handle, atomIndicesPtr, atomIndices.Length);
            }
            catch (Exception ex)
            {
                // Only the message survives in the new SEHException; the original exception is not
                // attached.
                throw new SEHException("Failed to set basis atoms: " + ex.Message);
            }
            finally
            {
                // Always unpins, whether or not the native call threw.
                atomIndicesHandle.Free();
            }
        }
    }
}
