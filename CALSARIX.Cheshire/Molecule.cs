/*
 * Wraps a chemical-object string, tagged with the base MOLECULE type.
 */
using System;

namespace CALSARIX.Cheshire
{
    [Serializable]
    public class Molecule : ChemicalObject
    {
        public Molecule(string chemObjString) : base(ChemicalObject.ChemicalType.MOLECULE, chemObjString) { }
    }
}
