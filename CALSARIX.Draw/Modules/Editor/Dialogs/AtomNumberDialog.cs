/*
 * A modal dialog collects an atom number as text, which callers read and write through NumberText.
 * Input is filtered twice. The key handler drops keystrokes other than control keys, digits and
 * '.'. The text handler empties the box whenever it holds any non-digit, so it also catches pasted
 * or otherwise inserted text. On load the existing text is selected and focused so that typing
 * replaces it, and the box holds at most three characters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Modules;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Summary description for AtomNumberDialog.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class AtomNumberDialog : PropertiesDialog
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label _AtomNumberLabel;
		private System.Windows.Forms.TextBox _NumberTextBox;
		private System.Windows.Forms.Button _OKButton;
		private System.Windows.Forms.Button _CancelButton;
		private System.Windows.Forms.ErrorProvider _ErrorProvider;

		public String NumberText 
		{
			get { return _NumberTextBox.Text; }
			set { _NumberTextBox.Text = value; }
		}

		public AtomNumberDialog (Form owner, String title) : base (owner, title)
		{
			InitializeComponent();
		}

		private void AtomNumberDialog_Load(object sender, System.EventArgs e)
		{
			// Auto select all the current atom number in the text box so that
			// user can directly input their new number.
			_NumberTextBox.SelectAll();
			_NumberTextBox.Focus();
		}

		private void _NumberTextBox_TextChanged(object sender, System.EventArgs e)
		{
			_ErrorProvider.Clear();
			// If anything which is not a number, prevent the input to be accepted.
			if(Regex.IsMatch(_NumberTextBox.Text, @"[^0-9]"))
			{
				_ErrorProvider.SetError(_NumberTextBox,"Only numbers allowed");
				// Emptying the box raises TextChanged again, but the empty text has no non-digit,
				// so the handler does not repeat.
				_NumberTextBox.Text = string.Empty;
			}

		}

		private void _NumberTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			_ErrorProvider.Clear();
			// Setting Handled stops the character from ever reaching the box.
			if(!(char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar) || (e.KeyChar == Convert.ToChar("."))))
			{
				e.Handled = true;
			}			
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._OKButton = new System.Windows.Forms.Button();
			this._CancelButton = new System.Windows.Forms.Button();
			this._NumberTextBox = new System.Windows.Forms.TextBox();
			this._AtomNumberLabel = new System.Windows.Forms.Label();
			this._ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// _OKButton
			// 
			this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._OKButton.Location = new System.Drawing.Point(36, 67);
			this._OKButton.Name = "_OKButton";
			this._OKButton.Size = new System.Drawing.Size(63, 23);
			this._OKButton.TabIndex = 2;
			this._OKButton.Text = "OK";
			this._OKButton.UseVisualStyleBackColor = true;
			// 
			// _CancelButton
			// 
			this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._CancelButton.Location = new System.Drawing.Point(105, 67);
			this._CancelButton.Name = "_CancelButton";
			this._CancelButton.Size = new System.Drawing.Size(63, 23);
			this._CancelButton.TabIndex = 3;
			this._CancelButton.Text = "Cancel";
			this._CancelButton.UseVisualStyleBackColor = true;
			// 
			// _NumberTextBox
			// 
			this._NumberTextBox.Location = new System.Drawing.Point(14, 36);
			this._NumberTextBox.MaxLength = 3;
			this._NumberTextBox.Name = "_NumberTextBox";
			this._NumberTextBox.Size = new System.Drawing.Size(171, 20);
			this._NumberTextBox.TabIndex = 1;
			this._NumberTextBox.TextChanged += new System.EventHandler(this._NumberTextBox_TextChanged);
			this._NumberTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._NumberTextBox_KeyPress);
			// 
			// _AtomNumberLabel
			// 
			this._AtomNumberLabel.AutoSize = true;
			this._AtomNumberLabel.Location = new System.Drawing.Point(11, 12);
			this._AtomNumberLabel.Name = "_AtomNumberLabel";
			this._AtomNumberLabel.Size = new System.Drawing.Size(102, 13);
			this._AtomNumberLabel.TabIndex = 0;
			this._AtomNumberLabel.Text = "Enter Atom Number:";
			// 
			// _ErrorProvider
			// 
			this._ErrorProvider.ContainerControl = this;
			// 
			// AtomNumberDialog
			// 
			this.AcceptButton = this._OKButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._CancelButton;
			this.ClientSize = new System.Drawing.Size(205, 102);
			this.Controls.Add(this._CancelButton);
			this.Controls.Add(this._OKButton);
			this.Controls.Add(this._NumberTextBox);
			this.Controls.Add(this._AtomNumberLabel);
			this.Name = "AtomNumberDialog";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Atom Number";
			this.Load += new System.EventHandler(this.AtomNumberDialog_Load);
			((System.ComponentModel.ISupportInitialize)(this._ErrorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
