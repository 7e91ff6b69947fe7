using System;

namespace CytaTor {
	/// <summary>
	/// One reader and writer object whose option settings persist across calls until changed again.
	/// </summary>
	public abstract class MolIO : IDisposable {
		public enum ChemistryType {
			EmptyChemistryType = 0,
			MoleculeType,
			ReactionType
		};

		/// <summary>
		/// Values are fixed for saved or exchanged data: 9 and 10 are unused and the set ends at
		/// 22, so new members must not reuse gaps by accident.
		/// </summary>
		public enum FormatType {
			Unknown_Format = -1,
			Accord_Binary = 0,
			SDFile_String,
			SMILES_String,
			SMARTS_String,
			Accord_Hex,
			RGFile_String,
			RXNFile_String,
			RDFile_String,
			Mol2_String,
			/// <summary>
			/// Set explicitly to 11, so InChI is not 9 even though it follows Mol2.
			/// </summary>
			InChI_String = 11,
			SMIRKS_String,
			PDB_String,
			ChemDraw_Binary,
			PipelinePilot_Chemistry,
			SKC_Binary,
			Chime_String,
			MDLCT_Binary,
			Accord_Object_Binary,
			HELM_String,
			XHELM_String = 22
		};

		public enum PropertyOption {
			ReadProperties = 0,
			WriteProperties
		};
		
		/// <summary>
		/// Each option enum is indexed from 0 and is read only by its matching Set and Get pair;
		/// passing a value from a different enum by cast picks an unrelated option.
		/// </summary>
		public enum SDReaderOption {
			PropertiesCanContainFourDollar = 0,
			OneSpaceLinesTerminateProperties,
			UnwrapLongPropertyLines,
			ReadUnknownStereoParity,
			ConvertRadicalsToPiSystems,
			AlwaysKeepEnhancedStereo,
			ConvertNONSToRepeatUnits
		};

		public enum SDWriterOption {
			WriteDate = 0,
			WriteFullyPaddedLines,
			WriteQueryInfo,
			WriteTwoSpacesInDataHeaderLine,
			WrapLongPropertyLines,
			SkipNullOrEmptyStringProperties,
			WriteDotForEmptyStringProperties,
			/// <summary>
			/// UseV2000Format and UseV3000Format are separate flags; RequiresV3000Format tells
			/// whether V2000 can hold a given molecule.
			/// </summary>
			UseV2000Format,
			UseV3000Format,
			AddTerminalFourDollarLine,
			ConvertPiSystemsToRadicals,
			WriteZAtomsAsAPOs
		};
		
		public enum SMILESReaderOption {
			KekulizeAromaticBonds = 0
		};
		
		public enum SMILESWriterOption {
			Canonical = 0,
			WriteStarForSpecialAtoms
		};
		
		public enum Mol2ReaderOption {
			KekulizeAromaticBonds = 0
		};
		
		public enum ChemDrawReaderOption {
			KekulizeAromaticBonds = 0
		};

		public enum InChIWriterOption {
			FixedH = 0,
			RecMet,
			NEWPSOFF,
			SUU,
			SLUUD,
			KET,
			OneFiveT,
			SaveOpt,
			UseMolToInChI,
			ForceEquilibrium
		};

		/// <summary>
		/// Stereo flag is one value set by SetInChIStereoFlag, unlike the on and off writer
		/// options.
		/// </summary>
		public enum InChIStereoFlag {
			Default = 0,
			SAbs,
			SRel,
			SRac,
			SUCF,
			SNon
		};
		
		public enum TextEncoding {
			ISO88591 = 0,
			UTF8
		};
		
