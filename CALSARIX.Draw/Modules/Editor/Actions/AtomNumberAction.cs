/*
 * Controls atom numbering for the editor's molecule. MenuPopup decides whether the menu item is
 * enabled and whether it reads Display or Clear, and ActionPerformed acts on whichever text the
 * item shows. Displaying numbers the atoms 1..n in list order and sets the canvas
 * DisplayAtomNumber flag; clearing sets them to 0 and resets the flag. The menu text is the state
 * the two methods share, so each path that changes numbering also rewrites the text to offer the
 * opposite action next. In sequence mode the item is disabled, and collapsed superatom
 * abbreviations cause existing numbers to be cleared when the menu opens.
 */
using System;
using System.ComponentModel;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Editor;
using System.Windows.Forms;
using System.Collections;

namespace CALSARIX.Draw.Modules.Editor.Actions
{

    //-----------------
    // AtomNumberAction
    //-----------------
    
    public class AtomNumberAction : EditorAction, IMenuPopupListener
    {

        #region MenuPopup support

        // private members
        private ToolStripMenuItem menuItem;

        // properties
        public ToolStripMenuItem MenuItem
        {
            get
            {
                return this.menuItem;
            }
            set
            {
                this.menuItem = value;
            }
        }


        // menu popup called when
        // user clicks on edit
        public void MenuPopup(object sender, EventArgs e)
        {
            // Starts disabled so that any early return or exception below leaves the item
            // unusable; it is enabled only at the molfile check further down.
            this.MenuItem.Enabled = false;

            try
            {
                if (this.Editor.IsEmpty || !this.Editor.HasTabs)
                {
                    this.MenuItem.Text = AtomNumberAction.DisplayMenuText;
                    this.MenuItem.Enabled = false;
                    return;
                }

                //Number Atoms should be disabled in Sequence Mode

                if (this.Editor.GetSequenceToolIfActive() != null && FragHasAnyAbbreviation())
                {
                    ClearAtomNumbers(this.Editor.Molecule);
                    this.MenuItem.Text = AtomNumberAction.DisplayMenuText;
                    this.MenuItem.Enabled = false;
                    return;
                }
                else if (this.Editor.GetSequenceToolIfActive() != null && this.Editor.Renderer.prefs.ShowSequenceView)
                {
                    this.MenuItem.Text = AtomNumberAction.DisplayMenuText;
                    this.MenuItem.Enabled = false;
                    return;
                }

                // An empty molecule turns off the canvas flag and offers Display, but the item
                // stays disabled.
                if (this.Editor.MoleculeHasContents)
                {

                    // The item becomes clickable only when the molecule also serializes to a
                    // non-empty molfile string.
                    if (!String.IsNullOrEmpty(this.Editor.MolfileString))
                    {
                        this.menuItem.Enabled = true;
                    }
                }
                else
                {
                    this.Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = false;
                    this.MenuItem.Text = AtomNumberAction.DisplayMenuText;
                    return;
                }

                // Chooses the label that ActionPerformed will act on: Clear when some atom still
                // shows its number, otherwise Display, with the canvas flag reset to match the
                // atoms.
                if (this.HasNumberDisplayForAnyAtoms())
                {
                    this.MenuItem.Text = AtomNumberAction.ClearMenuText;
                }
                else
                {
                    this.Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = false;
                    this.MenuItem.Text = AtomNumberAction.DisplayMenuText;
                }
            }
            catch { this.MenuItem.Enabled = false; }
        }
        #endregion


        #region Constructors

        public AtomNumberAction(GenericEditorModule Editor, Widget w) : base(Editor, w) { }
        #endregion

        #region Event handling
        private const string ClearMenuText = "Clear Atom Numbers";
       
        private const string DisplayMenuText = "Display Atom Numbers";

