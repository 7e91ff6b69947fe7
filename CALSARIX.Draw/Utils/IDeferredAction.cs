using System.ComponentModel;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// An action packaged to run later through DoIt.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public interface IDeferredAction
    {
        void DoIt();
    }
}
