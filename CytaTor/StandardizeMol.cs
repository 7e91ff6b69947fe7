// StandardizeMol.cs
// StandardizeMol classes

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract base for standardizing molecules. Actions are applied one per call to a Molecule
    /// that is passed in, while bool options and per-group charge behaviors are set on the instance
    /// itself.
    /// </summary>
    public abstract class StandardizeMol : IDisposable
    {
        #region Enumerations

        /// <summary>
        /// Numbered explicitly from 1, so the default value 0 names no action. Because every number
        /// is fixed, appending a new action with the next free number leaves the existing values
        /// stable.
        /// </summary>
        public enum StandardizeAction
        {
            StandardizeStereo = 1,
            StandardizeCharges = 2,
            CenterMolecule = 3,
            RemoveSingleAtomFragments = 4,
            KeepLargestFragment = 5,
            RemoveLargestFragment = 6,
            KeepSmallestFragment = 7,
            MakeNonHAtomsCAtoms = 8,
            MakeNonHAtomsAAtoms = 9,
            MakeNonHNonCAtomsQAtoms = 10,
            MakeAllBondsSingle = 11,
            ClearCoordinates = 12,
            FixCoordinateDimension = 13,
            StraightenTripleBonds = 14,
            StraightenAllenes = 15,
            ClearStereo = 16,
            ClearEnhancedStereo = 17,
            ClearUnknownStereo = 18,
            ClearUnknownAtomStereo = 19,
            ClearUnknownCisTransBondStereo = 20,
            ClearCisTransBondStereo = 21,
            SetStereoFromCoordinates = 22,
            RepositionStereoBonds = 23,
            RepositionAxialStereoBonds = 24,
            FixDirectionOfWedgeBonds = 25,
            ClearCharges = 26,
            ClearPiBonds = 27,
            ClearHighlightColors = 28,
            ClearQueryInfo = 29,
            ClearAtomLabels = 30,
            ClearBondLabels = 31,
            NeutralizeBondedZwitterions = 32,
            ClearUnusualValence = 33,
            ClearIsotopes = 34,
            ClearDativeBonds = 35,
            ClearHydrogenBonds = 36,
            LocalizeMarkushRAtomsOnRings = 37,
            KekulizeMolecule = 38,
            ClearUnknownCisTransBondStereoInSmallRings = 39
        }

        /// <summary>
        /// Numbering starts at 0 with NormalizeMetalsInGroup1A, so a variable of this type that was
        /// never assigned holds that member.
        /// </summary>
        public enum StandardizeOption
        {
            NormalizeMetalsInGroup1A = 0,
            ProcessPseudoStereoAtoms = 1,
            MarkUnknownStereoCenters = 2,
            InvertWedgeBondWhenChangingDirection = 3,
            PreserveStereoMarksOnAllenes = 4,
            PreserveStereoMarksOnRestrictedBiphenyls = 5,
            PreserveStereoMarksOnSP2Nitrogens = 6,
            PreserveStereoMarksOnUnchargedTetrahedralNitrogens = 7,
            RemoveExplicitValences = 8
        }

        /// <summary>
        /// ChargeGroup and ChargeBehavior both start at 0. Each call to SetChargeBehaviorForGroup
        /// pairs one group with one of Charge, UnCharge or KeepCurrent.
        /// </summary>
        public enum ChargeGroup
        {
            Acids = 0,
            SingleHalogenAtoms = 1,
            SingleMetalAtoms = 2
        }

        public enum ChargeBehavior
        {
            Charge = 0, UnCharge = 1, KeepCurrent = 2
        }

        #endregion

        #region Constructor Methods

        protected StandardizeMol()
        {
        }

        #endregion

        #region Abtract Methods

        // Dispose Method
        public abstract void Dispose();

        /// <summary>
        /// Applies one action per call and returns a bool; several actions take several calls, run
        /// in whatever order the caller makes them.
        /// </summary>
        public abstract bool PerformAction( Molecule mol, 
                StandardizeAction action );

        /// <summary>
        /// Options use a set/get pair keyed by StandardizeOption, with each option holding a single
        /// bool.
        /// </summary>
        public abstract void SetBoolOption( StandardizeOption option, 
                bool optionVal );

        public abstract bool GetBoolOption( StandardizeOption option );

        public abstract void SetChargeBehaviorForGroup( ChargeGroup chargeGroup, 
                ChargeBehavior chargeBehavior );

        #endregion
    }
}
