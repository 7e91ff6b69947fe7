/*
 * Dialog front end for RunChemCheckAction. The Settings tab picks which check kinds to include,
 * and the Check tab picks query or registration mode. Each choice is written into the action's
 * currentLst as CheckSettings entries before the action is told to initialize and run. Ticking any
 * box sets the action's CheckTypeListChanged flag. The list is rebuilt only while that flag is
 * set, either when the dialog becomes visible or when the user returns to the Check tab, and the
 * rebuild clears the flag. Most handlers use runChemCheckAction directly, so it must be assigned
 * before the dialog is shown.
 */
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Modules.Editor.Actions.Calcs;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.RunChemCheck
{
    public partial class RunChemCheckDialog : PropertiesDialog
    {
        /// <summary>
        /// Stays null until the owning action assigns runChemCheckAction.
        /// </summary>
        private RunChemCheckAction _chemCheckAction = null;
        internal RunChemCheckAction runChemCheckAction {
            get => _chemCheckAction;
            set => _chemCheckAction = value;
        }

        public RunChemCheckDialog()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Lets the action report its outcome in the result label; CompleteCheck empties it.
        /// </summary>
        internal string ResultString
        {
            get{
                return resultLabel.Text;
            }
            set
            {
                resultLabel.Text = value;
            }
        }
        /// <summary>
        /// Fills the settings.
        /// </summary>
        internal void FillSettings()
        {
            // Without a pending change this does nothing, so repeated calls cost nothing.
            if (!runChemCheckAction.CheckTypeListChanged)
            {
                return;
            }
            if (runChemCheckAction.currentLst != null)
            {
                runChemCheckAction.currentLst.Clear();
            }
            // Detached so that loading the general box does not re-mark the list as changed.
            _generalCheckBox.CheckedChanged -= new EventHandler(checkBox_CheckedChanged);
            if (runChemCheckAction.Editor.CheckKindDictonary != null)
            {
                foreach (CheckKind kind in runChemCheckAction.Editor.CheckKindDictonary.Values)
                {
                    CheckBox box = null;
                    // Commands outside these six leave box null and are skipped. For example, a
                    // kind with Command "VALENCECHECK" and Include true ticks _badValenceCheckBox
                    // and adds ("VALENCECHECK", "Bad valence", true). If the dictionary is null,
                    // the list stays empty but the check still initializes.
                    switch (kind.Command)
                    {
                        case "CHECK":
                            box = _generalCheckBox;
                            break;
                        case "VALENCECHECK":
                            box = _badValenceCheckBox;
                            break;
                        case "ATOMOVERLAP":
                            box = _overlappingAtomscheckBox;
                            break;
                        case "BONDOVERLAP":
                            box = OverlappingBondsCheckBox;
                            break;
                        case "V3000CHECK":
                            box = V3000FormatCheckBox;
                            break;
                        case "RXNWITHRGROUP":
                            box = RgroupDefCheckBox;
                            break;
                    }
                    if (box != null)
                    {
                        box.Checked = kind.Include;
                        AddToCurrentList(box.Tag.ToString(), box.Text.ToString(), box.Checked);
                    }
                }
            }
            _generalCheckBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
            // Loading from the editor validates afresh, whereas FillChangedSettings continues
            // instead.
            runChemCheckAction.InitializeCheck();
            runChemCheckAction.ValidateCheck();
            // Cleared last, because setting Checked on the other five boxes above can fire
            // checkBox_CheckedChanged and set the flag again.
            runChemCheckAction.CheckTypeListChanged = false;
        }

        /// <summary>
        /// Fills the changed settings.
        /// </summary>
        internal void FillChangedSettings()
        {
            // Rebuilds from the current state of all six boxes in a fixed order, not from the
            // editor's dictionary.
            if (runChemCheckAction.CheckTypeListChanged)
            {
                if (runChemCheckAction.currentLst != null)
                {
                    runChemCheckAction.currentLst.Clear();
                }
                AddToCurrentList(_generalCheckBox.Tag.ToString(), _generalCheckBox.Text.ToString(), _generalCheckBox.Checked);
                AddToCurrentList(_badValenceCheckBox.Tag.ToString(), _badValenceCheckBox.Text.ToString(), _badValenceCheckBox.Checked);
                AddToCurrentList(_overlappingAtomscheckBox.Tag.ToString(), _overlappingAtomscheckBox.Text.ToString(), _overlappingAtomscheckBox.Checked);
                AddToCurrentList(OverlappingBondsCheckBox.Tag.ToString(), OverlappingBondsCheckBox.Text.ToString(), OverlappingBondsCheckBox.Checked);
                AddToCurrentList(V3000FormatCheckBox.Tag.ToString(), V3000FormatCheckBox.Text.ToString(), V3000FormatCheckBox.Checked);
                AddToCurrentList(RgroupDefCheckBox.Tag.ToString(), RgroupDefCheckBox.Text.ToString(), RgroupDefCheckBox.Checked);
                runChemCheckAction.InitializeCheck();
                runChemCheckAction.ContinueCheck();
                runChemCheckAction.CheckTypeListChanged = false;
            }
        }
        /// <summary>
        /// Button layout while a check is running. OK sits at nearly the same spot as Cancel, so
        /// the two are shown alternately.
        /// </summary>
        internal void ProgressCheck()
        {
            _okbutton.Visible = false;
            _continuebutton.Visible = true;
            _cancelbutton.Visible = true;
            _recheckbutton.Visible = true;
            _persistentcheckBox.Visible = false;
        }
        /// <summary>
        /// Back to the idle layout with only OK visible.
        /// </summary>
        internal void CompleteCheck()
        {
            _okbutton.Visible = true;
            _continuebutton.Visible = false;
            _cancelbutton.Visible = false;
            _recheckbutton.Visible = false;
            _persistentcheckBox.Visible = false;
            resultLabel.Text = string.Empty;
        }
        /// <summary>
        /// The configurable inspector's name for the "remove persistent collection" box.
        /// </summary>
        internal CheckBox checkBox1
        {
            get { return _persistentcheckBox; }
        }

        /// <summary>
        /// Check type the configurable inspector passes to its Cheshire check; null when none is set.
        /// </summary>
        internal CheckType CurrentCheckType { get; set; }

        /// <summary>
        /// Each call adds one more subscription, so pair it with RemoveEvents to avoid running the
        /// handler twice.
        /// </summary>
        internal void AddEvents()
        {
            this.VisibleChanged += new EventHandler(RunChemCheckDialog_VisibleChanged);
        }
        internal void RemoveEvents()
        {
            this.VisibleChanged -= new EventHandler(RunChemCheckDialog_VisibleChanged);
        }
        /// <summary>
        /// The form is not closed here; the action decides through CloseDialog.
        /// </summary>
        void Okbutton_Click(object sender, EventArgs e)
        {
            runChemCheckAction.CloseDialog(); 
        }
        /// <summary>
        /// Adds to current list.
        /// </summary>
        /// <param name="cmd">The CMD.</param>
        /// <param name="text">The text.</param>
        /// <param name="include">if set to <c>true</c> [include].</param>
        private void AddToCurrentList(string cmd, string text, bool include)
        {
            // Appends without checking for duplicates, so callers clear currentLst before
            // refilling it.
            var checkSettingsObj = new CheckSettings(cmd, text, include);
            runChemCheckAction.currentLst.Add(checkSettingsObj);          
        }
        
        /// <summary>
        /// Both radio buttons fire on a switch, and only the newly checked one acts. It relabels
        /// the general box and reruns the check in the chosen mode.
        /// </summary>
        private void queryRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (queryRadioButton.Checked)
            {
                _generalCheckBox.Text = "Query Check";
                runChemCheckAction.IsCheckQuery = true;
                runChemCheckAction.InitializeCheck();
                runChemCheckAction.ContinueCheck();
            }
        }
        private void registrationRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (registrationRadioButton.Checked)
            {
                _generalCheckBox.Text = "Registration Check";
                runChemCheckAction.IsCheckQuery = false;
                runChemCheckAction.InitializeCheck();
                runChemCheckAction.ContinueCheck();
            }
        }

        /// <summary>
        /// Only marks the list as stale; the list itself is rebuilt later by FillSettings or
        /// FillChangedSettings.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            runChemCheckAction.CheckTypeListChanged = true;
        }
        private void checkTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the update when the editor has no active tabbed document. If Editor or
            // sandDockManager is null, it goes ahead.
            if(runChemCheckAction.Editor != null && runChemCheckAction.Editor.sandDockManager != null && runChemCheckAction.Editor.sandDockManager.ActiveTabbedDocument == null)
            {
                return;
            }
            // Only moving back to the Check tab applies the edited settings.
            if (_checkTabControl.SelectedIndex == 0)
            {
                FillChangedSettings();
            }
        }
        private void Cancelbutton_Click(object sender, EventArgs e)
        {
            runChemCheckAction.CloseDialog();
        }
        /// <summary>
        /// The flag is forced on so the list is always rebuilt on show. If the tab is switched
        /// here, SelectedIndexChanged runs FillChangedSettings first and clears the flag, so the
        /// call below does nothing. It still rebuilds when the tab was already 0, or when the tab
        /// handler returned early.
        /// </summary>
        private void RunChemCheckDialog_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible && runChemCheckAction != null)
            {
                runChemCheckAction.CheckTypeListChanged = true;
                if (_checkTabControl.SelectedIndex != 0)
                {
                    _checkTabControl.SelectedIndex = 0;
                }
                FillChangedSettings();
            }
        }

        /// <summary>
        /// Closing is always cancelled, so the form instance survives; CloseDialog decides what
        /// happens to it.
        /// </summary>
        private void RunChemCheckDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            runChemCheckAction.CloseDialog();
            e.Cancel = true;
        }
        private void _continuebutton_Click(object sender, System.EventArgs e)
        {
            if (runChemCheckAction != null)
            {
                runChemCheckAction.ContinueCheck();
            }
        }

        private void _recheckbutton_Click(object sender, System.EventArgs e)
        {
            if (runChemCheckAction != null)
            {
                runChemCheckAction.ReValidateCheck();
            }
        }

        /// <summary>
        /// Ignored while the box is hidden, and both ProgressCheck and CompleteCheck hide it. The
        /// two action flags are always set opposite to each other: ticked means remove the
        /// collection and no collection remains.
        /// </summary>
        private void _persistentcheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (_persistentcheckBox.Visible && runChemCheckAction != null)
            {
                runChemCheckAction.RemoveCollectionOnCheck = _persistentcheckBox.Checked;
                runChemCheckAction.StructureHasCollection = !_persistentcheckBox.Checked;
            }
        }
    }
}
