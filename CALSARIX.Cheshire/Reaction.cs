/*
 * Wraps a chemical-object string, tagged with the base REACTION type.
 */
using System;

namespace CALSARIX.Cheshire
{
    [Serializable]
    public class Reaction : ChemicalObject
    {
        public Reaction(string chemObjString) : base(ChemicalObject.ChemicalType.REACTION, chemObjString) { }
    }
}
