/*
 * Two controls for scaling a sketch. NumericUpDownEx shows its number followed by a suffix, and
 * strips that suffix from typed text before parsing it. ScaleSketchDialog lays out two radio
 * choices, each paired with a numeric box, plus a checkbox, and reports which choice is checked.
 * Each box's Enabled state follows its radio button only after that button's CheckedChanged fires.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>NumericUpDown that shows a unit suffix after its number (e.g. "100 %").</summary>
	public class NumericUpDownEx : NumericUpDown
	{
		public string suffix = string.Empty;

		/// <summary>Sets the value, clamped to Minimum..Maximum.</summary>
		public void SetValue(decimal value)
		{
			// Clamping keeps the Value setter from throwing out of range; with Minimum 1 and
			// Maximum 10000, 20000 becomes 10000.
			Value = Math.Max(Minimum, Math.Min(Maximum, value));
		}

		public void ForceUpdateEditText()
		{
			UpdateEditText();
		}

		protected override void UpdateEditText()
		{
			if (UserEdit) { ValidateEditText(); return; }   // typed text is taken first, as the base control does
			// ChangingText stops the base control from marking this text assignment as a user
			// edit.
			ChangingText = true;
			// With Value 100, DecimalPlaces 0 and suffix " %", the text is "100 %".
			Text = Value.ToString("F" + DecimalPlaces, CultureInfo.CurrentCulture) + suffix;
		}

		protected override void ValidateEditText()
		{
			string s = Text;
			// "250 %" becomes "250 " before parsing.
			if (!string.IsNullOrEmpty(suffix) && s.EndsWith(suffix)) s = s.Substring(0, s.Length - suffix.Length);
			decimal d;
			// Clearing UserEdit first makes the call below reformat the text instead of validating
			// again. Text that won't parse keeps the old Value and restores its text.
			UserEdit = false;
			if (decimal.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out d)) SetValue(d);
			UpdateEditText();
		}
	}

	/// <summary>
	/// Scale the sketch by a percentage (radioButton8, numericUpDown1) or to a bond length
	/// (radioButton9, numericUpDownEx1); checkBox1 scales atom labels too.
	/// </summary>
	public class ScaleSketchDialog : Form
	{
		public RadioButton radioButton8;
		public RadioButton radioButton9;
		public NumericUpDownEx numericUpDown1;
		public NumericUpDownEx numericUpDownEx1;
		public CheckBox checkBox1;

		public ScaleSketchDialog()
		{
			radioButton8 = new RadioButton { Text = "Scale by:", Location = new Point(12, 14), AutoSize = true };
			numericUpDown1 = new NumericUpDownEx { Location = new Point(170, 12), Size = new Size(110, 22), Minimum = 1, Maximum = 10000 };
			radioButton9 = new RadioButton { Text = "Bond length:", Location = new Point(12, 46), AutoSize = true };
			// Minimum and Maximum keep the control's defaults.
			numericUpDownEx1 = new NumericUpDownEx { Location = new Point(170, 44), Size = new Size(110, 22), DecimalPlaces = 3 };
			checkBox1 = new CheckBox { Text = "Scale atom labels and text", Location = new Point(12, 80), AutoSize = true, Checked = true };
			Controls.AddRange(new Control[] { radioButton8, numericUpDown1, radioButton9, numericUpDownEx1, checkBox1 });
			radioButton8.CheckedChanged += delegate { numericUpDown1.Enabled = radioButton8.Checked; };
			radioButton9.CheckedChanged += delegate { numericUpDownEx1.Enabled = radioButton9.Checked; };
			DialogStyle.Apply(this, null, "Scale", 300, 150);
			DialogStyle.AddOkCancel(this);
		}

		public bool PercentBaseScale
		{
			get { return radioButton8.Checked; }
		}

		public bool BondBaseScale
		{
			get { return radioButton9.Checked; }
		}
	}
}
