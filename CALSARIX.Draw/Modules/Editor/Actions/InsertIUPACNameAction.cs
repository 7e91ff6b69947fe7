/*
 * Asks the user for an IUPAC name in a text dialog and converts it to a molecule. The molecule's
 * fragments are perceived, it is scaled to the renderer's standard bond length, and it is inserted
 * through the inherited Insert call with an undo label that includes the name. Conversion errors
 * are shown in a message box and nothing is inserted.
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
    public class InsertIUPACNameAction : InsertAction
    {
        public InsertIUPACNameAction(GenericEditorModule editor, Widget w)
            : base(editor, w)
        {
        }

        public override void ActionPerformed(object editor, EventArgs action)
        {
            String label = "Insert Structure from IUPAC Name";
            TextDialog dlg = new TextDialog(Editor.Integrator as System.Windows.Forms.Form, label);
            dlg.LabelText = "Enter IUPAC Name";
            dlg.TextValue = "";
            dlg.MaxInput = 99999;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                String IUPACname = dlg.TextValue;
                // Cancelling the dialog or confirming an empty name ends the action without any
                // message.
                if (IUPACname != null && IUPACname.Length > 0)
                {
                    CALSARIX.Draw.Chemistry.Molecule molecule = null;
                    try
                    {
                        MoleculeIO io = new MoleculeIO();
                        molecule = io.ReadMoleculeFromIUPACName(IUPACname);
                        //fragment perception must be done since it is not included in the IUPAC name conversion.
                        CALSARIX.Draw.Chemistry.Fragment.PerceiveFragments(molecule);
                        //scale to the current renderer setting (keep the size as CALSARIX Draw would for consistency)
                        molecule.ScaleModeBondLengthTo(Editor.Renderer.prefs.StandardBondLength);


                        if (molecule != null)
                        {
                            // The undo label is the dialog title plus the typed name, for example
                            // "Insert Structure from IUPAC Name ethanol".
                            Insert(molecule, label + " " + IUPACname);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from conversion, fragment perception or scaling lands here
                        // before Insert is reached, so that molecule is not inserted.
                        MessageBox.Show((Editor.Integrator as System.Windows.Forms.Form), "Error detected while reading IUPAC name: " + ex.Message + "\nAction cancelled.", "Generate Structure from Name", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }
        }

        public override void MenuPopup(object sender, EventArgs e)
        {
            // Enabled only when the editor has tabs and the name converter reports itself
            // available.
            MenuItem.Enabled = Editor.HasTabs && Chemistry.IO.LandaTiaIO.isAvailable;
        }

    }
}
