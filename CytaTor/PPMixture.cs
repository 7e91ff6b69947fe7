/*
 * Wraps a native mixture record reached through an integer handle, tied to a parent PPMolecule. It
 * also carries a PPException whose handle is passed to component lookup. Atom, bond, ID and type
 * accessors each forward one call to ppchemapi.dll. Atom and bond lists arrive as a pointer and a
 * count that NativeUtils turns into arrays. Components are exposed by creating a new
 * PPMixtureComponent tied to the same parent molecule and passing its handle into the native add
 * or get call. Brackets can be added, repositioned by index or generated with a padding factor.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    /// <summary>
    /// Managed state is only the handle, the parent molecule and the exception carrier; everything
    /// else is read from native code on each call.
    /// </summary>
    class PPMixture : Mixture
    {
        // C++ native functions

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_create();

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getID(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getParentID(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getNumAtoms(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getAtom(int handle, int index);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_getAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtoms);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getMixtureType(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getNumComponents(int handle);

        /// <summary>
        /// The component is passed by handle as a destination, and this is the only import in the
        /// class that also takes an exception handle.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getComponent(int handle, [MarshalAs(UnmanagedType.I4)] int index, int mixtureComponent, int pExceptionHandle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getNumBonds(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPMixture_getBond(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_getBonds_JNA(int handle, out IntPtr bondIndices, out int numBonds);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_setMixtureType(int handle, [MarshalAs(UnmanagedType.I4)] int mixType);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_setID(int handle, [MarshalAs(UnmanagedType.I4)] int id);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_setParentID(int handle, [MarshalAs(UnmanagedType.I4)] int id);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_addComponent(int handle, int mixtureComponent);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_addBracket(int handle, [MarshalAs(UnmanagedType.R8)] double x1, [MarshalAs(UnmanagedType.R8)] double y1, [MarshalAs(UnmanagedType.R8)] double x2, [MarshalAs(UnmanagedType.R8)] double y2);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_setBracketCoordinates(int handle, [MarshalAs(UnmanagedType.I4)] int index, [MarshalAs(UnmanagedType.R8)] double x1, [MarshalAs(UnmanagedType.R8)] double y1, [MarshalAs(UnmanagedType.R8)] double x2, [MarshalAs(UnmanagedType.R8)] double y2);

        [DllImport("ppchemapi.dll")]
        private static extern void PPMixture_addAutoBrackets(int handle, [MarshalAs(UnmanagedType.R8)] double paddingFactor);


        // Member variables
        private int m_handle;
        /// <summary>
        /// Passed to every PPMixtureComponent this mixture creates, so components report the same
        /// molecule as the mixture.
        /// </summary>
        PPMolecule m_parentMolecule = null;
        /// <summary>
        /// Created in the constructor and used by GetComponent.
        /// </summary>
        PPException m_ppException = null;

        // Member functions

        public PPMixture(PPMolecule parent)
        {
            // Dispose treats only values above zero as a live handle.
            m_handle = PPMixture_create();
            m_parentMolecule = parent;
            m_ppException = new PPException();
        }

        ~PPMixture()
        {
            // The finalizer reuses Dispose; the handle guard skips the destroy call if Dispose
            // already ran.
            Dispose();
        }

        public int GetHandle()
        {
            return m_handle;
        }

        override public void Dispose()
        {
            if (m_handle > 0)
                PPMixture_destroy(m_handle);
            // Writing -1 makes any later Dispose skip the destroy call.
            m_handle = -1;
            m_parentMolecule = null;
        }

        override public Molecule GetMolecule()
        {
            return m_parentMolecule;
        }

        override public int GetID()
        {
            return PPMixture_getID(m_handle);
        }

        override public int GetParentID()
        {
            return PPMixture_getParentID(m_handle);
        }

        override public int GetNumAtoms()
        {
            return PPMixture_getNumAtoms(m_handle);
        }

        override public int GetAtom(int index)
        {
            return PPMixture_getAtom(m_handle, index);
        }

        override public int[] GetAtoms()
        {
            System.IntPtr resultPtr;
            int sizeOfResultArray;
            PPMixture_getAtoms_JNA(m_handle, out resultPtr, out sizeOfResultArray);
            // The native call fills the pointer and count first; the helper then builds the atom
            // index array.
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(resultPtr, sizeOfResultArray);
        }

        override public MixtureType GetMixtureType()
        {
            // Any integer the native side returns is cast to MixtureType, whether or not it
            // matches a named member.
            return (MixtureType) PPMixture_getMixtureType(m_handle);
        }

        override public int GetNumComponents()
        {
            return PPMixture_getNumComponents(m_handle);
        }

        /// <summary>
        /// Each call creates a new wrapper, so two calls with the same index return two separate
        /// objects, each with its own handle.
        /// </summary>
        override public MixtureComponent GetComponent(int index)
        {
            // Create a new mixture component that is tied to the same molecule as our current mixture
            // The component will be passed as an out argument in the JNA function
            PPMixtureComponent component = new PPMixtureComponent(m_parentMolecule);
            PPMixture_getComponent(m_handle, index, component.GetHandle(), m_ppException.GetHandle());
            // Return the newly-populated handle
            return component;
        }

        override public int GetNumBonds()
        {
            return PPMixture_getNumBonds(m_handle);
        }

        override public int GetBond(int index)
        {
            return PPMixture_getBond(m_handle, index);
        }

        override public int[] GetBonds()
        {
            System.IntPtr resultPtr;
            int sizeOfResultArray;
            // The bond indices arrive the same way as the atom indices, as a pointer and count
            // converted by the helper.
            PPMixture_getBonds_JNA(m_handle, out resultPtr, out sizeOfResultArray);
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(resultPtr, sizeOfResultArray);
        }

        override public void SetMixtureType(MixtureType type)
        {
            PPMixture_setMixtureType(m_handle, (int)type);
        }

        override public void SetID(int id)
        {
            PPMixture_setID(m_handle, id);
        }

        override public void SetParentID(int parentID)
        {
            PPMixture_setParentID(m_handle, parentID);
        }

        /// <summary>
        /// The wrapper is created first and its handle is passed to the add call, so the caller
        /// gets the component whose handle the mixture was just given.
        /// </summary>
        override public MixtureComponent AddComponent()
        {
            // Create a new mixture component that is tied to the same molecule as our current mixture
            PPMixtureComponent component = new PPMixtureComponent(m_parentMolecule);
            PPMixture_addComponent(m_handle, component.GetHandle());
            // Return the newly-populated handle
            return component;
        }

        /// <summary>
        /// Adds one bracket from two corner points, given in the order x1, y1, x2, y2.
        /// </summary>
        override public void AddBracket(
                                        double x1, double y1,
                                        double x2, double y2 )
        {
            PPMixture_addBracket(m_handle, x1, y1, x2, y2);
        }

        /// <summary>
        /// Selects an existing bracket by index, while AddBracket takes no index.
        /// </summary>
        override public void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2)
        {
            PPMixture_setBracketCoordinates(m_handle, index, x1, y1, x2, y2);
        }

        /// <summary>
        /// As with any optional parameter, the 0.0 default comes from the declaration the caller's
        /// reference type exposes.
        /// </summary>
        override public void AddAutoBrackets(double paddingFactor = 0.0)
        {
            PPMixture_addAutoBrackets(m_handle, paddingFactor);
        }
    }
}
