/*
 * Drives a native tautomer generator held through an integer handle, paired with a PPException
 * whose handle is passed to each call that returns a status. Option setters pass their values
 * straight to the engine and return nothing. GenerateTautomers hands a molecule to the engine and
 * reports whether it is now loaded with tautomers; the count, score, canonical and index-based
 * calls then query the engine, and ClearLoadedTautomers is its clearing call. Each
 * status-returning call compares the result with CSOperationStatus.Failure and, on a match, calls
 * Throw on the shared PPException. Error details therefore travel through that object rather than
 * through return values. Molecules cross the boundary only as PPMolecule handles.
 */
using System.Runtime.InteropServices;

namespace CytaTor
{
    /// <summary>
    /// No option values or tautomer results are kept in managed fields, so reading them back always
    /// goes through the native engine.
    /// </summary>
    class PPGenTautomers : GenTautomers
    {
        // C++ native functions

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_create();

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_destroy(int handle);

        /// <summary>
        /// Enum options cross as plain ints, so renumbering CarbonAsDonorFlag or AmideFlag changes
        /// the value the engine receives.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetCarbonAsDonorFlag(int handle, int carbonAsDonorFlag);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetAmideFlag(int handle, int amideFlag);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetMaxTautomers(int handle, [MarshalAs(UnmanagedType.I4)] int maxTautomers);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetMaxTautomersToTry(int handle, [MarshalAs(UnmanagedType.I4)] int maxTautomersToTry);

        /// <summary>
        /// Boolean options are marshaled as one-byte values (I1), not as the four-byte Win32 BOOL
        /// that P/Invoke uses for bool by default.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetMakeAllSp2Acceptors(int handle, [MarshalAs(UnmanagedType.I1)] bool makeAllSp2Acceptors);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetEstimateNumberOfTautomers(int handle, [MarshalAs(UnmanagedType.I1)] bool estimateNumberOfTautomers);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetPerceiveChargeTautomerization(int handle, [MarshalAs(UnmanagedType.I1)] bool perceiveChargeTautomerization);

        [DllImport("ppchemapi.dll")]
        private static extern void PPGenerateTautomers_SetTautomerizeHydrogenIsotopes(int handle, [MarshalAs(UnmanagedType.I1)] bool tautomerizeHydrogenIsotopes);

