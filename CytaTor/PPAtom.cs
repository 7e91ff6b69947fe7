/*
 * Exposes an atom held by the native ppchemapi.dll library through the managed Atom interface,
 * keeping only an integer handle to the native object and forwarding most overrides to a matching
 * P/Invoke export with that handle as first argument. The constructor allocates the native atom
 * and records the owning PPMolecule. Dispose frees the native atom and marks the wrapper with
 * handle -1, and the finalizer runs the same Dispose. Native ints come back as booleans when
 * nonzero or are cast straight to the Atom enums, and native strings are read through the _JNA
 * exports as a pointer plus size that NativeUtils turns into a string. Neighbouring atoms and
 * bonds come back as fresh wrappers whose handles the library fills in, and the property
 * collection is wrapped once and cached.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor {
    internal class PPAtom : Atom{
        /// <summary>
        /// Native handle of this atom: 0 before the constructor runs, the value returned by
        /// PPAtom_create afterwards, and -1 after Dispose. Only a positive value reaches
        /// PPAtom_destroy, so a second Dispose, or the finalizer running after an explicit Dispose,
        /// does not destroy the native atom twice.
        /// </summary>
        private int m_handle = 0;

        /// <summary>
        /// Each import binds by its own name to an export of ppchemapi.dll unless an EntryPoint is
        /// given, and each takes the atom's native handle as its first argument.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_create ();

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_destroy (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getIndexInMolecule (int handle);

        /// <summary>
        /// LPStr makes the marshaler pass a temporary null-terminated ANSI copy of the managed
        /// string, so characters outside the system code page may not survive the conversion.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setLabel (int handle, [In][MarshalAs(UnmanagedType.LPStr)] string label);

        //char * PPAtom_getLabel (int handle);
        [DllImport("ppchemapi.dll",EntryPoint="PPAtom_getLabel_JNA")]
        private static extern int PPAtom_getLabel_JNA (int handle, out IntPtr outputData, out int outputDataSize);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_appendLabel (int handle, [In][MarshalAs(UnmanagedType.LPStr)] string label);

        /// <summary>
        /// Like the other has, is and can exports, this returns an int that the wrapper reads as
        /// true when it is nonzero.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasLabel (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_removeLabel (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setHighlightColor (int handle, int r, int g, int b);

        /// <summary>
        /// The three out ints receive the red, green and blue components, and GetHighlightColor
        /// binds them directly to the slots of its result array.
        /// </summary>
        [DllImport("ppchemapi.dll", EntryPoint="PPAtom_getHighlightColor_JNA")]
        private static extern void PPAtom_getHighlightColor_JNA (int handle, [Out] out int r, [Out] out int g, [Out] out int b);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_clearHighlightColor (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumber (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setNumber (int handle, int number);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getMapping (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setMapping (int handle, int number);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumAtoms (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumBonds (int handle);

        /// <summary>
        /// The third argument is the handle of an atom wrapper the caller has already created;
        /// since the export returns nothing, the neighbour is delivered through that object.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_getAtom (int handle, int atomIndex, int atomHandle);

        /// <summary>
        /// GetBond passes a bond index and a PPBond handle here, whatever the parameter names say.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_getBond (int handle, int atomIndex, int atomHandle);

        /// <summary>
        /// Returns a bond handle, and FindBond reads zero as meaning the two atoms share no bond.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_findBond (int handle, int atom);

        /// <summary>
        /// Fills the PPBond whose handle is passed third with the bond joining this atom and the
        /// atom whose handle is passed second.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_getBondToOtherAtom (int handle, int atomHandle, int bondHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getType (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setType (int handle, int number);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setNonStandardType (int handle, [In][MarshalAs(UnmanagedType.LPStr)] string label);

        //char * PPAtom_getNonStandardType (int handle);
        [DllImport("ppchemapi.dll",EntryPoint="PPAtom_getNonStandardType_JNA")]
        private static extern int PPAtom_getNonStandardType_JNA (int handle, out IntPtr outputData, out int outputDataSize);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasNonStandardType (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getElementNumber (int handle);

        /// <summary>
        /// UnmanagedType.Bool sends the flag as a 4-byte Win32 BOOL rather than a single byte; the
        /// same holds for PPAtom_estimateNumImplicitHydrogens.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getSumBondOrder (int handle, [MarshalAs (UnmanagedType.Bool)] bool useAromatic);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getCharge (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setCharge (int handle, int number);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getRadical (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setRadical (int handle, int number);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getHybridization (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setHybridization (int handle, int number);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getWeight (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setWeight (int handle, double weight);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getAtomicWeight (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getMostCommonIsotopeWeight (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setStereo (int handle, int number);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getVDWRadius (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getCovalentRadius (int handle);

        /// <summary>
        /// GetValence hands its minValence argument to this export unchanged.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getValence (int handle, int minValence);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_isLegalValence (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumHydrogens (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumExplicitHydrogens (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumImplicitHydrogens (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setNumImplicitHydrogens (int handle, int n);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_estimateNumImplicitHydrogens (int handle, [MarshalAs (UnmanagedType.Bool)] bool useAromatic);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumUserDefinedImplicitHydrogens (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumLonePairs (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumLonePairsForDraw (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumPiElectrons (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getX (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getY (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern double PPAtom_getZ (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setXYZ (int handle, double x, double y, double z);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_invertStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_clearStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getStereoFromCoordinates (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_canHaveStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasPseudoStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasUnknownPseudoStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasMesoStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_is (int handle, int atomProperty);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setEnhancedStereoType (int handle, int type);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setEnhancedStereoGroup (int handle, int n);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getEnhancedStereoType (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getEnhancedStereoGroup (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasEnhancedStereo (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getChirality (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getSymmetryClass (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getCanonicalIndex (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_hasProperties (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getProperties (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getNumTests (int handle);

        /// <summary>
        /// The clear and set-test exports return an int that the wrappers below discard.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_clearAllTests (int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_clearTest (int handle, int testIndex);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getTestType (int handle, int testIndex);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getTestNumber (int handle, int testIndex);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_getTestNumber2 (int handle, int testIndex);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_addTest (int handle, int testType);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_addTestNumber (int handle, int testType, int number1);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_addTestRange (int handle, int testType, int number1, int number2);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_addTestString (int handle, int testType, [In][MarshalAs(UnmanagedType.LPStr)] string str);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_setTestNumber (int handle, int testIndex, int number);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_setTestNumber2 (int handle, int testIndex, int number2);

        [DllImport("ppchemapi.dll")]
        private static extern int PPAtom_setTestRange (int handle, int testIndex, int number, int number2);

        [DllImport("ppchemapi.dll")]
        private static extern void PPAtom_setTestString (int handle, int testIndex, [In][MarshalAs(UnmanagedType.LPStr)] string str);

        //char * PPAtom_getTestDescription (int handle, int textIndex);
        [DllImport("ppchemapi.dll",EntryPoint="PPAtom_getTestDescription_JNA")]
        private static extern int PPAtom_getTestDescription_JNA (int handle, int textIndex, out IntPtr text, out int textLength);

        //char * PPAtom_getTestString (int handle, int testIndex);
        [DllImport("ppchemapi.dll",EntryPoint="PPAtom_getTestString_JNA")]
        private static extern int PPAtom_getTestString_JNA (int handle, int textIndex, out IntPtr str, out int strLength);

        /// <summary>
        /// Parent molecule given to the constructor and passed on to every atom or bond wrapper
        /// this atom creates, so they report the same molecule; Dispose clears it.
        /// </summary>
        private PPMolecule m_parentMolecule = null;
        /// <summary>
        /// Wrapper for the native property collection, built on the first GetProperties call and
        /// returned by every later one.
        /// </summary>
        private PPPropertyCollection m_props = null;

        //***************************************
        //  Constructor and Destructors
        //***************************************
        public PPAtom(PPMolecule parent) {
            // Allocates a new native atom that this wrapper owns and releases in Dispose.
            m_handle = PPAtom_create();
            // Stored without checks, so a null parent makes GetMolecule return null and propagates
            // to the wrappers from GetAtom, GetBond and FindBond.
            m_parentMolecule = parent;
        }

        //~PPAtom ();
        ~PPAtom() {
            // Runs on the finalizer thread when the wrapper is collected, so a wrapper never
            // disposed still reaches PPAtom_destroy there if its handle is positive.
            this.Dispose();
        }

        //***************************************
        //  Manually written wrapper code
        //***************************************
        public int GetHandle() {
            // Lets other wrappers hand this atom to native calls, as FindBond does for its
            // argument and GetAtom does for the atom it is about to fill.
            return m_handle;
        }

        //***************************************
        //  Wrapping for Atom::InterfaceClass
        //***************************************

        //void Dispose ();
        public override void Dispose() {
            // A handle of 0 or less is treated as not owning a native atom and is not destroyed.
            if (m_handle > 0) {
                PPAtom_destroy(m_handle);
            }
            // Set even when nothing was destroyed, so later calls on this wrapper pass -1 to the
            // native library.
            m_handle = -1;
            // After this, GetMolecule returns null.
            m_parentMolecule = null;
        }

        //Molecule * GetMolecule ();
        public override Molecule GetMolecule() {
            return m_parentMolecule;
        }

        //int GetIndexInMolecule ();
        public override int GetIndexInMolecule() {
            // The index comes from the native atom, not from any list held on the managed side.
            return PPAtom_getIndexInMolecule(m_handle);
        }

        //void SetLabel (char * label);
        public override void SetLabel(string label) {
            PPAtom_setLabel(m_handle, label);
        }

        //char * GetLabel ();
        public override string GetLabel() {
            IntPtr outputData;
            Int32 outputDataSize;
            // The int result is ignored; the export reports the label as a pointer and a byte
            // count through the two out parameters.
            PPAtom_getLabel_JNA(m_handle, out outputData, out outputDataSize);
            // Converts the native buffer of outputDataSize bytes at outputData into a managed
            // string.
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        //void AppendLabel (char * label);
        public override void AppendLabel(string label) {
            PPAtom_appendLabel(m_handle, label);
        }

        //bool HasLabel ();
        public override bool HasLabel() {
            // Any nonzero native result counts as having a label.
            return (PPAtom_hasLabel(m_handle) != 0);
        }

        //void RemoveLabel ();
        public override void RemoveLabel() {
            PPAtom_removeLabel(m_handle);
        }

        //void SetHighlightColor (int r, int g, int b);
        public override void SetHighlightColor(int r, int g, int b) {
            PPAtom_setHighlightColor(m_handle, r, g, b);
        }

        //void GetHighlightColor (int * r, int * g, int * b);
        public override int[] GetHighlightColor() {
            // Three slots in red, green, blue order, matching the arguments of SetHighlightColor.
            int[] toReturn = new int[3];
            // The out parameters point directly into the array, so the native call fills the
            // returned array in place.
            PPAtom_getHighlightColor_JNA(m_handle, out toReturn[0], out toReturn[1], out toReturn[2]);
            return toReturn;
        }

        //void ClearHighlightColor ();
        public override void ClearHighlightColor() {
            PPAtom_clearHighlightColor(m_handle);
        }

        //int GetNumber ();
        public override int GetNumber() {
            return PPAtom_getNumber(m_handle);
        }

        //void SetNumber (int number);
        public override void SetNumber(int number) {
            PPAtom_setNumber(m_handle, number);
        }

        //int GetMapping ();
        public override int GetMapping() {
            return PPAtom_getMapping(m_handle);
        }

        //void SetMapping (int number);
        public override void SetMapping(int number) {
            PPAtom_setMapping(m_handle, number);
        }

        //int GetNumAtoms ();
        public override int GetNumAtoms() {
            return PPAtom_getNumAtoms(m_handle);
        }

        //int GetNumBonds ();
        public override int GetNumBonds() {
            return PPAtom_getNumBonds(m_handle);
        }

        //Atom * GetAtom (int atomIndex);
        public override Atom GetAtom(int atomIndex) {
            // The new wrapper allocates its own native atom in its constructor, and the native
            // call fills it with the neighbour at atomIndex. Each call therefore returns a
            // distinct wrapper owning a distinct native object, even for the same index, and each
            // is released by its own Dispose or finalizer.
            PPAtom toReturn = new PPAtom(m_parentMolecule);
            PPAtom_getAtom(m_handle, atomIndex, toReturn.GetHandle());
            return toReturn;
        }

        //Bond * GetBond (int bondIndex);
        public override Bond GetBond(int bondIndex) {
            // The PPBond is built with the same parent molecule, and its handle is passed for the
            // native call to fill with the bond at bondIndex.
            PPBond toReturn = new PPBond(m_parentMolecule);
            PPAtom_getBond(m_handle, bondIndex, toReturn.GetHandle());
            return toReturn;
        }

        //Bond * FindBond (Atom * atom);
        public override Bond FindBond(Atom atom) {
            // Stays null when the two atoms share no bond.
            PPBond toReturn = null;
            // Only a PPAtom carries a native handle, so any other Atom type throws
            // InvalidCastException here, and a null atom throws NullReferenceException on the next
            // line.
            PPAtom otherAtom = (PPAtom)atom;
            // First call only tests whether a bond exists; the returned handle is used solely for
            // the zero check.
            int bondHandle = PPAtom_findBond(m_handle, otherAtom.GetHandle());
            if (bondHandle != 0) {
                toReturn = new PPBond(m_parentMolecule);
                // Second call fills the new wrapper with the bond, so a bond wrapper is created
                // only when one exists.
                PPAtom_getBondToOtherAtom(m_handle, otherAtom.GetHandle(), toReturn.GetHandle());
            }
            return toReturn;
        }

        //Bond * GetBond (Atom * atom);
        public override Bond GetBond(Atom atom) {
            // Same lookup as FindBond, but a missing bond becomes an exception instead of a null
            // result.
            Bond toReturn = FindBond(atom);
            // ExternalException comes from System.Runtime.InteropServices and carries only this
            // message.
            if (toReturn == null) throw new ExternalException("Cannot find bond to atom");
            return toReturn;
        }

        //AtomType GetAtomType ();
        public override Atom.AtomType GetAtomType() {
            int v = PPAtom_getType(m_handle);
            // The cast accepts any int, so a native value with no matching AtomType member passes
            // through as an undefined enum value; the other enum getters behave the same way.
            return (AtomType)v;
        }

        //void SetAtomType (AtomType number);
        public override void SetAtomType(Atom.AtomType type) {
            // The enum is sent as its underlying int, so its numeric values must match what the
            // native library expects.
            PPAtom_setType(m_handle, ((int)type));
        }

        //void SetNonStandardType (char * label);
        public override void SetNonStandardType(string label) {
            PPAtom_setNonStandardType(m_handle, label);
        }

        //char * GetNonStandardType ();
        public override string GetNonStandardType() {
            IntPtr outputData;
            Int32 outputDataSize;
            PPAtom_getNonStandardType_JNA(m_handle, out outputData, out outputDataSize);
            // Same pointer-plus-size read as GetLabel, with the int result ignored.
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        //bool HasNonStandardType ();
        public override bool HasNonStandardType() {
            return (PPAtom_hasNonStandardType(m_handle) != 0);
        }

        //int GetElementNumber ();
        public override int GetElementNumber() {
            return PPAtom_getElementNumber(m_handle);
        }

        //int GetSumBondOrder ();
        public override int GetSumBondOrder() {
            // Always asks the native library not to use aromatic bond orders.
            return PPAtom_getSumBondOrder(m_handle, false);
        }

        //int GetCharge ();
        public override int GetCharge() {
            return PPAtom_getCharge(m_handle);
        }

        //void SetCharge (int number);
        public override void SetCharge(int number) {
            PPAtom_setCharge(m_handle, number);
        }

        //int GetRadical ();
        public override int GetRadical() {
            return PPAtom_getRadical(m_handle);
        }

        //void SetRadical (int number);
        public override void SetRadical(int number) {
            PPAtom_setRadical(m_handle, number);
        }

        //HybridizationType GetHybridization ();
        public override Atom.HybridizationType GetHybridization() {
            int v = PPAtom_getHybridization(m_handle);
            // Cast without range checking, like GetAtomType.
            return (HybridizationType)v;
        }

        //double GetWeight ();
        public override double GetWeight() {
            return PPAtom_getWeight(m_handle);
        }

        //void SetWeight (double weight);
        public override void SetWeight(double weight) {
            PPAtom_setWeight(m_handle, weight);
        }

        //double GetAtomicWeight ();
        public override double GetAtomicWeight() {
            return PPAtom_getAtomicWeight(m_handle);
        }

        //double GetMostCommonIsotopeWeight ();
        public override double GetMostCommonIsotopeWeight() {
            return PPAtom_getMostCommonIsotopeWeight(m_handle);
        }

        //AtomStereo GetStereo ();
        public override Atom.AtomStereo GetStereo() {
            int v = PPAtom_getStereo(m_handle);
            return (AtomStereo)v;
        }

        //void SetStereo (AtomStereo number);
        public override void SetStereo(Atom.AtomStereo stereo) {
            // Sends the enum's underlying int to the native atom.
            PPAtom_setStereo(m_handle, ((int)stereo));
        }

        //double GetVDWRadius ();
        public override double GetVDWRadius() {
            return PPAtom_getVDWRadius(m_handle);
        }

        //double GetCovalentRadius ();
        public override double GetCovalentRadius() {
            return PPAtom_getCovalentRadius(m_handle);
        }

        //int GetValence (int minValence=0);
        public override int GetValence(int minValence) {
            // Callers must supply minValence explicitly.
            return PPAtom_getValence(m_handle, minValence);
        }

        //bool IsLegalValence ();
        public override bool IsLegalValence() {
            return (PPAtom_isLegalValence(m_handle) != 0);
        }

        //int GetNumHydrogens ();
        public override int GetNumHydrogens() {
            return PPAtom_getNumHydrogens(m_handle);
        }

        //int GetNumExplicitHydrogens ();
        public override int GetNumExplicitHydrogens() {
            return PPAtom_getNumExplicitHydrogens(m_handle);
        }

        //int GetNumImplicitHydrogens ();
        public override int GetNumImplicitHydrogens() {
            return PPAtom_getNumImplicitHydrogens(m_handle);
        }

        //void SetNumImplicitHydrogens (int n);
        public override void SetNumImplicitHydrogens(int n) {
            PPAtom_setNumImplicitHydrogens(m_handle, n);
        }

        //int EstimateNumImplicitHydrogens ();
        public override int EstimateNumImplicitHydrogens() {
            // Estimates with useAromatic false, as GetSumBondOrder does.
            return PPAtom_estimateNumImplicitHydrogens(m_handle, false);
        }

        //int GetNumUserDefinedImplicitHydrogens ();
        public override int GetNumUserDefinedImplicitHydrogens() {
            return PPAtom_getNumUserDefinedImplicitHydrogens(m_handle);
        }

        //int GetNumLonePairs ();
        public override int GetNumLonePairs() {
            return PPAtom_getNumLonePairs(m_handle);
        }

        //int GetNumLonePairsForDraw ();
        public override int GetNumLonePairsForDraw() {
            return PPAtom_getNumLonePairsForDraw(m_handle);
        }

        //int GetNumPiElectrons ();
        public override int GetNumPiElectrons() {
            return PPAtom_getNumPiElectrons(m_handle);
        }

        //double GetX ();
        public override double GetX() {
            return PPAtom_getX(m_handle);
        }

        //double GetY ();
        public override double GetY() {
            return PPAtom_getY(m_handle);
        }

        //double GetZ ();
        public override double GetZ() {
            return PPAtom_getZ(m_handle);
        }

        //void SetXYZ (double x, double y, double z);
        public override void SetXYZ(double x, double y, double z) {
            // All three coordinates are set in one native call; there is no setter for a single
            // axis.
            PPAtom_setXYZ(m_handle, x, y, z);
        }

        //void InvertStereo ();
        public override void InvertStereo() {
            PPAtom_invertStereo(m_handle);
        }

        //void ClearStereo ();
        public override void ClearStereo() {
            PPAtom_clearStereo(m_handle);
        }

        //AtomStereo GetStereoFromCoordinates ();
        public override Atom.AtomStereo GetStereoFromCoordinates() {
            int v = PPAtom_getStereoFromCoordinates(m_handle);
            // The stereo value is only returned; this method does not store it with SetStereo.
            return (AtomStereo)v;
        }

        //bool CanHaveStereo ();
        public override bool CanHaveStereo() {
            return (PPAtom_canHaveStereo(m_handle) != 0);
        }

        //bool HasStereo ();
        public override bool HasStereo() {
            return (PPAtom_hasStereo(m_handle) != 0);
        }

        //bool HasPseudoStereo ();
        public override bool HasPseudoStereo() {
            return (PPAtom_hasPseudoStereo(m_handle) != 0);
        }

        //bool HasUnknownPseudoStereo ();
        public override bool HasUnknownPseudoStereo() {
            return (PPAtom_hasUnknownPseudoStereo(m_handle) != 0);
        }

        //bool HasMesoStereo ();
        public override bool HasMesoStereo() {
            return (PPAtom_hasMesoStereo(m_handle) != 0);
        }

        //bool Is (AtomProperty atomProp);
        public override bool Is(Atom.AtomProperty atomProp) {
            // The property enum is sent as its int value, and a nonzero reply means the atom has
            // that property.
            return (PPAtom_is(m_handle, ((int)atomProp)) != 0);
        }

        //void SetEnhancedStereoType (EnhancedStereoType type);
        public override void SetEnhancedStereoType(Atom.EnhancedStereoType type) {
            // Sends the enum's int value; the group number is set separately through
            // SetEnhancedStereoGroup.
            PPAtom_setEnhancedStereoType(m_handle, ((int)type));
        }

        //void SetEnhancedStereoGroup (int n);
        public override void SetEnhancedStereoGroup(int n) {
            PPAtom_setEnhancedStereoGroup(m_handle, n);
        }

        //EnhancedStereoType GetEnhancedStereoType ();
        public override Atom.EnhancedStereoType GetEnhancedStereoType() {
            int v = PPAtom_getEnhancedStereoType(m_handle);
            return (EnhancedStereoType)v;
        }

        //int GetEnhancedStereoGroup ();
        public override int GetEnhancedStereoGroup() {
            return PPAtom_getEnhancedStereoGroup(m_handle);
        }

        //bool HasEnhancedStereo ();
        public override bool HasEnhancedStereo() {
            return (PPAtom_hasEnhancedStereo(m_handle) != 0);
        }

        //Chirality GetChirality ();
        public override Atom.Chirality GetChirality() {
            int v = PPAtom_getChirality(m_handle);
            return (Chirality)v;
        }

        //int GetSymmetryClass ();
        public override int GetSymmetryClass() {
            return PPAtom_getSymmetryClass(m_handle);
        }

        //int GetCanonicalIndex ();
        public override int GetCanonicalIndex() {
            return PPAtom_getCanonicalIndex(m_handle);
        }

        //bool HasProperties ();
        public override bool HasProperties() {
            return (PPAtom_hasProperties(m_handle) != 0);
        }

        //PropertyCollection * GetProperties ();
        public override PropertyCollection GetProperties() {
            // The native collection is fetched and wrapped only on the first call.
            if (m_props == null) {
                int handle = PPAtom_getProperties(m_handle);
                // Later calls return this same wrapper without asking the native atom again.
                m_props = new PPPropertyCollection(handle);
            }
            return m_props;
        }

        //int GetNumTests ();
        public override int GetNumTests() {
            return PPAtom_getNumTests(m_handle);
        }

        //void ClearAllTests ();
        public override void ClearAllTests() {
            PPAtom_clearAllTests(m_handle);
        }

        //void ClearTest (int testIndex);
        public override void ClearTest(int testIndex) {
            // The native int result is discarded, so an index with no test gives no signal here.
            PPAtom_clearTest(m_handle, testIndex);
        }

        //AtomQueryTest GetTestType (int testIndex);
        public override Atom.AtomQueryTest GetTestType(int testIndex) {
            int v = PPAtom_getTestType(m_handle, testIndex);
            // The native test type is cast without checking that it names an AtomQueryTest member.
            return (AtomQueryTest)v;
        }

        //int GetTestNumber (int testIndex);
        public override int GetTestNumber(int testIndex) {
            return PPAtom_getTestNumber(m_handle, testIndex);
        }

        //int GetTestNumber2 (int testIndex);
        public override int GetTestNumber2(int testIndex) {
            return PPAtom_getTestNumber2(m_handle, testIndex);
        }

        //void AddTest (AtomQueryTest testType);
        public override void AddTest(Atom.AtomQueryTest testType) {
            // AddTest, AddTestNumber, AddTestRange and AddTestString differ only in how many
            // operands they send with the test type.
            PPAtom_addTest(m_handle, ((int)testType));
        }

        //void AddTestNumber (AtomQueryTest testType, int number1);
        public override void AddTestNumber(Atom.AtomQueryTest testType, int number1) {
            PPAtom_addTestNumber(m_handle, ((int)testType), number1);
        }

        //void AddTestRange (AtomQueryTest testType, int number1, int number2);
        public override void AddTestRange(Atom.AtomQueryTest testType, int number1, int number2) {
            // number1 and number2 are forwarded in the given order without being compared.
            PPAtom_addTestRange(m_handle, ((int)testType), number1, number2);
        }

        //void AddTestString (AtomQueryTest testType, char * str);
        public override void AddTestString(Atom.AtomQueryTest testType, string str) {
            PPAtom_addTestString(m_handle, ((int)testType), str);
        }

        //void SetTestNumber (int testIndex, int number);
        public override void SetTestNumber(int testIndex, int number) {
            // The native int result is discarded.
            PPAtom_setTestNumber(m_handle, testIndex, number);
        }

        //void SetTestNumber2 (int testIndex, int number2);
        public override void SetTestNumber2(int testIndex, int number2) {
            PPAtom_setTestNumber2(m_handle, testIndex, number2);
        }

        //void SetTestRange (int testIndex, int number, int number2);
        public override void SetTestRange(int testIndex, int number1, int number2) {
            // Both bounds go to the native test at testIndex in one call.
            PPAtom_setTestRange(m_handle, testIndex, number1, number2);
        }

        //void SetTestString (int testIndex, char * str);
        public override void SetTestString(int testIndex, string str) {
            PPAtom_setTestString(m_handle, testIndex, str);
        }

        //char * GetTestDescription (int testIndex);
        public override string GetTestDescription(int testIndex) {
            IntPtr outputData;
            Int32 outputDataSize;
            // Same pointer-plus-size read as GetLabel, for the test at testIndex.
            PPAtom_getTestDescription_JNA(m_handle, testIndex, out outputData, out outputDataSize);
            // Converts the returned description buffer into a managed string.
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        //char * GetTestString (int testIndex);
        public override string GetTestString(int testIndex) {
            IntPtr outputData;
            Int32 outputDataSize;
            // Same pattern as GetTestDescription, reading the string operand of the test at
            // testIndex.
            PPAtom_getTestString_JNA(m_handle, testIndex, out outputData, out outputDataSize);
            // Converts the returned buffer into a managed string.
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }
    //End of Atom::InterfaceClass wrapping
    }
}
