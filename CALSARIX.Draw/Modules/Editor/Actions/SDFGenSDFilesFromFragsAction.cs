/*
 * Menu action that checks the canvas for drawn, non-reaction content, then hands the editor to a
 * FragmentsToSDF utility to process the canvas fragments. MenuPopup enables the item from the tab,
 * empty and contents checks; ActionPerformed repeats those checks with a message, then screens the
 * selection or whole drawing for reactions before running the utility.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SDFGenSDFilesFromFragsAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Must be assigned through MenuItem before MenuPopup runs, since MenuPopup writes its
        /// Enabled flag directly.
        /// </summary>
        ToolStripMenuItem menuItem;

        public SDFGenSDFilesFromFragsAction(GenericEditorModule editor, Widget w) : base(editor, w)
        {
        }

        /// <summary>
        /// Execute an SDF generation action
        /// </summary>
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            // The same conditions drive MenuPopup's enabling, so this message only shows when
            // invoked another way.
            if (!Editor.HasTabs || Editor.IsEmpty || !Editor.MoleculeHasContents)
            {
                MessageBox.Show("Draw a valid structure in main canvas and try again!", "Empty Canvas...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A selection is rejected if it holds a reaction fragment, arrow or plus sign; without
            // a selection the whole drawing is checked.
            if (Editor.Selection.Count > 0)
            {
                bool hasReaction = false;
                // The first reaction object found ends the scan; entries that are not
                // ChemGraphicsObject become null and are passed over.
                foreach (object obj in Editor.Selection)
                {
                    var chemObj = obj as ChemGraphicsObject;
                    // A fragment that is not a reaction hits continue, so the arrow and plus test
                    // below only sees non-fragment objects.
                    if (chemObj != null && chemObj is Fragment)
                    {
                        if ((chemObj as Fragment).IsReaction())
                        {
                            hasReaction = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    if (chemObj != null)
                    {
                        if (chemObj is ReactionArrow || chemObj is ReactionPlus)
                        {
                            hasReaction = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                if (hasReaction)
                {
                    MessageBox.Show("Reactions are not supported!", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            else
            {
                // Without a selection, the molecule's own IsReaction result decides the whole
                // drawing.
                if (Editor.Molecule.IsReaction())
                {
                    MessageBox.Show("Reactions are not supported!", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }

            // Reached only after every check passes; the utility receives the editor itself, not
            // the checked selection.
            FragmentsToSDF utility = new FragmentsToSDF(Editor);
            utility.ProcessFragmentsInCanvas();
        }

        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            MenuItem.Enabled = Editor.HasTabs && !Editor.IsEmpty && Editor.MoleculeHasContents;
        }
    }
}
