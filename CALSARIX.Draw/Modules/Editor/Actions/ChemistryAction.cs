/*
 * Abstract base for editor actions that run a script through the editor's cheshire access object
 * against the current molfile, then replace the editor molecule with the result. Subclasses supply
 * script and displayOutput. While script is null, ActionPerformed does nothing. The replacement
 * keeps the old molecule's center and is recorded as one undo block. The menu item is enabled only
 * when there is chemistry to act on.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
  /// <summary>
  /// Performs a simple cheshire request and replaces the
  /// current molecule with the result.
  /// was: ACTION_EDITOR_CHEMISTRYACTION
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  abstract public class ChemistryAction : EditorAction, IMenuPopupListener
  {
    /// <summary>
    /// cheshire access object
    /// </summary>
    protected CheshireAccess cheshireaccess = null;
    /// <summary>
    /// cheshire script
    /// </summary>
    protected internal string script;
    /// <summary>
    /// When true, script output is shown in an OK/Cancel box, and Cancel discards the result.
    /// </summary>
    protected internal bool displayOutput = false;

    private System.Windows.Forms.ToolStripMenuItem menuItem;

    /// <summary>
    /// Creates a new Chemistry action
    /// </summary>
    /// <param name="editor"></param>
    /// <param name="w"></param>
    protected ChemistryAction(GenericEditorModule editor, Widget w) : base(editor, w)
    {
      if (cheshireaccess == null)
      {
        cheshireaccess = Editor.EditorCheshireAccess;
      }
    }

    public override void ActionPerformed(object editor, System.EventArgs action)
    {
      string res = string.Empty;

      if (script != null)
      {
        bool ok;
        System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.OK;

        // Setting the target, running the script and reading the target back happen under one
        // lock, so another user of the shared object cannot swap the target between steps.
        lock (cheshireaccess.SyncRootInstance)
        {
          ok = cheshireaccess.SetTargetInstance(Editor.MolfileString);
          if (ok)
          {
            ok = cheshireaccess.RunScriptInstance(script, out res);
            if (ok)
            {
              if (displayOutput)
              {
                result = System.Windows.Forms.MessageBox.Show(Editor.Integrator as System.Windows.Forms.Form,
                  res, Editor.Integrator.ApplicationName, 
                  MessageBoxButtons.OKCancel, 
                  MessageBoxIcon.Asterisk);
              }
              // On success, res is overwritten with the resulting target molfile. The displayed
              // output text is not parsed.
              res = cheshireaccess.GetTargetInstance();
            }
            else
            {
              // On script failure, res holds the text shown here, and no molecule change follows.
              System.Windows.Forms.MessageBox.Show(Editor.Integrator as System.Windows.Forms.Form, 
                res, Editor.Integrator.ApplicationName,
                MessageBoxButtons.OK,
                MessageBoxIcon.Exclamation);
            }
          }
        }
        // Replaces the molecule only if every step succeeded and the user did not cancel.
        if (ok && result == System.Windows.Forms.DialogResult.OK)
        {
          Molecule newmol = Editor.MolIO.ReadMoleculeFromString(res);
          Molecule oldmol = Editor.Molecule;
          Point3d oldcenter = Editor.Molecule.Center;

          if (Editor.Renderer.Preferences.PromptInvalidValence && newmol.AtomCount > 0)
            Editor.GetExceededValenceAtoms(newmol.Atoms);

          Editor.Molecule = newmol;
          Point3d newcenter = Editor.Molecule.Center;
          // The offset is the old center minus the new one. Example: old (5, 3), new (2, 1) gives
          // (3, 2), and translating by it puts the new molecule where the old one was.
          oldcenter.Subtract(newcenter);

          Editor.Molecule.Translate(oldcenter.x, oldcenter.y);

          Editor.BeginUndoBlock("Chemistry Action");

          // The edit holds both old and new molecules, so undo can restore the previous one.
          Editor.UndoManager.FireUndoableEdit(newmol, new SetMoleculeUndoableEdit(Editor, oldmol, Editor.Molecule));

          Editor.EndUndoBlock();
          Editor.Renderer.Refresh();
        }
      }
    }

    /// <summary>
    /// Gets or sets the menuitem of this action
    /// </summary>
    public System.Windows.Forms.ToolStripMenuItem MenuItem
    {
      get
      {
        return menuItem;
      }
      set
      {
        menuItem = value;
      }
    }

    /// <summary>
    /// With a selection, the item is enabled only when ChemistrySelected is true. Without one, the
    /// molecule must contain atoms. Virtual so subclasses can change the rule.
    /// </summary>
    public virtual void MenuPopup(object sender, System.EventArgs e)
    {
      bool moleculePresent = false;
      if ((Editor != null) && (Editor.Molecule != null) && !Editor.Molecule.IsEmpty())
      {
        if (Editor.Selection.Count > 0)
        {
          moleculePresent = Editor.ChemistrySelected();
        }
        else
        {
          ArrayList atoms = Editor.Molecule.Atoms;
          moleculePresent = (atoms != null) && (atoms.Count > 0);
        }
      }
      MenuItem.Enabled = moleculePresent;
    }
  }
}
