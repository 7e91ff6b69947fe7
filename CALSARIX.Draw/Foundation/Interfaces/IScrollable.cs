// BaseFactories

using System.Linq;

namespace CALSARIX.Draw.Foundation.Interfaces
{
	/// <summary>Scrollable object interface. For example, CViewManager inherits from this interface.
	/// </summary>
	public interface IScrollable
	{
		/// <summary>Adjust scroll bars if needed.
		/// </summary>
		void AdjustScrollBarsIfNeeded();
	}
}
