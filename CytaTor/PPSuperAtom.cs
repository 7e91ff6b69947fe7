/*
 * Wraps a native super-atom object from ppchemapi.dll behind the SuperAtom base class. The wrapper
 * holds only an integer handle from the native create call and passes that handle to the matching
 * exported function on every get, set, add and clear. Strings and integer arrays come back as a
 * pointer plus a length, which NativeUtils turns into managed values; arrays sent out are pinned
 * for the length of the call. The parent molecule lives only on the managed side. Dispose, called
 * directly or from the finalizer, destroys the native object and leaves the handle at -1.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    class PPSuperAtom : SuperAtom
    {
        /// <summary>
        /// Every import takes the handle as its first argument. The _JNA variants return data
        /// through two out parameters, a pointer and an element count, instead of a return value.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_create();
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getID(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getParentID(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getSeqID(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_getLabel_JNA(int handle, out IntPtr label, out int labelLen);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_getClassName_JNA(int handle, out IntPtr className, out int classNameLen);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getIsExpanded(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getNumAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_getAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getAtom(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getNumLinkBonds(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_getLinkBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getLinkBond(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getNumAttachmentPoints(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getAttachmentPointApoAtom(int handle, int attachmentPointIndex);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getAttachmentPointLeavingAtom(int handle, int attachmentPointIndex);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_getAttachmentPointLabel_JNA(int handle, int attachmentPointIndex, out IntPtr label, out int labelLen);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getNumCrossingBondCStates(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getCrossingBondCStateBond(int handle, int crossingBondCStateIndex);
        [DllImport("ppchemapi.dll")]
        static extern double PPSuperAtom_getCrossingBondCStateX(int handle, int crossingBondCStateIndex);
        [DllImport("ppchemapi.dll")]
        static extern double PPSuperAtom_getCrossingBondCStateY(int handle, int crossingBondCStateIndex);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getNumBondVectors(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int PPSuperAtom_getBondVectorBond(int handle, int bondVectorIndex);
        [DllImport("ppchemapi.dll")]
        static extern double PPSuperAtom_getBondVectorX(int handle, int bondVectorIndex);
        [DllImport("ppchemapi.dll")]
        static extern double PPSuperAtom_getBondVectorY(int handle, int bondVectorIndex);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_setID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_setParentID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_setSeqID(int handle, int seqid);
        /// <summary>
        /// LPStr marshals the managed string as a null-terminated ANSI copy. The separate length
        /// argument is whatever the caller passes, which here is the managed character count.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_setClassName(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string className, int classNameLen);
        /// <summary>
        /// With default P/Invoke rules the bool is marshaled as a 4-byte Win32 BOOL, so true
        /// arrives as a nonzero int.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_setIsExpanded(int handle, bool flag);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_setLabel(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string label, int labelLen);
        /// <summary>
        /// This import takes a raw pointer, so the array behind it must stay pinned until the call
        /// returns; AddAtoms and AddLinkBonds do that.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_addAtoms(int handle, IntPtr atomIndices, int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_addAtom(int handle, int atom);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_addLinkBonds(int handle, IntPtr linkBondIndices, int numLinkBondIndices);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_addLinkBond(int handle, int bond);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_addAttachmentPoint(int handle, int apoAtom, int leavingAtom, [In, MarshalAs(UnmanagedType.LPStr)] string label, int labelLen);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_addBondVector(int handle, int bond);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_clearAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_clearLinkBonds(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_clearAttachmentPoints(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void PPSuperAtom_clearBondVectors(int handle);

        /// <summary>
        /// Set by the constructor and returned by GetMolecule. Dispose sets it to null, so
        /// GetMolecule returns null after disposal.
        /// </summary>
        PPMolecule m_parentMolecule = null;
        /// <summary>
        /// A positive value means a live native object. Dispose sets it to -1 so the native destroy
        /// call is not repeated.
        /// </summary>
        int m_handle;

        /// <summary>
        /// The native object is created at once and its handle is stored without a check. The
        /// parent is only remembered here; the native parent ID is set separately through
        /// SetParentID.
        /// </summary>
        public PPSuperAtom(PPMolecule parent)
        {
            m_handle = PPSuperAtom_create();
            m_parentMolecule = parent;
        }

        /// <summary>
        /// Runs Dispose when the object is collected without an explicit Dispose. After an explicit
        /// Dispose the handle is already -1, so the destroy call is skipped here.
        /// </summary>
        ~PPSuperAtom()
        {
            Dispose();
        }

        /// <summary>
        /// Returns the raw native handle, or -1 once the object has been disposed.
        /// </summary>
        public int GetHandle()
        {
            return m_handle;
        }

        public override void Dispose()
        {
            // Only positive handles reach the destroy call. Zero, or the -1 left by an earlier
            // Dispose, skips it, so calling Dispose twice destroys the native object once.
            if (m_handle > 0)
                PPSuperAtom_destroy(m_handle);
            m_handle = -1;
            m_parentMolecule = null;
        }

        public override int GetID()
        {
            return PPSuperAtom_getID(m_handle);
        }

        public override int GetParentID()
        {
            return PPSuperAtom_getParentID(m_handle);
        }

        public override int GetSeqID()
        {
            return PPSuperAtom_getSeqID(m_handle);
        }

        /// <summary>
        /// The native side reports the label as a pointer and a length, and GetStringFromIntPtr
        /// builds the managed string from those two values.
        /// </summary>
        public override string GetLabel()
        {
            IntPtr ptr;
            int len;
            PPSuperAtom_getLabel_JNA(m_handle, out ptr, out len);
            return NativeUtils.GetStringFromIntPtr(ptr, len);
        }

        public override string GetClassName()
        {
            IntPtr ptr;
            int len;
            PPSuperAtom_getClassName_JNA(m_handle, out ptr, out len);
            return NativeUtils.GetStringFromIntPtr(ptr, len);
        }

        /// <summary>
        /// Any nonzero native result counts as true: 1 gives true, and so does -1; only 0 gives
        /// false.
        /// </summary>
        public override bool GetIsExpanded()
        {
            return (PPSuperAtom_getIsExpanded(m_handle) != 0);
        }

        /// <summary>
        /// Returns the managed parent passed to the constructor; nothing is looked up in native
        /// code.
        /// </summary>
        public override Molecule GetMolecule()
        {
            return m_parentMolecule;
        }

        public override int GetNumAtoms()
        {
            return PPSuperAtom_getNumAtoms(m_handle);
        }

        /// <summary>
        /// Copies the whole atom list in one call. GetNumAtoms and GetAtom(index) read the count
        /// and single entries instead.
        /// </summary>
        public override int[] GetAtoms()
        {
            IntPtr ptr;
            int len;
            PPSuperAtom_getAtoms_JNA(m_handle, out ptr, out len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }

        public override int GetAtom(int index)
        {
            return PPSuperAtom_getAtom(m_handle, index);
        }

        public override int GetNumLinkBonds()
        {
            return PPSuperAtom_getNumLinkBonds(m_handle);
        }

        public override int[] GetLinkBonds()
        {
            IntPtr ptr;
            int len;
            PPSuperAtom_getLinkBonds_JNA(m_handle, out ptr, out len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }

        public override int GetLinkBond(int index)
        {
            return PPSuperAtom_getLinkBond(m_handle, index);
        }

        public override int GetNumAttachmentPoints()
        {
            return PPSuperAtom_getNumAttachmentPoints(m_handle);
        }

        /// <summary>
        /// Attachment point indices address entries added by AddAttachmentPoint. The apo atom,
        /// leaving atom and label of one point are read by three separate calls with the same
        /// index.
        /// </summary>
        public override int GetAttachmentPointApoAtom(int attachmentPointIndex)
        {
            return PPSuperAtom_getAttachmentPointApoAtom(m_handle, attachmentPointIndex);
        }

        public override int GetAttachmentPointLeavingAtom(int attachmentPointIndex)
        {
            return PPSuperAtom_getAttachmentPointLeavingAtom(m_handle, attachmentPointIndex);
        }

        public override string GetAttachmentPointLabel(int attachmentPointIndex)
        {
            IntPtr ptr;
            int len;
            PPSuperAtom_getAttachmentPointLabel_JNA(m_handle, attachmentPointIndex, out ptr, out len);
            return NativeUtils.GetStringFromIntPtr(ptr, len);
        }

        /// <summary>
        /// The crossing-bond CState and bond-vector accessors are not overrides, so they are only
        /// reachable through a PPSuperAtom reference, not through SuperAtom. For each entry the
        /// bond, X and Y come from separate calls that take the same index.
        /// </summary>
        public int GetNumCrossingBondCStates()
        {
            return PPSuperAtom_getNumCrossingBondCStates(m_handle);
        }

        public int GetCrossingBondCStateBond(int crossingBondCStateIndex)
        {
            return PPSuperAtom_getCrossingBondCStateBond(m_handle, crossingBondCStateIndex);
        }

        public double GetCrossingBondCStateX(int crossingBondCStateIndex)
        {
            return PPSuperAtom_getCrossingBondCStateX(m_handle, crossingBondCStateIndex);
        }

        public double GetCrossingBondCStateY(int crossingBondCStateIndex)
        {
            return PPSuperAtom_getCrossingBondCStateY(m_handle, crossingBondCStateIndex);
        }

        public int GetNumBondVectors()
        {
            return PPSuperAtom_getNumBondVectors(m_handle);
        }

        public int GetBondVectorBond(int bondVectorIndex)
        {
            return PPSuperAtom_getBondVectorBond(m_handle, bondVectorIndex);
        }

        public double GetBondVectorX(int bondVectorIndex)
        {
            return PPSuperAtom_getBondVectorX(m_handle, bondVectorIndex);
        }

        public double GetBondVectorY(int bondVectorIndex)
        {
            return PPSuperAtom_getBondVectorY(m_handle, bondVectorIndex);
        }

        public override void SetID(int id)
        {
            PPSuperAtom_setID(m_handle, id);
        }

        public override void SetParentID(int id)
        {
            PPSuperAtom_setParentID(m_handle, id);
        }

        public override void SetSeqID(int seqid)
        {
            PPSuperAtom_setSeqID(m_handle, seqid);
        }

        public override void SetClassName(string className)
        {
            // A null className throws NullReferenceException at .Length before any native call is
            // made.
            PPSuperAtom_setClassName(m_handle, className, className.Length);
        }

        public override void SetIsExpanded(bool flag)
        {
            PPSuperAtom_setIsExpanded(m_handle, flag);
        }

        public override void SetLabel(string label)
        {
            // As with SetClassName, a null label fails at .Length before reaching native code.
            PPSuperAtom_setLabel(m_handle, label, label.Length);
        }

        public override void AddAtoms(int[] atomIndices)
        {
            // Pinning stops the garbage collector from moving the array while native code reads
            // it, and AddrOfPinnedObject gives the address of element 0. For example, {4, 7, 9}
            // passes that address with count 3, and an empty array passes count 0.
            GCHandle handle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();
            try
            {
                PPSuperAtom_addAtoms(m_handle, ptr, atomIndices.Length);
            } catch(Exception ex)
            {
                // Any exception from the call is rethrown as SEHException carrying the text
                // "Failed to add atoms: " plus the original message. The original exception is not
                // attached as the inner exception.
                throw new SEHException("Failed to add atoms: " + ex.Message);
            }
            finally
            {
                // Frees the pin whether the native call succeeded or threw; without this the array
                // would stay pinned for the life of the handle.
                handle.Free();
            }     
        }

        public override void AddAtom(int atom)
        {
            PPSuperAtom_addAtom(m_handle, atom);
        }

        public override void AddLinkBonds(int[] linkBondIndices)
        {
            // Same pin, call, wrap and free sequence as AddAtoms, applied to link bond indices.
            GCHandle handle = GCHandle.Alloc(linkBondIndices, GCHandleType.Pinned);
            IntPtr ptr = handle.AddrOfPinnedObject();
            try
            {
                PPSuperAtom_addLinkBonds(m_handle, ptr, linkBondIndices.Length);
            }
            catch (Exception ex)
            {
                throw new SEHException("Failed to add link bonds: " + ex.Message);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Passes one int by value, so no pinning is needed, unlike AddLinkBonds.
        /// </summary>
        public override void AddLinkBond(int bond)
        {
            PPSuperAtom_addLinkBond(m_handle, bond);
        }

        public override void AddAttachmentPoint(int apoAtom, int leavingAtom, string label)
        {
            // A null label throws at .Length; the apo and leaving atom indices are passed through
            // unchanged.
            PPSuperAtom_addAttachmentPoint(m_handle, apoAtom, leavingAtom, label, label.Length);
        }

        public override void AddBondVector(int bond)
        {
            // Only the bond index is sent from here; no coordinates are supplied by this method.
            PPSuperAtom_addBondVector(m_handle, bond);
        }

        /// <summary>
        /// Each Clear method calls a single native clear function, so ClearAtoms leaves link bonds,
        /// attachment points and bond vectors alone.
        /// </summary>
        public override void ClearAtoms()
        {
            PPSuperAtom_clearAtoms(m_handle);
        }

        public override void ClearLinkBonds()
        {
            PPSuperAtom_clearLinkBonds(m_handle);
        }

        public override void ClearAttachmentPoints()
        {
            PPSuperAtom_clearAttachmentPoints(m_handle);
        }

        public override void ClearBondVectors()
        {
            PPSuperAtom_clearBondVectors(m_handle);
        }
    }
}
