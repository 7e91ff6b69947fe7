/*
 * Opens the Discovery Studio 3D visualizer for the current selection, or for the whole editor
 * molecule when nothing is selected, and enables its menu item only for suitable structures.
 * ActionPerformed first checks that the visualizer dialog can be created, where a COMException
 * means it is unavailable, and caches a success. A structure that is already 3D goes straight to
 * the visualizer. A 2D structure passes through CheckSettings, which may ask whether to convert it
 * to 3D and can remember that answer for the rest of this action's lifetime. Both ShowVisualizer
 * overloads hand the structure over as a temporary .mol file.
 */
using System;
using CALSARIX.Draw.Interfaces;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using CALSARIX.Draw.Modules.Editor.Dialogs;

namespace CALSARIX.Draw.Modules.Editor.Actions
{
    public class DiscoveryStudioVisualizationAction : EditorAction, IMenuPopupListener
    {
        /// <summary>
        /// Set true once the visualizer dialog could be created; while it is false, every
        /// invocation runs the check again.
        /// </summary>
        private bool dsvisavailable;
        /// <summary>
        /// Conversion choice from the last Yes or No answer to the 3D prompt, reused once the
        /// prompt is switched off.
        /// </summary>
        bool _bconvertto3D = false;
        /// <summary>
        /// Starts true so the first 2D structure triggers the prompt; it is cleared when the user
        /// ticks the checkbox in that prompt.
        /// </summary>
        bool _baskabout3D = true;

        public DiscoveryStudioVisualizationAction(GenericEditorModule editor, Widget w)
          : base(editor, w)
        {
        }

        public override void ActionPerformed(object sender, System.EventArgs e)
        {
            if (!dsvisavailable)
            {
                try
                {
                    Editor.Cursor = Cursors.WaitCursor;
                    if (Editor.DSVisualizerDialog == null)
                    {
                        // Creating the dialog is the check itself: a COMException here leaves the
                        // flag false, and the missing-product dialog is shown below. The instance
                        // is not kept.
                        DSVisualizerDlg v = new DSVisualizerDlg();
                    }
                    else
                    {
                        var t3 = Editor.DSVisualizerDialog;
                    }
                    dsvisavailable = true;
                }
                catch (COMException)
                {
                    dsvisavailable = false;
                }
                finally
                {
                    // Runs after both success and failure, so the wait cursor never stays on.
                    Editor.Cursor = Cursors.Default;
                }
            }
            if (dsvisavailable)
            {
                CALSARIX.Draw.Chemistry.Molecule selMol = Editor.GetSelectionAsMolecule(Editor.Selection);
                // An empty selection falls back to the whole editor molecule.
                if (selMol.IsEmpty())
                    selMol = Editor.Molecule;
                // Reactions and molecules containing graphics objects are ignored without a
                // message; MenuPopup disables the item for the same cases.
                if (selMol.IsReaction() || selMol.ContainsGraphicsObjects)
                    return;
                // 3D structures skip the prompt and use the overload that has no conversion flag.
                if (!selMol.IsThreeDStructure)
                    CheckSettings(selMol.MolfileString);
                else
                    ShowVisualizer(selMol.MolfileString);
            }
            else
            {
                Dialogs.DiscoveryStudioMissingDialog t = new CALSARIX.Draw.Modules.Editor.Dialogs.DiscoveryStudioMissingDialog();
                t.ShowDialog();

            }
        }

        public System.Windows.Forms.ToolStripMenuItem MenuItem { get; set; }

        public void MenuPopup(object sender, System.EventArgs e)
        {
            bool enabled = true;
            if (Editor.HasTabs)
            {
                CALSARIX.Draw.Chemistry.Molecule selMol = Editor.GetSelectionAsMolecule(Editor.Selection);
                if (selMol.IsEmpty())
                    selMol = Editor.Molecule;
                if (selMol.IsEmpty() || selMol.IsReaction() || selMol.ContainsGraphicsObjects)
                    enabled = false;
            }
            else
            {
                enabled = false;
            }
            MenuItem.Enabled = enabled;
        }

        /// <summary>
        /// Check 3Dsettings and ask user for conversion if setting is "ask"
        /// </summary>
        private void CheckSettings(string molfileString)
        {
            if (_baskabout3D)
            {
                frmAsk3D frmask3d = new frmAsk3D();
                switch (frmask3d.ShowDialog(Editor.Integrator as Form))
                {
                    case System.Windows.Forms.DialogResult.Yes:
                        {
                            // Ticking the checkbox stops future prompts; for example, answering No
                            // with it ticked makes later 2D structures open unconverted without
                            // asking.
                            _baskabout3D = !frmask3d.chkAsk3D.Checked;
                            _bconvertto3D = true;
                            ShowVisualizer(molfileString, _bconvertto3D);
                        }
                        break;
                    case System.Windows.Forms.DialogResult.No:
                        {
                            _baskabout3D = !frmask3d.chkAsk3D.Checked;
                            _bconvertto3D = false;
                            ShowVisualizer(molfileString, _bconvertto3D);
                        }
                        break;
                    // Cancel, or closing the dialog, shows nothing and leaves the prompt on for
                    // next time.
                    default:
                        break;
                }
            }
            else
            {
                // Reuses the remembered answer without showing the prompt.
                ShowVisualizer(molfileString, _bconvertto3D);
            }
        }

        /// <summary>
        /// Call dsvisualizer dialogand pass parameter
        /// </summary>
        private void ShowVisualizer(string molfileString, bool convertTo3D)
        {
            try
            {
                // The molfile is passed by path: a temporary file name with .mol appended is
                // written with the structure text.
                string outPutFileName = Path.GetTempFileName() + ".mol";
                File.WriteAllText(outPutFileName, molfileString);
                DSVisualizerDlg dlg = new DSVisualizerDlg(outPutFileName, convertTo3D);
                // Show is modeless, so the action returns at once; the temporary file is not
                // deleted here.
                dlg.Show(Editor.ApplicationForm);
            }
            catch (Exception exp)
            {
                // Any failure writing the file or creating the dialog is reported in a message box
                // instead of being thrown on.
                MessageBox.Show(Editor.ApplicationForm, exp.Message, "Discovery Studio 3D Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same as the two-argument overload, but the dialog is built without a conversion flag; it
        /// is used for structures already in 3D.
        /// </summary>
        private void ShowVisualizer(string molfileString)
        {
            try
            {
                string outPutFileName = Path.GetTempFileName() + ".mol";
                File.WriteAllText(outPutFileName, molfileString);
                DSVisualizerDlg dlg = new DSVisualizerDlg(outPutFileName);
                dlg.Show(Editor.ApplicationForm);
            }
            catch (Exception exp)
            {
                MessageBox.Show(Editor.ApplicationForm, exp.Message, "Discovery Studio 3D Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
