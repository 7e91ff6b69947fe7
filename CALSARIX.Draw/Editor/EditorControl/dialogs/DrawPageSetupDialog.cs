/*
 * A page setup form that lists the installed printers and, when one is picked, rebuilds the paper
 * size and paper source lists from a fresh PrinterSettings for that printer. Changes to paper
 * size, source, orientation and margins are written straight into the form's PageSettings object.
 * Setting PrinterSettings selects the printer in the list, which runs that reload. Setting
 * PageSettings pushes its paper size, orientation and margins into the controls. Margins are shown
 * in centimetres but stored in hundredths of an inch.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Editor.EditorControl.dialogs
{
	public class DrawPageSetupDialog : Form
	{
		/// <summary>
		/// Selecting the default printer fires comboBoxPrinters_SelectedIndexChanged, so the paper
		/// lists and _printerSettings are filled during construction.
		/// </summary>
		public DrawPageSetupDialog()
		{
			this.InitializeComponent();

			this.comboBoxPrinters.Items.Clear();
			string strDefaultPrinter = string.Empty;

			if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0) {
				foreach (string strPrinters in System.Drawing.Printing.PrinterSettings.InstalledPrinters) {
					this.comboBoxPrinters.Items.Add(strPrinters);

					System.Drawing.Printing.PrinterSettings  ps = new System.Drawing.Printing.PrinterSettings();
					ps.PrinterName = strPrinters;
					if (ps.IsDefaultPrinter) {
						strDefaultPrinter = strPrinters;
					}
				}

				// If no default printer is found, nothing is selected and the paper size and
				// source lists stay empty.
				if (! strDefaultPrinter.Equals(string.Empty) && this.comboBoxPrinters.Items.Count > 0) {
					this.comboBoxPrinters.SelectedItem = strDefaultPrinter;
				}
			}

		}
		private void comboBoxPrinters_SelectedIndexChanged(object sender, EventArgs e)
		{
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			string strSelectedPrinterName = this.comboBoxPrinters.Text;

			System.Drawing.Printing.PrinterSettings newprintersettings = new System.Drawing.Printing.PrinterSettings();
			// The field and the local are the same object, so setting PrinterName next also
			// updates the stored settings.
			this._printerSettings = newprintersettings;
			newprintersettings.PrinterName = strSelectedPrinterName;
			System.Drawing.Printing.PaperSize defaultsize = newprintersettings.DefaultPageSettings.PaperSize;
			string strdefaultsize = string.Empty;
			this.comboBoxPaperSizes.Items.Clear();
			
			// Picks the first paper whose width and height match the printer's default size. If
			// two entries share that size, the earlier name is selected.
			foreach (System.Drawing.Printing.PaperSize ps in newprintersettings.PaperSizes) {
				this.comboBoxPaperSizes.Items.Add(ps.PaperName);

				if (string.IsNullOrEmpty(strdefaultsize)) {
					if (ps.Width == defaultsize.Width && ps.Height == defaultsize.Height) {
						strdefaultsize = ps.PaperName;
					}
				}
			}

			this.comboBoxPaperSizes.SelectedItem = strdefaultsize;

			this.comboBoxPapersources.Items.Clear();

			// Sources with an empty name are skipped, so this list can be shorter than
			// PaperSources.
			foreach (System.Drawing.Printing.PaperSource ps in newprintersettings.PaperSources) {
				if (!string.IsNullOrEmpty(ps.SourceName)) {
					this.comboBoxPapersources.Items.Add(ps.SourceName);
				}
			}

			// Selecting the first source fires comboBoxPapersources_SelectedIndexChanged, which
			// writes it into _pageSettings.
			if (this.comboBoxPapersources.Items.Count > 0) {
				this.comboBoxPapersources.SelectedIndex = 0;
			}
			
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		public System.Drawing.Printing.PrinterSettings PrinterSettings
		{
			get {
				return this._printerSettings;
			}

			set {
				this._printerSettings = value;
				// This runs the printer handler only if the selection actually changes. That
				// handler then replaces _printerSettings with a new instance for the same name.
				this.comboBoxPrinters.SelectedItem = value.PrinterName;
			}
		}

		public System.Drawing.Printing.PageSettings PageSettings
		{
			get
			{
				return this._pageSettings;
			}
			set
			{
				this._pageSettings = value;

				// The paper size handler looks this name up in the current printer's sizes, so set
				// PrinterSettings before PageSettings. Otherwise a later printer change resets the
				// size to the printer default.
				this.comboBoxPaperSizes.SelectedItem = value.PaperSize.PaperName;

				if (this._pageSettings.Landscape) {
					this.radioButtonLandscape.Checked = true;
				} else {
					this.radioButtonPortrait.Checked = true;
				}

				// Hundredths of an inch to centimetres, e.g. 100 gives 2.54. Each assignment fires
				// numericUpDownMargin_ValueChanged, which writes back 2.54 × 100 × 0.394 =
				// 100.076, truncated to 100. Values must stay within each box's 0 to 35 cm range.
				this.numericUpDownMarginTop.Value = ((decimal)this._pageSettings.Margins.Top * 2.54m) / 100.0m;
				this.numericUpDownMarginBottom.Value = ((decimal)this._pageSettings.Margins.Bottom * 2.54m) / 100.0m;
				this.numericUpDownMarginLeft.Value = ((decimal)this._pageSettings.Margins.Left * 2.54m) / 100.0m;
				this.numericUpDownMarginRight.Value = ((decimal)this._pageSettings.Margins.Right * 2.54m) / 100.0m;
			}
		}
		/// <summary>
		/// Matches by name over all sizes without stopping, so if names repeat the last match wins.
		/// </summary>
		private void comboBoxPaperSizes_SelectedIndexChanged(object sender, EventArgs e)
		{
			
			foreach (System.Drawing.Printing.PaperSize ps in this._printerSettings.PaperSizes) {
				if (ps.PaperName == this.comboBoxPaperSizes.SelectedItem as string) {
					this._pageSettings.PaperSize = ps;
				}
			}
		}

		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			this._pageSettings.Landscape = false;
		}


		private void radioButton2_CheckedChanged(object sender, EventArgs e)
		{
			this._pageSettings.Landscape = true;
	
		}

		/// <summary>
		/// Serves all four margin boxes and tells them apart by sender. Centimetres become
		/// hundredths of an inch and are truncated, e.g. 2.5 gives 250 × 0.394 = 98.5, stored as
		/// 98.
		/// </summary>
		private void numericUpDownMargin_ValueChanged(object sender, EventArgs e)
		{
			if (sender is System.Windows.Forms.NumericUpDown) {
				System.Windows.Forms.NumericUpDown box = sender as System.Windows.Forms.NumericUpDown;
				decimal i = box.Value * 100;
				i = i * 0.394m;

				if (sender == this.numericUpDownMarginLeft) {
					this._pageSettings.Margins.Left = (int)i;

				} else if (sender == this.numericUpDownMarginRight) {
					this._pageSettings.Margins.Right = (int)i;

				} else if (sender == this.numericUpDownMarginTop) {
					this._pageSettings.Margins.Top = (int)i;

				} else if (sender == this.numericUpDownMarginBottom) {
					this._pageSettings.Margins.Bottom = (int)i;
				}
			}
		}

		/// <summary>
		/// Matches by SourceName; sources with empty names never appear in the list.
		/// </summary>
		private void comboBoxPapersources_SelectedIndexChanged(object sender, EventArgs e)
		{
			foreach (System.Drawing.Printing.PaperSource ps in this._printerSettings.PaperSources) {
				if (ps.SourceName == this.comboBoxPapersources.SelectedItem as string) {
					this._pageSettings.PaperSource = ps;
				}
			}
		}
		#region Von Visual Studio hinzugefügt
		/// <summary>
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBoxPrinters = new ComboBox();
			this.comboBoxPaperSizes = new ComboBox();
			this.groupBox1 = new GroupBox();
			this.radioButtonLandscape = new RadioButton();
			this.radioButtonPortrait = new RadioButton();
			this.numericUpDownMarginTop = new NumericUpDown();
			this.numericUpDownMarginLeft = new NumericUpDown();
			this.numericUpDownMarginRight = new NumericUpDown();
			this.numericUpDownMarginBottom = new NumericUpDown();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.groupBox2 = new GroupBox();
			this.groupBox3 = new GroupBox();
			this.groupBox4 = new GroupBox();
			this.panel1 = new Panel();
			this.groupBox5 = new GroupBox();
			this.comboBoxPapersources = new ComboBox();
			this.panel2 = new Panel();
			this.groupBox1.SuspendLayout();
			(this.numericUpDownMarginTop).BeginInit();
			(this.numericUpDownMarginLeft).BeginInit();
			(this.numericUpDownMarginRight).BeginInit();
			(this.numericUpDownMarginBottom).BeginInit();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.panel1.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxPrinters
			// 
			this.comboBoxPrinters.Dock = DockStyle.Fill;
			this.comboBoxPrinters.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxPrinters.FormattingEnabled = true;
			this.comboBoxPrinters.Location = new System.Drawing.Point(3, 16);
			this.comboBoxPrinters.Name = "comboBoxPrinters";
			this.comboBoxPrinters.Size = new System.Drawing.Size(326, 21);
			this.comboBoxPrinters.TabIndex = 0;
			this.comboBoxPrinters.SelectedIndexChanged += new System.EventHandler(this.comboBoxPrinters_SelectedIndexChanged);
			// 
			// comboBoxPaperSizes
			// 
			this.comboBoxPaperSizes.Dock = DockStyle.Fill;
			this.comboBoxPaperSizes.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxPaperSizes.FormattingEnabled = true;
			this.comboBoxPaperSizes.Location = new System.Drawing.Point(3, 16);
			this.comboBoxPaperSizes.Name = "comboBoxPaperSizes";
			this.comboBoxPaperSizes.Size = new System.Drawing.Size(326, 21);
			this.comboBoxPaperSizes.TabIndex = 1;
			this.comboBoxPaperSizes.SelectedIndexChanged += new System.EventHandler(this.comboBoxPaperSizes_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.groupBox1.Controls.Add(this.radioButtonLandscape);
			this.groupBox1.Controls.Add(this.radioButtonPortrait);
			this.groupBox1.Location = new System.Drawing.Point(9, 172);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(332, 46);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Orientation";
			// 
			// radioButtonLandscape
			// 
			this.radioButtonLandscape.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
			            | AnchorStyles.Right));
			this.radioButtonLandscape.AutoSize = true;
			this.radioButtonLandscape.Location = new System.Drawing.Point(214, 19);
			this.radioButtonLandscape.Name = "radioButtonLandscape";
			this.radioButtonLandscape.Size = new System.Drawing.Size(78, 17);
			this.radioButtonLandscape.TabIndex = 2;
			this.radioButtonLandscape.TabStop = true;
			this.radioButtonLandscape.Text = "Landscape";
			this.radioButtonLandscape.UseVisualStyleBackColor = true;
			this.radioButtonLandscape.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButtonPortrait
			// 
			this.radioButtonPortrait.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
			            | AnchorStyles.Left));
			this.radioButtonPortrait.AutoSize = true;
			this.radioButtonPortrait.Location = new System.Drawing.Point(75, 19);
			this.radioButtonPortrait.Name = "radioButtonPortrait";
			this.radioButtonPortrait.Size = new System.Drawing.Size(58, 17);
			this.radioButtonPortrait.TabIndex = 1;
			this.radioButtonPortrait.TabStop = true;
			this.radioButtonPortrait.Text = "Portrait";
			this.radioButtonPortrait.UseVisualStyleBackColor = true;
			this.radioButtonPortrait.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// numericUpDownMarginTop
			// 
			this.numericUpDownMarginTop.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.numericUpDownMarginTop.DecimalPlaces = 2;
			this.numericUpDownMarginTop.Location = new System.Drawing.Point(117, 19);
            this.numericUpDownMarginTop.Maximum = new decimal(new int[] {35,
            0,
            0,
            0});
			this.numericUpDownMarginTop.Name = "numericUpDownMarginTop";
			this.numericUpDownMarginTop.Size = new System.Drawing.Size(98, 20);
			this.numericUpDownMarginTop.TabIndex = 1;
			this.numericUpDownMarginTop.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			// 
			// numericUpDownMarginLeft
			// 
			this.numericUpDownMarginLeft.DecimalPlaces = 2;
			this.numericUpDownMarginLeft.Location = new System.Drawing.Point(6, 45);
            this.numericUpDownMarginLeft.Maximum = new decimal(new int[] {35,
            0,
            0,
            0});
			this.numericUpDownMarginLeft.Name = "numericUpDownMarginLeft";
			this.numericUpDownMarginLeft.Size = new System.Drawing.Size(98, 20);
			this.numericUpDownMarginLeft.TabIndex = 2;
			this.numericUpDownMarginLeft.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			// 
			// numericUpDownMarginRight
			// 
			this.numericUpDownMarginRight.Anchor = (((AnchorStyles.Top | AnchorStyles.Right)));
			this.numericUpDownMarginRight.DecimalPlaces = 2;
			this.numericUpDownMarginRight.Location = new System.Drawing.Point(228, 45);
            this.numericUpDownMarginRight.Maximum = new decimal(new int[] {35,
            0,
            0,
            0});
			this.numericUpDownMarginRight.Name = "numericUpDownMarginRight";
			this.numericUpDownMarginRight.Size = new System.Drawing.Size(98, 20);
			this.numericUpDownMarginRight.TabIndex = 3;
			this.numericUpDownMarginRight.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			// 
			// numericUpDownMarginBottom
			// 
			this.numericUpDownMarginBottom.Anchor = (((AnchorStyles.Bottom | AnchorStyles.Left)
			            | AnchorStyles.Right));
			this.numericUpDownMarginBottom.DecimalPlaces = 2;
			this.numericUpDownMarginBottom.Location = new System.Drawing.Point(117, 74);
            this.numericUpDownMarginBottom.Maximum = new decimal(new int[] {35,
            0,
            0,
            0});
			this.numericUpDownMarginBottom.Name = "numericUpDownMarginBottom";
			this.numericUpDownMarginBottom.Size = new System.Drawing.Size(98, 20);
			this.numericUpDownMarginBottom.TabIndex = 4;
			this.numericUpDownMarginBottom.ValueChanged += new System.EventHandler(this.numericUpDownMargin_ValueChanged);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
			            | AnchorStyles.Right));
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(266, 13);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
			            | AnchorStyles.Right));
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(185, 13);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = "&OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.groupBox2.Controls.Add(this.numericUpDownMarginBottom);
			this.groupBox2.Controls.Add(this.numericUpDownMarginLeft);
			this.groupBox2.Controls.Add(this.numericUpDownMarginRight);
			this.groupBox2.Controls.Add(this.numericUpDownMarginTop);
			this.groupBox2.Location = new System.Drawing.Point(9, 224);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(332, 100);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Margins (cm)";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.groupBox3.Controls.Add(this.comboBoxPrinters);
			this.groupBox3.Location = new System.Drawing.Point(9, 12);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(332, 47);
			this.groupBox3.TabIndex = 1;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Printer";
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
			this.groupBox4.Controls.Add(this.comboBoxPaperSizes);
			this.groupBox4.Location = new System.Drawing.Point(9, 65);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(332, 47);
			this.groupBox4.TabIndex = 2;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Paper Size";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.groupBox5);
			this.panel1.Controls.Add(this.groupBox2);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Controls.Add(this.groupBox3);
			this.panel1.Controls.Add(this.groupBox4);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(353, 390);
			this.panel1.TabIndex = 14;
			// 
			// groupBox5
			// 
			this.groupBox5.Controls.Add(this.comboBoxPapersources);
			this.groupBox5.Location = new System.Drawing.Point(9, 119);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(332, 47);
			this.groupBox5.TabIndex = 3;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "PaperSource";
			// 
			// comboBoxPapersources
			// 
			this.comboBoxPapersources.Dock = DockStyle.Fill;
			this.comboBoxPapersources.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxPapersources.FormattingEnabled = true;
			this.comboBoxPapersources.Location = new System.Drawing.Point(3, 16);
			this.comboBoxPapersources.Name = "comboBoxPapersources";
			this.comboBoxPapersources.Size = new System.Drawing.Size(326, 21);
			this.comboBoxPapersources.TabIndex = 0;
			this.comboBoxPapersources.SelectedIndexChanged += new System.EventHandler(this.comboBoxPapersources_SelectedIndexChanged);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.buttonOK);
			this.panel2.Controls.Add(this.buttonCancel);
			this.panel2.Dock = DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 342);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(353, 48);
			this.panel2.TabIndex = 15;
			// 
			// DrawPageSetupDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6, 13);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(353, 390);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DrawPageSetupDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Page Setup";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			(this.numericUpDownMarginTop).EndInit();
			(this.numericUpDownMarginLeft).EndInit();
			(this.numericUpDownMarginRight).EndInit();
			(this.numericUpDownMarginBottom).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by the printer handler; the paper size and source handlers read their lists from it.
		/// </summary>
		private System.Drawing.Printing.PrinterSettings _printerSettings;
		private System.Windows.Forms.ComboBox comboBoxPrinters;

		private System.Windows.Forms.ComboBox comboBoxPaperSizes;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton radioButtonLandscape;
		private System.Windows.Forms.RadioButton radioButtonPortrait;
		private System.Windows.Forms.NumericUpDown numericUpDownMarginTop;
		private System.Windows.Forms.NumericUpDown numericUpDownMarginLeft;
		private System.Windows.Forms.NumericUpDown numericUpDownMarginRight;
		private System.Windows.Forms.NumericUpDown numericUpDownMarginBottom;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.ComboBox comboBoxPapersources;

		/// <summary>
		/// Created up front so the handlers that fire during construction have an object to write
		/// into. The PageSettings setter replaces it.
		/// </summary>
		private System.Drawing.Printing.PageSettings _pageSettings = new System.Drawing.Printing.PageSettings();
			
		#endregion
	
	}
}
