/*
 * Wraps a native exact-mapping engine from ppchemapi.dll that is given one target molecule or
 * reaction and a list of queries. A caller sets options and the target, adds queries, and then
 * either asks which query maps (CanMap, CanMapQuery) or calls GetNextMapping repeatedly until it
 * returns false, receiving atom and bond index arrays each time. Calls that can fail receive the
 * handle of one shared PPException. A zero status makes that object read the native reason and
 * throw ExternalException. Molecules and reactions are cast to their PP types so that their
 * handles can be passed.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{

    internal class PPExactMap : ExactMap
    {
        private int m_handle;
        /// <summary>
        /// Created and disposed together with the engine, and shared by every call below that
        /// reports failure through a status value.
        /// </summary>
        private PPException m_ppException;

        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_create();
        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_destroy(int handle);
        /// <summary>
        /// Without MarshalAs, the string uses the default DllImport marshalling, which sends it as
        /// a null-terminated ANSI string.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_setFlexMatchString(int handle, string flexMatchStr);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_setPrePerceivedTargetFlag(int handle, bool flag);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_setExpandNonstandardTemplates(int handle, bool flag);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_setTarget(int handle, int ppMol);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_setTargetRxn(int handle, int ppRxn);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_addQuery(int handle, int ppMol);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_addQueryMolecule(int handle, int ppMol, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_addQueryReaction(int handle, int ppRxn, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_getNumQueries(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_clearQueries(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_canMap_JNA(int handle, out Int32 resultQueryIndex, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_canMapQuery_JNA(int handle, int queryIndex, out Int32 result, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPExactMappingEngine_getNextMapping_JNA(int handle, out Int32 queryIndex, out IntPtr atomMapArray, out int atomMapArraySize, out IntPtr bondMapArray, out int bondMapArraySize, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPExactMappingEngine_getQueryMolecule(int handle, int queryIndex, int ppMol);


        public PPExactMap()
        {
            m_handle = PPExactMappingEngine_create();
            m_ppException = new PPException();
        }
        ~PPExactMap()
        {
            Dispose();
        }

        public override void Dispose()
        {
            if (m_handle > 0)
                PPExactMappingEngine_destroy(m_handle);
            m_handle = -1;
            // The shared exception object is disposed here too, and its own reset to -1 stops
            // repeated calls from destroying it twice.
            m_ppException.Dispose();
        }

        public override void SetFlexMatchString(string flexMatchStr)
        {
            PPExactMappingEngine_setFlexMatchString(m_handle, flexMatchStr);
        }

        public override void SetPrePerceivedTargetFlag(bool flag)
        {
            PPExactMappingEngine_setPrePerceivedTargetFlag(m_handle, flag);
        }

        public override void SetExpandNonstandardTemplates(bool flag)
        {
            PPExactMappingEngine_setExpandNonstandardTemplates(m_handle, flag);
        }

        public override void SetTarget(Molecule mol)
        {
            // The cast throws InvalidCastException for any Molecule that is not a PPMolecule. The
            // same applies to reactions below.
            PPMolecule ppMol = (PPMolecule)mol;
            PPExactMappingEngine_setTarget(m_handle, ppMol.GetHandle());
        }

        public override void SetTargetReaction(Reaction rxn)
        {
            PPReaction ppRxn = (PPReaction)rxn;
            PPExactMappingEngine_setTargetRxn(m_handle, ppRxn.GetHandle());
        }

        public override void AddQuery(Molecule mol)
        {
            PPMolecule ppMol = (PPMolecule)mol;
            int retVal = PPExactMappingEngine_addQueryMolecule(m_handle, ppMol.GetHandle(), m_ppException.GetHandle());
            // A status of 0 means failure; the reason stored in m_ppException is then thrown as
            // ExternalException.
            if (retVal == 0) m_ppException.Throw();
        }

        public override void AddQueryReaction(Reaction rxn)
        {
            PPReaction ppRxn = (PPReaction)rxn;
            int retVal = PPExactMappingEngine_addQueryReaction(m_handle, ppRxn.GetHandle(), m_ppException.GetHandle());
            if (retVal == 0) m_ppException.Throw();
        }

        public override Int32 GetNumQueries()
        {
            return PPExactMappingEngine_getNumQueries(m_handle);
        }

        public override void ClearQueries()
        {
            PPExactMappingEngine_clearQueries(m_handle);
        }

        public override Int32 CanMap()
        {
            // The int return is only a status; the method returns the query index that the native
            // call writes.
            int retVal = PPExactMappingEngine_canMap_JNA(m_handle, out int queryIndex, m_ppException.GetHandle());
            if (retVal == 0) m_ppException.Throw();
            return queryIndex;
        }

        public override bool CanMapQuery(Int32 queryIndex)
        {
            int retVal = PPExactMappingEngine_canMapQuery_JNA(m_handle, queryIndex, out int result, m_ppException.GetHandle());
            if (retVal == 0) m_ppException.Throw();
            // The answer arrives as an out int: 0 gives false and any other value gives true.
            return result != 0;
        }

        public override Molecule GetQuery(Int32 queryIndex)
        {
            // Each call creates a new PPMolecule and passes its handle for the engine to fill in,
            // so the caller receives a separate object every time.
            PPMolecule mol = new PPMolecule();
            PPExactMappingEngine_getQueryMolecule(m_handle, queryIndex, mol.GetHandle());
            return mol;
        }

        public override bool GetNextMapping(out Int32 queryIndex, out Int32[] mappedAtoms, out Int32[] mappedBonds)
        {
            // Both arrays start as null so they are defined on the false return, as out parameters
            // require.
            mappedAtoms = null;
            mappedBonds = null;

            int retVal = PPExactMappingEngine_getNextMapping_JNA(m_handle, out queryIndex, out IntPtr atomMapArray, out int atomMapArraySize, out IntPtr bondMapArray, out int bondMapArraySize, m_ppException.GetHandle());
            if (retVal == 0) m_ppException.Throw();

            // A negative query index, for example -1, ends the sequence: the method returns false
            // and both arrays stay null.
            if (queryIndex < 0)
                return false;

            // Only for a real mapping are the native pointers and counts turned into managed
            // arrays.
            mappedAtoms = NativeUtils.GetIntArrayFromIntPtr(atomMapArray, atomMapArraySize);
            mappedBonds = NativeUtils.GetIntArrayFromIntPtr(bondMapArray, bondMapArraySize);
            return true;
        }
    }
}
