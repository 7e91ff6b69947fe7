/*
 * Exposes molecular property and descriptor calculations by forwarding each request to a native
 * calculator object in the "ppchemapi" library, identified by an integer handle. The constructor
 * creates that native object and a PPException whose handle goes with every call that can fail;
 * Dispose, also run by the finalizer, releases them. Each query casts the Molecule (or Reaction)
 * to its PP type, passes both handles, treats a zero return as failure and raises the error
 * through the shared PPException, and otherwise turns the out pointers and lengths into managed
 * strings or arrays with NativeUtils. The atom and bond CIP lookups pass only this object's handle
 * and an index, so CalculateCIPValues must be run on a molecule before them. Option setters
 * forward values straight to the native object and check no result.
 */
using System;

namespace CytaTor
{
	// implement molecular property calculation class
	class PPMolPropCalc : MolPropCalc
	{
		#region members
		
		/// <summary>
		/// Integer handle to the native calculator. Only positive values are treated as live;
		/// Dispose sets it to -1 so a later Dispose, such as the one from the finalizer after an
		/// explicit call, skips the native destroy.
		/// </summary>
		private int m_handle;

		/// <summary>
		/// Shared error carrier whose handle is passed to every call that can fail. After a zero
		/// return, Throw on this object raises the error, so a single instance serves all calls
		/// made on this calculator.
		/// </summary>
		private PPException m_ppException;

		#endregion

		#region constructors
		public PPMolPropCalc()
		{
			// The native object is created first; every later call needs this handle.
			m_handle = PPMolPropCalc_create();
			// Created once and reused for every call rather than per call.
			m_ppException = new PPException();
		}

		/// <summary>
		/// Finalizer that releases the native object if the caller never called Dispose. Dispose
		/// does not suppress finalization, so after an explicit Dispose this runs it again; the
		/// handle guard stops the native object being destroyed twice.
		/// </summary>
		~PPMolPropCalc()
		{
			Dispose();
		}

		#endregion

		#region disposal
		public override void Dispose()
		{
			// The guard skips destruction when the handle was never valid or has already been
			// released.
			if(m_handle > 0) PPMolPropCalc_destroy(m_handle);
			// Marks the calculator as released so a repeated Dispose does nothing native for the
			// handle.
			m_handle = -1;
			m_ppException.Dispose();
		}
		
		#endregion

		#region assemble output
		
		/// <summary>
		/// Gets the formula text from the native side as a pointer and a length and copies it into
		/// a managed string. The includeSpacesBetweenElements flag is passed through unchanged;
		/// other formula options come from the SetMF setters called earlier on this object.
		/// </summary>
		public override String GetMolecularFormula(Molecule mol, bool includeSpacesBetweenElements)
		{
			IntPtr molecularFormulaString;
			int molecularFormulaStringLength;
			// Throws InvalidCastException if the molecule came from a different implementation,
			// since only a PPMolecule carries a native handle.
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolecularFormula_JNA(m_handle, ppMol.GetHandle(), includeSpacesBetweenElements, out molecularFormulaString, out molecularFormulaStringLength, m_ppException.GetHandle());
			// On failure the out pointer and length are not used; Throw raises the error before
			// any conversion is attempted.
			if(boolReturn == 0) m_ppException.Throw();
			// The length returned alongside the pointer bounds the copy, so the text does not rely
			// on a terminator.
			String returnString = NativeUtils.GetStringFromIntPtr(molecularFormulaString, molecularFormulaStringLength);

			return returnString; 
		}