		// Default uses OS preference for all methods.
		// ASCII is the normal ASCII A-Z a-z 0-9 symbols plus
		//   accented A-Z a-z characters replaced with their unaccented counterparts. Ex. Á -> A
		// HTML passes back HTML tagged unicode characters with alphabetic
		//   greek symbols, subscripts, and superscripts to upper plane unicode
		//   markup characters, currently only available on the MAC. Ex. Á -> &#x000C1;
		// UTF8 uses BASE characters where possible with subscripts and superscripts
		//   marked up with <sub>, </sub>, <sup>, </sup> tags
		// UTF8Markup uses SMILES-like [] notation for special symbols and mark up
		//   as in the example below:
		// [^103Pd]C[/C@]1=CC[C@H](C(=O)NC[C@@H](CC[^32SH])C(=O)N[C@H](C(O[C@@H](CC(C)
		//   C)/C(=C/[C@@H](CCC2=CC=CC=C21)O)/C)=O)O)C[^11CH3]
	 	public enum ChemicalNameCharacterSet {
			Default = 0,
			ASCII,
			HTML,
			UTF8,
			UTF8Markup
		};
		
		public abstract void Dispose();
		
		// used for Molecules and Reactions
		public abstract void ReadMolecule(string molData, MolIO.FormatType formatType, Molecule mol);
		public abstract void ReadMolecule(byte[] molData, MolIO.FormatType formatType, Molecule mol);
		/// <summary>
		/// Gives key and auxiliary data of the InChI most recently read, so call it after
		/// ReadMolecule with InChI input.
		/// </summary>
		public abstract string GetInChIKey();
		public abstract string GetInChIAuxInfo();
		
		public abstract void ReadReaction(string rxnData, MolIO.FormatType formatType, Reaction rxn);
		public abstract void ReadReaction(byte[] rxnData, MolIO.FormatType formatType, Reaction rxn);

		// allows mol and reaction instances to clear out and auto-detect the input chemistry type, either molecule or reaction type		
		public abstract MolIO.ChemistryType ReadChemistry(string chemData, MolIO.FormatType formatType, Molecule mol, Reaction rxn);
		public abstract MolIO.ChemistryType ReadChemistry(byte[] chemData, MolIO.FormatType formatType, Molecule mol, Reaction rxn);

		/// <summary>
		/// Binary formats use the byte[] writers and text formats the string writers.
		/// </summary>
		public abstract byte[] WriteMoleculeBinary(Molecule mol, MolIO.FormatType formatType);
		public abstract string WriteMoleculeString(Molecule mol, MolIO.FormatType formatType);

		public abstract byte[] WriteReactionBinary(Reaction rxn, MolIO.FormatType formatType);
		public abstract string WriteReactionString(Reaction rxn, MolIO.FormatType formatType);

		public abstract string WriteRDHeader();

		public abstract string ChimeEncodeString(string inputString);
		public abstract string ChimeDecodeString(string inputString);

		public abstract string DecodeMDLCTBytes(byte[] data);
		
		// options control parameters used by MolIO to read and write different file formats
		
		// properties
		public abstract void SetPropertyOption(MolIO.PropertyOption option, bool value);
		public abstract bool GetPropertyOption(MolIO.PropertyOption option);

		// sdreader
		public abstract void SetSDReaderOption(MolIO.SDReaderOption option, bool value);
		public abstract bool GetSDReaderOption(MolIO.SDReaderOption option);

		// sdwriter
		public abstract void SetSDWriterOption(MolIO.SDWriterOption option, bool value);
		public abstract bool GetSDWriterOption(MolIO.SDWriterOption option);

		// smilesreader
		public abstract void SetSMILESReaderOption(MolIO.SMILESReaderOption option, bool value);
		public abstract bool GetSMILESReaderOption(MolIO.SMILESReaderOption option);

		// smileswriter
		public abstract void SetSMILESWriterOption(MolIO.SMILESWriterOption option, bool value);
		public abstract bool GetSMILESWriterOption(MolIO.SMILESWriterOption option);

		// mol2reader
		public abstract void SetMol2ReaderOption(MolIO.Mol2ReaderOption option, bool value);
		public abstract bool GetMol2ReaderOption(MolIO.Mol2ReaderOption option);
		
		// chemdrawreader
		public abstract void SetChemDrawReaderOption(MolIO.ChemDrawReaderOption option, bool value);
		public abstract bool GetChemDrawReaderOption(MolIO.ChemDrawReaderOption option);

		// inchiwriter		
		public abstract void SetInChIWriterOption(MolIO.InChIWriterOption option, bool value);
		public abstract void SetInChIStereoFlag(MolIO.InChIStereoFlag stereoFlag);
		public abstract bool GetInChIWriterOption(MolIO.InChIWriterOption option);
		
