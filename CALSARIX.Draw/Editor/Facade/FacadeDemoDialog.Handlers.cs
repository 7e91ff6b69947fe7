/*
 * Builds graphics objects in the editor from the values entered on a dialog's tabs. The
 * constructor fills every style, arrow and fill combo box from its enum. Each create button reads
 * its tab's numeric boxes as points, along with its color panels, combo boxes and check boxes, and
 * hands a factory lambda to Add. Add runs that lambda inside one undo block, appends the result to
 * the editor's structure and then redraws. Color panels act as buttons whose BackColor holds the
 * chosen color. The script button stays disabled until the script box holds non-blank text, and it
 * only runs when the editor is an EditorModule.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor;

namespace CALSARIX.Draw.Editor.Facade
{
	/// <summary>
	/// Demo of the Facade API: each tab creates one kind of graphics object in the editor from
	/// the values on the tab (coordinates in decipoints), and "runscript" runs the Facade script
	/// typed in the box below the tabs.
	/// </summary>
	public partial class FacadeDemoDialog
	{
                private Button button2, button3, button4, button5, button6, button7, button1, button8,
			button9, button10, button11;
                private CheckBox polylineSmooth, polygonTransparent, polygonsmooth, checkBox1,
			rectangletransparent, rrecttransparent, ellipsetransparent;
		private ColorDialog colorDialog1;
                private ComboBox comboBox2, linearrowstyle, linearrowdir, linelinestyle, polyline_linestyle,
			polyline_arrowStyle, polyline_arrowdir, arclinestyle, arcarrowstyle, arcarrowdirection, circarclinestyle,
			carcarrowstyle, carcarrowdirection, polygonlinestyle, polygonfillstyle, rectlinestyle, rectfillstyle,
			rrectlinestyle, rrectfillstyle, ellipselinestyle, ellipsefillstyle;
                private GroupBox groupBox5, groupBox4, groupBoxCircularArc, groupBox7, groupBox9, groupBox8,
			groupBox1, groupBox2, groupBox6, groupBox3, groupBox14, groupBox15, groupBox10, groupBox11, groupBox12,
			groupBox13;
                private Label label23, label24, label19, label20, label21, label22, label15, label16,
			label17, label18, label27, label28, label7, label8, label10, label9, label11, label12, label14, label13,
			label26, label38, label37, label36, label35, label29, label30, label77, label40, label78, label39,
			label33, label34, label32, label31, label63, label41, label42, label43, label44, label45, label46,
			label47, label48, label49, label50, label54, label52, label53, label64, label55, label56, label57,
			label58, label59, label60, label61, label62, label1, label69, label6, label70, label68, width, label67,
			label25, label5, label51, label3, label4, label2, label76, label71, label72, label73, label74, label75,
			label119, label104, label105, label106, label107, label108, label120, label110, label111, label112,
			label113, label114, label121, label115, label122, label116, label81, label82, label84, label86, label87,
			label88, label89, label123, label117, label95, label93, label94, label79, label80, label83, label85,
			label90, label91, label92, label124, label118, label96, label97, label98, label99, label100, label101,
			label102;
                private NumericUpDown polylinepenwidth, polyliney4, polyliney3, polylinex4, polylinex3,
			polyliney2, polyliney1, polylinex2, polylinex1, numericUpDown1, arccoordx1, arccoordy1, arccoordy2,
			arccoordx2, arcendx1, arcendy1, arcendy2, arcendx2, circarcx1, circarcx2, circarcy1, circarcy2,
			circarcpenwidth, circarcx5, circarcy6, circarcy5, circarcx6, circarcx3, circarcy3, circarcy4, circarcx4,
			polygonPenWidth, polygon3y, polygon2y, polygon3x, polygon2x, polygon1y, polygon0y, polygon1x, polygon0x,
			texty, textX, numericUpDown13, numericUpDown14, numericUpDown15, numericUpDown16, numericUpDown17,
			linearrowshaftsizevalue, linearrowlengthvalue, linearrowwidthvalue, linepenwidth, linex1, liney1, liney2,
			linex2, polyline_arrowheadLength, polyline_arrowheadWidth, arcarrowheadlength, arcarrowheadwidth,
			carcarrowheadlength, carcarrowheadwidth, rectangle0x, rectangle1x, rectangle1y, rectangle0y,
			rectanglepenwidth, rrectcornerx, rrectcornery, rrect0x, rrect1x, rrect1y, rrect0y, rrectpenwidth,
			ellipsex0, ellipsex1, ellipsey1, ellipsey0, ellipsepenwidth;
                private Panel polylinecolor, Arccolor, circarccolor, polygonFillcolor, polygonColor, panel4,
			panel2, lineColor, rectanglefillcolor, rectanglecolor, rrectfillcolor, rrectcolor, ellipsefillcolor,
			ellipsecolor;
		private TabControl rect;
		private TabPage tabPage2, tabPage6, tabPage5, tabPage3, tabPage4, tabPage8, tabPage7, tabPage9, tabPage1;
		private TextBox textValue, textBox1;

		/// <summary>
		/// The editor that every create and script action works on; it is set once in the
		/// constructor.
		/// </summary>
		private readonly IEditor _editor;

		public FacadeDemoDialog(IEditor editor)
		{
			_editor = editor;
			// InitializeComponent must run first, because it creates the controls that the loops
			// below fill; before it runs they are still null.
			InitializeComponent();
			foreach (ComboBox c in new[] { linelinestyle, polyline_linestyle, arclinestyle, circarclinestyle, polygonlinestyle, rectlinestyle, rrectlinestyle, ellipselinestyle, comboBox2 })
				Fill(c, typeof(DashStyle));
			foreach (ComboBox c in new[] { linearrowstyle, polyline_arrowStyle, arcarrowstyle, carcarrowstyle })
				Fill(c, typeof(ArrowStyleType));
			foreach (ComboBox c in new[] { linearrowdir, polyline_arrowdir, arcarrowdirection, carcarrowdirection })
				Fill(c, typeof(ArrowDirType));
			foreach (ComboBox c in new[] { polygonfillstyle, rectfillstyle, rrectfillstyle, ellipsefillstyle })
				Fill(c, typeof(ApiGraphicsObject.FillStyles));
			// Disabled at start because the script box begins empty; textBox1_TextChanged enables
			// it once non-blank text appears.
			button11.Enabled = false;
		}

		/// <summary>
		/// Adds the enum's values as boxed enum objects, which is what Sel and the type checks in
		/// SetArrow and SetFill test for. It then selects the first value, so an empty enum is the
		/// only case with no selection. DropDownList stops the user from typing a value that is not
		/// in the list.
		/// </summary>
		private static void Fill(ComboBox c, Type enumType)
		{
			c.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (object v in Enum.GetValues(enumType)) c.Items.Add(v);
			if (c.Items.Count > 0) c.SelectedIndex = 0;
		}

		/// <summary>
		/// Converts the decimal values of two numeric boxes into a float point; for example, boxes
		/// holding 120.5 and 40 give (120.5f, 40f).
		/// </summary>
		private static PointF P(NumericUpDown x, NumericUpDown y)
		{
			return new PointF((float)x.Value, (float)y.Value);
		}

		/// <summary>
		/// Returns the selected item when it is a T, and the fallback otherwise. A null selection
		/// also gets the fallback, because null is never an instance of T.
		/// </summary>
		private static T Sel<T>(ComboBox c, T otherwise)
		{
			return c.SelectedItem is T ? (T)c.SelectedItem : otherwise;
		}

		private static void SetPen(ApiGraphicsObject o, Panel color, NumericUpDown width, ComboBox style)
		{
			o.PenColor = color.BackColor;
			// Clamps the width to 255 before the cast, because an explicit decimal-to-byte
			// conversion of a larger value throws. Fractions are truncated, so 2.7 gives 2.
			o.PenWidth = (byte)Math.Min(255, width.Value);
			// Uses a solid pen when the combo box holds no DashStyle.
			o.PenStyle = Sel(style, DashStyle.Solid);
		}

                private static void SetArrow(ApiGenericLine l, NumericUpDown length, NumericUpDown width,
			ComboBox style, ComboBox direction)
		{
			l.ArrowHeadLength = (double)length.Value;
			l.ArrowHeadWidth = (double)width.Value;
			// Length and width are always set. Style and direction change only when their combo
			// box holds a value of the right enum; otherwise the line keeps the value it had after
			// creation.
			if (style.SelectedItem is ArrowStyleType) l.ArrowStyle = (ArrowStyleType)style.SelectedItem;
			if (direction.SelectedItem is ArrowDirType) l.ArrowDirection = (ArrowDirType)direction.SelectedItem;
		}

		/// <summary>
		/// Sets the fill color, fill style and transparency on a closed shape. As in SetArrow, the
		/// fill style is left as it was created when the combo box has no FillStyles value.
		/// </summary>
		private static void SetFill(ApiGraphicsShape s, Panel color, ComboBox style, CheckBox transparent)
		{
			s.FillColor = color.BackColor;
			if (style.SelectedItem is ApiGraphicsObject.FillStyles) s.FillStyle = (ApiGraphicsObject.FillStyles)style.SelectedItem;
			s.Transparent = transparent.Checked;
		}

		/// <summary>Adds the object to the editor's structure as one undo step and redraws.</summary>
		private void Add(string name, Func<ApiObjectFactory, ApiObject> create)
		{
			_editor.BeginUndoBlock(name);
			try
			{
				_editor.ApiStructure.AddChild(create(_editor.ApiObjectFactory));
			}
			finally
			{
				_editor.EndUndoBlock();
			}
			_editor.RefreshStructure();
		}

		private void PickColor(Panel panel)
		{
			// Opens the color dialog on the panel's current color and writes back only when the
			// user confirms, so Cancel leaves the panel unchanged.
			colorDialog1.Color = panel.BackColor;
			if (colorDialog1.ShowDialog(this) == DialogResult.OK) panel.BackColor = colorDialog1.Color;
		}

		/// <summary>
		/// Each color panel is clicked like a button; its BackColor is the value that SetPen or
		/// SetFill reads when the object is created.
		/// </summary>
		private void lineColor_Click(object sender, EventArgs e) { PickColor(lineColor); }
		private void polylinecolor_Click(object sender, EventArgs e) { PickColor(polylinecolor); }
		private void Arccolor_Click(object sender, EventArgs e) { PickColor(Arccolor); }
		private void circarccolor_Click(object sender, EventArgs e) { PickColor(circarccolor); }
		private void polygonColor_Click(object sender, EventArgs e) { PickColor(polygonColor); }
		private void polygonFillcolor_Click(object sender, EventArgs e) { PickColor(polygonFillcolor); }
		private void rectanglecolor_Click(object sender, EventArgs e) { PickColor(rectanglecolor); }
		private void rectanglefillcolor_Click(object sender, EventArgs e) { PickColor(rectanglefillcolor); }
		private void rrectcolor_Click(object sender, EventArgs e) { PickColor(rrectcolor); }
		private void rrectfillcolor_Click(object sender, EventArgs e) { PickColor(rrectfillcolor); }
		private void ellipsecolor_Click(object sender, EventArgs e) { PickColor(ellipsecolor); }
		private void ellipsefillcolor_Click(object sender, EventArgs e) { PickColor(ellipsefillcolor); }

		/// <summary>Create Line.</summary>
		private void button1_Click(object sender, EventArgs e)
		{
			Add("create line", f =>
			{
				ApiLine l = f.CreateNewLine(P(linex1, liney1), P(linex2, liney2));
				SetPen(l, lineColor, linepenwidth, linelinestyle);
				SetArrow(l, linearrowlengthvalue, linearrowwidthvalue, linearrowstyle, linearrowdir);
				// Only the line tab sets ArrowShaftSpace; SetArrow does not cover it for the other
				// line kinds.
				l.ArrowShaftSpace = (double)linearrowshaftsizevalue.Value;
				return l;
			});
		}

		/// <summary>Create polyline.</summary>
		private void button2_Click(object sender, EventArgs e)
		{
			Add("create polyline", f =>
			{
				// The polyline always gets exactly four points, one for each x/y pair on its tab.
				ApiSpline s = f.CreateNewSpline(P(polylinex1, polyliney1), P(polylinex2, polyliney2), P(polylinex3, polyliney3), P(polylinex4, polyliney4));
				SetPen(s, polylinecolor, polylinepenwidth, polyline_linestyle);
				SetArrow(s, polyline_arrowheadLength, polyline_arrowheadWidth, polyline_arrowStyle, polyline_arrowdir);
				s.Smoothed = polylineSmooth.Checked;
				return s;
			});
		}

		/// <summary>create Arc: enclosing rectangle and end points.</summary>
		private void button3_Click(object sender, EventArgs e)
		{
			Add("create arc", f =>
			{
				// The points go in order: the two corners of the enclosing rectangle, then the
				// arc's two end points. The pen width for this tab comes from numericUpDown1.
				ApiArc a = f.CreateNewArc(P(arccoordx1, arccoordy1), P(arccoordx2, arccoordy2), P(arcendx1, arcendy1), P(arcendx2, arcendy2));
				SetPen(a, Arccolor, numericUpDown1, arclinestyle);
				SetArrow(a, arcarrowheadlength, arcarrowheadwidth, arcarrowstyle, arcarrowdirection);
				return a;
			});
		}

		/// <summary>create Circular Arc: enclosing rectangle, line start and end, midpoint and center.</summary>
		private void button4_Click(object sender, EventArgs e)
		{
			Add("create circular arc", f =>
			{
				// Six points go in the order the summary lists: two rectangle corners, the line's
				// start and end, the midpoint and the center.
				ApiCircularArc a = f.CreateNewCircularArc(P(circarcx1, circarcy1), P(circarcx2, circarcy2),
					P(circarcx3, circarcy3), P(circarcx4, circarcy4), P(circarcx5, circarcy5), P(circarcx6, circarcy6));
				SetPen(a, circarccolor, circarcpenwidth, circarclinestyle);
				SetArrow(a, carcarrowheadlength, carcarrowheadwidth, carcarrowstyle, carcarrowdirection);
				return a;
			});
		}

		/// <summary>Create polygon.</summary>
		private void button5_Click(object sender, EventArgs e)
		{
			Add("create polygon", f =>
			{
				// Polygon, rectangle, rounded rectangle and ellipse also go through SetFill;
				// lines, polylines and arcs only get SetPen and SetArrow.
				ApiPolygon p = f.CreateNewPolygon(P(polygon0x, polygon0y), P(polygon1x, polygon1y), P(polygon2x, polygon2y), P(polygon3x, polygon3y));
				SetPen(p, polygonColor, polygonPenWidth, polygonlinestyle);
				SetFill(p, polygonFillcolor, polygonfillstyle, polygonTransparent);
				p.Smoothed = polygonsmooth.Checked;
				return p;
			});
		}

		/// <summary>create text.</summary>
		private void button6_Click(object sender, EventArgs e)
		{
			// Text gets only a position and the string; no pen or fill values from the dialog are
			// applied to it.
			Add("create text", f => f.CreateNewText(P(textX, texty), textValue.Text));
		}

		/// <summary>Create Rectangle.</summary>
		private void button8_Click(object sender, EventArgs e)
		{
			Add("create rectangle", f =>
			{
				ApiRectangle r = f.CreateNewRectangle(P(rectangle0x, rectangle0y), P(rectangle1x, rectangle1y));
				SetPen(r, rectanglecolor, rectanglepenwidth, rectlinestyle);
				SetFill(r, rectanglefillcolor, rectfillstyle, rectangletransparent);
				return r;
			});
		}

		/// <summary>Create rounded Rectangle.</summary>
		private void button9_Click(object sender, EventArgs e)
		{
			Add("create rounded rectangle", f =>
			{
				// The third point, taken from the corner boxes, is passed along with the two
				// opposite corners.
				ApiRoundedRectangle r = f.CreateNewRoundedRectangle(P(rrect0x, rrect0y), P(rrect1x, rrect1y), P(rrectcornerx, rrectcornery));
				SetPen(r, rrectcolor, rrectpenwidth, rrectlinestyle);
				SetFill(r, rrectfillcolor, rrectfillstyle, rrecttransparent);
				return r;
			});
		}

		/// <summary>Create Ellipse.</summary>
		private void button10_Click(object sender, EventArgs e)
		{
			Add("create ellipse", f =>
			{
				ApiEllipse el = f.CreateNewEllipse(P(ellipsex0, ellipsey0), P(ellipsex1, ellipsey1));
				SetPen(el, ellipsecolor, ellipsepenwidth, ellipselinestyle);
				SetFill(el, ellipsefillcolor, ellipsefillstyle, ellipsetransparent);
				return el;
			});
		}

		/// <summary>runscript: runs the lines of the script box through the Facade script runner.</summary>
		private void button11_Click(object sender, EventArgs e)
		{
			// The script runner needs the concrete EditorModule; with any other IEditor the click
			// does nothing.
			EditorModule module = _editor as EditorModule;
			if (module == null) return;
			// Passes the box's text split into lines. RefreshStructure then redraws whatever the
			// script changed, and this redraw happens outside any undo block opened here.
			new FacadeScriptRunner(module).RunScript(textBox1.Lines);
			_editor.RefreshStructure();
		}

		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			// Whitespace-only text counts as empty, so the button stays disabled for it.
			button11.Enabled = textBox1.Text.Trim().Length > 0;
		}
	}
}
