/*
 * Searches an array of SD records for a drawn query structure, either as a substructure or as an
 * exact match, then lets the user browse the matching records one at a time and export them to a
 * new SD file. The constructor fills the query panel. The Search button runs SSS or ExactMatch on
 * the UI thread while a progress dialog pumps messages, then FillSDFData stores the matches and
 * starts a worker that loads the first record into renderer1 and the property list. Next, Prev and
 * the record box reload records through _bgwLoadData and share _MolPosition and _MolCount. Export
 * builds the records on a worker that invokes back onto the UI thread, then SaveExport writes the
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Editor.Properties;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Utils;
using Preferences = CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
	/// <summary>
	/// Query and results panels fill the same client area, and only one is shown at a time.
	/// </summary>
	public class SDFSearch : Form
	{

        /// <summary>
        /// Chooses between SSS and ExactMatch in _SearchButton_Click, and is written only by the
        /// two radio buttons' CheckedChanged handlers.
        /// </summary>
        private SearchCriteria _SearchCriteria;
        /// <summary>
        /// Mirrors the availability toolbar toggle. Each load copies it into the worker's argument
        /// array, and export reads it when it gathers properties for every record.
        /// </summary>
        private bool _DGServiceEnabled = false;
        /// <summary>
        /// The records passed to the constructor. This whole array is the search domain for SSS and
        /// ExactMatch.
        /// </summary>
        private string[] _CurrentSDFStringArray;
        /// <summary>
        /// Replaced by a new dialog at the start of each search. DoProgress reads its bar, and the
        /// search catch block closes it if an exception leaves it open.
        /// </summary>
        private SDFProgressDialog _MyProgress;
        /// <summary>
        /// Null until a search returns records; after that it holds the records being browsed and
        /// exported.
        /// </summary>
        string[] _SDFQueryResult;
        /// <summary>
        /// Copied into the query editor whenever the pre-populate checkbox becomes checked.
        /// </summary>
        string _CurrentRecordMolString;
        private EditorModule _Editor;
        /// <summary>
        /// Set from the length of the result array in FillSDFData. It bounds navigation and the
        /// record number the user may type.
        /// </summary>
        private int _MolCount;
        protected internal static bool Cancel;
        /// <summary>
        /// Zero-based index into _SDFQueryResult, in the range 0.._MolCount-1. The record box shows
        /// this value plus one.
        /// </summary>
        protected internal int _MolPosition;
        /// <summary>
        /// A single helper instance shared by record loading, calculated values, service queries,
        /// searching and writing the export.
        /// </summary>
        private SDFHelper _SDFHelper = new SDFHelper();

		#region Constructor

		/// <summary>
		/// currentSdfArray becomes the search domain, currentStructureString the optional starting
		/// query, and DGServiceEnabled the starting state of the availability toggle.
		/// </summary>
		public SDFSearch(EditorModule editor, string[] currentSdfArray, string currentStructureString, bool DGServiceEnabled)
		{
		    // Must run first, because every statement below reads controls that it creates.
		    this.InitializeComponent();
            _Editor = editor;
			_DGServiceEnabled = DGServiceEnabled;
            this.Text = "Search SDF...";
		    _CurrentSDFStringArray = currentSdfArray;
		    // Setting Checked raises the toggle's CheckStateChanged handler whenever the value
		    // actually changes, and that handler also swaps the button image.
		    _AvailabilityDGButton.Checked = DGServiceEnabled;
		    renSDF.DisplayOnEmpty = "Double-Click to Create Query...";
		    // The query editor and the result renderer get the same hydrogen display mode and atom
		    // colouring, so a record looks the same in both.
		    renSDF.Preferences.TextControlInitialFont = new Font("Tahoma", 8F);
		    renSDF.Preferences.HydrogenDisplayMode = Preferences.HydrogenDisplayMode.Hetero;
            renderer1.Preferences.HydrogenDisplayMode = Preferences.HydrogenDisplayMode.Hetero;
            renSDF.Preferences.ColorAtomsByType = true;
            renderer1.Preferences.ColorAtomsByType = true;
		    _CurrentRecordMolString = currentStructureString;
		    // Setting Checked to true raises CheckedChanged, which copies _CurrentRecordMolString
		    // into the query editor, so that field must be assigned before this line.
		    // Convert.ToBoolean accepts only "True" or "False" in any case and throws
		    // FormatException on other stored text.
		    _PrePopulateCheckBox.Checked = (Convert.ToBoolean(DrawUtil.GetUserKey("PopulateCurrentSDFStructure", "false")));
		    // The form always opens on the query panel, with the results panel hidden behind it.
		    this.ShowQueryPanel();
		}

		#endregion

        #region Private
        /// <summary>
        /// Runs on a worker thread. The argument layout is [0] record text, [1] property list, [2]
        /// renderer, [3] availability flag, [4] availability label, [5] tooltip label, and it must
        /// match the arrays built in _NextButton_Click, _PrevButton_Click and NavigateTo. SD data
        /// is loaded before the calculated values, so a row already present under the name
        /// ExactMass or TPSA is not added again.
        /// </summary>
        private void _bgwLoadData_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = (object[]) e.Argument;
            string sdfFileString = (string)arg[0];
            ListView lvMolProperties = (ListView)arg[1];
            Renderer.Renderer renderer = (Renderer.Renderer)arg[2];
            // This local hides the field, so the worker uses the flag as it was when the load
            // started, not any later toggle.
            bool _DGServiceEnabled = (bool)arg[3];
            Label dGAvailable = (Label)arg[4];
            Label toolTipLabel = (Label)arg[5];

            if (!e.Cancel)
            {
                // Fills the property list and the renderer from the record text while still on the
                // worker thread, passing along the labels the service result is written to.
                _SDFHelper.GetSDFData(sdfFileString, lvMolProperties, renderer, _DGServiceEnabled, dGAvailable, toolTipLabel);
            }

            if (!e.Cancel)
            {
                // Calculated values come from the structure now in renderer1, which GetSDFData has
                // just loaded.
                AddCheshireCalculatedValues(renderer1.MolfileString, _MolPropertiesListView);
            }

        }

        /// <summary>
        /// BackgroundWorker raises this event on the thread that started the worker, so the
        /// controls are reached directly here.
        /// </summary>
        private void _bgwLoadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _LoadingPictureBox.Visible = false;
			this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Does the same work as _bgwLoadData_DoWork and takes the same argument layout, without
        /// the e.Cancel checks. FillSDFData uses this worker, so the IsBusy checks in navigation do
        /// not cover it.
        /// </summary>
        private void _bgwFillSDFData_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arg = (object[])e.Argument;
            string sdfFileString = (string)arg[0];
            ListView lvMolProperties = (ListView)arg[1];
            Renderer.Renderer renderer = (Renderer.Renderer)arg[2];
            bool _DGServiceEnabled = (bool)arg[3];
            Label dGAvailable = (Label)arg[4];
            Label toolTipLabel = (Label)arg[5];
            _SDFHelper.GetSDFData(sdfFileString, lvMolProperties, renderer, _DGServiceEnabled, dGAvailable, toolTipLabel);

            AddCheshireCalculatedValues(renderer1.MolfileString, _MolPropertiesListView);

        }

        /// <summary>
        /// Hides the loading icon and restores the cursor once the first record of a new result set
        /// has loaded.
        /// </summary>
        private void _bgwFillSDFData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _LoadingPictureBox.Visible = false;
			this.Cursor = Cursors.Default;
		}

        /// <summary>
        /// Options come from _ExportToolbarButton_Click as [0] RecordExport, [1] DataExport, [2]
        /// range text. The result is the list of SD records passed to SaveExport.
        /// </summary>
        private void bgwExport_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] options = (object[])e.Argument;
            RecordExport recordOption = (RecordExport) options[0];
            DataExport dataOption = (DataExport) options[1];
            string range = options[2].ToString();

            List<string> exportSDFList = null;
            // Control.Invoke runs PerformExport on the UI thread and blocks the worker until it
            // returns. An exception thrown there is rethrown on the worker and reaches the
            // completed handler as e.Error.
            Invoke(new MethodInvoker(() =>
            {
                exportSDFList = PerformExport(recordOption, dataOption, range);
            }));
            // Handed to bgwExport_RunWorkerCompleted, which casts it back to List<string>.
            e.Result = exportSDFList;
        }

        private void bgwExport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure the error text is shown and no save dialog appears.
            if (e.Error != null)
            {
                MessageBox.Show("An error occured while doing the export, Please try again." + e.Error.Message, "Error...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            List<string> exportSDFList = (List<string>) e.Result;
            // Runs on the UI thread, so the save dialog can be shown here.
            SaveExport(exportSDFList);
        }

        private void _CloseToolBarButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _NextButton_Click(object sender, EventArgs e)
        {
            // RunWorkerAsync throws InvalidOperationException while the worker is still running,
            // so clicks during a load are ignored rather than queued.
            if (_bgwLoadData.IsBusy) return;
            this.Cursor = Cursors.AppStarting;
            // Moving forward always leaves an earlier record to return to.
            _PrevButton.Enabled = true;
            // Ctrl+click jumps to the last record. Next is disabled at the last record, so the
            // index stays in range.
            if ((ModifierKeys & Keys.Control) == Keys.Control)
                _MolPosition = _MolCount - 1;
            else
            _MolPosition = _MolPosition + 1;

            // With 10 records, reaching index 9 disables Next.
            if (_MolPosition == _MolCount - 1)
            {
                _NextButton.Enabled = false;
            }
            // The previous record's service label, tooltip and rows are cleared before the load
            // starts, so they never appear beside the new structure.
            _DGAvailable.Visible = false;
            _ToolTipLabel.Text = "";
            _MolPropertiesListView.Items.Clear();
            _TotalCount.Text = " of " + _MolCount.ToString();
            // The box is one-based. Index 4 of 10 shows "5" next to " of 10".
            _CountTextBox.Text = (_MolPosition + 1).ToString();
            _LoadingPictureBox.Visible = true;
            _LoadingPictureBox.BringToFront();
            // The array order must match the unpacking in _bgwLoadData_DoWork.
            _bgwLoadData.RunWorkerAsync(new object[] {_SDFQueryResult[_MolPosition], _MolPropertiesListView, renderer1, _DGServiceEnabled, _DGAvailable, _ToolTipLabel});
        }

        private void _PrevButton_Click(object sender, EventArgs e)
        {
            if (_bgwLoadData.IsBusy) return;
            this.Cursor = Cursors.AppStarting;
            // Moving back always leaves a later record to go forward to.
            _NextButton.Enabled = true;
            // Ctrl+click jumps to the first record. Prev is disabled at index 0, so the index
            // never goes negative.
            if ((ModifierKeys & Keys.Control) == Keys.Control)
                _MolPosition = 0;
            else
            _MolPosition = _MolPosition - 1;

            // Both a plain step down to index 0 and a Ctrl+click land here and disable Prev.
            if (_MolPosition == 0)
            {
                _PrevButton.Enabled = false;
            }

            _DGAvailable.Visible = false;
            _ToolTipLabel.Text = "";
            _MolPropertiesListView.Items.Clear();
            _TotalCount.Text = " of " + _MolCount.ToString();
            _CountTextBox.Text = (_MolPosition + 1).ToString();
            _LoadingPictureBox.Visible = true;
            _LoadingPictureBox.BringToFront();
            // The same argument layout as in _NextButton_Click.
            _bgwLoadData.RunWorkerAsync(new object[] { _SDFQueryResult[_MolPosition], _MolPropertiesListView, renderer1, _DGServiceEnabled, _DGAvailable, _ToolTipLabel });
        }

        private void _CountTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only Enter acts. Other keys just edit the box text.
            if (e.KeyChar == '\r')
            {
                int requestedRecord;
                // Record numbers are one-based and accepted only in 1.._MolCount; other input is
                // ignored. Entering 3 shows index 2.
                if (int.TryParse(_CountTextBox.Text, out requestedRecord) && requestedRecord > 0 && requestedRecord <= _MolCount)
                {
                    NavigateTo(requestedRecord);
                }
            }
        }

        /// <summary>
        /// Shared by both labels. The icon's visibility follows _DGAvailable, and _ToolTipLabel
        /// only carries text, so it is kept hidden.
        /// </summary>
        private void Label_VisibleChanged(object sender, EventArgs e)
        {
            _ToolTipLabel.Visible = false;
            // The icon is shown exactly when the availability label is, whichever of the two
            // labels raised the event.
            _DGServiceAvailabilityPictureBox.Visible = _DGAvailable.Visible;
            _DGServiceAvailabilityPictureBox.BringToFront();
        }

        /// <summary>
        /// Text written to the hidden label becomes the icon's tooltip.
        /// </summary>
        private void _ToolTipLabel_TextChanged(object sender, EventArgs e)
        {
            toolTip1.SetToolTip(_DGServiceAvailabilityPictureBox, _ToolTipLabel.Text);
        }

        private void _CancelButton_Click(object sender, EventArgs e)
        {
            // The button text doubles as the mode. These strings must match the ones set in
            // _ViewQueryToolBarButton_Click_1 and _NewSearchButton_Click.
            switch (_CancelButton.Text)
            {
                case "Cancel":
                    {
                        this.Close();
                        break;
                    }
                case "Results":
                    {
                        this.ShowResultsPanel();
                        break;
                    }
            }
        }

        private void _SearchButton_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty molfile string means nothing has been drawn in the query editor.
                if (renSDF.MolfileString == String.Empty)
                {
                    MessageBox.Show("Draw a query structure to perform search", "Empty Query", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                // A query that holds the no-structure marker is rejected before any record is
                // scanned.
                if (renSDF.Molecule.isNoStructure())
                {
                    MessageBox.Show("No structure is a not a valid query to perform the search operation", "Invalid Query",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                string[] sdfQueryResult = null;
                // Only the two listed criteria produce results. For any other value sdfQueryResult
                // stays null and the user is told nothing was found.
                switch (_SearchCriteria)
                {
                    case SearchCriteria.SSS:
                        {
                            sdfQueryResult = SSS(renSDF.MolfileString, _CurrentSDFStringArray);
                            break;
                        }
                    case SearchCriteria.ExactMatch:
                        {
                            sdfQueryResult = ExactMatch(renSDF.MolfileString, _CurrentSDFStringArray);
                            break;
                        }
                }
                // When the search gives null or no records, the earlier results, if any, stay in
                // _SDFQueryResult.
                if (sdfQueryResult != null && sdfQueryResult.Length > 0)
                {
                    this.ShowResultsPanel();
                    // Every search starts browsing at the first result, and FillSDFData reads
                    // _MolPosition.
                    _MolPosition = 0;
                    // Replaces _SDFQueryResult and _MolCount and starts loading the first match.
                    FillSDFData(sdfQueryResult);
                }
                else
                {
                    MessageBox.Show("No records found", "Search...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occured while doing the search, Please try again." + ex.Message, "Error...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Closes the progress dialog if an exception inside SSS or ExactMatch left it
                // open.
                if (!_MyProgress.IsDisposed && !_MyProgress.Disposing)
                {
                    _MyProgress.Close();
                    _MyProgress.Dispose();
                }
                // Restores the cursor that the search methods set to WaitCursor, because their own
                // reset was skipped.
                this.Cursor = Cursors.Default;
            }
        }
 
        private void _SubStructureRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Both radio buttons raise CheckedChanged on every switch, so only the newly checked
            // one writes the criterion.
            if (_SubStructureRadioButton.Checked)
            {
                _SearchCriteria = SearchCriteria.SSS;
            }
        }

        private void _ExactButton_CheckedChanged(object sender, EventArgs e)
        {
            if (_ExactButton.Checked)
            {
                _SearchCriteria = SearchCriteria.ExactMatch;
            }
        }

        private void _ViewQueryToolBarButton_Click_1(object sender, EventArgs e)
        {
            
                // After the user goes back to the query, this button returns to the current
                // results without searching again.
                this._CancelButton.Text = "Results";
                this._CancelButton.Image = Resources.Next_icon;
                ShowQueryPanel();
        }

        private void _NewSearchButton_Click(object sender, EventArgs e)
        {
            // Restores the placeholder text and clears the query so a new structure can be drawn.
            renSDF.DisplayOnEmpty = "Double-Click to Create Query...";
            renSDF.MolfileString = "";
            // This raises CheckedChanged, which resets _SearchCriteria to SSS.
            _SubStructureRadioButton.Checked = true;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.Image = Resources.cancel;
            ShowQueryPanel();
        }

        private void _AvailabilityDGButton_CheckStateChanged(object sender, EventArgs e)
        {
            // The field is updated first, because the reload below passes it to GetSDFData.
            _DGServiceEnabled = _AvailabilityDGButton.Checked;
            if (_AvailabilityDGButton.Checked)
            {
                // The image reflects the toggle state whether or not a reload follows.
                _AvailabilityDGButton.Image = Resources.success;
            }
            else
            {
                _AvailabilityDGButton.Image = Resources.power_icon;
            }
            // When renderer1 reports CanCopy as false, only the flag and image change and nothing
            // is reloaded.
            if(!this.renderer1.CanCopy)
                return;

            // When the button is on and a connection exists, the service is queried on the UI
            // thread for the structure shown. Otherwise the shown record is reloaded from its SD
            // data plus calculated values.
            if (_AvailabilityDGButton.Checked && _SDFHelper.InternetConnectionExists())
            {
                this.Cursor = Cursors.AppStarting;
                _LoadingPictureBox.Visible = true;
				_LoadingPictureBox.BringToFront();

                // Runs synchronously on the UI thread, so the loading icon is hidden again as soon
                // as the call returns.
                _SDFHelper.WebServiceMoleculeQuery(renderer1.MolfileString, _DGAvailable, _ToolTipLabel, _MolPropertiesListView);
                _LoadingPictureBox.Visible = false;
                this.Cursor = Cursors.Default;
            }
            else
            {
                _ToolTipLabel.Text = "";
                this.Cursor = Cursors.AppStarting;
                _MolPropertiesListView.Items.Clear();
                _LoadingPictureBox.Visible = true;
                _LoadingPictureBox.BringToFront();
                // Before any search _SDFQueryResult is null, so the index is taken into the full
                // file array instead.
                string[] records = _SDFQueryResult ?? _CurrentSDFStringArray;
                // Reloads the shown record synchronously on the UI thread, not through a worker.
                _SDFHelper.GetSDFData(records[_MolPosition], _MolPropertiesListView, renderer1, _DGServiceEnabled, _DGAvailable, _ToolTipLabel);
                AddCheshireCalculatedValues(renderer1.MolfileString, _MolPropertiesListView);
                _LoadingPictureBox.Visible = false;
                this.Cursor = Cursors.Default;

                // Unchecking here raises CheckStateChanged again and re-enters this handler with
                // the button off. That pass reloads the record and skips this message because the
                // flag is then false.
                if (_DGServiceEnabled && !_SDFHelper.InternetConnectionExists())
                {
                    MessageBox.Show(this, "External Data Webservice: unavailable", "SDF Utility...", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    _AvailabilityDGButton.Checked = false;
                }
                _DGAvailable.Visible = false;
            }
        }

        private void _ExportToolbarButton_Click(object sender, EventArgs e)
        {
            // Export is offered only when there are results.
            if (_SDFQueryResult != null && _SDFQueryResult.Length > 0)
            {
                // When the service toggle is on, the user must confirm before export, because
                // service data is gathered for every exported record.
                if (_DGServiceEnabled)
                {
                    if (MessageBox.Show(this, "The Check Availability on DiscoveryGate is ON.  Exporting data that includes Availability data from the DiscoveryGate web service can take a long time.  Are you sure you want to continue?", "Save SDF Data", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                    {
                        return;
                    }
                }

                // Whether rows are selected and whether the SD-file group has rows are read from
                // the list as it stands for the record shown.
                using (var saveAsOptionsDialog = new SaveAsOptionsDialog(_SDFQueryResult, HasAnySelectedDataDRows(), _DGServiceEnabled, HasAnySDFileData()))
                {
                    if (saveAsOptionsDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // The order of this array must match the unpacking in bgwExport_DoWork.
                        PerformExportAsync(new object[] {saveAsOptionsDialog.RecordExportOption, saveAsOptionsDialog.DataExportOption, saveAsOptionsDialog.Range});
                    }
                }
            }
        }

        /// <summary>
        /// Checked loads the structure passed to the constructor into the query; unchecked clears
        /// the query.
        /// </summary>
        private void _PrePopulateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (_PrePopulateCheckBox.Checked)
            {

                renSDF.MolfileString = _CurrentRecordMolString;
            }
            else
            {
                renSDF.DisplayOnEmpty = "Double-Click to Create Query...";
                renSDF.MolfileString = String.Empty;
            }
        }

	    private void SDFSearch_FormClosing(object sender, FormClosingEventArgs e)
	    {
	        // bool.ToString writes "True" or "False", which is the form Convert.ToBoolean reads
	        // back in the constructor.
	        DrawUtil.SetUserKey("PopulateCurrentSDFStructure", _PrePopulateCheckBox.Checked.ToString());
	    }
	    #endregion Private

        #region Public

        /// <summary>
        /// Precondition: the array is non-empty and _MolPosition is in range, because the first
        /// load indexes it directly. Next is enabled only when there is more than one record.
        /// </summary>
        public void FillSDFData(string[] sdfQueryResult)
        {
            // From here on, navigation and export read this array.
            _SDFQueryResult = sdfQueryResult;
            _MolCount = sdfQueryResult.Length;
            // A single result leaves Next disabled, so "1 of 1" cannot step forward.
            _NextButton.Enabled = _MolCount > 1;
            // Callers reset _MolPosition to 0 before this call, so Prev starts disabled.
            _PrevButton.Enabled = _MolPosition > 0;
            _TotalCount.Text = " of " + _MolCount.ToString();
            _CountTextBox.Text =  (_MolPosition + 1).ToString();
			_MolPropertiesListView.Items.Clear();

			_DGAvailable.Visible = false;
			this.Cursor = Cursors.AppStarting;
			_LoadingPictureBox.Visible = true;
			_LoadingPictureBox.BringToFront();
            // Uses _bgwFillSDFData, not _bgwLoadData, and the same argument layout as the
            // navigation loads.
            _bgwFillSDFData.RunWorkerAsync(new object[] { _SDFQueryResult[_MolPosition], _MolPropertiesListView, renderer1, _DGServiceEnabled, _DGAvailable, _ToolTipLabel });
        }


        /// <summary>
        /// Adds ExactMass and TPSA rows to the "Data Calculated by Draw" group, unless a row with
        /// that Name key already exists. When called off the UI thread, the list is reached through
        /// BeginInvoke.
        /// </summary>
        private void AddCheshireCalculatedValues(string molfileString, ListView lv)
        {
            // True when the call comes from a worker thread, because the list belongs to the UI
            // thread.
            if (lv.InvokeRequired)
            {
                // The flag is written inside a delegate that BeginInvoke queues on the UI thread,
                // and the check below reads it after queueing.
                bool exists = false;
                lv.BeginInvoke(
                    (MethodInvoker)
                    delegate() { exists = lv.Items.ContainsKey("ExactMass"); });
                if (!exists)
                {
                    string exactMassString;
                    // The mass is calculated on the worker thread, and only adding the row is sent
                    // to the UI thread.
                    if (_SDFHelper.GetMolecularMass(molfileString, out exactMassString))
                    {
                        ListViewItem exactMass = new ListViewItem("ExactMass");
                        // Setting Name gives the item the key that Items.ContainsKey looks up.
                        exactMass.Name = "ExactMass";
                        exactMass.SubItems.Add(exactMassString);
                        // The group is looked up by the name given to it in InitializeComponent.
                        exactMass.Group = lv.Groups["Data Calculated by Draw"];

                        // BeginInvoke queues the add on the UI thread and returns without waiting
                        // for it.
                        lv.BeginInvoke((MethodInvoker)delegate()
                        {
                            lv.Items.Add(exactMass);

                        });
                    }
                }
                // Reset so the TPSA check starts from false and not from the ExactMass result.
                exists = false;
                lv.BeginInvoke(
                    (MethodInvoker)
                    delegate() { exists = lv.Items.ContainsKey("TPSA"); });
                if (!exists)
                {
                    string tpsaString;
                    // The row is added only when GetPolarSurfaceArea reports success, and
                    // tpsaString holds the text shown.
                    if (_SDFHelper.GetPolarSurfaceArea(molfileString, out tpsaString))
                    {
                        ListViewItem tpsa = new ListViewItem("TPSA");
                        tpsa.Name = "TPSA";
                        tpsa.SubItems.Add(tpsaString);
                        tpsa.Group = lv.Groups["Data Calculated by Draw"];
                        lv.BeginInvoke((MethodInvoker)delegate()
                        {
                            lv.Items.Add(tpsa);

                        });
                        
                    }
                }
            }
            else
            {
                // On the UI thread the list is read and changed directly.
                if (!lv.Items.ContainsKey("ExactMass"))
                {
                    string exactMassString;
                    if (_SDFHelper.GetMolecularMass(molfileString, out exactMassString))
                    {
                        ListViewItem exactMass = new ListViewItem("ExactMass");
                        exactMass.Name = "ExactMass";
                        exactMass.SubItems.Add(exactMassString);
                        exactMass.Group = lv.Groups["Data Calculated by Draw"];
                        // Added directly, because this branch already runs on the UI thread.
                        lv.Items.Add(exactMass);
                    }
                }
                if (!lv.Items.ContainsKey("TPSA"))
                {
                    string tpsaString;
                    if (_SDFHelper.GetPolarSurfaceArea(molfileString, out tpsaString))
                    {
                        ListViewItem tpsa = new ListViewItem("TPSA");
                        tpsa.Name = "TPSA";
                        tpsa.SubItems.Add(tpsaString);
                        tpsa.Group = lv.Groups["Data Calculated by Draw"];
                        lv.Items.Add(tpsa);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a one-based record number, which the caller has already range-checked. Both
        /// navigation buttons are set from the new position, so with 1 of 1 both are disabled.
        /// </summary>
        private void NavigateTo(int recordToNavigate)
        {
            // Ignored while a navigation load is still running, as in the Next and Prev handlers.
            if (_bgwLoadData.IsBusy) return;
            this.Cursor = Cursors.AppStarting;
            // Converts the one-based record number to an index. Record 1 becomes index 0.
            _MolPosition = recordToNavigate - 1;
            // With 10 records, record 10 disables Next and any other record enables it.
            if (_MolPosition == _MolCount - 1)
            {
                _NextButton.Enabled = false;
            }
            else
            {
                _NextButton.Enabled = true;
            }
            if (_MolPosition == 0)
            {
                _PrevButton.Enabled = false;
            }
            else
            {
                _PrevButton.Enabled = true;
            }
            _DGAvailable.Visible = false;
            _ToolTipLabel.Text = "";
            // Clears the old record's rows before the new load, as the Next and Prev handlers do.
            _MolPropertiesListView.Items.Clear();
            _TotalCount.Text = " of " + _MolCount.ToString();
            _CountTextBox.Text = (_MolPosition + 1).ToString();
            // The same argument layout as the Next and Prev loads, on the same worker.
            _bgwLoadData.RunWorkerAsync(new object[] { _SDFQueryResult[_MolPosition], _MolPropertiesListView, renderer1, _DGServiceEnabled, _DGAvailable, _ToolTipLabel });
        }

        private void ShowResultsPanel()
        {
            _QueryPanel.Visible = false;
            // Both panels fill the same client area, so the hidden panel is also sent behind the
            // visible one.
            _QueryPanel.SendToBack();
            _SearchResultsPanel.Visible = true;
            _SearchResultsPanel.BringToFront();
        }

        private void ShowQueryPanel()
        {
            _SearchResultsPanel.Visible = false;
            _SearchResultsPanel.SendToBack();
            _QueryPanel.Visible = true;
            // The search mode box is raised inside the query panel before the panel itself is
            // brought to the front.
            this._SearchModeBox.BringToFront();
            _QueryPanel.BringToFront();
        }

        /// <summary>
        /// Runs on the UI thread and returns the records that match the query as a substructure, in
        /// file order. InitializeSearch is called with false here and with true in ExactMatch. If
        /// the search is cancelled, the loop stops and the matches found so far are returned.
        /// </summary>
        private string[] SSS(String queryMol, string[] queryDomain)
        {
            this.Cursor = Cursors.WaitCursor;
            _MyProgress = new SDFProgressDialog();
            _MyProgress.Text = "SDF Query: SSS";
            _MyProgress.lblProgress.Text = "Searching...";
            // The bar moves one step per record, up to the number of records searched.
            _MyProgress.progressBar1.Step = 1;
            _MyProgress.progressBar1.Maximum = queryDomain.Length;
            // Centres the dialog over this form. For example, a form at X=100 with width 600 and a
            // dialog 300 wide gives X = 100 + 300 - 150 = 250.
            _MyProgress.Location = new Point(Location.X + (this.Width / 2) - (_MyProgress.Width / 2),Location.Y + (this.Height / 2) - (_MyProgress.Height / 2));
            _MyProgress.Tag = "";
            // Shown modeless, so this method keeps running while DoProgress lets the dialog handle
            // its own clicks.
            _MyProgress.Show();
            DoProgress();

            List<string> resultsList = new List<string>();

            // Prepares the query once before the loop, and every HasAnyMatch call then tests
            // against it.
            CaldaDexAPIIO.InitializeSearch(queryMol, false); 
            for (int i = 0; i < queryDomain.Length; i++)
            {
                DoProgress();
                // Records that contain an R-group block and those that hold only a molfile are
                // trimmed at different markers.
                if (queryDomain[i].Contains("$RGP"))
                {
                    _SDFHelper.TrimMolfileString(queryDomain[i].Substring(0, queryDomain[i].ToUpper().IndexOf("$RGP", StringComparison.Ordinal) + 5));
                }
                else if (queryDomain[i].Contains("M  END"))
                {
                    _SDFHelper.TrimMolfileString(queryDomain[i].Substring(0, queryDomain[i].TrimEnd().ToUpper().IndexOf("M  END", StringComparison.Ordinal) + 6));
                }
                else
                {
                    _SDFHelper.NoStructure();
                }

                // Here HasAnyMatch receives the full record text.
                if (CaldaDexAPIIO.HasAnyMatch(queryDomain[i]))
                {
                    resultsList.Add(queryDomain[i]);
                }
                // Cancel is checked after each record is tested, so the record in progress is
                // still matched before the loop stops.
                if (_MyProgress.Cancel)
                {
                    break;
                }
            }
            // Closing the dialog on both normal completion and cancel keeps it from staying on
            // screen after the search.
            _MyProgress.Close();
            this.Cursor = Cursors.Default;
            return resultsList.ToArray();
        }

        private string[] ExactMatch(string queryMol, string[] queryDomain)
        {
            this.Cursor = Cursors.WaitCursor;
            _MyProgress = new SDFProgressDialog();
            _MyProgress.Text = "SDF Query: Exact Match";
            _MyProgress.lblProgress.Text = "Searching...";
            _MyProgress.progressBar1.Step = 1;
            _MyProgress.progressBar1.Maximum = queryDomain.Length;
            _MyProgress.Location = new Point(Location.X + (this.Width / 2) - (_MyProgress.Width / 2), Location.Y + (this.Height / 2) - (_MyProgress.Height / 2));
            _MyProgress.Tag = "";
            _MyProgress.Show();
            DoProgress();

            List<string> resultsList = new List<string>();

            // True selects exact matching for the HasAnyMatch calls in this loop.
            CaldaDexAPIIO.InitializeSearch(queryMol, true);
            for (int i = 0; i < queryDomain.Length; i++)
            {
                DoProgress();
                string currentMolString = "";
                if (queryDomain[i].Contains("$RGP"))
                {
                    // Only the molfile block is matched. "M  END" is 6 characters, so if the
                    // marker starts at index 120 the substring has length 126 and ends with the
                    // marker. The index is taken on a TrimEnd and upper-cased copy, which leaves
                    // earlier positions unchanged.
                    currentMolString = _SDFHelper.TrimMolfileString(queryDomain[i].Substring(0, queryDomain[i].ToUpper().IndexOf("$RGP", StringComparison.Ordinal) + 5));
                }
                else if (queryDomain[i].Contains("M  END"))
                {
                    currentMolString = _SDFHelper.TrimMolfileString(queryDomain[i].Substring(0, queryDomain[i].TrimEnd().ToUpper().IndexOf("M  END", StringComparison.Ordinal) + 6));
                }
                else
                {
                    // A record with neither marker is matched as the NoStructure result.
                    currentMolString = _SDFHelper.NoStructure();
                }
                // Matches only the trimmed molfile block, or the NoStructure result, not the full
                // record text.
                if (CaldaDexAPIIO.HasAnyMatch(currentMolString))
                {
                    resultsList.Add(queryDomain[i]);
                }
                if (_MyProgress.Cancel)
                {
                    break;
                }
            }
            _MyProgress.Close();
            this.Cursor = Cursors.Default;
            // A cancelled exact match returns null, and the caller then reports that no records
            // were found.
            return _MyProgress.Cancel ? null : resultsList.ToArray();
        }

        /// <summary>
        /// Pumps messages so the modeless progress dialog repaints and its Cancel click is seen
        /// during the loop. Stepping stops one short of Maximum, so with 50 records the bar stops
        /// at 49.
        /// </summary>
        private void DoProgress()
        {
            System.Windows.Forms.Application.DoEvents();
            // The bar advances one step per call until it reaches Maximum minus one. With Maximum
            // 50 it stops at 49.
            if (_MyProgress.progressBar1.Value != _MyProgress.progressBar1.Maximum - 1)
                _MyProgress.progressBar1.PerformStep();
            System.Windows.Forms.Application.DoEvents();
        }

	    private bool HasAnySDFileData()
	    {
	        // Group names must match those added to the list in InitializeComponent.
	        return _MolPropertiesListView.Groups["Data From SD File"].Items.Count > 0;
	    }

	    private bool HasAnySelectedDataDRows()
	    {
	        // The selection is made in the list for the record currently shown.
	        return _MolPropertiesListView.SelectedItems.Count > 0;
	    }

        /// <summary>
        /// A new worker is made for each export and is not kept in a field.
        /// </summary>
        private void PerformExportAsync(object[] options)
        {
            // Each export gets its own worker. The cancellation and progress flags are set here,
            // but no cancel request or progress report is issued.
            var bgwExport = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true,
                WorkerReportsProgress = true
            };
            bgwExport.DoWork += bgwExport_DoWork;
            bgwExport.RunWorkerCompleted += bgwExport_RunWorkerCompleted;
            bgwExport.RunWorkerAsync(options);
        }

	    /// <summary>
	    /// If the save dialog is cancelled, the prepared records are discarded.
	    /// </summary>
	    private void SaveExport(List<string> exportSDFList)
        {
            // AddExtension appends .sdf when the user types a name without an extension, and
            // CheckPathExists rejects folders that do not exist.
            SaveFileDialog saveDlg = new SaveFileDialog()
            {
                Filter = @"SD Files (*.sdf)|*.sdf",
                Title = ("Export..."),
                ValidateNames = true,
                CheckPathExists = true,
				AutoUpgradeEnabled = true,
				AddExtension = true,
            };

            // Prompt for Filepath name
            DialogResult result = saveDlg.ShowDialog();
            if (result != DialogResult.OK)
            {
                return;
            }

            // Writes every prepared record to the chosen file in list order.
            _SDFHelper.Export(saveDlg.FileName, exportSDFList.ToArray());

        }

        /// <summary>
        /// Runs on the UI thread, invoked from the export worker. Only the All and Range options
        /// produce records; any other value returns an empty list.
        /// </summary>
        private List<string> PerformExport(RecordExport recordExportOption, DataExport dataExportOption, string range)
	    {

            SDFProgressDialog progressDialog = null;
	        List<string> exportSDFs = new List<string>();
            // The record option picks between exporting every result and exporting the typed
            // range.
            switch (recordExportOption)
            {
                case RecordExport.All:
                    progressDialog = new SDFProgressDialog();
                    progressDialog.lblProgress.Text = "Preparing Export...  Please wait...";
                    progressDialog.Text = ("SDF Utility...");
                    progressDialog.Location = new Point(Location.X + (this.Width / 2) - (progressDialog.Width / 2), Location.Y + (this.Height / 2) - (progressDialog.Height / 2));
                    // A marquee style shows activity without a known step count.
                    progressDialog.progressBar1.Style = ProgressBarStyle.Marquee;
                    progressDialog.Show();
                    // Runs on the UI thread, because PerformExport is invoked from the export
                    // worker.
                    exportSDFs = GetPropertiesToExport(dataExportOption);
                    break;
                case RecordExport.Range:
                    progressDialog = new SDFProgressDialog();
                    progressDialog.lblProgress.Text = "Preparing Export...  Please wait...";
                    progressDialog.Text = ("SDF Utility...");
                    progressDialog.Location = new Point(Location.X + (this.Width / 2) - (progressDialog.Width / 2), Location.Y + (this.Height / 2) - (progressDialog.Height / 2));
                    progressDialog.progressBar1.Style = ProgressBarStyle.Marquee;
                    progressDialog.Show();
                    exportSDFs = GetPropertiesToExport(dataExportOption, range);
                    break;
            }
            // The dialog is closed only if one of the two cases created it.
            if (progressDialog != null)
            {
                progressDialog.Close();
            }

            return exportSDFs;
        }

        /// <summary>
        /// Covers every result record. Values are rebuilt for each record from its own SD data,
        /// service data and calculated values. The names to write are read from the list view,
        /// which holds the record currently shown.
        /// </summary>
        private List<string> GetPropertiesToExport(DataExport dataExportOptions)
        {
            Dictionary<string, string> bgwSDFData = new Dictionary<string, string>();
            List<string> exportSDFList = new List<string>();

            foreach (string sdfRecord in _SDFQueryResult)
            {
                // The molfile part is extracted once and reused for service data, calculated
                // values and the written record.
                string molString = _SDFHelper.GetMolFromRecord(sdfRecord);
                // The dictionary is reused, so it is cleared to keep values from carrying over
                // between records.
                bgwSDFData.Clear();
                // SD data goes in first. GetMolProperties then adds service data, and
                // AddCheshireCalculatedValues adds mass and TPSA only under names still missing.
                _SDFHelper.GetSDFData(sdfRecord, bgwSDFData);
                _SDFHelper.GetMolProperties(molString, bgwSDFData, _DGServiceEnabled);
                AddCheshireCalculatedValues(molString, bgwSDFData);
                // The list view supplies the names, and this record's dictionary supplies the
                // values.
                exportSDFList.Add(GetSDFRecordWithSelectedProperties(molString, _MolPropertiesListView, bgwSDFData, dataExportOptions));
            }
            return exportSDFList;
        }

        private List<string> GetPropertiesToExport(DataExport dataExportOptions, string range)
        {
            Dictionary<string, string> bgwSDFData = new Dictionary<string, string>();
            List<string> exportSDFList = new List<string>();
            List<int> records = new List<int>();
            // Range numbers are one-based and bounded to 1..Length, and i - 1 converts each to an
            // array index. A number that appears more than once is exported once.
            foreach (int i in SDFHelper.ParseRange(range, 1, _SDFQueryResult.Length))
            {
                // A repeated record number is skipped here, so it is exported only once.
                if (records.Contains(i))
                    continue;
                records.Add(i);
                // The range number is one-based, so number 1 reads _SDFQueryResult[0].
                string molString = _SDFHelper.GetMolFromRecord(_SDFQueryResult[i-1]);
                bgwSDFData.Clear();
                _SDFHelper.GetSDFData(_SDFQueryResult[i-1], bgwSDFData);
                _SDFHelper.GetMolProperties(molString, bgwSDFData, _DGServiceEnabled);
                AddCheshireCalculatedValues(molString, bgwSDFData);
                exportSDFList.Add(GetSDFRecordWithSelectedProperties(molString, _MolPropertiesListView, bgwSDFData, dataExportOptions));

            }
            return exportSDFList;
        }

        /// <summary>
        /// Builds one SD record: the trimmed molfile, then data items, then "$$$$". Each item is
        /// written as "\r\n&gt; &lt;name&gt;\r\nvalue\r\n", and names missing from this record's
        /// dictionary are skipped. Sections go in this order: selected rows, service data,
        /// calculated data, SD-file data. A name both selected and in a chosen group is written
        /// once for each.
        /// </summary>
        private string GetSDFRecordWithSelectedProperties(string molfile, ListView lvMolProperties, Dictionary<string, string> molProperties, DataExport dataExportOptions)
        {

            StringBuilder sdf = new StringBuilder();

            // Each option is a bit flag, so several sections can be chosen together.
            if ((dataExportOptions & DataExport.SelectedRows) == DataExport.SelectedRows)
            {
                foreach (ListViewItem item in lvMolProperties.SelectedItems)
                {
                    // The first subitem holds the property name, which is also the dictionary key.
                    if (molProperties.ContainsKey(item.SubItems[0].Text))
                    {
                        // An item named MW with value 180.16 becomes "\r\n> <MW>\r\n180.16\r\n".
                        sdf.Append(string.Format("\r\n> <{0}>\r\n{1}\r\n", item.SubItems[0].Text, molProperties[item.SubItems[0].Text]));
                    }
                }
            }

            if ((dataExportOptions & DataExport.DGServiceData) == DataExport.DGServiceData)
            {
                // The group is looked up by the name set in InitializeComponent. Only names the
                // shown record has in that group are considered.
                foreach (ListViewItem item in lvMolProperties.Groups["Data From DG Web Service"].Items)
                {
                    if (molProperties.ContainsKey(item.SubItems[0].Text))
                    {
                        sdf.Append(string.Format("\r\n> <{0}>\r\n{1}\r\n", item.SubItems[0].Text,
                                                 molProperties[item.SubItems[0].Text]));

                    }
                }

            }
            if ((dataExportOptions & DataExport.DrawCalcData) == DataExport.DrawCalcData)
            {
                // ExactMass and TPSA rows are found here when they were added to the shown
                // record's list.
                foreach (ListViewItem item in lvMolProperties.Groups["Data Calculated by Draw"].Items)
                {
                    if (molProperties.ContainsKey(item.SubItems[0].Text))
                    {
                        sdf.Append(string.Format("\r\n> <{0}>\r\n{1}\r\n", item.SubItems[0].Text, molProperties[item.SubItems[0].Text]));
                    }
                }
            }

            if ((dataExportOptions & DataExport.SDFileData) == DataExport.SDFileData)
            {
                // Names present on the shown record but absent from another record are skipped for
                // that record.
                foreach (ListViewItem item in lvMolProperties.Groups["Data From SD File"].Items)
                {
                    if (molProperties.ContainsKey(item.SubItems[0].Text))
                    {
                        sdf.Append(string.Format("\r\n> <{0}>\r\n{1}\r\n", item.SubItems[0].Text, molProperties[item.SubItems[0].Text]));
                    }
                }
            }
            // TrimEnd removes the trailing line break after the molfile, so the first data item
            // begins on the next line.
            return molfile.TrimEnd() + sdf + "\n$$$$\r\n";
        }

        /// <summary>
        /// Values already in the dictionary, such as those read from the SD file under the same
        /// name, are kept. A calculated value is stored only when its name is absent.
        /// </summary>
        private void AddCheshireCalculatedValues(string molfileString, Dictionary<string, string> properties)
        {
            if (!properties.ContainsKey("ExactMass"))
            {
                string massString;
                if (_SDFHelper.GetMolecularMass(molfileString, out massString))
                {
                    // The indexer adds the key, which the ContainsKey check above has shown to be
                    // absent.
                    properties["ExactMass"] = massString;
                }
            }
            if (!properties.ContainsKey("TPSA"))
            {
                string tpasString;
                if (_SDFHelper.GetPolarSurfaceArea(molfileString, out tpasString))
                {
                    properties["TPSA"] = tpasString;
                }
            }
        }

        #endregion

        #region WindowsFormControls
        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip, so disposing it releases the tooltip along with the
            // form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the two full-size panels, the worker wiring, and the three named list groups
        /// whose names are looked up as strings in export and HasAnySDFileData.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ListViewGroup listViewGroup1 = new ListViewGroup("Data Calculated by Draw", HorizontalAlignment.Left);
            ListViewGroup listViewGroup2 = new ListViewGroup("Data From DG Web Service", HorizontalAlignment.Left);
            ListViewGroup listViewGroup3 = new ListViewGroup("Data From SD File", HorizontalAlignment.Left);
            this._bgwFillSDFData = new System.ComponentModel.BackgroundWorker();
            this._bgwLoadData = new System.ComponentModel.BackgroundWorker();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this._SubStructureRadioButton = new System.Windows.Forms.RadioButton();
            this._ExactButton = new System.Windows.Forms.RadioButton();
            this._QueryPanel = new System.Windows.Forms.Panel();
            this._PrePopulateCheckBox = new System.Windows.Forms.CheckBox();
            this._SearchModeBox = new System.Windows.Forms.GroupBox();
            this._CancelButton = new System.Windows.Forms.Button();
            this._SearchButton = new System.Windows.Forms.Button();
            this.renSDF = new CALSARIX.Draw.Renditor.Renditor();
            this._SearchResultsPanel = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this._CloseToolBarButton = new System.Windows.Forms.ToolStripButton();
            this._ViewQueryToolBarButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._NewSearchButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._ExportToolbarButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._AvailabilityDGButton = new System.Windows.Forms.ToolStripButton();
            this._SDFSplitContainer = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.renderer1 = new CALSARIX.Draw.Renderer.Renderer();
            this._CountTextBox = new System.Windows.Forms.TextBox();
            this._TotalCount = new System.Windows.Forms.Label();
            this._RecordLabel = new System.Windows.Forms.Label();
            this._NextButton = new System.Windows.Forms.Button();
            this._PrevButton = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this._LoadingPictureBox = new System.Windows.Forms.PictureBox();
            this._DGServiceAvailabilityPictureBox = new System.Windows.Forms.PictureBox();
            this._DGAvailable = new System.Windows.Forms.Label();
            this._MolPropertiesListView = new System.Windows.Forms.ListView();
            this.MolpropColumn = new System.Windows.Forms.ColumnHeader();
            this.MolValueColumn = new System.Windows.Forms.ColumnHeader();
            this._ToolTipLabel = new System.Windows.Forms.Label();
            this._QueryPanel.SuspendLayout();
            this._SearchModeBox.SuspendLayout();
            this._SearchResultsPanel.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this._SDFSplitContainer.Panel1.SuspendLayout();
            this._SDFSplitContainer.Panel2.SuspendLayout();
            this._SDFSplitContainer.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._LoadingPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._DGServiceAvailabilityPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _bgwFillSDFData
            // 
            this._bgwFillSDFData.WorkerSupportsCancellation = true;
            this._bgwFillSDFData.DoWork += new System.ComponentModel.DoWorkEventHandler(this._bgwFillSDFData_DoWork);
            this._bgwFillSDFData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._bgwFillSDFData_RunWorkerCompleted);
            // 
            // _bgwLoadData
            // 
            this._bgwLoadData.WorkerSupportsCancellation = true;
            this._bgwLoadData.DoWork += new System.ComponentModel.DoWorkEventHandler(this._bgwLoadData_DoWork);
            this._bgwLoadData.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this._bgwLoadData_RunWorkerCompleted);
            // 
            // _SubStructureRadioButton
            // 
            this._SubStructureRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._SubStructureRadioButton.AutoSize = true;
            this._SubStructureRadioButton.Checked = true;
            this._SubStructureRadioButton.Location = new System.Drawing.Point(11, 31);
            this._SubStructureRadioButton.Name = "_SubStructureRadioButton";
            this._SubStructureRadioButton.Size = new System.Drawing.Size(46, 17);
            this._SubStructureRadioButton.TabIndex = 0;
            this._SubStructureRadioButton.TabStop = true;
            this._SubStructureRadioButton.Text = "SSS";
            this.toolTip1.SetToolTip(this._SubStructureRadioButton, "Sub-Structure Search");
            this._SubStructureRadioButton.UseVisualStyleBackColor = true;
            this._SubStructureRadioButton.CheckedChanged += new System.EventHandler(this._SubStructureRadioButton_CheckedChanged);
            // 
            // _ExactButton
            // 
            this._ExactButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._ExactButton.AutoSize = true;
            this._ExactButton.Location = new System.Drawing.Point(11, 54);
            this._ExactButton.Name = "_ExactButton";
            this._ExactButton.Size = new System.Drawing.Size(85, 17);
            this._ExactButton.TabIndex = 1;
            this._ExactButton.Text = "Exact Match";
            this.toolTip1.SetToolTip(this._ExactButton, "Exact Match Search");
            this._ExactButton.UseVisualStyleBackColor = true;
            this._ExactButton.CheckedChanged += new System.EventHandler(this._ExactButton_CheckedChanged);
            // 
            // _QueryPanel
            // 
            this._QueryPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._QueryPanel.Controls.Add(this._PrePopulateCheckBox);
            this._QueryPanel.Controls.Add(this._SearchModeBox);
            this._QueryPanel.Controls.Add(this._CancelButton);
            this._QueryPanel.Controls.Add(this._SearchButton);
            this._QueryPanel.Controls.Add(this.renSDF);
            this._QueryPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._QueryPanel.Location = new System.Drawing.Point(0, 0);
            this._QueryPanel.Name = "_QueryPanel";
            this._QueryPanel.Size = new System.Drawing.Size(591, 253);
            this._QueryPanel.TabIndex = 1;
            // 
            // _PrePopulateCheckBox
            // 
            this._PrePopulateCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._PrePopulateCheckBox.AutoSize = true;
            this._PrePopulateCheckBox.Location = new System.Drawing.Point(7, 227);
            this._PrePopulateCheckBox.Name = "_PrePopulateCheckBox";
            this._PrePopulateCheckBox.Size = new System.Drawing.Size(258, 17);
            this._PrePopulateCheckBox.TabIndex = 8;
            this._PrePopulateCheckBox.Text = "Always populate current structure from SDF Utility";
            this._PrePopulateCheckBox.UseVisualStyleBackColor = true;
            this._PrePopulateCheckBox.CheckedChanged += new System.EventHandler(this._PrePopulateCheckBox_CheckedChanged);
            // 
            // _SearchModeBox
            // 
            this._SearchModeBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._SearchModeBox.Controls.Add(this._SubStructureRadioButton);
            this._SearchModeBox.Controls.Add(this._ExactButton);
            this._SearchModeBox.Location = new System.Drawing.Point(424, 9);
            this._SearchModeBox.Name = "_SearchModeBox";
            this._SearchModeBox.Size = new System.Drawing.Size(154, 93);
            this._SearchModeBox.TabIndex = 7;
            this._SearchModeBox.TabStop = false;
            this._SearchModeBox.Text = "Search Mode";
            // 
            // _CancelButton
            // 
            this._CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
            this._CancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._CancelButton.Location = new System.Drawing.Point(505, 217);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(73, 27);
            this._CancelButton.TabIndex = 2;
            this._CancelButton.Text = "Cancel";
            this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._CancelButton.UseVisualStyleBackColor = true;
            this._CancelButton.Click += new System.EventHandler(this._CancelButton_Click);
            // 
            // _SearchButton
            // 
            this._SearchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._SearchButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Search16x16;
            this._SearchButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._SearchButton.Location = new System.Drawing.Point(424, 217);
            this._SearchButton.Name = "_SearchButton";
            this._SearchButton.Size = new System.Drawing.Size(73, 27);
            this._SearchButton.TabIndex = 2;
            this._SearchButton.Text = "Search";
            this._SearchButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this._SearchButton.UseVisualStyleBackColor = true;
            this._SearchButton.Click += new System.EventHandler(this._SearchButton_Click);
            // 
            // renSDF
            // 
            this.renSDF.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.renSDF.AutoSizeStructure = true;
            this.renSDF.BinHexSketch = "0103000441260023437265617465642062792042494F564941204472617720342E332E3130302E34" +
    "30303002040000005805000000005905000000000B0B0005417269616C780000140200";
            this.renSDF.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.renSDF.ChimeString = null;
            this.renSDF.ClearingEnabled = true;
            this.renSDF.CopyingEnabled = true;
            this.renSDF.DisplayOnEmpty = null;
            this.renSDF.EditingEnabled = true;
            this.renSDF.FileName = null;
            this.renSDF.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.renSDF.HighlightInfo = "";
            this.renSDF.IsBitmapFromOLE = false;
            this.renSDF.Location = new System.Drawing.Point(6, 11);
            this.renSDF.MolfileString = "";
            this.renSDF.Name = "renSDF";
            this.renSDF.OldScalingMode = CALSARIX.Draw.Renderer.Preferences.StructureScalingMode.ScaleToStdBond;
            this.renSDF.PastingEnabled = true;
            this.renSDF.PreferencesFileName = "default.xml";
            this.renSDF.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this.renSDF.RenditorName = "Renditor";
            this.renSDF.Size = new System.Drawing.Size(399, 207);
            this.renSDF.SketchString = "AQMABEEmACNDcmVhdGVkIGJ5IEJJT1ZJQSBEcmF3IDQuMy4xMDAuNDAwMAIEAAAAWAUAAAAAWQUAAAAAC" +
    "wsABUFyaWFseAAAFAIA";
            this.renSDF.SmilesString = "";
            this.renSDF.TabIndex = 6;
            this.renSDF.URLEncodedMolfileString = "";
            this.renSDF.UseLocalXMLConfig = false;
            // 
            // _SearchResultsPanel
            // 
            this._SearchResultsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._SearchResultsPanel.Controls.Add(this.toolStrip1);
            this._SearchResultsPanel.Controls.Add(this._SDFSplitContainer);
            this._SearchResultsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._SearchResultsPanel.Location = new System.Drawing.Point(0, 0);
            this._SearchResultsPanel.Name = "_SearchResultsPanel";
            this._SearchResultsPanel.Size = new System.Drawing.Size(591, 253);
            this._SearchResultsPanel.TabIndex = 38;
            // 
            // toolStrip1
            // 
            this.toolStrip1.AutoSize = false;
            this.toolStrip1.CanOverflow = false;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._CloseToolBarButton,
            this._ViewQueryToolBarButton,
            this.toolStripSeparator2,
            this._NewSearchButton,
            this.toolStripSeparator1,
            this._ExportToolbarButton,
            this.toolStripSeparator3,
            this._AvailabilityDGButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(589, 32);
            this.toolStrip1.TabIndex = 37;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // _CloseToolBarButton
            // 
            this._CloseToolBarButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._CloseToolBarButton.AutoSize = false;
            this._CloseToolBarButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Close_file;
            this._CloseToolBarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._CloseToolBarButton.Name = "_CloseToolBarButton";
            this._CloseToolBarButton.Size = new System.Drawing.Size(60, 30);
            this._CloseToolBarButton.Text = "Close";
            this._CloseToolBarButton.Click += new System.EventHandler(this._CloseToolBarButton_Click);
            // 
            // _ViewQueryToolBarButton
            // 
            this._ViewQueryToolBarButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Back;
            this._ViewQueryToolBarButton.ImageTransparentColor = System.Drawing.Color.Red;
            this._ViewQueryToolBarButton.Name = "_ViewQueryToolBarButton";
            this._ViewQueryToolBarButton.Size = new System.Drawing.Size(87, 29);
            this._ViewQueryToolBarButton.Text = "View Query";
            this._ViewQueryToolBarButton.ToolTipText = "Back to Query";
            this._ViewQueryToolBarButton.Click += new System.EventHandler(this._ViewQueryToolBarButton_Click_1);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 32);
            // 
            // _NewSearchButton
            // 
            this._NewSearchButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.file_search;
            this._NewSearchButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._NewSearchButton.Name = "_NewSearchButton";
            this._NewSearchButton.Size = new System.Drawing.Size(89, 29);
            this._NewSearchButton.Text = "New Search";
            this._NewSearchButton.ToolTipText = "To perform a new search";
            this._NewSearchButton.Click += new System.EventHandler(this._NewSearchButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 32);
            // 
            // _ExportToolbarButton
            // 
            this._ExportToolbarButton.AutoSize = false;
            this._ExportToolbarButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.export;
            this._ExportToolbarButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._ExportToolbarButton.Name = "_ExportToolbarButton";
            this._ExportToolbarButton.Size = new System.Drawing.Size(69, 30);
            this._ExportToolbarButton.Text = "Export...";
            this._ExportToolbarButton.ToolTipText = "Export results to an SD file";
            this._ExportToolbarButton.Click += new System.EventHandler(this._ExportToolbarButton_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 32);
            // 
            // _AvailabilityDGButton
            // 
            this._AvailabilityDGButton.CheckOnClick = true;
            this._AvailabilityDGButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.power_icon;
            this._AvailabilityDGButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._AvailabilityDGButton.Name = "_AvailabilityDGButton";
            this._AvailabilityDGButton.Size = new System.Drawing.Size(176, 29);
            this._AvailabilityDGButton.Text = "Availability in DiscoveryGate";
            this._AvailabilityDGButton.ToolTipText = "Turn ON/OFF to Check for the availability in Discovery Gate";
            this._AvailabilityDGButton.CheckStateChanged += new System.EventHandler(this._AvailabilityDGButton_CheckStateChanged);
            // 
            // _SDFSplitContainer
            // 
            this._SDFSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._SDFSplitContainer.Location = new System.Drawing.Point(-1, 32);
            this._SDFSplitContainer.Name = "_SDFSplitContainer";
            // 
            // _SDFSplitContainer.Panel1
            // 
            this._SDFSplitContainer.Panel1.Controls.Add(this.panel1);
            // 
            // _SDFSplitContainer.Panel2
            // 
            this._SDFSplitContainer.Panel2.Controls.Add(this.panel2);
            this._SDFSplitContainer.Size = new System.Drawing.Size(592, 219);
            this._SDFSplitContainer.SplitterDistance = 283;
            this._SDFSplitContainer.TabIndex = 35;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.renderer1);
            this.panel1.Controls.Add(this._CountTextBox);
            this.panel1.Controls.Add(this._TotalCount);
            this.panel1.Controls.Add(this._RecordLabel);
            this.panel1.Controls.Add(this._NextButton);
            this.panel1.Controls.Add(this._PrevButton);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(283, 219);
            this.panel1.TabIndex = 24;
            // 
            // renderer1
            // 
            this.renderer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.renderer1.AutoSizeStructure = true;
            this.renderer1.BinHexSketch = "0103000441260023437265617465642062792042494F564941204472617720342E332E3130302E34" +
    "30303002040000005805000000005905000000000B0B0005417269616C780000140200";
            this.renderer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.renderer1.ChimeString = null;
            this.renderer1.CopyingEnabled = true;
            this.renderer1.DisplayOnEmpty = null;
            this.renderer1.FileName = null;
            this.renderer1.HighlightInfo = "";
            this.renderer1.IsBitmapFromOLE = false;
            this.renderer1.Location = new System.Drawing.Point(-1, 0);
            this.renderer1.MolfileString = "";
            this.renderer1.Name = "renderer1";
            this.renderer1.PastingEnabled = false;
            this.renderer1.PreferencesFileName = "default.xml";
            this.renderer1.RendererBorderStyle = System.Windows.Forms.ButtonBorderStyle.Inset;
            this.renderer1.Size = new System.Drawing.Size(282, 190);
            this.renderer1.SketchString = "AQMABEEmACNDcmVhdGVkIGJ5IEJJT1ZJQSBEcmF3IDQuMy4xMDAuNDAwMAIEAAAAWAUAAAAAWQUAAAAAC" +
    "wsABUFyaWFseAAAFAIA";
            this.renderer1.SmilesString = "";
            this.renderer1.TabIndex = 11;
            this.renderer1.URLEncodedMolfileString = "";
            // 
            // _CountTextBox
            // 
            this._CountTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._CountTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._CountTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._CountTextBox.ForeColor = System.Drawing.Color.Blue;
            this._CountTextBox.Location = new System.Drawing.Point(48, 194);
            this._CountTextBox.Name = "_CountTextBox";
            this._CountTextBox.Size = new System.Drawing.Size(36, 20);
            this._CountTextBox.TabIndex = 21;
            this._CountTextBox.Text = "0";
            this._CountTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._CountTextBox_KeyPress);
            // 
            // _TotalCount
            // 
            this._TotalCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._TotalCount.AutoSize = true;
            this._TotalCount.ForeColor = System.Drawing.Color.Blue;
            this._TotalCount.Location = new System.Drawing.Point(85, 197);
            this._TotalCount.Name = "_TotalCount";
            this._TotalCount.Size = new System.Drawing.Size(28, 13);
            this._TotalCount.TabIndex = 22;
            this._TotalCount.Text = "of ...";
            this._TotalCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _RecordLabel
            // 
            this._RecordLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._RecordLabel.AutoSize = true;
            this._RecordLabel.ForeColor = System.Drawing.Color.Blue;
            this._RecordLabel.Location = new System.Drawing.Point(3, 197);
            this._RecordLabel.Name = "_RecordLabel";
            this._RecordLabel.Size = new System.Drawing.Size(42, 13);
            this._RecordLabel.TabIndex = 9;
            this._RecordLabel.Text = "Record";
            this._RecordLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // _NextButton
            // 
            this._NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._NextButton.Enabled = false;
            this._NextButton.Location = new System.Drawing.Point(204, 191);
            this._NextButton.Name = "_NextButton";
            this._NextButton.Size = new System.Drawing.Size(77, 24);
            this._NextButton.TabIndex = 7;
            this._NextButton.Text = "Next... >";
            this._NextButton.UseVisualStyleBackColor = true;
            this._NextButton.Click += new System.EventHandler(this._NextButton_Click);
            // 
            // _PrevButton
            // 
            this._PrevButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._PrevButton.Enabled = false;
            this._PrevButton.Location = new System.Drawing.Point(128, 191);
            this._PrevButton.Name = "_PrevButton";
            this._PrevButton.Size = new System.Drawing.Size(77, 24);
            this._PrevButton.TabIndex = 8;
            this._PrevButton.Text = "< Prev...";
            this._PrevButton.UseVisualStyleBackColor = true;
            this._PrevButton.Click += new System.EventHandler(this._PrevButton_Click);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this._LoadingPictureBox);
            this.panel2.Controls.Add(this._DGServiceAvailabilityPictureBox);
            this.panel2.Controls.Add(this._DGAvailable);
            this.panel2.Controls.Add(this._MolPropertiesListView);
            this.panel2.Controls.Add(this._ToolTipLabel);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(305, 219);
            this.panel2.TabIndex = 1;
            // 
            // _LoadingPictureBox
            // 
            this._LoadingPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._LoadingPictureBox.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Loading;
            this._LoadingPictureBox.Location = new System.Drawing.Point(0, 193);
            this._LoadingPictureBox.Name = "_LoadingPictureBox";
            this._LoadingPictureBox.Size = new System.Drawing.Size(33, 22);
            this._LoadingPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this._LoadingPictureBox.TabIndex = 19;
            this._LoadingPictureBox.TabStop = false;
            this._LoadingPictureBox.Visible = false;
            // 
            // _DGServiceAvailabilityPictureBox
            // 
            this._DGServiceAvailabilityPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._DGServiceAvailabilityPictureBox.Image = global::CALSARIX.Draw.Editor.Properties.Resources.DGService;
            this._DGServiceAvailabilityPictureBox.Location = new System.Drawing.Point(274, 195);
            this._DGServiceAvailabilityPictureBox.Name = "_DGServiceAvailabilityPictureBox";
            this._DGServiceAvailabilityPictureBox.Size = new System.Drawing.Size(16, 16);
            this._DGServiceAvailabilityPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._DGServiceAvailabilityPictureBox.TabIndex = 17;
            this._DGServiceAvailabilityPictureBox.TabStop = false;
            this._DGServiceAvailabilityPictureBox.Visible = false;
            // 
            // _DGAvailable
            // 
            this._DGAvailable.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this._DGAvailable.AutoSize = true;
            this._DGAvailable.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._DGAvailable.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this._DGAvailable.Location = new System.Drawing.Point(52, 195);
            this._DGAvailable.Name = "_DGAvailable";
            this._DGAvailable.Size = new System.Drawing.Size(197, 16);
            this._DGAvailable.TabIndex = 16;
            this._DGAvailable.Text = "Available in DiscoveryGate";
            this._DGAvailable.Visible = false;
            this._DGAvailable.VisibleChanged += new System.EventHandler(this.Label_VisibleChanged);
            // 
            // _MolPropertiesListView
            // 
            this._MolPropertiesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._MolPropertiesListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._MolPropertiesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.MolpropColumn,
            this.MolValueColumn});
            this._MolPropertiesListView.FullRowSelect = true;
            this._MolPropertiesListView.GridLines = true;
            listViewGroup1.Header = "Data Calculated by Draw";
            listViewGroup1.Name = "Data Calculated by Draw";
            listViewGroup2.Header = "Data From DG Web Service";
            listViewGroup2.Name = "Data From DG Web Service";
            listViewGroup3.Header = "Data From SD File";
            listViewGroup3.Name = "Data From SD File";
            this._MolPropertiesListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroup1,
            listViewGroup2,
            listViewGroup3});
            this._MolPropertiesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._MolPropertiesListView.HideSelection = false;
            this._MolPropertiesListView.Location = new System.Drawing.Point(-2, -2);
            this._MolPropertiesListView.Name = "_MolPropertiesListView";
            this._MolPropertiesListView.ShowItemToolTips = true;
            this._MolPropertiesListView.Size = new System.Drawing.Size(304, 191);
            this._MolPropertiesListView.TabIndex = 12;
            this._MolPropertiesListView.UseCompatibleStateImageBehavior = false;
            this._MolPropertiesListView.View = System.Windows.Forms.View.Details;
            // 
            // MolpropColumn
            // 
            this.MolpropColumn.Text = "Property";
            this.MolpropColumn.Width = 102;
            // 
            // MolValueColumn
            // 
            this.MolValueColumn.Text = "Value";
            this.MolValueColumn.Width = 183;
            // 
            // _ToolTipLabel
            // 
            this._ToolTipLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._ToolTipLabel.AutoSize = true;
            this._ToolTipLabel.Location = new System.Drawing.Point(205, 198);
            this._ToolTipLabel.Name = "_ToolTipLabel";
            this._ToolTipLabel.Size = new System.Drawing.Size(33, 13);
            this._ToolTipLabel.TabIndex = 18;
            this._ToolTipLabel.Text = "`testtt";
            this._ToolTipLabel.Visible = false;
            this._ToolTipLabel.VisibleChanged += new System.EventHandler(this.Label_VisibleChanged);
            this._ToolTipLabel.TextChanged += new System.EventHandler(this._ToolTipLabel_TextChanged);
            // 
            // SDFSearch
            // 
            this.AcceptButton = this._SearchButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(591, 253);
            this.Controls.Add(this._QueryPanel);
            this.Controls.Add(this._SearchResultsPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SDFSearch";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SDF Search...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SDFSearch_FormClosing);
            this._QueryPanel.ResumeLayout(false);
            this._QueryPanel.PerformLayout();
            this._SearchModeBox.ResumeLayout(false);
            this._SearchModeBox.PerformLayout();
            this._SearchResultsPanel.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this._SDFSplitContainer.Panel1.ResumeLayout(false);
            this._SDFSplitContainer.Panel2.ResumeLayout(false);
            this._SDFSplitContainer.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._LoadingPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._DGServiceAvailabilityPictureBox)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// IContainer for components to place in disposable part of windows form
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Background worker
        /// </summary>
        private System.ComponentModel.BackgroundWorker _bgwFillSDFData;

        /// <summary>
        /// Loads the records chosen by Next, Prev and the record box. Its IsBusy check stops
        /// overlapping loads.
        /// </summary>
        private System.ComponentModel.BackgroundWorker _bgwLoadData;
        
        /// <summary>
        /// Owned by components. It shows fixed tips on the radio buttons and the text of
        /// _ToolTipLabel on the availability icon.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// Holds the query editor, the search mode box, the pre-populate checkbox, and the Search
        /// and Cancel/Results buttons.
        /// </summary>
        private System.Windows.Forms.Panel _QueryPanel;
        /// <summary>
        /// SDF Renditor
        /// </summary>
        protected internal CALSARIX.Draw.Renditor.Renditor renSDF;
        /// <summary>
        /// Set as the form's AcceptButton in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Button _SearchButton;
        /// <summary>
        /// The two radio buttons share this box as their container, so checking one unchecks the
        /// other.
        /// </summary>
        private System.Windows.Forms.GroupBox _SearchModeBox;
        /// <summary>
        /// Serch Exact button
        /// </summary>
        private System.Windows.Forms.RadioButton _ExactButton;
        /// <summary>
        /// Search Substructure Radio button
        /// </summary>
        private System.Windows.Forms.RadioButton _SubStructureRadioButton;
        /// <summary>
        /// Cancel button
        /// </summary>
        private System.Windows.Forms.Button _CancelButton;
        
        /// <summary>
        /// Holds the toolbar and the split view with the structure on one side and properties on
        /// the other. It fills the same area as the query panel.
        /// </summary>
        private System.Windows.Forms.Panel _SearchResultsPanel;

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton _CloseToolBarButton;
        private System.Windows.Forms.ToolStripButton _ViewQueryToolBarButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton _NewSearchButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _ExportToolbarButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton _AvailabilityDGButton;
        private System.Windows.Forms.SplitContainer _SDFSplitContainer;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Shows the record being browsed. After each load, calculated values are computed from its
        /// MolfileString.
        /// </summary>
        private CALSARIX.Draw.Renderer.Renderer renderer1;
        /// <summary>
        /// Holds the one-based number of the record shown. Pressing Enter here jumps to the number
        /// typed.
        /// </summary>
        private System.Windows.Forms.TextBox _CountTextBox;
        private System.Windows.Forms.Label _TotalCount;
        private System.Windows.Forms.Label _RecordLabel;
        private System.Windows.Forms.Button _NextButton;
        private System.Windows.Forms.Button _PrevButton;
        private System.Windows.Forms.Panel panel2;
        /// <summary>
        /// Its visibility controls whether the availability icon is shown.
        /// </summary>
        private System.Windows.Forms.Label _DGAvailable;
        private System.Windows.Forms.PictureBox _LoadingPictureBox;
        private System.Windows.Forms.PictureBox _DGServiceAvailabilityPictureBox;
        /// <summary>
        /// Holds the shown record's properties in three named groups. Exports read names and
        /// selection from this list.
        /// </summary>
        private System.Windows.Forms.ListView _MolPropertiesListView;
        private System.Windows.Forms.ColumnHeader MolpropColumn;
        private System.Windows.Forms.ColumnHeader MolValueColumn;
        /// <summary>
        /// Always kept hidden. Text written to it becomes the availability icon's tooltip.
        /// </summary>
        private System.Windows.Forms.Label _ToolTipLabel;
        /// <summary>
        /// Its state is saved as a user key on closing and read back in the constructor.
        /// </summary>
        private System.Windows.Forms.CheckBox _PrePopulateCheckBox;
    }

}
