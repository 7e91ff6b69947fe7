/*
 * Enumerates result codes for IO operations, including a bad file header.
 */
namespace CALSARIX.Draw.Chemistry.IO
{
    public enum ErrorCodes
    {
        /// <summary>
        /// Being first, Unknown is the enum's default zero value.
        /// </summary>
        Unknown,

        Success,

        WrongFileHeader
    }
}
