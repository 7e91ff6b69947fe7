/*
 * A RadioButton drawn as a push button, with a separate Selected flag that marks it by painting
 * the background dark gray. Every constructor sets Button appearance and centred text, then
 * records the current BackColor, so that clearing Selected can restore it.
 */
namespace CALSARIX.Draw.Gui
{
	using System.Drawing;
	using System.Windows.Forms;
	
    /// <summary>
    /// Represents a button that can be pressed or unpressed similar to a check box.
    /// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class ToggleButton : RadioButton
	{
		/// <summary>
		/// Command is another name for the button's Text; setting one changes the other.
		/// </summary>
		public string Command
		{
			get 
			{
				return this.Text;
			}
			set
			{
				this.Text = value;
			}
		}
		
		/// <summary>
		/// Selected works apart from Checked: it only swaps the background between DarkGray and the
		/// color saved at construction.
		/// </summary>
		public bool Selected
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
				if (selected)
				{
					BackColor = Color.DarkGray;
				}
				else
				{
					BackColor = originalBackColor;
				}
			}
		}
		
		private bool selected;
		/// <summary>
		/// Written by every constructor after the other setup; before that it holds Color.Empty.
		/// </summary>
		private Color originalBackColor = Color.Empty;
		
		public ToggleButton(string text, Font buttonFont, int xPixels, int yPixels)
			: base()
		{
			this.Appearance = Appearance.Button;
			this.Command = text;
			this.Font = buttonFont;
			// xPixels and yPixels become width and height, so ("OK", 40, 20) gives a 40 by 20
			// button.
			this.Size = new Size(xPixels, yPixels);
			this.TextAlign = ContentAlignment.MiddleCenter;
			this.originalBackColor = this.BackColor;
		}
		
		public ToggleButton(string text, Font buttonFont)
			: base()
		{
			this.Appearance = Appearance.Button;
			this.Command = text;
			this.Font = buttonFont;
			this.TextAlign = ContentAlignment.MiddleCenter;
			this.originalBackColor = this.BackColor;
		}
		
		public ToggleButton(string text, int xPixels, int yPixels)
			: base()
		{
			this.Appearance = Appearance.Button;
			this.Command = text;
			this.TextAlign = ContentAlignment.MiddleCenter;
			this.Size = new Size(xPixels, yPixels);
			this.originalBackColor = this.BackColor;
		}

		public ToggleButton(string text) : base()
		{
			this.Appearance = Appearance.Button;
			this.Command = text;
			this.TextAlign = ContentAlignment.MiddleCenter;
			this.originalBackColor = this.BackColor;
		}
	}
}
