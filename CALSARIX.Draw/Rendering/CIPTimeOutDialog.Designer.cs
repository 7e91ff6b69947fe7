using System;
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering
{
    partial class CIPTimeOutDialog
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CIPTimeOutDialog));
            this._CheckBoxPanel = new System.Windows.Forms.Panel();
            this._rerunCheckBox = new System.Windows.Forms.CheckBox();
            this._disableSessionCheckBox = new System.Windows.Forms.CheckBox();
            this._disableCheckBox = new System.Windows.Forms.CheckBox();
            this._MainPanel = new System.Windows.Forms.Panel();
            this._InfoIconPictureBox = new System.Windows.Forms.PictureBox();
            this._TimeOutMessageLabel = new System.Windows.Forms.Label();
            this._ImageList = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this._OKButton = new System.Windows.Forms.Button();
            this._CancelButton = new System.Windows.Forms.Button();
            this._CheckBoxPanel.SuspendLayout();
            this._MainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._InfoIconPictureBox)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _CheckBoxPanel
            // 
            this._CheckBoxPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._CheckBoxPanel.Controls.Add(this._rerunCheckBox);
            this._CheckBoxPanel.Controls.Add(this._disableSessionCheckBox);
            this._CheckBoxPanel.Controls.Add(this._disableCheckBox);
            this._CheckBoxPanel.Location = new System.Drawing.Point(3, 69);
            this._CheckBoxPanel.Name = "_CheckBoxPanel";
            this._CheckBoxPanel.Size = new System.Drawing.Size(400, 86);
            this._CheckBoxPanel.TabIndex = 2;
            // 
            // _rerunCheckBox
            // 
            this._rerunCheckBox.AutoSize = true;
            this._rerunCheckBox.Location = new System.Drawing.Point(12, 55);
            this._rerunCheckBox.Name = "_rerunCheckBox";
            this._rerunCheckBox.Size = new System.Drawing.Size(243, 17);
            this._rerunCheckBox.TabIndex = 8;
            this._rerunCheckBox.Text = "Re-run CIP calculation with reduced accuracy";
            this._rerunCheckBox.UseVisualStyleBackColor = true;
            this._rerunCheckBox.CheckedChanged += new System.EventHandler(this._rerunCheckBox_CheckedChanged);
            // 
            // _disableSessionCheckBox
            // 
            this._disableSessionCheckBox.AutoSize = true;
            this._disableSessionCheckBox.Location = new System.Drawing.Point(12, 9);
            this._disableSessionCheckBox.Name = "_disableSessionCheckBox";
            this._disableSessionCheckBox.Size = new System.Drawing.Size(245, 17);
            this._disableSessionCheckBox.TabIndex = 6;
            this._disableSessionCheckBox.Text = "Disable CIP calculation for the current session.";
            this._disableSessionCheckBox.UseVisualStyleBackColor = true;
            this._disableSessionCheckBox.CheckedChanged += new System.EventHandler(this._disableSessionCheckBox_CheckedChanged);
            // 
            // _disableCheckBox
            // 
            this._disableCheckBox.AutoSize = true;
            this._disableCheckBox.Location = new System.Drawing.Point(12, 32);
            this._disableCheckBox.Name = "_disableCheckBox";
            this._disableCheckBox.Size = new System.Drawing.Size(197, 17);
            this._disableCheckBox.TabIndex = 7;
            this._disableCheckBox.Text = "Permanently disable CIP calculation.";
            this._disableCheckBox.UseVisualStyleBackColor = true;
            this._disableCheckBox.CheckedChanged += new System.EventHandler(this._disableCheckBox_CheckedChanged);
            // 
            // _MainPanel
            // 
            this._MainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._MainPanel.Controls.Add(this._InfoIconPictureBox);
            this._MainPanel.Controls.Add(this._TimeOutMessageLabel);
            this._MainPanel.Location = new System.Drawing.Point(3, 2);
            this._MainPanel.Name = "_MainPanel";
            this._MainPanel.Size = new System.Drawing.Size(400, 64);
            this._MainPanel.TabIndex = 5;
            // 
            // _InfoIconPictureBox
            // 
            this._InfoIconPictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._InfoIconPictureBox.Location = new System.Drawing.Point(8, 18);
            this._InfoIconPictureBox.Name = "_InfoIconPictureBox";
            this._InfoIconPictureBox.Size = new System.Drawing.Size(32, 32);
            this._InfoIconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this._InfoIconPictureBox.TabIndex = 8;
            this._InfoIconPictureBox.TabStop = false;
            // 
            // _TimeOutMessageLabel
            // 
            this._TimeOutMessageLabel.AutoSize = true;
            this._TimeOutMessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._TimeOutMessageLabel.Location = new System.Drawing.Point(48, 29);
            this._TimeOutMessageLabel.Name = "_TimeOutMessageLabel";
            this._TimeOutMessageLabel.Size = new System.Drawing.Size(331, 13);
            this._TimeOutMessageLabel.TabIndex = 2;
            this._TimeOutMessageLabel.Text = "Stereo chemical naming rule (CIP) timed out, labels are not displayed.";
            // 
            // _ImageList
            // 
            this._ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_ImageList.ImageStream")));
            this._ImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._ImageList.Images.SetKeyName(0, "infoicon.png");
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this._OKButton);
            this.panel1.Controls.Add(this._CancelButton);
            this.panel1.Location = new System.Drawing.Point(3, 158);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(400, 29);
            this.panel1.TabIndex = 10;
            // 
            // _OKButton
            // 
            this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._OKButton.Location = new System.Drawing.Point(229, 2);
            this._OKButton.Name = "_OKButton";
            this._OKButton.Size = new System.Drawing.Size(81, 23);
            this._OKButton.TabIndex = 5;
            this._OKButton.Text = "&OK";
            // 
            // _CancelButton
            // 
            this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._CancelButton.Location = new System.Drawing.Point(314, 2);
            this._CancelButton.Name = "_CancelButton";
            this._CancelButton.Size = new System.Drawing.Size(81, 23);
            this._CancelButton.TabIndex = 6;
            this._CancelButton.Text = "&Cancel";
            // 
            // CIPTimeOutDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(406, 189);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._CheckBoxPanel);
            this.Controls.Add(this._MainPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CIPTimeOutDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OBTAVIK Draw CIP naming rule calculation timeout";
            this.TopMost = true;
            this._CheckBoxPanel.ResumeLayout(false);
            this._CheckBoxPanel.PerformLayout();
            this._MainPanel.ResumeLayout(false);
            this._MainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._InfoIconPictureBox)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Panel _CheckBoxPanel;
        private System.Windows.Forms.Panel _MainPanel;
        private CheckBox _disableCheckBox;
        private Label _TimeOutMessageLabel;
        private CheckBox _disableSessionCheckBox;
        private PictureBox _InfoIconPictureBox;
        private ImageList _ImageList;
        private Panel panel1;
        private Button _OKButton;
        public  Button _CancelButton;
        private CheckBox _rerunCheckBox;
    }
}
#pragma warning restore 1591
