/*
 * Drives a native reaction engine through an integer handle: reactions are added, a molecule is
 * run through them, and the products are read back one by one. Each _JNA export receives the
 * handle of one shared PPException object and returns zero on failure. A zero return makes the
 * wrapper call Throw on that object. The expected sequence is AddReaction, then ExecuteReaction,
 * then GetIthOutputMolecule once for each output counted.
 */
using System;
using System.Runtime.InteropServices;


namespace CytaTor
{
    internal class PPPerformReaction : PerformReaction
    {
        // DLL CALLS ///////////////////////////////////////////////////////////////////////////////
        [DllImport("ppchemapi.dll")]
        static extern int     PPPerformReaction_create();
        [DllImport("ppchemapi.dll")]
        static extern int     PPPerformReaction_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPPerformReaction_AddReaction_JNA(int handle, int rxnHandle, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPPerformReaction_ExecuteReaction_JNA(int handle, int molHandle, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPPerformReaction_GetNumOutputMolecules_JNA(int handle, out int numOutputs, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        static extern int     PPPerformReaction_GetIthOutputMolecule_JNA(int handle, int i, int molHandle, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        static extern void    PPPerformReaction_SetMultipleReactionBehavior(int handle, int multiRxnBehavior);
        // END DLL CALLS ///////////////////////////////////////////////////////////////////////////

        int m_handle;
        /// <summary>
        /// One exception object serves every native call made by this instance, and it is disposed
        /// together with the instance.
        /// </summary>
        PPException m_ppException;

        public PPPerformReaction() {
            m_handle = PPPerformReaction_create();
            m_ppException = new PPException();
        }
        ~PPPerformReaction() {
            Dispose();
        }

        public override void Dispose() {
            if (m_handle > 0)
                PPPerformReaction_destroy(m_handle);
            m_handle = -1;

            m_ppException.Dispose();
        }

        public override void AddReaction(Reaction rxn) {
            int ret = 0;
            try {
                // The cast sits inside the try, so a Reaction that is not a PPReaction surfaces as
                // an SEHException rather than an InvalidCastException.
                PPReaction rxnRef = (PPReaction) rxn;
                ret = PPPerformReaction_AddReaction_JNA(m_handle, rxnRef.GetHandle(), m_ppException.GetHandle());
            } catch(Exception e) {
                throw new SEHException("Failed to add Reaction: " + e.Message);
            }
            // A zero return marks a native failure, and Throw on the shared exception object
            // raises it.
            if (ret == 0)
                m_ppException.Throw();
        }

        public override int ExecuteReaction(Molecule mol) {
            int ret = 0;
            try {
                PPMolecule molRef = (PPMolecule) mol;
                ret = PPPerformReaction_ExecuteReaction_JNA(m_handle, molRef.GetHandle(), m_ppException.GetHandle());
            }
            catch(Exception e) {
                throw new SEHException("Failed to execute reaction: " + e.Message);
            }

            if (ret == 0)
                m_ppException.Throw();

            // After a successful run, the count comes from a second native call, so the result
            // equals what GetNumOutputMolecules returns: for example, 3 when three products were
            // produced.
            return GetNumOutputMolecules();
        }

        public override int GetNumOutputMolecules() {
            // ret needs no initial value: the catch always throws, so ret is always assigned
            // whenever the check below is reached.
            int ret;
            int numOut = 0;
            try {
                ret = PPPerformReaction_GetNumOutputMolecules_JNA(m_handle, out numOut, m_ppException.GetHandle());
            }
            catch(Exception e) {
                throw new SEHException("Failed to get number of output structures: " + e.Message);
            }
            if (ret == 0)
                m_ppException.Throw();

            return numOut;
        }
        public override void GetIthOutputMolecule(int i, Molecule mol) {

            int ret;
            try {
                PPMolecule ppMol = (PPMolecule) mol;
                // The method returns nothing; the product is handed over through the supplied
                // molecule's handle, so the caller must pass an existing PPMolecule, or the cast
                // fails and is wrapped as an SEHException.
                ret = PPPerformReaction_GetIthOutputMolecule_JNA(m_handle, i, ppMol.GetHandle(), m_ppException.GetHandle());
            }
            catch(Exception e) {
                throw new SEHException("Failed to get ith output structure: " + e.Message);
            }
            if (ret == 0)
                m_ppException.Throw();
        }

        public override void SetMultipleReactionBehavior(MultipleReactionBehavior behavior) {
            // The behavior enum is passed as its integer value, with no check and no error
            // handling.
            PPPerformReaction_SetMultipleReactionBehavior(m_handle, (int) behavior);
        }
    }
} // namespace CytaTor
