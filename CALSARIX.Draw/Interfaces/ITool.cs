/*
 * Declares an editor tool that is initialised with an IEditor, notified when it is selected or
 * unselected, and invoked on a chem object with mouse data.
 */
using System;
using System.Windows.Forms;
using CALSARIX.Draw;

namespace CALSARIX.Draw.Interfaces
{
    public interface ITool
    {
        void Init(IEditor editor);
        bool ToolInvoked(IChemObject chemObject, MouseEventArgs eventArgs);
        Type[] Targets { get; }
        void ToolSelected();
        void ToolUnselected();
    }
}
