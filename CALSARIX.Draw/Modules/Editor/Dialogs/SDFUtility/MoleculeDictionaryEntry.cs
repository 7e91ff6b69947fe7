using System;
using System.ComponentModel;
using System.Data;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    /// <summary>
    /// One exported record; all values are text except Available and LastLookupDate.
    /// </summary>
    public struct MoleculeDictionaryEntry
    {
        /// <summary>
        /// A copy of the record in ChimeString format
        /// </summary>
        public string ChimeString;
        /// <summary>
        /// A field for the trade name
        /// </summary>
        public string TradeNames;
        /// <summary>
        /// A field for other names
        /// </summary>
        public string OtherNames;
        /// <summary>
        /// field to store SMILES data in
        /// </summary>		
		public string SMILES;
        /// <summary>
        /// field to store InChI data in
        /// </summary>
        public string InChI;
        /// <summary>
        /// field to store InChIKey data in
        /// </summary>
        public string InChIKey;
        /// <summary>
        /// field to store the CASNumbers
        /// </summary>
        public string CASNumbers;
        /// <summary>
        /// field to store the OHS number in
        /// </summary>
        public string OHSNumber;
        /// <summary>
        /// the CALSARIX number in the record
        /// </summary>
        public string CALSARIXNumber;
        /// <summary>
        /// The molecular formula
        /// </summary>
        public string MolFormula;
        /// <summary>
        /// The molecular weight
        /// </summary>
        public string MolWeight;
        //Helper Stuff

        /// <summary>
        /// The Rule of 5 violations
        /// </summary>
        public string Ruleof5;
        /// <summary>
        /// The ClogP property
        /// </summary>
        public string ClogP;
        /// <summary>
        /// The TDF Property
        /// </summary>
        public string TDF;
        /// <summary>
        /// the h acceptors count
        /// </summary>
        public string HAceptors;
        /// <summary>
        /// The H Donors Count
        /// </summary>
        public string HDonors;
        //Search and Locate Stuff
        /// <summary>
        /// a String value describing the location of the structure
        /// </summary>
        public string AvailableSource;
        /// <summary>
        /// a boolean value describing whether or not the molecule is available
        /// </summary>
        public bool Available;

        /// <summary>
        /// As a struct field this defaults to DateTime.MinValue when no lookup has been made.
        /// </summary>
        public DateTime LastLookupDate;
    }
}
