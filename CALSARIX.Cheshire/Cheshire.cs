/*
 * Declares event arguments carrying one string, plus an empty class with no public constructor.
 */
namespace CALSARIX.Cheshire
{
    using System;

    public class CheshireEventArgs : EventArgs
    {
        public string eventData;

        internal CheshireEventArgs(string eventData)
        {
            this.eventData = eventData;
        }
    }

    public class LockType
    {
        /// <summary>
        /// Internal, so only this assembly creates instances.
        /// </summary>
        internal LockType()
        {
        }
    }
}
