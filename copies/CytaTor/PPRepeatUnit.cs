/*
 * Wraps a native repeat unit, known by an integer handle, and forwards each RepeatUnit member to
 * the matching ppchemapi export. It also keeps the PPMolecule given to the constructor, which
 * GetMolecule returns and Dispose drops. Array and string getters receive a native pointer and a
 * count through out parameters and turn them into managed values with NativeUtils helpers. Array
 * setters pin the managed int array with a GCHandle so its address stays fixed for the native
 * call, and free the pin afterwards. Enum values cross the boundary as their plain int values.
 */
namespace CytaTor
{
    internal class PPRepeatUnit : RepeatUnit
    {

        #region "Dll Import"

        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_create();
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_destroy(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getNumInternalBonds(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getNumInternalAtoms(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getNumLinkBonds(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_getInternalAtoms_JNA(int handle, out System.IntPtr atomIndices, out int numAtomIndices);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_getInternalBonds_JNA(int handle, out System.IntPtr bondIndices, out int numBondIndices);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_getLinkBonds_JNA(int handle, out System.IntPtr bondIndices, out int numBondIndices);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getInternalAtom(int handle, int index);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getInternalBond(int handle, int index);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getLinkBond(int handle, int index);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_hasMultiplier(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getMinRepeat(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getMaxRepeat(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getRepetitionType(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getNumBrackets(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern double PPRepeatUnit_getBracketX1(int handle, int index);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern double PPRepeatUnit_getBracketX2(int handle, int index);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern double PPRepeatUnit_getBracketY1(int handle, int index);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern double PPRepeatUnit_getBracketY2(int handle, int index);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getBracketType(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getID(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPRepeatUnit_getParentID(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_getMultiplier_JNA(int handle, out System.IntPtr multiplierStr, out int multiplierStrLen);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_setID(int handle, int id);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_setParentID(int handle, int id);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_addInternalAtoms(int handle, System.IntPtr atomIndices, int numAtomIndices);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_addInternalAtom(int handle, int atom);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_addLinkBonds(int handle, System.IntPtr linkBondIndices, int numLinkBondIndices);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_addLinkBond(int handle, int bond);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_setMinRepeat(int handle, int min);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_setMaxRepeat(int handle, int max);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_setMultiplier(int handle, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string multiplierStr, int multiplierStrLen);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_setRepetitionType(int handle, int type);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_addBracket(int handle, double x1, double y1, double x2, double y2);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_addAutoBrackets(int handle, double paddingFactor);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_clearInternalAtoms(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPRepeatUnit_clearLinkBonds(int handle);
        #endregion

        /// <summary>
        /// Native repeat-unit handle. Dispose sets it to -1, and only positive values are passed to
        /// the native destroy.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Reference to the owning molecule. Dispose only clears it and does not dispose the
        /// molecule.
        /// </summary>
        private PPMolecule m_parentMolecule = null;

        public PPRepeatUnit(PPMolecule parent)
        {
            // The parent's handle is not passed to the native create call; the parent is only kept
            // on the managed side for GetMolecule.
            m_handle = PPRepeatUnit_create();
            m_parentMolecule = parent;
        }

        ~PPRepeatUnit()
        {
            Dispose();
        }

        public int GetHandle() {return m_handle;}

        public override void Dispose()
        {
            // As in PPReaction, the -1 assignment runs regardless of the test, so a second Dispose
            // from the finalizer skips the native destroy. Clearing the parent also makes
            // GetMolecule return null afterwards.
            if (m_handle > 0) PPRepeatUnit_destroy(m_handle); m_handle = -1;
            m_parentMolecule = null;
        }

        public override Molecule GetMolecule()
        {
            return m_parentMolecule;
        }

        public override int GetNumInternalBonds()
        {
            return PPRepeatUnit_getNumInternalBonds(m_handle);
        }

        public override int GetNumInternalAtoms()
        {
            return PPRepeatUnit_getNumInternalAtoms(m_handle);
        }

        public override int GetNumLinkBonds()
        {
            return PPRepeatUnit_getNumLinkBonds(m_handle);
        }

        /// <summary>
        /// Two steps: the native call writes a pointer and an element count into the out variables,
        /// then GetIntArrayFromIntPtr turns them into the returned int[]. For example, a count of 3
        /// gives a three-element array of atom indices.
        /// </summary>
        public override int[] GetInternalAtoms()
        {
            System.IntPtr atomIndices;
            int numAtomIndices;
            PPRepeatUnit_getInternalAtoms_JNA(m_handle, out atomIndices, out numAtomIndices);
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
        }

        /// <summary>
        /// Same pointer-plus-count pattern as GetInternalAtoms, for internal bond indices.
        /// </summary>
        public override int[] GetInternalBonds()
        {
            System.IntPtr bondIndices;
            int numBondIndices;
            PPRepeatUnit_getInternalBonds_JNA(m_handle, out bondIndices, out numBondIndices);
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
        }

        /// <summary>
        /// Same pattern again, for the link bonds that connect the unit to the rest of the
        /// molecule.
        /// </summary>
        public override int[] GetLinkBonds()
        {
            System.IntPtr bondIndices;
            int numBondIndices;
            PPRepeatUnit_getLinkBonds_JNA(m_handle, out bondIndices, out numBondIndices);
            return CytaTor.NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
        }

        /// <summary>
        /// Single-element access by position in the internal-atom list. The index is not
        /// range-checked on the managed side.
        /// </summary>
        public override int GetInternalAtom(int index)
        {
            return PPRepeatUnit_getInternalAtom(m_handle, index);
        }

        public override int GetInternalBond(int index)
        {
            return PPRepeatUnit_getInternalBond(m_handle, index);
        }

        public override int GetLinkBond(int index)
        {
            return PPRepeatUnit_getLinkBond(m_handle, index);
        }

        public override bool HasMultiplier()
        {
            return PPRepeatUnit_hasMultiplier(m_handle) != 0;
        }

        public override int GetMinRepeat()
        {
            return PPRepeatUnit_getMinRepeat(m_handle);
        }

        public override int GetMaxRepeat()
        {
            return PPRepeatUnit_getMaxRepeat(m_handle);
        }

        /// <summary>
        /// The cast does not validate. Native 4 gives Random and -1 gives HeadToTailNoLabel, while
        /// an int with no named member, such as 9, yields an unnamed RepetitionType value instead
        /// of an exception.
        /// </summary>
        public override CytaTor.RepeatUnit.RepetitionType GetRepetitionType()
        {
            int index = PPRepeatUnit_getRepetitionType(m_handle);
            return (CytaTor.RepeatUnit.RepetitionType)index;
        }

        public override int GetNumBrackets()
        {
            return PPRepeatUnit_getNumBrackets(m_handle);
        }

        /// <summary>
        /// Each bracket's four coordinates are read by separate calls with the same index, so
        /// reading one whole bracket takes four native calls.
        /// </summary>
        public override double GetBracketX1(int index)
        {
            return PPRepeatUnit_getBracketX1(m_handle, index);
        }

        public override double GetBracketX2(int index)
		{
            return PPRepeatUnit_getBracketX2(m_handle, index);
        }

        public override double GetBracketY1(int index)
        {
            return PPRepeatUnit_getBracketY1(m_handle, index);
        }

        public override double GetBracketY2(int index)
        {
            return PPRepeatUnit_getBracketY2(m_handle, index);
        }

        /// <summary>
        /// Same unchecked cast as GetRepetitionType. Native 2 maps to Square and 0 to None.
        /// </summary>
        public override CytaTor.RepeatUnit.BracketType GetBracketType()
        {
            int index = PPRepeatUnit_getBracketType(m_handle);
            return (CytaTor.RepeatUnit.BracketType)index;
        }

        /// <summary>
        /// The native ID is returned as is. SetID and SetParentID below write the values these
        /// getters read.
        /// </summary>
        public override int GetID() { return PPRepeatUnit_getID(m_handle); }

        public override int GetParentID() 
        { 
            return PPRepeatUnit_getParentID(m_handle); 
        }

        /// <summary>
        /// The native side supplies a pointer and a length, and GetStringFromIntPtr builds the
        /// managed string from both.
        /// </summary>
        public override string GetMultiplier()
        {
            System.IntPtr multiplierStrPtr;
            int multiplierStrLen;
            PPRepeatUnit_getMultiplier_JNA(m_handle, out multiplierStrPtr, out multiplierStrLen);
            return CytaTor.NativeUtils.GetStringFromIntPtr(multiplierStrPtr, multiplierStrLen);
        }

        public override void SetID(int id) { PPRepeatUnit_setID(m_handle, id); }
        public override void SetParentID(int id) { PPRepeatUnit_setParentID(m_handle, id); }

        /// <summary>
        /// The int[] is pinned so the garbage collector cannot move it while the native code reads
        /// it through the raw address. Alloc runs before the try block, so if pinning itself throws
        /// there is no handle to free.
        /// </summary>
        public override void AddInternalAtoms(int[] atomIndices) 
        {
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(atomIndices, System.Runtime.InteropServices.GCHandleType.Pinned);
            System.IntPtr intAtomIndicesPtr = pinnedArray.AddrOfPinnedObject();
            try
            {
                PPRepeatUnit_addInternalAtoms(m_handle, intAtomIndicesPtr, atomIndices.Length);
            }
            catch (System.Exception e)
            {
                // Any managed exception raised by the call is rethrown as SEHException. Its
                // message is the prefix plus the original message, for example "Failed to add
                // atoms: " followed by that text, and the original exception is not attached.
                throw new System.Runtime.InteropServices.SEHException("Failed to add atoms: " + e.Message);
            }
            finally
            {
                // Freeing in finally releases the pin on both success and failure. Without it, the
                // array would stay fixed in memory after the call.
                pinnedArray.Free();
            }

        }
        /// <summary>
        /// Single-atom variant that needs no pinning, since only an int is passed.
        /// </summary>
        public override void AddInternalAtom(int atom) { PPRepeatUnit_addInternalAtom(m_handle, atom); }

        public override void AddLinkBonds(int[] linkBondIndices) 
        {
            // Same pinning pattern as AddInternalAtoms, here for link bond indices.
            System.Runtime.InteropServices.GCHandle pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(linkBondIndices, System.Runtime.InteropServices.GCHandleType.Pinned);
            System.IntPtr intLinkBondIndicesPtr = pinnedArray.AddrOfPinnedObject();
            try
            {
                PPRepeatUnit_addLinkBonds(m_handle, intLinkBondIndicesPtr, linkBondIndices.Length);
            }
            catch (System.Exception e)
            {
                // Wraps failures as SEHException, like AddInternalAtoms, but with the prefix
                // "Failed to add link bonds: ".
                throw new System.Runtime.InteropServices.SEHException("Failed to add link bonds: " + e.Message);
            }
            finally
            {
                pinnedArray.Free();
            }
        }

        public override void AddLinkBond(int bond) { PPRepeatUnit_addLinkBond(m_handle, bond); }
        public override void SetMinRepeat(int min) { PPRepeatUnit_setMinRepeat(m_handle, min); }
        public override void SetMaxRepeat(int max) { PPRepeatUnit_setMaxRepeat(m_handle, max); }
        
        /// <summary>
        /// The string is marshaled as an LPStr, and its .NET Length is passed alongside it. For
        /// example, "10" sends length 2. A null string throws NullReferenceException at .Length
        /// before the native call.
        /// </summary>
        public override void SetMultiplier(string multiplierStr) 
        { 
            PPRepeatUnit_setMultiplier(m_handle , multiplierStr, multiplierStr.Length); 
        }
        
        /// <summary>
        /// The enum's int value is what goes to the native side. TailToHead sends 3 and
        /// HeadToTailNoLabel sends -1.
        /// </summary>
        public override void SetRepetitionType(RepetitionType type) 
        {
            int intType = (int)type;
            PPRepeatUnit_setRepetitionType(m_handle, intType); 
        }
        public override void AddBracket(double x1, double y1, double x2, double y2) { PPRepeatUnit_addBracket(m_handle, x1, y1, x2, y2); }
        /// <summary>
        /// The padding factor is passed unchanged; the bracket geometry is computed natively.
        /// </summary>
        public override void AddAutoBrackets(double paddingFactor) { PPRepeatUnit_addAutoBrackets(m_handle, paddingFactor); }
        public override void ClearInternalAtoms() { PPRepeatUnit_clearInternalAtoms(m_handle); }
        public override void ClearLinkBonds() { PPRepeatUnit_clearLinkBonds(m_handle); }
    }
}
