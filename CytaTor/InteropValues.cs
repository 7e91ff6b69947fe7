// InteropValues.cs
// Values shared by the P/Invoke declarations (written from their callers in PPGenTautomers)

using System.Runtime.InteropServices;

namespace CytaTor
{
    internal static class InteropValues
    {
        /// <summary>
        /// How the exception handle passed with each checked native call is marshalled: a 4-byte int.
        /// </summary>
        public const UnmanagedType CSOperationSuccessUnmanagedType = UnmanagedType.I4;

        /// <summary>
        /// Status returned by the checked (_JNA) native calls; zero means the call failed and the
        /// details are in the exception handle, as in the other PP classes.
        /// </summary>
        public enum CSOperationStatus
        {
            Failure = 0
        }
    }
}
