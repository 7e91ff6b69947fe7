/*
 * Wraps a native polymer object through an integer handle, covering its ID and parent ID, type and
 * repeat pattern, link bonds, internal atoms and bracket coordinates. The constructor creates the
 * native object and records the parent molecule. Every getter and setter forwards the handle plus
 * its arguments to one native export. Enum values cross the boundary as Int32 and are cast in both
 * directions. Bulk adds pin the managed array so native code can read it in place. Dispose
 * destroys the native object once, clears the handle to -1 and drops the parent reference, and the
 * finalizer calls Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    using JavaInt   = Int32;
    using JavaPolymerType = Int32;
    using JavaPolymerRepeatPattern = Int32;
    using JavaDouble = Double;
    using JavaBoolean   = Boolean;

    /// <summary>
    /// This class implements a CaldaDex Polymer.
    /// </summary>

    internal class PPPolymer : Polymer
    {
        // Handle to native code Polymer class
        private int m_handle;
        /// <summary>
        /// Kept only so GetMolecule can return it. Dispose sets it back to null.
        /// </summary>
        private PPMolecule m_parentMolecule = null;

        // Native interface
        #region ppchemapi functions

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_create")]
        static extern JavaInt PPPolymer_create();

        /// <summary>
        /// Dispose discards the int this returns.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_destroy")]
        static extern JavaInt PPPolymer_destroy(JavaInt handle);

        // Member getter methods

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getID")]
        static extern JavaInt PPPolymer_getID(JavaInt handle);

        /// <summary>
        /// The parent ID is a plain int held by the native object. It is separate from
        /// m_parentMolecule, and the two are not synchronised by this class.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getParentID")]
        static extern JavaInt PPPolymer_getParentID(JavaInt handle);

        /// <summary>
        /// JavaPolymerType is an alias of Int32, so the native side returns a raw integer that
        /// GetPolymerType casts to PolymerType.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getPolymerType")]
        static extern JavaPolymerType PPPolymer_getPolymerType(JavaInt handle);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getRepeatPattern")]
        static extern JavaPolymerRepeatPattern PPPolymer_getRepeatPattern(JavaInt handle);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getNumLinkBonds")]
        static extern JavaInt PPPolymer_getNumLinkBonds(JavaInt handle);

        /// <summary>
        /// Returns the link bonds as a native pointer plus a count through out parameters.
        /// GetLinkBonds copies them into a managed array.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getLinkBonds_JNA")]
        static extern void PPPolymer_getLinkBonds_JNA(JavaInt handle, out IntPtr linkBonds,
                                                    out int numLinkBonds);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getLinkBond")]
        static extern JavaInt PPPolymer_getLinkBond(JavaInt handle, JavaInt index);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getNumInternalAtoms")]
        static extern JavaInt PPPolymer_getNumInternalAtoms(JavaInt handle);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getInternalAtoms_JNA")]
        static extern void PPPolymer_getInternalAtoms_JNA(JavaInt handle, out IntPtr atomIndices,
                                                        out int numAtomIndices);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getInternalAtom")]
        static extern JavaInt PPPolymer_getInternalAtom(JavaInt handle, JavaInt index);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getNumBrackets")]
        static extern JavaInt PPPolymer_getNumBrackets(JavaInt handle);

        /// <summary>
        /// Each bracket is read one coordinate at a time by index. All four getters must get the
        /// same index to reconstruct one bracket.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getBracketX1")]
        static extern JavaDouble PPPolymer_getBracketX1(JavaInt handle, JavaInt index);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getBracketX2")]
        static extern JavaDouble PPPolymer_getBracketX2(JavaInt handle, JavaInt index);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getBracketY1")]
        static extern JavaDouble PPPolymer_getBracketY1(JavaInt handle, JavaInt index);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_getBracketY2")]
        static extern JavaDouble PPPolymer_getBracketY2(JavaInt handle, JavaInt index);

        // Setter methods

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_setID")]
        static extern void PPPolymer_setID(JavaInt handle, JavaInt id);

        /// <summary>
        /// The setters return nothing, so they give no success or failure signal back to this
        /// class.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_setParentID")]
        static extern void PPPolymer_setParentID(JavaInt handle, JavaInt id);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_setPolymerType")]
        static extern void PPPolymer_setPolymerType(JavaInt handle, JavaPolymerType type);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_setRepeatPattern")]
        static extern void PPPolymer_setRepeatPattern(JavaInt handle, JavaPolymerRepeatPattern pattern);

        /// <summary>
        /// Takes a raw pointer and a length rather than a managed array. AddInternalAtoms must
        /// therefore pin its array before calling it.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_addInternalAtoms")]
        static extern void PPPolymer_addInternalAtoms(JavaInt handle, IntPtr atomIndices, int numAtomIndices);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_addInternalAtom")]
        static extern void PPPolymer_addInternalAtom(JavaInt handle, JavaInt atom);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_addLinkBonds")]
        static extern void PPPolymer_addLinkBonds(JavaInt handle, IntPtr bondIndices, int numBondIndices);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_addLinkBond")]
        static extern void PPPolymer_addLinkBond(JavaInt handle, JavaInt bond);

        /// <summary>
        /// Appends a new bracket. SetBracketCoordinates changes an existing bracket by index
        /// instead.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_addBracket")]
        static extern void PPPolymer_addBracket(JavaInt handle, JavaDouble x1, JavaDouble y1,
                                                JavaDouble x2, JavaDouble y2);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_setBracketCoordinates")]
        static extern void PPPolymer_setBracketCoordinates(JavaInt handle, JavaInt index, JavaDouble x1, JavaDouble y1,
                                                JavaDouble x2, JavaDouble y2);

        /// <summary>
        /// The padding factor is forwarded unchanged, and the native side computes the bracket
        /// positions.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_addAutoBrackets")]
        static extern void PPPolymer_addAutoBrackets(JavaInt handle, JavaDouble paddingFactor);

        /// <summary>
        /// The clear calls take only the handle and remove the whole list at once.
        /// </summary>
        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_clearInternalAtoms")]
        static extern void PPPolymer_clearInternalAtoms(JavaInt handle);

        [DllImport(NativeUtils.caldaDexDll, EntryPoint = "PPPolymer_clearLinkBonds")]
        static extern void PPPolymer_clearLinkBonds(JavaInt handle);

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public PPPolymer(PPMolecule parent)
        {
            // A new native object is created for each PPPolymer. It is released only through
            // Dispose, called either explicitly or from the finalizer.
            this.m_handle = PPPolymer_create();
            this.m_parentMolecule = parent;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~PPPolymer()
        {
            // Runs on the finalizer thread if Dispose was never called. After an explicit Dispose
            // the handle is -1, so nothing is destroyed twice.
            this.Dispose();
        }

        #region ppchemapi method wrappers

        /// <summary>
        /// Exposes the raw handle so other wrappers can pass this polymer to native calls. It is -1
        /// after Dispose.
        /// </summary>
        public int GetHandle()
        {
            return this.m_handle;
        }


        /// <summary>
        /// Explicit cleanup.
        /// Users can call this explicitly to free memory used by the native code.
        /// The destructor also calls this, but it becomes out of the users control to
        /// when native memory is freed.
        /// </summary>
        public override void Dispose()
        {
            // Only positive handles are destroyed. Once the handle is set to -1 below, repeated
            // Dispose calls skip the native destroy.
            if (m_handle > 0)
                PPPolymer_destroy(this.m_handle);

            this.m_handle = -1;
            // Dropping the parent means GetMolecule returns null after disposal.
            this.m_parentMolecule = null;
        }

        public override Molecule GetMolecule()
        {
            return this.m_parentMolecule;
        }

        public override int GetID()
        {
            return PPPolymer_getID(this.m_handle);
        }

        public override int GetParentID()
        {
            return PPPolymer_getParentID(this.m_handle);
        }

        public override PolymerType GetPolymerType()
        {
            int ptype = PPPolymer_getPolymerType(this.m_handle);
            // A C# enum cast does not validate, so any integer from native code becomes a
            // PolymerType even if no named member has that value.
            return (PolymerType)ptype;
        }

        public override PolymerRepeatPattern GetRepeatPattern()
        {
            int pptype = PPPolymer_getRepeatPattern(this.m_handle);
            // Same unchecked cast as GetPolymerType. For example, a native value of 7 yields
            // (PolymerRepeatPattern)7 whether or not 7 is defined.
            return (PolymerRepeatPattern)pptype;
        }

        public override int GetNumLinkBonds()
        {
            return PPPolymer_getNumLinkBonds(this.m_handle);
        }

        public override int[] GetLinkBonds()
        {
            IntPtr linkBondsPtr;
            int numLinkBonds;
            // The pointer and count are filled by native code; the count alone decides how many
            // ints are copied below.
            PPPolymer_getLinkBonds_JNA(this.m_handle, out linkBondsPtr, out numLinkBonds);

            // read in the array...
            return NativeUtils.GetIntArrayFromIntPtr(linkBondsPtr, numLinkBonds);
        }

        public override int GetLinkBond(int index)
        {
            // The index is forwarded without a range check.
            return PPPolymer_getLinkBond(this.m_handle, index);
        }

        public override int GetNumInternalAtoms()
        {
            return PPPolymer_getNumInternalAtoms(this.m_handle);
        }

        public override int[] GetInternalAtoms()
        {
            IntPtr atomIndicesPtr;
            int numAtomIndices;
            // Same pointer-and-count pattern as GetLinkBonds, applied to the internal atom
            // indices.
            PPPolymer_getInternalAtoms_JNA(this.m_handle, out atomIndicesPtr, out numAtomIndices);

            // read in the array...
            return NativeUtils.GetIntArrayFromIntPtr(atomIndicesPtr, numAtomIndices);
        }

        public override int GetInternalAtom(int index)
        {
            return PPPolymer_getInternalAtom(this.m_handle, index);
        }

        public override int GetNumBrackets()
        {
            return PPPolymer_getNumBrackets(this.m_handle);
        }

        public override double GetBracketX1(int index)
        {
            // None of the bracket getters check the index against GetNumBrackets.
            return PPPolymer_getBracketX1(this.m_handle, index);
		}

		public override double GetBracketX2(int index)
		{
			return PPPolymer_getBracketX2(this.m_handle, index);
		}

        public override double GetBracketY1(int index)
        {
            return PPPolymer_getBracketY1(this.m_handle, index);
        }

        public override double GetBracketY2(int index)
        {
            return PPPolymer_getBracketY2(this.m_handle, index);
        }

        public override void SetID(int id)
        {
            PPPolymer_setID(this.m_handle, id);
        }

        public override void SetParentID(int id)
        {
            PPPolymer_setParentID(this.m_handle, id);
        }

        public override void SetPolymerType(PolymerType type)
        {
            // The enum's underlying integer value is what the native side receives.
            int ptype = (int)type;
            PPPolymer_setPolymerType(this.m_handle, ptype);
        }

        public override void SetRepeatPattern(PolymerRepeatPattern pattern)
        {
            int prpattern = (int)pattern;
            PPPolymer_setRepeatPattern(this.m_handle, prpattern);
        }

        /// <summary>
        /// Pinning keeps the garbage collector from moving the array while native code reads it
        /// through the raw pointer. The length sent is the array's own Length, so an empty array
        /// sends a count of 0.
        /// </summary>
        public override void AddInternalAtoms(int[] atomIndices)
        {
            // Pin the atomIndices array so that it can be passed to native code
            GCHandle pinnedArray = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr pointerToAtomIndices = pinnedArray.AddrOfPinnedObject();

            try
            {
                // The native code reads the ints directly from the pinned managed memory.
                PPPolymer_addInternalAtoms(this.m_handle, pointerToAtomIndices, atomIndices.Length);
            }
            catch (Exception ex)
            {
                // Any managed exception raised during the call is rethrown as an SEHException.
                // Only the caught exception's message is carried into the new one.
                throw new SEHException("Failed to add atoms: " + ex.Message);
            }
            finally
            {
                // The pin is released in finally, on success and on failure alike. Otherwise the
                // array would stay fixed in memory.
                pinnedArray.Free();
            }
        }

        /// <summary>
        /// Adds one atom index at a time, with no pinning needed because an int is passed by value.
        /// </summary>
        public override void AddInternalAtom(int atom)
        {
            PPPolymer_addInternalAtom(this.m_handle, atom);
        }

        /// <summary>
        /// Uses the same pin, call, wrap and free sequence as AddInternalAtoms, applied to bond
        /// indices.
        /// </summary>
        public override void AddLinkBonds(int[] bondIndices)
        {
            // Pin the bondIndices array so that it can be passed to native code
            GCHandle pinnedArray = GCHandle.Alloc(bondIndices, GCHandleType.Pinned);
            IntPtr pointerToBondIndices = pinnedArray.AddrOfPinnedObject();

            try
            {
                PPPolymer_addLinkBonds(this.m_handle, pointerToBondIndices, bondIndices.Length);
            }
            catch (Exception ex)
            {
				// As in AddInternalAtoms, only the message of the caught exception survives.
				throw new SEHException("Failed to add bonds: " + ex.Message);
            }
            finally
            {
                // Frees the pin whether or not the native call failed.
                pinnedArray.Free();
            }
        }

        public override void AddLinkBond(int bond)
        {
            PPPolymer_addLinkBond(this.m_handle, bond);
        }

        public override void AddBracket(double x1, double y1, double x2, double y2)
        {
            // Coordinates are passed in x1, y1, x2, y2 order, which matches SetBracketCoordinates.
            PPPolymer_addBracket(this.m_handle, x1, y1, x2, y2);
        }

        public override void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2)
        {
            // The index selects which existing bracket to overwrite. It is not checked against
            // GetNumBrackets here.
            PPPolymer_setBracketCoordinates(this.m_handle, index, x1, y1, x2, y2);
        }

        public override void AddAutoBrackets(double paddingFactor)
        {
            // Native code computes and adds brackets itself, scaled by paddingFactor.
            PPPolymer_addAutoBrackets(this.m_handle, paddingFactor);
        }

        public override void ClearInternalAtoms()
        {
            // Clears only the internal atoms; link bonds and brackets are left untouched.
            PPPolymer_clearInternalAtoms(this.m_handle);
        }

		public override void ClearLinkBonds()
        {
            // Clears only the link bonds.
            PPPolymer_clearLinkBonds(this.m_handle);
        }

        #endregion

    }
}
