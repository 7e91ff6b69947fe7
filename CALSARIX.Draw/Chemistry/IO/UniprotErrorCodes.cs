namespace CALSARIX.Draw.Chemistry.IO
{
	public enum UniprotErrorCodes
	{
		/// <summary>
		/// Success is 0 even though it is listed after Unknown.
		/// </summary>
		Unknown = 1 /* unknown reason */
		,
		Success = 0 /* Everything worked */
		,
		InvalidFormat = 2 /* Not in valid UniProtkb fasta format */
	}
}
