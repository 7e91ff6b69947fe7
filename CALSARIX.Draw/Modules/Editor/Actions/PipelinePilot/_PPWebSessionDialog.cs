/*
 * Borderless, top-most dialog that signs in to Pipeline Pilot through the user's existing browser
 * session. On Load it navigates a WebBrowser, which is never added to the form's controls, to the
 * endpoint plus a fixed session path. Each completed document either cancels, when the path shows
 * a login page, or reads a session id from the page body and builds a PipelinePilotServer from it.
 * PPHelperClass.TryConnectingViaBrowserSession shows it modally and takes
 * PipelinePilotServerInstance when the result is OK. A marquee bar and status label are all the
 * user sees.
 */
using com.scitegic.proxy;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Actions.PipelinePilot
{
    public class _PPWebSessionDialog : Form
    {
        private WebBrowser _webBrowser;
        private const string PPCLIENTTYPE = "DrawPPInterface";
        private PipelinePilotServer _pipelinePilotServer;
        private string _endPoint;
        private string _sessionIdVal;
        private const string SAuthEndpoint = "/caldadex/websessionid/";

        public _PPWebSessionDialog(string endpoint)
        {
            InitializeComponent();
            _endPoint = endpoint;
        }

        private void PPWebSessionDialog_Load(object sender, EventArgs e)
        {
            _webBrowser = new WebBrowser();

            _webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(Browser_DocumentCompleted);

            // The endpoint must be an absolute URL with scheme and host, otherwise the Uri
            // constructor throws during Load. The path is appended by plain concatenation, so a
            // trailing slash on the endpoint yields a double slash.
            Uri url = new Uri(_endPoint + SAuthEndpoint, UriKind.Absolute);
            _webBrowser.Navigate(url);
        }

        /// <summary>
        /// browser event handler for DocumentCompleted
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// </summary>
        private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // AbsolutePath drops host and query, so login redirects are recognised by path prefix
            // alone.
            String url = e.Url.AbsolutePath;
            if (url.StartsWith("/security/login"))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return; //user not signed in
            }
            else if (url.StartsWith("/foundation/hub/security/auth"))
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return; //user not signed in                
            }

            // The return value is ignored; the session id is read from the field that
            // GetSessionDetails sets.
            GetSessionDetails();
            if (!String.IsNullOrEmpty(_sessionIdVal) && _endPoint != null)
            {
                // The server is built from the session id alone, without username or password.
                _pipelinePilotServer = new PipelinePilotServer(_endPoint, _sessionIdVal);
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Reads the text of the first body element only. Empty when the marker is missing. Any
        /// failure cancels and closes the dialog, then returns an empty string.
        /// </summary>
        private string GetSessionDetails()
        {
            try
            {
                foreach (HtmlElement item in _webBrowser.Document.GetElementsByTagName("body")) //get the first body tag                
                {
                    _sessionIdVal = item.InnerText;
                    if (_sessionIdVal.Contains(value: "data-PPSessionID="))
                    {
                        // Every occurrence of the marker is removed from the whole body text. A
                        // body of "data-PPSessionID=abc123" yields "abc123", but any other text in
                        // the body stays in the id.
                        _sessionIdVal = _sessionIdVal.Replace(oldValue: "data-PPSessionID=", newValue: "");

                        /* works on the first occurence of body tag only */
                        break;
                    }
                    else
                    {
                        _sessionIdVal = String.Empty;
                        break;
                    }
                }
            }
            catch 
            {
                DialogResult = DialogResult.Cancel;
                Close();
                _sessionIdVal = String.Empty;
            }

            return _sessionIdVal;
        }

        /// <summary>
        /// True only after a completed document produced a non-empty session id.
        /// </summary>
        internal bool HasValidPPInstace()
        {
            return _pipelinePilotServer != null;
        }

        internal PipelinePilotServer PipelinePilotServerInstance
        {
            get
            {
                return _pipelinePilotServer;
            }
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the WebBrowser created in Load is not
            // in that container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._BorderPanel = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this._StatusLabel = new System.Windows.Forms.Label();
            this._BorderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _BorderPanel
            // 
            this._BorderPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._BorderPanel.Controls.Add(this.progressBar1);
            this._BorderPanel.Controls.Add(this._StatusLabel);
            this._BorderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._BorderPanel.Location = new System.Drawing.Point(0, 0);
            this._BorderPanel.Name = "_BorderPanel";
            this._BorderPanel.Size = new System.Drawing.Size(320, 68);
            this._BorderPanel.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(4, 31);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(309, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 1;
            // 
            // _StatusLabel
            // 
            this._StatusLabel.AutoSize = true;
            this._StatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._StatusLabel.Location = new System.Drawing.Point(3, 8);
            this._StatusLabel.Name = "_StatusLabel";
            this._StatusLabel.Size = new System.Drawing.Size(317, 16);
            this._StatusLabel.TabIndex = 0;
            this._StatusLabel.Text = "Attempting to connect through browser, Please wait...";
            // 
            // _PPWebSessionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(320, 68);
            this.Controls.Add(this._BorderPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "_PPWebSessionDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PPWebSessionDialog";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.PPWebSessionDialog_Load);
            this._BorderPanel.ResumeLayout(false);
            this._BorderPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private Panel _BorderPanel;
        private ProgressBar progressBar1;
        private Label _StatusLabel;

        #endregion Windows Form Designer generated code
    }
}
