using System;
using TD.SandBar;
using System.Globalization;
using Keys=System.Windows.Forms.Keys;
using System.Drawing;

namespace CALSARIX.Draw.Editor.Gui{
    public class SymbolDropDownMenuItem : DropDownMenuItem, ImageHolder {
    
        private System.Drawing.Image image;

        /// <summary>
        /// Returns the name of the 12-point Times New Roman font whatever ni is.
        /// </summary>
        public string getCurrentItemSymbolFontName(int ni) {
            return _font.Name;
        }

        protected override void Dispose(bool disposing) {
            this._font.Dispose();
            base.Dispose(disposing);
        }
        public string Symbol = string.Empty;
        private Font _font = new Font("Times New Roman", 12);

		public SymbolDropDownMenuItem(string symbols) {
			Tag="symbol";
			foreach (string s in symbols.Split(';')) {
				string[] key = s.Split(':');
				// A segment without a colon, such as an empty one after a trailing ';', makes
				// key[1] throw.
				Add(key[0],key[1]);
			}
			
			// Symbol starts as the first entry's symbol, so the string must give at least one
			// entry.
			Symbol = ((SymbolMenuButtonItem)Items[0]).Symbol;
		}

		public void Add(string symbol, string text) {	
			symbol = symbol.Trim();
            int j = 0;
            string SymCode = string.Empty;
            while(j < symbol.Length) {
                if(symbol[j] == '\\') {
                    if (symbol[j + 1] == 'u' || symbol[j + 1] == 'U') {
                        int Code = int.Parse(symbol.Substring(j + 2, 4), System.Globalization.NumberStyles.HexNumber);
                        SymCode += ((char)Code).ToString();
                        j += 6;
                        continue;
                    }
                }
                SymCode += symbol[j].ToString();
                j += 1;
            }
			
			text = text.Trim();
			SymbolMenuButtonItem mi = new SymbolMenuButtonItem(SymCode, text);
			mi.Activate +=new EventHandler(mi_Activate);
			Items.Add(mi);

			if (Items.Count == 1) {
				// The first entry sets both the stored image and the displayed Image.
				image = Image = ((SymbolMenuButtonItem)Items[0]).Image;
			}
		}
        private void mi_Activate(object sender, System.EventArgs e) {
			SymbolMenuButtonItem mb=sender as SymbolMenuButtonItem;
			Image =mb.Image ;  HeldImage = mb.HeldImage ;
			Symbol = mb.Symbol ;
			PerformActivate();
		}
		
		#region ImageHolder Members

		public System.Drawing.Image HeldImage {
			get {
				return image;
			}
			set {
				image = value;
			}
		}

		#endregion
	}
}
