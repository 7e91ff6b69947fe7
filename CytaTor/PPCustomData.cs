/*
 * Wraps one native custom-data object from ppchemapi.dll through an integer handle that the
 * constructor obtains and Dispose releases. Every getter and setter passes m_handle to a matching
 * exported function. String getters receive a pointer and a byte count through out parameters and
 * pass both to NativeUtils.GetStringFromIntPtr. String setters send ANSI null-terminated strings,
 * and numbers and positions cross as ints and doubles directly. The object also holds a reference
 * to the PPMolecule it was created with until Dispose clears it.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{

    /// <summary>
    /// Implements the CustomData members as native calls. GetIsMatchable and SetIsMatchable are
    /// plain public methods, not overrides, so a call made through a CustomData reference does not
    /// reach them.
    /// </summary>
    internal class PPCustomData : CustomData
    {
        /// <summary>
        /// Positive while a native object is owned, and set to -1 by Dispose. Every native call
        /// below takes it as the first argument, so any member called after Dispose passes -1 to
        /// the library.
        /// </summary>
        private int m_handle;

        /// <summary>
        /// This create and destroy pair governs the native object's lifetime; only the constructor
        /// and Dispose call them.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_create();
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getName_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getValue_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getVariable_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern double PPCustomData_getX(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern double PPCustomData_getY(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern double PPCustomData_getZ(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_getNumOwners(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_getOwnerType(int handle, int ownerIndex);
        /// <summary>
        /// Unlike the other _JNA string getters this one returns an int and, like the other owner
        /// getters, takes the owner index.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_getOwnerSgroupType_JNA(int handle, int ownerIndex, out IntPtr outputData, out int outputDataSize);
        /// <summary>
        /// Takes the same owner position argument as PPCustomData_getOwnerType and returns the
        /// library's int for that owner.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_getOwnerIndex(int handle, int ownerIndex);
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_getID(int handle);
        /// <summary>
        /// Returns the flag as an int, which GetIsMatchable turns into a bool.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_getIsMatchable(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getQueryType_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getQueryOp_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getFieldType_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getUnits_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getDisplay_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getPlacement_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getDisplayUnits_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        /// <summary>
        /// The display character count comes back as text rather than a number, and
        /// SetNumDisplayChars likewise sends a string.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_getNumDisplayChars_JNA(int handle, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern int PPCustomData_getDisplayPos(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setDisplayPos(int handle, int displayPos);
        /// <summary>
        /// By default a C# bool parameter is marshalled as a 4-byte Win32 BOOL, so the native side
        /// receives 1 or 0, while the matching getter returns a plain int.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setIsMatchable(int handle, bool matchable);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setXYZ(int handle, double x, double y, double z);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_attachToAtom(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_attachToBond(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_attachToMolecule(int handle);
        /// <summary>
        /// LPStr makes the marshaller copy the string into a temporary null-terminated ANSI buffer
        /// that lasts only for the call. Characters outside the system code page may be replaced,
        /// and a null string is sent as a null pointer. Every string setter below follows the same
        /// pattern.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setName(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setValue(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setVariable(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setQueryType(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setQueryOp(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setFieldType(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setUnits(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setDisplay(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setPlacement(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setDisplayUnits(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("ppchemapi.dll")]
        private static extern void PPCustomData_setNumDisplayChars(int handle, [In][MarshalAs(UnmanagedType.LPStr)] string name);


        /// <summary>
        /// Holds a managed reference to the parent molecule for as long as this object has it, and
        /// Dispose clears it. The native calls in this class never receive it.
        /// </summary>
        private PPMolecule m_parentMolecule = null;

        /// <summary>
        /// Every construction creates a separate native object. The parent is only stored; the
        /// native create call takes no argument.
        /// </summary>
        public PPCustomData(PPMolecule parent)
        {
            m_handle = PPCustomData_create();
            m_parentMolecule = parent;
        }

        /// <summary>
        /// Runs Dispose when the garbage collector finalizes an undisposed object. Because Dispose
        /// leaves the handle at -1, finalizing an object that was already disposed makes no native
        /// call.
        /// </summary>
        ~PPCustomData()
        {
            Dispose();
        }

        /// <summary>
        /// Returns the raw handle so that other code can pass this object to native calls; after
        /// Dispose the value is -1.
        /// </summary>
        public int GetHandle()
        {
            return m_handle;
        }

        public override void Dispose()
        {
            // A handle of 0 or less is treated as owning no native object, so destroy is not
            // called for it.
            if (m_handle > 0)
                PPCustomData_destroy(m_handle);
            // Resetting the handle to -1 stops a second Dispose, such as the finalizer's after an
            // explicit call, from destroying the same handle twice.
            m_handle = -1;
            this.m_parentMolecule = null;
        }

        public override string GetName()
        {
            // The native call fills both out values, which go together to
            // NativeUtils.GetStringFromIntPtr. Every string getter in this class follows this
            // pattern.
            PPCustomData_getName_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetValue()
        {
            PPCustomData_getValue_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetVariable()
        {
            PPCustomData_getVariable_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Each coordinate is read with its own native call, while SetXYZ writes all three at once.
        /// </summary>
        public override double GetX()
        {
            return PPCustomData_getX(m_handle);
        }

        public override double GetY()
        {
            return PPCustomData_getY(m_handle);
        }

        public override double GetZ()
        {
            return PPCustomData_getZ(m_handle);
        }

        /// <summary>
        /// The count returned here is the number of owner positions that GetOwnerType,
        /// GetOwnerSgroupType and GetOwnerIndex can be asked about.
        /// </summary>
        public override int GetNumOwners()
        {
            return PPCustomData_getNumOwners(m_handle);
        }

        /// <summary>
        /// Passes the owner position through unchanged; no bounds check is made on the managed
        /// side.
        /// </summary>
        public override int GetOwnerType(int ownerIndex)
        {
            return PPCustomData_getOwnerType(m_handle, ownerIndex);
        }

        public override string GetOwnerSgroupType(int ownerIndex)
        {
            // Only the pointer and size outputs are used to build the string, as in the other
            // string getters.
            PPCustomData_getOwnerSgroupType_JNA(m_handle, ownerIndex, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override int GetOwnerIndex(int ownerIndex)
        {
            return PPCustomData_getOwnerIndex(m_handle, ownerIndex);
        }

        public override int GetID()
        {
            return PPCustomData_getID(m_handle);
        }

        public bool GetIsMatchable()
        {
            // The native truth value is an int: 0 gives false and any other value, for example 1
            // or -1, gives true.
            int matchable = PPCustomData_getIsMatchable(m_handle);
            return matchable != 0;
        }

        public override string GetQueryType()
        {
            PPCustomData_getQueryType_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetQueryOp()
        {
            PPCustomData_getQueryOp_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetFieldType()
        {
            PPCustomData_getFieldType_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetUnits()
        {
            PPCustomData_getUnits_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetDisplay()
        {
            PPCustomData_getDisplay_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetPlacement()
        {
            PPCustomData_getPlacement_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        public override string GetDisplayUnits()
        {
            PPCustomData_getDisplayUnits_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Returns the count as the library's text, not as a parsed number.
        /// </summary>
        public override string GetNumDisplayChars()
        {
            PPCustomData_getNumDisplayChars_JNA(m_handle, out IntPtr outputData, out Int32 outputDataSize);
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }


        public override int GetDisplayPos()
        {
            return PPCustomData_getDisplayPos(m_handle);
        }

        /// <summary>
        /// The id is passed through unchanged, and GetID reads it back from the native object.
        /// </summary>
        public override void SetID(int id)
        {
            PPCustomData_setID(m_handle, id);
        }

        public override void SetDisplayPos(int displayPos)
        {
            PPCustomData_setDisplayPos(m_handle, displayPos);
        }

        /// <summary>
        /// The bool is sent as 1 or 0, and GetIsMatchable turns the stored int back into a bool.
        /// </summary>
        public void SetIsMatchable(bool matchable)
        {
            PPCustomData_setIsMatchable(m_handle, matchable);
        }

        /// <summary>
        /// One native call sets x, y and z together, so there is no setter for a single coordinate.
        /// To change only one, read the other two with GetX, GetY or GetZ and pass them back.
        /// </summary>
        public override void SetXYZ(double x, double y, double z)
        {
            PPCustomData_setXYZ(m_handle, x, y, z);
        }

        /// <summary>
        /// The index goes to the native library as it is, with no range check on the managed side.
        /// AttachToBond works the same way for bonds.
        /// </summary>
        public override void AttachToAtom(int index)
        {
            PPCustomData_attachToAtom(m_handle, index);
        }

        public override void AttachToBond(int index)
        {
            PPCustomData_attachToBond(m_handle, index);
        }

        /// <summary>
        /// Unlike AttachToAtom and AttachToBond, this method takes no index.
        /// </summary>
        public override void AttachToMolecule()
        {
            PPCustomData_attachToMolecule(m_handle);
        }

        /// <summary>
        /// The native setters return nothing and take no exception handle, so these setters cannot
        /// report a native failure to the caller.
        /// </summary>
        public override void SetName(string name)
        {
            PPCustomData_setName(m_handle, name);
        }
        public override void SetValue(string value)
        {
            PPCustomData_setValue(m_handle, value);
        }
        public override void SetVariable(string variable)
        {
            PPCustomData_setVariable(m_handle, variable);
        }
        public override void SetQueryType(string queryType)
        {
            PPCustomData_setQueryType(m_handle, queryType);
        }

        public override void SetQueryOp(string queryOp)
        {
            PPCustomData_setQueryOp(m_handle, queryOp);

        }

        public override void SetFieldType(string fieldType)
        {
            PPCustomData_setFieldType(m_handle, fieldType);
        }

        public override void SetUnits(string units)
        {
            PPCustomData_setUnits(m_handle, units);
        }

        public override void SetDisplay(string display)
        {
            PPCustomData_setDisplay(m_handle, display);
        }

        public override void SetPlacement(string placement)
        {
            PPCustomData_setPlacement(m_handle, placement);
        }

        public override void SetDisplayUnits(string displayUnits)
        {
            PPCustomData_setDisplayUnits(m_handle, displayUnits);
        }

        /// <summary>
        /// Takes the count as a string, matching what GetNumDisplayChars returns.
        /// </summary>
        public override void SetNumDisplayChars(string numDisplayChars)
        {
            PPCustomData_setNumDisplayChars(m_handle, numDisplayChars);
        }
    }
}
