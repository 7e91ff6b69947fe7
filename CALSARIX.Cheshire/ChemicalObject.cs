using System;
using System.ComponentModel;

namespace CALSARIX.Cheshire
{
    /// <summary>
    /// Represents a chemical object in a serializable string format.
    /// </summary>
    [Serializable] 
    public class ChemicalObject
    {
        /// <summary>
        /// Represents the type of chemical object.
        /// </summary>
        public enum ChemicalType
        {
            /// <summary>
            /// A null object.
            /// </summary>
            NONE = -1,
            /// <summary>
            /// When the object type is undefined.
            /// </summary>
            UNDEFINED,
            /// <summary>
            /// Molecule (in V3000 MOL format).
            /// </summary>
            MOLECULE,
            /// <summary>
            /// Reaction (in V3000 RXN format).
            /// </summary>
            REACTION,
            /// <summary>
            /// Chemime string.
            /// </summary>
            CHIMESTRING,
            /// <summary>
            /// A string (name-value pair) object.
            /// </summary>
            STRING,
            /// <summary>
            /// An integer (name-value pair) object.
            /// </summary>
            INTEGER,
            /// <summary>
            /// An double (name-value pair) object.
            /// </summary>
            DOUBLE,
            /// <summary>
            /// A boolean (name-value pair) object.
            /// </summary>
            BOOLEAN,
            /// <summary>
            /// A single dimesion array object (name-array pair).
            /// </summary>
            ARRAY
        };

        /// <summary>
        /// Set once in the constructor from CheckExpectedType and never changed afterwards.
        /// </summary>
        private ChemicalType type = ChemicalType.UNDEFINED;
        /// <summary>
        /// Holds the caller's text unchanged, except that a chime string loses its trailing
        /// newlines.
        /// </summary>
        private string structure = null;

        /// <summary>
        /// Creates a new object of the specified type.
        /// </summary>
        /// <param name="expectedType">The expected type of the chemical object.</param>
        /// <param name="chemObjString">The serialized value.</param>
        public ChemicalObject(ChemicalType expectedType, string chemObjString)
        {
            // Set the type
            type = CheckExpectedType(expectedType, chemObjString);

            // Clean up
            if (type == ChemicalType.CHIMESTRING && chemObjString.EndsWith("\n"))
                structure = chemObjString.TrimEnd(new char[]{'\n'});
            else
                structure = chemObjString;
        }

        /// <summary>
        /// Type of the chemical object.
        /// </summary>
        public virtual ChemicalType Type
        {
            get { return type; }
        }

        /// <summary>
        /// Chemical structure as specified depending of the chemical type.
        /// </summary>
        public virtual string Value
        {
            get { return structure; }
        }

        /// <summary>
        /// Converts the structure to a serialized string format.
        /// </summary>
        /// <returns>Serialized string structure.</returns>
        public override string ToString()
        {
            return structure;
        }

        /// <summary>
        /// Validates if the chemObjString matches the expected type.
        /// Throws an exception if the strings does not match to the expected type.
        /// Returns the chemical object type.
        /// </summary>
        /// <param name="expectedType">Expected chemical object type.</param>
        /// <param name="chemObjString">Chemical object string.</param>
        /// <returns>Chemical object type.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal static ChemicalType CheckExpectedType(ChemicalType expectedType, string chemObjString)
        {
            // Only the four structure kinds are accepted; the name-value kinds (STRING, INTEGER,
            // DOUBLE, BOOLEAN, ARRAY) and NONE are rejected here, so this class never holds them.
            if (expectedType != ChemicalType.UNDEFINED &&
                expectedType != ChemicalType.MOLECULE &&
                expectedType != ChemicalType.REACTION &&
                expectedType != ChemicalType.CHIMESTRING)
                throw new CheshireException("Invalid ChemicalType code: " + Convert.ToString(expectedType));

            // The detection below always ends in REACTION, CHIMESTRING or MOLECULE, so UNDEFINED
            // is never returned; any text that is not a reaction or chime string is taken as a
            // molecule without further checks.
            ChemicalType actualType = ChemicalType.UNDEFINED;
            // Trailing newlines are ignored when testing for a single line, so "CYAAF...\n\n"
            // still counts as a chime string while "CYAAF...\nX" falls through to MOLECULE.
            char[] CRs = {'\n'};

            // Null and empty text are rejected before any prefix test, so the StartsWith calls
            // below never see null.
            if (chemObjString == null || chemObjString.Length <= 0)
                throw new CheshireException("Empty chemical object string");

            // Find out actual type of chem objec
            if (chemObjString.StartsWith("$RXN"))
                actualType = ChemicalType.REACTION;
            else
                if (chemObjString.StartsWith("CYAAF") && chemObjString.TrimEnd(CRs).IndexOf('\n') < 0)
                    // A chimestring or chime reference set
                    actualType = ChemicalType.CHIMESTRING;
                else // We assume it is a molfile or a query molfile (smarts, queryable, etc.)
                    actualType = ChemicalType.MOLECULE;

            // Check expected type
            if (expectedType != ChemicalType.UNDEFINED && expectedType != actualType)
            {
                // Reached only on a mismatch; since expectedType is one of the three structure
                // kinds here, exactly one of these throws fires and the return is never reached
                // with a mismatch.
                if (expectedType == ChemicalType.MOLECULE)
                    throw new CheshireException("Molecule string required");
                if (expectedType == ChemicalType.REACTION)
                    throw new CheshireException("Reaction string required");
                if (expectedType == ChemicalType.CHIMESTRING)
                    throw new CheshireException("Chime string required");
            }	

            // With UNDEFINED as the expected type, this is the detected kind, and the constructor
            // stores it in place of UNDEFINED.
            return actualType;
        }
    }
}
