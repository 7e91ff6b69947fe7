/*
 * Builds a drop-down menu for choosing a reaction arrow: a top-level heading for each arrow
 * direction after the first, with a submenu of arrow styles drawn as pictures, plus a run of
 * failed-arrow entries after the mark-reaction heading. Each picture entry carries an
 * ArrowProperty and is painted through ArrowStyleMenu.MR. Clicking an entry copies its direction,
 * style and failed-arrow kind into this item's choice fields, then raises the drop-down's own
 * Activate, so listeners read MyDirectionChoice, MyArrowStyleChoice and MyFailedArrowChoice
 * afterwards. The setPreselected methods walk the item tree and check the entry that matches a
 * given state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TD.SandBar;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;


namespace CALSARIX.Draw.Editor.Gui
{
    #region local class 

    /// <summary>
    /// Menu entry for one failed-arrow kind; when arrowproperty is null, as for the mark-reaction
    /// heading, it paints nothing beyond what the base renderer draws.
    /// </summary>
    public class FailedArrowItem : MenuButtonItem,IOwnerDraw
	{
        /// <summary>
        /// Set by AddOwnerDrawItem; holds the failed-arrow kind that menuItem_Click copies out and
        /// that setPreselectedChoiceFArrow matches against.
        /// </summary>
        internal ArrowStyleMenu.ArrowProperty arrowproperty;
        public FailedArrowItem(String s) : base(s) { }
        public FailedArrowItem() : this("          "){}

        public void DrawMenuItem(Graphics graphics, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial)
        {
            // The paint area starts past the menu's left margin and keeps the same right edge:
            // bounds at X 0 with width 120 and a margin of 24 give X 24, width 96.
            Rectangle r = ButtonInnerBounds;
            r.X += marginWidth;
            r.Width -= marginWidth;
            if (arrowproperty != null)
            {
                ArrowStyleMenu.MR.PaintArrow(Checked, r, graphics, arrowproperty);
            }
        }
	}
    /// <summary>
    /// Entry for one direction and style pair; with a title and a null arrowproperty it also serves
    /// as the equilibrium and half-equilibrium headings, whose submenus hold the style entries.
    /// </summary>
    public class ArrowStyleItem : MenuButtonItem, IOwnerDraw
	{
        internal ArrowStyleMenu.ArrowProperty arrowproperty;
        public ArrowStyleItem() : this("          ") { }
        public ArrowStyleItem(String s) : base(s) { }
        public void DrawMenuItem(Graphics graphics, IPopupMenuHost host, int marginWidth, DrawItemState state, bool drawSpecial)
        {
            // Same margin shift as FailedArrowItem before painting.
            Rectangle r = ButtonInnerBounds;
            r.X += marginWidth;
            r.Width -= marginWidth;
            if (arrowproperty != null)
            {
                ArrowStyleMenu.MR.PaintArrow(Checked,r, graphics, arrowproperty);
            }
        }
	}
    #endregion

    public class ArrowStyleDropDownMenuItem : DropDownMenuItem,ImageHolder
    {
        /// <summary>
        /// Until an entry is clicked these return the field defaults: FilledTriangle for the style
        /// and the enum's zero value for the other two.
        /// </summary>
        public ArrowDirType MyDirectionChoice { get { return choice_of_Direction; } }
        public ArrowStyleType MyArrowStyleChoice { get { return this.choice_of_ArrowStyle; } }
        public FailedArrowType MyFailedArrowChoice { get { return this.choice_of_failedArrow; } }


        #region private members
        private ArrowDirType choice_of_Direction;
        private ArrowStyleType choice_of_ArrowStyle = ArrowStyleType.FilledTriangle;
        private FailedArrowType choice_of_failedArrow;

        /// <summary>
        /// Integer forms of a style and direction, starting at FilledTriangle and AtSecond;
        /// menuItem_Click updates only the choice_ fields, not these.
        /// </summary>
        internal int ArrowStyle = (int)ArrowStyleType.FilledTriangle;
        internal int ArrowDirection = (int)ArrowDirType.AtSecond;

        #endregion

        #region ctor

        private System.Drawing.Image heldImage;
        public ArrowStyleDropDownMenuItem(System.Drawing.Image image)
        {
            // Image is what the menu shows; HeldImage keeps a second reference to the same image.
            HeldImage = Image = image;

            Array arrowStyles = null;
            arrowStyles = System.Enum.GetValues(typeof(ArrowStyleType));
            System.Collections.ArrayList ArrowStyleArray = new System.Collections.ArrayList();
            // The enum values are copied into lists so the loops below can index them from the
            // end.
            ArrowStyleArray.AddRange(arrowStyles);
            System.Collections.ArrayList FailedArrowArray = new System.Collections.ArrayList();
            FailedArrowArray.AddRange(System.Enum.GetValues(typeof(FailedArrowType)));
            Array directions = System.Enum.GetValues(typeof(ArrowDirType));
             ArrowStyleItem firstitem = null;
            // The first entry is a picture item built from the parameterless ArrowProperty and
            // added before any direction heading.
            firstitem = new ArrowStyleItem();
            AddOwnerDrawItem(firstitem, new ArrowStyleMenu.ArrowProperty());
            // Starts at 1 and uses dirIndex both as an array index and as the enum's integer
            // value, so the comparisons below line up only when ArrowDirType values run 0, 1, 2
            // and so on in declaration order; index 0 gets no heading.
            for (int dirIndex = 1; dirIndex < directions.Length; dirIndex++)
            {

                if (dirIndex == (int)ArrowDirType.Equilibrium)
                {
                    // The two equilibrium headings are kept in fields so EnableEquilibriumArrows
                    // can toggle them; their null arrowproperty makes setPreselectedChoice descend
                    // into them.
                    EquilibriumTypeItem = new ArrowStyleItem(ArrowStyleMenu.sKnownDirectionTitle[(int)ArrowDirType.Equilibrium]);
                    base.Items.Add(EquilibriumTypeItem);
                }
                else if (dirIndex == (int)ArrowDirType.HalfEquilibrium)
                {
                    HalfEquilibriumTypeItem = new ArrowStyleItem(ArrowStyleMenu.sKnownDirectionTitle[(int)ArrowDirType.HalfEquilibrium]);
                    base.Items.Add(HalfEquilibriumTypeItem);

                }
                else if (dirIndex == (int)ArrowDirType.MarkReaction)
                {
                    // The mark-reaction heading is a FailedArrowItem, so EnableMarkReaction, which
                    // scans top-level FailedArrowItems, switches it along with the entries.
                    failedArrowTypeItem = new FailedArrowItem(ArrowStyleMenu.sKnownDirectionTitle[(int)ArrowDirType.MarkReaction]);
                    base.Items.Add(failedArrowTypeItem);
                }
                else
                {

                    // Other directions get a plain text heading; AddOwnerDrawItem later finds it
                    // by comparing Text with the same title.
                    base.Items.Add(ArrowStyleMenu.sKnownDirectionTitle[dirIndex]);
                }




                // Failed-arrow entries go through the FailedArrowItem overload, which adds them at
                // the top level right after the heading rather than into a submenu.
                if (dirIndex == (int)ArrowDirType.MarkReaction)
                {

                    // Counts down and reads element i - 1, so entries appear in reverse enum
                    // order: values A, B, C are added as C, B, A.
                    for (int i = FailedArrowArray.Count; i > 0; i--)
                    {
                        FailedArrowType aStyle = (FailedArrowType)FailedArrowArray[i - 1];
                        // This overwrites the heading reference assigned above, so
                        // failedArrowTypeItem ends up pointing at the last failed-arrow entry
                        // added.
                        failedArrowTypeItem = new FailedArrowItem(aStyle.ToString());
                        failedArrowTypeItem.Tag = aStyle;
                        
                        AddOwnerDrawItem(failedArrowTypeItem, new ArrowStyleMenu.ArrowProperty(aStyle));


                    }
                }
                else
                {
                    for (int i = ArrowStyleArray.Count; i > 0; i--)
                    {
                        // For the equilibrium and half-equilibrium directions the Empty style is
                        // left out; every other direction gets one entry per style.
                        if (
                        !(dirIndex == (int)ArrowDirType.Equilibrium || dirIndex == (int)ArrowDirType.HalfEquilibrium)
                        || (
                        (ArrowStyleType)ArrowStyleArray[i - 1] != ArrowStyleType.Empty
                        &&
                        (ArrowStyleType)ArrowStyleArray[i - 1] != ArrowStyleType.Empty
                        &&
                         (ArrowStyleType)ArrowStyleArray[i - 1] != ArrowStyleType.Empty
                        )
                         )
                        {
                            ArrowStyleType aStyle = (ArrowStyleType)ArrowStyleArray[i - 1];
                            ArrowDirType aDir = (ArrowDirType)directions.GetValue(dirIndex);
                            ArrowStyleItem styleItem = new ArrowStyleItem();

                            // AddOwnerDrawItem puts this entry under the heading whose title
                            // belongs to aDir.
                            AddOwnerDrawItem(styleItem, new ArrowStyleMenu.ArrowProperty(aDir, aStyle));
                        }


                    }
                }

            }
        }
        #endregion

        #region items

        private ArrowStyleItem EquilibriumTypeItem;
        private ArrowStyleItem HalfEquilibriumTypeItem;
        private FailedArrowItem failedArrowTypeItem; 
        #endregion


        /// <summary>
        /// Failed-arrow entries always go to the top level; no heading lookup is made.
        /// </summary>
        void AddOwnerDrawItem(FailedArrowItem fitem, ArrowStyleMenu.ArrowProperty arrowProperty)
        {

            fitem.Activate += new EventHandler(menuItem_Click);
            fitem.arrowproperty = arrowProperty;
            base.Items.Add(fitem);
        }
        /// <summary>
        /// An entry with a nonzero dir goes under the first top-level item whose Text equals that
        /// direction's title; if none matches, or dir is zero, it is added at the top level.
        /// </summary>
        protected void AddOwnerDrawItem(ArrowStyleItem item, ArrowStyleMenu.ArrowProperty arrow)
        {
            item.Activate += new EventHandler(menuItem_Click);
            item.arrowproperty = arrow;
            if (arrow.dir != 0)
            {
                for (int i1 = 0; i1 < Items.Count; i1++)
                {
                    // Only the top level is searched, so a heading must exist before its style
                    // entries are added, as the constructor's order ensures.
                    if (Items[i1].Text.Equals(ArrowStyleMenu.sKnownDirectionTitle[(int)arrow.dir]))
                    {
                        Items[i1].Items.Add(item);
                        return;
                    }
                }
                base.Items.Add(item);
            }
            else
            {
                base.Items.Add(item);
            }
        }
        #region event handling
        /// <summary>
        /// Shared Activate handler for both entry types; any sender that is not an ArrowStyleItem
        /// is cast to FailedArrowItem, so only these two kinds may be wired to it.
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
            ArrowStyleItem styleItem = sender as ArrowStyleItem;
            ArrowStyleMenu.ArrowProperty arrowProperty = styleItem != null ? styleItem.arrowproperty : ((FailedArrowItem)sender).arrowproperty;
            this.choice_of_ArrowStyle = arrowProperty.style;
            this.choice_of_Direction = arrowProperty.dir;
            this.choice_of_failedArrow = arrowProperty.fArrow;
            // Raised after the three choice fields are set, so the drop-down's listeners see the
            // new values.
            base.PerformActivate();
            
        }

        private void mi_Activate(object sender, System.EventArgs e)
        {
            base.PerformActivate();
        }

        /// <summary>
        /// Checks the entry whose direction and style integers equal dir and style, and unchecks
        /// the entries visited before it.
        /// </summary>
        internal void setPreselectedChoice(int dir, int style)
        {

            setPreselectedChoice(Items, dir, style);
        }

        /// <summary>
        /// Depth-first walk: headings are either plain items with children or ArrowStyleItems with
        /// a null arrowproperty, and both are descended into.
        /// </summary>
        private void setPreselectedChoice(MenuItemBase.MenuItemCollection items, int dir, int style)
        {
            foreach (MenuButtonItem mi in items)
            {
                if (mi is ArrowStyleItem)
                {
                    ArrowStyleItem astmi = mi as ArrowStyleItem;
                    if (astmi.arrowproperty == null)
                    {
                        if (mi.HasChildren) this.setPreselectedChoice(mi.Items, dir, style);
                        continue;
                    }
                    bool b = (
                        (int)(astmi.arrowproperty.dir) == dir &&
                        (int)(astmi.arrowproperty.style) == style);

                    astmi.Checked = b;


                    // Returns only from the current level; the caller continues with its remaining
                    // siblings, and later siblings at this level keep their previous Checked
                    // state.
                    if (b) return;
                }
                else if (mi.HasChildren)
                {
                    this.setPreselectedChoice(mi.Items, dir, style);

                }

              
            }
        }

        /// <summary>
        /// Scans only the top level, which is where the failed-arrow entries are placed.
        /// </summary>
        internal void setPreselectedChoiceFArrow(int farrow)
        {
            setPreselectedChoice(Items, farrow);
        }

        /// <summary>
        /// Also reaches the mark-reaction heading, since it is a FailedArrowItem too.
        /// </summary>
        internal void EnableMarkReaction(bool enable)
        {
           
                foreach (MenuButtonItem mi in Items)
                    if (mi is FailedArrowItem) mi.Enabled = enable;
            
        }
        private void setPreselectedChoice(MenuItemBase.MenuItemCollection items, int farrow)
        {
            foreach (MenuButtonItem mi in items)
            {
                if (mi is FailedArrowItem)
                {
                    FailedArrowItem astmi = mi as FailedArrowItem;
                    if (astmi.arrowproperty == null) continue;
                    bool b = astmi.arrowproperty.fArrow == (FailedArrowType)farrow;

                    astmi.Checked = b;
                    if (b) return;
                }
               

            }

        }

        /// <summary>
        /// Toggles only the two headings, not the style entries beneath them.
        /// </summary>
        internal void EnableEquilibriumArrows(bool b)
        {
            EquilibriumTypeItem.Enabled = HalfEquilibriumTypeItem.Enabled =b;
        }
        #endregion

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
