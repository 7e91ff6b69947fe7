/*
 * Wraps a monomer record held by the native chemistry library behind the Monomer base class,
 * identified by an integer handle obtained at construction and released by Dispose. The queries
 * and edits pass that handle, along with their arguments, to the matching native export. Whole
 * atom or bond lists come back as a pointer plus count, which are turned into managed int arrays.
 * Bulk additions pin the caller's array so the native side can read it in place. The owning
 * PPMolecule is only remembered so GetMolecule can return it; it is never passed to a native call.
 */
using System;
using System.Runtime.InteropServices;


namespace CytaTor
{
    internal class PPMonomer : Monomer
    {
        // DLL CALLS ///////////////////////////////////////////////////////////////////////////////
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_create();
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getID(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getParentID(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getMonomerType(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getNumBonds(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getNumAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_getAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_getBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getAtom(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getBond(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern int     PPMonomer_getNumBrackets(int handle);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMonomer_getBracketX1(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMonomer_getBracketX2(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMonomer_getBracketY1(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern double  PPMonomer_getBracketY2(int handle, int index);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_setID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_setParentID(int handle, int id);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_setMonomerType(int handle, int type);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_addAtoms(int handle, IntPtr atomIndices, int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_addAtom(int handle, int atom);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_addBonds(int handle, IntPtr bondIndices, int numBondIndices);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_addBond(int handle, int bond);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_addBracket(int handle, double x1, double y1, double x2, double y2);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_setBracketCoordinates(int handle, int index, double x1, double y1, double x2, double y2);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_addAutoBrackets(int handle, double paddingFactor);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_clearAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        static extern void    PPMonomer_clearBonds(int handle);
        // END DLL CALLS ///////////////////////////////////////////////////////////////////////////

        int m_handle;
        /// <summary>
        /// Parent molecule given at construction; GetMolecule returns it and Dispose sets it to
        /// null, so a disposed monomer reports no molecule.
        /// </summary>
        PPMolecule m_parentMolecule = null;

        public PPMonomer(PPMolecule parent) {
            // The handle returned here identifies this monomer in every later native call, and
            // Dispose treats only positive values as live.
            m_handle = PPMonomer_create();
            m_parentMolecule = parent;
        }
        /// <summary>
        /// The finalizer reuses Dispose, so a monomer that was never disposed still releases its
        /// native object when collected. If Dispose was already called explicitly, the handle is -1
        /// and this second call skips the destroy.
        /// </summary>
        ~PPMonomer() {
            Dispose();
        }

        public int GetHandle() {
            return m_handle;
        }
        // Functions from Disposable
        public override void Dispose() {
            // Destroy runs only for a positive handle, and the handle is then set to -1, so
            // repeated calls release the native object once. For example, handle 7 is destroyed
            // and becomes -1; a later call sees -1 and makes no native call.
            if (m_handle > 0)
                PPMonomer_destroy(m_handle);
            m_handle = -1;

            m_parentMolecule = null;
        }

        // Functions: Query Molecule
        public override Molecule GetMolecule() { return m_parentMolecule; }
        public override int  GetID()         { return PPMonomer_getID(m_handle); }
        public override int  GetParentID()   { return PPMonomer_getParentID(m_handle); }
        /// <summary>
        /// The native integer is cast straight to the enum, so a value with no matching MonomerType
        /// member still converts without error and comes back as an unnamed enum value.
        /// </summary>
        public override Monomer.MonomerType GetMonomerType() {
            int type = PPMonomer_getMonomerType(m_handle);
            return (Monomer.MonomerType) type;
        }
        public override int  GetNumBonds()   { return PPMonomer_getNumBonds(m_handle); }
        public override int  GetNumAtoms()   { return PPMonomer_getNumAtoms(m_handle); }
        public override int[] GetAtoms() {
            // The native call reports where the index list lives and how many entries it has;
            // NativeUtils turns that pointer and count into the array returned to the caller.
            PPMonomer_getAtoms_JNA(m_handle, out IntPtr ptr, out int len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }
        public override int[] GetBonds() {
            PPMonomer_getBonds_JNA(m_handle, out IntPtr ptr, out int len);
            return NativeUtils.GetIntArrayFromIntPtr(ptr, len);
        }

        /// <summary>
        /// Index accessors forward the index unchanged with no bounds check on this side;
        /// GetNumAtoms and GetNumBonds give the counts to iterate against.
        /// </summary>
        public override int GetAtom(int index)   { return PPMonomer_getAtom(m_handle, index); }
        public override int GetBond(int index)   { return PPMonomer_getBond(m_handle, index); }

        public override int GetNumBrackets() { return PPMonomer_getNumBrackets(m_handle); }
        /// <summary>
        /// Each bracket coordinate is fetched by its own native call with the same index, so
        /// reading one full bracket takes four calls; GetNumBrackets gives how many indices exist.
        /// </summary>
        public override double GetBracketX1(int index) { return PPMonomer_getBracketX1(m_handle, index); }
        public override double GetBracketX2(int index) { return PPMonomer_getBracketX2(m_handle, index); }
        public override double GetBracketY1(int index) { return PPMonomer_getBracketY1(m_handle, index); }
        public override double GetBracketY2(int index) { return PPMonomer_getBracketY2(m_handle, index); }

        // Functions: Edit Molecule
        public override void SetID(int id) { PPMonomer_setID(m_handle, id); }
        public override void SetParentID(int id) { PPMonomer_setParentID(m_handle, id); }
        public override void SetMonomerType(Monomer.MonomerType type) {
            int t = (int)type;
            PPMonomer_setMonomerType(m_handle, t);
        }
        public override void AddAtoms(int[] atomIndices) {

            // The array is pinned so the garbage collector cannot move it while the native side
            // reads from its address. The pin is taken before the try, and the finally releases it
            // whether the call returns or throws.
            GCHandle gch = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            try {
                PPMonomer_addAtoms(m_handle, ptr, atomIndices.Length);
            } catch(Exception e) {
                // Any managed exception raised around the call, such as a failure to load or
                // locate the native export, is rethrown as an SEHException whose message carries
                // the original message text.
                throw new SEHException("Failed to add atoms: " + e.Message);
            } finally {
                gch.Free();
            }
        }
        public override void AddAtom(int atom) { PPMonomer_addAtom(m_handle, atom); }
        public override void AddBonds(int[] bondIndices) {

            // Same pattern as AddAtoms: the pinned address and the array length go to the native
            // side, and the pin is freed in finally.
            GCHandle gch = GCHandle.Alloc(bondIndices, GCHandleType.Pinned);
            IntPtr ptr = gch.AddrOfPinnedObject();
            try {
                PPMonomer_addBonds(m_handle, ptr, bondIndices.Length);
            } catch(Exception e) {
                throw new SEHException("Failed to add bonds: " + e.Message);
            } finally {
                gch.Free();
            }
        }
        public override void AddBond(int bond) { PPMonomer_addBond(m_handle, bond); }
        /// <summary>
        /// Coordinates are passed in x1, y1, x2, y2 order, matching the native add and set
        /// signatures, while the getters read X1, X2, Y1 and Y2 separately.
        /// </summary>
        public override void AddBracket(double x1, double y1, double x2, double y2) { PPMonomer_addBracket(m_handle, x1, y1, x2, y2); }
        public override void SetBracketCoordinates(int index, double x1, double y1, double x2, double y2) { PPMonomer_setBracketCoordinates(m_handle, index, x1, y1, x2, y2); }
        /// <summary>
        /// The padding factor is forwarded unchanged, with no range check on this side.
        /// </summary>
        public override void AddAutoBrackets(double paddingFactor) { PPMonomer_addAutoBrackets(m_handle, paddingFactor); }
        public override void ClearAtoms() { PPMonomer_clearAtoms(m_handle); }
        public override void ClearBonds() { PPMonomer_clearBonds(m_handle); }
    }
} // namespace CytaTor
