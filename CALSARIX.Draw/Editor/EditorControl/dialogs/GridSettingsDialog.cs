/*
 * Lets the user edit the editor's grid settings and previews them on a small canvas before the
 * caller reads them. Each control change runs a handler that keeps its partner control in step,
 * writes the new value into a private MoleculeRenderer and invalidates panel2, whose Paint handler
 * redraws the preview. The size is one NumberUnit shared by the GridSize property, the unit combo
 * box and the number box. Switching units converts that instance in place, and the combo handler
 * and UpdateTextSize trigger each other until the selected index stops changing. Nothing here
 * writes back to the editor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;

namespace CALSARIX.Draw.Editor.EditorControl.dialogs
{
    /// <summary>
    /// Modal grid-settings form: the caller runs Init, shows the dialog, then reads GridType,
    /// GridSize, UseStdBondLength, DrawLines, Snap2Grid and GridColor. A private renderer on panel2
    /// previews every change live.
    /// </summary>
    public class GridSettingsDialog : Form
    {
        /// <summary>
        /// Null until the first Init. The change handlers treat null as "still setting up" and skip
        /// the preview.
        /// </summary>
        private MoleculeRenderer _renderer;
        /// <summary>
        /// GridSize hands back this same instance, which the unit and value handlers change in
        /// place.
        /// </summary>
        private NumberUnit _size;
        /// <summary>
        /// Read only in Init, to take the current grid line colour from the editor's renderer.
        /// </summary>
        private EditorModule _editor;
        /// <summary>
        /// Holds the colour the caller reads back and the colour the preview draws with. After Init
        /// it changes only when the colour picker returns OK, so cancelling the picker keeps the
        /// old colour.
        /// </summary>
        internal Color GridColor;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

        private GroupBox groupBox1;
        /// <summary>
        /// The hex and square buttons are added straight to the form, not into groupBox1, so that
        /// group box is only a frame drawn behind them.
        /// </summary>
        private RadioButton _rb_hex;
        private RadioButton _rb_square;
        private GroupBox groupBox2;
        /// <summary>
        /// Items are pt, cm and inch in that order. Both switch statements rely on indices 0, 1 and
        /// 2 meaning those units.
        /// </summary>
        private ComboBox _comboBox_szUnits;
        /// <summary>
        /// Labelled "Apply" but carries DialogResult.OK, so clicking it closes the modal dialog
        /// with OK.
        /// </summary>
        private Button btn_Ok;
        private Button bnt_Cancel;
        private RadioButton _rb_FixedLength;
        private RadioButton _rb_standardBondLength;
        private GroupBox groupBox3;
        private Button button1;
        private ColorDialog colorDialog1;
        private CheckBox _cb_snap2grid;
        private CheckBox _cb_drawLines;
        /// <summary>
        /// Its ValueChanged event runs TeSizeTextChanged. The number shown is always in the unit
        /// selected in the combo box.
        /// </summary>
        private NumericUpDown numericUpDown1;
        /// <summary>
        /// Drawing surface for the preview renderer, docked to fill groupBox4.
        /// </summary>
        private Panel panel2;
        private GroupBox groupBox4;
        /// <summary>
        /// Colour swatch that shows GridColor.
        /// </summary>
        private Panel panel1;

        public GridSettingsDialog()
        {
            // Init must run before the dialog is shown, because Button1Click uses _renderer
            // without a null check.
            InitializeComponent();
        }

        // ReSharper disable once InconsistentNaming
        private void Paintgrid(object sender, PaintEventArgs e)
        {
            // Attached only after _renderer is created in Init, so _renderer is set whenever this
            // runs.
            _renderer.Paint(e.Graphics);
        }

        public void Init(DisplayPreferences prefs, MoleculeRenderer.GridType type, double size, bool useStdBondL,
            EditorModule editor, bool drawLines, bool snap2Grid)
        {
            _editor = editor;
            // The incoming size is in PrefPoint units. It is converted to centimetres so the
            // dialog always opens with "cm" selected.
            NumberUnit numUnit = new NumberUnit(size, Units.Point);
            // Number is overwritten with the cm value while the unit is still Point, so NumberInCm
            // converts from points. Only then is the unit switched.
            numUnit.Number = numUnit.NumberInCm;
            numUnit.Unit = Units.Cm;
            // On the first call _renderer is still null, so the change handlers these setters
            // trigger return early. The renderer is then built from the values set here.
            GridType = type;
            // Routes through UpdateTextSize, which selects "cm" in the combo box. That sets the cm
            // range on the number box before its value is written.
            GridSize = numUnit;
            UseStdBondLength = useStdBondL;
            // Seeding the colour dialog makes the picker open on the current grid colour.
            GridColor = colorDialog1.Color = _editor.Renderer.GridRenderer.GridLineColor;
            panel1.BackColor = GridColor;
            Snap2Grid = snap2Grid;
            DrawLines = drawLines;

            // The renderer is created and the Paint handler attached only once, so calling Init
            // again does not stack handlers.
            if (_renderer == null)
            {
                _renderer = new MoleculeRenderer
                {
                    ParentComponent = panel2,
                    Type = Canvas.MainEditorType,
                    GridVisible = DrawLines,
                    Grid_type = GridType
                };
                _renderer.GridRenderer.GridLineColor = GridColor;
                // The preview renderer measures in decipoints, so every size written to it goes
                // through NumberInDecipoint.
                _renderer.GridRenderer.GridSize = GridSize.NumberInDecipoint;
                panel2.Paint += Paintgrid;
            }

            // This is copied on every Init so the preview uses the caller's current bond length.
            _renderer.prefs.StandardBondLength = prefs.StandardBondLength;
        }

        /// <summary>
        /// Hands out and stores the reference itself. The setter also refreshes the combo box and
        /// number box to match the new instance.
        /// </summary>
        public NumberUnit GridSize
        {
            get { return _size; }
            set
            {
                _size = value;
                UpdateTextSize();
            }
        }

        public bool UseStdBondLength
        {
            get { return _rb_standardBondLength.Checked; }
            set
            {
                // Each Checked assignment fires the paired radio handlers. Setting both sides
                // explicitly leaves them consistent even when no event fires.
                _rb_standardBondLength.Checked = value;
                _rb_FixedLength.Checked = !value;
                // The size field and unit box are only editable in fixed-length mode.
                numericUpDown1.Enabled = _comboBox_szUnits.Enabled = _rb_FixedLength.Checked;
            }
        }

        public bool Snap2Grid
        {
            get { return _cb_snap2grid.Checked; }
            set { _cb_snap2grid.Checked = value; }
        }

        public bool DrawLines
        {
            get { return _cb_drawLines.Checked; }
            set { _cb_drawLines.Checked = value; }
        }

        public MoleculeRenderer.GridType GridType
        {
            // Any state other than Hexagonal reads as Square.
            get { return _rb_hex.Checked ? MoleculeRenderer.GridType.Hexagonal : MoleculeRenderer.GridType.Square; }
            set
            {
                // Setting either button fires the hex/square handlers, which already set the other
                // button. The second assignment then normally changes nothing.
                _rb_hex.Checked = value == MoleculeRenderer.GridType.Hexagonal;
                _rb_square.Checked = value == MoleculeRenderer.GridType.Square;
            }
        }

        private void RbSquareCheckedChanged(object sender, EventArgs e)
        {
            // Hex and square update each other. A hex change flips square, which lands here, so
            // all preview updates run through this handler.
            _rb_hex.Checked = !_rb_square.Checked;
            if (_renderer == null) return;
            _renderer.Grid_type = _rb_hex.Checked ? MoleculeRenderer.GridType.Hexagonal : MoleculeRenderer.GridType.Square;
            // Re-applies every setting, not only the type, so the preview matches all controls
            // after any type change.
            _renderer.GridRenderer.UseStdBondLength = _rb_standardBondLength.Checked;
            // In standard-bond-length mode the spacing comes from the renderer's preferences, not
            // from _size.
            _renderer.GridRenderer.GridSize = _renderer.GridRenderer.UseStdBondLength
                ? _renderer.Preferences.StandardBondLength
                : _size.NumberInDecipoint;
            _renderer.GridRenderer.GridPaintStyle = _cb_drawLines.Checked
                ? CanvasGridBase.PaintStyle.Lines
                : CanvasGridBase.PaintStyle.Points;
            _renderer.GridRenderer.GridLineColor = GridColor;
            panel2.Invalidate();
        }

        // ReSharper disable once InconsistentNaming
        private void RbHexCheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires only when the value really changes, so this mirror step ends
            // the chain after one round trip through RbSquareCheckedChanged.
            _rb_square.Checked = !_rb_hex.Checked;
        }

        // ReSharper disable once InconsistentNaming
        private void ComboBoxSzUnitsSelectedIndexChanged(object sender, EventArgs e)
        {
            // The limits are 0.1 cm to 100 cm in every unit, for example 0.04 to 39.37 inch. The
            // size must fall within them, or the Value assignment throws.
            NumberUnit minSizeNum = new NumberUnit(0.1, Units.Cm);
            NumberUnit maxSizeNum = new NumberUnit(100d, Units.Cm);

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (_comboBox_szUnits.SelectedIndex)
            {
                case 0:
                    // Minimum and Maximum are set before Value so the new value fits the new
                    // range. The size is read and _size put in the new unit first, because a
                    // limit that moves the old value fires ValueChanged, which writes into _size.
                    decimal sizeInPoint = (decimal) _size.NumberInPoint;
                    // After this, _size.Unit matches the chosen index. UpdateTextSize below then
                    // reselects that same index, which raises no event.
                    _size.ConvertUnit(Units.Point);
                    numericUpDown1.Minimum = (decimal) minSizeNum.NumberInPoint;
                    numericUpDown1.Maximum = (decimal) maxSizeNum.NumberInPoint;
                    numericUpDown1.Value = sizeInPoint;
                    // Points step in whole units with no decimals. Cm and inch step by 0.1 with
                    // two decimals.
                    numericUpDown1.Increment = 1;
                    numericUpDown1.DecimalPlaces = 0;
                    break;
                case 1:
                    decimal sizeInCm = (decimal) _size.NumberInCm;
                    _size.ConvertUnit(Units.Cm);
                    numericUpDown1.Minimum = (decimal) minSizeNum.NumberInCm;
                    numericUpDown1.Maximum = (decimal) maxSizeNum.NumberInCm;
                    numericUpDown1.Value = sizeInCm;
                    numericUpDown1.Increment = 0.1M;
                    numericUpDown1.DecimalPlaces = 2;
                    break;
                case 2:
                    decimal sizeInInch = (decimal) _size.NumberInInch;
                    _size.ConvertUnit(Units.Inch);
                    numericUpDown1.Minimum = (decimal) minSizeNum.NumberInInch;
                    numericUpDown1.Maximum = (decimal) maxSizeNum.NumberInInch;
                    numericUpDown1.Value = sizeInInch;
                    numericUpDown1.Increment = 0.1M;
                    numericUpDown1.DecimalPlaces = 2;
                    break;
            }

            // _size is now in the selected unit, so this writes back the value just set and only
            // re-syncs the controls.
            UpdateTextSize();
            panel2.Invalidate();
        }

        /// <summary>
        /// Changing SelectedIndex fires ComboBoxSzUnitsSelectedIndexChanged, which calls back here.
        /// The second pass sets the same index, which raises no event, so the loop stops.
        /// </summary>
        private void UpdateTextSize()
        {
            switch (_size.Unit)
            {
                // Setting SelectedIndex first lets the combo handler put in the range for this
                // unit. A value outside Minimum and Maximum would otherwise make the Value
                // assignment throw.
                case Units.Cm:
                    _comboBox_szUnits.SelectedIndex = 1;
                    numericUpDown1.Value = (decimal) _size.NumberInCm;
                    break;
                case Units.Point:
                    _comboBox_szUnits.SelectedIndex = 0;
                    numericUpDown1.Value = (decimal) _size.NumberInPoint;
                    break;
                case Units.Inch:
                    _comboBox_szUnits.SelectedIndex = 2;
                    numericUpDown1.Value = (decimal) _size.NumberInInch;
                    break;
            }
        }

        private void TeSizeTextChanged(object sender, EventArgs e)
        {
            try
            {
                // The number box and _size share a unit, so the raw value is stored without
                // conversion. Any exception here is swallowed, and the preview below still uses
                // whatever _size holds.
                _size.Number = (double) numericUpDown1.Value;
            }
            catch
            {
            }

            // ValueChanged also fires during Init, before the renderer exists.
            if (_renderer != null)
            {
                // Pushes the fixed size to the preview whenever the number changes, whatever the
                // current mode.
                _renderer.GridRenderer.GridSize = _size.NumberInDecipoint;
                panel2.Invalidate();
            }
        }

        private void StandarBondLengthCheckedChanged(object sender, EventArgs e)
        {
            // This pairs with RbFixedLengthCheckedChanged the same way the square and hex handlers
            // pair. Only this side updates the preview.
            _rb_standardBondLength.Checked = !_rb_FixedLength.Checked;
            if (_renderer != null)
            {
                _renderer.GridRenderer.UseStdBondLength = _rb_standardBondLength.Checked;
                // Sends _size to the grid renderer in both modes. UseStdBondLength, set just
                // above, is what tells the grid renderer which length to use.
                _renderer.GridRenderer.GridSize = _size.NumberInDecipoint;
                _renderer.GridRenderer.ResetCenter();
                panel2.Invalidate();
            }
        }

        private void RbFixedLengthCheckedChanged(object sender, EventArgs e)
        {
            _rb_FixedLength.Checked = !_rb_standardBondLength.Checked;
            // Same enabling rule as the UseStdBondLength setter: size entry is only possible in
            // fixed-length mode.
            numericUpDown1.Enabled = _comboBox_szUnits.Enabled = _rb_FixedLength.Checked;
        }

        private void Button1Click(object sender, EventArgs e)
        {
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                // GridColor is also reapplied by RbSquareCheckedChanged, so later type changes
                // keep the chosen colour.
                GridColor = colorDialog1.Color;
                _renderer.GridRenderer.GridLineColor = GridColor;
                panel1.BackColor = GridColor;
                panel2.Invalidate();
            }
        }

        private void CbDrawLinesCheckedChanged(object sender, EventArgs e)
        {
            if (_renderer == null) return;
            // When the box is unchecked the grid is drawn as points, not hidden.
            _renderer.GridRenderer.GridPaintStyle = _cb_drawLines.Checked
                ? CanvasGridBase.PaintStyle.Lines
                : CanvasGridBase.PaintStyle.Points;
            panel2.Invalidate();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null here. The child
            // controls are released by base.Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._rb_hex = new System.Windows.Forms.RadioButton();
            this._rb_square = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this._rb_FixedLength = new System.Windows.Forms.RadioButton();
            this._rb_standardBondLength = new System.Windows.Forms.RadioButton();
            this._comboBox_szUnits = new System.Windows.Forms.ComboBox();
            this.btn_Ok = new System.Windows.Forms.Button();
            this.bnt_Cancel = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this._cb_snap2grid = new System.Windows.Forms.CheckBox();
            this._cb_drawLines = new System.Windows.Forms.CheckBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(96, 66);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Type";
            // 
            // _rb_hex
            // 
            this._rb_hex.AutoSize = true;
            this._rb_hex.Location = new System.Drawing.Point(25, 48);
            this._rb_hex.Name = "_rb_hex";
            this._rb_hex.Size = new System.Drawing.Size(76, 17);
            this._rb_hex.TabIndex = 2;
            this._rb_hex.TabStop = true;
            this._rb_hex.Text = "&Hexagonal";
            this._rb_hex.UseVisualStyleBackColor = true;
            this._rb_hex.CheckedChanged += new System.EventHandler(this.RbHexCheckedChanged);
            // 
            // _rb_square
            // 
            this._rb_square.AutoSize = true;
            this._rb_square.Location = new System.Drawing.Point(25, 25);
            this._rb_square.Name = "_rb_square";
            this._rb_square.Size = new System.Drawing.Size(59, 17);
            this._rb_square.TabIndex = 1;
            this._rb_square.TabStop = true;
            this._rb_square.Text = "&Square";
            this._rb_square.UseVisualStyleBackColor = true;
            this._rb_square.CheckedChanged += new System.EventHandler(this.RbSquareCheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.numericUpDown1);
            this.groupBox2.Controls.Add(this._rb_FixedLength);
            this.groupBox2.Controls.Add(this._rb_standardBondLength);
            this.groupBox2.Controls.Add(this._comboBox_szUnits);
            this.groupBox2.Location = new System.Drawing.Point(12, 84);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(226, 99);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Size";
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.DecimalPlaces = 2;
            this.numericUpDown1.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDown1.Location = new System.Drawing.Point(57, 70);
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(81, 20);
            this.numericUpDown1.TabIndex = 10;
            this.numericUpDown1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.TeSizeTextChanged);
            // 
            // _rb_FixedLength
            // 
            this._rb_FixedLength.AutoSize = true;
            this._rb_FixedLength.Location = new System.Drawing.Point(6, 47);
            this._rb_FixedLength.Name = "_rb_FixedLength";
            this._rb_FixedLength.Size = new System.Drawing.Size(86, 17);
            this._rb_FixedLength.TabIndex = 7;
            this._rb_FixedLength.TabStop = true;
            this._rb_FixedLength.Text = "&Fixed Length";
            this._rb_FixedLength.UseVisualStyleBackColor = true;
            this._rb_FixedLength.CheckedChanged += new System.EventHandler(this.RbFixedLengthCheckedChanged);
            // 
            // _rb_standardBondLength
            // 
            this._rb_standardBondLength.AutoSize = true;
            this._rb_standardBondLength.Checked = true;
            this._rb_standardBondLength.Location = new System.Drawing.Point(6, 18);
            this._rb_standardBondLength.Name = "_rb_standardBondLength";
            this._rb_standardBondLength.Size = new System.Drawing.Size(132, 17);
            this._rb_standardBondLength.TabIndex = 6;
            this._rb_standardBondLength.TabStop = true;
            this._rb_standardBondLength.Text = "Standard &Bond Length";
            this._rb_standardBondLength.UseVisualStyleBackColor = true;
            this._rb_standardBondLength.CheckedChanged += new System.EventHandler(this.StandarBondLengthCheckedChanged);
            // 
            // _comboBox_szUnits
            // 
            this._comboBox_szUnits.FormattingEnabled = true;
            this._comboBox_szUnits.Items.AddRange(new object[] {
            "pt",
            "cm",
            "inch"});
            this._comboBox_szUnits.Location = new System.Drawing.Point(150, 70);
            this._comboBox_szUnits.Name = "_comboBox_szUnits";
            this._comboBox_szUnits.Size = new System.Drawing.Size(54, 21);
            this._comboBox_szUnits.TabIndex = 9;
            this._comboBox_szUnits.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSzUnitsSelectedIndexChanged);
            // 
            // btn_Ok
            // 
            this.btn_Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_Ok.Location = new System.Drawing.Point(233, 205);
            this.btn_Ok.Name = "btn_Ok";
            this.btn_Ok.Size = new System.Drawing.Size(80, 24);
            this.btn_Ok.TabIndex = 10;
            this.btn_Ok.Text = "&Apply";
            // 
            // bnt_Cancel
            // 
            this.bnt_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bnt_Cancel.Location = new System.Drawing.Point(319, 205);
            this.bnt_Cancel.Name = "bnt_Cancel";
            this.bnt_Cancel.Size = new System.Drawing.Size(80, 24);
            this.bnt_Cancel.TabIndex = 11;
            this.bnt_Cancel.Text = "&Cancel";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.panel1);
            this.groupBox3.Controls.Add(this.button1);
            this.groupBox3.Location = new System.Drawing.Point(114, 12);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(124, 66);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Color";
            // 
            // panel1
            // 
            this.panel1.Location = new System.Drawing.Point(6, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(20, 20);
            this.panel1.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(30, 24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(88, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "Change C&olor";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.Button1Click);
            // 
            // _cb_snap2grid
            // 
            this._cb_snap2grid.AutoSize = true;
            this._cb_snap2grid.Location = new System.Drawing.Point(18, 212);
            this._cb_snap2grid.Name = "_cb_snap2grid";
            this._cb_snap2grid.Size = new System.Drawing.Size(85, 17);
            this._cb_snap2grid.TabIndex = 12;
            this._cb_snap2grid.Text = "S&nap to Grid";
            this._cb_snap2grid.UseVisualStyleBackColor = true;
            // 
            // _cb_drawLines
            // 
            this._cb_drawLines.AutoSize = true;
            this._cb_drawLines.Location = new System.Drawing.Point(18, 189);
            this._cb_drawLines.Name = "_cb_drawLines";
            this._cb_drawLines.Size = new System.Drawing.Size(101, 17);
            this._cb_drawLines.TabIndex = 13;
            this._cb_drawLines.Text = "Draw Grid &Lines";
            this._cb_drawLines.UseVisualStyleBackColor = true;
            this._cb_drawLines.CheckedChanged += new System.EventHandler(this.CbDrawLinesCheckedChanged);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(10, 23);
            this.panel2.Margin = new System.Windows.Forms.Padding(10);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(10);
            this.panel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.panel2.Size = new System.Drawing.Size(139, 138);
            this.panel2.TabIndex = 14;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.panel2);
            this.groupBox4.Location = new System.Drawing.Point(244, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Padding = new System.Windows.Forms.Padding(10);
            this.groupBox4.Size = new System.Drawing.Size(159, 171);
            this.groupBox4.TabIndex = 15;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Preview";
            // 
            // GridSettingsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(415, 240);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this._cb_drawLines);
            this.Controls.Add(this._cb_snap2grid);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this._rb_hex);
            this.Controls.Add(this.btn_Ok);
            this.Controls.Add(this._rb_square);
            this.Controls.Add(this.bnt_Cancel);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GridSettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Grid Settings";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
