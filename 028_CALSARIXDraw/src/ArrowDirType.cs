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
		None = No,
		AtFirst,
		AtSecond,
		AtBoth,
		Equilibrium,
		HalfEquilibrium,
		MarkReaction,
		POINTHEAD = AtFirst, POINTTAIL = AtSecond, RETROSYNTH = AtBoth, REVERSIBLE = Equilibrium, EQUILIBRIUM = HalfEquilibrium, EITHER = AtFirst, START = AtSecond, END = AtBoth, RIGHT = Equilibrium, NOTEITHER = HalfEquilibrium, // 029 renderer names, by the arrow heads each draws
	}
}
