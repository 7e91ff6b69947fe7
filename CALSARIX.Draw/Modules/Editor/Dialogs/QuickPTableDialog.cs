/*
 * Shows a periodic table in a dialog. Clicking any button whose Tag holds an element stores that
 * element in Selection, sets the result to OK and hides the form, so the caller can read Selection
 * afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	public class QuickPTableDialog : Form
	{
		public AtomicElement Selection;
		internal PeriodicTableControl ptable;

        public QuickPTableDialog(EditorModule editor)
		{
			InitializeComponent();
			ptable = new PeriodicTableControl(editor);
			EventHandler e = new EventHandler(b_Click);
			// Only buttons that are direct children of the table control get the handler. Buttons
			// nested inside other containers are not wired.
			addListeners(ptable.Controls, e);
			ptable.Dock = DockStyle.Fill;
			this.Controls.Add(ptable);
		}

		private void addListeners(Control.ControlCollection cc, EventHandler ee)
		{
			System.Collections.IEnumerator e = cc.GetEnumerator();
			while (e.MoveNext())
			{
				Button b = (e.Current as Button);
				if (b != null)
				{
					b.Click += ee;
				}
			}
		}

		private void b_Click(object sender, EventArgs e)
		{
			Button b = (Button)sender;
			// The explicit cast throws if the Tag is a non-element object. A null Tag leaves the
			// dialog open with Selection unchanged.
			AtomicElement ae = (AtomicElement)b.Tag;
			if (ae != null )
			{
				Selection = ae;
				base.DialogResult = DialogResult.OK;
				this.Hide();
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// QuickPTableDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(555, 266);
			this.Name = "QuickPTableDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "QuickPTableDialog";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
