/*
 * Offers dash styles as a drop-down of owner-drawn entries, one for each value in
 * LineStyleMenu.StandardDashStyles, each painted by LineStyleMenu.MR. Clicking an entry stores its
 * dash style in dashStyle and re-raises Activate on the drop-down, whose listeners then read
 * dashStyle; setPreselectedLineStyle checks the entry that matches a given style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Editor.Gui
{
	public class LineStyleItem : MenuButtonItem, IOwnerDraw
	{
		internal System.Drawing.Drawing2D.DashStyle dashStyle;

		public LineStyleItem()
		{
			this.Text = "          ";
		}

        public void DrawMenuItem(Graphics graphics, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial)
        {
            // The paint area starts past the left margin and keeps the same right edge.
            Rectangle r = ButtonInnerBounds;
            r.X += marginWidth;
            r.Width -= marginWidth;
            LineStyleMenu.MR.OwnerDrawRender(r, graphics, dashStyle, this.Checked);
        }
	}

	public class LineStyleDropDownMenuItem : DropDownMenuItem, ImageHolder
	{

        /// <summary>
        /// Holds the last clicked dash style; until an entry is clicked it stays at the enum's zero
        /// value, Solid.
        /// </summary>
        internal System.Drawing.Drawing2D.DashStyle dashStyle;
        private Image heldImage;
        public LineStyleDropDownMenuItem(Image image)
        {
            HeldImage = Image = image;

            foreach (System.Drawing.Drawing2D.DashStyle ds in LineStyleMenu.StandardDashStyles)
            {
                AddOwnerDrawItem(new LineStyleItem(), ds);
            }
        }

        void AddOwnerDrawItem(LineStyleItem mi, System.Drawing.Drawing2D.DashStyle ds)
        {
            mi.dashStyle = ds;
            mi.Activate += new EventHandler(mi_Activate);
            Items.Add(mi);
        }

        private void mi_Activate(object sender, EventArgs e)
        {
            LineStyleItem mi = (LineStyleItem)sender;
            this.dashStyle = mi.dashStyle;
            // Raised after dashStyle is stored, so listeners read the new value.
            PerformActivate();
        }
        public void setPreselectedLineStyle(int st)  
        {
            // Compares each entry's integer dash style with st and unchecks the others; the
            // LineStyleItem cast holds because the constructor adds nothing else.
            foreach (LineStyleItem mi in Items)
            {
                mi.Checked = (int)mi.dashStyle == st;
            }
        }

        public System.Drawing.Image HeldImage
        {
            get
            {
                return heldImage;
            }
            set
            {
                heldImage = value;
            }
        }
    }
}
