/*
 * Declares init, re-init and cleanup hooks, where both init methods report success as a bool.
 */
namespace CALSARIX.Draw.Interfaces
{
    public interface IInitCleanupHolder
    {
        bool Init ();
        bool ReInit ();
        void CleanUp ();
    }
}
