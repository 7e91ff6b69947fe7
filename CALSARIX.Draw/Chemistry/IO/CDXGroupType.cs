/*
 * Names four group kinds with fixed integer codes 0 through 3.
 */
namespace CALSARIX.Draw.Chemistry.IO
{
	/// <summary>
	/// </summary>
	internal enum CDXGroupType
	{
		Fragment = 0,
		Group = 1,
		Table = 2,
		Page = 3
	}
}
