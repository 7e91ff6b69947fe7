using System;

namespace CytaTor
{
	/// <summary>
	/// Atoms, bonds and groups are addressed by index, and deleting one may renumber the rest, so
	/// keep no indices across deletes.
	/// </summary>
	public abstract class Molecule : IDisposable {
		/// <summary>
		/// Values start at 1 and are fixed by hand, so 0 is not a valid fill type.
		/// </summary>
		public enum HydrogenFillType {
			AllHydrogens = 1,
			HeteroHydrogens = 2,
			NoHydrogens = 3,
			StereoHydrogens = 4,
			BridgeHeadHydrogens = 5
		};
	
		public abstract void Dispose();
		/// <summary>
		/// Clone returns a separate molecule that needs its own Dispose.
		/// </summary>
		public abstract Molecule Clone();
		public abstract void ClearMolecule();
		/// <summary>
		/// Add is the call to use; AddMolecule is kept only for older callers.
		/// </summary>
		public abstract void Add(Molecule addMol);

		public abstract void AddMolecule(Molecule addMol); // deprecated, use Add()
		
		public abstract int GetCoordDimension();
		public abstract bool IsChiral();

		public abstract void SetCoordDimension(int dim);
		public abstract void SetIsChiral(bool isChiral);
		public abstract bool HasEnhancedStereo();
		public abstract void SetHydrogenFill(Molecule.HydrogenFillType fillType);
		
		public abstract int GetNumAtoms();
		public abstract Atom GetAtom(int atomIndex);
		public abstract int MakeAtom(Atom.AtomType atomType);
		public abstract void DeleteAtom(int atomIndex);
		/// <summary>
		/// With keepTheseAtoms true, the listed atoms stay and all others are deleted; with false,
		/// the listed ones go.
		/// </summary>
		public abstract void DeleteAtoms(int[] atomIndices, bool keepTheseAtoms);		
		
		public abstract int GetNumBonds();
		public abstract Bond GetBond(int index);
		public abstract int MakeBond(int atomIndex1, int atomIndex2, Bond.BondType bondType);
		public abstract void DeleteBond(int bondIndex);
		/// <summary>
		/// keepTheseBonds works the same way as keepTheseAtoms in DeleteAtoms.
		/// </summary>
		public abstract void DeleteBonds(int[] bondIndices, bool keepTheseBonds);
		/// <summary>
		/// Use FindBondForAtoms to test for a bond before GetBondForAtoms.
		/// </summary>
		public abstract bool FindBondForAtoms(int atomIndex1, int atomIndex2);
		public abstract Bond GetBondForAtoms(int atomIndex1, int atomIndex2);

		public abstract int GetNumFragments();
		public abstract int GetNumComplexedFragments();
		public abstract int GetNumRings();
		public abstract int GetNumChains();
		public abstract int GetNumBridges();

		public abstract int GetRingSize(int ringIndex);
		public abstract int GetSmallestRingOnAtom(int atomIndex);
		public abstract int GetSmallestRingOnBond(int bondIndex);
		public abstract bool IsBridgeRing(int ringIndex);
		public abstract bool IsAromaticRing(int ringIndex);
		public abstract int[] GetRingBonds();
		public abstract int[] GetRingAtoms();
		public abstract int[] GetChainBonds();
		public abstract int[] GetChainAtoms();
		public abstract int[] GetBridgeBonds();
		public abstract int[] GetBridgeAtoms();
		
		/// <summary>
		/// These overloads return the atoms or bonds of one ring, chain or fragment; the overloads
		/// without a parameter cover the whole molecule.
		/// </summary>
		public abstract int[] GetRingBonds(int ringIndex);
		public abstract int[] GetRingAtoms(int ringIndex);
		public abstract int[] GetChainBonds(int chainIndex);
		public abstract int[] GetChainAtoms(int chainIndex);
		public abstract int[] GetComplexedFragmentBonds(int fragmentIndex);
		public abstract int[] GetComplexedFragmentAtoms(int fragmentIndex);
		public abstract int[] GetFragmentBonds(int fragmentIndex);
		public abstract int[] GetFragmentAtoms(int fragmentIndex);
		public abstract int[] GetFragmentRings(int fragmentIndex);
		public abstract int[] GetFragmentChains(int fragmentIndex);
		public abstract int[] GetFragmentBridges(int fragmentIndex);
		public abstract int[] GetRingsOnAtom(int atomIndex);
		public abstract int[] GetRingsOnBond(int bondIndex);

