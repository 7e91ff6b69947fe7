using CALSARIX.Draw.Chemistry.IO;
using Chime = com.rallebex.csinline.CSInline;

namespace CALSARIX.Draw.StructureConversion
{
    /// <summary>
    /// Converts between molfile text and chime strings (the one-line encoded form), and from a
    /// molfile to SMILES (through SmilesIO). A chime string that does not decode gives an empty string.
    /// </summary>
    public class StructureConverter
    {
        public static string MolfileStringToChimeString(string molfile)
        {
            if (string.IsNullOrEmpty(molfile))
                return string.Empty;
            return Chime.csEncodeChimeString(molfile);
        }

        public static string ChimeStringToMolfileString(string chime)
        {
            if (string.IsNullOrEmpty(chime))
                return string.Empty;
            return Chime.csDecodeChimeString(chime) ?? string.Empty;
        }

        public static string MolfileStringToSmilesString(string molfile)
        {
            if (string.IsNullOrEmpty(molfile))
                return string.Empty;
            return SmilesIO.MolfileStringToSmiles(molfile);
        }

        /// <summary>The SMILES to convert; MolfileString gives it as a molfile (PubChem resolver).</summary>
        public string Smiles { get; set; }

        public string MolfileString => string.IsNullOrEmpty(Smiles) ? string.Empty : SmilesIO.SmilesToMolfileString(Smiles);
    }
}
