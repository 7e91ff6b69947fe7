/*
 * Declares what a molecular property calculator must supply: formula and composition strings,
 * weights, volumes and surface areas, partial charges, InChI and RInChI identifiers, logP and
 * refractivity, donor, acceptor and Lipinski counts, and CIP stereo labels. Every member is
 * abstract, so all work happens in subclasses. The many setters take no molecule and return
 * nothing, so they hold options on the instance and should be called before the calculation they
 * affect. For CIP labels the caller runs CalculateCIPValues on a molecule and then reads the
 * results one atom or bond index at a time.
 */
using System;

namespace CytaTor
{
    public abstract class MolPropCalc : IDisposable
    {
        /// <summary>
        /// The numbers are set explicitly and jump from 12 to 102, so any integer cast to this enum
        /// must match these exact codes. Values above 12 are kept apart from the definite R, S, Z,
        /// E and helical labels.
        /// </summary>
        public enum CIPValue
        {
            None = 0,
            RChiral = 1,
            SChiral = 2,
            RPseudoChiral = 3,
            SPseudoChiral = 4,
            ZGeometry = 5,
            EGeometry = 6,
            Unknown = 7,
            MHelical = 8,
            PHelical = 9,
            MPseudoHelical = 10,
            PPseudoHelical = 11,
            NotApplicable = 12,
            UnknownPseudoChiral = 102,
            PotentiallyChiral = 103,
            PotentiallyPseudoChiral = 104,
            Complex = 105,
            ComplexMaxShells = 106,
            ComplexMaxNodes = 107,
        }

        public abstract void Dispose();
        public abstract String GetMolecularFormula(Molecule mol, Boolean includeSpacesBetweenElements);
        public abstract String GetMolecularComposition(Molecule mol);
        public abstract double GetMolecularWeight(Molecule mol);
        public abstract double GetMolecularMass(Molecule mol);
        public abstract double GetMolecularVolume(Molecule mol);
        public abstract double GetDSFastVolume(Molecule mol);
        public abstract double GetSurfaceArea(Molecule mol);
        public abstract double GetPolarSurfaceArea(Molecule mol);
        public abstract double[] GetGasteigerCharges(Molecule mol);
        public abstract double GetNetPartialCharge(Molecule mol);
        /// <summary>
        /// Hands back three strings through out parameters instead of a return value; GetRInChI
        /// below fills the same three for a whole reaction.
        /// </summary>
        public abstract void GetInChI(Molecule mol, out String inchiString, out String inchiAuxInfoString,
                           out String inchiKeyString);
        public abstract void GetRInChI(Reaction rxn, out String inchiString, out String inchiAuxInfoString,
                           out String inchiKeyString);
        public abstract String GetNEMAKey(Molecule mol);
        public abstract String GetNEMAKeyWithVersion(Molecule mol);
        public abstract double GetAlogP(Molecule mol);
        public abstract double GetMolRef(Molecule mol);
        public abstract int GetNumRotatableBonds(Molecule mol);
        public abstract int GetNumDonors(Molecule mol);
        public abstract int GetNumAcceptors(Molecule mol);
        public abstract int GetNumLipinskiDonors(Molecule mol);
        public abstract int GetNumLipinskiAcceptors(Molecule mol);
        public abstract int GetNumLipinskiViolations(Molecule mol);
        public abstract void CalculateCIPValues(Molecule mol);
        /// <summary>
        /// Takes only an index and no molecule, so it depends on results held from an earlier
        /// CalculateCIPValues call, and the index refers to an atom of that molecule;
        /// GetBondCIPValue works the same way for bonds.
        /// </summary>
        public abstract CIPValue GetAtomCIPValue(int atomIndex);
        public abstract CIPValue GetBondCIPValue(int bondIndex);
        public abstract void SetCIPLabelPotentialStereo(Boolean labelPotential);
        public abstract void SetCIPLabelUnknownStereo(Boolean labelUnknown);
        public abstract void SetCIPTimeout(double timeoutInSeconds);
        public abstract Boolean IsCIPTimeout();
        public abstract void SetCIPMaxNumShells(int maxNumShells);
        public abstract void SetCIPMaxNumNodes(int maxNumNodes);
        public abstract void SetCIPUseMPLabels(Boolean useMP);
        public abstract void SetCIPTreatUnspecifiedMassAsZero(Boolean treatUnspecifiedMassAsZero);
        public abstract void SetCIPAddAtomLabels(Boolean addAtomLabels);
        public abstract void SetCIPAddBondLabels(Boolean addBondLabels);
        public abstract void SetMFIgnoreIsotopes(Boolean ignoreIsotopes);
        public abstract void SetMFUse2Hand3HforHydrogenIsotopes(Boolean use2Hand3H);
        public abstract void SetMFSeparateFragments(Boolean separateFragments);
        public abstract void SetMFAddHTMLTags(Boolean addHTMLTags);
        public abstract void SetIsotopeDataFilePath(String isotopeFilePath);
        public abstract void SetNumBlockedConnections(int numBlockedConnections);
    }
}
