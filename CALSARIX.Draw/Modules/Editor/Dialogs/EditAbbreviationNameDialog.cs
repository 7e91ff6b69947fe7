/*
 * Lets the user edit an abbreviation label in two synced forms: formatted rich text, and a plain
 * markup string of backslash tags, dotted Greek names and a ^ attachment marker. Each text box's
 * TextChanged handler rebuilds the other box, and the shared inUpdate flag stops the two handlers
 * from feeding each other. The Subscript, Superscript and Normal buttons set mode flags that
 * decide how digits and other characters are formatted when the markup is rebuilt from the rich
 * text. In create mode, OK and Save As Template pass the result to the abbreviation tool (or the
 * atom tool); in edit mode OK simply closes the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Modules.Editor.Tools;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	/// <summary>
	/// Dialog interface to edit text labels.
	/// </summary>
	public class EditAbbreviationNameDialog : Form
	{
		// Tags to indicate calsarix text formatting commands
		public static string SUB_TAG_BEGIN = @"\s";
		/// <summary>
		/// The backslash tags are matched literally at a markup position by
		/// MarkupTextBox_TextChanged and written back by NameRichTextBox_TextChanged; a tag opens a
		/// run that lasts until the next tag, and \n ends any sub or super run.
		/// </summary>
		public static string SUPER_TAG_BEGIN = @"\S";
		public static string NORMAL_TAG_BEGIN = @"\n";
		public static string ITALIC_TAG_BEGIN = @"\i";
		public static string BIG_TAG_BEGIN = @"\e";
		public static string SMALL_TAG_BEGIN = @"\r";

		private Label NameLabel;

		private System.ComponentModel.Container components;

		// Constants
		protected const string CREATE_TITLE = "Create chemical Template/Abbreviation";
		protected const string EDIT_TITLE = "Edit Abbreviation Name";
		protected const string EDIT_LABEL_TEXT = "Enter a name for the abbreviation:";
		protected const string CREATE_LABEL_TEXT = "Display abbreviation as:";
		protected const string LABEL_EXTRA_TEXT = "(Numbers are automatically subscripted unless you choose to display them with a different format)";
		protected const string CREATE_BUTTON_TEXT = "Apply";
		protected const string EDIT_BUTTON_TEXT   = "OK";

		private Button OkayButton;
		private Button CancelEditButton;
		private CheckBox DisplayMarkup;
		private RichTextBox NameRichTextBox;
		internal Button SaveAsTemplateButton;
		private TextBox MarkupTextBox;
		private Button SubscriptButton;
		private Button SuperscriptButton;
		private Button NormalButton;
		private Button PlaceAttachmentButton;
		private ComboBox GreekComboBox;

		/// <summary>
		/// Mode set by the last Subscript, Superscript or Normal click; NameRichTextBox_TextChanged
		/// reads it to decide whether digits are lowered and whether raised or lowered non-digits
		/// return to the baseline. All three are cleared when the rich text becomes empty.
		/// </summary>
		private bool _IsSubScript;
		private bool _IsSuperScript;
		private bool _IsNormal ;
		internal RadioButton MolfileRadioButton;
		internal RadioButton SketchRadioButton;

		private AtomAddingTool _atomtool = null;
		/// <summary>
		/// Set while one text box is rewritten from the other, so the TextChanged raised by that
		/// write does not translate straight back.
		/// </summary>
		private bool inUpdate = false;
		public AtomAddingTool AtomTool
		{
			get { return _atomtool; }
			set { _atomtool = value; }
		}
		
		// For superscript/subscript
		static int _alpha = GreekAlphabet.NameToUnicode("alpha")[0];
		static int _omega = GreekAlphabet.NameToUnicode("omega")[0];

		// Attachment string
		public static string ATTACHMENT_STRING = "^";
		/// <summary>
		/// ^ marks the attachment in the markup only; the rich text never shows it and stores it as
		/// an offset instead.
		/// </summary>
		public static char ATTACHMENT_CHAR = '^';

		protected int _attachOffset = -1;// If -1 then no attachment

		// Actual tool of creating abbreviation
		private NewAbbreviationTool _tool;
		private bool sequenceMode;
		/// <summary>
		/// Starts true, so the dialog acts as an editor until EditMode is set to false;
		/// OkayButton_Click acts only when it is false.
		/// </summary>
		protected bool _editMode = true;

		public EditAbbreviationNameDialog(string start)
		{
			// Must run first because assigning Markup writes to MarkupTextBox, whose TextChanged
			// handler fills the rich text box.
			InitializeComponent();
			if (start != null)
			{
				this.Markup = start;
			}
			// Initialize the Greek Letter Combo Box
			InitializeGreek();
		}

		public EditAbbreviationNameDialog(Form owner)
		{
			this.Owner = owner;
			InitializeComponent();
			// Initialize the Greek Letter Combo Box
			InitializeGreek();
			// Dialogs built this way default to the molfile option.
			MolfileRadioButton.Checked = true;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAbbreviationNameDialog));
            this.NameRichTextBox = new System.Windows.Forms.RichTextBox();
            this.NameLabel = new System.Windows.Forms.Label();
            this.OkayButton = new System.Windows.Forms.Button();
            this.CancelEditButton = new System.Windows.Forms.Button();
            this.DisplayMarkup = new System.Windows.Forms.CheckBox();
            this.SaveAsTemplateButton = new System.Windows.Forms.Button();
            this.MarkupTextBox = new System.Windows.Forms.TextBox();
            this.SubscriptButton = new System.Windows.Forms.Button();
            this.SuperscriptButton = new System.Windows.Forms.Button();
            this.NormalButton = new System.Windows.Forms.Button();
            this.PlaceAttachmentButton = new System.Windows.Forms.Button();
            this.GreekComboBox = new System.Windows.Forms.ComboBox();
            this.MolfileRadioButton = new System.Windows.Forms.RadioButton();
            this.SketchRadioButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // NameRichTextBox
            // 
            this.NameRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.NameRichTextBox.Location = new System.Drawing.Point(10, 37);
            this.NameRichTextBox.Multiline = false;
            this.NameRichTextBox.Name = "NameRichTextBox";
            this.NameRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Horizontal;
            this.NameRichTextBox.Size = new System.Drawing.Size(830, 37);
            this.NameRichTextBox.TabIndex = 0;
            this.NameRichTextBox.Text = "";
            this.NameRichTextBox.WordWrap = false;
            this.NameRichTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.NameRichTextBox_KeyDown);
            this.NameRichTextBox.TextChanged += new System.EventHandler(this.NameRichTextBox_TextChanged);
            // 
            // NameLabel
            // 
            this.NameLabel.Location = new System.Drawing.Point(14, 7);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(754, 26);
            this.NameLabel.TabIndex = 12;
            this.NameLabel.Text = "Display abbreviation as:           (Numbers are automatically subscripted unless you" +
    " choose to display them with a different format)";
            this.NameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // OkayButton
            // 
            this.OkayButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkayButton.Location = new System.Drawing.Point(526, 175);
            this.OkayButton.Name = "OkayButton";
            this.OkayButton.Size = new System.Drawing.Size(153, 28);
            this.OkayButton.TabIndex = 8;
            this.OkayButton.Text = "OK";
            this.OkayButton.Click += new System.EventHandler(this.OkayButton_Click);
            // 
            // CancelEditButton
            // 
            this.CancelEditButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelEditButton.Location = new System.Drawing.Point(686, 175);
            this.CancelEditButton.Name = "CancelEditButton";
            this.CancelEditButton.Size = new System.Drawing.Size(154, 28);
            this.CancelEditButton.TabIndex = 9;
            this.CancelEditButton.Text = "Cancel";
            // 
            // DisplayMarkup
            // 
            this.DisplayMarkup.Location = new System.Drawing.Point(13, 112);
            this.DisplayMarkup.Name = "DisplayMarkup";
            this.DisplayMarkup.Size = new System.Drawing.Size(298, 37);
            this.DisplayMarkup.TabIndex = 11;
            this.DisplayMarkup.Text = "Show CALSARIX ISIS/Draw markup";
            this.DisplayMarkup.CheckedChanged += new System.EventHandler(this.DisplayMarkup_CheckedChanged);
            // 
            // SaveAsTemplateButton
            // 
            this.SaveAsTemplateButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.SaveAsTemplateButton.Location = new System.Drawing.Point(18, 175);
            this.SaveAsTemplateButton.Name = "SaveAsTemplateButton";
            this.SaveAsTemplateButton.Size = new System.Drawing.Size(221, 28);
            this.SaveAsTemplateButton.TabIndex = 13;
            this.SaveAsTemplateButton.Text = "Apply and Save As Template";
            this.SaveAsTemplateButton.Visible = false;
            this.SaveAsTemplateButton.Click += new System.EventHandler(this.SaveAsTemplateButton_Click);
            // 
            // MarkupTextBox
            // 
            this.MarkupTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MarkupTextBox.Location = new System.Drawing.Point(13, 145);
            this.MarkupTextBox.Name = "MarkupTextBox";
            this.MarkupTextBox.Size = new System.Drawing.Size(827, 23);
            this.MarkupTextBox.TabIndex = 11;
            this.MarkupTextBox.TextChanged += new System.EventHandler(this.MarkupTextBox_TextChanged);
            // 
            // SubscriptButton
            // 
            this.SubscriptButton.Location = new System.Drawing.Point(197, 81);
            this.SubscriptButton.Name = "SubscriptButton";
            this.SubscriptButton.Size = new System.Drawing.Size(115, 27);
            this.SubscriptButton.TabIndex = 12;
            this.SubscriptButton.Text = "Subscript";
            this.SubscriptButton.Click += new System.EventHandler(this.SubscriptButton_Click);
            // 
            // SuperscriptButton
            // 
            this.SuperscriptButton.Location = new System.Drawing.Point(348, 81);
            this.SuperscriptButton.Name = "SuperscriptButton";
            this.SuperscriptButton.Size = new System.Drawing.Size(115, 27);
            this.SuperscriptButton.TabIndex = 13;
            this.SuperscriptButton.Text = "Superscript";
            this.SuperscriptButton.Click += new System.EventHandler(this.SuperscriptButton_Click);
            // 
            // NormalButton
            // 
            this.NormalButton.Location = new System.Drawing.Point(490, 81);
            this.NormalButton.Name = "NormalButton";
            this.NormalButton.Size = new System.Drawing.Size(115, 27);
            this.NormalButton.TabIndex = 14;
            this.NormalButton.Text = "Normal";
            this.NormalButton.Click += new System.EventHandler(this.NormalButton_Click);
            // 
            // PlaceAttachmentButton
            // 
            this.PlaceAttachmentButton.Location = new System.Drawing.Point(629, 81);
            this.PlaceAttachmentButton.Name = "PlaceAttachmentButton";
            this.PlaceAttachmentButton.Size = new System.Drawing.Size(211, 27);
            this.PlaceAttachmentButton.TabIndex = 15;
            this.PlaceAttachmentButton.Text = "Place Attachment";
            this.PlaceAttachmentButton.Click += new System.EventHandler(this.PlaceAttachmentButton_Click);
            // 
            // GreekComboBox
            // 
            this.GreekComboBox.Location = new System.Drawing.Point(10, 81);
            this.GreekComboBox.Name = "GreekComboBox";
            this.GreekComboBox.Size = new System.Drawing.Size(144, 24);
            this.GreekComboBox.TabIndex = 16;
            this.GreekComboBox.Text = "Greek";
            this.GreekComboBox.SelectedIndexChanged += new System.EventHandler(this.GreekComboBox_SelectedIndexChanged);
            // 
            // MolfileRadioButton
            // 
            this.MolfileRadioButton.AutoSize = true;
            this.MolfileRadioButton.Location = new System.Drawing.Point(247, 172);
            this.MolfileRadioButton.Name = "MolfileRadioButton";
            this.MolfileRadioButton.Size = new System.Drawing.Size(69, 21);
            this.MolfileRadioButton.TabIndex = 17;
            this.MolfileRadioButton.TabStop = true;
            this.MolfileRadioButton.Text = "molfile";
            this.MolfileRadioButton.UseVisualStyleBackColor = true;
            this.MolfileRadioButton.CheckedChanged += new System.EventHandler(this.MolfileRadioButton_CheckedChanged);
            // 
            // SketchRadioButton
            // 
            this.SketchRadioButton.AutoSize = true;
            this.SketchRadioButton.Location = new System.Drawing.Point(247, 192);
            this.SketchRadioButton.Name = "SketchRadioButton";
            this.SketchRadioButton.Size = new System.Drawing.Size(70, 21);
            this.SketchRadioButton.TabIndex = 18;
            this.SketchRadioButton.TabStop = true;
            this.SketchRadioButton.Text = "sketch";
            this.SketchRadioButton.UseVisualStyleBackColor = true;
            this.SketchRadioButton.CheckedChanged += new System.EventHandler(this.SketchRadioButton_CheckedChanged);
            // 
            // EditAbbreviationNameDialog
            // 
            this.AcceptButton = this.OkayButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.CancelButton = this.CancelEditButton;
            this.ClientSize = new System.Drawing.Size(846, 209);
            this.Controls.Add(this.SketchRadioButton);
            this.Controls.Add(this.MolfileRadioButton);
            this.Controls.Add(this.MarkupTextBox);
            this.Controls.Add(this.GreekComboBox);
            this.Controls.Add(this.SubscriptButton);
            this.Controls.Add(this.SuperscriptButton);
            this.Controls.Add(this.NormalButton);
            this.Controls.Add(this.PlaceAttachmentButton);
            this.Controls.Add(this.SaveAsTemplateButton);
            this.Controls.Add(this.DisplayMarkup);
            this.Controls.Add(this.CancelEditButton);
            this.Controls.Add(this.OkayButton);
            this.Controls.Add(this.NameLabel);
            this.Controls.Add(this.NameRichTextBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(864, 254);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(864, 254);
            this.Name = "EditAbbreviationNameDialog";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Edit Abbreviation Name";
            this.Activated += new System.EventHandler(this.EditAbbreviationNameDialog_Activated);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Initialize the Greek Combo Box in the Edit Abbreviation Name Dialog
		/// </summary>
		private void InitializeGreek()
		{
			// The two placeholder items at indices 0 and 1 are why
			// GreekComboBox_SelectedIndexChanged inserts only for indices above 1.
			string[] greek = GreekAlphabet.getAbbreviation();
			GreekComboBox.Items.Clear(); 
			GreekComboBox.Items.Add("Greek");
			GreekComboBox.Items.Add("-----");
			GreekComboBox.Items.AddRange(greek);
		}

		/// <summary>
		/// Subscript Button clicked 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SubscriptButton_Click(object sender, System.EventArgs e)
		{
			// A negative offset lowers the selection or the text typed next; the flags stop
			// NameRichTextBox_TextChanged from resetting lowered non-digits to the baseline.
			NameRichTextBox.SelectionCharOffset = -5;
			_IsSubScript = true;
			_IsSuperScript = false;
			_IsNormal = false;
			NameRichTextBox.Focus();
		}

		/// <summary>
		/// Superscript button is clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SuperscriptButton_Click(object sender, System.EventArgs e)
		{
			NameRichTextBox.SelectionCharOffset = 5;
			_IsSubScript = false;
			_IsSuperScript = true;
			_IsNormal = false;
			NameRichTextBox.Focus();
		}

		/// <summary>
		/// normal Text Button is clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NormalButton_Click(object sender, System.EventArgs e)
		{
			// Normal mode also stops baseline digits from being lowered, since that digit rule
			// applies only while _IsNormal is false.
			NameRichTextBox.SelectionCharOffset = 0;
			_IsSubScript = false;
			_IsSuperScript = false;
			_IsNormal = true;
			NameRichTextBox.Focus();
		}

		/// <summary>
		/// Attachment Place button is clicked
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PlaceAttachmentButton_Click(object sender, System.EventArgs e)
		{
			// Clicking where the attachment already sits removes it; anywhere else moves it there.
			// For example, offset 2 with the caret at 2 becomes -1.
			if (this.AttachmentOffset != NameRichTextBox.SelectionStart)
			{
				this.AttachmentOffset = NameRichTextBox.SelectionStart;
			}
			else
			{
				this.AttachmentOffset = -1;  // toggle the attachment point
			}
			// Regenerates the markup so the ^ appears or disappears at once; the handler ignores
			// its sender and arguments.
			NameRichTextBox_TextChanged( null, null);
			NameRichTextBox.Focus();
		}

		/// <summary>
		/// Display markup check changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DisplayMarkup_CheckedChanged(object sender, System.EventArgs e)
		{
			MarkupTextBox.Visible = DisplayMarkup.Checked;
		}
		/// <summary>
		/// Display markit Text when rich text is changed.
		/// </summary>
		public string Markup
		{
			get{ return MarkupTextBox.Text; }
			set {	MarkupTextBox.Text = value;  }
		}

		/// <summary>
		/// Display Rich Text when the text markup is changed
		/// </summary>
		public string NameRichText
		{
			get { return  NameRichTextBox.Text; }
			set {NameRichTextBox.Text = value; }
		}

		/// <summary>
		/// Display markup or rich text based on the value of DisplayMarkup button
		/// </summary>
		public bool MarkupVisible
		{
			get 
            {
                return DisplayMarkup.Checked;
            }
			set
			{
				DisplayMarkup.Checked = value;
			}
		}

		/// <summary>
		/// Markit text had changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MarkupTextBox_TextChanged(object sender, System.EventArgs e)
		{
			if (!inUpdate)
			{
				inUpdate = true;
				// The rich text is rebuilt from scratch on each markup edit, and the attachment is
				// found again from the ^.
				this.NameRichTextBox.Clear();
				AttachmentOffset = -1;
				string markup = "";
				bool sub_end = false;
				bool super_end = false;

				int markupStart = MarkupTextBox.SelectionStart;
				int markupLen = MarkupTextBox.SelectionLength;
				// k counts the characters written to the rich text, so the attachment
				// offset is a position in the rich text, not in the markup. For example, "AB^C"
				// gives offset 2.
				int k = 0 ;
				// Tags and ^ consume markup characters but add nothing to the rich text; each tag
				// branch moves j to the tag's last character so the loop's j++ lands after it.
				for ( int j = 0; j < MarkupTextBox.Text.Length; j++)
				{
					if (MarkupTextBox.Text[j].Equals(ATTACHMENT_CHAR))
					{
						AttachmentOffset = k;
					}
					// They may affect at the same start character
					else if ((MarkupTextBox.Text.IndexOf(SUB_TAG_BEGIN, j) == j) && (!sub_end))
					{
						// \s is recognised only while no subscript run is open; a repeated \s
						// falls through to the later branches. The offset set here applies to the
						// next text inserted through SelectedText.
						NameRichTextBox.SelectionCharOffset = -5 ;
						sub_end = true;
						j = j + SUB_TAG_BEGIN.Length - 1;
					}
					else if ((MarkupTextBox.Text.IndexOf(SUPER_TAG_BEGIN, j) == j) && (!super_end))
					{
						NameRichTextBox.SelectionCharOffset = 5 ;
						super_end = true;
						j = j + SUPER_TAG_BEGIN.Length - 1;
					}
					else if (MarkupTextBox.Text.IndexOf(NORMAL_TAG_BEGIN, j) == j) 
					{
						// Resets both run flags, so a later \s or \S is recognised again.
						NameRichTextBox.SelectionCharOffset = 0 ;
						sub_end = false;
						super_end = false;
						j = j + NORMAL_TAG_BEGIN.Length - 1;
					}
					else if (GreekAlphabet.FindGreekLetter(MarkupTextBox.Text, j) == j)
					{
						// Get rid of version number of greek characters and render them to greek characters
						string name = MarkupTextBox.Text.Substring(j+1, MarkupTextBox.Text.IndexOf(".", j+1) - j -1);
						// Example: for ".alpha." at j=0 the next dot is at 6, so name is "alpha"
						// (6-0-1 = 5 characters) and j becomes 6, the closing dot, which j++ then
						// skips. If no character comes back for the name, nothing is written for
						// this dot and parsing continues with the next character.
						string value= GreekAlphabet.NameToUnicode(name);
						if (value != null)
						{
							markup = markup + value;
							k = k + value.Length;
							j = j + name.Length+1;
						}
					}
					else
					{
						markup = markup + MarkupTextBox.Text[j].ToString();
						k++;
					}
					if (markup.Length > 0)
					{
						// Each piece is inserted at the caret with the offset set by the last tag,
						// which turns tags into formatting; clearing markup keeps each character
						// from being inserted twice.
						NameRichTextBox.SelectedText = markup;
						markup = "";
					}
				} 
				inUpdate = false;
			}

			// Disable the save as template button if there are subscripts/superscripts in affect
			SaveAsTemplateButton.Enabled = MarkupTextBox.Text.Equals(NameRichTextBox.Text);
		}
	
		/// <summary>
		/// Name rich text box text is changed
		///    Translate the text (rich text) to the markup form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NameRichTextBox_TextChanged(object sender, System.EventArgs e)
		{
			// Rebuilds the markup one character at a time from each character's offset, on every
			// edit and on direct calls after the attachment changes.
			if (!inUpdate)
			{
				inUpdate = true;
				string value = "";
				if (NameRichTextBox.Text.Length > 0)
				{
					bool sub_end = false;
					bool super_end = false;
					// The loop moves the selection onto each character, so the user's caret and
					// selection are saved here and restored after the loop.
					int selStart = NameRichTextBox.SelectionStart;
					int selLength = NameRichTextBox.SelectionLength;
					for (int j = 0; j < NameRichTextBox.Text.Length; j++)
					{
						NameRichTextBox.SelectionStart = j;
						NameRichTextBox.SelectionLength = 1;
						// The ^ goes before the character at the attachment offset, ahead of any
						// tag that character opens. For example, "CH3" with offset 2 and a lowered
						// 3 gives "CH^\s3".
						if (AttachmentOffset == j)
						{
							value = value + ATTACHMENT_STRING;
						}
					
						// Baseline digits are lowered unless Normal mode is on, so typing "CH3"
						// yields "CH\s3". Outside subscript and superscript mode, a raised or
						// lowered non-digit returns to the baseline.
						if (IsDigit(NameRichTextBox.Text[j]))
						{
							if ((NameRichTextBox.SelectionCharOffset == 0 )&&(!_IsNormal)) 
							{
								NameRichTextBox.SelectionCharOffset = -5;
							}
							else if ((NameRichTextBox.SelectionCharOffset == 0) && (_IsSuperScript) ) 
							{
								NameRichTextBox.SelectionCharOffset = 5;
							}
						}
						else if ((NameRichTextBox.SelectionCharOffset != 0 )
							&& (!_IsSubScript) && (!_IsSuperScript) )
						{
							NameRichTextBox.SelectionCharOffset = 0;
						}

						// Render the markups 
						if (NameRichTextBox.SelectionCharOffset == 0)
						{
							if (sub_end || super_end)
							{
								value = value + NORMAL_TAG_BEGIN;
							}
							sub_end = false;
							super_end = false;
						}
						else if (NameRichTextBox.SelectionCharOffset < 0)
						{
							if(!sub_end)
							{
								value = value + SUB_TAG_BEGIN;
							}
							sub_end = true;
							super_end = false;
						}
						else if (NameRichTextBox.SelectionCharOffset > 0)
						{
							if(!super_end)
							{
								value = value + SUPER_TAG_BEGIN;
							}
							super_end = true;
							sub_end = false;
						}

						// Render the greek letters
						if ((NameRichTextBox.Text[j] >= _alpha )&& (NameRichTextBox.Text[j] <= _omega))
						{	
							string greek_name = GreekAlphabet.UnicodeToName(NameRichTextBox.Text[j].ToString());
							if (greek_name != null)
							{
								value = value + "."+ greek_name + ".";
							}
							else 
							{
								value = value + NameRichTextBox.Text[j].ToString();
							}
						}
						else
						{
							value = value + NameRichTextBox.Text[j].ToString();
						}
					}
					// An attachment after the last character is handled here because the loop only
					// checks offsets below the length.
					if (AttachmentOffset == NameRichTextBox.Text.Length)
					{
						value = value + ATTACHMENT_STRING;
					}
					NameRichTextBox.SelectionStart = selStart;
					NameRichTextBox.SelectionLength = selLength;
				}
				else
				{
					// Emptying the text also clears the mode flags and the attachment, and the
					// markup becomes empty.
					_IsNormal = false;
					_IsSubScript = false;
					_IsSuperScript = false;
					this.AttachmentOffset = -1;
				}
				// This raises MarkupTextBox_TextChanged, which skips its rebuild because inUpdate
				// is still set but still updates the Save As Template button.
				MarkupTextBox.Text = value;
				inUpdate = false;
			}
		}
	
		/// <summary>
		/// Determine if current char is a digit
		/// </summary>
		/// <param name="selectedChar"></param>
		/// <returns></returns>
		private bool IsDigit(char selectedChar)
		{
			bool returnvalue = false;
			try
			{
				returnvalue = char.IsDigit(selectedChar);
			}
			catch
			{
			}
			return returnvalue;
		}
	
		/// <summary>
		/// Get the current attachment offset
		/// </summary>
		protected int AttachmentOffset
		{
			// Must call setter on Update event
			get {
				// An offset past the end of the rich text reads as -1; an offset equal to the
				// length is kept and means after the last character.
				if (_attachOffset > NameRichTextBox.Text.Length)
				{
					if (_attachOffset > NameRichTextBox.Text.Length)
					{
						_attachOffset = -1;
					}
					else
					{
						_attachOffset = NameRichTextBox.Text.Length - 1;
					}
				}
				return _attachOffset; 
			}
			set {_attachOffset = value;}
		}

		/// <summary>
		/// Rich Text box key press
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NameRichTextBoxKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Typing ^ moves the attachment to the caret instead of inserting the character, and
			// the markup is regenerated at once.
			if (e.KeyChar.Equals(ATTACHMENT_CHAR))
			{
				AttachmentOffset = NameRichTextBox.SelectionStart;
				this.NameRichTextBox_TextChanged(null, null);
				e.Handled = true;
			}
		}

		/// <summary>
		/// OK button for edit mode when user click on OK button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OkayButton_Click(object sender, System.EventArgs e) {
			// In create mode, non-empty markup goes to the abbreviation tool if one is set,
			// otherwise to the atom tool. In edit mode nothing happens here, and the button's OK
			// result closes the dialog.
			if (!_editMode) {
				if (MarkupTextBox.Text.Length > 0) {
					if (Tool != null) {
						Tool.Apply_Click(MarkupTextBox.Text, true);
					} else if (AtomTool != null) {
						AtomTool.Apply_Click(MarkupTextBox.Text, true);
					}
				}
				else {
					MessageBox.Show("Please enter name for the abbreviation", "Invalid Name");
					// Overrides the button's OK result so the dialog stays open.
					this.DialogResult = DialogResult.None;
				}
			}
		}
	
		/// <summary>
		///  Save as template button for create mode
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SaveAsTemplateButton_Click(object sender, EventArgs e) {
			// Uses the plain rich text, so Greek letters appear as Unicode characters rather than
			// dotted names; it must be non-empty and free of the listed characters.
			string name = NameRichTextBox.Text;
			string abbrevName = NameRichTextBox.Text;
			// set up illegal file name characters
			char[] illegalFileNameChars = "./\\|<>*?\":".ToCharArray();
			if ((name.Length > 0) && (name.IndexOfAny(illegalFileNameChars) <= -1)) {
				// When the selection's offset is 0 and the markup lacks \s or lacks \S, a normal
				// tag is appended to the abbreviation name passed on.
				if (NameRichTextBox.SelectionCharOffset == 0) {
					if ((!MarkupTextBox.Text.Contains(SUB_TAG_BEGIN)) || (!MarkupTextBox.Text.Contains(SUPER_TAG_BEGIN))) {
						abbrevName = NameRichTextBox.Text + NORMAL_TAG_BEGIN;
					}
				}
				// Passes the sketch button's state, so an unchecked sketch option means molfile.
				Tool.CreateTemplate_Click(name, abbrevName, true, SketchRadioButton.Checked);
			}
			else {
				MessageBox.Show(ResourceFormatter.GetString("Edit_BadTemplName"), "Invalid Name : " + name );
				NameRichTextBox.Focus();
				this.DialogResult = DialogResult.None;
			}

		}

		/// <summary>
		/// When user selects Greek Letter, then execute this..
		/// </summary>
		private void GreekComboBox_SelectedIndexChanged(object sender, EventArgs e) 
		{
			if (!inUpdate) 
			{
				// A real letter is inserted at the caret as Unicode, and the TextChanged it raises
				// writes the dotted markup.
				if (GreekComboBox.SelectedIndex > 1) 
				{
					string greek_name = null;
					inUpdate = true;
					greek_name = GreekComboBox.Items[GreekComboBox.SelectedIndex].ToString();
					inUpdate = false;
					if (greek_name != null && GreekAlphabet.IsGreekLetterName(greek_name)) 
					{
						string value = GreekAlphabet.NameToUnicode(greek_name);
						if (value != null) 
						{
							NameRichTextBox.SelectedText = value;
						}				
					}
				}
				// Snapping back to the placeholder lets the same letter be picked again; the event
				// this raises inserts nothing because index 0 is not above 1.
				GreekComboBox.SelectedIndex = 0;
			}
			NameRichTextBox.Focus();
		}

		/// <summary>
		/// handle key stroke
		///	Force to set selection font = NameRichTextBox's font, by doinng this, we can simulate php enable
		///	Direction key('left/right'), which the issue is caused by default behavior updating selectionFont by 
		///	KeyStroke.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NameRichTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) 
		{
			if (NameRichTextBox.SelectionFont != NameRichTextBox.Font)
			{
				NameRichTextBox.SelectionFont = NameRichTextBox.Font;
			}
		}

		/// <summary>
		/// Give keyboard focus to NameRichTextBox, so arrow keys work
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditAbbreviationNameDialog_Activated(object sender, System.EventArgs e)
		{
			this.NameRichTextBox.Focus();
		}

		/// <summary>
		/// Set the NewAbbreviationTool tool
		/// </summary>
		public NewAbbreviationTool Tool
		{
			get {return _tool;}
			set {_tool = value;}
		}

		/// <summary>
		/// Set sequence mode
		/// </summary>
		public bool SequenceMode
		{
			set
			{
				sequenceMode = value;
				// This only hides the attachment button; a ^ in the markup still sets an
				// attachment.
				if (sequenceMode)
				{
					PlaceAttachmentButton.Visible = false;
				}
				else
				{
					PlaceAttachmentButton.Visible = true;
				}
			}
		}

		public bool EditMode {
			get { return _editMode; }
			set {
				_editMode = value;
				// Switching mode always hides the markup box and unticks its checkbox; create mode
				// also shows the template button and the molfile/sketch choice, and relabels OK as
				// Apply.
				MarkupVisible = false;
				MarkupTextBox.Visible = false; 
				if (_editMode) {
					this.Text = EditAbbreviationNameDialog.EDIT_TITLE;
					NameLabel.Text = "Enter a name for the abbreviation: (Numbers are automatically subscripted unless you choose to display them with a different format)";
					SaveAsTemplateButton.Visible = false;
					MolfileRadioButton.Visible =  false;
					SketchRadioButton.Visible = false;
					OkayButton.Text = EditAbbreviationNameDialog.EDIT_BUTTON_TEXT;
				}
				else {
					this.Text = EditAbbreviationNameDialog.CREATE_TITLE;
					NameLabel.Text = "Display abbreviation as: (Numbers are automatically subscripted unless you choose to display them with a different format)";
					SaveAsTemplateButton.Visible = true;
					MolfileRadioButton.Visible =  true;
					SketchRadioButton.Visible = true;
					OkayButton.Text = EditAbbreviationNameDialog.CREATE_BUTTON_TEXT;
				}
			}
		}

		private void MolfileRadioButton_CheckedChanged(object sender, EventArgs e) {
			// Each radio button clears the other when checked, so at most one stays checked.
			if (MolfileRadioButton.Checked) {
				SketchRadioButton.Checked = false;
			}
		}

		private void SketchRadioButton_CheckedChanged(object sender, EventArgs e) {
			if (SketchRadioButton.Checked) {
				MolfileRadioButton.Checked = false;
			}
		}
	}
}
