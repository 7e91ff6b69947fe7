/*
 * Connects the text-formatting toolbar (font name and size combo boxes plus style, script,
 * alignment, formula and symbol buttons) to the editor's rich-edit text controls and to selected
 * chemistry labels. Toolbar widgets are attached through the Register methods, which record
 * buttons by tag and hook combo events. User changes pass through validation into the
 * Apply…_Appropriate methods, which either format the active text control directly or walk the
 * selection inside an undo block. The Update… methods work the other way, reading the active
 * control or the selection and writing the toolbar while the combo change handlers are detached.
 * When the active host changes, TextControlInitState snapshots taken from the preferences or from
 * the previous control seed the factory defaults for newly created text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Rendering.WindowLessRichEdit;
using CALSARIX.Draw.Renderer;
using CALSARIX.Draw.Editor.Gui;
using CALSARIX.Draw.Renderer.Preferences;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Win32Util;
using TD.SandBar;

namespace CALSARIX.Draw.Modules.Editor
{
	/// <summary>
	/// Holds the toolbar widgets and the editor. Editor stays set from construction until Dispose,
	/// and most methods reach the text through it and its renderer.
	/// </summary>
	public class TextControlModule : IDisposable
	{
        #region constants
        /// <summary>
        /// These are the tag values matched in RegisterButton and the command names compared in
        /// DoFontCommand_Empty. A toolbar item whose Tag is none of these strings is rejected.
        /// </summary>
        public const string BOLD = "bold";
        public const string ITALIC = "italic";
        public const string UNDERLINE = "underline";
        public const string SUBSCRIPT = "subscript";
        public const string SUPERSCRIPT = "superscript";
        public const string LEFT = "left";
        public const string RIGHT = "right";
        public const string CENTER = "center";
        public const string REGULAR = "regular_text";
        public const string FORMULA = "formula";
        public const string SYMBOL = "symbol";
        #endregion

        /// <summary>
        /// These are undo block labels. The font-name path passes the same label to both
        /// BeginUndoBlock and EndUndoBlock.
        /// </summary>
        public const string str_undo_font_name = "font setting";
        public const string str_undo_font_size = "font size setting";

        /// <summary>
        /// Both fields are set from outside this class when the text tool creates a text object.
        /// inst_ActiveHostChangeNotify reads them on the next host change with a non-null sender
        /// and then clears them, so creation defaults are applied at most once per created text.
        /// </summary>
        protected internal bool bTextJustCreatedInTextTool = false;
        protected internal GraphicsSkText textThatWasCreated;
        /// <summary>
        /// Localized message texts are looked up once per instance. The two used with String.Format
        /// receive the typed font name as their argument.
        /// </summary>
        readonly string IDS_INVALID_FONTNAME_EMPTY = ResourceFormatter.GetString("This_is_not_a_valid_font_name") + ".";
        readonly string IDS_NOTAVAIL_FONTNAME_QUEST = ResourceFormatter.GetString("The_font_0_is_not_available_do_you") + "?";
        readonly string IDS_INVALID_FONTNAME_FMT = ResourceFormatter.GetString("0_is_not_a_valid_font_name") + ".";
        readonly string IDS_INVALID_NUMBER = ResourceFormatter.GetString("This_is_not_a_valid_number") + ".";
        readonly string IDS_INVALID_FONTSIZE = ResourceFormatter.GetString("The_number_must_be_between_1_and_1638") + ".";
        readonly string IDS_NOTAVAIL_FONTNAME_MSG = ResourceFormatter.GetString("The_font_0_is_not_available_on") + ".";
        /// <summary>
        /// These stay null until registered. Most methods check them for null, so the module keeps
        /// working without a font or size combo.
        /// </summary>
        internal FontComboBox fontComboBox;
        internal FontSizeComboBox fontSizeComboBox;
		/// <summary>
		/// RegisterButton fills these according to each item's Tag, and any of them may stay null.
		/// The Update methods skip null buttons, but DoFontCommand_Empty dereferences them without
		/// checks.
		/// </summary>
		internal SandBarSingleButton ftbButtonBold;
        internal SandBarSingleButton ftbButtonItalic;
        internal SandBarSingleButton ftbButtonUnderline;
        internal SandBarSingleButton ftbButtonSubscript;
        internal SandBarSingleButton ftbButtonSuperscript;
        internal SandBarSingleButton ftbButtonAlignLeft;
        internal SandBarSingleButton ftbButtonAlignRight;
        internal SandBarSingleButton ftbButtonAlignCenter;
        protected SandBarSingleButton ftbButtonFormula;
        protected SymbolDropDownMenuItem ftbButtonSymbol;
        protected EditorModule Editor;
        /// <summary>
        /// Holds the last value of Editor.text_reset_counter seen by inst_ActiveHostChangeNotify. A
        /// difference means the counter moved since the previous new text, which forces one reset
        /// to the preference defaults.
        /// </summary>
        private int text_reset_tracker = 0;
        /// <summary>
        /// Holds every item accepted by RegisterButton, in registration order, for bulk enable and
        /// disable. If two items share a tag, both stay here while the matching field holds only
        /// the later one.
        /// </summary>
        protected ArrayList fontButtons = new ArrayList();

        #region Init
        /// <summary>
        /// Subscribes to EditorDataChanged at once. The host-change subscription waits for
        /// InitModule2, and factory seeding waits for InitModulePostPreferenceLoading, which needs
        /// the preferences to be loaded.
        /// </summary>
        public TextControlModule(EditorModule editor)
		{
			this.Editor = editor;
            editor.EditorDataChanged +=new EditorModule.EditorDataChangedEventHandler(OnEditorDataChanged);
		}

        public void Dispose()
        {
            // Registering null detaches this module's handlers from the current combos before the
            // editor reference is dropped. After this, no method that uses Editor can run.
            RegisterFontSizeComboBox(null);
            RegisterFontComboBox(null);
            this.Editor.EditorDataChanged -= OnEditorDataChanged;
            this.Editor = null;
        }

        void OnEditorDataChanged(EditorModule ed, object data)
        {
            // On any editor data change, the toolbar returns to the preference defaults for size,
            // name and bold/italic/underline. The factory defaults are left as they are.
            TextControlInitState initFromPrefs = new TextControlInitState(GetMoleculeRenderer().Preferences);
            FontSizeComboBoxSetTwipSize(initFromPrefs.DefFontSizeTwips);
            UpdateToolbarFromPreferenceLoading(initFromPrefs);
        }

        public void InitModule2()
        {
            // GetHostInstaller serves here as the event source and, in
            // InitModulePostPreferenceLoading, as an IMyRichEditFactory.
            this.Editor.GetHostInstaller().ActiveHostChangeNotify +=new ActiveHostChangeHandler(inst_ActiveHostChangeNotify);
        }

        public void InitModulePostPreferenceLoading()
        {
            // Seeds the factory with preference defaults only, with no previous control, so text
            // created before any host change starts from the preferences.
            TextControlInitState initFromPrefs = new TextControlInitState(GetMoleculeRenderer().Preferences);
            SetFactoryInitState(this.Editor.GetHostInstaller(), initFromPrefs, null);
            FontNameComboBoxSetCurText(initFromPrefs.DefFontName);
            FontSizeComboBoxSetTwipSize(initFromPrefs.DefFontSizeTwips);
            UpdateToolbarFromPreferenceLoading(initFromPrefs);
        }

        /// <summary>
        /// Reflects only the name, the size and the three style buttons. The script, formula and
        /// alignment buttons keep their state.
        /// </summary>
        protected void UpdateToolbarFromPreferenceLoading(TextControlInitState initFromPrefs)
        {
            FontNameComboBoxSetCurText(initFromPrefs.DefFontName);
            FontSizeComboBoxSetTwipSize(initFromPrefs.DefFontSizeTwips);
            if (ftbButtonBold != null)
                ftbButtonBold.Checked = (initFromPrefs.FBold == CheckState.Checked);
            if (ftbButtonItalic != null)
                ftbButtonItalic.Checked = (initFromPrefs.FItalic == CheckState.Checked);
            if (ftbButtonUnderline != null)
                ftbButtonUnderline.Checked = (initFromPrefs.FUnderline == CheckState.Checked);
        }

        /// <summary>
        /// Returns null when the canvas is not a MoleculeRenderer. Callers read Preferences or call
        /// methods on the result directly, so the canvas must be one.
        /// </summary>
        protected MoleculeRenderer GetMoleculeRenderer() { return this.Editor.DrawingPanel.RendererCanvas as MoleculeRenderer; }
        #endregion

        #region Handlers depending upon focus-setting which text control is receiving events
        /// <summary>
        /// A control holding no characters is hidden and made unselectable through its canvas
        /// object rather than removed. A null control, or one that has text, is left untouched.
        /// </summary>
        public void RemoveTextControlIfEmpty(IMyRichEditCtrl ctrl)
        {
            if (ctrl == null)
                return;

            if (ctrl.GetTextLength() > 0)
                return;

            CanvasGraphicsSkText cfrct = GetMoleculeRenderer().FindGraphicsSkTextForHost(ctrl);
            if (cfrct != null)
            {
                cfrct.Visible = false;
                cfrct.Selectable = false;
            }
        }


        /// <summary>
        /// Runs when focus moves between rich-edit hosts. sender is the newly active control and
        /// oldActive is the one losing focus.
        /// </summary>
        public void inst_ActiveHostChangeNotify(IMyRichEditCtrl oldActive, IMyRichEditCtrl sender, Object userDefinedArg)
        {
            // A null sender returns before the creation flags are cleared, so they survive until a
            // host actually becomes active.
            if (sender == null)
                return;

            GraphicsSkText gs_text = userDefinedArg as GraphicsSkText;
            // Factory defaults are rewritten only when the host becoming active belongs to the
            // text object the text tool just created. Reference equality rules out an equal but
            // distinct object.
            if (this.bTextJustCreatedInTextTool && gs_text != null && ReferenceEquals(gs_text, textThatWasCreated))
            {
                // The defaults are written to the factory of the control that just became active.
                IMyRichEditFactory pFactory = sender.GetFactory();
                DisplayPreferences prefs = GetMoleculeRenderer().Preferences;

                TextControlInitState initFromPrefs = new TextControlInitState(prefs);
                TextControlInitState initFromOld = null;

                // Three things can force the new text to start from the preferences instead of
                // inheriting the previous control's formatting: the preference flag, a held Ctrl
                // key, and a change in the editor's reset counter.
                bool reset_control_attributes = ((IPreferences)prefs).TextControlResetAttributesInNewControl;
                const int KEY_PRESSED = 0x8000;
                // GetKeyState sets the high bit 0x8000 while the key is down. Holding Ctrl while
                // the new text becomes active therefore discards the inherited formatting.
                if ((Win32.GetKeyState((int)Keys.ControlKey) & KEY_PRESSED) != 0)
                {
                    reset_control_attributes = true;
                }

                // Once the tracker catches up, later new texts inherit again until the counter
                // moves once more.
                if (text_reset_tracker != this.Editor.text_reset_counter)
                {
                    reset_control_attributes = true;
                    text_reset_tracker = this.Editor.text_reset_counter;
                }

                if (oldActive != null && !reset_control_attributes)
                {
                    // Snapshotting the control that is losing focus lets the new text continue its
                    // font, size, style, colors and alignment. oldActive must be a CTxtWinHostF,
                    // because the cast throws otherwise.
                    initFromOld = new TextControlInitState((CTxtWinHostF)oldActive);
                }

                SetFactoryInitState(pFactory, initFromPrefs, initFromOld);
            }

            

            // with Preference to Allow Just One Selected text control, reset selection and paint the window.
            if ((oldActive != null) && TextTool.IsEnforcedJustOneSelection)
            {
                // Notifications are locked so that collapsing the old control's selection to the
                // empty range at 0 does not raise selection-change events.
                oldActive.LockSelChangeNotify();
                oldActive.SetSel(0, 0);
                oldActive.UnlockSelChangeNotify();
            }

            // This runs after the selection collapse, so an empty previous control is hidden once
            // it loses focus.
            this.RemoveTextControlIfEmpty(oldActive);

            // The flags are cleared whether or not the new host matched, so a pending creation
            // flag never carries over to a later host change.
            bTextJustCreatedInTextTool = false;
            textThatWasCreated = null;
        }

        /// <summary>
        /// Merges two snapshots into the factory defaults. The preferences give the base, and a
        /// non-null old-control snapshot overrides it. Its font name overrides only when non-empty
        /// and its size only when positive, while its styles, colors and alignment always override.
        /// Example: preferences of Arial, 200 twips and bold, with an old snapshot of empty name,
        /// 240 twips and not bold, give Arial, 240 twips, not bold.
        /// </summary>
        private static void SetFactoryInitState(IMyRichEditFactory pFactory, TextControlInitState initFromPrefs, TextControlInitState initFromOld)
        {
            String defFontNm = String.Empty;
            int defFontSizeTwips = 0;
            bool defBold = false;
            bool defItalic = false;
            bool defUnderline = false;
            bool defStrikeout = false;
            Color defFgColorPick = Color.Empty;
            Color defBgColorPick = Color.Empty;

            defFontNm = initFromPrefs.DefFontName; ;
            defFontSizeTwips = initFromPrefs.DefFontSizeTwips;
            defBold = (initFromPrefs.FBold == CheckState.Checked);
            defItalic = (initFromPrefs.FItalic == CheckState.Checked);
            defUnderline = (initFromPrefs.FUnderline == CheckState.Checked);
            defStrikeout = (initFromPrefs.FStrikeout == CheckState.Checked);
            // A preference snapshot never fills the colors or the alignment. Without an old
            // snapshot, the factory therefore gets Color.Empty for both colors and alignment 1.
            defFgColorPick = initFromPrefs.FGColorPick;
            defBgColorPick = initFromPrefs.BGColorPick;
            int defAlignment = initFromPrefs.alignment;

            if (initFromOld != null)
            {
                if (initFromOld.DefFontName.Length > 0)
                    defFontNm = initFromOld.DefFontName;
                if (initFromOld.DefFontSizeTwips > 0)
                    defFontSizeTwips = initFromOld.DefFontSizeTwips;
                defBold = (initFromOld.FBold == CheckState.Checked);
                defItalic = (initFromOld.FItalic == CheckState.Checked);
                defUnderline = (initFromOld.FUnderline == CheckState.Checked);
                defStrikeout = (initFromOld.FStrikeout == CheckState.Checked);

                defFgColorPick = initFromOld.FGColorPick;
                defBgColorPick = initFromOld.BGColorPick;
                defAlignment = initFromOld.alignment;
            }

            // Both font defaults receive the same name.
            pFactory.DefaultTextFont = defFontNm;
            pFactory.DefaultFont = defFontNm;
            pFactory.DefaultFontSizeTwips = defFontSizeTwips;
            pFactory.DefaultFontMakeBold = defBold;
            pFactory.DefaultFontMakeItalic = defItalic;
            pFactory.DefaultFontMakeUnderline = defUnderline;
            pFactory.DefaultFontMakeStrikeout = defStrikeout;
            pFactory.DefaultFontColorPick = defFgColorPick;
            pFactory.DefaultFontBackColorPick = defBgColorPick;
            pFactory.DefaultAlignment = defAlignment;
        }
        #endregion

        #region Registration
        /// <summary>
        /// Returns true and records the item only for the ten known tags. A null item returns
        /// false, as does a Tag that is not one of those strings; a non-string Tag becomes null and
        /// falls to default. An item of the wrong class for its tag is still added to fontButtons,
        /// while its field becomes null.
        /// </summary>
        public bool RegisterButton(ToolbarItemBase b)
        {
            if (b == null)
                return false;
            switch (b.Tag as String)
            {
                case BOLD:
                    ftbButtonBold = b as SandBarSingleButton;
                    break;
                case ITALIC:
                    ftbButtonItalic = b as SandBarSingleButton;
                    break;
                case SUBSCRIPT:
                    ftbButtonSubscript = b as SandBarSingleButton;
                    break;
                case SUPERSCRIPT:
                    ftbButtonSuperscript = b as SandBarSingleButton;
                    break;
                case UNDERLINE:
                    ftbButtonUnderline = b as SandBarSingleButton;
                    break;
                case LEFT:
                    ftbButtonAlignLeft = b as SandBarSingleButton;
                    break;
                case RIGHT:
                    ftbButtonAlignRight = b as SandBarSingleButton;
                    break;
                case CENTER:
                    ftbButtonAlignCenter = b as SandBarSingleButton;
                    break;
                case FORMULA:
                    ftbButtonFormula = b as SandBarSingleButton;
                    break;
                case SYMBOL:
                    ftbButtonSymbol = b as SymbolDropDownMenuItem;
                    break;
                default:
                    return false;
            }
            fontButtons.Add(b);
            return true;
        }
        /// <summary>
        /// Detaches all three handlers from the previous combo before attaching them to the new
        /// one. Re-registering therefore never doubles a handler, and passing null only detaches.
        /// </summary>
        public void RegisterFontComboBox(FontComboBox b)
        {
            if (fontComboBox != null)
            {
                fontComboBox.ComboBox.KeyUp -= fontComboBox_OnEnterEsc;
                fontComboBox.ComboBox.Validating -= fontComboBox_Validating;
                fontComboBox.ComboBox.SelectedIndexChanged -= fontComboBox_SelectedIndexChanged;
            }
            fontComboBox = b;
            if (fontComboBox != null)
            {
                fontComboBox.ComboBox.SelectedIndexChanged += new System.EventHandler(fontComboBox_SelectedIndexChanged);
                b.ComboBox.Validating += fontComboBox_Validating;
                b.ComboBox.KeyUp += fontComboBox_OnEnterEsc;
            }
        }
        /// <summary>
        /// Performs the same swap as RegisterFontComboBox, with a fourth handler for DropDown.
        /// Removing with new delegate instances works because delegates compare equal by target and
        /// method.
        /// </summary>
        public void RegisterFontSizeComboBox(FontSizeComboBox b)
        {
            if (fontSizeComboBox != null)
            {
                fontSizeComboBox.ComboBox.KeyUp -= this.fontSizeComboBox_OnEnterEsc;
                fontSizeComboBox.ComboBox.Validating -= fontSizeComboBox_Validating;
                fontSizeComboBox.ComboBox.DropDown -= new System.EventHandler(this.fontSizeComboBox_DropDown);
                fontSizeComboBox.ComboBox.SelectedIndexChanged -= new System.EventHandler(this.fontSizeComboBox_SelectedIndexChanged);
            }

            fontSizeComboBox = b;

            if (fontSizeComboBox != null)
            {
                fontSizeComboBox.ComboBox.SelectedIndexChanged += new System.EventHandler(this.fontSizeComboBox_SelectedIndexChanged);
                fontSizeComboBox.ComboBox.DropDown += new System.EventHandler(this.fontSizeComboBox_DropDown);
                fontSizeComboBox.ComboBox.Validating += fontSizeComboBox_Validating;
                fontSizeComboBox.ComboBox.KeyUp += this.fontSizeComboBox_OnEnterEsc;
            }
        }
        #endregion

        #region ComboBox Event Handlers
        /// <summary>
        /// Requires a registered font combo, since the combo is read without a null check.
        /// </summary>
        public String GetCurrentFontName()
        {
            return this.fontComboBox.GetCurText(true);
        }
        /// <summary>
        /// Decides which face name to apply. Without a font combo, it uses the control's current
        /// selection face and succeeds only if that face is non-empty. With a combo, empty text
        /// fails. Text not in the font list is accepted silently when it equals the control's face;
        /// otherwise the user is asked, with No as the default, and No reverts the combo. Example:
        /// the control uses Arial and the user types an unlisted name and answers No, so the result
        /// is false and the combo shows Arial.
        /// </summary>
        protected bool GetValidChangedFontName(IMyRichEditCtrl pCtrl, out string strFaceName)
        {
            String curFont = String.Empty;
            if (pCtrl != null)
                pCtrl.GetSelFaceName(out curFont);

            if (this.fontComboBox == null)
            {
                strFaceName = curFont;
                return (strFaceName.Length > 0);
            }

            String text;
            String str;
            bool bEmpty = false;
            bool bNotListed = false;
            bool bFonterComboOK = true;

            strFaceName = String.Empty;

            text = fontComboBox.GetCurText(true);
      
            // if no face name specified
            if (text.Length == 0)
            {
                bEmpty = true;
            }
            else if (!fontComboBox.IsFontListed(text))
            {
                // A face the control already uses is not questioned even if unlisted, so
                // validating a combo that still shows the control's own face does not prompt.
                bNotListed = (curFont != text);
            }

            
            if (bEmpty)
            {
                bFonterComboOK = false;
            }
            else if (bNotListed) // must be wrong, prompt
            {
                str = String.Format(this.IDS_NOTAVAIL_FONTNAME_QUEST, text);
                if (DialogResult.Yes != MessageBox.Show(str, String.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    bFonterComboOK = false;
                    UpdateFontNameCombo_Single(pCtrl);//revert
                }
            }


            if (bFonterComboOK)
                strFaceName = text;

            return (bFonterComboOK && (strFaceName.Length > 0));
        }

        /// <summary>
        /// Applies the validated face name. The active control's selection alone changes when there
        /// is no editor selection, or when a toolbar command meets selected characters. Otherwise
        /// each selected object is updated and recorded for undo. Everything runs inside one undo
        /// block, and finally closes that block even on the early returns.
        /// </summary>
        private void ApplyChangedFontName_Appropriate()
        {
            CTxtWinHostF activeCtrl = this.Editor.GetActiveControl();
            String strFaceName;
            bool bApplyEditPrompted = false;
            this.Editor.BeginUndoBlock(str_undo_font_name);
            try
            {
                // A failed validation returns inside the try, so the finally clause still ends the
                // undo block opened above.
                if (!GetValidChangedFontName(activeCtrl, out strFaceName))
                {
                    return;
                }
                if (activeCtrl != null)
                {
                    if (this.Editor.Selection.Count < 1 || (this.Editor.FromFormattingToolbar && activeCtrl.GetSelLength() > 0))
                    {
                        activeCtrl.SetSelFaceName(strFaceName);
                        // Charset 2 is the Win32 SYMBOL_CHARSET, used for Symbol and Wingdings
                        // faces. Switching from such a face to another resets a charset of 2 back
                        // to 0 (ANSI_CHARSET), so ordinary text does not stay in the symbol set.
                        if (strFaceName.Equals("Symbol") || strFaceName.StartsWith("Wingdings"))
                            activeCtrl.SetSelCharset(2);
                        else
                        {
                            byte charset;
                            activeCtrl.GetSelCharset(out charset);
                            if (charset == 2)
                                activeCtrl.SetSelCharset(0);
                        }

                        // Re-reads the face from the control, so the combo shows what was actually
                        // applied.
                        this.UpdateFontNameCombo_Single(activeCtrl);

                        return;
                    }
                }

                // otherwise, with text tool
                ArrayList selections = (ArrayList)this.Editor.Selection.Clone();
                // The loop walks a copy of the selection, so changes to Editor.Selection made
                // while fonts are applied cannot break the enumeration.
                foreach (Node nNode in selections)
                {
                    Node node = nNode;

                    GraphicsSkText sktext = nNode as GraphicsSkText;
                    // Fragment groups, and objects inside one, are skipped and only flagged. One
                    // warning is shown after the loop, however many objects were skipped.
                    if (node.TypeName.Equals(FragmentGroup.OTYPE) || node.GetParentsOfType(FragmentGroup.OTYPE) != null)
                    {
                        bApplyEditPrompted = true;
                    }
                    else if (sktext != null && this.Editor != null && this.Editor.Renderer != null)
                    {
                        activeCtrl = this.Editor.Renderer.GetRichEditForText(sktext);
                        if (activeCtrl != null)
                        {
                            // For each text object, the control's state is captured before and
                            // after CompleteSetFontName. The pair goes into a
                            // TextUndoableEdit_Stored that is added to the active edit of the open
                            // block, and newState.SetTo then reapplies the captured state to the
                            // control.
                            TextControlState oldState = new TextControlState(activeCtrl);
                            activeCtrl.CompleteSetFontName(strFaceName, true);
                            TextControlState newState = new TextControlState(activeCtrl);
                            TextUndoableEdit_Stored tueStored = new TextUndoableEdit_Stored(sktext,
                                this.Editor.Renderer, oldState, newState,
                                this.Editor.UndoManager);
                            this.Editor.UndoManager.AddEditToActiveEdit(tueStored);
                            newState.SetTo(activeCtrl);
                        }
                    }
                    else if (node is Atom || node is Sgroup || node is ChemText)
                    {
                        (node as ChemObject).SetFontName(strFaceName,this.Editor.Renderer.Preferences.ChemLabelFont);
                    }
                    else if(node is ConfigLabel)
                    {
                        (node as ConfigLabel).SetFontName(strFaceName,this.Editor.Renderer.Preferences.ConfigLabelFont);
                    }
                }

                // The canvas is refreshed once after all objects have changed. The combo is then
                // recomputed from the selection and shows an empty name if the objects still
                // disagree.
                this.Editor.Renderer.Refresh();

                UpdateFontNameCombo_SelectedObjects();
            }
            finally 
            {
                this.Editor.EndUndoBlock(str_undo_font_name);
            }

            // The grouped-object warning comes only after the undo block has been closed.
            if(bApplyEditPrompted)
                MessageBox.Show("Font attributes will not be applied to grouped objects!", "Set Font Attributes", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
}

        /// <summary>
        /// Before the list opens, an out-of-range or unparseable size is reverted to the active
        /// control's or the selection's size. A typed font name that is not listed produces an
        /// information message before the sizes are listed.
        /// </summary>
        private void fontSizeComboBox_DropDown(object sender, System.EventArgs e)
        {
            String fontNm;
            int nTwipsRounded;

            // if current value has Deviation revert to some standard
            if (ComboContents.CBC_ERROR == GetValidChangedSize(out nTwipsRounded))
                UpdateFontSizeCombo_Appropriate();

            // Check typed Font Name, and if unavailable prompt
            fontNm = fontComboBox.GetCurText(true);
            if (fontNm.Length > 0 && !fontComboBox.IsFontListed(fontNm))
            {
                MessageBox.Show(String.Format(IDS_NOTAVAIL_FONTNAME_MSG, fontNm),
                    String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                fontNm = String.Empty;
            }

            //enumerate fontsizes
            EnumerateListedFontSizes(fontNm);
        }


        /// <summary>
        /// Only CBC_ERROR acts, by reverting the combo. e.Cancel is never set, so focus leaves the
        /// combo either way, and an empty box stays as typed.
        /// </summary>
        private void fontSizeComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int nSize;
            switch (GetValidChangedSize(out nSize))
            {
                case ComboContents.CBC_OK:
                    break;
                case ComboContents.CBC_EMPTY:
                    break;
                case ComboContents.CBC_ERROR:
                    this.UpdateFontSizeCombo_Appropriate();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Follows the same two paths as the font-name version, keyed on the validated size, and
        /// applies nothing for empty or invalid combo text. The direct path on the active control
        /// returns before BeginUndoBlock, so only the per-object path runs inside the undo block.
        /// </summary>
        private void ApplyChangedSize_Appropriate()
        {
            int changedSizeInTwips;
            bool bApplyEditPrompted = false;
            CTxtWinHostF activeCtrl = this.Editor.GetActiveControl();

            if (GetValidChangedSize(out changedSizeInTwips) != ComboContents.CBC_OK)
                return;

            if (activeCtrl != null)
            {
                // The direct path runs when there is no editor selection, or when a formatting
                // toolbar command meets a control with selected characters.
                if (this.Editor.Selection.Count < 1 || (this.Editor.FromFormattingToolbar && activeCtrl.GetSelLength() > 0))
                {
                    activeCtrl.SetTwipsHeight(changedSizeInTwips);
                    this.UpdateFontSizeCombo_Single(activeCtrl);
                    return;
                }
            }

            // otherwise, with text tool
            ArrayList selections = (ArrayList)this.Editor.Selection.Clone();
            this.Editor.BeginUndoBlock(str_undo_font_size);
            try
            {
                // Grouped objects are flagged, and text objects are resized through their rich
                // edit with undo records. Chemistry labels take decipoints computed as twips * 10
                // / 20 with integer division, so 240 twips (12 pt) give 120 and 250 twips give
                // 125.
                foreach (Node nNode in selections)
                {
                    Node node = nNode;

                    GraphicsSkText sktext = nNode as GraphicsSkText;
                    if (node.TypeName.Equals(FragmentGroup.OTYPE) || node.GetParentsOfType(FragmentGroup.OTYPE) != null)
                    {
                        bApplyEditPrompted = true;
                    }
                    else if (sktext != null && this.Editor != null && this.Editor.Renderer != null)
                    {
                        activeCtrl = this.Editor.Renderer.GetRichEditForText(sktext);
                        if (activeCtrl != null)
                        {
                            TextControlState oldState = new TextControlState(activeCtrl);
                            activeCtrl.CompleteSetFontSizeTwips(changedSizeInTwips, true);
                            TextControlState newState = new TextControlState(activeCtrl);
                            TextUndoableEdit_Stored tueStored = new TextUndoableEdit_Stored(sktext,
                                this.Editor.Renderer, oldState, newState,
                                this.Editor.UndoManager);
                            this.Editor.UndoManager.AddEditToActiveEdit(tueStored);
                            newState.SetTo(activeCtrl);
                            // Unlike the name path, a size change also calls
                            // UpdateCanvasGraphicsSkTextSize for the edited control.
                            CALSARIX.Draw.Rendering.CanvasGraphicsSkText.UpdateCanvasGraphicsSkTextSize(activeCtrl, this.Editor.Renderer);
                        }
                    }
                    else if (node is Atom || node is Sgroup || node is ChemText)
                    {
                        (node as ChemObject).SetFontSizeDecipoints(changedSizeInTwips * 10 / 20, this.Editor.Renderer.Preferences.ChemLabelFont);
                    }
                    else if (node is ConfigLabel)
                    {
                        (node as ConfigLabel).SetFontSizeDecipoints(changedSizeInTwips * 10 / 20, this.Editor.Renderer.Preferences.ConfigLabelFont);
                    }
                }

                this.Editor.Renderer.Refresh();
            }
            finally 
            {
                // Ends the size block. The combo update and the grouped-object warning follow
                // after it.
                this.Editor.EndUndoBlock();
            }
            UpdateFontSizeCombo_SelectedObjects();
            if (bApplyEditPrompted)
                MessageBox.Show("Font attributes will not be applied to grouped objects!", "Set Font Attributes", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// The handler uses neither its sender nor its event arguments, so both are passed as null.
        /// </summary>
        internal void ApplyFontSize()
        {
            // when user tabs out of sizebox, apply the current value
            this.fontSizeComboBox_SelectedIndexChanged(null, null);
        }
        /// <summary>
        /// After applying, focus returns to the text host only when the text tool is active and
        /// nothing is selected, so typing continues in the edited text. With a selection, focus
        /// stays on the toolbar.
        /// </summary>
        private void fontSizeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.ApplyChangedSize_Appropriate();
            if (this.Editor.GetTextToolIfActive() != null && this.Editor.GetHostInstaller() != null && this.Editor.Selection.Count<1)
            {
                this.Editor.GetHostInstaller().SetFocus();
            }
        }
        /// <summary>
        /// Works like the size handler for the font name: it applies, then hands focus back under
        /// the same text-tool, no-selection condition.
        /// </summary>
        private void fontComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.ApplyChangedFontName_Appropriate();
            if (this.Editor.GetTextToolIfActive() != null && this.Editor.GetHostInstaller() != null && this.Editor.Selection.Count < 1)
            {
                this.Editor.GetHostInstaller().SetFocus();
            }
        }	

        /// <summary>
        /// Fills the size list only once, while it is still empty. If populating changed the
        /// combo's value, the previous rounded size is restored, unless that previous value was not
        /// positive.
        /// </summary>
        protected void EnumerateListedFontSizes(String strFontChoice)
        {
            int oldSizeInTwips;
            if (this.fontSizeComboBox == null)
                return;

            oldSizeInTwips = this.fontSizeComboBox.GetTwipSizeRoundedToNearestHalfPoint();

            if (this.fontSizeComboBox.Items.Count == 0)
            {
                fontSizeComboBox.Populate();
            }

            // If Old Size is still Avail, REsotre it
            if (oldSizeInTwips > 0 && oldSizeInTwips != fontSizeComboBox.GetTwipSizeRoundedToNearestHalfPoint())
                FontSizeComboBoxSetTwipSize(oldSizeInTwips);
        }

        /// <summary>
        /// Enter applies the size, and Escape reverts both combos from the active control or the
        /// selection. Any other key returns before focus is moved.
        /// </summary>
        internal void fontSizeComboBox_OnEnterEsc(Object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                ApplyChangedSize_Appropriate();
            else if(e.KeyCode == Keys.Escape)
            {
                this.UpdateFontNameCombo_Appropriate();
                this.UpdateFontSizeCombo_Appropriate();
            }
            else return;
            if (this.Editor.GetTextToolIfActive() != null && this.Editor.GetHostInstaller() != null && this.Editor.Selection.Count < 1)
            {

                this.Editor.GetHostInstaller().SetFocus();
            }

        }

        /// <summary>
        /// Describes the outcome of reading the size combo: OK with a usable size, EMPTY when there
        /// is no text, and ERROR after the user has been told why the text was rejected.
        /// </summary>
        protected enum ComboContents : uint
        {
            CBC_OK = 0,
            CBC_EMPTY = 1,
            CBC_ERROR = 2
        }
        /// <summary>
        /// Reads the combo's size in twips, rounded to a half point. The code reads -1 as empty and
        /// -2 as text that did not parse. Values from 20 to 32760 twips (1 to 1638 points) are OK,
        /// while 0 to 19 or anything above 32760 shows a message and gives CBC_ERROR. Without a
        /// combo the result is CBC_OK with size 0. The message boxes appear here, so each caller
        /// may cause a prompt.
        /// </summary>
        protected ComboContents GetValidChangedSize(out int nSize)
        {
            ComboContents ret = ComboContents.CBC_OK;
            if (this.fontSizeComboBox == null)
            {
                nSize = 0;
                return ret;
            }

            // If text doesnt Parse, return CBC_ERROR
            // If empty, return CBC_EMPTY
            // If good, return CBC_OK with nSize;

            nSize = fontSizeComboBox.GetTwipSizeRoundedToNearestHalfPoint();
            if (nSize == -1)
                ret = ComboContents.CBC_EMPTY;
            else if (nSize == -2) // WARNING - HACK - Hardcoded Values should NOT be done like this.
            {
                MessageBox.Show(IDS_INVALID_NUMBER, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                ret = ComboContents.CBC_ERROR;
            }
            else if ((nSize >= 0 && nSize < 20) || nSize > 32760)
            {
                MessageBox.Show(IDS_INVALID_FONTSIZE, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
                ret = ComboContents.CBC_ERROR;
            }
            return ret;
        }

        /// <summary>
        /// Checks the name only when a control is active. A failed check, including a No at the
        /// prompt, reverts the combo, and focus may leave regardless.
        /// </summary>
        private void fontComboBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IMyRichEditCtrl pCtrl = Editor.GetActiveControl();
            if (pCtrl == null)
            {
                return;
            }
            string strFaceName;
            if (!GetValidChangedFontName(pCtrl, out strFaceName))
            {
                    UpdateFontNameCombo_Appropriate();
            }
        }

        /// <summary>
        /// Mirrors fontSizeComboBox_OnEnterEsc, except that Enter applies the font name instead of
        /// the size.
        /// </summary>
        private void fontComboBox_OnEnterEsc(Object sender, KeyEventArgs e)
        {
             if (e.KeyCode == Keys.Return)
                ApplyChangedFontName_Appropriate();
             else if (e.KeyCode == Keys.Escape)
            {
                this.UpdateFontNameCombo_Appropriate();
                this.UpdateFontSizeCombo_Appropriate();
            }
             else return;
            if (this.Editor.GetTextToolIfActive() != null && this.Editor.GetHostInstaller() != null && this.Editor.Selection.Count < 1)
            {
                this.Editor.GetHostInstaller().SetFocus();
            }


        }
        #endregion

        #region Enable/Disable
        /// <summary>
        /// Disables both combos and every registered button.
        /// </summary>
        public void DisableTextControls()
        {
            if (this.fontComboBox != null)
                this.fontComboBox.Enabled = false;
            if (this.fontSizeComboBox != null)
                this.fontSizeComboBox.Enabled = false;

            foreach (ButtonItemBase button in fontButtons)
            {
                if (button != null)
                    button.Enabled = false;
            }
        }
        /// <summary>
        /// With full_text false, the combos and the bold, italic and underline buttons stay
        /// enabled, while symbol, formula, subscript, superscript and the three alignment buttons
        /// are disabled. With true, all registered items are enabled.
        /// </summary>
        public void EnableTextControls(bool full_text)
        {
            if (this.fontComboBox != null)
                this.fontComboBox.Enabled = true;
            if (this.fontSizeComboBox != null)
                this.fontSizeComboBox.Enabled = true;

            foreach (ToolbarItemBase button in fontButtons)
            {
                if (button != null)
                {
                    Boolean enabled = true;

                    if (!full_text && (button == ftbButtonSymbol || button == ftbButtonFormula ||
                        button == ftbButtonSubscript || button == ftbButtonSuperscript ||
                        button == ftbButtonAlignCenter || button == ftbButtonAlignLeft || button == ftbButtonAlignRight))
                    {
                        button.Enabled = false;
                        continue;
                    }
                    
                    button.Enabled = enabled;
                }
            }
        }
        #endregion

        #region Update Font Controls
        /// <summary>
        /// Shows the face name of the control's current selection. A null control leaves the combo
        /// unchanged.
        /// </summary>
        public void UpdateFontNameCombo_Single(IMyRichEditCtrl ctrl)
        {
            if (ctrl == null) return;

            System.String faceName;
            ctrl.GetSelFaceName(out faceName);
            this.FontNameComboBoxSetCurText(faceName);
        }
        /// <summary>
        /// The selection handler is detached while the text is set, so a programmatic update is not
        /// treated as a user choice and applied back to the text. Nothing happens when the combo
        /// already shows the same text.
        /// </summary>
        private void FontNameComboBoxSetCurText(String strFontText)
        {
            if (this.fontComboBox != null &&
                 !this.fontComboBox.GetCurText(false).Equals(strFontText))
            {
                this.fontComboBox.ComboBox.SelectedIndexChanged -= new System.EventHandler(fontComboBox_SelectedIndexChanged);
                this.fontComboBox.SetCurText(strFontText);
                this.fontComboBox.ComboBox.SelectedIndexChanged += new System.EventHandler(fontComboBox_SelectedIndexChanged);
            }
        }
        /// <summary>
        /// Shows the control's current twips height in the size combo.
        /// </summary>
        public void UpdateFontSizeCombo_Single(IMyRichEditCtrl ctrl)
        {
            if (ctrl == null) return;

            FontSizeComboBoxSetTwipSize(ctrl.GetTwipsHeight());
        }

        /// <summary>
        /// Uses the same detach, set and reattach pattern as FontNameComboBoxSetCurText, so setting
        /// the size does not run the size handler.
        /// </summary>
        private void FontSizeComboBoxSetTwipSize(int twips)
        {
            if (this.fontSizeComboBox != null)
            {
                this.fontSizeComboBox.ComboBox.SelectedIndexChanged -= new System.EventHandler(this.fontSizeComboBox_SelectedIndexChanged);
                this.fontSizeComboBox.SetTwipSize(twips);
                this.fontSizeComboBox.ComboBox.SelectedIndexChanged += new System.EventHandler(this.fontSizeComboBox_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Asks the rich edit behind the node's first canvas text object. If that object has no
        /// rich edit, or there is no such object, the result is 0, which callers treat as an
        /// unknown size.
        /// </summary>
        private int GetCompleteFontSizeTwips(GraphicsSkText sktext)
        {
            if (this.Editor != null && this.Editor.Renderer != null)
            {
                List<CanvasObject> cogs = this.Editor.Renderer.GetCanvasObjectsForNode(sktext);
                if (cogs != null)
                {
                    foreach (CanvasObject co in cogs)
                    {
                        CanvasGraphicsSkText gsText = co as CanvasGraphicsSkText;
                        if (gsText != null)
                        {
                            if (gsText.rich_edit == null)
                                break;

                            return gsText.rich_edit.GetCompleteFontSizeTwips();
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the font name in the same way as GetCompleteFontSizeTwips returns the size,
        /// giving an empty string when no rich edit is found.
        /// </summary>
        private String GetCompleteFontName(GraphicsSkText sktext)
        {
            if (this.Editor != null && this.Editor.Renderer != null)
            {
                List<CanvasObject> cogs = this.Editor.Renderer.GetCanvasObjectsForNode(sktext);
                if (cogs != null)
                {
                    foreach (CanvasObject co in cogs)
                    {
                        CanvasGraphicsSkText gsText = co as CanvasGraphicsSkText;
                        if (gsText != null)
                        {
                            if (gsText.rich_edit == null)
                                break;

                            return gsText.rich_edit.GetCompleteFontName();
                        }
                    }
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Shows the selection's common size, or -1 when there is none, with the size handler
        /// detached during the update.
        /// </summary>
        public void UpdateFontSizeCombo_SelectedObjects()
        {
            if (this.fontSizeComboBox != null)
            {
                this.fontSizeComboBox.ComboBox.SelectedIndexChanged -= new System.EventHandler(this.fontSizeComboBox_SelectedIndexChanged);
                this.fontSizeComboBox.SetPtSize(this.getFontSizeComboValue4SelectedObjects());
                this.fontSizeComboBox.ComboBox.SelectedIndexChanged += new System.EventHandler(this.fontSizeComboBox_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Returns the one point size shared by all counted selected objects, or -1. Objects of
        /// other types, and chemistry labels without visible canvas text, are not counted. A
        /// counted size below 1, or one that differs from the first, ends the scan with -1, and an
        /// empty selection also gives -1. Example: atoms with Size 120 and 0, and an atom label
        /// preference of 12, both give 12, so the result is 12. A third atom with Size 140 gives
        /// 14, so the result is -1.
        /// </summary>
        private int getFontSizeComboValue4SelectedObjects()
        {
            if (this.fontSizeComboBox == null)
                return -1;


            ArrayList selection = this.Editor.Selection;

            Int32 val = -1; // val is pt size
            foreach (Node node in selection)
            {
                GraphicsSkText gsText = node as GraphicsSkText;
                Atom atom = node as Atom;
                Sgroup sgroup = node as Sgroup;
                ChemText text = node as ChemText;
                ConfigLabel config = node as ConfigLabel;

                Int32 newPtVal = -1;
                if (gsText != null)
                {
                    newPtVal = GetCompleteFontSizeTwips(gsText);

                    if (newPtVal > 0)
                        newPtVal = (int)FontSizeComboBox.RoundToNearestHalfPoint(newPtVal);
                }
                else if (atom != null)
                {
                    // A positive Size is divided by 10 and rounded with Math.Round, which rounds
                    // halves to the even neighbour, so 125 gives 12 and 135 gives 14. Otherwise
                    // the atom label preference size is used.
                    if (this.Editor == null || this.Editor.Renderer == null || !this.Editor.Renderer.HaveVisibleCanvasText(atom))
                        continue;

                    // is this an Atom Label?
                    if (atom.Size > 0)
                        newPtVal = (int)System.Math.Round((double)atom.Size / 10);
                    else
                        newPtVal = this.Editor.Renderer.Preferences.AtomLabelFontSize;
               }
                else if (sgroup != null)
                {
                    // Sgroups whose superatom class is LGRP are never counted. Data sgroups (type
                    // DAT) without a size fall back to the data font size, and other sgroups fall
                    // back to the abbreviation size.
                    if (this.Editor == null || this.Editor.Renderer == null || !this.Editor.Renderer.HaveVisibleCanvasText(sgroup) || sgroup.SuperatomClass.Equals("LGRP"))
                        continue;

                    // is this an Sgroup?
                    if (sgroup.Size > 0)
                        newPtVal = (int)System.Math.Round((double)sgroup.Size / 10);
                    else
                    {
                        if (String.Intern(sgroup.GetStringProperty(Sgroup.TYPE)) == String.Intern("DAT"))
                            newPtVal = this.Editor.Renderer.Preferences.SGroupDataFontSize;
                        else
                            newPtVal = this.Editor.Renderer.Preferences.AbbreviationFontSize;
                    }
                }
                else if (text != null)
                {
                    // A ChemText without a size uses 0.67 of the chemistry label font size,
                    // truncated, so a 15 pt font gives 10.
                    if (this.Editor == null || this.Editor.Renderer == null || !this.Editor.Renderer.HaveVisibleCanvasText(text))
                        continue;

                    // is this an Text?
                    if (text.Size > 0)
                        newPtVal = (int)System.Math.Round((double)text.Size / 10);
                    else
                        newPtVal = (int)(this.Editor.Renderer.Preferences.ChemLabelFont.Size * .67);
                }
                else if (config != null)
                {
                    // Config labels are counted without the visible-text check used for the other
                    // labels. Without a size, they fall back to the config label font size
                    // truncated to whole points.
                    if (config.Size > 0)
                        newPtVal = (int)System.Math.Round((double)config.Size / 10);
                    else
                        newPtVal = (int)this.Editor.Renderer.Preferences.ConfigLabelFont.Size;
                }
                else
                    continue;

                // Any unknown size makes the whole selection mixed, so the loop stops at once.
                if (newPtVal < 1)
                {
                    val = -1;
                    break;
                }

                // The first counted size becomes the reference, and any later mismatch also gives
                // -1.
                if ((val == -1)) 
                    val = newPtVal;
                else if (newPtVal != val)
                {
                    val = -1;
                    break;
                }
            }

            return val;
        }

        /// <summary>
        /// Shows the selection's common face name, or an empty combo when the names differ.
        /// </summary>
        public void UpdateFontNameCombo_SelectedObjects()
        {
            this.FontNameComboBoxSetCurText(this.getFontName4SelectedObjects());
        }

        /// <summary>
        /// Runs the same scan as the size version, but on names. Labels without a name take a
        /// preference font name: atoms, sgroups and ChemText use the chemistry label font, and
        /// config labels use the config label font. An empty name from a text object, or any
        /// disagreement, returns an empty string.
        /// </summary>
        private String getFontName4SelectedObjects()
        {
            if (this.fontComboBox == null)
                return String.Empty;

            ArrayList selection = this.Editor.Selection;

            String val = String.Empty;
            foreach (Node node in selection)
            {
                GraphicsSkText gsText = node as GraphicsSkText;

                String tmpFontName = String.Empty;
                if (gsText != null)
                {
                    tmpFontName = GetCompleteFontName(gsText);
                }
                else if (node is Atom || node is Sgroup)
                {
                    ChemObject cho = node as ChemObject;
                    if (this.Editor == null || this.Editor.Renderer == null || !this.Editor.Renderer.HaveVisibleCanvasText(cho))
                        continue;

                    if (cho.Font_Name == String.Empty)
                        tmpFontName = this.Editor.Renderer.Preferences.ChemLabelFont.Name;
                    else
                        tmpFontName = cho.Font_Name;
                }
                else if (node is ChemText)
                {
                    ChemObject cho = node as ChemText;
                    if (this.Editor == null || this.Editor.Renderer == null || !this.Editor.Renderer.HaveVisibleCanvasText(cho))
                        continue;

                    if (cho.Font_Name == String.Empty)
                        tmpFontName = this.Editor.Renderer.Preferences.ChemLabelFont.Name;
                    else
                        tmpFontName = cho.Font_Name;
                }
                else if(node is ConfigLabel)
                {
                    ChemObject cho = node as ChemObject;

                    if (cho.Font_Name == string.Empty)
                        tmpFontName = this.Editor.Renderer.Preferences.ConfigLabelFont.Name;
                    else
                        tmpFontName = cho.Font_Name;
                }
                else
                    continue;

                if (tmpFontName.Length < 1)
                {
                    val = String.Empty;
                    break;
                }

                if (val.Length < 1)
                    val = tmpFontName;
                else if (val != tmpFontName)
                {
                    val = String.Empty;
                    break;
                }
            }

            return val;
        }

        /// <summary>
        /// The single-control path runs only when a control is active and nothing is selected.
        /// Otherwise the selection decides, as in the Apply methods.
        /// </summary>
        public void UpdateFontSizeCombo_Appropriate()
        {
            if (this.Editor.GetActiveControl() != null && this.Editor.Selection.Count < 1)
                UpdateFontSizeCombo_Single(this.Editor.GetActiveControl());
            else
                UpdateFontSizeCombo_SelectedObjects();
        }

        /// <summary>
        /// Makes the same choice between active control and selection, for the font name.
        /// </summary>
        public void UpdateFontNameCombo_Appropriate()
        {
            if (this.Editor.GetActiveControl() != null && this.Editor.Selection.Count < 1)
                UpdateFontNameCombo_Single(this.Editor.GetActiveControl());
            else
                UpdateFontNameCombo_SelectedObjects();
        }

        /// <summary>
        /// Makes the same choice again, for the style, script, formula and alignment buttons.
        /// </summary>
        public void UpdateTextButtons_Appropriate()
        {
            if (this.Editor.GetActiveControl() != null && this.Editor.Selection.Count < 1)
                UpdateTextButtons_Single(this.Editor.GetActiveControl());
            else
                UpdateTextButtons_SelectedObjects();
        }

        /// <summary>
        /// Copies the control's triggers straight onto the buttons, taking formula from
        /// IsFormulaMode. Unregistered buttons are skipped.
        /// </summary>
        public void UpdateTextButtons_Single(CTxtWinHostF ctrl)
        {
            if (ctrl == null) return;
            
            bool bold, italic, underlined, subscript, superscript, left, right, center, formula;

            ctrl.GetTriggers(out bold, out italic, out underlined, out subscript, out superscript, out left, out right, out center);

            formula = ctrl.IsFormulaMode();

            if (ftbButtonBold != null)
                ftbButtonBold.Checked = bold;
                
            if (ftbButtonItalic != null)
                ftbButtonItalic.Checked = italic;

            if (ftbButtonUnderline != null)
                ftbButtonUnderline.Checked = underlined;

            if (ftbButtonFormula != null)
                ftbButtonFormula.Checked = formula;

            if (ftbButtonSuperscript != null)
                ftbButtonSuperscript.Checked = superscript;

            if (ftbButtonSubscript != null)
                ftbButtonSubscript.Checked = subscript;

            if (ftbButtonAlignLeft != null)
                ftbButtonAlignLeft.Checked = left;

            if (ftbButtonAlignRight != null)
                ftbButtonAlignRight.Checked = right;

            if (ftbButtonAlignCenter != null)
                ftbButtonAlignCenter.Checked = center;
        }

        /// <summary>
        /// Aggregates the selection. Bold, italic and underline are checked only when at least one
        /// counted object has them and all counted objects do. Script, formula and alignment flags
        /// start true only if the selection holds a text object, and any text object lacking a flag
        /// clears it. A button is checked only when its flag is the only one set in its group.
        /// Example: two left-aligned texts check left, while one left and one right check no
        /// alignment button.
        /// </summary>
        public void UpdateTextButtons_SelectedObjects()
        {
            ArrayList selection = this.Editor.Selection;

            Boolean containsTextObj = false;
            foreach (Object obj in selection)
            {
                if (obj is GraphicsSkText)
                {
                    containsTextObj = true;
                    break;
                }
            }

            Int32 cntBold = 0, cntItalic = 0, cntUnderline = 0, cnt = 0;
            // Chemistry labels never touch these six flags, so a selection holding only labels
            // leaves all of them false.
            Boolean subscript = containsTextObj, superscript = containsTextObj, formula = containsTextObj;
            Boolean bJustify = containsTextObj, bLeft = containsTextObj, bRight = containsTextObj;
            Boolean bTmpReset;
            foreach (Object obj in selection)
            {
                GraphicsSkText gsText = obj as GraphicsSkText;
                ChemObject cho = obj as ChemObject;

                if (gsText != null)
                {
                    bool bBold, bItalic, bUnderlined, bSubscript, bSuperscript, bFormula, bTextLeft, bTextRight, bTextJustify;
                    GetCompleteTriggers(gsText, out bBold, out bItalic, out bUnderlined, out bSubscript, out bSuperscript, out bFormula, out bTextLeft, out bTextRight, out bTextJustify);

                    cntBold += bBold ? 1 : 0;
                    cntItalic += bItalic ? 1 : 0;
                    cntUnderline += bUnderlined ? 1 : 0;
                    cnt++;

                    if (!bSubscript)
                        subscript = false;
                    if (!bSuperscript)
                        superscript = false;
                    if (!bFormula)
                        formula = false;

                    if (!bTextLeft)
                        bLeft = false;
                    if (!bTextRight)
                        bRight = false;
                    if (!bTextJustify)
                        bJustify = false;

                }
                else if (cho is Atom || cho is Sgroup || cho is ChemText)
                {
                    // ChemText objects are counted even without visible canvas text, while atoms
                    // and sgroups are counted only when visible.
                    if((this.Editor != null && this.Editor.Renderer != null && this.Editor.Renderer.HaveVisibleCanvasText(cho))||cho is ChemText)
                    {
                        FontStyle fs = cho.GetFontStyle(this.Editor.Renderer.Preferences.ChemLabelFont.Style);
                        ++cnt;
                        if ((fs & FontStyle.Bold) == FontStyle.Bold)
                            ++cntBold;
                        if ((fs & FontStyle.Italic) == FontStyle.Italic)
                            ++cntItalic;
                        if ((fs & FontStyle.Underline) == FontStyle.Underline)
                            ++cntUnderline;
                    }         
                }
                else if (cho is ConfigLabel)
                {
                    if (this.Editor != null && this.Editor.Renderer != null && this.Editor.Renderer.HaveVisibleCanvasText(cho))
                    {
                        FontStyle fs = cho.GetFontStyle(this.Editor.Renderer.Preferences.ConfigLabelFont.Style);
                        ++cnt;
                        if ((fs & FontStyle.Bold) == FontStyle.Bold)
                            ++cntBold;
                        if ((fs & FontStyle.Italic) == FontStyle.Italic)
                            ++cntItalic;
                        if ((fs & FontStyle.Underline) == FontStyle.Underline)
                            ++cntUnderline;    
                    }
                }
            }

            if (ftbButtonBold != null)
            {
                Boolean bVal = (cntBold > 0 && cnt == cntBold);
                // Checked is written only when its value changes.
                if (ftbButtonBold.Checked != bVal)
                    ftbButtonBold.Checked = bVal;
            }

            if (ftbButtonItalic != null)
            {
                Boolean bVal = (cntItalic > 0 && cnt == cntItalic);
                if (ftbButtonItalic.Checked != bVal)
                    ftbButtonItalic.Checked = bVal;
            }

            if (ftbButtonUnderline != null)
            {
                Boolean bVal = (cntUnderline > 0 && cnt == cntUnderline);
                if (ftbButtonUnderline.Checked != bVal)
                    ftbButtonUnderline.Checked = bVal;
            }

            // The two exclusive groups are subscript, superscript and formula, and left, right and
            // center; bJustify feeds the center button.
            bTmpReset = (subscript && !superscript && !formula);
            if (ftbButtonSubscript != null && ftbButtonSubscript.Checked != bTmpReset)
                ftbButtonSubscript.Checked = bTmpReset;

            bTmpReset = (superscript && !subscript && !formula);
            if (ftbButtonSuperscript != null && ftbButtonSuperscript.Checked != bTmpReset)
                ftbButtonSuperscript.Checked = bTmpReset;

            bTmpReset = (formula && !subscript && !superscript);
            if (ftbButtonFormula != null && ftbButtonFormula.Checked != bTmpReset)
                ftbButtonFormula.Checked = bTmpReset;

            bTmpReset = (bLeft && !bRight && !bJustify);
            if (ftbButtonAlignLeft != null && ftbButtonAlignLeft.Checked != bTmpReset)
                ftbButtonAlignLeft.Checked = bTmpReset;

            bTmpReset = (bRight && !bLeft && !bJustify);
            if (ftbButtonAlignRight != null && ftbButtonAlignRight.Checked != bTmpReset)
                ftbButtonAlignRight.Checked = bTmpReset;

            bTmpReset = (bJustify && !bLeft && !bRight);
            if (ftbButtonAlignCenter != null && ftbButtonAlignCenter.Checked != bTmpReset)
                ftbButtonAlignCenter.Checked = bTmpReset;
        }

        /// <summary>
        /// Sets the formula button directly. The overload below reads the mode from a control, and
        /// Onctrlf_ModeChange forwards a control's mode change to it.
        /// </summary>
        public void UpdateFormulaButton(bool is_formula_mode)
        {
            if (this.ftbButtonFormula != null)
                this.ftbButtonFormula.Checked = is_formula_mode;
        }

        protected void UpdateFormulaButton(CTxtWinHostF sender)
        {
            this.UpdateFormulaButton(sender.IsFormulaMode());
        }
        public void Onctrlf_ModeChange(CTxtWinHostF sender)
        {
            this.UpdateFormulaButton(sender);
        }
        #endregion

        #region util - Triggers
        /// <summary>
        /// Keeps the alignment buttons, and the subscript, superscript and formula buttons,
        /// mutually exclusive after one of them has been toggled. If the named button is now
        /// checked its siblings are unchecked; if it is unchecked, nothing changes. The buttons
        /// involved must be registered, since they are dereferenced without checks. FORMULA, BOLD
        /// and other commands have no branch and do nothing.
        /// </summary>
        public void DoFontCommand_Empty(String command)
        {
            if (command == CENTER)
            {
                if (ftbButtonAlignCenter.Checked == false)
                    return;
                ftbButtonAlignLeft.Checked = false;
                ftbButtonAlignRight.Checked = false;
            }
            else if (command == LEFT)
            {
                if (ftbButtonAlignLeft.Checked == false)
                    return;
                ftbButtonAlignCenter.Checked = false;
                ftbButtonAlignRight.Checked = false;
            }
            else if (command == RIGHT)
            {
                if (ftbButtonAlignRight.Checked == false)
                    return;
                ftbButtonAlignLeft.Checked = false;
                ftbButtonAlignCenter.Checked = false;
            }
            else if (command == SUBSCRIPT)
            {
                if (ftbButtonSubscript.Checked == false)
                    return;
                ftbButtonSuperscript.Checked = false;
                ftbButtonFormula.Checked = false;
            }
            else if (command == SUPERSCRIPT)
            {
                if (ftbButtonSuperscript.Checked == false)
                    return;
                if (ftbButtonSuperscript.Checked == true)
                {
                    ftbButtonSubscript.Checked = false;
                    ftbButtonFormula.Checked = false;
                }
            }
        }
        /// <summary>
        /// Reads all triggers from the rich edit of the node's first canvas text object. With no
        /// renderer, no such object or no rich edit, every output stays false. Formula mode clears
        /// subscript and superscript, so the selection aggregate never counts them for formula
        /// text.
        /// </summary>
        private void GetCompleteTriggers(GraphicsSkText sktext, out bool bold, out bool italic, out bool underlined, out bool subscript, out bool superscript, out bool formula, out bool left, out bool right, out bool center)
        {
            bold = false;
            italic = false;
            underlined = false;
            subscript = false;
            superscript = false;
            formula = false;
            left = false;
            right = false;
            center = false;

            if (this.Editor != null && this.Editor.Renderer != null)
            {
                List<CanvasObject> cogs = this.Editor.Renderer.GetCanvasObjectsForNode(sktext);
                if (cogs != null)
                {
                    foreach (CanvasObject co in cogs)
                    {
                        CanvasGraphicsSkText gsText = co as CanvasGraphicsSkText;
                        if (gsText != null)
                        {
                            if (gsText.rich_edit == null)
                                return;

                            gsText.rich_edit.GetCompleteTriggers(out bold, out italic, out underlined, out subscript, out superscript, out left, out right, out center);
                            formula = gsText.rich_edit.persistent_formula_mode;
                            if (formula)
                            {
                                subscript = false;
                                superscript = false;
                            }
                            return;
                        }
                    }
                }
            }
        }
        #endregion


		/// <summary>
		/// Acts only when a symbol button was registered first. It subscribes a handler that copies
		/// each new menu icon onto the button, then fires the update once so the button shows the
		/// current icon right away.
		/// </summary>
		public void setInserSymbolMenu(InsertSymbolMenu insertSymbolMenu)
        {
            if (ftbButtonSymbol != null)
            {
                insertSymbolMenu._IconUpdate += delegate(Image img) { ftbButtonSymbol.Image = img; };
                insertSymbolMenu.fireIconUpdate();
            }


        }

        /// <summary>
        /// Holds a snapshot of text formatting taken from either a live control or the preferences.
        /// SetFactoryInitState consumes it, and its getters are read-only.
        /// </summary>
        public class TextControlInitState
        {
            protected int nTwipsHeight;
            protected CheckState fBold;
            protected CheckState fItalic;
            protected CheckState fUnderline;
            protected CheckState fStrikeout;
            protected string defFontName = String.Empty;
            protected Color fgColorPick = Color.Empty;
            protected Color bgColorPick = Color.Empty;
            /// <summary>
            /// Public and left at 1 unless read from a control, so preference snapshots always
            /// carry 1.
            /// </summary>
            public int alignment = 1;

            public TextControlInitState()
            {
            }

            /// <summary>
            /// Captures the formatting at the current selection of the control that is losing
            /// focus.
            /// </summary>
            public TextControlInitState(CTxtWinHostF oldActiveCtrl)
            {
                oldActiveCtrl.GetSelFaceName(out defFontName);
                nTwipsHeight = oldActiveCtrl.GetTwipsHeight();
                // character effect masks: bold, italic, underline, strikeout
                fBold = oldActiveCtrl.GetUpdateCharEffect(1u, 1u);
                fItalic = oldActiveCtrl.GetUpdateCharEffect(2u, 2u);
                fUnderline = oldActiveCtrl.GetUpdateCharEffect(4u, 4u);
                fStrikeout = oldActiveCtrl.GetUpdateCharEffect(8u, 8u);
                alignment = oldActiveCtrl.GetCompleteParaAlign();

                // Color.Empty stands for automatic color. An automatic pick and a pick that cannot
                // be read both store Empty, and the factory receives it unchanged.
                Color color;
                if (oldActiveCtrl.IsAutoColorPick())
                    fgColorPick = Color.Empty;
                else if (oldActiveCtrl.GetColorPick(out color))
                    fgColorPick = color;
                else
                    fgColorPick = Color.Empty;

                if (oldActiveCtrl.IsAutoBackColorPick())
                    bgColorPick = Color.Empty;
                else if (oldActiveCtrl.GetBackColorPick(out color))
                    bgColorPick = color;
                else
                    bgColorPick = Color.Empty;
            }

            /// <summary>
            /// The size converts points to twips at 20 per point and truncates, so 10.5 pt gives
            /// 210 and 9.75 pt gives 195. The colors stay Empty and the alignment stays 1.
            /// </summary>
            public TextControlInitState(IPreferences prefs)
            {
                Font font = prefs.TextControlInitialFont;
                defFontName = font.Name;
                nTwipsHeight = (int)(font.SizeInPoints * 20f);
                fBold = font.Bold ? CheckState.Checked : CheckState.Unchecked;
                fItalic = font.Italic ? CheckState.Checked : CheckState.Unchecked;
                fUnderline = font.Underline ? CheckState.Checked : CheckState.Unchecked;
                fStrikeout = font.Strikeout ? CheckState.Checked : CheckState.Unchecked;
            }

            public string DefFontName
            {
                get { return defFontName; }
            }

            public int DefFontSizeTwips
            {
                get { return nTwipsHeight; }
            }

            public CheckState FBold
            {
                get { return fBold; }
            }

            public CheckState FItalic
            {
                get { return fItalic; }
            }

            public CheckState FUnderline
            {
                get { return fUnderline; }
            }

            public CheckState FStrikeout
            {
                get { return fStrikeout; }
            }

            public Color FGColorPick
            {
                get { return fgColorPick; }
            }

            public Color BGColorPick
            {
                get { return bgColorPick; }
            }
        }
	}
}
