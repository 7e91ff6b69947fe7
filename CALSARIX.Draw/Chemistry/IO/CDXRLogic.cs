/*
 * Holds one R-logic record's items in the order AddItem receives them; RLogicItems returns the
 * live list, so changes made through it affect this object.
 */
using System.Collections.Generic;
using System.Security.Policy;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXRLogic : CDXObject {
        private readonly List<CDXRLogicItem> rLogicItems =
            new List<CDXRLogicItem>();

        public CDXRLogic(uint id, uint parentId) : base(id, parentId) { }
        internal List<CDXRLogicItem> RLogicItems => rLogicItems;

        internal void AddItem(CDXRLogicItem rLogicItem) {
            rLogicItems.Add(rLogicItem);
        }
    }
}
