using System;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Modules.Editor.Actions;



namespace CALSARIX.Draw.Editor.Gui
{
	/// <summary>
	/// Menu button that shows a text symbol as its icon, drawn into a 32x32 bitmap in a 24-pixel
	/// Arial font at the top-left corner.
	/// </summary>
	public class SymbolMenuButtonItem : TD.SandBar.MenuButtonItem, ImageHolder
	{
		internal string Symbol;
		private System.Drawing.Image image;

		public SymbolMenuButtonItem(String symbol, String tooltip) : base()
		{
			Tag = "symbol";
			Symbol = symbol;
			Text = tooltip;
            Bitmap bitmap1 = new Bitmap(32,32);
            Graphics g1 = Graphics.FromImage(bitmap1);
            Font font1 = new Font("Arial",24,GraphicsUnit.Pixel);
            g1.DrawString(Symbol,font1,Brushes.Black,0,0);
            font1.Dispose();
            g1.Dispose();
            this.Image = bitmap1;
            // The same bitmap serves as the displayed image and the held image, so disposing one
            // disposes the other.
            this.HeldImage = bitmap1;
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
