/*
 * Lists every service in Dialog.strServices in a two-column grid, with the name in cell 0 and the
 * status in cell 1. readXMLServicesintoDGV marks rows "Refreshing...", parses the XML and runs one
 * internet and one intranet check. It then gives three built-in names a fixed good status, marks
 * services whose network is missing "No Service", and starts a BackgroundWorker for each remaining
 * one. Each worker runs UpdateStatus off the UI thread, and its result goes to
 * StatusUpdateComplete, which colours the row and sets Dialog.ReadyForInput once no row is empty
 * or refreshing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Dialogs;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;

   
namespace CALSARIX.Draw.StructureResolver
{
    public class frmStatus : Form
    {
        private StructureResolverDialog Dialog;

        /// <summary>
        /// Results of the two connectivity checks, recomputed on every refresh before any row is
        /// evaluated.
        /// </summary>
        private bool blnInternetConnected;
        private bool blnIntranetConnected;

        private IContainer components;
        private Button btnRefresh;
        protected internal DataGridView dgvStatus;
        private Button btnHide;
        private DataGridViewTextBoxColumn colServiceName;
        private DataGridViewTextBoxColumn colStatus;

        public frmStatus(StructureResolverDialog dialog)
        {
			Dialog = dialog;
            InitializeComponent();
        }

		/// <summary>
		/// firstload true adds one grid row per service; false, as used by Refresh, rewrites the
		/// existing rows by index.
		/// </summary>
		public void CheckStatus(bool firstload)
		{
			readXMLServicesintoDGV(Dialog.strServices, firstload);
		}

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            CheckStatus(false);
        }

        private void readXMLServicesintoDGV(string xmltext, bool firstload)
        {
            // The literal "No Data" text means nothing is loaded, and the grid is then left
            // unchanged.
            if (xmltext != "No Data")
            {
                // Each existing row shows yellow "Refreshing..." until its new status arrives;
                // DoEvents lets the grid repaint before the blocking network checks below.
                for (int i = 0; i < dgvStatus.RowCount; i++)
                {
                    dgvStatus.Rows[i].Cells[1].Value = "Refreshing...";
                    dgvStatus.Rows[i].Cells[1].Style.BackColor = System.Drawing.Color.Yellow;
                    Application.DoEvents();
                }

                // Build XML document from the service XML text - not 100% sure this is the best way to do it, but it works.
                TextReader txtreader = new StringReader(xmltext);
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(txtreader);
                XmlNodeList xmlNodeListLoop;
                xmlNodeListLoop = xmldoc.DocumentElement.SelectSingleNode("Services").SelectNodes("Service");

                // Both checks run once per refresh on the UI thread and can block it until the
                // connection attempt or DNS lookup ends.
                blnInternetConnected = InternetConnectionExists();

                blnIntranetConnected = IntranetConnectionExists();

                Cursor = Cursors.WaitCursor;

                for (int i = 0; i < xmlNodeListLoop.Count; i++)
                {
					// On a refresh the grid may have fewer rows than services; Rows[i] then throws
					// ArgumentOutOfRangeException and the catch adds the missing row before
					// filling it.
					if (firstload)
					{
						dgvStatus.Rows.Add();
					}

					try
					{
						dgvStatus.Rows[i].Cells[0].Value = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("name").InnerText;
						dgvStatus.Rows[i].Cells[0].Style.SelectionForeColor = System.Drawing.Color.Black;
					}
					catch (ArgumentOutOfRangeException)
					{
						dgvStatus.Rows.Add();
						dgvStatus.Rows[i].Cells[0].Value = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("name").InnerText;
						dgvStatus.Rows[i].Cells[0].Style.SelectionForeColor = System.Drawing.Color.Black;
					}
                    // Names are compared lower-cased, so "LANDATIA" also matches, and the cell is
                    // rewritten with fixed casing; these three entries are never polled and are
                    // set green with "Good Service".
                    if (xmlNodeListLoop.Item(i).Attributes.GetNamedItem("name").InnerText.ToLower() == "landatia")
                    {
						dgvStatus.Rows[i].Cells[0].Value = "LandaTia";
						dgvStatus.Rows[i].Cells[1].Value = "Good Service";
						dgvStatus.Rows[i].Cells[1].Style.BackColor = System.Drawing.Color.Green;
					}
					else if (xmlNodeListLoop.Item(i).Attributes.GetNamedItem("name").InnerText.ToLower() == "caldadexapi")
					{
						dgvStatus.Rows[i].Cells[0].Value = "CaldaDexAPI";
                        dgvStatus.Rows[i].Cells[1].Value = "Good Service";
                        dgvStatus.Rows[i].Cells[1].Style.BackColor = System.Drawing.Color.Green;
					}
					else if(xmlNodeListLoop.Item(i).Attributes.GetNamedItem("name").InnerText.ToLower() == "csinlinedecoder")
					{
						dgvStatus.Rows[i].Cells[0].Value = "CSInlineDecoder";
						dgvStatus.Rows[i].Cells[1].Value = "Good Service";
						dgvStatus.Rows[i].Cells[1].Style.BackColor = System.Drawing.Color.Green;
					}
                    else
                    {
                        // Every other Service needs assembly, namespace, token and servicetype
                        // attributes; a missing one makes GetNamedItem return null and throws out
                        // of this loop.
                        string strAssemblyName = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("assembly").InnerText;
                        string strServiceName = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("namespace").InnerText;
                        string strToken = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("token").InnerText;

                        string strEval = xmlNodeListLoop.Item(i).Attributes.GetNamedItem("servicetype").InnerText.ToLower();

                        // A servicetype other than internet or intranet is polled whatever the
                        // connectivity checks found.
                        if (strEval == "internet" & !blnInternetConnected)
                        {
                            dgvStatus.Rows[i].Cells[1].Value = "No Service";
                            dgvStatus.Rows[i].Cells[1].Style.BackColor = System.Drawing.Color.Red;
                        }
                        else if (strEval == "intranet" & !blnIntranetConnected)
                        {
                            dgvStatus.Rows[i].Cells[1].Value = "No Service";
                            dgvStatus.Rows[i].Cells[1].Style.BackColor = System.Drawing.Color.Red;
                        }
                        else
                        {
                            // One worker per service; the node and the row index travel in the
                            // argument array, so each result lands in row i even when workers
                            // finish out of order.
                            BackgroundWorker bgwUpdateStatus = new BackgroundWorker();
                            object[] parameters = { xmlNodeListLoop.Item(i), i };

                            bgwUpdateStatus.DoWork += bgwUpdateStatus_DoWork;
                            bgwUpdateStatus.RunWorkerCompleted += bgwUpdateStatus_RunWorkerCompleted;
                            bgwUpdateStatus.RunWorkerAsync(parameters);
                        }
                    }
                    Application.DoEvents();
                }
                // The wait cursor covers only starting the workers; polls may still be running
                // after it is reset.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Runs on the worker thread. It reads the service attributes and has DynamicInvocation run
        /// "PollService"; if anything throws, the message is shown and the untouched two-element
        /// array of nulls is returned, which StatusUpdateComplete turns into "No Service". Returns
        /// the status array and the row index.
        /// </summary>
        private object[] UpdateStatus(object argument)
        {
            object[] args = (object[])argument;
            XmlNode node = (XmlNode)args[0];

			string[] strStatus = new string[2];

            try
            {
				string strAssemblyName = node.Attributes.GetNamedItem("assembly").InnerText;
				string strServiceName = node.Attributes.GetNamedItem("namespace").InnerText;
				string strToken = node.Attributes.GetNamedItem("token").InnerText;

				string strResponseType = node.Attributes.GetNamedItem("servicetype").InnerText.ToLower();

				DynamicInvocation checkstatus = new DynamicInvocation();
				strStatus = checkstatus.invokeProcess("PollService", strAssemblyName, strServiceName, "", "", strToken);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return new object[] { strStatus, args[1] };
        }

        /// <summary>
        /// Runs when a worker completes. The status cell gets arrStatus[0], or "No Service" when
        /// that is null or empty; "No Service" is coloured red, "Missing Dll" blue, and any other
        /// text green.
        /// </summary>
        private void StatusUpdateComplete(object[] args)
        {
            string[] arrStatus = (string[])args[0];
            int rowindex = (int)args[1];

            try
            {
                if (!string.IsNullOrEmpty(arrStatus[0]))
                {
                    dgvStatus.Rows[rowindex].Cells[1].Value = arrStatus[0];
                }
                else
                {
                    dgvStatus.Rows[rowindex].Cells[1].Value = "No Service";
                }
                if (dgvStatus.Rows[rowindex].Cells[1].Value.ToString() == "No Service")
                {
                    dgvStatus.Rows[rowindex].Cells[1].Style.BackColor = System.Drawing.Color.Red;
                }
                else if ("Missing Dll".Equals(dgvStatus.Rows[rowindex].Cells[1].Value.ToString()))
                {
                    dgvStatus.Rows[rowindex].Cells[1].Style.BackColor = System.Drawing.Color.Blue;
                }
                else
                {
                    dgvStatus.Rows[rowindex].Cells[1].Style.BackColor = System.Drawing.Color.Green;
                }

                //We should check if we're done, and then signal saying the dialog is ready for input
                bool bIsReady = true;
                // Rows filled without a worker already hold a final value, so only rows still null
                // or "Refreshing..." hold back readiness; ReadyForInput is set nowhere else in
                // this class.
                foreach (DataGridViewRow dgvr in dgvStatus.Rows)
                {
                    if (dgvr.Cells[1].Value == null || dgvr.Cells[1].Value.Equals("Refreshing..."))
                    {
                        bIsReady = false;
                        break;
                    }
                }

                if (bIsReady)
                {
                    Dialog.ReadyForInput = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The TcpClient constructor connects to the configured host and port at once; an
        /// unresolved host or a refused connection throws and gives false.
        /// </summary>
        private bool InternetConnectionExists()
        {
            try
            {
                TcpClient client = new TcpClient(Editor.Properties.Settings.Default.InternetConnectionTestURL, Editor.Properties.Settings.Default.InternetConnectionTestPort);

                bool result = true;
                if (!client.Connected)
                {
                    result = false;
                }
                client.Close();
                return result;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// True only when DNS for the configured name returns an address whose text equals the
        /// configured IP exactly; a failed lookup or no match gives false.
        /// </summary>
        private bool IntranetConnectionExists()
        {
            try
            {
                bool blnFQDN = false;

                foreach (IPAddress RetrievedIPAddress in Dns.GetHostAddresses(Editor.Properties.Settings.Default.IntranetConnectionTestFQDN))
                {
                    if (RetrievedIPAddress.ToString() == Editor.Properties.Settings.Default.IntranetConnectionTestIP)
                    {
                        blnFQDN = true;
                        break;
                    }
                }


                return blnFQDN;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Hides instead of closing, so the same form and its rows can be shown again and
        /// refreshed.
        /// </summary>
        private void btnHide_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Runs on a thread-pool thread; the returned array becomes e.Result for the completion
        /// handler.
        /// </summary>
        private void bgwUpdateStatus_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = UpdateStatus(e.Argument);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// A BackgroundWorker started from the UI thread raises this event on that thread, so the
        /// grid can be updated here directly.
        /// </summary>
        private void bgwUpdateStatus_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                StatusUpdateComplete((object[])e.Result);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AllowUserToAddRows is false, so the grid has no blank new row; its null status would
        /// otherwise keep the readiness check in StatusUpdateComplete from ever passing. With
        /// ControlBox false, the Hide button is the only shown way to dismiss the window, which
        /// TopMost keeps above other windows.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            dgvStatus = new DataGridView();
            colServiceName = new DataGridViewTextBoxColumn();
            colStatus = new DataGridViewTextBoxColumn();
            btnRefresh = new Button();
            btnHide = new Button();
            ((ISupportInitialize)dgvStatus).BeginInit();
            SuspendLayout();
            // 
            // dgvStatus
            // 
            dgvStatus.AllowUserToAddRows = false;
            dgvStatus.AllowUserToDeleteRows = false;
            dgvStatus.AllowUserToResizeColumns = false;
            dgvStatus.AllowUserToResizeRows = false;
            dgvStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgvStatus.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvStatus.Columns.AddRange(new DataGridViewColumn[] { colServiceName, colStatus });
            dgvStatus.Location = new System.Drawing.Point(9, 11);
            dgvStatus.Margin = new Padding(2);
            dgvStatus.MultiSelect = false;
            dgvStatus.Name = "dgvStatus";
            dgvStatus.ReadOnly = true;
            dgvStatus.RowHeadersVisible = false;
            dgvStatus.RowTemplate.Height = 24;
            dgvStatus.ScrollBars = ScrollBars.Vertical;
            dgvStatus.Size = new System.Drawing.Size(387, 208);
            dgvStatus.TabIndex = 0;
            // 
            // colServiceName
            // 
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.White;
            colServiceName.DefaultCellStyle = dataGridViewCellStyle1;
            colServiceName.HeaderText = "Service Name";
            colServiceName.Name = "colServiceName";
            colServiceName.ReadOnly = true;
            colServiceName.Width = 300;
            // 
            // colStatus
            // 
            colStatus.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colStatus.HeaderText = "Status";
            colStatus.Name = "colStatus";
            colStatus.ReadOnly = true;
            // 
            // btnRefresh
            // 
            btnRefresh.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnRefresh.Location = new System.Drawing.Point(9, 223);
            btnRefresh.Margin = new Padding(2);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new System.Drawing.Size(75, 23);
            btnRefresh.TabIndex = 1;
            btnRefresh.Text = "Refresh";
            btnRefresh.UseVisualStyleBackColor = true;
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            // 
            // btnHide
            // 
            btnHide.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnHide.Location = new System.Drawing.Point(321, 223);
            btnHide.Margin = new Padding(2);
            btnHide.Name = "btnHide";
            btnHide.Size = new System.Drawing.Size(75, 23);
            btnHide.TabIndex = 2;
            btnHide.Text = "Hide";
            btnHide.UseVisualStyleBackColor = true;
            btnHide.Click += new EventHandler(btnHide_Click);
            // 
            // frmStatus
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Inherit;
            ClientSize = new System.Drawing.Size(407, 257);
            ControlBox = false;
            Controls.Add(btnHide);
            Controls.Add(btnRefresh);
            Controls.Add(dgvStatus);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Margin = new Padding(2);
            Name = "frmStatus";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Service Status";
            TopMost = true;
            ((ISupportInitialize)dgvStatus).EndInit();
            ResumeLayout(false);
        }
    }
}
