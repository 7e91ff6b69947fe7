/*
 * Wraps a multiple-group record held by the native chemistry library behind the MulGroup base
 * class, identified by an integer handle obtained at construction and released by Dispose. It
 * exposes four native index lists (internal atoms, unique atoms, internal bonds and link bonds),
 * along with a repeat count, an optional variable-repeat string and bracket coordinates. Whole
 * lists and the repeat string come back as a pointer plus length and are converted into managed
 * values. Bulk additions pin the caller's array for the length of the native call. The parent
 * PPMolecule is held only so GetMolecule can return it.
 */
using System;
using System.Runtime.InteropServices;


namespace CytaTor
{
    internal class PPMulGroup : MulGroup
    {
        // DLL CALLS ///////////////////////////////////////////////////////////////////////////////
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_create();
        /// <summary>
        /// Each import after create takes the handle as its first argument. hasVariableRepeat
        /// returns an int flag rather than a bool, and getVariableRepeat_JNA returns its string as
        /// a pointer and a length through out parameters.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getID(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getParentID(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getNumInternalBonds(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getNumInternalAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getNumUniqueAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getNumLinkBonds(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_getInternalAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_getUniqueAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_getInternalBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_getLinkBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getInternalAtom(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getUniqueAtom(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getInternalBond(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getLinkBond(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getRepeatCount(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_hasVariableRepeat(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_getVariableRepeat_JNA(int handle, out IntPtr varRepeatStr, out int varRepeatStrLen);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMulGroup_getNumBrackets(int handle);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMulGroup_getBracketX1(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMulGroup_getBracketX2(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMulGroup_getBracketY1(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMulGroup_getBracketY2(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_setID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_setParentID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addInternalAtoms(int handle, IntPtr atomIndices, int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addInternalAtom(int handle, int atom);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addUniqueAtoms(int handle, IntPtr atomIndices, int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addUniqueAtom(int handle, int atom);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addLinkBonds(int handle, IntPtr linkBondIndices, int numLinkBondIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addLinkBond(int handle, int bond);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_setRepeatCount(int handle, int count);
        /// <summary>
        /// The string is marshalled as an input-only, null-terminated ANSI buffer (LPStr), and its
        /// length is passed as a separate argument.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_setVariableRepeat(int handle, [MarshalAs(UnmanagedType.LPStr), In] string varRepeatStr, int varRepeatStrLen);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addBracket(int handle, double x1, double y1, double x2, double y2);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_setBracketCoordinates(int handle, int index, double x1, double y1, double x2, double y2);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_addAutoBrackets(int handle, double paddingFactor);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_clearInternalAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_clearUniqueAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMulGroup_clearLinkBonds(int handle);
        // END DLL CALLS ///////////////////////////////////////////////////////////////////////////

        int m_handle;
        /// <summary>
        /// Parent molecule given at construction; Dispose clears it, after which GetMolecule
        /// returns null.
        /// </summary>
        PPMolecule m_parentMolecule = null;

        public PPMulGroup(PPMolecule parent) {
            // The handle returned by create keys every later native call for this group, and
            // Dispose treats only positive values as live.
            m_handle = PPMulGroup_create();
            m_parentMolecule = parent;
        }
        /// <summary>
        /// The finalizer calls Dispose, so an undisposed group still frees its native object. After
        /// an explicit Dispose the handle is already -1, so this call skips the destroy.
        /// </summary>
        ~PPMulGroup() {
            Dispose();
        }

        public int GetHandle() {
            return m_handle;
        }
        // Functions from Disposable
        public override void Dispose() {
            // Destroy is guarded by a positive handle, and the handle is then set to -1, so
            // calling Dispose twice releases the native object only once. For example, handle 12
            // is destroyed and becomes -1, and the next call does nothing native.
            if (m_handle > 0)
                PPMulGroup_destroy(m_handle);
            m_handle = -1;

            m_parentMolecule = null;
        }

