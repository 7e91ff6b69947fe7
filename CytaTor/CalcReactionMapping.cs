// CalcReactionMapping.cs
// CalcReactionMapping class (base of PPCalcReactionMapping, written from its overrides)

using System;

namespace CytaTor
{
    /// <summary>
    /// Abstract atom-atom mapping calculator for reactions.
    /// </summary>
    public abstract class CalcReactionMapping : IDisposable
    {
        // Codes of the native engine, passed across as ints; the repo names none of their members.
        public enum MappingMode { }

        public abstract void Dispose();
        public abstract void CalcReactionMappings(Reaction rxn, int mappingTime, int maxTimePerMCSSCall);
        public abstract void SetReactionTemplatesPath(String templatesPath);
        public abstract void SetMappingMode(MappingMode mode);
    }
}
