/*
 * Abstract, disposable contract for computing properties of a Molecule, and InChI-style strings
 * for a Reaction, mostly as single return values. Stereo labels take two steps: CalculateCIPValues
 * receives the molecule, but the per-atom and per-bond getters receive only an index. Those
 * getters can therefore only read results kept on the instance from an earlier calculation. The
 * setters take no molecule, so they store options on the instance.
 */
using System;

namespace CytaTor
{
    public abstract class MolPropCalc: IDisposable
    {
        // Enum of possible CIP annotations for atoms and bonds
        public enum CIPValue
        {
            // Defautl stero handling
            None,
            /// <summary>
            /// With no explicit values, the base labels count up from None at 0, so RChiral is 1,
            /// SChiral is 2 and so on through NotApplicable at 12.
            /// </summary>
            RChiral,
            SChiral,
            RPseudoChiral,
            SPseudoChiral,
            ZGeometry,
            EGeometry,
            Unknown,
            MHelical,
            PHelical,
            MPseudoHelical,
            PPseudoHelical,
            NotApplicable,
            
            // Extended values
            UnknownPseudoChiral = 102,
            /// <summary>
            /// Numbering restarts at 102, so these labels follow as 103, 104 and 105 and the values
            /// 13 to 101 are unused; a check such as value &gt;= 102 separates extended labels from
            /// base ones.
            /// </summary>
            PotentiallyChiral,
            PotentiallyPseudoChiral,
            Complex
        };
        
        public abstract void Dispose();
        /// <summary>
        /// The bool argument chooses whether the returned formula string separates element entries
        /// with spaces.
        /// </summary>
        public abstract string GetMolecularFormula(Molecule mol, bool includeSpacesBetweenElements);
        public abstract string GetMolecularComposition(Molecule mol);
        public abstract double GetMolecularWeight(Molecule mol);
        public abstract double GetMolecularMass(Molecule mol );
        public abstract double GetMolecularVolume(Molecule mol);
        public abstract double GetDSFastVolume(Molecule mol);
        public abstract double GetSurfaceArea(Molecule mol);
        public abstract double GetPolarSurfaceArea(Molecule mol);
        public abstract double[] GetGasteigerCharges(Molecule mol);
        public abstract double GetNetPartialCharge(Molecule mol);
        /// <summary>
        /// All three results come back through out strings, and the method itself returns nothing;
        /// GetRInChI follows the same pattern for a Reaction.
        /// </summary>
        public abstract void GetInChI(Molecule mol, out string inchiString, out string inchiAuxInfoString, out string inchiKeyString);
        public abstract void GetRInChI(Reaction rxn, out string inchiString, out string inchiAuxInfoString, out string inchiKeyString);
        public abstract string GetNEMAKey(Molecule mol);
        public abstract string GetNEMAKeyWithVersion(Molecule mol);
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
        /// This reads instance state rather than a molecule, so CalculateCIPValues must run first
        /// for the index to refer to anything.
        /// </summary>
        public abstract CIPValue GetAtomCIPValue(int atomIndex);
        public abstract CIPValue GetBondCIPValue(int bondIndex);
        public abstract void SetCIPLabelPotentialStereo(bool labelPotential);
        public abstract void SetCIPLabelUnknownStereo(bool labelUnknown);
        /// <summary>
        /// The timeout is a double in seconds, so fractional values such as 0.5 fit; IsCIPTimeout
        /// reports the timeout state as a bool without any arguments.
        /// </summary>
        public abstract void SetCIPTimeout(double timeoutInSeconds);
        public abstract bool IsCIPTimeout();
        public abstract void SetCIPUseMPLabels(bool useMP);
        public abstract void SetCIPTreatUnspecifiedMassAsZero(bool treatUnspecifiedMassAsZero);
        public abstract void SetCIPAddAtomLabels(bool addAtomLabels);
        public abstract void SetCIPAddBondLabels(bool addBondLabels);
        public abstract void SetMFIgnoreIsotopes(bool ignoreIsotopes);
        public abstract void SetMFUse2Hand3HforHydrogenIsotopes(bool use2Hand3H);
        public abstract void SetMFSeparateFragments(bool separateFragments);
        public abstract void SetMFAddHTMLTags(bool addHTMLTags);
        public abstract void SetIsotopeDataFilePath(string isotopeFilePath);
    
    } // end class MolPropCalc
}
