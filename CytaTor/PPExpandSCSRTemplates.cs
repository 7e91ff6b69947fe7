/*
 * Wraps a native template-expansion object. The constructor creates the native handle and a
 * PPException. Six boolean flags are written and read back through int-typed native calls.
 * ExpandTemplateAtoms passes the molecule handle and the exception handle to the native expansion,
 * which takes no flag arguments, so the flags it should see have to be set on this object before
 * that call. Dispose releases both native objects, and the finalizer runs the same Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    /// <summary>
    /// Expands template atoms of a molecule in place using flags held by the native object;
    /// failures come back through a shared PPException.
    /// </summary>
    internal class PPExpandSCSRTemplates : ExpandSCSRTemplates 
    {
        /// <summary>
        /// Handle returned by create. Only values above zero are ever passed to destroy, and -1
        /// marks a disposed wrapper.
        /// </summary>
        private int m_handle;
        /// <summary>
        /// Exception record owned by this wrapper and reused by every expansion, so each failure
        /// overwrites the previous reason.
        /// </summary>
        private PPException m_ppException;


        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_create();
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExpandSCSRTemplates_SetDeleteAllLeavingGroups(int handle, int deleteAllLeavingGroups);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_GetDeleteAllLeavingGroups(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExpandSCSRTemplates_SetRemoveSuperatoms(int handle, int removeSuperatoms);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_GetRemoveSuperatoms(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExpandSCSRTemplates_SetExpandLocalOnly(int handle, int expandLocalOnly);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_GetExpandLocalOnly(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExpandSCSRTemplates_SetExpandNonstandardOnly(int handle, int expandNonstandardOnly);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_GetExpandNonstandardOnly(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExpandSCSRTemplates_SetRemoveTerminalPhosphates(int handle, int removeTerminalPhosphates);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_GetRemoveTerminalPhosphates(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExpandSCSRTemplates_SetSubstructureMode(int handle, int substructureMode);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_GetSubstructureMode(int handle);
        /// <summary>
        /// Returns 0 on failure after writing the reason into the record named by exceptionHandle.
        /// The molecule is changed through its handle rather than returned.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern int PPExpandSCSRTemplates_ExpandTemplateAtoms_JNA(int handle, int molHandle, int exceptionHandle);


        public PPExpandSCSRTemplates()
        {
            m_handle = PPExpandSCSRTemplates_create();
            // Each instance gets its own exception record, so failure text from one expander never
            // shows up in another.
            m_ppException = new PPException();
        }

        ~PPExpandSCSRTemplates()
        {
            Dispose();
        }

        /// <summary>
        /// This can run twice, once explicitly and once from the finalizer. The m_handle check with
        /// the -1 reset keeps destroy from running again, and PPException.Dispose has the same
        /// guard.
        /// </summary>
        public override void Dispose()
        {
            if (m_handle > 0)
                PPExpandSCSRTemplates_destroy(m_handle);
            m_handle = -1;
            // Afterwards the exception handle is -1, so ExpandTemplateAtoms must not be called on
            // a disposed object.
            m_ppException.Dispose();
        }

        /// <summary>
        /// Booleans are sent as 1 or 0 ints, and the getters treat any non-zero return value as
        /// true.
        /// </summary>
        public override void SetDeleteAllLeavingGroups(bool deleteAllLeavingGroups)
        {
            PPExpandSCSRTemplates_SetDeleteAllLeavingGroups(m_handle, deleteAllLeavingGroups ? 1 : 0);
        }

        public override bool GetDeleteAllLeavingGroups()
        {
            // For example, a native return of 2 or -1 reads as true, and only 0 reads as false.
            return PPExpandSCSRTemplates_GetDeleteAllLeavingGroups(m_handle) != 0;
        }

        public override void SetRemoveSuperatoms(bool removeSuperatoms)
        {
            PPExpandSCSRTemplates_SetRemoveSuperatoms(m_handle, removeSuperatoms ? 1 : 0);
        }

        public override bool GetRemoveSuperatoms()
        {
            return PPExpandSCSRTemplates_GetRemoveSuperatoms(m_handle) != 0;
        }

        public override void SetExpandLocalOnly(bool expandLocalOnly)
        {
            PPExpandSCSRTemplates_SetExpandLocalOnly(m_handle, expandLocalOnly ? 1 : 0);
        }

        public override bool GetExpandLocalOnly()
        {
            return PPExpandSCSRTemplates_GetExpandLocalOnly(m_handle) != 0;
        }

        public override void SetExpandNonstandardOnly(bool expandNonstandardOnly)
        {
            PPExpandSCSRTemplates_SetExpandNonstandardOnly(m_handle, expandNonstandardOnly ? 1 : 0);
        }

        public override bool GetExpandNonstandardOnly()
        {
            return PPExpandSCSRTemplates_GetExpandNonstandardOnly(m_handle) != 0;
        }

        public override void SetRemoveTerminalPhosphates(bool removeTerminalPhosphates)
        {
            PPExpandSCSRTemplates_SetRemoveTerminalPhosphates(m_handle, removeTerminalPhosphates ? 1 : 0);
        }

        public override bool GetRemoveTerminalPhosphates()
        {
            return PPExpandSCSRTemplates_GetRemoveTerminalPhosphates(m_handle) != 0;
        }

        public override void SetSubstructureMode(bool substructureMode)
        {
            PPExpandSCSRTemplates_SetSubstructureMode(m_handle, substructureMode ? 1 : 0);
        }

        public override bool GetSubstructureMode()
        {
            return PPExpandSCSRTemplates_GetSubstructureMode(m_handle) != 0;
        }

        /// <summary>
        /// Returns true or throws; it never returns false.
        /// </summary>
        public override bool ExpandTemplateAtoms(Molecule mol)
        {
            // retVal is assigned only inside the try, but the catch always throws, so it is
            // definitely set when it is tested below.
            int retVal;
            // An exception raised during the cast or the native call is wrapped as SEHException
            // and keeps only the original message text.
            try
            {
                // Only the concrete PPMolecule carries a native handle. Any other Molecule fails
                // this cast and reaches the caller as SEHException.
                PPMolecule ppMol = (PPMolecule)mol;
                retVal = PPExpandSCSRTemplates_ExpandTemplateAtoms_JNA(m_handle, ppMol.GetHandle(), m_ppException.GetHandle());
            } 
            catch (Exception ex)
            {
                // Throw is called after the try block, so an ExternalException from a native
                // failure is not rewrapped here. Only errors from the cast or the call itself get
                // this prefix.
                throw new SEHException("Failed to expand template atoms: " + ex.Message);
            }
            // A zero return means the native side filled the exception object, so its reason is
            // rethrown as ExternalException.
            if (retVal == 0) m_ppException.Throw();
            // Reached only when the native call returned a non-zero value.
            return true;
        }
    }
}
