/*
 * Lets the user open an SD file, step through its records one at a time, view each record's
 * structure and its property list, and export records as mol files or as a new SD file. Opening a
 * file resets the view and starts _bgwStartup, which fills _currentSDFStringArray with one string
 * per record. That worker's completion sets _MolCount and starts _bgwSDFLoader for the record at
 * _MolPosition, and that worker's completion may start thumbnail loading. Later navigation
 * (Next/Prev, a typed record number, a thumbnail click) moves _MolPosition and runs _bgwLoadData
 * for the chosen record. The View menu items switch display flags on the shared _SDFHelper and
 * refill the list, and closing the form may save the helper's molecule dictionary as XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Utils;
using System.Diagnostics;
using CALSARIX.Draw.Editor.Properties;
using Label = System.Windows.Forms.Label;

namespace CALSARIX.Draw.Modules.Editor.Dialogs.SDFUtility
{
    public partial class SDFUtility : Form
    {
        /// <summary>
        /// Host editor, passed on to the search dialog and checked by the fragment handler for a
        /// usable canvas.
        /// </summary>
        private EditorModule _Editor;
        /// <summary>
        /// One helper instance serves the whole dialog; the View menu sets its Show* flags, and
        /// every later fill of the property list reads them.
        /// </summary>
        private SDFHelper _SDFHelper = new SDFHelper();
        /// <summary>
        /// Shared progress dialog, replaced by each open and each multi-file mol save; the startup
        /// and loader completion handlers close whichever instance is current.
        /// </summary>
        private SDFProgressDialog _MyProgress;
        /// <summary>
        /// Path of the opened file; _bgwStartup_DoWork reads it on the worker thread, so OpenSDFile
        /// assigns it before starting that worker.
        /// </summary>
        private string _TargetFile = string.Empty;
        /// <summary>
        /// One entry per SD record; null until a load finishes, and set to null again by
        /// OpenSDFile. Every navigation handler indexes it with _MolPosition.
        /// </summary>
        private string[] _currentSDFStringArray;
        /// <summary>
        /// Record count, assigned only in _bgwStartup_RunWorkerCompleted from the array length;
        /// Next/Prev limits and typed record numbers are checked against it.
        /// </summary>
        private int _MolCount;
        /// <summary>
        /// Zero-based index of the shown record, while the count box and thumbnails are one-based:
        /// showing "3 of 10" means _MolPosition is 2.
        /// </summary>
        private int _MolPosition;
        /// <summary>
        /// True only while UpdateThumbNailSelection selects an item in code, so
        /// _ThumbNailsListView_SelectedIndexChanged ignores that selection instead of starting a
        /// new load.
        /// </summary>
        private bool _IsBusy;

        /// <summary>
        /// InitializeComponent must run first because the lines after it touch designer-created
        /// controls. Panel2MinSize keeps the structure pane at least 250 pixels wide once the
        /// thumbnail panel is shown. The renderer accepts dropped files; the two handlers hooked
        /// here are removed again in SDFUtility_FormClosing.
        /// </summary>
        public SDFUtility(EditorModule editor)
        {
            this._Editor = editor;
            this.InitializeComponent();
            this._ThumbnailSplitContainer.Panel2MinSize = 250;
            this.ShowInTaskbar = false;
            
            this.renSDF.AllowDrop = true;
            this.renSDF.DragEnter += new DragEventHandler(renSDF_DragEnter);
            this.renSDF.DragDrop += new DragEventHandler(renSDF_DragDrop);
        }

        /// <summary>
        /// Chains to the editor-only constructor so every control exists before OpenSDFile resets
        /// them and starts the background load.
        /// </summary>
        public SDFUtility(EditorModule editor, string file)
            :this(editor)
        {
            this.OpenSDFile(file);
        }

		#region Members

		/// <summary>
		/// Mirrors the checked state of the DG toolbar button. Each load request copies it into its
		/// argument array, so a running worker keeps the value it started with.
		/// </summary>
		private bool DGServiceEnabled { get; set; }
		/// <summary>
		/// Set to true inside the thumbnail worker once the list is filled. OpenSDFile sets it back
		/// to false so a new file rebuilds its thumbnails and does not reuse the old ones.
		/// </summary>
		private bool IsThumbnailsLoaded { get;  set; }

		#endregion

        #region Event Handlers

        /// <summary>
        /// Resets all per-file state and controls, shows a marquee progress dialog, then starts
        /// _bgwStartup; the record itself is shown later by the worker chain. Any exception raised
        /// during this setup is shown in a message box. That includes the InvalidOperationException
        /// that BackgroundWorker.RunWorkerAsync throws if _bgwStartup is still busy.
        /// </summary>
        private void OpenSDFile(string file)
        {
        	this.Text = "SDF Viewer... { " + Path.GetFileName(file) + " }";
        	this.IsThumbnailsLoaded = false;
            this._TargetFile = file;
            // Starts at the first record. _bgwStartup_RunWorkerCompleted loads the record at this
            // index.
            this._MolPosition = 0;
            
            try
            {
                this.Cursor = Cursors.AppStarting;

                this._DGServiceAvailabilityPictureBox.Image = Resources.DGService;
                this._LoadingPictureBox.Image = Resources.Loading;
                this._MolPropertiesListView.Items.Clear();
                this._ThumbNailsListView.Items.Clear();
                this.renSDF.MolfileString = string.Empty;
                this._NextButton.Enabled = false;
                this._PrevButton.Enabled = false;
                this._CountTextBox.Text = string.Empty;
                // Cleared so that handlers run before the new load finishes see no records and do
                // nothing.
                this._currentSDFStringArray = null;
                this._TotalCount.Text = "of ...";

                this._MyProgress = new SDFProgressDialog();
                this._MyProgress.Text = "SDF Viewer";
                this._MyProgress.lblProgress.Text = "Loading Viewer Please wait...";
                // Centers the dialog on the primary screen's working area: with a working area
                // 1920 wide and a dialog 400 wide, x = (1920 - 400) / 2 = 760.
                this._MyProgress.Location = new Point((Screen.PrimaryScreen.WorkingArea.Width - this._MyProgress.Width) / 2,
                    (Screen.PrimaryScreen.WorkingArea.Height - this._MyProgress.Height) / 2);
                this._MyProgress.progressBar1.Style = ProgressBarStyle.Marquee;
                this._MyProgress.Show();

                this.Cursor = Cursors.Default;
                // Setting TopMost on and then off brings the form to the front without leaving it
                // above other windows.
                this.TopMost = true;
                this.TopMost = false;

                // The worker fills the record array off the UI thread, and its completion handler
                // carries on with showing the first record.
                this._bgwStartup.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "View SDF", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs on the _bgwStartup thread. The helper receives the progress dialog and returns the
        /// record strings, which replace the whole array.
        /// </summary>
        private void FillSDFData(string sdfPath, BackgroundWorker startupThread)
        {
            this._currentSDFStringArray = this._SDFHelper.SDFLoader(sdfPath, this._MyProgress);
        }

        /// <summary>
        /// Used by export, not by the display. It adds ExactMass and TPSA to the dictionary only
        /// when the key is missing and the helper reports success, so a value already read from the
        /// file or service wins over the calculated one.
        /// </summary>
        private void AddCytaTorCalculatedValues(String molfileString, Dictionary<String, String> properties)
        {
            String massValue;
            if (!properties.ContainsKey("ExactMass") && this._SDFHelper.GetMolecularMass(molfileString, out massValue))
            {
                properties["ExactMass"] = massValue;
            }
            String tpsaValue;
            if (!properties.ContainsKey("TPSA") && this._SDFHelper.GetPolarSurfaceArea(molfileString, out tpsaValue))
            {
                properties["TPSA"] = tpsaValue;
            }

        }

        /// <summary>
        /// Adds ExactMass and TPSA rows to the "Data Calculated by Draw" group of the given list,
        /// and does nothing at all when the helper's ShowDrawCalculatedData is off. Callers on a
        /// worker thread take the InvokeRequired branch, which reaches the list only through
        /// BeginInvoke. Callers on the UI thread take the direct branch.
        /// </summary>
        private void AddCheshireCalculatedValues(String molfileString, ListView lv)
        {
            if (this._SDFHelper.ShowDrawCalculatedData)
            {
                if (lv.InvokeRequired)
                {
                    Boolean containsKey = false;
                    lv.BeginInvoke(new MethodInvoker(() =>
                    {
                        containsKey = lv.Items.ContainsKey("ExactMass");
                    }));
                    String massValue;
                    if (!containsKey && this._SDFHelper.GetMolecularMass(molfileString, out massValue))
                    {
                        // The row is built on the worker thread and only added to the list through
                        // BeginInvoke, because ListView.Items may be changed only on the thread
                        // that owns the control.
                        ListViewItem massItem = new ListViewItem("ExactMass");
                        massItem.Name = "ExactMass";
                        massItem.Group = lv.Groups["Data Calculated by Draw"];
                        massItem.SubItems.Add(massValue);
                        lv.BeginInvoke(new MethodInvoker(() =>
                        {
                            lv.Items.Add(massItem);
                        }));
                    }

                    containsKey = false;
                    lv.BeginInvoke(new MethodInvoker(() =>
                    {
                        containsKey = lv.Items.ContainsKey("TPSA");
                    }));
                    String psaValue;
                    if (!containsKey && this._SDFHelper.GetPolarSurfaceArea(molfileString, out psaValue))
                    {
                        ListViewItem tpsaItem = new ListViewItem("TPSA");
                        tpsaItem.Name = "TPSA";
                        tpsaItem.SubItems.Add(psaValue);
                        tpsaItem.Group = lv.Groups["Data Calculated by Draw"];
                        lv.BeginInvoke(new MethodInvoker(() =>
                        {
                            lv.Items.Add(tpsaItem);
                        }));
                    }
                }
                else
                {
                    String massValue;
                    ListViewItem massItem;
                    String psaValue;
                    // The && stops at the first false test, so the mass is not calculated at all
                    // when an ExactMass row is already present; the TPSA test below works the same
                    // way.
                    if (!lv.Items.ContainsKey("ExactMass") && this._SDFHelper.GetMolecularMass(molfileString, out massValue))
                    {
                        massItem = new ListViewItem("ExactMass");
                        massItem.Name = "ExactMass";
                        massItem.Group = lv.Groups["Data Calculated by Draw"];
                        massItem.SubItems.Add(massValue);
                        lv.Items.Add(massItem);
                    }
                    if (!lv.Items.ContainsKey("TPSA") && this._SDFHelper.GetPolarSurfaceArea(molfileString, out psaValue))
                    {

                        ListViewItem tpsaItem = new ListViewItem("TPSA");
                        tpsaItem.Name = "TPSA";
                        tpsaItem.SubItems.Add(psaValue);
                        tpsaItem.Group = lv.Groups["Data Calculated by Draw"];
                        lv.Items.Add(tpsaItem);
                    }
                }
            }
        }

		/// <summary>
		/// Does nothing while no records are loaded. The first call for a file shows the loading
		/// indicators and starts _bgwLoadThumbNails; once thumbnails exist, the call only moves the
		/// selection to the current record.
		/// </summary>
		private void LoadThumbNails()
		{
            Cursor.Current = Cursors.WaitCursor;
			if (this._currentSDFStringArray == null)
			{
				return;
			}
			if (!this.IsThumbnailsLoaded)
			{
                _LoadingThumbNailsPictureBox.Visible = true;
                _LoadingThumbNailsLabel.Visible = true;


                _bgwLoadThumbNails.RunWorkerAsync();
			}
			else
			{
				this.UpdateThumbNailSelection();
			}
            Cursor.Current = Cursors.Default;
		}

        /// <summary>
        /// Takes a one-based record number, which callers have already range-checked, and converts
        /// it to _MolPosition. While _bgwLoadData is busy the request is dropped rather than
        /// queued. Example with 5 records: NavigateTo(5) sets _MolPosition to 4, which equals
        /// _MolCount - 1, so Next is disabled and Prev is enabled.
        /// </summary>
        private void NavigateTo(int recordToNavigate)
        {
        	if (this._bgwLoadData.IsBusy)
			{
        		return;
			}
			this.Cursor = Cursors.AppStarting;
			this._MolPosition = recordToNavigate - 1;
			if (this._MolPosition == this._MolCount - 1)
			{
				this._NextButton.Enabled = false;
			}
			else
			{
				this._NextButton.Enabled = true;
			}
			if (this._MolPosition == 0)
			{
				this._PrevButton.Enabled = false;
			}
			else
			{
				this._PrevButton.Enabled = true;
			}

        	// The old record's availability label and rows are cleared before the worker starts,
        	// so the list only ever collects rows for the new record.
        	this._DGAvailable.Visible = false;
        	this._ToolTipLabel.Text = "";
            this._MolPropertiesListView.Items.Clear();
            this._TotalCount.Text = " of " + this._MolCount;
            this._CountTextBox.Text = (this._MolPosition + 1).ToString();

        	// The array order is record string, property list, renderer, DG flag, availability
        	// label, tooltip label. _bgwLoadData_DoWork unpacks it by position, so both places
        	// must change together.
        	this._bgwLoadData.RunWorkerAsync(new object[] { this._currentSDFStringArray[this._MolPosition],
				this._MolPropertiesListView, this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel});
		}

        /// <summary>
        /// Reads the one-based number from the count box and selects the matching thumbnail: "7"
        /// selects item index 6 and scrolls it into view. Text that is not a number, a number out
        /// of range, or an empty thumbnail list leaves the selection as it is.
        /// </summary>
        private void UpdateThumbNailSelection()
        {
            if (this.IsThumbnailsLoaded)
            {
                Int32 index;
                if (Int32.TryParse(this._CountTextBox.Text, out index)
                    && index > 0 && index <= this._MolCount)
                {
                    if (this._ThumbNailsListView.Items.Count > 0)
                    {
                        // Raised around the selection so that the SelectedIndexChanged event it
                        // fires does not call NavigateTo again.
                        this._IsBusy = true;
                        this._ThumbNailsListView.Items[index - 1].Selected = true;
                        this._ThumbNailsListView.EnsureVisible(index - 1);
                        this._IsBusy = false;
                    }
                }
            }
        }
		#endregion

		#region Export

        /// <summary>
        /// True when the "Data From SD File" group of the displayed record has at least one row;
        /// the SD export options dialog receives this answer.
        /// </summary>
        private bool HasAnySDFileData()
        {
            return !(this._MolPropertiesListView.Groups["Data From SD File"].Items.Count == 0);
        }

        /// <summary>
        /// True when at least one property row is selected; the SD export options dialog receives
        /// this answer so it can offer a selected-rows choice.
        /// </summary>
        private bool HasAnySelectedDataDRows()
        {
            return !(this._MolPropertiesListView.SelectedItems.Count == 0);
        }

        /// <summary>
        /// Uses a new worker for each export. options holds the record choice, the data choice and
        /// the range text, in the order bgwExport_DoWork reads them. The completion handler then
        /// asks where to save.
        /// </summary>
        private void PerformExportAsync(Object[] options)
        {
            BackgroundWorker bgwExport = new BackgroundWorker();
            bgwExport.WorkerSupportsCancellation = true;
            bgwExport.WorkerReportsProgress = true;
            bgwExport.DoWork += new DoWorkEventHandler(bgwExport_DoWork);
            bgwExport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwExport_RunWorkerCompleted);
            bgwExport.RunWorkerAsync(options);
        }


        /// <summary>
        /// Asks for an .sdf target. If the user cancels, the prepared records are discarded;
        /// otherwise the helper writes them all to the chosen file.
        /// </summary>
        private void SaveExport(List<String> exportSDFList)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "SD Files (*.sdf)|*.sdf";
            saveDialog.Title = "Export";
            saveDialog.ValidateNames = true;
            saveDialog.CheckPathExists = true;
            saveDialog.AutoUpgradeEnabled = true;
            saveDialog.AddExtension = true;

            DialogResult dlgResult = saveDialog.ShowDialog();
            if (dlgResult != DialogResult.OK)
            {
                return;
            }

            this._SDFHelper.Export(saveDialog.FileName,
                exportSDFList.ToArray());
        }

		#endregion

        /// <summary>
        /// Builds the text of every record to export, either for all records or for the range text,
        /// with a marquee progress dialog shown while it works. bgwExport_DoWork calls it on the UI
        /// thread through Invoke, so the dialog and the list view are used from their own thread.
        /// </summary>
        private List<string> PerformExport(RecordExport recordExportOption, DataExport dataExportOption, string range)
        {
            SDFProgressDialog progressDlg = null;
            List<String> exportSDFList = new List<string>();
            switch (recordExportOption)
            {
                case RecordExport.All:
                    //add all records
                    progressDlg = new SDFProgressDialog();
                    progressDlg.lblProgress.Text = "Preparing Export...  Please wait...";
                    progressDlg.Text = "SDF Viewer...";
                    // Centers the dialog on this form: a form at x 100 and 737 wide with a dialog
                    // 300 wide gives x = 100 + 368 - 150 = 318.
                    progressDlg.Location = new Point(this.Location.X + this.Width / 2 - progressDlg.Width / 2,
                            this.Location.Y + this.Height / 2 - progressDlg.Height / 2);
                    progressDlg.progressBar1.Style = ProgressBarStyle.Marquee;

                    progressDlg.Show();

                    exportSDFList = this.GetPropertiesToExport(dataExportOption);

                    break;
                case RecordExport.Range:
                    progressDlg = new SDFProgressDialog();
                    progressDlg.lblProgress.Text = "Preparing Export...  Please wait...";
                    progressDlg.Text = "SDF Viewer...";
                    progressDlg.Location = new Point(this.Location.X + this.Width / 2 - progressDlg.Width / 2,
                            this.Location.Y + this.Height / 2 - progressDlg.Height / 2);
                    progressDlg.progressBar1.Style = ProgressBarStyle.Marquee;

                    progressDlg.Show();

                    exportSDFList = this.GetPropertiesToExport(dataExportOption, range);
                    break;
            }
            progressDlg.Close();
            return exportSDFList;
        }

        /// <summary>
        /// For each record in file order: take its molfile, read the record's own data fields, add
        /// the helper's molecule properties, then add calculated values only for missing keys. The
        /// row names of the displayed record then choose which of these values go into the output.
        /// </summary>
        private List<String> GetPropertiesToExport(DataExport dataExportOptions)
        {
            Dictionary<String, String> molProperties = new Dictionary<string, string>();
            List<String> sdfData = new List<string>();

            foreach (String record in this._currentSDFStringArray)
            {
                String tempMolfile = this._SDFHelper.GetMolFromRecord(record);
                // The dictionary is reused for every record, so it is emptied first; otherwise
                // values from the previous record would be exported with this one.
                molProperties.Clear();
                this._SDFHelper.GetSDFData(record, molProperties);

                this._SDFHelper.GetMolProperties(tempMolfile, molProperties, this.DGServiceEnabled);

                this.AddCytaTorCalculatedValues(tempMolfile, molProperties);
                sdfData.Add(this.GetSDFRecordWithSelectedProperties(tempMolfile, this._MolPropertiesListView, molProperties, dataExportOptions));
            }
            return sdfData;
        }

        /// <summary>
        /// Same as the all-records export, but only for the one-based positions ParseRange returns
        /// between 1 and the record count. A position returned twice is exported once, at its first
        /// place. Subtracting one turns a position into an array index: position 1 reads
        /// _currentSDFStringArray[0].
        /// </summary>
        private List<String> GetPropertiesToExport(DataExport dataExportOptions, String range)
        {
            Dictionary<String, String> molProperties = new Dictionary<string, string>();
            List<String> sdfData = new List<string>();

            List<Int32> sourcePositions = new List<int>();

            foreach (Int32 index in SDFHelper.ParseRange(range, 1, this._currentSDFStringArray.Length))
            {
                if (sourcePositions.Contains(index))
                {
                    continue;
                }
                sourcePositions.Add(index);

                String tempMolfile = this._SDFHelper.GetMolFromRecord(this._currentSDFStringArray[index - 1]);
                molProperties.Clear();
                this._SDFHelper.GetSDFData(this._currentSDFStringArray[index - 1], molProperties);
                this._SDFHelper.GetMolProperties(tempMolfile, molProperties, this.DGServiceEnabled);
                

                this.AddCytaTorCalculatedValues(tempMolfile, molProperties);
                sdfData.Add(this.GetSDFRecordWithSelectedProperties(tempMolfile, this._MolPropertiesListView, molProperties, dataExportOptions));

            }
            return sdfData;
        }

        /// <summary>
        /// Appends one data field per chosen property to the record's molfile. Property names come
        /// from rows in the displayed list (the selected rows and/or whole groups, as the
        /// DataExport bit flags choose), while values come from this record's dictionary. A name
        /// the record lacks is skipped. Sections are written in a fixed order: selected rows,
        /// service data, calculated data, SD file data.
        /// </summary>
        private String GetSDFRecordWithSelectedProperties(String molfile, ListView lvMolProperties, Dictionary<String, String> molProperties, DataExport dataExportOptions)
        {
            StringBuilder sbProperty = new StringBuilder();

                    if ((dataExportOptions & DataExport.SelectedRows) != 0)
                    {
                        foreach (ListViewItem lvi in lvMolProperties.SelectedItems)
                        {
                            if (molProperties.ContainsKey(lvi.SubItems[0].Text))
                            {
                                // Each field is a header line with the name in angle brackets,
                                // then the value, then a blank line. For name "MW" and value
                                // "180.16" it writes "\r\n> <MW>\r\n180.16\r\n".
                                sbProperty.Append(String.Format("\r\n> <{0}>\r\n{1}\r\n",
                                    lvi.SubItems[0].Text,
                                    molProperties[lvi.SubItems[0].Text]));
                            }
                        }
                    }

                    if ((dataExportOptions & DataExport.DGServiceData) != 0)
                    {
                        foreach (ListViewItem lvi in lvMolProperties.Groups["Data From DG Web Service"].Items)
                        {
                            if (molProperties.ContainsKey(lvi.SubItems[0].Text))
                            {
                                sbProperty.Append(String.Format("\r\n> <{0}>\r\n{1}\r\n",
                                    lvi.SubItems[0].Text,
                                    molProperties[lvi.SubItems[0].Text]));
                            }
                        }
                    }

                    if ((dataExportOptions & DataExport.DrawCalcData) != 0)
                    {
                        foreach (ListViewItem lvi in lvMolProperties.Groups["Data Calculated by Draw"].Items)
                        {
                            if (molProperties.ContainsKey(lvi.SubItems[0].Text))
                            {
                                sbProperty.Append(String.Format("\r\n> <{0}>\r\n{1}\r\n",
                                    lvi.SubItems[0].Text,
                                    molProperties[lvi.SubItems[0].Text]));
                            }
                        }
                    }

                    if ((dataExportOptions & DataExport.SDFileData) != 0)
                    {
                        foreach (ListViewItem lvi in lvMolProperties.Groups["Data From SD File"].Items)
                        {
                            if (molProperties.ContainsKey(lvi.SubItems[0].Text))
                            {
                                sbProperty.Append(String.Format("\r\n> <{0}>\r\n{1}\r\n",
                                    lvi.SubItems[0].Text,
                                    molProperties[lvi.SubItems[0].Text]));
                            }
                        }
                    }


                    // TrimEnd with an empty char array removes trailing white space, so the fields
                    // follow the molfile's last line directly. The "$$$$" line then closes the
                    // record.
                    return molfile.TrimEnd(new Char[] { }) +
                        sbProperty.ToString() + "\n$$$$\r\n";
                }

        /// <summary>
        /// Turns the range text into one-based positions with duplicates removed and first-seen
        /// order kept; the Save As mol range export reads them.
        /// </summary>
        private List<Int32> GetSDFPositionsToExport(String range)
        {
            List<Int32> sourcePositions = new List<int>();
            foreach (Int32 index in SDFHelper.ParseRange(range, 1, this._currentSDFStringArray.Length))
            {
                if (sourcePositions.Contains(index))
                {
                    continue;
                }
                sourcePositions.Add(index);
            }
            return sourcePositions;
        }

        /// <summary>
        /// Needs loaded records. It opens the modal search dialog with the editor, all records, the
        /// displayed record and the DG flag, and the using block disposes the dialog after it
        /// closes.
        /// </summary>
        private void _SDToolBarQueryButton_Click(object sender, EventArgs e)
        {
            if (this._currentSDFStringArray == null || this._currentSDFStringArray.Length == 0)
            {
                MessageBox.Show("Please open an SD file and then try again!", "No Data", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
            using(SDFSearch sdfSearch = new SDFSearch(this._Editor, this._currentSDFStringArray, this._currentSDFStringArray[this._MolPosition], this.DGServiceEnabled))
            {
                sdfSearch.ShowDialog(this);
            }
        }

        /// <summary>
        /// The mol save loops run on the UI thread, so DoEvents lets the progress dialog repaint
        /// and its cancel state change between files. The bar stops one step short of Maximum: with
        /// Maximum 10 it stops at 9.
        /// </summary>
        private void DoProgress()
        {
            Application.DoEvents();
            if (this._MyProgress.progressBar1.Value != this._MyProgress.progressBar1.Maximum - 1)
            {
                this._MyProgress.progressBar1.PerformStep();
            }
            Application.DoEvents();
        }

        /// <summary>
        /// ReportProgress fires first, so _bgwSDFLoader_ProgressChanged updates the counters and
        /// clears the list on the UI thread before the helper fills the list. The argument order is
        /// the same as the one NavigateTo builds.
        /// </summary>
        private void _bgwSDFLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            this._bgwSDFLoader.ReportProgress(100);
            object[] arguments = (object[])e.Argument;
            string sdfRecord = (string)arguments[0];
            ListView propertiesListView = (ListView)arguments[1];
            Renderer.Renderer renderer = (Renderer.Renderer)arguments[2];
            bool dgServiceEnabled = (bool)arguments[3];
            Label dgAvailableLabel = (Label)arguments[4];
            Label toolTipLabel = (Label)arguments[5];
            this._SDFHelper.GetSDFData(sdfRecord, propertiesListView, renderer, dgServiceEnabled, dgAvailableLabel, toolTipLabel);
            // Calculated values use the molfile the renderer holds after GetSDFData returns.
            this.AddCheshireCalculatedValues(renderer.MolfileString, propertiesListView);
        }

        /// <summary>
        /// Runs on the UI thread in reply to the ReportProgress call at the start of the loader's
        /// DoWork.
        /// </summary>
        private void _bgwSDFLoader_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this._TotalCount.Text = " of " + this._MolCount;
            this._CountTextBox.Text = (this._MolPosition + 1).ToString();
            this._MolPropertiesListView.Items.Clear();
        }

        /// <summary>
        /// Closes the progress dialog OpenSDFile opened, ending the open sequence; thumbnails load
        /// now only when the View menu's Thumbnails item is checked.
        /// </summary>
        private void _bgwSDFLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this._MyProgress.Close();
            if (this._ThumbnailsButton.Checked)
            {
                Application.DoEvents();
                this.LoadThumbNails();
            }
            this.Cursor = Cursors.Default;
            Application.DoEvents();
        }

        /// <summary>
        /// The progress value is ignored; the report only makes the UI-thread handler change the
        /// progress text before the slow load.
        /// </summary>
        private void _bgwStartup_DoWork(object sender, DoWorkEventArgs e)
        {
            this._bgwStartup.ReportProgress(-1);
            this.FillSDFData(this._TargetFile, this._bgwStartup);
        }

        private void _bgwStartup_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this._MyProgress.lblProgress.Text = "Loading SDF data...";
        }

        /// <summary>
        /// Null or empty results close the progress dialog and stop, and _MolCount keeps its
        /// previous value. Otherwise Next is enabled only when there are at least two records, and
        /// the loader worker shows the record at _MolPosition, which OpenSDFile set to 0.
        /// </summary>
        private void _bgwStartup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this._currentSDFStringArray == null || this._currentSDFStringArray.Length == 0)
            {
                this.Cursor = Cursors.Default;
                this._MyProgress.Close();
                return;
            }

            this.Cursor = Cursors.AppStarting;
            this._MolCount = this._currentSDFStringArray.Length;
            this._MyProgress.lblProgress.Text = "Loading SDF data (" + this._MolCount + " records)";
            this._NextButton.Enabled = this._MolCount > 1;
            this._MolPropertiesListView.Items.Clear();
            this._bgwSDFLoader.RunWorkerAsync(new object[] { this._currentSDFStringArray[this._MolPosition],
                this._MolPropertiesListView, this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel});
        }

        /// <summary>
        /// Unpacks the argument array by position and has the helper fill the property list and
        /// renderer for one record, then adds the calculated rows.
        /// </summary>
        private void _bgwLoadData_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] arguments = (object[])e.Argument;
            string sdfRecord = (string)arguments[0];
            ListView propertiesListView = (ListView)arguments[1];
            Renderer.Renderer renderer = (Renderer.Renderer)arguments[2];
            bool dgServiceEnabled = (bool)arguments[3];
            Label dgAvailableLabel = (Label)arguments[4];
            Label toolTipLabel = (Label)arguments[5];
            if (!e.Cancel)
            {
                this._SDFHelper.GetSDFData(sdfRecord, propertiesListView, renderer, dgServiceEnabled, dgAvailableLabel, toolTipLabel);
            }
            if (!e.Cancel)
            {
                this.AddCheshireCalculatedValues(renderer.MolfileString, propertiesListView);
            }
        }

        /// <summary>
        /// Hides the loading picture Next and Prev showed, moves the thumbnail selection to the new
        /// record when thumbnails are on, and restores the cursor.
        /// </summary>
        private void _bgwLoadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this._LoadingPictureBox.Visible = false;
            if (this._ThumbnailsButton.Checked)
            {
                this.UpdateThumbNailSelection();
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Invoke blocks this worker until PerformExport has finished on the UI thread, and the
        /// list it returns becomes the worker's result.
        /// </summary>
        private void bgwExport_DoWork(object sender, DoWorkEventArgs e)
        {
            object[] options = (object[])e.Argument;
            RecordExport recordExportOption = (RecordExport)options[0];
            DataExport dataExportOption = (DataExport)options[1];
            string range = options[2].ToString();
            List<String> exportSDFList = null;
            this.Invoke(new MethodInvoker(() =>
            {
                exportSDFList = this.PerformExport(recordExportOption, dataExportOption, range);
            }));
            e.Result = exportSDFList;
        }

        /// <summary>
        /// An exception in DoWork reaches this handler through e.Error; the user then sees the
        /// message and nothing is saved. Otherwise the save dialog opens with the prepared records.
        /// </summary>
        private void bgwExport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show("An error occured while doing the export, Please try again." + e.Error.Message, "Error...", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            List<String> exportSDFList = (List<String>)e.Result;
            this.SaveExport(exportSDFList);
        }

        /// <summary>
        /// The whole fill runs inside Invoke on the UI thread because it changes the list view.
        /// BeginUpdate/EndUpdate stop repainting while items are added, and the loaded flag is set
        /// only after the fill returns.
        /// </summary>
        private void _bgwLoadThumbNails_DoWork(object sender, DoWorkEventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                this._ThumbNailsListView.BeginUpdate();
                this._ThumbNailsListView.Items.Clear();
                this._SDFHelper.ShowThumbNailImages(this._ThumbNailsListView);
                this._ThumbNailsListView.EndUpdate();
                this.IsThumbnailsLoaded = true;
            }));
        }

        /// <summary>
        /// Hides the loading indicators LoadThumbNails showed and selects the thumbnail of the
        /// record now shown.
        /// </summary>
        private void _bgwLoadThumbNails_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this._LoadingThumbNailsPictureBox.Visible = false;
            this._LoadingThumbNailsLabel.Visible = false;
            this.UpdateThumbNailSelection();
            Application.DoEvents();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Opens a drop only when it holds exactly one file whose extension is ".sdf" or ".sd". The
        /// string == compares case-sensitively, so a file ending in ".SDF" is ignored.
        /// </summary>
        private void renSDF_DragDrop(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                return;
            }
            string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (droppedFiles == null || droppedFiles.Length != 1)
            {
                return;
            }
            foreach (string droppedFile in droppedFiles)
            {
                if (Path.GetExtension(droppedFile) == ".sdf" || Path.GetExtension(droppedFile) == ".sd")
                {
                    this.OpenSDFile(droppedFile);
                    return;
                }
            }
        }

        /// <summary>
        /// Uses the same one-file, extension test as the drop handler. Setting Move lets the drop
        /// happen, while None shows the no-drop cursor and suppresses DragDrop.
        /// </summary>
        private void renSDF_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] draggedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (draggedFiles != null && draggedFiles.Length == 1)
                {
                    foreach (string draggedFile in draggedFiles)
                    {
                        if (Path.GetExtension(draggedFile) == ".sdf" || Path.GetExtension(draggedFile) == ".sd")
                        {
                            e.Effect = DragDropEffects.Move;
                            return;
                        }
                    }
                }
            }
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// One .sdf or .sd file that must exist; RestoreDirectory puts the working directory back
        /// after the dialog closes.
        /// </summary>
        private void _SDToolBarOpenSDFileButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.CheckFileExists = true;
            openDialog.CheckPathExists = true;
            openDialog.DefaultExt = "sdf";
            openDialog.Multiselect = false;
            openDialog.RestoreDirectory = true;
            openDialog.Filter = "SDF files |*.sdf; *.sd";
            openDialog.Title = "Open SDF";
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                this.OpenSDFile(openDialog.FileName);
            }
        }

        /// <summary>
        /// A click while a record is still loading is ignored. Holding Ctrl jumps to the last
        /// record. Example with 10 records at position 3: a plain click gives 4, Ctrl gives 9, and
        /// 9 equals _MolCount - 1, so Next is disabled. Prev is always enabled after moving
        /// forward.
        /// </summary>
        private void _NextButton_Click(object sender, EventArgs e)
        {
            if (this._bgwLoadData.IsBusy)
            {
                return;
            }
            this.Cursor = Cursors.AppStarting;
            this._PrevButton.Enabled = true;
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                this._MolPosition = this._MolCount - 1;
            }
            else
            {
                this._MolPosition++;
            }
            if (this._MolPosition == this._MolCount - 1)
            {
                this._NextButton.Enabled = false;
            }

            this._DGAvailable.Visible = false;
            this._ToolTipLabel.Text = "";
            this._MolPropertiesListView.Items.Clear();
            this._TotalCount.Text = " of " + this._MolCount;
            this._CountTextBox.Text = (this._MolPosition + 1).ToString();
            // The loading picture stays visible until _bgwLoadData_RunWorkerCompleted hides it.
            this._LoadingPictureBox.Visible = true;

            this._bgwLoadData.RunWorkerAsync(new object[] { this._currentSDFStringArray[this._MolPosition],
                this._MolPropertiesListView, this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel});
        }

        /// <summary>
        /// Mirror of the Next handler: Ctrl jumps to record 0, a click while loading is ignored,
        /// and Next is always enabled after moving back. Example: from position 1 a plain click
        /// gives 0 and disables Prev.
        /// </summary>
        private void _PrevButton_Click(object sender, EventArgs e)
        {
            if (this._bgwLoadData.IsBusy)
            {
                return;
            }
            this.Cursor = Cursors.AppStarting;
            this._NextButton.Enabled = true;
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                this._MolPosition = 0;
            }
            else
            {
                this._MolPosition--;
            }
            if (this._MolPosition == 0)
            {
                this._PrevButton.Enabled = false;
            }

            this._DGAvailable.Visible = false;
            this._ToolTipLabel.Text = "";
            this._MolPropertiesListView.Items.Clear();
            this._TotalCount.Text = " of " + this._MolCount;
            this._CountTextBox.Text = (this._MolPosition + 1).ToString();
            this._LoadingPictureBox.Visible = true;

            this._bgwLoadData.RunWorkerAsync(new object[] { this._currentSDFStringArray[this._MolPosition],
                this._MolPropertiesListView, this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel});
        }

        /// <summary>
        /// Acts only on Enter, and only for a number from 1 to _MolCount that also fits the array.
        /// Typing 4 with 10 records calls NavigateTo(4), which shows index 3.
        /// </summary>
        private void _CountTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            Int32 record;
            if (e.KeyChar == '\r' && Int32.TryParse(this._CountTextBox.Text, out record)
                && record > 0 && record <= this._MolCount
                && this._currentSDFStringArray != null && record <= this._currentSDFStringArray.Length)
            {
                this.NavigateTo(record);
            }
        }

        /// <summary>
        /// Needs a non-empty structure on the editor canvas and rejects reactions. It then has
        /// FragmentsToSDF process the canvas fragments.
        /// </summary>
        private void _SDToolBarFromSketchFragmentMenuItem_Click(object sender, EventArgs e)
        {
            if (!this._Editor.HasTabs || this._Editor.IsEmpty || !this._Editor.MoleculeHasContents)
            {
                MessageBox.Show("Draw a valid structure in main canvas and try again!", "Empty Canvas...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (this._Editor.Molecule.IsReaction())
            {
                MessageBox.Show("Reactions are not supported!", "Error...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            FragmentsToSDF fragmentsToSDF = new FragmentsToSDF(this._Editor);
            fragmentsToSDF.ProcessFragmentsInCanvas();
        }

        /// <summary>
        /// The flag and the icon follow the button first. Nothing else happens while renSDF.CanCopy
        /// is false. Checked with a connection: when ShowDGServiceData is off, only the
        /// availability check runs; when it is on, the service query also fills the list.
        /// Unchecked, or with no connection, the current record is reloaded from the file.
        /// </summary>
        private void _SDToolBarDiscoveryButton_CheckStateChanged(object sender, EventArgs e)
        {
            this.DGServiceEnabled = this._SDToolBarDiscoveryButton.Checked;
            if (this._SDToolBarDiscoveryButton.Checked)
            {
                this._SDToolBarDiscoveryButton.Image = Resources.success;
            }
            else
            {
                this._SDToolBarDiscoveryButton.Image = Resources.power_icon;
            }
            if (!this.renSDF.CanCopy)
            {
                return;
            }

            if (this._SDToolBarDiscoveryButton.Checked && this._SDFHelper.InternetConnectionExists() && !this._SDFHelper.ShowDGServiceData)
            {
                this.Cursor = Cursors.AppStarting;
                this._LoadingPictureBox.Visible = true;
                this._SDFHelper.IsAvailableinDG(this.renSDF.MolfileString, this._DGAvailable, this._ToolTipLabel);
                this._LoadingPictureBox.Visible = false;
                this.Cursor = Cursors.Default;
                return;
            }
            if (this._SDToolBarDiscoveryButton.Checked && this._SDFHelper.InternetConnectionExists())
            {
                this.Cursor = Cursors.AppStarting;
                this._LoadingPictureBox.Visible = true;
                this._SDFHelper.WebServiceMoleculeQuery(this.renSDF.MolfileString, this._DGAvailable, this._ToolTipLabel, this._MolPropertiesListView);
                this._LoadingPictureBox.Visible = false;
                this.Cursor = Cursors.Default;
                return;
            }

            this._ToolTipLabel.Text = "";
            this.Cursor = Cursors.AppStarting;
            this._MolPropertiesListView.Items.Clear();
            this._LoadingPictureBox.Visible = true;
            // This reload runs synchronously on the UI thread, unlike the worker-based loads used
            // for navigation.
            this._SDFHelper.GetSDFData(this._currentSDFStringArray[this._MolPosition], this._MolPropertiesListView,
                this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel);
            this.AddCheshireCalculatedValues(this.renSDF.MolfileString, this._MolPropertiesListView);
            this._LoadingPictureBox.Visible = false;
            this.Cursor = Cursors.Default;
            // Setting Checked to false raises CheckStateChanged again, so this handler runs a
            // second time with the button off and reloads the record without service data.
            if (this.DGServiceEnabled && !this._SDFHelper.InternetConnectionExists())
            {
                MessageBox.Show(this, "External Data Webservice: unavailable", "SDF Viewer...", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this._SDToolBarDiscoveryButton.Checked = false;
            }
            this._DGAvailable.Visible = false;
        }

        /// <summary>
        /// Shared by both labels. It keeps _ToolTipLabel hidden and shows the service picture
        /// exactly when the availability label is visible.
        /// </summary>
        private void Label_VisibleChanged(object sender, EventArgs e)
        {
            this._ToolTipLabel.Visible = false;
            this._DGServiceAvailabilityPictureBox.Visible = this._DGAvailable.Visible;
        }

        /// <summary>
        /// Any text written to _ToolTipLabel, including by helper calls that receive that label,
        /// becomes the tooltip of the service picture.
        /// </summary>
        private void _ToolTipLabel_TextChanged(object sender, EventArgs e)
        {
            this._toolTip1.SetToolTip(this._DGServiceAvailabilityPictureBox, this._ToolTipLabel.Text);
        }

        /// <summary>
        /// The helper copies the selected rows, names with values, to the clipboard.
        /// </summary>
        private void copySelectedListViewtToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._SDFHelper.CopySelectedListViewToClipboard(this._MolPropertiesListView);
        }

        /// <summary>
        /// The helper copies only the values of the selected rows to the clipboard.
        /// </summary>
        private void copyValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._SDFHelper.CopySelectedValuesToClipboard(this._MolPropertiesListView);
        }

        /// <summary>
        /// Focus is set first so the selected rows show as highlighted while they are being
        /// selected.
        /// </summary>
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this._MolPropertiesListView.Focus();
            foreach (ListViewItem item in this._MolPropertiesListView.Items)
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Writes the helper's static molecule dictionary to MoleculeDictionary.xml under the
        /// application data path, but only when the helper reports updates and the dictionary has
        /// entries. A file holding only an empty root element is deleted again. The outer catch
        /// swallows every exception so closing can always go ahead.
        /// </summary>
        private void SDFUtility_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (SDFHelper.MolDictionaryUpdates)
                {
                    string dictionaryPath = DrawUtil.ApplicationDataPathString + "SDFUtilityDGService\\MoleculeDictionary.xml";
                    XmlTextWriter writer = null;
                    try
                    {
                        if (SDFHelper.MolDictionary.Count > 0)
                        {
                            writer = new XmlTextWriter(dictionaryPath, Encoding.UTF8);
                            writer.Formatting = Formatting.Indented;
                            writer.WriteStartElement("MoleculeDictionary");
                            SDFHelper.MolDictionary.WriteXml(writer);
                            writer.WriteEndElement();
                            writer.Close();
                            if (File.ReadAllText(dictionaryPath) == "<MoleculeDictionary />")
                            {
                                File.Delete(dictionaryPath);
                            }
                        }
                    }
                    catch
                    {
                        if (writer != null)
                        {
                            writer.Close();
                        }
                        if (File.ReadAllText(dictionaryPath) == "<MoleculeDictionary />")
                        {
                            File.Delete(dictionaryPath);
                        }
                    }
                }
                // Delegate removal compares target and method, so a new handler instance removes
                // the one the constructor added.
                this.renSDF.DragEnter -= new DragEventHandler(renSDF_DragEnter);
                this.renSDF.DragDrop -= new DragEventHandler(renSDF_DragDrop);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks for the record choice, range and naming, then writes mol files. Range and All write
        /// one file per record into a chosen folder, with a progress dialog that can cancel the
        /// loop. Current writes the displayed record to a named file or into a folder. A record
        /// choice without a case here returns without writing.
        /// </summary>
        private void _SDToolBarSaveAsMolFileMenuItem_Click(object sender, EventArgs e)
        {
            if (this._currentSDFStringArray == null || this._currentSDFStringArray.Length == 0)
            {
                return;
            }

            RecordExport recordExportOption;
            string range = string.Empty;
            bool isCustomName = false;
            string fileName = string.Empty;
            using (SaveAsMolFileOptionsDialog optionsDialog = new SaveAsMolFileOptionsDialog(this._currentSDFStringArray))
            {
                if (optionsDialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                recordExportOption = optionsDialog.RecordExportOption;
                range = optionsDialog.Range;
                isCustomName = optionsDialog.IsCustomName;
                fileName = optionsDialog.FileName;
            }

            SDFMolfileWriter molfileWriter = new SDFMolfileWriter();
            bool isCancelled = false;
            Application.DoEvents();
            switch (recordExportOption)
            {
                case RecordExport.Range:
                    this._MyProgress = new SDFProgressDialog();
                    this._MyProgress.Text = "Save As Mol Files...";
                    this._MyProgress.lblProgress.Text = "Generating Molfiles... ";
                    this._MyProgress.progressBar1.Step = 1;
                    // Positions are one-based and free of duplicates, so the bar's Maximum is the
                    // number of files to write, and each write passes position - 1 as the array
                    // index.
                    List<Int32> positions = this.GetSDFPositionsToExport(range);
                    this._MyProgress.progressBar1.Maximum = positions.Count;
                    this._MyProgress.Location = new Point(this.Location.X + this.Width / 2 - this._MyProgress.Width / 2,
                        this.Location.Y + this.Height / 2 - this._MyProgress.Height / 2);
                    this._MyProgress.Tag = "";
                    using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                    {
                        folderDialog.ShowNewFolderButton = true;
                        folderDialog.Description = "Select the folder to save the mol files";
                        if (folderDialog.ShowDialog(this) == DialogResult.OK)
                        {
                            this._MyProgress.Show();
                            foreach (Int32 position in positions)
                            {
                                // The cancel state is read before each file, so files already
                                // written stay on disk and the success prompt is skipped.
                                if (this._MyProgress.Cancel)
                                {
                                    isCancelled = true;
                                    break;
                                }
                                this._MyProgress.lblProgress.Text = "Generating Molfiles... " + position + " of " + positions.Count;
                                this.DoProgress();
                                molfileWriter.CreateMolFile(this._currentSDFStringArray, position - 1, fileName, folderDialog.SelectedPath, false);
                            }
                            this._MyProgress.Dispose();
                            if (!isCancelled && MessageBox.Show("Created Mol files successfully, Do you want to view this in folder?", "SDF Utility",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                // Process.Start with a folder path opens that folder in the shell.
                                Process.Start(folderDialog.SelectedPath);
                            }
                        }
                        // Covers the case where the folder dialog was cancelled and the progress
                        // dialog was created but never shown or disposed.
                        if (!this._MyProgress.IsDisposed)
                        {
                            this._MyProgress.Dispose();
                        }
                    }
                    break;
                case RecordExport.Current:
                    if (isCustomName)
                    {
                        using (SaveFileDialog saveDialog = new SaveFileDialog())
                        {
                            saveDialog.Title = "Provide File Name";
                            saveDialog.Filter = "Molfiles (*.mol)|*.mol";
                            saveDialog.DefaultExt = "*.mol";
                            if (saveDialog.ShowDialog(this) == DialogResult.OK)
                            {
                                // A custom name writes just the record text to the path the user
                                // chose, with no folder dialog.
                                molfileWriter.CreateMolFile(this._currentSDFStringArray[this._MolPosition], saveDialog.FileName);
                                if (MessageBox.Show("Created Mol file successfully, Do you want to view this in folder?", "SDF Utility",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    Process.Start(Path.GetDirectoryName(saveDialog.FileName));
                                }
                            }
                        }
                    }
                    else
                    {
                        using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                        {
                            folderDialog.ShowNewFolderButton = true;
                            folderDialog.Description = "Select the folder to save the mol files";
                            if (folderDialog.ShowDialog(this) == DialogResult.OK)
                            {
                                // Without a custom name the writer gets the whole array, the
                                // current index and the options dialog's file name, the same call
                                // shape the loops use.
                                molfileWriter.CreateMolFile(this._currentSDFStringArray, this._MolPosition, fileName, folderDialog.SelectedPath, false);
                                if (MessageBox.Show("Created Mol file successfully, Do you want to view this in folder?", "SDF Utility",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    Process.Start(folderDialog.SelectedPath);
                                }
                            }
                        }
                    }
                    break;
                case RecordExport.All:
                    this._MyProgress = new SDFProgressDialog();
                    this._MyProgress.Text = "Save As Mol Files";
                    this._MyProgress.lblProgress.Text = "Generating Molfiles... ";
                    this._MyProgress.progressBar1.Step = 1;
                    this._MyProgress.progressBar1.Maximum = this._currentSDFStringArray.Length;
                    this._MyProgress.Location = new Point(this.Location.X + this.Width / 2 - this._MyProgress.Width / 2,
                        this.Location.Y + this.Height / 2 - this._MyProgress.Height / 2);
                    this._MyProgress.Tag = "";
                    int recordCount = this._currentSDFStringArray.Length;
                    using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                    {
                        folderDialog.ShowNewFolderButton = true;
                        folderDialog.Description = "Select the folder to save the mol files";
                        if (folderDialog.ShowDialog(this) == DialogResult.OK)
                        {
                            this._MyProgress.Show();
                            for (int recordIndex = 0; recordIndex < recordCount; recordIndex++)
                            {
                                if (this._MyProgress.Cancel)
                                {
                                    isCancelled = true;
                                    break;
                                }
                                this._MyProgress.lblProgress.Text = "Generating Molfiles... " + (recordIndex + 1) + " of " + recordCount;
                                this.DoProgress();
                                molfileWriter.CreateMolFile(this._currentSDFStringArray, recordIndex, fileName, folderDialog.SelectedPath, false);
                            }
                            this._MyProgress.Dispose();
                            if (!isCancelled && MessageBox.Show("Created Mol files successfully, Do you want to view this in folder?", "SDF Utility",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                Process.Start(folderDialog.SelectedPath);
                            }
                        }
                        if (!this._MyProgress.IsDisposed)
                        {
                            this._MyProgress.Dispose();
                        }
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Needs loaded records. When the DG flag is on, the user is warned that service lookups
        /// make export slow and may stop. The options dialog gets the records and whether selected
        /// rows and file data exist, and the export then runs through PerformExportAsync.
        /// </summary>
        private void _SDToolBarSaveAsSDFileMenuItem_Click(object sender, EventArgs e)
        {
            if (this._currentSDFStringArray == null || this._currentSDFStringArray.Length == 0)
            {
                return;
            }
            if (this.DGServiceEnabled && MessageBox.Show(this, "The Check Availability on DiscoveryGate is ON.  Exporting data that includes Availability data from the DiscoveryGate web service can take a long time.  Are you sure you want to continue?",
                "Save SDF Data", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }
            using (SaveAsOptionsDialog optionsDialog = new SaveAsOptionsDialog(this._currentSDFStringArray, this.HasAnySelectedDataDRows(),
                this.DGServiceEnabled, this.HasAnySDFileData()))
            {
                if (optionsDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.PerformExportAsync(new object[] { optionsDialog.RecordExportOption, optionsDialog.DataExportOption, optionsDialog.Range });
                }
            }
        }

        /// <summary>
        /// Checking loads thumbnails or moves their selection, then opens the thumbnail panel and
        /// sets the list's height to the container's height. Unchecking only collapses the panel,
        /// so loaded thumbnails are kept.
        /// </summary>
        private void _ThumbnailsButton_CheckStateChanged(object sender, EventArgs e)
        {
            if (this._ThumbnailsButton.Checked)
            {
                Application.DoEvents();
                this.LoadThumbNails();
                this._ThumbnailSplitContainer.Panel1Collapsed = false;
                this._ThumbNailsListView.Height = this._ThumbnailSplitContainer.Height;
            }
            else
            {
                this._ThumbnailSplitContainer.Panel1Collapsed = true;
            }
        }

        /// <summary>
        /// Ignores selections made in code and empty selections. Otherwise it shows the record
        /// whose one-based number matches the item: item index 2 shows record 3.
        /// </summary>
        private void _ThumbNailsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this._IsBusy || this._ThumbNailsListView.SelectedIndices.Count == 0)
            {
                return;
            }
            Int32 record = this._ThumbNailsListView.SelectedItems[0].Index + 1;
            if (record > 0 && record <= this._MolCount)
            {
                this.NavigateTo(record);
            }
        }

        /// <summary>
        /// Unchecking removes only this group's rows, looping from the end so the indices not yet
        /// visited stay valid, then clears the helper's flag. Checking sets the flag first, then
        /// clears and rebuilds the whole list for the displayed record.
        /// </summary>
        private void dataFromSDFileToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.dataFromSDFileToolStripMenuItem.Checked)
            {
                for (int i = this._MolPropertiesListView.Groups["Data From SD File"].Items.Count - 1; i >= 0; i--)
                {
                    this._MolPropertiesListView.Groups["Data From SD File"].Items[i].Remove();
                }
                this._SDFHelper.ShowSDFileData = false;
                return;
            }
            this._SDFHelper.ShowSDFileData = true;
            this._MolPropertiesListView.Items.Clear();
            if (this._currentSDFStringArray != null && this._currentSDFStringArray.Length != 0)
            {
                this._SDFHelper.GetSDFData(this._currentSDFStringArray[this._MolPosition], this._MolPropertiesListView,
                    this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel);
                this.AddCheshireCalculatedValues(this.renSDF.MolfileString, this._MolPropertiesListView);
            }
        }

        /// <summary>
        /// Same pattern for calculated rows. After a reload the calculated values are added from
        /// the renderer's molfile even when no records are loaded.
        /// </summary>
        private void dataCalculatedByDrawToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.dataCalculatedByDrawToolStripMenuItem.Checked)
            {
                for (int i = this._MolPropertiesListView.Groups["Data Calculated by Draw"].Items.Count - 1; i >= 0; i--)
                {
                    this._MolPropertiesListView.Groups["Data Calculated by Draw"].Items[i].Remove();
                }
                this._SDFHelper.ShowDrawCalculatedData = false;
                return;
            }
            this._SDFHelper.ShowDrawCalculatedData = true;
            this._MolPropertiesListView.Items.Clear();
            if (this._currentSDFStringArray != null && this._currentSDFStringArray.Length != 0)
            {
                this._SDFHelper.GetSDFData(this._currentSDFStringArray[this._MolPosition], this._MolPropertiesListView,
                    this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel);
            }
            this.AddCheshireCalculatedValues(this.renSDF.MolfileString, this._MolPropertiesListView);
        }

        /// <summary>
        /// Same pattern for service rows. The availability label is also hidden before the reload,
        /// so the reload decides whether it shows again.
        /// </summary>
        private void dataFromDGServiceToolStripMenuItem_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.dataFromDGServiceToolStripMenuItem.Checked)
            {
                for (int i = this._MolPropertiesListView.Groups["Data From DG Web Service"].Items.Count - 1; i >= 0; i--)
                {
                    this._MolPropertiesListView.Groups["Data From DG Web Service"].Items[i].Remove();
                }
                this._SDFHelper.ShowDGServiceData = false;
                return;
            }
            this._SDFHelper.ShowDGServiceData = true;
            this._MolPropertiesListView.Items.Clear();
            this._DGAvailable.Visible = false;
            if (this._currentSDFStringArray != null && this._currentSDFStringArray.Length != 0)
            {
                this._SDFHelper.GetSDFData(this._currentSDFStringArray[this._MolPosition], this._MolPropertiesListView,
                    this.renSDF, this.DGServiceEnabled, this._DGAvailable, this._ToolTipLabel);
                this.AddCheshireCalculatedValues(this.renSDF.MolfileString, this._MolPropertiesListView);
            }
        }
    }
}
