/*
 * Declares delete support: a check on whether deletion is possible, and a delete that takes a
 * DeleteAction.
 */
namespace CALSARIX.Draw.Modules.Editor.Actions
{
    public interface IDeleteSupport
    {
        bool CanDelete();

        bool Delete(DeleteAction action);
    }
}
