/*
 * Collects the parameters of one 3D feature, either for a new feature through the Create3DAction
 * in Tool or for an existing one through the Edit3DObjectTool in EditTool. In create mode, Load
 * and the type combo call SetDialog, which fills the tool's basis list and then runs one Process
 * method. In edit mode, FillDialog hides the combo, shows a fixed type label and runs the Process
 * method chosen from the feature's type. Each Process method relabels and enables the same two
 * text boxes and check box, and shows a measured value and a default range taken from editor
 * preferences. On OK, the name is validated first, then the type-specific input; parsed numbers go
 * into _val1, _val2 and _angDir before ProcessInput creates or updates the feature.
 * Set3DProperties copies those results onto a Feature3D, so it must run after a successful OK.
 */
namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using CALSARIX.Draw.Chemistry;
	using CALSARIX.Draw.Gui;
	using CALSARIX.Draw.Modules.Editor.Actions;
	using CALSARIX.Draw.Modules.Editor.Tools;
	using CALSARIX.Draw.Nodes;

	public class Create3DDialog : PropertiesDialog
	{
		/// <summary>
		/// Set only by the bool constructor. It decides whether the Process methods read
		/// EditTool.Current3DObj and whether OK updates a feature or creates one.
		/// </summary>
		private bool _isEditMode;
        /// <summary>
        /// Must be assigned before Load in edit mode, because FillDialog and every edit branch
        /// dereference Current3DObj. When it is set, it also supplies the editor for preference
        /// lookups.
        /// </summary>
        public Edit3DObjectTool EditTool;
		/// <summary>
		/// Used in create mode for available types, the basis list and creation. The combo's draw
		/// and selection handlers always dereference it.
		/// </summary>
		public Create3DAction Tool;
		/// <summary>
		/// First number parsed from textBox1: a range bound, deviation, distance or radius. It is
		/// reset to 0 on every OK click.
		/// </summary>
		private double _val1;
		/// <summary>
		/// Second range bound; only ValidateRange sets it.
		/// </summary>
		private double _val2;
		/// <summary>
		/// Dihedral direction flag; only ValidateRange sets it, and only for "Dihedral".
		/// </summary>
		private bool _angDir;

		private IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label val1Label;
		private System.Windows.Forms.Label val2Label;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.ComboBox typeCombo;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Button okbutton;
		private System.Windows.Forms.Button cancelbutton;
		private System.Windows.Forms.Label MeasureValue;
		private System.Windows.Forms.Label typeLabel;

		/// <summary>
		/// Leaves _isEditMode false, so the dialog starts in create mode.
		/// </summary>
		public Create3DDialog()
			: base()
		{
			this.InitializeComponent();
		}
		public Create3DDialog(bool isEditMode) : this()
		{
			this._isEditMode = isEditMode;
		}

		#region Properties

		public string Type
		{
			get
			{
                return this.typeCombo.Text;

			}
		}

		/// <summary>
		/// Raw, unvalidated textBox1 text. Set3DProperties looks for "%" in it to tell a fractional
		/// point from an absolute one.
		/// </summary>
		public string Value
		{
			get
			{
                return this.textBox1.Text;

			}
		}

		/// <summary>
		/// Meaningful only after OK has passed validation for the current type; otherwise it holds
		/// 0 or a stale value.
		/// </summary>
		public double Val1
		{
			get
			{
				return (this._val1);
			}
		}

		public double Val2
		{
			get
			{
				return (this._val2);
			}
		}
		
		public bool AngDir
		{
			get
			{
				return (this._angDir);
			}
		}

		public string FeatureName
		{
			get
			{
                return this.textBox2.Text;
			}
		}

		/// <summary>
		/// For an exclusion sphere, Set3DProperties stores this as IgnoreUnconnectedAtoms (1 or 0).
		/// </summary>
		public bool AllowNonQueryAtoms
		{
			get
			{
                return this.checkBox1.Checked;
			}
		}

		#endregion

		#region Registered Method

		/// <summary>
		/// Last type accepted from the combo. When the user picks an unavailable type, the combo is
		/// reverted to this value. It stays empty until the first available type is accepted.
		/// </summary>
		private string currentSelection = String.Empty;
		/// <summary>
		/// An unavailable pick is replaced by the previous accepted type or, failing that, by the
		/// first available item. Setting SelectedItem raises this event again, and that nested call
		/// runs SetDialog, so this call returns at once. If nothing was accepted before and no item
		/// is available, control falls through and SetDialog runs with the unavailable type.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string selected = this.typeCombo.SelectedItem as String;
            if (!this.Tool.IsAvailableType(selected))
			{
                if (this.currentSelection == string.Empty)
                {
                    foreach (string typeStr in this.typeCombo.Items)
                    {
                        if (this.Tool.IsAvailableType(typeStr))
                        {
                            this.typeCombo.SelectedItem = typeStr;
                            return;
                        }
                    }
                }
                else
                {
                    this.typeCombo.SelectedItem = this.currentSelection;
                    return;
                }
            }
            else
            {
                this.currentSelection = selected;
            }

			SetDialog(selected);
		}

		#endregion

		#region private Method

		/// <summary>
		/// Set dialog items when select type
		/// </summary>
		/// <param name="text">type of 3-d Objects</param>
		private void SetDialog(string text)
		{
            // Filled first, because the Process methods for create mode measure from
            // Tool.BasisList.
            this.Tool.FillBasisList(text);
			CleanDialog();

			// Restores the combo in case FillDialog swapped it for the label earlier.
			if (typeLabel.Visible)
			{
				typeLabel.Visible = false;
				typeCombo.Visible = true;
			}

			// The strings must match the combo items exactly. An unknown or empty string leaves
			// the cleared fields with their previous labels and enable states.
			switch (text)
			{
				case "Angle":
					ProcessAngle();
					break;
				case "Atom":
					ProcessAtom();
					break;
				case "Atom-Pair":
					ProcessAtomPair();
					break;
				case "Centroid":
					ProcessCentroid();
					break;
				case "Dihedral":
					ProcessDihedral();
					break;
				case "Distance":
					ProcessDistance();
					break;
				case "Exclusion Sphere":
					ProcessExcSphere();
					break;
				case "Line":
					ProcessLine();
					break;
				case "Normal":
					ProcessNormal();
					break;
				case "Plane":
					ProcessPlane();
					break;
				case "Point":
					ProcessPoint(false);
					break;
			}
		}

		/// <summary>
		/// Set dialog items when select 3D object of view
		/// </summary>
		/// <param name="feature3D">Selected 3D object</param>
		private void FillDialog(Feature3D feature3D)
		{
			// Edit-mode counterpart of SetDialog. Each Process method sets typeLabel.Text, and
			// button1_Click and ValidateField read that label to pick validation, so every case
			// must set it. MidPoint is shown through ProcessPoint(true) under the label "Point". A
			// null feature leaves the dialog cleared.
			CleanDialog();

			if (typeCombo.Visible)
			{
				typeCombo.Visible = false;
				typeLabel.Visible = true;
			}
            if (feature3D != null)
			{
				switch (feature3D.Type)
				{
					case Feature3DCommon.Point:
					case Feature3DCommon.TempPoint:
						ProcessPoint(false);
						break;
					case Feature3DCommon.MidPoint:
						ProcessPoint(true);
						break;
					case Feature3DCommon.Line:
						ProcessLine();
						break;
					case Feature3DCommon.Plane:
					case Feature3DCommon.TempPlane:
						ProcessPlane();
						break;
					case Feature3DCommon.Centroid:
						ProcessCentroid();
						break;
					case Feature3DCommon.Normal:
						ProcessNormal();
						break;
					case Feature3DCommon.Distance_2Atoms:
					case Feature3DCommon.Distance_3Atoms:
					case Feature3DCommon.Distance_4Atoms:
						ProcessDistance();
						break;
					case Feature3DCommon.Angle_2Atoms:
					case Feature3DCommon.Angle_3Atoms:
					case Feature3DCommon.Angle_4Atoms:
						ProcessAngle();
						break;
					case Feature3DCommon.Torsion:
						ProcessDihedral();
						break;
					case Feature3DCommon.ExcSphere:
						ProcessExcSphere();
						break;
					case Feature3DCommon.Atom:
						// An Atom feature with more than one basis object is presented and
						// validated as an Atom-Pair.
						if (feature3D.BasisObjectCount > 1)
						{
							ProcessAtomPair();
						}
						else
						{
							ProcessAtom();
						}
						break;
				}
			}
		}

		/// <summary>
		/// Clean dialog
		/// </summary>
		private void CleanDialog()
		{
			// Clears only text. Labels, enable states and the check box keep their previous values
			// until a Process method sets them.
			this.textBox1.Clear();
			this.textBox2.Clear();
			this.MeasureValue.Text = "";
		}

		/// <summary>
		/// Process angle
		/// </summary>
		private void ProcessAngle()
		{
            double measureValue;
            // In edit mode the angle is measured from the feature's own basis children, so it
            // reflects the current geometry rather than Tool.BasisList.
            if (this._isEditMode)
            {
                measureValue = Feature3D.GetMeasuredAngle(this.EditTool.Current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE));
            }
            else
            {
                measureValue = Feature3D.GetMeasuredAngle(this.Tool.BasisList);
            }
            // Rounded to two decimals before display and before the range is derived, so the
            // default range is built from the shown value.
            measureValue = Math.Round(measureValue, 2);
            this.MeasureValue.Text = measureValue + " °";
            // angle range parameter based on preferences
            EditorModule editor = this.EditTool != null ? this.EditTool.Editor : this.Tool.Editor;
            double magnitudeRange = editor != null ? editor.Renderer.prefs.DefaultAngleRangeVal : 10;
            if (editor != null ? editor.Renderer.prefs.IsAngleRangePercentage : false)
            {
                // Percentage mode scales the preference by the measurement. For example, measured
                // 120 with a preference of 10 gives 12, and the text box shows "108 - 132".
                magnitudeRange = measureValue * magnitudeRange / 100;
            }
            this.val1Label.Text = "Range";
            this.val1Label.Enabled = true;
            this.textBox1.Enabled = true;
            if (!this._isEditMode)
            {
                // Math.Max clamps the lower bound at 0. For example, measured 5 with a range of 10
                // gives "0 - 15".
                this.textBox1.Text = Math.Max(measureValue - magnitudeRange, 0) + " - " + (measureValue + magnitudeRange);
            }
            this.val2Label.Text = "Name";
            this.checkBox1.Enabled = false;
            if (this._isEditMode)
            {
                this.typeLabel.Text = "Angle";
                // Edit mode replaces the suggested range with the stored bounds, rounded to two
                // decimals.
                this.textBox1.Text = Math.Round(this.EditTool.Current3DObj.Minimum_Angle, 2) + " - " +
					Math.Round(this.EditTool.Current3DObj.Maximum_Angle, 2);
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
            }
            this.textBox1.Focus();
        }

		/// <summary>
		/// Process atom
		/// </summary>
		private void ProcessAtom()
		{
			// label2 is the "Measured value:" caption; an atom query has no measurement. textBox1
			// holds the query (1 to 60 characters, see ValidateQuery) and textBox2 the data field
			// (required by ValidateField).
			label2.Enabled = false;
			this.val1Label.Text = "Query";
			this.val1Label.Enabled = true;
			this.textBox1.Enabled = true;
			this.val2Label.Text = "Field";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Atom";
                this.textBox1.Text = EditTool.Current3DObj.Constraint;
                this.textBox2.Text = EditTool.Current3DObj.Name;
            }
			this.textBox1.Focus();
		}

		/// <summary>
		/// Process atom-pair
		/// </summary>
		private void ProcessAtomPair()
		{
			// Same layout as ProcessAtom; only the type label differs, and ValidateField and
			// button1_Click give both types the same checks.
			this.label2.Enabled = false;
			this.val1Label.Text = "Query";
			this.val1Label.Enabled = true;
			this.textBox1.Enabled = true;
			this.val2Label.Text = "Field";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Atom-Pair";
                this.textBox1.Text = EditTool.Current3DObj.Constraint;
                this.textBox2.Text = EditTool.Current3DObj.Name;
            }
			this.textBox1.Focus();
		}

		/// <summary>
		/// Process centroid
		/// </summary>
		private void ProcessCentroid()
		{
			// A centroid has no value input, so textBox1 is disabled and OK goes straight from the
			// name check to ProcessInput.
			this.label2.Enabled = false;
			this.val1Label.Text = "Value";
			this.val1Label.Enabled = false;
			this.textBox1.Enabled = false;
			this.val2Label.Text = "Name";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Centroid";
                this.textBox2.Text = EditTool.Current3DObj.Name;
            }
			this.textBox2.Focus();
		}

		/// <summary>
		/// Process dihedral
		/// </summary>
		private void ProcessDihedral()
		{
            double measureValue;

            if (this._isEditMode)
            {
                // Same flow as ProcessAngle, with a dihedral measurement and the same preference
                // fallback of 10.
                measureValue = Feature3D.GetMeasuredDihedralAngle(this.EditTool.Current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE));
            }
            else
            {
                measureValue = Feature3D.GetMeasuredDihedralAngle(this.Tool.BasisList);
            }
            measureValue = Math.Round(measureValue, 2);
            this.MeasureValue.Text = measureValue + " °";
            // angle range parameter based on preferences
            EditorModule editor = this.EditTool != null ? this.EditTool.Editor : this.Tool.Editor;
            double magnitudeRange = editor != null ? editor.Renderer.prefs.DefaultAngleRangeVal : 10;
            if (editor != null ? editor.Renderer.prefs.IsAngleRangePercentage : false)
            {
                magnitudeRange = measureValue * magnitudeRange / 100;
            }
			this.val1Label.Text = "Range";
			this.val1Label.Enabled = true;
			this.textBox1.Enabled = true;
            if (!this._isEditMode)
			{
				// The absolute value is used, so a measured -60 with a range of 10 suggests "50 -
				// 70" and the sign is dropped. The lower bound is clamped at 0.
				this.textBox1.Text = Math.Max(Math.Abs(measureValue) - magnitudeRange, 0) + " - " +
					(Math.Abs(measureValue) +
					 magnitudeRange);
			}
			this.val2Label.Text = "Name";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Dihedral";
                // When AngDir is 1, non-negative bounds get a "+" prefix. For example, stored -30
                // and 45 show as "-30 - +45". ValidateRange then sees "+45", sets _angDir again,
                // and the flag survives an unchanged edit.
                if (this.EditTool.Current3DObj.AngDir == 1)
				{
                    this.textBox1.Text = (this.EditTool.Current3DObj.Minimum_Angle < 0 ? "" : "+") +
						Math.Round(this.EditTool.Current3DObj.Minimum_Angle, 2) + " - " +
						(this.EditTool.Current3DObj.Maximum_Angle < 0 ? "" : "+") +
						Math.Round(this.EditTool.Current3DObj.Maximum_Angle, 2);
				}
				else
				{
                    this.textBox1.Text = Math.Round(this.EditTool.Current3DObj.Minimum_Angle, 2) + " - " +
						Math.Round(this.EditTool.Current3DObj.Maximum_Angle, 2);
				}
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
			}
			this.textBox1.Focus();
		}

		/// <summary>
		/// Process distance
		/// </summary>
		private void ProcessDistance()
		{
            double measureValue;
            if (this._isEditMode)
            {
                // Distances are shown in ångströms; the fallback range without an editor is 0.5 as
                // an absolute value.
                measureValue = Feature3D.GetMeasuredDistance(this.EditTool.Current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE));
            }
            else
            {
                measureValue = Feature3D.GetMeasuredDistance(this.Tool.BasisList);
            }
			measureValue = Math.Round(measureValue, 2);
            this.MeasureValue.Text = measureValue + " Å";
            // distance range parameter based on preferences
            EditorModule editor = this.EditTool != null ? this.EditTool.Editor : this.Tool.Editor; 
			this.val1Label.Text = "Range";
			this.val1Label.Enabled = true;
			this.textBox1.Enabled = true;
            double magnitudeRange = editor != null ? editor.Renderer.prefs.DefaultDistanceRangeVal : 0.5;
            if (editor != null ? editor.Renderer.prefs.IsDistanceRangePercentage : false)
            {
                // Example: measured 3 with a preference of 10 percent gives 0.3, so the suggestion
                // is "2.7 - 3.3". Note the float caveat for display.
                magnitudeRange = measureValue * magnitudeRange / 100;
            }
            if (!this._isEditMode)
			{
                // Example with the absolute fallback: measured 3 gives "2.5 - 3.5". The lower
                // bound is clamped at 0.
                this.textBox1.Text = Math.Max(measureValue - magnitudeRange, 0) + " - " +
					(measureValue +
                     magnitudeRange);
			}
			this.val2Label.Text = "Name";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Distance";
                this.textBox1.Text = Math.Round(this.EditTool.Current3DObj.Minimum_Distance, 2) + " - " +
					Math.Round(this.EditTool.Current3DObj.Maximum_Distance, 2);
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
			}
			this.textBox1.Focus();
		}

		/// <summary>
		/// Process exclusion sphere
		/// </summary>
		private void ProcessExcSphere()
		{
			this.label2.Enabled = false;
			this.val1Label.Text = "Radius";
			this.val1Label.Enabled = true;
			this.textBox1.Enabled = true;
			this.val2Label.Text = "Name";
			// Only the exclusion sphere enables the check box. Its default comes from the
			// IncludeNonqueryAtoms preference, or true when there is no editor.
			this.checkBox1.Enabled = true;
            EditorModule editor = this.EditTool != null ? this.EditTool.Editor : this.Tool.Editor;
            this.checkBox1.Checked = editor != null ? editor.Renderer.prefs.IncludeNonqueryAtoms : true;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Exclusion Sphere";
                this.textBox1.Text = this.EditTool.Current3DObj.Radius.ToString();
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
                // Edit mode overrides the preference with the stored flag, which Set3DProperties
                // writes from the same check box.
                this.checkBox1.Checked = (this.EditTool.Current3DObj.IgnoreUnconnectedAtoms == 1) ? true : false;
			}
			this.textBox1.Focus();
		}

		/// <summary>
		/// Process line
		/// </summary>
		private void ProcessLine()
		{
            // Counts basis objects to decide whether a linearity deviation can be measured.
            int atomNums;

            if (this._isEditMode)
            {
                atomNums = this.EditTool.Current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE).Count;
            }
            else
            {
                atomNums = this.Tool.BasisList.Count;
            }
            // More than two objects are needed. With exactly two, the deviation box is disabled,
            // and button1_Click then skips ValidateDeviation and calls ProcessInput directly,
            // leaving _val1 at 0.
            if (atomNums > 2)
			{
                double measureValue;

                if (this._isEditMode)
                {
                    measureValue = Feature3D.GetMeasuredLinearity(EditTool.Current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE), this.EditTool.Current3DObj);
                }
                else
                {
                    measureValue = Feature3D.GetMeasuredLinearity(this.Tool.BasisList, null);
                }
                measureValue = Math.Round(measureValue, 2);
                this.MeasureValue.Text = measureValue + " Å";
                this.label2.Enabled = true;
                this.val1Label.Enabled = true;
                this.textBox1.Enabled = true;
                this.textBox1.Focus();
                double rangeValue;
                if (this._isEditMode)
                {
                    // Edit mode shows the stored deviation instead of a preference-based default.
                    rangeValue = this.EditTool.Current3DObj.Deviation;
                }
                else
                {
                    // linear range parameter based on preferences
                    EditorModule editor = this.EditTool != null ? this.EditTool.Editor : this.Tool.Editor;
                    // Default without an editor is 0.5; in percentage mode it becomes a share of
                    // the measurement, e.g. 10 percent of 0.2 is 0.02.
                    rangeValue = editor != null ? editor.Renderer.prefs.DefaultRMSRangeVal : 0.5;
                    if (editor != null ? editor.Renderer.prefs.IsRMSRangePercentage : false)
                    {
                        rangeValue = measureValue * rangeValue / 100;
                    }
                }
                this.textBox1.Text = rangeValue.ToString();
			}
			else
			{
				this.label2.Enabled = false;
				this.val1Label.Enabled = false;
				this.textBox1.Enabled = false;
				this.textBox2.Focus();
			}
			this.val1Label.Text = "RMS Deviation";
			this.val2Label.Text = "Name";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Line";
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
			}
			this.textBox2.Focus();
		}

		/// <summary>
		/// Process normal
		/// </summary>
		private void ProcessNormal()
		{
			this.label2.Enabled = false;
			this.val1Label.Text = "Value";
			this.val1Label.Enabled = false;
			this.textBox1.Enabled = false;
			this.val2Label.Text = "Name";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Normal";
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
			}
			this.textBox2.Focus();
		}

		/// <summary>
		/// Process plane
		/// </summary>
		private void ProcessPlane()
		{
            int atomNums;

            if (this._isEditMode)
            {
                atomNums = this.EditTool.Current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE).Count;
            }
            else
            {
                atomNums = this.Tool.BasisList.Count;
            }
            // A plane needs more than three basis objects for a planarity deviation; otherwise it
            // follows the disabled path, as ProcessLine does.
            if (atomNums > 3)
			{
                double measureValue;

                if (this._isEditMode)
                {
                    measureValue = Feature3D.GetMeasuredPlanarity(EditTool.Current3DObj.GetChildrenOfType(Feature3DBasisObject.OTYPE), this.EditTool.Current3DObj);
                }
                else
                {
                    measureValue = Feature3D.GetMeasuredPlanarity(this.Tool.BasisList, null);
                }
                measureValue = Math.Round(measureValue, 2);
                this.MeasureValue.Text = measureValue + " Å";
                this.label2.Enabled = true;
                this.val1Label.Enabled = true;
                this.textBox1.Enabled = true;
                this.textBox1.Focus();
                double rangeValue;
                if (this._isEditMode)
                {
                    // Edit mode shows the stored deviation; create mode derives it from the RMS
                    // preferences as for a line.
                    rangeValue = this.EditTool.Current3DObj.Deviation;
                }
                else
                {
                    // planar range parameter based on preferences
                    EditorModule editor = this.EditTool != null ? this.EditTool.Editor : this.Tool.Editor;
                    rangeValue = editor != null ? editor.Renderer.prefs.DefaultRMSRangeVal : 0.5;
                    if (editor != null ? editor.Renderer.prefs.IsRMSRangePercentage : false)
                    {
                        rangeValue = measureValue * rangeValue / 100;
                    }
                }
                this.textBox1.Text = rangeValue.ToString();
            }
			else
			{
				this.label2.Enabled = false;
				this.val1Label.Enabled = false;
				this.textBox1.Enabled = false;
				this.textBox2.Focus();
			}
			this.val1Label.Text = "RMS Deviation";
			this.val2Label.Text = "Name";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Plane";
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
			}
		}

		/// <summary>
		/// Process point
		/// </summary>
		/// <param name="isFraction">point or fraction</param>
		private void ProcessPoint(bool isFraction)
		{
			// textBox1 takes a distance in ångströms, or a percentage when it ends in "%" (see
			// ValidateDistance and Set3DProperties).
			this.label2.Enabled = false;
			this.val1Label.Text = "Distance";
			this.val1Label.Enabled = true;
			this.textBox1.Enabled = true;
			this.val2Label.Text = "Name";
			this.checkBox1.Enabled = false;
            if (this._isEditMode)
			{
				this.typeLabel.Text = "Point";
				// A MidPoint stores a fraction, so it is shown as a percentage. For example, 0.5
				// shows as "50%", and Set3DProperties divides by 100 again on save.
				if (isFraction)
				{
                    double fraction = this.EditTool.Current3DObj.Distance;
					this.textBox1.Text = (fraction * 100) + "%";
				}
				else
				{
                    this.textBox1.Text = this.EditTool.Current3DObj.Distance.ToString();
				}
                this.textBox2.Text = this.EditTool.Current3DObj.Name;
			}
			this.textBox1.Focus();
		}

		/// <summary>
		/// Create3DDialog load event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">EventArgs</param>
		private void Create3DDialog_Load(object sender, System.EventArgs e)
		{
            // Edit mode needs EditTool.Current3DObj set before the form loads.
            if (this._isEditMode)
			{
                this.FillDialog(this.EditTool.Current3DObj);
			}
			else
			{
                // The designer sets no selected index, so the combo text may be empty here.
                // SetDialog still fills the basis list for that text.
                String selectedTypeStr = this.typeCombo.Text;
                this.SetDialog(selectedTypeStr);
                // If no usable type is shown, the first available item is selected. That raises
                // SelectedIndexChanged, which runs SetDialog for it.
                if (this.typeCombo.Text == String.Empty || !this.Tool.IsAvailableType(this.typeCombo.Text))
                {
                    foreach (string typeStr in this.typeCombo.Items)
                    {
                        if (this.Tool.IsAvailableType(typeStr))
                        {
                            this.typeCombo.SelectedItem = typeStr;
                            break;
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Ok button validation handler
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">EventArgs</param>
		private void button1_Click(object sender, System.EventArgs e)
		{
			// The name or data-field check runs first; a failure stops before any type-specific
			// validation.
			if (this.ValidateField())
			{
				// In edit mode the combo is hidden, so the type comes from the label set by the
				// Process method.
				string typeStr = this._isEditMode ? this.typeLabel.Text : this.typeCombo.Text;
				// Reset so that numbers from an earlier attempt cannot reach Set3DProperties for a
				// type that does not set them.
				_val1 = 0;
				_val2 = 0;
				switch (typeStr)
				{
					case "Angle":
					case "Dihedral":
					case "Distance":
						ValidateRange(typeStr);
						break;
					case "Line":
					case "Plane":
						// A disabled deviation box means too few basis objects for a measurement,
						// so there is nothing to validate.
						if (this.textBox1.Enabled)
						{
							ValidateDeviation();
						}
						else
						{
							ProcessInput();
						}
						break;
					case "Point":
						ValidateDistance();
						break;
					case "Exclusion Sphere":
						ValidateRadius();
						break;
					case "Atom":
					case "Atom-Pair":
						ValidateQuery();
						break;
					case "Normal":
					case "Centroid":
						ProcessInput();
						break;
				}
			}
		}

		/// <summary>
		/// Reached only after the checks for the current type have passed. The tool's create or
		/// update call is expected to read the results through the public properties.
		/// </summary>
		private void ProcessInput()
		{
            if (this._isEditMode)
			{
                this.EditTool.Update3DFeature();
			}
			else
			{
				this.Tool.Create3DFeature();
			}
		}

		/// <summary>
		/// Validate angle, dihedral range and distance.
		/// Checking Data Field constraint : 
		///   Angle: max 180
		///   Dehedral: +-180
		///   Distance: max 1000
		/// </summary>
		/// <param name="typeStr">type of 3-d Objects</param>
		private void ValidateRange(string typeStr)
		{
			// Expects "min - max" with a hyphen as separator. A leading '-' is stripped first so
			// that a negative lower bound is not taken for the separator. For example, "-30 - 45"
			// becomes "30 - 45", splits at index 3, and yields -30 and 45.
			String rangeStr = this.textBox1.Text.Trim();
			bool isRange = true;
			bool isConstraintData = true;

			if (rangeStr.Length > 0)
			{
				bool isMinusVal = false;
				if (rangeStr[0] == '-')
				{
					isMinusVal = true;
					rangeStr = rangeStr.Substring(1);
				}

				int pos = rangeStr.IndexOf('-');
				// No hyphen, or a hyphen at the very start of the stripped text (as in "--5"),
				// means the input is not a range.
				if (pos > 0)
				{
					String num1Str = rangeStr.Substring(0, pos);
					String num2Str = rangeStr.Substring(pos + 1);
					num1Str = num1Str.Trim();
					num2Str = num2Str.Trim();

					double val1 = 0, val2 = 0;
					// NumberStyles.Number with the current culture accepts surrounding spaces, a
					// sign and group separators. That is how a second bound such as "-20" or "+45"
					// parses.
					if (
						Double.TryParse(num1Str, System.Globalization.NumberStyles.Number,
							System.Globalization.NumberFormatInfo.CurrentInfo, out val1)
						&&
						Double.TryParse(num2Str, System.Globalization.NumberStyles.Number,
							System.Globalization.NumberFormatInfo.CurrentInfo, out val2)
						)
					{
						if (isMinusVal)
						{
							val1 = -val1;
						}

						// The bounds are not required to be in order here; Set3DProperties sorts
						// them. For example, "45 - 30" is accepted and saved as 30 to 45.
						if (typeStr == "Angle")
						{
							if (val1 < 0 || val1 > 180 || val2 < 0 || val2 > 180)
							{
								isConstraintData = false;
							}
						}
						else if (typeStr == "Dihedral")
						{							
							if (val1 < -180 || val1 > 180 || val2 < -180 || val2 > 180)
							{
                                isConstraintData = false;
							}
						}
						else if (typeStr == "Distance")
						{
							if (val1 < 0 || val1 > 1000 || val2 < 0 || val2 > 1000)
							{
                                isConstraintData = false;
							}
						}


						if (isConstraintData)
						{
							this._val1 = val1;
							this._val2 = val2;
							if (typeStr == "Dihedral")
							{
                                // A "+" typed on either bound sets the direction flag. Both
                                // strings are non-empty here because they parsed. ProcessDihedral
                                // writes "+" before non-negative bounds when the stored AngDir is
                                // 1, so accepting the edit text unchanged keeps the flag. Two
                                // negative bounds can carry no "+", so an edited feature keeps
                                // its flag then.
                                if ((num1Str[0] == '+') || (num2Str[0] == '+')
                                    || (val1 < 0 && val2 < 0 && this._isEditMode && this.EditTool.Current3DObj.AngDir == 1))
								{
                                    this._angDir = true;
								}
								else
								{
                                    this._angDir = false;
								}
							}
						}
					}
					else
					{
						isRange = false;
					}
				}
				else
				{
					isRange = false;
				}
			}
			else
			{
				isRange = false;
			}
			// When the text is both malformed and out of range, only the format message is shown.
			if (isRange && isConstraintData)
			{
				this.ProcessInput();
			}
			else
			{
                if (!isRange)
				{
					MessageBox.Show("Range is invalid. Enter minimum and maximum values separated by a hyphen.",
						"Create 3D");
					this.textBox1.Focus();
				}
                else if (typeStr == "Angle")
				{
                    MessageBox.Show("Angle range is invalid. Enter values from 0 to 180 degrees.", 
						"Create 3D");
                    this.textBox1.Focus();
				}
                else if (typeStr == "Dihedral")
				{
                    MessageBox.Show("Angle range is invalid. Enter values from -180 to 180 degrees.", 
						"Create 3D");
                    this.textBox1.Focus();
				}
                else if (typeStr == "Distance")
				{
                    MessageBox.Show("Distance range is invalid. Enter values from 0 to 1000 angstroms.", 
						"Create 3D");
                    this.textBox1.Focus();
				}
			}
		}

		/// <summary>
		/// Validate deviation (rms or planar)
		/// Checking Data Field constraint : max 1000
		/// </summary>
		private void ValidateDeviation()
		{
			double val = 0;

			String valStr = this.textBox1.Text.Trim();
			if (
				Double.TryParse(valStr, System.Globalization.NumberStyles.Number,
					System.Globalization.NumberFormatInfo.CurrentInfo, out val)
				)
			{
				// Zero is rejected; the value must be strictly positive and at most 1000.
				if (val > 0 && val <= 1000)
				{
					this._val1 = val;
					this.ProcessInput();
				}
				else
				{
					MessageBox.Show("RMS deviation is invalid. Enter positive value up to 1000 angstroms", 
						"Create 3D");
                    this.textBox1.Focus();
				}
			}
			else
			{
				MessageBox.Show("RMS deviation is invalid. Enter positive value up to 1000 angstroms", 
					"Create 3D");
                this.textBox1.Focus();
			}
		}

		/// <summary>
		/// Validate distance.
		/// Checking Data Field constraint : 
		///   Angstrom (range -100 ~ 100)
		///   Percentage (range -1000 ~ 1000)
		/// </summary>
		private void ValidateDistance()
		{
			double val = 0;

			String valStr = this.textBox1.Text.Trim();
			bool isPercentage = false;
            
            // A trailing "%" switches to the percentage limits, and the sign is removed before
            // parsing.
            if (valStr.EndsWith("%")) {
                isPercentage = true;
                valStr = valStr.Substring(0, valStr.Length - 1);
            }

			if (
				Double.TryParse(valStr, System.Globalization.NumberStyles.Number,
					System.Globalization.NumberFormatInfo.CurrentInfo, out val)
				)
			{
				// && binds tighter than ||, so this reads as (percentage within ±1000) or
				// (absolute within ±100). _val1 keeps the number as typed, e.g. "50%" stores 50.
				if (isPercentage && val >= -1000 && val <= 1000 || !isPercentage && val >= -100 && val <= 100)
				{
					this._val1 = val;
					this.ProcessInput();
				}
				else
				{
					MessageBox.Show("Distance invalid. Enter value from -100 to 100 angstroms or -1000% to 1000%.", 
						"Create 3D");
                    this.textBox1.Focus();
				}
			}
			else
			{
				MessageBox.Show("Distance invalid. Enter value from -100 to 100 angstroms or -1000% to 1000%.", 
					"Create 3D");
                this.textBox1.Focus();
			}
		}

		/// <summary>
		/// Validate radius value.
		/// Checking Data Field constraint : max 20
		/// </summary>
		private void ValidateRadius()
		{
			double val = 0;

			String valStr = this.textBox1.Text.Trim();
			if (
				Double.TryParse(valStr, System.Globalization.NumberStyles.Number,
					System.Globalization.NumberFormatInfo.CurrentInfo, out val)
				)
			{
				// Both limits are inclusive: 0.1 and 20 are accepted, 0.05 is not.
				if (val >= 0.1 && val <= 20)
				{
					this._val1 = val;
					this.ProcessInput();
				}
				else
				{
					MessageBox.Show("Exclusion sphere radius is invalid. Enter radius from 0.1 to 20.0 angstroms.", "Create 3D");
                    this.textBox1.Focus();
				}
			}
			else
			{
				MessageBox.Show("Exclusion sphere radius is invalid. Enter radius from 0.1 to 20.0 angstroms.", "Create 3D");
                this.textBox1.Focus();
			}
		}

		/// <summary>
		/// Validate Data Field value.
		/// Checking Data Field constraint: 1 ~ 30
		/// </summary>
		/// <returns>validated Data Field</returns>
		private bool ValidateField()
		{
			// Length is measured after trimming, so a field of only spaces counts as empty.
			string valStr = this.textBox2.Text.Trim();
			string typeStr = this._isEditMode ? this.typeLabel.Text : this.typeCombo.Text;

			// For Atom types textBox2 is a required data field of 1 to 30 characters; for every
			// other type the name may be empty but no longer than 30.
			if (typeStr == "Atom" || typeStr == "Atom-Pair")
			{
				if (valStr.Length > 0 && valStr.Length <= 30)
				{
					return (true);
				}
				
				MessageBox.Show("Data field is too long or missing. Enter a data field of 30 characters or less.", "Create 3D");
			}
			else
			{
				if (valStr.Length <= 30)
				{
					return (true);
				}

				MessageBox.Show("Name is too long. Enter a name of 30 characters or less.", "Create 3D");
			}			
			this.textBox2.Focus();
			return (false);
		}

		/// <summary>
		/// Validate Query value.
		/// Checking Data Field constraint : 1 ~ 60
		/// </summary>
		private void ValidateQuery()
		{
			string valStr = this.textBox1.Text.Trim();

			// Length is checked on trimmed text, while Set3DProperties stores textBox1.Text
			// untrimmed.
			if (valStr.Length > 0 && valStr.Length <= 60)
			{
				this.ProcessInput();
			}
			else
			{
				MessageBox.Show("Query is too long or missing. Enter a query of 60 characters or less.", 
					"Create 3D");
                this.textBox1.Focus();
			}
		}

		#endregion //private Method
		
		/// <summary>
		/// Set and Verify properties
		/// </summary>
		/// <param name="feature">Feature3D type Data</param>
		public void Set3DProperties(Feature3D feature)
		{
            // The "%" in the value can switch a feature between Point and MidPoint. For example,
            // "50%" turns a Point into a MidPoint, and "2.5" turns a MidPoint back into a Point. A
            // "%" at index 0 does not count.
            if (feature.Type == Feature3DCommon.Point && this.Value.IndexOf("%") > 0)
			{
				feature.Type = Feature3DCommon.MidPoint;
			}
            else if (feature.Type == Feature3DCommon.MidPoint && this.Value.IndexOf("%") < 0)
			{
				feature.Type = Feature3DCommon.Point;
			}

			switch (feature.Type)
			{
				case Feature3DCommon.Torsion:
				case Feature3DCommon.Angle_2Atoms:
				case Feature3DCommon.Angle_3Atoms:
				case Feature3DCommon.Angle_4Atoms:
					// Bounds are stored in ascending order whatever order was typed. Equal values
					// take the else branch with the same result.
					if (this.Val1 < this.Val2)
					{
						feature.Minimum_Angle = this.Val1;
						feature.Maximum_Angle = this.Val2;
					}
					else
					{
						feature.Minimum_Angle = this.Val2;
						feature.Maximum_Angle = this.Val1;
					}
					if (feature.Type == Feature3DCommon.Torsion)
					{
                        // The dihedral direction is stored only for torsions, as 1 when a "+" was
                        // accepted and 0 otherwise.
                        feature.AngDir = this.AngDir ? 1 : 0;
					}
					break;
				case Feature3DCommon.Point:
				case Feature3DCommon.TempPoint:
					feature.Distance = this.Val1;
					break;
				case Feature3DCommon.MidPoint:
					// The percentage typed for a MidPoint becomes a fraction, e.g. 50 becomes 0.5.
					// ProcessPoint reverses this for display.
					feature.Distance = this.Val1 / 100;
					break;
				case Feature3DCommon.Distance_2Atoms:
				case Feature3DCommon.Distance_3Atoms:
				case Feature3DCommon.Distance_4Atoms:
					if (this.Val1 < this.Val2)
					{
						feature.Minimum_Distance = this.Val1;
						feature.Maximum_Distance = this.Val2;
					}
					else
					{
						feature.Minimum_Distance = this.Val2;
						feature.Maximum_Distance = this.Val1;
					}
					break;
				case Feature3DCommon.Line:
				case Feature3DCommon.Plane:
					feature.Deviation = this.Val1;
					break;
				case Feature3DCommon.ExcSphere:
                    feature.IgnoreUnconnectedAtoms = this.AllowNonQueryAtoms ? 1 : 0;
					feature.Radius = this.Val1;
					break;
				case Feature3DCommon.Atom:
                    // The query text goes into both Constraint and Atom_Query. Edit mode reads
                    // Constraint back into textBox1.
                    feature.Constraint = this.textBox1.Text;
                    feature.Atom_Query = this.textBox1.Text;
					break;
				case Feature3DCommon.Normal:
				case Feature3DCommon.Centroid:
				case Feature3DCommon.TempPlane:
					break;
				default:
					// Types not listed above get the raw textBox1 text as their CONSTRAINT
					// property, but only when it is not empty.
					if (this.Value != string.Empty)
					{
						feature.SetProperty(Feature3D.CONSTRAINT, this.Value);
					}
					break;
			}
		}

		#region Dispose and IController

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion //Dispose and IController

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.val1Label = new System.Windows.Forms.Label();
			this.val2Label = new System.Windows.Forms.Label();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.typeCombo = new System.Windows.Forms.ComboBox();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.okbutton = new System.Windows.Forms.Button();
			this.cancelbutton = new System.Windows.Forms.Button();
			this.MeasureValue = new System.Windows.Forms.Label();
			this.typeLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(18, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(34, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Type:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(18, 54);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(86, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Measured value:";
			// 
			// val1Label
			// 
			this.val1Label.AutoSize = true;
			this.val1Label.Location = new System.Drawing.Point(18, 85);
			this.val1Label.Name = "val1Label";
			this.val1Label.Size = new System.Drawing.Size(82, 13);
			this.val1Label.TabIndex = 2;
			this.val1Label.Text = "RMS Deviation:";
			// 
			// val2Label
			// 
			this.val2Label.AutoSize = true;
			this.val2Label.Location = new System.Drawing.Point(18, 117);
			this.val2Label.Name = "val2Label";
			this.val2Label.Size = new System.Drawing.Size(38, 13);
			this.val2Label.TabIndex = 3;
			this.val2Label.Text = "Name:";
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new System.Drawing.Point(21, 148);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(241, 17);
			this.checkBox1.TabIndex = 4;
			this.checkBox1.Text = "Allow nonquery atoms within exclusion sphere";
			this.checkBox1.UseVisualStyleBackColor = true;
			// 
			// typeCombo
			// 
			this.typeCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.typeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.typeCombo.FormattingEnabled = true;
			this.typeCombo.Items.AddRange(new object[] {
            "Angle",
            "Dihedral",
            "Distance",
            "Line",
            "Plane",
            "Exclusion Sphere",
            "Normal",
            "Point",
            "Centroid",
            "Atom",
            "Atom-Pair"});
			this.typeCombo.Location = new System.Drawing.Point(107, 18);
			this.typeCombo.Name = "typeCombo";
			this.typeCombo.Size = new System.Drawing.Size(106, 21);
			this.typeCombo.TabIndex = 5;
			this.typeCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
			this.typeCombo.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(107, 82);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(234, 20);
			this.textBox1.TabIndex = 6;
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(108, 114);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(233, 20);
			this.textBox2.TabIndex = 7;
			// 
			// okbutton
			// 
			this.okbutton.Location = new System.Drawing.Point(367, 18);
			this.okbutton.Name = "okbutton";
			this.okbutton.Size = new System.Drawing.Size(75, 23);
			this.okbutton.TabIndex = 8;
			this.okbutton.Text = "OK";
			this.okbutton.UseVisualStyleBackColor = true;
			this.okbutton.Click += new System.EventHandler(this.button1_Click);
			// 
			// cancelbutton
			// 
			this.cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelbutton.Location = new System.Drawing.Point(367, 51);
			this.cancelbutton.Name = "cancelbutton";
			this.cancelbutton.Size = new System.Drawing.Size(75, 23);
			this.cancelbutton.TabIndex = 9;
			this.cancelbutton.Text = "Cancel";
			this.cancelbutton.UseVisualStyleBackColor = true;
			// 
			// MeasureValue
			// 
			this.MeasureValue.AutoSize = true;
			this.MeasureValue.Location = new System.Drawing.Point(109, 54);
			this.MeasureValue.Name = "MeasureValue";
			this.MeasureValue.Size = new System.Drawing.Size(35, 13);
			this.MeasureValue.TabIndex = 10;
			this.MeasureValue.Text = "label5";
			// 
			// typeLabel
			// 
			this.typeLabel.AutoSize = true;
			this.typeLabel.Location = new System.Drawing.Point(110, 22);
			this.typeLabel.Name = "typeLabel";
			this.typeLabel.Size = new System.Drawing.Size(35, 13);
			this.typeLabel.TabIndex = 11;
			this.typeLabel.Text = "label3";
			// 
			// Create3DDialog
			// 
			this.AcceptButton = this.okbutton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelbutton;
			this.ClientSize = new System.Drawing.Size(454, 180);
			this.Controls.Add(this.typeLabel);
			this.Controls.Add(this.MeasureValue);
			this.Controls.Add(this.cancelbutton);
			this.Controls.Add(this.okbutton);
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.typeCombo);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.val2Label);
			this.Controls.Add(this.val1Label);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "Create3DDialog";
			this.Text = "Create 3D Object";
			this.Load += new System.EventHandler(this.Create3DDialog_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
		#endregion // Windows Form Designer generated code

		/// <summary>
		/// Owner-draw handler for the type combo. Unavailable types are drawn gray, and transparent
		/// when highlighted, so their text does not show on the highlight. Available types are
		/// drawn black, or white when highlighted.
		/// </summary>
		private void comboBox1_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			// A negative index occurs when no item is being drawn, for example the edit area with
			// no selection; only the background is painted then.
			if (e.Index < 0)
			{
				return;
			}

			Brush brush;
			string item = ((ComboBox)sender).Items[e.Index].ToString();
            if (!this.Tool.IsAvailableType(item))
			{
			    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
				{
					brush = Brushes.Transparent;
				}
				else
				{
					brush = Brushes.Gray;
				}
			}
			else
			{
				if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					brush = Brushes.White;
				else
					brush = Brushes.Black;
			}
			// Text is drawn at the item's top-left corner in the combo's own font, without
			// clipping or centering.
			e.Graphics.DrawString(item, ((Control)sender).Font, brush, e.Bounds.X, e.Bounds.Y);
		}
	}
}
