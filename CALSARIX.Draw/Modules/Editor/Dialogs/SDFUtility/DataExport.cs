/*
 * The flags are powers of two, so export sources combine bitwise; for example, 2|8 = 10 selects
 * SDFileData and DrawCalcData.
 */
using System;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    [Flags]
    public enum DataExport
    {
        SelectedRows = 1,
        SDFileData = 2,
        DGServiceData = 4,
        DrawCalcData = 8
    }
}