        // Functions: Query Molecule
        public override Molecule GetMolecule() { return m_parentMolecule; }
        public override int  GetID()         { return PPMulGroup_getID(m_handle); }
        public override int  GetParentID()   { return PPMulGroup_getParentID(m_handle); }
        /// <summary>
        /// Each count comes straight from the native side; these are the bounds to use with the
        /// matching single-index accessors below.
        /// </summary>
        public override int  GetNumInternalBonds()   { return PPMulGroup_getNumInternalBonds(m_handle); }
        public override int  GetNumInternalAtoms()   { return PPMulGroup_getNumInternalAtoms(m_handle); }
        public override int  GetNumUniqueAtoms()     { return PPMulGroup_getNumUniqueAtoms(m_handle); }
        public override int  GetNumLinkBonds()       { return PPMulGroup_getNumLinkBonds(m_handle); }
        /// <summary>
        /// All four list reads share one pattern: the native call reports a pointer and a length
        /// through out parameters, and NativeUtils builds the returned array from them.
        /// </summary>
        public override int[] GetInternalAtoms() {
            PPMulGroup_getInternalAtoms_JNA(m_handle, out IntPtr ptr, out int len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }
        public override int[] GetUniqueAtoms() {
            PPMulGroup_getUniqueAtoms_JNA(m_handle, out IntPtr ptr, out int len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }
        public override int[] GetInternalBonds() {
            PPMulGroup_getInternalBonds_JNA(m_handle, out IntPtr ptr, out int len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }
        public override int[] GetLinkBonds() {
            PPMulGroup_getLinkBonds_JNA(m_handle, out IntPtr ptr, out int len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }

        /// <summary>
        /// Index accessors forward the index unchanged, with no bounds check on this side.
        /// </summary>
        public override int GetInternalAtom(int index)   { return PPMulGroup_getInternalAtom(m_handle, index); }
        public override int GetUniqueAtom(int index)     { return PPMulGroup_getUniqueAtom(m_handle, index); }
        public override int GetInternalBond(int index)   { return PPMulGroup_getInternalBond(m_handle, index); }
        public override int GetLinkBond(int index)       { return PPMulGroup_getLinkBond(m_handle, index); }
        /// <summary>
        /// The repeat count is read back as stored natively, independently of the variable-repeat
        /// string.
        /// </summary>
        public override int GetRepeatCount()             { return PPMulGroup_getRepeatCount(m_handle); }
        /// <summary>
        /// The native flag is an int, and any nonzero value counts as true: 0 gives false, while 1
        /// or -1 give true.
        /// </summary>
        public override Boolean HasVariableRepeat()      { return PPMulGroup_hasVariableRepeat(m_handle) != 0; }
        public override string GetVariableRepeat(){

            // The native side reports the string's location and length, and NativeUtils converts
            // that pointer and length into the returned managed string.
            PPMulGroup_getVariableRepeat_JNA(m_handle, out IntPtr ptr, out int len);
            return NativeUtils.GetStringFromIntPtr(ptr, len);
        }

        public override int GetNumBrackets() { return PPMulGroup_getNumBrackets(m_handle); }
        /// <summary>
        /// Each bracket coordinate takes its own native call with the same index, so one full
        /// bracket needs four calls.
        /// </summary>
        public override double GetBracketX1(int index) { return PPMulGroup_getBracketX1(m_handle, index); }
        public override double GetBracketX2(int index) { return PPMulGroup_getBracketX2(m_handle, index); }
        public override double GetBracketY1(int index) { return PPMulGroup_getBracketY1(m_handle, index); }
        public override double GetBracketY2(int index) { return PPMulGroup_getBracketY2(m_handle, index); }

        // Functions: Edit Molecule
        public override void SetID(int id) { PPMulGroup_setID(m_handle, id); }
        public override void SetParentID(int id) { PPMulGroup_setParentID(m_handle, id); }
        public override void AddInternalAtoms(int[] atomIndices) {

            // The array is pinned so its address stays fixed while the native side reads it. The
            // pin is taken before the try and released in finally, on success or failure.
            GCHandle gch = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            try {
                PPMulGroup_addInternalAtoms(m_handle, ptr, atomIndices.Length);
            } catch(Exception e) {
                // Any managed exception around the call is rethrown as an SEHException that keeps
                // the original message text.
                throw new SEHException("Failed to add atoms: " + e.Message);
            } finally {
                gch.Free();
            }
        }
        public override void AddInternalAtom(int atom) { PPMulGroup_addInternalAtom(m_handle, atom); }
        public override void AddUniqueAtoms(int[] atomIndices) {

            // Same pinning pattern as AddInternalAtoms, applied to the unique-atom list; a failure
            // is reported with the same "Failed to add atoms" prefix.
            GCHandle gch = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            try {
                PPMulGroup_addUniqueAtoms(m_handle, ptr, atomIndices.Length);
            } catch(Exception e) {
                throw new SEHException("Failed to add atoms: " + e.Message);
            } finally {
                gch.Free();
            }
        }
        public override void AddUniqueAtom(int atom) { PPMulGroup_addUniqueAtom(m_handle, atom); }
        public override void AddLinkBonds(int[] linkBondIndices) {

            // Same pinning pattern for the link-bond list; the pin is released in finally, and
            // failures are rethrown as SEHException with a "Failed to add bonds" prefix.
            GCHandle gch = GCHandle.Alloc(linkBondIndices, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            try {
                PPMulGroup_addLinkBonds(m_handle, ptr, linkBondIndices.Length);
            } catch(Exception e) {
                throw new SEHException("Failed to add bonds: " + e.Message);
            } finally {
                gch.Free();
            }
        }
        public override void AddLinkBond(int bond) { PPMulGroup_addLinkBond(m_handle, bond); }
        /// <summary>
        /// The count is forwarded unchanged, with no validation on this side.
        /// </summary>
        public override void SetRepeatCount(int count) { PPMulGroup_setRepeatCount(m_handle, count); }
        public override void SetVariableRepeat(string varRepeatStr) {
            // The length sent is string.Length, the UTF-16 character count. A null string throws
            // NullReferenceException while that argument is evaluated, before any native call is
            // made.
            PPMulGroup_setVariableRepeat(m_handle, varRepeatStr, varRepeatStr.Length);
        }
        public override void AddBracket(double x1, double y1, double x2, double y2) { PPMulGroup_addBracket(m_handle, x1, y1, x2, y2); }
        /// <summary>
        /// The index refers to one of the brackets counted by GetNumBrackets, and coordinates use
        /// the same x1, y1, x2, y2 order as AddBracket.
        /// </summary>
        public override void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2) { PPMulGroup_setBracketCoordinates(m_handle, index, x1, y1, x2, y2); }
        /// <summary>
        /// The padding factor is forwarded unchanged, with no range check here.
        /// </summary>
        public override void AddAutoBrackets(double paddingFactor) { PPMulGroup_addAutoBrackets(m_handle, paddingFactor); }

        public override void ClearInternalAtoms() { PPMulGroup_clearInternalAtoms(m_handle); }
        public override void ClearUniqueAtoms() { PPMulGroup_clearUniqueAtoms(m_handle); }
        public override void ClearLinkBonds() { PPMulGroup_clearLinkBonds(m_handle); }
    }
} // namespace CytaTor
