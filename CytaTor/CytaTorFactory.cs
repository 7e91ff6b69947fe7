/*
 * Gives callers one static entry point into the native chemistry library. Each Create method
 * builds a new wrapper object and returns it through its abstract base type, so outside code never
 * has to name the PP classes. Version lookup and custom element loading pass straight through to
 * CytaTorUtil, which calls ppchemapi.dll directly.
 */
using System;

namespace CytaTor
{
    public class CytaTorFactory
    {
        /// <summary>
        /// Get version numbers for the Chemistry API.
        /// </summary>
        /// <returns>Returns an array of Version numbers of size 4</returns>
        public static int[] GetVersionNumbers()
        {
            // CytaTorUtil puts the four native out values into a new four-slot array in call
            // order, so index 0 holds the first number and index 3 the fourth.
            return CytaTorUtil.GetVersionNumbers();
        }

        /// <summary>
        /// Load a custom element table into the Chem API.
        /// Any elements in the Element Table will override the values in the existing element table.
        /// </summary>
        /// <param name="customPTableFilePath">The path to the custom element table.</param>
        public static void LoadCustomElementTable(String customPTableFilePath)
        {
            // A zero return from the native load makes CytaTorUtil throw through a fresh
            // PPException, so a failed table load reaches the caller as an exception.
            CytaTorUtil.LoadCustomElementTable(customPTableFilePath);
        }

        public static Molecule CreateMolecule()
        {
            // Each call returns a distinct object. Wrappers such as PPCalcPPCartKeys create their
            // native object in the constructor and free it in Dispose, so the caller owns the
            // result and should dispose it when done.
            return new PPMolecule();
        }

        public static Reaction CreateReaction()
        {
            return new PPReaction();
        }

        public static Calc2DCoords CreateCalc2DCoords()
        {
            return new PPCalc2DCoords();
        }

        public static CalcFingerprints CreateCalcFingerprints()
        {
            return new PPCalcFingerprints();
        }

        public static CalcPicture CreateCalcPicture()
        {
            return new PPCalcPicture();
        }

        public static CalcReactionMapping CreateCalcReactionMapping()
        {
            return new PPCalcReactionMapping();
        }

        public static GenTautomers CreateGenTautomers()
        {
            return new PPGenTautomers();
        }

        public static MolIO CreateMolIO()
        {
            return new PPMolIO();
        }

        public static MolPropCalc CreateMolPropCalc()
        {
            return new PPMolPropCalc();
        }

        public static SGMap CreateSGMap()
        {
            return new PPSGMap();
        }

        public static ExactMap CreateExactMap() 
        {
            return new PPExactMap();
        }

        public static StandardizeMol CreateStandardizeMol()
        {
            return new PPStandardizeMolecule();
        }

        public static StructureChecker CreateStructureChecker()
        {
            return new PPStructureChecker();
        }

        public static CalcPPCartKeys CreateCalcPPCartKeys()
        {
            return new PPCalcPPCartKeys();
        }

        public static PerformReaction CreatePerformReaction()
        {
            return new PPPerformReaction();
        }

        public static CombinatorialReaction CreateCombinatorialReaction()
        {
            return new PPCombinatorialReaction();
        }

        public static ExpandSCSRTemplates CreateExpandSCSRTemplates()
        {
            return new PPExpandSCSRTemplates();
        }

        public static SCSRUtils CreateSCSRUtils()
        {
            return new PPSCSRUtils();
        }
    }
}
