/*
 * Holds one R-logic entry: a group label, an occurrence string, a rest-H flag and an optional
 * if-then group label. R-group numbers are derived by parsing each label after its first
 * character.
 */
using System;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXRLogicItem : CDXObject {
        public CDXRLogicItem(uint id, uint parentId) : base(id, parentId) {
        }
        public String Group {
            get;
            set;
        }
        /// <summary>
        /// Gets R Group Number from the first item in a CDXRLogicItem
        /// </summary>
        internal int RGroupNumber {
            // Group "R2" gives 2. A remainder that is not an integer gives 0, because TryParse
            // writes 0 to its out argument on failure. Group must be non-null and non-empty, or
            // Substring throws.
            get {
                String digits = Group.Substring(1);
                int number = -1;
                if (Int32.TryParse(digits, out number)) {
                    number = Int32.Parse(digits);
                }
                return number;
            }
        }
        /// <summary>
        /// Gets R group number from second item field in CDXRLogicItems
        /// </summary>
        internal int IfThenRGroupNumber {
            get {
                // A missing if-then label returns 0, the same value an unparsable one gives.
                if (string.IsNullOrEmpty(IfThenGroup)) {
                    return 0;
                }
                String digits = IfThenGroup.Substring(1);
                int number = 0;
                if (Int32.TryParse(digits, out number)) {
                    number = Int32.Parse(digits);
                }
                return number;
            }
        }

        public String Occurrence {
            get;
            set;
        }
        public Boolean RestH {
            get;
            set;
        }
        public String IfThenGroup {
            get;
            set;
        }
    }
}
