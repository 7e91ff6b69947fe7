/*
 * Builds WinForms context menus for picking a line dash style or a line thickness, plus
 * custom-drawn ToolStrip menu items and a wrapper that logs exceptions thrown by event handlers.
 * Both menus work the same way: each constructor calls ConstrInit, which adds any optional
 * Automatic or More item first and the known values after it. Every item gets the shared Click
 * handler and a Tag holding its value. A click stores the kind of choice and the tagged value in
 * private fields, then raises the menu's own ItemClicked with null arguments, so listeners read
 * MyChoice and the value property afterwards.
 */
namespace CALSARIX.Draw.Gui
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    #endregion


    [System.ComponentModel.ToolboxItem(false)]
    public class LineStyleMenu : System.Windows.Forms.ContextMenuStrip
    {
        /// <summary>
        /// Default dash styles, added in this order when no custom list is given, so Solid ends up
        /// as the last item in the menu.
        /// </summary>
        internal static DashStyle[] StandardDashStyles = new DashStyle[] { DashStyle.DashDotDot, DashStyle.DashDot, DashStyle.Dot, DashStyle.Dash, DashStyle.Solid };

        /// <summary>
        /// Renderer that draws a sample line in each item's dash style where the item text would
        /// go.
        /// </summary>
        internal class MR : ToolStripProfessionalRenderer
        {
            private LineStyleMenu _owner;
            public MR(LineStyleMenu owner)
            {
                _owner = owner;
            }

            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                ToolStripMenuItem itemRender = e.Item as ToolStripMenuItem;
                Rectangle boundsRender = e.TextRectangle;
                Graphics gRender = e.Graphics;

                DashStyle styleAuto = _owner.TheAutoLineStyle;
                if (itemRender != _owner.itemAutomatic)
                    styleAuto = (DashStyle)(itemRender.Tag);
                if (itemRender != _owner.itemMoreLineStyle)
                {
                    boundsRender.Inflate(-5, -2);
                    boundsRender = OwnerDrawRender(boundsRender, gRender, styleAuto, itemRender.Selected);
                }
            }

            /// <summary>
            /// Draws a 2 px WindowText-coloured horizontal line across rc at its vertical middle,
            /// using integer division. For example, Top 10 and Bottom 21 put the line at y = 15.
            /// The rectangle comes back unchanged, and the selected flag is not read.
            /// </summary>
            internal static Rectangle OwnerDrawRender(Rectangle rc, Graphics g, DashStyle dashStyle, bool selected)
            {
                using (Pen pen = new Pen(System.Drawing.SystemColors.WindowText, 2))
                {
                    pen.DashStyle = dashStyle;
                    g.DrawLine(pen, rc.Left, (rc.Top + rc.Bottom) / 2, rc.Right, (rc.Top + rc.Bottom) / 2);
                }
                return rc;
            }
        }

        /// <summary>
        /// choiceNone is the default value of the field until the first click.
        /// </summary>
        public enum LineStyleMenuChoice { choiceNone, choiceAutomatic, choiceKnownLineStyle }

        protected Font itemFont;
        protected ToolStripMenuItem itemMoreLineStyle;
        protected ToolStripMenuItem itemAutomatic;
        /// <summary>
        /// Public field with no initializer, so it defaults to DashStyle.Solid (value 0).
        /// AddMenuItemAutomatic copies its value into the Automatic item's Tag at construction
        /// time.
        /// </summary>
        public DashStyle TheAutoLineStyle;
        protected bool bKeepMenuHeight;
        private LineStyleMenuChoice choice;
        private DashStyle choice_of_LineStyle;

        /// <summary>
        /// Declared on this class, so code that holds the menu as a LineStyleMenu subscribes here
        /// and not to the ToolStrip.ItemClicked event. menuItem_Click raises it with null event
        /// arguments.
        /// </summary>
        public event System.Windows.Forms.ToolStripItemClickedEventHandler ItemClicked;

        public LineStyleMenu()
        {
            ConstrInit(null, false, false);
        }

        /// <summary>
        /// Passes true for both optional items, so a custom list always gets an Automatic entry at
        /// the top.
        /// </summary>
        public LineStyleMenu(DashStyle[] customLineStyles)
        {
            ConstrInit(customLineStyles, true, true);
        }

        public LineStyleMenu(bool bMenuItemAutomatic, bool bMenuItemMoreLineStyle)
        {
            ConstrInit(null, bMenuItemAutomatic, bMenuItemMoreLineStyle);
        }

        public LineStyleMenu(DashStyle[] customLineStyles, bool bMenuItemAutomatic, bool bMenuItemMoreLineStyle)
        {
            ConstrInit(customLineStyles, bMenuItemAutomatic, bMenuItemMoreLineStyle);
        }

        public bool KeepMenuHeight
        {
            get { return bKeepMenuHeight; }
            set { bKeepMenuHeight = value; }
        }

        /// <summary>
        /// Rewrites Checked on every item, so the previous check is cleared. An item is checked
        /// only if its Tag is a DashStyle whose integer value equals st, and the Automatic item is
        /// never checked. For example, st = 0 checks the Solid item.
        /// </summary>
        public void setPreselectedLineStyle(int st)
        {
            foreach (ToolStripMenuItem c in this.Items)
            {
                c.Checked = (c.Tag != null)
                    && (c != itemAutomatic)
                    && (c.Tag is DashStyle)
                    && (((int)(DashStyle)c.Tag) == st);
            }
        }

        /// <summary>
        /// Also writes the current choice to the console on each read.
        /// </summary>
        public LineStyleMenuChoice MyChoice
        {
            get
            {
                Console.WriteLine("choice = {0}", choice);
                return choice;
            }
        }

        /// <summary>
        /// Keeps the last known style clicked. Choosing Automatic does not change it.
        /// </summary>
        public DashStyle MyLineStyleChoice
        {
            get { return choice_of_LineStyle; }
        }

        #region Constructor Helper Methods
        /// <summary>
        /// Adds the Automatic item before the known styles so that it sits at the top. The renderer
        /// is installed last. The bMenuItemMoreLineStyle flag is not read here.
        /// </summary>
        protected void ConstrInit(DashStyle[] customLineStyles, bool bMenuItemAutomatic, bool bMenuItemMoreLineStyle)
        {
            if (bMenuItemAutomatic)
                AddMenuItemAutomatic();
            AddKnownLineStyles(customLineStyles);
            InitializeComponent();

            Renderer = new MR(this);
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// The null check stops a second Automatic item from being added.
        /// </summary>
        protected void AddMenuItemAutomatic()
        {
            if (itemAutomatic == null)
            {
                itemAutomatic = new ToolStripMenuItem("Automatic");
                AddOwnerDrawItem(itemAutomatic, TheAutoLineStyle);

            }
        }

        /// <summary>
        /// A custom list is added from its last element to its first, so the last array entry
        /// appears at the top of the menu. The standard list is added in array order. Each item's
        /// text is the enum name.
        /// </summary>
        protected void AddKnownLineStyles(DashStyle[] customLineStyles)
        {
            if (customLineStyles != null)
            {
                for (var i = customLineStyles.Length - 1; i >= 0; i--)
                {
                    DashStyle dsRender = customLineStyles[i];
                    AddOwnerDrawItem(new ToolStripMenuItem(dsRender.ToString()), dsRender);
                }
            }
            else
            {
                foreach (DashStyle styleRender in StandardDashStyles)
                {
                    string strDropRender = styleRender.ToString();
                    AddOwnerDrawItem(new ToolStripMenuItem(strDropRender), styleRender);
                }
            }
        }

        /// <summary>
        /// Every item goes through this method, so each one shares the same click handler and
        /// carries its style as a boxed DashStyle in Tag.
        /// </summary>
        protected void AddOwnerDrawItem(ToolStripMenuItem item, DashStyle linestyle)
        {
            item.Click += new System.EventHandler(this.menuItem_Click);
            item.Tag = linestyle;
            Items.Add(item);
        }

        /// <summary>
        /// The Automatic item is recognised by reference. Any other sender must carry a DashStyle
        /// Tag, because the cast on the next branch unboxes it.
        /// </summary>
        private void menuItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == itemAutomatic)
                choice = LineStyleMenuChoice.choiceAutomatic;
            else
            {
                choice = LineStyleMenuChoice.choiceKnownLineStyle;
                choice_of_LineStyle = (DashStyle)item.Tag;
            }
            if (ItemClicked != null)
                ItemClicked(this, null);
        }
        #endregion
    }


    [System.ComponentModel.ToolboxItem(false)]
    public class LineThicknessMenu : System.Windows.Forms.ContextMenuStrip
    {
        /// <summary>
        /// Display labels. Index i lines up with UnitLineThicknessValues[i] and with the
        /// KnownLineThickness value i.
        /// </summary>
        public static string[] KnownLineThicknessStrings = {  "0.2 pt",
															  "0.5 pt",
															  "0.7 pt",
															  "1 pt",
															  "1.5 pt",
															  "2.2 pt",
															  "3 pt",
															  "4.5 pt",
															  "6 pt"} ;
        //														//									   mils
        public static byte[] UnitLineThicknessValues = {  2,            //   2
														  5,            //   5
														  7,            //   7
														  10,           //  10
														  15,           //  15
														  22,           //  22
														  30,           //  30
														  45,           //  45
														  60};          //  60

        /// <summary>
        /// Values 0 to 8 are indexes into both tables above. Empty (-1) matches no table entry.
        /// </summary>
        public enum KnownLineThickness
        {
            Empty=-1,                   // no line thickness
            pointtwopt=0,               //   2 mils
            pointfivept = 1,
            pointsevenpt = 2,
            onept = 3,
            onepointfivept = 4,
            twopointtwopt = 5,
            threept = 6,
            fourpointfivept = 7,
            sixpt = 8,                  //  60 mils
        };

        /// <summary>
        /// A public delegate field rather than an event, so any holder can assign it or invoke it
        /// directly. It also hides the inherited ToolStrip.ItemClicked when accessed through this
        /// type.
        /// </summary>
        public System.Windows.Forms.ToolStripItemClickedEventHandler ItemClicked;

        /// <summary>
        /// Linear search that depends on UnitLineThicknessValues being in ascending order. The loop
        /// stops at the first entry larger than units. For example, 15 matches index 4
        /// (onepointfivept). 16 stops at 22 and returns Empty, and 0 stops at once and returns
        /// Empty.
        /// </summary>
        public static LineThicknessMenu.KnownLineThickness GetKnownLineThicknessFromUnitsValue(byte units)
        {
            KnownLineThickness lt = KnownLineThickness.Empty;
            for (int i = 0; i < UnitLineThicknessValues.Length; i++)
            {
                if (units == UnitLineThicknessValues[i])
                    lt = (KnownLineThickness)i;
                // if the units are greater then that represented by the i loop,
                // we break since we are finished...
                if (UnitLineThicknessValues[i] > units)
                    break;
            }
            return lt;
        }

        /// <summary>
        /// Empty (-1), or any cast value outside 0 to 8, causes an index error that is caught, so 0
        /// is returned. For example, onept returns 10.
        /// </summary>
        public static byte GetUnitsFromKnownLineThickness(KnownLineThickness lt)
        {
            try
            {
                return UnitLineThicknessValues[(int)lt];
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        protected Font itemFont;
        protected ToolStripMenuItem itemMoreLineThickness;
        protected System.Collections.ArrayList m_arrLineThickness = new System.Collections.ArrayList();

        protected ToolStripMenuItem itemAutomatic;
        /// <summary>
        /// Tag given to the Automatic item when it is created. Setting TheAutoLineThickness after
        /// construction does not change that Tag.
        /// </summary>
        protected KnownLineThickness theAutoLineThickness = KnownLineThickness.pointsevenpt;
        protected bool bKeepMenuHeight;
        private System.Array myValues;
        private LineThicknessMenuChoice choice;
        /// <summary>
        /// Starts as pointsevenpt, so MyLineThicknessChoice has a value before any click.
        /// </summary>
        private KnownLineThickness choice_of_LineThickness = KnownLineThickness.pointsevenpt;

        public enum LineThicknessMenuChoice { choiceNone, choiceAutomatic, choiceKnownLineThickness, choiceMoreLineThickness }


        public LineThicknessMenu()
        {
            ConstrInit(null, false, false);
        }

        public LineThicknessMenu(KnownLineThickness[] customLineThickness)
        {
            ConstrInit(customLineThickness, true, true);
        }

        public LineThicknessMenu(bool bMenuItemAutomatic, bool bMenuItemMoreLineThickness)
        {
            ConstrInit(null, bMenuItemAutomatic, bMenuItemMoreLineThickness);
        }

        public LineThicknessMenu(KnownLineThickness[] customLineThickness, bool bMenuItemAutomatic, bool bMenuItemMoreLineThickness)
        {
            ConstrInit(customLineThickness, bMenuItemAutomatic, bMenuItemMoreLineThickness);
        }


        public Font ItemFont
        {
            get { return itemFont; }
            set { itemFont = value; }
        }

        public KnownLineThickness TheAutoLineThickness
        {
            get { return theAutoLineThickness; }
            set { theAutoLineThickness = value; }
        }

        public bool KeepMenuHeight
        {
            get { return bKeepMenuHeight; }
            set { bKeepMenuHeight = value; }
        }

        public LineThicknessMenuChoice MyChoice
        {
            get
            {
                Console.WriteLine("choice = {0}", choice);
                return choice;
            }
        }

        public KnownLineThickness MyLineThicknessChoice
        {
            get { return choice_of_LineThickness; }
        }

        /// <summary>
        /// Measures a single character range covering the whole text inside a 1000 x 1000 layout
        /// box. It returns the range's right edge plus 1, truncated to an int. For example, a right
        /// edge of 57.3 gives 58.
        /// </summary>
        public static int MeasureDisplayStringWidth(System.Drawing.Graphics graphics, string text,
                                                     System.Drawing.Font font)
        {
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(0, 0, 1000, 1000);
            System.Drawing.CharacterRange[] ranges = { new System.Drawing.CharacterRange(0, text.Length) };
            System.Drawing.Region[] regions = new System.Drawing.Region[1];

            format.SetMeasurableCharacterRanges(ranges);

            rect = graphics.MeasureCharacterRanges(text, font, rect, format)[0].GetBounds(graphics);
            return (int)(rect.Right + 1.0f);
        }

        #region More Helper Methods

        /// <summary>
        /// Falls back to the system menu font when no ItemFont has been set.
        /// </summary>
        protected Font GetItemDrawingFont()
        {
            Font retVal = ItemFont;
            if (retVal == null)
                retVal = SystemInformation.MenuFont;
            return retVal;
        }
        #endregion

        #region Constructor Helper Methods
        /// <summary>
        /// Order matters for the layout: Automatic, then More Line Thickness..., then the known
        /// thicknesses below them.
        /// </summary>
        protected void ConstrInit(KnownLineThickness[] customLineThickness, bool bMenuItemAutomatic, bool bMenuItemMoreLineThickness)
        {
            if (bMenuItemAutomatic)
                AddMenuItemAutomatic();
            if (bMenuItemMoreLineThickness)
                AddMenuItemMoreLineThickness();
            AddKnownLineThickness(customLineThickness);
            InitializeComponent();

        }

        private void InitializeComponent()
        {
        }

        protected void AddMenuItemAutomatic()
        {
            if (itemAutomatic == null)
            {
                itemAutomatic = new ToolStripMenuItem("Automatic");
                AddOwnerDrawItem(itemAutomatic, theAutoLineThickness);
            }
        }

        /// <summary>
        /// plt is read as a units byte and mapped back through GetKnownLineThicknessFromUnitsValue.
        /// For example, 15 checks the 1.5 pt item. Units that are not in the table map to Empty,
        /// and no item carries Empty, so nothing is checked. Automatic and More are excluded
        /// explicitly, because their Tags also hold thickness values.
        /// </summary>
        public void setPreselectedLineThickness(int plt)
        {
            foreach (ToolStripMenuItem c in this.Items)
            {
                c.Checked = (c.Tag != null)
                    && (c != itemAutomatic) && (c != itemMoreLineThickness)
                    && (c.Tag is KnownLineThickness)
                    && ((KnownLineThickness)c.Tag) == GetKnownLineThicknessFromUnitsValue((byte)plt);
            }
        }

        /// <summary>
        /// With no custom list, every enum value is used, including Empty. The loop runs from the
        /// end of the list, so the default menu lists 6 pt first and 0.2 pt last, and Empty is
        /// skipped. The label comes from KnownLineThicknessStrings by enum value, which needs
        /// values from 0 to 8.
        /// </summary>
        protected void AddKnownLineThickness(KnownLineThickness[] customLineThickness)
        {
            this.myValues = customLineThickness;
            if (myValues == null)
                this.myValues = System.Enum.GetValues(typeof(KnownLineThickness));
            // AddRange appends, so each call adds to whatever values are already stored.
            m_arrLineThickness.AddRange(this.myValues);
            for (int i = m_arrLineThickness.Count; i > 0; i--)
            {
                KnownLineThickness titem = (KnownLineThickness)m_arrLineThickness[i - 1];
                if (titem != KnownLineThickness.Empty)
                {
                    var item = new ToolStripMenuItem(KnownLineThicknessStrings[(int)titem]);
                    AddOwnerDrawItem(item, titem);
                }
            }
        }

        /// <summary>
        /// Its Tag is given a thickness like every other item, but clicks identify this item by
        /// reference, not by its Tag.
        /// </summary>
        protected void AddMenuItemMoreLineThickness()
        {
            if (itemMoreLineThickness == null)
            {
                itemMoreLineThickness = new ToolStripMenuItem("More Line Thickness...");
                AddOwnerDrawItem(itemMoreLineThickness, KnownLineThickness.pointsevenpt);
            }
        }

        protected void AddOwnerDrawItem(ToolStripMenuItem item, KnownLineThickness linethickness)
        {
            item.Click += new System.EventHandler(this.menuItem_Click);
            item.Tag = linethickness;
            Items.Add(item);
        }

        /// <summary>
        /// Automatic and More are matched by reference before the Tag is unboxed. Only a
        /// known-thickness click updates choice_of_LineThickness.
        /// </summary>
        private void menuItem_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == itemAutomatic)
                choice = LineThicknessMenuChoice.choiceAutomatic;
            else if (item == itemMoreLineThickness)
                choice = LineThicknessMenuChoice.choiceMoreLineThickness;
            else
            {
                choice = LineThicknessMenuChoice.choiceKnownLineThickness;
                choice_of_LineThickness = (KnownLineThickness)item.Tag;
            }
            if (ItemClicked != null)
                ItemClicked(
                 this,
                 null);
        }
        #endregion
    }

    #region Owner-Draw related menu items

    #region General Menuitem
    /// <summary>
    /// ToolStripMenuItem with an extra MenuName string, stored separately from Text and Name.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DrawMenuItem : System.Windows.Forms.ToolStripMenuItem
    {
        private string name;
        public DrawMenuItem(string text) : base(text) { }
        public string MenuName
        {
            get { return name; }
            set { name = value; }
        }
    }
    #endregion

    #region Menu Item with Colors

    /// <summary>
    /// The ColorMenuItem provides a menu choice that has both a foreground
    /// and a background color.
    /// The Text is written in the middle alignment.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ColorMenuItem : DrawMenuItem
    {
        /// <summary>
        /// Both brushes are created once from these colours and released in Dispose.
        /// </summary>
        private System.Drawing.Color _backColor;
        private System.Drawing.Color _foreColor;
        private System.Drawing.Brush backBrush;
        private System.Drawing.Brush foreBrush;

        public ColorMenuItem(string text, System.Drawing.Color backColor, System.Drawing.Color foreColor, bool isBold) : base(text)
        {
            InitializeComponent(text, backColor, foreColor, isBold);
        }

        /// <summary>
        /// The isBold argument is not read.
        /// </summary>
        private void InitializeComponent(string text, System.Drawing.Color backColor, System.Drawing.Color foreColor, bool isBold)
        {
            this._backColor = backColor;
            this._foreColor = foreColor;
            foreBrush = new System.Drawing.SolidBrush(_foreColor);
            backBrush = new System.Drawing.SolidBrush(_backColor);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (foreBrush != null)
                    foreBrush.Dispose();
                if (backBrush != null)
                    backBrush.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The base painting runs first. The back colour then fills the clip rectangle and covers
        /// it. The text is drawn 34 px in from the left, centred vertically, using the item's Font.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.FillRectangle(backBrush, e.ClipRectangle);

            System.Drawing.Rectangle clipNet = e.ClipRectangle;
            clipNet.X += 34;
            clipNet.Width -= 34;

            System.Drawing.StringFormat strfmt = new System.Drawing.StringFormat();
            strfmt.LineAlignment = System.Drawing.StringAlignment.Center;

            e.Graphics.DrawString(this.Text, Font, foreBrush, clipNet, strfmt);

        }

    }
    #endregion

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ImageMenuItem : DrawMenuItem
    {
        /// <summary>
        /// Static, so every ImageMenuItem shares these fonts and this format. The underline font
        /// copies the menu font's family, size and unit.
        /// </summary>
        private static Font menuFont = SystemInformation.MenuFont;
        private static Font underlineFont = new Font(menuFont.FontFamily, menuFont.Size, FontStyle.Underline, menuFont.Unit);
        private static StringFormat strfmt = new StringFormat();
        private Color menuText = SystemColors.MenuText;
        private Brush menuColor = SystemBrushes.Menu;
        Image image;
        float shortcutOffset;
        float[] offsets;

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ImageMenuItem(string text, string imagePath) : base(text)
        {
            // The Bitmap created from the path becomes owned by this item and is disposed with it.
            Image img = new Bitmap(imagePath);
            InitializeComponent(text, img);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ImageMenuItem(string text, Image image) : base(text)
        {
            InitializeComponent(text, image);
        }

        /// <summary>
        /// The image is disposed even when a caller passed it in, so one Image should not be shared
        /// between items.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (image != null))
            {
                image.Dispose();
                image = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Stores the image in this class and also in base.Image, so the standard ToolStrip
        /// rendering shows it.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponent(string text, Image image)
        {
            this.image = image;
            base.Image = image;
        }

        /// <summary>
        /// Draws the highlight or menu background, the image, the text one character at a time and
        /// the shortcut. It reads the offsets array that MeasureImageMenuItem fills, so a measure
        /// pass must come before drawing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void DrawImageMenuItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            Rectangle rect = e.Bounds;
            // 16 is used as the image slot width and 26 as the gap kept right of the shortcut.
            // Both are read before TransformPoints runs.
            PointF[] points = { new PointF(16, 0), new PointF(26, 0) };

            int imgWidth = (int)points[0].X;
            int shortcutWidth = (int)points[1].X;

            e.Graphics.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, points);

            Rectangle rect2 = e.Bounds;
            rect2.X += imgWidth;

            if ((e.State & DrawItemState.Selected) != 0)
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            else
                e.Graphics.FillRectangle(menuColor, e.Bounds);

            // Gamma 2 when the item is enabled and 0.15 when it is disabled.
            ImageAttributes imga = new ImageAttributes();
            if (Enabled)
                imga.SetGamma(2f);
            else
                imga.SetGamma(0.15f);

            // Scales the image to 16 px across and keeps its aspect ratio. For example, a 32 x 24
            // image gives a scale of 0.5 and a height of 12, centred vertically as rect.Y +
            // (rect.Height - 12) / 2.
            double destHeight = imgWidth;

            double scaleFactor = destHeight / (double)image.Width;

            double destWidth = ((double)image.Height) * scaleFactor;

            int x1 = rect.X;
            int x2 = (int)(x1 + destHeight);
            int y1 = (int)(rect.Y + (rect.Height - destWidth) / 2);
            int y2 = (int)(y1 + destWidth);

            // The three points are the upper-left, upper-right and lower-left corners of the
            // destination, which is the form DrawImage takes for a parallelogram.
            Point[] destPts = { new Point(x1, y1), new Point(x2, y1), new Point(x1, y2) };

            e.Graphics.DrawImage(image, destPts, new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel, imga);

            SolidBrush textBrush = null;
            if (Enabled == false)
                textBrush = new SolidBrush(SystemColors.GrayText);
            else if ((e.State & DrawItemState.Selected) != 0)
                textBrush = new SolidBrush(SystemColors.HighlightText);
            else
                textBrush = new SolidBrush(menuText);

            bool ul = false;

            float fY = e.Bounds.Top + ((e.Bounds.Height - menuFont.Height) / 2);

            // An '&' is not drawn. It makes the next character draw with the underline font. Each
            // character is placed at the left edge plus 16 plus its measured offset.
            for (int i = 0; i < Text.Length; i++)
            {
                if (ul)
                {
                    e.Graphics.DrawString(this.Text.Substring(i, 1), underlineFont, textBrush, e.Bounds.Left + imgWidth + offsets[i], fY, strfmt);
                    ul = false;
                }
                else if (Text[i] == '&')
                { ul = true; }
                else
                { e.Graphics.DrawString(this.Text.Substring(i, 1), menuFont, textBrush, e.Bounds.Left + imgWidth + offsets[i], fY, strfmt); }
            }

            if (ShowShortcutKeys && ShortcutKeyDisplayString != string.Empty)
            {
                string s = BuildShortcutString();
                // Right-aligned: the widest sibling shortcut width and the 26 px gap are taken off
                // the right edge.
                e.Graphics.DrawString(s, menuFont, textBrush, e.Bounds.Right - shortcutX(e.Graphics) - shortcutWidth, fY, strfmt);
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private string BuildShortcutString()
        {
            string retVal = ShortcutKeyDisplayString.ToString();

            string[] keywords = { "Alt", "Ctrl", "Shift" };
            foreach (string keyword in keywords)
            {
                int i = retVal.IndexOf(keyword);
                if (i != -1)
                    retVal = retVal.Substring(0, i + keyword.Length) + "+" + retVal.Substring(i + keyword.Length);
            }

            return retVal;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private float shortcutX(Graphics g)
        {
            if (shortcutOffset == 0f)
            {
                foreach (System.Windows.Forms.ToolStripMenuItem item in Parent.Items)
                {
                    SizeF size = g.MeasureString(item.ShortcutKeyDisplayString, menuFont);

                    if (size.Width > shortcutOffset)
                        shortcutOffset = size.Width;
                }
            }
            return shortcutOffset;
        }

        // Measure method for image menu items
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void MeasureImageMenuItem(object sender, System.Windows.Forms.MeasureItemEventArgs miea)
        {
            // Item width is the sum of the text, image and shortcut widths. Item height is the
            // larger of the text and image heights.
            SizeF text = miea.Graphics.MeasureString(Text, menuFont, 1000, strfmt);

            SizeF shortcutText = miea.Graphics.MeasureString(BuildShortcutString(), menuFont, 1000, strfmt);

            miea.ItemWidth = (int)System.Math.Ceiling(text.Width + image.Width + shortcutText.Width);
            miea.ItemHeight = (int)System.Math.Ceiling(System.Math.Max(text.Height, image.Height));

            StringFormat sf = new StringFormat();
            Rectangle rect = new Rectangle(0, 0, (int)System.Math.Ceiling(text.Width), (int)System.Math.Ceiling(text.Height));
            // One measurable range per character, so each character's width can be summed into a
            // running offset.
            CharacterRange[] ranges = new CharacterRange[Text.Length];
            for (int i = 0; i < Text.Length; i++) ranges[i] = new CharacterRange(i, 1);
            sf.SetMeasurableCharacterRanges(ranges);
            Region[] rs = miea.Graphics.MeasureCharacterRanges(Text, menuFont, rect, sf);

            offsets = new float[Text.Length];
            bool ul = false;
            float ofs = 0;
            // An '&' that is not already pending gets no offset and adds no width. For "&File",
            // 'F' gets offset 0 and 'i' gets the width of 'F'. In "&&", the second '&' is measured
            // like a normal character.
            for (int i = 0; i < Text.Length; i++)
            {
                if ((Text[i] == '&') && (!ul)) ul = true;
                else
                {
                    ul = false;
                    Region r = rs[i];
                    offsets[i] = ofs;
                    ofs += r.GetBounds(miea.Graphics).Width;
                }
            }
        }
    }
    #endregion

    #region EventHandler Wrapper
    /// <summary>
    /// Wraps an EventHandler so that any exception it throws is logged through Log.Error and then
    /// dropped instead of propagating to the caller.
    /// </summary>
    class EventHandlerWrapper
    {
        private System.EventHandler wrapped;

        public EventHandlerWrapper(System.EventHandler wrapped)
        {
            this.wrapped = wrapped;
        }

        public void Execute(object sender, System.EventArgs e)
        {
            try
            {
                wrapped(sender, e);
            }
            catch (System.Exception ex)
            {
                CALSARIX.Draw.Utils.Log.Error(ex);
            }
        }

        /// <summary>
        /// Returns a new delegate bound to Execute on a fresh wrapper. Subscribe and unsubscribe
        /// with the returned delegate, not with the original handler.
        /// </summary>
        public static System.EventHandler Wrap(System.EventHandler wrapped)
        {
            return new System.EventHandler((new EventHandlerWrapper(wrapped)).Execute);
        }
    }
    #endregion

    #region Menu Item with Button
    /// <summary>
    /// This is a custom button for menu item used for preset fragment Drop Down button
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DropDownMoleculeButton : TD.SandBar.DropDownMenuItem
    {
        public DropDownMoleculeButton()
        {
        }
    }
    #endregion
}
