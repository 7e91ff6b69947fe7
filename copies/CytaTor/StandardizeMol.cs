/*
 * Declares the disposable contract for standardizing molecules. It covers single actions applied
 * one per PerformAction call, boolean options selected by enum, and a charge behavior chosen per
 * charge group. Each PerformAction call returns whether the action was taken, so a sequence of
 * steps is built by calling it repeatedly.
 */
using System;

namespace CytaTor
{
    public abstract class StandardizeMol : IDisposable
    {
        /// <summary>
        /// PPStandardizeMolecule sends these as integer values, so the numbers, which run 1 to 39
        /// without gaps, must stay in step with the native library.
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
        /// PPStandardizeMolecule sends these by name through ToString rather than by value, so
        /// member spelling is what matters there. The numbers 0 to 8 are not used by that
        /// implementation.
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
        /// ChargeGroup and ChargeBehavior travel as integers through SetChargeBehaviorForGroup. For
        /// example, SingleMetalAtoms with KeepCurrent sends 2 and 2.
        /// </summary>
        public enum ChargeGroup
        {
            Acids = 0,
            SingleHalogenAtoms = 1,
            SingleMetalAtoms = 2
        }

        public enum ChargeBehavior
        {
            Charge = 0,
            UnCharge = 1,
            KeepCurrent = 2
        }

        public abstract void Dispose();

        public abstract bool PerformAction(Molecule mol, StandardizeAction action);
        public abstract void SetBoolOption(StandardizeOption option, bool optionVal);
        public abstract bool GetBoolOption(StandardizeOption option);
        public abstract void SetChargeBehaviorForGroup(ChargeGroup chargeGroup, ChargeBehavior chargeBehavior);

    }
}
