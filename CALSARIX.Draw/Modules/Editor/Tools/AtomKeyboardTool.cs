#if !__IOS__
using System.Windows.Forms;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    public class AtomKeyboardTool : KeyboardTool
    {
        public AtomKeyboardTool(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        public override bool ObjectEntered(MouseEventArgs e, CanvasObject canvasObject)
        {
            Sgroup sg = canvasObject.GetRenderedSgroup();
            if (sg != null) 
            {
                return false;
            }
            Atom renderedAtom = canvasObject.GetRenderedAtom();
            if (renderedAtom != null  && renderedAtom.MultiEndAtom)
            {
                canvasObject.Highlight = false;
                return true;
            }
            return base.ObjectEntered(e, canvasObject);
        }
    }
}
#endif
