/*
 * Bond tool preset to the single bond type; the constructor only forwards the editor and widget to
 * the base bond tool.
 */
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;

namespace CALSARIX.Draw.Modules.Editor.Tools
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class SingleBondTool : BondTool
    {
        public SingleBondTool(GenericEditorModule editor, Widget w)
            : base(Bond.BondTypeEnum.SINGLE, editor, w)
        {
        }
    }
}
