using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CALSARIX.Draw.Modules;
using CALSARIX.Draw.Modules.Editor;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Gui
{
    #region FontComboBox
    /// <summary>
    /// Combo item listing the installed font families that have a regular style. Faults raised
    /// while the constructor sets it up are logged, not thrown, so a half-built combo can still be
    /// placed on a toolbar.
    /// </summary>
    [ToolboxItem(false)]
    public class FontComboBox : TD.SandBar.ComboBoxItem
    {
        new public delegate void AddRangeDelegate(string[] names);
        public FontComboBox() : base()
        {
            try
            {
                base.ComboBox.DropDown += new System.EventHandler(ComboBox_DropDown);
                base.ComboBox.MaxDropDownItems = 20;
                ComboBox.IntegralHeight = false;
                ComboBox.Sorted = false;
                DropDownStyle = ComboBoxStyle.DropDown;
                bShouldDrawImage = true;
                ComboBox.IntegralHeight = false;
                // This overrides the value of 20 set a few lines above, so the list shows at most
                // 10 rows at a time.
                ComboBox.MaxDropDownItems = DRAWING_FONT_SIZE;
                ComboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                ComboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
                SampleString = " - Sample Text";
                // Going through the property also runs UpdateImage, which frees any image already
                // loaded. The field set above only holds the flag and loads nothing.
                ShouldDrawImage = false;
                this.ComboBox.Size = new System.Drawing.Size(121, 21);
                bDrawBothStrings = true;
                // Populate selects the first font when it finds any, so the selection is cleared
                // afterwards and the box starts empty.
                Populate();
                ComboBox.SelectedIndex = -1;
            }
            catch (Exception ex)
            {
                CALSARIX.Draw.Utils.Log.Error(ex);
            }
        }

        /// <summary>
        /// Widens the list to the widest measured name plus 30 pixels, capped at N_MAXWIDTH (270).
        /// maxWidth is never assigned here, so it stays 0 and the width comes out as 30.
        /// </summary>
        private void ComboBox_DropDown(object sender, EventArgs e)
        {
            ComboBox.DropDownWidth = maxWidth + 30;
            if (ComboBox.DropDownWidth > N_MAXWIDTH)
                ComboBox.DropDownWidth = N_MAXWIDTH;
        }

        /// <summary>
        /// Determines whether or not this widget should draw the dropdown items through images.
        /// </summary>
        public bool ShouldDrawImage
        {
            get {return this.bShouldDrawImage;}
            set
            {
                this.bShouldDrawImage = value;
                this.UpdateImage();
                this.Invalidate();
            }
        }
        /// <summary>
        /// Sample string to be drawn after the font name (not that typeface drawing won't be pretty for symbols/wingdings/etc. fonts).
        /// </summary>
        public string SampleString
        {
            get {return this.samplestr;}
            set {this.samplestr = value;}
        }

        /// <summary>
        /// Filename for the image to use if ShouldDrawImage is true.
        /// </summary>
        public string ImgFileName
        {
            get {return this.strImgFile;}
            set {this.strImgFile = value;}
        }

        /// <summary>
        /// Populates the combo with a font list.
        /// </summary>
        public void Populate()
        {
            // Only families with a regular style and a non-empty name are listed. If none qualify,
            // nothing is added and the selection is left unchanged.
            FontFamily[] multipleFonts = FontFamily.Families;
            if (null != multipleFonts)
            {
                ArrayList fonts = new ArrayList(multipleFonts.Length);
                foreach (FontFamily f in multipleFonts)
                {
                    if (f.IsStyleAvailable(FontStyle.Regular) && !String.IsNullOrEmpty(f.Name) )
                        fonts.Add(f.Name);
                }
                string[] names = (string[]) fonts.ToArray(typeof(string));
                this.AddRangeToItems(names);
            }
        }

        /// <summary>
        /// Adds an array of names to the edit box list.
        /// </summary>
        public void AddRangeToItems(string[] names)
        {
            // Items must be filled on the UI thread that owns the combo. An empty array adds
            // nothing and leaves the current selection as it was.
            Items.AddRange(names); //bad call if called from another thread!!
            if (names.Length > 0)
                ComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Reads the shown text. In DropDownList mode this is the selected item, or an empty string
        /// when nothing is selected. In editable mode it is the highlighted item while the list is
        /// open, otherwise the typed text.
        /// </summary>
        public string GetCurText(bool bTrim)
        {
            int idx;
            string strcurtext = String.Empty;//default to empty string
            if ( this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                idx = ComboBox.SelectedIndex;
                if (idx != -1)
                    strcurtext = Items[idx].ToString(); //do not cast to string
            }
            else
            {
                if ((ComboBox.DroppedDown) && (ComboBox.SelectedIndex!=-1))
                {
                    idx = ComboBox.SelectedIndex;
                    strcurtext = Items[idx].ToString();
                }
                else //auto-append leaves the Text member dirty
                    strcurtext = ComboBox.Text;
            }

            if ((null!=strcurtext)&&(bTrim==true))
                strcurtext = strcurtext.Trim();
            return strcurtext;
        }

        /// <summary>
        /// In DropDownList mode FindString does a prefix match, so "Ari" selects the first item
        /// that starts with it, and no match gives -1, which clears the selection. In editable mode
        /// the text is written directly and need not be a listed font. strText must not be null.
        /// </summary>
        public void SetCurText(string strText)
        {
            if ( this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                int idx = ComboBox.FindString(strText); //"idx" is the index of the string
                ComboBox.SelectedIndex = idx;
            }
            else
            {
                //special hack to clear the current selection (DropDown style)
                if ( (strText.Length==0) && (ComboBox.SelectedIndex!=-1))
                    ComboBox.SelectedIndex = -1;
            }
            //change the text if necessary
            if (this.Text!=strText)
                ComboBox.Text=strText;
        }

        /// <summary>
        /// FindStringExact repurposed with Case-Sensitive checking
        /// </summary>
        public int CB_FindStringExact( string strSearch, bool bCaseSensitive)
        {
            // Gives CB_ERR (-1) for an empty search string or when nothing is found.
            int idxfind = CB_ERR;
            if (strSearch.Length>0)
            {
                if (!bCaseSensitive)
                    idxfind = ComboBox.FindStringExact(strSearch);
                else
                {
                    // FindStringExact ignores case, so each hit is checked with an ordinal
                    // compare. The search resumes after the last hit and stops when it finds an
                    // exact-case match, reaches CB_ERR or wraps back to an earlier hit.
                    int idxlast = CB_ERR;
                    int idxprev;
                    do
                    {
                        idxprev = idxlast;
                        idxlast = ComboBox.FindStringExact(strSearch, idxlast);
                        if ((idxlast>=0) && (Items[idxlast].ToString()==strSearch))
                            idxfind = idxlast;
                    }
                    while( (idxlast != CB_ERR) && (idxfind==CB_ERR) && (idxlast > idxprev) );
                }
            }
            return idxfind;
        }

        /// <summary>
        /// The lookup ignores case, so "arial" matches "Arial".
        /// </summary>
        public bool IsFontListed(string strFaceName )
        {
            if (CB_FindStringExact(strFaceName, false) >= 0)
                return true;
            else
                return false;
        }

        //returns true if font is a not a symbol/wingding/webding/bullets
        protected virtual bool ShouldDrawSampleString( string fontname)
        {
            // The font name is ignored here, so every font gets the same answer, the
            // bDrawBothStrings flag. Subclasses can override this to decide per font.
            return this.bDrawBothStrings;
        }

        /// <summary>
        /// Loads the bitmap as an embedded resource named strImgFile next to this type, and only
        /// when first needed. It is disposed and cleared when drawing is turned off.
        /// </summary>
        protected void UpdateImage()
        {
            if (ShouldDrawImage)
            {
                if (this.ttimg == null)
                    this.ttimg = new Bitmap(GetType(), this.strImgFile);
            }
            else
            {
                if (this.ttimg != null)
                {
                    this.ttimg.Dispose();
                    this.ttimg = null;
                }
            }
        }

        #region members
        protected Font tmpFont;
        protected bool bDrawBothStrings;
        protected Image ttimg;
        public const int CB_ERR = -1;
        protected string samplestr = " - Sample Text"; //left side padding for the sample text
        protected string strImgFile = "ttfbmp.bmp";
        private bool bShouldDrawImage;
        const int DRAWING_FONT_SIZE = 10;
        int maxWidth;
        const int N_MAXWIDTH = 270;
        #endregion
    }
    #endregion

    #region FontNameMenu
    /// <summary>
    /// ContextMenu based on the installed fonts on the system.
    /// </summary>
    [ToolboxItem(false)]
    public class FontNameMenu : ContextMenuStrip
    {
        public FontNameMenu()
        {
            FontFamily[] fonts = FontFamily.Families;
            foreach(FontFamily type in fonts)
            {
                if (type.IsStyleAvailable(FontStyle.Regular))
                {
                    DrawMenuItem newFontItem = new DrawMenuItem(type.Name);
                    AddOwnerItem(newFontItem);
                }
            }
        }

        protected void AddOwnerItem(ToolStripMenuItem item)
        {
            item.Click += new System.EventHandler(this.menuItem_Click);
            Items.Add(item);
        }

        private void menuItem_Click (object sender, System.EventArgs e)
        {
        }
    }
    #endregion

    #region FontSizeComboBox
    /// <summary>
    /// ComboBox for the font size selections
    /// </summary>
    [ToolboxItem(false)]
    public class FontSizeComboBox : TD.SandBar.ComboBoxItem
    {
        /// <summary>
        /// The combo accepts at most 4 typed characters, for example "1440", and starts with
        /// nothing selected even though the list is filled.
        /// </summary>
        public FontSizeComboBox() : base() //InitializeComponent
        {
            InitializeComponent();
            base.ComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ComboBox_KeyDown);
            this.ComboBox.MaxLength = 4;
            this.ComboBox.Size = new System.Drawing.Size(48, 10);

            Populate();
            ComboBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Suppressing Enter and Escape keeps them from also reaching the form, where they would
        /// trigger the default or cancel button.
        /// </summary>
        private void ComboBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // This catches what the GlobalMessageFilter was getting to, but for the whole form
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
                e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Converts twips to points and rounds to a half point. Ten twips make one half-point step,
        /// and adding 5 rounds to the nearest step. For example, 250 twips gives pt = 25, so 12.5
        /// points. 240 twips gives 24, so 12 points. Negative input returns 0.
        /// </summary>
        public static double RoundToNearestHalfPoint(int nTwips)
        {
            if (nTwips<0)
                return 0;
            int pt = (nTwips + 5) / 10;
            if (pt % 2 == 0)  
                return pt/2;  
            return pt/2.0;
        }

        //return -1 for empty string
        //return -2 for non-numeric string
        public int GetPtSize()
        {
            string strcurtext = GetCurText();
            if (strcurtext==null)
                return -1;
            strcurtext = strcurtext.Trim();
            if (strcurtext.Length<1)
                return -1;
            //parse text to fonttwip
            try
            {
                // Any fractional part is truncated, so "12.5" gives 12. Parsing uses the current
                // culture.
                return (int)Convert.ToDouble(strcurtext);
            }
            catch (Exception) {} //we'll return the error code below
            return -2;
        }

        //return -1 for empty string
        //return -2 for non-numeric string
        public int GetTwipSize()
        {
            string strcurtext = GetCurText();
            if (strcurtext==null)
                return -1;
            strcurtext = strcurtext.Trim();
            if (strcurtext.Length<1)
                return -1;
            //parse text to fonttwip
            try
            {
                // Points times 20 gives twips, for example "10.5" gives 210. Empty text gives -1
                // and text that is not a number gives -2.
                return (int)(Convert.ToDouble(strcurtext) * PRINTERPOINT_TO_TWIPS);
            }
            catch (Exception) {} //we'll return the error code below
            return -2;
        }

        public int GetTwipSizeRoundedToNearestHalfPoint()
        {
            int twipsize = GetTwipSize();
            // The error codes -1 and -2, and zero, pass through unrounded.
            if (twipsize>0)
                twipsize = (int)(RoundToNearestHalfPoint(twipsize) * PRINTERPOINT_TO_TWIPS);
            return twipsize;
        }

        //The input "pt" is expected to be an int, negative or >= 0
        public void SetPtSize(int pt)
        {
            // Compares against the parsed current text, so a call that changes nothing does not
            // rewrite the box.
            if (pt == GetPtSize())
                return; // Don't do anything if this is already the selection

            if (pt>=0)
                ComboBox.Text = Convert.ToString(pt);
            else
            {
                // make sure the string's empty, hack to clear the selection
                ComboBox.SelectedIndex = -1;
                ComboBox.Text = String.Empty;
            }
        }
        /// <summary>
        /// Only -1 means empty. Other twip values are divided with integer division, so 250 becomes
        /// 12 points. A value of -2 becomes 0 points.
        /// </summary>
        public void SetTwipSize(int twips)
        {
            if (twips==-1)
                SetPtSize(-1);
            else
                SetPtSize(twips/PRINTERPOINT_TO_TWIPS);
        }

        //Add the selectable font sizes
        //fonts displayed may not be installed on the system
        public void Populate()
        {
            // The list is cleared before filling, so calling this again does not duplicate sizes.
            Items.Clear();
            Items.AddRange(new object[] {"4", "6", "8", "9", "10", "11", "12", "14", 
                                             "16", "18", "20", "22", "24", "26", "28", "36", 
                                             "48", "72", "144"});
        }

        protected string GetCurText()
        {
            int idx;
            string strcurtext = String.Empty;//default to empty string
            if ( this.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                idx = ComboBox.SelectedIndex;
                if (idx != -1)
                    strcurtext = Items[idx].ToString();
            }
            else
            {
                if ((ComboBox.DroppedDown) && (ComboBox.SelectedIndex!=-1))
                {
                    idx = ComboBox.SelectedIndex;
                    strcurtext = Items[idx].ToString();
                }
                else //auto-append leaves the Text member dirty
                    strcurtext = ComboBox.Text;
            }

            // The result of Trim is discarded, so callers get untrimmed text. GetPtSize and
            // GetTwipSize trim it themselves.
            if (null != strcurtext)
                strcurtext.Trim();
            return strcurtext;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null){
                components.Dispose();
            }
            base.Dispose (disposing);
        }
        
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion

        private System.ComponentModel.Container components;
        public const int COMBOSIZE_BOX_EMPTY = -1;   //returned from GetPtSize() for an empty string
        public const int COMBOSIZE_BOX_ERROR = -2;   //returned from GetPtSize() for a non-numeric string
        
        public const int PRINTERPOINT_TO_TWIPS = 20;
    }
    #endregion

    #region FontSizeMenu
    /// <summary>
    /// ContextMenu based on the selectable font sizes.
    /// </summary>
    [ToolboxItem(false)]
    public class FontSizeMenu : ContextMenuStrip
    {
        public FontSizeMenu()
        {
            // Items are added largest first, so the menu runs from 72 down to 8.
            for (int i=KnownSizes.Length-1; i>=0; i--)
            {
                DrawMenuItem newMenuItem = new DrawMenuItem(Convert.ToString(KnownSizes[i]));
                AddOwnerItem(newMenuItem);
            }
        }

        protected void AddOwnerItem(ToolStripMenuItem item)
        {
            item.Click += new System.EventHandler(this.menuItem_Click);
            Items.Add(item);
        }

        private void menuItem_Click (object sender, System.EventArgs e)
        {
        }

        public static int[] KnownSizes = new int[]{8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72};
    }
    #endregion

    #region FontStyleMenu
    /// <summary>
    /// ContextMenu based on font styles (i.e. bold, italic).
    /// </summary>
    [ToolboxItem(false)]
    public class FontStyleMenu : ToolStripMenuItem
    {
        //Add blank,SUBSCRIPT,SUPERSCRIPT items
        public FontStyleMenu()
        {
            DrawMenuItem menuItemBold = new DrawMenuItem("Bold");
            DrawMenuItem menuItemItalics = new DrawMenuItem("Italic");
            DrawMenuItem menuItemUnderline = new DrawMenuItem("Underlined");
            DrawMenuItem menuItemSubscript = new DrawMenuItem("Subscript");
            DrawMenuItem menuItemSuperscript = new DrawMenuItem("Superscript");
            DrawMenuItem menuItemFormula = new DrawMenuItem("Formula");

            AddOwnerItem(menuItemBold);
            AddOwnerItem(menuItemItalics);
            AddOwnerItem(menuItemUnderline);
            // This adds a normal menu item whose text is "-", not a ToolStripSeparator.
            DropDown.Items.Add(new ToolStripMenuItem("-")); //separator bar
            AddOwnerItem(menuItemSubscript);
            AddOwnerItem(menuItemSuperscript);
            AddOwnerItem(menuItemFormula);
        }

        protected void AddOwnerItem(ToolStripMenuItem item)
        {
            item.Click += new System.EventHandler(this.menuItem_Click);
            DropDown.Items.Add(item);
        }

        private void menuItem_Click (object sender, System.EventArgs e)
        {
        }
    }
    #endregion
    /// <summary>
    /// When a radio button or check box changes, this enables its child widgets, and their children
    /// at any depth, when it is checked and disables them when it is not. Components of other types
    /// are ignored.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class GrayOutChildren:CALSARIX.Draw.Interfaces.ICommandHandler
    {
        public GrayOutChildren(GenericEditorModule editor, Widget w){}
        public virtual void CommandPerformed(CALSARIX.Draw.Modules.CommandEventArgs ce)
        {
            Widget radioButtonWidget = ce.Widget;
            object radioButton = radioButtonWidget.Component;
            if (radioButton is ButtonBase)
            {
                // The state is always read from the triggering component, not from each child, so
                // a checked parent enables the whole subtree below it.
                GrayOutChildrenImpl( radioButtonWidget.GetChildrenOfType(Nodes.Node.XML_CHILD_ORDER), radioButton);
            }
        }
        private bool IsSelected(object component)
        {
            if (component is RadioButton)
            {
                if ((component as RadioButton).Checked) return true;
                else return false;
            }
            else if (component is CheckBox)
            {
                if ((component as CheckBox).Checked) return true;
                else return false;
            }
            return false;
        }
        private void GrayOutChildrenImpl(ArrayList childWidgets, object component)
        {
            if (childWidgets != null)
            {
                int numChildren = childWidgets.Count;
                for (int i = 0; i < numChildren; i++)
                {
                    Widget currWidget = (Widget)childWidgets[i];

                    object uiElement = currWidget.Component;
                    if (uiElement is Control)
                    {
                        if (IsSelected(component)) (uiElement as Control).Enabled = true;
                        else (uiElement as Control).Enabled = false;
                    }
                    else if (uiElement is VariableComponents)
                    {
                        // A VariableComponents holder is not a Control, so each Control in its
                        // list is toggled one by one.
                        ArrayList childs = (uiElement as VariableComponents).Components;
                        if (childs != null)
                        {
                            int cnt = childs.Count;
                            for (int j = 0; j < cnt; j++)
                            {
                                object o = childs[j];
                                if (o is Control)
                                {
                                    if (IsSelected(component))
                                        (o as Control).Enabled = true;
                                    else
                                        (o as Control).Enabled = false;
                                }
                            }
                        }
                    }
                    // Recursion goes on whatever the child's type, so widgets below a non-control
                    // child are still reached.
                    GrayOutChildrenImpl(
                        currWidget.GetChildrenOfType(Nodes.Node.XML_CHILD_ORDER),
                        component);
                }
            }
        }
    }
}
