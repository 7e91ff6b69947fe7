using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace CALSARIX.Draw.Gui
{
    /// <summary>
    /// This class manages a set of controls arranged inside
    /// a box graphically either left to right (horizontal) or
    /// top to bottom (vertical). It's based on the BoxLayout in
    /// Java and designed to work analogous to it.
    /// 
    /// It updates itself automatically when one the visible state
    /// of any control changes. Removing a control requires a call
    /// to UpdateLayout.
    /// 
    /// The container must be a form or panel or types that derive from
    /// these. Other kind of controls  will not make controls inside
    /// visible.
    /// Typical usage:
    /// 	BoxLayout _bl = new BoxLayout (panel1, 10, true);
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class BoxLayout
	{
		Control container;
		int margin;
		bool horizontal;
		
		/// <summary>
		/// parent is the container generally a form or panel,
		/// margin is the margin left outside controls and separating
		/// them. Eight or larger is usually fine.
		/// horizontal determines if controls are arranged to the left of
		/// another or on top of each other.
		/// </summary>
		/// <param name="parent">The container where the controls live.</param>
		/// <param name="margin">The margin around controls - at least 8.</param>
		/// <param name="horizontal">True to distribute controls left to right.</param>
		public BoxLayout(Control parent, int margin, bool horizontal)
		{
			container = parent;
			this.margin = margin;
			this.horizontal = horizontal;
			// Subscribing to the container's Layout event makes visibility changes re-run the
			// layout; the direct call below sizes the container once at construction.
			container.Layout += new LayoutEventHandler(UpdateLayout);
			UpdateLayout(this, null);
		}

		/// <summary>
		/// Gets or sets the margin around controls.
		/// </summary>
		public int Margin
		{
			get {return margin;}
			set {margin = value;}
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="T:BoxLayout"/> is horizontal.
		/// </summary>
		/// <value><c>true</c> if horizontal; otherwise, <c>false</c>.</value>
		public bool Horizontal
		{
			get {return horizontal;}
			set {horizontal = value;}
		}

		/// <summary>
		/// UpdateLayout resets the form's size and control layout.
		/// </summary>
		public void UpdateLayout(object sender, LayoutEventArgs e)
		{
            // A hidden container is left untouched, so the first call from the constructor does
            // nothing until the container is shown.
            if (!container.Visible)
			return;
            if (container is Form)
            {
                // A form may never grow past its screen's working area less 50 pixels each way,
                // e.g. a 1920x1040 area caps it at 1870x990.
                System.Drawing.Rectangle fareaRect = Screen.GetWorkingArea(container);
                Size theSize = new Size(fareaRect.Width - 50, fareaRect.Height - 50);
                container.MaximumSize = theSize;
            }

			if	(horizontal)
			{
				// Controls are placed in the order of container.Controls, with no gap between
				// neighbours; margin only pads the outer edges.
				int place = margin; // left pos of controls
				int maxHgt = 2*margin; // max hgt of any item
				foreach (Control c in container.Controls)
				if (c.Visible)
				{
					c.Left = place;
                    c.Top = margin;
                    place += c.Width;

                    // For buttons the client rectangle height is used instead of Height when
                    // computing the row height.
                    if (c is Button)
                    {
                        int butunit;                        
                            Rectangle client_rect = c.ClientRectangle;
                            butunit = client_rect.Height;                        
                        if (maxHgt <= butunit + 2 * margin)
                            maxHgt = butunit + 2 * margin;
                    }
                    else
                    {
                        if (maxHgt <= c.Height + 2 * margin)
                            maxHgt = c.Height + 2 * margin;
                    }
				}
				// The width is the last right edge plus one trailing margin, e.g. margin 8 and two
				// 100-wide controls give 8+200+8 = 216.
				container.Width = place + margin;
				// With no visible controls the height stays at 2*margin.
				container.Height = maxHgt;
			}
			else // vertical layout
			{
				int place = margin; // top pos of controls
				int maxWid = 2*margin; // max width of any item
				foreach (Control c in container.Controls)
				if (c.Visible)
				{
					c.Left = margin;
					c.Top = place;
					place += c.Height;
					if (maxWid <= c.Width + 2*margin)
						maxWid = c.Width + 2*margin;
				}
                // An autoscrolling form gets 40 extra pixels of height and 20 of width beyond the
                // computed size.
                if (container is Form && (container as Form).AutoScroll)
                {
                    container.Height = place + margin + 40;
                    container.Width = maxWid + 20;
                }
                else
                {
                    container.Height = place + margin;
                    container.Width = maxWid;
                }
				
                // Forms get a further 20 pixels of height in vertical layout only, on top of any
                // autoscroll padding.
                if (container is Form) container.Height += 20;
			}
		}
	}
}
