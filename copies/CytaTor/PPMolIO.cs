/*
 * Wraps the native library ppchemapi.dll behind the MolIO base class so that molecules, reactions
 * and raw data can be read, written, encoded and compressed. Each instance owns one native object,
 * identified by the int handle from PPMolIO_create, plus one PPException whose handle is passed to
 * every entry point ending in _JNA. Input byte arrays are pinned for the length of a call. Results
 * come back as a native pointer and size pair, and NativeUtils turns that pair into a .NET string
 * or array. A zero return from any _JNA call makes the wrapper throw through that PPException.
 * Option setters send a driver name together with the enum member's name, and Dispose, which the
 * finalizer also runs, releases the native object and marks the handle as -1.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CytaTor
{
	//===========================================================================
	/// <summary>
	/// C# binding for PPMolIO. 
	/// </summary>
	//===========================================================================
	class PPMolIO : MolIO
	{
		/// <summary>
		/// Returns the int handle of a new native object; every other entry point declared here
		/// takes that handle as its first argument.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_create();
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_destroy(int handle);
		/// <summary>
		/// The wrapper treats a return of 0 from a _JNA entry point as failure and then raises the
		/// error through the exception object whose handle is passed last.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_ReadMolecule_JNA(int handle, IntPtr moldata, int dataSize,
			int dataType, int molhandle, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_ReadReaction_JNA(int handle, IntPtr rxndata, int dataSize,
			int dataType, int molhandle, int exceptionHandle);
		/// <summary>
		/// objectFound reports which kind of chemical object was read, and ReadChemistry casts it
		/// directly to ChemistryType.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_ReadChemistry_JNA(int handle, IntPtr moldata,
			int dataSize, int dataType, int molhandle, int rxnhandle,
			out int objectFound, int exceptionHandle);
		/// <summary>
		/// outputData and outputDataSize describe a buffer filled by the native side, which
		/// NativeUtils then converts; this call serves both the binary and the string write
		/// overloads.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_WriteMolecule_JNA(int handle, int molhandle,
			out IntPtr outputData, out int outputDataSize, int dataType, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_WriteReaction_JNA(int handle, int rxnhandle,
			out IntPtr outputData, out int outputDataSize, int dataType, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_WriteRDHeader_JNA(int handle, out IntPtr outputData,
			out int outputDataSize, int exceptionHandle);
		/// <summary>
		/// The input is marshaled as an LPStr, and its size is passed separately as dataSize.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int
			PPMolIO_ChimeEncodeString_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string data,
			int dataSize, out IntPtr outputData, out int outputDataSize, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int
			PPMolIO_ChimeDecodeString_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string data,
			int dataSize, out IntPtr outputData, out int outputDataSize, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int
			PPMolIO_DecodeMDLCTBytes_JNA(int handle, IntPtr data, int dataSize,
			out IntPtr outputData, out int outputDataSize, int exceptionHandle);
		/// <summary>
		/// Options are addressed by two strings, a driver name and an option name; a nonzero int
		/// result is read as true by the getters.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_GetBoolOption(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string driverName,
			[In, MarshalAs(UnmanagedType.LPStr)] string option);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetBoolOption(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string driverName,
			[In, MarshalAs(UnmanagedType.LPStr)] string option, bool optionVal);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetTextReaderEncoding(int handle, int encoding);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_AddPDBReferenceFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string referenceFilePath);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_ClearPDBReferenceFiles(int handle);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_AddPDBMonomerSourceFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string monomerSourceFilePath);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_ClearPDBMonomerSourceFiles(int handle);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetGlobalSCSRTemplateSource(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string globalTemplatePath);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetCTABReaderNameProperty(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string nameProperty);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetCTABReaderCommentProperty(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string commentProperty);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetMol2WriterMaxWatersForPerception(int handle, int maxWaters);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_AddBioMolStringMonomersFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string monomersFilePath);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_ClearBioMolStringMonomersFiles(int handle);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_AddSCSRTemplatesFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string monomersFilePath);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_ClearSCSRTemplatesFiles(int handle);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetBioMolStringOrientMonomersFlag(int handle, bool flag);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetBioMolStringCreateMolWithSCSRFlag(int handle, bool flag);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetHELMSCSRMapFile(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string filePath);
		/// <summary>
		/// Neither format probe takes an exception handle, so the caller gets only the int result
		/// and no PPException is thrown.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_FindMolecularFormat(int handle, IntPtr moldata, int dataSize);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_VerifyMolecularFormat(int handle, IntPtr moldata,
			int dataSize, int dataType);
		[DllImport("ppchemapi.dll")]
		private static extern int
			PPMolIO_MoleculeRequiresV3000Format_JNA(int handle, int mol, out int needsV3000, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int
			PPMolIO_ReactionRequiresV3000Format_JNA(int handle, int rxn, out int needsV3000, int exceptionHandle);
		/// <summary>
		/// Unlike most calls here, the Base64 decoder takes no input size; the string alone is
		/// marshaled.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int
			PPMolIO_Base64DecodeData_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string inputData,
			out IntPtr decodedData, out int decodedDataSize, out int dataWasDecoded, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int
			PPMolIO_Base64EncodeData_JNA(int handle, IntPtr inputData,
			int inputDataSize, out IntPtr encodedData, out int encodedDataSize, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_DataCouldBeBase64Encoded(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string inputData);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_DataIsBase64EncodedCompressedData(int handle, 
			[In, MarshalAs(UnmanagedType.LPStr)] string inputData);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_DataIsCompressed(int handle, IntPtr inputData, int inputDataSize);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_CompressData_JNA(int handle, IntPtr inputData, int inputDataSize,
			out IntPtr compressedData, out int compressedDataSize, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_DecompressData_JNA(int handle, IntPtr inputData,
			int inputDataSize, out IntPtr outputData, out int outputDataSize, out int dataWasDecompressed, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_DecompressDataNoHeaderCheck_JNA(int handle, IntPtr inputData,
			int inputDataSize, out IntPtr outputData, out int outputDataSize, int exceptionHandle);
		/// <summary>
		/// The name and the log each come back as a separate pointer and length pair, and success
		/// is reported apart from the int return value.
		/// </summary>
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_GetChemicalName_JNA(int handle, int molHandle,
			out IntPtr chemicalName, out int chemicalNameLength, out IntPtr landaTiaLog,
			out int landaTiaLogLength, out int success, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern int PPMolIO_MoleculeFromChemicalName_JNA(int handle, int molHandle,
			[In, MarshalAs(UnmanagedType.LPStr)] string chemicalName, int chemicalNameLength,
			out IntPtr landaTiaLog, out int landaTiaLogLength, out int success, int exceptionHandle);
		[DllImport("ppchemapi.dll")]
		private static extern void PPMolIO_SetChemicalNameCharacterSet(int handle, int characterSet);

		/// <summary>
		/// Native object handle, set in the constructor and passed to every call; Dispose sets it
		/// to -1 to mark it as released.
		/// </summary>
		private int m_handle;
		/// <summary>
		/// Created once per instance and reused by every _JNA call as the carrier of native error
		/// details; Throw raises whatever the last failing call recorded.
		/// </summary>
		private PPException m_ppException;

		//-------------------------------------------------------------------------
		//'
		//' Description:  C# wrapper for the C# wrapper class  PPMolIO.
		//'               This class reads and writes molecular and reaction binary and string data.
		//'
		public PPMolIO()
		{
			// The returned value is not checked here; Dispose only destroys handles greater than
			// zero, so a zero or negative result is never passed to PPMolIO_destroy.
			m_handle = (int)PPMolIO_create();

			// Must exist before any _JNA call, because each of those calls passes
			// m_ppException.GetHandle().
			m_ppException = new PPException();
		}
		~PPMolIO()
		{
			// Because Dispose sets m_handle to -1, running it from here after an explicit Dispose
			// skips PPMolIO_destroy the second time.
			Dispose();
		}

		public override void Dispose()
		{
			// if m_handle is greater than zero, delete the pointer
			if (m_handle > 0)
				PPMolIO_destroy(m_handle);

			// setting the handle equal to -1 marks it as released
			m_handle = -1;

			// Runs on every call to Dispose, whatever the state of m_handle.
			m_ppException.Dispose();
		}

		//-------------------------------------------------------------------------
		//'
		//' Description:  Read molecular data.
		//' @param string molData - The molecular data.
		//' @param PPMolIO.FormatType formatType - The format of the molecular data.
		//' @param PPMol mol - Placeholder for the molecular data.
		//'
		public override void ReadMolecule(string molData, FormatType formatType, Molecule mol)
		{
			// The text is sent as UTF-8 bytes, so the size given to the native side is a byte
			// count; for example, a string of one non-ASCII character such as "é" becomes two
			// bytes.
			ReadMolecule(Encoding.UTF8.GetBytes(molData), formatType, mol);
		}

		//-------------------------------------------------------------------------
		//'
		//' Description:  Read molecular data.
		//' @param byte() molData - The molecular data.
		//' @param PPMolIO.FormatType formatType - The format of the molecular data.
		//' @param PPMol mol - Placeholder for the molecular data.
		//'
		public override void ReadMolecule(byte[] molData, FormatType formatType, Molecule mol)
		{
			// Pinning keeps the garbage collector from moving the array while native code reads it
			// through the raw address.
			GCHandle handle = GCHandle.Alloc(molData, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();

			int retval;

			try
			{
				// The cast is inside the try, so passing a Molecule that is not a PPMolecule ends
				// up as an SEHException rather than an InvalidCastException.
				PPMolecule ppMol = (PPMolecule)mol;
				retval = (int)PPMolIO_ReadMolecule_JNA(m_handle, dataThingy, molData.Length, (int)formatType, ppMol.GetHandle(),
				m_ppException.GetHandle());
			}
			catch (System.Exception ex)
			{
				// Any managed exception raised during the call is replaced by an SEHException that
				// keeps only the original message.
				throw new SEHException("Failed to read molecule data: " + ex.Message);
			}
			finally
			{
				// The pin is released in finally, so it is released on success, on failure and on
				// a wrapped exception alike, and it is already released before m_ppException.Throw
				// runs.
				handle.Free();
			}

			// A zero result means the native reader failed, and the details come from the shared
			// exception object.
			if (retval == 0)
				m_ppException.Throw();
		}

		//-------------------------------------------------------------------------
		//'
		//' Description:  Read reaction data.
		//' @param string rxnData - The reaction data.
		//' @param PPMolIO.FormatType formatType - The format of the reaction data.
		//' @param PPReaction rxn - Placeholder for the reaction data.
		//'
		public override void ReadReaction(string rxnData, FormatType formatType, Reaction rxn)
		{
			// As with molecules, the reaction text is converted to UTF-8 and the byte-array
			// overload does the work.
			ReadReaction(Encoding.UTF8.GetBytes(rxnData), formatType, rxn);
		}

		//-------------------------------------------------------------------------
		//'
		//' Description:  Read reaction data.
		//' @param byte() rxnData - The reaction data.
		//' @param PPMolIO.FormatType formatType  - The format of the reaction data.
		//' @param PPReaction rxn - Placeholder for the reaction data.
		//'
		public override void ReadReaction(byte[] rxnData, FormatType formatType, Reaction rxn)
		{
			GCHandle handle = GCHandle.Alloc(rxnData, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();

			int retval;

			try
			{
				// The cast to PPReaction sits inside the try, so a wrong Reaction subclass is
				// reported as an SEHException.
				PPReaction ppRxn = (PPReaction)rxn;
				retval = (int)PPMolIO_ReadReaction_JNA(m_handle, dataThingy,
					rxnData.Length, (int)formatType, ppRxn.GetHandle(), m_ppException.GetHandle());
			}
			catch (System.Exception ex)
			{
				throw new SEHException("Failed to read reaction data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}

			if (retval == 0)
				m_ppException.Throw();
		}

		//-------------------------------------------------------------------------
		//'
		//' Description:  Read chemistry data (chemical objects).
		//' @param PPMol mol  - Placeholder for the molecular data.
		//' @param PPReaction rxn - Placeholder for the reaction data.
		//' @param string chemData - The chemical data.
		//' @param PPMolIO.FormatType format - The format of the chemical data.
		//' @return ChemistryType enumerated type
		//'
		public override ChemistryType ReadChemistry(string chemData, FormatType formatType, Molecule mol, Reaction rxn)
		{
			// Both a molecule and a reaction are supplied, because the data may hold either kind;
			// the return value tells which one was filled.
			return ReadChemistry(Encoding.UTF8.GetBytes(chemData), formatType, mol, rxn);
		}

		//-------------------------------------------------------------------------
		//'
		//' Description:  Read chemistry data (chemical objects).
		//' @param PPMol mol - Placeholder for the molecular data.
		//' @param PPReaction rxn - Placeholder for the reaction data.
		//' @param byte() chemData - The chemical data.
		//' @param PPMolIO.FormatType format - The format of the chemical data.
		//' @return ChemistryType enumerated type
		//'
		public override ChemistryType ReadChemistry(byte[] chemData, FormatType formatType, Molecule mol, Reaction rxn)
		{
			GCHandle handle = GCHandle.Alloc(chemData, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();

			int retval;
			int objectFound;

			try
			{
				// Only AccessViolationException is caught in this method, so a failed cast here,
				// or any other managed exception, propagates unchanged.
				PPMolecule ppMol = (PPMolecule)mol;
				PPReaction ppRxn = (PPReaction)rxn;

				retval = (int)PPMolIO_ReadChemistry_JNA(m_handle, dataThingy, chemData.Length,
					(int)formatType, ppMol.GetHandle(), ppRxn.GetHandle(), out objectFound, m_ppException.GetHandle());
			}
			catch (System.AccessViolationException ex)
			{
				throw new SEHException("Failed to read chemistry data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}

			if (retval == 0)
				m_ppException.Throw();

			// The native int is cast to ChemistryType without any range check.
			return (ChemistryType)objectFound;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMol mol - The molecule to output.
		//' @param PPMolIO.FormatType formatType - The format desired for the molecular data.
		//' @return byte[] - the output data
		//'
		public override byte[] WriteMoleculeBinary(Molecule mol, FormatType formatType)
		{
			// returned output data
			IntPtr outputData;
			int outputDataSize;

			// The cast happens outside any try, so a Molecule that is not a PPMolecule throws
			// InvalidCastException directly.
			PPMolecule ppMol = (PPMolecule)mol;
			int retval = PPMolIO_WriteMolecule_JNA(m_handle, ppMol.GetHandle(), out outputData, out outputDataSize,
				(int)formatType, m_ppException.GetHandle());
			// On failure, Throw is raised before outputData is used, so a buffer from a failed
			// call is never converted.
			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a byte[]
			byte[] outputArray = NativeUtils.GetBytesFromIntPtr(outputData, outputDataSize);

			return outputArray;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMol mol  - The molecule to output.
		//' @param PPMolIO.FormatType formatType - The format desired for the molecular data.
		//' @return string
		//'
		public override string WriteMoleculeString(Molecule mol, FormatType formatType)
		{
			// returned output data
			IntPtr outputData;
			int outputDataSize;

			PPMolecule ppMol = (PPMolecule)mol;
			// This is the same native write as WriteMoleculeBinary; only the conversion of the
			// result differs.
			int retval = PPMolIO_WriteMolecule_JNA(m_handle, ppMol.GetHandle(), out outputData, out outputDataSize,
				(int)formatType, m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a string 
			string outputString = NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);

			return outputString;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPReaction rxn - The reaction to output.
		//' @param PPMolIO.FormatType - The format desired for the reaction data.
		//' @return byte[] - the output data
		//'
		public override byte[] WriteReactionBinary(Reaction rxn, FormatType formatType)
		{
			// returned output data
			IntPtr outputData;
			int outputDataSize;

			PPReaction ppRxn = (PPReaction)rxn;
			// The reaction writers mirror the molecule writers: one native call, checked for 0,
			// then converted to bytes or to a string.
			int retval = PPMolIO_WriteReaction_JNA(m_handle, ppRxn.GetHandle(), out outputData, out outputDataSize,
				(int)formatType, m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a byte[]
			byte[] outputArray = NativeUtils.GetBytesFromIntPtr(outputData, outputDataSize);

			return outputArray;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPReaction rxn - The reaction to output.
		//' @param PPMolIO.FormatType formatType - The format desired for the reaction data.
		//' @return string
		//'
		public override string WriteReactionString(Reaction rxn, FormatType formatType)
		{
			// returned output data
			IntPtr outputData;
			int outputDataSize;

			PPReaction ppRxn = (PPReaction)rxn;
			int retval = PPMolIO_WriteReaction_JNA(m_handle, ppRxn.GetHandle(), out outputData, out outputDataSize,
				(int)formatType, m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a string 
			string outputString = NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);

			return outputString;
		}

		//-------------------------------------------------------------------------
		//'
		//' @return the CALSARIX RDFile header
		//'
		public override string WriteRDHeader()
		{
			// returned output data
			IntPtr outputData;
			int outputDataSize;

			// Takes no molecule or reaction and depends only on the native object behind m_handle.
			int retval = PPMolIO_WriteRDHeader_JNA(m_handle, out outputData, out outputDataSize, m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a string 
			return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
		}

		public override string ChimeEncodeString(string inputString)
		{
			// returned output data
			IntPtr outputData;
			int outputDataSize;

			// The size passed is inputString.Length, the UTF-16 character count of the .NET
			// string, while the text itself is marshaled as an LPStr.
			int retval = PPMolIO_ChimeEncodeString_JNA(m_handle, inputString, inputString.Length,
				out outputData, out outputDataSize, m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a string 
			return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
		}

		public override string ChimeDecodeString(string inputString)
		{
			// returned output data
			IntPtr outputData;
			int outputDataSize;

			// Same calling pattern as ChimeEncodeString, with the character count of inputString
			// passed as the size.
			int retval = PPMolIO_ChimeDecodeString_JNA(m_handle, inputString, inputString.Length,
				out outputData, out outputDataSize, m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a string 
			return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
		}

		public override string DecodeMDLCTBytes(byte[] data)
		{
			// The raw bytes are pinned for the native call, and the decoded result comes back as
			// text.
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();
			IntPtr outputData;
			int outputDataSize;

			int retval;

			try
			{
				retval = PPMolIO_DecodeMDLCTBytes_JNA(m_handle, dataThingy, data.Length, out outputData,
					out outputDataSize, m_ppException.GetHandle());
			}
			catch (System.Exception ex)
			{
				// Managed exceptions raised during the call are wrapped in an SEHException that
				// keeps only the original message.
				throw new SEHException("Failed to read reaction data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}

			if (retval == 0)
				m_ppException.Throw();

			// convert intptr to a string 
			return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.PropertyOption option - The option to change
		//' @param bool value - The new value
		//'
		public override void SetPropertyOption(PropertyOption option, bool value)
		{
			// The enum name is sent as the option string. For example, ReadProperties goes to
			// driver "AllReaders" as "ReadProperties", and WriteProperties goes to "AllWriters".
			// Any other PropertyOption value is silently ignored.
			if (option == PropertyOption.ReadProperties)
			{
				PPMolIO_SetBoolOption(m_handle, "AllReaders", option.ToString(), value);
			}
			else if (option == PropertyOption.WriteProperties)
			{
				PPMolIO_SetBoolOption(m_handle, "AllWriters", option.ToString(), value);
			}
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.PropertyOption option - The option to check
		//' @return bool - the current value of the option
		//'
		public override bool GetPropertyOption(PropertyOption option)
		{
			// Uses the same driver and name mapping as SetPropertyOption.
			if (option == PropertyOption.ReadProperties)
			{
				return PPMolIO_GetBoolOption(m_handle, "AllReaders", option.ToString()) != 0;
			}
			else if (option == PropertyOption.WriteProperties)
			{
				return PPMolIO_GetBoolOption(m_handle, "AllWriters", option.ToString()) != 0;
			}
			// Reached only for PropertyOption values other than ReadProperties and
			// WriteProperties.
			return false;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SDReaderOption option - The option to change
		//' @param bool value - The new value
		//'
		public override void SetSDReaderOption(SDReaderOption option, bool value)
		{
			// option.ToString() supplies the option name, so renaming an SDReaderOption member
			// changes the string the native side receives.
			PPMolIO_SetBoolOption(m_handle, "SDReader", option.ToString(), value);
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SDReaderOption option - The option to check
		//' @return bool - the current value of the option
		//'
		public override bool GetSDReaderOption(SDReaderOption option)
		{
			// The native int result becomes true only when it is nonzero.
			return PPMolIO_GetBoolOption(m_handle, "SDReader", option.ToString()) != 0;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SDWriterOption option - The option to change
		//' @param bool value - The new value
		//'
		public override void SetSDWriterOption(SDWriterOption option, bool value)
		{
			// Writer options use the driver name "SDWriter", kept apart from the "SDReader"
			// options even where the member names match.
			PPMolIO_SetBoolOption(m_handle, "SDWriter", option.ToString(), value);
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SDWriterOption option - The option to check
		//' @return bool - the current value of the option
		//'
		public override bool GetSDWriterOption(SDWriterOption option)
		{
			return PPMolIO_GetBoolOption(m_handle, "SDWriter", option.ToString()) != 0;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SMILESReaderOption option - The option to change
		//' @param bool value - The new value
		//'
		public override void SetSMILESReaderOption(SMILESReaderOption option, bool value)
		{
			// Same pattern as the SD options, with driver name "SMILESReader".
			PPMolIO_SetBoolOption(m_handle, "SMILESReader", option.ToString(), value);
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SMILESReaderOption option - The option to check
		//' @return bool - the current value of the option
		//'
		public override bool GetSMILESReaderOption(SMILESReaderOption option)
		{
			return PPMolIO_GetBoolOption(m_handle, "SMILESReader", option.ToString()) != 0;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SMILESWriterOption option - The option to change
		//' @param bool value - The new value
		//'
		public override void SetSMILESWriterOption(SMILESWriterOption option, bool value)
		{
			// Driver name "SMILESWriter"; the option string is the enum member's name.
			PPMolIO_SetBoolOption(m_handle, "SMILESWriter", option.ToString(), value);
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.SMILESWriterOption option - The option to check
		//' @return bool - the current value of the option
		//'
		public override bool GetSMILESWriterOption(SMILESWriterOption option)
		{
			return PPMolIO_GetBoolOption(m_handle, "SMILESWriter", option.ToString()) != 0;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.Mol2ReaderOption option - The option to change
		//' @param bool value - The new value
		//'
		public override void SetMol2ReaderOption(Mol2ReaderOption option, bool value)
		{
			// Driver name "Mol2Reader".
			PPMolIO_SetBoolOption(m_handle, "Mol2Reader", option.ToString(), value);
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.Mol2ReaderOption option - The option to check
		//' @return bool - the current value of the option
		//'
		public override bool GetMol2ReaderOption(Mol2ReaderOption option)
		{
			return PPMolIO_GetBoolOption(m_handle, "Mol2Reader", option.ToString()) != 0;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.ChemDrawReaderOption option - The option to change
		//' @param bool value - The new value
		//'
		public override void SetChemDrawReaderOption(ChemDrawReaderOption option, bool value)
		{
			// Driver name "ChemDrawReader"; the getter below reads the same driver and option
			// pair.
			PPMolIO_SetBoolOption(m_handle, "ChemDrawReader", option.ToString(), value);
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO.ChemDrawReaderOption option - The option to check
		//' @return bool - the current value of the option
		//'
		public override bool GetChemDrawReaderOption(ChemDrawReaderOption option)
		{
			return PPMolIO_GetBoolOption(m_handle, "ChemDrawReader", option.ToString()) != 0;
		}

		//-------------------------------------------------------------------------
		//'
		//' @param PPMolIO::TextEncoding encoding - The text encoding to use for subsequent file readings
		//'
		public override void SetTextReaderEncoding(TextEncoding encoding)
		{
			// The enum's integer value is passed through, so the numbering of TextEncoding members
			// must match what the native side expects.
			PPMolIO_SetTextReaderEncoding(m_handle, (int)encoding);
		}

		/// <summary>
		/// Only forwards the path; this wrapper does not check that the file exists or is readable.
		/// </summary>
		public override void AddPDBReferenceFile(String referenceFilePath)
		{
			PPMolIO_AddPDBReferenceFile(m_handle, referenceFilePath);
		}

		public override void ClearPDBReferenceFiles()
		{
			PPMolIO_ClearPDBReferenceFiles(m_handle);
		}

		/// <summary>
		/// The parameter is named referenceFilePath but is sent to the monomer-source entry point,
		/// not the reference-file one.
		/// </summary>
		public override void AddPDBMonomerSourceFile(string referenceFilePath)
		{
			PPMolIO_AddPDBMonomerSourceFile(m_handle, referenceFilePath);
		}

		public override void ClearPDBMonomerSourceFiles()
		{
			PPMolIO_ClearPDBMonomerSourceFiles(m_handle);
		}

		public override void SetGlobalSCSRTemplateSource(String globalTemplatePath)
		{
			PPMolIO_SetGlobalSCSRTemplateSource(m_handle, globalTemplatePath);
		}

		/// <summary>
		/// The property name is passed as an LPStr string to the native object.
		/// </summary>
		public override void SetCTABReaderNameProperty(String nameProperty)
		{
			PPMolIO_SetCTABReaderNameProperty(m_handle, nameProperty);
		}

		public override void SetCTABReaderCommentProperty(String commentProperty)
		{
			PPMolIO_SetCTABReaderCommentProperty(m_handle, commentProperty);
		}

		public override void SetMol2WriterMaxWatersForPerception(int maxWaters)
		{
			// maxWaters is passed through unchecked, so any int value, including zero or a
			// negative one, reaches the native side as given.
			PPMolIO_SetMol2WriterMaxWatersForPerception(m_handle, maxWaters);
		}

		public override void AddHELMMonomersFile(String monomersFilePath)
		{
			// The public HELM methods call native entry points named BioMolString, so the native
			// names differ from the .NET names.
			PPMolIO_AddBioMolStringMonomersFile(m_handle, monomersFilePath);
		}

		public override void ClearHELMMonomersFiles()
		{
			PPMolIO_ClearBioMolStringMonomersFiles(m_handle);
		}

		public override void AddHELMSCSRTemplatesFile(String templatesFilePath)
		{
			// HELM templates go to the native entry point PPMolIO_AddSCSRTemplatesFile.
			PPMolIO_AddSCSRTemplatesFile(m_handle, templatesFilePath);
		}

		public override void ClearHELMSCSRTemplatesFiles()
		{
			PPMolIO_ClearSCSRTemplatesFiles(m_handle);
		}

		public override void SetHELMOrientMonomersFlag(bool flag)
		{
			PPMolIO_SetBioMolStringOrientMonomersFlag(m_handle, flag);
		}

		public override void SetHELMCreateMolWithSCSRFlag(bool flag)
		{
			PPMolIO_SetBioMolStringCreateMolWithSCSRFlag(m_handle, flag);
		}

		/// <summary>
		/// Unlike the neighbouring HELM methods, this one calls a native entry point that carries
		/// HELM in its name.
		/// </summary>
		public override void SetHELMSCSRMapFile(String filePath)
		{
			PPMolIO_SetHELMSCSRMapFile(m_handle, filePath);
		}

		public override FormatType FindMolecularFormat(byte[] data)
		{
			// The input is pinned only for the duration of the format probe.
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();

			int retval;

			try
			{
				retval = PPMolIO_FindMolecularFormat(
					m_handle,
					dataThingy, data.Length
				);
			}
			catch (System.Exception ex)
			{
				throw new SEHException("Failed to read molecule data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}

			// The native int is cast to FormatType without validation, so any value the library
			// returns comes through as is.
			return (MolIO.FormatType)retval;
		}
		
		public override FormatType FindMolecularFormat(String data)
		{
			// The text is encoded as UTF-8 before probing, so the probe sees bytes and not UTF-16
			// characters.
			return FindMolecularFormat(Encoding.UTF8.GetBytes(data));
		}

		public override bool VerifyMolecularFormat(byte[] data, FormatType formatType)
		{
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();

			int retval;
			
			try
			{
				// The requested format is sent as its integer enum value together with the pinned
				// bytes.
				retval = PPMolIO_VerifyMolecularFormat(
					m_handle,
					dataThingy, data.Length, (int)formatType
				);
			}
			catch (System.Exception ex)
			{
				throw new SEHException("Failed to read molecule data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}

			// No exception object is involved, so an unreadable input yields false rather than an
			// exception.
			return retval != 0;
		}
		
		public override bool VerifyMolecularFormat(String data, FormatType formatType)
		{
			return VerifyMolecularFormat(Encoding.UTF8.GetBytes(data), formatType);
		}

		public override bool RequiresV3000Format(Molecule mol)
		{
			PPMolecule ppMol = (PPMolecule)mol;
			// Preset to 0 so that it holds a defined value before the out parameter is written.
			int needsV3000 = 0;

			// The native call checks the molecule and reports the result through needsV3000; a
			// zero return value is an error, not a "no".
			int retval = PPMolIO_MoleculeRequiresV3000Format_JNA(m_handle, ppMol.GetHandle(), out needsV3000,
				m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			return needsV3000 != 0;
		}

		public override bool RequiresV3000Format(Reaction rxn)
		{
			PPReaction ppRxn = (PPReaction)rxn;
			int needsV3000 = 0;

			// Reaction counterpart of the molecule check, following the same return and out-flag
			// rules.
			int retval = PPMolIO_ReactionRequiresV3000Format_JNA(m_handle, ppRxn.GetHandle(), out needsV3000,
				m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			return needsV3000 != 0;
		}

		public override string Base64EncodeData(byte[] data)
		{
			// The bytes are pinned, and the encoded text comes back as a native pointer and size
			// pair.
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();
			IntPtr encodedData;
			int encodedDataSize;
			int retval = -1;
			try
			{
				retval = PPMolIO_Base64EncodeData_JNA(m_handle, dataThingy, data.Length, out encodedData,
					out encodedDataSize, m_ppException.GetHandle());
			}
			catch (System.Exception ex)
			{
				throw new SEHException("Failed to read molecule data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}
			if (retval == 0)
				m_ppException.Throw();

			return NativeUtils.GetStringFromIntPtr(encodedData, encodedDataSize);
		}

		public override byte[] Base64DecodeData(string data)
		{
			IntPtr decodedData;
			int decodedDataSize, dataWasDecoded;
			// The string is marshaled without a length, and dataWasDecoded is received but not
			// returned to the caller.
			int retval = PPMolIO_Base64DecodeData_JNA(m_handle, data, out decodedData, out decodedDataSize, out dataWasDecoded,
				m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			return NativeUtils.GetBytesFromIntPtr(decodedData, decodedDataSize);
		}

		public override bool DataCouldBeBase64Encoded(string data)
		{
			// A cheap probe with no exception handle; a nonzero native result is read as true.
			return PPMolIO_DataCouldBeBase64Encoded(m_handle, data) != 0;
		}

		public override bool DataIsBase64EncodedCompressedData(string data)
		{
			// Like the probe above, this call reports only through its return value.
			return PPMolIO_DataIsBase64EncodedCompressedData(m_handle, data) != 0;
		}

		public override bool DataIsCompressed(byte[] data)
		{
			// The bytes are pinned, and any managed exception during the probe is wrapped in an
			// SEHException.
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();
			bool retval;
			try
			{
				retval = PPMolIO_DataIsCompressed(m_handle, dataThingy, data.Length) != 0;
			}
			catch (System.Exception ex)
			{
				throw new SEHException("Failed to read molecule data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}
			return retval;
		}

		public override byte[] CompressData(byte[] inputData)
		{
			GCHandle handle = GCHandle.Alloc(inputData, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();
			int retval;
			IntPtr compressedData;
			int compressedDataSize;
			try
			{
				// Only AccessViolationException is wrapped here; a zero result is handled after
				// the pin is freed.
				retval = PPMolIO_CompressData_JNA(m_handle, dataThingy, inputData.Length,
					out compressedData, out compressedDataSize, m_ppException.GetHandle());
			}
			catch (System.AccessViolationException ex)
			{
				throw new SEHException("Failed to decompress data: " + ex.Message);
			}

			finally
			{
				handle.Free();
			}
			if (retval == 0)
				m_ppException.Throw();

			return NativeUtils.GetBytesFromIntPtr(compressedData, compressedDataSize);
		}

		public override byte[] DecompressData(byte[] inputData)
		{
			GCHandle handle = GCHandle.Alloc(inputData, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();
			int retval;
			IntPtr outputDataPtr;
			// Preset to 0, although the native call assigns it through out.
			int outputSize = 0;
			try
			{
				// The wasDecompressed flag is declared inline and is not reported to the caller;
				// only the output bytes are returned.
				retval = PPMolIO_DecompressData_JNA(m_handle, dataThingy, inputData.Length,
					out outputDataPtr, out outputSize, out int wasDecompressed, m_ppException.GetHandle());
			}
			catch (System.AccessViolationException ex)
			{
				throw new SEHException("Failed to decompress data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}
			if (retval == 0)
				m_ppException.Throw();

			return NativeUtils.GetBytesFromIntPtr(outputDataPtr, outputSize);
		}


		public override byte[] DecompressDataNoHeaderCheck(byte[] inputData)
		{
			GCHandle handle = GCHandle.Alloc(inputData, GCHandleType.Pinned);
			IntPtr dataThingy = handle.AddrOfPinnedObject();
			int retval;
			IntPtr outputData;
			int outputDataSize;
			try
			{
				// Takes the same input as DecompressData, but the native entry point is the
				// NoHeaderCheck variant and it returns no decompressed flag.
				retval = PPMolIO_DecompressDataNoHeaderCheck_JNA(m_handle, dataThingy, inputData.Length,
					out outputData, out outputDataSize, m_ppException.GetHandle());
			}
			catch (System.AccessViolationException ex)
			{
				throw new SEHException("Failed to decompress data: " + ex.Message);
			}
			finally
			{
				handle.Free();
			}
			if (retval == 0)
				m_ppException.Throw();

			return NativeUtils.GetBytesFromIntPtr(outputData, outputDataSize);
		}

		public override bool GetChemicalName(Molecule mol, out string chemicalName, out string logMessage)
		{
			IntPtr outputChemicalName, outputLogMessage;
			int chemicalNameLength = 0;
			int logMessageLength = 0;
			int wasSuccessful = 0;

			PPMolecule ppMol = (PPMolecule)mol;
			// A nonzero return only means that no exception was raised; whether a name was
			// produced is reported separately through wasSuccessful.
			int retval = PPMolIO_GetChemicalName_JNA(m_handle, ppMol.GetHandle(), out outputChemicalName,
				out chemicalNameLength, out outputLogMessage, out logMessageLength, out wasSuccessful,
				m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// The result can be false even when retval is nonzero; the name and log are still
			// converted and handed back in that case.
			bool successBool = wasSuccessful != 0;

			chemicalName = NativeUtils.GetStringFromIntPtr(outputChemicalName, chemicalNameLength);
			// The log is returned whether or not naming succeeded, so callers can inspect it after
			// a false result.
			logMessage = NativeUtils.GetStringFromIntPtr(outputLogMessage, logMessageLength);

			return successBool;
		}

		public override bool GetMoleculeFromChemicalName(string chemicalName, Molecule mol, out string logMessage)
		{
			IntPtr outputLogMessage;
			int logMessageLength = 0;
			int wasSuccessful = 0;

			PPMolecule ppMol = (PPMolecule)mol;
			// chemicalName.Length is the UTF-16 character count, sent alongside the
			// LPStr-marshaled name.
			int retval = PPMolIO_MoleculeFromChemicalName_JNA(m_handle, ppMol.GetHandle(), chemicalName,
				chemicalName.Length, out outputLogMessage, out logMessageLength, out wasSuccessful,
				m_ppException.GetHandle());
			if (retval == 0)
				m_ppException.Throw();

			// As with GetChemicalName, a false result comes with a log message rather than an
			// exception; exceptions are only for a zero retval.
			bool successBool = wasSuccessful != 0;

			logMessage = NativeUtils.GetStringFromIntPtr(outputLogMessage, logMessageLength);

			return successBool;
		}

		public override void SetChemicalNameCharacterSet(ChemicalNameCharacterSet characterSet)
		{
			// The enum's integer value is passed directly to the native object behind m_handle.
			PPMolIO_SetChemicalNameCharacterSet(m_handle, (int)characterSet);
		}
	};
}
