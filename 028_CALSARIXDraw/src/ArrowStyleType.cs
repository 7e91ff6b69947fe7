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
		FILLEDSTEREO = FilledBow, TWOFILLED = FilledBow, FILLED = OpenBow, HASHED = FilledTriangle, ONEFILLED = FilledTriangle, OPENSTEREO = OpenTriangle, UNFILLED = OpenTriangle, FULLHEAD = OpenAngle, SHORTFILLED = OpenAngle, SNAGGED = FilledHalfBow, BOLDTWOFILLED = FilledHalfBow, SCISSORS = FilledHalfTriangle, BOLDTWOUNFILLED = FilledHalfTriangle, DASHES = OpenHalfBow, BOLDFILLED = OpenHalfBow, STRUT = OpenHalfTriangle, BOLDUNFILLED = OpenHalfTriangle, FILLEDFULLHEAD = OpenHalfAngle, BOLDSHORTFILLED = OpenHalfAngle, HIGHSTRUT = Block, DOUBLE_WITH_SHAFT = Block, NONE = FilledBlock, DOUBLE = FilledBlock, LOWSTRUT = OpenBlock, DOUBLE_SLASHED = OpenBlock, // 029 renderer names, by the head each draws
	}
}
