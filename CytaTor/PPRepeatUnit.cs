/*
 * Wraps a native repeat-unit object from ppchemapi behind the abstract RepeatUnit API. A
 * PPRepeatUnit is created for a parent PPMolecule, but that parent is stored only on the managed
 * side and is never passed to the native create call. Scalar getters and setters forward the
 * handle directly. List getters receive a native pointer and count and convert them through
 * NativeUtils. The array setters pin the managed array for the length of the call. Enum values
 * cross the boundary as plain ints, and the handle is destroyed at most once, by Dispose or by the
 * finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    internal class PPRepeatUnit : RepeatUnit
    {
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_create();
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getNumInternalBonds(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getNumInternalAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getNumLinkBonds(int handle);

        /// <summary>
        /// These variants return their results through out parameters as a raw pointer plus an
        /// element count, which the managed getters then turn into arrays.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_getInternalAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_getInternalBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_getLinkBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);

        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getInternalAtom(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getInternalBond(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getLinkBond(int handle, int index);

        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_hasMultiplier(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getMinRepeat(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getMaxRepeat(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getRepetitionType(int handle);

        /// <summary>
        /// Bracket coordinates are addressed by bracket index, while getBracketType takes only the
        /// handle, so the bracket type applies to the whole repeat unit.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getNumBrackets(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern double PPRepeatUnit_getBracketX1(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern double PPRepeatUnit_getBracketX2(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern double PPRepeatUnit_getBracketY1(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern double PPRepeatUnit_getBracketY2(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getBracketType(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getID(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPRepeatUnit_getParentID(int handle);

        /// <summary>
        /// The multiplier comes back the same way, as a pointer plus a length, rather than as a
        /// marshaled string.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_getMultiplier_JNA(int handle, out IntPtr multiplierStr, out int multiplierStrLen);


        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_setID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_setParentID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_addInternalAtoms(int handle, IntPtr atomIndices, int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_addInternalAtom(int handle, int atom);

        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_addLinkBonds(int handle, IntPtr linkBondIndices, int numLinkBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_addLinkBond(int handle, int bond);

        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_setMinRepeat(int handle, int min);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_setMaxRepeat(int handle, int max);
        /// <summary>
        /// The string is marshaled as a null-terminated ANSI string, and the length passed
        /// alongside it is supplied by the caller.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_setMultiplier(int handle,
                        [MarshalAs(UnmanagedType.LPStr), In] string multiplierStr,
                        int multiplierStrLen);

        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_setRepetitionType(int handle, int type);

        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_addBracket(int handle, double x1, double y1, double x2, double y2);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_addAutoBrackets(int handle, double paddingFactor);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_setBracketCoordinates(int handle, int index, double x1, double y1, double x2, double y2);

        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_clearInternalAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPRepeatUnit_clearLinkBonds(int handle);

        /// <summary>
        /// Native repeat-unit handle: positive while the native object exists, and -1 after
        /// Dispose.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Back-reference returned by GetMolecule; it is set only by the constructor and cleared by
        /// Dispose.
        /// </summary>
        private PPMolecule m_parentMolecule = null;

        public PPRepeatUnit(PPMolecule parent)
        {
            m_handle = PPRepeatUnit_create();
            // The parent is kept as given, so it may be null; nothing here registers the unit with
            // the parent's native object.
            m_parentMolecule = parent;
        }
        /// <summary>
        /// Destroy the repeat unit when garbage collecting
        /// </summary>
        ~PPRepeatUnit()
        {
            // The finalizer reuses Dispose, and the handle guard there stops the native object
            // from being destroyed a second time.
            Dispose();
        }

        public int GetHandle()
        {
            return m_handle;
        }

        public override void Dispose()
        {
            // Handles of zero or less are never passed to destroy.
            if (m_handle > 0)
                PPRepeatUnit_destroy(m_handle);

            m_handle = -1;
            // Dropping the parent reference means GetMolecule returns null after disposal.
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

        public override int[] GetInternalAtoms()
        {
            // The native call writes the pointer and count; the IntPtr.Zero initialiser only
            // satisfies definite assignment, because out parameters are always assigned by the
            // call.
            IntPtr tempIntPtr = IntPtr.Zero;
            int length;
            PPRepeatUnit_getInternalAtoms_JNA(m_handle, out tempIntPtr, out length);
            // NativeUtils turns the pointer and count into the managed int array that is returned;
            // the same pattern is used for internal bonds and link bonds.
            return NativeUtils.GetIntArrayFromIntPtr(tempIntPtr, length);
        }

        public override int[] GetInternalBonds()
        {
            IntPtr tempIntPtr = IntPtr.Zero;
            int length;
            PPRepeatUnit_getInternalBonds_JNA(m_handle, out tempIntPtr, out length);
            return NativeUtils.GetIntArrayFromIntPtr(tempIntPtr, length);
        }

        public override int[] GetLinkBonds()
        {
            IntPtr tempIntPtr = IntPtr.Zero;
            int length;
            PPRepeatUnit_getLinkBonds_JNA(m_handle, out tempIntPtr, out length);
            return NativeUtils.GetIntArrayFromIntPtr(tempIntPtr, length);
        }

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
            // Any nonzero native result counts as having a multiplier.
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

        public override RepetitionType GetRepetitionType()
        {
            int type = PPRepeatUnit_getRepetitionType(m_handle);
            // The cast does no range check, so an int outside the defined RepetitionType values
            // becomes an undefined enum value instead of throwing.
            return (RepetitionType)type;
        }

        public override int GetNumBrackets()
        {
            return PPRepeatUnit_getNumBrackets(m_handle);
        }

        /// <summary>
        /// The four coordinate getters each make a separate native call for the same bracket index;
        /// reading one bracket therefore takes four calls.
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

        public override BracketType GetBracketType()
        {
            int type = PPRepeatUnit_getBracketType(m_handle);
            // As with repetition type, unknown native values pass through as undefined BracketType
            // values.
            return (BracketType)type;
        }

        public override int GetID()
        {
            return PPRepeatUnit_getID(m_handle);
        }

        public override int GetParentID()
        {
            return PPRepeatUnit_getParentID(m_handle);
        }

        public override String GetMultiplier()
        {
            IntPtr tempIntPtr = IntPtr.Zero;
            int length;
            PPRepeatUnit_getMultiplier_JNA(m_handle, out tempIntPtr, out length);
            // The string is built from the native pointer and the reported length, not by scanning
            // for a terminator.
            return NativeUtils.GetStringFromIntPtr(tempIntPtr, length);
        }



        public override void SetID(int id)
        {
            PPRepeatUnit_setID(m_handle, id);
        }

        public override void SetParentID(int id)
        {
            PPRepeatUnit_setParentID(m_handle, id);
        }

        public override void AddInternalAtoms(int[] atomIndices)
        {
            // Pinning stops the garbage collector from moving the array while the native code
            // reads it through pAtoms; the address is valid only until gch.Free.
            GCHandle gch = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr pAtoms = gch.AddrOfPinnedObject();
            try
            {
                // The count passed is the managed array length, so an empty array sends zero
                // indices.
                PPRepeatUnit_addInternalAtoms(m_handle, pAtoms, atomIndices.Length);
            }
            catch (Exception e)
            {
                // Any managed exception raised by the call, including a missing native library, is
                // rethrown as SEHException with the original message only; the original exception
                // object is not attached.
                throw new SEHException("Failed to add atoms: " + e.Message);
            }
            finally
            {
                // Freeing in finally unpins the array whether the call succeeded or threw.
                gch.Free();
            }
        }

        public override void AddInternalAtom(int atom)
        {
            PPRepeatUnit_addInternalAtom(m_handle, atom);
        }


        public override void AddLinkBonds(int[] linkBondIndices)
        {
            // Same pinning and exception-wrapping pattern as AddInternalAtoms, applied to
            // link-bond indices.
            GCHandle gch = GCHandle.Alloc(linkBondIndices, GCHandleType.Pinned);
            IntPtr pLinkBonds = gch.AddrOfPinnedObject();
            try
            {
                PPRepeatUnit_addLinkBonds(m_handle, pLinkBonds, linkBondIndices.Length);
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to add link bonds: " + e.Message);
            }
            finally
            {
                gch.Free();
            }
        }

        public override void AddLinkBond(int bond)
        {
            PPRepeatUnit_addLinkBond(m_handle, bond);
        }


        public override void SetMinRepeat(int min)
        {
            PPRepeatUnit_setMinRepeat(m_handle, min);
        }

        public override void SetMaxRepeat(int max)
        {
            PPRepeatUnit_setMaxRepeat(m_handle, max);
        }

        public override void SetMultiplier(String multiplierStr)
        {
            // The length sent is the managed character count; a null string throws
            // NullReferenceException here before any native call.
            PPRepeatUnit_setMultiplier(m_handle, multiplierStr, multiplierStr.Length);
        }

        public override void SetRepetitionType(RepetitionType type)
        {
            // The enum goes across as its underlying integer value, which is the form
            // GetRepetitionType casts back.
            int typeInt = (int)type;
            PPRepeatUnit_setRepetitionType(m_handle, typeInt);
        }



        public override void AddBracket(double x1, double y1, double x2, double y2)
        {
            // Arguments are passed as corner pairs, x1, y1 then x2, y2, an order that differs from
            // the one-coordinate-at-a-time getters.
            PPRepeatUnit_addBracket(m_handle, x1, y1, x2, y2);
        }

        public override void AddAutoBrackets(double paddingFactor)
        {
            // The padding factor is passed through unchanged; the bracket geometry itself is
            // computed on the native side.
            PPRepeatUnit_addAutoBrackets(m_handle, paddingFactor);
        }

        public override void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2)
        {
            // The index selects an existing bracket, using the same indexing as the GetBracket
            // getters.
            PPRepeatUnit_setBracketCoordinates(m_handle, index, x1, y1, x2, y2);
        }

        public override void ClearInternalAtoms()
        {
            // Internal atoms and link bonds are cleared separately; neither clear call touches
            // brackets or repeat counts.
            PPRepeatUnit_clearInternalAtoms(m_handle);
        }
        public override void ClearLinkBonds()
        {
            PPRepeatUnit_clearLinkBonds(m_handle);
        }
    }
}
