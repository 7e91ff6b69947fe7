/*
 * Stores a chemical-property record: a name, a display ID and the IDs of the objects it refers to.
 * AddObjects appends every ID in array order, keeps duplicates, and throws on a null array.
 */
using System;
using System.Collections.Generic;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXChemicalProperty : CDXObject {
        private readonly List<uint> objectIDs = new List<uint>();

        public CDXChemicalProperty(uint id, uint parentid) : base(id,
            parentid) { }
        internal List<uint> ObjectIDs => objectIDs;

        internal void AddObjects(uint[] ids) {
            foreach (uint id in ids) {
                objectIDs.Add(id);
            }
        }
        public String Name {
            get;
            set;
        }
        public int DisplayID {
            get;
            set;
        }
    }
}
