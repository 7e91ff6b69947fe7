/*
 * Enforces mutual exclusion across radio buttons that may sit in different containers: each
 * registered button reports its CheckedChanged here, and checking one unchecks all the others.
 */
namespace CALSARIX.Draw.Gui
{
	using System;
	using System.Collections;
    using System.ComponentModel;
	using System.Windows.Forms;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RadioGroup
	{
		private ArrayList radioButtons;

		public RadioGroup()
		{
		}

		public void AddRadioButton(RadioButton button)
		{
			if(button != null)
			{
				if(radioButtons == null)
					radioButtons = new ArrayList();
			
				// The duplicate check keeps a button from being listed twice and from getting a
				// second handler that would fire twice per change.
				if(radioButtons.IndexOf(button) < 0)
				{
					radioButtons.Add(button);
					button.CheckedChanged += new EventHandler(button_CheckedChanged);
				}
			}
		}
		
		private void button_CheckedChanged(object sender, EventArgs e)
		{
			if(sender is RadioButton)
			{
				RadioButton clickedButton = sender as RadioButton;
				
				// Only a button becoming checked acts; the unchecks done below re-enter this
				// handler with Checked false and stop here, so there is no recursion.
				if(clickedButton.Checked && radioButtons != null)
				{
					foreach(RadioButton button in radioButtons)
					{
						if (button != clickedButton)
						{
							button.Checked = false;
						}
					}
				}
			}
		}
	}
}
