/*
 * Launches the external HELM Editor through a launcher file in the install directory. When the
 * selection, or the whole molecule if nothing is selected, contains a sequence, it is converted to
 * HELM with CaldaDexAPIIO. A second launcher template then has its placeholder text replaced by
 * that HELM string, and the filled copy is written to the temp folder and launched instead.
 * Without a sequence the plain launcher is started with no data.
 */
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HELMEditorAction : EditorAction
    {
        public HELMEditorAction(GenericEditorModule editor, Widget w) : base(editor, w) { }
        
        public override void ActionPerformed(object sender, EventArgs e)
        {
            
            try
            {
                string sHELMData = string.Empty;
                string sFolderpath = DrawUtil.GetInstallDirectoryFileOrFolder(
                    "HELMLauncher\\HELMEditor.jnlp");
                if (Editor.Molecule != null)
                {
                    Molecule oMolecule = null;
                    // A selection that allows copying narrows the export to the selected part,
                    // which is first turned into a separate molecule.
                    if (this.Editor.IsAnythingSelected(SelectionActionType.Copy))
                    {
                        oMolecule = this.Editor.GetSelectionAsMolecule(this.Editor.Selection);
                    }
                    else
                    {
                        oMolecule = this.Editor.Molecule;
                    }
                    // Only molecules with a sequence produce HELM; otherwise sHELMData stays empty
                    // and the plain launcher is used.
                    if (oMolecule != null && oMolecule.HasSequence())
                    {                        
                        // A missing CaldaDex is raised as an exception so that the catch below
                        // reports it.
                        if (CaldaDexAPIIO.Available)
                        {
                            sHELMData = CaldaDexAPIIO.MoleculeToHelm(oMolecule, false);
                        }
                        else
                        { throw new Exception("Unable to generate HELM from sequence. CaldaDex is not available."); }

                    }


                }
                //Call HELM Editor exe
                if (File.Exists(sFolderpath))
                {
                    // The existence check covers only the plain launcher file; the argument
                    // template is read without a check of its own.
                    if (!String.IsNullOrEmpty(sHELMData))
                    {
                        sFolderpath = DrawUtil.GetInstallDirectoryFileOrFolder(
                                       "HELMLauncher\\HELMEditor_Arg.jnlp");
                        string launcherData = System.IO.File.ReadAllText(sFolderpath);
                    launcherData = launcherData.Replace("' . Property('HELM') . '", sHELMData);
                        // The filled launcher is written under a fixed name in the temp folder,
                        // overwriting any earlier copy, and that path is the one started.
                        sFolderpath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "HELMEditor_Arg.jnlp"); ;
                        System.IO.File.WriteAllText(sFolderpath, launcherData);
                    }
                    ProcessStartInfo info = new ProcessStartInfo(sFolderpath);
                    Process ps = new Process() { StartInfo = info };
                    // Process.Start returns false when no new process was started, and that case
                    // is reported as a launch failure.
                    if (!ps.Start())
                    {
                        MessageBox.Show("Unable to launch HELM Editor.", "OBTAVIKDraw", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                }
                else
                {
                    MessageBox.Show("Unable to launch HELM Editor. Contact Administrator ", "OBTAVIKDraw", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            catch (Exception ex)
            {
                // Every failure ends here, including a missing CaldaDex, unreadable templates and
                // launch errors, and is reported as a HELM generation error.
                MessageBox.Show("Unable to generate HELM Sequence. : " + ex.Message, "OBTAVIKDraw", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
