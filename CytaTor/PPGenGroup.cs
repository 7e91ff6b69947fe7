/*
 * Wraps a group record that lives in the native ppchemapi.dll library. The wrapper holds it only
 * through an integer handle and forwards each GenGroup call to the matching exported function. The
 * constructor gets the handle, every override passes it on, and Dispose releases it once, then
 * marks the wrapper dead with -1. Internal atoms, internal bonds, link bonds and bracket
 * coordinates are not stored here, so each getter reads the native state at call time. List
 * getters receive a native pointer and a count and hand both to NativeUtils to build an int array.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    /// <summary>
    /// The only managed state is the handle and the parent molecule reference; GetMolecule is the
    /// one getter that never calls into native code.
    /// </summary>
    class PPGenGroup : GenGroup
    {
        // C++ native functions

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_create();

        /// <summary>
        /// Called only from Dispose, behind a guard, so a wrapper releases its handle at most once.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getID(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getParentID(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getNumInternalBonds(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getNumInternalAtoms(int handle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getNumLinkBonds(int handle);

        /// <summary>
        /// This returns a pointer and a count through out parameters instead of an array;
        /// GetInternalAtoms passes both together to NativeUtils.GetIntArrayFromIntPtr.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_getInternalAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_getInternalBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_getLinkBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);

        /// <summary>
        /// Single-entry getters let callers read one index without building the whole array; a loop
        /// can be sized from the matching count function.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getInternalAtom(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getInternalBond(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getLinkBond(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenGroup_getNumBrackets(int handle);

        /// <summary>
        /// A bracket is two corner points, and its four coordinates come from separate calls that
        /// share the same bracket index.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.R8)]
        private static extern double PPGenGroup_getBracketX1(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.R8)]
        private static extern double PPGenGroup_getBracketX2(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.R8)]
        private static extern double PPGenGroup_getBracketY1(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.R8)]
        private static extern double PPGenGroup_getBracketY2(int handle, [MarshalAs(UnmanagedType.I4)] int index);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_setID(int handle, [MarshalAs(UnmanagedType.I4)] int id);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_setParentID(int handle, [MarshalAs(UnmanagedType.I4)] int id);

        /// <summary>
        /// Takes a raw address rather than an array, so the caller must keep the array pinned for
        /// the whole call, as AddInternalAtoms does.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_addInternalAtoms(int handle, IntPtr atomIndices, [MarshalAs(UnmanagedType.I4)] int numAtomIndices);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_addInternalAtom(int handle, [MarshalAs(UnmanagedType.I4)] int atom);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_addLinkBonds(int handle, IntPtr linkBondIndices, [MarshalAs(UnmanagedType.I4)] int numBondIndices);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_addLinkBond(int handle, [MarshalAs(UnmanagedType.I4)] int bond);

        /// <summary>
        /// The arguments go in the order x1, y1, x2, y2, which differs from the X1/X2/Y1/Y2 getter
        /// naming; keep call sites in this order.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_addBracket(int handle, [MarshalAs(UnmanagedType.R8)] double x1, [MarshalAs(UnmanagedType.R8)] double y1, [MarshalAs(UnmanagedType.R8)] double x2, [MarshalAs(UnmanagedType.R8)] double y2);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_setBracketCoordinates(int handle, [MarshalAs(UnmanagedType.I4)] int index, [MarshalAs(UnmanagedType.R8)] double x1, [MarshalAs(UnmanagedType.R8)] double y1, [MarshalAs(UnmanagedType.R8)] double x2, [MarshalAs(UnmanagedType.R8)] double y2);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_addAutoBrackets(int handle, [MarshalAs(UnmanagedType.R8)] double paddingFactor);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_clearInternalAtoms(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenGroup_clearLinkBonds(int handle);


        // Member variables
        private int m_handle;
        /// <summary>
        /// Set from the constructor argument and cleared by Dispose; GetMolecule returns it
        /// unchanged, so it is null after disposal or when constructed with a null parent.
        /// </summary>
        PPMolecule m_parentMolecule = null;

        // Member functions

        public PPGenGroup(PPMolecule parent)
        {
            // Every later call uses the handle returned here; Dispose treats only values above
            // zero as live.
            m_handle = PPGenGroup_create();
            m_parentMolecule = parent;
        }

        /// <summary>
        /// The finalizer reuses Dispose. If Dispose already ran, m_handle is -1, so the destroy
        /// call is skipped rather than repeated.
        /// </summary>
        ~PPGenGroup()
        {
            Dispose();
        }

        public int GetHandle()
        {
            return m_handle;
        }

        override public void Dispose()
        {
            // Skips non-positive handles; because -1 is written right after, a second Dispose
            // never reaches the destroy call.
            if (m_handle > 0)
                PPGenGroup_destroy(m_handle);
            m_handle = -1;
            // Dropping the reference stops a disposed group from keeping its parent molecule
            // reachable.
            m_parentMolecule = null;
        }

        override public Molecule GetMolecule()
        {
            return m_parentMolecule;
        }

        override public int GetID()
        {
            return PPGenGroup_getID(m_handle);
        }

        override public int GetParentID()
        {
            return PPGenGroup_getParentID(m_handle);
        }

        override public int GetNumInternalBonds()
        {
            return PPGenGroup_getNumInternalBonds(m_handle);
        }

        override public int GetNumInternalAtoms()
        {
            return PPGenGroup_getNumInternalAtoms(m_handle);
        }

        override public int GetNumLinkBonds()
        {
            return PPGenGroup_getNumLinkBonds(m_handle);
        }

        override public int[] GetInternalAtoms()
        {
            System.IntPtr resultPtr;
            int sizeOfResultArray;
            // The native call fills both outputs before the helper builds the managed array of
            // internal atom indices from them.
            PPGenGroup_getInternalAtoms_JNA(m_handle, out resultPtr, out sizeOfResultArray);
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(resultPtr, sizeOfResultArray);
        }

        override public int[] GetInternalBonds()
        {
            System.IntPtr resultPtr;
            int sizeOfResultArray;
            PPGenGroup_getInternalBonds_JNA(m_handle, out resultPtr, out sizeOfResultArray);
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(resultPtr, sizeOfResultArray);
        }

        override public int[] GetLinkBonds()
        {
            System.IntPtr resultPtr;
            int sizeOfResultArray;
            PPGenGroup_getLinkBonds_JNA(m_handle, out resultPtr, out sizeOfResultArray);
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(resultPtr, sizeOfResultArray);
        }

        override public int GetInternalAtom(int index)
        {
            return PPGenGroup_getInternalAtom(m_handle, index);
        }

        override public int GetInternalBond(int index)
        {
            return PPGenGroup_getInternalBond(m_handle, index);
        }

        override public int GetLinkBond(int index)
        {
            return PPGenGroup_getLinkBond(m_handle, index);
        }

        override public int GetNumBrackets()
        {
            return PPGenGroup_getNumBrackets(m_handle);
        }

        /// <summary>
        /// X1/Y1 and X2/Y2 read back the two corner points that AddBracket and
        /// SetBracketCoordinates write for the same bracket index.
        /// </summary>
        override public double GetBracketX1(int index)
        {
            return PPGenGroup_getBracketX1(m_handle, index);
        }

        override public double GetBracketX2(int index)
        {
            return PPGenGroup_getBracketX2(m_handle, index);
        }

        override public double GetBracketY1(int index)
        {
            return PPGenGroup_getBracketY1(m_handle, index);
        }

        override public double GetBracketY2(int index)
        {
            return PPGenGroup_getBracketY2(m_handle, index);
        }

        override public void SetID(int id)
        {
            PPGenGroup_setID(m_handle, id);
        }

        override public void SetParentID(int id)
        {
            PPGenGroup_setParentID(m_handle, id);
        }

        override public void AddInternalAtoms(int[] atomIndices)
        {
            // Pinning stops the garbage collector from moving the array while native code reads it
            // through the raw address.
            GCHandle atomIndicesHandle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr atomIndicesPtr = atomIndicesHandle.AddrOfPinnedObject();

            try
            {
                // The count passed is atomIndices.Length, so native code reads exactly that many
                // ints from the pinned address; for example, a 3-element array sends count 3.
                PPGenGroup_addInternalAtoms(m_handle, atomIndicesPtr, atomIndices.Length);
            }
            catch (Exception ex)
            {
                // A managed exception from the call becomes an SEHException carrying only the
                // original message after a prefix; the original exception is not attached as an
                // inner exception.
                throw new SEHException("Failed to add atoms: " + ex.Message);
            }
            finally
            {
                // Runs on both success and failure, so the pin is always released and the array
                // can move again.
                atomIndicesHandle.Free();
            }
        }

        override public void AddInternalAtom(int atom)
        {
            PPGenGroup_addInternalAtom(m_handle, atom);
        }

        override public void AddLinkBonds(int[] linkBondIndices)
        {
            // Uses the same pin, call and unpin sequence as AddInternalAtoms, here for link bond
            // indices.
            GCHandle linkBondIndicesHandle = GCHandle.Alloc(linkBondIndices, GCHandleType.Pinned);
            IntPtr linkBondIndicesPtr = linkBondIndicesHandle.AddrOfPinnedObject();

            try
            {
                PPGenGroup_addLinkBonds(m_handle, linkBondIndicesPtr, linkBondIndices.Length);
            }
            catch (Exception ex)
            {
                // Rewraps the failure with the message only, prefixed for bonds.
                throw new SEHException("Failed to add bonds: " + ex.Message);
            }
            finally
            {
                linkBondIndicesHandle.Free();
            }
        }

        override public void AddLinkBond(int bond)
        {
            PPGenGroup_addLinkBond(m_handle, bond);
        }

        override public void AddBracket(double x1, double y1, double x2, double y2)
        {
            PPGenGroup_addBracket(m_handle, x1, y1, x2, y2);
        }

        /// <summary>
        /// Targets one bracket by index, whereas AddBracket takes no index.
        /// </summary>
        override public void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2)
        {
            PPGenGroup_setBracketCoordinates(m_handle, index, x1, y1, x2, y2);
        }

        /// <summary>
        /// C# picks an optional parameter's default from the declaration the caller's reference
        /// type exposes, so a call through a GenGroup reference uses that declaration's default.
        /// </summary>
        override public void AddAutoBrackets(double paddingFactor = 0.0)
        {
            PPGenGroup_addAutoBrackets(m_handle, paddingFactor);
        }

        override public void ClearInternalAtoms()
        {
            PPGenGroup_clearInternalAtoms(m_handle);
        }

        override public void ClearLinkBonds()
        {
            PPGenGroup_clearLinkBonds(m_handle);
        }
    }
}
