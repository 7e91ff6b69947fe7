/*
 * A toolbar button standing for a group of tools or actions. Each Add creates an owner-drawn
 * ToolMenuItem in a context menu, and the first item added also becomes the button's own image,
 * tooltip and target. A press inside the small triangle painted in the lower-right corner pops
 * that menu up beside the button; choosing an item copies its image, tooltip and target onto the
 * button and then runs the same logic as a button click. A click makes the target tool the
 * editor's current tool, or performs the target action, unless the editor's current tool is a
 * StructureHoverTool. The button reads the editor through its Owner, which must be a
 * ToolStripMulti.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Gui.FloatingToolbars
{
	///<summary>
    ///Extention for the Toolbar button, associates the context menu and tool
	///</summary>
    public class ToolStripButtonMulti : ToolStripButton
	{
		/// <summary>
		/// Menu entry carrying one tool or action plus the image and tooltip the button takes over
		/// when the entry is chosen.
		/// </summary>
		internal class ToolMenuItem:MenuItem
        {
            internal object ToolOrAction;
		    
            /// <summary>
            /// Tool and Action are typed views of the single ToolOrAction field: each getter
            /// returns null when the stored object is of the other type, and setting either
            /// replaces whatever was stored.
            /// </summary>
            internal GenericEditorTool Tool
            {
                get
                {
                    return ToolOrAction as GenericEditorTool;
                }
                set
                {
                    ToolOrAction = value;
                }
            }

            internal CALSARIX.Draw.Modules.Editor.Actions.GenericEditorAction Action
            {
                get
                {
                    return ToolOrAction as CALSARIX.Draw.Modules.Editor.Actions.GenericEditorAction;
                }
                set
                {
                    ToolOrAction = value;
                }
            }

            ///<summary>
            ///image of the button
            ///</summary>
			internal Image Image;

            ///<summary>
            ///tooltip for the multi button
            ///</summary>
			internal string ToolTipText;
		}

        ///<summary>
        ///container of the menu
        ///</summary>
		internal class IndexedContextMenu : ContextMenu
		{
			/// <summary>
			/// Keeps items in the order they were added; resetBarProperties uses this order as the
			/// logical order even after setting Index has reordered MenuItems.
			/// </summary>
			System.Collections.ArrayList mirefs = new System.Collections.ArrayList();

            ///<summary>
            ///insert a new item into the context menu
            ///</summary>
            ///<param name="mi">menu item</param>
			public void Add(MenuItem mi)
			{
				this.MenuItems.Add(mi);
				mirefs.Add(mi);
			}

            ///<summary>
            ///change the number of colums for laying out the buttons
            ///</summary>
            ///<param name="Multi">multi toolstrip state</param>
			///<param name="nCols">number of columns</param>
			public void resetBarProperties(bool Multi, int nCols)
			{
				if (Multi)
				{
					// Walking backward lets RemoveAt drop entries no longer in the menu, such as
					// those taken out by Remove, without skipping the next entry.
					for (int k = mirefs.Count - 1; k >= 0; k--)
					{
						if (!this.MenuItems.Contains(mirefs[k] as MenuItem))
						{
							mirefs.RemoveAt(k);
						}
					}
					// Needs a positive nCols; zero makes the modulo below throw
					// DivideByZeroException.
					int nItems = this.MenuItems.Count;
					int lenItems = nItems%nCols;
					// Example with 7 items and 3 columns: lenItems is 1 (items in the last, partly
					// filled row) and nRows is 3.
					int nRows = nItems/nCols + ((lenItems == 0) ? 0:1);
					if (lenItems == 0) 
					{
						lenItems = nCols;
					}
					for (int i =0; i < mirefs.Count; i++)
					{
						// Items are placed column by column: with 7 items, 3 columns and 3 rows,
						// items 0 to 6 get 0, 3, 6, 1, 4, 7, 2, and those at a multiple of nRows
						// (items 0, 1, 2) start a new column via Break.
						int Index = nRows * (i%nCols) + i/nCols;
						if (Index%nRows == 0)
						{
							(mirefs[i] as MenuItem).Break = true ;
						}
						else
						{
							(mirefs[i] as MenuItem).Break = false ;
						}
						// Columns past lenItems hold one item fewer, so their positions shift
						// back; in the example item 2 goes from 6 to 5 and item 5 from 7 to 6,
						// giving columns {0,3,6}, {1,4}, {2,5}.
						Index -= System.Math.Max(0,i%nCols - lenItems);
						(mirefs[i] as MenuItem).Index = Index;
					}
				}
			}
		}

		/// <summary>
		/// -1 means not yet set; assign NColumns before setting MultiRow to true, because the
		/// layout divides by this value.
		/// </summary>
		private int nCols = -1;

		/// <summary>
		/// Holds the tooltip of the first item added.
		/// </summary>
		internal string DefaultToolTipText = string.Empty;
        ///<summary>
        ///columns for tool layout
        ///</summary>
		public int NColumns
		{
			get
			{
				return nCols;
			}
			set
			{
				nCols = value;
			}
		}

        ///<summary>
        ///state 
        ///</summary>
		bool isMultiRow = false;

        ///<summary>
        ///set the number of columns and  do the visual layout
        ///</summary>
		public bool MultiRow 
		{
			get
			{
				return isMultiRow;
			}
			set
			{
				isMultiRow = value ;
 				// Setting false does nothing in resetBarProperties, so Break and Index values from
 				// an earlier multi-row layout stay as they are.
 				cm.resetBarProperties(isMultiRow,nCols);
			}
		}

        ///<summary>
        ///expose toolbutton context menu
        ///</summary>
		internal IndexedContextMenu MenuItems
		{
			get
			{
				return cm;
			}
		}

        ///<summary>
        ///store button callback
        ///</summary>
        internal object ToolOrAction;
  

        /// <summary>
        /// Same typed views as in ToolMenuItem: null when the stored object is of the other type.
        /// </summary>
        internal GenericEditorTool Tool
        {
            get
            {
                return ToolOrAction as GenericEditorTool;
            }
            set
            {
                ToolOrAction = value;
            }
        }

        internal CALSARIX.Draw.Modules.Editor.Actions.GenericEditorAction Action
        {
            get
            {
                return ToolOrAction as CALSARIX.Draw.Modules.Editor.Actions.GenericEditorAction;
            }
            set
            {
                ToolOrAction = value;
            }
        }

		private IndexedContextMenu cm;
        ///<summary>
        /// resets the tool to one pointed by the button
        ///</summary>
        public ToolStripButtonMulti()
		{
			// The menu exists before any Add, which relies on it being non-null.
			cm = new IndexedContextMenu();
			this.MouseDown  += new MouseEventHandler	(ToolStripButtonMulti_MouseDown);
            this.Click += new EventHandler(ToolStripButtonMulti_Click);
            this.Paint += new PaintEventHandler(ToolStripButtonMulti_Paint);
		}

        ///<summary>
        /// reset the tool.
        ///</summary>
        internal void MoveToMenuItemWithoutSelecting(ToolMenuItem menuItem)
        {
            // Shows the item's text, image and tooltip and takes over its target without making
            // the tool current; b_Click calls this first and then runs the click logic.
            this.Text = menuItem.Text;
            this.Image = menuItem.Image;
            this.ToolTipText = menuItem.ToolTipText;
            ToolOrAction = menuItem.ToolOrAction; ;
            // Tag is updated only here, not by Add or DisplayIconForTool.
            this.Tag = ToolOrAction;
        }

		
		//!<summary>
		//add a tool to the floating panel
		//</summary> 
		///<returns>ToolMenuItem</returns>
		public object Add(object tool, Image image, string tooltiptext)
		{
			ToolMenuItem mi  = new ToolMenuItem();
			// Owner drawing makes b_MeasureItem and b_DrawItem size and paint each item as just
			// its image.
			mi.OwnerDraw = true;
			mi.ToolTipText = tooltiptext;
			mi.MeasureItem += new MeasureItemEventHandler(b_MeasureItem);
			mi.DrawItem += new DrawItemEventHandler(b_DrawItem);
			mi.Click += EventHandlerWrapper.Wrap(new EventHandler(b_Click));
            mi.ToolOrAction = tool;
			mi.Image = image;
			
			// Only the first item added sets the button's own target, image and tooltip; later
			// ones go only into the menu.
			if (cm.MenuItems.Count == 0)
			{
                ToolOrAction = tool;
                this.Image = image;
                this.ToolTipText = DefaultToolTipText = tooltiptext;

			}

            cm.Add(mi);

			if (!isMultiRow)
			{
				// BarBreak starts a new column for each item, so without multi-row layout the menu
				// shows as a single row of icons.
				mi.BarBreak = true;
			}
			else
			{
				// Lays out the whole menu again, new item included.
				cm.resetBarProperties(isMultiRow,nCols);
			}

			// The created ToolMenuItem is returned typed as object.
			return mi;
		}

		/// <summary>
		/// remove a tool from the menu
		/// </summary>
		/// <param name="tool">tool or action to remove</param>
		public void Remove(object tool)
		{
			// Matching is by reference and stops at the first match; the button's own target and
			// the mirefs list are left unchanged, the latter being pruned on the next multi-row
			// layout.
			foreach (ToolMenuItem mi in cm.MenuItems)
			{
				if ((mi as ToolMenuItem).ToolOrAction == tool)
				{
					cm.MenuItems.Remove(mi);
					return ;
				}
			}
		}

        ///<summary>
        /// check if the toolbox is freshly created
        ///</summary>
        public bool IsEmpty
        {
            get
            {
                // True until the first Add.
                return cm.MenuItems.Count <= 0;
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && cm != null)
			{
				// Disposing the menu also disposes its items.
				cm.Dispose();
				cm = null ;
			}
			base.Dispose(disposing);
		}
		

        private void ToolStripButtonMulti_Paint(object sender, PaintEventArgs e)
        {

            // Triangle at the lower-right corner, e.g. for a 30 by 24 button the points are
            // (30,16), (30,24) and (20,24); MouseDown tests the same shape.
            Point p1 = new Point(Width, (int)(2 * Height / 3));
            Point p2 = new Point(Width, Height);
            Point p3 = new Point((int)(2 * Width / 3), Height);
            Color customColor = System.Drawing.Color.FromArgb(12, 121, 255);
            SolidBrush shadowBrush = new SolidBrush(customColor);
            e.Graphics.FillPolygon(shadowBrush, new Point[] { p1, p2, p3 });
            shadowBrush.Dispose();
        }
		
        /// <summary>
        /// Shows the image and tooltip of the first menu item whose Tool is t, compared by
        /// reference, and makes that tool the button's target; with no match nothing changes, and
        /// with t null the first item holding an action matches and ToolOrAction becomes null.
        /// </summary>
        public void DisplayIconForTool(GenericEditorTool t)
        {
            foreach (ToolMenuItem mi in this.MenuItems.MenuItems)
            {
                if (mi.Tool == t)
                {
                    Tool = mi.Tool;
                    ToolTipText = mi.ToolTipText;
                    Image = mi.Image;
                    break;
                }
            }
        }

		
		///<summary>
		/// popup menu for columns
		///</summary>
		private void ToolStripButtonMulti_MouseDown(object sender, MouseEventArgs e)
		{
		    // Rebuilds the painted triangle as a region so only presses inside it open the menu;
		    // other presses are left to the normal click.
		    GraphicsPath p = new GraphicsPath();
            //- button as a triangle
            Point p1 = new Point(Width, (int)(2 * Height / 3));
            Point p2 = new Point(Width, Height);
            Point p3 = new Point((int)(2 * Width / 3), Height);

            p.AddPolygon(new Point[] { p1, p2, p3 });
            Region r = new Region(p);

            //if cursor is on the popup button and not the toolbar button
		    if(r.IsVisible(e.X,e.Y))
		    {
                //! fix to reset the delayed button click, when the 
                //menu is popped up - without it you'll need to toggle it first
                this.Enabled = false;
                this.Enabled = true;
                //display the menu options
                this.cm.Show(this.Parent,new Point(this.Bounds.Right,this.Bounds.Top));
		    }
		}

		private void ToolStripButtonMulti_Click(object sender, EventArgs e)
        {
            try
            {
                ToolStripButtonMulti tsbm = this;
                // Owner must be a ToolStripMulti; otherwise the cast gives null, the next access
                // throws, and the catch below logs it.
                ToolStripItem previousItem = (this.Owner as ToolStripMulti).LastSelection;

                CALSARIX.Draw.Modules.Editor.GenericEditorModule editor = ((this.Owner) as ToolStripMulti).editor;
                // While the hover tool is current, clicks are ignored.
                if (editor.GenericTool is CALSARIX.Draw.Modules.Editor.Tools.StructureHoverTool)
                {
                    return;
                }

                // A stored tool wins over an action; Button lets the tool reach the button that
                // selected it.
                if (tsbm.Tool != null)
                {
                    GenericEditorTool tool = tsbm.Tool;
                    tool.Button = tsbm;
                    editor.GenericTool = tool;
                }
                else if (tsbm.Action != null)
                {
                    // The action is run with both arguments null.
                    tsbm.Action.PerformAction(null, null);
                }
            }
            catch(Exception exc)
            {
                // Any failure is logged and not rethrown, so a click never raises an exception to
                // the caller.
                Utils.Log.Error(exc);
            }
        }

		private void b_Click(object sender, EventArgs e)
        {
            ToolMenuItem tmi = sender as ToolMenuItem;

            // Runs before the try and the hover-tool check, so the button shows the chosen item
            // even when running it is skipped.
            MoveToMenuItemWithoutSelecting(tmi);
            try
            {
                ToolStripButtonMulti tsbm = this;
                ToolStripItem previousItem = (this.Owner as ToolStripMulti).LastSelection;

                CALSARIX.Draw.Modules.Editor.GenericEditorModule editor = ((this.Owner) as ToolStripMulti).editor;
                if (editor.GenericTool is CALSARIX.Draw.Modules.Editor.Tools.StructureHoverTool)
                {
                    return;
                }

                if (tsbm.Tool != null)
                {
                    GenericEditorTool tool = tsbm.Tool;
                    tool.Button = tsbm;
                    editor.GenericTool = tool;
                }
                else if (tsbm.Action != null)
                {
                    tsbm.Action.PerformAction(null, null);
                }
            }
            catch(Exception exc)
            {
                Utils.Log.Error(exc);
            }
        }


		private void b_DrawItem(object sender, DrawItemEventArgs e)
		{
		    ToolMenuItem item = sender as ToolMenuItem;
			Image im = item.Image ;
			// White background the size of the image, not of the item bounds, then the image at
			// the item's top-left corner.
			e.Graphics.FillRectangle(Brushes.White, e.Bounds.X, e.Bounds.Y, im.Width,im.Height);
			e.Graphics.DrawImage(im, e.Bounds.X, e.Bounds.Y);
		}

		private void b_MeasureItem(object sender, MeasureItemEventArgs e)
		{
		    ToolMenuItem item = sender as ToolMenuItem;
			Image im = item.Image;
			// With no image the item keeps its default size.
			if (im != null)
			{
				e.ItemWidth = im.Width;
				e.ItemHeight = im.Height;
			}
		}
	}
}
