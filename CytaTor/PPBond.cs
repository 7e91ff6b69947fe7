/*
 * Wraps one bond held by a native chemistry library behind the managed Bond API, identified by an
 * integer handle obtained at construction. Nearly every method passes m_handle to a matching
 * P/Invoke entry point and converts the result. Integers are cast to enums, nonzero integers
 * become true, and pointer-plus-length pairs become strings through NativeUtils. GetAtom1 and
 * GetAtom2 return fresh PPAtom wrappers tied to the same parent molecule, filled in by the native
 * side. Dispose runs either directly or from the finalizer; it releases the native bond, leaves
 * the handle at -1 and detaches the parent molecule.
 */
using System.Runtime.InteropServices;
using System;

namespace CytaTor
{
    internal class PPBond : Bond
    {
        /// <summary>
        /// Native identifier for the bond; it is positive while live and set to -1 by Dispose,
        /// after which every forwarding method passes -1 to the native side.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Molecule given to each PPAtom built by GetAtom1 and GetAtom2; Dispose sets it to null,
        /// so atoms fetched after disposal get a null parent.
        /// </summary>
        private PPMolecule m_parentMolecule;
        /// <summary>
        /// Lazily built wrapper for the bond's native property collection, cached so GetProperties
        /// returns the same object on every call.
        /// </summary>
        private PPPropertyCollection m_props = null;

        /// <summary>
        /// Allocates a new native bond; the parent is only stored for wrapping atoms and is not
        /// passed to the native create call.
        /// </summary>
        public PPBond(PPMolecule parent)
        {
            m_handle = PPBond_create();
            m_parentMolecule = parent;
        }

        /// <summary>
        /// Calls Dispose when the object is finalized, so the native bond is released even without
        /// an explicit Dispose; because Dispose resets the handle, an explicit Dispose followed by
        /// finalization destroys it only once.
        /// </summary>
        ~PPBond()
        {
            Dispose();
        }

        /// <summary>
        /// Lets other wrappers pass this bond to native calls; it returns -1 after Dispose.
        /// </summary>
        public int GetHandle()
        {
            return m_handle;
        }

        /// <summary>
        /// Destroys the native bond only for a positive handle, so a handle of 0, or the -1 left by
        /// an earlier call, skips the destroy step.
        /// </summary>
        public override void Dispose()
        {
            if (m_handle > 0)
                PPBond_destroy(m_handle);
            m_handle = -1;
            m_parentMolecule = null;
        }

        public override int GetIndexInMolecule()
        {
            return PPBond_getIndexInMolecule(m_handle);
        }

        /// <summary>
        /// Builds an empty PPAtom for the same parent and lets the native call write the bond's
        /// first atom into that atom's handle; each call yields a new wrapper object, so two calls
        /// return distinct instances.
        /// </summary>
        public override Atom GetAtom1()
        {
            PPAtom atom = new PPAtom(m_parentMolecule);
            PPBond_getAtom1(m_handle, atom.GetHandle());
            return atom;
        }

        /// <summary>
        /// Same pattern as GetAtom1, filling the new wrapper with the bond's second atom.
        /// </summary>
        public override Atom GetAtom2()
        {
            PPAtom atom = new PPAtom(m_parentMolecule);
            PPBond_getAtom2(m_handle, atom.GetHandle());
            return atom;
        }

        /// <summary>
        /// The native integer is cast straight to BondType with no range check, so an unknown code
        /// comes back as an undefined enum value rather than an error; the other getters below cast
        /// the same way.
        /// </summary>
        public override BondType GetBondType()
        {
            int type = PPBond_getType(m_handle);
            return (BondType)type;
        }

        public override void SetBondType(BondType type)
        {
            PPBond_setType(m_handle, (int)type);
        }

        public override CoordinationBondDisplay GetCoordinationBondDisplayType()
        {
            int type = PPBond_getCoordinationBondDisplayType(m_handle);
            return (CoordinationBondDisplay)type;
        }

        public override void SetCoordinationBondDisplayType(CoordinationBondDisplay displayType)
        {
            PPBond_setCoordinationBondDisplayType(m_handle, (int)displayType);
        }

        public override HydrogenBondDisplay GetHydrogenBondDisplayType()
        {
            int type = PPBond_getHydrogenBondDisplayType(m_handle);
            return (HydrogenBondDisplay)type;
        }

        public override void SetHydrogenBondDisplayType(HydrogenBondDisplay displayType)
        {
            PPBond_setHydrogenBondDisplayType(m_handle, (int)displayType);
        }

        public override BondStereo GetStereo()
        {
            int stereo = PPBond_getStereo(m_handle);
            return (BondStereo)stereo;
        }

        public override void SetStereo(BondStereo stereo)
        {
            PPBond_setStereo(m_handle, (int)stereo);
        }

        public override void InvertStereo()
        {
            PPBond_invertStereo(m_handle);
        }

        public override BondStereo GetStereoFromCoordinates()
        {
            int stereo = PPBond_getStereoFromCoordinates(m_handle);
            return (BondStereo)stereo;
        }

        /// <summary>
        /// Native functions report booleans as ints; any nonzero value counts as true.
        /// </summary>
        public override bool HasStereo()
        {
            return PPBond_hasStereo(m_handle) != 0;
        }

        /// <summary>
        /// The BondProperty value travels as its integer code; a nonzero reply means the bond has
        /// that property.
        /// </summary>
        public override bool Is(BondProperty bondProperty)
        {
            return PPBond_is(m_handle, (int)bondProperty) != 0;
        }

