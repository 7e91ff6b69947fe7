namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Specifies the alignment of a text in the TextValue widget.
	/// </summary>
	public enum TextAlignType
	{
		/// <summary>
		/// Empty (0) is the default value of this enum.
		/// </summary>
		Empty = 0,
		Center,
		Left,
		Right,
		alignGeneral = Empty, alignCenter = Center, alignLeft = Left, alignRight = Right, CENTER = Center, LEFT = Left, RIGHT = Right, // renderer names
	}
}
