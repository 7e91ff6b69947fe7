/*
 * A fragment record that is always constructed with the Fragment group type and carries a valence,
 * a text string, and rectangles for its text and its group.
 */
using System.Drawing;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXAltGroup : CDXFragment {
        public CDXAltGroup(uint id, uint parentId) : base(id, parentId,
            CDXGroupType.Fragment) { }

        public int Valence {
            get;
            set;
        }
        public Rectangle TextRect {
            get;
            set;
        }
        public Rectangle GroupRect {
            get;
            set;
        }
        internal string Text {
            get;
            set;
        }
    }
}
