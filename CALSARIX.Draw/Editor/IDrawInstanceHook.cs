/*
 * Contract for a hook that creates the DrawApp, activates, closes and releases it, and handles
 * editing finished or canceled.
 */
namespace CALSARIX.Draw.Editor {
	public interface IDrawInstanceHook {
		DrawApp InitDrawApp();
		bool Activate();
		void Close();
		void ReleaseHook();
		bool OnEditingCanceled();
		bool OnEditingFinished(object[] parms);
		bool CalledFromPowerpoint();
	}
}
