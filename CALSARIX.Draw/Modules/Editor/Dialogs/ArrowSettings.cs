/*
 * Builds a form with one row per arrow measure, each a number box and a unit list filled from the
 * editor preferences. On OK it writes the rows back to those preferences and onto the selected
 * graphics objects. Value reads one row into a NumberUnit, and the static converters turn
 * NumberUnits into the size structs the graphics objects hold. All object changes happen in one
 * undo block, after which the renderer revalidates and redraws every object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// Arrow Sizes: head width, head length and double-shaft spacing (number and unit). OK stores
    /// them in the preferences and gives them to the selected arrows.
    /// </summary>
    public class ArrowSettings : Form
    {
        private readonly EditorModule editor;
        /// <summary>
        /// Index 0 is head width, 1 is head length and 2 is shaft spacing, matching the labels and
        /// the preference order used in the constructor and Ok_Click.
        /// </summary>
        private readonly NumericUpDown[] values = new NumericUpDown[3];
        private readonly ComboBox[] units = new ComboBox[3];

        public ArrowSettings(EditorModule editor)
        {
            this.editor = editor;
            Text = "Arrow Sizes";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 150);
            string[] labels = { "Head width:", "Head length:", "Shaft spacing:" };
            NumberUnit[] current = { editor.prefs.ArrowHeadWidthWithUnit, editor.prefs.ArrowHeadLengthWithUnit, editor.prefs.ArrowDoubleShaftSpacingWithUnit };
            for (int i = 0; i < 3; i++)
            {
                Controls.Add(new Label { Text = labels[i], Location = new Point(10, 14 + 30 * i), AutoSize = true });
                values[i] = new NumericUpDown { Location = new Point(110, 10 + 30 * i), Width = 80, DecimalPlaces = 2, Minimum = 0.01m, Maximum = 1000m, Increment = 0.5m };
                // The stored number is clamped into the box's range first, because NumericUpDown
                // throws when Value falls outside Minimum to Maximum. Example: a stored 0 becomes
                // 0.01, and 2500 becomes 1000.
                values[i].Value = Math.Min(1000m, Math.Max(0.01m, (decimal)current[i].Number));
                units[i] = new ComboBox { Location = new Point(200, 10 + 30 * i), Width = 85, DropDownStyle = ComboBoxStyle.DropDownList };
                units[i].Items.AddRange(new object[] { Units.Cm, Units.Inch, Units.Point, Units.Decipoint });
                units[i].SelectedItem = current[i].Unit;
                // A stored unit that is not one of the four offered leaves no item selected, so
                // Point is chosen instead. This keeps the cast in Value from meeting a null
                // SelectedItem.
                if (units[i].SelectedIndex < 0) units[i].SelectedItem = Units.Point;
                Controls.Add(values[i]);
                Controls.Add(units[i]);
            }
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(120, 112) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(205, 112) };
            ok.Click += Ok_Click;
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Reads the controls at each call, so every use in Ok_Click builds a new NumberUnit from
        /// the current entries.
        /// </summary>
        private NumberUnit Value(int i) { return new NumberUnit((double)values[i].Value, (Units)units[i].SelectedItem); }

        private void Ok_Click(object sender, EventArgs e)
        {
            editor.prefs.ArrowHeadWidthWithUnit = Value(0);
            editor.prefs.ArrowHeadLengthWithUnit = Value(1);
            editor.prefs.ArrowDoubleShaftSpacingWithUnit = Value(2);
            editor.BeginUndoBlock("arrow sizes");
            foreach (object o in editor.Selection)
            {
                ChemGraphicsObject g = o as ChemGraphicsObject;
                if (g == null) continue;
                // shaft is decided from the object's current direction and style. Only objects
                // that need shaft space get the new spacing, and the others keep theirs. Entries
                // that are not ChemGraphicsObject are skipped.
                bool shaft = ChemGraphicsObject.ArrowNeededShaftSpace(g.ArrowDir, g.ArrowStyle);
                g.ArrowSize = NumberUnitsToArrowSizeStruct(Value(0), Value(1));
                if (shaft) g.ArrowShaftSpace = NumberUnitsToSizeStruct(Value(2));
            }
            editor.EndUndoBlock();
            editor.Renderer.ValidateAllObjects();
            editor.Renderer.Refresh();
        }

        public static ChemGraphicsObject.ArrowSizeType ToArrowSizeType(Units unit)
        {
            // Decipoint, and any unit not listed, maps to Default.
            switch (unit)
            {
                case Units.Cm: return ChemGraphicsObject.ArrowSizeType.Centimeters;
                case Units.Inch: return ChemGraphicsObject.ArrowSizeType.Inches;
                case Units.Point: return ChemGraphicsObject.ArrowSizeType.Points;
                default: return ChemGraphicsObject.ArrowSizeType.Default;
            }
        }

        public static ChemGraphicsObject.SizeStruct NumberUnitsToSizeStruct(NumberUnit n)
        {
            return new ChemGraphicsObject.SizeStruct(n.Number, ToArrowSizeType(n.Unit));
        }

        public static ChemGraphicsObject.ArrowSizeStruct NumberUnitsToArrowSizeStruct(NumberUnit width, NumberUnit length)
        {
            // Width and length each carry their own unit type, so the two can differ.
            return new ChemGraphicsObject.ArrowSizeStruct(width.Number, length.Number, ToArrowSizeType(width.Unit), ToArrowSizeType(length.Unit));
        }
    }
}
