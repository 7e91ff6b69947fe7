/*
 * Collects, for one bracket record, four separate lists of uint IDs plus integer usage, order and
 * repeat settings and an optional text label. Each Add method appends to its list with no
 * duplicate check, so an ID added twice appears twice. The list properties return the live lists
 * rather than copies, so changes made through them change this object's state.
 */
using System.Collections.Generic;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXBracketGroup : CDXObject {
        private readonly List<uint> objectIDs = new List<uint>();
        private readonly List<uint> graphicIDs = new List<uint>();

        // note unclear why there are BOTH the CDXObjectTag and these IDs
        private readonly List<uint> bondIDs = new List<uint>();
        private readonly List<uint> innerAtomIDs = new List<uint>();

        public CDXBracketGroup(uint id, uint parentid) : base(id, parentid) { }
        internal List<uint> ObjectIDs =>  objectIDs;
        internal void AddObjectID(uint objectID) {
            objectIDs.Add(objectID);
        }

        internal List<uint> GraphicIDs => graphicIDs;

        internal void AddGraphicID(uint graphicID) {
            graphicIDs.Add(graphicID);
        }

        internal List<uint> BondIDs => bondIDs;

        internal void AddBondID( uint bondID) {
            bondIDs.Add(bondID);
        }

        internal List<uint> InnerAtomIDs => innerAtomIDs;

        internal void AddInnerAtomID(uint innerAtomID) {
            innerAtomIDs.Add(innerAtomID);
        }
        public int BracketUsage {
            get;
            set;
        }
        public int ComponentOrder {
            get;
            set;
        }
        public int RepeatCount {
            get;
            set;
        }
        public int RepeatPattern {
            get;
            set;
        }
        /// <summary>
        /// Stays null until a caller assigns it; nothing in this class sets it.
        /// </summary>
        internal CDXText SRULabel {
            get;
            set;
        }


    }
}
