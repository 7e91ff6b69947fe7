/*
 * Asks the user for a SMILES string, converts it to a molecule, perceives its fragments, scales it
 * to the renderer's standard bond length and inserts it through the inherited Insert call. It
 * follows the same path as the IUPAC name insert action, but its menu item depends on a different
 * availability flag.
 */
using System;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using System.Windows.Forms;
using System.ComponentModel;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class InsertSMILESAction : InsertAction
    {
        public InsertSMILESAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override void ActionPerformed(object editor, EventArgs action)
        {
            String label = "Insert Structure from SMILES";
            TextDialog dlg = new TextDialog(Editor.Integrator as System.Windows.Forms.Form, label);
            dlg.LabelText = "Enter SMILES String";
            dlg.TextValue = "";
            dlg.MaxInput = 99999;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                String SMILESString = dlg.TextValue;
                // Cancelling or confirming an empty string ends the action without a message.
                if (SMILESString != null && SMILESString.Length > 0)
                {
                    CALSARIX.Draw.Chemistry.Molecule molecule = null;
                    try
                    {
                        MoleculeIO io = new MoleculeIO();
                        // Parsing, fragment perception, scaling and insertion all sit in one try
                        // block, so an error at any step shows the message box and skips the
                        // remaining steps.
                        molecule = io.ReadMoleculeFromSmilesString(SMILESString);
                        //fragment perception must be done since it is not included in the SMILES conversion.
                        CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(molecule);
                        //scale to the current renderer setting (keep the size as CALSARIX Draw would for consistency)
                        molecule.ScaleModeBondLengthTo(Editor.Renderer.prefs.StandardBondLength);


                        if (molecule != null)
                        {
                            // The undo label joins the title and the raw input, for example
                            // "Insert Structure from SMILES CCO".
                            Insert(molecule, label + " " + SMILESString);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show((Editor.Integrator as System.Windows.Forms.Form), "Error detected while reading the SMILES string.\n\n" + ex.Message + "\nAction cancelled.", "Generate Structure from Name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
        }

        public override void MenuPopup(object sender, EventArgs e)
        {
            // Availability is checked through CaldaDexAPIIOChecker here, not through the converter
            // used for IUPAC names.
            MenuItem.Enabled = Editor.HasTabs && CaldaDexAPIIO.Available;
        }

    }

}
