/*
 * Pairs a code string with its definition, storing both in assembly-internal fields.
 */
using System;

namespace CALSARIX.Cheshire
{
    [Serializable]
    public class EnvironmentObject
    {
        internal string code;
        internal string definition;

        public EnvironmentObject(string code, string definition)
        {
            this.code = code;
            this.definition = definition;
        }
    }
}
