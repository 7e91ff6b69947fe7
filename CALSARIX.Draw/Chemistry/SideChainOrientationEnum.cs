/*
 * Four side-chain orientation values with fixed codes 0 through 3.
 */
namespace CALSARIX.Draw.Chemistry
{
	internal enum SideChainOrientationEnum
	{
		UP = 0,
		ALTERNATE = 1,
		DOWN = 2,
		NONE = 3
	}
}
