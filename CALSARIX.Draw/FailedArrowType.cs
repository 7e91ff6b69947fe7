namespace CALSARIX.Draw
{
	/// <summary>
	/// Specifies the failed arrow type of an FailedArrow object.
	/// </summary>
	public enum FailedArrowType
	{
		None = 0,
		/// <summary>
		/// Cross is the only mark defined for a failed arrow.
		/// </summary>
		Cross
	}
}
