/*
 * Wraps a native structure checker behind the StructureChecker base class. The constructor gets an
 * integer handle from ppchemapi.dll, and every method passes that handle, with the handle of the
 * cast molecule or reaction, to a matching native export. Setter methods only change state held by
 * the native checker, so call them before the checks they should affect. Each call that can fail
 * returns a success flag, and a zero flag hands control to the shared PPException object. Query,
 * register and prepare calls copy the native error or warning messages into fields, which the
 * getters return until the next call of the same kind.
 */
using System;
using System.Runtime.InteropServices;


namespace CytaTor
{
	internal class PPStructureChecker : StructureChecker
	{
		/// <summary>
		/// Creation returns the integer handle that identifies this checker's native state; Dispose
		/// treats only positive values as live.
		/// </summary>
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_create();
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_destroy(int handle);

		[DllImport("ppchemapi.dll")] static extern void PPStructureChecker_SetRegisterCheckContext(int handle, int checkContext);
		[DllImport("ppchemapi.dll")] static extern void PPStructureChecker_SetQueryCheckContext(int handle, int checkContext);

		/// <summary>
		/// Each _JNA export returns nonzero when the native call completed, writes the verdict
		/// through its out parameter, and takes the exception object's handle as its last argument.
		/// </summary>
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_QueryCheckMolecule_JNA(int handle, int molHandle, out int status, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_QueryCheckReaction_JNA(int handle, int rxnHandle, out int status, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_RegisterCheckMolecule_JNA(int handle, int molHandle, out int status, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_RegisterCheckReaction_JNA(int handle, int rxnHandle, out int status, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_GetNumErrorStrings(int handle);
		/// <summary>
		/// Error and warning strings come back as a pointer plus a length rather than as a
		/// marshalled string, and NativeUtils turns the pair into a managed string.
		/// </summary>
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_GetIthErrorString(int handle, int errorStringIndex, out IntPtr errorString, out int errorStringLength);
		[DllImport("ppchemapi.dll")] static extern void PPStructureChecker_SetIncludeStereoInRegisterCheck(int handle, bool includeStereo);
		[DllImport("ppchemapi.dll")] static extern void PPStructureChecker_SetAllowQueryAtomsInRegisterCheck(int handle, bool allowQueryAtoms);

		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_PrepareMoleculeForDirect_JNA(int handle, int mol, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_PrepareReactionForDirect_JNA(int handle, int rxn, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_GetNumWarningStrings(int handle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_GetIthWarningString(int handle, int warningStringIndex, out IntPtr warningString, out int warningStringLength);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_MoleculeIsMeso_JNA(int handle, int mol, out int isMeso, int exceptionHandle);

		[DllImport("ppchemapi.dll")] static extern void PPStructureChecker_SetIsotopeDataFilePath(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string isotopeDataFilePath);
		/// <summary>
		/// These exports return a native pointer to the offending indices together with their
		/// count; the wrapper methods turn the pair into an int array.
		/// </summary>
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_CheckForBadIsotopes_JNA(int handle, int molHandle, out IntPtr badIsotopeAtomIndices, out int numBadIsotopeAtoms, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_CheckForBadValence_JNA(int handle, int molHandle, out IntPtr badValenceAtomIndices, out int numBadValenceAtoms, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_CheckForNonOrganicAtoms_JNA(int handle, int molHandle, out IntPtr nonOrganicAtomIndices, out int numNonOrganicAtoms, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_CheckForBadStereoAtoms_JNA(int handle, int molHandle, out IntPtr badStereoAtomIndices, out int numBadStereoAtoms, int exceptionHandle);

		[DllImport("ppchemapi.dll")] static extern void PPStructureChecker_SetBumpDistance(int handle, double bumpDistance);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_GetBumpAtoms_JNA(int handle, int molHandle, out IntPtr outAtomIndicesPtr, out int numOutAtomIndices, int exceptionHandle);
		[DllImport("ppchemapi.dll")] static extern int PPStructureChecker_GetCrossingBonds_JNA(int handle, int molHandle, out IntPtr outBondIndicesPtr, out int numOutBondIndices, int exceptionHandle);

		/// <summary>
		/// Native checker handle, set to -1 after Dispose so that a later Dispose does not destroy
		/// it a second time.
		/// </summary>
		int m_handle;
		/// <summary>
		/// One exception object is shared by every call on this checker, and its handle goes to
		/// each export that reports success.
		/// </summary>
		PPException m_ppException;

		/// <summary>
		/// Both kinds of check read errors through the same two native exports, so each kind keeps
		/// its own managed copy; both fields stay null until their first check has run.
		/// </summary>
		string[] m_queryCheckErrorStrings;
		string[] m_registerCheckErrorStrings;
		/// <summary>
		/// Warnings from the last PrepareForDirect call; null until one has run.
		/// </summary>
		string[] m_perceiveStructureWarningStrings;

		public PPStructureChecker () : base ()
		{
			m_handle = PPStructureChecker_create();
			m_ppException = new PPException();
		}

		/// <summary>
		/// The finalizer takes the same release path, so a checker that is never disposed still has
		/// its native handle destroyed when it is finalized.
		/// </summary>
		~PPStructureChecker ()
		{
			Dispose ();
		}

		public override void Dispose()
		{
			// Only positive handles are destroyed; after the first call the handle is -1, so a
			// repeated Dispose, for example from the finalizer, skips the native destroy.
			if(m_handle > 0)
				PPStructureChecker_destroy(m_handle);
			m_handle = -1;

			m_ppException.Dispose();
		}

		public override void SetRegisterCheckContext(RegisterContext context)
		{
			// The enum is passed as its integer value, so the native side receives whatever number
			// each RegisterContext member has.
			PPStructureChecker_SetRegisterCheckContext(m_handle, (int)context);
		}

		public override void SetQueryCheckContext(QueryContext context)
		{
			PPStructureChecker_SetQueryCheckContext(m_handle, (int)context);
		}

		public override bool QueryCheck(Molecule molecule)
		{
			int iPassed;
			// The cast requires a PPMolecule; a Molecule from any other implementation raises
			// InvalidCastException here, before any native call.
			PPMolecule ppMolecule = (PPMolecule)molecule;
			// iPassed receives the check's verdict, while success only reports whether the native
			// call itself completed.
			int success = PPStructureChecker_QueryCheckMolecule_JNA(m_handle, ppMolecule.GetHandle(), out iPassed, m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			// Taken right after the check so the query list describes this molecule; RegisterCheck
			// fills its own field from the same native list.
			m_queryCheckErrorStrings = GetErrorStrings();      
			// Any nonzero flag counts as passed: 1 gives true, 0 gives false.
			return iPassed != 0;
		}

		public override bool QueryCheck(Reaction reaction)
		{
			int iPassed;
			PPReaction ppReaction = (PPReaction)reaction;
			int success = PPStructureChecker_QueryCheckReaction_JNA(m_handle, ppReaction.GetHandle(), out iPassed, m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			// Same snapshot as the molecule overload, so after a reaction is checked the query
			// strings describe that reaction.
			m_queryCheckErrorStrings = GetErrorStrings();      
			return iPassed != 0;
		}

		public override bool RegisterCheck(Molecule molecule)
		{
			int iPassed;
			PPMolecule ppMolecule = (PPMolecule)molecule;
			int success = PPStructureChecker_RegisterCheckMolecule_JNA(m_handle, ppMolecule.GetHandle(), out iPassed, m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			// Stored apart from the query snapshot, so a register check leaves the last query
			// errors untouched.
			m_registerCheckErrorStrings = GetErrorStrings();      
			return iPassed != 0;
		}

		public override bool RegisterCheck(Reaction reaction)
		{
			int iPassed;
			PPReaction ppReaction = (PPReaction)reaction;
			int success = PPStructureChecker_RegisterCheckReaction_JNA(m_handle, ppReaction.GetHandle(), out iPassed, m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			m_registerCheckErrorStrings = GetErrorStrings();      
			return iPassed != 0;
		}

		/// <summary>
		/// Reads the current native error list by count and index: a count of 2 allocates two slots
		/// and fetches entries 0 and 1, and a count of 0 yields an empty array rather than null.
		/// </summary>
		private string[] GetErrorStrings()
		{
			int numErrorStrings = PPStructureChecker_GetNumErrorStrings(m_handle);
			string[] errorStrings = new string[numErrorStrings];
			for(int i = 0; i < numErrorStrings; i++)
			{
				IntPtr iStringPtr;
				int iStringLength;

				PPStructureChecker_GetIthErrorString(m_handle, i, out iStringPtr, out iStringLength);
				errorStrings[i] = NativeUtils.GetStringFromIntPtr(iStringPtr, iStringLength);
			}

			return errorStrings;
		}

		/// <summary>
		/// Returns the stored array instead of a fresh native read, so the result belongs to the
		/// last query check even after other calls; before any QueryCheck it is null.
		/// </summary>
		public override string[] GetQueryCheckErrorStrings()
		{
			return m_queryCheckErrorStrings;
		}

		public override string[] GetRegisterCheckErrorStrings()
		{
			return m_registerCheckErrorStrings;
		}

		/// <summary>
		/// The flag lives on the native checker, so it affects only RegisterCheck calls made after
		/// it is set.
		/// </summary>
		public override void SetIncludeStereoInRegisterCheck(bool includeStereo)
		{
			PPStructureChecker_SetIncludeStereoInRegisterCheck(m_handle, includeStereo);
		}

		public override void SetAllowQueryAtomsInRegisterCheck(bool allowQueryAtoms)
		{
			PPStructureChecker_SetAllowQueryAtomsInRegisterCheck(m_handle, allowQueryAtoms);
		}

		/// <summary>
		/// Works on the molecule through its native handle and records the warnings the native call
		/// leaves behind.
		/// </summary>
		public override void PrepareForDirect(Molecule mol)
		{
			PPMolecule ppMol = (PPMolecule)mol;
			int success = PPStructureChecker_PrepareMoleculeForDirect_JNA(m_handle, ppMol.GetHandle(), m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			// Replaces the previous warning snapshot even when this call raised none, which leaves
			// an empty array.
			m_perceiveStructureWarningStrings = GetWarningStrings();      
		}

		public override void PrepareForDirect(Reaction rxn)
		{
			PPReaction ppRxn = (PPReaction)rxn;
			int success = PPStructureChecker_PrepareReactionForDirect_JNA(m_handle, ppRxn.GetHandle(), m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			m_perceiveStructureWarningStrings = GetWarningStrings();      
		}

		private string[] GetWarningStrings()
		{
			int numWarningStrings = PPStructureChecker_GetNumWarningStrings(m_handle);
			string[] warningStrings = new string[numWarningStrings];
			for(int i = 0; i < numWarningStrings; i++)
			{
				IntPtr iStringPtr;
				int iStringLength;

				PPStructureChecker_GetIthWarningString(m_handle, i, out iStringPtr, out iStringLength);
				warningStrings[i] = NativeUtils.GetStringFromIntPtr(iStringPtr, iStringLength);
			}

			return warningStrings;
		}

		/// <summary>
		/// Null until PrepareForDirect has run once; afterwards it holds the warnings of the most
		/// recent molecule or reaction prepared.
		/// </summary>
		public override string[] GetPerceiveStructureWarningStrings()
		{
			return m_perceiveStructureWarningStrings;
		}

		public override bool MoleculeIsMeso(Molecule mol)
		{
			PPMolecule ppMol = (PPMolecule)mol;
			int isMeso = 0;
			// isMeso is a native int flag, and any nonzero value means the molecule is meso.
			int success = PPStructureChecker_MoleculeIsMeso_JNA(m_handle, ppMol.GetHandle(), out isMeso, m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			return isMeso != 0;
		}

		public override void SetIsotopeDataFilePath(string isotopeFilePath)
		{
			// The path is marshalled as a null-terminated ANSI string for the native checker.
			PPStructureChecker_SetIsotopeDataFilePath(m_handle, isotopeFilePath);
		}

		public override int[] CheckForBadIsotopes(Molecule mol)
		{
			IntPtr iIndicesPtr;
			int numBadIsotopeAtoms;
			
			PPMolecule ppMol = (PPMolecule)mol;
			int success = PPStructureChecker_CheckForBadIsotopes_JNA(m_handle, ppMol.GetHandle(), 
																	out iIndicesPtr, out numBadIsotopeAtoms,
																	m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();
			
			// The pointer and count from the export become a managed int array of atom indices,
			// one entry per offending atom.
			return NativeUtils.GetIntArrayFromIntPtr(iIndicesPtr, numBadIsotopeAtoms);
		}

		public override int[] CheckForBadValence(Molecule mol)
		{
			IntPtr iIndicesPtr;
			int numBadValenceAtoms;
			
			PPMolecule ppMol = (PPMolecule)mol;
			int success = PPStructureChecker_CheckForBadValence_JNA(m_handle, ppMol.GetHandle(), 
																	out iIndicesPtr, out numBadValenceAtoms,
																	m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();
			
			return NativeUtils.GetIntArrayFromIntPtr(iIndicesPtr, numBadValenceAtoms);
		}

		public override int[] CheckForNonOrganicAtoms(Molecule mol)
		{
			IntPtr iIndicesPtr;
			int numNonOrganicAtoms;

			PPMolecule ppMol = (PPMolecule)mol;
			int success = PPStructureChecker_CheckForNonOrganicAtoms_JNA(m_handle, ppMol.GetHandle(), 
																		out iIndicesPtr, out numNonOrganicAtoms,
																		m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();
			
			return NativeUtils.GetIntArrayFromIntPtr(iIndicesPtr, numNonOrganicAtoms);
		}

		public override int[] CheckForBadStereoAtoms(Molecule mol)
		{
			IntPtr iIndicesPtr;
			int numBadStereoAtoms;
			
			PPMolecule ppMol = (PPMolecule)mol;
			int success = PPStructureChecker_CheckForBadStereoAtoms_JNA(m_handle, ppMol.GetHandle(), 
																		out iIndicesPtr, out numBadStereoAtoms,
																		m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();
			
			return NativeUtils.GetIntArrayFromIntPtr(iIndicesPtr, numBadStereoAtoms);
		}

		public override void SetBumpDistance(double bumpDistance)
		{
			// The distance goes into the native checker's state rather than a managed field, so it
			// must be set before GetBumpAtoms runs.
			PPStructureChecker_SetBumpDistance(m_handle, bumpDistance);
		}

		public override int[] GetBumpAtoms(Molecule mol)
		{
			IntPtr iIndicesPtr;
			int numIndices;

			PPMolecule ppMol = (PPMolecule)mol;
			int success = PPStructureChecker_GetBumpAtoms_JNA(m_handle, ppMol.GetHandle(),
															  out iIndicesPtr, out numIndices,
															  m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			return NativeUtils.GetIntArrayFromIntPtr(iIndicesPtr, numIndices);
		}

		/// <summary>
		/// Returns bond indices rather than atom indices, built the same way from the native
		/// pointer and count.
		/// </summary>
		public override int[] GetCrossingBonds(Molecule mol)
		{
			IntPtr iIndicesPtr;
			int numIndices;

			PPMolecule ppMol = (PPMolecule)mol;
			int success = PPStructureChecker_GetCrossingBonds_JNA(m_handle, ppMol.GetHandle(), 
																  out iIndicesPtr, out numIndices,
																  m_ppException.GetHandle());
			if(success == 0)
				m_ppException.Throw();

			return NativeUtils.GetIntArrayFromIntPtr(iIndicesPtr, numIndices);
		}
	}
}
