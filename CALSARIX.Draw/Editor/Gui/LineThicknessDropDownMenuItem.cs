/*
 * Lists line thicknesses as text entries, one for each value in
 * LineThicknessMenu.UnitLineThicknessValues, labelled from the KnownLineThicknessStrings entry at
 * the same index. Clicking an entry stores its known thickness and re-raises Activate on the
 * drop-down. setPreselectedLineThickness checks the entry whose unit value matches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;
using CALSARIX.Draw.Gui;

namespace CALSARIX.Draw.Editor.Gui
{
	/// <summary>
	/// Not IOwnerDraw, so the entry shows its text caption; AddOwnerDrawItem replaces the blank
	/// text with the thickness label.
	/// </summary>
	public class LineThicknessItem : MenuButtonItem
	{
        internal int thickness;
        internal LineThicknessMenu.KnownLineThickness knownLineThickness;

		public LineThicknessItem()
		{
			this.Text = "          ";
		}
	}

    public class LineThicknessDropDownMenuItem : DropDownMenuItem, ImageHolder
	{
        internal LineThicknessMenu.KnownLineThickness knownLineThickness;
        private Image heldImage;
        public LineThicknessDropDownMenuItem(Image image)
        {
            HeldImage = Image = image;
            // The strings array is read with the same index, so it must hold at least as many
            // entries as the values array.
            for (int i = 0; i < LineThicknessMenu.UnitLineThicknessValues.Length; i++)
            {
                byte ut = LineThicknessMenu.UnitLineThicknessValues[i];
                LineThicknessMenu.KnownLineThickness klt = LineThicknessMenu.GetKnownLineThicknessFromUnitsValue(ut);
                string str = LineThicknessMenu.KnownLineThicknessStrings[i];
                AddOwnerDrawItem(new LineThicknessItem(), ut, klt, str);
            }
        }

        /// <summary>
        /// size is the unit value widened to int; setPreselectedLineThickness compares against it,
        /// while activation reports knownLineThickness.
        /// </summary>
        void AddOwnerDrawItem(LineThicknessItem mi, int size, LineThicknessMenu.KnownLineThickness knownLineThickness, string text)
        {
            mi.thickness = size;
            mi.knownLineThickness = knownLineThickness;
            mi.Text = text;
            mi.Activate += new EventHandler(mi_Activate);
            Items.Add(mi);
        }

        private void mi_Activate(object sender, EventArgs e)
        {
            LineThicknessItem lti = (LineThicknessItem)sender;
            this.knownLineThickness = lti.knownLineThickness;
            // Raised after knownLineThickness is stored, so listeners read the new value.
            PerformActivate();
        }
        public void setPreselectedLineThickness(int st)
        {
            foreach (LineThicknessItem mi in Items)
            {
                // Matches on the raw unit value rather than on the known thickness.
                mi.Checked = mi.thickness == st;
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
