/*
 * Wraps a reaction object held by the native ppchemapi library, which is known only by the integer
 * handle made in the constructor. Each member passes m_handle to the matching native export, and
 * native int flags become bool by testing for nonzero. Molecules passed in are cast to PPMolecule
 * so their handles can be forwarded. Getters that return a molecule make a new PPMolecule and hand
 * its handle to the native getter. The native object is released by Dispose, which the finalizer
 * also calls.
 */
namespace CytaTor
{
    internal class PPReaction : Reaction
    {

        #region "Dll Import"

        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_create();
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_destroy(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_DuplicateReaction(int handle, int duplicate);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumAtoms(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumBonds(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumReactants(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumProducts(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_addReactant(int handle, int reactant);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_addProduct(int handle, int product);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_addReactants(int handle, int reactants);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_addProducts(int handle, int products);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getReactant(int handle, int index, int molHandle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getProduct(int handle, int index, int molHandle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getReactants(int handle, int molHandle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getProducts(int handle, int molHandle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPReaction_clear(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPReaction_clearReaction(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern void PPReaction_clearReactionMapping(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_isEmpty(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getProperties(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumReactantAtoms(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumProductAtoms(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumReactantBonds(int handle);
        [System.Runtime.InteropServices.DllImport("ppchemapi")] static private extern int PPReaction_getNumProductBonds(int handle);
        #endregion

        /// <summary>
        /// Native reaction handle. It stays as returned by PPReaction_create until Dispose sets it
        /// to -1, and only positive values are ever passed to the native destroy.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Properties wrapper, built by the first GetProperties call and returned again on every
        /// later call.
        /// </summary>
        private PPPropertyCollection m_props;


        public PPReaction()
        {
            m_handle = PPReaction_create();
        }

        ~PPReaction()
        {
            Dispose();
        }

        public override void Dispose()
        {
            // The assignment to -1 is a separate statement, so it runs whether or not the destroy
            // ran. For example, handle 7 is destroyed and becomes -1; a second call, from the
            // finalizer after an explicit Dispose, fails the > 0 test and skips the native
            // destroy.
            if (m_handle > 0) PPReaction_destroy(m_handle); m_handle = -1;
        }

        public int GetHandle() { return m_handle; }

        /// <summary>
        /// The new PPReaction already owns its own native handle before duplication, so the native
        /// call has a target to copy this reaction into. The int result of the duplicate call is
        /// not checked.
        /// </summary>
        public override Reaction Clone()
        {
            PPReaction mol = new PPReaction();
            PPReaction_DuplicateReaction(m_handle, mol.m_handle);
            return mol;
        }

        public override void Clear() { PPReaction_clear(m_handle); }
        public override void ClearReaction() { PPReaction_clearReaction(m_handle); }
        public override void ClearReactionMapping() { PPReaction_clearReactionMapping(m_handle); }
        /// <summary>
        /// Any nonzero native result counts as empty, not only 1.
        /// </summary>
        public override bool IsEmpty() { return PPReaction_isEmpty(m_handle) != 0; }

        /// <summary>
        /// Counts the whole reaction. GetNumReactantAtoms and GetNumProductAtoms below count one
        /// side each.
        /// </summary>
        public override int GetNumAtoms() {  return PPReaction_getNumAtoms(m_handle); }
        public override int GetNumBonds() { return PPReaction_getNumBonds(m_handle); }

        public override int GetNumReactants() {  return PPReaction_getNumReactants(m_handle); }
        public override int GetNumProducts() { return PPReaction_getNumProducts(m_handle); }

        /// <summary>
        /// The cast throws InvalidCastException for a Molecule that is not a PPMolecule. A null
        /// argument passes the cast and then fails at GetHandle with NullReferenceException.
        /// </summary>
        public override void AddReactant(Molecule reactantMol) 
        { 
            PPMolecule mol = (PPMolecule)reactantMol;
            PPReaction_addReactant(m_handle, mol.GetHandle()); 
        }

        public override void AddProduct(Molecule productMol) 
        {
            PPMolecule mol = (PPMolecule)productMol;
            PPReaction_addProduct(m_handle, mol.GetHandle()); 
        }

        /// <summary>
        /// Takes a single Molecule and forwards its one handle to the plural native export, with
        /// the same cast rule as AddReactant.
        /// </summary>
        public override void AddReactants(Molecule reactantsMol) 
        { 
            PPMolecule mol = (PPMolecule)reactantsMol;
            PPReaction_addReactants(m_handle, mol.GetHandle()); 
        }

        public override void AddProducts(Molecule productsMol) 
        {
            PPMolecule mol = (PPMolecule)productsMol;
            PPReaction_addProducts(m_handle, mol.GetHandle()); 
        }

        /// <summary>
        /// The index goes to the native side unchanged, with no range check here, and the native
        /// int result is ignored. The caller gets the new PPMolecule whatever that result was.
        /// </summary>
        public override Molecule GetReactant(int index)  
        { 
            PPMolecule mol = new PPMolecule();
            PPReaction_getReactant(m_handle, index, mol.GetHandle());
            return mol;
		}

        public override Molecule GetProduct(int index)
        { 
            PPMolecule mol = new PPMolecule();
            PPReaction_getProduct(m_handle, index, mol.GetHandle());
            return mol;
        }

        /// <summary>
        /// All reactants come back through one PPMolecule handle rather than as a list.
        /// </summary>
        public override Molecule GetReactants() 
        { 
            PPMolecule mol = new PPMolecule();
            PPReaction_getReactants(m_handle, mol.GetHandle());
            return mol;
        }

        public override Molecule GetProducts() 
        { 
            PPMolecule mol = new PPMolecule();
            PPReaction_getProducts(m_handle, mol.GetHandle());
            return mol;
        }

        /// <summary>
        /// Lazy creation: the native properties value is fetched once and wrapped. Later calls
        /// return the same wrapper object and do not call PPReaction_getProperties again.
        /// </summary>
        public override PropertyCollection GetProperties() 
        { 
            if (m_props == null) 
            {
                int ptr = PPReaction_getProperties(m_handle);
                m_props = new PPPropertyCollection(ptr);
            }
		    return m_props;
	    }

        /// <summary>
        /// Reactant-side counts only. They are separate native calls, not derived from GetNumAtoms.
        /// </summary>
        public override int GetNumReactantAtoms() { return PPReaction_getNumReactantAtoms(m_handle); }
        public override int GetNumReactantBonds() {  return PPReaction_getNumReactantBonds(m_handle); }

        public override int GetNumProductAtoms() {  return PPReaction_getNumProductAtoms(m_handle); }
        public override int GetNumProductBonds() {  return PPReaction_getNumProductBonds(m_handle); }
    }
}
