/*
 * Opens the reagents editor dialog inside one undo block. When the user confirms, it rearranges
 * the reaction around its arrow and redraws the structure. ActionPerformed picks the dialog
 * constructor from the pickedFragment and IsDragDrop fields. It then disposes the dialog and
 * clears those fields, so the next run starts without them.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    #region Class ReagentAction
    [EditorBrowsable(EditorBrowsableState.Never)]
    /// <summary>
    /// Reagent Action Class.
    /// </summary>
    public class ReagentAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Reused if still alive and not disposed, otherwise recreated; it is disposed and cleared
        /// at the end of each run.
        /// </summary>
        private CALSARIX.Draw.Modules.Editor.Dialogs.ReagentsEditor reagentsEditor;
        /// <summary>
        /// The fragment to edit, and how it arrived, are read when choosing the dialog constructor
        /// and reset after every run.
        /// </summary>
        internal Fragment pickedFragment = null;
        internal Molecule currentMolecule = null;
        internal bool IsDragDrop = false;
        private ToolStripMenuItem menuItem;

        #region Constructor & Initialize Method
        /// <summary>
        /// Non Widget Class Constructor.
        /// </summary>
        /// <param name="editor"></param>
        /// <param name="w"></param>
        public ReagentAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }
        #endregion

        #region Method: void ActionPerformed(object sender, EventArgs e)
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // Begun before any dialog appears, so every change made through it falls into one undo
            // step. The block is closed at the end whether or not the user confirmed.
            this.Editor.BeginUndoBlock("Reagent Action");
            this.Editor.HideFormattingToolbar();

            if (reagentsEditor == null || reagentsEditor.IsDisposed)
            {
                // No fragment opens an empty editor. A dropped fragment is passed on its own. A
                // picked fragment outside drag and drop also passes its ReagentIndex.
                if (pickedFragment == null)
                {
                    reagentsEditor = new CALSARIX.Draw.Modules.Editor.Dialogs.ReagentsEditor(this.Editor);
                }
                else if ((pickedFragment != null) && (IsDragDrop == true))
                {
                    reagentsEditor = new CALSARIX.Draw.Modules.Editor.Dialogs.ReagentsEditor(this.Editor, pickedFragment);
                }
                else
                {
                    reagentsEditor = new CALSARIX.Draw.Modules.Editor.Dialogs.ReagentsEditor(this.Editor, pickedFragment, pickedFragment.ReagentIndex);
                }
            }

            // Only OK triggers the layout work; any other result goes straight to cleanup.
            if (reagentsEditor.ShowDialog(this.Editor.Integrator as Form) == DialogResult.OK)
            {


                // Get the current molecule.
                currentMolecule = this.Editor.Molecule;
                if (currentMolecule != null)
                {
                    // Rearrange any reaction fragments.
                    ReactionArrow reactionArrow = (ReactionArrow)currentMolecule.GetChild(ReactionArrow.OTYPE);
                    if (reactionArrow != null)
                    {
                        // The arrow rearranges the molecule's reaction fragments, and Layout is
                        // set so the reaction is laid out again. Without an arrow this step is
                        // skipped.
                        reactionArrow.RearrangeReaction(currentMolecule);
                        reactionArrow.Layout = true;
                    }

                    this.Editor.Renderer.UpdateContents();
                    this.Editor.AdjustStructureToDocument(currentMolecule, true, false); // Adjust shown structure to const (center the structure).


                    this.Editor.Renderer.Refresh();
                }
            }
            if (reagentsEditor != null)
            {
                // Clears the selection and the per-run state after the dialog closes, whatever its
                // result.
                this.Editor.UnselectAll();
                reagentsEditor.Dispose();
                pickedFragment = null;
                currentMolecule = null;
                reagentsEditor = null;
                IsDragDrop = false;
            }
            // Close undo block and record it.
            this.Editor.EndUndoBlock();
        }
        #endregion

        #region MenuPopup

        public void MenuPopup(object sender, EventArgs e)
        {
            // Disabled unconditionally each time the menu opens.
            MenuItem.Enabled = false;
        }
        #endregion

        public ToolStripMenuItem MenuItem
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
    }
    #endregion
}
