namespace CALSARIX.Draw
{
	/// <summary>
	/// Specifies the style of an ArrowStyle object.
	/// </summary>
	public enum ArrowStyleType
	{
		Empty = 0,

		FilledTriangle,
		OpenTriangle,
		OpenAngle,
		FilledBow,
		OpenBow,
		/// <summary>
		/// Values jump from OpenBow (5) to 10, so 6 to 9 are never used by this enum.
		/// </summary>
		FilledHalfBow = 10,
		FilledHalfTriangle,
		OpenHalfBow,
		OpenHalfTriangle,
		OpenHalfAngle,
		Block,
		FilledBlock,
		OpenBlock,
		Cross,
	}
}
