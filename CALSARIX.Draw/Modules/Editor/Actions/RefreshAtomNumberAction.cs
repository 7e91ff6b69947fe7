/*
 * Renumbers every atom of the drawing from 1 to n in list order and turns number display on, all
 * inside one undo block. The command is enabled by CanPerformAction in two cases. The first is
 * when number display is on (or the host is embedding) and some non-ring atom is not showing its
 * number. The second is when the canvas's MaxAtomNumberInUse exceeds the atom count after
 * deletions. It is disabled while a sequence tool is active and either an abbreviation is
 * collapsed or the sequence view is shown.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    /// <summary>
    /// Reset Atom Numbers
    /// </summary>
    public class RefreshAtomNumberAction : EditorAction, IMenuPopupListener
    {

        #region Construction

        private ToolStripMenuItem menuItem;
        /// <summary>
        /// Construction
        /// </summary>
        public RefreshAtomNumberAction(GenericEditorModule Editor, Widget w) : base(Editor, w)
        {
            
        }
        #endregion

        #region Public Methods
        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            // The same check that drives the menu also guards the action, so a direct call
            // renumbers only when the menu would be enabled.
            if (CanPerformAction())
            {
                // Renumbering and the refresh share one undo block, so a single undo restores the
                // earlier numbers.
                Editor.BeginUndoBlock("Atom Number Refresh");
                DisplayAtomNumbers(Editor.Molecule);
                Editor.RefreshStructure();
                Editor.EndUndoBlock("Atom Number Refresh");
            }
        }

        //
        // Turn on atom numbers
        //

        /// <summary>
        /// Display Atom Numbers
        /// </summary>
        private void DisplayAtomNumbers(Molecule molecule)
        {
            //
            // Reset the editor’s high water mark.
            //

            Editor.DrawingPanel.RendererCanvas.MaxAtomNumberInUse = 0;

            // Numbers follow the order of Atoms, and after the loop MaxAtomNumberInUse equals the
            // atom count. Example: 5 atoms become 1 to 5 and the mark is 5; deleting one atom
            // later leaves a mark of 5 over 4 atoms, which HasAnyAtomsDeleted detects.
            for (int index = 0; index < molecule.Atoms.Count; index++)
            {
                Atom atom = (Atom)molecule.Atoms[index];

                atom.Number = index + 1;
                atom.DisplayNumber = true;

                Editor.DrawingPanel.RendererCanvas.MaxAtomNumberInUse++;
            }

            Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = true;
        }

        #endregion

        #region UI Update
        public ToolStripMenuItem MenuItem
        {
            get { return menuItem; }
            set { menuItem = value; }
        }

        public void MenuPopup(object sender, EventArgs e)
        {
            //
            // Dynamic command enabling
            //
            MenuItem.Enabled = CanPerformAction();
        }

        private bool CanPerformAction()
        {
            bool retValue = false;
            try
            {
                // If display atom number option is not set already and there are atoms to be numbered return true.
                if (Editor.MoleculeHasContents && !string.IsNullOrEmpty(Editor.MolfileString))
                {
                    //
                    // Ensure that not all atoms have display number flags set.
                    //
                    if (HasNumberDisplayForAnyAtoms())
                    {
                        retValue = true;
                    }

                    //
                    // Ensure that some atoms have been deleted.
                    //
                    else if (HasAnyAtomsDeleted ())
                    {
                        retValue = true;
                    }
                }

                // Disable menu when sequence tool is active
                if (Editor.GetSequenceToolIfActive() != null && FragHasAnyAbbreviation())
                {
                    retValue = false;
                    return retValue;
                }
                else if (Editor.GetSequenceToolIfActive() != null && Editor.Renderer.prefs.ShowSequenceView)
                {
                    retValue = false;
                    return retValue;
                }
            }
            catch
            {
                retValue = false;
            }

            return retValue;
        }

        /// <summary>
        ///  Check if any Fragment in Canvas has a Abbreviation
        /// </summary>
        private bool FragHasAnyAbbreviation()
        {
            ArrayList nodeList = Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
            if (nodeList != null)
            {
                foreach (Fragment frag in nodeList)
                {
                    if (frag.Sgroups != null)
                    {
                        foreach (Sgroup sg in frag.Sgroups)
                        {
                            // In the molfile Sgroup model, a SUP (superatom) group that is not
                            // expanded is shown as a collapsed abbreviation.
                            if (sg.Type == "SUP" && (!sg.ExpandedFlag))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region Private Methods
        private bool HasAnyAtomsDeleted()
        {
            // Returns true only while numbers are displayed and the high-water mark set during
            // renumbering is above the current atom count.
            if (Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber &&
                Editor.DrawingPanel.RendererCanvas.MaxAtomNumberInUse > Editor.Molecule.Atoms.Count)
            {
                return true;
            }
            return false;
        }

        private bool HasNumberDisplayForAnyAtoms()
        {
            // The Integrator cast is evaluated only when display is off, and an exception there is
            // caught by CanPerformAction, which disables the command. Ring atoms are ignored when
            // looking for an atom whose number is hidden.
            if (Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber ||
                (Editor.Integrator as CALSARIX.Draw.Editor.DrawApp).IsEmbedding)
            {
                for (int index = 0; index < Editor.Molecule.Atoms.Count; index++)
                {
                    Atom atom = (Atom)Editor.Molecule.Atoms[index];
                    if (atom != null && !atom.DisplayNumber && !atom.Ring_Atom)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
