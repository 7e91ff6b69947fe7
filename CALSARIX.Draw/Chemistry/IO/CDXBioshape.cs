/*
 * A graphic record that adds only an integer bioshape type to its base.
 */
namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXBioshape : CDXGraphic {
        public CDXBioshape(uint id, uint parentid) : base(id, parentid) { }

        internal int BioshapeType {
            get;
            set;
        }
    }
}
