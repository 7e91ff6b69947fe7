/*
 * Sets a substitution count on the atoms held by the annotation tool, using a modal palette of
 * buttons. CreatePaletteDialog builds buttons for "Any#", 1 to SUBCOUNT_MAX and "Off", all wired
 * to actionPerformed. actionPerformed maps the clicked label to a count, writes it on every atom
 * in one undo block, and closes the palette.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Modules.Editor.Tools
{	
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class SubstituentsTool : AtomAnnotationTool
	{
		public const string SUB = "sub";

		// variables
		private static int buttonPixels = 28;
		/// <summary>
		/// Kept so that actionPerformed can close the palette it opened.
		/// </summary>
		private PropertiesDialog dialog;
		private const int SUBCOUNT_MAX = 15;

        public SubstituentsTool(GenericEditorModule editor, Widget w):base(editor, w)
		{
		}
        public override void menuItem_click(Object sender, EventArgs e)
		{
			CreatePaletteDialog("Atom Substitution Count");			
		}

        /// <summary>
        /// "Any#" sits at (0,0) and "Off" at (0,28), both 38 wide. The numbers fill five columns
        /// from x=38, with rows 28 apart; for example, 7 lands at column 1, row 1, which is
        /// (66,28). A client area of 178 by 84 fits three rows. ShowDialog blocks until a button
        /// closes it.
        /// </summary>
        private PropertiesDialog CreatePaletteDialog(string title)
		{
			this.dialog = new PropertiesDialog(this.Editor.Integrator as System.Windows.Forms.Form,title);

			ToggleButton button =null;
			this.dialog.SuspendLayout();
			button = new ToggleButton ("Any#", ButtonFont8R, (buttonPixels+10), buttonPixels);
			button.Click += new EventHandler(this.actionPerformed);
			this.dialog.Controls.Add(button);
			button.Location = new Point(0,0);
				
			for (int i=1; i<=SUBCOUNT_MAX; ++i)
			{
				button = new ToggleButton (""+i, ButtonFont8R, (buttonPixels+2), buttonPixels);
				button.Click += new EventHandler(this.actionPerformed);
				this.dialog.Controls.Add(button);
				if((i-1)%5 == 0) button.Location = new Point(buttonPixels+10,buttonPixels*(((i-1)/5)));
				else button.Location = new Point(buttonPixels*(((i-1)%5)+1)+10,buttonPixels*((i-1)/5));
			}

            button = new ToggleButton("Off", ButtonFont8R, (buttonPixels + 10), buttonPixels);
            button.Click += new EventHandler(this.actionPerformed);
            this.dialog.Controls.Add(button);
            button.Location = new Point(0, buttonPixels);
				
			int width = (buttonPixels+10)+buttonPixels*5;
            int height = buttonPixels * 3;

            this.dialog.ClientSize = new Size(width, height);
			this.dialog.ResumeLayout(false);
			this.dialog.ShowDialog();

			return this.dialog;
		}

        public void actionPerformed(Object sender, EventArgs e)
		{
            if (this.atoms == null) return;
			if (sender is DrawMenuItem)
			{			
				if(((DrawMenuItem) sender).MenuName.Equals(SUB))
				{
					string txt = ((DrawMenuItem)sender).Text;
					CreatePaletteDialog(txt);
				}
			}
			else if (sender is ToggleButton)
			{
				string txt = ((ToggleButton) sender).Text;
				// "Off" maps to 0, "Any#" to -2, and any other label is parsed as its number, 1 to
				// 15.
				int result=0;	
				
				if(txt.Equals("Off"))	result = 0;
				else if(txt.Equals("Any#")) result = -2;
				else result = int.Parse(txt); 

				// Every atom changes inside one undo block, so a single undo reverts the whole
				// set.
				this.Editor.BeginUndoBlock("atom substitution count set to "+txt);
				for ( int i = 0; i < this.atoms.Count; i ++ )
					((Chemistry.Atom)this.atoms[i]).SubstitutionCount = result;
				this.Editor.EndUndoBlock();

                if (this.dialog != null)
                {
                    this.dialog.DialogResult = DialogResult.Cancel; // ends ShowDialog; under Mono, Visible = false alone leaves the editor disabled
                    this.dialog.Visible = false;
                }
			}

			this.TheCanvas.Refresh();
		}
	}
}
