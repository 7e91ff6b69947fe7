/*
 * Drives a native mapping engine from ppchemapi.dll. A target molecule or reaction and a list of
 * queries are stored in the engine, which then answers whether the target maps and enumerates
 * individual atom and bond mappings. The native side holds this state between calls, so calls
 * build on one another: set options and the target, add queries, then call CanMap or CanMapQuery,
 * or rewind and loop over GetNextMapping. Calls that can fail return a status, and 0 sends the
 * shared PPException to Throw. Molecules and reactions are cast to their PP wrappers and passed by
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using CytaTor;

namespace CytaTor
{
	internal class PPSGMap : SGMap
	{
		private int m_handle;
		private PPException m_ppException;

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_create();

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_destroy(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_setSearchOptions(int handle, int option, int value);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_getSearchOptions(int handle, int option);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_setPrePerceivedTargetFlag(int handle, bool flag);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_setExpandNonstandardTemplates(int handle, bool flag);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_setTarget(int handle, int ppMol);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_setTargetRxn(int handle, int ppRxn);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_addQuery(int handle, int ppMol);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_addQueryMolecule(int handle, int ppMol, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_addQueryReaction(int handle, int ppRxn, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_getNumQueries(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_clearQueries(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_canMap_JNA(int handle, out int resultQueryIndex, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_canMapQuery_JNA(int handle, int queryIndex, out int result, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_rewindMappingIterator(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSGMappingEngine_getNextMapping_JNA(int handle, out int queryIndex, out System.IntPtr atomMapArray, out int atomMapArraySize, out System.IntPtr bondMapArray, out int bondMapArraySize, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSGMappingEngine_getQueryMolecule(int handle, int queryIndex, int ppMol);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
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
			if (m_handle > 0) PPSGMappingEngine_destroy(m_handle);
			m_handle = -1;
            m_ppException.Dispose();
		}

		public override void SetSearchOption(SGMap.SearchOption option, bool value)
		{
			// Booleans travel as 1 or 0 in the native int option slot. GetSearchOption reads any
			// nonzero value back as true.
			PPSGMappingEngine_setSearchOptions(m_handle, (int)option, (value ? 1 : 0));
		}

		public override bool GetSearchOption(SGMap.SearchOption option)
		{
			int searchOption = PPSGMappingEngine_getSearchOptions(m_handle, (int)option);
			return searchOption != 0;
		}

		public override void SetPrePerceivedTargetFlag(bool flag)
		{
			PPSGMappingEngine_setPrePerceivedTargetFlag(m_handle, flag);
		}

		public override void SetExpandNonstandardTemplates(bool flag)
		{
			PPSGMappingEngine_setExpandNonstandardTemplates(m_handle, flag);
		}

		public override void SetTarget(Molecule mol)
		{
            // A target that is not a PPMolecule throws InvalidCastException here, unwrapped,
            // because these setters have no try block.
            PPMolecule ppMol = (PPMolecule) mol;
			PPSGMappingEngine_setTarget(m_handle, ppMol.GetHandle());
		}

		public override void SetTargetReaction(Reaction rxn)
		{
            PPReaction ppRxn = (PPReaction) rxn;
			PPSGMappingEngine_setTargetRxn(m_handle, ppRxn.GetHandle());
		}
		
		public override void AddQuery(Molecule mol)
		{
            PPMolecule ppMol = (PPMolecule) mol;
			// Queries go through the status-returning addQueryMolecule entry. A status of 0 hands
			// the error to m_ppException.
			int status = PPSGMappingEngine_addQueryMolecule(m_handle, ppMol.GetHandle(), m_ppException.GetHandle());
            if (status == 0)
                m_ppException.Throw();
		}
		
		public override void AddQueryReaction(Reaction rxn)
		{
            PPReaction ppRxn = (PPReaction) rxn;
			int status = PPSGMappingEngine_addQueryReaction(m_handle, ppRxn.GetHandle(), m_ppException.GetHandle());
			if (status == 0)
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

		public override int CanMap()
		{
			int queryIndex;
			int status = PPSGMappingEngine_canMap_JNA(m_handle, out queryIndex, m_ppException.GetHandle());
			if (status == 0)
                m_ppException.Throw();
			// The result is the out index, not the status. The status only decides whether
			// m_ppException.Throw() is called first.
			return queryIndex;
		}
		
		public override bool CanMapQuery(int queryIndex)
		{
			int retval;
			int status = PPSGMappingEngine_canMapQuery_JNA(m_handle, queryIndex, out retval, m_ppException.GetHandle());
			if (status == 0)
                m_ppException.Throw();
			// The native answer arrives through the out int and becomes true for any nonzero
			// value.
			return retval != 0;
		}
		
		public override void RewindMappingIterator()
		{
			PPSGMappingEngine_rewindMappingIterator(m_handle);
		}

		public override Molecule GetQuery(int queryIndex)
		{
			PPMolecule queryMol = new PPMolecule();
			// This call returns no status, so a bad queryIndex is not reported through
			// m_ppException. The caller always gets the new PPMolecule, whatever the native side
			// did with it.
			PPSGMappingEngine_getQueryMolecule(m_handle, queryIndex, queryMol.GetHandle());
			return queryMol;
		}

		public override bool GetNextMapping(out int queryIndex, out int[] mappedAtoms, out int[] mappedBonds)
		{
			// Both arrays are set to null first, so on the false path below they are still defined
			// and null.
			mappedAtoms = null;
			mappedBonds = null;
			System.IntPtr atomMapArray;
			int atomMapArraySize;
			System.IntPtr bondMapArray;
			int bondMapArraySize;
			
			int status = PPSGMappingEngine_getNextMapping_JNA(m_handle, out queryIndex, out atomMapArray, out atomMapArraySize, out bondMapArray, out bondMapArraySize, m_ppException.GetHandle());
			if (status == 0)
                m_ppException.Throw();
			// A negative query index from the native side is the end signal. False is returned
			// with both arrays left null.
			if (queryIndex < 0)
				return false;
			
			// Atoms and bonds are copied separately, each using the size that the native call
			// reported alongside its pointer.
			mappedAtoms = NativeUtils.GetIntArrayFromIntPtr(atomMapArray, atomMapArraySize);
			mappedBonds = NativeUtils.GetIntArrayFromIntPtr(bondMapArray, bondMapArraySize);
			return true;
		}

		public override bool AlignMoleculeToQuery(Molecule mol)
		{
            PPMolecule ppMol = (PPMolecule) mol;
			bool success = false;
			double rms = 0.0;
			// Only the success flag reported by the native alignment is returned. Default bool
			// marshalling reads it as a 4-byte BOOL.
			int status = PPSGMappingEngine_alignTargetToQuery(m_handle, ppMol.GetHandle(), out success, out rms, m_ppException.GetHandle());
			if (status == 0)
                m_ppException.Throw();
			return success;
		}
	}
}
