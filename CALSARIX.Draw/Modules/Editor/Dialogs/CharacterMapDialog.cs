using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Very uncommon-quality version of 'Char char map dialog'...
	/// Warning: Because of existing the next problem with some applications/controls...
	/// ...we don't follow DRY principles and create some very similar things.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CharacterMapDialog : Form
	{
		public struct Character
		{
			public string val;
			public string font;
			public float fsize;
			public FontStyle fstyle;
		}

		// State fields and enums.
		private enum STATE { FULL = 1, PURE = 0 };

		private STATE currentState = STATE.FULL;

		// general form elements
		private Panel symbolspanel;

		private ComboBox fontcombobox;

		private Button hidesymbols;

		private RecentSymbolsQueue recentpanel;

		private Panel purepanel;

		public string CurrentSymbol { get { return currentSymbol; } }

		public Font CurrentFont { get { return currentFont; } }

		public static string DIALOG_NAME = "Insert Symbol";

		private ArrayList symbols = new ArrayList();

		private static string[] statetext = { ">>", "<<" };

		private static int GAP = 5;

		// Disposable resources.
		private Font curSymbolLabelFontRef;
		private Label curSymbolLabel;
		private Label curSymbolCode;

		// cynamiczna zmiana rozmiaru
		private Size FullSize;

		// event indicating that one of boxes is clicked and other classes can
		// read the current font and symbol that user wants to choose
		public EventHandler symbolClick;

		private string currentSymbol;

		private Font currentFont;

		private Container components;


		// Method which change the state of the dialog
		private void ChangeState()
		{
			if (currentState == STATE.FULL)
			{
				currentState = STATE.PURE;
			}
			else
			{
				currentState = STATE.FULL;
			}
			// The enum values double as indexes, so FULL (1) shows "<<" and PURE (0) shows ">>".
			hidesymbols.Text = statetext[(int)currentState];
			if (currentState == STATE.PURE)
			{
				fontcombobox.Visible = false;
				symbolspanel.Visible = false;
				// The collapsed dialog is exactly the size of the recent-symbols strip.
				ClientSize = purepanel.Size;
			}
			else
			{
				fontcombobox.Visible = true;
				symbolspanel.Visible = true;
				ClientSize = FullSize;
			}
			return;
		}

		/// <summary>
		/// Construct Panel component with clicked symbol.
		/// </summary>
		public CharacterMapDialog()
		{
			InitializeComponent();
			Text = Name = DIALOG_NAME;
			// This is hooked before any preview font is assigned, so every font later set on the
			// preview label is tracked and disposed on replacement.
			curSymbolLabel.FontChanged += new EventHandler(curSymbolLabel_FontChanged);

			// This captures the full layout size set in InitializeComponent, so a later collapse
			// can restore it.
			FullSize = ClientSize;
			fontcombobox.SelectedIndexChanged += new EventHandler(fontcombobox_SelectedIndexChanged);
			hidesymbols.Click += new EventHandler(hidesymbols_Click);
			// There is one cell per code 0 to 255, in code order.
			for (int i = 0; i < 256; i++)
			{
				symbols.Add(((char)i).ToString());
			}
			int cur = 0;
			int boxTop = 0;
			// Cells are 20 px wide but overlap by 1 px, so the step is 19. Example: the panel is
			// 305 px wide, so 305 / 20 = 15 cells per row and the row wraps at 15 * 19 = 285. 256
			// cells make 17 full rows and a row with 1 cell.
			int boxesInRow = symbolspanel.Size.Width / 20;
			// These handlers are stored before any recent symbol is added, because AddSymbol
			// copies them onto each new recent cell.
			recentpanel.onClickHandler += new EventHandler(newBox_Click);
			recentpanel.onSymbolSelection += new SymbolLabel.SymbolSelectionHandler(newBox_SymbolSelection);
			foreach (string str in symbols)
			{
				SymbolLabel box = new SymbolLabel();
				box.Left = cur;
				box.Top = boxTop;
				box.Text = str;
				setHandlers(box);
				symbolspanel.Controls.Add(box);
				cur = cur + box.Width - 1;
				if (cur >= boxesInRow * (box.Width - 1))
				{
					boxTop = boxTop + box.Height - 1;
					cur = 0;
				}
			}
			// Every cell gets the font selected in the combo box before the dialog is shown.
			this.UpdateFont();
		}

		/// <summary>
		/// Set mouse events and event handlers for simbollabel.
		/// </summary>
		/// <param name="to"> Simbollabel c component. </param>
		private void setHandlers(SymbolLabel to)
		{
			// Removing before adding keeps one subscription even if this runs twice for the same
			// label.
			to.Click -= new EventHandler(newBox_Click);
			to.SymbolSelection -= new SymbolLabel.SymbolSelectionHandler(newBox_SymbolSelection);
			to.Click += new EventHandler(newBox_Click);
			to.SymbolSelection += new SymbolLabel.SymbolSelectionHandler(newBox_SymbolSelection);
		}

		/// <summary>
		/// " 'Dirty but clean' back door method ".
		/// Enables or disables the symbol panels.
		/// </summary>
		public void EnableSymbolControls(bool enable)
		{
			this.recentpanel.Enabled = enable;
			this.symbolspanel.Enabled = enable;
			return;
		}

		protected override void Dispose(bool disposing)
		{
			// For instances with resources.
			if (disposing)
			{
				// The preview label's current font is owned by this dialog through
				// curSymbolLabel_FontChanged.
				if (curSymbolLabelFontRef != null)
					curSymbolLabelFontRef.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Setuping components.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// Float panel and its nested components - UPPER PART OF THE DIALOG.
			//
			this.symbolspanel = new System.Windows.Forms.Panel();
			this.fontcombobox = new ComboBox();
			this.hidesymbols = new Button();
			this.recentpanel = new RecentSymbolsQueue(10);
			this.purepanel = new Panel();
			this.purepanel.SuspendLayout();
			this.SuspendLayout();
			this.curSymbolLabel = new Label();
			this.curSymbolCode = new Label();

			//
			// dialog
			//
			this.ShowInTaskbar = false;
			this.Layout += new LayoutEventHandler(this.CharacterMapDialog_Layout);

			//
			// symbolspanel
			//
			this.symbolspanel.Location = new System.Drawing.Point(8, 72);
			this.symbolspanel.Name = "symbolspanel";
			this.symbolspanel.Size = new System.Drawing.Size((20 * 15) + 5, (20 * 15) + 5);
			this.symbolspanel.TabIndex = 1;

			//
			// fontcombobox
			//
			this.fontcombobox.Location = new Point(8, 40);
			this.fontcombobox.Name = "fontcombobox";
			this.fontcombobox.Size = new Size(160, 21);
			this.fontcombobox.TabIndex = 2;
			FontFamily[] fonts = System.Drawing.FontFamily.Families;
			this.fontcombobox.Items.Clear();
			this.fontcombobox.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (FontFamily f in fonts)
			{
				this.fontcombobox.Items.Add(f.Name);
			}
			this.fontcombobox.SelectedItem = "Symbol";
			if (this.fontcombobox.SelectedIndex < 0 && this.fontcombobox.Items.Count > 0)
			{
				this.fontcombobox.SelectedIndex = 0;
			}

			//
			// hidesymbols
			//
			this.hidesymbols.Location = new Point(0, 0);
			this.hidesymbols.Name = "hidesymbols";
			this.hidesymbols.Size = new Size(28, 24);
			this.hidesymbols.TabIndex = 3;
			this.hidesymbols.Text = statetext[1];

			//
			// CurrentSymbolCode
			//
			this.curSymbolCode.Location = new Point(176, 40);
			this.curSymbolCode.Name = "CurrentSymbolCode";
			this.curSymbolCode.Size = new Size(64, 21);
			this.curSymbolCode.Text = String.Empty;
			this.curSymbolCode.TextAlign = ContentAlignment.MiddleCenter;

			//
			// CurrentSymbol
			//
			this.curSymbolLabel.Location = new Point(248, 8);
			this.curSymbolLabel.Name = "CurrentSymbolCode";
			this.curSymbolLabel.Size = new Size(64, 64);
			this.curSymbolLabel.Text = String.Empty;
			this.curSymbolLabel.TextAlign = ContentAlignment.MiddleCenter;

			//
			// recentpanel
			//
			this.recentpanel.Location = new System.Drawing.Point(hidesymbols.Width + GAP, 0);
			this.recentpanel.Name = "recentpanel";
			this.recentpanel.Size = new System.Drawing.Size((19 * this.recentpanel.getSize()) + 1, 20);
			this.recentpanel.TabIndex = 4;

			//
			// purepanel - the UPPER PART OF THE DIALOG
			//
			this.purepanel.Controls.Add(this.hidesymbols);
			this.purepanel.Controls.Add(this.recentpanel);
			this.purepanel.Location = new Point(0, 0);
			this.purepanel.Name = "purepanel";
			this.purepanel.Size = new Size(hidesymbols.Width + recentpanel.Width + 3 * GAP, Math.Max(hidesymbols.Height, recentpanel.Height) + 2 * GAP);
			this.purepanel.TabIndex = 5;


			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size((20 * 15) + 5, 386);
			this.Controls.Add(this.purepanel);
			this.Controls.Add(this.fontcombobox);
			this.Controls.Add(this.symbolspanel);
			this.Controls.Add(this.curSymbolLabel);
			this.Controls.Add(this.curSymbolCode);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.purepanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Method which handle 'simplify or extend dialog' button and invoke 'ChangeState' method.
		/// </summary>
		private void hidesymbols_Click(object sender, EventArgs e)
		{
			this.ChangeState();
		}

		/// <summary>
		/// Local duplicate for some safety purposes.
		/// </summary>
		public static Font createFont(string name, int size)
		{
			// The constructor throws ArgumentException for a family name that isn't installed.
			FontFamily fnf = new FontFamily(name);
			Font font = null;
			// The first available style is tried in the order Regular, Italic, Bold. If none of
			// them is available, null is returned.
			if (fnf.IsStyleAvailable(FontStyle.Regular))
			{
				font = new Font(name, size, FontStyle.Regular);
			}
			else if (fnf.IsStyleAvailable(FontStyle.Italic))
			{
				font = new Font(name, size, FontStyle.Italic);
			}
			else if (fnf.IsStyleAvailable(FontStyle.Bold))
			{
				font = new Font(name, size, FontStyle.Bold);
			}
			fnf.Dispose();
			return font;
		}


		/// <summary>
		/// Method which update font for all controls.
		/// </summary>
		private void UpdateFont()
		{
			IEnumerator symbolpanels = symbolspanel.Controls.GetEnumerator();
			// All cells receive this one Font instance.
			Font newFont = createFont(fontcombobox.SelectedItem as string, SymbolLabel.REQUIREDFONTSIZE); // Hard-coded size; sorry...
			while (symbolpanels.MoveNext())
			{
				((SymbolLabel)symbolpanels.Current).Font = newFont;
			}
			symbolspanel.Update();
		}

		/// <summary>
		/// Get recently used symbols from RecentSymbolsQueue.
		/// </summary>
		public Character[] GetRecentUsedSymbols()
		{
			int symbolsCount = recentpanel.getSymbolsCount();
			Character[] symbols = new Character[symbolsCount];
			if (symbolsCount > 0)
			{
				IEnumerator symbolspanels = recentpanel.Controls.GetEnumerator();
				// j counts down, so the controls are stored in reverse collection order.
				int j = symbolsCount;
				while (symbolspanels.MoveNext())
				{
					j--;
					symbols[j].val = ((SymbolLabel)symbolspanels.Current).Text;
					symbols[j].fsize = ((SymbolLabel)symbolspanels.Current).Font.Size;
					symbols[j].font = ((SymbolLabel)symbolspanels.Current).Font.Name;
					symbols[j].fstyle = ((SymbolLabel)symbolspanels.Current).Font.Style;
				}
			}
			return symbols;
		}

		/// <summary>
		/// Allow to use recently used symbols in recentpanel from different class.
		/// </summary>
		public void SetRecentUsedSymbols(Character[] s)
		{
			// Each AddSymbol puts its symbol first, so the last array element ends up in front.
			// The order is reversed, matching the reversal in GetRecentUsedSymbols.
			for (int i = 0; i < s.Length; i++)
			{
				recentpanel.AddSymbol(s[i]);
			}
		}

		/// <summary>
		/// Handler which update font for all simbollabel controls.
		/// </summary>
		private void fontcombobox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateFont();
		}

		/// <summary>
		/// Handler which update current symbol and current font.
		/// </summary>
		private void newBox_Click(object sender, EventArgs e)
		{
			// The caller reads these through CurrentSymbol and CurrentFont in its symbolClick
			// handler, so they are set before the event is raised.
			currentFont = ((SymbolLabel)sender).Font;
			currentSymbol = ((SymbolLabel)sender).Text;
			Character curchar;
			curchar.val = ((SymbolLabel)sender).Text;
			curchar.font = ((SymbolLabel)sender).Font.Name;
			curchar.fsize = ((SymbolLabel)sender).Font.Size;
			curchar.fstyle = ((SymbolLabel)sender).Font.Style;
			// Adding a symbol already in the row moves it to the front instead of duplicating it.
			recentpanel.AddSymbol(curchar);
			recentpanel.Update();
			if (symbolClick != null)
			{
				symbolClick(this, e);
			}
		}

		/// <summary>
		/// Handler which update current tooltip symbol and current symbol code.
		/// </summary>
		private void newBox_SymbolSelection(SymbolLabel from, bool selection)
		{
			if (selection)
			{
				curSymbolCode.Text = "ALT-" + from.getTextCode();
				// The preview uses three times the cell size, that is 30.
				Font previewFont = createFont(from.Font.Name, SymbolLabel.REQUIREDFONTSIZE * 3);
				if (previewFont != null && previewFont.Equals(curSymbolLabel.Font))
					previewFont.Dispose();
				else
					curSymbolLabel.Font = previewFont;
				curSymbolLabel.Text = from.Text;
			}
			else
			{
				// When the pointer leaves a cell the preview is cleared, but its font is kept.
				curSymbolCode.Text = String.Empty;
				curSymbolLabel.Text = String.Empty;
			}
		}

		/// <summary>
		/// Change position of the controls when the state changes.
		/// </summary>
		private void CharacterMapDialog_Layout(object sender, LayoutEventArgs e)
		{
			purepanel.Location = new Point(GAP, GAP);
			fontcombobox.Location = new Point(GAP, GAP + purepanel.Height + GAP);
			curSymbolCode.Location = new Point(GAP + GAP + fontcombobox.Width, fontcombobox.Top);
			// This aligns against the outer form width, not ClientSize.
			curSymbolLabel.Location = new Point(Size.Width - GAP - curSymbolLabel.Width, GAP);
			symbolspanel.Location = new Point(GAP, fontcombobox.Bottom + GAP);
		}

		/// <summary>
		/// Handler which disposes the previous font of the preview label and keeps the new one.
		/// </summary>
		private void curSymbolLabel_FontChanged(object sender, EventArgs e)
		{
			if (curSymbolLabelFontRef != null)
				curSymbolLabelFontRef.Dispose();
			// Holding the font here lets the next change or Dispose free it.
			curSymbolLabelFontRef = curSymbolLabel.Font;
		}
	}
}