        // called when the user selects
        // one of the actions
        public override void ActionPerformed(object sender, EventArgs e)
        {
            // A sender equal to the string "ForceAction" numbers the atoms regardless of the menu
            // text and without opening an undo block.
            if (sender != null && sender as string == "ForceAction")
            {
                this.DisplayAtomNumbers(this.Editor.Molecule);
                this.Editor.RefreshStructure();
                return;
            }

            // The menu text decides the action, so it must have been set by MenuPopup or by an
            // earlier numbering call; any other text does nothing.
            string text = this.MenuItem.Text;
            if (text == AtomNumberAction.DisplayMenuText)
            {
                // The numbering is wrapped in an undo block named "Atom Numbering" so that it can
                // be undone as one step.
                this.Editor.BeginUndoBlock("Atom Numbering");
                this.DisplayAtomNumbers(this.Editor.Molecule);
                this.Editor.RefreshStructure();
                this.Editor.EndUndoBlock("Atom Numbering");
                
                return;
            }
            else if (text == AtomNumberAction.ClearMenuText)
            {
                this.ClearAtomNumbers(this.Editor.Molecule);
                this.Editor.RefreshStructure();
                return;
            }
        }

        #endregion

        #region Other AtomNumber actions

        private void ClearAtomNumbers(CALSARIX.Draw.Chemistry.Molecule molecule)
        {
            // Sets every atom to number 0 with display off, then switches the menu back to
            // offering Display.
            for (int k = 0; k < molecule.Atoms.Count; k++)
            {                
                Atom atom = (Atom) molecule.Atoms[k];
                atom.Number = 0;
                atom.DisplayNumber = false;
                              
            }
            this.Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = false;
            this.MenuItem.Text = AtomNumberAction.DisplayMenuText;
        }


        private void DisplayAtomNumbers(CALSARIX.Draw.Chemistry.Molecule molecule)
        {

            // Numbers follow the order of molecule.Atoms, starting at 1, and MaxAtomNumberInUse is
            // recounted from 0 so it ends equal to the atom count; with three atoms they get 1, 2
            // and 3 and the maximum is 3.
            this.Editor.DrawingPanel.RendererCanvas.MaxAtomNumberInUse = 0;
            for (int k = 0; k < molecule.Atoms.Count; k++)
            {
                
                Atom atom = (Atom) molecule.Atoms[k];
                atom.Number = k + 1;
                atom.DisplayNumber = true;
                this.Editor.DrawingPanel.RendererCanvas.MaxAtomNumberInUse += 1;

            }

            this.Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber = true;
            this.MenuItem.Text = AtomNumberAction.ClearMenuText;
        }


        /// <summary>
        /// Determine if at least one atom in the editor's molecule
        /// has its number displayed
        /// </summary>
        private bool HasNumberDisplayForAnyAtoms()
        {
            // Atoms are scanned only when the canvas flag is on or the integrator is an embedding
            // DrawApp; otherwise the result is false even if atoms carry DisplayNumber.
            if (this.Editor.DrawingPanel.RendererCanvas.DisplayAtomNumber || (this.Editor.Integrator as DrawApp).IsEmbedding)
            {
                for (int k = 0; k < this.Editor.Molecule.Atoms.Count; k++)
                {
                    
                    Atom atom = (Atom) this.Editor.Molecule.Atoms[k];
                    if (atom != null && atom.DisplayNumber == true)
                        return true;
                }
            }
            return false;
        }

        //Number Atoms should be disabled in Sequence Mode
        private bool FragHasAnyAbbreviation()
        {
            // Returns true on the first fragment S-group of type SUP (superatom) whose
            // ExpandedFlag is false, that is an abbreviation shown collapsed; a null child list or
            // null Sgroups counts as none.
            ArrayList children = this.Editor.Molecule.GetChildrenOfType(Fragment.OTYPE);
            if (children != null)
            {

                foreach (Fragment frag in children)
                {
                    if (frag.Sgroups != null)
                    {

                        foreach (Sgroup sg in frag.Sgroups)
                        {
                            if (sg.Type == "SUP")
                            {
                                if (!sg.ExpandedFlag)
                                {
                                    return true;
                                }
                            }
                        }

                    }
                }

            }
            return false;
        }
        #endregion
    }
}
