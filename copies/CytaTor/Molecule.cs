using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract molecule container. Atoms, bonds, rings, fragments and S-groups are all addressed
    /// by integer indices.
    /// </summary>
    public abstract class Molecule: IDisposable
    {
        /// <summary>
        /// Values start at 1, so default(HydrogenFillType), which is 0, is not a named member.
        /// </summary>
        public enum HydrogenFillType
        {
            AllHydrogens = 1, // fill in all missing hydrogens
            HeteroHydrogens = 2, // fill in missing hydrogens on heteroatoms only
            NoHydrogens = 3, // don't fill in any hydrogens, leave in unspecified state
            StereoHydrogens = 4, // fill hydrogens needed for stereochemistry only
            BridgeHeadHydrogens = 5 // fill hydrogens at wedged bridgehead things only
        };
    
    
        public abstract void Dispose();
        /// <summary>
        /// Returns a separate Molecule instance that also implements IDisposable, so dispose it
        /// independently.
        /// </summary>
        public abstract Molecule Clone();
        public abstract void ClearMolecule();
        public abstract void Add(Molecule addMol);
        /// <summary>
        /// Same signature as Add. New code should call Add.
        /// </summary>
        public abstract void AddMolecule(Molecule addMol); // deprecated use of "AddMolecule" to indicate deprecation; use the shorter name "Add" instead
        
        // Molecule properties
        public abstract int GetCoordDimension();
        public abstract bool IsChiral();
        public abstract void SetCoordDimension(int dim);
        public abstract void SetIsChiral(bool isChiral);
        public abstract bool HasEnhancedStereo();
    
        // How to automatically add missing hydrogens when no input coordinates are given
        public abstract void SetHydrogenFill(HydrogenFillType fillType);
        
        // Count molecules atoms and bonds
        public abstract int GetNumAtoms(); 
        public abstract int GetNumBonds(); 
        
        // Loop over atoms and bonds
        public abstract Atom GetAtom(int atomIndex);
        public abstract Bond GetBond(int index);
        
        // Add and delete molecule atoms and bonds
        public abstract int MakeAtom(Atom.AtomType atomType); // returns new atom index
        public abstract void DeleteAtom(int atomIndex);
        /// <summary>
        /// With keepTheseAtoms false the listed atoms are deleted. With true the listed atoms are
        /// the ones that remain.
        /// </summary>
        public abstract void DeleteAtoms(int[] atomIndices, bool keepTheseAtoms); // false means not to keep, i.e. regular mode
        /// <summary>
        /// The returned index is the handle for GetBond and DeleteBond.
        /// </summary>
        public abstract int MakeBond(int atomIndex1, int atomIndex2, Bond.BondType bondType);  // returns new bond index
        public abstract void DeleteBond(int bondIndex);
        /// <summary>
        /// keepTheseBonds inverts the meaning of the list, as in DeleteAtoms.
        /// </summary>
        public abstract void DeleteBonds(int[] bondIndices, bool keepTheseBonds); // false means not to keep, i.e. regular mode
    
        /// <summary>
        /// Returns only whether a bond exists between the two atoms. Use GetBondForAtoms to get the
        /// bond itself.
        /// </summary>
        public abstract bool FindBondForAtoms(int atomIndex1, int atomIndex2); // Note: Finds the first bond between the atoms. if there are duplicates bonds, limited support currently.
        public abstract Bond GetBondForAtoms(int atomIndex1, int atomIndex2); // Note: Finds the first bond between the atoms. if there are duplicates bonds, limited support currently.
        
        
        // Counting molecule topology components at the top level for molecules with no complexes
        // From the developer's view, this counts components "flat" with no support
        // for molecules with components separated when disconnected components are wrapped in complexes.
        public abstract int GetNumFragments(); // Simple inter-atomic connectivity
        /// <summary>
        /// Counts the uppermost fragments when complexes wrap components, while GetNumFragments
        /// counts plain connectivity. These two counts can differ.
        /// </summary>
        public abstract int GetNumComplexedFragments(); // Simple inter-atomic connectivity of the uppermost complexed fragments in the instance
        public abstract int GetNumRings();
        public abstract int GetNumChains();
        public abstract int GetNumBridges();
    
        // Getting the size of a ring in the molecule
        public abstract int  GetRingSize(int ringIndex);
        public abstract int  GetSmallestRingOnAtom(int atomIndex);
        public abstract int  GetSmallestRingOnBond(int bondIndex);
        
        public abstract bool IsBridgeRing(int ringIndex); // Just distinguishes bridge from the rest, does not indicate bridge overhead atoms
        public abstract bool IsAromaticRing(int ringIndex);
    
        // Looping over all molecule bonds and atoms that atom in a cycle, chain, or bridge
        public abstract int[] GetRingBonds();
        public abstract int[] GetRingAtoms();
        public abstract int[] GetChainBonds();
        public abstract int[] GetChainAtoms();
        public abstract int[] GetBridgeBonds();
        public abstract int[] GetBridgeAtoms();
    
    
        // First 3 grouping methods work with simple molecule topology where the molecule instanece holds the whole set of
        // connected components all at the top level (Note that complexed fragments may nest fragments). The second three
        // groups of methods manage where detected components are separate molecules in a necessarily complexed molecule
        
        // Getting atom indices on bonds that make up any of the molecules unique/disjoint cycles, bridges, and chains.
        // These are indexed across the entire molecule instance.
        public abstract int[] GetRingBonds(int ringIndex);
        public abstract int[] GetRingAtoms(int ringIndex);
        public abstract int[] GetChainBonds(int chainIndex);
        public abstract int[] GetChainAtoms(int chainIndex);
        
        // When complexes are involved, sub-complexed fragments themselves may be nested, while fragments are the uppermost members
        public abstract int[] GetComplexedFragmentBonds(int fragmentIndex);
        public abstract int[] GetComplexedFragmentAtoms(int fragmentIndex);
        public abstract int[] GetFragmentBonds(int fragmentIndex);
        public abstract int[] GetFragmentAtoms(int fragmentIndex); 
        public abstract int[] GetFragmentRings(int fragmentIndex);
        public abstract int[] GetFragmentChains(int fragmentIndex);
        public abstract int[] GetFragmentBridges(int fragmentIndex);
    
        // Getting ring indices on bonds and atoms
        public abstract int[] GetRingsOnAtom(int atomIndex); // Returns all the rings that atom is on
        public abstract int[] GetRingsOnBond(int bondIndex); // Returns all the rings that bond is on
        
        // General bond-bridged superset - Counting and sizing.
        public abstract int GetNumRingAssemblies();
        public abstract int[] GetRingAssemblyBonds(int assemblyIndex);
        public abstract int[] GetRingAssemblyAtoms(int assemblyIndex);
        
        // General bond-bridged superset - Getting ring assembly contents.
        public abstract int[] GetRingAssemblyRings(int assemblyIndex);
    
        // The set of above ring assemblies that overlap and span a molecule complexed fragment
        // (complexed fragments could nest and include other nested complexed fragments)
        public abstract int[] GetFragmentRingAssemblies(int fragmentIndex);
    
        // Get path between two atoms the shortest route.
        public abstract int[] GetPathBonds(Atom atom1, Atom atom2);
        public abstract int[] GetPathAtoms(Atom atom1, Atom atom2);
    
        
    
        // Getting automatically perceived stereochemistry
    
        // Counting and sizing:
    
        public abstract int GetNumAtomSymmetryClasses();
        public abstract int GetNumAlleneCenters();
        public abstract int GetNumAtropisomerCenters();
        public abstract int GetNumSquarePlanarCenters();
        public abstract int GetNumTrigonalBipyramidalCenters();
        public abstract int GetNumOctahedralCenters();
    
        // Getting the index data for each automatically perceived stereo center:
    
        public abstract int GetAlleneEndpoint1(int index); // 1st of the two atom indices where the allene endpoint is
        public abstract int GetAlleneEndpoint2(int index); // 2nd of the two atom indices where the allene endpoint is
        public abstract int GetAlleneDistance(int index);  // distance between the two endpoint atom ends
        public abstract int[] GetAlleneAtoms(int index);   // core atoms includes two allene endpoints and any intermediaries
        public abstract int[] GetAlleneBonds(int index);
        public abstract int GetAlleneStereoParity(int index);
        /// <summary>
        /// Parity is a plain int here, and the declaration gives no named values for it.
        /// </summary>
        public abstract void SetAlleneStereoParity(int index, int parity); // simplistic set if line or wedge aren't enough
    
        /// <summary>
        /// index runs to GetNumAtropisomerCenters minus one. The result is a bond index.
        /// </summary>
        public abstract int GetAtropisomerBond(int index);
        public abstract int GetAtropisomerStereoParity(int index);
        public abstract void SetAtropisomerStereoParity(int index, int parity); // simplistic set if line or wedge aren't enough
        
        public abstract int GetSquarePlanarCenterAtom(int index);
        public abstract int GetTrigonalBipyramidalCenterAtom(int index);
        public abstract int GetOctahedralCenterAtom(int index);
    
        // Calculate distances, angles, and set torsions
        public abstract double Distance(Atom atom1, Atom atom2);
        /// <summary>
        /// Returns an int count, as opposed to Distance, which returns a double.
        /// </summary>
        public abstract int BondDistance(Atom atom1, Atom atom2);
        public abstract double Angle(Atom atom1, Atom atom2, Atom atom3);
        public abstract double Torsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4);
        public abstract void SetTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4, double torsion);
        public abstract void IncrementTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4, double delta);
    
        // Get overall plotting limits around entire molecule for x- and y-coordinates
        public abstract double[]  GetExtents();  // Contains four values: xmin, ymin, xmax, ymax
    
        // Get overall plotting limits around set of selected atoms for x- and y-coordinates
        public abstract double[] GetExtentsSelectedAtoms(int[] selectedAtomIndices); // Contains four values: xmin, ymin, xmax, ymax
        
        
        
        // General substructure checks
        public abstract bool HasRepeatUnits();
        public abstract bool HasCustomData();
        public abstract bool HasCustomDataInSgroups();
        public abstract bool HasPiSystems();
        public abstract int GetNumRepeatUnits();
        public abstract int GetNumCustomData();
        public abstract int GetNumCustomDataInSgroups();
        public abstract int GetNumPiSystems();
    
        // Pi systems
        public abstract int GetNumPiBonds();
        /// <summary>
        /// Use this plus one when adding an S-group so the new ID does not collide with an existing
        /// one.
        /// </summary>
        public abstract int GetMaxSgroupID(); // Find maximum Sgroup ID already used in the molecule instance's S-groups
        public abstract CustomData GetCustomData(int index);
        public abstract CustomData GetCustomDataInSgroups(int index);
        
        // Add and delete custom data
        public abstract CustomData AddCustomData();
        public abstract void DeleteCustomData(int index);
        /// <summary>
        /// Deletes by S-group ID, whereas DeleteCustomData deletes by position index.
        /// </summary>
        public abstract void DeleteCustomDataByID(int id);
        public abstract void DeleteAllCustomData();
        public abstract void DeleteAllCustomDataInSgroups();
        
        
        // Get R-Groups info (currently supported only for molfile 
        // generic positional st variation)
        public abstract bool HasRGroups();
        public abstract int GetNumRGroups();
        public abstract string GetRGroupLabel(int rgroupIndex);
        public abstract int GetNumRGroupFragments(int rgroupIndex);
        /// <summary>
        /// fragIndex runs to GetNumRGroupFragments(rgroupIndex) minus one.
        /// </summary>
        public abstract Molecule GetRGroupFragment(int rgroupIndex,int fragIndex);
    
        // Delete R-Groups
        public abstract void DeleteRGroups();
    
        // Get Hydrogen bond and Dative bond info
        public abstract int GetNumHydrogenBonds();
        public abstract int GetNumDativeBonds();
        public abstract Atom GetHydrogenBondAtom1(int hydrogenBondIndex);
        public abstract Atom GetHydrogenBondAtom2(int hydrogenBondIndex);
        public abstract Atom GetDativeBondAtom1(int dativeBondIndex);
        public abstract Atom GetDativeBondAtom2(int dativeBondIndex);
        
        // Get Haptic Bonds info for p-systems
        public abstract PiBond GetPiBond(int index);
        public abstract PiSystem GetPiSystem(int index);
         
        // Define a p-system bond
        public abstract PiBond AddHapticSystem(int[] piSystemAtoms, int connectedAtom);
        public abstract void DeleteHapticSystems();
        
        
        // Get Super Atoms info
        public abstract bool HasSuperAtoms();
        public abstract int GetNumSuperAtoms();
        public abstract SuperAtom GetSuperAtom(int index);
        
        // Define Super Atoms
        public abstract SuperAtom AddSuperAtom();
        /// <summary>
        /// Builds a super atom from existing atom indices in one call, as opposed to AddSuperAtom,
        /// which returns an empty one.
        /// </summary>
        public abstract SuperAtom DefineSuperAtom(int[] atomIndices, string supLabel);
    
        // Removes all super atoms
        public abstract void DeleteSuperAtoms();
    
        // Removes super atom at index
        public abstract void DeleteSuperAtom(int index);
    
    
        // Get Markush Bond information
        public abstract bool HasMarkushBonds();
        public abstract int GetNumMarkushBonds();
        public abstract MarkushBond GetMarkushBond(int index);
        public abstract MarkushBond AddMarkushBond(); // Help create a Markush bond from an SLN type markup
    
        // Removes all markush bonds
        public abstract void DeleteMarkushBonds();
    
        // Removes markush bond at index
        public abstract void DeleteMarkushBond(int index);
    
    
        // Get Mixtures info
        public abstract bool HasMixtures();
        public abstract int GetNumMixtures();
        public abstract Mixture GetMixture(int index);
        public abstract Mixture AddMixture(); // Help create a mixture from an SLN type markup
    
        // Removes all mixtures
        public abstract void DeleteMixtures();
    
        // Removes mixture at index
        public abstract void DeleteMixture(int index);
    
        
        
        // Get Monomer info, of the SCSR type
        public abstract bool HasMonomers();
        public abstract int GetNumMonomers();
        public abstract Monomer AddMonomer();
        public abstract Monomer GetMonomer(int index);        
        
        // Removes all monomers
        public abstract void DeleteMonomers();
    
        // Removes monomer at index
        public abstract void DeleteMonomer(int index);
    
        
        
        // Get Polymer info, of the SCSR type
        public abstract bool HasPolymers();
        public abstract int GetNumPolymers();
        public abstract Polymer AddPolymer();
        public abstract Polymer GetPolymer(int index);
        
        // Removes all polymers
        public abstract void DeletePolymers();
    
        // Removes polymer at index
        public abstract void DeletePolymer(int index);
        
        
        
        // Get Repeat Unit info
        public abstract RepeatUnit GetRepeatUnit(int index);
        public abstract RepeatUnit AddRepeatUnit();
        /// <summary>
        /// The repetition range is given by minRange and maxRange. multiplierStr is passed as
        /// given.
        /// </summary>
        public abstract RepeatUnit DefineRepeatUnit(int[] atomIndices, RepeatUnit.RepetitionType repType, int minRange, int maxRange, string multiplierStr);
        
        // Removes all repeatunits
        public abstract void DeleteRepeatUnits();
    
        // Removes repeatunit at index
        public abstract void DeleteRepeatUnit(int index);
        
        
        
        // Get Gen Groups info
        public abstract bool HasGenGroups();
        public abstract int GetNumGenGroups();
        public abstract GenGroup GetGenGroup(int index);
        public abstract GenGroup AddGenGroup();
        public abstract GenGroup DefineGenGroup(int[] atomIndices, string datRepCountStr);
        
        // Removes all genericgroups
        public abstract void DeleteGenGroups();
    
        // Removes genericgroups at index
        public abstract void DeleteGenGroup(int index);
        
        
        
        // Get Mul Groups info
        public abstract bool HasMulGroups();
        public abstract int GetNumMulGroups();
        public abstract MulGroup GetMulGroup(int index);
        public abstract MulGroup AddMulGroup();
        /// <summary>
        /// With createRepeatedAtomsAndBonds true the group is expected to add copies. With false
        /// only the group record is defined.
        /// </summary>
        public abstract MulGroup DefineMulGroup(int[] atomIndices, int repeatCount, bool createRepeatedAtomsAndBonds);
        
        // Removes all multipleicitygroups
        public abstract void DeleteMulGroups();
    
        // Removes multicitygroups at index
        public abstract void DeleteMulGroup(int index);
    
        // Get SCSR Templates info
        public abstract int GetNumSCSRTemplates();
        public abstract bool HasSCSRTemplates();
        public abstract SCSRTemplate GetSCSRTemplate(int index);

        // For SCSR macromolecule building-group expansion, a sequence of multiple monomeric
        // atoms can be expressed on separate sequence atoms. For example, an amino acid
        // chain like Phe-Phe-Phe can be expressed by connecting three SCSR Sequence atoms
        // called "Phe" for amino acid. Each of these SCSR Sequence atoms should have a unique
        // sequence ID, which matches the "Phe" monomeric unit sequence ID from AHELM string.
    
        // AddSCSRSeqAtom provides a convenient way to define a new SCSR Sequence atom and
        // assign its sequence ID. Final molecule expansion can then be done with
        // ExpandSCSRTemplates, using the sequence IDs for proper assembly.
    
        // Sequence atoms are not connected by bonds for display purposes, but they maintain
        // connection topology by attachment IDs. For convenience, the bool connectToPrevious
        // argument is also available to automatically connect attachment points for
        // classes like "monomer" or "mer" having only "l" and "r" attachment labels.
        public abstract int GetNumSCSRSeqAtoms();
        public abstract bool HasSCSRSeqAtoms();
        public abstract SCSRSeqAtom GetSCSRSeqAtom(int index);
        /// <summary>
        /// seqID should be unique among sequence atoms, since FindSCSRSeqAtom looks atoms up by it.
        /// x and y give the display position.
        /// </summary>
        public abstract SCSRSeqAtom AddSCSRSeqAtom(string labelStr, string templateClassStr, int seqID, bool connectToPrevious, double x, double y);
        
    
        // Expanded version of the AddSCSRSeqAtom method, which allows specification of a string of
        // ammino acids, and a starting sequence ID. One seq atom will be added per character.
        // Templates are looked up by character. If a template with class "AA" and name "A" is
        // found, it will be used in the sequence.
        // Example with one letter: LabelStr = "A", class = "AA", seqID = 20
        // Example with multiple letters: sequenceStr = "KILT", class = "AA", initialSeqID = 11
        public abstract int AddSCSRSequence(string sequenceStr, string templateClassStr, int initialSeqID, int wrapLen);
    
    
        // Defines a continuous chain that could be of a custom or predefined type
        // with sequence ID values in specified range
        public abstract int DefineSCSRChain(string rangeStr, string typeStr, string descriptionStr, string colorStr) ;
    
        // Convenient method to connect two SCSR sequence atoms using attachment labels
        // in case when the labels are not "r" to "l".
        public abstract void ConnectSCSRSeqAtoms(int seqID1, string attLabel1Str, int seqID2, string attLabel2Str);
    
        // Convenient method to find SCSR sequence atoms by their attached sequence IDs
        // Returns NULL when not found
        // For a version that returns the Atom within the Molecule, use FindSCSRSeqAtomAsAtom
        public abstract SCSRSeqAtom FindSCSRSeqAtom(int seqID);
    
        // For a version that returns the Atom found within the Molecule, use FindSCSRSeqAtomAsAtom
        public abstract Atom FindSCSRSeqAtomAsAtom(int seqID);
    
        // Get the set of information attributes of this container (e.g. .DEL files
        // properties can be stored here)
        public abstract PropertyCollection GetProperties();
    
    } // end class Molecule
}
