namespace CALSARIX.Draw.Editor.EditorControl.dialogs
{
    partial class DownloadTemplatesFromHubProgress
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._PanelContainer = new System.Windows.Forms.Panel();
            this._StatusLabel = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._PanelContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // _PanelContainer
            // 
            this._PanelContainer.Controls.Add(this._StatusLabel);
            this._PanelContainer.Controls.Add(this.pictureBox1);
            this._PanelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._PanelContainer.Location = new System.Drawing.Point(0, 0);
            this._PanelContainer.Name = "_PanelContainer";
            this._PanelContainer.Size = new System.Drawing.Size(298, 104);
            this._PanelContainer.TabIndex = 2;
            // 
            // _StatusLabel
            // 
            this._StatusLabel.AutoSize = true;
            this._StatusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._StatusLabel.Location = new System.Drawing.Point(42, 80);
            this._StatusLabel.Name = "_StatusLabel";
            this._StatusLabel.Size = new System.Drawing.Size(214, 16);
            this._StatusLabel.TabIndex = 3;
            this._StatusLabel.Text = "Connecting to Server...Please Wait";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::CALSARIX.Draw.Editor.Properties.Resources.DownloadingProgress;
            this.pictureBox1.Location = new System.Drawing.Point(111, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(66, 66);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // DownloadTemplatesFromHubProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(298, 104);
            this.Controls.Add(this._PanelContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadTemplatesFromHubProgress";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DownloadTemplatesFromHubProgress";
            this.Load += new System.EventHandler(this.DownloadTemplatesFromHubProgress_Load);
            this._PanelContainer.ResumeLayout(false);
            this._PanelContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel _PanelContainer;
        private System.Windows.Forms.Label _StatusLabel;
        private System.Windows.Forms.PictureBox pictureBox1;
    }
}