		/// <summary>
		/// Same pattern as the formula call: one native call yielding a pointer and length, a
		/// zero-return check, then conversion to a managed string.
		/// </summary>
		public override String GetMolecularComposition(Molecule mol)
		{
			IntPtr molCompositionString;
			int molCompositionStringLength;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolecularComposition_JNA(m_handle, ppMol.GetHandle(), out molCompositionString, out molCompositionStringLength, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			String returnString = NativeUtils.GetStringFromIntPtr(molCompositionString, molCompositionStringLength);

			return returnString; 
		}

		#endregion

		#region component calculations
		
		// returns molecular weight
		public override double GetMolecularWeight(Molecule mol)
		{
			// Holds the value the native call writes; it is returned only if the call reports
			// success.
			double mw;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolecularWeight_JNA(m_handle, ppMol.GetHandle(), out mw, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return mw; 
		}
		
		// returns molecular mass
		public override double GetMolecularMass(Molecule mol)
		{
			// Filled by the native mass call; a zero return throws before this is returned.
			double mm;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolecularMass_JNA(m_handle, ppMol.GetHandle(), out mm, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return mm; 
		}

		/// <summary>
		/// Reads the molecular volume through its own native entry; the success check comes before
		/// the value is returned.
		/// </summary>
		public override double GetMolecularVolume(Molecule mol)
		{
			double mv;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolecularVolume_JNA(m_handle, ppMol.GetHandle(), out mv, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return mv; 
		}
		
		/// <summary>
		/// Uses a separate native entry from GetMolecularVolume, so the two can give different
		/// values for the same molecule.
		/// </summary>
		public override double GetDSFastVolume(Molecule mol)
		{
			double mv;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetDSFastVolume_JNA(m_handle, ppMol.GetHandle(), out mv, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return mv;            
		}
		
		/// <summary>
		/// The native surface area call fills both the total and the polar area in one pass; this
		/// method returns the first value and discards the second.
		/// </summary>
		public override double GetSurfaceArea(Molecule mol)
		{
			// Both outputs must be declared because the native signature writes both, even though
			// only one is used here.
			double mm, psa;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolecularSurfaceArea_JNA(m_handle, ppMol.GetHandle(), out mm, out psa, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return mm;			
		}

		/// <summary>
		/// Makes the same native call as GetSurfaceArea but returns the second out value, so asking
		/// for both areas runs the calculation twice.
		/// </summary>
		public override double GetPolarSurfaceArea(Molecule mol)
		{
			double mm, psa;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolecularSurfaceArea_JNA(m_handle, ppMol.GetHandle(), out mm, out psa, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return psa;
		}

		/// <summary>
		/// Returns one charge per entry reported by the native side. The native call gives a
		/// pointer and a count, and NativeUtils builds a double array of that many elements from
		/// it.
		/// </summary>
		public override double[] GetGasteigerCharges(Molecule mol)
		{
			IntPtr gasteigerCharges;
			int numGasteigerCharges;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetGasteigerCharges_JNA(m_handle, ppMol.GetHandle(), out gasteigerCharges, out numGasteigerCharges, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			// The count from the native call sizes the array; no other check on it is made here.
			return NativeUtils.GetDoubleArrayFromIntPtr(gasteigerCharges, numGasteigerCharges);
		}

		public override double GetNetPartialCharge(Molecule mol)
		{
			double netPartialCharge;
			PPMolecule ppMol = (PPMolecule) mol;
			// Writes the net partial charge; a zero return throws and the value is not returned.
			int boolReturn = PPMolPropCalc_GetNetPartialCharge_JNA(m_handle, ppMol.GetHandle(), out netPartialCharge, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return netPartialCharge;
		}

		#endregion

		#region descriptors

		/// <summary>
		/// Fills three out strings (InChI, auxiliary info and key) from a single native call. The
		/// success check comes first, so on failure none of the three pointers is converted and the
		/// out parameters stay unassigned because the method throws.
		/// </summary>
		public override void GetInChI(Molecule mol, out String inchiString, out String inchiAuxInfoString, out String inchiKeyString)
		{
			IntPtr inchiString2, inchiAuxInfoString2, inchiKeyString2;
			int inchiStringLength, inchiAuxInfoStringLength, inchiKeyStringLength;
			PPMolecule ppMol = (PPMolecule) mol;
			// Each string comes back as a pointer paired with its own length, in the order string,
			// auxiliary info, key.
			int boolReturn = PPMolPropCalc_GetInChI_JNA(m_handle, ppMol.GetHandle(), out inchiString2, out inchiStringLength, out inchiAuxInfoString2, out inchiAuxInfoStringLength, out inchiKeyString2, out inchiKeyStringLength, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			
			// Each pointer is converted with its matching length; mixing the pairs would copy the
			// wrong number of characters.
			inchiString = NativeUtils.GetStringFromIntPtr(inchiString2, inchiStringLength);
			inchiAuxInfoString = NativeUtils.GetStringFromIntPtr(inchiAuxInfoString2, inchiAuxInfoStringLength);
			inchiKeyString = NativeUtils.GetStringFromIntPtr(inchiKeyString2, inchiKeyStringLength);

		}

		/// <summary>
		/// Reaction version of GetInChI. The PPReaction handle is passed in the native molhandle
		/// position, and the three results are converted exactly as for a molecule.
		/// </summary>
		public override void GetRInChI(Reaction rxn, out String inchiString, out String inchiAuxInfoString, out String inchiKeyString)
		{
			IntPtr inchiString2, inchiAuxInfoString2, inchiKeyString2;
			int inchiStringLength, inchiAuxInfoStringLength, inchiKeyStringLength;
			// Throws InvalidCastException if the reaction is not a PPReaction.
			PPReaction ppRxn = (PPReaction) rxn;
			int boolReturn = PPMolPropCalc_GetRInChI_JNA(m_handle, ppRxn.GetHandle(), out inchiString2, out inchiStringLength, out inchiAuxInfoString2, out inchiAuxInfoStringLength, out inchiKeyString2, out inchiKeyStringLength, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			
			inchiString = NativeUtils.GetStringFromIntPtr(inchiString2, inchiStringLength);
			inchiAuxInfoString = NativeUtils.GetStringFromIntPtr(inchiAuxInfoString2, inchiAuxInfoStringLength);
			inchiKeyString = NativeUtils.GetStringFromIntPtr(inchiKeyString2, inchiKeyStringLength);

		}

		/// <summary>
		/// Gets the NEMA key as a pointer and length and copies it into a managed string after the
		/// success check.
		/// </summary>
		public override String GetNEMAKey(Molecule mol)
		{
			IntPtr nemaKey;
			int nemaKeyLength;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetNEMAKey_JNA(m_handle, ppMol.GetHandle(), out nemaKey, out nemaKeyLength, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			String returnString = NativeUtils.GetStringFromIntPtr(nemaKey, nemaKeyLength);

			return returnString; 
		}

		/// <summary>
		/// Prefixes the key with the native version number and a colon; for example version 2 and
		/// key ABC give "2:ABC".
		/// </summary>
		public override String GetNEMAKeyWithVersion(Molecule mol)
		{
			// The version call takes no exception handle and its result is used without a check.
			int nemaKeyVersion = PPMolPropCalc_GetNEMAKeyVersion(m_handle);
			String nemaKeyWithVersion = nemaKeyVersion.ToString();
			nemaKeyWithVersion += ":";
			// If GetNEMAKey fails it throws and the partly built string is discarded.
			nemaKeyWithVersion += GetNEMAKey(mol);
			return nemaKeyWithVersion;
		}
		
		#endregion
		
		#region compute descriptors
		
		/// <summary>
		/// Same pattern as the other numeric descriptors: native call, zero check through the
		/// shared exception, then the out value.
		/// </summary>
		public override double GetAlogP(Molecule mol)
		{
			double alogp;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetAlogP_JNA(m_handle, ppMol.GetHandle(), out alogp, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return alogp; 
		}
		
		/// <summary>
		/// Returns the value written by the native MolRef call once it has reported success.
		/// </summary>
		public override double GetMolRef(Molecule mol)
		{
			double molref;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetMolRef_JNA(m_handle, ppMol.GetHandle(), out molref, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return molref; 
		}

		/// <summary>
		/// Returns the native count of rotatable bonds after the success check.
		/// </summary>
		public override int GetNumRotatableBonds(Molecule mol)
		{
			int numRotatableBonds;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetNumRotatableBonds_JNA(m_handle, ppMol.GetHandle(), out numRotatableBonds, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return numRotatableBonds; 
		}

		/// <summary>
		/// Donors and acceptors come from one native call; this returns the first count and drops
		/// the second.
		/// </summary>
		public override int GetNumDonors(Molecule mol)
		{
			int numDonors, numAcceptors;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetNumDonorsAndAcceptors_JNA(m_handle, ppMol.GetHandle(), out numDonors, out numAcceptors, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return numDonors; 
		}

		/// <summary>
		/// Repeats the donor and acceptor call and returns the second count, so fetching both runs
		/// the native calculation twice.
		/// </summary>
		public override int GetNumAcceptors(Molecule mol)
		{
			int numDonors, numAcceptors;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetNumDonorsAndAcceptors_JNA(m_handle, ppMol.GetHandle(), out numDonors, out numAcceptors, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return numAcceptors; 
		}

		/// <summary>
		/// Lipinski donors and acceptors share one native call; this returns the first value.
		/// </summary>
		public override int GetNumLipinskiDonors(Molecule mol)
		{
			int numLipinskiDonors, numLipinskiAcceptors;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetNumLipinskiDonorsAndAcceptors_JNA(m_handle, ppMol.GetHandle(), out numLipinskiDonors, out numLipinskiAcceptors, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return numLipinskiDonors; 
		}

		/// <summary>
		/// Same native call as GetNumLipinskiDonors, returning the second value.
		/// </summary>
		public override int GetNumLipinskiAcceptors(Molecule mol)
		{
			int numLipinskiDonors, numLipinskiAcceptors;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetNumLipinskiDonorsAndAcceptors_JNA(m_handle, ppMol.GetHandle(), out numLipinskiDonors, out numLipinskiAcceptors, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return numLipinskiAcceptors; 
		}

		/// <summary>
		/// Returns the violation count written by the native call; a zero return throws instead.
		/// </summary>
		public override int GetNumLipinskiViolations(Molecule mol)
		{
			int numViolations;
			PPMolecule ppMol = (PPMolecule) mol;
			int boolReturn = PPMolPropCalc_GetNumLipinskiViolations_JNA(m_handle, ppMol.GetHandle(), out numViolations, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return numViolations; 
		}

		#endregion

		#region cip labels
		
		/// <summary>
		/// Computes CIP labels for the molecule and returns nothing; the atom and bond lookups read
		/// labels only through this calculator's handle, so this must be run on the molecule first.
		/// </summary>
		public override void CalculateCIPValues(Molecule mol)
		{
			PPMolecule ppMol = (PPMolecule) mol;
			// Only this calculator's handle and the molecule's handle are passed; no labels come
			// back from this call itself.
			int boolReturn = PPMolPropCalc_CalculateCIPValues_JNA(m_handle, ppMol.GetHandle(), m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
		}

		/// <summary>
		/// Looks up the label of one atom by index, with no molecule argument, so the answer comes
		/// from whatever the native calculator holds under its handle.
		/// </summary>
		public override CIPValue GetAtomCIPValue(int atomIndex)
		{
			int cipVal;
			int boolReturn = PPMolPropCalc_GetAtomCIPValue_JNA(m_handle, atomIndex, out cipVal, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			// The integer is cast straight to CIPValue; C# does not check enum casts, so a value
			// with no named member passes through unchanged.
			return (CIPValue) cipVal;
		}

		/// <summary>
		/// Bond counterpart of GetAtomCIPValue, with the same reliance on an earlier
		/// CalculateCIPValues and the same unchecked enum cast.
		/// </summary>
		public override CIPValue GetBondCIPValue(int bondIndex)
		{
			int cipVal;
			int boolReturn = PPMolPropCalc_GetBondCIPValue_JNA(m_handle, bondIndex, out cipVal, m_ppException.GetHandle());
			if(boolReturn == 0) m_ppException.Throw();
			return (CIPValue) cipVal;
		}

		#endregion
		
		#region configure options

		/// <summary>
		/// Option setters from here down return nothing and pass no exception handle, so any native
		/// rejection of a value is not reported here.
		/// </summary>
		public override void SetCIPLabelPotentialStereo(bool labelPotential)
		{
			PPMolPropCalc_SetCIPLabelPotentialStereo(m_handle, labelPotential);
		}
		
		public override void SetCIPLabelUnknownStereo(bool labelUnknown)
		{
			PPMolPropCalc_SetCIPLabelUnknownStereo(m_handle, labelUnknown);
		}
		
		/// <summary>
		/// The timeout is given in seconds as a double and forwarded unchanged.
		/// </summary>
		public override void SetCIPTimeout(double timeoutInSeconds)
		{
			PPMolPropCalc_SetCIPTimeout(m_handle, timeoutInSeconds);
		}
		
		/// <summary>
		/// Returns the native flag through the calculator's handle; no exception handle is passed
		/// with it.
		/// </summary>
		public override bool IsCIPTimeout()
		{
			return PPMolPropCalc_IsCIPTimeout(m_handle);
		}
		
		/// <summary>
		/// The limit is forwarded as given; no range check is made here.
		/// </summary>
		public override void SetCIPMaxNumShells(int maxNumShells)
		{
			PPMolPropCalc_SetCIPMaxNumShells(m_handle, maxNumShells);
		}

		public override void SetCIPMaxNumNodes(int maxNumNodes)
		{
			PPMolPropCalc_SetCIPMaxNumNodes(m_handle, maxNumNodes);
		}

		/// <summary>
		/// Forwarded as given, like the other integer limits.
		/// </summary>
		public override void SetNumBlockedConnections(int numBlockedConnections)
		{
			PPMolPropCalc_SetNumBlockedConnections(m_handle, numBlockedConnections);
		}

		public override void SetCIPUseMPLabels(bool useMP)
		{
			PPMolPropCalc_SetCIPUseMPLabels(m_handle, useMP);
		}
		
		public override void SetCIPTreatUnspecifiedMassAsZero(bool treatUnspecifiedMassAsZero)
		{
			PPMolPropCalc_SetCIPTreatUnspecifiedMassAsZero(m_handle, treatUnspecifiedMassAsZero);
		}
		
		public override void SetCIPAddAtomLabels(bool addAtomLabels)
		{
			PPMolPropCalc_SetCIPAddAtomLabels(m_handle, addAtomLabels);
		}
		
		public override void SetCIPAddBondLabels(bool addBondLabels)
		{
			PPMolPropCalc_SetCIPAddBondLabels(m_handle, addBondLabels);
		}

		/// <summary>
		/// Molecular formula options start here; they are stored on the native object rather than
		/// passed with each formula call.
		/// </summary>
		public override void SetMFIgnoreIsotopes(bool ignoreIsotopes)
		{
			PPMolPropCalc_SetMFIgnoreIsotopes(m_handle, ignoreIsotopes);
		}

		public override void SetMFUse2Hand3HforHydrogenIsotopes(bool use2Hand3H)
		{
			PPMolPropCalc_SetMFUse2Hand3HforHydrogenIsotopes(m_handle, use2Hand3H);
		}

		public override void SetMFSeparateFragments(bool separateFragments)
		{
			PPMolPropCalc_SetMFSeparateFragments(m_handle, separateFragments);
		}
		
		public override void SetMFAddHTMLTags(bool addHTMLTags)
		{
			PPMolPropCalc_SetMFAddHTMLTags(m_handle, addHTMLTags);
		}

		/// <summary>
		/// The path is marshalled as a single-byte LPStr, so characters that the system code page
		/// cannot represent may not reach the native side intact.
		/// </summary>
		public override void SetIsotopeDataFilePath(String isotopeFilePath)
		{
			PPMolPropCalc_SetIsotopeDataFilePath(m_handle, isotopeFilePath);
		}

		#endregion
		
		#region mapping to unmanaged dll calls
		// constructor function for mol prop calc object
        [System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_create();

		// destructor function for mol prop calc object
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_destroy(int handle);
		
		// function get molecular formula of molecule
        [System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetMolecularFormula_JNA(int handle, int molhandle, bool includeSpacesBetweenElements, out IntPtr molecularFormulaString, out int molecularFormulaStringLength, int exceptionHandle);

		// function to get molecular composition of molecule
        [System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetMolecularComposition_JNA(int handle, int molhandle, out IntPtr molecularCompositionString, out int molecularCompositionStringLength, int exceptionHandle);
		
		// function get molecular weight of molecule
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetMolecularWeight_JNA(int handle, int molhandle, out double molecularWeight, int exceptionHandle);

		// function get molecular mass of molecule
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetMolecularMass_JNA(int handle, int molhandle, out double molecularMass, int exceptionHandle);

		// function to get molecular volume
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetMolecularVolume_JNA(int handle, int molhandle, out double molecularVolume, int exceptionHandle);

		// function to get molecular volume, but faster
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetDSFastVolume_JNA(int handle, int molhandle, out double molecularVolume, int exceptionHandle);

		// function to get molecular surface area
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetMolecularSurfaceArea_JNA(int handle, int molhandle, out double molecularMass, out double molPolarSurfaceArea, int exceptionHandle);

		// function to get atomic partial charges using Gasteiger model
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetGasteigerCharges_JNA(int handle, int molHandle, out IntPtr atomGasteigerCharges, out int numAtomGasteigerCharges, int exceptionHandle);

		// function to get net partial charge for a molecule
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetNetPartialCharge_JNA(int handle, int molhandle, out double netPartialCharge, int exceptionHandle);

		// function to get InChI for a molecule
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetInChI_JNA(int handle, int molhandle, out IntPtr inchiString, out int inchiStringLength, out IntPtr inchiAuxInfoString, out int inchiAuxInfoStringLength, out IntPtr inchiKeyString, out int inchiKeyStringLength, int exceptionHandle);

		// function to get RInChI for a reaction
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetRInChI_JNA(int handle, int molhandle, out IntPtr inchiString, out int inchiStringLength, out IntPtr inchiAuxInfoString, out int inchiAuxInfoStringLength, out IntPtr inchiKeyString, out int inchiKeyStringLength, int exceptionHandle);

		// function to get NEMA key
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetNEMAKey_JNA(int handle, int molhandle, out IntPtr nemaKey, out int nemaKeyLength, int exceptionHandle);

		// function to get nema key version number
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetNEMAKeyVersion(int handle);

		// function to get ALogP
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetAlogP_JNA(int handle, int molhandle, out double alogp, int exceptionHandle);

		// function to get MolRef
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetMolRef_JNA(int handle, int molhandle, out double molref, int exceptionHandle);

		// function to get NumRotatableBonds
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetNumRotatableBonds_JNA(int handle, int molhandle, out int numRotatableBonds, int exceptionHandle);
		
		// function to get num donors and acceptors
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetNumDonorsAndAcceptors_JNA(int handle, int molhandle, out int numDonors, out int numAcceptors, int exceptionHandle);
		
		// function to get num lipinski donors and acceptors
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetNumLipinskiDonorsAndAcceptors_JNA(int handle, int molhandle, out int numLipinskiDonors, out int numLipinskiAcceptors, int exceptionHandle);
		
		// function to get num lipinski violations
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetNumLipinskiViolations_JNA(int handle, int molhandle, out int numViolations, int exceptionHandle);
		
		// function to calculate cip labels for molecule
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_CalculateCIPValues_JNA(int handle, int molhandle, int exceptionHandle);

		// function to get cip label for a particular atom
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetAtomCIPValue_JNA(int handle, int atomIndex, out int cipVal, int exceptionHandle);

		// function to get cip label for a particular bond
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern int PPMolPropCalc_GetBondCIPValue_JNA(int handle, int bondIndex, out int cipVal, int exceptionHandle);

		// function to configure cip calculations
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPLabelPotentialStereo(int handle, bool labelPotential);

		/// <summary>
		/// Each remaining CIP entry point takes the calculator handle and one value and matches a
		/// setter above of the same name.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPLabelUnknownStereo(int handle, bool labelUnknown);

		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPTimeout(int handle, double timeoutInSeconds);

		/// <summary>
		/// With no marshalling attribute, the bool return uses the default four-byte Win32 BOOL
		/// form, where any nonzero value means true.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern bool PPMolPropCalc_IsCIPTimeout(int handle);
		
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPUseMPLabels(int handle, bool useMP);

		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPMaxNumShells(int handle, int maxNumShells);

		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPMaxNumNodes(int handle, int maxNumNodes);

		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetNumBlockedConnections(int handle, int numBlockedConnections);

		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPTreatUnspecifiedMassAsZero(int handle, bool treatUnspecifiedMassAsZero);
		
		/// <summary>
		/// Sets whether atom labels are added, forwarded unchanged from SetCIPAddAtomLabels.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPAddAtomLabels(int handle, bool addAtomLabels);
		
		/// <summary>
		/// Bond counterpart of the atom label option, forwarded unchanged from SetCIPAddBondLabels.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetCIPAddBondLabels(int handle, bool addBondLabels);

		// function to configure molecular formula
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetMFIgnoreIsotopes(int handle, bool ignoreIsotopes);
		
		// function to configure molecular formula
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetMFUse2Hand3HforHydrogenIsotopes(int handle, bool use2Hand3H);
		
		// function to configure molecular formula
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetMFSeparateFragments(int handle, bool separateFragments);
		
		// function to configure molecular formula
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetMFAddHTMLTags(int handle, bool addHTMLTags);

		// function to configure dat files
		[System.Runtime.InteropServices.DllImport("ppchemapi")]
		private static extern void PPMolPropCalc_SetIsotopeDataFilePath(int handle, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string isotopeDataFilePath);
		#endregion
	}
}
