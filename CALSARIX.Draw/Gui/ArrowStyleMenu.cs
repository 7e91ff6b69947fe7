/*
 * Builds a context menu for choosing an arrow's direction and head style, and draws each choice as
 * a small arrow picture. ArrowStyleMenu makes one top-level entry per direction, each with a
 * submenu of style items. Every clickable item carries an ArrowProperty tag, and a click copies
 * that tag into fields read through the My* properties before ItemClicked is raised. The nested MR
 * renderer paints the arrow previews in place of item text. The same file holds two widgets, one
 * driving a combo box selection and one showing a modal form, and FlowLayoutManager, which places
 * child controls in wrapping rows.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace CALSARIX.Draw.Gui
{
	[System.ComponentModel.ToolboxItem(false)]
	public class ArrowStyleMenu : ContextMenuStrip
	{
		/// <summary>
		/// Styles offered in each direction submenu, filled once in AddKnownArrowStyles from the
		/// custom array or from every ArrowStyleType value; the submenu loop reads it from the end.
		/// </summary>
		protected ArrayList m_arrArrowStyle = new ArrayList();

		protected System.Drawing.Font itemFont;
		protected ToolStripMenuItem itemMoreArrowStyle; // More... submenu
		protected ToolStripMenuItem itemAutomatic;
		protected ToolStripMenuItem itemNoneDirection;
		protected ToolStripMenuItem itemEquilibriumArrows;
		protected ToolStripMenuItem itemEquilibriumArrows2;
		protected ToolStripMenuItem itemMarkReaction;
		protected bool bKeepMenuHeight;

		private System.Array myValues;

		/// <summary>
		/// Positions must equal the integer values of ArrowDirType: AddKnownArrowStyles creates
		/// top-level entries by position, and AddOwnerDrawItem later finds them by comparing item
		/// Text with the title at (int)dir.
		/// </summary>
		public static string[] sKnownDirectionTitle = new string[] {"None", "At Finish", "At Start", "Both",
			"Equilibrium", "1/2 Equilibrium", "Mark Reaction"};

		// Local definitions

		public enum ArrowStyleMenuChoice
		{
			/// <summary>
			/// choiceNone is the field's default and holds until the first click.
			/// </summary>
			choiceNone,
			choiceAutomatic,
			choiceKnownArrowStyle
		};

		/// <summary>
		/// Tag stored on each clickable item; ordinary items use dir and style, while Mark Reaction
		/// sub-items use only fArrow.
		/// </summary>
		public class ArrowProperty {
			public ArrowDirType dir;
			public ArrowStyleType style;
			public FailedArrowType fArrow;
			/// <summary>
			/// dir No makes AddOwnerDrawItem put the item at top level; used for the Automatic and
			/// None entries.
			/// </summary>
			public ArrowProperty() {
				dir = ArrowDirType.No;
				style = ArrowStyleType.FilledTriangle;
			}
			public ArrowProperty(ArrowDirType d,ArrowStyleType s) {
				dir = d;
				style = s;
			}
			/// <summary>
			/// dir and style keep their enum defaults here, so callers must not rely on them for
			/// Mark Reaction items.
			/// </summary>
			public ArrowProperty(FailedArrowType FArrowTyp) {
				
                fArrow = FArrowTyp;
			}
		}

		// Locals

		private ArrowStyleMenuChoice choice;
		/// <summary>
		/// These three fields are written only by menuItem_Click and read back through the My*
		/// properties.
		/// </summary>
		private ArrowDirType choice_of_Direction;
		private ArrowStyleType choice_of_ArrowStyle = ArrowStyleType.FilledTriangle;
		private FailedArrowType choice_of_FailedArrow;

		// Construction

		public ArrowStyleMenu()
		{
            // Builds the menu with no Automatic entry.
            ConstrInit(null, false, false);
		}

		/// <summary>
		/// A custom style list also turns on both optional flags.
		/// </summary>
		public ArrowStyleMenu(ArrowStyleType[] customArrowStyles) {
			ConstrInit(customArrowStyles,true,true);
		}

		public ArrowStyleMenu(Boolean bMenuItemAutomatic, Boolean bMenuItemMoreArrowStyle) {
			ConstrInit(null, bMenuItemAutomatic, bMenuItemMoreArrowStyle);
		}

		public ArrowStyleMenu(ArrowStyleType[] customArrowStyles, Boolean bMenuItemAutomatic, Boolean bMenuItemMoreArrowStyle) {
			ConstrInit(customArrowStyles, bMenuItemAutomatic, bMenuItemMoreArrowStyle);
		}

		// Public interface

		public Font ItemFont
		{
			get
			{ return itemFont; }
			set
			{ itemFont = value; }
		}

		/// <summary>
		/// Puts check marks on the item whose tag matches both integers and clears them on every
		/// other sub-item, e.g. dir 1 with (int)FilledTriangle checks only that style under the
		/// entry at title index 1; None is checked on its own when dir equals No.
		/// </summary>
		public void setPreselectedChoice(int dir,int style) {
			if(itemNoneDirection != null)
				itemNoneDirection.Checked = (dir==(int)(ArrowDirType.No));

			foreach (ToolStripMenuItem item in Items) {
				foreach(ToolStripMenuItem subItem in item.DropDown.Items) {
					subItem.Checked = (
						subItem.Tag != null && subItem.Tag is ArrowProperty &&
						(int)((ArrowProperty)subItem.Tag).dir == dir &&
						(int)((ArrowProperty)subItem.Tag).style == style
						);
				}
			}
		}
		/// <summary>
		/// Same as setPreselectedChoice, but only the sub-items of the top-level "Mark Reaction"
		/// entry are visited and compared by fArrow; the parameter holds a FailedArrowType value
		/// despite its name.
		/// </summary>
		public void setPreselectedChoiceFArrow(int dir) {
			if(itemNoneDirection != null)
				itemNoneDirection.Checked = (dir==(int)(ArrowDirType.No));

			foreach (ToolStripMenuItem item in Items) {
				if(item.Text == "Mark Reaction") {
					foreach(ToolStripMenuItem subItem in item.DropDown.Items) {
						subItem.Checked = (
							subItem.Tag != null && subItem.Tag is ArrowProperty &&
							(int)((ArrowProperty)subItem.Tag).fArrow == dir
							);
					}
				}
			}
		}

		public bool KeepMenuHeight
		{
			get { return bKeepMenuHeight; }
			set { bKeepMenuHeight = value; }
		}

		public ArrowStyleMenuChoice MyChoice
		{
			get
			{ 
				Console.WriteLine("choice = {0}",choice);
				return choice;
			}
		}
		public ArrowDirType MyDirectionChoice
		{
			get
			{ return choice_of_Direction;}
		}

		public ArrowStyleType MyArrowStyleChoice
		{
			get
			{ return choice_of_ArrowStyle;}
		}

		public FailedArrowType MyFailedArrowChoice
		{
			get
			{ return choice_of_FailedArrow;}
		}

		// Protected methods

		public static int MeasureDisplayStringWidth(Graphics graphics, string text,
			Font font) {
			return 0;
		}

		/// <summary>
		/// Falls back to the system menu font when no ItemFont has been set.
		/// </summary>
		protected Font GetItemDrawingFont() {
			Font itemDrawingFont = ItemFont;
			if(itemDrawingFont == null) {
				itemDrawingFont = SystemInformation.MenuFont;
			}
			return itemDrawingFont;
		}

		/// <summary>
		/// Order sets menu layout: Automatic is added first so it heads the menu, then the
		/// direction entries, and the renderer is attached last.
		/// </summary>
		protected void ConstrInit(ArrowStyleType[] customArrowStyles, Boolean bMenuItemAutomatic, Boolean bMenuItemMoreArrowStyle) {
			if(bMenuItemAutomatic) {
				AddMenuItemAutomatic();
			}	

			AddKnownArrowStyles(customArrowStyles);

			InitializeComponent();
            this.Renderer = new MR(this);
		}

		protected void AddMenuItemAutomatic() {
			// The null check means repeated calls add Automatic only once.
			if(null == itemAutomatic) {
				itemAutomatic = new ToolStripMenuItem("Automatic");
				AddOwnerDrawItem(itemAutomatic,new ArrowProperty());
			}
		}


		/// <summary>
		/// These item fields are assigned in AddKnownArrowStyles when its loop reaches the matching
		/// enum values.
		/// </summary>
		public void EnableEquilibriumArrows(bool enable) {
			itemEquilibriumArrows.Enabled=enable;
			itemEquilibriumArrows2.Enabled=enable;
		}
        public void EnableNoneArrowStyle(bool enable) {
            itemNoneDirection.Enabled = enable; }
        public void EnableMarkReaction(bool enable) {
            itemMarkReaction.Enabled = enable; }

		protected void AddKnownArrowStyles(ArrowStyleType[] customArrowStyles) {
			// assemble all standard arrow styles
			myValues = (customArrowStyles == null) ? Enum.GetValues(typeof(ArrowStyleType)) : customArrowStyles;
			m_arrArrowStyle.AddRange(myValues);

			System.Array myDirValues = Enum.GetValues(typeof(ArrowDirType));
			ToolStripMenuItem item = null;
			
            //adds submenus to menu for each arrow styles
            itemNoneDirection = new ToolStripMenuItem(sKnownDirectionTitle[(int)ArrowDirType.No]);
			AddOwnerDrawItem(itemNoneDirection,new ArrowProperty());
			// Starts at 1 because index 0, the None entry, was just added as a plain top-level
			// item without a submenu.
			for (int i = 1; i < myDirValues.Length; i++) {
				if(i == (int)ArrowDirType.Equilibrium) {
					itemEquilibriumArrows= new ToolStripMenuItem(sKnownDirectionTitle[(int)ArrowDirType.Equilibrium]);
					Items.Add(itemEquilibriumArrows);
				}
                else if(i==(int)ArrowDirType.HalfEquilibrium) {
					itemEquilibriumArrows2= new ToolStripMenuItem(sKnownDirectionTitle[(int)ArrowDirType.HalfEquilibrium]);
					Items.Add(itemEquilibriumArrows2);
				}
				else if(i==(int)ArrowDirType.MarkReaction) {
					itemMarkReaction= new ToolStripMenuItem(sKnownDirectionTitle[(int)ArrowDirType.MarkReaction]);
					Items.Add(itemMarkReaction);
				}
				else {
					Items.Add(sKnownDirectionTitle[i]);
				}

				// Mark Reaction gets one sub-item per FailedArrowType value, named and titled by
				// the enum name; the index overload of AddOwnerDrawItem is used because the tag's
				// dir is left at its default and cannot find the parent.
				if(i==(int)ArrowDirType.MarkReaction) {
					ArrayList arrFailedArrowType = new ArrayList();
					arrFailedArrowType.AddRange(Enum.GetValues(typeof(FailedArrowType)));
					for (int j = 0; j < arrFailedArrowType.Count; j++) {
						FailedArrowType itemFailedArrowType = (FailedArrowType)arrFailedArrowType[j];
						item = new ToolStripMenuItem(itemFailedArrowType.ToString());
						item.Name=itemFailedArrowType.ToString();
						AddOwnerDrawItem(item,i,new ArrowProperty(itemFailedArrowType));
					}
				}
				else {
					// for each arrow style, add a menu item and draw owner style bitmaps
					for (int j = m_arrArrowStyle.Count; j > 0 ; j--) {
						// Block styles are left out of the Equilibrium and 1/2 Equilibrium
						// submenus.
						if((i == (int)ArrowDirType.Equilibrium || i == (int)ArrowDirType.HalfEquilibrium ) && ((ArrowStyleType)m_arrArrowStyle[j-1] == ArrowStyleType.Block ||
							(ArrowStyleType)m_arrArrowStyle[j-1] == ArrowStyleType.FilledBlock ||
							(ArrowStyleType)m_arrArrowStyle[j-1] == ArrowStyleType.OpenBlock))
							continue;
						ArrowStyleType style = (ArrowStyleType)m_arrArrowStyle[j-1];
						string sStyle = ((int)style).ToString();
						// Enum.GetValues returns values sorted by value, so position i gives the
						// direction whose title sits at index i.
						ArrowDirType dir = (ArrowDirType)myDirValues.GetValue(i);
						// Text such as "1/3" is direction and style as integers; MR paints an
						// arrow over the text area instead of showing it.
						item = new ToolStripMenuItem(((int)dir).ToString() + "/" + sStyle);
						AddOwnerDrawItem(item,new ArrowProperty(dir,style));
					}
				}
			}
		}

		/// <summary>
		/// Wires the click, stores the tag, and nests the item under the first top-level entry
		/// whose text equals the title at index j; with no match it lands at top level.
		/// </summary>
		private void AddOwnerDrawItem(ToolStripMenuItem item,int j,ArrowProperty arrowProperty) {
			item.Click += new System.EventHandler(this.menuItem_Click);
			item.Tag = arrowProperty;
			for (int i = 0; i < Items.Count; i++) {
				if (Items[i].Text.Equals(sKnownDirectionTitle[j])) {
					((ToolStripMenuItem)Items[i]).DropDown.Items.Add(item);
					return;
				}
			}
			Items.Add(item);
		}

		/// <summary>
		/// Same placement keyed on arrow.dir; a dir of No always goes straight to top level.
		/// </summary>
		protected void AddOwnerDrawItem(ToolStripMenuItem item,ArrowProperty arrow) {
			item.Click += new System.EventHandler(this.menuItem_Click);
			item.Tag = arrow;
			if (arrow.dir!=ArrowDirType.No) {
				for (int i = 0; i < Items.Count; i++) {
					if (Items[i].Text.Equals(sKnownDirectionTitle[(int)arrow.dir])) {
						((ToolStripMenuItem)Items[i]).DropDown.Items.Add(item);
						return;
					}
				}
				Items.Add(item);
			}
			else Items.Add(item);
		}
		#region menu item handler
		/// <summary>
		/// Automatic sets only choice and leaves the previous direction and style fields as they
		/// were; every other wired item copies all three tag fields. ItemClicked is then raised
		/// with null arguments.
		/// </summary>
		private void menuItem_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item=sender as ToolStripMenuItem;
			if(item==itemAutomatic) {
				choice = ArrowStyleMenuChoice.choiceAutomatic;
			} else {
                choice = ArrowStyleMenuChoice.choiceKnownArrowStyle;
                choice_of_ArrowStyle = ((ArrowProperty)item.Tag).style;
                choice_of_Direction = ((ArrowProperty)item.Tag).dir;
                choice_of_FailedArrow = ((ArrowProperty)item.Tag).fArrow;
            }
			// Execute Item Clicked Event
			if (ItemClicked != null)
				ItemClicked(this,null);
		}
		#endregion

		#region code for owner drawing the arrow styles into the menu
		/// <summary>
		/// Replaces text drawing on menu items with arrow previews, reading item fields of the
		/// owning menu.
		/// </summary>
		internal class MR : ToolStripProfessionalRenderer
		{
			private ArrowStyleMenu _owner;
			public MR(ArrowStyleMenu owner)
			{
				_owner = owner;
			}
			/// <summary>
			/// Tags of type ArrowStyleType draw the enum name; items whose Text and Name are both
			/// "Cross" or both "None" keep normal text; other tagged items, except Automatic and
			/// More, get an arrow; untagged direction titles fall back to normal text.
			/// </summary>
			protected override void OnRenderItemText(System.Windows.Forms.ToolStripItemTextRenderEventArgs e)
			{
				// Get the different things we need to know for our rendering.
				ToolStripMenuItem item = e.Item as ToolStripMenuItem;
				Rectangle rc = e.TextRectangle;
				Graphics g = e.Graphics;
				// The owner's Font property is used here, not ItemFont.
				System.Drawing.Font itemDrawingFont = _owner.Font;
                ArrowProperty itemArrowStyle = null;
                if (item.Tag is ArrowStyleType)
                    g.DrawString(item.Tag.ToString(), itemDrawingFont, new SolidBrush(SystemColors.WindowText), rc);
                else if ((item.Text == "Cross" && item.Name == "Cross") || (item.Text == "None" && item.Name == "None"))
                    base.OnRenderItemText(e);
                else {
                    //display the arrowstyle on MEnu
                    if (item != _owner.itemAutomatic)
                        itemArrowStyle = (ArrowProperty)item.Tag;
                    if (item != _owner.itemMoreArrowStyle && itemArrowStyle != null)
                        PaintArrow(item.Selected, rc, g, itemArrowStyle);
                    else
                        base.OnRenderItemText(e);
                }
			}
            #region arrowstyle render methods
            //class to Render arrowstyle on the menuitem
            private class MenuItemArrowPath {
                /// <summary>
                /// Head1 is the head at the right end, Head2 the head at the left end, and Line is
                /// a polyline drawn as consecutive segments.
                /// </summary>
                public Point[] Line, Head1, Head2;
                public MenuItemArrowPath() {Line=null;Head1=null;Head2=null;}
            }

            //method to draw the arrowstyle
            #region PaintArrow method
            static internal void PaintArrow(bool selected,Rectangle rc,Graphics g,ArrowProperty currentKnown) {
                Pen myPen=new Pen(System.Drawing.SystemColors.WindowText,1);
				Brush myBrush=GetArrowHeadBrush(currentKnown.style,System.Drawing.SystemColors.WindowText);
                MenuItemArrowPath mip=null;
				if(currentKnown.dir == ArrowDirType.Equilibrium || currentKnown.dir == ArrowDirType.HalfEquilibrium) {
					mip = GetMenuItemArrowPath(new Rectangle(rc.Left,rc.Top,rc.Width,rc.Height/2),currentKnown.style,ArrowDirType.AtSecond);
					if(mip!=null) {
						if(mip.Head1 != null) {
							g.DrawPolygon(myPen,mip.Head1);
							g.FillPolygon(myBrush,mip.Head1);
						}
						if(mip.Head2 != null) {
							g.DrawPolygon(myPen,mip.Head2);
							g.FillPolygon(myBrush,mip.Head2);
						}
						if(mip.Line != null) {
							for(int i=0;i<mip.Line.Length-1;i++) {
								g.DrawLine(myPen,mip.Line[i],mip.Line[i+1]);
							}
						}
					}
					if (currentKnown.dir==ArrowDirType.Equilibrium)
						mip=GetMenuItemArrowPath(new Rectangle(rc.Left,rc.Top+rc.Height/2,rc.Width,rc.Height/2),currentKnown.style,ArrowDirType.AtFirst);
					else
						mip=GetMenuItemArrowPath(new Rectangle(rc.Left+rc.Width/4,rc.Top+rc.Height/2,rc.Width/2,rc.Height/2),currentKnown.style,ArrowDirType.AtFirst);
				}
				else
					mip=GetMenuItemArrowPath(new Rectangle(rc.Left,rc.Top,rc.Width,rc.Height),currentKnown.style,currentKnown.dir);

				if(mip!=null) {
					if(mip.Head1 != null) {
						g.DrawPolygon(myPen,mip.Head1);
						g.FillPolygon(myBrush,mip.Head1);
					}
					if(mip.Head2 != null) {
						g.DrawPolygon(myPen,mip.Head2);
						g.FillPolygon(myBrush,mip.Head2);
					}
					if(mip.Line != null) {
						for(int i=0;i<mip.Line.Length-1;i++) {
							g.DrawLine(myPen,mip.Line[i],mip.Line[i+1]);
						}
					}
				}
				myBrush.Dispose();
				myPen.Dispose();
			}
            #endregion
            #region UTILS methods for MenuItemArrow
            // Utility function to create the arrow head brush
            static private Brush GetArrowHeadBrush(ArrowStyleType style, System.Drawing.Color fill)
            {
                // Open styles get Color.Empty, which has zero alpha, so FillPolygon leaves only
                // the outline drawn by DrawPolygon.
                switch (style)
                {
                    case ArrowStyleType.FilledBow:
                    case ArrowStyleType.FilledHalfBow:
                    case ArrowStyleType.FilledHalfTriangle:
                    case ArrowStyleType.FilledTriangle:
                    case ArrowStyleType.FilledBlock:
                        return new SolidBrush(fill);
                    default:
                        return new SolidBrush(Color.Empty);
                }
            }


            // Utility function to know if its an Fsblock
            static private bool isBlock(ArrowStyleType style)
            {
                return (style == ArrowStyleType.Block || style == ArrowStyleType.FilledBlock
                    || style == ArrowStyleType.OpenBlock);
            }

		// Utility function to set the path for drawing the arrow
            static private MenuItemArrowPath GetMenuItemArrowPath(Rectangle rect, ArrowStyleType style, ArrowDirType dir)
            {
				// For an 80 by 16 rect at top 0: l = min(10,20) = 10, thckHead = min(5,7) = 5,
				// thckTail = 4, center = 8. In an 8-high equilibrium band thckHead drops to
				// min(5,3) = 3.
				int l = Math.Min(10,rect.Width/4);
				int thckHead = Math.Min(5,rect.Height/2-1);
				// thckTail sets the notch depth of bow heads, placing ah[3] at left+l-thckTail and
				// ah[6] at right-l+thckTail.
				int thckTail = 2*l/5;
				int center = (rect.Top + rect.Bottom)/2;
				int left = rect.Left;
				int right = rect.Right;
                MenuItemArrowPath mip = new MenuItemArrowPath();

				
				// Six points on the centerline of the arrow head
                //        rect
                //        ****-*-*-*-*-*-*-*-*-*-*-*-*-*-*-****
                //      2/04/10   6       5         3      157
                // 8       1                           9      *
                //
                // 1,9 arrows in + and - direction, with tip at 6 and 7, width 2l, thckness thckHead

				Point[] ah = new Point[] {
					new Point(left+l,center-thckHead),
					new Point(right-l,center-thckHead),
					new Point(left,center),
					new Point(left+l-thckTail,center),
					new Point(left+l,center),
					new Point(right-l,center),
					new Point(right-l+thckTail,center),
					new Point(right,center),
					new Point(left+l,center+thckHead),
					new Point(right-l,center+thckHead)
				};

				// thinner set of points 
				Point[] a = new Point[] {
					new Point(left+l/2,center-thckHead/2),
					new Point(left+l,center-thckHead/2),
					new Point(right-l,center-thckHead/2),
					new Point(right-l/2,center-thckHead/2),
					new Point(left+l/2,center+thckHead/2),
					new Point(left+l,center+thckHead/2),
					new Point(right-l,center+thckHead/2),
					new Point(right-l/2,center+thckHead/2)
				};
				// Line is only for Optional
				mip.Line = null;
				// Heads are chosen by testing the AtSecond and AtFirst bits, so a direction with
				// both bits set gets both heads. Block styles instead compare dir exactly and
				// describe the whole arrow as one shape.
				switch (style)
				{
					case ArrowStyleType.FilledBow:
					case ArrowStyleType.OpenBow:
						if((dir&ArrowDirType.AtSecond)!=0) mip.Head1 = new Point[]{ah[6],ah[1],ah[7],ah[9]};
						if((dir&ArrowDirType.AtFirst)!=0) mip.Head2 = new Point[]{ah[3],ah[0],ah[2],ah[8]};
						break;
					case ArrowStyleType.FilledHalfBow:
					case ArrowStyleType.OpenHalfBow:
						if((dir&ArrowDirType.AtSecond)!=0) mip.Head1 = new Point[]{ah[6],ah[1],ah[7]};
						if((dir&ArrowDirType.AtFirst)!=0) mip.Head2 = new Point[]{ah[3],ah[0],ah[2]};
						break;
					case ArrowStyleType.OpenHalfTriangle:
					case ArrowStyleType.FilledHalfTriangle:
						if((dir&ArrowDirType.AtSecond)!=0) mip.Head1 = new Point[]{ah[5],ah[1],ah[7]};
						if((dir&ArrowDirType.AtFirst)!=0) mip.Head2 = new Point[]{ah[4],ah[0],ah[2]};
						break;
					case ArrowStyleType.FilledTriangle:
					case ArrowStyleType.OpenTriangle:
						if((dir&ArrowDirType.AtSecond)!=0) mip.Head1 = new Point[]{ah[5],ah[1],ah[7],ah[9]};
						if((dir&ArrowDirType.AtFirst)!=0) mip.Head2 = new Point[]{ah[4],ah[0],ah[2],ah[8]};
						break;
					case ArrowStyleType.OpenAngle:
						// Tip, upper wing, tip, lower wing: the polygon folds back on itself and
						// shows as two strokes forming an open angle.
						if((dir&ArrowDirType.AtSecond)!=0) mip.Head1 = new Point[]{ah[7],ah[1],ah[7],ah[9]};
						if((dir&ArrowDirType.AtFirst)!=0) mip.Head2 = new Point[]{ah[2],ah[0],ah[2],ah[8]};
						break;
					case ArrowStyleType.OpenHalfAngle:
						if((dir&ArrowDirType.AtSecond)!=0) mip.Head1 = new Point[]{ah[7],ah[1],ah[7]};
						if((dir&ArrowDirType.AtFirst)!=0) mip.Head2 = new Point[]{ah[2],ah[0],ah[2]};
						break;
					case ArrowStyleType.Block:
					case ArrowStyleType.FilledBlock:
						if(dir==ArrowDirType.AtSecond) {
							// One polygon covers the narrow body from the a points and the wide
							// head from the ah points.
							mip.Head1 = new Point[]{ah[1],ah[7],ah[9],a[6],a[4],a[0],a[2]};
						}
						else if(dir==ArrowDirType.AtFirst) {
							mip.Head1 = new Point[]{ah[0],ah[2],ah[8],a[5],a[7],a[3],a[1]};
						}
						else if(dir==ArrowDirType.AtBoth) {
							mip.Head1 = new Point[]{ah[1],ah[7],ah[9],a[6],a[5],ah[8],ah[2],ah[0],a[1],a[2]};
						}
						break;
					case ArrowStyleType.OpenBlock:
						if(dir==ArrowDirType.AtSecond) {
							// OpenBlock is drawn only as an outline polyline, with no head
							// polygon.
							mip.Line = new Point[]{a[0],a[3],ah[1],ah[7],ah[9],a[7],a[4]};
						}
						else if(dir==ArrowDirType.AtFirst) {
							mip.Line = new Point[]{a[3],a[0],ah[0],ah[2],ah[8],a[4],a[7]};
						}
						else if(dir==ArrowDirType.AtBoth) {
							mip.Line = new Point[]{a[0],a[3],ah[1],ah[7],ah[9],a[7],a[4],ah[8],ah[2],ah[0]};
						}
						break;
				}

				// Non-block styles get a shaft from each head's first point, its inner end, or
				// from the bare end ah[2] or ah[7] when that side has no head.
				if(!isBlock(style))
				{
					mip.Line = new Point[2];
					if(mip.Head1 != null) mip.Line[1] = mip.Head1[0];
					else mip.Line[1] = ah[7];
					if(mip.Head2 != null) mip.Line[0] = mip.Head2[0];
					else mip.Line[0] = ah[2];
				}
				return mip;
			}
            #endregion
            #endregion
		}
		#endregion
		// Event Handlers
        public event System.Windows.Forms.ToolStripItemClickedEventHandler ItemClicked;
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
        }
        #endregion
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
	public class ComboBoxWidget : CALSARIX.Draw.Modules.Widget
	{
		/// <summary>
		/// Identifies this widget kind by the string "combobox".
		/// </summary>
		public static readonly CALSARIX.Draw.Nodes.NodeProperty OTYPE = CALSARIX.Draw.Nodes.NodeProperty.Create("combobox");

        public ComboBoxWidget(CALSARIX.Draw.Nodes.NodeProperty objProp) : base(objProp)
		{
        }
		/// <summary>
		/// Pushes the selection from the node attributes into the wrapped control, which must be a
		/// ComboBox.
		/// </summary>
		public override void Update()
		{
			int sel = SelectedItemIndex;
			((ComboBox)component).SelectedIndex = sel;
		}
		
		/// <summary>
		/// The "select" attribute is 1-based: "3" gives index 2 and a missing or empty value gives
		/// 0. "0" gives -1, which ComboBox reads as no selection; non-numeric text makes int.Parse
		/// throw.
		/// </summary>
		public virtual int SelectedItemIndex
		{
			get
			{
				String sel = GetAttributeValue("select");
				if (sel != null && sel.Length > 0)
					return int.Parse(sel) - 1;
				else
					return 0;
			}
		}
	}
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class DialogWidget : CALSARIX.Draw.Modules.Widget
	{
        private void InitBlock()
        {
            // Reassigns the shared static OTYPE each time a DialogWidget is constructed.
            OTYPE = CALSARIX.Draw.Nodes.NodeProperty.Create("dialog");
        }
        public CALSARIX.Draw.Modules.Editor.GenericEditorModule Editor
		{
			get
			{
				return theEditor;
			}
			set
			{
				theEditor = value;
			}
		}
		
		public const System.String AVAILABEL = "AVAILABLE_SPACE";
		public const System.String LOWERRIGHT = "LOWER_RIGHT";
		public const System.String LOWERLEFT = "LOWER_LEFT";
		public const System.String UPPERRIGHT = "UPPER_RIGHT";
		public const System.String UPPERLEFT = "UPPER_LEFT";
		
		/// <summary>
		/// Editor must be set first, since theEditor is dereferenced without a check. The dialog
		/// opens only when the component is a Form that is not already visible, so a repeated
		/// action does not reopen it; ShowDialog blocks until it closes.
		/// </summary>
		override public void  ActionPerformed(System.Object event_sender, System.EventArgs ae)
		{
			if (component != null && component is Form)
			{
				Form d = (Form) component;
				Form owner = null;
				CALSARIX.Draw.Interfaces.IIntegrator editor = theEditor.Integrator;
				// The integrator becomes the dialog's owner only when it is itself a Form;
				// otherwise ShowDialog gets null.
				if (editor is Form)
				{
					owner = (Form) editor;
				}
				
				if (!d.Visible)
				{
					d.StartPosition = FormStartPosition.CenterParent;
					d.ShowDialog(owner);
				}
			}
		}
		
		private CALSARIX.Draw.Modules.Editor.GenericEditorModule theEditor;
		
		public String Position
		{
			get
			{
				return _position;
			}
			set
			{
				_position = value;
			}
		}
		
		private System.String _position;
		
		public static CALSARIX.Draw.Nodes.NodeProperty OTYPE;
		
		public DialogWidget(CALSARIX.Draw.Nodes.NodeProperty objProp) : base(objProp)
		{
			InitBlock();
		}
	}

	[ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class FlowLayoutManager : LayoutManager
	{
		private Alignment align;
		
		private int _hGap;
		private int _vGap;
		
		private const String ALIGNMENT = "Alignment";
		
		/// <summary>
		/// Defaults are centered rows with 5-pixel gaps.
		/// </summary>
		public FlowLayoutManager()
		{
			align = Alignment.Center;
			hGap = 5;
			vGap = 5;
		}
		
		protected override void  DoLayout()
		{
			// Example: width 200, zero insets, gap 5 gives maxwidth 190.
			int maxwidth = myContainer.Width - (insets.Left + insets.Right + _hGap * 2); // there needs to be a gap on the left and right
			System.Windows.Forms.Control.ControlCollection comps = myContainer.Controls;
			int nmembers = comps.Count;
			int x = 0, y = insets.Top + _vGap;
			int rowh = 0, start = 0;
			
			bool ltr = myContainer.RightToLeft == RightToLeft.No;
			
			for (int i = 0; i < nmembers; i++)
			{
				Control c = comps[i];
				if (c.Visible && GetIncludeInLayout(c))
				{
					Size d = c.Size;
					
					// The first control of a row is always placed even if wider than maxwidth. The
					// fit test leaves out the gap: with 80-wide controls, the second fits (80+80 =
					// 160) and x becomes 165; the third fails (245 > 190) and starts a new row.
					if ((x == 0) || ((x + d.Width) <= maxwidth))
					{
						if (x > 0)
						{
							x += _hGap;
						}
						x += d.Width;
						rowh = System.Math.Max(rowh, d.Height);
					}
					else
					{
						// Flushes the row from start up to i, passing the unused width (190 - 165
						// = 25 in the example) for alignment; the new row then begins with control
						// i.
						moveComponents(insets.Left + _hGap, y, maxwidth - x, rowh, start, i, ltr);
						x = d.Width;
						y += _vGap + rowh;
						rowh = d.Height;
						start = i;
					}
				}
			}
			
			// Places the last row, which always runs to the end of the collection.
			moveComponents(insets.Left + _hGap, y, maxwidth - x, rowh, start, nmembers, ltr);
		}
		
		/// <summary>
		/// width is the row's leftover space. Left and Right take it as an offset only in one
		/// reading direction, Center takes half (25 gives 12), and Trailing always takes all of it.
		/// </summary>
		private void  moveComponents(int x, int y, int width, int height, int rowStart, int rowEnd, bool ltr)
		{
			switch (align)
			{
				
				case Alignment.Left: 
					x += ltr ? 0 : width;
					break;
				
				case Alignment.Center: 
					x += width / 2;
					break;
				
				case Alignment.Right: 
					x += ltr ? width : 0;
					break;
				
				case Alignment.Trailing:
					x += width;
					break;
			}
			
			// Hidden or excluded controls inside the index range are skipped, the same as in
			// DoLayout.
			for (int i = rowStart; i < rowEnd; i++)
			{
				Control m = myContainer.Controls[i];
				if (m.Visible && GetIncludeInLayout(m))
				{
					if (ltr)
					{
						// Each control is centered vertically in the row height.
						m.Location = new Point(x, y + (height - m.Height) / 2);
					}
					else
					{
						// Right-to-left mirrors the position across the container width.
						m.Location = new Point(myContainer.Width - x - m.Width, y + (height - m.Height) / 2);							
					}
					x += m.Width + _hGap;
				}
			}
		}
		
		public override string GetLayoutString(Control c)
		{
			return base.GetLayoutString(c);
		}
		
		public override void SetLayoutString(Control c, string properties)
		{
			// A null control is ignored rather than passed to the base class.
			if (c == null)
				return;
			base.SetLayoutString(c, properties);
		}
		
		public Alignment Align
		{
			get
			{
				return align;
			}
			
			set
			{
				align = value;
			}
		}
		
		public int hGap
		{
			get
			{
				return _hGap;
			}
			
			set
			{
				_hGap = value;
			}
		}
		
		public int vGap
		{
			get
			{
				return _vGap;
			}
			
			set
			{
				_vGap = value;
			}
		}
	}
}