        /// <summary>
        /// Status-returning imports take the PPException handle as their last argument; the caller
        /// compares the int result with CSOperationStatus.Failure.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_EnumerateCanonicalTautomer_JNA(int handle, [MarshalAs(UnmanagedType.I4)] int inputMolHandle, [MarshalAs(UnmanagedType.I4)] int outputMolHandle,
                                                                                     [MarshalAs(UnmanagedType.I4)] out int engineLoadedWithTautomers, [MarshalAs(UnmanagedType.I4)] out int numTautomers, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_GenerateTautomers_JNA(int handle, [MarshalAs(UnmanagedType.I4)] int inputMolHandle,
                                                                            [MarshalAs(UnmanagedType.I4)] out int engineLoadedWithTautomers, [MarshalAs(UnmanagedType.I4)] out int numTautomers, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        /// <summary>
        /// The score comes back through an out double next to the output molecule; GetTautomer
        /// passes calcScore false and discards it.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_GetTautomerByIndex_JNA(int handle, [MarshalAs(UnmanagedType.I4)] int index, [MarshalAs(UnmanagedType.I4)] int outputMolHandle,
                                                                             [MarshalAs(UnmanagedType.I1)] bool calcScore, [MarshalAs(UnmanagedType.R8)] out double tautomerScore, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_IsEngineLoadedWithTautomers_JNA(int handle, [MarshalAs(UnmanagedType.I4)] out int engineLoadedWithTautomers, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_ClearLoadedTautomers_JNA(int handle, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_GetNumTautomers_JNA(int handle, [MarshalAs(UnmanagedType.I4)] out int numTautomers, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_GetCanonicalTautomer_JNA(int handle, [MarshalAs(UnmanagedType.I4)] int outputMolHandle, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_GetTautomerScoreByIndex_JNA(int handle, [MarshalAs(UnmanagedType.I4)] int index,
                                                                                  [MarshalAs(UnmanagedType.R8)] out double tautomerScore, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);

        /// <summary>
        /// The estimate comes back as a double through an out parameter rather than as an int
        /// count.
        /// </summary>
        [DllImport("ppchemapi.dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern int PPGenerateTautomers_EstimateNumTautomers_JNA(int handle, [MarshalAs(UnmanagedType.I4)] int inputMolHandle,
                                                                               [MarshalAs(UnmanagedType.R8)] out double numTautomers, [MarshalAs(InteropValues.CSOperationSuccessUnmanagedType)] int exceptionHandle);


        // Member variables
        private int m_handle;
        /// <summary>
        /// Created in the constructor, shared by every status-returning call, and disposed together
        /// with the engine handle.
        /// </summary>
        private PPException m_ppException;

        // Member functions

        public PPGenTautomers()
        {
            // Dispose treats only values above zero as a live engine handle.
            m_handle = PPGenerateTautomers_create();
            m_ppException = new PPException();
        }

        ~PPGenTautomers()
        {
            // The finalizer path reuses Dispose; the handle guard skips the destroy call if
            // Dispose already ran.
            Dispose();
        }

        override public void Dispose()
        {
            if (m_handle > 0)
                PPGenerateTautomers_destroy(m_handle);
            // Writing -1 makes any later Dispose skip the destroy call.
            m_handle = -1;
            m_ppException.Dispose();
        }

        override public void SetCarbonAsDonorFlag(CarbonAsDonorFlag flag)
        {
            // The cast passes the enum's numeric value unchanged.
            PPGenerateTautomers_SetCarbonAsDonorFlag(m_handle, (int)flag);
        }

        override public void SetAmideFlag(AmideFlag flag)
        {
            PPGenerateTautomers_SetAmideFlag(m_handle, (int)flag);
        }

        override public void SetMaxTautomers(int maxTautomers)
        {
            PPGenerateTautomers_SetMaxTautomers(m_handle, maxTautomers);
        }

        override public void SetMaxTautomersToTry(int maxTautomersToTry)
        {
            PPGenerateTautomers_SetMaxTautomersToTry(m_handle, maxTautomersToTry);
        }

        override public void SetMakeAllSp2Acceptors(bool makeAllSp2Acceptors)
        {
            PPGenerateTautomers_SetMakeAllSp2Acceptors(m_handle, makeAllSp2Acceptors);
        }

        override public void SetEstimateNumberOfTautomers(bool estimateNumberOfTautomers)
        {
            PPGenerateTautomers_SetEstimateNumberOfTautomers(m_handle, estimateNumberOfTautomers);
        }

        override public void SetPerceiveChargeTautomerization(bool perceiveChargeTautomerization)
        {
            PPGenerateTautomers_SetPerceiveChargeTautomerization(m_handle, perceiveChargeTautomerization);
        }

        override public void SetTautomerizeHydrogenIsotopes(bool tautomerizeHydrogenIsotopes)
        {
            PPGenerateTautomers_SetTautomerizeHydrogenIsotopes(m_handle, tautomerizeHydrogenIsotopes);
        }

        override public bool GenerateTautomers(Molecule mol)
        {
            int engineLoadedWithTautomers, numTautomers;
            // Only a PPMolecule works here: another Molecule subtype throws InvalidCastException
            // at the cast, and a null argument fails when GetHandle is called.
            PPMolecule ppmol = (PPMolecule)mol;
            // The native call also fills numTautomers, but it is discarded; callers read the count
            // afterwards through GetNumTautomers.
            int result = PPGenerateTautomers_GenerateTautomers_JNA(m_handle, ppmol.GetHandle(), out engineLoadedWithTautomers, out numTautomers, m_ppException.GetHandle());
            // Only the Failure status triggers Throw; any other status falls through to the
            // return.
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
            // The native flag is an int, so any nonzero value maps to true: 1 gives true, 0 gives
            // false.
            return (engineLoadedWithTautomers != 0);
        }

        override public double EstimateNumTautomers(Molecule mol)
        {
            double numTautomers;
            // The molecule goes straight to the engine, unlike the count and index getters, which
            // take no molecule.
            PPMolecule ppmol = (PPMolecule)mol;
            int result = PPGenerateTautomers_EstimateNumTautomers_JNA(m_handle, ppmol.GetHandle(), out numTautomers, m_ppException.GetHandle());
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
            return numTautomers;
        }

        override public int GetNumTautomers()
        {
            int numTautomers = 0;
            int result = PPGenerateTautomers_GetNumTautomers_JNA(m_handle, out numTautomers, m_ppException.GetHandle());
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
            return numTautomers;
        }

        override public bool IsEngineLoadedWithTautomers()
        {
            int engineLoadedWithTautomers = 0;
            int result = PPGenerateTautomers_IsEngineLoadedWithTautomers_JNA(m_handle, out engineLoadedWithTautomers, m_ppException.GetHandle());
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
            return (engineLoadedWithTautomers != 0);
        }

        override public void ClearLoadedTautomers()
        {
            // This call returns only a status, so failure is the only thing checked.
            int result = PPGenerateTautomers_ClearLoadedTautomers_JNA(m_handle, m_ppException.GetHandle());
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
        }

        override public void GetCanonicalTautomer(Molecule outputCanonicalTautomer)
        {
            // The caller supplies the destination molecule, which is passed by handle; this method
            // creates no molecule itself.
            PPMolecule ppmol = (PPMolecule)outputCanonicalTautomer;
            int result = PPGenerateTautomers_GetCanonicalTautomer_JNA(m_handle, ppmol.GetHandle(), m_ppException.GetHandle());
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
        }

        override public void GetTautomer(int index, Molecule outputTautomer)
        {
            // Score calculation is switched off and the out score is ignored; GetTautomerScore
            // fetches scores separately by index.
            bool calcScore = false;
            double tautomerScore = 0.0;
            PPMolecule ppmol = (PPMolecule)outputTautomer;
            int result = PPGenerateTautomers_GetTautomerByIndex_JNA(m_handle, index, ppmol.GetHandle(), calcScore, out tautomerScore, m_ppException.GetHandle());
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
        }

        override public double GetTautomerScore(int index)
        {
            double tautomerScore = 0.0;
            // Uses the same index numbering as GetTautomer, so a score can be matched to the
            // molecule fetched for that index.
            int result = PPGenerateTautomers_GetTautomerScoreByIndex_JNA(m_handle, index, out tautomerScore, m_ppException.GetHandle());
            if (result == (int)InteropValues.CSOperationStatus.Failure)
                m_ppException.Throw();
            return tautomerScore;
        }
    }
}
