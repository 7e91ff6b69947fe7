/*
 * Drives a native combinatorial reaction engine from ppchemapi.dll through an integer handle
 * created in the constructor. Reactions and target molecules are handed to the native object one
 * call at a time. ExecuteReaction then runs it and returns the output count, and
 * GetIthOutputMolecule passes a caller-supplied molecule handle for the native side to place a
 * result in. Checked calls share one PPException handle, and a zero return leads to Throw.
 * Exceptions from the interop call itself are rewrapped as SEHException with a message naming the
 * step. Settings for multiple maps and multiple reactions pass straight through as enum integers.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    /// Combinatorial Reaction Transform implementaiton. 
    ///
    /// This class performs transformation of the molecule based on reaction object. The reaction 
    /// object contains one substructre - reactant and multiple substructures - reagents of which 
    /// the first one is product. For every match of reactant in the molecule product is placed 
    /// instead of it mapped atoms are replaced.
    class PPCombinatorialReaction : CombinatorialReaction
    {

        #region Dll Entry point

        [DllImport ("ppchemapi.dll", EntryPoint="PPCombinatorialReaction_create")]
		private static extern int PPCombinatorialReaction_create();

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_destroy")]
        private static extern int PPCombinatorialReaction_destroy(int handle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_AddReaction_JNA")]
        private static extern int PPCombinatorialReaction_AddReaction_JNA(int handle, int rxnHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_AddTarget_JNA")]
        private static extern int PPCombinatorialReaction_AddTarget_JNA(int handle, int molHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_ExecuteReaction_JNA")]
        private static extern int PPCombinatorialReaction_ExecuteReaction_JNA(
            int handle, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_GetNumOutputMolecules_JNA")]
        private static extern int PPCombinatorialReaction_GetNumOutputMolecules_JNA(
            int handle, out int numOutputs, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_GetIthOutputMolecule_JNA")]
        private static extern int PPCombinatorialReaction_GetIthOutputMolecule_JNA(
            int handle, int i, int molHandle, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_SetMultipleMapBehavior")]
        private static extern void PPCombinatorialReaction_SetMultipleMapBehavior(
            int handle, int multiMapbehavior);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCombinatorialReaction_SetMultipleReactionBehavior")]
        private static extern void PPCombinatorialReaction_SetMultipleReactionBehavior(
            int handle, int multiRxnbehavior);

        #endregion

        /// <summary>
        /// Holds the native engine handle. Dispose sets it to -1, so destroy runs at most once.
        /// </summary>
        private int m_handle;
        private PPException m_ppException;

        public PPCombinatorialReaction()
        {
            m_handle = PPCombinatorialReaction_create();
            m_ppException = new PPException();
        }

        /// <summary>
        /// Frees the native engine from the finalizer when the wrapper is collected without an
        /// explicit Dispose.
        /// </summary>
        ~PPCombinatorialReaction()
        {
            this.Dispose();
        }

        public override void Dispose()
        {
            if (m_handle > 0)
                PPCombinatorialReaction_destroy(m_handle);
            m_handle = -1;
            m_ppException.Dispose();
        }

        public override void AddReaction(Reaction rxn)
        {
            int retVal;
            try
            {
                // Only a PPReaction carries a native handle this call can use. Any other subtype,
                // or null, fails here and is rewrapped below.
                PPReaction ppRxn = (PPReaction)rxn;
                retVal = PPCombinatorialReaction_AddReaction_JNA(m_handle, ppRxn.GetHandle(), m_ppException.GetHandle());
            }
            catch (Exception exception)
            {
                throw new SEHException("Failed to add Reaction: " + exception.Message);
            }

            if (retVal == 0)
                m_ppException.Throw();
        }

        public override void AddTarget(Molecule mol)
        {
            int retVal;
            try
            {
                // Targets follow the same rule: the molecule must be a PPMolecule.
                PPMolecule ppMol = (PPMolecule)mol;
                retVal = PPCombinatorialReaction_AddTarget_JNA(m_handle, ppMol.GetHandle(), m_ppException.GetHandle());
            }
            catch (Exception exception)
            {
                throw new SEHException("Failed to add Molecule: " + exception.Message);
            }

            if (retVal == 0)
                m_ppException.Throw();
        }

        public override int ExecuteReaction()
        {
            int retVal;
            try
            {
                retVal = PPCombinatorialReaction_ExecuteReaction_JNA(m_handle, m_ppException.GetHandle());
            }
            catch (Exception exception)
            {
                throw new SEHException("Failed to execute reaction: " + exception.Message);
            }

            // Checks the run's own failure first; only after that does it ask the native side for
            // the output count, through a second call with its own error check.
            if (retVal == 0)
                m_ppException.Throw();

            // Returning the count lets callers size their GetIthOutputMolecule loop without a
            // separate call. For example, a return of 4 means four outputs to fetch.
            return GetNumOutputMolecules();
        }

        public override int GetNumOutputMolecules()
        {
            int retVal;
            int numOutputMols = 0;
            try
            {
                retVal = PPCombinatorialReaction_GetNumOutputMolecules_JNA(m_handle, out numOutputMols, m_ppException.GetHandle());
            }
            catch (Exception exception)
            {
                throw new SEHException("Failed to get number of output structures: " + exception.Message);
            }

            if (retVal == 0)
                m_ppException.Throw();

            return numOutputMols;
        }

        /// <summary>
        /// The index i is not range-checked here; any rejection comes back from the native side
        /// through its return value.
        /// </summary>
        public override void GetIthOutputMolecule(int i, Molecule mol)
        {
            int retVal;
            try
            {
                PPMolecule ppMol = (PPMolecule)mol;
                // Passes the caller's molecule handle instead of creating a new molecule, so the
                // caller supplies and owns the molecule that receives the output.
                retVal = PPCombinatorialReaction_GetIthOutputMolecule_JNA(m_handle, i, ppMol.GetHandle(), m_ppException.GetHandle());
            }
            catch (Exception exception)
            {
                throw new SEHException("Failed to get ith output structure: " + exception.Message);
            }

            if (retVal == 0)
                m_ppException.Throw();
        }

        public override void SetMultipleMapBehavior(MultipleMapBehavior behavior)
        {
            // Passes the enum's integer value directly, so its numeric values must match what the
            // native library expects. No error is reported.
            PPCombinatorialReaction_SetMultipleMapBehavior(m_handle, (int)behavior);
        }

        public override void SetMultipleReactionBehavior(MultipleReactionBehavior behavior)
        {
            // Passes the multiple-reaction setting through in the same way as
            // SetMultipleMapBehavior.
            PPCombinatorialReaction_SetMultipleReactionBehavior(m_handle, (int)behavior);
        }
    }
}
