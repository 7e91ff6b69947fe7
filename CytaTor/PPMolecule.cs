/*
 * Exposes a molecule held in native memory through the abstract Molecule API, identified only by
 * the integer handle in m_handle. The overrides pass that handle and their arguments to matching
 * native entry points and convert the replies. Nonzero ints become true, and pointer-plus-count
 * outputs become managed arrays through NativeUtils. Child objects such as atoms, bonds,
 * superatoms and groups are created as empty wrappers first, then filled by native code through
 * their own handles. Calls that can fail pass the handle of a lazily created PPException and throw
 * through it when native code returns 0. The native molecule lives until Dispose or the finalizer
 * destroys it.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor  {

/// <summary>
/// Holds no chemistry in managed memory: every query and edit goes to the native object named by
/// m_handle. Results therefore reflect the native state at the moment of the call, and each
/// returned child wrapper is filled from that state when it is created.
/// </summary>
class PPMolecule : Molecule {

	/// <summary>
	/// Native object handle from PPMolecule_create. Dispose treats any value above zero as live and
	/// sets it to -1 afterwards, so a second Dispose, or the finalizer running after an explicit
	/// Dispose, does not destroy the native object twice.
	/// </summary>
	private int m_handle;
	/// <summary>
	/// Created on first use by GetExceptionHandle and then reused by every status-returning call on
	/// this molecule. Native code records failure details in it, and its Throw method raises them.
	/// It stays null until some call needs this error channel.
	/// </summary>
	private PPException m_ppException;
	/// <summary>
	/// Cache for GetProperties: filled by the first call and handed back unchanged by later calls.
	/// </summary>
	private PPPropertyCollection m_props;

	#region P/Invoke declarations

	/// <summary>
	/// The imports below use default marshalling. Handles, indices and counts pass by value as
	/// ints, and a C# bool parameter is sent as a four-byte integer because none of them carries
	/// its own marshalling attribute.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_create();

	/// <summary>
	/// Called only from Dispose, and only while m_handle is above zero.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_destroy(int handle);

	/// <summary>
	/// Copies the molecule named by handle into the already existing molecule named by dupHandle;
	/// Clone supplies a freshly created molecule as that target.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_DuplicateMolecule(int handle, int dupHandle);

	/// <summary>
	/// Empties the native molecule without destroying it, so the handle remains usable afterwards.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_clearMolecule(int handle);

	/// <summary>
	/// Both merge imports take the handle of a second native molecule; the wrappers obtain it by
	/// casting the argument to PPMolecule.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_add(int handle, int molhandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_addMolecule(int handle, int molhandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getCoordDimension(int handle);

	/// <summary>
	/// Boolean answers from the native side arrive as ints; the wrappers treat any nonzero value as
	/// true.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_isChiral(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_setCoordDimension(int handle, int dim);

	/// <summary>
	/// The C# bool is marshalled as a four-byte integer.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_setIsChiral(int handle, bool isChiral);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasEnhancedStereo(int handle);

	/// <summary>
	/// Receives a HydrogenFillType value cast to its underlying int.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_setHydrogenFill(int handle, int dim);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumAtoms(int handle);

	/// <summary>
	/// Output-by-handle pattern: the caller creates a PPAtom wrapper first, and native code fills
	/// the object behind atomHandle with atom atomIndex.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getAtom(int handle, int atomIndex, int atomHandle);

	/// <summary>
	/// Receives an Atom.AtomType value cast to its underlying int and returns an int that MakeAtom
	/// passes straight back.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_makeAtom(int handle, int atomType);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_deleteAtom(int handle, int atomIndex);

	/// <summary>
	/// atomIndices must point at int memory holding numAtomIndices entries that stays in place
	/// during the call; DeleteAtoms pins its managed array to meet this.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteAtoms(int handle, IntPtr atomIndices, int numAtomIndices, bool keepTheseAtoms);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getBond(int handle, int bondIndex, int bondHandle);

	/// <summary>
	/// Receives a Bond.BondType value cast to its underlying int.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_makeBond(int handle, int atomIndex1, int atomIndex2, int bondType);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_deleteBond(int handle, int bondIndex);

	/// <summary>
	/// Same pinned-array contract as deleteAtoms, applied to bond indices.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteBonds(int handle, IntPtr bondIndices, int numBondIndices, bool keepTheseBonds);

	/// <summary>
	/// Returns nonzero when a bond links the two atoms; GetBondForAtoms checks this before asking
	/// for the bond itself.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_findBondForAtoms(int handle, int atomIndex1, int atomIndex2);

	/// <summary>
	/// Fills the bond object named by bondHandle; it is only reached after findBondForAtoms has
	/// reported a bond.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getBondForAtoms(int handle, int atomIndex1, int atomIndex2, int bondHandle);

	//topology queries:
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumFragments(int handle);

	/// <summary>
	/// The topology counts below each return an int; the per-index queries take indices that lie
	/// inside the ranges these counts describe.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumComplexedFragments(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRings(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumChains(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumBridges(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getRingSize(int handle, int ringIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getSmallestRingOnAtom(int handle, int atomIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getSmallestRingOnBond(int handle, int bondIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_isBridgeRing(int handle, int ringIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_isAromaticRing(int handle, int ringIndex);

	/// <summary>
	/// The _JNA list getters return a native pointer and an element count through out parameters;
	/// the wrappers copy both into a managed array with NativeUtils.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingBonds_JNA(int handle, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingAtoms_JNA(int handle, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getBridgeAtoms_JNA(int handle, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getBridgeBonds_JNA(int handle, out IntPtr bondIndices, out Int32 numBondIndices);

	/// <summary>
	/// Per-ring variant: ringIndex selects one ring, and the output pattern matches the
	/// whole-molecule getters.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingBondsForRing_JNA(int handle, int ringIndex, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingAtomsForRing_JNA(int handle, int ringIndex, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getChainBonds_JNA(int handle, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getChainAtoms_JNA(int handle, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getChainBondsForChain_JNA(int handle, int chainIndex, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getChainAtomsForChain_JNA(int handle, int chainIndex, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getComplexedFragmentBonds_JNA(int handle, int fragmentIndex, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getComplexedFragmentAtoms_JNA(int handle, int fragmentIndex, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getFragmentBonds_JNA(int handle, int fragmentIndex, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getFragmentAtoms_JNA(int handle, int fragmentIndex, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getFragmentRings_JNA(int handle, int fragmentIndex, out IntPtr ringIndices, out Int32 numRingIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getFragmentChains_JNA(int handle, int fragmentIndex, out IntPtr chainIndices, out Int32 numChainIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getFragmentBridges_JNA(int handle, int fragmentIndex, out IntPtr  bridgeIndices, out Int32 numBridgeIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingsOnAtom_JNA(int handle, int atomIndex, out IntPtr ringIndices, out Int32 numRingIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingsOnBond_JNA(int handle, int bondIndex, out IntPtr ringIndices, out Int32 numRingIndices);

	/// <summary>
	/// Ring assemblies have their own count and per-assembly getters, reached by assembly index.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRingAssemblies(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingAssemblyBonds_JNA(int handle, int assemblyIndex, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingAssemblyAtoms_JNA(int handle, int assemblyIndex, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getRingAssemblyRings_JNA(int handle, int assemblyIndex, out IntPtr ringIndices, out Int32 numRingIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getFragmentRingAssemblies_JNA(int handle, int fragmentIndex, out IntPtr ringAssemblyIndices, out Int32 numRingAssemblyIndices);

	/// <summary>
	/// The coordination and hydrogen bond counts and tests below all return ints; the per-item
	/// tests are turned into bools by comparing with zero.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRingsWithCoordinationBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRingsWithHydrogenBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRingAssembliesWithCoordinationBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRingAssembliesWithHydrogenBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumFragmentsWithCoordinationBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumFragmentsWithHydrogenBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_ringHasCoordinationBonds(int handle, int ringIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_ringHasHydrogenBonds(int handle, int ringIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_ringAssemblyHasCoordinationBonds(int handle, int ringAssemblyIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_ringAssemblyHasHydrogenBonds(int handle, int ringAssemblyIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_fragmentHasCoordinationBonds(int handle, int fragmentIndex);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_fragmentHasHydrogenBonds(int handle, int fragmentIndex);

	/// <summary>
	/// The path imports take atom indices, which the wrappers read from each Atom through
	/// GetIndexInMolecule.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getPathBonds_JNA(int handle, int atom1Index, int atom2Index, out IntPtr bondIndices, out Int32 numBondIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getPathAtoms_JNA(int handle, int atom1Index, int atom2Index, out IntPtr atomIndices, out Int32 numAtomIndices);

	//symmetry perception
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumAtomSymmetryClasses(int handle);

	//perception of special structural features
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumAlleneCenters(int handle);

	/// <summary>
	/// Allene, atropisomer and stereo-center lookups are reached by an index counted by the
	/// matching getNum call.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getAlleneEndpoint1(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getAlleneEndpoint2(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getAlleneDistance(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getAlleneAtoms_JNA(int handle, int index, out IntPtr atomIndices, out Int32 numAtomIndices);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getAlleneBonds_JNA(int handle, int index, out IntPtr bondIndices, out Int32 numBondIndices);

	/// <summary>
	/// Parity values pass through as plain ints in both directions; the wrappers apply no
	/// conversion or range check.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getAlleneStereoParity(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_setAlleneStereoParity(int handle, int index, int parity);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumAtropisomerCenters(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getAtropisomerBond(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getAtropisomerStereoParity(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_setAtropisomerStereoParity(int handle, int index, int parity);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumSquarePlanarCenters(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumTrigonalBipyramidalCenters(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumOctahedralCenters(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getSquarePlanarCenterAtom(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getTrigonalBipyramidalCenterAtom(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getOctahedralCenterAtom(int handle, int index);

	//geometry queries:
	[DllImport("ppchemapi.dll")]
	private static extern double PPMolecule_distance(int handle, int atom1handle, int atom2handle);

	/// <summary>
	/// The geometry imports take atom handles, not atom indices; the Distance, BondDistance, Angle
	/// and Torsion wrappers cast their Atom arguments to PPAtom to get those handles.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_bondDistance(int handle, int atom1handle, int atom2handle);

	[DllImport("ppchemapi.dll")]
	private static extern double PPMolecule_angle(int handle, int atom1handle, int atom2handle, int atom3handle);

	[DllImport("ppchemapi.dll")]
	private static extern double PPMolecule_torsion(int handle, int atom1handle, int atom2handle, int atom3handle, int atom4handle);

	//geometry manipulations:
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_setTorsion(int handle, int atom1handle, int atom2handle, int atom3handle, int atom4handle, double torsion);

	/// <summary>
	/// Same atom-handle arguments as setTorsion, with delta in place of the target torsion.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_incrementTorsion(int handle, int atom1handle, int atom2handle, int atom3handle, int atom4handle, double delta);

	/// <summary>
	/// Returns a native double buffer and its count; GetExtents copies it into a double array.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getExtents_JNA(int handle, out IntPtr coordinates, out Int32 numCoordinates);

	/// <summary>
	/// Combines both pointer patterns: a pinned index array goes in, and a coordinate buffer with
	/// its count comes out.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getExtentsSelectedAtoms_JNA(int handle, IntPtr atomIndices, int numAtomIndices, out IntPtr coordinates, out Int32 numCoordinates);

	/// <summary>
	/// Translation and scaling act on the whole native molecule in place and return nothing.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_translate(int handle, double x, double y, double z);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_scale(int handle, double factor);

	/// <summary>
	/// The Has imports return ints that the wrappers compare with zero; the matching getNum imports
	/// return the counts themselves.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasRepeatUnits(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasCustomData(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasCustomDataInSgroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasPiSystems(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRepeatUnits(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumCustomData(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumCustomDataInSgroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumPiSystems(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumPiBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getMaxSgroupID(int handle);

	/// <summary>
	/// Status-returning pattern used by the child getters and adders below. Native code fills the
	/// wrapper behind customDataHandle and returns 0 on failure, after recording the details in the
	/// exception object named by exceptionHandle.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getCustomData_JNA(int handle, int index, int customDataHandle, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getCustomDataInSgroups_JNA(int handle, int index, int customDataHandle, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addCustomData_JNA(int handle, int customDataHandle, int exceptionHandle);

	/// <summary>
	/// Deletion by position; deleteCustomDataByID below selects the entry by ID instead.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_deleteCustomData(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_deleteCustomDataByID(int handle, int id);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_deleteAllCustomData(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_deleteAllCustomDataInSgroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasRGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRGroups(int handle);

	/// <summary>
	/// Returns the label as a native buffer and size, which GetRGroupLabel turns into a string with
	/// NativeUtils.GetStringFromIntPtr.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getRGroupLabel_JNA(int handle, int rgroupIndex, out IntPtr outputData, out int outputDataSize);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumRGroupFragments(int handle, int rgroupIndex);

	/// <summary>
	/// fragMol names an existing native molecule that receives the fragment.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getRGroupFragment(int handle, int rgroupIndex, int fragIndex, int fragMol);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteRGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumHydrogenBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumCoordinationBonds(int handle);

	/// <summary>
	/// The two clear imports each remove one kind of bond from the native molecule in place.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_clearCoordinationBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_clearHydrogenBonds(int handle);

	/// <summary>
	/// Same status and exception-handle pattern as getCustomData_JNA.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getPiBond_JNA(int handle, int index, int piBond, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getPiSystem_JNA(int handle, int index, int piSystem, int exceptionHandle);

	/// <summary>
	/// piSystemAtoms points at pinned int memory holding numPiSystemAtoms entries, and piBond names
	/// the wrapper that receives the result.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addHapticSystem_JNA(int handle, int piBond, IntPtr piSystemAtoms, int numPiSystemAtoms, int connectedAtom, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteHapticSystems(int handle);

	/// <summary>
	/// Superatoms, Markush bonds, mixtures, polymers and monomers below each follow the same
	/// layout: a Has test, a count, a status-returning get and add, and delete-all and
	/// delete-by-index calls.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasSuperatoms(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumSuperatoms(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getSuperatom_JNA(int handle, int index, int superAtom, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addSuperatom_JNA(int handle, int superAtom, int exceptionHandle);

	/// <summary>
	/// The label is marshalled as a null-terminated ANSI string; unlike the definitions further
	/// down, no separate length is sent with it.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_defineSuperatom_JNA(int handle, int superAtom, IntPtr atoms, int numAtoms, [MarshalAs(UnmanagedType.LPStr)] [In]  string supLabel, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteSuperatoms(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteSuperatom(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasMarkushBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumMarkushBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getMarkushBond_JNA(int handle, int index, int markushBond, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addMarkushBond_JNA(int handle, int markushBond, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMarkushBonds(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMarkushBond(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasMixtures(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumMixtures(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getMixture_JNA(int handle, int index, int mixture, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addMixture_JNA(int handle, int mixture, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMixtures(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMixture(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasPolymers(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumPolymers(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addPolymer_JNA(int handle, int polymer, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getPolymer_JNA(int handle, int index, int polymer, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deletePolymers(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deletePolymer(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasMonomers(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumMonomers(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addMonomer_JNA(int handle, int monomer, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getMonomer_JNA(int handle, int index, int monomer, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMonomers(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMonomer(int handle, int index);

	/// <summary>
	/// Repeat units follow the same get and add pattern, plus a define call that builds one from an
	/// atom list.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getRepeatUnit_JNA(int handle, int index, int repeatUnit, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addRepeatUnit_JNA(int handle, int repeatUnit, int exceptionHandle);

	/// <summary>
	/// String arguments here travel as null-terminated ANSI text and also with an explicit length,
	/// which the wrappers take from the managed string's Length.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_defineRepeatUnit_JNA(int handle, int repeatUnit, IntPtr atomIndices, int numAtomIndices, int repType, int minRange, int maxRange, [MarshalAs(UnmanagedType.LPStr)] [In] string multiplierStr, int multiplierStrLen, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteRepeatUnits(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteRepeatUnit(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasGenGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumGenGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getGenGroup_JNA(int handle, int index, int genGroup, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addGenGroup_JNA(int handle, int genGroup, int exceptionHandle);

	/// <summary>
	/// Same string-plus-length convention as defineRepeatUnit_JNA.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_defineGenGroup_JNA(int handle, int genGroup, IntPtr atomIndices, int numAtomIndices, [MarshalAs(UnmanagedType.LPStr)] [In] string datRepCountStr, int datRepCountStrLen, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteGenGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteGenGroup(int handle, int index);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasMulGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumMulGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getMulGroup_JNA(int handle, int index, int mulGroup, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addMulGroup_JNA(int handle, int mulGroup, int exceptionHandle);

	/// <summary>
	/// The bool is sent as a four-byte integer next to the pinned atom list.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_defineMulGroup_JNA(int handle, int mulGroup, IntPtr atomIndices, int numAtomIndices, int repeatCount, bool createRepeatedAtomsAndBonds, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMulGroups(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_deleteMulGroup(int handle, int index);

	/// <summary>
	/// SCSR templates can only be counted and read here; no add import is declared for them.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumSCSRTemplates(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasSCSRTemplates(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getSCSRTemplate_JNA(int handle, int index, int scsrTemplate, int exceptionHandle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getNumSCSRSeqAtoms(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_hasSCSRSeqAtoms(int handle);

	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getSCSRSeqAtom_JNA(int handle, int index, int scsrSeqAtom, int exceptionHandle);

	/// <summary>
	/// Two strings, each with its length, plus a sequence ID, a connection flag and x and y
	/// coordinates.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addSCSRSeqAtom_JNA(int handle, int scsrSeqAtom, [MarshalAs(UnmanagedType.LPStr)] [In] string labelStr, int labelStrLen, [MarshalAs(UnmanagedType.LPStr)] [In] string templateClassStr, int templateClassStrLen, int seqID, bool connectToPrevious, double x, double y, int exceptionHandle);

	/// <summary>
	/// Adds a whole sequence from text; initialSeqID and wrapLen are passed through unchanged.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_addSCSRSequence_JNA(int handle, [MarshalAs(UnmanagedType.LPStr)] [In] string sequenceStr, int sequenceStrLen, [MarshalAs(UnmanagedType.LPStr)] [In] string templateClassStr, int templateClassStrLen, int initialSeqID, int wrapLen, int exceptionHandle);

	/// <summary>
	/// newChainID is an out parameter that native code writes the new chain's ID into.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_defineSCSRChain_JNA(int handle, [MarshalAs(UnmanagedType.LPStr)] [In] string rangeStr, int rangeStrLen, [MarshalAs(UnmanagedType.LPStr)] [In] string typeStr, int typeStrLen, [MarshalAs(UnmanagedType.LPStr)] [In] string descriptionStr, int descriptionStrLen, [MarshalAs(UnmanagedType.LPStr)] [In] string colorStr, int colorStrLen, out int newChainID, int exceptionHandle);

	/// <summary>
	/// Connects two sequence atoms by their IDs and attachment labels, each label sent with its
	/// length.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_connectSCSRSeqAtoms_JNA(int handle, int seqID1, [MarshalAs(UnmanagedType.LPStr)] [In] string attLabel1Str, int attLabel1StrLen, int seqID2, [MarshalAs(UnmanagedType.LPStr)] [In] string attLabel2Str, int attLabel2StrLen, int exceptionHandle);

	/// <summary>
	/// found is written by native code to report whether seqID matched, separately from the status
	/// it returns.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_findSCSRSeqAtom_JNA(int handle, int seqID, int scsrSeqAtom, out int found, int exceptionHandle);

	/// <summary>
	/// Returns an atom index; both Find wrappers treat a negative value as no atom carrying seqID.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_findSCSRSeqAtomAsAtom(int handle, int seqID);

	/// <summary>
	/// Returns a handle to the native property collection, which GetProperties wraps only once.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getProperties(int handle);

	/// <summary>
	/// className is marshalled as ANSI text, and the int result is returned to the caller
	/// unchanged.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern int PPMolecule_getSuperatomContainingAtom(int handle, int atomIndex, [MarshalAs(UnmanagedType.LPStr)] [In]  string className);

	/// <summary>
	/// Returns custom data indices through the pointer-and-count pattern.
	/// </summary>
	[DllImport("ppchemapi.dll")]
	private static extern void PPMolecule_getCustomDataContainingAtom(int handle, int atomIndex, [MarshalAs(UnmanagedType.LPStr)] [In]  string className, out IntPtr cdIndices, out Int32 numCdIndices);

	#endregion

	/// <summary>
	/// Every new wrapper creates its own empty native molecule, including the copy targets built by
	/// Clone and GetRGroupFragment. m_ppException stays null until a status-returning call needs
	/// it.
	/// </summary>
	public PPMolecule() : base() {
		m_handle = PPMolecule_create();
		m_ppException = null;
	}

	/// <summary>
	/// Releases the native molecule when the caller never called Dispose; Dispose's handle check
	/// keeps this from destroying anything twice.
	/// </summary>
	~PPMolecule() {
		Dispose();
	}

	/// <summary>
	/// Handles of zero or less are skipped. This covers a repeat call after the reset to -1 and a
	/// create call that returned a non-positive value.
	/// </summary>
	public override void Dispose() {
		if(m_handle > 0)  {
			PPMolecule_destroy(m_handle);
		}
		m_handle = -1;
	}

	/// <summary>
	/// Gives out the raw native handle; GetRGroupFragment uses it on the fragment molecule it
	/// creates, so native code can write into that molecule.
	/// </summary>
	public int GetHandle() {
		return m_handle;
	}

	/// <summary>
	/// Creates the shared PPException on first use and returns its handle. Status calls pass this
	/// as an argument, which guarantees m_ppException is non-null by the time the code tests result
	/// == 0 and calls Throw.
	/// </summary>
	private int GetExceptionHandle() {
		if(m_ppException == null){
			m_ppException = new PPException();
		}
		return m_ppException.GetHandle();
	}

	#region Base class override implementations

	/// <summary>
	/// Creates the target molecule first, then has native code copy this molecule's contents into
	/// it. The copy has its own handle, so it must be disposed on its own.
	/// </summary>
	public override Molecule Clone()  {
		PPMolecule dupMol = new PPMolecule();
		PPMolecule_DuplicateMolecule(m_handle, dupMol.m_handle);
		return dupMol;
	}

	public override void ClearMolecule() {
		PPMolecule_clearMolecule(m_handle);
	}

	/// <summary>
	/// The cast throws InvalidCastException if addMol is any other Molecule implementation, because
	/// only a PPMolecule carries a native handle to pass on.
	/// </summary>
	public override void Add(Molecule addMol) {
		PPMolecule addPPMol = (PPMolecule) addMol;
		PPMolecule_add(m_handle, addPPMol.m_handle);
	}

	/// <summary>
	/// Same cast rule as Add; only the native entry point that merges the other molecule in
	/// differs.
	/// </summary>
	public override void AddMolecule(Molecule addMol) {
		PPMolecule addPPMol = (PPMolecule) addMol;
		PPMolecule_addMolecule(m_handle, addPPMol.m_handle);
	}

	public override int GetCoordDimension() {
		return PPMolecule_getCoordDimension(m_handle);
	}

	/// <summary>
	/// Any nonzero int from native code counts as chiral.
	/// </summary>
	public override bool IsChiral()  {
		return (PPMolecule_isChiral(m_handle) != 0);
	}

	public override void SetCoordDimension(int dim) {
		PPMolecule_setCoordDimension(m_handle, dim);
	}

	/// <summary>
	/// The bool reaches native code as a four-byte integer.
	/// </summary>
	public override void SetIsChiral(bool isChiral) {
		PPMolecule_setIsChiral(m_handle, isChiral);
	}

    public override bool HasEnhancedStereo()
    {
        return (PPMolecule_hasEnhancedStereo(m_handle) != 0);
    }

    /// <summary>
    /// The enum is passed as its underlying int, so the enum members must keep the numbering that
    /// native code expects.
    /// </summary>
    public override void SetHydrogenFill(HydrogenFillType fillType) {
		PPMolecule_setHydrogenFill(m_handle, (int) fillType);
	}

	public override int GetNumAtoms() {
		return PPMolecule_getNumAtoms(m_handle);
	}

	/// <summary>
	/// Creates a new PPAtom bound to this molecule on every call and has native code load atom
	/// atomIndex into it. Two calls for the same index therefore return two separate wrappers.
	/// </summary>
	public override Atom GetAtom(int atomIndex) {
		PPAtom atom = new PPAtom(this);
		PPMolecule_getAtom(m_handle, atomIndex, atom.GetHandle());
		return atom;
	}

	/// <summary>
	/// The AtomType value is sent as its underlying int, and the native int result is returned
	/// unchanged.
	/// </summary>
	public override int MakeAtom(Atom.AtomType atomType) {
		return PPMolecule_makeAtom(m_handle, (int) atomType);
	}

	public override void DeleteAtom(int atomIndex) {
		PPMolecule_deleteAtom(m_handle, atomIndex);
	}

	/// <summary>
	/// Pins atomIndices so the garbage collector cannot move it while native code reads through
	/// addr. The pin is released in finally whether the call returns or throws, and keepTheseAtoms
	/// is passed through unchanged.
	/// </summary>
	public override void DeleteAtoms(int[] atomIndices, bool keepTheseAtoms) {
		GCHandle handle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
		IntPtr addr = handle.AddrOfPinnedObject();

		try {
			PPMolecule_deleteAtoms(m_handle, addr, atomIndices.Length, keepTheseAtoms);
		} catch (Exception e) {
			throw new SEHException("Failed to delete atoms: " + e.Message);
		} finally {
			handle.Free();
		}
	}

	/// <summary>
	/// Bond counts and lookups mirror the atom methods, with PPBond wrappers in place of PPAtom.
	/// </summary>
	public override int GetNumBonds() {
		return PPMolecule_getNumBonds(m_handle);
	}

	/// <summary>
	/// Same fresh-wrapper pattern as GetAtom, with a new PPBond filled by native code.
	/// </summary>
	public override Bond GetBond(int index) {
		PPBond bond = new PPBond(this);
		PPMolecule_getBond(m_handle, index, bond.GetHandle());

		return bond;
	}

	/// <summary>
	/// The BondType value is sent as its underlying int.
	/// </summary>
	public override int MakeBond(int atomIndex1, int atomIndex2, Bond.BondType bondType) {
		return PPMolecule_makeBond(m_handle, atomIndex1, atomIndex2, (int) bondType);
	}

	public override void DeleteBond(int bondIndex) {
		PPMolecule_deleteBond(m_handle, bondIndex);
	}

	/// <summary>
	/// Same pin, call and free sequence as DeleteAtoms, applied to bond indices.
	/// </summary>
	public override void DeleteBonds(int[] bondIndices, bool keepTheseBonds) {
		GCHandle handle = GCHandle.Alloc(bondIndices, GCHandleType.Pinned);
		IntPtr addr = handle.AddrOfPinnedObject();

		try {
			PPMolecule_deleteBonds(m_handle, addr, bondIndices.Length, keepTheseBonds);
		} catch (Exception e) {
               throw new SEHException("Failed to delete atoms: " + e.Message);
		} finally {
			handle.Free();
		}
	}

    /// <summary>
    /// Nonzero from native code means a bond links the two atoms.
    /// </summary>
    public override bool FindBondForAtoms(int atomIndex1, int atomIndex2) {
		return (PPMolecule_findBondForAtoms(m_handle, atomIndex1, atomIndex2) != 0);
	}

	/// <summary>
	/// Checks for the bond first, so a missing pair throws a plain Exception before any wrapper is
	/// made. For atoms 3 and 7 the message reads: No bond exists between atoms 3 and 7.
	/// </summary>
	public override Bond GetBondForAtoms(int atomIndex1, int atomIndex2) {
		if(! FindBondForAtoms(atomIndex1, atomIndex2)) {
			throw new Exception("No bond exists between atoms " + atomIndex1 + " and " + atomIndex2);
		}

		PPBond bond = new PPBond(this);
		PPMolecule_getBondForAtoms(m_handle, atomIndex1, atomIndex2, bond.GetHandle());

		return bond;
	}

	/// <summary>
	/// The topology counts pass straight through from native code; the array getters below use them
	/// as upper bounds for their index arguments.
	/// </summary>
	public override int GetNumFragments() {
		return PPMolecule_getNumFragments(m_handle);
	}

	public override int GetNumComplexedFragments() {
		return PPMolecule_getNumComplexedFragments(m_handle);
	}

	public override int GetNumRings()  {
		return PPMolecule_getNumRings(m_handle);
	}

	public override int GetNumChains() {
		return PPMolecule_getNumChains(m_handle);
	}

	public override int GetNumBridges() {
		return PPMolecule_getNumBridges(m_handle);
	}

	public override int GetRingSize(int ringIndex) {
		return PPMolecule_getRingSize(m_handle, ringIndex);
	}

	public override int GetSmallestRingOnAtom(int atomIndex)  {
		return PPMolecule_getSmallestRingOnAtom(m_handle, atomIndex);
	}

	public override int GetSmallestRingOnBond(int bondIndex)  {
		return PPMolecule_getSmallestRingOnBond(m_handle, bondIndex);
	}

	/// <summary>
	/// Nonzero from native code means true, as for the other ring tests.
	/// </summary>
	public override bool IsBridgeRing(int ringIndex) {
		return (PPMolecule_isBridgeRing(m_handle, ringIndex) != 0);
	}

	public override bool IsAromaticRing(int ringIndex) {
		return (PPMolecule_isAromaticRing(m_handle, ringIndex) != 0);
	}

	/// <summary>
	/// The pointer and count from native code are copied into a new int array by NativeUtils; every
	/// int[] query that follows uses the same conversion.
	/// </summary>
	public override int[] GetRingBonds() {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getRingBonds_JNA(m_handle, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetRingAtoms() {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getRingAtoms_JNA(m_handle, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	public override int[] GetChainBonds() {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getChainBonds_JNA(m_handle, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetChainAtoms() {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getChainAtoms_JNA(m_handle, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	public override int[] GetBridgeBonds() {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getBridgeBonds_JNA(m_handle, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetBridgeAtoms() {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getBridgeAtoms_JNA(m_handle, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	/// <summary>
	/// Overload restricted to one ring by index, which calls a separate native entry point from the
	/// whole-molecule GetRingBonds.
	/// </summary>
	public override int[] GetRingBonds(int ringIndex) {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getRingBondsForRing_JNA(m_handle, ringIndex, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetRingAtoms(int ringIndex) {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getRingAtomsForRing_JNA(m_handle, ringIndex, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	public override int[] GetChainBonds(int chainIndex) {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getChainBondsForChain_JNA(m_handle, chainIndex, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetChainAtoms(int chainIndex) {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getChainAtomsForChain_JNA(m_handle, chainIndex, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	/// <summary>
	/// Complexed fragments have their own native getters, separate from the plain fragment getters
	/// below.
	/// </summary>
	public override int[] GetComplexedFragmentBonds(int fragmentIndex) {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getComplexedFragmentBonds_JNA(m_handle, fragmentIndex, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetComplexedFragmentAtoms(int fragmentIndex) {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getComplexedFragmentAtoms_JNA(m_handle, fragmentIndex, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	public override int[] GetFragmentBonds(int fragmentIndex) {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getFragmentBonds_JNA(m_handle, fragmentIndex, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetFragmentAtoms(int fragmentIndex) {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getFragmentAtoms_JNA(m_handle, fragmentIndex, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	public override int[] GetFragmentRings(int fragmentIndex) {
		IntPtr ringIndices;
		Int32 numRingIndices;
		PPMolecule_getFragmentRings_JNA(m_handle, fragmentIndex, out ringIndices, out numRingIndices);
		return NativeUtils.GetIntArrayFromIntPtr(ringIndices, numRingIndices);
	}

	public override int[] GetFragmentChains(int fragmentIndex) {
		IntPtr chainIndices;
		Int32 numChainIndices;
		PPMolecule_getFragmentChains_JNA(m_handle, fragmentIndex, out chainIndices, out numChainIndices);
		return NativeUtils.GetIntArrayFromIntPtr(chainIndices, numChainIndices);
	}

	public override int[] GetFragmentBridges(int fragmentIndex) {
		IntPtr bridgeIndices;
		Int32 numBridgeIndices;
		PPMolecule_getFragmentBridges_JNA(m_handle, fragmentIndex, out bridgeIndices, out numBridgeIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bridgeIndices, numBridgeIndices);
	}

	public override int[] GetRingsOnAtom(int atomIndex) {
		IntPtr ringIndices;
		Int32 numRingIndices;
		PPMolecule_getRingsOnAtom_JNA(m_handle, atomIndex, out ringIndices, out numRingIndices);
		return NativeUtils.GetIntArrayFromIntPtr(ringIndices, numRingIndices);
	}

	public override int[] GetRingsOnBond(int bondIndex) {
		IntPtr ringIndices;
		Int32 numRingIndices;
		PPMolecule_getRingsOnBond_JNA(m_handle, bondIndex, out ringIndices, out numRingIndices);
		return NativeUtils.GetIntArrayFromIntPtr(ringIndices, numRingIndices);
	}

	/// <summary>
	/// Counts ring assemblies; the three assembly getters after it take indices within this count.
	/// </summary>
	public override int GetNumRingAssemblies() {
		return PPMolecule_getNumRingAssemblies(m_handle);
	}

	public override int[] GetRingAssemblyBonds(int assemblyIndex) {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getRingAssemblyBonds_JNA(m_handle, assemblyIndex, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetRingAssemblyAtoms(int assemblyIndex) {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getRingAssemblyAtoms_JNA(m_handle, assemblyIndex, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	public override int[] GetRingAssemblyRings(int assemblyIndex) {
		IntPtr ringIndices;
		Int32 numRingIndices;
		PPMolecule_getRingAssemblyRings_JNA(m_handle, assemblyIndex, out ringIndices, out numRingIndices);
		return NativeUtils.GetIntArrayFromIntPtr(ringIndices, numRingIndices);
	}

	public override int[] GetFragmentRingAssemblies(int fragmentIndex) {
		IntPtr ringAssemblyIndices;
		Int32 numRingAssemblyIndices;
		PPMolecule_getFragmentRingAssemblies_JNA(m_handle, fragmentIndex, out ringAssemblyIndices, out numRingAssemblyIndices);
		return NativeUtils.GetIntArrayFromIntPtr(ringAssemblyIndices, numRingAssemblyIndices);
	}

	/// <summary>
	/// The coordination and hydrogen bond counts below pass straight through as ints from native
	/// code.
	/// </summary>
	public override int GetNumRingsWithCoordinationBonds() {
		return PPMolecule_getNumRingsWithCoordinationBonds(m_handle);
	}

	public override int GetNumRingsWithHydrogenBonds() {
		return PPMolecule_getNumRingsWithHydrogenBonds(m_handle);
	}

	public override int GetNumRingAssembliesWithCoordinationBonds() {
		return PPMolecule_getNumRingAssembliesWithCoordinationBonds(m_handle);
	}

	public override int GetNumRingAssembliesWithHydrogenBonds() {
		return PPMolecule_getNumRingAssembliesWithHydrogenBonds(m_handle);
	}

	public override int GetNumFragmentsWithCoordinationBonds() {
		return PPMolecule_getNumFragmentsWithCoordinationBonds(m_handle);
	}

	public override int GetNumFragmentsWithHydrogenBonds() {
		return PPMolecule_getNumFragmentsWithHydrogenBonds(m_handle);
	}

	/// <summary>
	/// The per-ring, per-assembly and per-fragment tests turn native ints into bools by comparing
	/// with zero.
	/// </summary>
	public override bool RingHasCoordinationBonds(int ringIndex) {
		return (PPMolecule_ringHasCoordinationBonds(m_handle, ringIndex) != 0);
	}

	public override bool RingHasHydrogenBonds(int ringIndex) {
		return (PPMolecule_ringHasHydrogenBonds(m_handle, ringIndex) != 0);
	}

	public override bool RingAssemblyHasCoordinationBonds(int ringAssemblyIndex) {
		return (PPMolecule_ringAssemblyHasCoordinationBonds(m_handle, ringAssemblyIndex) != 0);
	}

	public override bool RingAssemblyHasHydrogenBonds(int ringAssemblyIndex) {
		return (PPMolecule_ringAssemblyHasHydrogenBonds(m_handle, ringAssemblyIndex) != 0);
	}

	public override bool FragmentHasCoordinationBonds(int fragmentIndex) {
		return (PPMolecule_fragmentHasCoordinationBonds(m_handle, fragmentIndex) != 0);
	}

	public override bool FragmentHasHydrogenBonds(int fragmentIndex) {
		return (PPMolecule_fragmentHasHydrogenBonds(m_handle, fragmentIndex) != 0);
	}

	/// <summary>
	/// Path queries take Atom objects but send their indices from GetIndexInMolecule. Unlike the
	/// geometry calls below, which send handles, they need no cast to PPAtom.
	/// </summary>
	public override int[] GetPathBonds(Atom atom1, Atom atom2) {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getPathBonds_JNA(m_handle, atom1.GetIndexInMolecule(), atom2.GetIndexInMolecule(), out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int[] GetPathAtoms(Atom atom1, Atom atom2) {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getPathAtoms_JNA(m_handle, atom1.GetIndexInMolecule(), atom2.GetIndexInMolecule(), out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	/// <summary>
	/// Returns the native count of atom symmetry classes unchanged.
	/// </summary>
	public override int GetNumAtomSymmetryClasses() {
		return PPMolecule_getNumAtomSymmetryClasses(m_handle);
	}

	/// <summary>
	/// The allene getters below take an index counted by this call and return native ints
	/// unchanged.
	/// </summary>
	public override int GetNumAlleneCenters() {
		return PPMolecule_getNumAlleneCenters(m_handle);
	}

	public override int GetAlleneEndpoint1(int index) {
		return PPMolecule_getAlleneEndpoint1(m_handle, index);
	}

	public override int GetAlleneEndpoint2(int index) {
		return PPMolecule_getAlleneEndpoint2(m_handle, index);
	}

	public override int GetAlleneDistance(int index) {
		return PPMolecule_getAlleneDistance(m_handle, index);
	}

	/// <summary>
	/// Returns the atoms of allene center index through the pointer-and-count pattern.
	/// </summary>
	public override int[] GetAlleneAtoms(int index) {
		IntPtr atomIndices;
		Int32 numAtomIndices;
		PPMolecule_getAlleneAtoms_JNA(m_handle, index, out atomIndices, out numAtomIndices);
		return NativeUtils.GetIntArrayFromIntPtr(atomIndices, numAtomIndices);
	}

	public override int[] GetAlleneBonds(int index) {
		IntPtr bondIndices;
		Int32 numBondIndices;
		PPMolecule_getAlleneBonds_JNA(m_handle, index, out bondIndices, out numBondIndices);
		return NativeUtils.GetIntArrayFromIntPtr(bondIndices, numBondIndices);
	}

	public override int GetAlleneStereoParity(int index) {
		return PPMolecule_getAlleneStereoParity(m_handle, index);
	}

	/// <summary>
	/// The parity int goes to native code without checking.
	/// </summary>
	public override void SetAlleneStereoParity(int index, int parity) {
		PPMolecule_setAlleneStereoParity(m_handle, index, parity);
	}

	/// <summary>
	/// Atropisomer lookups use the same index-and-count scheme as the allene methods.
	/// </summary>
	public override int GetNumAtropisomerCenters() {
		return PPMolecule_getNumAtropisomerCenters(m_handle);
	}

	public override int GetAtropisomerBond(int index) {
		return PPMolecule_getAtropisomerBond(m_handle, index);
	}

	public override int GetAtropisomerStereoParity(int index) {
		return PPMolecule_getAtropisomerStereoParity(m_handle, index);
	}

	public override void SetAtropisomerStereoParity(int index, int parity) {
		PPMolecule_setAtropisomerStereoParity(m_handle, index, parity);
	}

	/// <summary>
	/// Square planar, trigonal bipyramidal and octahedral centers each have a count and an atom
	/// lookup by index.
	/// </summary>
	public override int GetNumSquarePlanarCenters() {
		return PPMolecule_getNumSquarePlanarCenters(m_handle);
	}

	public override int GetNumTrigonalBipyramidalCenters() {
		return PPMolecule_getNumTrigonalBipyramidalCenters(m_handle);
	}

	public override int GetNumOctahedralCenters() {
		return PPMolecule_getNumOctahedralCenters(m_handle);
	}

	public override int GetSquarePlanarCenterAtom(int index) {
		return PPMolecule_getSquarePlanarCenterAtom(m_handle, index);
	}

	public override int GetTrigonalBipyramidalCenterAtom(int index) {
		return PPMolecule_getTrigonalBipyramidalCenterAtom(m_handle, index);
	}

	public override int GetOctahedralCenterAtom(int index) {
		return PPMolecule_getOctahedralCenterAtom(m_handle, index);
	}

	/// <summary>
	/// Casts to PPAtom, so atoms from another Molecule implementation throw InvalidCastException.
	/// The native call receives the atoms' handles rather than their indices.
	/// </summary>
	public override double Distance(Atom atom1, Atom atom2)  {
		PPAtom ppAtom1 = (PPAtom) atom1;
		PPAtom ppAtom2 = (PPAtom) atom2;
		return PPMolecule_distance(m_handle, ppAtom1.GetHandle(), ppAtom2.GetHandle());
	}

	/// <summary>
	/// Same handle lookup as Distance, but native code returns an int here instead of a double.
	/// </summary>
	public override int BondDistance(Atom atom1, Atom atom2)  {
		PPAtom ppAtom1 = (PPAtom) atom1;
		PPAtom ppAtom2 = (PPAtom) atom2;
		return PPMolecule_bondDistance(m_handle, ppAtom1.GetHandle(), ppAtom2.GetHandle());
	}

	/// <summary>
	/// The three atom handles are passed in argument order, and the result comes back as a double.
	/// </summary>
	public override double Angle(Atom atom1, Atom atom2, Atom atom3) {
		PPAtom ppAtom1 = (PPAtom) atom1;
		PPAtom ppAtom2 = (PPAtom) atom2;
		PPAtom ppAtom3 = (PPAtom) atom3;
		return PPMolecule_angle(m_handle, ppAtom1.GetHandle(), ppAtom2.GetHandle(), ppAtom3.GetHandle());
	}

	/// <summary>
	/// Four atom handles in argument order; SetTorsion and IncrementTorsion below pass the same
	/// four handles.
	/// </summary>
	public override double Torsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4) {
		PPAtom ppAtom1 = (PPAtom) atom1;
		PPAtom ppAtom2 = (PPAtom) atom2;
		PPAtom ppAtom3 = (PPAtom) atom3;
		PPAtom ppAtom4 = (PPAtom) atom4;
		return PPMolecule_torsion(m_handle, ppAtom1.GetHandle(), ppAtom2.GetHandle(), ppAtom3.GetHandle(), ppAtom4.GetHandle());
	}

	/// <summary>
	/// Changes the native geometry in place; the torsion value is passed through unchanged.
	/// </summary>
	public override void SetTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4, double torsion) {
		PPAtom ppAtom1 = (PPAtom) atom1;
		PPAtom ppAtom2 = (PPAtom) atom2;
		PPAtom ppAtom3 = (PPAtom) atom3;
		PPAtom ppAtom4 = (PPAtom) atom4;
		PPMolecule_setTorsion(m_handle, ppAtom1.GetHandle(), ppAtom2.GetHandle(), ppAtom3.GetHandle(), ppAtom4.GetHandle(), torsion);
	}

	public override void IncrementTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4, double delta) {
		PPAtom ppAtom1 = (PPAtom) atom1;
		PPAtom ppAtom2 = (PPAtom) atom2;
		PPAtom ppAtom3 = (PPAtom) atom3;
		PPAtom ppAtom4 = (PPAtom) atom4;
		PPMolecule_incrementTorsion(m_handle, ppAtom1.GetHandle(), ppAtom2.GetHandle(), ppAtom3.GetHandle(), ppAtom4.GetHandle(), delta);
	}

	/// <summary>
	/// Copies numCoordinates doubles from the native buffer into a new managed array.
	/// </summary>
	public override double[] GetExtents() {
		IntPtr coordinates;
		Int32 numCoordinates;
		PPMolecule_getExtents_JNA(m_handle, out coordinates, out numCoordinates);
		return NativeUtils.GetDoubleArrayFromIntPtr(coordinates, numCoordinates);
	}

	/// <summary>
	/// Pins the selection so native code can read it and frees the pin in finally. The coordinates
	/// are converted after that block, which is only reached when the call returned without
	/// throwing.
	/// </summary>
	public override double[] GetExtentsSelectedAtoms(int[] selectedAtomIndices) {
		IntPtr coordinates;
		Int32 numCoordinates;

		GCHandle handle = GCHandle.Alloc(selectedAtomIndices, GCHandleType.Pinned);
		IntPtr addr = handle.AddrOfPinnedObject();

		try {
			PPMolecule_getExtentsSelectedAtoms_JNA(m_handle, addr, selectedAtomIndices.Length, out coordinates, out numCoordinates);
		} catch (Exception e) {
			throw new SEHException("Failed to delete atoms: " + e.Message);
		} finally {
			handle.Free();
		}

		return NativeUtils.GetDoubleArrayFromIntPtr(coordinates, numCoordinates);
	}

	/// <summary>
	/// Moves the whole native molecule by x, y and z in place.
	/// </summary>
	public override void Translate(double x, double y, double z) {
		PPMolecule_translate(m_handle, x, y, z);
	}

	public override void Scale(double factor) {
		PPMolecule_scale(m_handle, factor);
	}

	/// <summary>
	/// The Has and GetNum methods below pass native ints through, comparing with zero for the bool
	/// forms.
	/// </summary>
	public override bool HasRepeatUnits()  {
		return(PPMolecule_hasRepeatUnits(m_handle) != 0);
	}

    public override bool HasCustomData()  {
		return(PPMolecule_hasCustomData(m_handle) != 0);
	}

	public override bool HasCustomDataInSgroups()  {
		return(PPMolecule_hasCustomDataInSgroups(m_handle) != 0);
	}

	public override bool HasPiSystems()  {
		return(PPMolecule_hasPiSystems(m_handle) != 0);
	}

	public override int GetNumRepeatUnits()  {
		return PPMolecule_getNumRepeatUnits(m_handle);
	}

	public override int GetNumCustomData()  {
		return PPMolecule_getNumCustomData(m_handle);
	}

	public override int GetNumCustomDataInSgroups()  {
		return PPMolecule_getNumCustomDataInSgroups(m_handle);
	}

	public override int GetNumPiSystems()  {
		return PPMolecule_getNumPiSystems(m_handle);
	}

	public override int GetNumPiBonds()  {
		return PPMolecule_getNumPiBonds(m_handle);
	}

	/// <summary>
	/// Returns the native maximum ID as an int without interpretation.
	/// </summary>
	public override int GetMaxSgroupID()  {
		return PPMolecule_getMaxSgroupID(m_handle);
	}

	/// <summary>
	/// Status pattern: the wrapper exists before the call, GetExceptionHandle is evaluated as an
	/// argument so m_ppException exists, and a result of 0 throws the error native code stored.
	/// Otherwise the filled wrapper is returned.
	/// </summary>
	public override CustomData GetCustomData(int index) {
		PPCustomData customData = new PPCustomData(this);
		int result = PPMolecule_getCustomData_JNA(m_handle, index, customData.GetHandle(), GetExceptionHandle());
		if (result == 0)  {
			m_ppException.Throw();
		}
		return customData;
	}

	/// <summary>
	/// Same status pattern as GetCustomData, reading from the custom data held in Sgroups.
	/// </summary>
	public override CustomData GetCustomDataInSgroups(int index) {
		PPCustomData customData = new PPCustomData(this);
		int result = PPMolecule_getCustomDataInSgroups_JNA(m_handle, index, customData.GetHandle(), GetExceptionHandle());
		if (result == 0)  {
			m_ppException.Throw();
		}
		 return customData;
	}

	/// <summary>
	/// Native code creates the entry and binds it to the wrapper made just before the call.
	/// </summary>
	public override CustomData AddCustomData() {
		PPCustomData customData = new PPCustomData(this);
		int result = PPMolecule_addCustomData_JNA(m_handle, customData.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return customData;
	}

	/// <summary>
	/// Removes an entry by position; DeleteCustomDataByID selects the entry by ID instead.
	/// </summary>
	public override void DeleteCustomData(int index) {
		PPMolecule_deleteCustomData(m_handle, index);
	}

	public override void DeleteCustomDataByID(int id) {
		PPMolecule_deleteCustomDataByID(m_handle, id);
	}

	public override void DeleteAllCustomData() {
		PPMolecule_deleteAllCustomData(m_handle);
	}

	public override void DeleteAllCustomDataInSgroups() {
		PPMolecule_deleteAllCustomDataInSgroups(m_handle);
	}

	/// <summary>
	/// R-group queries pass native results through, comparing with zero for HasRGroups.
	/// </summary>
	public override bool HasRGroups() {
		return (PPMolecule_hasRGroups(m_handle)!=0);
	}

	public override int GetNumRGroups() {
		return PPMolecule_getNumRGroups(m_handle);
	}

	/// <summary>
	/// Copies the label from a native buffer of outputDataSize into a managed string using
	/// NativeUtils.
	/// </summary>
	public override string GetRGroupLabel(int rgroupIndex) {
		IntPtr outputData;
		Int32 outputDataSize;
		PPMolecule_getRGroupLabel_JNA(m_handle, rgroupIndex, out outputData, out outputDataSize);
		return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
	}

	public override int GetNumRGroupFragments(int rgroupIndex) {
		return PPMolecule_getNumRGroupFragments(m_handle, rgroupIndex);
	}

	/// <summary>
	/// Returns a new PPMolecule that native code fills with fragment fragIndex of R-group
	/// rgroupIndex. It has its own native object, so the caller owns it and disposes it separately.
	/// </summary>
	public override Molecule GetRGroupFragment(int rgroupIndex, int fragIndex) {
		PPMolecule fragment = new PPMolecule();
		PPMolecule_getRGroupFragment(m_handle, rgroupIndex, fragIndex, fragment.GetHandle());
		return fragment;
	}

	public override void DeleteRGroups() {
		PPMolecule_deleteRGroups(m_handle);
	}

	/// <summary>
	/// Bond-kind counts pass through from native code; the two clear methods below remove those
	/// bonds in place.
	/// </summary>
	public override int GetNumHydrogenBonds()  {
		return PPMolecule_getNumHydrogenBonds(m_handle);
	}

	public override int GetNumCoordinationBonds()  {
		return PPMolecule_getNumCoordinationBonds(m_handle);
	}

	public override void ClearCoordinationBonds() {
		PPMolecule_clearCoordinationBonds(m_handle);
	}

	public override void ClearHydrogenBonds() {
		PPMolecule_clearHydrogenBonds(m_handle);
	}

	/// <summary>
	/// Same status pattern as GetCustomData, with a PPPiBond wrapper.
	/// </summary>
	public override PiBond GetPiBond(int index) {
		PPPiBond piBond = new PPPiBond(this);
		int result = PPMolecule_getPiBond_JNA(m_handle, index, piBond.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return piBond;
	}

	/// <summary>
	/// Same status pattern, with a PPPiSystem wrapper.
	/// </summary>
	public override PiSystem GetPiSystem(int index) {
		PPPiSystem piSystem = new PPPiSystem(this);
		int result = PPMolecule_getPiSystem_JNA(m_handle, index, piSystem.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return piSystem;
	}

	/// <summary>
	/// The wrapper is created inside the try after the pin is taken, so the pin is freed on every
	/// path. The status check runs after finally, so the pin is already released when Throw raises
	/// the native error.
	/// </summary>
	public override PiBond AddHapticSystem(int[] piSystemAtoms, int connectedAtom) {
		PPPiBond piBond = null;

		GCHandle handle = GCHandle.Alloc(piSystemAtoms, GCHandleType.Pinned);
		IntPtr iPart = handle.AddrOfPinnedObject();

		int result = -1;
		try {
			piBond = new PPPiBond(this);
			result = PPMolecule_addHapticSystem_JNA(m_handle, piBond.GetHandle(), iPart, piSystemAtoms.Length, connectedAtom, GetExceptionHandle());
		} catch (Exception e) {
			throw new SEHException("Failed to define superAtom: " + e.Message);
		} finally {
			handle.Free();
		}

		if (result == 0) {
			m_ppException.Throw();
		}
		return piBond;
	}

	/// <summary>
	/// Deletes every haptic system in one native call; no per-index delete exists.
	/// </summary>
	public override void DeleteHapticSystems() {
		PPMolecule_deleteHapticSystems(m_handle);
	}

	public override bool HasSuperAtoms() {
		return (PPMolecule_hasSuperatoms(m_handle) != 0);
	}

	public override int GetNumSuperAtoms()  {
		return PPMolecule_getNumSuperatoms(m_handle);
	}

	/// <summary>
	/// Same status pattern as GetCustomData, with a PPSuperAtom wrapper.
	/// </summary>
	public override SuperAtom GetSuperAtom(int index) {
		PPSuperAtom sa = new PPSuperAtom(this);
		int result = PPMolecule_getSuperatom_JNA(m_handle, index, sa.GetHandle(), GetExceptionHandle());
		if (result == 0)  {
			m_ppException.Throw();
		}
		return sa;
	}

	/// <summary>
	/// Native code adds a superatom and binds it to the wrapper created first.
	/// </summary>
	public override SuperAtom AddSuperAtom() {
		PPSuperAtom superAtom = new PPSuperAtom(this);
		int result = PPMolecule_addSuperatom_JNA(m_handle, superAtom.GetHandle(), GetExceptionHandle());

		if (result == 0) {
			m_ppException.Throw();
		}
		return superAtom;
	}

	/// <summary>
	/// Same pinned-array flow as AddHapticSystem; supLabel is marshalled as ANSI text without a
	/// length.
	/// </summary>
	public override SuperAtom DefineSuperAtom(int[] atomIndices, string supLabel) {
		PPSuperAtom superAtom = null;

		GCHandle handle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
		IntPtr iPart = handle.AddrOfPinnedObject();

		int result = -1;
		try {
			superAtom = new PPSuperAtom(this);
			result = PPMolecule_defineSuperatom_JNA(m_handle, superAtom.GetHandle(), iPart, atomIndices.Length, supLabel, GetExceptionHandle());
		} catch (Exception e) {
			throw new SEHException("Failed to define superAtom: " + e.Message);
		} finally {
			handle.Free();
		}

		if (result == 0)  {
			m_ppException.Throw();
		}

		return superAtom;
	}

	public override void DeleteSuperAtoms() {
		PPMolecule_deleteSuperatoms(m_handle);
	}

	/// <summary>
	/// Deletes one superatom by index; DeleteSuperAtoms above removes them all.
	/// </summary>
	public override void DeleteSuperAtom(int index) {
		PPMolecule_deleteSuperatom(m_handle, index);
	}

	public override bool HasMarkushBonds() {
		return (PPMolecule_hasMarkushBonds(m_handle)!=0);
	}

	public override int GetNumMarkushBonds() {
		return PPMolecule_getNumMarkushBonds(m_handle);
	}

	/// <summary>
	/// Same status pattern, with a PPMarkushBond wrapper.
	/// </summary>
	public override MarkushBond GetMarkushBond(int index) {
		PPMarkushBond markushBond = new PPMarkushBond(this);
		int result = PPMolecule_getMarkushBond_JNA(m_handle, index, markushBond.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return markushBond;
	}

	/// <summary>
	/// Native code adds a Markush bond and binds it to the new wrapper.
	/// </summary>
	public override MarkushBond AddMarkushBond() {
		PPMarkushBond markushBond = new PPMarkushBond(this);
		int result = PPMolecule_addMarkushBond_JNA(m_handle, markushBond.GetHandle(), GetExceptionHandle());
		if (result == 0)  {
			m_ppException.Throw();
		}
		return markushBond;
	}

	public override void DeleteMarkushBonds() {
		PPMolecule_deleteMarkushBonds(m_handle);
	}

	public override void DeleteMarkushBond(int index) {
		PPMolecule_deleteMarkushBond(m_handle, index);
	}

	public override bool HasMixtures() {
		return (PPMolecule_hasMixtures(m_handle)!=0);
	}

	public override int GetNumMixtures() {
		return PPMolecule_getNumMixtures(m_handle);
	}

	/// <summary>
	/// Same status pattern, with a PPMixture wrapper.
	/// </summary>
	public override Mixture GetMixture(int index) {
		PPMixture mixture = new PPMixture(this);
		int result = PPMolecule_getMixture_JNA(m_handle, index, mixture.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return mixture;
	}

	/// <summary>
	/// Native code adds a mixture and binds it to the new wrapper.
	/// </summary>
	public override Mixture AddMixture() {
		PPMixture mixture = new PPMixture(this);
		int result = PPMolecule_addMixture_JNA(m_handle, mixture.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return mixture;
	}

	public override void DeleteMixtures() {
		PPMolecule_deleteMixtures(m_handle);
	}

	public override void DeleteMixture(int index) {
		PPMolecule_deleteMixture(m_handle, index);
	}

	public override bool HasPolymers() {
		return (PPMolecule_hasPolymers(m_handle)!=0);
	}

	public override int GetNumPolymers() {
		return PPMolecule_getNumPolymers(m_handle);
	}

	/// <summary>
	/// Native code adds a polymer and binds it to the new wrapper; a result of 0 throws through
	/// m_ppException.
	/// </summary>
	public override Polymer AddPolymer() {
		PPPolymer polymer = new PPPolymer(this);
		int result = PPMolecule_addPolymer_JNA(m_handle, polymer.GetHandle(), GetExceptionHandle());
		if (result == 0)  {
			m_ppException.Throw();
		}
		return polymer;
	}

	/// <summary>
	/// Same status pattern, with a PPPolymer wrapper.
	/// </summary>
	public override Polymer GetPolymer(int index) {
		PPPolymer polymer = new PPPolymer(this);
		int result = PPMolecule_getPolymer_JNA(m_handle, index, polymer.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return polymer;
	}

	public override void DeletePolymers() {
		PPMolecule_deletePolymers( m_handle );
	}

	public override void DeletePolymer(int index) {
		PPMolecule_deletePolymer(m_handle, index);
	}

	public override bool HasMonomers() {
		return (PPMolecule_hasMonomers(m_handle)!=0);
	}

	public override int GetNumMonomers() {
		return PPMolecule_getNumMonomers(m_handle);
	}

	/// <summary>
	/// Native code adds a monomer and binds it to the new wrapper.
	/// </summary>
	public override Monomer AddMonomer() {
		PPMonomer monomer = new PPMonomer(this);
		int result = PPMolecule_addMonomer_JNA(m_handle, monomer.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return monomer;
	}

	/// <summary>
	/// Same status pattern, with a PPMonomer wrapper.
	/// </summary>
	public override Monomer GetMonomer(int index) {
		PPMonomer monomer = new PPMonomer(this);
		int result = PPMolecule_getMonomer_JNA(m_handle, index, monomer.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return monomer;
	}

	public override void DeleteMonomers() {
		PPMolecule_deleteMonomers(m_handle);
	}

	public override void DeleteMonomer(int index) {
		PPMolecule_deleteMonomer(m_handle, index);
	}

	/// <summary>
	/// Same status pattern, with a PPRepeatUnit wrapper.
	/// </summary>
	public override RepeatUnit GetRepeatUnit(int index) {
		PPRepeatUnit repeatUnit = new PPRepeatUnit(this);
		int result = PPMolecule_getRepeatUnit_JNA(m_handle, index, repeatUnit.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return repeatUnit;
	}

	public override RepeatUnit AddRepeatUnit() {
		PPRepeatUnit repeatUnit = new PPRepeatUnit(this);
		int result = PPMolecule_addRepeatUnit_JNA(m_handle, repeatUnit.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return repeatUnit;
	}

	/// <summary>
	/// Pins the atom list, converts repType to its underlying int, and sends multiplierStr together
	/// with its Length. A null multiplierStr throws NullReferenceException from the Length read
	/// inside the try, which the catch rewraps as SEHException.
	/// </summary>
	public override RepeatUnit DefineRepeatUnit(int[] atomIndices, RepeatUnit.RepetitionType repType, int minRange,
		int maxRange, string multiplierStr) {
		GCHandle handle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
		IntPtr iPart = handle.AddrOfPinnedObject();

		PPRepeatUnit repeatUnit = new PPRepeatUnit(this);
		// The -1 start value is always replaced before the check, because a failing call leaves
		// through the rethrow instead of reaching it.
		int result = -1;
		try {
			int intRepType = (int)repType;
			result = PPMolecule_defineRepeatUnit_JNA(m_handle, repeatUnit.GetHandle(), iPart, atomIndices.Length,
				intRepType, minRange, maxRange, multiplierStr, multiplierStr.Length, GetExceptionHandle());
		} catch (Exception e) {
			throw new SEHException("Failed to add link bonds: " + e.Message);
		} finally {
			handle.Free();
		}

		if (result == 0)  {
			m_ppException.Throw();
		}

		return repeatUnit;
	}

	public override void DeleteRepeatUnits() {
		PPMolecule_deleteRepeatUnits(m_handle);
	}

	public override void DeleteRepeatUnit(int index) {
		PPMolecule_deleteRepeatUnit(m_handle, index);
	}

	public override bool HasGenGroups() {
		return (PPMolecule_hasGenGroups(m_handle)!=0);
	}

	public override int GetNumGenGroups() {
		return PPMolecule_getNumGenGroups(m_handle);
	}

	/// <summary>
	/// Same status pattern, with a PPGenGroup wrapper.
	/// </summary>
	public override GenGroup GetGenGroup(int index) {
		PPGenGroup genGroup = new PPGenGroup(this);
		int result = PPMolecule_getGenGroup_JNA(m_handle, index, genGroup.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return genGroup;
	}

	public override GenGroup AddGenGroup() {
		PPGenGroup genGroup = new PPGenGroup(this);
		int result = PPMolecule_addGenGroup_JNA(m_handle, genGroup.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return genGroup;
	}

	/// <summary>
	/// Same flow as DefineRepeatUnit with one string; a null datRepCountStr likewise ends in
	/// SEHException through the catch.
	/// </summary>
	public override GenGroup DefineGenGroup(int[] atomIndices, string datRepCountStr) {
		GCHandle handle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
		IntPtr iPart = handle.AddrOfPinnedObject();

		PPGenGroup genGroup = new PPGenGroup(this);
		int result = -1;
		try {
			result = PPMolecule_defineGenGroup_JNA(m_handle, genGroup.GetHandle(), iPart, atomIndices.Length, datRepCountStr,
				datRepCountStr.Length, GetExceptionHandle());
		} catch (Exception e) {
			throw new SEHException("Failed to define GEN group: " + e.Message);
		} finally {
			handle.Free();
		}

		if (result == 0)  {
			m_ppException.Throw();
		}

		return genGroup;
	}

	public override void DeleteGenGroups() {
		PPMolecule_deleteGenGroups(m_handle);
	}

	public override void DeleteGenGroup(int index) {
		PPMolecule_deleteGenGroup(m_handle, index);
	}

	public override bool HasMulGroups() {
		return (PPMolecule_hasMulGroups(m_handle)!=0);
	}

	public override int GetNumMulGroups() {
		return PPMolecule_getNumMulGroups(m_handle);
	}

	/// <summary>
	/// Same status pattern, with a PPMulGroup wrapper.
	/// </summary>
	public override MulGroup GetMulGroup(int index) {
		PPMulGroup mulGroup = new PPMulGroup(this);
		int result = PPMolecule_getMulGroup_JNA(m_handle, index, mulGroup.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return mulGroup;
	}

	public override MulGroup AddMulGroup() {
		PPMulGroup mulGroup = new PPMulGroup(this);
		int result = PPMolecule_addMulGroup_JNA(m_handle, mulGroup.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return mulGroup;
	}

    /// <summary>
    /// Same pinned flow again; repeatCount and the bool go to native code unchanged, and the bool
    /// is marshalled as a four-byte integer.
    /// </summary>
    public override MulGroup DefineMulGroup(int[] atomIndices, int repeatCount,
                                            bool createRepeatedAtomsAndBonds) {
		GCHandle handle = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
		IntPtr iPart = handle.AddrOfPinnedObject();

		PPMulGroup mulGroup = new PPMulGroup(this);
		int result = -1;
		try {
			result = PPMolecule_defineMulGroup_JNA(m_handle, mulGroup.GetHandle(), iPart, atomIndices.Length, repeatCount,
				createRepeatedAtomsAndBonds, GetExceptionHandle());
		} catch (Exception e) {
			throw new SEHException("Failed to define mul group: " + e.Message);
		} finally {
			handle.Free();
		}

		if (result == 0)  {
			m_ppException.Throw();
		}

		return mulGroup;
	}

	public override void DeleteMulGroups() {
		PPMolecule_deleteMulGroups(m_handle);
	}

	public override void DeleteMulGroup(int index) {
		PPMolecule_deleteMulGroup(m_handle, index);
	}

	/// <summary>
	/// SCSR methods below follow the count, Has and status patterns used above.
	/// </summary>
	public override int GetNumSCSRTemplates() {
		return PPMolecule_getNumSCSRTemplates(m_handle);
	}

	public override bool HasSCSRTemplates() {
		return (PPMolecule_hasSCSRTemplates(m_handle)!=0);
	}

	/// <summary>
	/// SCSR wrappers are created without a parent molecule, unlike the other child wrappers in this
	/// class; otherwise the status pattern is the same.
	/// </summary>
	public override SCSRTemplate GetSCSRTemplate(int index) {
		PPSCSRTemplate template = new PPSCSRTemplate();
		int result = PPMolecule_getSCSRTemplate_JNA(m_handle, index, template.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return template;
	}

	public override int GetNumSCSRSeqAtoms() {
		return PPMolecule_getNumSCSRSeqAtoms(m_handle);
	}

	public override bool HasSCSRSeqAtoms() {
		return (PPMolecule_hasSCSRSeqAtoms(m_handle)!=0);
	}

	/// <summary>
	/// Same parentless wrapper and status pattern as GetSCSRTemplate.
	/// </summary>
	public override SCSRSeqAtom GetSCSRSeqAtom(int index) {
		PPSCSRSeqAtom seqAtom = new PPSCSRSeqAtom();
		int result = PPMolecule_getSCSRSeqAtom_JNA(m_handle, index, seqAtom.GetHandle(), GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
		return seqAtom;
	}

	/// <summary>
	/// Each string is sent with its Length, so a null labelStr or templateClassStr throws
	/// NullReferenceException before native code runs; there is no try block here.
	/// </summary>
	public override SCSRSeqAtom AddSCSRSeqAtom(string labelStr, string templateClassStr, int seqID,bool connectToPrevious,
		double x, double y) {
		PPSCSRSeqAtom seqAtom = new PPSCSRSeqAtom();
		int result = PPMolecule_addSCSRSeqAtom_JNA(m_handle, seqAtom.GetHandle(), labelStr, labelStr.Length,
			templateClassStr, templateClassStr.Length,	seqID, connectToPrevious, x, y, GetExceptionHandle());

		if (result == 0) {
			m_ppException.Throw();
		}
		return seqAtom;
	}

	/// <summary>
	/// On success, returns the character count of sequenceStr rather than a value from native code;
	/// for ACGT the result is 4.
	/// </summary>
	public override int AddSCSRSequence(string sequenceStr, string templateClassStr, int initialSeqID, int wrapLen) {
		int result = PPMolecule_addSCSRSequence_JNA(m_handle, sequenceStr, sequenceStr.Length, templateClassStr,
			templateClassStr.Length, initialSeqID, wrapLen, GetExceptionHandle());
		if (result == 0)  {
			m_ppException.Throw();
		}
		return sequenceStr.Length;
	}

	/// <summary>
	/// After a nonzero status, returns the ID that native code wrote through the out parameter.
	/// </summary>
	public override int DefineSCSRChain(string rangeStr, string typeStr, string descriptionStr, string colorStr) {
		//Variable to hold chainID returned by native code:
		int newChainID = -1;

		int result = PPMolecule_defineSCSRChain_JNA(m_handle, rangeStr, rangeStr.Length, typeStr, typeStr.Length,
			descriptionStr, descriptionStr.Length, colorStr, colorStr.Length, out newChainID, GetExceptionHandle());

		if (result == 0)  {
			m_ppException.Throw();
		}

		return newChainID;
	}

	/// <summary>
	/// Returns nothing on success; a result of 0 throws the stored native error.
	/// </summary>
	public override void ConnectSCSRSeqAtoms(int seqID1, string attLabel1Str, int seqID2, string attLabel2Str) {
		int result = PPMolecule_connectSCSRSeqAtoms_JNA(m_handle, seqID1, attLabel1Str, attLabel1Str.Length,
			seqID2, attLabel2Str, attLabel2Str.Length, GetExceptionHandle());
		if (result == 0) {
			m_ppException.Throw();
		}
	}

	/// <summary>
	/// Two-step lookup: the index query rules out a missing seqID without creating a wrapper, and
	/// only then is a PPSCSRSeqAtom filled. found == 0 returns null even when result is 0, so a
	/// not-found reply never throws. A found atom with result 0 throws through m_ppException.
	/// </summary>
	public override SCSRSeqAtom FindSCSRSeqAtom(int seqID) {
		int atomIndex = PPMolecule_findSCSRSeqAtomAsAtom(m_handle, seqID);

		if (atomIndex < 0) {
			return null;
		} else {
			PPSCSRSeqAtom seqAtom = new PPSCSRSeqAtom();
			int found = 0;
			int result = PPMolecule_findSCSRSeqAtom_JNA(m_handle, seqID, seqAtom.GetHandle(), out found, GetExceptionHandle());

			if (found == 0) {
				return null;
			} else {
				if (result == 0)  {
					m_ppException.Throw();
				}
				return seqAtom;
			}
		}
	}

	/// <summary>
	/// Returns a fresh PPAtom from GetAtom for the index native code reports, or null when that
	/// index is negative.
	/// </summary>
	public override Atom FindSCSRSeqAtomAsAtom(int seqID) {
		int atomIndex = PPMolecule_findSCSRSeqAtomAsAtom(m_handle, seqID);

		if (atomIndex < 0) {
			return null;
		} else {
			return GetAtom(atomIndex);
		}
	}

	/// <summary>
	/// Cached on first call: later calls return the same PPPropertyCollection without contacting
	/// native code.
	/// </summary>
	public override PropertyCollection GetProperties() {
		if (m_props != null) return(m_props);

		int propHandle = PPMolecule_getProperties(m_handle);
		m_props = new PPPropertyCollection(propHandle);
		return m_props;
	}

    public override int GetSuperatomContainingAtom(int atomIndex, string className) {
		return PPMolecule_getSuperatomContainingAtom(m_handle, atomIndex, className);
	}

    /// <summary>
    /// fieldName goes to the native className parameter, and the resulting indices come back
    /// through the pointer-and-count pattern.
    /// </summary>
    public override int[] GetCustomDataContainingAtom(int atomIndex, string fieldName) {
		IntPtr cdIndices;
		int numCdIndices;
		PPMolecule_getCustomDataContainingAtom(m_handle, atomIndex, fieldName, out cdIndices, out numCdIndices);

		return NativeUtils.GetIntArrayFromIntPtr(cdIndices, numCdIndices);
	}
	#endregion
}

} //end of namespace CytaTor
