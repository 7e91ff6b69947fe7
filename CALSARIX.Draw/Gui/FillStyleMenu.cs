/*
 * Builds a context menu of fill styles, one item per style, each tagged with its FillStyles value.
 * A click records what was picked in choice and choice_of_FillStyle and then raises this class's
 * own ItemClicked event, so handlers should read MyChoice and MyFillStyleChoice from inside that
 * event. The nested MR renderer replaces each item's label with a swatch of the style it stands
 * for. The menu is filled once, at construction, in the order the item-adding helpers run.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using CALSARIX.Draw.Rendering;


namespace CALSARIX.Draw.Gui
{
   /// <summary>
    /// Context menu offering a choice of fill styles.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class FillStyleMenu : ContextMenuStrip
    {
        #region "Data Items"

        /// <summary>
        /// Stays choiceNone until the first click, because an enum field starts at zero.
        /// </summary>
        private FillStyleMenuChoice   choice;
        private ChemGraphicsObject.FillStyles   choice_of_FillStyle;
        protected Font itemFont;
        protected ToolStripMenuItem itemMoreFillStyle;
        protected ToolStripMenuItem itemAutomatic;
        /// <summary>
        /// Both the Automatic item's tag and its swatch come from this field. The tag is set once,
        /// during construction, from the initializer value. The renderer reads the field again on
        /// every paint.
        /// </summary>
        public ChemGraphicsObject.FillStyles TheAutoFillStyle = ChemGraphicsObject.FillStyles.NONE;
        protected Boolean bKeepMenuHeight;

        #endregion

        #region "Events"

        /// <summary>
        /// Hides ContextMenuStrip.ItemClicked, so code that subscribes through a base-class
        /// reference gets the base event and not this one. The event is raised with null event
        /// args.
        /// </summary>
        public new event ToolStripItemClickedEventHandler ItemClicked;

        #endregion

        #region "Constructors"

        /// <summary>
        /// Lists the standard fill styles, with no Automatic item.
        /// </summary>
        public FillStyleMenu()
        {
            ConstrInit(null, false, false);
        }
        /// <summary>
        /// Adds an Automatic item ahead of the custom styles.
        /// </summary>
        public FillStyleMenu(ChemGraphicsObject.FillStyles[] customFillStyles)
        {
            ConstrInit(customFillStyles, true, true);
        }

        public FillStyleMenu(Boolean bMenuItemAutomatic, Boolean bMenuItemMoreFillStyle)
        {
            ConstrInit(null, bMenuItemAutomatic, bMenuItemMoreFillStyle);
        }

        public FillStyleMenu(ChemGraphicsObject.FillStyles[] customFillStyles, Boolean bMenuItemAutomatic, Boolean bMenuItemMoreFillStyle)
        {
            ConstrInit(customFillStyles, bMenuItemAutomatic, bMenuItemMoreFillStyle);
        }

        #endregion

        #region "Properties"

        public Boolean KeepMenuHeight
        {
            get
            {
                return bKeepMenuHeight;
            }
            set
            {
                bKeepMenuHeight = value;
            }
        }

        /// <summary>
        /// Checks every item whose tag, read as an integer, equals st and unchecks all the others,
        /// so at most the matching styles stay checked. The foreach works because every item added
        /// here is a ToolStripMenuItem.
        /// </summary>
        public void setPreselectedFillStyle(int st)
        {
            foreach (ToolStripMenuItem tsi in this.Items)
            {

                if (tsi.Tag != null && tsi.Tag is ChemGraphicsObject.FillStyles &&  (int)(System.Drawing.Drawing2D.DashStyle)tsi.Tag == st)
                    tsi.Checked = true;
                else
                    tsi.Checked = false;
            }
        }

        public FillStyleMenuChoice MyChoice
        {
            get
            {
                System.Console.WriteLine("choice = {0}", this.choice);
                return this.choice;
            }
        }

        public ChemGraphicsObject.FillStyles MyFillStyleChoice
        {
            get
            {
                return this.choice_of_FillStyle;
            }
        }

        #endregion

        #region "Non public methods"

        /// <summary>
        /// The Automatic item must be added before the styles, or it would not be the first entry.
        /// </summary>
        protected void ConstrInit(ChemGraphicsObject.FillStyles[] customFillStyles, Boolean bMenuItemAutomatic, Boolean bMenuItemMoreFillStyle)
        {
            if (bMenuItemAutomatic)
            {
                AddMenuItemAutomatic();
            }
            AddKnownFillStyles(customFillStyles);
            this.InitializeComponent();
            // Installing the owner-draw renderer is what makes items show swatches instead of
            // plain text.
            this.Renderer = new MR(this);
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// The null check means repeated calls add only one Automatic item.
        /// </summary>
        protected void AddMenuItemAutomatic()
        {
            if (itemAutomatic == null)
            {
                itemAutomatic = new ToolStripMenuItem("Automatic");
                AddOwnerDrawItem(itemAutomatic,this.TheAutoFillStyle);
            }
        }

        /// <summary>
        /// Shared order of the default menu: NONE first, then SOLID, then the hatch styles.
        /// </summary>
        internal static ChemGraphicsObject.FillStyles[] StandardFillStyles = new ChemGraphicsObject.FillStyles[]
        {
            ChemGraphicsObject.FillStyles.NONE,
            ChemGraphicsObject.FillStyles.SOLID,
            ChemGraphicsObject.FillStyles.BDIAG,
            ChemGraphicsObject.FillStyles.CROSS,
            ChemGraphicsObject.FillStyles.DIAGCROSS,
            ChemGraphicsObject.FillStyles.FDIAG,
            ChemGraphicsObject.FillStyles.HORZ,
            ChemGraphicsObject.FillStyles.VERT
        };

        protected void AddKnownFillStyles(ChemGraphicsObject.FillStyles[] customFillStyles)
        {
            if (customFillStyles == null) 
            {
                foreach (ChemGraphicsObject.FillStyles fillStyle in StandardFillStyles)
                {
                    String s = fillStyle.ToString();
                    AddOwnerDrawItem(new ToolStripMenuItem(s), fillStyle);
                }
            }
            else
            {
                // Walks the array backwards, so {A, B, C} produces menu items C, B, A from top to
                // bottom.
                for (int i = customFillStyles.Length - 1; i >= 0; i--)
                {
                    ChemGraphicsObject.FillStyles fillStyle = customFillStyles[i];
                    AddOwnerDrawItem(new ToolStripMenuItem(fillStyle.ToString()), fillStyle);
                }
            }
        }

        /// <summary>
        /// Every item gets the same click handler, and its tag holds the style value that the
        /// handler and the renderer read back.
        /// </summary>
        protected void AddOwnerDrawItem(ToolStripMenuItem item, ChemGraphicsObject.FillStyles FillStyle)
        {
            item.Click += new EventHandler(menuItem_Click);
            item.Tag = FillStyle;
            this.Items.Add(item);
        }

        /// <summary>
        /// Any item that is not itemAutomatic is treated as a style item, and its tag is unboxed.
        /// The stored style is left unchanged when Automatic is picked.
        /// </summary>
        private void menuItem_Click(Object sender, EventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;
            // choice identifies the automatic FillStyle or a known one
            if (mi == itemAutomatic)
            {
                this.choice = FillStyleMenuChoice.choiceAutomatic;
            }
            else // This should be a custom FillStyle, identified here by
                // its entry in the tag field of the item
            {
                this.choice = FillStyleMenuChoice.choiceKnownFillStyle;
                this.choice_of_FillStyle = (ChemGraphicsObject.FillStyles)mi.Tag;
            }
    
            // tell the person who cares
            if (this.ItemClicked != null)
            {
                // Subscribers are notified only after choice has been updated, so reading it
                // inside the handler gives the new value.
                this.ItemClicked(this, null);
            }
        }

        public enum FillStyleMenuChoice
        {
            choiceNone = 0, // Nothing
            choiceAutomatic = 1, // the automatic FillStyle
            choiceKnownFillStyle = 2 // choice_of_FillStyle holds the known FillStyle
        }

        #endregion

        #region "Helper class"
        /// <summary>
        /// Renderer bound to one menu; it needs the owner to tell the Automatic item apart from the
        /// others and to read TheAutoFillStyle.
        /// </summary>
        internal class MR : ToolStripProfessionalRenderer
        {
            private FillStyleMenu _owner;

            public MR(FillStyleMenu owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// The base method is not called, so the item's own text is never drawn; the swatch
            /// takes its place.
            /// </summary>
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                ToolStripMenuItem item = e.Item as ToolStripMenuItem;
                Rectangle textRect = e.TextRectangle;
                Graphics g = e.Graphics;
                // The Automatic item keeps the live TheAutoFillStyle, and every other item uses
                // its tag.
                ChemGraphicsObject.FillStyles fillStyle = _owner.TheAutoFillStyle;
                if (item != _owner.itemAutomatic)
                {
                    fillStyle = (ChemGraphicsObject.FillStyles)item.Tag;
                }
                if (item != _owner.itemMoreFillStyle)
                {
                    // this code takes care for drawing FillStyle markers in such a
                    // way that there is some space left and right of the item rectanlge
                    textRect.Inflate(-5, -2);
                    // A 100x22 text rectangle becomes 90x18, moved 5 right and 2 down, before the
                    // swatch is drawn into it.
                    textRect = OwnerDrawRender(textRect, g, fillStyle, item.Selected);
                }
            }

            /// <summary>
            /// Hatch styles fill the rectangle with a black pattern on a transparent background and
            /// show no text. SOLID fills it black and writes the style name in white. NONE, and any
            /// value not listed in the switch, writes the name in black on the existing background.
            /// The rectangle is returned unchanged.
            /// </summary>
            internal static Rectangle OwnerDrawRender(Rectangle rc, Graphics g, ChemGraphicsObject.FillStyles fillStyle, bool selected)
            {
                BrushType bt = BrushType.None;
                HatchStyle hs = HatchStyle.Horizontal;
                

                // The defaults (no brush, horizontal hatch) cover any value that no case matches.
                switch (fillStyle)
                {
                    case ChemGraphicsObject.FillStyles.HORZ: bt = BrushType.Hatch; hs = HatchStyle.Horizontal; break;
                    case ChemGraphicsObject.FillStyles.CROSS: bt = BrushType.Hatch; hs = HatchStyle.Cross; break;
                    case ChemGraphicsObject.FillStyles.DIAGCROSS: bt = BrushType.Hatch; hs = HatchStyle.DiagonalCross; break;
                    case ChemGraphicsObject.FillStyles.FDIAG: bt = BrushType.Hatch; hs = HatchStyle.ForwardDiagonal; break;
                    case ChemGraphicsObject.FillStyles.BDIAG: bt = BrushType.Hatch; hs = HatchStyle.BackwardDiagonal; break;
                    case ChemGraphicsObject.FillStyles.VERT: bt = BrushType.Hatch; hs = HatchStyle.Vertical; break;
                    case ChemGraphicsObject.FillStyles.SOLID: bt = BrushType.Solid; hs = HatchStyle.Cross; break;
                    case ChemGraphicsObject.FillStyles.NONE: bt = BrushType.None; hs = HatchStyle.Horizontal; break;
                }

                Color bincolor = Color.Black;
                Color boutcolor = Color.Black;

                Brush brush = null;
                if (bt == BrushType.Hatch)
                {
                    brush = new HatchBrush(hs, bincolor, Color.Empty);
                    g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
                }
                else
                {
                    Brush brushFont = Brushes.Black;
                    if (bt == BrushType.Solid)
                    {
                        brush = new SolidBrush(bincolor);
                        g.FillRectangle(brush, rc.Left, rc.Top, rc.Width, rc.Height);
                        brushFont = Brushes.White;
                    }
                    // Integer division sets the point size from the rectangle's height; a height
                    // of 18 gives 9-point Arial, and 17 gives 8.
                    Font font = new Font("Arial", (float)(rc.Height/2));
                    g.DrawString(fillStyle.ToString(), font, brushFont, rc);
                }

                return rc;
            }
        }
        #endregion
    }
}
