using System;

namespace CALSARIX.Cheshire
{
    /// <summary>
    /// Raised by the Cheshire classes when a structure text is refused or the engine fails.
    /// </summary>
    [Serializable]
    public class CheshireException : Exception
    {
        public CheshireException(string message) : base(message) { }
    }
}