		public abstract int GetNumRingAssemblies();
		public abstract int[] GetRingAssemblyBonds(int assemblyIndex);
		public abstract int[] GetRingAssemblyAtoms(int assemblyIndex);
		public abstract int[] GetRingAssemblyRings(int assemblyIndex);
		public abstract int[] GetFragmentRingAssemblies(int fragmentIndex);
		
		public abstract int GetNumRingsWithCoordinationBonds();
		public abstract int GetNumRingsWithHydrogenBonds();
		public abstract int GetNumRingAssembliesWithCoordinationBonds();
		public abstract int GetNumRingAssembliesWithHydrogenBonds();
		public abstract int GetNumFragmentsWithCoordinationBonds();
		public abstract int GetNumFragmentsWithHydrogenBonds();

		public abstract bool RingHasCoordinationBonds(int ringIndex);
		public abstract bool RingHasHydrogenBonds(int ringIndex);
		public abstract bool RingAssemblyHasCoordinationBonds(int ringAssemblyIndex);
		public abstract bool RingAssemblyHasHydrogenBonds(int ringAssemblyIndex);		
		public abstract bool FragmentHasCoordinationBonds(int fragmentIndex);
		public abstract bool FragmentHasHydrogenBonds(int fragmentIndex);
		
		/// <summary>
		/// The path runs between two atoms of this molecule and is returned as indices.
		/// </summary>
		public abstract int[] GetPathBonds(Atom atom1, Atom atom2);
		public abstract int[] GetPathAtoms(Atom atom1, Atom atom2);
		
		public abstract int GetNumAtomSymmetryClasses();

		public abstract int GetNumAlleneCenters();
		public abstract int GetAlleneEndpoint1(int index);
		public abstract int GetAlleneEndpoint2(int index);
		public abstract int GetAlleneDistance(int index);
		public abstract int[] GetAlleneAtoms(int index);
		public abstract int[] GetAlleneBonds(int index);
		public abstract int GetAlleneStereoParity(int index);
		public abstract void SetAlleneStereoParity(int index, int parity);
		
		public abstract int GetNumAtropisomerCenters();
		public abstract int GetAtropisomerBond(int index);
		public abstract int GetAtropisomerStereoParity(int index);
		public abstract void SetAtropisomerStereoParity(int index, int parity);
		
		public abstract int GetNumSquarePlanarCenters();
		public abstract int GetNumTrigonalBipyramidalCenters();
		public abstract int GetNumOctahedralCenters();
		public abstract int GetSquarePlanarCenterAtom(int index);
		public abstract int GetTrigonalBipyramidalCenterAtom(int index);
		public abstract int GetOctahedralCenterAtom(int index);

