/*
 * Removes every child of the editor's molecule as one undoable step, then shrinks the selection,
 * redraws and hides the formatting toolbar. A null or empty molecule is left untouched.
 */
using System;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
  /// <summary>
  /// Clear Molecule
  /// was: ACTION_EDITOR_CLEARALL
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ClearAllAction : EditorAction
  {
    public ClearAllAction(GenericEditorModule editor, Widget w) : base(editor, w)
    {
    }

    public override void ActionPerformed(object sender, System.EventArgs action)
    {
      if (Editor.Molecule != null && (!Editor.Molecule.IsEmpty()))
      {
        Editor.BeginUndoBlock("Clear All");

        // Delete all children indirectly by clearing all children of the molecule.
        if (Editor.Molecule.BondCount > 0)
          Bond.DisableMaySplitFragment = true;
        Editor.Molecule.DestroyAllChildren();
        // Reset unconditionally because the flag lives on the Bond type and would otherwise stay
        // in effect for later bond deletions.
        Bond.DisableMaySplitFragment = false;
        Editor.EndUndoBlock();
        Editor.DrawingPanel.RendererCanvas.LessSelection();
        Editor.Renderer.Refresh();

        // formatting toolbar
        Editor.HideFormattingToolbar();
      }
    }
  }
}
