/*
 * Wraps a native fingerprint calculator reached through P/Invoke, holding an integer handle to it
 * and a PPException whose handle goes into every native call, so that a zero return can be raised
 * as a managed exception. The constructor creates the native object and applies a default setting:
 * atom-type abstraction, extended connectivity, fingerprint output and distance 6. The setting can
 * be changed from enum values or parsed from a name string. The molecule and reaction methods then
 * copy the native integer result into a managed array. Dispose releases the native handle and the
 * exception object.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
	class PPCalcFingerprints : CalcFingerprints
	{
		/// <summary>
		/// Native calculator handle, set by the constructor and set to -1 by Dispose, so the
		/// greater-than-zero check skips destroy on any later Dispose.
		/// </summary>
		private int m_handle = 0;
		/// <summary>
		/// Shared error holder: its handle is passed to each checked native call, and Throw is
		/// called when that call returns 0.
		/// </summary>
		private PPException m_ppException = null;

        [DllImport("ppchemapi.dll")] static extern int PPCalcFingerprints_create();
        [DllImport("ppchemapi.dll")] static extern int PPCalcFingerprints_destroy(int handle);
        /// <summary>
        /// The _JNA entry points return 0 on failure and report the error through the exception
        /// handle in their last argument.
        /// </summary>
        [DllImport("ppchemapi.dll")] static extern int PPCalcFingerprints_SetFingerprintType_JNA(int handle, int abstraction, int extension, int outputType, int distance, int exceptionHandle);
        [DllImport("ppchemapi.dll")] static extern int PPCalcFingerprints_CalculateIntegerFingerprint_JNA(int handle, int molHandle, out IntPtr name, out int nameLength, out IntPtr fpIntegerBits, out int numFpIntegerBits, int exceptionHandle);
        [DllImport("ppchemapi.dll")] static extern int PPCalcFingerprints_CalculateIntegerFingerprintForReaction_JNA(int handle, int rxnHandle, out IntPtr name, out int nameLength, out IntPtr fpIntegerBits, out int numFpIntegerBits, int exceptionHandle);
        [DllImport("ppchemapi.dll")] static extern int PPCalcFingerprints_GetOutputFingerprintName_JNA(int handle, out IntPtr name, out int nameLength, int exceptionHandle);
        
		public PPCalcFingerprints()
        {
            m_handle = PPCalcFingerprints_create();
            m_ppException = new PPException();
			// Uses the private method rather than the overridable SetFingerprintType, so no
			// derived override runs during construction.
			InternalSetFingerprintType(AtomAbstraction.AtomType, ExtensionType.ExtendedConnectivity,
				OutputType.Fingerprint, 6);
        }

		~PPCalcFingerprints()
        {
            Dispose();
        }

        public override void Dispose()
        {
            if (m_handle > 0)
                PPCalcFingerprints_destroy(m_handle);
            m_handle = -1;
            m_ppException.Dispose();
        }

		private void InternalSetFingerprintType(AtomAbstraction abstr, ExtensionType extType, OutputType outType, int maxDistance)
        {
            int ret = PPCalcFingerprints_SetFingerprintType_JNA(m_handle, (int)abstr, (int)extType, (int)outType, maxDistance, m_ppException.GetHandle());
            if (ret == 0)
                m_ppException.Throw();
        }

		public override void SetFingerprintType(AtomAbstraction abstr, ExtensionType extType, OutputType outType, int maxDistance)
        {
            InternalSetFingerprintType(abstr, extType, outType, maxDistance);
        }

		public override void SetFingerprintType(string fingerprintName)
        {
            // Expected format is an abstraction letter, an extension letter, 'F', an output
            // letter, '_', then the distance. For example, "ECFP_6" gives AtomType,
            // ExtendedConnectivity, Fingerprint and 6, while "FPFC_4" gives FunctionalClass, Path,
            // Counts and 4. The minimum of 6 characters ensures at least one distance character
            // after the underscore.
            if (fingerprintName.Length < 6)
                throw new Exception("Fingerprint name must be at least 6 characters long");
            AtomAbstraction aa = AtomAbstraction.AtomType;
            ExtensionType et = ExtensionType.ExtendedConnectivity;
            OutputType ot = OutputType.Fingerprint;
            int dist = 6;
            char c1 = fingerprintName[0];
            switch (c1)
            {
                case 'E': aa = AtomAbstraction.AtomType; break;
                case 'F': aa = AtomAbstraction.FunctionalClass; break;
                case 'L': aa = AtomAbstraction.ALogPCode; break;
                case 'S': aa = AtomAbstraction.Sybyl; break;
                case 'I': aa = AtomAbstraction.InChI; break;
                case 'J': aa = AtomAbstraction.InChIFunction; break;
				case 'R': aa = AtomAbstraction.Reaction; break;
				case 'Q': aa = AtomAbstraction.ReactionSiteOnly; break;
                default:
                    throw new Exception("First letter of " + c1 +
                        " does not coincide with a supported AtomAbstraction.");
            }
            char c2 = fingerprintName[1];
            switch (c2)
            {
                case 'C' : et = ExtensionType.ExtendedConnectivity; break;
                case 'P' : et = ExtensionType.Path; break;
                case 'H' : et = ExtensionType.HashedAtomEnvironment; break;
                default:
                    throw new Exception("Second letter of " + c2 +
                        " does not coincide with a supported ExtensionType.");
            }
            char c3 = fingerprintName[2];
            if (c3 != 'F')
                throw new Exception("The third letter of a fingerprint name must be 'F'");
            char c4 = fingerprintName[3];
            switch (c4)
            {
                case 'C': ot = OutputType.Counts; break;
                case 'P': ot = OutputType.Fingerprint; break;
                default:
                    throw new Exception("Fourth letter of " + c4 +
                        " does not coincide with a supported OutputType.");
            }
            char c5 = fingerprintName[4];
            if (c5 != '_')
                throw new Exception("The fifth character of a fingerprint name must be an underscore '_'");
            // Everything after the underscore is the distance, so "ECFP_12" gives 12.
            // Convert.ToInt32 throws a FormatException for non-numeric text.
            string distStr = fingerprintName.Substring(5);
            dist = Convert.ToInt32(distStr);
            // Odd distances are rejected only for extended connectivity: "ECFP_5" throws, while
            // "EPFP_5" passes.
            if (et == ExtensionType.ExtendedConnectivity && dist % 2 != 0)
                throw new Exception("Only even distances are allowed for ExtendedConnectivity fingerprints.");
            // Goes through the virtual overload, so a derived override of the enum version is
            // used.
            this.SetFingerprintType(aa, et, ot, dist);
        }

		public override int[] CalcFingerprint(Molecule mol)
		{
            IntPtr name;
            int nameLength;
			IntPtr fpIntegerBits;
			int numFpIntegerBits;
            // The cast throws InvalidCastException for any Molecule that is not a PPMolecule. The
            // name outputs returned alongside the bits are not used here.
            PPMolecule ppMol = (PPMolecule)mol;
            int ret = PPCalcFingerprints_CalculateIntegerFingerprint_JNA(m_handle,  ppMol.GetHandle(),
                        out name, out nameLength, out fpIntegerBits, out numFpIntegerBits, m_ppException.GetHandle());
            if (ret == 0)
                m_ppException.Throw();
			// Copies numFpIntegerBits integers from the native pointer into a new managed array.
			return NativeUtils.GetIntArrayFromIntPtr(fpIntegerBits, numFpIntegerBits);
		}

        public override int[] CalcFingerprint(Reaction rxn)
		{
            IntPtr name;
            int nameLength;
            IntPtr fpIntegerBits;
            int numFpIntegerBits;
            // Same flow as the molecule overload, with the same cast rule applied to PPReaction.
            PPReaction ppRxn = (PPReaction)rxn;
            int ret = PPCalcFingerprints_CalculateIntegerFingerprintForReaction_JNA(m_handle, ppRxn.GetHandle(),
                        out name, out nameLength, out fpIntegerBits, out numFpIntegerBits, m_ppException.GetHandle());
            if (ret == 0)
                m_ppException.Throw();
			return NativeUtils.GetIntArrayFromIntPtr(fpIntegerBits, numFpIntegerBits);
		}

		public override string GetFingerprintName()
		{
            IntPtr name;
            int nameLength;
            int ret = PPCalcFingerprints_GetOutputFingerprintName_JNA(m_handle, out name, out nameLength, m_ppException.GetHandle());
            if (ret == 0)
                m_ppException.Throw();
            // Builds the managed string from the native pointer and the length the call reported.
            return NativeUtils.GetStringFromIntPtr(name, nameLength);
		}
	}
}
