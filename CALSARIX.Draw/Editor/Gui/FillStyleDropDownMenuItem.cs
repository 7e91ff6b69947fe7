/*
 * Offers fill styles as a drop-down of owner-drawn entries, one for each value in
 * FillStyleMenu.StandardFillStyles, each painted by FillStyleMenu.MR. Clicking an entry stores its
 * style in fillStyle and re-raises Activate on the drop-down, whose listeners then read fillStyle;
 * setPreselectedFillStyle checks the entry that matches a given style.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Editor.Gui
{
	public class FillStyleItem : MenuButtonItem, IOwnerDraw
	{
		internal ChemGraphicsObject.FillStyles style;

		public FillStyleItem()
		{
			this.Text = "          ";
		}

        public void DrawMenuItem(Graphics graphics, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial)
        {
            // The paint area starts past the left margin and keeps the same right edge, as in the
            // arrow entries.
            Rectangle r = ButtonInnerBounds;
            r.X += marginWidth;
            r.Width -= marginWidth;
            FillStyleMenu.MR.OwnerDrawRender(r, graphics, style, this.Checked);
        }
	}

    public class FillStyleDropDownMenuItem : DropDownMenuItem, ImageHolder
	{

        /// <summary>
        /// Holds the last clicked style; until an entry is clicked it stays at the enum's zero
        /// value.
        /// </summary>
        internal ChemGraphicsObject.FillStyles fillStyle;
        private Image heldImage;
        public FillStyleDropDownMenuItem(Image image)
        {
            HeldImage = Image = image;

            foreach (ChemGraphicsObject.FillStyles style in FillStyleMenu.StandardFillStyles)
            {
                AddOwnerDrawItem(new FillStyleItem(), style);
            }
        }

        void AddOwnerDrawItem(FillStyleItem mi, ChemGraphicsObject.FillStyles fs)
        {
            mi.style = fs;
            mi.Activate += new EventHandler(mi_Activate);
            Items.Add(mi);
        }

        private void mi_Activate(object sender, EventArgs e)
        {
            FillStyleItem mi = (FillStyleItem)sender;
            this.fillStyle = mi.style;
            // Raised after fillStyle is stored, so listeners read the new value.
            PerformActivate();
        }
        public void setPreselectedFillStyle(int st)  
        {
            // Compares each entry's integer style with st and unchecks the others; the
            // FillStyleItem cast holds because the constructor adds nothing else.
            foreach (FillStyleItem mi in Items)
            {
                mi.Checked = (int)mi.style == st;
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
