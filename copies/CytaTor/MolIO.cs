using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract reader, writer and format utility. The reader and writer options are held on the
    /// instance, so set them before reading or writing.
    /// </summary>
    public abstract class MolIO: IDisposable
    {
        // Enum for different molecule file formats that we can parse with MolIO class
        // To read in any of several formats, use the ReadChemistry() function.
        // To read in a specific format, use the ReadReaction() or
        // ReadMolecule() function.
    
        public enum FormatType
        {
            /// <summary>
            /// -1 marks bad or empty input. Values 9, 10 and 21 are not assigned, so do not iterate
            /// over the numeric range.
            /// </summary>
            Unknown_Format = -1, // Bad or empty input
    
            Accord_Binary = 0,
            SDFile_String = 1, 
            SMILES_String = 2, 
            SMARTS_String = 3,
            Accord_Hex = 4, 
            RGFile_String = 5,
            RXNFile_String = 6,
            RDFile_String = 7,
            Mol2_String = 8,
            InChI_String = 11,
            SMIRKS_String = 12,
            PDB_String = 13,
            ChemDraw_Binary = 14,
            PipelinePilot_Chemistry = 15,
            SKC_Binary = 16,
            Chime_String = 17,
            MDLCT_Binary = 18,
            Accord_Object_Binary = 19,
            HELM_String = 20,
            XHELM_String = 22,  // substructure mode
        };
    
    
        // Enum for three possible types of chemistry that can be read in
        // at once or guessed as input in a string
        public enum ChemistryType
        {
            EmptyChemistryType,
            MoleculeType,
            ReactionType
        };
    
        public abstract void Dispose();
    
        // Reading molecules, reactions and chemistry of either kind
        public abstract void ReadMolecule(string molData, FormatType formatType, Molecule mol);
        public abstract void ReadMolecule(byte[] molData, FormatType formatType, Molecule mol);
        public abstract void ReadReaction(string rxnData, FormatType formatType, Reaction rxn);
        public abstract void ReadReaction(byte[] rxnData, FormatType formatType, Reaction rxn);
        /// <summary>
        /// Fills either mol or rxn. Check the returned type to know which one holds data.
        /// </summary>
        public abstract ChemistryType ReadChemistry(string chemData, FormatType formatType, Molecule mol, Reaction rxn);
        public abstract ChemistryType ReadChemistry(byte[] chemData, FormatType formatType, Molecule mol, Reaction rxn);
    
        // Writing molecules and reactions
        public abstract byte[] WriteMoleculeBinary(Molecule mol, FormatType formatType);
        public abstract string WriteMoleculeString(Molecule mol, FormatType formatType);
        public abstract byte[] WriteReactionBinary(Reaction rxn, FormatType formatType);
        public abstract string WriteReactionString(Reaction rxn, FormatType formatType);
        public abstract string WriteRDHeader();
    
        // Chime and CALSARIX CT helpers
        public abstract string ChimeEncodeString(string inputString);
        public abstract string ChimeDecodeString(string inputString);
        public abstract string DecodeMDLCTBytes(byte[] data);
    
    
        // Enum & functions for controlling various options to MolIO class methods.
        public enum SDReaderOption
        {
            PropertiesCanContainFourDollar = 0,
            OneSpaceLinesTerminateProperties = 1,
            UnwrapLongPropertyLines = 2,
            ReadUnknownStereoParity = 3,
            ConvertRadicalsToPiSystems = 4,
            AlwaysKeepEnhancedStereo = 5, // keeps enhanced stereo even on molecules like methylcyclohexane where all stereo bonds can be removed
            ConvertNONSToRepeatUnits = 6,
        };
    
        // functions for controlling various sd reader options
        public abstract void SetSDReaderOption(SDReaderOption option, bool value);
    
        public abstract bool GetSDReaderOption(SDReaderOption option);
    
    
        public enum SDWriterOption
        {
            WriteDate = 0,
            WriteFullyPaddedLines = 1,
            WriteQueryInfo = 2,
            WriteTwoSpacesInDataHeaderLine = 3,
            WrapLongPropertyLines = 4,
            SkipNullOrEmptyStringProperties = 5,
            WriteDotForEmptyStringProperties = 6,
            /// <summary>
            /// UseV2000Format and UseV3000Format are separate flags. RequiresV3000Format tells
            /// whether the molecule needs the latter.
            /// </summary>
            UseV2000Format = 7,
            UseV3000Format = 8,
            AddTerminalFourDollarLine = 9,
            ConvertPiSystemsToRadicals = 10
        };
    
        // functions for controlling various sdfile writer options
        public abstract void SetSDWriterOption(SDWriterOption option, bool value);
    
        public abstract bool GetSDWriterOption(SDWriterOption option);
    
        public enum SMILESReaderOption
        {
            KekulizeAromaticBonds = 0
        };
    
        // functions for controlling various smiles reader options
        public abstract void SetSMILESReaderOption(SMILESReaderOption option, bool value);
    
        public abstract bool GetSMILESReaderOption(SMILESReaderOption option);
    
    
        public enum SMILESWriterOption
        {
            Canonical = 0,
            WriteStarForSpecialAtoms = 1
        };
    
        // functions for controlling various smiles writer options
        public abstract void SetSMILESWriterOption(SMILESWriterOption option, bool value);
    
        public abstract bool GetSMILESWriterOption(SMILESWriterOption option);
    
    
        public enum Mol2ReaderOption
        {
            KekulizeAromaticBonds = 0
        };
    
        // functions for controlling various mol2 reader options
        public abstract void SetMol2ReaderOption(Mol2ReaderOption option, bool value);
    
        public abstract bool GetMol2ReaderOption(Mol2ReaderOption option);
    
    
        public enum ChemDrawReaderOption
        {
            KekulizeAromaticBonds = 0
        };
    
        // functions for controlling various chemdraw reader options
        public abstract void SetChemDrawReaderOption(ChemDrawReaderOption option, bool value);
    
        public abstract bool GetChemDrawReaderOption(ChemDrawReaderOption option);
    
    
        public enum PropertyOption
        {
            ReadProperties = 0,
            WriteProperties = 1
        };
    
        // functions for controlling various property options
        public abstract void SetPropertyOption(PropertyOption option, bool value);
    
        public abstract bool GetPropertyOption(PropertyOption option);
    
    
        /// <summary>
        /// Implicit values: ISO88591 is 0, so it is the default, and UTF8 is 1.
        /// </summary>
        public enum TextEncoding
        {
            ISO88591,
            UTF8
        };
        // functions for controlling the text encoding for RGFileIO streams
        abstract public void SetTextReaderEncoding(TextEncoding encoding);
    
        
        // Add a PDB file to be used as a reference for determining
        // monomer, chain, and amino acid annotations.
        public abstract void AddPDBReferenceFile(string referenceFilePath);
    
        // Clear any PDB files to be used as a reference for determining
        // monomer, chain, and amino acid annotations. This will not delete
        // the files, but simply clears them from the engine's reference
        // file registry.
        public abstract void ClearPDBReferenceFiles();
    
        
        // Add a PDB file to be used as to determine what substructures should be read in. 
        // A separate method handles files for chain annotations.
        public abstract void AddPDBMonomerSourceFile(string referenceFilePath);
    
        // Clear any PDB files to be used as to determine what substructures
        // should be read in. This will not delete the files,
        // but simply clears them from the engine's reference
        // file registry.
        public abstract void ClearPDBMonomerSourceFiles();
        
        
        // This method should specify the file to be used when looking for global
        // SCSR Templates. This is only used in the third-party API situation.
        public abstract void SetGlobalSCSRTemplateSource(string globalTemplatePath);
    
    
        // This option optionally allows a custom data property to be read in as
        // the name for a molecule.  This is useful when you want to read in
        // molecules whose names you know simply as a variable in their mol
        // file, (properties field) versus looking on the line right after the
        // header block.  Can be used with the regular SDFile class to set the
        // molecule title for a structure.  Defaults to no property being set.
        public abstract void SetCTABReaderNameProperty(string nameProperty);
    
    
        // This option like the SetCTABReaderNameProperty function, can be 
        // used with the regular SDFile class to set a comment property for a structure.
        public abstract void SetCTABReaderCommentProperty(string commentProperty);
        
        
        // Method to set the max number of waters MolIO will use to attempt to perceive bond orders from 3D coordinates for .mol2 output.
        // Default max is 99 waters.
        public abstract void SetMol2WriterMaxWatersForPerception(int maxWaters);
    
        // Method to add a Monomers.xml file to the lookup list. 
        // These must contain monomers matching an monomeric units in
        // the HELM string being read. By default, these entries from
        // the master Monomers.xml document that comes with the SDK
        // will already be present. For FOR files or other macromolecules, 
        // users may need to specify additional Monomers.xml entries
        // themselves, in which case the HELMReader will use
        // these monomers documents instead of the defaults.
        // Users may specify the default Monomers document
        // for us to do that.
        public abstract void AddHELMMonomersFile(string monomersFilePath);
    
        // Method to clear all Monomer.xml files from the lookup list.
        // If any Monomers.xml files have been specified manually
        // by the user, this clears those entries and causes HELMReader
        // to return to a state of using the defualt Monomers.xml entries
        // provided from the SDK.
        public abstract void ClearHELMMonomersFiles();
    
    
    
    
        // Method to add an SCSR template xml file to the template lookup list.
        // These must contain macromolecular SCSR templates matching
        // an monomeric units in the HELM string being read.
        // By default, these templates can automatically
        // be understood from the 
        // the master Monomers.xml document that comes with the SDK.
        // For FOR files or other macromolecules,
        // users might then add an SCSRTemplate with
        // additional templates.
        public abstract void AddHELMSCSRTemplatesFile(string templatesFilePath);
    
        // Method to clear any SCSR template files added
        // to the lookup list manually by the user
        public abstract void ClearHELMSCSRTemplatesFiles();
    
        
        
        // Method to tell the HELMReader how to interpret the direction of monomers within macromolecules.
        // False means do not attempt to properly orient monomers based on their 
        // attachment points relative to their neighbors. True means to try to orient
        // things properly by attachment points. Default setting is true.
        public abstract void SetHELMOrientMonomersFlag(bool flag); 
    
        
        
        // Method to tell the HELMReader whether or not to build Mol structures
        // containing SCSR substructures. False means do not generate a molecule.
        // True means output a mole molecule that, if sent back into HELMWriter,
        // will output an equivalent helm string to the one used in the input.
        // Default value is true.
        public abstract void SetHELMCreateMolWithSCSRFlag(bool flag); 
    
    
    
        // Method to set the XML SCSR MAP source file that tells certain SCSR convention
        // formats how to treat special features and use them in translation
        // between HELM and Molfile, etc.
        public abstract void SetHELMSCSRMapFile(string filePath);
    
    
    
        // Convenient method to test a byte array of molecular data against some expected MolIO format type.
        // This method can be very useful for filtering input containing various types of molecular data.
        public abstract FormatType FindMolecularFormat(byte[] data);
    
        // Convenient method to test a string of molecular data against some expected MolIO format type.
        // This method can be very useful for filtering input containing various types of molecular data.
        public abstract FormatType FindMolecularFormat(string data);
    
    
    
        // Method to seek specific type of molecular format from a string of molecular data. This method
        // can be very handy for filtering batch lists of highly mixed molecular data types. It does not
        // attempt to distinguish between SD configurations such as V3 and V2000, however. If it is
        // likely that your files contain mixed reaction types, please use the FindMolecularFormat
        // method and examine the intermediate results.
        public abstract bool VerifyMolecularFormat(byte[] data, FormatType formatType);
    
    
        
        
        
        // Method to seek specific type of molecular format from a string of molecular data. This method
        // can be very handy for filtering batch lists of highly mixed molecular data types. It does not
        // attempt to distinguish between SD configurations such as V3 and V2000, however. If it is
        // likely that your files contain mixed reaction types, please use the FindMolecularFormat
        // method and examine the intermediate results.
        public abstract bool VerifyMolecularFormat(string data, FormatType formatType);
    
    
        
        
        
        
        // Checks whether the molecule requires the V3000 format.
        public abstract bool RequiresV3000Format(Molecule mol);
    
    
        // Checks whether the reaction requires the V3000 format.
        public abstract bool RequiresV3000Format(Reaction rxn);
        
    
        // Base64 encoding and compression helpers
        public abstract string Base64EncodeData(byte[] data);
        /// <summary>
        /// Counterpart of Base64EncodeData. DataCouldBeBase64Encoded can screen input first.
        /// </summary>
        public abstract byte[] Base64DecodeData(string data);
        public abstract bool DataCouldBeBase64Encoded(string data);
        public abstract bool DataIsBase64EncodedCompressedData(string data);
        
        public abstract bool DataIsCompressed(byte[] data);
        public abstract byte[] CompressData(byte[] inputData);
        public abstract byte[] DecompressData(byte[] inputData);
        /// <summary>
        /// Skips the header check that DataIsCompressed relies on, so pass only data known to be
        /// compressed.
        /// </summary>
        public abstract byte[] DecompressDataNoHeaderCheck(byte[] inputData);
     
    
        // Extract chemical name from a Molecule instance.
        public abstract bool GetChemicalName(Molecule mol, out string chemicalName, out string logMessage);
    
        /// <summary>
        /// Fills the supplied molecule. The log carries the reason for any failure.
        /// </summary>
        public abstract bool GetMoleculeFromChemicalName(string chemicalName, Molecule mol, out string logMessage);
    
        /// <summary>
        /// Implicit values 0 to 4, with Default being 0.
        /// </summary>
        public enum ChemicalNameCharacterSet
        {
            Default,
            ASCII,
            HTML,
            UTF8,
            UTF8Markup
        };
    
    
        public abstract void SetChemicalNameCharacterSet(ChemicalNameCharacterSet characterSet);
    
    } // end class MolIO
}
