/*
 * Keeps an embedded object's rotation, size and raw bytes as a metafile, an OLE object or both.
 * IsMetafile and IsOleObject are computed from whether each byte array is non-null, so assigning
 * null clears the matching flag.
 */
using System;

namespace CALSARIX.Draw.Chemistry.IO {
    internal class CDXEmbeddedObject : CDXObject {
        private byte[] metafile;
        private byte[] oleobject;

        public CDXEmbeddedObject(uint id, uint parentid) : base(id, parentid) { }
        public int RotationAngle {
            get;
            set;
        }
        public int ObjectSize {
            get;
            set;
        }
        internal Boolean IsMetafile => metafile != null;

        internal Boolean IsOleObject => oleobject != null;

        internal byte[] Metafile {
            get => metafile;
            set => metafile = value;
        }
        internal byte[] OleObject {
            get => oleobject;
            set => oleobject = value;
        }
    }
}
