/*
 * Wraps a native chemistry I/O library behind the MolIO API. Each instance creates one native
 * handle in its constructor and passes it to every native call, so options set through the Set,
 * Add and Clear methods stay on that handle and shape later reads and writes on the same instance.
 * Methods that take data pin managed byte arrays so native code can read them in place, release
 * the pin in a finally block, and then check the native return code. A zero return means failure,
 * and the PPException object whose handle went into the call is asked to throw. Results come back
 * as a native pointer plus a length, which NativeUtils turns into a managed string or byte array.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CytaTor
{
	/// <summary>
	/// <para>Class <tt>PPMolIO</tt> implements the abstract class
	/// <tt>MolIO</tt> to provide methods to read/write data using the input/output methods
	/// of the native chemistry library. It is the main class for
	/// manipulating molecules and reactions.</para>
	/// </summary>
	internal class PPMolIO : MolIO
	{
		#region Native methods not part of MolIO API
		// PPMolIO API
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_create")]
		private static extern int PPMolIO_create();

		/// <summary>
		/// Releases the native object made by PPMolIO_create; within this class it is called only
		/// from Dispose.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_destroy")]
		private static extern int PPMolIO_destroy(int handle);

		/// <summary>
		/// The read entry points take a pinned buffer address and its byte length, fill the object
		/// named by molhandle, and record error details on exceptionHandle; callers below treat a
		/// zero return as failure.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ReadMolecule_JNA")]
		private static extern int PPMolIO_ReadMolecule_JNA(int handle, IntPtr moldata, int dataSize, int dataType, int molhandle, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ReadReaction_JNA")]
		private static extern int PPMolIO_ReadReaction_JNA(int handle, IntPtr rxndata, int dataSize, int dataType, int molhandle, int exceptionHandle);

		/// <summary>
		/// Fills either molhandle or rxnhandle and reports which kind was found through
		/// objectFound, which ReadChemistry casts to ChemistryType.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ReadChemistry_JNA")]
		private static extern int PPMolIO_ReadChemistry_JNA(int handle, IntPtr moldata, int dataSize, int dataType, int molhandle, int rxnhandle, out int objectFound, int exceptionHandle);

		/// <summary>
		/// Unlike most entry points here, the InChI key and aux-info getters take no exception
		/// handle, and their callers never inspect the return code.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_GetInChIKey_JNA")]
		private static extern int PPMolIO_GetInChIKey_JNA(int handle, out IntPtr key, out int keyLength);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_GetInChIAuxInfo_JNA")]
		private static extern int PPMolIO_GetInChIAuxInfo_JNA(int handle, out IntPtr auxInfo, out int auxInfoLength);

		/// <summary>
		/// Write entry points hand back their output as a native pointer and byte count, which
		/// NativeUtils converts on the managed side.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_WriteMolecule_JNA")]
		private static extern int PPMolIO_WriteMolecule_JNA(int handle, int molhandle, out IntPtr outputData, out int outputDataSize, int dataType, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_WriteReaction_JNA")]
		private static extern int PPMolIO_WriteReaction_JNA(int handle, int rxnhandle, out IntPtr outputData, out int outputDataSize, int dataType, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_WriteRDHeader_JNA")]
		private static extern int PPMolIO_WriteRDHeader_JNA(int handle, out IntPtr outputData, out int outputDataSize, int exceptionHandle);

		/// <summary>
		/// Strings marked LPStr are marshalled as null-terminated ANSI strings; the dataSize passed
		/// alongside comes from string.Length, a UTF-16 character count.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ChimeEncodeString_JNA")]
		private static extern int PPMolIO_ChimeEncodeString_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string data, int dataSize, out IntPtr outputData, out int outputDataSize, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ChimeDecodeString_JNA")]
		private static extern int PPMolIO_ChimeDecodeString_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string data, int dataSize, out IntPtr outputData, out int outputDataSize, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_DecodeMDLCTBytes_JNA")]
		private static extern int PPMolIO_DecodeMDLCTBytes_JNA(int handle, IntPtr data, int dataSize, out IntPtr outputData, out int outputDataSize, int exceptionHandle);

		/// <summary>
		/// Boolean options are addressed by a driver name plus an option name string; callers pass
		/// enum ToString() names, so renaming an enum member changes the text sent to the native
		/// library.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_GetBoolOption")]
		private static extern int PPMolIO_GetBoolOption(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string driverName, [In, MarshalAs(UnmanagedType.LPStr)] string option);

		/// <summary>
		/// UnmanagedType.Bool marshals the flag as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetBoolOption")]
		private static extern void PPMolIO_SetBoolOption(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string driverName, [In, MarshalAs(UnmanagedType.LPStr)] string option, [MarshalAs(UnmanagedType.Bool)] bool optionVal);

		/// <summary>
		/// The encoding is passed as the integer value of TextEncoding, so the enum numbering must
		/// match what the native side expects.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetTextReaderEncoding")]
		private static extern void PPMolIO_SetTextReaderEncoding(int handle, int encoding);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetInChIStereoFlag")]
		private static extern void PPMolIO_SetInChIStereoFlag(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string stereoFlag);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetRInChIAuxInfo")]
		private static extern void PPMolIO_SetRInChIAuxInfo(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string auxInfo);

		/// <summary>
		/// Add and Clear pairs work on a list of paths kept on the native handle: Add appends a
		/// path, Clear empties the list.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_AddPDBReferenceFile")]
		private static extern void PPMolIO_AddPDBReferenceFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string referenceFilePath);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ClearPDBReferenceFiles")]
		private static extern void PPMolIO_ClearPDBReferenceFiles(int handle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_AddPDBMonomerSourceFile")]
		private static extern void PPMolIO_AddPDBMonomerSourceFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string monomerSourceFilePath);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ClearPDBMonomerSourceFiles")]
		private static extern void PPMolIO_ClearPDBMonomerSourceFiles(int handle);

		/// <summary>
		/// Takes a single path rather than adding to a list.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetGlobalSCSRTemplateSource")]
		private static extern void PPMolIO_SetGlobalSCSRTemplateSource(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string globalTemplatePath);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetCTABReaderNameProperty")]
		private static extern void PPMolIO_SetCTABReaderNameProperty(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string nameProperty);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetCTABReaderCommentProperty")]
		private static extern void PPMolIO_SetCTABReaderCommentProperty(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string commentProperty);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetMol2WriterMaxWatersForPerception")]
		private static extern void PPMolIO_SetMol2WriterMaxWatersForPerception(int handle, int maxWaters);

		/// <summary>
		/// These BioMolString entry points back the HELM monomer and template methods further down.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_AddBioMolStringMonomersFile")]
		private static extern void PPMolIO_AddBioMolStringMonomersFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string monomersFilePath);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ClearBioMolStringMonomersFiles")]
		private static extern void PPMolIO_ClearBioMolStringMonomersFiles(int handle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_AddSCSRTemplatesFile")]
		private static extern void PPMolIO_AddSCSRTemplatesFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string monomersFilePath);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ClearSCSRTemplatesFiles")]
		private static extern void PPMolIO_ClearSCSRTemplatesFiles(int handle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetBioMolStringOrientMonomersFlag")]
		private static extern void PPMolIO_SetBioMolStringOrientMonomersFlag(int handle, [MarshalAs(UnmanagedType.Bool)] bool flag);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetBioMolStringCreateMolWithSCSRFlag")]
		private static extern void PPMolIO_SetBioMolStringCreateMolWithSCSRFlag(int handle, [MarshalAs(UnmanagedType.Bool)] bool flag);

		/// <summary>
		/// Both Set and Add forms exist for the HELM map file; the Clear entry point below empties
		/// the added list.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetHELMSCSRMapFile")]
		private static extern void PPMolIO_SetHELMSCSRMapFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string filePath);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_AddHELMSCSRMapFile")]
		private static extern void PPMolIO_AddHELMSCSRMapFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string filePath);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ClearHELMSCSRMapFiles")]
		private static extern void PPMolIO_ClearHELMSCSRMapFiles(int handle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetUseHELM2Format")]
		private static extern void PPMolIO_SetUseHELM2Format(int handle, [MarshalAs(UnmanagedType.Bool)] bool flag);

		/// <summary>
		/// Returns the detected format as an int with no exception handle; FindMolecularFormat
		/// casts it straight to FormatType.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_FindMolecularFormat")]
		private static extern int PPMolIO_FindMolecularFormat(int handle, IntPtr moldata, int dataSize);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_VerifyMolecularFormat")]
		private static extern int PPMolIO_VerifyMolecularFormat(int handle, IntPtr moldata, int dataSize, int dataType);

		/// <summary>
		/// needsV3000 comes back nonzero when the object needs the V3000 layout; the return code
		/// reports failure separately.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_MoleculeRequiresV3000Format_JNA")]
		private static extern int PPMolIO_MoleculeRequiresV3000Format_JNA(int handle, int mol, out int needsV3000, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_ReactionRequiresV3000Format_JNA")]
		private static extern int PPMolIO_ReactionRequiresV3000Format_JNA(int handle, int rxn, out int needsV3000, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_Base64DecodeData_JNA")]
		private static extern int PPMolIO_Base64DecodeData_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string inputData, out IntPtr decodedData, out int decodedDataSize, out int dataWasDecoded, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_Base64EncodeData_JNA")]
		private static extern int PPMolIO_Base64EncodeData_JNA(int handle, IntPtr inputData, int inputDataSize, out IntPtr encodedData, out int encodedDataSize, int exceptionHandle);

		/// <summary>
		/// These predicates return an int where nonzero means true, and they take no exception
		/// handle.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_DataCouldBeBase64Encoded")]
		private static extern int PPMolIO_DataCouldBeBase64Encoded(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string inputData);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_DataIsBase64EncodedCompressedData")]
		private static extern int PPMolIO_DataIsBase64EncodedCompressedData(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string inputData);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_DataIsCompressed")]
		private static extern int PPMolIO_DataIsCompressed(int handle, IntPtr inputData, int inputDataSize);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_CompressData_JNA")]
		private static extern int PPMolIO_CompressData_JNA(int handle, IntPtr inputData, int inputDataSize, out IntPtr compressedData, out int compressedDataSize, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_DecompressData_JNA")]
		private static extern int PPMolIO_DecompressData_JNA(int handle, IntPtr inputData, int inputDataSize, out IntPtr outputData, out int outputDataSize, out int dataWasDecompressed, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_DecompressDataNoHeaderCheck_JNA")]
		private static extern int PPMolIO_DecompressDataNoHeaderCheck_JNA(int handle, IntPtr inputData, int inputDataSize, out IntPtr outputData, out int outputDataSize, int exceptionHandle);

		/// <summary>
		/// Returns the name and a log as two pointer/length pairs, plus a success flag that is
		/// separate from the call's return code.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_GetChemicalName_JNA")]
		private static extern int PPMolIO_GetChemicalName_JNA(int handle, int molHandle, out IntPtr chemicalName, out int chemicalNameLength, out IntPtr landaTiaLog, out int landaTiaLogLength, out int success, int exceptionHandle);

		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_MoleculeFromChemicalName_JNA")]
		private static extern int PPMolIO_MoleculeFromChemicalName_JNA(int handle, int molHandle, [In, MarshalAs(UnmanagedType.LPStr)] string chemicalName, int chemicalNameLength, out IntPtr landaTiaLog, out int landaTiaLogLength, out int success, int exceptionHandle);

		/// <summary>
		/// The character set is passed as the integer value of ChemicalNameCharacterSet.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint="PPMolIO_SetChemicalNameCharacterSet")]
		private static extern void PPMolIO_SetChemicalNameCharacterSet(int handle, int characterSet);
		#endregion

		/// <summary>
		/// Native handle from PPMolIO_create, passed as the first argument to every native call.
		/// Dispose sets it to -1, so a second Dispose call sees -1 and skips destroy.
		/// </summary>
		private int m_handle;
		/// <summary>
		/// One error holder per instance. Its handle is passed into every native call that can
		/// fail, and Throw raises whatever that call recorded, so all calls on this instance share
		/// this error slot.
		/// </summary>
		private PPException m_ppException;

		public PPMolIO()
		{
			// The value returned by create is not checked here; Dispose destroys it only if it is
			// greater than zero.
			m_handle = PPMolIO_create();
			m_ppException = new PPException();
		}		

		~PPMolIO()
		{
			// The finalizer runs the same Dispose, so the native object is released even if the
			// caller never calls Dispose.
			this.Dispose();
		}

		public override void Dispose()
		{
			// Only a positive handle is passed to destroy; 0 and the -1 set below are skipped.
			if (m_handle > 0)
				PPMolIO_destroy(m_handle);
			m_handle = -1;
			// The exception holder is disposed on every Dispose call, whatever the handle's value.
			m_ppException.Dispose();
		}

		public override void ReadMolecule(String molData, FormatType formatType, Molecule mol) 
		{
			// Converts to UTF-8 bytes, so the length sent to native code is a byte count, not a
			// character count; for example, a 2-character string with one non-ASCII character such
			// as "Å" becomes 3 bytes.
			ReadMolecule(Encoding.UTF8.GetBytes(molData), formatType, mol);
		}
    
		public override void ReadMolecule(byte[] molData, FormatType formatType, Molecule mol) 
		{
			// Pinning stops the garbage collector from moving the array while native code reads it
			// through dataPtr; the address is valid only until Free in the finally block.
			GCHandle pinnedData = GCHandle.Alloc(molData, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();
			
			int ret;
			try
			{
				// The cast sits inside the try, so a Molecule that is not a PPMolecule, or a null
				// mol, surfaces as the SEHException below rather than its own exception type.
				PPMolecule md = (PPMolecule) mol;
				ret = PPMolIO_ReadMolecule_JNA(m_handle, dataPtr, molData.Length, (int) formatType, 
					md.GetHandle(), m_ppException.GetHandle());
			}
			catch(Exception e)
			{
				// Any managed exception raised in the try becomes an SEHException; only the
				// message text of the original is carried over.
				throw new SEHException("Failed to read molecule data: " + e.Message);
			}
			finally
			{
				// Runs on every path, including the rethrow above, so the pin never outlives the
				// call.
				pinnedData.Free();
			}
			// The return code is checked only after the pin is released; native failures surface
			// through m_ppException rather than through the catch above.
			if (ret == 0)
				m_ppException.Throw();			
		}    

		public override void ReadReaction(String rxnData, FormatType formatType, Reaction rxn) 
		{
			// Same UTF-8 byte conversion as ReadMolecule, then delegates to the byte-array
			// overload.
			ReadReaction(Encoding.UTF8.GetBytes(rxnData), formatType, rxn);
		}    
    
		public override void ReadReaction(byte[] rxnData, FormatType formatType, Reaction rxn) 
		{
			GCHandle pinnedData = GCHandle.Alloc(rxnData, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();
			
			int ret;
			try
			{
				// Cast inside the try, so a non-PPReaction argument is rethrown as an
				// SEHException.
				PPReaction rxnp = (PPReaction) rxn;
				ret = PPMolIO_ReadReaction_JNA(m_handle, dataPtr, rxnData.Length, (int) formatType, 
					rxnp.GetHandle(), m_ppException.GetHandle());
			}
			catch(Exception e)
			{
				throw new SEHException("Failed to read reaction data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			if (ret == 0)
				m_ppException.Throw();			
		}    

		public override ChemistryType ReadChemistry(String chemData, FormatType formatType, Molecule mol, Reaction rxn) 
		{
			// Converts to UTF-8 and delegates; the returned ChemistryType tells the caller which
			// of mol or rxn was filled.
			return ReadChemistry(Encoding.UTF8.GetBytes(chemData), formatType, mol, rxn);
		}
    
		public override ChemistryType ReadChemistry(byte[] chemData, FormatType formatType, Molecule mol, Reaction rxn) 
		{
			GCHandle pinnedData = GCHandle.Alloc(chemData, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();

			int ret, objectFound;
			try
			{
				// Both handles are read before the native call, so mol and rxn must both be
				// non-null PP objects even though only one gets filled. Only
				// AccessViolationException is converted here, so a cast or null failure propagates
				// with its own type.
				PPMolecule md = (PPMolecule) mol;
				PPReaction rxnp = (PPReaction) rxn;
				ret = PPMolIO_ReadChemistry_JNA(m_handle, dataPtr, chemData.Length, (int) formatType, 
					md.GetHandle(), rxnp.GetHandle(), out objectFound, m_ppException.GetHandle());
			}
			catch(AccessViolationException e)
			{
				throw new SEHException("Failed to read chemistry data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			if (ret == 0)
				m_ppException.Throw();

			// The native objectFound integer is cast without validation, so it must use the same
			// numbering as ChemistryType.
			return (ChemistryType) objectFound;
		}    

		public override byte[] WriteMoleculeBinary(Molecule mol, FormatType formatType) 
		{
			// The cast is outside any try, so a non-PPMolecule argument throws
			// InvalidCastException directly.
			PPMolecule md = (PPMolecule) mol;

			IntPtr bufferPtr;
			int bufferSize;
			// No pinning is needed because only integer handles are passed in; the output buffer
			// is allocated on the native side.
			int ret = PPMolIO_WriteMolecule_JNA(m_handle, md.GetHandle(), out bufferPtr, out bufferSize, 
				(int) formatType, m_ppException.GetHandle());

			if (ret == 0)
				m_ppException.Throw();

            // Turns the native buffer of bufferSize bytes into a managed array; this is reached
            // only when ret is nonzero.
            byte [] rc = NativeUtils.GetBytesFromIntPtr(bufferPtr, bufferSize);
			return rc;
		}    
    
		public override string WriteMoleculeString(Molecule mol, FormatType formatType) 
		{
			PPMolecule md = (PPMolecule) mol;

			IntPtr bufferPtr;
			int bufferSize;
			// Same native call as WriteMoleculeBinary; the only difference is that the buffer is
			// converted to a string instead of bytes.
			int ret = PPMolIO_WriteMolecule_JNA(m_handle, md.GetHandle(), out bufferPtr, out bufferSize, 
				(int) formatType, m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}    

		public override string GetInChIKey() 
		{
			IntPtr bufferPtr;
			int bufferSize;
			// Takes only this object's handle and no molecule, so the key comes from state held on
			// the native I/O object; the return code is not inspected.
			PPMolIO_GetInChIKey_JNA(m_handle, out bufferPtr, out bufferSize);

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}    

		public override string GetInChIAuxInfo() 
		{
			IntPtr bufferPtr;
			int bufferSize;
			// Same pattern as GetInChIKey: reads from native state on this handle, and the return
			// code is not checked.
			PPMolIO_GetInChIAuxInfo_JNA(m_handle, out bufferPtr, out bufferSize);

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}    

		public override byte[] WriteReactionBinary(Reaction rxn, FormatType formatType) 
		{
			PPReaction rp = (PPReaction) rxn;

			IntPtr bufferPtr;
			int bufferSize;
			// Like WriteMoleculeBinary, but sends the reaction's handle to the reaction writer.
			int ret = PPMolIO_WriteReaction_JNA(m_handle, rp.GetHandle(), out bufferPtr, out bufferSize, 
				(int) formatType, m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			byte [] rc = NativeUtils.GetBytesFromIntPtr(bufferPtr, bufferSize);
			return rc;
		}    
    
		public override string WriteReactionString(Reaction rxn, FormatType formatType) 
		{
			PPReaction rp = (PPReaction) rxn;

			IntPtr bufferPtr;
			int bufferSize;
			// Same native call as WriteReactionBinary, with the output converted to a string.
			int ret = PPMolIO_WriteReaction_JNA(m_handle, rp.GetHandle(), out bufferPtr, out bufferSize, 
				(int) formatType, m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}    

		public override string WriteRDHeader() 
		{
			IntPtr bufferPtr;
			int bufferSize;
			// Produces the header text without any molecule or reaction, so it depends only on
			// this handle.
			int ret = PPMolIO_WriteRDHeader_JNA(m_handle, out bufferPtr, out bufferSize, 
				m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}    
    
		public override string ChimeEncodeString(string inputString)
		{
			IntPtr bufferPtr;
			int bufferSize;
			// The size argument is the UTF-16 character count, while the marshaller sends ANSI
			// bytes; the two match when every character is single-byte.
			int ret = PPMolIO_ChimeEncodeString_JNA(m_handle, inputString, inputString.Length, out bufferPtr, 
				out bufferSize, m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}

		public override string ChimeDecodeString(string inputString)
		{
			IntPtr bufferPtr;
			int bufferSize;
			// Same marshalling and size rule as ChimeEncodeString.
			int ret = PPMolIO_ChimeDecodeString_JNA(m_handle, inputString, inputString.Length, out bufferPtr, 
				out bufferSize, m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);		
		}
    
		public override string DecodeMDLCTBytes(byte[] data) 
		{
			// Pinned for the same reason as in ReadMolecule; the encoded bytes are read in place
			// by native code.
			GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();

			IntPtr bufferPtr;
			int bufferSize;
			int ret;

			try
			{
                ret = PPMolIO_DecodeMDLCTBytes_JNA(m_handle, dataPtr, data.Length, out bufferPtr, out bufferSize,
					m_ppException.GetHandle());
			}
			catch(Exception e)
			{
				// Any managed exception raised during the native call is rewrapped as an
				// SEHException with this message.
				throw new SEHException("Failed to read reaction data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			if (ret == 0)
				m_ppException.Throw();

			// The decoded result comes back as a string built from the returned pointer and
			// length.
			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}    

		public override void SetPropertyOption(PropertyOption option, bool value) 
		{
			// Only ReadProperties and WriteProperties map to a driver, namely AllReaders and
			// AllWriters; any other option value does nothing.
			if (option == PropertyOption.ReadProperties)
                PPMolIO_SetBoolOption(m_handle, "AllReaders", option.ToString(), value);
			else if (option == PropertyOption.WriteProperties)
				PPMolIO_SetBoolOption(m_handle, "AllWriters", option.ToString(), value);
		}

		public override bool GetPropertyOption(PropertyOption option) 
		{
			// Mirrors SetPropertyOption: any option other than the two mapped ones reports false
			// without a native call.
			if (option == PropertyOption.ReadProperties)
				return PPMolIO_GetBoolOption(m_handle, "AllReaders", option.ToString()) != 0;
			else if (option == PropertyOption.WriteProperties)
				return PPMolIO_GetBoolOption(m_handle, "AllWriters", option.ToString()) != 0;
            else
                return false;
		}
    
		public override void SetSDReaderOption(SDReaderOption option, bool value) 
		{
			// The option's enum name is the key, so the native SD reader must recognise each
			// SDReaderOption member name.
			PPMolIO_SetBoolOption(m_handle, "SDReader", option.ToString(), value);
		}

		public override bool GetSDReaderOption(SDReaderOption option) 
		{
			// A nonzero native result means the option is on.
			int returned = PPMolIO_GetBoolOption(m_handle, "SDReader", option.ToString());
			return returned != 0;
		}

		public override void SetSDWriterOption(SDWriterOption option, bool value) 
		{
			// Same keying by enum name, using the SDWriter driver.
			PPMolIO_SetBoolOption(m_handle, "SDWriter", option.ToString(), value);
		}

		public override bool GetSDWriterOption(SDWriterOption option) 
		{
			int returned = PPMolIO_GetBoolOption(m_handle, "SDWriter", option.ToString());
			return returned != 0;
		}

		public override void SetSMILESReaderOption(SMILESReaderOption option, bool value) 
		{
			// The driver string selects which reader's option table the native side updates; the
			// option name comes from ToString().
			PPMolIO_SetBoolOption(m_handle, "SMILESReader", option.ToString(), value);
		}

		public override bool GetSMILESReaderOption(SMILESReaderOption option) 
		{
			return PPMolIO_GetBoolOption(m_handle, "SMILESReader", option.ToString()) != 0;
		}
    
		public override void SetSMILESWriterOption(SMILESWriterOption option, bool value) 
		{
			// Writer options use the SMILESWriter driver name, kept separate from the reader's
			// options.
			PPMolIO_SetBoolOption(m_handle, "SMILESWriter", option.ToString(), value);
		}

		public override bool GetSMILESWriterOption(SMILESWriterOption option) 
		{
			return PPMolIO_GetBoolOption(m_handle, "SMILESWriter", option.ToString()) != 0;
		}    

		public override void SetMol2ReaderOption(Mol2ReaderOption option, bool value) 
		{
			// Mol2 reader options are keyed the same way through the Mol2Reader driver name.
			PPMolIO_SetBoolOption(m_handle, "Mol2Reader", option.ToString(), value);
		}
    
		public override bool GetMol2ReaderOption(Mol2ReaderOption option) 
		{
			return PPMolIO_GetBoolOption(m_handle, "Mol2Reader", option.ToString()) != 0;
		}
    
		public override void SetChemDrawReaderOption(ChemDrawReaderOption option, bool value) 
		{
			PPMolIO_SetBoolOption(m_handle, "ChemDrawReader", option.ToString(), value);
		}
    
		public override bool GetChemDrawReaderOption(ChemDrawReaderOption option) 
		{
			return PPMolIO_GetBoolOption(m_handle, "ChemDrawReader", option.ToString()) != 0;
		}
    
		public override void SetTextReaderEncoding(TextEncoding encoding) 
		{
			// Applies to text readers on this handle; the value is the integer form of
			// TextEncoding.
			PPMolIO_SetTextReaderEncoding(m_handle, (int) encoding);
		}

		public override void SetInChIWriterOption(InChIWriterOption option, bool value) 
		{
			// InChI writer options are keyed by enum name under the InChIWriter driver.
			PPMolIO_SetBoolOption(m_handle, "InChIWriter", option.ToString(), value);
		}
    
		public override bool GetInChIWriterOption(InChIWriterOption option) 
		{
			return PPMolIO_GetBoolOption(m_handle, "InChIWriter", option.ToString()) != 0;
		}
    
		public override void SetInChIStereoFlag(InChIStereoFlag stereoFlag) 
		{
			// The stereo flag is sent as its enum name string, not as a number.
			PPMolIO_SetInChIStereoFlag(m_handle, stereoFlag.ToString());
		}
    
		public override void SetRInChIAuxInfo(string auxInfo) 
		{
			// Stored on the native handle for later RInChI work; the string is passed through as
			// ANSI.
			PPMolIO_SetRInChIAuxInfo(m_handle, auxInfo);
		}

		public override void AddPDBReferenceFile(string referenceFilePath) 
		{
			// Each call appends another path; use ClearPDBReferenceFiles to start over.
			PPMolIO_AddPDBReferenceFile(m_handle, referenceFilePath);
		}
    
		public override void ClearPDBReferenceFiles() 
		{
			PPMolIO_ClearPDBReferenceFiles(m_handle);
		}
    
		public override void AddPDBMonomerSourceFile(string referenceFilePath) 
		{
			// Adds to the monomer source list, which is separate from the reference file list
			// above.
			PPMolIO_AddPDBMonomerSourceFile(m_handle, referenceFilePath);
		}

		public override void ClearPDBMonomerSourceFiles() 
		{
			PPMolIO_ClearPDBMonomerSourceFiles(m_handle);
		}
    
		public override void SetGlobalSCSRTemplateSource(string globalTemplatePath)
		{
			// Replaces the single global template path rather than adding to a list.
			PPMolIO_SetGlobalSCSRTemplateSource(m_handle, globalTemplatePath);
		}
    
		public override void SetCTABReaderNameProperty(string nameProperty) 
		{
			// Sets which property name the CTAB reader uses for the name; affects later reads on
			// this handle.
			PPMolIO_SetCTABReaderNameProperty(m_handle, nameProperty);
		}
    
		public override void SetCTABReaderCommentProperty(string commentProperty) 
		{
			PPMolIO_SetCTABReaderCommentProperty(m_handle, commentProperty);
		}
    
		public override void SetMol2WriterMaxWatersForPerception(int maxWaters) 
		{
			// Passed straight through; any range checking happens on the native side.
			PPMolIO_SetMol2WriterMaxWatersForPerception(m_handle, maxWaters);
		}  
    
		public override void AddHELMMonomersFile(string monomersFilePath) 
		{
			// HELM monomer files go to the native BioMolString list; each call appends a path.
			PPMolIO_AddBioMolStringMonomersFile(m_handle, monomersFilePath);
		}
    
		public override void ClearHELMMonomersFiles() 
		{
			PPMolIO_ClearBioMolStringMonomersFiles(m_handle);
		}
    
		public override void AddHELMSCSRTemplatesFile(string templatesFilePath) 
		{
			// HELM SCSR template files go to the native SCSR templates list, emptied by
			// ClearHELMSCSRTemplatesFiles.
			PPMolIO_AddSCSRTemplatesFile(m_handle, templatesFilePath);
		}

		public override void ClearHELMSCSRTemplatesFiles() 
		{
			PPMolIO_ClearSCSRTemplatesFiles(m_handle);
		}
    
		public override void SetHELMOrientMonomersFlag(bool flag) 
		{
			// Stored as a flag on the handle and used by later HELM operations.
			PPMolIO_SetBioMolStringOrientMonomersFlag(m_handle, flag);
		}
    
		public override void SetHELMCreateMolWithSCSRFlag(bool flag) 
		{
			PPMolIO_SetBioMolStringCreateMolWithSCSRFlag(m_handle, flag);
		}

		public override void SetHELMSCSRMapFile(string filePath) 
		{
			// The Set form of the map file, next to the Add and Clear forms below.
			PPMolIO_SetHELMSCSRMapFile(m_handle, filePath);
		}
    
		public override void AddHELMSCSRMapFile(string filePath) 
		{
			PPMolIO_AddHELMSCSRMapFile(m_handle, filePath);
		}
    
		public override void ClearHELMSCSRMapFiles() 
		{
			PPMolIO_ClearHELMSCSRMapFiles(m_handle);
		}
    
		public override void SetUseHELM2Format(bool flag) 
		{
			// Switches the HELM format flag on this handle for later reads and writes.
			PPMolIO_SetUseHELM2Format(m_handle, flag);
		}

		public override FormatType FindMolecularFormat(byte[] data) 
		{
			// The array is pinned during detection only; no exception handle is passed, so a
			// native failure shows up only in the returned value.
			GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();
			
			int ret;
			try
			{
				ret = PPMolIO_FindMolecularFormat(m_handle, dataPtr, data.Length);
			}
			catch(Exception e)
			{
				throw new SEHException("Failed to read molecule data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			// The cast from int to an enum is not validated, so a value outside FormatType's named
			// members still comes back as a FormatType.
			return (FormatType) ret;
		}

		public override FormatType FindMolecularFormat(string data) 
		{
            // UTF-8 encoding, so detection sees the same bytes ReadMolecule would for the same
            // string.
            return FindMolecularFormat(Encoding.UTF8.GetBytes(data));
		}
    
		public override bool VerifyMolecularFormat(byte[] data, FormatType formatType) 
		{
			GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();
			
			int ret;
			try
			{
				// Checks the data against the requested format; nonzero means it matches.
				ret = PPMolIO_VerifyMolecularFormat(m_handle, dataPtr, data.Length, (int) formatType);
			}
			catch(Exception e)
			{
				throw new SEHException("Failed to read molecule data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}

			return ret != 0;
		}
    
		public override bool VerifyMolecularFormat(String data, FormatType formatType) 
		{
            return VerifyMolecularFormat(Encoding.UTF8.GetBytes(data), formatType);
		}
    
		public override bool RequiresV3000Format(Molecule mol) 
		{
			PPMolecule md = (PPMolecule) mol;

			int needsV3000 = 0;
			// The return code reports call failure, while needsV3000 carries the answer; both are
			// checked.
			int ret = PPMolIO_MoleculeRequiresV3000Format_JNA(m_handle, md.GetHandle(), 
				out needsV3000, m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			return needsV3000 != 0;
		}
    
		public override bool RequiresV3000Format(Reaction rxn) 
		{
			PPReaction rp = (PPReaction) rxn;

			int needsV3000 = 0;
			// Reaction version of the same check, which needs a PPReaction handle.
			int ret = PPMolIO_ReactionRequiresV3000Format_JNA(m_handle, rp.GetHandle(), 
				out needsV3000, m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			return needsV3000 != 0;
		}

		public override string Base64EncodeData(byte[] data) 
		{
			GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();

			IntPtr bufferPtr;
			int bufferSize;
			// The initial -1 is always overwritten before the check, since the catch block
			// rethrows instead of falling through.
			int ret = -1;

			try
			{
				// The input bytes are read through the pin, and the encoded text comes back in a
				// native buffer.
				ret = PPMolIO_Base64EncodeData_JNA(m_handle, dataPtr, data.Length, out bufferPtr, out bufferSize,
					m_ppException.GetHandle());
			}
			catch(Exception e)
			{
				throw new SEHException("Failed to read molecule data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			if (ret == 0)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(bufferPtr, bufferSize);
		}    

		public override byte[] Base64DecodeData(string data) 
		{
			IntPtr bufferPtr;
			int bufferSize, dataWasDecoded;
			int ret = PPMolIO_Base64DecodeData_JNA(m_handle, data, out bufferPtr, out bufferSize, 
				out dataWasDecoded, m_ppException.GetHandle());
			// A zero return throws the recorded native error; otherwise the decoded buffer becomes
			// a byte array.
			if (ret == 0)
				m_ppException.Throw();
			return NativeUtils.GetBytesFromIntPtr(bufferPtr, bufferSize);
		}    
    
		public override bool DataCouldBeBase64Encoded(string data) 
		{
			// Nonzero from the native check means the string might be Base64; no exception handle
			// is involved.
			return PPMolIO_DataCouldBeBase64Encoded(m_handle, data) != 0;
		}

		public override bool DataIsBase64EncodedCompressedData(string data) 
		{
			// A separate native check for Base64 text that holds compressed data.
			return PPMolIO_DataIsBase64EncodedCompressedData(m_handle, data) != 0;
		}
    
		public override bool DataIsCompressed(byte[] data) 
		{
			GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();

			try
			{
                // The return inside the try still runs the finally block, so the pin is freed
                // before the value reaches the caller.
                return PPMolIO_DataIsCompressed(m_handle, dataPtr, data.Length) != 0;
			}
			catch(Exception e)
			{
				throw new SEHException("Failed to read molecule data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
		}    
    
		public override byte[] CompressData(byte[] inputData) 
		{
			GCHandle pinnedData = GCHandle.Alloc(inputData, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();

			IntPtr compressedDataPtr;
			int compressedDataSize;
			int ret;

			try
			{
				// Compresses the pinned input; the compressed bytes and their size come back
				// through the out parameters.
				ret = PPMolIO_CompressData_JNA(m_handle, dataPtr, inputData.Length, out compressedDataPtr, 
					out compressedDataSize, m_ppException.GetHandle());
			}
			catch(AccessViolationException e)
			{
				// Only AccessViolationException is converted here; other exceptions propagate with
				// their own type.
				throw new SEHException("Failed to decompress data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			if (ret == 0)
				m_ppException.Throw();

			return NativeUtils.GetBytesFromIntPtr(compressedDataPtr, compressedDataSize);
		}
    
		public override byte[] DecompressData(byte[] inputData) 
		{
			GCHandle pinnedData = GCHandle.Alloc(inputData, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();

			IntPtr uncompressedDataPtr;
			int uncompressedDataSize = 0;
            int ret;

			try
			{				
				int dataWasDecompressed;
				// This path runs the header check that DecompressDataNoHeaderCheck skips.
				ret = PPMolIO_DecompressData_JNA(m_handle, dataPtr, inputData.Length, out uncompressedDataPtr,
					out uncompressedDataSize, out dataWasDecompressed, m_ppException.GetHandle());
			}
			catch(AccessViolationException e)
			{
				throw new SEHException("Failed to decompress data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			if (ret == 0)
				m_ppException.Throw();
			// Built from the pointer and size set by the native call once ret has been checked.
			return NativeUtils.GetBytesFromIntPtr(uncompressedDataPtr, uncompressedDataSize);
		}
    
		public override byte[] DecompressDataNoHeaderCheck(byte[] inputData) 
		{
			GCHandle pinnedData = GCHandle.Alloc(inputData, GCHandleType.Pinned);
			IntPtr dataPtr = pinnedData.AddrOfPinnedObject();

			IntPtr uncompressedDataPtr;
			int uncompressedDataSize;
			int ret;

			try
			{
				// Same as DecompressData but without the header check, for input that has no
				// header.
				ret = PPMolIO_DecompressDataNoHeaderCheck_JNA(m_handle, dataPtr, inputData.Length, 
					out uncompressedDataPtr, out uncompressedDataSize, m_ppException.GetHandle());
			}
			catch(AccessViolationException e)
			{
				throw new SEHException("Failed to decompress data: " + e.Message);
			}
			finally
			{
				pinnedData.Free();
			}
			if (ret == 0)
				m_ppException.Throw();	
        
			return NativeUtils.GetBytesFromIntPtr(uncompressedDataPtr, uncompressedDataSize);
		}

		public override bool GetChemicalName(Molecule mol, out string chemicalName, out string logMessage) 
		{
			IntPtr chemicalNamePtr;
			int chemicalNameLength = 0;
			IntPtr logMessagePtr;
			int logMessageSize = 0;
			int success = 0;
			PPMolecule md = (PPMolecule) mol;
			// The return code and success are separate: ret of zero throws, while success of zero
			// means the call ran but found no name.
			int ret = PPMolIO_GetChemicalName_JNA(m_handle, md.GetHandle(), out chemicalNamePtr, 
				out chemicalNameLength, out logMessagePtr, out logMessageSize, out success, 
				m_ppException.GetHandle());
			
			if (ret == 0)
				m_ppException.Throw();

			// When success is zero the method returns false but still fills both out strings from
			// whatever buffers came back.
			bool returnVal = success != 0;
			chemicalName = NativeUtils.GetStringFromIntPtr(chemicalNamePtr, chemicalNameLength);
			logMessage = NativeUtils.GetStringFromIntPtr(logMessagePtr, logMessageSize);
        
			return returnVal;
		}

		public override bool GetMoleculeFromChemicalName(string chemicalName, Molecule mol, out string logMessage) 
		{
			IntPtr logMessagePtr;
			int logMessageSize = 0;			
			int success = 0;
			PPMolecule md = (PPMolecule) mol;

			// The name is sent as ANSI text with its UTF-16 character count as the length, and the
			// parsed structure is written into mol's handle.
			int ret = PPMolIO_MoleculeFromChemicalName_JNA(m_handle, md.GetHandle(), chemicalName, 
				chemicalName.Length, out logMessagePtr, out logMessageSize, out success, 
				m_ppException.GetHandle());

			// The result is the success flag; the log string is built from the returned buffer and
			// handed back either way.
			bool returnVal = success != 0;
			logMessage = NativeUtils.GetStringFromIntPtr(logMessagePtr, logMessageSize);

			return returnVal;
		}

		public override void SetChemicalNameCharacterSet(ChemicalNameCharacterSet characterSet) 
		{
			// Sets the character set used by later chemical name calls on this handle.
			PPMolIO_SetChemicalNameCharacterSet(m_handle, (int) characterSet);
		}
	}
}
