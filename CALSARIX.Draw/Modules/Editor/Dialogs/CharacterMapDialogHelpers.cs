using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace CALSARIX.Draw.Modules.Editor.Dialogs
{
    /// <summary>
    /// Provides helper method for creation a symbol label.
    /// </summary>
    class SymbolLabel : Label
    {
        /// <summary>
        /// Neighbouring cells overlap by one border pixel, so layouts step by LABELWIDTH - 1 = 19.
        /// </summary>
        public const int LABELWIDTH = 20;
        public const int LABELHEIGHT = 20;
        /// <summary>
        /// This is the point size for grid and recent cells. The preview uses a multiple of it.
        /// </summary>
        public const int REQUIREDFONTSIZE = 10;

        // Font reference to make it safe to dispose.
        private Font font_resource;

        public delegate void SymbolSelectionHandler(SymbolLabel from, bool selection);

        public event SymbolSelectionHandler SymbolSelection;

        protected override void Dispose(bool disposing)
        {
            // For instances with resources.
            if (disposing && font_resource != null)
            {
                // font_resource is always the label's current font, per SymbolLabel_FontChanged.
                font_resource.Dispose();
            }

            base.Dispose(disposing);
        }

        public SymbolLabel()
        {
            BorderStyle = BorderStyle.FixedSingle;
            TextAlign = ContentAlignment.MiddleCenter;
            Width = LABELWIDTH;
            Height = LABELHEIGHT;
            // Assign as many fonts as you can (disposable resource).
            FontChanged += new EventHandler(this.SymbolLabel_FontChanged);
        }

        /// <summary>
        /// Copy the control values.
        /// </summary>
        /// <param name="from"> Control where we take the values. </param>
        public void CopyControlValue(SymbolLabel from)
        {
            Text = from.Text;
            // A clone is taken so this label owns its own font. Otherwise this label's next font
            // change would dispose a font still used by 'from'.
            Font = from.Font.Clone() as Font;
        }

        /// <summary>
        /// Return ALT-keycode.
        /// WARNING...
        /// [*] It's just alternative variant - we could get actual unicode (primary keycode).
        /// [*] It's not proved AWAITED BY USER output for ALT-keycodes...
        /// </summary>
        public string getTextCode()
        {
            string s = String.Empty;
            char[] a = Text.ToCharArray();
            for (int i = 0; i < a.Length; i++)
            {
                // Codes are joined with no separator. Example: "A" gives "65"; a single-character
                // cell gives its code 0 to 255.
                s = s + ((int)a[i]).ToString();
            }
            return s;
        }

        /// <summary>
        /// Catch 'the mouse enter' event.
        /// </summary>
        /// <param name="e"> Standard behavior. </param>
        protected override void OnMouseEnter(EventArgs e)
        {
            ForeColor = SystemColors.HighlightText;
            BackColor = SystemColors.Highlight;
            if (SymbolSelection != null)
            {
                // Raising this on enter and leave lets the dialog show and clear the preview.
                SymbolSelection(this, true);
            }
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Catch 'the mouse lost' event.
        /// </summary>
        /// <param name="e"> Standard behavior. </param>
        protected override void OnMouseLeave(EventArgs e)
        {
            ForeColor = SystemColors.ControlText;
            BackColor = SystemColors.Control;
            if (SymbolSelection != null)
            {
                SymbolSelection(this, false);
            }
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Disposable font reassignment method...
        /// </summary>
        private void SymbolLabel_FontChanged(object sender, EventArgs e)
        {
            if (font_resource != null)
            {
                font_resource.Dispose();
            }
            // The label keeps its current font so the next change or Dispose releases it.
            font_resource = this.Font;
        }
    }


    /// <summary>
    /// Provides helper method for recently used symbols.
    /// Warning: Just single instance of the class by the design!
    /// </summary>
    class RecentSymbolsQueue : Panel
    {
        // Recent symbols
        private ArrayList symbols;

        // Can be changed in the constructor (but it's hard-coded... sorry)
        private int max_size;

        /// <summary>
        /// These must be set before the first AddSymbol, because they are copied onto new cells
        /// only at creation.
        /// </summary>
        public EventHandler onClickHandler;

        public SymbolLabel.SymbolSelectionHandler onSymbolSelection;

        public RecentSymbolsQueue(int size)
        {
            max_size = size;
            // Capacity is max_size. The list never holds more than max_size labels.
            symbols = new ArrayList(size);
        }

        public int getSize()
        {
            return max_size;
        }

        public int getSymbolsCount()
        {
            return symbols.Count;
        }

        /// <summary>
        /// Add symbol to the panel.
        /// </summary>
        public void AddSymbol(CharacterMapDialog.Character ch)
        {
            // newBox serves as a scratch copy while matching. It becomes a real cell only when
            // there is room.
            SymbolLabel newBox = new SymbolLabel();
            // Check if we have this character in our local symbols storage.
            int curIndex = 0;
            for (; curIndex < symbols.Count; curIndex++)
            {
                newBox.CopyControlValue((SymbolLabel)symbols[curIndex]);
                // A match requires both the same text and the same font name. Size and style are
                // ignored.
                if (newBox.Text.Equals(ch.val) && newBox.Font.Name.Equals(ch.font))
                {
                    // If this one is in our collection - push all symbols to the end of the array (from '0' element to current) 
                    // and put the symbol on the first place.
                    for (int i = curIndex; i > 0; i--)
                    {
                        ((SymbolLabel)symbols[i]).CopyControlValue((SymbolLabel)symbols[i - 1]);
                    }

                    ((SymbolLabel)symbols[0]).CopyControlValue(newBox);
                    // Cells 0 to curIndex shift right by one and the match goes first, so the
                    // count is unchanged.
                    return;
                }
            }
            // Otherwise - push the symbols to the end of the storage (for max_size - 1) and add new symbol to the first place.
            if (curIndex == symbols.Count)
            {
                // If there is a room in our storage - add new symbol.
                if (curIndex < max_size)
                {
                    newBox.Top = 0;
                    // Example: the third cell (index 2) sits at 2 * 19 = 38 px.
                    newBox.Left = (curIndex * (newBox.Width - 1));

                    // Load on click handlers from external call.
                    newBox.Click += this.onClickHandler;
                    newBox.SymbolSelection += this.onSymbolSelection;

                    symbols.Add(newBox);
                    // Cells are added once and then reused. Later changes only copy values between
                    // existing cells.
                    Controls.Add(newBox);
                }
                // Otherwise (with an extra box) - 'shift' the storage.
                for (int i = symbols.Count - 1; i > 0; i--)
                {
                    ((SymbolLabel)symbols[i]).CopyControlValue((SymbolLabel)symbols[i - 1]);
                }
                ((SymbolLabel)symbols[0]).Text = ch.val;
                ((SymbolLabel)symbols[0]).Font = new Font(ch.font, ch.fsize, ch.fstyle);
            }
        }
    }
}
