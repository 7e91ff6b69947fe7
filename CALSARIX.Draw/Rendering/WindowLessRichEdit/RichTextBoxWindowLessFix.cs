/*
 * Extends a windowless rich-edit host with a chemical-formula mode and whole-document formatting
 * helpers. TextControlState captures a control's character flags, font size and face, content,
 * selection and formula flags, and can push them back onto a control. The Complete* methods all
 * follow the same sequence: snapshot the state without content, lock selection notifications and
 * redraws, select a range, apply one format, restore the snapshot, unlock, then invalidate.
 * ApplyFormula walks the text one character at a time and adjusts the subscript and superscript of
 * digits. The two formula flags live on the host, and any change is announced through the factory
 * when it supports formulas.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CALSARIX.Draw.Rendering.WindowLessRichEdit
{
	/// <summary>
	/// Snapshot of a rich-edit control that can be compared with another snapshot or reapplied to a
	/// control. Empty strings and a zero height mean "leave unchanged" when the snapshot is
	/// reapplied.
	/// </summary>
	public class TextControlState {

		public string font_name = string.Empty;
		private int twips_height = 0;//0 means that not to change.
		public string rtf = string.Empty;
		private int sel_beg = 0;
		private int sel_end = 0;

		private bool bold = false;
		private bool italic = false;
		private bool underline = false;
		private bool subscript = false;
		private bool superscript = false;

		private bool temporary_formula = false;
		private bool persistent_formula = false;

		/// <summary>
		/// Copies all twelve fields of the other snapshot.
		/// </summary>
		public TextControlState(TextControlState other)
		{
			bold = other.bold;
			italic = other.italic;
			underline = other.underline;
			subscript = other.subscript;
			superscript = other.superscript;

			temporary_formula = other.temporary_formula;
			persistent_formula = other.persistent_formula;

			twips_height = other.twips_height;
			font_name = other.font_name;
			rtf = other.rtf;
			sel_beg = other.sel_beg;
			sel_end = other.sel_end;
		}

		/// <summary>
		/// Reads the character flags and formula flags, then the selection. The height, face name
		/// and RTF are read with the selection collapsed to its start, and the original selection
		/// is restored at the end.
		/// </summary>
		public TextControlState(CTxtWinHostF ctrl) {
			// The alignment outputs are required by GetTriggers but are not stored.
			bool l, c, r;
			ctrl.GetTriggers(out bold, out italic, out underline,
				out subscript, out superscript, out l, out r, out c);


			temporary_formula = ctrl.temporary_formula_mode;
			persistent_formula = ctrl.persistent_formula_mode;


			ctrl.GetSel(out sel_beg, out sel_end);
			if(sel_beg != sel_end) {
				ctrl.SetSel(sel_beg, sel_beg);
			}

			twips_height = ctrl.GetTwipsHeight();

			ctrl.GetSelFaceName(out font_name);
			ctrl.GetRtf(false, false, out rtf);

			ctrl.SetSel(sel_beg, sel_end);
		}

		/// <summary>
		/// Rebuilds the control from this snapshot: content first, then formatting at the caret
		/// placed at the selection start, then the formula flags and finally the selection. Content
		/// replacement has to come first, because loading new RTF would discard the formatting
		/// applied after it.
		/// </summary>
		public void SetTo(CTxtWinHostF ctrl) {

			//Change RTF content.

			if(rtf != string.Empty) {
				ctrl.SetRtf(rtf, false);
			}


			// Placing the caret at the selection start makes the following format calls act on
			// insertion formatting, not on a range.
			ctrl.SetSel(sel_beg, sel_beg);

			if (twips_height > 0) {
				ctrl.SetTwipsHeight(twips_height);
			}

			if (font_name != string.Empty) {
				ctrl.SetSelFaceName(font_name);
			}



			// The formatting is reset to regular so that only the flags stored in this snapshot
			// end up set.
			ctrl.ApplyRegularText();
			if (bold) {
				ctrl.SetCharEffect(RichEd.CFM_BOLD, RichEd.CFE_BOLD);
			}

			if (italic) {
				ctrl.SetCharEffect(RichEd.CFM_ITALIC, RichEd.CFE_ITALIC);
			}

			if (underline) {
				ctrl.SetCharEffect(RichEd.CFM_UNDERLINE, RichEd.CFE_UNDERLINE);
			}

			// If both flags are stored, the superscript call runs second.
			if (subscript) {
				ctrl.SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
			}

			if (superscript) {
				ctrl.SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUPERSCRIPT);
			}


			ctrl.temporary_formula_mode = temporary_formula;
			ctrl.persistent_formula_mode = persistent_formula;
			

			// A range is selected again only when one was captured; with no range, the caret
			// already sits at sel_beg.
			if(sel_beg != sel_end) {
				ctrl.SetSel(sel_beg, sel_end);
			}

			// When the content was replaced, the undo history is cleared so that the reload cannot
			// be undone.
			if (rtf != string.Empty) {
				ctrl.EmptyUndoBuffer();
			}
		}

		/// <summary>
		/// Field-by-field equality, including the full RTF text and both selection ends; the first
		/// difference returns false.
		/// </summary>
		public bool EqualTo(TextControlState other)
		{
			if(bold != other.bold) { return false; }
			if(italic != other.italic) { return false; }
			if(underline != other.underline) { return false; }
			if(subscript != other.subscript) { return false; }
			if(superscript != other.superscript) { return false; }

			if (temporary_formula != other.temporary_formula) { return false; }
			if (persistent_formula != other.persistent_formula) { return false; }

			if(twips_height != other.twips_height) { return false; }
			if(font_name != other.font_name) { return false; }
			if(rtf != other.rtf) { return false; }
			if(sel_beg != other.sel_beg) { return false; }
			if(sel_end != other.sel_end) { return false; }

			return true;
		}
	}

	/// <summary>
	/// Rich-edit host with two formula flags. The persistent flag applies to the whole text. The
	/// temporary flag is set by toggling on a selection or at the caret. IsFormulaMode is true
	/// while either flag is set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CTxtWinHostF : CTxtWinHost 
	{  
		public bool persistent_formula_mode = false;
		public bool temporary_formula_mode = false;
		public bool IsFormulaMode() { return persistent_formula_mode || temporary_formula_mode; }
		public void ResetFormulaMode() { persistent_formula_mode = false; temporary_formula_mode = false; }
		/// <summary>
		/// Untyped slot for whatever owns this host; nothing here reads it.
		/// </summary>
		public object container = null;
        public CTxtWinHostF() : base() { }
        public CTxtWinHostF(int nHostBorder) : base(nHostBorder) { }
		#region Default_Color_Handling

		/// <summary>
		/// Applies the factory's default font color and background color, when set, to the whole
		/// text. A background default also turns automatic background off; without one, automatic
		/// background stays on. If anything changed, the undo buffer is cleared so this setup
		/// cannot be undone.
		/// </summary>
		protected void IniDefaultColors() {
			IMyRichEditFactory factory = GetFactory();

			bool changed = false;
			if (factory.DefaultFontColorPick != Color.Empty) {
				CompleteSetColorPick(factory.DefaultFontColorPick);
				changed = true;
			}

			if (factory.DefaultFontBackColorPick != Color.Empty) {
				Color c = factory.DefaultFontBackColorPick;
				CompleteSetBackColorPick(c, false);

				is_now_auto_back_color = false;
				// Example: a default of (10,20,30) gives the host a real background of (11,21,31).
				SetBgColor_Real(Color.FromArgb((c.R + 1)%255, (c.G + 1) % 255, (c.B + 1) % 255)); 
				//This is to break cache.

				changed = true;
			} else {
				is_now_auto_back_color = true;
			}

			if (changed) {
				EmptyUndoBuffer();
			}
		}

		/// <summary>
		/// The base update runs first, so the control exists before the default colors are applied
		/// to it.
		/// </summary>
		internal override void InitialUpdate(bool bMakeAutoResizable) {
			base.InitialUpdate(bMakeAutoResizable);
			IniDefaultColors();
		}

		/// <summary>
		/// Notifies the factory only when it is a CInstallerWithFormula; other factories are
		/// ignored.
		/// </summary>
		public void FireModeChange() {
			CInstallerWithFormula factory_with_formulas = GetFactory() as CInstallerWithFormula;
			if(factory_with_formulas != null) {
				factory_with_formulas.FireModeChange(this);
			}
		}

		#endregion

		#region Mode toggling

		/// <summary>
		/// Flips the persistent flag. Turning it off also clears the temporary flag. The change is
		/// then applied to the whole text, which leaves the caret at position 0.
		/// </summary>
		public void CompleteToggleFormulaMode() {
			persistent_formula_mode = !persistent_formula_mode;
			if (!persistent_formula_mode) { temporary_formula_mode = false; }
			ApplyFormula(0, -1, persistent_formula_mode);
		}

		/// <summary>
		/// With persistent mode on, turns formula mode fully off and undoes the formula formatting
		/// on any selection. Otherwise it flips the temporary flag and applies that to the
		/// selection. A temporary mode that covers everything is promoted to persistent. The
		/// factory is notified at the end.
		/// </summary>
		public void ToggleFormulaMode()
		{
			int sel_beg, sel_end;
			GetSel(out sel_beg, out sel_end);

			// With no selection, ApplyFormula's loop is empty and only the caret is restored.
			bool had_selection = sel_end != sel_beg;

			if(persistent_formula_mode) {
				persistent_formula_mode = false;
				temporary_formula_mode = false;
				if(had_selection) {
					ApplyFormula(sel_beg, sel_end, false);
				}
			} else {
				temporary_formula_mode = !temporary_formula_mode;
				ApplyFormula(sel_beg, sel_end, temporary_formula_mode);
				if (temporary_formula_mode) {
					// Promotion happens when the text is empty, when the selection is (0,-1), or
					// when it runs from 0 to the length or to the length plus one. Example: length
					// 5 with selection 0..5 promotes.
					if ((GetTextLength() < 1) || ((sel_beg == 0) && (sel_end == -1) || ((sel_beg == 0) && ((sel_end == GetTextLength()) || (sel_end == GetTextLength() + 1))))) {
						persistent_formula_mode = true;
					}
				}
			}

			// Once both modes are off, the subscript call is issued when the subscript state is
			// anything other than Unchecked, which includes mixed.
			if (!IsFormulaMode() && (int)GetUpdateCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT| RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT) != (int)CheckState.Unchecked) {
                SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
			}

			FireModeChange();
		}

		#endregion.

		#region Triggered

		/// <summary>
		/// Reports each effect as true only when it is fully Checked over the current selection, so
		/// a mixed selection reports false.
		/// </summary>
		public void GetTriggers(out bool bold, out bool italic, out bool underlined
			, out bool subscript, out bool superscript
			, out bool left, out bool right, out bool center
			)
		{
			bold = GetUpdateCharEffect(RichEd.CFM_BOLD, RichEd.CFE_BOLD) == CheckState.Checked;
			italic = GetUpdateCharEffect(RichEd.CFM_ITALIC, RichEd.CFE_ITALIC) == CheckState.Checked;
			underlined = GetUpdateCharEffect(RichEd.CFM_UNDERLINE, RichEd.CFE_UNDERLINE) == CheckState.Checked;

			subscript = GetUpdateCharEffect(RichEd.CFE_SUBSCRIPT, RichEd.CFE_SUBSCRIPT) == CheckState.Checked;
			superscript = GetUpdateCharEffect(RichEd.CFE_SUPERSCRIPT, RichEd.CFE_SUPERSCRIPT) == CheckState.Checked;

			left = GetUpdateParaAlign(RichEd.PFA_LEFT) == CheckState.Checked;
			right = GetUpdateParaAlign(RichEd.PFA_RIGHT) == CheckState.Checked;
			center = GetUpdateParaAlign(RichEd.PFA_CENTER) == CheckState.Checked;
		}

		/// <summary>
		/// Same report as GetTriggers, but for the whole text. The caller's selection is preserved.
		/// </summary>
		public void GetCompleteTriggers(out bool bold, out bool italic, out bool underlined,
			out bool subscript, out bool superscript, 
			out bool left, out bool right, out bool center)
		{
			int sel_beg = 0, sel_end = 0;
			GetSel(out sel_beg, out sel_end);

			// Notifications and redraws are held back so that the temporary select-all is neither
			// shown nor reported.
			LockSelChangeNotify();
			LockUpdate();

			SetSel(0, -1);
			GetTriggers(out bold, out italic, out underlined, 
				out subscript, out superscript, out left, out right, out center);
			SetSel(sel_beg, sel_end);

			UnlockSelChangeNotify();
			UnlockUpdate();
		}

		#endregion

		#region Complete_Effects.

        /// <time>Dec. 9, 2005</time>
        /// <summary>
        /// Assign the color to the entire document.
        /// </summary>
		public void CompleteSetAutoColorPick(bool save_selection, int start = 0, int end = -1) 
		{
			// The snapshot holds formatting and selection but no content.
			TextControlState state = new TextControlState(this);
			// With the RTF cleared, SetTo neither reloads the old content, which would erase the
			// color just applied, nor empties the undo buffer.
			state.rtf = string.Empty;

			LockSelChangeNotify();
			LockUpdate();

            // The defaults (0,-1) select the whole text.
            SetSel(start, end);
			SetAutoColorPick();
            state.SetTo(this);

			UnlockSelChangeNotify();
			UnlockUpdate();

			Invalidate();
		}

        /// <time>2008-06-15</time>
        public void CompleteSetAutoBackColorPick(int start = 0, int end = -1)
		{
			// Same sequence as CompleteSetAutoColorPick, for the background. Afterwards the host's
			// real background is switched back to the desired back color with automatic mode on.
			TextControlState state = new TextControlState(this);
			state.rtf = string.Empty;

			LockSelChangeNotify();
			LockUpdate();

			SetSel(start, end);
			SetAutoBackColorPick();
			state.SetTo(this);

			UnlockSelChangeNotify();
			UnlockUpdate();

			Invalidate();

			is_now_auto_back_color = true;
			SetBgColor_Real(desired_back_color);
		}

        /// <time>Dec. 9, 2005</time>
        /// <summary>
        /// Assign the color to the entire document.
        /// </summary>
		public void CompleteSetColorPick(System.Drawing.Color color, int start = 0, int end = -1) {
			// Applies a fixed font color to the range; by default that is the whole text. The
			// caller's selection and formatting are restored afterwards.
			TextControlState state = new TextControlState(this);
			state.rtf = string.Empty;

			LockSelChangeNotify();
			LockUpdate();

			SetSel(start, end);
			SetColorPick(color);
			state.SetTo(this);

			UnlockSelChangeNotify();
			UnlockUpdate();

			Invalidate();
		}

        /// <time>2007-05-29</time>
		public void CompleteSetBackColorPick(System.Drawing.Color color, bool save_selection, int start = 0, int end = -1) {
			// Applies a background color to the range, then sets the host's real background one
			// step off each channel of that color. It also marks automatic background as off.
			TextControlState state = new TextControlState(this);
			state.rtf = string.Empty;

			LockSelChangeNotify();
			LockUpdate();

  			SetSel(start, end);
			SetBackColorPick(color);
			state.SetTo(this);

			UnlockSelChangeNotify();
			UnlockUpdate();

			Invalidate();

			is_now_auto_back_color = false;
			SetBgColor_Real(Color.FromArgb((color.R + 1)%255, (color.G + 1) % 255, (color.B + 1) % 255));
		}

        /// <time>2005-12-11</time >
        /// <summary>
        /// Make a given paragraph align to a certain direction.
        /// </summary>
		public void CompleteSetParaAlign(int align) {
			// Always aligns the whole text, whatever the current selection is.
			TextControlState state = new TextControlState(this);
			state.rtf = string.Empty;

			LockSelChangeNotify();
			LockUpdate();

			SetSel(0, -1);
			SetParaAlign((ushort)align);
			state.SetTo(this);

			UnlockSelChangeNotify();
			UnlockUpdate();

			Invalidate();
		}

		/// <summary>
		/// Walks the characters from start to end one at a time and sets or clears subscript
		/// according to bOn and whether each character is a digit. It also adjusts any superscript
		/// it finds. Afterwards the range is selected again, or the caret is placed at 0 when no
		/// range was given.
		/// </summary>
		protected void ApplyFormula(int start, int end, bool bOn) {
			string text = string.Empty;
			int i;
			bool had_a_range = true;

			// A negative end means "to the end of the text" and marks that no range was given; any
			// other reversed pair is swapped. Example: (5,2) becomes (2,5), and (0,-1) becomes
			// (0,length).
			if (end < start) {
				if (end < 0) {end = (int)GetTextLength(); had_a_range = false; } else {
					int tmp = end; end = start; start = tmp;
				}
			}

			LockSelChangeNotify();
			LockUpdate();
			// Each pass selects a single character so that its own state can be read and changed.
			for (i = start; i < end; i++) {
				SetSel(i, i + 1);
				GetTextContents(true, false, out text);
				// An empty read is replaced by "#" so that text[0] exists; "#" is then treated as
				// a non-digit.
				if (text.Length == 0) {text = "#";}

				CheckState formula_check_state = GetUpdateCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
				CheckState exponent_check_state = GetUpdateCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUPERSCRIPT);

				// Turning on: a superscripted character gets the superscript call. A digit gets
				// the subscript call unless it is already fully subscripted. A non-digit gets the
				// subscript call only when it is fully subscripted.
				if (bOn) {
					if (char.IsDigit(text[0])) {
						if (exponent_check_state == CheckState.Checked) {
							SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUPERSCRIPT);
						}
						if (formula_check_state != CheckState.Checked) {
							string rtf_before;
							GetRtf(false, false, out rtf_before);
							SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
							string rtf_after;
							GetRtf(false, false, out rtf_after);
							rtf_before = rtf_after;
						}
                    } else {
						if (exponent_check_state == CheckState.Checked) {
							SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUPERSCRIPT);
						}
                        if (formula_check_state == CheckState.Checked) {
                            SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
                        }
                    }
				} else {
					// Turning off touches only digits. Non-digits keep their formatting.
					if (char.IsDigit(text[0])) {
						if (formula_check_state == CheckState.Checked) {
							SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
						} else {
							// The body runs at least once and repeats until subscript reads
							// Unchecked, so a mixed state is resolved.
							do {
								SetCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
								formula_check_state = GetUpdateCharSuperSubEffect(RichEd.CFM_SUPERSCRIPT | RichEd.CFM_SUBSCRIPT, RichEd.CFE_SUBSCRIPT);
							} while (formula_check_state != CheckState.Unchecked);
						}
					}
				}
			}

			// Restoring the range selects start..end. When no range was given, the caret is placed
			// at 0.
			if(had_a_range) {
    			SetSel(start, end);
			} else {
				SetSel(0, 0);
			}

			UnlockSelChangeNotify();
			UnlockUpdate();

			Invalidate();
		}

		#endregion

		/// <summary>
		/// Returns null when the factory does not implement IMyRichEditFactoryF.
		/// </summary>
		public IMyRichEditFactoryF GetFactoryF() { return GetFactory() as IMyRichEditFactoryF; }
	}

	/// <summary>
	/// Flag and message constants in the style of the Windows rich-edit and text-services
	/// interfaces used by the host.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class RichEd
	{  
        /// <summary>
        /// Values for an active or inactive text view.
        /// </summary>
        internal enum TXTVIEW {
            TXTVIEW_ACTIVE = 0,
            TXTVIEW_INACTIVE = -1,
        }

		public const int lDefaultTab = 720;

		public const int PFA_LEFT = 1;
		public const int PFA_RIGHT = 2;
		public const int PFA_CENTER = 3;

		/// <summary>
		/// Edit-control option bits. The ECOOP values say how an option mask is combined: set, or,
		/// and, or xor.
		/// </summary>
		public const uint ECO_AUTOWORDSELECTION = 0x00000001;
		public const uint ECO_AUTOVSCROLL = 0x00000040;
		public const uint ECO_AUTOHSCROLL = 0x00000080;
		public const uint ECO_NOHIDESEL = 0x00000100;
		public const uint ECO_READONLY = 0x00000800;
		public const uint ECO_WANTRETURN = 0x00001000;
		public const uint ECO_SAVESEL = 0x00008000;
		public const uint ECO_SELECTIONBAR = 0x01000000;
		public const uint ECO_VERTICAL = 0x00400000;

		public const uint ECOOP_SET = 1;
		public const uint ECOOP_OR = 2;
		public const uint ECOOP_AND = 3;
		public const uint ECOOP_XOR = 4;

		/// <summary>
		/// Scope flags that say which text a character-format change applies to.
		/// </summary>
		public const int SCF_SELECTION = 0x0001;
		public const int SCF_WORD = 0x0002;
		public const int SCF_DEFAULT = 0x0000;
		public const int SCF_ALL = 0x0004;
		public const int SCF_USEUIRULES = 0x0008;

		public const System.UInt32 CFM_BOLD = 0x00000001;
		public const System.UInt32 CFM_ITALIC = 0x00000002;
		public const System.UInt32 CFM_UNDERLINE = 0x00000004;
		public const System.UInt32 CFM_STRIKEOUT = 0x00000008;
		public const System.UInt32 CFM_PROTECTED = 0x00000010;
		public const System.UInt32 CFM_LINK = 0x00000020;
		public const System.UInt32 CFM_SIZE = 0x80000000;
		public const System.UInt32 CFM_COLOR = 0x40000000;
		public const System.UInt32 CFM_FACE = 0x20000000;
		public const System.UInt32 CFM_OFFSET = 0x10000000;
		public const System.UInt32 CFM_CHARSET = 0x08000000;
		public const System.UInt32 CFE_BOLD = 0x00000001;
		public const System.UInt32 CFE_ITALIC = 0x00000002;
		public const System.UInt32 CFE_UNDERLINE = 0x00000004;
		public const System.UInt32 CFE_STRIKEOUT = 0x00000008;
		public const System.UInt32 CFE_PROTECTED = 0x00000010;
		public const System.UInt32 CFE_LINK = 0x00000020;
		public const System.UInt32 CFE_AUTOCOLOR = 0x40000000;
		public const System.UInt32 CFM_SMALLCAPS = 0x00000040;    // (*)
		public const System.UInt32 CFM_ALLCAPS = 0x00000080;
		public const System.UInt32 CFM_HIDDEN = 0x00000100;
		public const System.UInt32 CFM_OUTLINE = 0x00000200;    // (*)
		public const System.UInt32 CFM_SHADOW = 0x00000400;    // (*)
		public const System.UInt32 CFM_EMBOSS = 0x00000800;    // (*)
		public const System.UInt32 CFM_IMPRINT = 0x00001000;    // (*)
		public const System.UInt32 CFM_DISABLED = 0x00002000;
		public const System.UInt32 CFM_REVISED = 0x00004000;
		public const System.UInt32 CFM_BACKCOLOR = 0x04000000;
		public const System.UInt32 CFM_LCID = 0x02000000;
		public const System.UInt32 CFM_UNDERLINETYPE = 0x00800000;
		public const System.UInt32 CFM_WEIGHT = 0x00400000;
		public const System.UInt32 CFM_SPACING = 0x00200000;
		public const System.UInt32 CFM_KERNING = 0x00100000;    // (*)
		public const System.UInt32 CFM_STYLE = 0x00080000;    // (*)
		public const System.UInt32 CFM_ANIMATION = 0x00040000;    // (*)
		public const System.UInt32 CFM_REVAUTHOR = 0x00008000;
		public const System.UInt32 CFE_SUBSCRIPT = 0x00010000; // Superscript and subscript are
		public const System.UInt32 CFE_SUPERSCRIPT = 0x00020000; //  mutually exclusive			 
		/// <summary>
		/// Both masks cover the subscript and superscript bits together, so a single call can
		/// switch between the two states, which exclude each other.
		/// </summary>
		public const System.UInt32 CFM_SUBSCRIPT = CFE_SUBSCRIPT | CFE_SUPERSCRIPT;
		public const System.UInt32 CFM_SUPERSCRIPT = CFM_SUBSCRIPT;

		/// <summary>
		/// Combined masks built by OR-ing the individual bits above.
		/// </summary>
		public const System.UInt32 CFM_EFFECTS = CFM_BOLD | CFM_ITALIC | CFM_UNDERLINE | CFM_COLOR | CFM_STRIKEOUT | CFE_PROTECTED | CFM_LINK;
		public const System.UInt32 CFM_ALL = CFM_EFFECTS | CFM_SIZE | CFM_FACE | CFM_OFFSET | CFM_CHARSET;
		public const System.UInt32 CFM_EFFECTS2 = CFM_EFFECTS | CFM_DISABLED | CFM_SMALLCAPS | CFM_ALLCAPS
			 | CFM_HIDDEN | CFM_OUTLINE | CFM_SHADOW | CFM_EMBOSS | CFM_IMPRINT | CFM_DISABLED | CFM_REVISED
			 | CFM_SUBSCRIPT | CFM_SUPERSCRIPT | CFM_BACKCOLOR;
		public const System.UInt32 CFM_ALL2 = CFM_ALL | CFM_EFFECTS2 | CFM_BACKCOLOR | CFM_LCID | CFM_UNDERLINETYPE
			 | CFM_WEIGHT | CFM_REVAUTHOR | CFM_SPACING | CFM_KERNING | CFM_STYLE | CFM_ANIMATION | CFM_REVAUTHOR;

		public const System.UInt32 CFE_SMALLCAPS = CFM_SMALLCAPS;
		public const System.UInt32 CFE_ALLCAPS = CFM_ALLCAPS;
		public const System.UInt32 CFE_HIDDEN = CFM_HIDDEN;
		public const System.UInt32 CFE_OUTLINE = CFM_OUTLINE;
		public const System.UInt32 CFE_SHADOW = CFM_SHADOW;
		public const System.UInt32 CFE_EMBOSS = CFM_EMBOSS;
		public const System.UInt32 CFE_IMPRINT = CFM_IMPRINT;
		public const System.UInt32 CFE_DISABLED = CFM_DISABLED;
		public const System.UInt32 CFE_REVISED = CFM_REVISED;
		public const System.UInt32 CFE_AUTOBACKCOLOR = CFM_BACKCOLOR;

		public const System.UInt32 PFM_STARTINDENT = 0x00000001;
		public const System.UInt32 PFM_RIGHTINDENT = 0x00000002;
		public const System.UInt32 PFM_OFFSET = 0x00000004;
		public const System.UInt32 PFM_ALIGNMENT = 0x00000008;
		public const System.UInt32 PFM_TABSTOPS = 0x00000010;
		public const System.UInt32 PFM_NUMBERING = 0x00000020;
		public const System.UInt32 PFM_OFFSETINDENT = 0x80000000;
		public const System.UInt32 PFM_SPACEBEFORE = 0x00000040;  // Version 3.0 behavior
		public const System.UInt32 PFM_SPACEAFTER = 0x00000080;  // Version 3.0 behavior
		public const System.UInt32 PFM_LINESPACING = 0x00000100;  // Version 3.0 behavior
		public const System.UInt32 PFM_STYLE = 0x00000400;
		public const System.UInt32 PFM_BORDER = 0x00000800;  // (*)
		public const System.UInt32 PFM_SHADING = 0x00001000;  // (*)
		public const System.UInt32 PFM_NUMBERINGSTYLE = 0x00002000;  // (*)
		public const System.UInt32 PFM_NUMBERINGTAB = 0x00004000;  // (*)
		public const System.UInt32 PFM_NUMBERINGSTART = 0x00008000;  // (*)
		public const System.UInt32 PFM_RTLPARA = 0x00010000;
		public const System.UInt32 PFM_KEEP = 0x00020000;  // (*)
		public const System.UInt32 PFM_KEEPNEXT = 0x00040000;  // (*)
		public const System.UInt32 PFM_PAGEBREAKBEFORE = 0x00080000;  // (*)
		public const System.UInt32 PFM_NOLINENUMBER = 0x00100000;  // (*)
		public const System.UInt32 PFM_NOWIDOWCONTROL = 0x00200000;  // (*)
		public const System.UInt32 PFM_DONOTHYPHEN = 0x00400000; // (*)
		public const System.UInt32 PFM_SIDEBYSIDE = 0x00800000;
		public const System.UInt32 PFM_TABLE = 0x40000000;
		public const System.UInt32 PFM_TEXTWRAPPINGBREAK = 0x20000000;
		public const System.UInt32 PFM_TABLEROWDELIMITER = 0x10000000;
		public const System.UInt32 PFM_COLLAPSED = 0x01000000;
		public const System.UInt32 PFM_OUTLINELEVEL = 0x02000000;
		public const System.UInt32 PFM_BOX = 0x04000000;    // (*)
		public const System.UInt32 PFM_RESERVED2 = 0x08000000;    // (*)
		public const System.UInt32 PFM_ALL = 0x8001003F;
		public const System.UInt32 PFM_EFFECTS = PFM_RTLPARA | PFM_KEEP | PFM_KEEPNEXT | PFM_PAGEBREAKBEFORE
			 | PFM_NOLINENUMBER | PFM_NOWIDOWCONTROL | PFM_DONOTHYPHEN | PFM_SIDEBYSIDE | PFM_TABLE
			 | PFM_TABLEROWDELIMITER;
		public const System.UInt32 PFM_ALL2 = PFM_ALL | PFM_EFFECTS | PFM_SPACEBEFORE | PFM_SPACEAFTER | PFM_LINESPACING
			 | PFM_STYLE | PFM_SHADING | PFM_BORDER | PFM_NUMBERINGSTYLE | PFM_NUMBERINGTAB | PFM_NUMBERINGSTART | PFM_RTLPARA;

		public const int EN_MSGFILTER = 0x700;
		public const int EN_REQUESTRESIZE = 0x701;
		public const int EN_SELCHANGE = 0x702;
		public const int EN_DROPFILES = 0x703;
		public const int EN_PROTECTED = 0x704;
		public const int EN_CORRECTTEXT = 0x705;
		public const int EN_STOPNOUNDO = 0x706;
		public const int EN_IMECHANGE = 0x707;
		public const int EN_SAVECLIPBOARD = 0x708;
		public const int EN_OLEOPFAILED = 0x709;
		public const int EN_OBJECTPOSITIONS = 0x70a;
		public const int EN_LINK = 0x70b;
		public const int EN_DRAGDROPDONE = 0x70c;
		public const int EN_PARAGRAPHEXPANDED = 0x70d;
		public const int EN_PAGECHANGE = 0x70e;
		public const int EN_LOWFIRTF = 0x70f;
		public const int EN_ALIGNLTR = 0x710;
		public const int EN_ALIGNRTL = 0x711;

		public const int ENM_NONE = 0x00000000;
		public const int ENM_CHANGE = 0x00000001;
		public const int ENM_UPDATE = 0x00000002;
		public const int ENM_SCROLL = 0x00000004;
		public const int ENM_SCROLLEVENTS = 0x00000008;
		public const int ENM_DRAGDROPDONE = 0x00000010;
		public const int ENM_PARAGRAPHEXPANDED = 0x00000020;
		public const int ENM_PAGECHANGE = 0x00000040;
		public const int ENM_KEYEVENTS = 0x00010000;
		public const int ENM_MOUSEEVENTS = 0x00020000;
		public const int ENM_REQUESTRESIZE = 0x00040000;
		public const int ENM_SELCHANGE = 0x00080000;
		public const int ENM_DROPFILES = 0x00100000;
		public const int ENM_PROTECTED = 0x00200000;
		public const int ENM_CORRECTTEXT = 0x00400000;
		public const int ENM_IMECHANGE = 0x00800000;
		public const int ENM_LANGCHANGE = 0x01000000;
		public const int ENM_OBJECTPOSITIONS = 0x02000000;
		public const int ENM_LINK = 0x04000000;
		public const int ENM_LOWFIRTF = 0x08000000;

		public enum tagDVASPECT {
			DVASPECT_CONTENT = 1,
			DVASPECT_THUMBNAIL = 2,
			DVASPECT_ICON = 4,
			DVASPECT_DOCPRINT = 8
		}

		public const byte ANSI_CHARSET = 0;
		public const byte DEFAULT_CHARSET = 1;
		public const byte SYMBOL_CHARSET = 2;
		public const byte SHIFTJIS_CHARSET = 128;
		public const byte HANGEUL_CHARSET = 129;
		public const byte HANGUL_CHARSET = 129;
		public const byte GB2312_CHARSET = 134;
		public const byte CHINESEBIG5_CHARSET = 136;
		public const byte OEM_CHARSET = 255;
		public const byte JOHAB_CHARSET = 130;
		public const byte HEBREW_CHARSET = 177;
		public const byte ARABIC_CHARSET = 178;
		public const byte GREEK_CHARSET = 161;
		public const byte TURKISH_CHARSET = 162;
		public const byte VIETNAMESE_CHARSET = 163;
		public const byte THAI_CHARSET = 222;
		public const byte EASTEUROPE_CHARSET = 238;
		public const byte RUSSIAN_CHARSET = 204;
		public const byte MAC_CHARSET = 77;
		public const byte BALTIC_CHARSET = 186;

		/// <summary>
		/// All 32 bits set, 0xFFFFFFFF.
		/// </summary>
		public const uint UINT_LIMIT_TEXT_INFINITE = ~((uint)0x0);

        // Used in ITextServices.IMeesageFilter's method
        // 
        // Handled the Windows Message and doesn't want to pass it on
        // to the window for default processing.
        internal const uint S_MSG_KEY_IGNORED = 0x00040201;

		public RichEd() { }

		/// <summary>
		/// Property bits for the windowless text host; several of them report that a setting has
		/// changed.
		/// </summary>
		public const int TXTBIT_RICHTEXT = 0x0001; //set means rich text plain text
		public const int TXTBIT_MULTILINE = 0x0002; //set means multiline not multiline
		public const int TXTBIT_READONLY = 0x0004; //set means read only not read write
		public const int TXTBIT_SHOWACCELERATOR = 0x0008; //set means show acc, passwords
		public const int TXTBIT_USEPASSWORD = 0x0010; //set means use password char specified
		public const int TXTBIT_HIDESELECTION = 0x0020; //set means hide selection when not active
		public const int TXTBIT_SAVESELECTION = 0x0040; //set means save selection when inactive (see Sync)
		public const int TXTBIT_AUTOWORDSEL = 0x0080; //set means double click selects words, not
		public const int TXTBIT_VERTICAL = 0x0100; //vertical version of (rich) edit control
		public const int TXTBIT_SELBARCHANGE = 0x200; //selection margin has changed
		public const int TXTBIT_WORDWRAP = 0x0400; //wordwrap or not (multi-line ctrl only)
		public const int TXTBIT_ALLOWBEEP = 0x0800; //OK to beep
		public const int TXTBIT_DISABLEDRAG = 0x1000; //disable OLE drag/drop (rich text only)
		public const int TXTBIT_VIEWINSETCHANGE = 0x2000; //view inset has changed
		public const int TXTBIT_BACKSTYLECHANGE = 0x4000; //background color set to system standard
		public const int TXTBIT_MAXLENGTHCHANGE = 0x8000; //max length of edit text
		public const int TXTBIT_SCROLLBARCHANGE = 0x10000; //show scrollbar changed
		public const int TXTBIT_CHARFORMATCHANGE = 0x20000; //character format changed
		public const int TXTBIT_PARAFORMATCHANGE = 0x40000; //paragraph format changed
		public const int TXTBIT_EXTENTCHANGE = 0x80000; //new extent so invalidate metafile
		public const int TXTBIT_CLIENTRECTCHANGE = 0x100000; //client rect has changed
		public const int TXTBIT_USECURRENTBKG = 0x200000; //Don't draw background separately
	}
}
