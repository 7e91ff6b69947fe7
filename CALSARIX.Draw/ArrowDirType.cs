namespace CALSARIX.Draw
{
	/// <summary>
	/// Specifies the arrow direction type of an ArrowDir object.
	/// </summary>
	public enum ArrowDirType
	{
		/// <summary>
		/// No means no arrow head is drawn.
		/// </summary>
		No = 0,
		AtFirst,
		AtSecond,
		AtBoth,
		Equilibrium,
		HalfEquilibrium,
		MarkReaction
	}
}
