/*
 * Lets the user format a reagent name or comment in two linked views: a rich text box that shows
 * characters raised or lowered, and a plain text box that holds the same content as backslash
 * tags. Each box's TextChanged handler rebuilds the other box, and the shared inUpdate flag stops
 * a rebuild from setting off the reverse rebuild. The Subscript, Superscript and Normal buttons
 * set the offset at the caret and the mode flags. The rich-text rebuild reads those flags to
 * decide whether a digit is lowered. A typed '^' sets a shared attachment offset, which is written
 * into the markup and read back as a count of visible characters. Callers load text through Markup
 * or NameRichText and read the result back from the same properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
	public class ReagentMarkupDialog : System.Windows.Forms.Form
	{
      /// <summary>
      /// The parser matches each tag at the current index and then skips Length - 1 more
      /// characters, so a tag of any length is consumed whole. Only the sub, super and normal tags
      /// are read or written below.
      /// </summary>
      public string SUB_TAG_BEGIN  = "\\s";
      public string SUPER_TAG_BEGIN  = "\\S";
      public string NORMAL_TAG_BEGIN = "\\n";
      public string ITALIC_TAG_BEGIN = "\\i";
      public string BIG_TAG_BEGIN = "\\e";
      public string SMALL_TAG_BEGIN = "\\r";

      /// <summary>
      /// ATTACHMENT_STRING is written into the markup, while ATTACHMENT_CHAR is matched when the
      /// markup is read back and when a key is typed, so both must hold the same character.
      /// </summary>
      public string ATTACHMENT_STRING = "^";
      public char ATTACHMENT_CHAR    = '^';

      /// <summary>
      /// -1 means there is no attachment point.
      /// </summary>
      protected int _attachOffset = -1;

      private bool _IsName;
      private bool inUpdate;
      /// <summary>
      /// The mode flags are set only by the format buttons and are cleared when the name becomes
      /// empty. Within the code shown, _IsNormal is never true at the same time as _IsSuperScript.
      /// </summary>
      private bool _IsSubScript;
      private bool    _IsSuperScript;
      private bool    _IsNormal;

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Panel panel1;
      private System.Windows.Forms.Label NameLabel;
      private System.Windows.Forms.Label _MarkupLabel;
      private System.Windows.Forms.TextBox _MarkupTextBox;
      private System.Windows.Forms.Button _SubscriptButton;
      private System.Windows.Forms.Button _SuperscriptButton;
      private System.Windows.Forms.Button _NormalButton;
      private System.Windows.Forms.RichTextBox _NameRichTextBox;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.Button _CancelButton;
      private System.Windows.Forms.Button _OkButton;
      private System.Windows.Forms.ToolTip _ReagentMarkupDialogTooltip;
      private System.Windows.Forms.Button _DegreeButton;

      public ReagentMarkupDialog()
      {
         InitializeComponent();         
      }

      /// <summary>
      /// The flag changes only the window title. Parsing and rebuilding work the same in both
      /// modes.
      /// </summary>
      public ReagentMarkupDialog(bool IsName)
      {
         InitializeComponent();
         
         _IsName = IsName;

         // Without the flag, the dialog edits a comment rather than a name.
         if(_IsName == false)
            this.Text = "Reagent Comment Markup";

      }
      
      /// <summary>
      /// Setting this raises TextChanged, which rebuilds the rich text.
      /// </summary>
      public String  Markup
      {
         set { _MarkupTextBox.Text = value;}
         get { return _MarkupTextBox.Text; }
      }

      /// <summary>
      /// Reading gives plain Text, so any vertical offsets are lost. Setting raises TextChanged,
      /// which lowers baseline digits and rebuilds Markup.
      /// </summary>
      public String NameRichText
      {
         set { _NameRichTextBox.Text = value; }
         get { return _NameRichTextBox.Text; }
      }

      /// <summary>
      /// Char.IsDigit accepts any Unicode decimal digit, not only 0 to 9.
      /// </summary>
      private bool IsDigit(char selectedChar)
      {
         bool digit = false;
         try
         {
            digit = Char.IsDigit(selectedChar);
         }
         catch {}
         return digit;

      }

      /// <summary>
      /// An offset beyond the end of the text reads as -1.
      /// </summary>
      protected int AttachmentOffset
      {
         get
         {
            // The getter can overwrite the stored field. For text "XY", an offset of 2 is kept as
            // the end position, but 3 is replaced by -1.
            if(_attachOffset > _NameRichTextBox.Text.Length)
            {
               if(_attachOffset > _NameRichTextBox.Text.Length) _attachOffset = -1;
               else _attachOffset = _NameRichTextBox.Text.Length - 1;
            }
            return _attachOffset;
         }
         set { _attachOffset = value;}
      }

      /// <summary>
      /// Rebuilds the markup from the rich text. Each character is selected in turn so that its
      /// vertical offset can be read or changed. A digit at the baseline drops to -5 unless Normal
      /// was chosen.
      /// </summary>
      private void _NameRichTextBox_TextChanged(object sender, System.EventArgs e)
      {
         if(!inUpdate)
         {
            // Setting offsets here, or the markup text below, raises the other box's TextChanged.
            // The flag stops the two handlers from rebuilding each other without end.
            inUpdate = true;
         
            String str = "";
         
            if(_NameRichTextBox.Text.Length > 0)
            {
               bool sup = false;
               bool sub = false;

               // The loop moves the selection across every character. The user's caret is saved
               // here and restored after the loop.
               int currentOffset = _NameRichTextBox.SelectionStart;
               int currentLength = _NameRichTextBox.SelectionLength;

               for(int i = 0; i < _NameRichTextBox.Text.Length; i++)
               {
                  _NameRichTextBox.SelectionStart = i;
                  _NameRichTextBox.SelectionLength = 1;
               
                  // The marker goes before the character at that index. An offset of 1 in "AB"
                  // gives "A^B".
                  if(AttachmentOffset == i) str += ATTACHMENT_STRING;

                  if(IsDigit(_NameRichTextBox.Text[i]))
                  {
                     // A digit that is already raised or lowered keeps its offset. A baseline
                     // digit goes to -5 whenever Normal mode is off, superscript mode included.
                     // With Normal on, it stays at 0.
                     if((_NameRichTextBox.SelectionCharOffset == 0) && !_IsNormal)
                     {
                        _NameRichTextBox.SelectionCharOffset = -5;
                     }
                     else if((_NameRichTextBox.SelectionCharOffset == 0) && _IsSuperScript)
                     {
                        _NameRichTextBox.SelectionCharOffset = 5;
                     }
                  }
                  else if((_NameRichTextBox.SelectionCharOffset != 0) && !_IsSubScript && !_IsSuperScript)
                  {
                     _NameRichTextBox.SelectionCharOffset = 0;
                  }

                  // A tag is emitted only when the offset changes. "H2O" with the 2 lowered
                  // becomes "H\s2\nO".
                  if(_NameRichTextBox.SelectionCharOffset == 0)
                  {
                     if((sup || sub)) str += NORMAL_TAG_BEGIN;
                     sub = false;
                     sup = false;
                  }
                  else if(_NameRichTextBox.SelectionCharOffset < 0)
                  {
                     if(!sub) str += SUB_TAG_BEGIN;
                     sub = true;
                     sup = false;
                  }
                  else if(_NameRichTextBox.SelectionCharOffset > 0)
                  {
                     if(!sup) str += SUPER_TAG_BEGIN;
                     sup = true;
                     sub = false;
                  }

                  str += _NameRichTextBox.Text[i].ToString();
               }

               // An offset equal to the length puts the marker after the last character: an offset
               // of 3 in "CO2" gives "CO\s2^".
               if(AttachmentOffset == _NameRichTextBox.Text.Length) str += ATTACHMENT_STRING;

               _NameRichTextBox.SelectionStart = currentOffset;
               _NameRichTextBox.SelectionLength = currentLength;
            }
            else
            {
               // An empty name clears the format modes and the attachment point.
               _IsNormal = false;
               _IsSubScript = false;
               _IsSuperScript = false;
               AttachmentOffset = -1;
            }

            // An empty name writes an empty markup string. Because inUpdate is still set, the
            // markup handler does not rebuild the rich text in return.
            _MarkupTextBox.Text = str;
            inUpdate = false;
         }
      }  

      /// <summary>
      /// Rebuilds the rich text from the markup. Each visible character is inserted at the caret,
      /// so it takes the offset set by the last tag.
      /// </summary>
      private void _MarkupTextBox_TextChanged(object sender, System.EventArgs e)
      {
         if(!inUpdate)
         {
            inUpdate = true;

            // Clear raises the rich box's TextChanged, which the flag blocks. It also leaves the
            // caret at 0, so the insertions below append in order.
            _NameRichTextBox.Clear();
            // This is reset before parsing, so markup without '^' leaves no attachment point.
            AttachmentOffset = -1;
            
            String str = "";
            bool sup = false;
            bool sub = false;

            int localStart = 0;

            for(int i = 0; i < _MarkupTextBox.Text.Length; i++)
            {
               // The attachment offset counts visible characters only, not markup characters.
               // "AB^C" gives 2.
               if(_MarkupTextBox.Text[i] == ATTACHMENT_CHAR)
               {
                  AttachmentOffset = localStart;
               }
               else if(_MarkupTextBox.Text.IndexOf(SUB_TAG_BEGIN, i) == i && !sub)
               {
                  _NameRichTextBox.SelectionCharOffset = -5;
                  sub = true;
                  i += SUB_TAG_BEGIN.Length - 1;
               }
               else if(_MarkupTextBox.Text.IndexOf(SUPER_TAG_BEGIN, i) == i && !sup)
               {
                  _NameRichTextBox.SelectionCharOffset = 5;
                  sup = true;
                  i += SUPER_TAG_BEGIN.Length - 1;
               }
               else if(_MarkupTextBox.Text.IndexOf(NORMAL_TAG_BEGIN, i) == i)
               {
                  _NameRichTextBox.SelectionCharOffset = 0;
                  sub = false;
                  sup = false; 
                  i += NORMAL_TAG_BEGIN.Length - 1;
               }
               else
               {
                  str += _MarkupTextBox.Text[i].ToString();
                  localStart++;

                  if(str.Length > 0)
                  {
                     // SelectedText inserts at the caret with the offset set by the last tag, then
                     // moves the caret past the new character, so the next character follows it.
                     _NameRichTextBox.SelectedText = str;
                     str = "";
                  }
               }
            }
            inUpdate = false;
         }
      }

      /// <summary>
      /// The mode flags are read by the text handler, so later characters keep this offset instead
      /// of being reset.
      /// </summary>
      private void _SubscriptButton_Click(object sender, System.EventArgs e)
      {
          _NameRichTextBox.SelectionCharOffset = -5;

          _IsSubScript = true;
          _IsSuperScript = false;
          _IsNormal = false;

          // Focus goes back to the rich text box so that typing continues there with the chosen
          // offset.
          _NameRichTextBox.Focus();
      }

      private void _SuperscriptButton_Click(object sender, System.EventArgs e)
      {
         // This mirrors the subscript button with an offset of 5. The rich-text handler then
         // leaves later non-digits raised.
         _NameRichTextBox.SelectionCharOffset = 5;

         _IsSubScript = false;
         _IsSuperScript = true;
         _IsNormal = false;


          _NameRichTextBox.Focus();
      }

      private void _NormalButton_Click(object sender, System.EventArgs e)
      {
          // This resets the offset at the caret. With _IsNormal set, newly typed digits stay at
          // the baseline.
          _NameRichTextBox.SelectionCharOffset = 0;

          _IsSubScript = false;
          _IsSuperScript = false;
          _IsNormal = true;
         
          _NameRichTextBox.Focus();
      }

      /// <summary>
      /// Typed text takes the control's base font. The vertical offset is kept separately from the
      /// font.
      /// </summary>
      private void _NameRichTextBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
      {
          // Only the font is reset. SelectionCharOffset is left alone, so a key pressed after a
          // format button still types at that offset.
          if(_NameRichTextBox.SelectionFont != _NameRichTextBox.Font)
             _NameRichTextBox.SelectionFont = _NameRichTextBox.Font;
      }

      private void _OkButton_Click(object sender, System.EventArgs e)
      {
      }

      /// <summary>
      /// A typed '^' is not inserted. It marks the caret as the attachment point, and the markup is
      /// rebuilt at once.
      /// </summary>
      private void _NameRichTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
      {
         if(e.KeyChar == ATTACHMENT_CHAR)
         {
            // SelectionStart is the caret index, so the marker lands before the character that
            // follows the caret. With the caret at the end, it equals Length and is written after
            // the last character. The handler is called directly because no text changed.
            AttachmentOffset = _NameRichTextBox.SelectionStart;
            _NameRichTextBox_TextChanged(null, null);
            e.Handled = true;
         }
      }

      /// <summary>
      /// The degree sign always goes at the end of the text, not at the caret. It is not a digit,
      /// so the rebuild returns it to the baseline unless a sub or super mode is on.
      /// </summary>
      private void _DegreeButton_Click(object sender, System.EventArgs e)
      {
         // Appending raises TextChanged, which rebuilds the markup.
         _NameRichTextBox.AppendText("°");
      }

      /// <summary>
      /// The tooltip was created with the components container, so disposing the container disposes
      /// the tooltip as well.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if(disposing && components != null) 
         {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

		/// <summary>
		/// The two-way sync works only after this method has wired both TextChanged handlers, which
		/// is why both constructors call it first. Save and Cancel set the form's result through
		/// their DialogResult properties.
		/// </summary>
		private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.panel1 = new System.Windows.Forms.Panel();
         this._DegreeButton = new System.Windows.Forms.Button();
         this._MarkupLabel = new System.Windows.Forms.Label();
         this._MarkupTextBox = new System.Windows.Forms.TextBox();
         this._SubscriptButton = new System.Windows.Forms.Button();
         this._SuperscriptButton = new System.Windows.Forms.Button();
         this._NormalButton = new System.Windows.Forms.Button();
         this._NameRichTextBox = new System.Windows.Forms.RichTextBox();
         this.NameLabel = new System.Windows.Forms.Label();
         this.panel2 = new System.Windows.Forms.Panel();
         this._CancelButton = new System.Windows.Forms.Button();
         this._OkButton = new System.Windows.Forms.Button();
         this._ReagentMarkupDialogTooltip = new System.Windows.Forms.ToolTip(this.components);
         this.panel1.SuspendLayout();
         this.panel2.SuspendLayout();
         this.SuspendLayout();
         // 
         // panel1
         // 
         this.panel1.Controls.Add(this._DegreeButton);
         this.panel1.Controls.Add(this._MarkupLabel);
         this.panel1.Controls.Add(this._MarkupTextBox);
         this.panel1.Controls.Add(this._SubscriptButton);
         this.panel1.Controls.Add(this._SuperscriptButton);
         this.panel1.Controls.Add(this._NormalButton);
         this.panel1.Controls.Add(this._NameRichTextBox);
         this.panel1.Controls.Add(this.NameLabel);
         this.panel1.Location = new System.Drawing.Point(1, 2);
         this.panel1.Name = "panel1";
         this.panel1.Size = new System.Drawing.Size(400, 158);
         this.panel1.TabIndex = 0;
         // 
         // _DegreeButton
         // 
         this._DegreeButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Degree;
         this._DegreeButton.Location = new System.Drawing.Point(302, 75);
         this._DegreeButton.Name = "_DegreeButton";
         this._DegreeButton.Size = new System.Drawing.Size(96, 31);
         this._DegreeButton.TabIndex = 8;
         this._DegreeButton.Text = "Degree";
         this._DegreeButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this._ReagentMarkupDialogTooltip.SetToolTip(this._DegreeButton, "° Degree");
         this._DegreeButton.Click += new System.EventHandler(this._DegreeButton_Click);
         // 
         // _MarkupLabel
         // 
         this._MarkupLabel.AutoSize = true;
         this._MarkupLabel.Location = new System.Drawing.Point(4, 113);
         this._MarkupLabel.Name = "_MarkupLabel";
         this._MarkupLabel.Size = new System.Drawing.Size(95, 13);
         this._MarkupLabel.TabIndex = 20;
         this._MarkupLabel.Text = "ISIS/Draw markup";
         // 
         // _MarkupTextBox
         // 
         this._MarkupTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this._MarkupTextBox.Location = new System.Drawing.Point(4, 133);
         this._MarkupTextBox.Name = "_MarkupTextBox";
         this._MarkupTextBox.Size = new System.Drawing.Size(392, 20);
         this._MarkupTextBox.TabIndex = 9;
         this._MarkupTextBox.TextChanged += new System.EventHandler(this._MarkupTextBox_TextChanged);
         // 
         // _SubscriptButton
         // 
         this._SubscriptButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SubScript;
         this._SubscriptButton.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
         this._SubscriptButton.Location = new System.Drawing.Point(4, 75);
         this._SubscriptButton.Name = "_SubscriptButton";
         this._SubscriptButton.Size = new System.Drawing.Size(94, 31);
         this._SubscriptButton.TabIndex = 5;
         this._SubscriptButton.Text = "Subscript";
         this._SubscriptButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this._ReagentMarkupDialogTooltip.SetToolTip(this._SubscriptButton, "Subscript");
         this._SubscriptButton.Click += new System.EventHandler(this._SubscriptButton_Click);
         // 
         // _SuperscriptButton
         // 
         this._SuperscriptButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.SuperScript;
         this._SuperscriptButton.Location = new System.Drawing.Point(102, 75);
         this._SuperscriptButton.Name = "_SuperscriptButton";
         this._SuperscriptButton.Size = new System.Drawing.Size(98, 31);
         this._SuperscriptButton.TabIndex = 6;
         this._SuperscriptButton.Text = " Superscript";
         this._SuperscriptButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this._ReagentMarkupDialogTooltip.SetToolTip(this._SuperscriptButton, "Superscript");
         this._SuperscriptButton.Click += new System.EventHandler(this._SuperscriptButton_Click);
         // 
         // _NormalButton
         // 
         this._NormalButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Normal;
         this._NormalButton.Location = new System.Drawing.Point(205, 75);
         this._NormalButton.Name = "_NormalButton";
         this._NormalButton.Size = new System.Drawing.Size(96, 31);
         this._NormalButton.TabIndex = 7;
         this._NormalButton.Text = " Normal";
         this._NormalButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this._ReagentMarkupDialogTooltip.SetToolTip(this._NormalButton, "Normal");
         this._NormalButton.Click += new System.EventHandler(this._NormalButton_Click);
         // 
         // _NameRichTextBox
         // 
         this._NameRichTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this._NameRichTextBox.Location = new System.Drawing.Point(4, 37);
         this._NameRichTextBox.Multiline = false;
         this._NameRichTextBox.Name = "_NameRichTextBox";
         this._NameRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Horizontal;
         this._NameRichTextBox.Size = new System.Drawing.Size(392, 32);
         this._NameRichTextBox.TabIndex = 1;
         this._NameRichTextBox.Text = "";
         this._NameRichTextBox.WordWrap = false;
         this._NameRichTextBox.TextChanged += new System.EventHandler(this._NameRichTextBox_TextChanged);
         this._NameRichTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._NameRichTextBox_KeyDown);
         this._NameRichTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._NameRichTextBox_KeyPress);
         // 
         // NameLabel
         // 
         this.NameLabel.Location = new System.Drawing.Point(4, 3);
         this.NameLabel.Name = "NameLabel";
         this.NameLabel.Size = new System.Drawing.Size(392, 31);
         this.NameLabel.TabIndex = 0;
         this.NameLabel.Text = "Numbers are automatically subscripted unless you choose to display them with a di" +
             "fferent format";
         this.NameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         // 
         // panel2
         // 
         this.panel2.Controls.Add(this._CancelButton);
         this.panel2.Controls.Add(this._OkButton);
         this.panel2.Location = new System.Drawing.Point(1, 163);
         this.panel2.Name = "panel2";
         this.panel2.Size = new System.Drawing.Size(400, 42);
         this.panel2.TabIndex = 2;
         // 
         // _CancelButton
         // 
         this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this._CancelButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.cancel;
         this._CancelButton.Location = new System.Drawing.Point(315, 5);
         this._CancelButton.Name = "_CancelButton";
         this._CancelButton.Size = new System.Drawing.Size(81, 31);
         this._CancelButton.TabIndex = 4;
         this._CancelButton.Text = "Cancel";
         this._CancelButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this._CancelButton.UseVisualStyleBackColor = true;
         // 
         // _OkButton
         // 
         this._OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
         this._OkButton.Image = global::CALSARIX.Draw.Editor.Properties.Resources.Save1;
         this._OkButton.Location = new System.Drawing.Point(228, 5);
         this._OkButton.Name = "_OkButton";
         this._OkButton.Size = new System.Drawing.Size(81, 31);
         this._OkButton.TabIndex = 3;
         this._OkButton.Text = "Save";
         this._OkButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
         this._OkButton.UseVisualStyleBackColor = true;
         this._OkButton.Click += new System.EventHandler(this._OkButton_Click);
         // 
         // ReagentMarkupDialog
         // 
         this.AcceptButton = this._OkButton;
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(404, 207);
         this.Controls.Add(this.panel2);
         this.Controls.Add(this.panel1);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ReagentMarkupDialog";
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = "Reagent Name Markup";
         this.TopMost = true;
         this.panel1.ResumeLayout(false);
         this.panel1.PerformLayout();
         this.panel2.ResumeLayout(false);
         this.ResumeLayout(false);

      }

    }
}
