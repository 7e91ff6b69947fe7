/*
 * Builds a menu entry whose icon is the given symbol text drawn in 24-pixel black Arial at the
 * top-left of a fresh 32 by 32 bitmap, with the tooltip text as its caption and the string
 * "symbol" as its Tag. The font and graphics are disposed once drawing ends, and the bitmap is
 * kept as both Image and HeldImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;



namespace CALSARIX.Draw.Editor.Gui
{
	public class SymbolMenuButtonItem : TD.SandBar.MenuButtonItem, ImageHolder
	{
		internal string Symbol;
		private System.Drawing.Image image;

		public SymbolMenuButtonItem(String symbol, String tooltip) : base()
		{
			Tag = "symbol";
			Symbol = symbol;
			Text = tooltip;
            Bitmap symbolBitmap = new Bitmap(32,32);
            Graphics g = Graphics.FromImage(symbolBitmap);
            Font symbolFont = new Font("Arial",24,GraphicsUnit.Pixel);
            g.DrawString(Symbol,symbolFont,Brushes.Black,0,0);
            symbolFont.Dispose();
            g.Dispose();
            this.Image = symbolBitmap;
            this.HeldImage = symbolBitmap;
		}

		
		public System.Drawing.Image HeldImage
		{
			get 
			{
				return image;
			}
			set 
			{
				image = value;
			}
		}

	}
}
