/*
 * Wraps a native reaction-mapping object from ppchemapi.dll behind the CalcReactionMapping base
 * type. It holds the object's integer handle and a PPException whose handle goes with each checked
 * call. Settings such as the templates path and the mapping mode go to the same handle that
 * CalcReactionMappings later runs on. Dispose destroys the object once and leaves -1, so repeated
 * calls skip destroy.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    class PPCalcReactionMapping : CalcReactionMapping
    {

        #region Dll Entry point

        [DllImport ("ppchemapi.dll", EntryPoint="PPCalcReactionMapping_create")]
		private static extern int PPCalcReactionMapping_create();

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcReactionMapping_destroy")]
        private static extern int PPCalcReactionMapping_destroy(int handle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcReactionMapping_CalcReactionMappings_JNA")]
        private static extern int PPCalcReactionMapping_CalcReactionMappings_JNA(
            int handle, int rxnHandle, int maxMappingTime, out int maxMappingTimeReached,
            int maxTimePerMCSSCall, out int maxMCSSTimeReached, int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcReactionMapping_SetReactionTemplatesPath_JNA")]
        private static extern int PPCalcReactionMapping_SetReactionTemplatesPath_JNA(
            int handle, [In] [MarshalAs(UnmanagedType.LPStr)] String rxnTemplatesPath,
            int exceptionHandle);

        [DllImport("ppchemapi.dll", EntryPoint = "PPCalcReactionMapping_SetMappingMode")]
        private static extern void PPCalcReactionMapping_SetMappingMode(int handle, int mappingMode);

        #endregion

        private int m_handle;
        private PPException m_ppException;

        public PPCalcReactionMapping()
        {
            m_handle = PPCalcReactionMapping_create();
            m_ppException = new PPException();
        }

        ~PPCalcReactionMapping()
        {
            this.Dispose();
        }

        public override void Dispose()
        {
            if (m_handle > 0)
                PPCalcReactionMapping_destroy(m_handle);
            m_handle = -1;
            m_ppException.Dispose();
        }

        public override void CalcReactionMappings(Reaction rxn, int mappingTime, int maxTimePerMCSSCall)
        {
            int mappingTimeReached;
            int mcssTimeReached;
            // Needs the concrete PPReaction; any other Reaction subtype throws
            // InvalidCastException before the native call.
            PPReaction ppRxn = (PPReaction)rxn;
            // The two time-limit flags that the native call reports arrive in locals and are not
            // passed back to the caller.
            int retVal = PPCalcReactionMapping_CalcReactionMappings_JNA( m_handle, ppRxn.GetHandle(), mappingTime, out mappingTimeReached, maxTimePerMCSSCall, out mcssTimeReached, m_ppException.GetHandle() );
            if (retVal == 0)
                m_ppException.Throw();
        }

        public override void SetReactionTemplatesPath(String templatesPath)
        {
            int retVal = PPCalcReactionMapping_SetReactionTemplatesPath_JNA(m_handle, templatesPath, m_ppException.GetHandle());
            if (retVal == 0)
                m_ppException.Throw();
        }

        public override void SetMappingMode(MappingMode mode)
        {
            // The mode enum is passed as its integer value, and this call has no error path.
            PPCalcReactionMapping_SetMappingMode(m_handle, (int)mode);
        }

    }
}