		public abstract double Distance(Atom atom1, Atom atom2);
		public abstract int BondDistance(Atom atom1, Atom atom2);
		public abstract double Angle(Atom atom1, Atom atom2, Atom atom3);
		public abstract double Torsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4);
		public abstract void SetTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4, double torsion);
		public abstract void IncrementTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4, double delta);
		
		/// <summary>
		/// Extents are computed from atom coordinates, so values change after Translate or Scale.
		/// </summary>
		public abstract double[] GetExtents();
		public abstract double[] GetExtentsSelectedAtoms(int[] selectedAtomIndices);

		public abstract void Translate(double x, double y, double z);
		/// <summary>
		/// Scale multiplies coordinates by factor; 2.0 doubles every distance, and Distance results
		/// double with it.
		/// </summary>
		public abstract void Scale(double factor);
		
		public abstract bool HasRepeatUnits();
		public abstract bool HasCustomData();
		public abstract bool HasCustomDataInSgroups();
		public abstract bool HasPiSystems();
		
		public abstract int GetNumRepeatUnits();
		public abstract int GetNumCustomData();
		public abstract int GetNumCustomDataInSgroups();
		public abstract int GetNumPiSystems();
		public abstract int GetNumPiBonds();
		public abstract int GetMaxSgroupID();

		/// <summary>
		/// index runs from 0 to GetNumCustomData()-1; the in-Sgroups version counts with
		/// GetNumCustomDataInSgroups instead.
		/// </summary>
		public abstract CustomData GetCustomData(int index);	
		public abstract CustomData GetCustomDataInSgroups(int index);
		
		public abstract CustomData AddCustomData();
		
		public abstract void DeleteCustomData(int index);
		/// <summary>
		/// DeleteCustomData takes a position, while DeleteCustomDataByID takes the record's ID as
		/// set by SetID.
		/// </summary>
		public abstract void DeleteCustomDataByID(int id);
		public abstract void DeleteAllCustomData();
		public abstract void DeleteAllCustomDataInSgroups();
		
		public abstract bool HasRGroups();
		public abstract int GetNumRGroups();
		public abstract string GetRGroupLabel(int rgroupIndex);
		public abstract int GetNumRGroupFragments(int rgroupIndex);
		/// <summary>
		/// Each fragment is a separate object the caller must dispose.
		/// </summary>
		public abstract Molecule GetRGroupFragment(int rgroupIndex, int fragIndex); // call Dispose when done with the fragment

		public abstract void DeleteRGroups();
		
		// Ionic bonds are special types of coordination bonds with
		// two non-neighboring metals
		public abstract int GetNumHydrogenBonds();
		public abstract int GetNumCoordinationBonds();

		public abstract void ClearHydrogenBonds();
		public abstract void ClearCoordinationBonds();
		
		public abstract PiBond GetPiBond(int index);
		public abstract PiSystem GetPiSystem(int index);
		/// <summary>
		/// connectedAtom is the atom bonded to the whole set of piSystemAtoms as one haptic bond.
		/// </summary>
		public abstract PiBond AddHapticSystem(int[] piSystemAtoms, int connectedAtom);
		public abstract void DeleteHapticSystems();
		
		// generic abbreviation "superatom" functions
		public abstract bool HasSuperAtoms();
		public abstract int GetNumSuperAtoms();
		public abstract SuperAtom GetSuperAtom(int index);
		
		public abstract SuperAtom AddSuperAtom();
		/// <summary>
		/// Groups the listed atom indices under one abbreviation shown with supLabel.
		/// </summary>
		public abstract SuperAtom DefineSuperAtom(int[] atomIndices, string supLabel);
		
		public abstract void DeleteSuperAtoms();
		public abstract void DeleteSuperAtom(int index);

		public abstract bool HasMarkushBonds();
		public abstract int GetNumMarkushBonds();
		public abstract MarkushBond GetMarkushBond(int index);

		/// <summary>
		/// The new Markush bond is empty; set its atoms, type and basis atoms before use.
		/// </summary>
		public abstract MarkushBond AddMarkushBond();
		
		public abstract void DeleteMarkushBonds();
		public abstract void DeleteMarkushBond(int index);
		
		// Mixture superatoms "M" lines
		public abstract bool HasMixtures();
		public abstract int GetNumMixtures();
		public abstract Mixture GetMixture(int index);
		public abstract Mixture AddMixture();
		
		public abstract void DeleteMixtures();
		public abstract void DeleteMixture(int index);

		// Polymers
		public abstract bool HasMonomers();
		public abstract int GetNumMonomers();
		public abstract Monomer AddMonomer();
		public abstract Monomer GetMonomer(int index);
		public abstract void DeleteMonomers();
		public abstract void DeleteMonomer(int index);
		
		public abstract bool HasPolymers();
		public abstract int GetNumPolymers();
		public abstract Polymer AddPolymer();
		public abstract Polymer GetPolymer(int index);
		public abstract void DeletePolymers();
		public abstract void DeletePolymer(int index);

		// biopolymers/proteins use repeat unit superatoms
		// these are also the targets of SCRS templates during polymer expansion
		
		// input molecule should be a polymer with seqids and connection labels defined
		public abstract RepeatUnit GetRepeatUnit(int index);
		public abstract RepeatUnit AddRepeatUnit();
		
		/// <summary>
		/// minRange and maxRange bound the repeat count, and multiplierStr is the text shown on the
		/// bracket.
		/// </summary>
		public abstract RepeatUnit DefineRepeatUnit(int[] atomIndices, RepeatUnit.RepetitionType repType, int minRange, int maxRange, string multiplierStr);
		// input molecule should not be a polymer, presumably one or both of the connection labels would be undefined
		
		public abstract void DeleteRepeatUnits();
		public abstract void DeleteRepeatUnit(int index);

		public abstract bool HasGenGroups();
		public abstract int GetNumGenGroups();
		public abstract GenGroup GetGenGroup(int index);
		
		public abstract GenGroup AddGenGroup();
		
		/// <summary>
		/// datRepCountStr is stored as text, not parsed to a number here.
		/// </summary>
		public abstract GenGroup DefineGenGroup(int[] atomIndices, string datRepCountStr);
		// Input molecule should not be a polymer with non-extended repeat units
		
		public abstract void DeleteGenGroups();
		public abstract void DeleteGenGroup(int index);
		
		// multiple group "MUL" brackets, no brackets, only a count 
		public abstract bool HasMulGroups();
		public abstract int GetNumMulGroups();
		public abstract MulGroup GetMulGroup(int index);

		public abstract MulGroup AddMulGroup();
		/// <summary>
		/// With createRepeatedAtomsAndBonds true, copies of the atoms are made repeatCount times;
		/// with false only the count is stored.
		/// </summary>
		public abstract MulGroup DefineMulGroup(int[] atomIndices, int repeatCount, bool createRepeatedAtomsAndBonds);

		public abstract void DeleteMulGroups();
		public abstract void DeleteMulGroup(int index);

		// Accord's SCSR (Simple Condensed Sequence Representation).
		public abstract int GetNumSCSRTemplates();
		public abstract bool HasSCSRTemplates();
		public abstract SCSRTemplate GetSCSRTemplate(int index); // call Dispose when done with the template

		public abstract int GetNumSCSRSeqAtoms();
		public abstract bool HasSCSRSeqAtoms();
		public abstract SCSRSeqAtom GetSCSRSeqAtom(int index); // call Dispose when done with the seq atom

		// Add a new SCSR sequence atom to the current molecule. For a list of valid seq atom labels, see the SCRSSeqAtom.h
		// header file. For a list of valid templateClassStr values get the .ctab template file and examine
		// which ids are used in the _Class field.
		public abstract SCSRSeqAtom AddSCSRSeqAtom(string labelStr, string templateClassStr, int seqID, bool connectToPrevious, double x, double y);
		/// <summary>
		/// Sequence atoms get consecutive seq IDs from initialSeqID; wrapLen sets how many are laid
		/// out per row.
		/// </summary>
		public abstract int AddSCSRSequence(string sequenceStr, string templateClassStr, int initialSeqID, int wrapLen);
		public abstract int DefineSCSRChain(string rangeStr, string typeStr, string descriptionStr, string colorStr);

		/// <summary>
		/// Both ends are found by seq ID, so those atoms must exist before connecting.
		/// </summary>
		public abstract void ConnectSCSRSeqAtoms(int seqID1, string attLabel1Str, int seqID2, string attLabel2Str); // use "a" or " " for no attachment labels
		public abstract SCSRSeqAtom FindSCSRSeqAtom(int seqID); // returns NULL is unable to find the SCSRSeqAtom
		public abstract Atom FindSCSRSeqAtomAsAtom(int seqID); // returns SCSRSeqAtom as an Atom~, careful when disposing

		// get a Properties container for the input molecule
		// the properties data structure is a map of Vectors
		public abstract PropertyCollection GetProperties();		
		
		// finds a superatom containing the input atom
		// if gets index of the first superatom found
		// if there is no superatom, gets -1
		public abstract int GetSuperatomContainingAtom(int atomIndex, string className);
		
		// finds custom data records starting with fieldName containing the input atom in their expansion
		// gets an int[] of seqids or -1's for custom data records that contain the atom
		public abstract int[] GetCustomDataContainingAtom(int atomIndex, string fieldName);

	}

}
