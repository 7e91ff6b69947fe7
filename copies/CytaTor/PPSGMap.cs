/*
 * Drives a native substructure-mapping engine from ppchemapi.dll through the SGMap contract. The
 * managed object holds only the engine handle and a PPException; target, queries, search options
 * and the mapping iterator all live in the native engine, so that state persists across calls on
 * one instance. Molecules and reactions are passed by handle after a cast to PPMolecule or
 * PPReaction. Calls that can fail pass the exception handle and treat a zero return as failure,
 * which routes to m_ppException.Throw. GetNextMapping turns the native atom and bond map pointers
 * into managed int arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    internal class PPSGMap : SGMap
    {
        private int m_handle;
        private PPException m_ppException;

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_create();

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_destroy(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_setSearchOptions(int handle, int option, int value);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_getSearchOptions(int handle, int option);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_setPrePerceivedTargetFlag(int handle, bool flag);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_setTarget(int handle, int ppMol);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_setTargetRxn(int handle, int ppRxn);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_addQuery(int handle, int ppMol);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_addQueryMolecule(int handle, int ppMol, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_addQueryReaction(int handle, int ppRxn, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_getNumQueries(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_clearQueries(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_canMap_JNA(int handle, out int resultQueryIndex, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_canMapQuery_JNA(int handle, int queryIndex, out int result, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_rewindMappingIterator(int handle);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_getNextMapping_JNA(int handle, out int queryIndex, out IntPtr atomMapArray, out int atomMapArraySize, out IntPtr bondMapArray, out int bondMapArraySize, int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        private static extern void PPSGMappingEngine_getQueryMolecule(int handle, int queryIndex, int ppMol);

        [DllImport("ppchemapi.dll")]
        private static extern int PPSGMappingEngine_alignTargetToQuery(int handle, int ppMol, out bool success, out double rms, int exceptionHandle);

        public PPSGMap()
        {
            m_handle = PPSGMappingEngine_create();
            m_ppException = new PPException();
        }

        ~PPSGMap()
        {
            Dispose();
        }

        public override void Dispose()
        {
            if (m_handle > 0)
                PPSGMappingEngine_destroy(m_handle);
            m_handle = -1;
            m_ppException.Dispose();
        }

        public override void SetSearchOption(SearchOption option, bool value)
        {
            // The bool is sent as 1 or 0 and the enum as its integer value, so the SearchOption
            // numbers are what the engine receives. For example, ExactMatch with true sends (13,
            // 1).
            PPSGMappingEngine_setSearchOptions(m_handle, (int)option, value ? 1 : 0);
        }

        public override bool GetSearchOption(SearchOption option)
        {
            int retVal = PPSGMappingEngine_getSearchOptions(m_handle, (int)option);
            return retVal != 0;
        }

        public override void SetPrePerceivedTargetFlag(bool flag)
        {
            // Unlike SetSearchOption, this flag is passed to native as a bool with default
            // marshalling, not converted to 1 or 0.
            PPSGMappingEngine_setPrePerceivedTargetFlag(m_handle, flag);
        }

        public override void SetTarget(Molecule mol)
        {
            // A Molecule that is not a PPMolecule throws InvalidCastException here. Only its
            // handle reaches the engine.
            PPMolecule ppMol = (PPMolecule)mol;
            PPSGMappingEngine_setTarget(m_handle, ppMol.GetHandle());
        }

        public override void SetTargetReaction(Reaction rxn)
        {
            PPReaction ppRxn = (PPReaction)rxn;
            PPSGMappingEngine_setTargetRxn(m_handle, ppRxn.GetHandle());
        }

        public override void AddQuery(Molecule mol)
        {
            PPMolecule ppMol = (PPMolecule)mol;
            // Queries go through the checked addQueryMolecule export, which takes the exception
            // handle. A zero status routes to Throw.
            int success = PPSGMappingEngine_addQueryMolecule(m_handle, ppMol.GetHandle(), m_ppException.GetHandle());
            if (success == 0)
                m_ppException.Throw();
        }

        public override void AddQueryReaction(Reaction rxn)
        {
            PPReaction ppRxn = (PPReaction)rxn;
            int success = PPSGMappingEngine_addQueryReaction(m_handle, ppRxn.GetHandle(), m_ppException.GetHandle());
            if (success == 0)
                m_ppException.Throw();
        }

        public override int GetNumQueries()
        {
            return PPSGMappingEngine_getNumQueries(m_handle);
        }

        public override void ClearQueries()
        {
            PPSGMappingEngine_clearQueries(m_handle);
        }

        /// <summary>
        /// Unlike CanMapQuery, which reduces the native result to a bool, CanMap returns the raw
        /// int written to the out parameter once the status is nonzero.
        /// </summary>
        public override int CanMap()
        {
            int result;
            int success = PPSGMappingEngine_canMap_JNA(m_handle, out result, m_ppException.GetHandle());
            if (success == 0)
                m_ppException.Throw();
            return result;
        }

        public override bool CanMapQuery(int queryIndex)
        {
            int result;
            int success = PPSGMappingEngine_canMapQuery_JNA(m_handle, queryIndex, out result, m_ppException.GetHandle());
            if (success == 0)
                m_ppException.Throw();
            return result != 0;
        }

        public override void RewindMappingIterator()
        {
            PPSGMappingEngine_rewindMappingIterator(m_handle);
        }

        /// <summary>
        /// The new PPMolecule's handle is given to the native call, which takes no exception handle
        /// and returns no status, so nothing is checked on the managed side.
        /// </summary>
        public override Molecule GetQuery(int queryIndex)
        {
            PPMolecule ppMol = new PPMolecule();
            PPSGMappingEngine_getQueryMolecule(m_handle, queryIndex, ppMol.GetHandle());
            return ppMol;
        }

        public override bool GetNextMapping(out int queryIndex, out int[] mappedAtoms, out int[] mappedBonds)
        {
            // Both arrays start as null so they stay null on the false path. queryIndex itself is
            // assigned by the native call.
            mappedAtoms = null;
            mappedBonds = null;
            IntPtr atomMap;
            int atomMapSize;
            IntPtr bondMap;
            int bondMapSize;
            int success = PPSGMappingEngine_getNextMapping_JNA(m_handle, out queryIndex, out atomMap, out atomMapSize, out bondMap, out bondMapSize, m_ppException.GetHandle());
            if (success == 0)
                m_ppException.Throw();
            // A negative query index from the native side ends the iteration: the method returns
            // false and both arrays stay null. A caller loops while this method returns true.
            if (queryIndex < 0)
                return false;

            // Conversion happens only after the end check. Each native pointer is paired with its
            // own size from the same call.
            mappedAtoms = NativeUtils.GetIntArrayFromIntPtr(atomMap, atomMapSize);
            mappedBonds = NativeUtils.GetIntArrayFromIntPtr(bondMap, bondMapSize);

            return true;
        }

        public override bool AlignMoleculeToQuery(Molecule mol)
        {
            PPMolecule ppMol = (PPMolecule)mol;
            bool success = false;
            double rms = 0.0;
            // The engine writes both a success flag and an RMS value, but only the flag is
            // returned. A zero res is a failed call, which is distinct from success coming back
            // false.
            int res = PPSGMappingEngine_alignTargetToQuery(m_handle, ppMol.GetHandle(), out success, out rms, m_ppException.GetHandle());
            if (res == 0)
                m_ppException.Throw();

            return success;
        }
    }
}
