/*
 * Generates an IUPAC name for the selected part of the drawing, or for the whole molecule when
 * nothing is selected. The name is appended to the structure as text and, depending on a
 * preference, copied to the clipboard. MenuPopup enables the menu item only when there is
 * chemistry to name and the name converter reports itself available. ActionPerformed reports
 * conversion errors in a message box instead of letting them escape.
 */
using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DisplayIUPACNameAction : EditorAction, IMenuPopupListener
    {
        public DisplayIUPACNameAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override void ActionPerformed(object sender, EventArgs action)
        {
            Molecule molecule;

            ArrayList selection = Editor.Selection;
            // A null or empty selection falls back to the editor's whole molecule.
            if (selection != null && selection.Count > 0)
                molecule = Editor.GetSelectionAsMolecule(selection);
            else
                molecule = Editor.Molecule;

            if (molecule.IsEmpty() == false)
            {
                String name = null;

                try
                {
                    // Sequences are capped at 50 residues: 50 is still converted, while 51 shows
                    // the notice and returns without naming anything.
                    if (molecule.SequenceCount > 50)
                    {
                        MessageBox.Show((Editor.Integrator as System.Windows.Forms.Form), "Large Sequences (greater than 50 residues) are not supported.\nAction cancelled.", "Generate IUPAC Name", System.Windows.Forms.MessageBoxButtons.OK,
                                        System.Windows.Forms.MessageBoxIcon.Asterisk);
                        return;
                    }

                    // Meso detection runs on the molecule before it is passed to the converter.
                    molecule.CheckForMesoMolecule();
                    name = Chemistry.IO.LandaTiaIO.MoleculeToIUPAC(molecule, Editor.EditorCheshireAccess);

                    // A null or empty result is ignored silently, leaving both the structure and
                    // the clipboard unchanged.
                    if (String.IsNullOrEmpty(name) == false)
                    {
                        if (Editor.Renderer.prefs.CopyToClipboardOnStructureToText)
                            Clipboard.SetText(name);

                        Editor.AppendStringToStructure("Display IUPAC String", name);
                    }
                }
                catch (Exception exception)
                {
                    MessageBox.Show((Editor.Integrator as System.Windows.Forms.Form), "Error detected while converting to IUPAC name.\n\n" + exception.Message + "\nAction cancelled.", "Generate Name from Structure", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
        }

        System.Windows.Forms.ToolStripMenuItem menuItem;

        public System.Windows.Forms.ToolStripMenuItem MenuItem { get
        { 
            return menuItem; 
        } 
 
        set         
        {
            menuItem = value;
        } 
        } 
        
        
        public virtual void MenuPopup(Object sender, EventArgs e)
        {
            bool hasChemistry = false;

            // The item stays disabled for a missing, empty or no-structure molecule. Otherwise a
            // selection must contain chemistry, or, with no selection, the molecule must have at
            // least one atom.
            if (Editor != null && Editor.Molecule != null && Editor.Molecule.IsEmpty() == false && Editor.Molecule.isNoStructure() == false)
            {
                if (Editor.Selection.Count > 0)
                {
                    hasChemistry = Editor.ChemistrySelected();
                }
                else
                {
                    ArrayList atoms = Editor.Molecule.Atoms;
                    hasChemistry = (atoms != null && atoms.Count > 0);
                }
            }
            MenuItem.Enabled = hasChemistry && Chemistry.IO.LandaTiaIO.isAvailable;
        }

    }
}
