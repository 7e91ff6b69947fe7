/*
 * Wraps a periodic-table object in one shared instance and converts between integer atom types and
 * atom symbols by passing both lookups straight to that table.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Modules.Editor;

namespace CALSARIX.Draw.Editor.Facade
{
    public class ApiPTable
    {
        readonly PTable _ptable;

        private static ApiPTable _apiPtable;

		private ApiPTable(PTable ptable)
        {

            _ptable = ptable;
        }


        /// <summary>
        /// Only the first call's editor supplies the table; later calls ignore their argument and
        /// return the cached wrapper.
        /// </summary>
        internal static ApiPTable GetSingleton(EditorModule editor)
        {
            if (_apiPtable == null) _apiPtable = new ApiPTable(editor.EditorModulePtable);
            return _apiPtable;
        }

        public string GetAtomSymbolFromType(int atomType)
        {
            return _ptable.InstanceGetAtomSymbolFromType(atomType);
        }

        public int GetTypeFromAtomSymbol(string symbol)
        {
            return _ptable.InstanceGetAtomTypeFromSymbol(symbol);
        }
    }
}
