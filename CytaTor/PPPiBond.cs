/*
 * Wraps a native pi-bond record behind the PiBond base class, reading its pi-system index and atom
 * index through an integer handle obtained at construction.
 */
using System.Runtime.InteropServices;


namespace CytaTor
{
    internal class PPPiBond : PiBond
    {
        // DLL CALLS ///////////////////////////////////////////////////////////////////////////////
        [DllImport("ppchemapi.dll")]
        static extern int     PPPiBond_create();
        [DllImport("ppchemapi.dll")]
        static extern int     PPPiBond_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPPiBond_getPiSystemIndex(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPPiBond_getAtomIndex(int handle);
        // END DLL CALLS ///////////////////////////////////////////////////////////////////////////

        int m_handle;
        PPMolecule m_parentMolecule = null;

        /*!
         * \brief Constructor for PPPiBond
         */
        public PPPiBond(PPMolecule parent) {
            m_handle = PPPiBond_create();
            m_parentMolecule = parent;
        }
        ~PPPiBond() {
            Dispose();
        }

        public int GetHandle() {
            return m_handle;
        }
        // Functions from Disposable
        /*!
         * \brief Deallocates Pi-Bond when finished
         */
        public override void Dispose() {
            // Destroy runs only while the handle is positive, and the handle then becomes -1. This
            // means the finalizer's call after an explicit Dispose does nothing native, and the
            // parent reference is cleared as well.
            if (m_handle > 0)
                PPPiBond_destroy(m_handle);
            m_handle = -1;

            m_parentMolecule = null;
        }

        public override Molecule GetMolecule() { return m_parentMolecule; }
        public override int GetPiSystemIndex()   { return PPPiBond_getPiSystemIndex(m_handle); }
        public override int GetAtomIndex()   { return PPPiBond_getAtomIndex(m_handle); }

    }
} // namespace CytaTor
