/*
 * Builds a fixed tool window with one tab per shape type (line, polyline, arc, circular arc,
 * polygon, rectangle, rounded rectangle, ellipse, text), plus a multiline script box and run
 * button.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace CALSARIX.Draw.Editor.Facade
{
	public partial class FacadeDemoDialog : Form
  {
    /// <summary>
    /// BeginInit defers NumericUpDown range checks until EndInit, so a Value above the default
    /// Maximum of 100 (such as 360) survives.
    /// </summary>
    private void InitializeComponent()
    {
      colorDialog1 = new ColorDialog();
      label23 = new Label();
      polylinecolor = new Panel();
      label24 = new Label();
      polylinepenwidth = new NumericUpDown();
      label19 = new Label();
      label20 = new Label();
      polyliney4 = new NumericUpDown();
      polyliney3 = new NumericUpDown();
      label21 = new Label();
      label22 = new Label();
      polylinex4 = new NumericUpDown();
      polylinex3 = new NumericUpDown();
      label15 = new Label();
      label16 = new Label();
      polyliney2 = new NumericUpDown();
      polyliney1 = new NumericUpDown();
      label17 = new Label();
      label18 = new Label();
      polylinex2 = new NumericUpDown();
      polylinex1 = new NumericUpDown();
      button2 = new Button();
      polylineSmooth = new CheckBox();
      label27 = new Label();
      Arccolor = new Panel();
      label28 = new Label();
      numericUpDown1 = new NumericUpDown();
      button3 = new Button();
      groupBox5 = new GroupBox();
      arccoordx1 = new NumericUpDown();
      label7 = new Label();
      arccoordy1 = new NumericUpDown();
      label8 = new Label();
      label10 = new Label();
      arccoordy2 = new NumericUpDown();
      label9 = new Label();
      arccoordx2 = new NumericUpDown();
      groupBox4 = new GroupBox();
      label11 = new Label();
      arcendx1 = new NumericUpDown();
      label12 = new Label();
      arcendy1 = new NumericUpDown();
      arcendy2 = new NumericUpDown();
      label14 = new Label();
      arcendx2 = new NumericUpDown();
      label13 = new Label();
      label26 = new Label();
      groupBoxCircularArc = new GroupBox();
      circarcx1 = new NumericUpDown();
      circarcx2 = new NumericUpDown();
      label38 = new Label();
      label37 = new Label();
      circarcy1 = new NumericUpDown();
      circarcy2 = new NumericUpDown();
      label36 = new Label();
      label35 = new Label();
      label29 = new Label();
      circarccolor = new Panel();
      label30 = new Label();
      circarcpenwidth = new NumericUpDown();
      button4 = new Button();
      groupBox7 = new GroupBox();
      groupBox9 = new GroupBox();
      label77 = new Label();
      circarcx5 = new NumericUpDown();
      label40 = new Label();
      circarcy6 = new NumericUpDown();
      circarcy5 = new NumericUpDown();
      label78 = new Label();
      label39 = new Label();
      circarcx6 = new NumericUpDown();
      groupBox8 = new GroupBox();
      circarcx3 = new NumericUpDown();
      circarcy3 = new NumericUpDown();
      label33 = new Label();
      circarcy4 = new NumericUpDown();
      label34 = new Label();
      label32 = new Label();
      circarcx4 = new NumericUpDown();
      label31 = new Label();
      polygonTransparent = new CheckBox();
      label63 = new Label();
      polygonFillcolor = new Panel();
      label41 = new Label();
      polygonColor = new Panel();
      label42 = new Label();
      polygonPenWidth = new NumericUpDown();
      label43 = new Label();
      label44 = new Label();
      polygon3y = new NumericUpDown();
      polygon2y = new NumericUpDown();
      label45 = new Label();
      label46 = new Label();
      polygon3x = new NumericUpDown();
      polygon2x = new NumericUpDown();
      label47 = new Label();
      label48 = new Label();
      polygon1y = new NumericUpDown();
      polygon0y = new NumericUpDown();
      label49 = new Label();
      label50 = new Label();
      polygon1x = new NumericUpDown();
      polygon0x = new NumericUpDown();
      button5 = new Button();
      polygonsmooth = new CheckBox();
      button6 = new Button();
      label54 = new Label();
      textValue = new TextBox();
      label52 = new Label();
      label53 = new Label();
      texty = new NumericUpDown();
      textX = new NumericUpDown();
      groupBox1 = new GroupBox();
      label64 = new Label();
      panel4 = new Panel();
      checkBox1 = new CheckBox();
      label55 = new Label();
      button7 = new Button();
      label56 = new Label();
      label57 = new Label();
      numericUpDown13 = new NumericUpDown();
      numericUpDown14 = new NumericUpDown();
      label58 = new Label();
      label59 = new Label();
      numericUpDown15 = new NumericUpDown();
      comboBox2 = new ComboBox();
      numericUpDown16 = new NumericUpDown();
      label60 = new Label();
      label61 = new Label();
      numericUpDown17 = new NumericUpDown();
      panel2 = new Panel();
      label62 = new Label();
      rect = new TabControl();
      tabPage2 = new TabPage();
      linearrowshaftsizevalue = new NumericUpDown();
      label1 = new Label();
      label69 = new Label();
      label6 = new Label();
      groupBox2 = new GroupBox();
      label70 = new Label();
      linearrowlengthvalue = new NumericUpDown();
      label68 = new Label();
      linearrowwidthvalue = new NumericUpDown();
      width = new Label();
      linearrowstyle = new ComboBox();
      label67 = new Label();
      linearrowdir = new ComboBox();
      label25 = new Label();
      lineColor = new Panel();
      linepenwidth = new NumericUpDown();
      label5 = new Label();
      label51 = new Label();
      linex1 = new NumericUpDown();
      button1 = new Button();
      linelinestyle = new ComboBox();
      label3 = new Label();
      liney1 = new NumericUpDown();
      label4 = new Label();
      label2 = new Label();
      liney2 = new NumericUpDown();
      linex2 = new NumericUpDown();
      tabPage6 = new TabPage();
      groupBox6 = new GroupBox();
      label76 = new Label();
      polyline_linestyle = new ComboBox();
      groupBox3 = new GroupBox();
      label71 = new Label();
      polyline_arrowheadLength = new NumericUpDown();
      label72 = new Label();
      polyline_arrowheadWidth = new NumericUpDown();
      label73 = new Label();
      polyline_arrowStyle = new ComboBox();
      label74 = new Label();
      polyline_arrowdir = new ComboBox();
      label75 = new Label();
      tabPage5 = new TabPage();
      label119 = new Label();
      arclinestyle = new ComboBox();
      groupBox14 = new GroupBox();
      label104 = new Label();
      arcarrowheadlength = new NumericUpDown();
      label105 = new Label();
      arcarrowheadwidth = new NumericUpDown();
      label106 = new Label();
      arcarrowstyle = new ComboBox();
      label107 = new Label();
      arcarrowdirection = new ComboBox();
      label108 = new Label();
      tabPage3 = new TabPage();
      label120 = new Label();
      circarclinestyle = new ComboBox();
      groupBox15 = new GroupBox();
      label110 = new Label();
      carcarrowheadlength = new NumericUpDown();
      label111 = new Label();
      carcarrowheadwidth = new NumericUpDown();
      label112 = new Label();
      carcarrowstyle = new ComboBox();
      label113 = new Label();
      carcarrowdirection = new ComboBox();
      label114 = new Label();
      tabPage4 = new TabPage();
      label121 = new Label();
      polygonlinestyle = new ComboBox();
      polygonfillstyle = new ComboBox();
      label115 = new Label();
      groupBox10 = new GroupBox();
      tabPage8 = new TabPage();
      label122 = new Label();
      rectlinestyle = new ComboBox();
      rectfillstyle = new ComboBox();
      label116 = new Label();
      groupBox11 = new GroupBox();
      rectangle0x = new NumericUpDown();
      label81 = new Label();
      label82 = new Label();
      rectangle1x = new NumericUpDown();
      rectangle1y = new NumericUpDown();
      label84 = new Label();
      rectangle0y = new NumericUpDown();
      label86 = new Label();
      rectangletransparent = new CheckBox();
      label87 = new Label();
      rectanglefillcolor = new Panel();
      button8 = new Button();
      label88 = new Label();
      rectanglecolor = new Panel();
      label89 = new Label();
      rectanglepenwidth = new NumericUpDown();
      tabPage7 = new TabPage();
      label123 = new Label();
      rrectlinestyle = new ComboBox();
      rrectfillstyle = new ComboBox();
      label117 = new Label();
      groupBox12 = new GroupBox();
      label95 = new Label();
      label93 = new Label();
      rrectcornerx = new NumericUpDown();
      rrectcornery = new NumericUpDown();
      label94 = new Label();
      rrect0x = new NumericUpDown();
      label79 = new Label();
      label80 = new Label();
      rrect1x = new NumericUpDown();
      rrect1y = new NumericUpDown();
      label83 = new Label();
      rrect0y = new NumericUpDown();
      label85 = new Label();
      rrecttransparent = new CheckBox();
      label90 = new Label();
      rrectfillcolor = new Panel();
      button9 = new Button();
      label91 = new Label();
      rrectcolor = new Panel();
      label92 = new Label();
      rrectpenwidth = new NumericUpDown();
      tabPage9 = new TabPage();
      label124 = new Label();
      ellipselinestyle = new ComboBox();
      ellipsefillstyle = new ComboBox();
      label118 = new Label();
      groupBox13 = new GroupBox();
      ellipsex0 = new NumericUpDown();
      label96 = new Label();
      label97 = new Label();
      ellipsex1 = new NumericUpDown();
      ellipsey1 = new NumericUpDown();
      label98 = new Label();
      ellipsey0 = new NumericUpDown();
      label99 = new Label();
      ellipsetransparent = new CheckBox();
      label100 = new Label();
      ellipsefillcolor = new Panel();
      button10 = new Button();
      label101 = new Label();
      ellipsecolor = new Panel();
      label102 = new Label();
      ellipsepenwidth = new NumericUpDown();
      tabPage1 = new TabPage();
      button11 = new Button();
      textBox1 = new TextBox();
      ((ISupportInitialize)polylinepenwidth).BeginInit();
      ((ISupportInitialize)polyliney4).BeginInit();
      ((ISupportInitialize)polyliney3).BeginInit();
      ((ISupportInitialize)polylinex4).BeginInit();
      ((ISupportInitialize)polylinex3).BeginInit();
      ((ISupportInitialize)polyliney2).BeginInit();
      ((ISupportInitialize)polyliney1).BeginInit();
      ((ISupportInitialize)polylinex2).BeginInit();
      ((ISupportInitialize)polylinex1).BeginInit();
      ((ISupportInitialize)numericUpDown1).BeginInit();
      groupBox5.SuspendLayout();
      ((ISupportInitialize)arccoordx1).BeginInit();
      ((ISupportInitialize)arccoordy1).BeginInit();
      ((ISupportInitialize)arccoordy2).BeginInit();
      ((ISupportInitialize)arccoordx2).BeginInit();
      groupBox4.SuspendLayout();
      ((ISupportInitialize)arcendx1).BeginInit();
      ((ISupportInitialize)arcendy1).BeginInit();
      ((ISupportInitialize)arcendy2).BeginInit();
      ((ISupportInitialize)arcendx2).BeginInit();
      groupBoxCircularArc.SuspendLayout();
      ((ISupportInitialize)circarcx1).BeginInit();
      ((ISupportInitialize)circarcx2).BeginInit();
      ((ISupportInitialize)circarcy1).BeginInit();
      ((ISupportInitialize)circarcy2).BeginInit();
      ((ISupportInitialize)circarcpenwidth).BeginInit();
      groupBox7.SuspendLayout();
      groupBox9.SuspendLayout();
      ((ISupportInitialize)circarcx5).BeginInit();
      ((ISupportInitialize)circarcy6).BeginInit();
      ((ISupportInitialize)circarcy5).BeginInit();
      ((ISupportInitialize)circarcx6).BeginInit();
      groupBox8.SuspendLayout();
      ((ISupportInitialize)circarcx3).BeginInit();
      ((ISupportInitialize)circarcy3).BeginInit();
      ((ISupportInitialize)circarcy4).BeginInit();
      ((ISupportInitialize)circarcx4).BeginInit();
      ((ISupportInitialize)polygonPenWidth).BeginInit();
      ((ISupportInitialize)polygon3y).BeginInit();
      ((ISupportInitialize)polygon2y).BeginInit();
      ((ISupportInitialize)polygon3x).BeginInit();
      ((ISupportInitialize)polygon2x).BeginInit();
      ((ISupportInitialize)polygon1y).BeginInit();
      ((ISupportInitialize)polygon0y).BeginInit();
      ((ISupportInitialize)polygon1x).BeginInit();
      ((ISupportInitialize)polygon0x).BeginInit();
      ((ISupportInitialize)texty).BeginInit();
      ((ISupportInitialize)textX).BeginInit();
      groupBox1.SuspendLayout();
      ((ISupportInitialize)numericUpDown13).BeginInit();
      ((ISupportInitialize)numericUpDown14).BeginInit();
      ((ISupportInitialize)numericUpDown15).BeginInit();
      ((ISupportInitialize)numericUpDown16).BeginInit();
      ((ISupportInitialize)numericUpDown17).BeginInit();
      rect.SuspendLayout();
      tabPage2.SuspendLayout();
      ((ISupportInitialize)linearrowshaftsizevalue).BeginInit();
      groupBox2.SuspendLayout();
      ((ISupportInitialize)linearrowlengthvalue).BeginInit();
      ((ISupportInitialize)linearrowwidthvalue).BeginInit();
      ((ISupportInitialize)linepenwidth).BeginInit();
      ((ISupportInitialize)linex1).BeginInit();
      ((ISupportInitialize)liney1).BeginInit();
      ((ISupportInitialize)liney2).BeginInit();
      ((ISupportInitialize)linex2).BeginInit();
      tabPage6.SuspendLayout();
      groupBox6.SuspendLayout();
      groupBox3.SuspendLayout();
      ((ISupportInitialize)polyline_arrowheadLength).BeginInit();
      ((ISupportInitialize)polyline_arrowheadWidth).BeginInit();
      tabPage5.SuspendLayout();
      groupBox14.SuspendLayout();
      ((ISupportInitialize)arcarrowheadlength).BeginInit();
      ((ISupportInitialize)arcarrowheadwidth).BeginInit();
      tabPage3.SuspendLayout();
      groupBox15.SuspendLayout();
      ((ISupportInitialize)carcarrowheadlength).BeginInit();
      ((ISupportInitialize)carcarrowheadwidth).BeginInit();
      tabPage4.SuspendLayout();
      groupBox10.SuspendLayout();
      tabPage8.SuspendLayout();
      groupBox11.SuspendLayout();
      ((ISupportInitialize)rectangle0x).BeginInit();
      ((ISupportInitialize)rectangle1x).BeginInit();
      ((ISupportInitialize)rectangle1y).BeginInit();
      ((ISupportInitialize)rectangle0y).BeginInit();
      ((ISupportInitialize)rectanglepenwidth).BeginInit();
      tabPage7.SuspendLayout();
      groupBox12.SuspendLayout();
      ((ISupportInitialize)rrectcornerx).BeginInit();
      ((ISupportInitialize)rrectcornery).BeginInit();
      ((ISupportInitialize)rrect0x).BeginInit();
      ((ISupportInitialize)rrect1x).BeginInit();
      ((ISupportInitialize)rrect1y).BeginInit();
      ((ISupportInitialize)rrect0y).BeginInit();
      ((ISupportInitialize)rrectpenwidth).BeginInit();
      tabPage9.SuspendLayout();
      groupBox13.SuspendLayout();
      ((ISupportInitialize)ellipsex0).BeginInit();
      ((ISupportInitialize)ellipsex1).BeginInit();
      ((ISupportInitialize)ellipsey1).BeginInit();
      ((ISupportInitialize)ellipsey0).BeginInit();
      ((ISupportInitialize)ellipsepenwidth).BeginInit();
      tabPage1.SuspendLayout();
      SuspendLayout();
      // 
      // label23
      // 
      label23.AutoSize = true;
      label23.Location = new Point(45, 260);
      label23.Margin = new Padding(4, 0, 4, 0);
      label23.Name = "label23";
      label23.Size = new Size(41, 17);
      label23.TabIndex = 29;
      label23.Text = "Color";
      // 
      // polylinecolor
      // 
      polylinecolor.BackColor = Color.Black;
      polylinecolor.Location = new Point(147, 247);
      polylinecolor.Margin = new Padding(4);
      polylinecolor.Name = "polylinecolor";
      polylinecolor.Size = new Size(103, 28);
      polylinecolor.TabIndex = 11;
      polylinecolor.Click += polylinecolor_Click;
      // 
      // label24
      // 
      label24.AutoSize = true;
      label24.Location = new Point(45, 217);
      label24.Margin = new Padding(4, 0, 4, 0);
      label24.Name = "label24";
      label24.Size = new Size(69, 17);
      label24.TabIndex = 27;
      label24.Text = "PenWidth";
      // 
      // polylinepenwidth
      // 
      polylinepenwidth.Location = new Point(125, 214);
      polylinepenwidth.Margin = new Padding(4);
      polylinepenwidth.Name = "polylinepenwidth";
      polylinepenwidth.Size = new Size(124, 22);
      polylinepenwidth.TabIndex = 10;
      polylinepenwidth.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // label19
      // 
      label19.AutoSize = true;
      label19.Location = new Point(133, 126);
      label19.Margin = new Padding(4, 0, 4, 0);
      label19.Name = "label19";
      label19.Size = new Size(15, 17);
      label19.TabIndex = 25;
      label19.Text = "y";
      // 
      // label20
      // 
      label20.AutoSize = true;
      label20.Location = new Point(133, 92);
      label20.Margin = new Padding(4, 0, 4, 0);
      label20.Name = "label20";
      label20.Size = new Size(15, 17);
      label20.TabIndex = 24;
      label20.Text = "y";
      // 
      // polyliney4
      // 
      polyliney4.Location = new Point(155, 122);
      polyliney4.Margin = new Padding(4);
      polyliney4.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polyliney4.Name = "polyliney4";
      polyliney4.Size = new Size(85, 22);
      polyliney4.TabIndex = 9;
      polyliney4.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // polyliney3
      // 
      polyliney3.Location = new Point(155, 91);
      polyliney3.Margin = new Padding(4);
      polyliney3.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polyliney3.Name = "polyliney3";
      polyliney3.Size = new Size(85, 22);
      polyliney3.TabIndex = 7;
      polyliney3.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label21
      // 
      label21.AutoSize = true;
      label21.Location = new Point(19, 124);
      label21.Margin = new Padding(4, 0, 4, 0);
      label21.Name = "label21";
      label21.Size = new Size(14, 17);
      label21.TabIndex = 21;
      label21.Text = "x";
      // 
      // label22
      // 
      label22.AutoSize = true;
      label22.Location = new Point(19, 91);
      label22.Margin = new Padding(4, 0, 4, 0);
      label22.Name = "label22";
      label22.Size = new Size(14, 17);
      label22.TabIndex = 20;
      label22.Text = "x";
      // 
      // polylinex4
      // 
      polylinex4.Location = new Point(40, 121);
      polylinex4.Margin = new Padding(4);
      polylinex4.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polylinex4.Name = "polylinex4";
      polylinex4.Size = new Size(85, 22);
      polylinex4.TabIndex = 8;
      polylinex4.Value = new decimal(new int[] { 2880, 0, 0, 0 });
      // 
      // polylinex3
      // 
      polylinex3.Location = new Point(40, 90);
      polylinex3.Margin = new Padding(4);
      polylinex3.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polylinex3.Name = "polylinex3";
      polylinex3.Size = new Size(85, 22);
      polylinex3.TabIndex = 6;
      polylinex3.Value = new decimal(new int[] { 2160, 0, 0, 0 });
      // 
      // label15
      // 
      label15.AutoSize = true;
      label15.Location = new Point(133, 63);
      label15.Margin = new Padding(4, 0, 4, 0);
      label15.Name = "label15";
      label15.Size = new Size(15, 17);
      label15.TabIndex = 17;
      label15.Text = "y";
      // 
      // label16
      // 
      label16.AutoSize = true;
      label16.Location = new Point(133, 30);
      label16.Margin = new Padding(4, 0, 4, 0);
      label16.Name = "label16";
      label16.Size = new Size(15, 17);
      label16.TabIndex = 16;
      label16.Text = "y";
      // 
      // polyliney2
      // 
      polyliney2.Location = new Point(155, 59);
      polyliney2.Margin = new Padding(4);
      polyliney2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polyliney2.Name = "polyliney2";
      polyliney2.Size = new Size(85, 22);
      polyliney2.TabIndex = 5;
      polyliney2.Value = new decimal(new int[] { 720, 0, 0, 0 });
      // 
      // polyliney1
      // 
      polyliney1.Location = new Point(155, 28);
      polyliney1.Margin = new Padding(4);
      polyliney1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polyliney1.Name = "polyliney1";
      polyliney1.Size = new Size(85, 22);
      polyliney1.TabIndex = 3;
      polyliney1.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label17
      // 
      label17.AutoSize = true;
      label17.Location = new Point(19, 62);
      label17.Margin = new Padding(4, 0, 4, 0);
      label17.Name = "label17";
      label17.Size = new Size(14, 17);
      label17.TabIndex = 13;
      label17.Text = "x";
      // 
      // label18
      // 
      label18.AutoSize = true;
      label18.Location = new Point(19, 28);
      label18.Margin = new Padding(4, 0, 4, 0);
      label18.Name = "label18";
      label18.Size = new Size(14, 17);
      label18.TabIndex = 12;
      label18.Text = "x";
      // 
      // polylinex2
      // 
      polylinex2.Location = new Point(40, 58);
      polylinex2.Margin = new Padding(4);
      polylinex2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polylinex2.Name = "polylinex2";
      polylinex2.Size = new Size(85, 22);
      polylinex2.TabIndex = 4;
      polylinex2.Value = new decimal(new int[] { 1800, 0, 0, 0 });
      // 
      // polylinex1
      // 
      polylinex1.Location = new Point(40, 27);
      polylinex1.Margin = new Padding(4);
      polylinex1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polylinex1.Name = "polylinex1";
      polylinex1.Size = new Size(85, 22);
      polylinex1.TabIndex = 2;
      polylinex1.Value = new decimal(new int[] { 1440, 0, 0, 0 });
      // 
      // button2
      // 
      button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button2.Location = new Point(516, 368);
      button2.Margin = new Padding(4);
      button2.Name = "button2";
      button2.Size = new Size(179, 28);
      button2.TabIndex = 12;
      button2.Text = "Create polyline";
      button2.UseVisualStyleBackColor = true;
      button2.Click += button2_Click;
      // 
      // polylineSmooth
      // 
      polylineSmooth.AutoSize = true;
      polylineSmooth.Location = new Point(124, 14);
      polylineSmooth.Margin = new Padding(4);
      polylineSmooth.Name = "polylineSmooth";
      polylineSmooth.Size = new Size(78, 21);
      polylineSmooth.TabIndex = 1;
      polylineSmooth.Text = "Smooth";
      polylineSmooth.UseVisualStyleBackColor = true;
      // 
      // label27
      // 
      label27.AutoSize = true;
      label27.Location = new Point(319, 209);
      label27.Margin = new Padding(4, 0, 4, 0);
      label27.Name = "label27";
      label27.Size = new Size(41, 17);
      label27.TabIndex = 33;
      label27.Text = "Color";
      // 
      // Arccolor
      // 
      Arccolor.BackColor = Color.Black;
      Arccolor.Location = new Point(449, 209);
      Arccolor.Margin = new Padding(4);
      Arccolor.Name = "Arccolor";
      Arccolor.Size = new Size(103, 28);
      Arccolor.TabIndex = 31;
      Arccolor.Click += Arccolor_Click;
      // 
      // label28
      // 
      label28.AutoSize = true;
      label28.Location = new Point(317, 180);
      label28.Margin = new Padding(4, 0, 4, 0);
      label28.Name = "label28";
      label28.Size = new Size(69, 17);
      label28.TabIndex = 32;
      label28.Text = "PenWidth";
      // 
      // numericUpDown1
      // 
      numericUpDown1.Location = new Point(428, 177);
      numericUpDown1.Margin = new Padding(4);
      numericUpDown1.Name = "numericUpDown1";
      numericUpDown1.Size = new Size(124, 22);
      numericUpDown1.TabIndex = 30;
      numericUpDown1.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // button3
      // 
      button3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button3.Location = new Point(584, 364);
      button3.Margin = new Padding(4);
      button3.Name = "button3";
      button3.Size = new Size(100, 28);
      button3.TabIndex = 10;
      button3.Text = "create Arc";
      button3.UseVisualStyleBackColor = true;
      button3.Click += button3_Click;
      // 
      // groupBox5
      // 
      groupBox5.Controls.Add(arccoordx1);
      groupBox5.Controls.Add(label7);
      groupBox5.Controls.Add(arccoordy1);
      groupBox5.Controls.Add(label8);
      groupBox5.Controls.Add(label10);
      groupBox5.Controls.Add(arccoordy2);
      groupBox5.Controls.Add(label9);
      groupBox5.Controls.Add(arccoordx2);
      groupBox5.Location = new Point(11, 15);
      groupBox5.Margin = new Padding(4);
      groupBox5.Name = "groupBox5";
      groupBox5.Padding = new Padding(4);
      groupBox5.Size = new Size(267, 107);
      groupBox5.TabIndex = 1;
      groupBox5.TabStop = false;
      groupBox5.Text = "enclosing rectangle";
      // 
      // arccoordx1
      // 
      arccoordx1.Location = new Point(43, 27);
      arccoordx1.Margin = new Padding(4);
      arccoordx1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arccoordx1.Name = "arccoordx1";
      arccoordx1.Size = new Size(85, 22);
      arccoordx1.TabIndex = 1;
      arccoordx1.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label7
      // 
      label7.AutoSize = true;
      label7.Location = new Point(136, 63);
      label7.Margin = new Padding(4, 0, 4, 0);
      label7.Name = "label7";
      label7.Size = new Size(15, 17);
      label7.TabIndex = 17;
      label7.Text = "y";
      // 
      // arccoordy1
      // 
      arccoordy1.Location = new Point(157, 26);
      arccoordy1.Margin = new Padding(4);
      arccoordy1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arccoordy1.Name = "arccoordy1";
      arccoordy1.Size = new Size(85, 22);
      arccoordy1.TabIndex = 2;
      arccoordy1.Value = new decimal(new int[] { 1080, 0, 0, 0 });
      // 
      // label8
      // 
      label8.AutoSize = true;
      label8.Location = new Point(136, 30);
      label8.Margin = new Padding(4, 0, 4, 0);
      label8.Name = "label8";
      label8.Size = new Size(15, 17);
      label8.TabIndex = 16;
      label8.Text = "y";
      // 
      // label10
      // 
      label10.AutoSize = true;
      label10.Location = new Point(21, 28);
      label10.Margin = new Padding(4, 0, 4, 0);
      label10.Name = "label10";
      label10.Size = new Size(14, 17);
      label10.TabIndex = 12;
      label10.Text = "x";
      // 
      // arccoordy2
      // 
      arccoordy2.Location = new Point(157, 59);
      arccoordy2.Margin = new Padding(4);
      arccoordy2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arccoordy2.Name = "arccoordy2";
      arccoordy2.Size = new Size(85, 22);
      arccoordy2.TabIndex = 4;
      arccoordy2.Value = new decimal(new int[] { 2520, 0, 0, 0 });
      // 
      // label9
      // 
      label9.AutoSize = true;
      label9.Location = new Point(21, 62);
      label9.Margin = new Padding(4, 0, 4, 0);
      label9.Name = "label9";
      label9.Size = new Size(14, 17);
      label9.TabIndex = 13;
      label9.Text = "x";
      // 
      // arccoordx2
      // 
      arccoordx2.Location = new Point(45, 60);
      arccoordx2.Margin = new Padding(4);
      arccoordx2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arccoordx2.Name = "arccoordx2";
      arccoordx2.Size = new Size(85, 22);
      arccoordx2.TabIndex = 3;
      arccoordx2.Value = new decimal(new int[] { 1080, 0, 0, 0 });
      // 
      // groupBox4
      // 
      groupBox4.Controls.Add(label11);
      groupBox4.Controls.Add(arcendx1);
      groupBox4.Controls.Add(label12);
      groupBox4.Controls.Add(arcendy1);
      groupBox4.Controls.Add(arcendy2);
      groupBox4.Controls.Add(label14);
      groupBox4.Controls.Add(arcendx2);
      groupBox4.Controls.Add(label13);
      groupBox4.Location = new Point(285, 16);
      groupBox4.Margin = new Padding(4);
      groupBox4.Name = "groupBox4";
      groupBox4.Padding = new Padding(4);
      groupBox4.Size = new Size(267, 106);
      groupBox4.TabIndex = 2;
      groupBox4.TabStop = false;
      groupBox4.Text = "End points";
      // 
      // label11
      // 
      label11.AutoSize = true;
      label11.Location = new Point(124, 59);
      label11.Margin = new Padding(4, 0, 4, 0);
      label11.Name = "label11";
      label11.Size = new Size(15, 17);
      label11.TabIndex = 25;
      label11.Text = "y";
      // 
      // arcendx1
      // 
      arcendx1.Location = new Point(31, 23);
      arcendx1.Margin = new Padding(4);
      arcendx1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arcendx1.Name = "arcendx1";
      arcendx1.Size = new Size(85, 22);
      arcendx1.TabIndex = 1;
      arcendx1.Value = new decimal(new int[] { 720, 0, 0, 0 });
      // 
      // label12
      // 
      label12.AutoSize = true;
      label12.Location = new Point(124, 26);
      label12.Margin = new Padding(4, 0, 4, 0);
      label12.Name = "label12";
      label12.Size = new Size(15, 17);
      label12.TabIndex = 24;
      label12.Text = "y";
      // 
      // arcendy1
      // 
      arcendy1.Location = new Point(148, 23);
      arcendy1.Margin = new Padding(4);
      arcendy1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arcendy1.Name = "arcendy1";
      arcendy1.Size = new Size(85, 22);
      arcendy1.TabIndex = 2;
      arcendy1.Value = new decimal(new int[] { 1080, 0, 0, 0 });
      // 
      // arcendy2
      // 
      arcendy2.Location = new Point(145, 55);
      arcendy2.Margin = new Padding(4);
      arcendy2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arcendy2.Name = "arcendy2";
      arcendy2.Size = new Size(85, 22);
      arcendy2.TabIndex = 4;
      arcendy2.Value = new decimal(new int[] { 2520, 0, 0, 0 });
      // 
      // label14
      // 
      label14.AutoSize = true;
      label14.Location = new Point(9, 25);
      label14.Margin = new Padding(4, 0, 4, 0);
      label14.Name = "label14";
      label14.Size = new Size(14, 17);
      label14.TabIndex = 20;
      label14.Text = "x";
      // 
      // arcendx2
      // 
      arcendx2.Location = new Point(32, 59);
      arcendx2.Margin = new Padding(4);
      arcendx2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      arcendx2.Name = "arcendx2";
      arcendx2.Size = new Size(85, 22);
      arcendx2.TabIndex = 3;
      arcendx2.Value = new decimal(new int[] { 720, 0, 0, 0 });
      // 
      // label13
      // 
      label13.AutoSize = true;
      label13.Location = new Point(9, 58);
      label13.Margin = new Padding(4, 0, 4, 0);
      label13.Name = "label13";
      label13.Size = new Size(14, 17);
      label13.TabIndex = 21;
      label13.Text = "x";
      // 
      // label26
      // 
      label26.AutoSize = true;
      label26.Location = new Point(1, 1);
      label26.Margin = new Padding(4, 0, 4, 0);
      label26.Name = "label26";
      label26.Size = new Size(209, 17);
      label26.TabIndex = 3;
      label26.Text = "Units are decipoints (1/720inch)";
      // 
      // groupBoxCircularArc
      // 
      groupBoxCircularArc.Controls.Add(circarcx1);
      groupBoxCircularArc.Controls.Add(circarcx2);
      groupBoxCircularArc.Controls.Add(label38);
      groupBoxCircularArc.Controls.Add(label37);
      groupBoxCircularArc.Controls.Add(circarcy1);
      groupBoxCircularArc.Controls.Add(circarcy2);
      groupBoxCircularArc.Controls.Add(label36);
      groupBoxCircularArc.Controls.Add(label35);
      groupBoxCircularArc.Location = new Point(16, 22);
      groupBoxCircularArc.Margin = new Padding(4);
      groupBoxCircularArc.Name = "groupBoxCircularArc";
      groupBoxCircularArc.Padding = new Padding(4);
      groupBoxCircularArc.Size = new Size(267, 97);
      groupBoxCircularArc.TabIndex = 34;
      groupBoxCircularArc.TabStop = false;
      groupBoxCircularArc.Text = "enclosing rectangle";
      // 
      // circarcx1
      // 
      circarcx1.Location = new Point(36, 30);
      circarcx1.Margin = new Padding(4);
      circarcx1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcx1.Name = "circarcx1";
      circarcx1.Size = new Size(85, 22);
      circarcx1.TabIndex = 26;
      circarcx1.Value = new decimal(new int[] { 3240, 0, 0, 0 });
      // 
      // circarcx2
      // 
      circarcx2.Location = new Point(36, 60);
      circarcx2.Margin = new Padding(4);
      circarcx2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcx2.Name = "circarcx2";
      circarcx2.Size = new Size(85, 22);
      circarcx2.TabIndex = 28;
      circarcx2.Value = new decimal(new int[] { 3960, 0, 0, 0 });
      // 
      // label38
      // 
      label38.AutoSize = true;
      label38.Location = new Point(15, 31);
      label38.Margin = new Padding(4, 0, 4, 0);
      label38.Name = "label38";
      label38.Size = new Size(14, 17);
      label38.TabIndex = 34;
      label38.Text = "x";
      // 
      // label37
      // 
      label37.AutoSize = true;
      label37.Location = new Point(15, 64);
      label37.Margin = new Padding(4, 0, 4, 0);
      label37.Name = "label37";
      label37.Size = new Size(14, 17);
      label37.TabIndex = 35;
      label37.Text = "x";
      // 
      // circarcy1
      // 
      circarcy1.Location = new Point(151, 31);
      circarcy1.Margin = new Padding(4);
      circarcy1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcy1.Name = "circarcy1";
      circarcy1.Size = new Size(85, 22);
      circarcy1.TabIndex = 27;
      circarcy1.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // circarcy2
      // 
      circarcy2.Location = new Point(151, 62);
      circarcy2.Margin = new Padding(4);
      circarcy2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcy2.Name = "circarcy2";
      circarcy2.Size = new Size(85, 22);
      circarcy2.TabIndex = 29;
      circarcy2.Value = new decimal(new int[] { 1080, 0, 0, 0 });
      // 
      // label36
      // 
      label36.AutoSize = true;
      label36.Location = new Point(129, 32);
      label36.Margin = new Padding(4, 0, 4, 0);
      label36.Name = "label36";
      label36.Size = new Size(15, 17);
      label36.TabIndex = 36;
      label36.Text = "y";
      // 
      // label35
      // 
      label35.AutoSize = true;
      label35.Location = new Point(129, 65);
      label35.Margin = new Padding(4, 0, 4, 0);
      label35.Name = "label35";
      label35.Size = new Size(15, 17);
      label35.TabIndex = 37;
      label35.Text = "y";
      // 
      // label29
      // 
      label29.AutoSize = true;
      label29.Location = new Point(363, 315);
      label29.Margin = new Padding(4, 0, 4, 0);
      label29.Name = "label29";
      label29.Size = new Size(41, 17);
      label29.TabIndex = 33;
      label29.Text = "Color";
      // 
      // circarccolor
      // 
      circarccolor.BackColor = Color.Black;
      circarccolor.Location = new Point(493, 315);
      circarccolor.Margin = new Padding(4);
      circarccolor.Name = "circarccolor";
      circarccolor.Size = new Size(103, 28);
      circarccolor.TabIndex = 31;
      circarccolor.Click += circarccolor_Click;
      // 
      // label30
      // 
      label30.AutoSize = true;
      label30.Location = new Point(361, 286);
      label30.Margin = new Padding(4, 0, 4, 0);
      label30.Name = "label30";
      label30.Size = new Size(69, 17);
      label30.TabIndex = 32;
      label30.Text = "PenWidth";
      // 
      // circarcpenwidth
      // 
      circarcpenwidth.Location = new Point(472, 283);
      circarcpenwidth.Margin = new Padding(4);
      circarcpenwidth.Name = "circarcpenwidth";
      circarcpenwidth.Size = new Size(124, 22);
      circarcpenwidth.TabIndex = 30;
      circarcpenwidth.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // button4
      // 
      button4.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button4.Location = new Point(517, 367);
      button4.Margin = new Padding(4);
      button4.Name = "button4";
      button4.Size = new Size(173, 28);
      button4.TabIndex = 10;
      button4.Text = "create Circular Arc";
      button4.UseVisualStyleBackColor = true;
      button4.Click += button4_Click;
      // 
      // groupBox7
      // 
      groupBox7.Controls.Add(groupBox9);
      groupBox7.Controls.Add(groupBox8);
      groupBox7.Controls.Add(groupBoxCircularArc);
      groupBox7.Location = new Point(11, 16);
      groupBox7.Margin = new Padding(4);
      groupBox7.Name = "groupBox7";
      groupBox7.Padding = new Padding(4);
      groupBox7.Size = new Size(305, 343);
      groupBox7.TabIndex = 1;
      groupBox7.TabStop = false;
      groupBox7.Text = "coordinates";
      // 
      // groupBox9
      // 
      groupBox9.Controls.Add(label77);
      groupBox9.Controls.Add(circarcx5);
      groupBox9.Controls.Add(label40);
      groupBox9.Controls.Add(circarcy6);
      groupBox9.Controls.Add(circarcy5);
      groupBox9.Controls.Add(label78);
      groupBox9.Controls.Add(label39);
      groupBox9.Controls.Add(circarcx6);
      groupBox9.Location = new Point(16, 239);
      groupBox9.Margin = new Padding(4);
      groupBox9.Name = "groupBox9";
      groupBox9.Padding = new Padding(4);
      groupBox9.Size = new Size(267, 92);
      groupBox9.TabIndex = 36;
      groupBox9.TabStop = false;
      groupBox9.Text = "midpoint and center";
      // 
      // label77
      // 
      label77.AutoSize = true;
      label77.Location = new Point(129, 60);
      label77.Margin = new Padding(4, 0, 4, 0);
      label77.Name = "label77";
      label77.Size = new Size(15, 17);
      label77.TabIndex = 49;
      label77.Text = "y";
      // 
      // circarcx5
      // 
      circarcx5.Location = new Point(36, 23);
      circarcx5.Margin = new Padding(4);
      circarcx5.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcx5.Name = "circarcx5";
      circarcx5.Size = new Size(85, 22);
      circarcx5.TabIndex = 42;
      circarcx5.Value = new decimal(new int[] { 3960, 0, 0, 0 });
      // 
      // label40
      // 
      label40.AutoSize = true;
      label40.Location = new Point(15, 27);
      label40.Margin = new Padding(4, 0, 4, 0);
      label40.Name = "label40";
      label40.Size = new Size(14, 17);
      label40.TabIndex = 44;
      label40.Text = "x";
      // 
      // circarcy6
      // 
      circarcy6.Location = new Point(151, 57);
      circarcy6.Margin = new Padding(4);
      circarcy6.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcy6.Name = "circarcy6";
      circarcy6.Size = new Size(85, 22);
      circarcy6.TabIndex = 47;
      circarcy6.Value = new decimal(new int[] { 720, 0, 0, 0 });
      // 
      // circarcy5
      // 
      circarcy5.Location = new Point(151, 25);
      circarcy5.Margin = new Padding(4);
      circarcy5.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcy5.Name = "circarcy5";
      circarcy5.Size = new Size(85, 22);
      circarcy5.TabIndex = 43;
      circarcy5.Value = new decimal(new int[] { 720, 0, 0, 0 });
      // 
      // label78
      // 
      label78.AutoSize = true;
      label78.Location = new Point(15, 59);
      label78.Margin = new Padding(4, 0, 4, 0);
      label78.Name = "label78";
      label78.Size = new Size(14, 17);
      label78.TabIndex = 48;
      label78.Text = "x";
      // 
      // label39
      // 
      label39.AutoSize = true;
      label39.Location = new Point(129, 28);
      label39.Margin = new Padding(4, 0, 4, 0);
      label39.Name = "label39";
      label39.Size = new Size(15, 17);
      label39.TabIndex = 45;
      label39.Text = "y";
      // 
      // circarcx6
      // 
      circarcx6.Location = new Point(36, 55);
      circarcx6.Margin = new Padding(4);
      circarcx6.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcx6.Name = "circarcx6";
      circarcx6.Size = new Size(85, 22);
      circarcx6.TabIndex = 46;
      circarcx6.Value = new decimal(new int[] { 3960, 0, 0, 0 });
      // 
      // groupBox8
      // 
      groupBox8.Controls.Add(circarcx3);
      groupBox8.Controls.Add(circarcy3);
      groupBox8.Controls.Add(label33);
      groupBox8.Controls.Add(circarcy4);
      groupBox8.Controls.Add(label34);
      groupBox8.Controls.Add(label32);
      groupBox8.Controls.Add(circarcx4);
      groupBox8.Controls.Add(label31);
      groupBox8.Location = new Point(16, 128);
      groupBox8.Margin = new Padding(4);
      groupBox8.Name = "groupBox8";
      groupBox8.Padding = new Padding(4);
      groupBox8.Size = new Size(267, 103);
      groupBox8.TabIndex = 35;
      groupBox8.TabStop = false;
      groupBox8.Text = "line start and end";
      // 
      // circarcx3
      // 
      circarcx3.Location = new Point(36, 31);
      circarcx3.Margin = new Padding(4);
      circarcx3.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcx3.Name = "circarcx3";
      circarcx3.Size = new Size(85, 22);
      circarcx3.TabIndex = 30;
      circarcx3.Value = new decimal(new int[] { 3600, 0, 0, 0 });
      // 
      // circarcy3
      // 
      circarcy3.Location = new Point(151, 32);
      circarcy3.Margin = new Padding(4);
      circarcy3.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcy3.Name = "circarcy3";
      circarcy3.Size = new Size(85, 22);
      circarcy3.TabIndex = 31;
      circarcy3.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label33
      // 
      label33.AutoSize = true;
      label33.Location = new Point(15, 65);
      label33.Margin = new Padding(4, 0, 4, 0);
      label33.Name = "label33";
      label33.Size = new Size(14, 17);
      label33.TabIndex = 39;
      label33.Text = "x";
      // 
      // circarcy4
      // 
      circarcy4.Location = new Point(151, 63);
      circarcy4.Margin = new Padding(4);
      circarcy4.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcy4.Name = "circarcy4";
      circarcy4.Size = new Size(85, 22);
      circarcy4.TabIndex = 33;
      circarcy4.Value = new decimal(new int[] { 1080, 0, 0, 0 });
      // 
      // label34
      // 
      label34.AutoSize = true;
      label34.Location = new Point(15, 32);
      label34.Margin = new Padding(4, 0, 4, 0);
      label34.Name = "label34";
      label34.Size = new Size(14, 17);
      label34.TabIndex = 38;
      label34.Text = "x";
      // 
      // label32
      // 
      label32.AutoSize = true;
      label32.Location = new Point(129, 33);
      label32.Margin = new Padding(4, 0, 4, 0);
      label32.Name = "label32";
      label32.Size = new Size(15, 17);
      label32.TabIndex = 40;
      label32.Text = "y";
      // 
      // circarcx4
      // 
      circarcx4.Location = new Point(36, 62);
      circarcx4.Margin = new Padding(4);
      circarcx4.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      circarcx4.Name = "circarcx4";
      circarcx4.Size = new Size(85, 22);
      circarcx4.TabIndex = 32;
      circarcx4.Value = new decimal(new int[] { 3600, 0, 0, 0 });
      // 
      // label31
      // 
      label31.AutoSize = true;
      label31.Location = new Point(129, 66);
      label31.Margin = new Padding(4, 0, 4, 0);
      label31.Name = "label31";
      label31.Size = new Size(15, 17);
      label31.TabIndex = 41;
      label31.Text = "y";
      // 
      // polygonTransparent
      // 
      polygonTransparent.AutoSize = true;
      polygonTransparent.Location = new Point(11, 14);
      polygonTransparent.Margin = new Padding(4);
      polygonTransparent.Name = "polygonTransparent";
      polygonTransparent.Size = new Size(108, 21);
      polygonTransparent.TabIndex = 35;
      polygonTransparent.Text = "Transparent";
      polygonTransparent.UseVisualStyleBackColor = true;
      // 
      // label63
      // 
      label63.AutoSize = true;
      label63.Location = new Point(353, 226);
      label63.Margin = new Padding(4, 0, 4, 0);
      label63.Name = "label63";
      label63.Size = new Size(62, 17);
      label63.TabIndex = 34;
      label63.Text = "Fill Color";
      // 
      // polygonFillcolor
      // 
      polygonFillcolor.BackColor = Color.Red;
      polygonFillcolor.Location = new Point(455, 214);
      polygonFillcolor.Margin = new Padding(4);
      polygonFillcolor.Name = "polygonFillcolor";
      polygonFillcolor.Size = new Size(103, 28);
      polygonFillcolor.TabIndex = 33;
      polygonFillcolor.Click += polygonFillcolor_Click;
      // 
      // label41
      // 
      label41.AutoSize = true;
      label41.Location = new Point(353, 181);
      label41.Margin = new Padding(4, 0, 4, 0);
      label41.Name = "label41";
      label41.Size = new Size(41, 17);
      label41.TabIndex = 29;
      label41.Text = "Color";
      // 
      // polygonColor
      // 
      polygonColor.BackColor = Color.Black;
      polygonColor.Location = new Point(455, 169);
      polygonColor.Margin = new Padding(4);
      polygonColor.Name = "polygonColor";
      polygonColor.Size = new Size(103, 28);
      polygonColor.TabIndex = 11;
      polygonColor.Click += polygonColor_Click;
      // 
      // label42
      // 
      label42.AutoSize = true;
      label42.Location = new Point(353, 126);
      label42.Margin = new Padding(4, 0, 4, 0);
      label42.Name = "label42";
      label42.Size = new Size(69, 17);
      label42.TabIndex = 27;
      label42.Text = "PenWidth";
      // 
      // polygonPenWidth
      // 
      polygonPenWidth.Location = new Point(433, 123);
      polygonPenWidth.Margin = new Padding(4);
      polygonPenWidth.Name = "polygonPenWidth";
      polygonPenWidth.Size = new Size(124, 22);
      polygonPenWidth.TabIndex = 10;
      polygonPenWidth.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // label43
      // 
      label43.AutoSize = true;
      label43.Location = new Point(133, 134);
      label43.Margin = new Padding(4, 0, 4, 0);
      label43.Name = "label43";
      label43.Size = new Size(15, 17);
      label43.TabIndex = 25;
      label43.Text = "y";
      // 
      // label44
      // 
      label44.AutoSize = true;
      label44.Location = new Point(133, 101);
      label44.Margin = new Padding(4, 0, 4, 0);
      label44.Name = "label44";
      label44.Size = new Size(15, 17);
      label44.TabIndex = 24;
      label44.Text = "y";
      // 
      // polygon3y
      // 
      polygon3y.Location = new Point(155, 130);
      polygon3y.Margin = new Padding(4);
      polygon3y.Maximum = new decimal(new int[] { 6000, 0, 0, 0 });
      polygon3y.Name = "polygon3y";
      polygon3y.Size = new Size(85, 22);
      polygon3y.TabIndex = 9;
      polygon3y.Value = new decimal(new int[] { 5040, 0, 0, 0 });
      // 
      // polygon2y
      // 
      polygon2y.Location = new Point(155, 100);
      polygon2y.Margin = new Padding(4);
      polygon2y.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polygon2y.Name = "polygon2y";
      polygon2y.Size = new Size(85, 22);
      polygon2y.TabIndex = 7;
      polygon2y.Value = new decimal(new int[] { 3960, 0, 0, 0 });
      // 
      // label45
      // 
      label45.AutoSize = true;
      label45.Location = new Point(19, 133);
      label45.Margin = new Padding(4, 0, 4, 0);
      label45.Name = "label45";
      label45.Size = new Size(14, 17);
      label45.TabIndex = 21;
      label45.Text = "x";
      // 
      // label46
      // 
      label46.AutoSize = true;
      label46.Location = new Point(19, 100);
      label46.Margin = new Padding(4, 0, 4, 0);
      label46.Name = "label46";
      label46.Size = new Size(14, 17);
      label46.TabIndex = 20;
      label46.Text = "x";
      // 
      // polygon3x
      // 
      polygon3x.Location = new Point(40, 129);
      polygon3x.Margin = new Padding(4);
      polygon3x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polygon3x.Name = "polygon3x";
      polygon3x.Size = new Size(85, 22);
      polygon3x.TabIndex = 8;
      polygon3x.Value = new decimal(new int[] { 3600, 0, 0, 0 });
      // 
      // polygon2x
      // 
      polygon2x.Location = new Point(40, 98);
      polygon2x.Margin = new Padding(4);
      polygon2x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polygon2x.Name = "polygon2x";
      polygon2x.Size = new Size(85, 22);
      polygon2x.TabIndex = 6;
      polygon2x.Value = new decimal(new int[] { 4320, 0, 0, 0 });
      // 
      // label47
      // 
      label47.AutoSize = true;
      label47.Location = new Point(133, 71);
      label47.Margin = new Padding(4, 0, 4, 0);
      label47.Name = "label47";
      label47.Size = new Size(15, 17);
      label47.TabIndex = 17;
      label47.Text = "y";
      // 
      // label48
      // 
      label48.AutoSize = true;
      label48.Location = new Point(133, 38);
      label48.Margin = new Padding(4, 0, 4, 0);
      label48.Name = "label48";
      label48.Size = new Size(15, 17);
      label48.TabIndex = 16;
      label48.Text = "y";
      // 
      // polygon1y
      // 
      polygon1y.Location = new Point(155, 68);
      polygon1y.Margin = new Padding(4);
      polygon1y.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polygon1y.Name = "polygon1y";
      polygon1y.Size = new Size(85, 22);
      polygon1y.TabIndex = 5;
      polygon1y.Value = new decimal(new int[] { 4320, 0, 0, 0 });
      // 
      // polygon0y
      // 
      polygon0y.Location = new Point(155, 37);
      polygon0y.Margin = new Padding(4);
      polygon0y.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polygon0y.Name = "polygon0y";
      polygon0y.Size = new Size(85, 22);
      polygon0y.TabIndex = 3;
      polygon0y.Value = new decimal(new int[] { 1440, 0, 0, 0 });
      // 
      // label49
      // 
      label49.AutoSize = true;
      label49.Location = new Point(19, 70);
      label49.Margin = new Padding(4, 0, 4, 0);
      label49.Name = "label49";
      label49.Size = new Size(14, 17);
      label49.TabIndex = 13;
      label49.Text = "x";
      // 
      // label50
      // 
      label50.AutoSize = true;
      label50.Location = new Point(19, 37);
      label50.Margin = new Padding(4, 0, 4, 0);
      label50.Name = "label50";
      label50.Size = new Size(14, 17);
      label50.TabIndex = 12;
      label50.Text = "x";
      // 
      // polygon1x
      // 
      polygon1x.Location = new Point(40, 66);
      polygon1x.Margin = new Padding(4);
      polygon1x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polygon1x.Name = "polygon1x";
      polygon1x.Size = new Size(85, 22);
      polygon1x.TabIndex = 4;
      polygon1x.Value = new decimal(new int[] { 3960, 0, 0, 0 });
      // 
      // polygon0x
      // 
      polygon0x.Location = new Point(40, 36);
      polygon0x.Margin = new Padding(4);
      polygon0x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      polygon0x.Name = "polygon0x";
      polygon0x.Size = new Size(85, 22);
      polygon0x.TabIndex = 2;
      polygon0x.Value = new decimal(new int[] { 3600, 0, 0, 0 });
      // 
      // button5
      // 
      button5.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button5.Location = new Point(527, 379);
      button5.Margin = new Padding(4);
      button5.Name = "button5";
      button5.Size = new Size(179, 28);
      button5.TabIndex = 12;
      button5.Text = "Create polygon";
      button5.UseVisualStyleBackColor = true;
      button5.Click += button5_Click;
      // 
      // polygonsmooth
      // 
      polygonsmooth.AutoSize = true;
      polygonsmooth.Location = new Point(124, 14);
      polygonsmooth.Margin = new Padding(4);
      polygonsmooth.Name = "polygonsmooth";
      polygonsmooth.Size = new Size(78, 21);
      polygonsmooth.TabIndex = 1;
      polygonsmooth.Text = "Smooth";
      polygonsmooth.UseVisualStyleBackColor = true;
      // 
      // button6
      // 
      button6.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button6.Location = new Point(605, 379);
      button6.Margin = new Padding(4);
      button6.Name = "button6";
      button6.Size = new Size(100, 28);
      button6.TabIndex = 12;
      button6.Text = "create text";
      button6.UseVisualStyleBackColor = true;
      button6.Click += button6_Click;
      // 
      // label54
      // 
      label54.AutoSize = true;
      label54.Location = new Point(11, 62);
      label54.Margin = new Padding(4, 0, 4, 0);
      label54.Name = "label54";
      label54.Size = new Size(30, 17);
      label54.TabIndex = 11;
      label54.Text = "text";
      // 
      // textValue
      // 
      textValue.Location = new Point(51, 62);
      textValue.Margin = new Padding(4);
      textValue.Name = "textValue";
      textValue.Size = new Size(200, 22);
      textValue.TabIndex = 10;
      textValue.Text = "test";
      // 
      // label52
      // 
      label52.AutoSize = true;
      label52.Location = new Point(143, 17);
      label52.Margin = new Padding(4, 0, 4, 0);
      label52.Name = "label52";
      label52.Size = new Size(15, 17);
      label52.TabIndex = 9;
      label52.Text = "y";
      // 
      // label53
      // 
      label53.AutoSize = true;
      label53.Location = new Point(11, 17);
      label53.Margin = new Padding(4, 0, 4, 0);
      label53.Name = "label53";
      label53.Size = new Size(14, 17);
      label53.TabIndex = 8;
      label53.Text = "x";
      // 
      // texty
      // 
      texty.Location = new Point(167, 15);
      texty.Margin = new Padding(4);
      texty.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      texty.Name = "texty";
      texty.Size = new Size(85, 22);
      texty.TabIndex = 7;
      texty.Value = new decimal(new int[] { 1440, 0, 0, 0 });
      // 
      // textX
      // 
      textX.Location = new Point(35, 12);
      textX.Margin = new Padding(4);
      textX.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      textX.Name = "textX";
      textX.Size = new Size(85, 22);
      textX.TabIndex = 6;
      // 
      // groupBox1
      // 
      groupBox1.Controls.Add(label64);
      groupBox1.Controls.Add(panel4);
      groupBox1.Controls.Add(checkBox1);
      groupBox1.Controls.Add(label55);
      groupBox1.Controls.Add(button7);
      groupBox1.Controls.Add(label56);
      groupBox1.Controls.Add(label57);
      groupBox1.Controls.Add(numericUpDown13);
      groupBox1.Controls.Add(numericUpDown14);
      groupBox1.Controls.Add(label58);
      groupBox1.Controls.Add(label59);
      groupBox1.Controls.Add(numericUpDown15);
      groupBox1.Controls.Add(comboBox2);
      groupBox1.Controls.Add(numericUpDown16);
      groupBox1.Controls.Add(label60);
      groupBox1.Controls.Add(label61);
      groupBox1.Controls.Add(numericUpDown17);
      groupBox1.Controls.Add(panel2);
      groupBox1.Controls.Add(label62);
      groupBox1.Location = new Point(1785, 16);
      groupBox1.Margin = new Padding(4);
      groupBox1.Name = "groupBox1";
      groupBox1.Padding = new Padding(4);
      groupBox1.Size = new Size(267, 389);
      groupBox1.TabIndex = 31;
      groupBox1.TabStop = false;
      groupBox1.Text = "Rectangle";
      // 
      // label64
      // 
      label64.AutoSize = true;
      label64.Location = new Point(32, 193);
      label64.Margin = new Padding(4, 0, 4, 0);
      label64.Name = "label64";
      label64.Size = new Size(62, 17);
      label64.TabIndex = 36;
      label64.Text = "Fill Color";
      // 
      // panel4
      // 
      panel4.BackColor = Color.Black;
      panel4.Location = new Point(133, 181);
      panel4.Margin = new Padding(4);
      panel4.Name = "panel4";
      panel4.Size = new Size(103, 28);
      panel4.TabIndex = 35;
      // 
      // checkBox1
      // 
      checkBox1.AutoSize = true;
      checkBox1.Location = new Point(8, 304);
      checkBox1.Margin = new Padding(4);
      checkBox1.Name = "checkBox1";
      checkBox1.Size = new Size(108, 21);
      checkBox1.TabIndex = 31;
      checkBox1.Text = "Transparent";
      checkBox1.UseVisualStyleBackColor = true;
      // 
      // label55
      // 
      label55.AutoSize = true;
      label55.Location = new Point(33, 241);
      label55.Margin = new Padding(4, 0, 4, 0);
      label55.Name = "label55";
      label55.Size = new Size(111, 17);
      label55.TabIndex = 16;
      label55.Text = "arrow properties";
      // 
      // button7
      // 
      button7.Location = new Point(80, 353);
      button7.Margin = new Padding(4);
      button7.Name = "button7";
      button7.Size = new Size(100, 28);
      button7.TabIndex = 30;
      button7.Text = "Create Line";
      button7.UseVisualStyleBackColor = true;
      // 
      // label56
      // 
      label56.AutoSize = true;
      label56.Location = new Point(127, 60);
      label56.Margin = new Padding(4, 0, 4, 0);
      label56.Name = "label56";
      label56.Size = new Size(15, 17);
      label56.TabIndex = 9;
      label56.Text = "y";
      // 
      // label57
      // 
      label57.AutoSize = true;
      label57.Location = new Point(127, 27);
      label57.Margin = new Padding(4, 0, 4, 0);
      label57.Name = "label57";
      label57.Size = new Size(14, 17);
      label57.TabIndex = 8;
      label57.Text = "x";
      // 
      // numericUpDown13
      // 
      numericUpDown13.Location = new Point(148, 57);
      numericUpDown13.Margin = new Padding(4);
      numericUpDown13.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      numericUpDown13.Name = "numericUpDown13";
      numericUpDown13.Size = new Size(85, 22);
      numericUpDown13.TabIndex = 4;
      // 
      // numericUpDown14
      // 
      numericUpDown14.Location = new Point(148, 26);
      numericUpDown14.Margin = new Padding(4);
      numericUpDown14.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      numericUpDown14.Name = "numericUpDown14";
      numericUpDown14.Size = new Size(85, 22);
      numericUpDown14.TabIndex = 3;
      numericUpDown14.Value = new decimal(new int[] { 1440, 0, 0, 0 });
      // 
      // label58
      // 
      label58.AutoSize = true;
      label58.Location = new Point(12, 59);
      label58.Margin = new Padding(4, 0, 4, 0);
      label58.Name = "label58";
      label58.Size = new Size(15, 17);
      label58.TabIndex = 5;
      label58.Text = "y";
      // 
      // label59
      // 
      label59.AutoSize = true;
      label59.Location = new Point(12, 26);
      label59.Margin = new Padding(4, 0, 4, 0);
      label59.Name = "label59";
      label59.Size = new Size(14, 17);
      label59.TabIndex = 4;
      label59.Text = "x";
      // 
      // numericUpDown15
      // 
      numericUpDown15.Location = new Point(33, 55);
      numericUpDown15.Margin = new Padding(4);
      numericUpDown15.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      numericUpDown15.Name = "numericUpDown15";
      numericUpDown15.Size = new Size(85, 22);
      numericUpDown15.TabIndex = 2;
      numericUpDown15.Value = new decimal(new int[] { 1440, 0, 0, 0 });
      // 
      // comboBox2
      // 
      comboBox2.FormattingEnabled = true;
      comboBox2.Location = new Point(88, 271);
      comboBox2.Margin = new Padding(4);
      comboBox2.Name = "comboBox2";
      comboBox2.Size = new Size(160, 24);
      comboBox2.TabIndex = 17;
      // 
      // numericUpDown16
      // 
      numericUpDown16.Location = new Point(33, 25);
      numericUpDown16.Margin = new Padding(4);
      numericUpDown16.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      numericUpDown16.Name = "numericUpDown16";
      numericUpDown16.Size = new Size(85, 22);
      numericUpDown16.TabIndex = 1;
      // 
      // label60
      // 
      label60.AutoSize = true;
      label60.Location = new Point(12, 271);
      label60.Margin = new Padding(4, 0, 4, 0);
      label60.Name = "label60";
      label60.Size = new Size(63, 17);
      label60.TabIndex = 16;
      label60.Text = "line style";
      // 
      // label61
      // 
      label61.AutoSize = true;
      label61.Location = new Point(8, 100);
      label61.Margin = new Padding(4, 0, 4, 0);
      label61.Name = "label61";
      label61.Size = new Size(69, 17);
      label61.TabIndex = 12;
      label61.Text = "PenWidth";
      // 
      // numericUpDown17
      // 
      numericUpDown17.Location = new Point(88, 97);
      numericUpDown17.Margin = new Padding(4);
      numericUpDown17.Name = "numericUpDown17";
      numericUpDown17.Size = new Size(124, 22);
      numericUpDown17.TabIndex = 5;
      numericUpDown17.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // panel2
      // 
      panel2.BackColor = Color.Black;
      panel2.Location = new Point(63, 130);
      panel2.Margin = new Padding(4);
      panel2.Name = "panel2";
      panel2.Size = new Size(103, 28);
      panel2.TabIndex = 6;
      // 
      // label62
      // 
      label62.AutoSize = true;
      label62.Location = new Point(13, 130);
      label62.Margin = new Padding(4, 0, 4, 0);
      label62.Name = "label62";
      label62.Size = new Size(41, 17);
      label62.TabIndex = 15;
      label62.Text = "Color";
      // 
      // rect
      // 
      rect.Controls.Add(tabPage2);
      rect.Controls.Add(tabPage6);
      rect.Controls.Add(tabPage5);
      rect.Controls.Add(tabPage3);
      rect.Controls.Add(tabPage4);
      rect.Controls.Add(tabPage8);
      rect.Controls.Add(tabPage7);
      rect.Controls.Add(tabPage9);
      rect.Controls.Add(tabPage1);
      rect.Location = new Point(0, 0);
      rect.Margin = new Padding(4);
      rect.Name = "rect";
      rect.SelectedIndex = 0;
      rect.Size = new Size(727, 448);
      rect.TabIndex = 38;
      // 
      // tabPage2
      // 
      tabPage2.Controls.Add(linearrowshaftsizevalue);
      tabPage2.Controls.Add(label1);
      tabPage2.Controls.Add(label69);
      tabPage2.Controls.Add(label6);
      tabPage2.Controls.Add(groupBox2);
      tabPage2.Controls.Add(lineColor);
      tabPage2.Controls.Add(linepenwidth);
      tabPage2.Controls.Add(label5);
      tabPage2.Controls.Add(label51);
      tabPage2.Controls.Add(linex1);
      tabPage2.Controls.Add(button1);
      tabPage2.Controls.Add(linelinestyle);
      tabPage2.Controls.Add(label3);
      tabPage2.Controls.Add(liney1);
      tabPage2.Controls.Add(label4);
      tabPage2.Controls.Add(label2);
      tabPage2.Controls.Add(liney2);
      tabPage2.Controls.Add(linex2);
      tabPage2.Location = new Point(4, 25);
      tabPage2.Margin = new Padding(4);
      tabPage2.Name = "tabPage2";
      tabPage2.Padding = new Padding(4);
      tabPage2.Size = new Size(719, 419);
      tabPage2.TabIndex = 0;
      tabPage2.Text = "line";
      tabPage2.UseVisualStyleBackColor = true;
      // 
      // linearrowshaftsizevalue
      // 
      linearrowshaftsizevalue.Location = new Point(155, 183);
      linearrowshaftsizevalue.Margin = new Padding(4);
      linearrowshaftsizevalue.Name = "linearrowshaftsizevalue";
      linearrowshaftsizevalue.Size = new Size(77, 22);
      linearrowshaftsizevalue.TabIndex = 41;
      linearrowshaftsizevalue.Value = new decimal(new int[] { 30, 0, 0, 0 });
      // 
      // label1
      // 
      label1.AutoSize = true;
      label1.Location = new Point(11, 17);
      label1.Margin = new Padding(4, 0, 4, 0);
      label1.Name = "label1";
      label1.Size = new Size(14, 17);
      label1.TabIndex = 4;
      label1.Text = "x";
      // 
      // label69
      // 
      label69.AutoSize = true;
      label69.Location = new Point(11, 182);
      label69.Margin = new Padding(4, 0, 4, 0);
      label69.Name = "label69";
      label69.Size = new Size(112, 17);
      label69.TabIndex = 40;
      label69.Text = "arrowshaftspace";
      // 
      // label6
      // 
      label6.AutoSize = true;
      label6.Location = new Point(11, 103);
      label6.Margin = new Padding(4, 0, 4, 0);
      label6.Name = "label6";
      label6.Size = new Size(41, 17);
      label6.TabIndex = 15;
      label6.Text = "Color";
      // 
      // groupBox2
      // 
      groupBox2.Controls.Add(label70);
      groupBox2.Controls.Add(linearrowlengthvalue);
      groupBox2.Controls.Add(label68);
      groupBox2.Controls.Add(linearrowwidthvalue);
      groupBox2.Controls.Add(width);
      groupBox2.Controls.Add(linearrowstyle);
      groupBox2.Controls.Add(label67);
      groupBox2.Controls.Add(linearrowdir);
      groupBox2.Controls.Add(label25);
      groupBox2.Location = new Point(256, 17);
      groupBox2.Margin = new Padding(4);
      groupBox2.Name = "groupBox2";
      groupBox2.Padding = new Padding(4);
      groupBox2.Size = new Size(295, 191);
      groupBox2.TabIndex = 39;
      groupBox2.TabStop = false;
      groupBox2.Text = "arrow";
      // 
      // label70
      // 
      label70.AutoSize = true;
      label70.Location = new Point(52, 101);
      label70.Margin = new Padding(4, 0, 4, 0);
      label70.Name = "label70";
      label70.Size = new Size(80, 17);
      label70.TabIndex = 10;
      label70.Text = "in decipoint";
      // 
      // linearrowlengthvalue
      // 
      linearrowlengthvalue.Location = new Point(56, 151);
      linearrowlengthvalue.Margin = new Padding(4);
      linearrowlengthvalue.Name = "linearrowlengthvalue";
      linearrowlengthvalue.Size = new Size(80, 22);
      linearrowlengthvalue.TabIndex = 9;
      linearrowlengthvalue.Value = new decimal(new int[] { 75, 0, 0, 0 });
      // 
      // label68
      // 
      label68.AutoSize = true;
      label68.Location = new Point(7, 154);
      label68.Margin = new Padding(4, 0, 4, 0);
      label68.Name = "label68";
      label68.Size = new Size(47, 17);
      label68.TabIndex = 7;
      label68.Text = "length";
      // 
      // linearrowwidthvalue
      // 
      linearrowwidthvalue.Location = new Point(56, 124);
      linearrowwidthvalue.Margin = new Padding(4);
      linearrowwidthvalue.Name = "linearrowwidthvalue";
      linearrowwidthvalue.Size = new Size(80, 22);
      linearrowwidthvalue.TabIndex = 6;
      linearrowwidthvalue.Value = new decimal(new int[] { 34, 0, 0, 0 });
      // 
      // width
      // 
      width.AutoSize = true;
      width.Location = new Point(7, 127);
      width.Margin = new Padding(4, 0, 4, 0);
      width.Name = "width";
      width.Size = new Size(40, 17);
      width.TabIndex = 4;
      width.Text = "width";
      // 
      // linearrowstyle
      // 
      linearrowstyle.FormattingEnabled = true;
      linearrowstyle.Location = new Point(67, 42);
      linearrowstyle.Margin = new Padding(4);
      linearrowstyle.Name = "linearrowstyle";
      linearrowstyle.Size = new Size(204, 24);
      linearrowstyle.TabIndex = 3;
      // 
      // label67
      // 
      label67.AutoSize = true;
      label67.Location = new Point(5, 46);
      label67.Margin = new Padding(4, 0, 4, 0);
      label67.Name = "label67";
      label67.Size = new Size(39, 17);
      label67.TabIndex = 2;
      label67.Text = "Style";
      // 
      // linearrowdir
      // 
      linearrowdir.FormattingEnabled = true;
      linearrowdir.Location = new Point(64, 16);
      linearrowdir.Margin = new Padding(4);
      linearrowdir.Name = "linearrowdir";
      linearrowdir.Size = new Size(207, 24);
      linearrowdir.TabIndex = 1;
      // 
      // label25
      // 
      label25.AutoSize = true;
      label25.Location = new Point(3, 20);
      label25.Margin = new Padding(4, 0, 4, 0);
      label25.Name = "label25";
      label25.Size = new Size(62, 17);
      label25.TabIndex = 0;
      label25.Text = "direction";
      // 
      // lineColor
      // 
      lineColor.BackColor = Color.Black;
      lineColor.Location = new Point(111, 105);
      lineColor.Margin = new Padding(4);
      lineColor.Name = "lineColor";
      lineColor.Size = new Size(121, 28);
      lineColor.TabIndex = 6;
      lineColor.Click += lineColor_Click;
      // 
      // linepenwidth
      // 
      linepenwidth.Location = new Point(111, 73);
      linepenwidth.Margin = new Padding(4);
      linepenwidth.Name = "linepenwidth";
      linepenwidth.Size = new Size(124, 22);
      linepenwidth.TabIndex = 5;
      linepenwidth.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // label5
      // 
      label5.AutoSize = true;
      label5.Location = new Point(11, 78);
      label5.Margin = new Padding(4, 0, 4, 0);
      label5.Name = "label5";
      label5.Size = new Size(69, 17);
      label5.TabIndex = 12;
      label5.Text = "PenWidth";
      // 
      // label51
      // 
      label51.AutoSize = true;
      label51.Location = new Point(8, 148);
      label51.Margin = new Padding(4, 0, 4, 0);
      label51.Name = "label51";
      label51.Size = new Size(63, 17);
      label51.TabIndex = 16;
      label51.Text = "line style";
      // 
      // linex1
      // 
      linex1.Location = new Point(32, 14);
      linex1.Margin = new Padding(4);
      linex1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      linex1.Name = "linex1";
      linex1.Size = new Size(85, 22);
      linex1.TabIndex = 1;
      linex1.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // button1
      // 
      button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button1.Location = new Point(595, 365);
      button1.Margin = new Padding(4);
      button1.Name = "button1";
      button1.Size = new Size(100, 28);
      button1.TabIndex = 30;
      button1.Text = "Create Line";
      button1.UseVisualStyleBackColor = true;
      button1.Click += button1_Click;
      // 
      // linelinestyle
      // 
      linelinestyle.FormattingEnabled = true;
      linelinestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      linelinestyle.Location = new Point(111, 144);
      linelinestyle.Margin = new Padding(4);
      linelinestyle.Name = "linelinestyle";
      linelinestyle.Size = new Size(123, 24);
      linelinestyle.TabIndex = 17;
      // 
      // label3
      // 
      label3.AutoSize = true;
      label3.Location = new Point(125, 48);
      label3.Margin = new Padding(4, 0, 4, 0);
      label3.Name = "label3";
      label3.Size = new Size(15, 17);
      label3.TabIndex = 9;
      label3.Text = "y";
      // 
      // liney1
      // 
      liney1.Location = new Point(147, 15);
      liney1.Margin = new Padding(4);
      liney1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      liney1.Name = "liney1";
      liney1.Size = new Size(85, 22);
      liney1.TabIndex = 2;
      liney1.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label4
      // 
      label4.AutoSize = true;
      label4.Location = new Point(125, 17);
      label4.Margin = new Padding(4, 0, 4, 0);
      label4.Name = "label4";
      label4.Size = new Size(15, 17);
      label4.TabIndex = 8;
      label4.Text = "y";
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new Point(11, 47);
      label2.Margin = new Padding(4, 0, 4, 0);
      label2.Name = "label2";
      label2.Size = new Size(14, 17);
      label2.TabIndex = 5;
      label2.Text = "x";
      // 
      // liney2
      // 
      liney2.Location = new Point(147, 44);
      liney2.Margin = new Padding(4);
      liney2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      liney2.Name = "liney2";
      liney2.Size = new Size(85, 22);
      liney2.TabIndex = 4;
      liney2.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // linex2
      // 
      linex2.Location = new Point(32, 42);
      linex2.Margin = new Padding(4);
      linex2.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      linex2.Name = "linex2";
      linex2.Size = new Size(85, 22);
      linex2.TabIndex = 3;
      linex2.Value = new decimal(new int[] { 1080, 0, 0, 0 });
      // 
      // tabPage6
      // 
      tabPage6.Controls.Add(groupBox6);
      tabPage6.Controls.Add(label76);
      tabPage6.Controls.Add(polyline_linestyle);
      tabPage6.Controls.Add(groupBox3);
      tabPage6.Controls.Add(label23);
      tabPage6.Controls.Add(polylinecolor);
      tabPage6.Controls.Add(polylineSmooth);
      tabPage6.Controls.Add(label24);
      tabPage6.Controls.Add(button2);
      tabPage6.Controls.Add(polylinepenwidth);
      tabPage6.Location = new Point(4, 25);
      tabPage6.Margin = new Padding(4);
      tabPage6.Name = "tabPage6";
      tabPage6.Padding = new Padding(4);
      tabPage6.Size = new Size(719, 419);
      tabPage6.TabIndex = 5;
      tabPage6.Text = "polyline";
      tabPage6.UseVisualStyleBackColor = true;
      // 
      // groupBox6
      // 
      groupBox6.Controls.Add(polylinex1);
      groupBox6.Controls.Add(polylinex3);
      groupBox6.Controls.Add(label15);
      groupBox6.Controls.Add(polylinex4);
      groupBox6.Controls.Add(label16);
      groupBox6.Controls.Add(label22);
      groupBox6.Controls.Add(polyliney2);
      groupBox6.Controls.Add(label21);
      groupBox6.Controls.Add(polyliney1);
      groupBox6.Controls.Add(polyliney3);
      groupBox6.Controls.Add(label17);
      groupBox6.Controls.Add(label19);
      groupBox6.Controls.Add(polyliney4);
      groupBox6.Controls.Add(polylinex2);
      groupBox6.Controls.Add(label18);
      groupBox6.Controls.Add(label20);
      groupBox6.Location = new Point(28, 46);
      groupBox6.Margin = new Padding(4);
      groupBox6.Name = "groupBox6";
      groupBox6.Padding = new Padding(4);
      groupBox6.Size = new Size(267, 167);
      groupBox6.TabIndex = 43;
      groupBox6.TabStop = false;
      groupBox6.Text = "coordinates";
      // 
      // label76
      // 
      label76.AutoSize = true;
      label76.Location = new Point(24, 286);
      label76.Margin = new Padding(4, 0, 4, 0);
      label76.Name = "label76";
      label76.Size = new Size(63, 17);
      label76.TabIndex = 41;
      label76.Text = "line style";
      // 
      // polyline_linestyle
      // 
      polyline_linestyle.FormattingEnabled = true;
      polyline_linestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      polyline_linestyle.Location = new Point(97, 283);
      polyline_linestyle.Margin = new Padding(4);
      polyline_linestyle.Name = "polyline_linestyle";
      polyline_linestyle.Size = new Size(160, 24);
      polyline_linestyle.TabIndex = 42;
      // 
      // groupBox3
      // 
      groupBox3.Controls.Add(label71);
      groupBox3.Controls.Add(polyline_arrowheadLength);
      groupBox3.Controls.Add(label72);
      groupBox3.Controls.Add(polyline_arrowheadWidth);
      groupBox3.Controls.Add(label73);
      groupBox3.Controls.Add(polyline_arrowStyle);
      groupBox3.Controls.Add(label74);
      groupBox3.Controls.Add(polyline_arrowdir);
      groupBox3.Controls.Add(label75);
      groupBox3.Location = new Point(332, 22);
      groupBox3.Margin = new Padding(4);
      groupBox3.Name = "groupBox3";
      groupBox3.Padding = new Padding(4);
      groupBox3.Size = new Size(295, 191);
      groupBox3.TabIndex = 40;
      groupBox3.TabStop = false;
      groupBox3.Text = "arrow";
      // 
      // label71
      // 
      label71.AutoSize = true;
      label71.Location = new Point(52, 101);
      label71.Margin = new Padding(4, 0, 4, 0);
      label71.Name = "label71";
      label71.Size = new Size(80, 17);
      label71.TabIndex = 10;
      label71.Text = "in decipoint";
      // 
      // polyline_arrowheadLength
      // 
      polyline_arrowheadLength.Location = new Point(56, 151);
      polyline_arrowheadLength.Margin = new Padding(4);
      polyline_arrowheadLength.Name = "polyline_arrowheadLength";
      polyline_arrowheadLength.Size = new Size(80, 22);
      polyline_arrowheadLength.TabIndex = 9;
      polyline_arrowheadLength.Value = new decimal(new int[] { 75, 0, 0, 0 });
      // 
      // label72
      // 
      label72.AutoSize = true;
      label72.Location = new Point(7, 154);
      label72.Margin = new Padding(4, 0, 4, 0);
      label72.Name = "label72";
      label72.Size = new Size(47, 17);
      label72.TabIndex = 7;
      label72.Text = "length";
      // 
      // polyline_arrowheadWidth
      // 
      polyline_arrowheadWidth.Location = new Point(56, 124);
      polyline_arrowheadWidth.Margin = new Padding(4);
      polyline_arrowheadWidth.Name = "polyline_arrowheadWidth";
      polyline_arrowheadWidth.Size = new Size(80, 22);
      polyline_arrowheadWidth.TabIndex = 6;
      polyline_arrowheadWidth.Value = new decimal(new int[] { 34, 0, 0, 0 });
      // 
      // label73
      // 
      label73.AutoSize = true;
      label73.Location = new Point(7, 127);
      label73.Margin = new Padding(4, 0, 4, 0);
      label73.Name = "label73";
      label73.Size = new Size(40, 17);
      label73.TabIndex = 4;
      label73.Text = "width";
      // 
      // polyline_arrowStyle
      // 
      polyline_arrowStyle.FormattingEnabled = true;
      polyline_arrowStyle.Location = new Point(67, 42);
      polyline_arrowStyle.Margin = new Padding(4);
      polyline_arrowStyle.Name = "polyline_arrowStyle";
      polyline_arrowStyle.Size = new Size(204, 24);
      polyline_arrowStyle.TabIndex = 3;
      // 
      // label74
      // 
      label74.AutoSize = true;
      label74.Location = new Point(5, 46);
      label74.Margin = new Padding(4, 0, 4, 0);
      label74.Name = "label74";
      label74.Size = new Size(39, 17);
      label74.TabIndex = 2;
      label74.Text = "Style";
      // 
      // polyline_arrowdir
      // 
      polyline_arrowdir.FormattingEnabled = true;
      polyline_arrowdir.Location = new Point(64, 16);
      polyline_arrowdir.Margin = new Padding(4);
      polyline_arrowdir.Name = "polyline_arrowdir";
      polyline_arrowdir.Size = new Size(207, 24);
      polyline_arrowdir.TabIndex = 1;
      // 
      // label75
      // 
      label75.AutoSize = true;
      label75.Location = new Point(3, 20);
      label75.Margin = new Padding(4, 0, 4, 0);
      label75.Name = "label75";
      label75.Size = new Size(62, 17);
      label75.TabIndex = 0;
      label75.Text = "direction";
      // 
      // tabPage5
      // 
      tabPage5.Controls.Add(label119);
      tabPage5.Controls.Add(arclinestyle);
      tabPage5.Controls.Add(groupBox14);
      tabPage5.Controls.Add(label27);
      tabPage5.Controls.Add(Arccolor);
      tabPage5.Controls.Add(groupBox5);
      tabPage5.Controls.Add(label28);
      tabPage5.Controls.Add(groupBox4);
      tabPage5.Controls.Add(numericUpDown1);
      tabPage5.Controls.Add(button3);
      tabPage5.Location = new Point(4, 25);
      tabPage5.Margin = new Padding(4);
      tabPage5.Name = "tabPage5";
      tabPage5.Padding = new Padding(4);
      tabPage5.Size = new Size(719, 419);
      tabPage5.TabIndex = 4;
      tabPage5.Text = "arc";
      tabPage5.UseVisualStyleBackColor = true;
      // 
      // label119
      // 
      label119.AutoSize = true;
      label119.Location = new Point(317, 142);
      label119.Margin = new Padding(4, 0, 4, 0);
      label119.Name = "label119";
      label119.Size = new Size(63, 17);
      label119.TabIndex = 45;
      label119.Text = "line style";
      // 
      // arclinestyle
      // 
      arclinestyle.FormattingEnabled = true;
      arclinestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      arclinestyle.Location = new Point(391, 139);
      arclinestyle.Margin = new Padding(4);
      arclinestyle.Name = "arclinestyle";
      arclinestyle.Size = new Size(160, 24);
      arclinestyle.TabIndex = 46;
      // 
      // groupBox14
      // 
      groupBox14.Controls.Add(label104);
      groupBox14.Controls.Add(arcarrowheadlength);
      groupBox14.Controls.Add(label105);
      groupBox14.Controls.Add(arcarrowheadwidth);
      groupBox14.Controls.Add(label106);
      groupBox14.Controls.Add(arcarrowstyle);
      groupBox14.Controls.Add(label107);
      groupBox14.Controls.Add(arcarrowdirection);
      groupBox14.Controls.Add(label108);
      groupBox14.Location = new Point(16, 129);
      groupBox14.Margin = new Padding(4);
      groupBox14.Name = "groupBox14";
      groupBox14.Padding = new Padding(4);
      groupBox14.Size = new Size(295, 191);
      groupBox14.TabIndex = 42;
      groupBox14.TabStop = false;
      groupBox14.Text = "arrow";
      // 
      // label104
      // 
      label104.AutoSize = true;
      label104.Location = new Point(52, 101);
      label104.Margin = new Padding(4, 0, 4, 0);
      label104.Name = "label104";
      label104.Size = new Size(80, 17);
      label104.TabIndex = 10;
      label104.Text = "in decipoint";
      // 
      // arcarrowheadlength
      // 
      arcarrowheadlength.Location = new Point(56, 151);
      arcarrowheadlength.Margin = new Padding(4);
      arcarrowheadlength.Name = "arcarrowheadlength";
      arcarrowheadlength.Size = new Size(80, 22);
      arcarrowheadlength.TabIndex = 9;
      arcarrowheadlength.Value = new decimal(new int[] { 75, 0, 0, 0 });
      // 
      // label105
      // 
      label105.AutoSize = true;
      label105.Location = new Point(7, 154);
      label105.Margin = new Padding(4, 0, 4, 0);
      label105.Name = "label105";
      label105.Size = new Size(47, 17);
      label105.TabIndex = 7;
      label105.Text = "length";
      // 
      // arcarrowheadwidth
      // 
      arcarrowheadwidth.Location = new Point(56, 124);
      arcarrowheadwidth.Margin = new Padding(4);
      arcarrowheadwidth.Name = "arcarrowheadwidth";
      arcarrowheadwidth.Size = new Size(80, 22);
      arcarrowheadwidth.TabIndex = 6;
      arcarrowheadwidth.Value = new decimal(new int[] { 34, 0, 0, 0 });
      // 
      // label106
      // 
      label106.AutoSize = true;
      label106.Location = new Point(7, 127);
      label106.Margin = new Padding(4, 0, 4, 0);
      label106.Name = "label106";
      label106.Size = new Size(40, 17);
      label106.TabIndex = 4;
      label106.Text = "width";
      // 
      // arcarrowstyle
      // 
      arcarrowstyle.FormattingEnabled = true;
      arcarrowstyle.Location = new Point(67, 46);
      arcarrowstyle.Margin = new Padding(4);
      arcarrowstyle.Name = "arcarrowstyle";
      arcarrowstyle.Size = new Size(169, 24);
      arcarrowstyle.TabIndex = 3;
      // 
      // label107
      // 
      label107.AutoSize = true;
      label107.Location = new Point(3, 55);
      label107.Margin = new Padding(4, 0, 4, 0);
      label107.Name = "label107";
      label107.Size = new Size(39, 17);
      label107.TabIndex = 2;
      label107.Text = "Style";
      // 
      // arcarrowdirection
      // 
      arcarrowdirection.FormattingEnabled = true;
      arcarrowdirection.Location = new Point(64, 16);
      arcarrowdirection.Margin = new Padding(4);
      arcarrowdirection.Name = "arcarrowdirection";
      arcarrowdirection.Size = new Size(172, 24);
      arcarrowdirection.TabIndex = 1;
      // 
      // label108
      // 
      label108.AutoSize = true;
      label108.Location = new Point(3, 20);
      label108.Margin = new Padding(4, 0, 4, 0);
      label108.Name = "label108";
      label108.Size = new Size(62, 17);
      label108.TabIndex = 0;
      label108.Text = "direction";
      // 
      // tabPage3
      // 
      tabPage3.Controls.Add(label120);
      tabPage3.Controls.Add(circarclinestyle);
      tabPage3.Controls.Add(groupBox15);
      tabPage3.Controls.Add(label29);
      tabPage3.Controls.Add(circarccolor);
      tabPage3.Controls.Add(groupBox7);
      tabPage3.Controls.Add(label30);
      tabPage3.Controls.Add(button4);
      tabPage3.Controls.Add(circarcpenwidth);
      tabPage3.Location = new Point(4, 25);
      tabPage3.Margin = new Padding(4);
      tabPage3.Name = "tabPage3";
      tabPage3.Padding = new Padding(4);
      tabPage3.Size = new Size(719, 419);
      tabPage3.TabIndex = 1;
      tabPage3.Text = "circular arc";
      tabPage3.UseVisualStyleBackColor = true;
      // 
      // label120
      // 
      label120.AutoSize = true;
      label120.Location = new Point(361, 233);
      label120.Margin = new Padding(4, 0, 4, 0);
      label120.Name = "label120";
      label120.Size = new Size(63, 17);
      label120.TabIndex = 48;
      label120.Text = "line style";
      // 
      // circarclinestyle
      // 
      circarclinestyle.FormattingEnabled = true;
      circarclinestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      circarclinestyle.Location = new Point(435, 230);
      circarclinestyle.Margin = new Padding(4);
      circarclinestyle.Name = "circarclinestyle";
      circarclinestyle.Size = new Size(160, 24);
      circarclinestyle.TabIndex = 49;
      // 
      // groupBox15
      // 
      groupBox15.Controls.Add(label110);
      groupBox15.Controls.Add(carcarrowheadlength);
      groupBox15.Controls.Add(label111);
      groupBox15.Controls.Add(carcarrowheadwidth);
      groupBox15.Controls.Add(label112);
      groupBox15.Controls.Add(carcarrowstyle);
      groupBox15.Controls.Add(label113);
      groupBox15.Controls.Add(carcarrowdirection);
      groupBox15.Controls.Add(label114);
      groupBox15.Location = new Point(324, 16);
      groupBox15.Margin = new Padding(4);
      groupBox15.Name = "groupBox15";
      groupBox15.Padding = new Padding(4);
      groupBox15.Size = new Size(295, 191);
      groupBox15.TabIndex = 45;
      groupBox15.TabStop = false;
      groupBox15.Text = "arrow";
      // 
      // label110
      // 
      label110.AutoSize = true;
      label110.Location = new Point(52, 101);
      label110.Margin = new Padding(4, 0, 4, 0);
      label110.Name = "label110";
      label110.Size = new Size(80, 17);
      label110.TabIndex = 10;
      label110.Text = "in decipoint";
      // 
      // carcarrowheadlength
      // 
      carcarrowheadlength.Location = new Point(56, 151);
      carcarrowheadlength.Margin = new Padding(4);
      carcarrowheadlength.Name = "carcarrowheadlength";
      carcarrowheadlength.Size = new Size(80, 22);
      carcarrowheadlength.TabIndex = 9;
      carcarrowheadlength.Value = new decimal(new int[] { 75, 0, 0, 0 });
      // 
      // label111
      // 
      label111.AutoSize = true;
      label111.Location = new Point(7, 154);
      label111.Margin = new Padding(4, 0, 4, 0);
      label111.Name = "label111";
      label111.Size = new Size(47, 17);
      label111.TabIndex = 7;
      label111.Text = "length";
      // 
      // carcarrowheadwidth
      // 
      carcarrowheadwidth.Location = new Point(56, 124);
      carcarrowheadwidth.Margin = new Padding(4);
      carcarrowheadwidth.Name = "carcarrowheadwidth";
      carcarrowheadwidth.Size = new Size(80, 22);
      carcarrowheadwidth.TabIndex = 6;
      carcarrowheadwidth.Value = new decimal(new int[] { 34, 0, 0, 0 });
      // 
      // label112
      // 
      label112.AutoSize = true;
      label112.Location = new Point(7, 127);
      label112.Margin = new Padding(4, 0, 4, 0);
      label112.Name = "label112";
      label112.Size = new Size(40, 17);
      label112.TabIndex = 4;
      label112.Text = "width";
      // 
      // carcarrowstyle
      // 
      carcarrowstyle.FormattingEnabled = true;
      carcarrowstyle.Location = new Point(67, 42);
      carcarrowstyle.Margin = new Padding(4);
      carcarrowstyle.Name = "carcarrowstyle";
      carcarrowstyle.Size = new Size(204, 24);
      carcarrowstyle.TabIndex = 3;
      // 
      // label113
      // 
      label113.AutoSize = true;
      label113.Location = new Point(5, 46);
      label113.Margin = new Padding(4, 0, 4, 0);
      label113.Name = "label113";
      label113.Size = new Size(39, 17);
      label113.TabIndex = 2;
      label113.Text = "Style";
      // 
      // carcarrowdirection
      // 
      carcarrowdirection.FormattingEnabled = true;
      carcarrowdirection.Location = new Point(64, 16);
      carcarrowdirection.Margin = new Padding(4);
      carcarrowdirection.Name = "carcarrowdirection";
      carcarrowdirection.Size = new Size(207, 24);
      carcarrowdirection.TabIndex = 1;
      // 
      // label114
      // 
      label114.AutoSize = true;
      label114.Location = new Point(3, 20);
      label114.Margin = new Padding(4, 0, 4, 0);
      label114.Name = "label114";
      label114.Size = new Size(62, 17);
      label114.TabIndex = 0;
      label114.Text = "direction";
      // 
      // tabPage4
      // 
      tabPage4.Controls.Add(label121);
      tabPage4.Controls.Add(polygonlinestyle);
      tabPage4.Controls.Add(polygonfillstyle);
      tabPage4.Controls.Add(label115);
      tabPage4.Controls.Add(groupBox10);
      tabPage4.Controls.Add(polygonTransparent);
      tabPage4.Controls.Add(label63);
      tabPage4.Controls.Add(polygonsmooth);
      tabPage4.Controls.Add(polygonFillcolor);
      tabPage4.Controls.Add(button5);
      tabPage4.Controls.Add(label41);
      tabPage4.Controls.Add(polygonColor);
      tabPage4.Controls.Add(label42);
      tabPage4.Controls.Add(polygonPenWidth);
      tabPage4.Location = new Point(4, 25);
      tabPage4.Margin = new Padding(4);
      tabPage4.Name = "tabPage4";
      tabPage4.Padding = new Padding(4);
      tabPage4.Size = new Size(719, 419);
      tabPage4.TabIndex = 3;
      tabPage4.Text = "polygon";
      tabPage4.UseVisualStyleBackColor = true;
      // 
      // label121
      // 
      label121.AutoSize = true;
      label121.Location = new Point(323, 52);
      label121.Margin = new Padding(4, 0, 4, 0);
      label121.Name = "label121";
      label121.Size = new Size(63, 17);
      label121.TabIndex = 41;
      label121.Text = "line style";
      // 
      // polygonlinestyle
      // 
      polygonlinestyle.FormattingEnabled = true;
      polygonlinestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      polygonlinestyle.Location = new Point(396, 49);
      polygonlinestyle.Margin = new Padding(4);
      polygonlinestyle.Name = "polygonlinestyle";
      polygonlinestyle.Size = new Size(160, 24);
      polygonlinestyle.TabIndex = 42;
      // 
      // polygonfillstyle
      // 
      polygonfillstyle.FormattingEnabled = true;
      polygonfillstyle.Location = new Point(396, 89);
      polygonfillstyle.Margin = new Padding(4);
      polygonfillstyle.Name = "polygonfillstyle";
      polygonfillstyle.Size = new Size(160, 24);
      polygonfillstyle.TabIndex = 40;
      // 
      // label115
      // 
      label115.AutoSize = true;
      label115.Location = new Point(325, 92);
      label115.Margin = new Padding(4, 0, 4, 0);
      label115.Name = "label115";
      label115.Size = new Size(54, 17);
      label115.TabIndex = 39;
      label115.Text = "fill style";
      // 
      // groupBox10
      // 
      groupBox10.Controls.Add(polygon0x);
      groupBox10.Controls.Add(label46);
      groupBox10.Controls.Add(polygon3x);
      groupBox10.Controls.Add(label45);
      groupBox10.Controls.Add(polygon2x);
      groupBox10.Controls.Add(polygon2y);
      groupBox10.Controls.Add(label47);
      groupBox10.Controls.Add(polygon3y);
      groupBox10.Controls.Add(label48);
      groupBox10.Controls.Add(polygon1x);
      groupBox10.Controls.Add(label44);
      groupBox10.Controls.Add(polygon1y);
      groupBox10.Controls.Add(label50);
      groupBox10.Controls.Add(label43);
      groupBox10.Controls.Add(polygon0y);
      groupBox10.Controls.Add(label49);
      groupBox10.Location = new Point(11, 44);
      groupBox10.Margin = new Padding(4);
      groupBox10.Name = "groupBox10";
      groupBox10.Padding = new Padding(4);
      groupBox10.Size = new Size(267, 171);
      groupBox10.TabIndex = 36;
      groupBox10.TabStop = false;
      groupBox10.Text = "coordinates";
      // 
      // tabPage8
      // 
      tabPage8.Controls.Add(label122);
      tabPage8.Controls.Add(rectlinestyle);
      tabPage8.Controls.Add(rectfillstyle);
      tabPage8.Controls.Add(label116);
      tabPage8.Controls.Add(groupBox11);
      tabPage8.Controls.Add(rectangletransparent);
      tabPage8.Controls.Add(label87);
      tabPage8.Controls.Add(rectanglefillcolor);
      tabPage8.Controls.Add(button8);
      tabPage8.Controls.Add(label88);
      tabPage8.Controls.Add(rectanglecolor);
      tabPage8.Controls.Add(label89);
      tabPage8.Controls.Add(rectanglepenwidth);
      tabPage8.Location = new Point(4, 25);
      tabPage8.Margin = new Padding(4);
      tabPage8.Name = "tabPage8";
      tabPage8.Padding = new Padding(4);
      tabPage8.Size = new Size(719, 419);
      tabPage8.TabIndex = 7;
      tabPage8.Text = "rectangle";
      tabPage8.UseVisualStyleBackColor = true;
      // 
      // label122
      // 
      label122.AutoSize = true;
      label122.Location = new Point(295, 52);
      label122.Margin = new Padding(4, 0, 4, 0);
      label122.Name = "label122";
      label122.Size = new Size(63, 17);
      label122.TabIndex = 49;
      label122.Text = "line style";
      // 
      // rectlinestyle
      // 
      rectlinestyle.FormattingEnabled = true;
      rectlinestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      rectlinestyle.Location = new Point(368, 49);
      rectlinestyle.Margin = new Padding(4);
      rectlinestyle.Name = "rectlinestyle";
      rectlinestyle.Size = new Size(160, 24);
      rectlinestyle.TabIndex = 50;
      // 
      // rectfillstyle
      // 
      rectfillstyle.FormattingEnabled = true;
      rectfillstyle.Location = new Point(368, 89);
      rectfillstyle.Margin = new Padding(4);
      rectfillstyle.Name = "rectfillstyle";
      rectfillstyle.Size = new Size(160, 24);
      rectfillstyle.TabIndex = 48;
      // 
      // label116
      // 
      label116.AutoSize = true;
      label116.Location = new Point(295, 92);
      label116.Margin = new Padding(4, 0, 4, 0);
      label116.Name = "label116";
      label116.Size = new Size(54, 17);
      label116.TabIndex = 47;
      label116.Text = "fill style";
      // 
      // groupBox11
      // 
      groupBox11.Controls.Add(rectangle0x);
      groupBox11.Controls.Add(label81);
      groupBox11.Controls.Add(label82);
      groupBox11.Controls.Add(rectangle1x);
      groupBox11.Controls.Add(rectangle1y);
      groupBox11.Controls.Add(label84);
      groupBox11.Controls.Add(rectangle0y);
      groupBox11.Controls.Add(label86);
      groupBox11.Location = new Point(15, 44);
      groupBox11.Margin = new Padding(4);
      groupBox11.Name = "groupBox11";
      groupBox11.Padding = new Padding(4);
      groupBox11.Size = new Size(267, 171);
      groupBox11.TabIndex = 46;
      groupBox11.TabStop = false;
      groupBox11.Text = "coordinates";
      // 
      // rectangle0x
      // 
      rectangle0x.Location = new Point(40, 36);
      rectangle0x.Margin = new Padding(4);
      rectangle0x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rectangle0x.Name = "rectangle0x";
      rectangle0x.Size = new Size(85, 22);
      rectangle0x.TabIndex = 2;
      rectangle0x.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label81
      // 
      label81.AutoSize = true;
      label81.Location = new Point(133, 71);
      label81.Margin = new Padding(4, 0, 4, 0);
      label81.Name = "label81";
      label81.Size = new Size(15, 17);
      label81.TabIndex = 17;
      label81.Text = "y";
      // 
      // label82
      // 
      label82.AutoSize = true;
      label82.Location = new Point(133, 38);
      label82.Margin = new Padding(4, 0, 4, 0);
      label82.Name = "label82";
      label82.Size = new Size(15, 17);
      label82.TabIndex = 16;
      label82.Text = "y";
      // 
      // rectangle1x
      // 
      rectangle1x.Location = new Point(40, 66);
      rectangle1x.Margin = new Padding(4);
      rectangle1x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rectangle1x.Name = "rectangle1x";
      rectangle1x.Size = new Size(85, 22);
      rectangle1x.TabIndex = 4;
      rectangle1x.Value = new decimal(new int[] { 1440, 0, 0, 0 });
      // 
      // rectangle1y
      // 
      rectangle1y.Location = new Point(155, 68);
      rectangle1y.Margin = new Padding(4);
      rectangle1y.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rectangle1y.Name = "rectangle1y";
      rectangle1y.Size = new Size(85, 22);
      rectangle1y.TabIndex = 5;
      rectangle1y.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label84
      // 
      label84.AutoSize = true;
      label84.Location = new Point(19, 37);
      label84.Margin = new Padding(4, 0, 4, 0);
      label84.Name = "label84";
      label84.Size = new Size(14, 17);
      label84.TabIndex = 12;
      label84.Text = "x";
      // 
      // rectangle0y
      // 
      rectangle0y.Location = new Point(155, 37);
      rectangle0y.Margin = new Padding(4);
      rectangle0y.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rectangle0y.Name = "rectangle0y";
      rectangle0y.Size = new Size(85, 22);
      rectangle0y.TabIndex = 3;
      rectangle0y.Value = new decimal(new int[] { 2880, 0, 0, 0 });
      // 
      // label86
      // 
      label86.AutoSize = true;
      label86.Location = new Point(19, 70);
      label86.Margin = new Padding(4, 0, 4, 0);
      label86.Name = "label86";
      label86.Size = new Size(14, 17);
      label86.TabIndex = 13;
      label86.Text = "x";
      // 
      // rectangletransparent
      // 
      rectangletransparent.AutoSize = true;
      rectangletransparent.Location = new Point(11, 14);
      rectangletransparent.Margin = new Padding(4);
      rectangletransparent.Name = "rectangletransparent";
      rectangletransparent.Size = new Size(108, 21);
      rectangletransparent.TabIndex = 45;
      rectangletransparent.Text = "Transparent";
      rectangletransparent.UseVisualStyleBackColor = true;
      // 
      // label87
      // 
      label87.AutoSize = true;
      label87.Location = new Point(325, 213);
      label87.Margin = new Padding(4, 0, 4, 0);
      label87.Name = "label87";
      label87.Size = new Size(62, 17);
      label87.TabIndex = 44;
      label87.Text = "Fill Color";
      // 
      // rectanglefillcolor
      // 
      rectanglefillcolor.BackColor = Color.Yellow;
      rectanglefillcolor.Location = new Point(427, 201);
      rectanglefillcolor.Margin = new Padding(4);
      rectanglefillcolor.Name = "rectanglefillcolor";
      rectanglefillcolor.Size = new Size(103, 28);
      rectanglefillcolor.TabIndex = 43;
      rectanglefillcolor.Click += rectanglefillcolor_Click;
      // 
      // button8
      // 
      button8.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button8.Location = new Point(527, 379);
      button8.Margin = new Padding(4);
      button8.Name = "button8";
      button8.Size = new Size(179, 28);
      button8.TabIndex = 40;
      button8.Text = "Create Rectangle";
      button8.UseVisualStyleBackColor = true;
      button8.Click += button8_Click;
      // 
      // label88
      // 
      label88.AutoSize = true;
      label88.Location = new Point(325, 167);
      label88.Margin = new Padding(4, 0, 4, 0);
      label88.Name = "label88";
      label88.Size = new Size(41, 17);
      label88.TabIndex = 42;
      label88.Text = "Color";
      // 
      // rectanglecolor
      // 
      rectanglecolor.BackColor = Color.Black;
      rectanglecolor.Location = new Point(427, 155);
      rectanglecolor.Margin = new Padding(4);
      rectanglecolor.Name = "rectanglecolor";
      rectanglecolor.Size = new Size(103, 28);
      rectanglecolor.TabIndex = 39;
      rectanglecolor.Click += rectanglecolor_Click;
      // 
      // label89
      // 
      label89.AutoSize = true;
      label89.Location = new Point(295, 132);
      label89.Margin = new Padding(4, 0, 4, 0);
      label89.Name = "label89";
      label89.Size = new Size(69, 17);
      label89.TabIndex = 41;
      label89.Text = "PenWidth";
      // 
      // rectanglepenwidth
      // 
      rectanglepenwidth.Location = new Point(405, 123);
      rectanglepenwidth.Margin = new Padding(4);
      rectanglepenwidth.Name = "rectanglepenwidth";
      rectanglepenwidth.Size = new Size(124, 22);
      rectanglepenwidth.TabIndex = 38;
      rectanglepenwidth.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // tabPage7
      // 
      tabPage7.Controls.Add(label123);
      tabPage7.Controls.Add(rrectlinestyle);
      tabPage7.Controls.Add(rrectfillstyle);
      tabPage7.Controls.Add(label117);
      tabPage7.Controls.Add(groupBox12);
      tabPage7.Controls.Add(rrecttransparent);
      tabPage7.Controls.Add(label90);
      tabPage7.Controls.Add(rrectfillcolor);
      tabPage7.Controls.Add(button9);
      tabPage7.Controls.Add(label91);
      tabPage7.Controls.Add(rrectcolor);
      tabPage7.Controls.Add(label92);
      tabPage7.Controls.Add(rrectpenwidth);
      tabPage7.Location = new Point(4, 25);
      tabPage7.Margin = new Padding(4);
      tabPage7.Name = "tabPage7";
      tabPage7.Padding = new Padding(4);
      tabPage7.Size = new Size(719, 419);
      tabPage7.TabIndex = 6;
      tabPage7.Text = "rounded rectangle";
      tabPage7.UseVisualStyleBackColor = true;
      // 
      // label123
      // 
      label123.AutoSize = true;
      label123.Location = new Point(293, 47);
      label123.Margin = new Padding(4, 0, 4, 0);
      label123.Name = "label123";
      label123.Size = new Size(63, 17);
      label123.TabIndex = 58;
      label123.Text = "line style";
      // 
      // rrectlinestyle
      // 
      rrectlinestyle.FormattingEnabled = true;
      rrectlinestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      rrectlinestyle.Location = new Point(389, 43);
      rrectlinestyle.Margin = new Padding(4);
      rrectlinestyle.Name = "rrectlinestyle";
      rrectlinestyle.Size = new Size(160, 24);
      rrectlinestyle.TabIndex = 59;
      // 
      // rrectfillstyle
      // 
      rrectfillstyle.FormattingEnabled = true;
      rrectfillstyle.Location = new Point(389, 79);
      rrectfillstyle.Margin = new Padding(4);
      rrectfillstyle.Name = "rrectfillstyle";
      rrectfillstyle.Size = new Size(160, 24);
      rrectfillstyle.TabIndex = 57;
      // 
      // label117
      // 
      label117.AutoSize = true;
      label117.Location = new Point(293, 79);
      label117.Margin = new Padding(4, 0, 4, 0);
      label117.Name = "label117";
      label117.Size = new Size(54, 17);
      label117.TabIndex = 56;
      label117.Text = "fill style";
      // 
      // groupBox12
      // 
      groupBox12.Controls.Add(label95);
      groupBox12.Controls.Add(label93);
      groupBox12.Controls.Add(rrectcornerx);
      groupBox12.Controls.Add(rrectcornery);
      groupBox12.Controls.Add(label94);
      groupBox12.Controls.Add(rrect0x);
      groupBox12.Controls.Add(label79);
      groupBox12.Controls.Add(label80);
      groupBox12.Controls.Add(rrect1x);
      groupBox12.Controls.Add(rrect1y);
      groupBox12.Controls.Add(label83);
      groupBox12.Controls.Add(rrect0y);
      groupBox12.Controls.Add(label85);
      groupBox12.Location = new Point(19, 38);
      groupBox12.Margin = new Padding(4);
      groupBox12.Name = "groupBox12";
      groupBox12.Padding = new Padding(4);
      groupBox12.Size = new Size(267, 171);
      groupBox12.TabIndex = 55;
      groupBox12.TabStop = false;
      groupBox12.Text = "coordinates";
      // 
      // label95
      // 
      label95.AutoSize = true;
      label95.Location = new Point(27, 113);
      label95.Margin = new Padding(4, 0, 4, 0);
      label95.Name = "label95";
      label95.Size = new Size(49, 17);
      label95.TabIndex = 22;
      label95.Text = "corner";
      // 
      // label93
      // 
      label93.AutoSize = true;
      label93.Location = new Point(133, 144);
      label93.Margin = new Padding(4, 0, 4, 0);
      label93.Name = "label93";
      label93.Size = new Size(15, 17);
      label93.TabIndex = 21;
      label93.Text = "y";
      // 
      // rrectcornerx
      // 
      rrectcornerx.Location = new Point(40, 139);
      rrectcornerx.Margin = new Padding(4);
      rrectcornerx.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rrectcornerx.Name = "rrectcornerx";
      rrectcornerx.Size = new Size(85, 22);
      rrectcornerx.TabIndex = 18;
      rrectcornerx.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // rrectcornery
      // 
      rrectcornery.Location = new Point(155, 140);
      rrectcornery.Margin = new Padding(4);
      rrectcornery.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rrectcornery.Name = "rrectcornery";
      rrectcornery.Size = new Size(85, 22);
      rrectcornery.TabIndex = 19;
      rrectcornery.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label94
      // 
      label94.AutoSize = true;
      label94.Location = new Point(19, 143);
      label94.Margin = new Padding(4, 0, 4, 0);
      label94.Name = "label94";
      label94.Size = new Size(14, 17);
      label94.TabIndex = 20;
      label94.Text = "x";
      // 
      // rrect0x
      // 
      rrect0x.Location = new Point(40, 36);
      rrect0x.Margin = new Padding(4);
      rrect0x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rrect0x.Name = "rrect0x";
      rrect0x.Size = new Size(85, 22);
      rrect0x.TabIndex = 2;
      rrect0x.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label79
      // 
      label79.AutoSize = true;
      label79.Location = new Point(133, 71);
      label79.Margin = new Padding(4, 0, 4, 0);
      label79.Name = "label79";
      label79.Size = new Size(15, 17);
      label79.TabIndex = 17;
      label79.Text = "y";
      // 
      // label80
      // 
      label80.AutoSize = true;
      label80.Location = new Point(133, 38);
      label80.Margin = new Padding(4, 0, 4, 0);
      label80.Name = "label80";
      label80.Size = new Size(15, 17);
      label80.TabIndex = 16;
      label80.Text = "y";
      // 
      // rrect1x
      // 
      rrect1x.Location = new Point(40, 66);
      rrect1x.Margin = new Padding(4);
      rrect1x.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rrect1x.Name = "rrect1x";
      rrect1x.Size = new Size(85, 22);
      rrect1x.TabIndex = 4;
      rrect1x.Value = new decimal(new int[] { 1440, 0, 0, 0 });
      // 
      // rrect1y
      // 
      rrect1y.Location = new Point(155, 68);
      rrect1y.Margin = new Padding(4);
      rrect1y.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rrect1y.Name = "rrect1y";
      rrect1y.Size = new Size(85, 22);
      rrect1y.TabIndex = 5;
      rrect1y.Value = new decimal(new int[] { 360, 0, 0, 0 });
      // 
      // label83
      // 
      label83.AutoSize = true;
      label83.Location = new Point(19, 37);
      label83.Margin = new Padding(4, 0, 4, 0);
      label83.Name = "label83";
      label83.Size = new Size(14, 17);
      label83.TabIndex = 12;
      label83.Text = "x";
      // 
      // rrect0y
      // 
      rrect0y.Location = new Point(155, 37);
      rrect0y.Margin = new Padding(4);
      rrect0y.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      rrect0y.Name = "rrect0y";
      rrect0y.Size = new Size(85, 22);
      rrect0y.TabIndex = 3;
      rrect0y.Value = new decimal(new int[] { 2880, 0, 0, 0 });
      // 
      // label85
      // 
      label85.AutoSize = true;
      label85.Location = new Point(19, 70);
      label85.Margin = new Padding(4, 0, 4, 0);
      label85.Name = "label85";
      label85.Size = new Size(14, 17);
      label85.TabIndex = 13;
      label85.Text = "x";
      // 
      // rrecttransparent
      // 
      rrecttransparent.AutoSize = true;
      rrecttransparent.Location = new Point(11, 14);
      rrecttransparent.Margin = new Padding(4);
      rrecttransparent.Name = "rrecttransparent";
      rrecttransparent.Size = new Size(108, 21);
      rrecttransparent.TabIndex = 54;
      rrecttransparent.Text = "Transparent";
      rrecttransparent.UseVisualStyleBackColor = true;
      // 
      // label90
      // 
      label90.AutoSize = true;
      label90.Location = new Point(347, 226);
      label90.Margin = new Padding(4, 0, 4, 0);
      label90.Name = "label90";
      label90.Size = new Size(62, 17);
      label90.TabIndex = 53;
      label90.Text = "Fill Color";
      // 
      // rrectfillcolor
      // 
      rrectfillcolor.BackColor = Color.FromArgb(0, 192, 192);
      rrectfillcolor.Location = new Point(448, 214);
      rrectfillcolor.Margin = new Padding(4);
      rrectfillcolor.Name = "rrectfillcolor";
      rrectfillcolor.Size = new Size(103, 28);
      rrectfillcolor.TabIndex = 52;
      rrectfillcolor.Click += rrectfillcolor_Click;
      // 
      // button9
      // 
      button9.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button9.Location = new Point(465, 379);
      button9.Margin = new Padding(4);
      button9.Name = "button9";
      button9.Size = new Size(240, 28);
      button9.TabIndex = 49;
      button9.Text = "Create rounded Rectangle";
      button9.UseVisualStyleBackColor = true;
      button9.Click += button9_Click;
      // 
      // label91
      // 
      label91.AutoSize = true;
      label91.Location = new Point(347, 181);
      label91.Margin = new Padding(4, 0, 4, 0);
      label91.Name = "label91";
      label91.Size = new Size(41, 17);
      label91.TabIndex = 51;
      label91.Text = "Color";
      // 
      // rrectcolor
      // 
      rrectcolor.BackColor = Color.Black;
      rrectcolor.Location = new Point(448, 169);
      rrectcolor.Margin = new Padding(4);
      rrectcolor.Name = "rrectcolor";
      rrectcolor.Size = new Size(103, 28);
      rrectcolor.TabIndex = 48;
      rrectcolor.Click += rrectcolor_Click;
      // 
      // label92
      // 
      label92.AutoSize = true;
      label92.Location = new Point(347, 126);
      label92.Margin = new Padding(4, 0, 4, 0);
      label92.Name = "label92";
      label92.Size = new Size(69, 17);
      label92.TabIndex = 50;
      label92.Text = "PenWidth";
      // 
      // rrectpenwidth
      // 
      rrectpenwidth.Location = new Point(427, 123);
      rrectpenwidth.Margin = new Padding(4);
      rrectpenwidth.Name = "rrectpenwidth";
      rrectpenwidth.Size = new Size(124, 22);
      rrectpenwidth.TabIndex = 47;
      rrectpenwidth.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // tabPage9
      // 
      tabPage9.Controls.Add(label124);
      tabPage9.Controls.Add(ellipselinestyle);
      tabPage9.Controls.Add(ellipsefillstyle);
      tabPage9.Controls.Add(label118);
      tabPage9.Controls.Add(groupBox13);
      tabPage9.Controls.Add(ellipsetransparent);
      tabPage9.Controls.Add(label100);
      tabPage9.Controls.Add(ellipsefillcolor);
      tabPage9.Controls.Add(button10);
      tabPage9.Controls.Add(label101);
      tabPage9.Controls.Add(ellipsecolor);
      tabPage9.Controls.Add(label102);
      tabPage9.Controls.Add(ellipsepenwidth);
      tabPage9.Location = new Point(4, 25);
      tabPage9.Margin = new Padding(4);
      tabPage9.Name = "tabPage9";
      tabPage9.Padding = new Padding(4);
      tabPage9.Size = new Size(719, 419);
      tabPage9.TabIndex = 8;
      tabPage9.Text = "ellipse";
      tabPage9.UseVisualStyleBackColor = true;
      // 
      // label124
      // 
      label124.AutoSize = true;
      label124.Location = new Point(289, 49);
      label124.Margin = new Padding(4, 0, 4, 0);
      label124.Name = "label124";
      label124.Size = new Size(63, 17);
      label124.TabIndex = 58;
      label124.Text = "line style";
      // 
      // ellipselinestyle
      // 
      ellipselinestyle.FormattingEnabled = true;
      ellipselinestyle.Items.AddRange(new object[] { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" });
      ellipselinestyle.Location = new Point(387, 48);
      ellipselinestyle.Margin = new Padding(4);
      ellipselinestyle.Name = "ellipselinestyle";
      ellipselinestyle.Size = new Size(115, 24);
      ellipselinestyle.TabIndex = 59;
      // 
      // ellipsefillstyle
      // 
      ellipsefillstyle.FormattingEnabled = true;
      ellipsefillstyle.Location = new Point(387, 89);
      ellipsefillstyle.Margin = new Padding(4);
      ellipsefillstyle.Name = "ellipsefillstyle";
      ellipsefillstyle.Size = new Size(115, 24);
      ellipsefillstyle.TabIndex = 57;
      // 
      // label118
      // 
      label118.AutoSize = true;
      label118.Location = new Point(289, 95);
      label118.Margin = new Padding(4, 0, 4, 0);
      label118.Name = "label118";
      label118.Size = new Size(54, 17);
      label118.TabIndex = 56;
      label118.Text = "fill style";
      // 
      // groupBox13
      // 
      groupBox13.Controls.Add(ellipsex0);
      groupBox13.Controls.Add(label96);
      groupBox13.Controls.Add(label97);
      groupBox13.Controls.Add(ellipsex1);
      groupBox13.Controls.Add(ellipsey1);
      groupBox13.Controls.Add(label98);
      groupBox13.Controls.Add(ellipsey0);
      groupBox13.Controls.Add(label99);
      groupBox13.Location = new Point(15, 42);
      groupBox13.Margin = new Padding(4);
      groupBox13.Name = "groupBox13";
      groupBox13.Padding = new Padding(4);
      groupBox13.Size = new Size(267, 171);
      groupBox13.TabIndex = 55;
      groupBox13.TabStop = false;
      groupBox13.Text = "coordinates";
      // 
      // ellipsex0
      // 
      ellipsex0.Location = new Point(40, 36);
      ellipsex0.Margin = new Padding(4);
      ellipsex0.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      ellipsex0.Name = "ellipsex0";
      ellipsex0.Size = new Size(85, 22);
      ellipsex0.TabIndex = 2;
      ellipsex0.Value = new decimal(new int[] { 3600, 0, 0, 0 });
      // 
      // label96
      // 
      label96.AutoSize = true;
      label96.Location = new Point(133, 71);
      label96.Margin = new Padding(4, 0, 4, 0);
      label96.Name = "label96";
      label96.Size = new Size(15, 17);
      label96.TabIndex = 17;
      label96.Text = "y";
      // 
      // label97
      // 
      label97.AutoSize = true;
      label97.Location = new Point(133, 38);
      label97.Margin = new Padding(4, 0, 4, 0);
      label97.Name = "label97";
      label97.Size = new Size(15, 17);
      label97.TabIndex = 16;
      label97.Text = "y";
      // 
      // ellipsex1
      // 
      ellipsex1.Location = new Point(40, 66);
      ellipsex1.Margin = new Padding(4);
      ellipsex1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      ellipsex1.Name = "ellipsex1";
      ellipsex1.Size = new Size(85, 22);
      ellipsex1.TabIndex = 4;
      ellipsex1.Value = new decimal(new int[] { 4320, 0, 0, 0 });
      // 
      // ellipsey1
      // 
      ellipsey1.Location = new Point(155, 68);
      ellipsey1.Margin = new Padding(4);
      ellipsey1.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      ellipsey1.Name = "ellipsey1";
      ellipsey1.Size = new Size(85, 22);
      ellipsey1.TabIndex = 5;
      ellipsey1.Value = new decimal(new int[] { 3600, 0, 0, 0 });
      // 
      // label98
      // 
      label98.AutoSize = true;
      label98.Location = new Point(19, 37);
      label98.Margin = new Padding(4, 0, 4, 0);
      label98.Name = "label98";
      label98.Size = new Size(14, 17);
      label98.TabIndex = 12;
      label98.Text = "x";
      // 
      // ellipsey0
      // 
      ellipsey0.Location = new Point(155, 37);
      ellipsey0.Margin = new Padding(4);
      ellipsey0.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
      ellipsey0.Name = "ellipsey0";
      ellipsey0.Size = new Size(85, 22);
      ellipsey0.TabIndex = 3;
      ellipsey0.Value = new decimal(new int[] { 2880, 0, 0, 0 });
      // 
      // label99
      // 
      label99.AutoSize = true;
      label99.Location = new Point(19, 70);
      label99.Margin = new Padding(4, 0, 4, 0);
      label99.Name = "label99";
      label99.Size = new Size(14, 17);
      label99.TabIndex = 13;
      label99.Text = "x";
      // 
      // ellipsetransparent
      // 
      ellipsetransparent.AutoSize = true;
      ellipsetransparent.Location = new Point(11, 14);
      ellipsetransparent.Margin = new Padding(4);
      ellipsetransparent.Name = "ellipsetransparent";
      ellipsetransparent.Size = new Size(108, 21);
      ellipsetransparent.TabIndex = 54;
      ellipsetransparent.Text = "Transparent";
      ellipsetransparent.UseVisualStyleBackColor = true;
      // 
      // label100
      // 
      label100.AutoSize = true;
      label100.Location = new Point(299, 228);
      label100.Margin = new Padding(4, 0, 4, 0);
      label100.Name = "label100";
      label100.Size = new Size(62, 17);
      label100.TabIndex = 53;
      label100.Text = "Fill Color";
      // 
      // ellipsefillcolor
      // 
      ellipsefillcolor.BackColor = Color.Fuchsia;
      ellipsefillcolor.Location = new Point(400, 215);
      ellipsefillcolor.Margin = new Padding(4);
      ellipsefillcolor.Name = "ellipsefillcolor";
      ellipsefillcolor.Size = new Size(103, 28);
      ellipsefillcolor.TabIndex = 52;
      ellipsefillcolor.Click += ellipsefillcolor_Click;
      // 
      // button10
      // 
      button10.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      button10.Location = new Point(527, 379);
      button10.Margin = new Padding(4);
      button10.Name = "button10";
      button10.Size = new Size(179, 28);
      button10.TabIndex = 49;
      button10.Text = "Create Ellipse";
      button10.UseVisualStyleBackColor = true;
      button10.Click += button10_Click;
      // 
      // label101
      // 
      label101.AutoSize = true;
      label101.Location = new Point(299, 182);
      label101.Margin = new Padding(4, 0, 4, 0);
      label101.Name = "label101";
      label101.Size = new Size(41, 17);
      label101.TabIndex = 51;
      label101.Text = "Color";
      // 
      // ellipsecolor
      // 
      ellipsecolor.BackColor = Color.Black;
      ellipsecolor.Location = new Point(400, 170);
      ellipsecolor.Margin = new Padding(4);
      ellipsecolor.Name = "ellipsecolor";
      ellipsecolor.Size = new Size(103, 28);
      ellipsecolor.TabIndex = 48;
      ellipsecolor.Click += ellipsecolor_Click;
      // 
      // label102
      // 
      label102.AutoSize = true;
      label102.Location = new Point(299, 127);
      label102.Margin = new Padding(4, 0, 4, 0);
      label102.Name = "label102";
      label102.Size = new Size(69, 17);
      label102.TabIndex = 50;
      label102.Text = "PenWidth";
      // 
      // ellipsepenwidth
      // 
      ellipsepenwidth.Location = new Point(379, 124);
      ellipsepenwidth.Margin = new Padding(4);
      ellipsepenwidth.Name = "ellipsepenwidth";
      ellipsepenwidth.Size = new Size(124, 22);
      ellipsepenwidth.TabIndex = 47;
      ellipsepenwidth.Value = new decimal(new int[] { 7, 0, 0, 0 });
      // 
      // tabPage1
      // 
      tabPage1.Controls.Add(button6);
      tabPage1.Controls.Add(label54);
      tabPage1.Controls.Add(textX);
      tabPage1.Controls.Add(textValue);
      tabPage1.Controls.Add(texty);
      tabPage1.Controls.Add(label52);
      tabPage1.Controls.Add(label53);
      tabPage1.Location = new Point(4, 25);
      tabPage1.Margin = new Padding(4);
      tabPage1.Name = "tabPage1";
      tabPage1.Padding = new Padding(4);
      tabPage1.Size = new Size(719, 419);
      tabPage1.TabIndex = 2;
      tabPage1.Text = "text";
      tabPage1.UseVisualStyleBackColor = true;
      // 
      // button11
      // 
      button11.Location = new Point(648, 511);
      button11.Name = "button11";
      button11.Size = new Size(75, 23);
      button11.TabIndex = 42;
      button11.Text = "runscript";
      button11.UseVisualStyleBackColor = true;
      button11.Click += button11_Click;
      // 
      // textBox1
      // 
      textBox1.Location = new Point(4, 455);
      textBox1.Multiline = true;
      textBox1.Name = "textBox1";
      textBox1.Size = new Size(638, 79);
      textBox1.TabIndex = 43;
      textBox1.TextChanged += textBox1_TextChanged;
      // 
      // FacadeDemoDialog
      // 
      AutoScaleDimensions = new SizeF(8F, 16F);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(727, 546);
      Controls.Add(textBox1);
      Controls.Add(button11);
      Controls.Add(rect);
      Controls.Add(groupBox1);
      Controls.Add(label26);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Margin = new Padding(4);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "FacadeDemoDialog";
      ShowIcon = false;
      Text = "Facade Demo";
      ((ISupportInitialize)polylinepenwidth).EndInit();
      ((ISupportInitialize)polyliney4).EndInit();
      ((ISupportInitialize)polyliney3).EndInit();
      ((ISupportInitialize)polylinex4).EndInit();
      ((ISupportInitialize)polylinex3).EndInit();
      ((ISupportInitialize)polyliney2).EndInit();
      ((ISupportInitialize)polyliney1).EndInit();
      ((ISupportInitialize)polylinex2).EndInit();
      ((ISupportInitialize)polylinex1).EndInit();
      ((ISupportInitialize)numericUpDown1).EndInit();
      groupBox5.ResumeLayout(false);
      groupBox5.PerformLayout();
      ((ISupportInitialize)arccoordx1).EndInit();
      ((ISupportInitialize)arccoordy1).EndInit();
      ((ISupportInitialize)arccoordy2).EndInit();
      ((ISupportInitialize)arccoordx2).EndInit();
      groupBox4.ResumeLayout(false);
      groupBox4.PerformLayout();
      ((ISupportInitialize)arcendx1).EndInit();
      ((ISupportInitialize)arcendy1).EndInit();
      ((ISupportInitialize)arcendy2).EndInit();
      ((ISupportInitialize)arcendx2).EndInit();
      groupBoxCircularArc.ResumeLayout(false);
      groupBoxCircularArc.PerformLayout();
      ((ISupportInitialize)circarcx1).EndInit();
      ((ISupportInitialize)circarcx2).EndInit();
      ((ISupportInitialize)circarcy1).EndInit();
      ((ISupportInitialize)circarcy2).EndInit();
      ((ISupportInitialize)circarcpenwidth).EndInit();
      groupBox7.ResumeLayout(false);
      groupBox9.ResumeLayout(false);
      groupBox9.PerformLayout();
      ((ISupportInitialize)circarcx5).EndInit();
      ((ISupportInitialize)circarcy6).EndInit();
      ((ISupportInitialize)circarcy5).EndInit();
      ((ISupportInitialize)circarcx6).EndInit();
      groupBox8.ResumeLayout(false);
      groupBox8.PerformLayout();
      ((ISupportInitialize)circarcx3).EndInit();
      ((ISupportInitialize)circarcy3).EndInit();
      ((ISupportInitialize)circarcy4).EndInit();
      ((ISupportInitialize)circarcx4).EndInit();
      ((ISupportInitialize)polygonPenWidth).EndInit();
      ((ISupportInitialize)polygon3y).EndInit();
      ((ISupportInitialize)polygon2y).EndInit();
      ((ISupportInitialize)polygon3x).EndInit();
      ((ISupportInitialize)polygon2x).EndInit();
      ((ISupportInitialize)polygon1y).EndInit();
      ((ISupportInitialize)polygon0y).EndInit();
      ((ISupportInitialize)polygon1x).EndInit();
      ((ISupportInitialize)polygon0x).EndInit();
      ((ISupportInitialize)texty).EndInit();
      ((ISupportInitialize)textX).EndInit();
      groupBox1.ResumeLayout(false);
      groupBox1.PerformLayout();
      ((ISupportInitialize)numericUpDown13).EndInit();
      ((ISupportInitialize)numericUpDown14).EndInit();
      ((ISupportInitialize)numericUpDown15).EndInit();
      ((ISupportInitialize)numericUpDown16).EndInit();
      ((ISupportInitialize)numericUpDown17).EndInit();
      rect.ResumeLayout(false);
      tabPage2.ResumeLayout(false);
      tabPage2.PerformLayout();
      ((ISupportInitialize)linearrowshaftsizevalue).EndInit();
      groupBox2.ResumeLayout(false);
      groupBox2.PerformLayout();
      ((ISupportInitialize)linearrowlengthvalue).EndInit();
      ((ISupportInitialize)linearrowwidthvalue).EndInit();
      ((ISupportInitialize)linepenwidth).EndInit();
      ((ISupportInitialize)linex1).EndInit();
      ((ISupportInitialize)liney1).EndInit();
      ((ISupportInitialize)liney2).EndInit();
      ((ISupportInitialize)linex2).EndInit();
      tabPage6.ResumeLayout(false);
      tabPage6.PerformLayout();
      groupBox6.ResumeLayout(false);
      groupBox6.PerformLayout();
      groupBox3.ResumeLayout(false);
      groupBox3.PerformLayout();
      ((ISupportInitialize)polyline_arrowheadLength).EndInit();
      ((ISupportInitialize)polyline_arrowheadWidth).EndInit();
      tabPage5.ResumeLayout(false);
      tabPage5.PerformLayout();
      groupBox14.ResumeLayout(false);
      groupBox14.PerformLayout();
      ((ISupportInitialize)arcarrowheadlength).EndInit();
      ((ISupportInitialize)arcarrowheadwidth).EndInit();
      tabPage3.ResumeLayout(false);
      tabPage3.PerformLayout();
      groupBox15.ResumeLayout(false);
      groupBox15.PerformLayout();
      ((ISupportInitialize)carcarrowheadlength).EndInit();
      ((ISupportInitialize)carcarrowheadwidth).EndInit();
      tabPage4.ResumeLayout(false);
      tabPage4.PerformLayout();
      groupBox10.ResumeLayout(false);
      groupBox10.PerformLayout();
      tabPage8.ResumeLayout(false);
      tabPage8.PerformLayout();
      groupBox11.ResumeLayout(false);
      groupBox11.PerformLayout();
      ((ISupportInitialize)rectangle0x).EndInit();
      ((ISupportInitialize)rectangle1x).EndInit();
      ((ISupportInitialize)rectangle1y).EndInit();
      ((ISupportInitialize)rectangle0y).EndInit();
      ((ISupportInitialize)rectanglepenwidth).EndInit();
      tabPage7.ResumeLayout(false);
      tabPage7.PerformLayout();
      groupBox12.ResumeLayout(false);
      groupBox12.PerformLayout();
      ((ISupportInitialize)rrectcornerx).EndInit();
      ((ISupportInitialize)rrectcornery).EndInit();
      ((ISupportInitialize)rrect0x).EndInit();
      ((ISupportInitialize)rrect1x).EndInit();
      ((ISupportInitialize)rrect1y).EndInit();
      ((ISupportInitialize)rrect0y).EndInit();
      ((ISupportInitialize)rrectpenwidth).EndInit();
      tabPage9.ResumeLayout(false);
      tabPage9.PerformLayout();
      groupBox13.ResumeLayout(false);
      groupBox13.PerformLayout();
      ((ISupportInitialize)ellipsex0).EndInit();
      ((ISupportInitialize)ellipsex1).EndInit();
      ((ISupportInitialize)ellipsey1).EndInit();
      ((ISupportInitialize)ellipsey0).EndInit();
      ((ISupportInitialize)ellipsepenwidth).EndInit();
      tabPage1.ResumeLayout(false);
      tabPage1.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