        /// <summary>
        /// The native call hands back a text pointer and its length, and NativeUtils builds the
        /// managed string from exactly that pair; GetTestDescription works the same way.
        /// </summary>
        public override string GetLabel()
        {
            IntPtr textBuffer;
            int textLength;
            PPBond_getLabel_JNA(m_handle, out textBuffer, out textLength);
            return NativeUtils.GetStringFromIntPtr(textBuffer, textLength);
        }

        /// <summary>
        /// The label is marshalled as LPStr, a null-terminated ANSI string, so characters outside
        /// the system ANSI code page are altered during conversion; AppendLabel marshals the same
        /// way.
        /// </summary>
        public override void SetLabel(string label)
        {
            PPBond_setLabel(m_handle, label);
        }

        public override void AppendLabel(string label)
        {
            PPBond_appendLabel(m_handle, label);
        }

        public override void RemoveLabel()
        {
            PPBond_removeLabel(m_handle);
        }

        /// <summary>
        /// The components are forwarded unchanged, with no clamping to any range on the managed
        /// side.
        /// </summary>
        public override void SetHighlightColor(int r, int g, int b)
        {
            PPBond_setHighlightColor(m_handle, r, g, b);
        }

        /// <summary>
        /// Returns a new three-element array in r, g, b order, filled by the native call through
        /// out parameters.
        /// </summary>
        public override int[] GetHighlightColor()
        {
            int[] color = new int[3];
            PPBond_getHighlightColor_JNA(m_handle, out color[0], out color[1], out color[2]);
            return color;
        }

        public override void ClearHighlightColor()
        {
            PPBond_clearHighlightColor(m_handle);
        }

        public override bool HasProperties()
        {
            return PPBond_hasProperties(m_handle) != 0;
        }

        /// <summary>
        /// The first call fetches the native property-collection handle and wraps it; later calls
        /// return the cached wrapper without asking the native side again.
        /// </summary>
        public override PropertyCollection GetProperties()
        {
            if (m_props == null)
            {
                int propertyHandle = PPBond_getProperties(m_handle);
                m_props = new PPPropertyCollection(propertyHandle);
            }
            return m_props;
        }

        public override int GetNumTests()
        {
            return PPBond_getNumTests(m_handle);
        }

        public override void ClearAllTests()
        {
            PPBond_clearAllTests(m_handle);
        }

        /// <summary>
        /// Tests are addressed by position, and testIndex here and in the methods below goes to the
        /// native side without a managed range check.
        /// </summary>
        public override void ClearTest(int testIndex)
        {
            PPBond_clearTest(m_handle, testIndex);
        }

        public override BondQueryTest GetTestType(int testIndex)
        {
            int test = PPBond_getTestType(m_handle, testIndex);
            return (BondQueryTest)test;
        }

        public override int GetTestFlags(int testIndex)
        {
            return PPBond_getTestFlags(m_handle, testIndex);
        }

        public override void AddTest(BondQueryTest testType)
        {
            PPBond_addTest(m_handle, (int)testType);
        }

        /// <summary>
        /// The flags are an opaque int forwarded as given.
        /// </summary>
        public override void AddTestWithFlags(BondQueryTest testType, int flags)
        {
            PPBond_addTestWithFlags(m_handle, (int)testType, flags);
        }

        public override void SetTestFlags(int testIndex, int flags)
        {
            PPBond_setTestFlags(m_handle, testIndex, flags);
        }

        public override string GetTestDescription(int testIndex)
        {
            IntPtr text;
            int textLength;
            PPBond_getTestDescription_JNA(m_handle, testIndex, out text, out textLength);
            return NativeUtils.GetStringFromIntPtr(text, textLength);
        }

        #region P/Invoke
        /// <summary>
        /// Every entry point takes the bond handle as its first argument, and boolean-like results
        /// come back as int.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_create();

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getIndexInMolecule(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getAtom1(int handle, int atom1Handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getAtom2(int handle, int atom2Handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getType(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_setType(int handle, int bondType);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getCoordinationBondDisplayType(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_setCoordinationBondDisplayType(int handle, int bondType);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getHydrogenBondDisplayType(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_setHydrogenBondDisplayType(int handle, int bondType);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getStereo(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_setStereo(int handle, int bondStereo);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_invertStereo(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getStereoFromCoordinates(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_hasStereo(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_is(int handle, int bondProperty);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_setLabel(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string label);

        /// <summary>
        /// outputData receives a native text pointer and outputDataSize its length, which GetLabel
        /// passes to NativeUtils.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getLabel_JNA(int handle, out IntPtr outputData, out int outputDataSize);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_appendLabel(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string label);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_removeLabel(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_setHighlightColor(int handle, int r, int g, int b);

        /// <summary>
        /// The three out parameters are written by the native side into the caller's array slots.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_getHighlightColor_JNA(int handle, out int r, out int g, out int b);

        [DllImport("ppchemapi.dll")]
        private static extern void PPBond_clearHighlightColor(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_hasProperties(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getProperties(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getNumTests(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_clearAllTests(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_clearTest(int handle, int testIndex);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getTestType(int handle, int testIndex);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getTestFlags(int handle, int testIndex);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_addTest(int handle, int testType);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_addTestWithFlags(int handle, int testType, int flags);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_setTestFlags(int handle, int testIndex, int flags);

        [DllImport("ppchemapi.dll")]
        private static extern int PPBond_getTestDescription_JNA(int handle, int textIndex, out IntPtr text, out int textLength);
        #endregion
    }
}
