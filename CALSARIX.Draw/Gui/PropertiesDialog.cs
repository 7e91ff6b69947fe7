namespace CALSARIX.Draw.Gui
{
	using Editor;
	using System;
    using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing;
    using CALSARIX.Draw.Interfaces;
    using CALSARIX.Draw.Modules;
    using CALSARIX.Draw.Chemistry;
    using CALSARIX.Draw.Utils;
    using CALSARIX.Draw.Modules.Editor.Tools;
	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PropertiesDialog : Form 
	{
		public bool HideOnEnter = false;
        public bool HideOnEsc = true;

		public PropertiesDialog(Form owner, String title) : base() 
		{
            this.StartPosition = FormStartPosition.CenterParent;
			this.Text = title;
			this.Owner = owner;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			// KeyPreview lets the form see Escape and Enter before the focused child control does.
			this.KeyPreview = true;
			this.KeyDown += new KeyEventHandler(key_Down);
			// The icon is taken from the main application's resources so every dialog shows the
			// same icon.
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DrawApp));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		}

		/// <summary>
		/// Parameterless form for the designer; no owner or title is set, so Escape only hides and
		/// refocuses nothing.
		/// </summary>
		public PropertiesDialog() : base() 
		{
			this.StartPosition = FormStartPosition.CenterParent;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ShowInTaskbar = false;
			this.KeyPreview = true;
			this.KeyDown += new KeyEventHandler(key_Down);
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DrawApp));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		}

		public PropertiesDialog(Form owner, String title,bool resizable) : this(owner, title) 
		{
			if(resizable) this.FormBorderStyle = FormBorderStyle.Sizable;
		}

		/// <summary>
		/// Runs the owner/title constructor first, then overrides the border and the maximize and
		/// minimize boxes.
		/// </summary>
		public PropertiesDialog(Form owner, String title,bool resizable,bool maximizeBox,bool minimizeBox ) : this(owner, title) 
		{
			if(resizable) this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MaximizeBox = maximizeBox;
			this.MinimizeBox = minimizeBox;
		}

		/// <summary>
		/// By default Escape hides the dialog, which keeps the instance and its state for reuse;
		/// focus goes back to the owner first so it is active again.
		/// </summary>
		protected virtual void OnEscapeKey() 
		{ 
			if(HideOnEsc)
			{
				if (Owner != null)
				{
					Owner.Focus();
				}
				this.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the owner disabled
				this.Hide();
			}
		}
		
		/// <summary>
		/// Enter does nothing unless HideOnEnter was set, so multi-line or list controls can still
		/// take Return.
		/// </summary>
		protected virtual void OnEnterKey()
		{
			if(HideOnEnter)
			{
				if (Owner != null)
				{
					Owner.Focus();
				}
				this.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Hide() alone leaves the owner disabled
				this.Hide();
			}
		}
		
		protected void key_Down(Object sender, KeyEventArgs ke) 
		{	
			if(ke.KeyCode == Keys.Escape) 
			{
				OnEscapeKey();
				// Don't let anyone else process it as well!
				ke.Handled = true;
                // hide on keydown, no keypress needed
                // this prevents old dialog results (texts, selected items) to be applied
                // because those methods are called in keypress event
                if (Visible == false)
                    ke.SuppressKeyPress = true;
			}
			else if(ke.KeyCode == Keys.Return) // should we close upon enter?
			{
				OnEnterKey();

                // Don't let anyone else process it as well!
                ke.Handled = true;

                // hide on keydown, no keypress needed
                // this prevents old dialog results (texts, selected items) to be applied
                // because those methods are called in keypress event
                if (Visible == false)
                    ke.SuppressKeyPress = true;
			}
		}
	}
}
