using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
    class PPMolecule : Molecule
    {
        // A pointer to the underlying CaldaDex object
        private int m_handle = -1;

        // Required by some methods that use exceptions
        private PPException m_ppException = null;

        // Keeps track of any properties associated with this molecule
        private PPPropertyCollection m_props = null;


        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_create();
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_destroy(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_DuplicateMolecule(int handle, int dupHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_clearMolecule(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_add(int handle, int molhandle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_addMolecule(int handle, int molhandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getCoordDimension(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_isChiral(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_setCoordDimension(int handle, int dim);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_setIsChiral(int handle, bool isChiral);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_hasEnhancedStereo(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_setHydrogenFill(int handle, int dim);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumAtoms(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getAtom(int handle, int atomIndex, int atomHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_makeAtom(int handle, int atomType);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_deleteAtom(int handle, int atomIndex);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_deleteAtoms(int handle, IntPtr atomIndices, int numAtomIndices, bool keepTheseAtoms);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumBonds(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getBond(int handle, int bondIndex, int bondHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_makeBond(int handle, int atomIndex1, int atomIndex2, int bondType);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_deleteBond(int handle, int bondIndex);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_deleteBonds(int handle, IntPtr bondIndices, int numBondIndices, bool keepTheseBonds);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_findBondForAtoms(int handle, int atomIndex1, int atomIndex2);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getBondForAtoms(int handle, int atomIndex1, int atomIndex2, int bondHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumFragments(int handle);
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
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getBridgeAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getBridgeBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingBondsForRing_JNA(int handle, int ringIndex, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingAtomsForRing_JNA(int handle, int ringIndex, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getChainBonds_JNA(int handle, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getChainAtoms_JNA(int handle, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getChainBondsForChain_JNA(int handle, int chainIndex, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getChainAtomsForChain_JNA(int handle, int chainIndex, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getComplexedFragmentBonds_JNA(int handle, int fragmentIndex, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getComplexedFragmentAtoms_JNA(int handle, int fragmentIndex, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getFragmentBonds_JNA(int handle, int fragmentIndex, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getFragmentAtoms_JNA(int handle, int fragmentIndex, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getFragmentRings_JNA(int handle, int fragmentIndex, out IntPtr ringIndices, out int numRingIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getFragmentChains_JNA(int handle, int fragmentIndex, out IntPtr chainIndices, out int numChainIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getFragmentBridges_JNA(int handle, int fragmentIndex, out IntPtr bridgeIndices, out int numBridgeIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingsOnAtom_JNA(int handle, int atomIndex, out IntPtr ringIndices, out int numRingIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingsOnBond_JNA(int handle, int bondIndex, out IntPtr ringIndices, out int numRingIndices);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumRingAssemblies(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingAssemblyBonds_JNA(int handle, int assemblyIndex, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingAssemblyAtoms_JNA(int handle, int assemblyIndex, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getRingAssemblyRings_JNA(int handle, int assemblyIndex, out IntPtr ringIndices, out int numRingIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getFragmentRingAssemblies_JNA(int handle, int fragmentIndex, out IntPtr ringAssemblyIndices, out int numRingAssemblyIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getPathBonds_JNA(int handle, int atom1Index, int atom2Index, out IntPtr bondIndices, out int numBondIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getPathAtoms_JNA(int handle, int atom1Index, int atom2Index, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumAtomSymmetryClasses(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumAlleneCenters(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getAlleneEndpoint1(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getAlleneEndpoint2(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getAlleneDistance(int handle, int index);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getAlleneAtoms_JNA(int handle, int index, out IntPtr atomIndices, out int numAtomIndices);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getAlleneBonds_JNA(int handle, int index, out IntPtr bondIndices, out int numBondIndices);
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
        [DllImport("ppchemapi.dll")]
        private static extern double PPMolecule_distance(int handle, int atom1handle, int atom2handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_bondDistance(int handle, int atom1handle, int atom2handle);
        [DllImport("ppchemapi.dll")]
        private static extern double PPMolecule_angle(int handle, int atom1handle, int atom2handle, int atom3handle);
        [DllImport("ppchemapi.dll")]
        private static extern double PPMolecule_torsion(int handle, int atom1handle, int atom2handle, int atom3handle, int atom4handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_setTorsion(int handle, int atom1handle, int atom2handle, int atom3handle, int atom4handle, double torsion);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_incrementTorsion(int handle, int atom1handle, int atom2handle, int atom3handle, int atom4handle, double delta);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getExtents_JNA(int handle, out IntPtr coordinates, out int numCoordinates);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_getExtentsSelectedAtoms_JNA(int handle, IntPtr atomIndices, int numAtomIndices, out IntPtr coordinates, out int numCoordinates);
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
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getCustomData_JNA(int handle, int index, int customDataHandle, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getCustomDataInSgroups_JNA(int handle, int index, int customDataHandle, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_addCustomData_JNA(int handle, int customDataHandle, int exceptionHandle);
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
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getRGroupLabel_JNA(int handle, int rgroupIndex, out IntPtr outputData, out int outputDataSize);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumRGroupFragments(int handle, int rgroupIndex);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getRGroupFragment(int handle, int rgroupIndex, int fragIndex, int fragMol);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_deleteRGroups(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumHydrogenBonds(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumDativeBonds(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getHydrogenBondAtom1(int handle, int hydrogenBondIndex);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getHydrogenBondAtom2(int handle, int hydrogenBondIndex);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getDativeBondAtom1(int handle, int dativeBondIndex);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getDativeBondAtom2(int handle, int dativeBondIndex);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getPiBond_JNA(int handle, int index, int piBond, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getPiSystem_JNA(int handle, int index, int piSystem, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_addHapticSystem_JNA(int handle, int piBond, IntPtr piSystemAtoms, int numPiSystemAtoms, int connectedAtom, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_deleteHapticSystems(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_hasSuperatoms(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getNumSuperatoms(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getSuperatom_JNA(int handle, int index, int superAtom, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_addSuperatom_JNA(int handle, int superAtom, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_defineSuperatom_JNA(int handle, int superAtom, IntPtr atoms, int numAtoms, [In, MarshalAs(UnmanagedType.LPStr)] string supLabel, int exceptionHandle);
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
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getRepeatUnit_JNA(int handle, int index, int repeatUnit, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_addRepeatUnit_JNA(int handle, int repeatUnit, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_defineRepeatUnit_JNA(int handle, int repeatUnit, IntPtr atomIndices, int numAtomIndices, int repType, int minRange, int maxRange, [In, MarshalAs(UnmanagedType.LPStr)] string multiplierStr, int multiplierStrLen, int exceptionHandle);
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
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_defineGenGroup_JNA(int handle, int genGroup, IntPtr atomIndices, int numAtomIndices, [In, MarshalAs(UnmanagedType.LPStr)] string datRepCountStr, int datRepCountStrLen, int exceptionHandle);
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
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_defineMulGroup_JNA(int handle, int mulGroup, IntPtr atomIndices, int numAtomIndices, int repeatCount, bool createRepeatedAtomsAndBonds, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_deleteMulGroups(int handle);
        [DllImport("ppchemapi.dll")]
        private static extern void PPMolecule_deleteMulGroup(int handle, int index);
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
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_addSCSRSeqAtom_JNA(int handle, int scsrSeqAtom, [In, MarshalAs(UnmanagedType.LPStr)] string labelStr, int labelStrLen, [In, MarshalAs(UnmanagedType.LPStr)] string templateClassStr, int templateClassStrLen, int seqID, bool connectToPrevious, double x, double y, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_addSCSRSequence_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string sequenceStr, int sequenceStrLen, [In, MarshalAs(UnmanagedType.LPStr)] string templateClassStr, int templateClassStrLen, int initialSeqID, int wrapLen, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_defineSCSRChain_JNA(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string rangeStr, int rangeStrLen, [In, MarshalAs(UnmanagedType.LPStr)] string typeStr, int typeStrLen, [In, MarshalAs(UnmanagedType.LPStr)] string descriptionStr, int descriptionStrLen, [In, MarshalAs(UnmanagedType.LPStr)] string colorStr, int colorStrLen, out int newChainID, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_connectSCSRSeqAtoms_JNA(int handle, int seqID1, [In, MarshalAs(UnmanagedType.LPStr)] string attLabel1Str, int attLabel1StrLen, int seqID2, [In, MarshalAs(UnmanagedType.LPStr)] string attLabel2Str, int attLabel2StrLen, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_findSCSRSeqAtom_JNA(int handle, int seqID, int scsrSeqAtom, out int found, int exceptionHandle);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_findSCSRSeqAtomAsAtom(int handle, int seqID);
        [DllImport("ppchemapi.dll")]
        private static extern int PPMolecule_getProperties(int handle);


        /// <summary>
        /// Constructor for an empty molecule that has no substance to it.
        /// </summary>
        public PPMolecule() : base()
        {
            // The native molecule is created as soon as the wrapper is built. Every other member
            // passes m_handle unchecked, so this handle must stay valid until Dispose.
            m_handle = PPMolecule_create();
            m_ppException = null;
        }

        /// <summary>
        /// Destructor. Deletes the molecule from memory.
        /// </summary>
        ~PPMolecule()
        {
            // The finalizer runs on the finalizer thread at a time the garbage collector chooses.
            // It goes through the same guarded Dispose, so a molecule that was already disposed
            // does nothing here.
            Dispose();
        }

        /// <summary>
        /// Disposes of this molecule by releasing the underlying native object.
        /// </summary>
        public override void Dispose()
        {
            // Only a positive handle is destroyed. Dispose resets the handle to -1, so when the
            // finalizer calls Dispose again after an explicit Dispose, the native object is not
            // destroyed a second time. A handle of 0 is never passed to destroy.
            if (m_handle > 0)
                PPMolecule_destroy(m_handle);
            // This runs even when nothing was destroyed, so after any Dispose call the wrapper
            // holds -1 and later calls pass -1 to the native functions.
            m_handle = -1;
        }

        /// <summary>
        /// Returns the underlying handle to the caldadex API molecule. Only called
        /// by other CytaTor classes.
        /// </summary>
        /// <returns></returns>
        public int GetHandle()
        {
            return m_handle;
        }

        /// <summary>
        /// Returns the exception handle to the caldadex API molecule.
        /// </summary>
        /// <returns></returns>
        int GetExceptionHandle()
        {
            // The exception object is created lazily, on the first call that needs one. Methods
            // pass GetExceptionHandle() as an argument to the native call, so m_ppException is
            // always non-null by the time they test the result and call m_ppException.Throw().
            if (m_ppException == null)
                m_ppException = new PPException();
            // Every later call reuses this same exception handle, so all native calls on this
            // molecule report their errors through one shared object.
            return m_ppException.GetHandle();
        }

        #region Generate Copy of Molecule

        /// <summary>
        /// Duplicates this molecule using the PPMolecule_DuplicateMolecule native function.
        /// </summary>
        /// <returns></returns>
        public override Molecule Clone()
        {
            PPMolecule molCopy = new PPMolecule();
            // The copy is made by creating an empty native molecule first and then having the
            // native side fill it from this one. The copy owns its own handle and must be disposed
            // separately.
            PPMolecule_DuplicateMolecule(m_handle, molCopy.m_handle);
            return molCopy;
        }

        /// <summary>
        /// Clears all the atoms and bonds in the molecule (by calling equivalent underlying native
        /// function). All associated properties and data are removed as well.
        /// </summary>
        public override void ClearMolecule()
        {
            PPMolecule_clearMolecule(m_handle);
        }

        /// <summary>
        /// Adds another molecule's atoms, bonds and extra information to this molecule by calling
        /// equivalent underlying native function. Copies everything including extra information, 
        /// like R-group, R-site, radical and charge information. Only the properties are not copied. 
        /// Use AddMolecule if you want to copy the properties too.
        /// </summary>
        /// <param name="addMol">The molecule that is to be added to this instance.</param>
        public override void Add(Molecule addMol)
        {
            // The cast throws InvalidCastException when the argument is a Molecule that is not a
            // PPMolecule. Only molecules from this wrapper have a native handle to pass.
            PPMolecule ppaddMol = (PPMolecule)addMol;
            PPMolecule_add(m_handle, ppaddMol.m_handle);
        }

        /// <summary>
        /// Adds another molecule to this molecule by calling equivalent underlying native function.
        /// </summary>
        /// <param name="addMol">Molecule whose atoms, bonds and properties are to be added to this molecule.</param>
        public override void AddMolecule(Molecule addMol)
        {
            // The same cast rule applies as in Add. A null argument throws NullReferenceException
            // when m_handle is read.
            PPMolecule ppaddMol = (PPMolecule)addMol;
            PPMolecule_addMolecule(m_handle, ppaddMol.m_handle);
        }

        #endregion

        #region Molecular Attributes

        /// <summary>
        /// Gets value of the coordinate dimension by calling equivalent underlying native function.
        /// Determines how the molecule will be rendered. The default value is 2, which means it will
        /// render molecule in 2D. A value of 3 will render the molecule in 3D.
        /// </summary>
        /// <returns></returns>
        public override int GetCoordDimension()
        {
            return PPMolecule_getCoordDimension(m_handle);
        }

        /// <summary>
        /// Determines whether the molecule contains chiral atoms and/or double-bonds or not
        /// by calling equivalent underlying native function. The flag needs to have been set previously
        /// when using SetIsChiral.
        /// </summary>
        /// <returns>True if the molecule is chiral, false otherwise.</returns>
        public override bool IsChiral()
        {
            // A native nonzero value counts as true. The flag reflects whatever SetIsChiral last
            // stored, not a fresh analysis of the structure.
            return (PPMolecule_isChiral(m_handle) != 0) ? true : false;
        }

        /// <summary>
        /// Sets the value of the coordinate dimension by calling equivalent underlying native function.
        /// Determines how the molecule will be rendered. The default value is 2, which means it will
        /// render molecule in 2D. A value of 3 will render the molecule in 3D.
        /// </summary>
        /// <param name="dim">The coordinate dimension. Can be 2 (for 2D) or 3 (for 3D).</param>
        public override void SetCoordDimension(int dim)
        {
            PPMolecule_setCoordDimension(m_handle, dim);
        }

        /// <summary>
        /// Sets a flag to say whether the molecule contains chiral atoms and/or double-bonds,
        /// by calling equivalent underlying native function. Chiral atoms and double-bonds are dependent
        /// on the presence of wedge/hashed bonds. This method needs to be called whenever such bonds are
        /// created or removed from a molecule.
        /// </summary>
        /// <param name="isChiral">True if molecule contains chiral atoms and/or double-bonds, false otherwise.</param>
        public override void SetIsChiral(bool isChiral)
        {
            // The flag is not recomputed from wedge or hash bonds, so it must be set again
            // whenever such bonds change.
            PPMolecule_setIsChiral(m_handle, isChiral);
        }

        /// <summary>
        /// Determines whether the molecule contains enhanced stereo centres and enhanced
        /// stereo-bonds or not by calling equivalent underlying native function.
        /// </summary>
        /// <returns>True if the molecule contains enhanced stereo, false otherwise.</returns>
        public override bool HasEnhancedStereo()
        {
            return (PPMolecule_hasEnhancedStereo(m_handle) != 0) ? true : false;
        }

        /// <summary>
        /// Fills out the hydrogen atoms up to their valences, that are currently empty, by
        /// calling equivalent underlying native function.
        /// </summary>
        /// <param name="fillType">The type of fill to be performed - none, negative, neutral, or positive.</param>
        public override void SetHydrogenFill(Molecule.HydrogenFillType fillType)
        {
            // The fill type is passed by its enum integer value, so the native side must use the
            // same numbering as HydrogenFillType.
            PPMolecule_setHydrogenFill(m_handle, (int)fillType);
        }

        #endregion

        #region Manipulating Atoms

        /// <summary>
        /// Gets the number of atoms in the molecule by calling equivalent underlying native function.
        /// Hydrogen atoms are included in this count if explicitly specified.
        /// </summary>
        /// <returns></returns>
        public override int GetNumAtoms()
        {
            return PPMolecule_getNumAtoms(m_handle);
        }

        /// <summary>
        /// Gets a particular atom (through an Atom object) in this molecule, based on the atom's index, 
        /// by calling equivalent underlying native function.
        /// </summary>
        /// <param name="atomIndex">The atom index. 0-based, and must lie between 0 and GetNumAtoms() - 1, inclusive.</param>
        /// <returns>Atom object.</returns>
        public override Atom GetAtom(int atomIndex)
        {
            // The atom wrapper is created with this molecule as its owner before the native call
            // fills it in. It holds a view of the atom at this index, not a copy.
            PPAtom atom = new PPAtom(this);
            // atomIndex is not checked here. Valid values run from 0 to GetNumAtoms() - 1, and
            // anything else is left to the native side.
            PPMolecule_getAtom(m_handle, atomIndex, atom.GetHandle());
            return atom;
        }

        /// <summary>
        /// Makes a new atom by calling equivalent underlying native function.
        /// </summary>
        /// <param name="atomType">The type of atom to make, as specified by Atom.AtomType enumeration.</param>
        /// <returns>Index of the newly created atom.</returns>
        public override int MakeAtom(Atom.AtomType atomType)
        {
            // The returned value is the index of the new atom, which MakeBond and DeleteAtom can
            // use directly.
            return PPMolecule_makeAtom(m_handle, (int)atomType);
        }

        /// <summary>
        /// Deletes an atom from the molecule by calling equivalent underlying native function.
        /// </summary>
        /// <param name="atomIndex">The index of the atom to be deleted.</param>
        public override void DeleteAtom(int atomIndex)
        {
            // Deleting an atom can shift the indices of later atoms, so indices held from before
            // the call should not be reused.
            PPMolecule_deleteAtom(m_handle, atomIndex);
        }

        /// <summary>
        /// Deletes multiple atoms from the molecule at once by calling equivalent underlying native
        /// function.
        /// </summary>
        /// <param name="atomIndices">The list of atom indices to delete (or keep).</param>
        /// <param name="keepTheseAtoms">True if atomIndices represent atoms to be kept instead of atoms to be deleted.</param>
        public override void DeleteAtoms(int[] atomIndices, bool keepTheseAtoms)
        {
            // The index array is pinned so the garbage collector cannot move it while native code
            // reads it through the raw pointer. A null array makes GCHandle.Alloc pin nothing, and
            // atomIndices.Length then throws before any native call.
            GCHandle pinnedArray = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();
            try
            {
                // The native side receives the count separately, because a raw pointer carries no
                // length. An empty array passes a count of 0.
                PPMolecule_deleteAtoms(m_handle, indices, atomIndices.Length, keepTheseAtoms);
            }
            catch (Exception e)
            {
                // Any managed exception raised during the call is rewrapped as SEHException. The
                // original exception type and stack trace are lost, and only its message text is
                // kept.
                throw new SEHException("Failed to delete atoms: " + e.Message);
            }
            finally
            {
                // Freeing in finally releases the pin even when the call throws. A pin left in
                // place would keep the array fixed in the heap for the rest of the process.
                pinnedArray.Free();
            }
        }

        #endregion

        #region Manipulating Bonds

        /// <summary>
        /// Gets the number of bonds in the molecule by calling equivalent underlying native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumBonds()
        {
            return PPMolecule_getNumBonds(m_handle);
        }

        /// <summary>
        /// Gets a particular bond (through a Bond object) in this molecule, based on the bond's index, 
        /// by calling equivalent underlying native function.
        /// </summary>
        /// <param name="index">The bond index. 0-based, and must lie between 0 and GetNumBonds() - 1, inclusive.</param>
        /// <returns>Bond object.</returns>
        public override Bond GetBond(int index)
        {
            // The bond wrapper is created with this molecule as owner and then filled by the
            // native call for the given index.
            PPBond bond = new PPBond(this);
            PPMolecule_getBond(m_handle, index, bond.GetHandle());
            return bond;
        }

        /// <summary>
        /// Makes a new bond by calling equivalent underlying native function.
        /// </summary>
        /// <param name="atomIndex1">Index of the first atom of the bond.</param>
        /// <param name="atomIndex2">Index of the second atom of the bond.</param>
        /// <param name="bondType">The type of bond to make, as specified by the Bond.BondType enumeration.</param>
        /// <returns>Index of the newly created bond.</returns>
        public override int MakeBond(int atomIndex1, int atomIndex2, Bond.BondType bondType)
        {
            // Both atom indices must already exist. The returned value is the new bond index.
            return PPMolecule_makeBond(m_handle, atomIndex1, atomIndex2, (int)bondType);
        }

        /// <summary>
        /// Deletes a bond from the molecule by calling equivalent underlying native function.
        /// </summary>
        /// <param name="bondIndex">The index of the bond to be deleted.</param>
        public override void DeleteBond(int bondIndex)
        {
            PPMolecule_deleteBond(m_handle, bondIndex);
        }

        /// <summary>
        /// Deletes multiple bonds from the molecule at once by calling equivalent underlying native
        /// function.
        /// </summary>
        /// <param name="bondIndices">The list of bond indices to delete (or keep).</param>
        /// <param name="keepTheseBonds">True if bondIndices represent bonds to be kept instead of bonds to be deleted.</param>
        public override void DeleteBonds(int[] bondIndices, bool keepTheseBonds)
        {
            // The bond index array is pinned for the length of the native call, in the same way as
            // in DeleteAtoms.
            GCHandle pinnedArray = GCHandle.Alloc(bondIndices, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();
            try
            {
                PPMolecule_deleteBonds(m_handle, indices, bondIndices.Length, keepTheseBonds);
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to delete atoms: " + e.Message);
            }
            finally
            {
                // The pin is released on every path, including the rethrow above.
                pinnedArray.Free();
            }
        }

        /// <summary>
        /// Returns true if there is a bond between the two atoms (by calling equivalent underlying native function) 
        /// indicated by atom indices supplied. Otherwise returns false.
        /// </summary>
        /// <param name="atomIndex1">An atom index.</param>
        /// <param name="atomIndex2">Another atom index.</param>
        /// <returns> True if they are part of a bond. False otherwise.</returns>
        public override bool FindBondForAtoms(int atomIndex1, int atomIndex2)
        {
            // Any nonzero native value means a bond connects the two atoms.
            return ((PPMolecule_findBondForAtoms(m_handle, atomIndex1, atomIndex2) != 0) ? true : false);
        }

        /// <summary>
        /// Gets a bond (through a Bond object) that connects the two atoms passed into it by calling
        /// equivalent underlying native function.
        /// </summary>
        /// <param name="atomIndex1">An atom index.</param>
        /// <param name="atomIndex2">Another atom index.</param>
        /// <returns></returns>
        public override Bond GetBondForAtoms(int atomIndex1, int atomIndex2)
        {
            // The existence check runs first, so a missing bond raises a managed Exception instead
            // of handing an unfilled PPBond back to the caller.
            if (!FindBondForAtoms(atomIndex1, atomIndex2))
                throw new Exception("No bond exists between atoms " + atomIndex1 + " and " + atomIndex2);

            PPBond bond = new PPBond(this);
            // The native function's return value is ignored, so once the check above passes the
            // bond wrapper is always returned.
            PPMolecule_getBondForAtoms(m_handle, atomIndex1, atomIndex2, bond.GetHandle());            
            return bond;
        }

        #endregion

        #region Structural Information

        /// <summary>
        /// Gets the number of fragments in the molecule by calling equivalent underlying native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumFragments()
        {
            return PPMolecule_getNumFragments(m_handle);
        }

        /// <summary>
        /// Gets the number of complexed fragments in the molecule by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumComplexedFragments()
        {
            return PPMolecule_getNumComplexedFragments(m_handle);
        }

        /// <summary>
        /// Gets the number of rings in the molecule by calling equivalent underlying native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumRings()
        {
            return PPMolecule_getNumRings(m_handle);
        }

        /// <summary>
        /// Gets the number of chains in the molecule by calling equivalent underlying native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumChains()
        {
            return PPMolecule_getNumChains(m_handle);
        }

        /// <summary>
        /// Gets the number of bridges in the molecule by calling equivalent underlying native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumBridges()
        {
            return PPMolecule_getNumBridges(m_handle);
        }

        /// <summary>
        /// Gets the size of a particular ring in the molecule (number of atoms in the ring) by calling
        /// equivalent underlying native function.
        /// </summary>
        /// <param name="ringIndex">The ring index.</param>
        /// <returns>Size of the ring (number of atoms).</returns>
        public override int GetRingSize(int ringIndex)
        {
            return PPMolecule_getRingSize(m_handle, ringIndex);
        }

        /// <summary>
        /// Gets the index of the smallest ring on an atom (by calling equivalent underlying native function)
        /// only if the atom passed in is contained within this ring. Returns -1 if such a ring does not exist.
        /// </summary>
        /// <param name="atomIndex">The atom index.</param>
        /// <returns>The index of the smallest ring containing the atom or -1 if not available.</returns>
        public override int GetSmallestRingOnAtom(int atomIndex)
        {
            // Returns -1 when the atom lies on no ring.
            return PPMolecule_getSmallestRingOnAtom(m_handle, atomIndex);
        }

        /// <summary>
        /// Gets the index of the smallest ring on a bond (by calling equivalent underlying native function)
        /// only if the bond passed in is contained within this ring. Returns -1 if such a ring does not exist. 
        /// </summary>
        /// <param name="bondIndex">The bond index.</param>
        /// <returns>The index of the smallest ring containing the bond or -1 if not available.</returns>
        public override int GetSmallestRingOnBond(int bondIndex)
        {
            // Returns -1 when the bond lies on no ring.
            return PPMolecule_getSmallestRingOnBond(m_handle, bondIndex);
        }

        /// <summary>
        /// Checks whether a particular ring is a bridge ring or not (by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <param name="ringIndex">The ring index.</param>
        /// <returns>True if the ring is a bridge ring, and false otherwise.</returns>
        public override bool IsBridgeRing(int ringIndex)
        {
            return ((PPMolecule_isBridgeRing(m_handle, ringIndex) != 0) ? true : false);
        }

        /// <summary>
        /// Checks whether a particular ring is an aromatic ring or not (by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <param name="ringIndex">The ring index.</param>
        /// <returns>True if the ring is an aromatic ring, and false otherwise.</returns>
        public override bool IsAromaticRing( int ringIndex)
        {
            return ((PPMolecule_isAromaticRing(m_handle, ringIndex) != 0) ? true : false);
        }

        // Rings begin

        /// <summary>
        /// Gets the set of ring bonds (by calling equivalent underlying native function) 
        /// from this molecule. Ring bonds are bonds that reside on rings in the molecule.
        /// </summary>
        /// <returns>Set of ring bonds as an array of bond indices.</returns>
        public override int[] GetRingBonds()
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getRingBonds_JNA to process the input molecule and
            // returns bond indices representing the ring bonds. The returned data should
            // be cast to an int array before returning
            PPMolecule_getRingBonds_JNA(m_handle, out outputData, out outputDataSize);
                        
            // The native side allocates the result and reports its length. NativeUtils copies that
            // many ints into a managed array, so an empty result gives a zero-length array.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of ring atoms (by calling equivalent underlying native function) 
        /// from this molecule. Ring atoms are atoms that reside on rings in the molecule.
        /// </summary>
        /// <returns>Set of ring atoms as an array of atom indices.</returns>
        public override int[] GetRingAtoms()
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getRingAtoms_JNA to process the input molecule and
            // returns atom indices representing the ring atoms. The returned data should
            // be cast to an int array before returning
            PPMolecule_getRingAtoms_JNA(m_handle, out outputData, out outputDataSize);

            // The result is converted the same way as for ring bonds.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of chain bonds (by calling equivalent underlying native function) 
        /// from this molecule. Chain bonds are bonds that reside in chains and don't reside
        /// on rings in the molecule.
        /// </summary>
        /// <returns>Set of chain bonds as an array of bond indices.</returns>
        public override int[] GetChainBonds()
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getChainBonds_JNA to process the input molecule and
            // returns bond indices representing the chain bonds. The returned data should
            // be cast to an int array before returning
            PPMolecule_getChainBonds_JNA(m_handle, out outputData, out outputDataSize);

            // The chain bond list is copied into a managed array of the reported size.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of chain atoms (by calling equivalent underlying native function) 
        /// from this molecule. Chain atoms are atoms that reside in chains and don't reside
        /// on rings in the molecule.
        /// </summary>
        /// <returns>Set of chain atoms as an array of atom indices.</returns>
        public override int[] GetChainAtoms()
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getChainAtoms_JNA to process the input molecule and
            // returns atom indices representing the chain atoms. The returned data should
            // be cast to an int array before returning
            PPMolecule_getChainAtoms_JNA(m_handle, out outputData, out outputDataSize);

            // The chain atom list is copied into a managed array.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of bridge bonds (by calling equivalent underlying native function) 
        /// from this molecule.
        /// </summary>
        /// <returns>Set of bridge bonds as an array of bond indices.</returns>
        public override int[] GetBridgeBonds()
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getBridgeBonds_JNA to process the input molecule and
            // returns bond indices representing the bridge bonds. The returned data should
            // be cast to an int array before returning
            PPMolecule_getBridgeBonds_JNA(m_handle, out outputData, out outputDataSize);

            // Bridge bond indices are copied from the native buffer.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of bridge atoms (by calling equivalent underlying native function) 
        /// from this molecule.
        /// </summary>
        /// <returns>Set of bridge atoms as an array of atom indices.</returns>
        public override int[] GetBridgeAtoms()
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getBridgeAtoms_JNA to process the input molecule and
            // returns atom indices representing the bridge atoms. The returned data should
            // be cast to an int array before returning
            PPMolecule_getBridgeAtoms_JNA(m_handle, out outputData, out outputDataSize);

            // Bridge atom indices are copied from the native buffer.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of ring bonds (by calling equivalent underlying native function) 
        /// from a specific ring inside this molecule. Ring bonds are bonds that reside on the same ring.
        /// </summary>
        /// <param name="ringIndex">The index of the ring.</param>
        /// <returns>Set of ring bonds as an array of bond indices.</returns>
        public override int[] GetRingBonds(int ringIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getRingBondsForRing_JNA to process the input molecule and
            // returns bond indices representing the ring bonds for that ring. The returned data should
            // be cast to an int array before returning
            PPMolecule_getRingBondsForRing_JNA(m_handle, ringIndex, out outputData, out outputDataSize);

            // These are the bonds of the given ring only. ringIndex should lie between 0 and
            // GetNumRings() - 1.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of ring atoms (by calling equivalent underlying native function) 
        /// from a specific ring inside this molecule. Ring atoms are atoms that reside on the same ring.
        /// </summary>
        /// <param name="ringIndex">The index of the ring.</param>
        /// <returns>Set of ring atoms as an array of atom indices.</returns>
        public override int[] GetRingAtoms(int ringIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getRingAtomsForRing_JNA to process the input molecule and
            // returns atom indices representing the ring atoms for that ring. The returned data should
            // be cast to an int array before returning
            PPMolecule_getRingAtomsForRing_JNA(m_handle, ringIndex, out outputData, out outputDataSize);

            // These are the atoms of the given ring only, and the same ring index range applies.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of chain bonds (by calling equivalent underlying native function) 
        /// from a specific chain inside this molecule. Chain bonds are bonds that reside on the same chain.
        /// </summary>
        /// <param name="chainIndex">The index of the chain.</param>
        /// <returns>Set of chain bonds as an array of bond indices.</returns>
        public override int[] GetChainBonds(int chainIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getChainBondsForChain_JNA to process the input molecule and
            // returns bond indices representing the chain bonds for that chain. The returned data should
            // be cast to an int array before returning
            PPMolecule_getChainBondsForChain_JNA(m_handle, chainIndex, out outputData, out outputDataSize);

            // These are the bonds of one chain. chainIndex should lie between 0 and GetNumChains()
            // - 1.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of chain atoms (by calling equivalent underlying native function) 
        /// from a specific chain inside this molecule. Chain atoms are atoms that reside on the same chain.
        /// </summary>
        /// <param name="chainIndex">The index of the chain.</param>
        /// <returns>Set of chain atoms as an array of atom indices.</returns>
        public override int[] GetChainAtoms(int chainIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getChainAtomsForChain_JNA to process the input molecule and
            // returns atom indices representing the chain atoms for that chain. The returned data should
            // be cast to an int array before returning
            PPMolecule_getChainAtomsForChain_JNA(m_handle, chainIndex, out outputData, out outputDataSize);

            // These are the atoms of one chain, with the same chain index range.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of bonds (by calling equivalent underlying native function) 
        /// from a specific complexed fragment inside this molecule. It returns all the bonds that
        /// make up the fragment, whether they are intramolecular or intermolecular.
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment.</param>
        /// <returns>Set of fragment bonds as an array of bond indices.</returns>
        public override int[] GetComplexedFragmentBonds(int fragmentIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getComplexedFragmentBonds_JNA to process the input molecule and
            // returns bond indices representing the fragment bonds. The returned data should
            // be cast to an int array before returning
            PPMolecule_getComplexedFragmentBonds_JNA(m_handle, fragmentIndex, out outputData,
                                                                   out outputDataSize);

            // Complexed fragment bonds include both intermolecular and intramolecular bonds.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);            
        }

        /// <summary>
        /// Gets the set of atoms (by calling equivalent underlying native function) 
        /// from a specific complexed fragment inside this molecule. It returns all the atoms that
        /// make up the fragment, whether they are intramolecular or intermolecular.
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment.</param>
        /// <returns>Set of fragment atoms as an array of atom indices.</returns>
        public override int[] GetComplexedFragmentAtoms(int fragmentIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getComplexedFragmentAtoms_JNA to process the input molecule and
            // returns atom indices representing the fragment atoms. The returned data should
            // be cast to an int array before returning
            PPMolecule_getComplexedFragmentAtoms_JNA(m_handle, fragmentIndex, out outputData,
                                                                    out outputDataSize);
            
            // Complexed fragment atoms are copied into a managed array.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of bonds (by calling equivalent underlying native function) 
        /// from a specific intramolecular fragment inside this molecule.
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment.</param>
        /// <returns>Set of fragment bonds as an array of bond indices.</returns>
        public override int[] GetFragmentBonds(int fragmentIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getFragmentBonds_JNA to process the input molecule and
            // returns bond indices representing the fragment bonds. The returned data should
            // be cast to an int array before returning
            PPMolecule_getFragmentBonds_JNA(m_handle, fragmentIndex, out outputData,
                                                               out outputDataSize);

            // Only the bonds of the intramolecular fragment are returned.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of atoms (by calling equivalent underlying native function) 
        /// from a specific intramolecular fragment inside this molecule.
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment.</param>
        /// <returns>Set of fragment atoms as an array of atom indices.</returns>
        public override int[] GetFragmentAtoms(int fragmentIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getFragmentAtoms_JNA to process the input molecule and
            // returns atom indices representing the fragment atoms. The returned data should
            // be cast to an int array before returning
            PPMolecule_getFragmentAtoms_JNA(m_handle, fragmentIndex, out outputData, out outputDataSize);
            // The fragment's atom indices are copied into a managed array.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of ring indices (by calling equivalent underlying native function) 
        /// from a specific fragment inside this molecule.
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment.</param>
        /// <returns>Set of ring indices.</returns>
        public override int[] GetFragmentRings(int fragmentIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getFragmentRings_JNA to process the input molecule and
            // returns ring atom indices representing the ring indices. The returned data should
            // be cast to an int array before returning
            PPMolecule_getFragmentRings_JNA(m_handle, fragmentIndex, out outputData, out outputDataSize);
                        
            // These are ring indices, not atom indices, so they can be passed to
            // GetRingAtoms(int).
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of chains (by calling equivalent underlying native function) 
        /// contained within a specific fragment inside this molecule. 
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment.</param>
        /// <returns>Set of chain indices.</returns>
        public override int[] GetFragmentChains(int fragmentIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getFragmentChains_JNA to process the input molecule and
            // returns chain atom indices representing the chain indices. The returned data should
            // be cast to an int array before returning
            PPMolecule_getFragmentChains_JNA(m_handle, fragmentIndex, out outputData, out outputDataSize);

            // These are chain indices, usable with GetChainAtoms(int).
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of bridges (by calling equivalent underlying native function) 
        /// contained within a specific fragment inside this molecule. 
        /// </summary>
        /// <param name="fragmentIndex">The index of the fragment.</param>
        /// <returns>Set of bridge indices.</returns>
        public override int[] GetFragmentBridges(int fragmentIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getFragmentBridges_JNA to process the input molecule and
            // returns bridge atom indices representing the bridge indices. The returned data should
            // be cast to an int array before returning
            PPMolecule_getFragmentBridges_JNA(m_handle, fragmentIndex, out outputData, out outputDataSize);

            // These are bridge indices for the fragment.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of ring indices (by calling equivalent underlying native function) which contain 
        /// a specific atom. Many rings may be associated to an atom.
        /// </summary>
        /// <param name="atomIndex">The index of the atom.</param>
        /// <returns>Set of ring indices as an array of ring indices .</returns>
        public override int[] GetRingsOnAtom(int atomIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getRingsOnAtom_JNA to process the input molecule and
            // returns ring indices representing the rings on that atom. The returned data should
            // be cast to an int array before returning
            PPMolecule_getRingsOnAtom_JNA(m_handle, atomIndex, out outputData, out outputDataSize);

            // An atom can sit on several rings, so the array can hold more than one index. For a
            // chain atom it may be empty.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of ring indices (by calling equivalent underlying native function) which contain 
        /// a specific bond. Many rings may be associated to a bond.
        /// </summary>
        /// <param name="bondIndex">The index of the bond.</param>
        /// <returns>Set of ring indices.</returns>
        public override int[] GetRingsOnBond(int bondIndex)
        {
            IntPtr outputData;
            int outputDataSize;

            // Call the PPMolecule_getRingsOnBond_JNA to process the input molecule and
            // returns ring indices representing the rings on that bond. The returned data should
            // be cast to an int array before returning
            PPMolecule_getRingsOnBond_JNA(m_handle, bondIndex, out outputData, out outputDataSize);

            // A fused bond can belong to two or more rings, so more than one index can come back.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        // Rings end

        #endregion

        #region Ring Assemblies

        /// <summary>
        /// Gets the total number of ring assemblies in the molecule by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumRingAssemblies()
        {
            return PPMolecule_getNumRingAssemblies(m_handle);
        }

        /// <summary>
        /// Gets the bond indices of all bonds that make up a particular ring assembly by calling
        /// equivalent underlying native function. The assembly indices are 0-based and range from 0 
        /// to GetNumRingAssemblies() - 1.
        /// </summary>
        /// <param name="assemblyIndex">The index of the ring assembly within this molecule.</param>
        /// <returns>Array of bond indices.</returns>
        public override int[] GetRingAssemblyBonds(int assemblyIndex)
        {
            // Call the PPMolecule_getRingAssemblyBonds_JNA to get the bond indices of the
            // ring assembly. The returned data should be cast to an int array before
            // returning.
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getRingAssemblyBonds_JNA(m_handle, assemblyIndex, out outputData, out outputDataSize);

            // The assembly index should lie between 0 and GetNumRingAssemblies() - 1.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the atom indices of all atoms that make up a particular ring assembly by calling
        /// equivalent underlying native function. The assembly indices are 0-based and range from 0 
        /// to GetNumRingAssemblies() - 1.
        /// </summary>
        /// <param name="assemblyIndex">The index of the ring assembly within this molecule.</param>
        /// <returns>Array of atom indices.</returns>
        public override int[] GetRingAssemblyAtoms(int assemblyIndex)
        {
            // Call the PPMolecule_getRingAssemblyAtoms_JNA to get the atom indices of the
            // ring assembly. The returned data should be cast to an int array before
            // returning.
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getRingAssemblyAtoms_JNA(m_handle, assemblyIndex, out outputData, out outputDataSize);

            // The assembly's atom indices are copied into a managed array.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the ring indices of all rings that make up a particular ring assembly by calling
        /// equivalent underlying native function. The assembly indices are 0-based and range from 0 
        /// to GetNumRingAssemblies() - 1.
        /// </summary>
        /// <param name="assemblyIndex">The index of the ring assembly within this molecule.</param>
        /// <returns>Array of ring indices.</returns>
        public override int[] GetRingAssemblyRings(int assemblyIndex)
        {
            // Call the PPMolecule_getRingAssemblyRings_JNA to get the ring indices of the
            // ring assembly. The returned data should be cast to an int array before
            // returning.
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getRingAssemblyRings_JNA(m_handle, assemblyIndex, out outputData, out outputDataSize);

            // These are ring indices, usable with the per-ring methods above.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the ring assembly indices of a particular fragment inside this
        /// molecule by calling equivalent underlying native function.
        /// </summary>
        /// <param name="fragmentIndex">The fragment index.</param>
        /// <returns>Array of ring assembly indices.</returns>
        public override int[] GetFragmentRingAssemblies(int fragmentIndex)
        {
            // Call the PPMolecule_getFragmentRingAssemblies_JNA to process the input molecule and
            // returns array of ring assembly indices. The returned data should be cast to an 
            // int array before returning.
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getFragmentRingAssemblies_JNA(m_handle, fragmentIndex,  out outputData, 
                                                                    out outputDataSize);

            // These are ring assembly indices for the fragment, usable with the assembly methods.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        #endregion

        #region Paths

        /// <summary>
        /// Gets the set of bonds (by calling equivalent underlying native function)
        /// from a linear path between two given atoms.
        /// </summary>
        /// <param name="atom1"> An atom.</param>
        /// <param name="atom2"> Another atom.</param>
        /// <returns>Array of bond indices.</returns>
        public override int[] GetPathBonds(Atom atom1, Atom atom2)
        {
            // Call the PPMolecule_getPathBonds_JNA to process the input molecule and
            // returns an array of bond indices in a linear path between the two provided atoms.
            // The returned data should be cast to an int array before returning.
            IntPtr outputData;
            int outputDataSize;
            // The path calls work with atom indices taken from the Atom objects, so any Atom
            // implementation that provides GetIndexInMolecule can be used.
            PPMolecule_getPathBonds_JNA(m_handle, atom1.GetIndexInMolecule(),
                atom2.GetIndexInMolecule(), out outputData, out outputDataSize);
            // The bonds lie along the path between the two atoms.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of atoms (by calling equivalent underlying native function)
        /// on the path between two given atoms.
        /// </summary>
        /// <param name="atom1">An atom.</param>
        /// <param name="atom2">Another atom.</param>
        /// <returns>Array of atom indices.</returns>
        public override int[] GetPathAtoms(Atom atom1, Atom atom2)
        {
            // Call the PPMolecule_getPathAtoms_JNA to process the input molecule and
            // returns an array of atom indices on the path between the two provided atoms.
            // The returned data should be cast to an int array before returning.
            IntPtr outputData;
            int outputDataSize;
            // The same index-based rule applies here as for GetPathBonds.
            PPMolecule_getPathAtoms_JNA(m_handle, atom1.GetIndexInMolecule(),
                atom2.GetIndexInMolecule(), out outputData, out outputDataSize);
            // The atoms lie on the path between the two atoms.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        #endregion

        #region Symmetry Analysis

        /// <summary>
        /// Gets the total number of symmetry classes in this molecule by calling equivalent
        /// underlying native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumAtomSymmetryClasses()
        {
            return PPMolecule_getNumAtomSymmetryClasses(m_handle);
        }

        #endregion

        #region Stereochemical Information
        // Allene methods

        /// <summary>
        /// Gets the number of allene centres in this molecule by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumAlleneCenters()
        {
            return PPMolecule_getNumAlleneCenters(m_handle);
        }

        /// <summary>
        /// Gets the index of the first endpoint atom of an allene centre (calling equivalent
        /// underlying native function). The range of 'index' is 
        /// from 0 to GetNumAlleneCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the allene centre.</param>
        /// <returns>The endpoint atom index or -1 if not available.</returns>
        public override int GetAlleneEndpoint1(int index)
        {
            return PPMolecule_getAlleneEndpoint1(m_handle, index);
        }

        /// <summary>
        /// Gets the index of the second endpoint atom of an allene centre (calling equivalent
        /// underlying native function). The range of 'index' is 
        /// from 0 to GetNumAlleneCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the allene centre.</param>
        /// <returns>The endpoint atom index or -1 if not available.</returns>
        public override int GetAlleneEndpoint2(int index)
        {
            return PPMolecule_getAlleneEndpoint2(m_handle, index);
        }

        /// <summary>
        /// Gets the distance of an allene centre (by calling equivalent underlying
        /// native function). The allene distance is the number of bonds between the two
        /// terminal atoms forming the allene. The range of 'index' is 
        /// from 0 to GetNumAlleneCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the allene centre.</param>
        /// <returns>The distance value or -1 if not available.</returns>
        public override int GetAlleneDistance(int index)
        {
            return PPMolecule_getAlleneDistance(m_handle, index);
        }

        /// <summary>
        /// Gets the set of atoms (by calling equivalent underlying
        /// native function) that form an allene centre. The range of 'index' is 
        /// from 0 to GetNumAlleneCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the allene centre.</param>
        /// <returns>Set of atom indices.</returns>
        public override int[] GetAlleneAtoms(int index)
        {
            // Call the PPMolecule_getAlleneAtoms_JNA to process the input molecule and
            // returns atom indices representing the atoms forming an allene. The returned
            // data should be cast to an int array before returning.
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getAlleneAtoms_JNA(m_handle, index, out outputData, out outputDataSize);
            // The allene's atom indices are copied from the native buffer.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the set of bonds (by calling equivalent underlying native function) that
        /// form an allene centre. The range of 'index' is 
        /// from 0 to GetNumAlleneCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the allene centre.</param>
        /// <returns>Set of bond indices.</returns>
        public override int[] GetAlleneBonds(int index)
        {
            // Call the PPMolecule_getAlleneBonds_JNA to process the input molecule and
            // returns bond indices representing the bonds forming an allene. The returned
            // data should be cast to an int array before returning.
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getAlleneBonds_JNA(m_handle, index, out outputData, out outputDataSize);
            // The allene's bond indices are copied from the native buffer.
            return NativeUtils.GetIntArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the allene stereo parity of an allene centre (by calling equivalent underlying
        /// native function). The range of 'index' is from 0 to GetNumAlleneCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the allene centre.</param>
        /// <returns>Stereo parity.</returns>
        public override int GetAlleneStereoParity(int index)
        {
            return PPMolecule_getAlleneStereoParity(m_handle, index);
        }

        /// <summary>
        /// Sets the allene stereo parity of an allene centre (by calling equivalent underlying
        /// native function). The range of 'index' is from 0 to GetNumAlleneCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the allene centre.</param>
        /// <param name="parity">The stereo parity class.</param>
        public override void SetAlleneStereoParity(int index, int parity)
        {
            PPMolecule_setAlleneStereoParity(m_handle, index, parity);
        }

        // Atropisomer methods

        /// <summary>
        /// Gets the number of atropisomer centres in this molecule by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumAtropisomerCenters()
        {
            return PPMolecule_getNumAtropisomerCenters(m_handle);
        }

        /// <summary>
        /// Gets the bond index of an atropisomer centre (by calling equivalent underlying
        /// native function). The range of 'index' is from 0 to GetNumAtropisomerCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the atropisomer centre.</param>
        /// <returns>The atropisomer bond index or -1 if not available.</returns>
        public override int GetAtropisomerBond(int index)
        {
            return PPMolecule_getAtropisomerBond(m_handle, index);
        }

        /// <summary>
        /// Gets the stereo parity of an atropisomer centre (by calling equivalent underlying
        /// native function). The range of 'index' is from 0 to GetNumAtropisomerCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the atropisomer centre.</param>
        /// <returns>Stereo parity.</returns>
        public override int GetAtropisomerStereoParity(int index)
        {
            return PPMolecule_getAtropisomerStereoParity(m_handle, index);
        }

        /// <summary>
        /// Sets the stereo parity of an atropisomer centre (by calling equivalent underlying
        /// native function). The range of 'index' is 
        /// from 0 to GetNumAtropisomerCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the atropisomer centre.</param>
        /// <param name="parity">Stereo parity to set.</param>
        public override void SetAtropisomerStereoParity(int index, int parity)
        {
            PPMolecule_setAtropisomerStereoParity(m_handle, index, parity);
        }

        // Square Planar Methods

        /// <summary>
        /// Gets the number of square planar centres in this molecule by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumSquarePlanarCenters()
        {
            return PPMolecule_getNumSquarePlanarCenters(m_handle);
        }

        /// <summary>
        /// Gets the atom index of an square planar centre (by calling equivalent underlying
        /// native function). The range of 'index' is from 0 to GetNumSquarePlanarCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the square planar centre.</param>
        /// <returns>The central atom index or -1 if not available.</returns>
        public override int GetSquarePlanarCenterAtom(int index)
        {
            return PPMolecule_getSquarePlanarCenterAtom(m_handle, index);
        }

        // Trigonal Bipyramidal Methods

        /// <summary>
        /// Gets the number of trigonal bipyramidal centres in this molecule by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumTrigonalBipyramidalCenters()
        {
            return PPMolecule_getNumTrigonalBipyramidalCenters(m_handle);
        }

        /// <summary>
        /// Gets the atom index of an trigonal bipyramidal centre (by calling equivalent underlying
        /// native function). The range of 'index' is from 0 to GetNumTrigonalBipyramidalCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the tbp centre.</param>
        /// <returns>The central atom index or -1 if not available.</returns>
        public override int GetTrigonalBipyramidalCenterAtom(int index)
        {
            return PPMolecule_getTrigonalBipyramidalCenterAtom(m_handle, index);
        }
        // Octahedral Present Methods

        /// <summary>
        /// Gets the number of octahedral centres in this molecule by calling equivalent underlying
        /// native function.
        /// </summary>
        /// <returns></returns>
        public override int GetNumOctahedralCenters()
        {
            return PPMolecule_getNumOctahedralCenters(m_handle);
        }

        /// <summary>
        /// Gets the atom index of an octahedral centre (by calling equivalent underlying
        /// native function). The range of 'index' is from 0 to GetNumOctahedralCenters() - 1.
        /// </summary>
        /// <param name="index">The index of the octahedral centre.</param>
        /// <returns>The central atom index or -1 if not available.</returns>
        public override int GetOctahedralCenterAtom(int index)
        {
            return PPMolecule_getOctahedralCenterAtom(m_handle, index);
        }

        #endregion

        #region Geometric Information

        /// <summary>
        /// Gets the euclidean distance (by calling equivalent underlying native function)
        /// between the two atoms provided.
        /// </summary>
        /// <param name="atom1">Atom 1.</param>
        /// <param name="atom2">Atom 2.</param>
        /// <returns>The euclidean distance between two atoms in the molecule.</returns>
        public override double Distance(Atom atom1, Atom atom2)
        {
            // The geometry calls pass atom wrapper handles, not atom indices as the path calls do.
            // The atoms must therefore be PPAtom instances, or the cast throws.
            PPAtom ppatom1 = (PPAtom)atom1;
            PPAtom ppatom2 = (PPAtom)atom2;
            // Both atom handles must refer to atoms of this molecule for the distance to be
            // meaningful.
            return PPMolecule_distance(m_handle, ppatom1.GetHandle(), ppatom2.GetHandle());
        }

        /// <summary>
        /// Gets the bond distance (by calling equivalent underlying native function)
        /// between the two atoms.
        /// </summary>
        /// <param name="atom1"></param>
        /// <param name="atom2"></param>
        /// <returns>The bond distance between two atoms in the molecule.</returns>
        public override int BondDistance(Atom atom1, Atom atom2)
        {
            PPAtom ppatom1 = (PPAtom)atom1;
            PPAtom ppatom2 = (PPAtom)atom2;
            // The bond distance is an integer count of bonds, while Distance returns a double in
            // coordinate units.
            return PPMolecule_bondDistance(m_handle, ppatom1.GetHandle(), ppatom2.GetHandle());
        }

        /// <summary>
        /// Gets the bond angle (by calling equivalent underlying native function)
        /// between  three atoms, using atom2 as the vertex.
        /// </summary>
        /// <param name="atom1">One of the arms of the angle.</param>
        /// <param name="atom2">The central atom, through which the angle is measured.</param>
        /// <param name="atom3">The other arm of the angle.</param>
        /// <returns></returns>
        public override double Angle(Atom atom1, Atom atom2, Atom atom3)
        {
            PPAtom ppatom1 = (PPAtom)atom1;
            PPAtom ppatom2 = (PPAtom)atom2;
            PPAtom ppatom3 = (PPAtom)atom3;
            // atom2 is the vertex, so swapping atom1 and atom3 describes the same angle, while
            // moving atom2 to another position changes it.
            return PPMolecule_angle(m_handle, ppatom1.GetHandle(), ppatom2.GetHandle(), ppatom3.GetHandle());
        }

        /// <summary>
        /// Gets the torsion angle (by calling equivalent underlying native function)
        /// between four atoms, using atoms2 and atom3 as the bridge.
        /// </summary>
        /// <param name="atom1">The atom that defines the torsion with atom 2.</param>
        /// <param name="atom2">The atom that defines the torsion with atom 1.</param>
        /// <param name="atom3">The atom that defines the torsion with atom 4.</param>
        /// <param name="atom4">The atom that defines the torsion with atom 3.</param>
        /// <returns>Torsion angle between the 4 atoms mentioned, using atoms 2 and 3 as a bridge.</returns>
        public override double Torsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4)
        {
            PPAtom ppatom1 = (PPAtom)atom1;
            PPAtom ppatom2 = (PPAtom)atom2;
            PPAtom ppatom3 = (PPAtom)atom3;
            PPAtom ppatom4 = (PPAtom)atom4;
            // The order of the atoms matters. Atoms 2 and 3 form the central bond, and reversing
            // all four describes the same torsion.
            return PPMolecule_torsion(m_handle, ppatom1.GetHandle(), ppatom2.GetHandle(),
                                                     ppatom3.GetHandle(), ppatom4.GetHandle());
        }

        /// <summary>
        /// Sets the torsion angle (by calling equivalent underlying native function)
        /// between four atoms, using atoms2 and atom3 as the bridge.
        /// </summary>
        /// <param name="atom1">The atom that defines the torsion with atom 2.</param>
        /// <param name="atom2">The atom that defines the torsion with atom 1.</param>
        /// <param name="atom3">The atom that defines the torsion with atom 4.</param>
        /// <param name="atom4">The atom that defines the torsion with atom 3.</param>
        /// <param name="torsion">The torsion angle to set.</param>
        public override void SetTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4, 
                                                  double torsion)
        {
            PPAtom ppatom1 = (PPAtom)atom1;
            PPAtom ppatom2 = (PPAtom)atom2;
            PPAtom ppatom3 = (PPAtom)atom3;
            PPAtom ppatom4 = (PPAtom)atom4;
            // The torsion value is passed through unchanged. Its unit and which side of the
            // central bond moves are decided by the native function.
            PPMolecule_setTorsion(m_handle, ppatom1.GetHandle(), ppatom2.GetHandle(), 
                                                 ppatom3.GetHandle(), ppatom4.GetHandle(), torsion);
        }

        /// <summary>
        /// Rotates the torsion angle (by calling equivalent underlying native function)
        /// between four atoms, using atoms2 and atom3 as the bridge.
        /// </summary>
        /// <param name="atom1">The atom that defines the torsion with atom 2.</param>
        /// <param name="atom2">The atom that defines the torsion with atom 1.</param>
        /// <param name="atom3">The atom that defines the torsion with atom 4.</param>
        /// <param name="atom4">The atom that defines the torsion with atom 3.</param>
        /// <param name="delta">The torsion angle increment.</param>
        public override void IncrementTorsion(Atom atom1, Atom atom2, Atom atom3, Atom atom4,
                                                         double delta)
        {
            PPAtom ppatom1 = (PPAtom)atom1;
            PPAtom ppatom2 = (PPAtom)atom2;
            PPAtom ppatom3 = (PPAtom)atom3;
            PPAtom ppatom4 = (PPAtom)atom4;
            // delta is added to the current torsion rather than replacing it. Calling this twice
            // with 10 therefore turns the torsion by 20 in total.
            PPMolecule_incrementTorsion(m_handle, ppatom1.GetHandle(), ppatom2.GetHandle(),
                                                       ppatom3.GetHandle(), ppatom4.GetHandle(), delta);
        }

        /// <summary>
        /// Gets the Euclidean bounds that entirely enclose all of the atoms in 
        /// this molecule. This call works by calling the equivalent
        /// underlying native function and then converts the data into a double array.
        /// </summary>
        /// <returns></returns>
        public override double[] GetExtents()
        {
            // Call the PPMolecule_getExtents_JNA to process the input molecule and
            // returns the data representing the coords of the Euclidean bounds.
            // The returned data should be cast to a double array before returning.
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getExtents_JNA(m_handle, out outputData, out outputDataSize);

            // The native side returns coordinate values that are copied into a managed double
            // array. Its length is whatever count the native side reports.
            return NativeUtils.GetDoubleArrayFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Gets the Euclidean bounds that entirely enclose all of the atoms in 
        /// some particular set of atoms in this molecule. This call works
        /// by calling the equivalent underlying native function and then converts the
        /// data into a double array.
        /// </summary>
        /// <param name="selectedAtomIndices">Set of atom indices.</param>
        /// <returns></returns>
        public override double[] GetExtentsSelectedAtoms(int[] selectedAtomIndices)
        {
            // Call the PPMolecule_getExtentsSelectedAtoms_JNA to process the input molecule and
            // returns the data representing the coords of the Euclidean bounds.
            // The returned data should be cast to a double array before returning.
            IntPtr outputData;
            int outputDataSize;

            // Only the input indices are pinned. The output buffer is allocated by the native side
            // and returned through outputData.
            GCHandle pinnedArray = GCHandle.Alloc(selectedAtomIndices, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();
            try
            {
                // outputData and outputDataSize are definitely assigned only if this call returns.
                // When it throws, the catch rethrows, so the return below is never reached with
                // unassigned values.
                PPMolecule_getExtentsSelectedAtoms_JNA(m_handle, indices,
                                                     selectedAtomIndices.Length, out outputData,
                                                     out outputDataSize);
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to delete atoms: " + e.Message);
            }
            finally
            {
                pinnedArray.Free();
            }
            // The conversion runs after the input array has been unpinned. The output pointer does
            // not refer to that array, so it stays valid here.
            return NativeUtils.GetDoubleArrayFromIntPtr(outputData, outputDataSize);
        }

        #endregion

        #region CustomData
        /// <summary>
        /// Determines whether a molecule contains data objects or not.
        /// </summary>
        /// <returns>True if there are CustomData objects in the Molecule otherwise it will return false.</returns>
        public override bool HasCustomData()
        {
            return ((PPMolecule_hasCustomData(m_handle) != 0)) ? true : false;
        }

        /// <summary>
        /// Determine whether there are any CustomData objects in S-groups.
        /// </summary>
        /// <returns>True if there are CustomData objects in S-groups otherwise it will return false.</returns>
        public override bool HasCustomDataInSgroups()
        {
            return ((PPMolecule_hasCustomDataInSgroups(m_handle) != 0)) ? true : false;
        }

        /// <summary>
        /// Get the number of CustomData objects in molecule.
        /// </summary>
        /// <returns>the number of CustomData objects in molecule.</returns>
        public override int GetNumCustomData()
        {
            return PPMolecule_getNumCustomData(m_handle);
        }

        /// <summary>
        /// Get the number of custom data objects stored in S-groups.
        /// </summary>
        /// <returns>the number of custom data objects stored in S-groups.</returns>
        public override int GetNumCustomDataInSgroups()
        {
            return PPMolecule_getNumCustomDataInSgroups(m_handle);
        }

        /// <summary>
        /// Gets the highest S-group ID in use in the molecule.
        /// </summary>
        /// <returns>The highest S-group ID.</returns>
        public override int GetMaxSgroupID()
        {
            return PPMolecule_getMaxSgroupID(m_handle);
        }

        /// <summary>
        /// Gets the custom data associated with this molecule.
        /// </summary>
        /// <returns>CustomData object.</returns>
        public override CustomData GetCustomData(int index)
        {
            PPCustomData pData = new PPCustomData(this);

            // A return of 0 means the native call failed, and the shared exception object then
            // carries the error details to rethrow.
            int ret = PPMolecule_getCustomData_JNA(m_handle, index, pData.GetHandle(), GetExceptionHandle());
            if (ret == 0)
                m_ppException.Throw();

            return pData;
        }

        /// <summary>
        /// Get the custom data object stored in S-groups.
        /// </summary>
        /// <param name="index">Index of data object.</param>
        /// <returns>Custom data object.</returns>
        public override CustomData GetCustomDataInSgroups(int index)
        {
            PPCustomData pData = new PPCustomData(this);

            // The S-group variant follows the same rule, with 0 meaning failure.
            int ret = PPMolecule_getCustomDataInSgroups_JNA(m_handle, index, pData.GetHandle(),
                GetExceptionHandle());
            if (ret == 0)
                m_ppException.Throw();

            return pData;
        }

        /// <summary>
        /// Add a new custom data object to the molecule.
        /// </summary>
        /// <returns>the newly added custom data object.</returns>
        public override CustomData AddCustomData()
        {
            PPCustomData pData = new PPCustomData(this);

            // The new custom data wrapper is bound to the object the native side just added.
            int ret = PPMolecule_addCustomData_JNA(m_handle, pData.GetHandle(), GetExceptionHandle());
            if (ret == 0)
                m_ppException.Throw();

            return pData;
        }

        /// <summary>
        /// Remove a custom data object from a molecule.
        /// </summary>
        /// <param name="index">Index of object to remove</param>
        public override void DeleteCustomData(int index)
        {
            PPMolecule_deleteCustomData(m_handle, index);
        }

        /// <summary>
        /// Remove a custom data object from a molecule.
        /// </summary>
        /// <param name="id">The ID of the CustomData object being removed.</param>
        public override void DeleteCustomDataByID(int id)
        {
            PPMolecule_deleteCustomDataByID(m_handle, id);
        }

        /// <summary>
        /// Remove all custom data objects from molecule.
        /// </summary>
        public override void DeleteAllCustomData()
        {
            PPMolecule_deleteAllCustomData(m_handle);
        }

        /// <summary>
        /// Remove all custom data objects from S-groups.
        /// </summary>
        public override void DeleteAllCustomDataInSgroups()
        {
            PPMolecule_deleteAllCustomDataInSgroups(m_handle);
        }
        #endregion

        #region R Groups

        /// <summary>
        /// Determines whether this Molecule contains RGroups or not.
        /// </summary>
        /// <returns>True if there are RGroups in the molecule or False if there are none.</returns>
        public override bool HasRGroups()
        {
            return ((PPMolecule_hasRGroups(m_handle) != 0)) ? true : false;
        }

        /// <summary>
        /// Returns the total number of R Groups in this molecule.
        /// </summary>
        /// <returns>The total number of R Groups in this molecule.</returns>
        public override int GetNumRGroups()
        {
            return PPMolecule_getNumRGroups(m_handle);
        }

        /// <summary>
        /// Returns the label of the R Group at the given index in this molecule.
        /// </summary>
        /// <returns>The R Group's label string.</returns>
        public override String GetRGroupLabel(int rgroupIndex)
        {
            IntPtr outputData;
            int outputDataSize;
            PPMolecule_getRGroupLabel_JNA(m_handle, rgroupIndex, out outputData,
                out outputDataSize);
            // The label is built from the native buffer using the length the native side reports,
            // not by scanning for a terminator.
            return NativeUtils.GetStringFromIntPtr(outputData, outputDataSize);
        }

        /// <summary>
        /// Returns the total number of RGroup fragments in the RGroup as defined by a particular index.
        /// </summary>
        /// <returns>The total number of RGroup fragments in the given RGroup.</returns>
        public override int GetNumRGroupFragments(int rgroupIndex)
        {
            return PPMolecule_getNumRGroupFragments(m_handle, rgroupIndex);
        }

        /// <summary>
        /// Get the RGroup fragment as defined by a particular index.
        /// </summary>
        /// <param name="rgroupIndex">The RGroup index.</param>
        /// <param name="fragIndex">The RGroup fragment index.</param>
        /// <returns>The molecule corresponding to the given RGroup and its fragment index.</returns>
        public override Molecule GetRGroupFragment(int rgroupIndex, int fragIndex)
        {
            // The fragment becomes a new, separate native molecule that the caller owns and should
            // dispose.
            PPMolecule fragMol = new PPMolecule();
            int result = PPMolecule_getRGroupFragment(m_handle, rgroupIndex, fragIndex, fragMol.GetHandle());

            return fragMol;
        }

        /// <summary>
        /// Deletes all the RGroups in this molecule.
        /// </summary>
        public override void DeleteRGroups()
        {
            PPMolecule_deleteRGroups(m_handle);
        }

        #endregion

        #region Hydrogen Bonds

        /// <summary>
        /// Returns the total number of hydrogen bonds in this molecule.
        /// </summary>
        /// <returns>The total number of hydrogen bonds in this molecule.</returns>
        public override int GetNumHydrogenBonds()
        {
            return PPMolecule_getNumHydrogenBonds(m_handle);
        }

        /// <summary>
        /// Returns the total number of dative bonds in this molecule.
        /// </summary>
        /// <returns>The total number of dative bonds in this molecule.</returns>
        public override int GetNumDativeBonds()
        {
            return PPMolecule_getNumDativeBonds(m_handle);
        }

        /// <summary>
        /// Returns the first atom in the hydrogen bond defined by a particular index.
        /// </summary>
        public override Atom GetHydrogenBondAtom1(int hydrogenBondIndex)
        {
            // The index from the native side goes straight to GetAtom with no check, so a -1 from
            // the native call reaches GetAtom as -1.
            int atomIndex = PPMolecule_getHydrogenBondAtom1(m_handle, hydrogenBondIndex);
            return this.GetAtom(atomIndex);
        }

        /// <summary>
        /// Returns the second atom in the hydrogen bond defined by a particular index.
        /// </summary>
        public override Atom GetHydrogenBondAtom2(int hydrogenBondIndex)
        {
            // The same unchecked pass-through applies as for the first hydrogen bond atom.
            int atomIndex = PPMolecule_getHydrogenBondAtom2(m_handle, hydrogenBondIndex);
            return this.GetAtom(atomIndex);
        }

        /// <summary>
        /// Returns the first atom in the dative bond defined by a particular index.
        /// </summary>
        public override Atom GetDativeBondAtom1(int dativeBondIndex)
        {
            // The dative bond atom index is passed to GetAtom without a range check.
            int atomIndex = PPMolecule_getDativeBondAtom1(m_handle, dativeBondIndex);
            return this.GetAtom(atomIndex);
        }

        /// <summary>
        /// Returns the second atom in the dative bond defined by a particular index.
        /// </summary>
        public override Atom GetDativeBondAtom2(int dativeBondIndex)
        {
            // The second dative bond atom index is passed to GetAtom unchecked.
            int atomIndex = PPMolecule_getDativeBondAtom2(m_handle, dativeBondIndex);
            return this.GetAtom(atomIndex);
        }

        #endregion

        #region HapticBonds/PiSystems

        /// <summary>
        /// Checks if there are any pi systems present in the molecule.
        /// </summary>
        /// <returns>True if there are pi systems present, false otherwise.</returns>
        public override bool HasPiSystems()
        {
            return ((PPMolecule_hasPiSystems(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of pi systems in the molecule.
        /// </summary>
        /// <returns>The number of pi systems in the molecule.</returns>
        public override int GetNumPiSystems()
        {
            return PPMolecule_getNumPiSystems(m_handle);
        }

        /// <summary>
        /// Returns the number of pi bonds in the molecule.
        /// </summary>
        /// <returns>The number of pi bonds in the molecule.</returns>
        public override int GetNumPiBonds()
        {
            return PPMolecule_getNumPiBonds(m_handle);
        }

        public override PiBond GetPiBond(int index)
        {
            PPPiBond piBond = new PPPiBond(this);
            // The pi bond wrapper is filled in by the native call. A return of 0 throws from the
            // shared exception object.
            int result = PPMolecule_getPiBond_JNA(m_handle, index, piBond.GetHandle(),
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return piBond;
        }

        public override PiSystem GetPiSystem(int index)
        {
            PPPiSystem piSystem = new PPPiSystem(this);
            // The pi system wrapper follows the same pattern as GetPiBond.
            int result = PPMolecule_getPiSystem_JNA(m_handle, index, piSystem.GetHandle(),
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return piSystem;
        }

        public override PiBond AddHapticSystem(int[] piSystemAtoms, int connectedAtom)
        {
            PPPiBond piBond = null;

            // The pin is taken before the PiBond wrapper is created. If that constructor throws,
            // the finally still frees the pin.
            GCHandle pinnedArray = GCHandle.Alloc(piSystemAtoms, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();
            // result starts at -1 so it differs from the native failure value of 0. It can only
            // reach the check below holding a value the native call actually returned.
            int result = -1;
            try
            {
                piBond = new PPPiBond(this);
                result = PPMolecule_addHapticSystem_JNA(m_handle, piBond.GetHandle(), indices,
                    piSystemAtoms.Length, connectedAtom, GetExceptionHandle());
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to define superAtom: " + e.Message);
            }
            finally
            {
                pinnedArray.Free();
            }
            // The native error is raised only after the pin has been released in finally.
            if (result == 0)
                m_ppException.Throw();
            return piBond;
        }

        /// <summary>
        /// Delete all the haptic systems present in the molecule.
        /// </summary>
        public override void DeleteHapticSystems()
        {
            PPMolecule_deleteHapticSystems(m_handle);
        }

        #endregion

        #region SuperAtoms

        /// <summary>
        /// Checks if there are any SuperAtoms present in the molecule.
        /// </summary>
        /// <returns>True if there are SuperAtoms present, false otherwise.</returns>
        public override bool HasSuperAtoms()
        {
            return ((PPMolecule_hasSuperatoms(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of superatoms in the molecule.
        /// </summary>
        /// <returns>The number of superatoms in the molecule.</returns>
        public override int GetNumSuperAtoms()
        {
            return PPMolecule_getNumSuperatoms(m_handle);
        }

        /// <summary>
        /// Returns the superatom at the given index.
        /// </summary>
        /// <param name="index">The index of the superatom that is desired.</param>
        /// <returns>The superatom at the given index.</returns> 
        public override SuperAtom GetSuperAtom(int index)
        {
            PPSuperAtom superAtom = new PPSuperAtom(this);
            // A return of 0 means failure, and the error is rethrown through m_ppException.
            int result = PPMolecule_getSuperatom_JNA(m_handle, index, superAtom.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return superAtom;
        }

        /// <summary>
        /// Adds a SuperAtom to the molecule.
        /// </summary>
        /// <returns>The added SuperAtom.</returns>
        public override SuperAtom AddSuperAtom()
        {
            PPSuperAtom superAtom = new PPSuperAtom(this);
            // The wrapper refers to the superatom the native side just added.
            int result = PPMolecule_addSuperatom_JNA(m_handle, superAtom.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return superAtom;
        }

        /// <summary>
        /// Defines a SuperAtom from atoms present in the molecule and stores it.
        /// </summary>
        /// <param name="atomIndices">An array containing the atom indices in the molecule that make up this superatom.</param>
        /// <param name="supLabel">The label of the SuperAtom to be added, if any.</param>
        /// <returns>The added SuperAtom.</returns>
        public override SuperAtom DefineSuperAtom(int[] atomIndices, String supLabel)
        {
            // The atom index array stays pinned until the finally block, which covers both the
            // wrapper construction and the native call.
            GCHandle pinnedArray = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();

            PPSuperAtom superAtom = null;
            int result = -1;

            try
            {
                superAtom = new PPSuperAtom(this);
                // supLabel is marshalled as an ANSI string. No length is passed here, unlike the
                // other string parameters in this class.
                result = PPMolecule_defineSuperatom_JNA(m_handle, superAtom.GetHandle(), indices, atomIndices.Length,
                    supLabel, GetExceptionHandle());
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to define superAtom: " + e.Message);
            }
            finally
            {
                pinnedArray.Free();
            }

            // Native failure is reported by a result of 0, and the details come from the shared
            // exception object filled in by the call.
            if (result == 0)
                m_ppException.Throw();
            return superAtom;
        }

        /// <summary>
        /// Removes all the SuperAtoms from the molecule. If there are no SuperAtoms in the molecule
        /// then this has no effect.
        /// </summary>
        public override void DeleteSuperAtoms()
        {
            PPMolecule_deleteSuperatoms(m_handle);
        }

        /// <summary>
        /// Removes the SuperAtom from the molecule whose position is given by index.
        /// </summary>
        /// <param name="index">The position of the SuperAtom that to be removed.</param>
        public override void DeleteSuperAtom(int index) {
            PPMolecule_deleteSuperatom(m_handle, index);
        }

        #endregion

        #region MarkushBonds

        /// <summary>
        /// Checks if there are any MarkushBonds present in the molecule.
        /// </summary>
        /// <returns>True if  there are MarkushBonds present, false otherwise.</returns>
        public override bool HasMarkushBonds()
        {
            return ((PPMolecule_hasMarkushBonds(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of MarkushBonds in the molecule.
        /// </summary>
        /// <returns>The number of MarkushBonds in the molecule.</returns>
        public override int GetNumMarkushBonds()
        {
            return PPMolecule_getNumMarkushBonds(m_handle);
        }

        /// <summary>
        /// Returns the MarkushBond at the given index.
        /// </summary>
        /// <param name="index">The index of the MarkushBond that is desired.</param>
        /// <returns>The MarkushBond at the given index.</returns>
        public override MarkushBond GetMarkushBond(int index)
        {
            PPMarkushBond markushBond = new PPMarkushBond(this);
            // A return of 0 throws, and any other value returns the filled wrapper.
            int result = PPMolecule_getMarkushBond_JNA(m_handle, index, markushBond.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return markushBond;
        }

        /// <summary>
        /// Adds a MarkushBond to the molecule.
        /// </summary>
        /// <returns>The added MarkushBond.</returns>
        public override MarkushBond AddMarkushBond()
        {
            PPMarkushBond markushBond = new PPMarkushBond(this);
            // Same failure rule as above.
            int result = PPMolecule_addMarkushBond_JNA(m_handle, markushBond.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return markushBond;
        }

        /// <summary>
        /// Remove all MarkushBonds from the molecule. If there are no MarkushBonds in the
        /// molecule then this has no effect.
        /// </summary>
        public override void DeleteMarkushBonds()
        {
            PPMolecule_deleteMarkushBonds(m_handle);
        }

        /// <summary>
        /// Remove the MarkushBond from the molecule whose position is given by index.
        /// </summary>
        /// <param name="index">The position of the MarkushBond to be removed.</param>
        public override void DeleteMarkushBond(int index)
        {
            PPMolecule_deleteMarkushBond(m_handle, index);
        }
        #endregion


        #region Mixtures

        /// <summary>
        /// Checks if there are any mixtures present in the molecule.
        /// </summary>
        /// <returns>True if there are Mixtures present, false otherwise.</returns>
        public override bool HasMixtures()
        {
            return ((PPMolecule_hasMixtures(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of mixtures present in the molecule.
        /// </summary>
        /// <returns> The number of mixtures present in the molecule.</returns>
        public override int GetNumMixtures()
        {
            return PPMolecule_getNumMixtures(m_handle);
        }

        /// <summary>
        /// Returns the mixture at the indicated position in the molecule.
        /// </summary>
        /// <param name="index">The index of the desired mixture.</param>
        /// <returns>The Mixture at the given index.</returns>
        public override Mixture GetMixture(int index)
        {
            PPMixture mixture = new PPMixture(this);
            // Same failure rule as above.
            int result = PPMolecule_getMixture_JNA(m_handle, index, mixture.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return mixture;
        }

        /// <summary>
        ///  Adds a Mixture to this molecule.
        /// </summary>
        /// <returns>The added Mixture instance.</returns>
        public override Mixture AddMixture() {
            PPMixture mixture = new PPMixture(this);
            // Same failure rule as above.
            int result = PPMolecule_addMixture_JNA(m_handle, mixture.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return mixture;
        }

        /// <summary>
        /// Clears Mixtures from the molecule. If there are no Mixtures in the molecule
        /// then this has no effect.
        /// </summary>
        public override void DeleteMixtures() {
            PPMolecule_deleteMixtures(m_handle);
        }

        /// <summary>
        /// Deletes the Mixture that was added at the indicated position.
        /// </summary>
        /// <param name="index">The position of the Mixture to be removed.</param>
        public override void DeleteMixture(int index) {
            PPMolecule_deleteMixture(m_handle, index);
        }

        #endregion

        #region Polymers

        /// <summary>
        /// Checks if there are any polymers present in the molecule.
        /// </summary>
        /// <returns>True if there are polymers present, false otherwise.</returns>
        public override bool HasPolymers()
        {
            return ((PPMolecule_hasPolymers(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of polymers present in the molecule.
        /// </summary>
        /// <returns> The number of polymers present in the molecule.</returns>
        public override int GetNumPolymers()
        {
            return PPMolecule_getNumPolymers(m_handle);
        }

        /// <summary>
        /// Returns the Polymer at the given index.
        /// </summary>
        /// <param name="index">The index of the desired Polymer.</param>
        /// <returns>The Polymer at the given index.</returns>
        public override Polymer GetPolymer(int index)
        {
            PPPolymer polymer = new PPPolymer(this);
            // Same failure rule as above.
            int result = PPMolecule_getPolymer_JNA(m_handle, index, polymer.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return polymer;
        }

        /// <summary>
        ///  Adds a Polymer to this molecule.
        /// </summary>
        /// <returns>The added Polymer instance.</returns>
        public override Polymer AddPolymer() {
            PPPolymer polymer = new PPPolymer(this);
            // Same failure rule as above.
            int result = PPMolecule_addPolymer_JNA(m_handle, polymer.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return polymer;
        }
        /// <summary>
        /// Clears polymers from the molecule. If there are no polymers in the molecule
        /// then this has no effect.
        /// </summary>
        public override void DeletePolymers() {
            PPMolecule_deletePolymers(m_handle);
        }

        /// <summary>
        /// Deletes the polymer that was added at the indicated position.
        /// </summary>
        /// <param name="index">The position of the polymer to be removed.</param>
        public override void DeletePolymer(int index) {
            PPMolecule_deletePolymer(m_handle, index);
        }

        #endregion

        #region Monomers

        /// <summary>
        /// Checks if there are any monomers present in the molecule.
        /// </summary>
        /// <returns>True if there are monomers present, false otherwise.</returns>
        public override bool HasMonomers()
        {
            return ((PPMolecule_hasMonomers(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of monomers present in the molecule.
        /// </summary>
        /// <returns> The number of monomers present in the molecule.</returns>
        public override int GetNumMonomers()
        {
            return PPMolecule_getNumMonomers(m_handle);
        }

        /// <summary>
        /// Adds a Monomer to the molecule.
        /// </summary>
        /// <returns>The added Monomer instance.</returns>
        public override Monomer AddMonomer() {
            PPMonomer monomer = new PPMonomer(this);
            // Same failure rule as above.
            int result = PPMolecule_addMonomer_JNA(m_handle, monomer.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return monomer;
        }

        /// <summary>
        /// Returns the Monomer at the given index.
        /// </summary>
        /// <param name="index">The index of the desired Monomer.</param>
        /// <returns>The Monomer at the given index.</returns>
        public override Monomer GetMonomer(int index)
        {
            PPMonomer monomer = new PPMonomer(this);
            // Same failure rule as above.
            int result = PPMolecule_getMonomer_JNA(m_handle, index, monomer.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return monomer;
        }

        /// <summary>
        /// Removes all of the Monomers from the molecule. If there are no Monomers in the
        /// molecule then this has no effect.
        /// </summary>
        public override void DeleteMonomers() {
            PPMolecule_deleteMonomers(m_handle);
        }

        /// <summary>
        /// Removes the Monomer at a given position. 
        /// </summary>
        /// <param name="index">The position of the Monomer to be removed.</param>
        public override void DeleteMonomer(int index) {
            PPMolecule_deleteMonomer(m_handle, index);
        }

        #endregion

        #region RepeatUnits

        /// <summary>
        /// Checks if there are any RepeatUnits present in the molecule.
        /// </summary>
        /// <returns>True if there are RepeatUnits present, false otherwise.</returns>
        public override bool HasRepeatUnits()
        {
            return ((PPMolecule_hasRepeatUnits(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of RepeatUnits present in the molecule.
        /// </summary>
        /// <returns>The number of RepeatUnits present in the molecule.</returns>
        public override int GetNumRepeatUnits()
        {
            return PPMolecule_getNumRepeatUnits(m_handle);
        }

        /// <summary>
        /// Returns the RepeatUnit at the given index.
        /// </summary>
        /// <param name="index">The index of the desired RepeatUnit.</param>
        /// <returns>The RepeatUnit at the given index.</returns>
        public override RepeatUnit GetRepeatUnit(int index)
        {
            PPRepeatUnit repeatUnit = new PPRepeatUnit(this);
            // Same failure rule as above.
            int result = PPMolecule_getRepeatUnit_JNA(m_handle, index, repeatUnit.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return repeatUnit;
        }

        /// <summary>
        /// Adds a RepeatUnit to the molecule.
        /// </summary>
        /// <returns>The added RepeatUnit instance.</returns>
        public override RepeatUnit AddRepeatUnit()
        {
            PPRepeatUnit repeatUnit = new PPRepeatUnit(this);
            // Same failure rule as above.
            int result = PPMolecule_addRepeatUnit_JNA(m_handle, repeatUnit.GetHandle(),
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return repeatUnit;
        }

        /// <summary>
        /// Defines a RepeatUnit and adds it to a molecule as built from atoms in the molecule.
        /// </summary>
        /// <param name="atomIndices">The atoms that make up this repeat unit.</param>
        /// <param name="repType">The type of repetition.</param>
        /// <param name="minRange">The repeat number range, if represented as a repeat range.</param>
        /// <param name="maxRange">The repeat number range, if represented as a repeat range.</param>
        /// <param name="multiplierStr">The repeat number multiplier, if represented with a multiplier.</param>
        /// <returns>The added RepeatUnit.</returns>
        public override RepeatUnit DefineRepeatUnit(int[] atomIndices, RepeatUnit.RepetitionType repType,
                                                              int minRange, int maxRange, String multiplierStr)
        {
            // The PPRepeatUnit wrapper is created outside the try block. If its constructor
            // throws, this pinned handle is never freed.
            GCHandle pinnedArray = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();
            
            PPRepeatUnit repeatUnit = new PPRepeatUnit(this);
            int result = -1;
            try
            {
                // The enum is passed by its underlying integer value, so the native side must use
                // the same numbering as RepeatUnit.RepetitionType.
                int type = (int)repType;
                // multiplierStr.Length is read inside the try, so a null multiplier surfaces as an
                // SEHException carrying the NullReferenceException message.
                result = PPMolecule_defineRepeatUnit_JNA(m_handle, repeatUnit.GetHandle(),
                    indices, atomIndices.Length, type, minRange, maxRange, multiplierStr,
                    multiplierStr.Length, GetExceptionHandle());
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to add link bonds: " + e.Message);
            }
            finally
            {
                pinnedArray.Free();
            }
            if (result == 0)
                m_ppException.Throw();
            return repeatUnit;
        }

        /// <summary>
        /// Removes all of the RepeatUnits from the molecule.
        /// </summary>
        public override void DeleteRepeatUnits()
        {
            PPMolecule_deleteRepeatUnits(m_handle);
        }

        /// <summary>
        /// Removes the RepeatUnit at a given position. 
        /// </summary>
        /// <param name="index">The position of the RepeatUnit to be removed.</param>
        public override void DeleteRepeatUnit(int index)
        {
            PPMolecule_deleteRepeatUnit(m_handle, index);
        }

        #endregion

        #region GenGroups

        /// <summary>
        /// Checks if there are any GenGroups present in the molecule.
        /// </summary>
        /// <returns>True if there are GenGroups present, false otherwise.</returns>
        public override bool HasGenGroups()
        {
            return ((PPMolecule_hasGenGroups(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Returns the number of GenGroups present in the molecule.
        /// </summary>
        /// <returns> The number of GenGroups present in the molecule.</returns>
        public override int GetNumGenGroups()
        {
            return PPMolecule_getNumGenGroups(m_handle);
        }

        /// <summary>
        /// Returns the GenGroup at the given index.
        /// </summary>
        /// <param name="index">The index of the desired GenGroup.</param>
        /// <returns>The GenGroup at the given index.</returns>
        public override GenGroup GetGenGroup(int index)
        {
            PPGenGroup genGroup = new PPGenGroup(this);
            // Same failure rule as above.
            int result = PPMolecule_getGenGroup_JNA(m_handle, index, genGroup.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return genGroup;
        }

        /// <summary>
        /// Adds a GenGroup to the molecule.
        /// </summary>
        /// <returns>The added GenGroup instance.</returns>
        public override GenGroup AddGenGroup()
        {
            PPGenGroup genGroup = new PPGenGroup(this);
            // Same failure rule as above.
            int result = PPMolecule_addGenGroup_JNA(m_handle, genGroup.GetHandle(),
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return genGroup;
        }

        /// <summary>
        /// Defines a GenGroup from atoms from the molecule and stores it.
        /// </summary>
        /// <param name="atomIndices">An array containing the atom indices that make up the GenGroup.</param>
        /// <param name="datRepCountStr">The generic formula indicating what is repeated in the polymer.</param>
        /// <returns>The added GenGroup.</returns>
        public override GenGroup DefineGenGroup(int[] atomIndices, String datRepCountStr)
        {
            GCHandle pinnedArray = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();

            // As in DefineRepeatUnit, the wrapper is built after pinning and outside the try, so a
            // throwing constructor leaves the array pinned.
            PPGenGroup genGroup = new PPGenGroup(this);
            int result = -1;
            try
            {
                // datRepCountStr must be non-null, because its Length is read as an argument.
                result = PPMolecule_defineGenGroup_JNA(m_handle, genGroup.GetHandle(), indices,
                    atomIndices.Length, datRepCountStr, datRepCountStr.Length,
                    GetExceptionHandle());
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to define GEN group: " + e.Message);
            }
            finally
            {
                pinnedArray.Free();
            }
            if (result == 0)
                m_ppException.Throw();

            return genGroup;
        }

        /// <summary>
        /// Removes all the GenGroups from the molecule.  If there are no GenGroups in the
        /// molecule then this has no effect.
        /// </summary>
        public override void DeleteGenGroups()
        {
            PPMolecule_deleteGenGroups(m_handle);
        }

        /// <summary>
        /// Removes the GenGroup from the molecule whose position is given by index. 
        /// </summary>
        /// <param name="index">The position of the GenGroup to be removed.</param>
        public override void DeleteGenGroup(int index)
        {
            PPMolecule_deleteGenGroup(m_handle, index);
        }

        #endregion

        #region MulGroups

        /// <summary>
        /// Checks if there are any MulGroups present in the molecule.
        /// </summary>
        /// <returns>True if there are MulGroups present, false otherwise.</returns>
        public override bool HasMulGroups()
        {
            return ((PPMolecule_hasMulGroups(m_handle) != 0) ? true : false);
        }
        
        /// <summary>
        /// Returns the number of MulGroups present in the molecule.
        /// </summary>
        /// <returns> The number of MulGroups present in the molecule.</returns>
        public override int GetNumMulGroups()
        {
            return PPMolecule_getNumMulGroups(m_handle);
        }
        
        /// <summary>
        /// Returns the MulGroup at the given index.
        /// </summary>
        /// <param name="index">The index of the desired MulGroup.</param>
        /// <returns>The MulGroup at the given index.</returns>
        public override MulGroup GetMulGroup(int index)
        {
            PPMulGroup mulGroup = new PPMulGroup(this);
            // Same failure rule as above.
            int result = PPMolecule_getMulGroup_JNA(m_handle, index, mulGroup.GetHandle(), GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return mulGroup;
        }

        /// <summary>
        /// Adds a MulGroup to the molecule.
        /// </summary>
        /// <returns>The added MulGroup instance.</returns>
        public override MulGroup AddMulGroup()
        {
            PPMulGroup mulGroup = new PPMulGroup(this);
            // Same failure rule as above.
            int result = PPMolecule_addMulGroup_JNA(m_handle, mulGroup.GetHandle(),
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return mulGroup;
        }

        /// <summary>
        /// Defines a MulGroup from atoms from the molecule and stores it.
        /// </summary>
        /// <param name="atomIndices">An array containing the atom indices that make up the MulGroup.</param>
        /// <param name="repeatCount">The number of repeats.</param>
        /// <param name="createRepeatedAtomsAndBonds">Indicates whether to create the atoms and bonds or to just set the repeat count.</param>
        /// <returns>The added MulGroup.</returns>
        public override MulGroup DefineMulGroup(int[] atomIndices, int repeatCount,
                                                           bool createRepeatedAtomsAndBonds)
        {
            GCHandle pinnedArray = GCHandle.Alloc(atomIndices, GCHandleType.Pinned);
            IntPtr indices = pinnedArray.AddrOfPinnedObject();

            // The wrapper is built after the pin is taken and outside the try block.
            PPMulGroup mulGroup = new PPMulGroup(this);
            int result = -1;
            try
            {
                // repeatCount and the create flag are passed through unchanged. Any range check on
                // repeatCount happens on the native side.
                result = PPMolecule_defineMulGroup_JNA(m_handle, mulGroup.GetHandle(), indices,
                    atomIndices.Length, repeatCount, createRepeatedAtomsAndBonds,
                    GetExceptionHandle());
            }
            catch (Exception e)
            {
                throw new SEHException("Failed to define mul group: " + e.Message);
            }
            finally
            {
                pinnedArray.Free();
            }
            if (result == 0)
                m_ppException.Throw();
            return mulGroup;
        }

        /// <summary>
        /// Removes all the MulGroups from the molecule.  If there are no MulGroups in the
        /// molecule then this has no effect.
        /// </summary>
        public override void DeleteMulGroups() {
            PPMolecule_deleteMulGroups(m_handle);
        }
        
        /// <summary>
        /// Removes the MulGroup from the molecule whose position is given by index. 
        /// </summary>
        /// <param name="index">The position of the MulGroup to be removed.</param>
        public override void DeleteMulGroup(int index) {
            PPMolecule_deleteMulGroup(m_handle, index);
        }


        #endregion

        #region SCSR

        /// <summary>
        /// Get the number of templates stored in this molecule.
        /// </summary>
        /// <returns>The number of templates.</returns>
        public override int GetNumSCSRTemplates()
        {
            return PPMolecule_getNumSCSRTemplates(m_handle);
        }

        /// <summary>
        /// Determine if this molecule has any SCSR templates.
        /// </summary>
        /// <returns>True if there are templates, false otherwise.</returns>
        public override bool HasSCSRTemplates() {
            return ((PPMolecule_hasSCSRTemplates(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Get an SCSR template that is stored in this molecule.
        /// </summary>
        /// <param name="index">The index of the desired template.</param>
        /// <returns>An SCSR template.</returns>
        public override SCSRTemplate GetSCSRTemplate(int index)
        {
            // The template wrapper is created without an owning molecule, unlike the other
            // wrappers in this class.
            PPSCSRTemplate scsrTemplate = new PPSCSRTemplate();
            int result = PPMolecule_getSCSRTemplate_JNA(m_handle, index, scsrTemplate.GetHandle(),
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return scsrTemplate;
        }

        /// <summary>
        /// Get the number of SCSR sequence atoms that are present in this molecule.
        /// </summary>
        /// <returns>The number of sequence atoms.</returns>
        public override int GetNumSCSRSeqAtoms()
        {
            return PPMolecule_getNumSCSRSeqAtoms(m_handle);
        }
        /// <summary>
        /// Determine if there are SCSR sequence atoms present in this molecule.
        /// </summary>
        /// <returns>True if there are seq atoms, false otherwise.</returns>
        public override bool HasSCSRSeqAtoms()
        {
            return ((PPMolecule_hasSCSRSeqAtoms(m_handle) != 0) ? true : false);
        }

        /// <summary>
        /// Get the SCSR sequence atom associated with the index.
        /// </summary>
        /// <param name="index">Index of the sequence atom.</param>
        /// <returns>An SCSR sequence atom.</returns>
        public override SCSRSeqAtom GetSCSRSeqAtom(int index)
        {
            PPSCSRSeqAtom scsrSeqAtom = new PPSCSRSeqAtom();
            // The sequence atom wrapper is created without an owning molecule and is filled by the
            // native call.
            int result = PPMolecule_getSCSRSeqAtom_JNA(m_handle, index,
                scsrSeqAtom.GetHandle(),
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return scsrSeqAtom;
        }

        /// <summary>
        /// Add an SCSR sequence atom to this molecule.
        /// </summary>
        /// <param name="labelStr">The symbol that will label the atom.</param>
        /// <param name="templateClassStr">The monomer class that this atom will belong to.</param>
        /// <param name="seqID">The sequence ID of the seq atom.</param>
        /// <param name="connectToPrevious">True if this seq atom is to be connected to the previous one in the sequence, false otherwise.</param>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <returns>An SCSR sequence atom.</returns>
        public override SCSRSeqAtom AddSCSRSeqAtom(String labelStr, String templateClassStr,
                                                             int seqID, bool connectToPrevious,
                                                             double x, double y)
        {
            PPSCSRSeqAtom scsrSeqAtom = new PPSCSRSeqAtom();
            // Label and template class are sent with their lengths in UTF-16 characters, while the
            // strings themselves are marshalled as ANSI. For plain ASCII labels such as "A" both
            // counts agree.
            int result = PPMolecule_addSCSRSeqAtom_JNA(m_handle, scsrSeqAtom.GetHandle(),
                labelStr, labelStr.Length, templateClassStr, templateClassStr.Length, seqID,
                connectToPrevious, x, y, GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return scsrSeqAtom;
        }

        /// <summary>
        /// Adds a whole SCSR sequence to this molecule in one step.
        /// </summary>
        /// <param name="sequenceStr">The sequence string.</param>
        /// <param name="templateClassStr">The template/monomer class that these atoms belong to.</param>
        /// <param name="initialSeqID">The sequence ID for the first sequence atom.</param>
        /// <param name="wrapLen">The line wrap length.</param>
        /// <returns>The number of characters in the sequence string.</returns>
        public override int AddSCSRSequence(String sequenceStr, String templateClassStr, 
                                                      int initialSeqID, int wrapLen)
        {
            // Both strings are passed together with their managed lengths. A null sequenceStr or
            // templateClassStr throws NullReferenceException here, before the native call is made.
            int result = PPMolecule_addSCSRSequence_JNA(m_handle, sequenceStr, sequenceStr.Length, templateClassStr,
            templateClassStr.Length, initialSeqID, wrapLen, GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            // The returned value is the length of the managed string, not a count reported by the
            // native side. For "ACGT" it is 4 whenever the call did not throw.
            return sequenceStr.Length;
        }

        /// <summary>
        /// Defines an SCSR chain entity.
        /// </summary>
        /// <param name="rangeStr"></param>
        /// <param name="typeStr">Value for the chain type.</param>
        /// <param name="descriptionStr">A user defined data field.</param>
        /// <param name="colorStr">Colour to use when drawing the chain.</param>
        /// <returns>The chain ID of the new chain.</returns>
        public override int DefineSCSRChain(String rangeStr, String typeStr, String descriptionStr, 
                                                      String colorStr)
        {
            int newChainID = -1;
            // newChainID starts at -1 and is overwritten through the out parameter. If the native
            // call fails, Throw runs first and the -1 is never returned.
            int result = PPMolecule_defineSCSRChain_JNA(m_handle, rangeStr, rangeStr.Length, typeStr,
                typeStr.Length, descriptionStr, descriptionStr.Length, colorStr, colorStr.Length,
                out newChainID, GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();

            return newChainID;
        }

        /// <summary>
        /// Connect two SCSR sequence atoms.
        /// </summary>
        /// <param name="seqID1">The first seqID.</param>
        /// <param name="attLabel1Str">The first attachment point.</param>
        /// <param name="seqID2">The second seqID.</param>
        /// <param name="attLabel2Str">The second attachment point.</param>
        public override void ConnectSCSRSeqAtoms(int seqID1, String attLabel1Str, int seqID2,
                                                           String attLabel2Str)
        {
            // Both attachment labels must be non-null, because their Length is read before the
            // call.
            int result = PPMolecule_connectSCSRSeqAtoms_JNA(m_handle, seqID1, attLabel1Str,
                attLabel1Str.Length, seqID2, attLabel2Str, attLabel2Str.Length,
                GetExceptionHandle());
            if (result == 0)
                m_ppException.Throw();
        }

        /// <summary>
        /// Find the SCSR sequence atom with the indicated sequence atom ID (seqID).
        /// </summary>
        /// <param name="seqID">The seqID.</param>
        /// <returns>The sequence atom, or null if none is found.</returns>
        public override SCSRSeqAtom FindSCSRSeqAtom(int seqID)
        {
            // This cheap lookup runs first. A negative index means no sequence atom has that
            // seqID, and null is returned before any wrapper object is allocated.
            int seqAtomIndex = PPMolecule_findSCSRSeqAtomAsAtom(m_handle, seqID);
            if (seqAtomIndex < 0)
                return null;

            PPSCSRSeqAtom scsrSeqAtom = new PPSCSRSeqAtom();
            // found starts at 0. The out parameter must be written by the native call before it is
            // read below.
            int found = 0;
            int result = PPMolecule_findSCSRSeqAtom_JNA(m_handle, seqID,
                scsrSeqAtom.GetHandle(), out found,
                GetExceptionHandle());
            // When the native side reports nothing found, null is returned before result is looked
            // at. A zero result together with found == 0 therefore gives null rather than an
            // exception.
            if (found == 0)
                return null;

            if (result == 0)
                m_ppException.Throw();

            return scsrSeqAtom;
        }

        public override Atom FindSCSRSeqAtomAsAtom(int seqID)
        {
            // A negative index means no atom has this seqID, and null is returned instead of an
            // atom wrapper.
            int seqAtomIndex = PPMolecule_findSCSRSeqAtomAsAtom(m_handle, seqID);
            if (seqAtomIndex < 0)
                return null;

            // The returned Atom is a general atom view built from the atom index, not the SCSR
            // sequence atom wrapper returned by FindSCSRSeqAtom.
            return this.GetAtom(seqAtomIndex);
        }

        

        #endregion

        #region Properties
        /// <summary>
        /// Gets the collection of properties associated with this molecule.
        /// </summary>
        /// <returns>A property collection instance.</returns>
        public override PropertyCollection GetProperties()
        {
            // The collection is built once and cached. Later calls return the same instance, so
            // changes made through it are seen by every caller.
            if (m_props != null)
                return m_props;

            // The property handle comes from the native molecule. The wrapper is tied to this
            // molecule's native object and is not rebuilt if the molecule is cleared.
            int propHandle = PPMolecule_getProperties(m_handle);
            m_props = new PPPropertyCollection(propHandle);
            return m_props;
        }


        #endregion
    }
}