		// inchireader
		public abstract void SetRInChIAuxInfo(string auxInfo);
		
		// chemistry file specific properties
		public abstract void SetTextReaderEncoding(MolIO.TextEncoding encoding);
		/// <summary>
		/// PDB reference and monomer files are added to lists; clear them to stop them being used
		/// on later reads.
		/// </summary>
		public abstract void AddPDBReferenceFile(string referenceFilePath);
		public abstract void ClearPDBReferenceFiles();
		public abstract void AddPDBMonomerSourceFile(string referenceFilePath);
		public abstract void ClearPDBMonomerSourceFiles();
		public abstract void SetGlobalSCSRTemplateSource(string globalTemplatePath);
		public abstract void SetCTABReaderNameProperty(string nameProperty); // the name property read in with a CTAB file, CTAB fields are typically very short symbols, here you can set them to LandaTia IUPACName
		public abstract void SetCTABReaderCommentProperty(string commentProperty); // the comment property read in with a CTAB file
		public abstract void SetMol2WriterMaxWatersForPerception(int maxWaters); // largest number of waters attached to an input molecule before Hydrogen perception occurs
		public abstract void AddHELMMonomersFile(string monomersFilePath);
		public abstract void ClearHELMMonomersFiles();
		public abstract void AddHELMSCSRTemplatesFile(string templatesFilePath);
		public abstract void ClearHELMSCSRTemplatesFiles();
		public abstract void SetHELMOrientMonomersFlag(bool flag); // only set to false if all your monomer input files contain valid positional information
		public abstract void SetHELMCreateMolWithSCSRFlag(bool flag);
		public abstract void SetHELMSCSRMapFile(string filePath);
		public abstract void AddHELMSCSRMapFile(string filePath);
		public abstract void ClearHELMSCSRMapFiles();
		public abstract void SetUseHELM2Format(bool flag);
		
		// file format utility functions
		public abstract MolIO.FormatType FindMolecularFormat(byte[] data);
		public abstract MolIO.FormatType FindMolecularFormat(string data);
		public abstract bool VerifyMolecularFormat(byte[] data, MolIO.FormatType formatType);
		public abstract bool VerifyMolecularFormat(string data, MolIO.FormatType formatType);
		public abstract bool RequiresV3000Format(Molecule mol);                   // check if V2000 format can cover all data in this instance
		public abstract bool RequiresV3000Format(Reaction rxn);                   // check if V2000 format can cover all data in this instance
		
		public abstract string Base64EncodeData(byte[] data);                     // used for encoding and saving data if need be (without a filename for compression, use JavaGZip to save .gz files)
		public abstract byte[] Base64DecodeData(string data);                     // used for Base64 encoding
		public abstract bool DataCouldBeBase64Encoded(string data);               // determines if a string could be a Base64 encoded string
		public abstract bool DataIsBase64EncodedCompressedData(string data);      // determines if a string is Base64 encoding of compressed binary data
		public abstract bool DataIsCompressed(byte[] data);                       // determines if byte[] data is zlib compressed binary data
		/// <summary>
		/// Output of CompressData is meant for DecompressData; data without its header needs
		/// DecompressDataNoHeaderCheck.
		/// </summary>
		public abstract byte[] CompressData(byte[] inputData);                    // compresses input with a zlib header inserted for C# to Java portability
		public abstract byte[] DecompressData(byte[] inputData);                  // decompresses input encoded with the CompressData method
		public abstract byte[] DecompressDataNoHeaderCheck(byte[] inputData);     // decompresses input encoding with the CompressData method buy does not check for a header at the beginning
		
		// uses OECIRPy to get chemical name
		public abstract bool GetChemicalName(Molecule mol, out string chemicalName, out string logMessage);
		// uses OECIRPy to get a molecule with a chemical name
		public abstract bool GetMoleculeFromChemicalName(string chemicalName, Molecule mol, out string logMessage);
		
		/// <summary>
		/// Applies to the chemical names produced by later GetChemicalName calls.
		/// </summary>
		public abstract void SetChemicalNameCharacterSet(MolIO.ChemicalNameCharacterSet characterSet);
	}

}
