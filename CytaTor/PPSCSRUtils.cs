/*
 * Exposes native sequence-editing operations on molecules, each run through one native utility
 * object that the constructor creates and Dispose releases. Molecule arguments are cast to
 * PPMolecule and passed by native handle, so a Molecule of any other type fails the cast. Every
 * molecule operation follows one pattern. The cast and native call sit inside a try that rethrows
 * any managed exception as an SEHException named after the method, and a returned status of 0 is
 * then passed to the shared PPException. SetGlobalSCSRTemplateSource returns nothing and checks no
 * status.
 */
using System;
using CytaTor;

namespace CytaTor
{
	internal class PPSCSRUtils : SCSRUtils
	{
		private int m_handle;
		private PPException m_ppException;

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRUtils_create();

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRUtils_destroy(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRUtils_ModifyMonolithicNucleotide_JNA(int handle, int moleculeHandle, int nucleotideAtomIndex, int modificationType, int modificationMoleculeHandle, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRUtils_SetGlobalSCSRTemplateSource(int handle, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string globalTemplatePath);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRUtils_ConvertGranularNucleotideToMonolithic_JNA(int handle, int moleculeHandle, int exceptionHandle);

        [System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRUtils_RemoveMonolithicNucleotidePhosphate_JNA(int handle, int moleculeHandle, int nucleotideAtomIndex, int modificationType, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRUtils_AddMonolithicNucleotidePhosphate_JNA(int handle, int moleculeHandle, int nucleotideAtomIndex, int modificationType, int modificationMoleculeHandle, int exceptionHandle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRUtils_CleanSCSRSequence_JNA(int handle, int moleculeHandle, int numResPerLine, double chainDistance, double resDistance, bool alternateChainDirection, bool alternateResDirection, bool calc2DCoords, int exceptionHandle);

		public PPSCSRUtils()
		{
			m_handle = PPSCSRUtils_create();
			m_ppException = new PPException();
		}
		
		~PPSCSRUtils()
		{
			Dispose();
		}
		
		public override void Dispose()
		{
			if (m_handle > 0) PPSCSRUtils_destroy(m_handle);
			m_handle = -1;
			m_ppException.Dispose();
		}

		public override void ModifyMonolithicNucleotide(Molecule molecule, int nucleotideAtomIndex, SCSRUtils.NucleotideGranuleType modificationType, Molecule modificationMolecule)
		{
			int status;
			try
			{
				// A Molecule that is not a PPMolecule fails here with InvalidCastException, and a
				// null one fails on GetHandle. Both end up as the SEHException below.
				PPMolecule ppMolecule = (PPMolecule) molecule;
				PPMolecule ppModificationMolecule = (PPMolecule) modificationMolecule;
				// The enum is passed by its numeric value, so the NucleotideGranuleType numbers
				// are what the native side receives.
				status = PPSCSRUtils_ModifyMonolithicNucleotide_JNA(m_handle, ppMolecule.GetHandle(), nucleotideAtomIndex, (int)modificationType, ppModificationMolecule.GetHandle(), m_ppException.GetHandle());
			}
			catch (Exception e)
			{
				// Only the original message is kept. The caught exception is not attached as an
				// inner exception, so its type and stack trace do not reach the caller. A failure
				// to load the DLL or find the entry point surfaces the same way, because the
				// native call is inside the try.
				throw new System.Runtime.InteropServices.SEHException("ModifyMonolithicNucleotide failed: " + e.Message);
			}
			// The status check sits outside the try, so whatever m_ppException.Throw() raises
			// reaches the caller unwrapped instead of becoming an SEHException.
			if (status == 0)
				m_ppException.Throw();
		}

		public override void SetGlobalSCSRTemplateSource(string globalTemplatePath)
		{
			// No status or exception handle is involved, so nothing here reports whether the
			// native side accepted the path.
			PPSCSRUtils_SetGlobalSCSRTemplateSource(m_handle, globalTemplatePath);
		}

		public override void ConvertGranularNucleotideToMonolithic(Molecule molecule)
		{
			int status;
			try
			{
				PPMolecule ppMolecule = (PPMolecule) molecule;
				status = PPSCSRUtils_ConvertGranularNucleotideToMonolithic_JNA(m_handle, ppMolecule.GetHandle(), m_ppException.GetHandle());
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.SEHException("ConvertGranularNucleotideToMonolithic failed: " + e.Message);
			}
			if (status == 0)
				m_ppException.Throw();
		}

		public override void RemoveMonolithicNucleotidePhosphate(Molecule molecule, int nucleotideAtomIndex, SCSRUtils.NucleotideGranuleType modificationType)
		{
			int status;
			try
			{
				PPMolecule ppMolecule = (PPMolecule) molecule;
				status = PPSCSRUtils_RemoveMonolithicNucleotidePhosphate_JNA(m_handle, ppMolecule.GetHandle(), nucleotideAtomIndex, (int)modificationType, m_ppException.GetHandle());
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.SEHException("RemoveMonolithicNucleotidePhosphate failed: " + e.Message);
			}
			if (status == 0)
				m_ppException.Throw();
		}

		public override void AddMonolithicNucleotidePhosphate(Molecule molecule, int nucleotideAtomIndex, SCSRUtils.NucleotideGranuleType modificationType, Molecule modificationMolecule)
		{
			int status;
			try
			{
				PPMolecule ppMolecule = (PPMolecule) molecule;
				PPMolecule ppModificationMolecule = (PPMolecule) modificationMolecule;
				status = PPSCSRUtils_AddMonolithicNucleotidePhosphate_JNA(m_handle, ppMolecule.GetHandle(), nucleotideAtomIndex, (int)modificationType, ppModificationMolecule.GetHandle(), m_ppException.GetHandle());
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.SEHException("AddMonolithicNucleotidePhosphate failed: " + e.Message);
			}
			if (status == 0)
				m_ppException.Throw();
		}

		public override void CleanSCSRSequence(Molecule molecule, int numResPerLine, double chainDistance, double resDistance, bool alternateChainDirection, bool alternateResDirection, bool calc2DCoords)
		{
			int status;
			try
			{
				PPMolecule ppMolecule = (PPMolecule) molecule;
				// The three bool arguments use default P/Invoke bool marshalling, a 4-byte Win32
				// BOOL. numResPerLine and the two distances are passed through unchanged.
				status = PPSCSRUtils_CleanSCSRSequence_JNA(m_handle, ppMolecule.GetHandle(), numResPerLine, chainDistance, resDistance, alternateChainDirection, alternateResDirection, calc2DCoords, m_ppException.GetHandle());
			}
			catch (Exception e)
			{
				throw new System.Runtime.InteropServices.SEHException("CleanSCSRSequence failed: " + e.Message);
			}
			if (status == 0)
				m_ppException.Throw();
		}
	}
}
