
/*
 * Makes this dynamic menu entry run the save-structure-as action by assigning it to the inherited
 * action field.
 */
namespace CALSARIX.Draw.Modules.Editor.Actions
{

    public class DynamicMenuSaveStructureAsToCloud : DynamicMenuIOFromCloud
    {
        public DynamicMenuSaveStructureAsToCloud(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
            action = new SaveStructureAsAction(editor, w);
        }
    }

}
