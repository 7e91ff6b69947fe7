/*
 * Shows a file in an embedded ActiveX 3D viewer control, optionally converting 2D input to 3D
 * first. The dialog treats that file as its own temporary copy: when it closes, the file is
 * deleted if it still exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    public class DSVisualizerDlg : Form
    {
        readonly string _fileName;
        private IContainer components;
        private AxdsvisualizercontrolLib.AxDSVisualizerControlR2 axDSVisualizerControlR21;
        /// <summary>
        /// The parameterless constructor loads no file and registers no close handler, so nothing
        /// is deleted when this dialog closes.
        /// </summary>
        public DSVisualizerDlg()
        {
            InitializeComponent();
        }

        public DSVisualizerDlg(string fileName)
        {
            InitializeComponent();
            axDSVisualizerControlR21.ImportFromFile(fileName);
            this._fileName = fileName;

            Closed += new EventHandler(DSVisualizerDlg_Closed);
        }

        public DSVisualizerDlg(string fileName, bool convertTo3D)
        {
            InitializeComponent();
            this.axDSVisualizerControlR21.Convert2Dto3D = convertTo3D;
            axDSVisualizerControlR21.ImportFromFile(fileName);
            this._fileName = fileName;
            Closed += new EventHandler(DSVisualizerDlg_Closed);
        }


        void DSVisualizerDlg_Closed(object sender, EventArgs e)
        {
            // The existence check lets the handler run harmlessly if the file was already removed.
            if (File.Exists(_fileName))
                File.Delete(_fileName);
        }

        private void DSVisualizerDlg_Load(object sender, EventArgs e)
        {
            // Centers the dialog over its parent form when it loads.
            CenterToParent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DSVisualizerDlg));
            this.axDSVisualizerControlR21 = new AxdsvisualizercontrolLib.AxDSVisualizerControlR2();
            ((System.ComponentModel.ISupportInitialize)(this.axDSVisualizerControlR21)).BeginInit();
            this.SuspendLayout();
            // 
            // axDSVisualizerControlR21
            // 
            this.axDSVisualizerControlR21.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axDSVisualizerControlR21.Enabled = true;
            this.axDSVisualizerControlR21.Location = new System.Drawing.Point(0, 0);
            this.axDSVisualizerControlR21.Name = "axDSVisualizerControlR21";
            this.axDSVisualizerControlR21.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axDSVisualizerControlR21.OcxState")));
            this.axDSVisualizerControlR21.Size = new System.Drawing.Size(292, 269);
            this.axDSVisualizerControlR21.TabIndex = 0;
            // 
            // DSVisualizerDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 269);
            this.Controls.Add(this.axDSVisualizerControlR21);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "DSVisualizerDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Discovery Studio 3D Viewer";
            this.Load += new System.EventHandler(this.DSVisualizerDlg_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axDSVisualizerControlR21)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
