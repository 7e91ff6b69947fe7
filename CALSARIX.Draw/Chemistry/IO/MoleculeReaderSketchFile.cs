/*
 * Reads a sketch file into a Molecule: for file type 2 (binary) both overloads hand the reader to
 * readBinarySketchFile and return its result, and any other type returns 0 with nothing read.
 */
using CALSARIX.Draw.Chemistry.IO;
using System;
using Chem = CALSARIX.Draw.Chemistry.IO;  // Dont terminate your namespaces with "."
using Contracts = System.Diagnostics.Contracts;

namespace CALSARIX.Draw.Chemistry.IO {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never), Serializable()]
    public class MoleculeReaderSketchFile : Chem.SkPack {
        internal MoleculeReaderSketchFile(IPTableHolder pth)
            : base(pth) {
        }


        public int ReadSketchFile(Molecule mol, MolGenericArrayReader inFK, int fileType, out string pref) {
            // An out parameter must be assigned on every path, so pref stays empty when the type
            // isn't binary.
            pref = String.Empty;
            if (fileType == 2)  // binary
            {
                // The cast through object throws if inFK is not a MolByteArrayReader.
                MolByteArrayReader fk = (MolByteArrayReader)(object)inFK;
                return readBinarySketchFile(mol, fk, out pref);
            }
            else
                return 0;
        }
        public int ReadSketchFile(Molecule mol, MolGenericArrayReader inFK, int fileType) {

            if (fileType == 2)  // binary
            {
                MolByteArrayReader fk = (MolByteArrayReader)(object)inFK;
                return readBinarySketchFile(mol, fk);
            }
            else
                return 0;
        }
    }
}
