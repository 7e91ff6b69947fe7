/*
 * Builds a periodic-table picker. PeriodicTableControl lays out one button per positioned element
 * from the editor's PTable and shows an element's number, symbol and mass while the mouse is over
 * its button. PeriodicTableDialog hosts that control and an extended table, and turns button
 * clicks into a result. In Set Atom Type mode a click stores the element in Selection and closes
 * the dialog with OK; in Allow or Prohibit mode clicks toggle elements in the Selections list. A
 * button's BackColor doubles as its selected state, so the Selections setter repaints every button
 * in both tables.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;
namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	
	//-:cnd:noedit
	[EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
	public class PeriodicTableControl : UserControl
	{
		private Container components;
		private EditorModule editor;
		private Label AtomPropertiesLabel1;
		private Label AtomPropertiesLabel2;
		private Label AtomPropertiesLabel3;
		private ToolStripMenuItem miSetColor;
		private ToolStripMenuItem miRemoveColor;

		public EditorModule Editor
		{
			get
			{
				return this.editor;
			}
			set
			{
				bool changed = this.editor != value;
				if (changed)
				{
					this.editor = value;
				}
			}
		}

		/// <summary>
		/// Maps each element button to its AtomicElement. The Layout handler sizes and places
		/// buttons only from this map, so a button missing here is never positioned.
		/// </summary>
		private Hashtable ht = new Hashtable(120);
		/// <summary>
		/// The Layout handler sets all three labels without null checks, so the labels are created
		/// here before the table is built.
		/// </summary>
		public PeriodicTableControl(EditorModule e)
		{
			this.editor = e;
			this.InitializeComponent();

			AtomPropertiesLabel1 = new Label();
			AtomPropertiesLabel2 = new Label();
			AtomPropertiesLabel2.Font = new Font("Arial", 14);
			AtomPropertiesLabel3 = new Label();
			AtomPropertiesLabel3.TextAlign = AtomPropertiesLabel2.TextAlign = AtomPropertiesLabel1.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(AtomPropertiesLabel1);
			Controls.Add(AtomPropertiesLabel2);
			Controls.Add(AtomPropertiesLabel3);
			this.CreatePeriodicTablePanel();
		}

		/// <summary>
		/// Walks element indices from 1 up to InstanceSize() - 1, so index 0 never gets a button.
		/// Null elements get no button. Every button shares one context menu and is registered in
		/// ht; sizes and positions come later from the Layout handler.
		/// </summary>
		public void CreatePeriodicTablePanel()
		{
			double dx, dy;
			dx = ClientRectangle.Width / (AtomicElement.ncol + 1);
			dy = ClientRectangle.Height / (AtomicElement.nrow + 1);
			int AtomIndex = 1;
			Font font = new Font("Arial", 9, FontStyle.Bold);
			Font smallFont = new Font("Arial", 8, FontStyle.Bold);
			PTable ptable = Editor.EditorModulePtable;
			ContextMenuStrip cms = new ContextMenuStrip();
			cms.Opening += new System.ComponentModel.CancelEventHandler(cms_Opening);
			miSetColor = new ToolStripMenuItem("Set Custom Color");
			miSetColor.Click += new System.EventHandler(mi_Click);
			cms.Items.Add(miSetColor);
			miRemoveColor = new ToolStripMenuItem("Remove Custom Color");
			miRemoveColor.Click += new System.EventHandler(mi_Click);
			cms.Items.Add(miRemoveColor);
			for (; AtomIndex < ptable.InstanceSize(); AtomIndex++)
			{
				AtomicElement element = ptable.InstanceElementAt(AtomIndex);
				if (element != null)
				{
					// An element at row 0 and column 0 has no table position and is skipped.
					if (element.drow != 0 | element.dcol != 0)
					{
						Button b = new Button();
						b.ContextMenuStrip = cms;
						// Symbols longer than two characters get the 8-point font so they fit the
						// cell.
						if (element.symbol.Length > 2)
						{
							b.Font = smallFont;
						}
						else
						{
							b.Font = font;
						}
						b.Name = b.Text = element.symbol;
						b.Tag = element;
						// TabIndex follows the element index, so tabbing walks in index order.
						b.TabIndex = AtomIndex;
						Controls.Add(b);
						b.MouseEnter += new EventHandler(b_MouseEnter);
						b.MouseLeave += new EventHandler(b_MouseLeave);
						ht.Add(b, element);
						ColorButton(b, element);
					}
				}
			}
		}

		/// <summary>
		/// The menu is shared by every button, so on opening it stores the clicked button in both
		/// items' Tag for mi_Click to read. Remove Custom Color is enabled only when the element
		/// has a non-empty SymbolColor.
		/// </summary>
		private void cms_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Console.WriteLine("Opening");
			ContextMenuStrip srcCms = sender as ContextMenuStrip;
			Button btn = srcCms.SourceControl as Button;
			this.miSetColor.Tag = miRemoveColor.Tag = btn;
			if (((AtomicElement)srcCms.SourceControl.Tag).SymbolColor == Color.Empty)
			{
				miRemoveColor.Enabled = false;
			}
			else
			{
				miRemoveColor.Enabled = true;
			}
		}

		/// <summary>
		/// Tells set from remove by comparing the sender with miSetColor; removal passes
		/// Color.Empty to the editor's SetAtomColor.
		/// </summary>
		private void mi_Click(object sender, EventArgs e)
		{
			Button b = ((ToolStripMenuItem)sender).Tag as Button;
			AtomicElement ae = b.Tag as AtomicElement;
			if (sender == miSetColor)
			{
				editor.SetAtomColor(ae);
			}
			else
			{
				editor.SetAtomColor(Color.Empty, ae);
			}
		}

		/// <summary>
		/// Applies only non-empty colors, so an element without a custom color keeps the button's
		/// default foreground and background.
		/// </summary>
		private void ColorButton(Button b, AtomicElement atomicelement)
		{
			if (atomicelement.SymbolColor != Color.Empty)
			{
				b.ForeColor = atomicelement.SymbolColor;
			}
			if (atomicelement.BackColor != Color.Empty)
			{
				b.BackColor = atomicelement.BackColor;
			}
		}

		private void b_MouseLeave(object sender, EventArgs e)
		{
			if (AtomPropertiesLabel1 != null)
			{
				AtomPropertiesLabel1.Text = string.Empty;
			}
			if (AtomPropertiesLabel2 != null)
			{
				AtomPropertiesLabel2.Text = string.Empty;
			}
			if (AtomPropertiesLabel3 != null)
			{
				AtomPropertiesLabel3.Text = string.Empty;
			}
		}

		/// <summary>
		/// Shows the hovered element's atomic number, symbol and mass; b_MouseLeave blanks the same
		/// three labels.
		/// </summary>
		private void b_MouseEnter(object sender, EventArgs e)
		{
			Button b = sender as Button;
			AtomicElement ae = b.Tag as AtomicElement;
			if (AtomPropertiesLabel1 != null)
			{
				AtomPropertiesLabel1.Text = ae.AtomicNumber.ToString();
			}
			if (AtomPropertiesLabel2 != null)
			{
				AtomPropertiesLabel2.Text = ae.symbol;
			}
			if (AtomPropertiesLabel3 != null)
			{
				AtomPropertiesLabel3.Text = ae.mass.ToString();
			}

		}

		/// <summary>
		/// Splits the control into ncol + 1 columns and nrow + 1 rows. Example: if Width were 600
		/// and ncol + 1 were 20, dx would be 30 and an element in dcol 3 would sit at x = 90. The
		/// labels start at column 8, one per row in rows 0 to 2, each two cells wide.
		/// </summary>
		private void PeriodicTableControl_Layout(object sender, LayoutEventArgs e)
		{
			double dx = this.Width / (AtomicElement.ncol + 1);
			double dy = this.Height / (AtomicElement.nrow + 1);
			AtomPropertiesLabel1.Location = new Point((int)(dx * 8), (int)(dy * 0.0));
			AtomPropertiesLabel2.Location = new Point((int)(dx * 8), (int)(dy * 1));
			AtomPropertiesLabel3.Location = new Point((int)(dx * 8), (int)(dy * 2));
			AtomPropertiesLabel1.Height = AtomPropertiesLabel2.Height = AtomPropertiesLabel3.Height = (int)dy;
			AtomPropertiesLabel1.Width = AtomPropertiesLabel2.Width = AtomPropertiesLabel3.Width = (int)dx * 2;
			foreach (DictionaryEntry de in ht)
			{
				Button b = (Button)de.Key; AtomicElement ae = (AtomicElement)de.Value;
				b.Width = (int)dx;
				b.Height = (int)dy;
				// Rows are flipped: y = dy * (nrow - drow), so drow equal to nrow lands on the top
				// row and drow 0 on the bottom row.
				b.Location = new Point((int)(dx * ae.dcol), (int)(dy * (AtomicElement.nrow - ae.drow)));
			}
		}
		/// <summary>
		/// Hooks Layout, so every resize re-places the labels and buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "PeriodicTableControl";
			this.Size = new Size(550, 300);
			this.Layout += new LayoutEventHandler(this.PeriodicTableControl_Layout);
		}

		protected override void Dispose(bool disposing)
		{
			if ((disposing && this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
	
	//-:cnd:noedit
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PeriodicTableDialog : PropertiesDialog
	{
		/// <summary>
		/// True for Allow, false for Prohibit; it matters only when singleSelection is false.
		/// </summary>
		private bool selectAllowed = false;
		public AtomicElement Selection = null;
		private bool singleSelection = true;
		internal PeriodicTableControl periodicTableControl;
		/// <summary>
		/// Elements chosen in Allow or Prohibit mode; the Selections setter never leaves this null.
		/// </summary>
		private ArrayList selections = new ArrayList();
		private Container components;
		private GroupBox groupBox1;
		private Panel southpanel;
		private RadioButton ButtonSetAtomType;
		private RadioButton ButtonAllow;
		private RadioButton ButtonProhibit;
		private Panel panel1;
		private Button OK;
		private Button Cancel;
		private ExtendedPeriodicTableControl extendedPeriodicTable;
		private CheckBox checkBoxExpanded;
		private Panel SelectionPanel;
		internal EditorModule Editor;

		/// <summary>
		/// Setting true also selects the Set Atom Type radio button; setting false changes only the
		/// flag.
		/// </summary>
		public bool SingleSelection
		{
			get
			{
				return this.singleSelection;
			}
			set
			{
				if (value)
				{
					this.ButtonSetAtomType.Select();
					this.singleSelection = value;
				}
				else
				{
					this.singleSelection = false;
				}
			}
		}

		/// <summary>
		/// Selects the matching radio button and always switches to multiple selection.
		/// </summary>
		public bool SelectAllowed
		{
			get
			{
				return selectAllowed;
			}
			set
			{
				if (value)
					ButtonAllow.Select();
				else
					ButtonProhibit.Select();
				selectAllowed = value;
				SingleSelection = false;
			}
		}

		/// <summary>
		/// Null becomes an empty list. Buttons in both tables whose element is in the list are
		/// painted ControlDark and the rest Control, which is the state b_Click reads when
		/// toggling. The list is stored by reference, so later clicks change the caller's
		/// ArrayList.
		/// </summary>
		public ArrayList Selections
		{
			get
			{
				return this.selections;
			}
			set
			{
				if (value == null)
				{
					value = new ArrayList();
				}
				this.selections = value;
				IEnumerator enu = this.periodicTableControl.Controls.GetEnumerator();
				while (enu.MoveNext())
				{
					if (enu.Current is Button)
					{
						Button b = (Button)enu.Current;
						AtomicElement ae = (AtomicElement)b.Tag;
						if (this.selections.Contains(ae))
						{
							b.BackColor = SystemColors.ControlDark;
						}
						else
						{
							b.BackColor = SystemColors.Control;
						}
					}
				}
				enu = this.extendedPeriodicTable.Controls.GetEnumerator();
				while (enu.MoveNext())
				{
					if (enu.Current is Button)
					{
						Button b = (Button)enu.Current;
						AtomicElement ae = (AtomicElement)b.Tag;
						if (this.selections.Contains(ae))
						{
							b.BackColor = SystemColors.ControlDark;
						}
						else
						{
							b.BackColor = SystemColors.Control;
						}
					}
				}
			}
		}

		/// <summary>
		/// Resets the main table's buttons, then assigning null empties the list and repaints both
		/// tables.
		/// </summary>
		public void ClearSelections()
		{
			IEnumerator enu = this.periodicTableControl.Controls.GetEnumerator();
			while (enu.MoveNext())
			{
				if (enu.Current is Button)
				{
					Button b = (Button)enu.Current;
					b.BackColor = SystemColors.Control;
				}
			}
			this.Selections = null;
		}

		/// <summary>
		/// The getter lists symbols in selection order. The setter looks each symbol up in the
		/// PTable and drops any whose element comes back null; null input clears the selection.
		/// </summary>
		public ArrayList SelectionsStrings
		{
			get
			{
				ArrayList ret = new ArrayList(this.Selections.Count);
				IEnumerator enu = this.Selections.GetEnumerator();
				while (enu.MoveNext())
				{
					AtomicElement ae = (AtomicElement)enu.Current;
					ret.Add(ae.symbol);
				}
				return ret;
			}
			set
			{
				ArrayList newSelections = null;
				if (value != null)
				{
					newSelections = new ArrayList(value.Count);
					IEnumerator enu = value.GetEnumerator();
					while (enu.MoveNext())
					{
						string sym = (string)enu.Current;
						PTable ptable = this.periodicTableControl.Editor.EditorModulePtable;
						int atomType = ptable.InstanceGetAtomTypeFromSymbol(sym);
						AtomicElement ae = ptable.InstanceElementAt(atomType);
						if (ae != null)
						{
							newSelections.Add(ae);
						}
					}
				}
				Selections = newSelections;
			}
		}

		/// <summary>
		/// Example: with Prohibit checked and elements C then N selected, the result is NOT[C,N];
		/// with Allow checked and nothing selected it is [].
		/// </summary>
		public string SelectionsSymbol
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if (this.ButtonProhibit.Checked)
				{
					sb.Append("NOT");
				}
				sb.Append("[");
				IEnumerator enu = this.Selections.GetEnumerator();
				// The comma is appended only between items, so no trailing comma appears.
				if (enu.MoveNext())
				{
					while (true)
					{
						AtomicElement ae = (AtomicElement)enu.Current;
						sb.Append(ae.symbol);
						if (!enu.MoveNext())
						{
							break;
						}
						sb.Append(",");
					}
				}
				sb.Append("]");
				return sb.ToString();
			}
		}

		private void DoOK(object sender, EventArgs e)
		{
		}


		/// <summary>
		/// Editor is set before InitializeComponent because both table controls are built there
		/// with it. Click handlers are attached afterwards, once the tables have created their
		/// buttons. A stored flag that parses as true checks the box, which raises CheckedChanged
		/// to show the extended table and grow the dialog.
		/// </summary>
		public PeriodicTableDialog(System.Windows.Forms.Form owner, string title, EditorModule e)
			: base(owner, title)
		{
			this.Editor = e;
			this.InitializeComponent();
			this.periodicTableControl.Editor = e;
			Height += extendedPeriodicTable.Height - 32;
			EventHandler ee = new EventHandler(this.b_Click);
			this.addListeners(periodicTableControl.Controls, ee);
			this.addListeners(extendedPeriodicTable.Controls, ee);
			string str = DrawUtil.GetUserKey(ExpandedBoxKey);
			if ((str != null) && Boolean.Parse(str))
			{
				this.checkBoxExpanded.Checked = true;
			}
		}

		/// <summary>
		/// Only direct Button children get the handler; labels and other controls are skipped.
		/// </summary>
		private void addListeners(System.Windows.Forms.Control.ControlCollection cc, EventHandler ee)
		{
			IEnumerator enu = cc.GetEnumerator();
			while (enu.MoveNext())
			{
				Button b = enu.Current as Button;
				if (b != null)
				{
					b.Click += ee;
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if ((disposing && this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.southpanel = new System.Windows.Forms.Panel();
			this.SelectionPanel = new System.Windows.Forms.Panel();
			this.groupBox1 = new GroupBox();
			this.checkBoxExpanded = new CheckBox();
			this.ButtonProhibit = new RadioButton();
			this.ButtonAllow = new RadioButton();
			this.ButtonSetAtomType = new RadioButton();
			this.panel1 = new Panel();
			this.Cancel = new Button();
			this.OK = new Button();
			this.extendedPeriodicTable = new ExtendedPeriodicTableControl(Editor);
			this.periodicTableControl = new PeriodicTableControl(Editor);
			this.southpanel.SuspendLayout();
			this.SelectionPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// southpanel
			// 
			this.southpanel.Controls.Add(this.SelectionPanel);
			this.southpanel.Location = new System.Drawing.Point(4, 0);
			this.southpanel.Margin = new System.Windows.Forms.Padding(0);
			this.southpanel.Name = "southpanel";
			this.southpanel.Size = new System.Drawing.Size(602, 111);
			this.southpanel.TabIndex = 2;
			// 
			// SelectionPanel
			// 
			this.SelectionPanel.Controls.Add(this.groupBox1);
			this.SelectionPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.SelectionPanel.Location = new System.Drawing.Point(0, 0);
			this.SelectionPanel.Name = "SelectionPanel";
			this.SelectionPanel.Size = new System.Drawing.Size(602, 111);
			this.SelectionPanel.TabIndex = 4;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkBoxExpanded);
			this.groupBox1.Controls.Add(this.ButtonProhibit);
			this.groupBox1.Controls.Add(this.ButtonAllow);
			this.groupBox1.Controls.Add(this.ButtonSetAtomType);
			this.groupBox1.Location = new System.Drawing.Point(4, 4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(595, 92);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// checkBoxExpanded
			// 
			this.checkBoxExpanded.Location = new System.Drawing.Point(356, 19);
			this.checkBoxExpanded.Name = "checkBoxExpanded";
			this.checkBoxExpanded.Size = new System.Drawing.Size(170, 24);
			this.checkBoxExpanded.TabIndex = 3;
			this.checkBoxExpanded.Text = "Show &Extended Table";
			this.checkBoxExpanded.CheckedChanged += new System.EventHandler(this.checkBoxExpanded_CheckedChanged);
			// 
			// ButtonProhibit
			// 
			this.ButtonProhibit.Location = new System.Drawing.Point(10, 64);
			this.ButtonProhibit.Name = "ButtonProhibit";
			this.ButtonProhibit.Size = new System.Drawing.Size(208, 24);
			this.ButtonProhibit.TabIndex = 2;
			this.ButtonProhibit.Text = "&Prohibit Selected Atoms";
			this.ButtonProhibit.Click += new System.EventHandler(this.ChangeSelectionType);
			// 
			// ButtonAllow
			// 
			this.ButtonAllow.Location = new System.Drawing.Point(10, 40);
			this.ButtonAllow.Name = "ButtonAllow";
			this.ButtonAllow.Size = new System.Drawing.Size(208, 24);
			this.ButtonAllow.TabIndex = 1;
			this.ButtonAllow.Text = "&Allow Selected Atoms";
			this.ButtonAllow.Click += new System.EventHandler(this.ChangeSelectionType);
			// 
			// ButtonSetAtomType
			// 
			this.ButtonSetAtomType.Checked = true;
			this.ButtonSetAtomType.Location = new System.Drawing.Point(10, 16);
			this.ButtonSetAtomType.Name = "ButtonSetAtomType";
			this.ButtonSetAtomType.Size = new System.Drawing.Size(208, 24);
			this.ButtonSetAtomType.TabIndex = 0;
			this.ButtonSetAtomType.TabStop = true;
			this.ButtonSetAtomType.Text = "&Set Atom Type";
			this.ButtonSetAtomType.Click += new System.EventHandler(this.ChangeSelectionType);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.Cancel);
			this.panel1.Controls.Add(this.OK);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 334);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(612, 40);
			this.panel1.TabIndex = 5;
			// 
			// Cancel
			// 
			this.Cancel.BackColor = System.Drawing.SystemColors.Control;
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Location = new System.Drawing.Point(294, 8);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new System.Drawing.Size(75, 23);
			this.Cancel.TabIndex = 1;
			this.Cancel.Text = "&Cancel";
			this.Cancel.UseVisualStyleBackColor = false;
			this.Cancel.Click += new System.EventHandler(this.DoCancel);
			// 
			// OK
			// 
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(211, 8);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(76, 23);
			this.OK.TabIndex = 0;
			this.OK.Text = "&OK";
			this.OK.Click += new System.EventHandler(this.DoOK);
			// 
			// extendedPeriodicTable
			// 
			this.extendedPeriodicTable.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.extendedPeriodicTable.Location = new System.Drawing.Point(8, 309);
			this.extendedPeriodicTable.Name = "extendedPeriodicTable";
			this.extendedPeriodicTable.Size = new System.Drawing.Size(598, 23);
			this.extendedPeriodicTable.TabIndex = 3;
			this.extendedPeriodicTable.Visible = false;
			// 
			// periodicTableControl
			// 
			this.periodicTableControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right));
			this.periodicTableControl.Location = new System.Drawing.Point(8, 114);
			this.periodicTableControl.Name = "periodicTableControl1";
			this.periodicTableControl.Size = new System.Drawing.Size(606, 190);
			this.periodicTableControl.TabIndex = 4;
			// 
			// PeriodicTableDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(612, 374);
			this.Controls.Add(this.periodicTableControl);
			this.Controls.Add(this.southpanel);
			this.Controls.Add(this.extendedPeriodicTable);
			this.Controls.Add(this.panel1);
			this.Name = "PeriodicTableDialog";
			this.Text = "Periodic Table";
			this.southpanel.ResumeLayout(false);
			this.SelectionPanel.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Clears both results; the Cancel button's DialogResult then closes the dialog with
		/// Cancel.
		/// </summary>
		private void DoCancel(object sender, EventArgs e)
		{
			this.Selection = null;
			this.Selections = null;
		}

		/// <summary>
		/// Switching to Set Atom Type clears all selections. Switching between Allow and Prohibit
		/// keeps current selections and flips only selectAllowed, while SelectionsSymbol reads the
		/// Prohibit radio button directly.
		/// </summary>
		private void ChangeSelectionType(object sender, EventArgs e)
		{
			if (sender == ButtonSetAtomType)
			{
				ClearSelections();
				this.singleSelection = true;
			}
			else if (sender == ButtonAllow)
			{
				this.singleSelection = false;
				this.selectAllowed = true;
			}
			else if (sender == ButtonProhibit)
			{
				this.singleSelection = false;
				this.selectAllowed = false;
			}
		}

		/// <summary>
		/// Shows or hides the extended table, grows or shrinks the dialog by its height, then
		/// stores "True" or "False" under ExpandedBoxKey for the next dialog to read.
		/// </summary>
		private void checkBoxExpanded_CheckedChanged(object sender, System.EventArgs e)
		{
			if (checkBoxExpanded.Checked)
			{
				extendedPeriodicTable.Visible = true;
				Height += extendedPeriodicTable.Height;
			}
			else
			{
				extendedPeriodicTable.Visible = false;
				Height -= extendedPeriodicTable.Height;
			}
			DrawUtil.SetUserKey(ExpandedBoxKey, checkBoxExpanded.Checked.ToString());
		}

		// Member data
		private const String ExpandedBoxKey = "DisplayExpandedPeriodicTable";

		/// <summary>
		/// In single mode a click stores the element and sets DialogResult to OK, which closes a
		/// modal dialog. In multiple mode the BackColor decides the toggle: Control means
		/// unselected, so the button is darkened and the element added; any other color lightens it
		/// and removes the element.
		/// </summary>
		private void b_Click(object sender, System.EventArgs e)
		{
			Button b = (Button)sender;
			AtomicElement ae = (AtomicElement)b.Tag;
			if (ae != null)
			{
				if (this.SingleSelection)
				{
					this.Selection = ae;
					this.DialogResult = DialogResult.OK;
				}
				else
				{
					this.Selection = null;
					if (b.BackColor == SystemColors.Control)
					{
						b.BackColor = SystemColors.ControlDark;
						this.Selections.Add(ae);
					}
					else
					{
						b.BackColor = SystemColors.Control;
						this.Selections.Remove(ae);
					}
				}
			}
		}

	}
	
}
