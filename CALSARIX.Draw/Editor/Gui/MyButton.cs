/*
 * Shows a flat WinForms button, hosted in a SandBar toolbar item, with a given image and a blue
 * triangle painted in its lower-right corner. Hovering turns its background orange, and leaving
 * turns it transparent again. Pressing the button with any mouse button opens a context menu. Add
 * fills that menu with owner-drawn image entries, each measured and drawn at its image's size.
 * ResizeEventArgs only carries one integer size.
 */
using System;

using System.Drawing;

namespace CALSARIX.Draw.Editor.Gui{
	public class ResizeEventArgs: System.EventArgs {
		public int Size;
        public ResizeEventArgs(int i) { Size = i; }
	}
	public class MyButton: TD.SandBar.ControlContainerItem {
		System.Windows.Forms.Button button;

		public MyButton(System.Drawing.Image i) : base(new System.Windows.Forms.Button()) {
			// The base constructor receives the new Button, and the cast gets it back so the
			// handlers below can use it.
			button = base.ContainedControl as System.Windows.Forms.Button;
			button.Image = i;
			button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			// The button takes its size from the image, so a null image throws here.
			button.Size= i.Size;
			button.BackColor=System.Drawing.Color.Transparent;
			button.ImageAlign= System.Drawing.ContentAlignment.MiddleCenter;
			button.MouseEnter += new System.EventHandler(this.button_MouseEnter);
			button.MouseLeave+= new System.EventHandler(this.button_MouseLeave);
			button.MouseDown +=new System.Windows.Forms.MouseEventHandler(button_MouseDown);
			button.Paint +=new System.Windows.Forms.PaintEventHandler(button_Paint);
			

		}

		private void button_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			// For a 24x24 button the points are (24,16), (24,24) and (16,24), which fill the
			// lower-right third as a triangle.
			System.Drawing.Point p1=new System.Drawing.Point(button.Width,2*button.Height/3);
			System.Drawing.Point p2=new System.Drawing.Point(button.Width,button.Height);
			System.Drawing.Point p3=new System.Drawing.Point(2*button.Width/3,button.Height);
			System.Drawing.Brush b=new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(12,121,255));
			e.Graphics.FillPolygon(b,new System.Drawing.Point[] {p1,p2,p3});
			b.Dispose();
		}

		private void button_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// The menu opens on a left, right or middle press alike.
			cms.Show(button,new System.Drawing.Point (button.Bounds.Left,button.Bounds.Top));

		}

		/// <summary>
		/// MouseDown and Add share this menu, and its entries stay in the order they were added.
		/// </summary>
		System.Windows.Forms.ContextMenu cms=new System.Windows.Forms.ContextMenu();
		public void Add(System.Drawing.Image img) {
			ImageMenuItem mi=new ImageMenuItem();
			mi.Image=img;
			mi.OwnerDraw=true;
			mi.MeasureItem +=new System.Windows.Forms.MeasureItemEventHandler(mi_MeasureItem);

			mi.DrawItem +=new System.Windows.Forms.DrawItemEventHandler(mi_DrawItem);

			cms.MenuItems.Add(mi);
		}

		private void mi_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
			Image im=(sender as ImageMenuItem).Image;
			// A white image-sized rectangle is filled first, so transparent pixels show white.
			e.Graphics.FillRectangle(System.Drawing.Brushes.White,e.Bounds.X,e.Bounds.Y,im.Width,im.Height);
            e.Graphics.DrawImage(im, e.Bounds.X, e.Bounds.Y);
		}
		private void mi_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e) {
			Image im=(sender as ImageMenuItem).Image;
			// A null image leaves the default item size.
			if(im!=null) 
			{
				e.ItemWidth=im.Width;
				e.ItemHeight=im.Height;

			}
		}

		private void button_MouseLeave(object sender, System.EventArgs e) {
			button.BackColor=System.Drawing.Color.Transparent;
		}
		private void button_MouseEnter(object sender, System.EventArgs e) {
			button.BackColor=System.Drawing.Color.Orange;
		}
		internal class ImageMenuItem : System.Windows.Forms.MenuItem {
			internal System.Drawing.Image Image;
		}
	}
}
