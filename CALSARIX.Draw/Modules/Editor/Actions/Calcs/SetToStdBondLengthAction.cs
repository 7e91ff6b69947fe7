/*
 * Replaces the editor molecule with the result of RunScript, only when EditorCheshireAccess
 * reports CleanIsInitializedInstance, and under a wait cursor. RunAction refreshes all cached
 * canvas data first, then swaps in any different molecule as a single undoable edit.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions.Calcs
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SetToStdBondLengthAction : CleanAction
	{
		#region Constructors
		public SetToStdBondLengthAction (GenericEditorModule editor, Widget w) : base (editor, w)
		{
		}
		#endregion Constructors

		#region Methods
		public override void ActionPerformed (object editor, System.EventArgs action)
		{
            if (Editor.EditorCheshireAccess.CleanIsInitializedInstance)
            {
                Molecule mol = Editor.Molecule;
                using (new CWaitCursor())
                    RunAction(mol);
            }
		}

        protected void RunAction(Molecule mol)
        {
            // Update cache as it is not updated by the clean.
            Editor.DrawingPanel.RendererCanvas.UpdateCachedData_All();
            ArrayList paramList;
            Molecule molecule = RunScript(mol, out paramList);

            // A null result or the same instance means there is nothing to swap, so no undo entry
            // is made.
            if (molecule != null && mol != molecule)
            {
                // Reset transform now, if desired, since clean has already occurred.
                bool never = Editor.Renderer.NeverResetOnAddMolecule;
                // NeverResetOnAddMolecule is forced on while the new molecule is assigned, which
                // keeps the current view transform; the previous setting is then restored.
                Editor.Renderer.NeverResetOnAddMolecule = true;
                Editor.Molecule = molecule;
                Editor.Renderer.NeverResetOnAddMolecule = never;
                Editor.BeginUndoBlock("Set To Standard Bond Length");
                // The undo edit records both the old and the new molecule, so undo brings back the
                // structure from before the script ran.
                Editor.UndoManager.FireUndoableEdit(molecule, new SetMoleculeUndoableEdit(Editor, mol, Editor.Molecule));
                Editor.EndUndoBlock();
                Editor.Renderer.Refresh();
            }
        }
        #endregion Methods
	}
}
