/*
 * Sets or clears the minimum and maximum hydrogen counts on the atoms the annotation tool holds. A
 * menu click either removes both bounds at once or opens a modal palette of count buttons. Each
 * button's Tag carries the property name, so the shared click handler knows which bound it sets.
 * The handler writes the value to every atom in one undo block, resets the other bound when the
 * two conflict, then ends the modal palette so createPaletteDialog returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Modules.Editor.Tools {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class HCountTool : AtomAnnotationTool
	{
		public const string MIN = "min";
		public const string MAX = "max";
		public const string OFF = "hcountoff";
		/// <summary>
		/// Palette most recently built by createPaletteDialog; actionPerformed uses it to end the
		/// modal loop.
		/// </summary>
		internal PropertiesDialog dialog;
		private static int buttonPixels = 28;

		/// <summary>
		/// Highest count offered; at five buttons per row, 15 fills three full rows above the Off
		/// button.
		/// </summary>
		private const int SUBCOUNT_MAX = 15;

		public HCountTool(GenericEditorModule editor, Widget w) : base(editor, w) {}

		/// <summary> Create the little window that pops down and gives the palette.  The user can click
		/// the various items in the grid.
		/// </summary>
        public virtual PropertiesDialog createPaletteDialog(String propertyString, String title)
        {
            ToggleButton button;
			dialog = new PropertiesDialog((Form)Editor.Integrator, title);

			int width = 0;
			int height = 0;

            if (propertyString.Equals(Atom.HYDROGENCOUNT_MIN.PropertyName)) {
				for (int i = 1; i <= SUBCOUNT_MAX; i++)
				{
					button = new ToggleButton(i.ToString(), buttonPixels + 2, buttonPixels);
					button.Tag = propertyString;
					button.Click += new EventHandler(actionPerformed);
					// Fills rows of five from left to right: button 7 gets column (6 % 5) = 1 and
					// row (6 / 5) = 1, which puts it at (28, 28).
					button.Location = new Point(buttonPixels * ((i - 1) % 5), buttonPixels * ((i - 1) / 5));
					dialog.Controls.Add(button);
				}

				// Off sits alone in row 3, under the three rows of counts, so the client area is
				// five buttons wide and four high (140 by 112).
				button = new ToggleButton("Off", buttonPixels + 2, buttonPixels);
				button.Tag = propertyString;
				button.Click += new EventHandler(actionPerformed);
				button.Location = new Point(0, buttonPixels * 3);
				dialog.Controls.Add(button);

				width = buttonPixels * 5;
				height = buttonPixels * 4;
			}
			else if (propertyString.Equals(Atom.HYDROGENCOUNT_MAX.PropertyName))
			{
				for (int i = 1; i <= SUBCOUNT_MAX; i++)
				{
					button = new ToggleButton(i.ToString(), buttonPixels + 2, buttonPixels);
					button.Tag = propertyString;
					button.Click += new EventHandler(actionPerformed);
					button.Location = new Point(buttonPixels * ((i - 1) % 5), buttonPixels * ((i - 1) / 5));
					dialog.Controls.Add(button);
				}

				button = new ToggleButton("Off", buttonPixels + 2, buttonPixels);
				button.Tag = propertyString;
				button.Click += new EventHandler(actionPerformed);
				button.Location = new Point(0, buttonPixels * 3);
				dialog.Controls.Add(button);

				width = buttonPixels * 5;
				height = buttonPixels * 4;
			}

			// A property name that matches neither branch adds no buttons and leaves the size at
			// zero.
			dialog.ClientSize = new Size(width, height);
			dialog.ResumeLayout(false);
			// Blocks until actionPerformed sets DialogResult on this same dialog after a button
			// click.
			dialog.ShowDialog();

			return dialog;
		}

		public override void menuItem_click(Object source, EventArgs e)
		{
			string name = ((DrawMenuItem)source).MenuName;
			string text = ((DrawMenuItem)source).Text;
			if (name.Equals(MIN))
			{
				createPaletteDialog(Atom.HYDROGENCOUNT_MIN.PropertyName, text);
			}
			else if (name.Equals(MAX))
			{
				createPaletteDialog(Atom.HYDROGENCOUNT_MAX.PropertyName, text);
			}
			else if (name.Equals(OFF))
			{
				// Both bounds are removed from every atom in a single undo block, so one undo
				// restores them together.
				Editor.BeginUndoBlock("atom hydrogen count set to off");
				for (int i = 0; i < atoms.Count; i++)
				{
					Node n = (Atom)atoms[i];
					n.RemoveProperty(Atom.HYDROGENCOUNT_MIN);
					n.RemoveProperty(Atom.HYDROGENCOUNT_MAX);
				}
				Editor.EndUndoBlock();
				TheCanvas.UpdateContents();
				TheCanvas.ParentComponent.Refresh();
			}
		}

		/// <summary> A button has been clicked.  Parse the button text and set the minimum or
		/// maximum hydrogen count of the selected atoms.
		/// </summary>
		public void actionPerformed(Object source, EventArgs e)
		{
			if (atoms == null)
			{
				return;
			}

			ToggleButton o = (ToggleButton)source;
            String label = o.Text;
	        // The Tag set in createPaletteDialog tells which bound this button belongs to.
	        string propertyString = o.Tag as string;

			for (int j = 0; j < atoms.Count; j++)
			{
				((Atom)atoms[j]).AgeUp();
			}

            if (propertyString.Equals(Atom.HYDROGENCOUNT_MIN.PropertyName))
            {
				int val = 0;
                // Off stores 0 here rather than removing the property, as the Off menu item does.
                if (label.Equals("Off"))
                {
					val = 0;
                }
                else
                {
		            val = int.Parse(label);
                }
			    
				Editor.BeginUndoBlock("atom hydrogen min count set to " + label);
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = (Atom) atoms[i];
					atom.HydrogenCount_Min = val;
					int hmax = atom.HydrogenCount_Max;
					// A new minimum above the current maximum clears the maximum: with max 3,
					// choosing 5 leaves min 5 and max 0. Because Off stores 0, a max of 0 is also
					// rewritten by any positive minimum.
					if (val > hmax)
					{
						hmax = 0;
						atom.HydrogenCount_Max = hmax;
					}
				}
				Editor.EndUndoBlock();
			}
            else if (propertyString.Equals(Atom.HYDROGENCOUNT_MAX.PropertyName))
			{
				int val = 0;
                    if (label.Equals("Off"))
                    {
					    val = 0;
                    }
                    else
                    {
		                val = int.Parse(label);
                    }
			    
				Editor.BeginUndoBlock("atom hydrogen max count set to " + label);
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = (Atom) atoms[i];
					atom.HydrogenCount_Max = val;
					int hmin = atom.HydrogenCount_Min;
					// A nonzero maximum below the current minimum clears the minimum: with min 4,
					// choosing 2 gives max 2 and min 0. Choosing Off (0) never touches the
					// minimum.
					if (val != 0 && val < hmin)
					{
						hmin = 0;
						atom.HydrogenCount_Min = hmin;
					}
				}
				Editor.EndUndoBlock();
			}

			if (dialog != null)
			{
				// The dialog is hidden, not disposed; its DialogResult ends its modal ShowDialog and lets
				// createPaletteDialog return.
				dialog.DialogResult = DialogResult.Cancel; // under Mono, Visible = false alone leaves the editor disabled
				dialog.Visible = false;
			}

			TheCanvas.UpdateContents();
			TheCanvas.ParentComponent.Refresh();
       }
    }
}
