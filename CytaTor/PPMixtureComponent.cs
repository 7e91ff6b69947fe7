/*
 * Wraps a mixture component held by a native library, which the code reaches through an integer
 * handle passed to every native call. The constructor creates the native object and keeps the
 * owning molecule, which is then handed to every mixture object this component builds. Reads and
 * writes of IDs, proportion, atoms, bonds and brackets go straight to native functions. List
 * results come back as a pointer plus a count and are copied into managed int arrays. Dispose,
 * which the finalizer also runs, destroys the native object once and then marks the handle
 * unusable.
 */
namespace CytaTor
{
    using System;
    using System.Runtime.InteropServices;

    internal class PPMixtureComponent : MixtureComponent
    {
        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_create();

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_destroy(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getID(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getParentID(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getNumAtoms(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getAtom(int handle, int index);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_getAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtoms);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getParentMixture_JNA(int handle, int mixture, int exceptionHandle);

        [DllImport("ppchemapi")]
        private static extern double PPMixtureComponent_getProportion(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getMixtureComponentType(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getNumChildMixtures(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getChildMixture_JNA(int handle, int index, int mixture, int exceptionHandle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getNumBonds(int handle);

        [DllImport("ppchemapi")]
        private static extern int PPMixtureComponent_getBond(int handle, int index);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_getBonds_JNA(int handle, out IntPtr bondIndices, out int numBonds);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_setMixtureComponentType(int handle, int type);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_setProportion(int handle, double proportion);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_setID(int handle, int id);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_setParentID(int handle, int id);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_addAtoms(int handle, IntPtr atoms, int numAtoms);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_addAtom(int handle, int atom);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_addBracket(int handle, double x1, double y1, double x2, double y2);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_setBracketCoordinates(int handle, int index, double x1, double y1, double x2, double y2);

        [DllImport("ppchemapi")]
        private static extern void PPMixtureComponent_addAutoBrackets(int handle, double paddingFactor);

        /// <summary>
        /// Native handle. It is set by the constructor, and Dispose replaces it with -1 so a later
        /// Dispose cannot destroy the same native object twice.
        /// </summary>
        private int m_handle;
        private PPMolecule m_parentMolecule = null;
        /// <summary>
        /// Error holder whose handle is passed into the parent and child mixture lookups, so the
        /// native side has somewhere to record a failure that Throw can later raise.
        /// </summary>
        private PPException m_ppException = null;

        public PPMixtureComponent(PPMolecule parent)
        {
            m_handle = PPMixtureComponent_create();
            m_parentMolecule = parent;
            m_ppException = new PPException();
        }

        /// <summary>
        /// Calls Dispose during collection, so a component the caller never disposed still releases
        /// its native object.
        /// </summary>
        ~PPMixtureComponent()
        {
            Dispose();
        }

        public int GetHandle()
        {
            return m_handle;
        }

        public override void Dispose()
        {
            // Example: a handle of 7 is destroyed and then becomes -1, so a second Dispose sees -1
            // and skips the native call; a handle of 0 is never passed to destroy.
            if (m_handle > 0)
                PPMixtureComponent_destroy(m_handle);
            m_handle = -1;
            // Clearing the molecule reference lets the molecule be collected even if this wrapper
            // is still reachable.
            m_parentMolecule = null;
        }

        public override Molecule GetMolecule()
        {
            return m_parentMolecule;
        }

        public override int GetID()
        {
            return PPMixtureComponent_getID(m_handle);
        }

        public override int GetParentID()
        {
            return PPMixtureComponent_getParentID(m_handle);
        }


        public override int GetNumAtoms()
        {
            return PPMixtureComponent_getNumAtoms(m_handle);
        }

        public override int GetAtom(int index)
        {
            return PPMixtureComponent_getAtom(m_handle, index);
        }

        public override int[] GetAtoms()
        {
            // The native side reports the atom list as a pointer to its ints plus a count, and
            // both are needed to copy the list into a managed array.
            IntPtr ptr;
            int numAtoms;
            PPMixtureComponent_getAtoms_JNA(m_handle, out ptr, out numAtoms);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, numAtoms);
        }

        public override Mixture GetParentMixture()
        {
            // An empty mixture sharing this component's molecule is created first, because the
            // native call fills an existing mixture through its handle instead of returning one.
            Mixture mix = new PPMixture(m_parentMolecule);
            int ret = PPMixtureComponent_getParentMixture_JNA(m_handle, ((PPMixture)mix).GetHandle(), m_ppException.GetHandle());
            // A zero result means the lookup failed, so the error recorded in the holder is raised
            // through Throw.
            if (ret == 0)
                m_ppException.Throw();
            return mix;
        }

        public override double GetProportion()
        {
            return PPMixtureComponent_getProportion(m_handle);
        }

        public override int GetNumChildMixtures()
        {
            return PPMixtureComponent_getNumChildMixtures(m_handle);
        }

        public override Mixture GetChildMixture(int index)
        {
            // Uses the same fill-in-place pattern as GetParentMixture, with the index choosing
            // which child mixture is copied into the new object.
            Mixture mix = new PPMixture(m_parentMolecule);
            PPMixtureComponent_getChildMixture_JNA(m_handle, index, ((PPMixture)mix).GetHandle(), m_ppException.GetHandle());
            return mix;
        }

        public override int GetNumBonds()
        {
            return PPMixtureComponent_getNumBonds(m_handle);
        }

        public override int GetBond(int index)
        {
            return PPMixtureComponent_getBond(m_handle, index);
        }

        public override int[] GetBonds()
        {
            IntPtr ptr;
            int numBonds;
            // The bond list arrives as a pointer plus a count and is converted in the same way as
            // the atom list.
            PPMixtureComponent_getBonds_JNA(m_handle, out ptr, out numBonds);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, numBonds);
        }

        public override void SetProportion(double proportion)
        {
            PPMixtureComponent_setProportion(m_handle, proportion);
        }

        public override void SetID(int id)
        {
            PPMixtureComponent_setID(m_handle, id);
        }

        public override void SetParentID(int parentID)
        {
            PPMixtureComponent_setParentID(m_handle, parentID);
        }

        public override void AddAtoms(int[] atomIndices)
        {
            // Pinning stops the garbage collector from moving the array while native code reads
            // from its address. The length passed with the pointer tells the native side how many
            // ints to read, for example 3 for {4, 5, 9}.
            GCHandle pinnedAtomIndices = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr atomIndicesPtr = pinnedAtomIndices.AddrOfPinnedObject();
            try
            {
                PPMixtureComponent_addAtoms(m_handle, atomIndicesPtr, atomIndices.Length);
            }
            catch (Exception ex)
            {
                // Any exception raised during the native call is rethrown as an SEHException, and
                // the new message keeps the original message text.
                throw new SEHException("Failed to add atoms: " + ex.Message);
            }
            finally
            {
                // Freeing the pin in finally releases it whether or not the call failed; an
                // unreleased pin would keep the array fixed in memory.
                pinnedAtomIndices.Free();
            }
        }

        public override void AddAtom(int atomIndex)
        {
            PPMixtureComponent_addAtom(m_handle, atomIndex);
        }

        /// <summary>
        /// Adds a bracket described by two coordinate pairs, which are forwarded unchanged to the
        /// native object.
        /// </summary>
        public override void AddBracket(double x1, double y1, double x2, double y2)
        {
            PPMixtureComponent_addBracket(m_handle, x1, y1, x2, y2);
        }

        /// <summary>
        /// The index selects which existing bracket gets the new coordinates.
        /// </summary>
        public override void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2)
        {
            PPMixtureComponent_setBracketCoordinates(m_handle, index, x1, y1, x2, y2);
        }

        /// <summary>
        /// The padding factor is passed through unchanged, and the native side decides how the
        /// brackets are placed from it.
        /// </summary>
        public override void AddAutoBrackets(double paddingFactor)
        {
            PPMixtureComponent_addAutoBrackets(m_handle, paddingFactor);
        }
    }
}
