using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Undo;

namespace CALSARIX.Draw.Modules.Editor
{
    /// <summary>The replacement of the editor's whole molecule (e.g. by a clean or a load): undo puts the old one back.</summary>
    public class SetMoleculeUndoableEdit : AbstractUndoableEdit
    {
        readonly EditorModule _editor;
        readonly Molecule _old, _new;

        public SetMoleculeUndoableEdit(EditorModule editor, Molecule oldMolecule, Molecule newMolecule)
        {
            _editor = editor; _old = oldMolecule; _new = newMolecule;
            PresentationName = "change structure";
        }

        public override void Undo() { Swap(_old); }
        public override void Redo() { Swap(_new); }

        void Swap(Molecule m)
        {
            if (_editor == null || m == null) return;
            bool running = _editor.UndoManager != null && _editor.UndoManager.Running;
            // the view is kept, so the structure put back shows where it was drawn
            bool neverReset = _editor.Renderer.NeverResetOnAddMolecule;
            _editor.Renderer.NeverResetOnAddMolecule = true;
            if (_editor.UndoManager != null) _editor.UndoManager.Running = false;
            try { _editor.Molecule = m; }
            finally { if (_editor.UndoManager != null) _editor.UndoManager.Running = running; _editor.Renderer.NeverResetOnAddMolecule = neverReset; }
            _editor.Refresh();
        }
    }
}
