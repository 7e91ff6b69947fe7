/*
 * Computes integer fingerprints for molecules and reactions through a native calculator in
 * ppchemapi.dll. The fingerprint kind consists of four settings (atom abstraction, extension type,
 * output type and maximum distance), given directly or parsed from a short name such as ECFP_6.
 * The constructor applies that same default, so a fresh instance can compute at once.
 * CalcFingerprint returns the bits as an int array and GetFingerprintName reports the native name
 * of the current setting; each native call shares the one PPException, whose Throw is called when
 * the call returns 0.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
	class PPCalcFingerprints : CalcFingerprints
	{

		/// <summary>
		/// Native calculator handle; -1 after Dispose.
		/// </summary>
		private int m_handle;
		private PPException m_ppException;


	#region native calls
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalcFingerprints_create")]
		private extern static int PPCalcFingerprints_create();
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalcFingerprints_destroy")]
		private extern static int PPCalcFingerprints_destroy(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalcFingerprints_SetFingerprintType_JNA")]
		private extern static int PPCalcFingerprints_SetFingerprintType_JNA(int handle, int abstraction, int extension, int outputType, int distance, int exceptionHandle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalcFingerprints_CalculateIntegerFingerprint_JNA")]
		private extern static int PPCalcFingerprints_CalculateIntegerFingerprint_JNA(int handle, int molHandle, out IntPtr name, out int nameLength, out IntPtr fpIntegerBits, out int numFpIntegerBits, int exceptionHandle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalcFingerprints_CalculateIntegerFingerprintForReaction_JNA")]
		private extern static int PPCalcFingerprints_CalculateIntegerFingerprintForReaction_JNA(int handle, int rxnHandle, out IntPtr name, out int nameLength, out IntPtr fpIntegerBits, out int numFpIntegerBits, int exceptionHandle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalcFingerprints_GetOutputFingerprintName_JNA")]
		private extern static int PPCalcFingerprints_GetOutputFingerprintName_JNA(int handle, out IntPtr name, out int nameLength, int exceptionHandle);
#endregion

		/// <summary>
		/// Calls the private non-virtual setter, so the default of AtomType, ExtendedConnectivity,
		/// Fingerprint and distance 6 is applied without dispatching to any override of
		/// SetFingerprintType.
		/// </summary>
		public PPCalcFingerprints()
		{
			m_handle = PPCalcFingerprints_create();
			m_ppException = new PPException();
			InternalSetFingerprintType(AtomAbstraction.AtomType, ExtensionType.ExtendedConnectivity, OutputType.Fingerprint, 6);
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

		/// <summary>
		/// Shared by the constructor and the public overload; a 0 native result counts as failure
		/// and leads to Throw.
		/// </summary>
		private void InternalSetFingerprintType(AtomAbstraction abstr, ExtensionType extType, OutputType outType, int maxDistance)
		{
			if (PPCalcFingerprints_SetFingerprintType_JNA(m_handle, (int)abstr, (int)extType, (int)outType, maxDistance, m_ppException.GetHandle()) == 0)
				m_ppException.Throw();
		}

		public override void SetFingerprintType(AtomAbstraction abstr, ExtensionType extType, OutputType outType, int maxDistance)
		{
			InternalSetFingerprintType(abstr, extType, outType, maxDistance);			
		}

		/// <summary>
		/// Parses the name position by position. Example: ECFP_6 gives E=AtomType,
		/// C=ExtendedConnectivity, the fixed F, P=Fingerprint, the underscore, then distance 6.
		/// Everything after the underscore is the distance, so ECFP_12 gives 12, and a non-numeric
		/// tail makes Convert.ToInt32 throw a FormatException.
		/// </summary>
		public override void SetFingerprintType(String fingerprintName)
		{
			AtomAbstraction abstr = AtomAbstraction.AtomType;
			ExtensionType extType = ExtensionType.ExtendedConnectivity;
			OutputType outType = OutputType.Fingerprint;
			int maxDistance = 6;
			char c;
					
			// Six is the shortest legal form, four letters, the underscore and one digit; the
			// check also keeps the indexing below in range.
			bool cond = fingerprintName.Length >= 6;
			if (!cond)
				throw new Exception("Fingerprint name must be at least 6 characters long");

			// 1st character
			c = fingerprintName[0];
			switch (c)
			{
				case 'E':
					abstr = AtomAbstraction.AtomType;
					break;
				case 'F':
					abstr = AtomAbstraction.FunctionalClass;
					break;
				case 'L':
					abstr = AtomAbstraction.ALogPCode;
					break;
				case 'S':
					abstr = AtomAbstraction.Sybyl;
					break;
				case 'I':
					abstr = AtomAbstraction.InChI;
					break;
				case 'J':
					abstr = AtomAbstraction.InChIFunction;
					break;
				case 'R':
					abstr = AtomAbstraction.Reaction;
					break;
				case 'Q':
					abstr = AtomAbstraction.ReactionSiteOnly;
					break;
				default:
					throw new Exception("First letter of " + c + " does not coincide with a supported AtomAbstraction.");
			}

			// 2nd character
			c = fingerprintName[1];
			switch (c)
			{
				case 'C':
					extType = ExtensionType.ExtendedConnectivity;
					break;
				case 'P':
					extType = ExtensionType.Path;
					break;
				case 'H':
					extType = ExtensionType.HashedAtomEnvironment;
					break;
				default:
					throw new Exception("Second letter of " + c + " does not coincide with a supported ExtensionType.");
			}

			// 3rd character
			c = fingerprintName[2];
			cond = c == 'F';
			if (!cond)
				throw new Exception("The third letter of a fingerprint name must be 'F'");	// the third letter always is an 'F'
																		
			// 4th character
			c = fingerprintName[3];
			// The fourth letter maps C to Counts and P to Fingerprint.
			switch (c)
			{
				case 'C':
					outType = OutputType.Counts;
					break;
				case 'P':
					outType = OutputType.Fingerprint;
					break;
				default:
					throw new Exception("Fourth letter of " + c + " does not coincide with a supported OutputType.");
			}

			// 5th character
			c = fingerprintName[4];
			cond = c == '_';
			if (!cond)
				throw new Exception("The fifth character of a fingerprint name must be an underscore '_'");

			// 6th character
			string distStr = fingerprintName.Substring(5);
			maxDistance = Convert.ToInt32(distStr);
			// Odd distances are refused only for ExtendedConnectivity: ECFP_5 throws while EPFP_5
			// passes.
			cond = extType != ExtensionType.ExtendedConnectivity || maxDistance % 2 == 0;
			if (!cond)
				throw new Exception("Only even distances are allowed for ExtendedConnectivity fingerprints.");

			// Goes through the public virtual overload, so an override of it also sees names
			// parsed here.
			SetFingerprintType(abstr, extType, outType, maxDistance);
		}						

		
		/// <summary>
		/// Only the bits and their count are used. A Molecule that is not a PPMolecule fails the
		/// cast with InvalidCastException before any native call.
		/// </summary>
		public override int[] CalcFingerprint(Molecule mol)
		{
			IntPtr name;		// dummies for this application
			int nameLength;
			IntPtr bits;
			int numBits;

			PPMolecule molImpl = (PPMolecule)mol;
			int molHandle = molImpl.GetHandle();
			int retVal = PPCalcFingerprints_CalculateIntegerFingerprint_JNA(m_handle, molHandle, out name, out nameLength, out bits, out numBits, m_ppException.GetHandle());
			if (0 == retVal)
				m_ppException.Throw();

			return NativeUtils.GetIntArrayFromIntPtr( bits, numBits );
		}

		/// <summary>
		/// Reaction version with the same flow as the molecule overload.
		/// </summary>
		public override int[] CalcFingerprint(Reaction rxn)
		{
			IntPtr name;		// dummies for this application
			int nameLength;
			IntPtr bits;
			int numBits;

			PPReaction rxnImpl = (PPReaction)rxn;
			int rxnHandle = rxnImpl.GetHandle();

			int retVal = PPCalcFingerprints_CalculateIntegerFingerprintForReaction_JNA(m_handle, rxnHandle, out name, out nameLength, out bits, out numBits, m_ppException.GetHandle());
			if (0 == retVal)
				m_ppException.Throw();

			return NativeUtils.GetIntArrayFromIntPtr(bits, numBits);
		}

		/// <summary>
		/// The name the native side gives to the current setting, read back through the same
		/// pointer-and-length transfer.
		/// </summary>
		public override String GetFingerprintName()
		{
			IntPtr name;
			int nameLength;

			int retVal = PPCalcFingerprints_GetOutputFingerprintName_JNA(m_handle, out name, out nameLength, m_ppException.GetHandle());
			if (0 == retVal)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(name, nameLength);
		}

	}
}
