/*
 * Wraps a reaction object that lives in the native ppchemapi library behind the abstract Reaction
 * API. Each operation goes through P/Invoke using the integer handle held in m_handle. The handle
 * is created in the constructor and destroyed at most once, by Dispose or by the finalizer; every
 * other method just forwards it. Molecules cross the boundary as PPMolecule handles. Adders read
 * the handle of a molecule the caller supplies, while getters create a new PPMolecule and hand its
 * handle to the native side to receive the result. The property collection is wrapped on first
 * request and cached.
 */
using System.Runtime.InteropServices;

namespace CytaTor
{
    internal class PPReaction : Reaction
    {
        /// <summary>
        /// Every native entry point takes the reaction handle as its first argument and returns a
        /// plain int; the managed wrappers below never check those return values.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_create();
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_DuplicateReaction(int handle, int duplicate);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumBonds(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumReactants(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumProducts(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumReagents(int handle);


        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_addReactant(int handle, int reactant);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_addProduct(int handle, int product);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_addReagent(int handle, int reagent);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_addReactants(int handle, int reactants);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_addProducts(int handle, int products);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_addReagents(int handle, int reagents);


        /// <summary>
        /// In these getters the last argument is the handle of a managed PPMolecule that the native
        /// call receives the result into, not a value it returns.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getReactant(int handle, int index, int molHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getProduct(int handle, int index, int molHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getReagent(int handle, int index, int molHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getReactants(int handle, int molHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getProducts(int handle, int molHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getReagents(int handle, int molHandle);

        /// <summary>
        /// The clear functions return void, so the wrappers have no status to report.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPReaction_clear(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPReaction_clearReaction(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPReaction_clearReactionMapping(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_isEmpty(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getProperties(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumReactantAtoms(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumProductAtoms(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumReactantBonds(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPReaction_getNumProductBonds(int handle);

        /// <summary>
        /// Native reaction handle: positive while the native object exists, and -1 once Dispose has
        /// run; Dispose never passes a non-positive value to destroy.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Lazily built wrapper around the native property handle; null until GetProperties is
        /// first called.
        /// </summary>
        private PPPropertyCollection m_props;

        public PPReaction()
        {
            // The handle comes straight from the native create call and is stored without
            // checking; a value of zero or less is never destroyed by Dispose.
            m_handle = PPReaction_create();
        }
        /// <summary>
        /// Destroy the reaction when garbage collecting
        /// </summary>
        ~PPReaction()
        {
            // The finalizer goes through the same Dispose path, so an object disposed explicitly
            // earlier hits the m_handle guard and is not destroyed twice.
            Dispose();
        }
        public override void Dispose()
        {
            if (m_handle > 0)
                PPReaction_destroy(m_handle);

            // Resetting to -1 makes a second Dispose a no-op; any other method called afterwards
            // passes -1 to the native library.
            m_handle = -1;
        }



        /// <summary>
        /// Gives other wrappers the raw handle; it is only meaningful until Dispose.
        /// </summary>
        public int GetHandle()
        {
            return m_handle;
        }

        public override Reaction Clone()
        {
            // The copy starts as a fresh native reaction, and this reaction's handle plus the new
            // handle are passed to the duplicate call so the native side fills the new object.
            PPReaction newRxn = new PPReaction();
            PPReaction_DuplicateReaction(m_handle, newRxn.m_handle);
            return newRxn;
        }

        public override void Clear()
        {
            PPReaction_clear(m_handle);
        }

        public override void ClearReaction()
        {
            PPReaction_clearReaction(m_handle);
        }

        public override void ClearReactionMapping()
        {
            PPReaction_clearReactionMapping(m_handle);
        }

        public override bool IsEmpty()
        {
            // The native int is read as a C-style boolean: any nonzero value means empty.
            return PPReaction_isEmpty(m_handle) != 0;
        }


        public override int GetNumAtoms()
        {
            return PPReaction_getNumAtoms(m_handle);
        }

        public override int GetNumBonds()
        {
            return PPReaction_getNumBonds(m_handle);
        }

        public override int GetNumReactants()
        {
            return PPReaction_getNumReactants(m_handle);
        }

        public override int GetNumProducts()
        {
            return PPReaction_getNumProducts(m_handle);
        }

        public override int GetNumReagents()
        {
            return PPReaction_getNumReagents(m_handle);
        }

        public override void AddReactant(Molecule reactantMol)
        {
            // The cast throws InvalidCastException for any Molecule that is not a PPMolecule, and
            // a null argument fails with NullReferenceException at GetHandle, before the native
            // call.
            PPMolecule pcReactant = (PPMolecule)reactantMol;
            PPReaction_addReactant(m_handle, pcReactant.GetHandle());
        }

        public override void AddProduct(Molecule productMol)
        {
            PPMolecule pcProduct = (PPMolecule)productMol;
            PPReaction_addProduct(m_handle, pcProduct.GetHandle());
        }

        public override void AddReagent(Molecule reagentMol)
        {
            PPMolecule pcReagent = (PPMolecule)reagentMol;
            PPReaction_addReagent(m_handle, pcReagent.GetHandle());
        }


        /// <summary>
        /// The plural adders take one molecule object, passing its single handle, and follow the
        /// same cast rules as the singular ones.
        /// </summary>
        public override void AddReactants(Molecule reactantsMol)
        {
            PPMolecule pcReactants = (PPMolecule)reactantsMol;
            PPReaction_addReactants(m_handle, pcReactants.GetHandle());
        }

        public override void AddProducts(Molecule productsMol)
        {
            PPMolecule pcProducts = (PPMolecule)productsMol;
            PPReaction_addProducts(m_handle, pcProducts.GetHandle());
        }

        public override void AddReagents(Molecule reagentsMol)
        {
            PPMolecule pcReagents = (PPMolecule)reagentsMol;
            PPReaction_addReagents(m_handle, pcReagents.GetHandle());
        }



        public override Molecule GetReactant(int index)
        {
            // Each call builds a new PPMolecule, so the caller owns it and repeated calls with the
            // same index give separate objects; the native result code is ignored.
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

        public override Molecule GetReagent(int index)
        {
            PPMolecule mol = new PPMolecule();
            PPReaction_getReagent(m_handle, index, mol.GetHandle());
            return mol;
        }


        /// <summary>
        /// All reactants come back through one molecule handle rather than a list, again in a
        /// freshly created PPMolecule.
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

        public override Molecule GetReagents()
        {
            PPMolecule mol = new PPMolecule();
            PPReaction_getReagents(m_handle, mol.GetHandle());
            return mol;
        }

        public override PropertyCollection GetProperties()
        {
            // Only the first call asks the native side for the property handle; later calls return
            // the same cached wrapper, even after Clear.
            if (m_props == null)
            {
                int propsHandle = PPReaction_getProperties(m_handle);
                m_props = new PPPropertyCollection(propsHandle);
            }
            return m_props;
        }


        public override int GetNumReactantAtoms()
        {
            return PPReaction_getNumReactantAtoms(m_handle);
        }

        public override int GetNumReactantBonds()
        {
            return PPReaction_getNumReactantBonds(m_handle);
        }

        public override int GetNumProductAtoms()
        {
            return PPReaction_getNumProductAtoms(m_handle);
        }

        public override int GetNumProductBonds()
        {
            return PPReaction_getNumProductBonds(m_handle);
        }
    }
}
