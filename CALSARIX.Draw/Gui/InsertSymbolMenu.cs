using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Collections.Generic;

namespace CALSARIX.Draw.Gui
{    
    /// <summary>
    /// ContextMenu listing the symbols that can be inserted
    /// </summary>    
    [System.ComponentModel.ToolboxItem(false)]
    public class InsertSymbolMenu : ContextMenuStrip
    {
        private static char ITEM_SEPARATOR = ';';
        private static char VAL_DESC_SEPARATOR = ':';
        private static int ICON_WIDTH = 32;
        public delegate void IconUpdate(System.Drawing.Image icon);
        /// <summary>
        /// Subscribers get a newly drawn bitmap of the symbol each time an item becomes current;
        /// with no subscribers no bitmap is made.
        /// </summary>
        public event IconUpdate _IconUpdate;
        private Font _font=new Font("Times New Roman", 12);
        private List<InsertSymbolItem> _items = new List<InsertSymbolItem>();
        /// <summary>
        /// Entry chosen by the last click or by fireIconUpdate; it is null until then, which makes
        /// CurrentItemSymbolsCount 0.
        /// </summary>
        private InsertSymbolItem curr=null;

        
        /// <summary>
        /// Raised after a click has updated the current item, with the clicked ToolStripMenuItem as
        /// sender and null event arguments.
        /// </summary>
        public event ToolStripItemClickedEventHandler ItemClicked;
        #region Cleanup
        protected override void Dispose( bool disposing )
        {
            _font.Dispose();
            base.Dispose( disposing );
        }
        #endregion

        public InsertSymbolMenu() : base()
        {   
        }
        public void setSymbols(string symbols)
        {
            // Entries that do not split into exactly two parts are dropped, such as an empty
            // trailing entry or a description that contains ':'. For "A:first;B:second;" the
            // third, empty entry is skipped.
            foreach (string item in symbols.Split(ITEM_SEPARATOR))
            {
                string[] parts = item.Split(VAL_DESC_SEPARATOR);
                if (parts != null && parts.Length == 2)
                    _items.Add(new InsertSymbolItem(parts[0], parts[1]));
            }
            // Menu items are built from the whole list, and each item's Tag holds its parsed entry
            // so the click handler can find it.
            foreach (InsertSymbolItem item in _items)
            {
                ToolStripMenuItem mi = new ToolStripMenuItem(item._fullString);
                mi.Tag = item;
                mi.Click += new EventHandler(mi_Click);
                Items.Add(mi);
            }
        }

        public int CurrentItemSymbolsCount
        {
            get
            {
                if (curr == null)
                    return 0;
                return curr._val.Length;
            }
        }
        public string getCurrentItemSymbolFontName(int ni)
        {
            // Every symbol uses the same font, so the index only decides whether the call is
            // valid.
            if (ni > -1 && ni < CurrentItemSymbolsCount)
                return _font.Name;
            else
                throw new IndexOutOfRangeException();
        }
        public string getCurrentItemSymbol(int ni)
        {
            if (ni > -1 && ni < CurrentItemSymbolsCount)
                return curr._val[ni].ToString();
            else
                throw new IndexOutOfRangeException();
        }

        private void mi_Click(object sender, EventArgs e)
        {
            // The current item is set, and the icon event raised, before ItemClicked, so handlers
            // already see the new item through the getters.
            OnSetCurrentItem((sender as ToolStripMenuItem).Tag as InsertSymbolItem);
            if (ItemClicked != null)
                ItemClicked(sender, null);
        }

        class InsertSymbolItem
        {
            public string  _fullString;
            public string _val = "";
            public string _descr = "";
            public InsertSymbolItem(string val, string descr)
            {
                for (int i = 0; i < val.Length; i++)
                {
                    if (val[i] == '\\')
                    {
                        if (val[i + 1]=='u' || val[i + 1] == 'U')
                        {
                            string hexDigits = val.Substring(i + 2, 4);
                            int code = int.Parse(hexDigits, NumberStyles.HexNumber);
                            _val += ((char)code).ToString();
                            i += 5;
                            continue;
                        }
                    }
                    _val += val[i].ToString();
                }
                _descr = descr;
                // Menu text is the decoded symbol, a space, then the description.
                _fullString = _val + " " + _descr;
            }
        }
        private void OnSetCurrentItem(InsertSymbolItem it)
        {
            curr = it;
            if (_IconUpdate != null)
            {
                // The symbol is drawn from the top-left of a 20×20 bitmap in the shared 12-point
                // font, so a wider or taller symbol is clipped.
                Bitmap bmp = new Bitmap(20, 20);
                
                Graphics g = System.Drawing.Graphics.FromImage(bmp);
                System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.Empty);
                g.FillRectangle(brush, 0, 0, bmp.Width, bmp.Height);
                brush.Dispose();

                g.DrawString(it._val, _font, SystemBrushes.WindowText, 0, 0);
                g.Dispose();
                _IconUpdate(bmp);
            }
        }
        private void mi_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            InsertSymbolItem it = (sender as MenuItem).Tag as InsertSymbolItem;
            SizeF size = e.Graphics.MeasureString(it._val, _font);
            e.ItemHeight = (int)(size.Height+1);
            e.ItemWidth = Math.Max((int)(size.Width + 1),ICON_WIDTH);
            e.ItemWidth += (int)(e.Graphics.MeasureString(it._descr,SystemFonts.MenuFont).Width+1);
        }
        private void mi_DrawItem(object sender, DrawItemEventArgs e)
        {
            bool sel = (e.State & DrawItemState.Selected) != 0;
            if ((e.State & DrawItemState.Focus) != 0)
            {
                e.DrawFocusRectangle();
            }

            Brush brush;
            Brush textBrush;
            if (sel)
            {
                brush = SystemBrushes.Highlight;
                textBrush = SystemBrushes.HighlightText;
            }
            else
            {
                brush = SystemBrushes.Menu;
                textBrush = SystemBrushes.WindowText;
            }
            
            InsertSymbolItem it = (sender as MenuItem).Tag as InsertSymbolItem;
            Rectangle Bounds = e.Bounds;
            Graphics g = e.Graphics;
            int x = Bounds.X+1;
            g.FillRectangle(brush, Bounds);
            g.DrawString(it._val, _font, textBrush, x, Bounds.Y);

            x += (int)g.MeasureString(it._val, _font).Width;

            g.DrawString(it._descr, SystemFonts.MenuFont, textBrush, Bounds.X + ICON_WIDTH, Bounds.Y);
        }

        /// <summary>
        /// Makes the first parsed entry current so subscribers get a starting icon; does nothing
        /// until setSymbols has added entries.
        /// </summary>
        public void fireIconUpdate()
        {
            if (_items.Count > 0)
                OnSetCurrentItem(_items[0]);
        }
    }
}
