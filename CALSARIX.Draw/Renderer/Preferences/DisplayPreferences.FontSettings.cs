/*
 * Part of the display preferences: colors for Markush substituents, outline and no-structure text,
 * hydrogen, valence and haptic display modes, the label fonts and sizes derived from them, the
 * stereo label strings, and the sequence-view switches and spacing. Nearly every setter first
 * compares the incoming value with its backing field and, only on a real change, stores it and
 * raises RaisePropertiesChangedEvent. Some setters also raise RaiseKnownPropertiesChangedEvent
 * with the property's own PropertyInfo. The Font properties are XmlIgnore, so each has a hidden
 * string twin that round-trips through _FontToString and _StringToFont. Paired ShouldSerializeX
 * and ResetX methods follow the component-model naming convention that designers and property
 * grids use to decide what to persist and how to restore a default.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;

namespace CALSARIX.Draw.Renderer.Preferences
{
	public partial class DisplayPreferences : IPreferences
	{
        /// <summary>
        /// Color of the Markush Substituent 2
        /// </summary>
		[XmlIgnore]
		[DefaultValue(typeof(Color),"Blue")]
		[Description("Color of the Markush Substituent 2. Default: Blue")]
		public Color ColorForMarkushSubstituent2
		{
			get { return _oneToAnyColor2; }
			set
			{
				// Color.Equals compares the stored name and known-color state as well as the ARGB
				// value. Color.Blue and Color.FromArgb(255, 0, 0, 255) therefore both have ARGB
				// 0xFF0000FF but are not Equal, and such a pair still reaches the inner test.
				if (!_oneToAnyColor2.Equals(value))
				{
					// Only a change in the actual ARGB value counts as visible, so only that
					// raises the general change event.
					if (_oneToAnyColor2.ToArgb() != value.ToArgb())
					{
						_oneToAnyColor2 = value;                        
						RaisePropertiesChangedEvent();                        
					}
					else
					{
						// Same ARGB but a different name or known-color state: the new form is
						// stored silently, so later comparisons and reads see it, but listeners
						// are not notified because rendering would not change.
						_oneToAnyColor2 = value;
					}
				}
			}
		}
		/// <summary>
        /// Color of the Markush Substituent 3
		/// </summary>
		[XmlIgnore]
		[DefaultValue(typeof(Color),"Green")]
		[Description("Color of the Markush Substituent 3. Default: Green")]
        public Color ColorForMarkushSubstituent3
		{
			get { return _oneToAnyColor3; }
			set
			{
				// Same two-stage test as substituent 2: a real ARGB change notifies, while a
				// name-only difference is stored without an event.
				if (!_oneToAnyColor3.Equals(value))
				{
                    if (_oneToAnyColor3.ToArgb() != value.ToArgb())
					{
						_oneToAnyColor3 = value;                                                
						RaisePropertiesChangedEvent();                        
					}
					else
					{
						_oneToAnyColor3 = value;
					}
				}
			}
		}
        /// <summary>
        /// Color of the Markush Substituent 4
        /// </summary>
        [XmlIgnore]
        [DefaultValue(typeof(Color), "Orange")]
        [Description("Color of the Markush Substituent 2. Default: Orange")]
        public Color ColorForMarkushSubstituent4
        {
            get { return _oneToAnyColor4; }
            set
            {
                // Same two-stage test as the other substituent colors; the Description text here
                // reuses the substituent 2 wording, but this property reads and writes
                // _oneToAnyColor4.
                if (!_oneToAnyColor4.Equals(value))
                {
                    if (_oneToAnyColor4.ToArgb() != value.ToArgb())
                    {
                        _oneToAnyColor4 = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        _oneToAnyColor4 = value;
                    }
                }
            }
        }
        /// <summary>
        /// Display of implicit H
		/// </summary>
		[DefaultValue(HydrogenDisplayMode.Off)]
		[Description("Display of implicit H. Default: HydrogenDisplayMode.Off")]
		public HydrogenDisplayMode HydrogenDisplayMode
		{
			get { return _hydrogenDisplayMode; }
			set
			{
				// Enum comparison, so assigning the current mode is a no-op with no events.
				if (_hydrogenDisplayMode != value)
				{
					_hydrogenDisplayMode = value;
                    // Here the targeted event, carrying the PropertyInfo looked up by name through
                    // reflection, is raised before the general one, which is the reverse of the
                    // order in PromptInvalidValence. A listener that depends on the order sees
                    // them differently for these two properties.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("HydrogenDisplayMode"));
                    RaisePropertiesChangedEvent();
				}
			}
		}
		/// <summary>
        /// Indication of atoms exceeding the expected valence
		/// </summary>
		[DefaultValue(false)]
		[Description("When atom valences are checked Default: false")]
		public bool PromptInvalidValence
		{
			get { return _promptInvalidValence; }
			set
			{
				if (_promptInvalidValence != value)
				{
					_promptInvalidValence = value;
					RaisePropertiesChangedEvent();
                    // General event first, then the targeted event with this property's
                    // PropertyInfo.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("PromptInvalidValence"));
				}
			}
		}
        /// <summary>
        /// Haptic bond display
        /// </summary>
        [DefaultValue(true)]
        [Description("When Haptic bond display is turned on, atom's charge/radical display is suppressed and bonds are displayed as single order plus delocalized line. Default: true")]
        public bool HapticBondDisplay
        {
            get { return _hapticBondDisplay; }
            set
            {
                // Only the general event is raised for this switch; no PropertyInfo-specific
                // notification is sent.
                if (_hapticBondDisplay != value)
                {
                    _hapticBondDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

		/// <summary>
		/// Style of the delocalized line used in haptic bond display; a change raises only the
		/// general event.
		/// </summary>
		[DefaultValue(HapticBondStyleMode.Solid)]
		[Description("Display of delocalized line in Haptic bond structure Default: HapticBondStyleMode.Solid")]
		public HapticBondStyleMode HapticBondStyle
		{
			get { return _hapticBondStyle; }
			set
			{
				if (_hapticBondStyle != value)
				{
					_hapticBondStyle = value;
					RaisePropertiesChangedEvent();
				}
			}
		}

        /// <summary>
        /// Font for all atom and S-group abbreviation labels
        /// </summary>
        [TypeConverter(typeof(DrawFontTypeConverter))]
        [XmlIgnore]
        [Description("Specifies the default font for chemistry labels (atom, abbreviation Sgroup, data Sgroup). Default: Arial 10 pt")]
        public Font ChemLabelFont 
        {
            get { return _chemLabelFont; }
            set
            {
                // A null font is rejected with NullReferenceException before anything is compared
                // or changed, so the current font and the dependent sizes stay as they were.
                if (value == null) throw new NullReferenceException("ChemLabelFont cannot be null");
                // Font does not overload !=, so this is a reference test: assigning the very same
                // instance is skipped, while any other instance, even an equivalent one, goes on
                // to the string comparison below.
                if (_chemLabelFont != value)
                {
                    // Fractional point sizes are rounded to whole points by rebuilding the font
                    // with the same family and style in GraphicsUnit.Point. Math.Round rounds
                    // halves to even, so 10.5 pt becomes 10 pt and 11.5 pt becomes 12 pt. A size
                    // of 10 pt given in another unit stays as it is because only SizeInPoints is
                    // tested.
                    if (value.SizeInPoints - Math.Round(value.SizeInPoints) != 0)
                        value = new Font(value.FontFamily, (float)Math.Round(value.SizeInPoints), value.Style, GraphicsUnit.Point);
                    // Equality is then judged on the string form, so a new Font instance that
                    // _FontToString renders the same as the current one causes no change and no
                    // events.
                    string OldFontString = _FontToString(_chemLabelFont);
                    string NewFontString = _FontToString(value);
                    if (!OldFontString.Equals(NewFontString))
                    {
                        // Dependent sizes that still equal the old chemistry font size are treated
                        // as following it and move to the new size. For example, with the old font
                        // at 10 pt, ChiralLabelSize 10 and a new 12 pt font, ChiralLabelSize
                        // becomes 12; a size the user set to 9 is left alone.
                        if (ChiralLabelSize == _chemLabelFont.SizeInPoints)
                            ChiralLabelSize = value.SizeInPoints;
                        if (NoStructureTextSize == _chemLabelFont.SizeInPoints)
                            NoStructureTextSize = value.SizeInPoints;
                        // RxnLabelSize follows only when it equals the old font size exactly, and
                        // is then set two points above the new size. From old 10 pt, RxnLabelSize
                        // 10 and new 12 pt, it becomes 14. A later change from 12 pt does not
                        // touch it because 14 no longer equals 12.
                        if (RxnLabelSize == _chemLabelFont.SizeInPoints)
                            RxnLabelSize = value.SizeInPoints + 2.0f;
                        // The no-structure font family follows the label font only while it is the
                        // same as the old family under ==.
                        if (NoStructureTextFont == _chemLabelFont.FontFamily)
                            NoStructureTextFont = value.FontFamily;

                        // The field is replaced only after the cascade, because every comparison
                        // above reads the old _chemLabelFont.
                        _chemLabelFont = value;
                        RaisePropertiesChangedEvent();
                        RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ChemLabelFont"));
                    }
                }
            }
        }
        /// <summary>
        /// Font.Equals compares family, size, style and unit, so the font is persisted whenever any
        /// of these differs from default_chemLabelFont.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeChemLabelFont() { return !_chemLabelFont.Equals(DisplayPreferences.default_chemLabelFont); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetChemLabelFont()
        {
            _chemLabelFont =  DisplayPreferences.default_chemLabelFont;            
        }

        /// <summary>
        /// Hidden string twin of ChemLabelFont that carries the font through XML, since the Font
        /// property itself is XmlIgnore.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue("Arial, 10pt")]
        public string ChemLabelFontString
        {
            get
            {
                return _FontToString(_chemLabelFont);
            }
            set
            {
                // Compares string forms, so the same text read back from XML causes no change.
                if (_FontToString(_chemLabelFont) != value)
                {
                    // This path skips the null check, the whole-point rounding, the dependent-size
                    // cascade and the targeted event of the ChemLabelFont setter; the parsed font
                    // is stored as-is and only the general event fires.
                    _chemLabelFont = _StringToFont(value);
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Font for stereoconfiguration labels
        /// </summary>
        [TypeConverter(typeof(DrawFontTypeConverter))]
        [XmlIgnore]
        [Description("Specifies the default font for stereoconfiguration labels. Default: Arial 8 pt")]
        public Font ConfigLabelFont
        {
            get { return _configLabelFont; }
            set
            {
                // Same guard as ChemLabelFont: a null value throws before any state changes.
                if (value == null) throw new NullReferenceException("ConfigLabelFont cannot be null");
                // Reference test first, then whole-point rounding and string comparison, as for
                // ChemLabelFont. No other setting depends on this font, so there is no cascade.
                if (_configLabelFont != value)
                {
                    // For example, 8.4 pt becomes 8 pt and 8.6 pt becomes 9 pt before the
                    // comparison.
                    if (value.SizeInPoints - Math.Round(value.SizeInPoints) != 0)
                        value = new Font(value.FontFamily, (float)Math.Round(value.SizeInPoints), value.Style, GraphicsUnit.Point);

                    string OldFontString = _FontToString(_configLabelFont);
                    string NewFontString = _FontToString(value);
                    if (!OldFontString.Equals(NewFontString))
                    {
                        _configLabelFont = value;
                        RaisePropertiesChangedEvent();
                        RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ConfigLabelFont"));
                    }
                }
            }
        }

        /// <summary>
        /// Persisted only when the font differs from default_configLabelFont under Font.Equals.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeConfigLabelFont() { return !_configLabelFont.Equals(DisplayPreferences.default_configLabelFont); }
        /// <summary>
        /// Restores the default by direct field write, without events.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetConfigLabelFont() { _configLabelFont = DisplayPreferences.default_configLabelFont; }

        /// <summary>
        /// String twin of ConfigLabelFont for XML; its setter stores the parsed font without
        /// rounding and raises only the general event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue("Arial, 8pt")]
        public string ConfigLabelFontString
        {
            get
            {
                return _FontToString(_configLabelFont);
            }
            set
            {
                if (_FontToString(_configLabelFont) != value)
                {
                    _configLabelFont = _StringToFont(value);
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Font for sequence labels in sequence View
        /// </summary>
        [TypeConverter(typeof(DrawFontTypeConverter))]
        [XmlIgnore]
        [Description("Specifies the default font for sequence labels in sequence view. Default: Courier New 12 pt")]
        public Font SequenceLabelFont
        {
            get { return _sequenceLabelFont; }
            set
            {
                // Null guard and then the same reference, rounding and string-comparison sequence
                // as the other label fonts.
                if (value == null) throw new NullReferenceException("_sequenceLabelFont cannot be null");
                if (_sequenceLabelFont != value)
                {
                    if (value.SizeInPoints - Math.Round(value.SizeInPoints) != 0)
                        value = new Font(value.FontFamily, (float)Math.Round(value.SizeInPoints), value.Style, GraphicsUnit.Point);

                    string OldFontString = _FontToString(_sequenceLabelFont);
                    string NewFontString = _FontToString(value);
                    if (!OldFontString.Equals(NewFontString))
                    {
                        _sequenceLabelFont = value;
                        RaisePropertiesChangedEvent();
                        RaiseKnownPropertiesChangedEvent(GetType().GetProperty("SequenceLabelFont"));
                    }
                }
            }
        }

        /// <summary>
        /// Persisted only when the font differs from default__sequenceLabelFont under Font.Equals.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSequenceLabelFont() { return !_sequenceLabelFont.Equals(DisplayPreferences.default__sequenceLabelFont); }
        /// <summary>
        /// Direct field write, with no events.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSequenceLabelFont() { _sequenceLabelFont = DisplayPreferences.default__sequenceLabelFont; }

        /// <summary>
        /// String twin of SequenceLabelFont for XML, with the same bypass of rounding and the
        /// targeted event as the other font strings.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue("Courier New, 12pt")]
        public string SequenceLabelFontString
        {
            get
            {
                return _FontToString(_sequenceLabelFont);
            }
            set
            {
                if (_FontToString(_sequenceLabelFont) != value)
                {
                    _sequenceLabelFont = _StringToFont(value);
                    RaisePropertiesChangedEvent();
                }
            }
        }


        /// <summary>
        /// Specifies the font size for atom labels
        /// </summary>
        [Description("Size of the font for atom labels. Read-only. Default: 10.")]
        public int AtomLabelFontSize
        {
            // Has no setter of its own and is derived from ChemLabelFont on every read; the int
            // cast truncates toward zero, so 10.7 pt would read as 10.
            get { return (int)ChemLabelFont.SizeInPoints; }
        }

        /// <summary>
        /// Specifies the font size for abbreviation labels
        /// </summary>
        [Description("Size of the font for abbreviation labels. Read-only. Default: 10.")]
        public int AbbreviationFontSize
        {
            // Same value as AtomLabelFontSize; abbreviation labels share the chemistry label font.
            get { return (int)ChemLabelFont.SizeInPoints; }
        }

        /// <summary>
        /// Specifies the font size for S-Group leaving information labels
        /// </summary>
        [Description("For Editor and Renditor, not Renderer or HeadlessRenderer - Size of the font for Sgroup data. Read-only. Default: 8.")]
        public int SGroupLeavingFontSize
        {
            // The size is truncated first and then two is subtracted: a 10 pt label font gives 8,
            // and a 2 pt font would give 0.
            get { return (int)ChemLabelFont.SizeInPoints - 2; }
        }

        /// <summary>
        /// Specifies the font size for S-Group data info labels
        /// </summary>
        [Description("For Editor and Renditor, not Renderer or HeadlessRenderer - Size of the font for Sgroup data. Read-only. Default: 9.")]
        public int SGroupDataFontSize
        {
            // One point below the truncated label size, for example 10 pt gives 9.
            get { return (int)ChemLabelFont.SizeInPoints - 1; }
        }

        /// <summary>
        /// Specifies the font size for S-Group bracket labels
        /// </summary>
        [Description("For Editor and Renditor, not Renderer or HeadlessRenderer - Size of the font for Sgroup bracket labels. Read-only. Default: 9.")]
        public int SGroupBracketFontSize
        {
            // Same formula as SGroupDataFontSize, so the two always agree.
            get { return (int)ChemLabelFont.SizeInPoints - 1; }
        }

        [DefaultValue(true)]
        [Description("Displays the NoStructureText if true. Default: true")]
        public bool NoStructureDisplay
        {
            get { return _noStructureDisplay; }
            set
            {
                // Only the general event is raised when this switch changes.
                if (_noStructureDisplay != value)
                {
                    _noStructureDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Color of the text displayed with no structure
        /// </summary>
        [DefaultValue(typeof(Color), "Black")]
        [Description("Color of NoStructureText. Default: Black")]
        [XmlIgnore]
        public Color NoStructureTextColor
        {
            get { return _noStructureTextColor; }
            set
            {
                // Color's != operator uses the same comparison as Equals, including name and
                // known-color state, so the ARGB test below again separates visible changes from
                // name-only ones.
                if (_noStructureTextColor != value)
                {
                    if (_noStructureTextColor.ToArgb() != value.ToArgb())
                    {
                        _noStructureTextColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        // Name-only difference: stored without notifying listeners.
                        _noStructureTextColor = value;
                    }
                }
            }
        }
        [DefaultValue("No Structure")]
        [Description("Text to for no structure. Default: No Structure")]
        public string NoStructureText
        {
            get { return _noStructureText; }
            set
            {
                // String != compares contents, so reassigning equal text is a no-op; null is
                // accepted and stored like any other value.
                if (_noStructureText != value)
                {
                    _noStructureText = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
        /// <summary>
        /// If no graphics on screen, display text with this font Family
        /// </summary>
        [Description("For Editor and Renditor, not Renderer or HeadlessRenderer - Font family for no structure. Default: Arial")]
        [XmlIgnore]
        public FontFamily NoStructureTextFont
        {
            get { return _noStructureTextFont; }
            set
            {
                // Null is rejected. Any other value is stored and the event is raised even when it
                // is the family already held, because there is no change check.
                if (value == null) throw new NullReferenceException("NoStructureTextFont cannot be null");
                _noStructureTextFont = value;
                RaisePropertiesChangedEvent();
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeNoStructureTextFont() { return !ChemLabelFont.FontFamily.Equals(_noStructureTextFont); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetNoStructureTextFont() { _noStructureTextFont = ChemLabelFont.FontFamily; }

        /// <summary>
        /// If no graphics on screen, display text with this font size
        /// </summary>
        [Description("Size for no structure text. Default: 10 pt")]
        public double NoStructureTextSize
        {
            get { return _noStructureTextSize; }
            set
            {
                // Exact double comparison; any difference, however small, counts as a change.
                if (_noStructureTextSize != value)
                {
                    _noStructureTextSize = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeNoStructureTextSize() { return (!(_noStructureTextSize == ChemLabelFont.SizeInPoints)); }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetNoStructureTextSize() { _noStructureTextSize = ChemLabelFont.SizeInPoints; }

        [DefaultValue(typeof(Color),"Transparent")]
        [Description("Color of border around display area. Default: no color")]
        [XmlIgnore]
        public Color OutlineColor
        {
            get { return _outlineColor; }
            set
            {
                // Same two-stage Color test as the other colors: an ARGB change notifies, while a
                // name-only change is stored silently.
                if (_outlineColor != value)
                {
                    if (_outlineColor.ToArgb() != value.ToArgb())
                    {
                        _outlineColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        _outlineColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// Metal-pi bond rendering
        /// </summary>
        [DefaultValue(PiBondRenderingMode.SingleBond)]
        [Description("Display pi-metal bonds. Default: PiBondRenderingMode.SingleBond")]
        public PiBondRenderingMode PiBondRendering
        {
            get { return _piBondRendering; }
            set
            {
                // Enum comparison; only a different mode raises the general event.
                if (_piBondRendering != value)
                {
                    _piBondRendering = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DefaultValue(true)]
        [Description("Displays atoms that bind to polymer displays as shaded beads if true. If false, as Pol. Default: true")]
        public bool PolBead
        {
            get { return _polBead; }
            set
            {
                if (_polBead != value)
                {
                    _polBead = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DefaultValue(0.6)]
        [Description("Size of reaction center marks. Default: 0.6")]
        public double ReactionCenterSize
        {
            get { return _reactionCenterSize; }
            set
            {
                // Exact double comparison before the update.
                if (_reactionCenterSize != value)
                {
                    _reactionCenterSize = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Rgroups: space after equal sign as a fraction of average bond length
        /// </summary>
        [DefaultValue(1.5)]
        [Description("Rgroups: space after equal sign as a fraction of average bond length. Default: 1.5")]
        public double RGMemberHorizontalOffset
        {
            get { return _RGMemberHorizontalOffset; }
            set
            {
                // Stored as a fraction of average bond length; there is no range check, so zero or
                // negative values are accepted.
                if (_RGMemberHorizontalOffset != value)
                {
                    _RGMemberHorizontalOffset = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Rgroups: space between root structure and Rgroup definition as a fraction of average bond length
        /// </summary>
        [DefaultValue(0.75)]
        [Description("Rgroups: space between root structure and Rgroup definition as a fraction of average bond length. Default: 0.75")]
        public double RGMemberVerticalOffset
        {
            get { return _RGMemberVerticalOffset; }
            set
            {
                // As with the horizontal offset, any double is accepted and only a change raises
                // the event.
                if (_RGMemberVerticalOffset != value)
                {
                    _RGMemberVerticalOffset = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DefaultValue(false)]
        [Description("Shows bracket on expanded Sgroups if true. Default: false")]
        public bool ShowAbbrevIndicator
        {
            get { return _showAbbrevIndicator; }
            set
            {
                if (_showAbbrevIndicator != value)
                {
                    _showAbbrevIndicator = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Switching the R/S labels raises both the general event and the targeted one with this
        /// property's PropertyInfo.
        /// </summary>
        [DefaultValue(false)]
        [Description("Specifies whether display the stereo configuration labels R/S")]
        public bool DisplayRS
        {
			get { return _rsDisplay; }
			set 
			{
				if (_rsDisplay != value)
				{
                    _rsDisplay = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("DisplayRS"));
				}
			}
		}

        /// <summary>
        /// Each of the six R/S label strings uses the same pattern: content comparison, then the
        /// general event and the targeted event naming the property. Null or empty text is accepted
        /// without a check.
        /// </summary>
        [DefaultValue("(R)")]
        [Description("Specifies the label for R at Or Centers")]
        public String RLabelAtOrCenter
		{
            get { return _rlabelatorcenter; }
            set
            {
                if (_rlabelatorcenter != value)
				{
                    _rlabelatorcenter = value;
					RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("RLabelAtOrCenter"));
				}
			}
		}
        /// <summary>
        /// The property name passed to GetProperty must match this property, or the targeted event
        /// would carry null.
        /// </summary>
        [DefaultValue("(S)")]
        [Description("Specifies the label for S at Or Centers")]
        public String SLabelAtOrCenter
		{
            get { return _slabelatorcenter; }
            set
            {
                if (_slabelatorcenter != value)
                {
                    _slabelatorcenter = value;
					RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("SLabelAtOrCenter"));
				}
			}
		}
        [DefaultValue("R*")]
        [Description("Specifies the label for R at And Centers")]
        public String RLabelAtAndCenter
        {
            get { return _rlabelatandcenter; }
            set
            {
                if (_rlabelatandcenter != value)
                {
                    _rlabelatandcenter = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("RLabelAtAndCenter"));
                }
            }
        }
        [DefaultValue("S*")]
        [Description("Specifies the label for S at And Centers")]
        public String SLabelAtAndCenter
        {
            get { return _slabelatandcenter; }
            set
            {
                if (_slabelatandcenter != value)
                {
                    _slabelatandcenter = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("SLabelAtAndCenter"));
                }
            }
        }
        [DefaultValue("R")]
        [Description("Specifies the label for R at Abs Centers")]
        public String RLabelAtAbsCenter
        {
            get { return _rlabelatabscenter; }
            set
            {
                if (_rlabelatabscenter != value)
                {
                    _rlabelatabscenter = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("RLabelAtAbsCenter"));
                }
            }
        }
        [DefaultValue("S")]
        [Description("Specifies the label for S at Abs Centers")]
        public String SLabelAtAbsCenter
        {
            get { return _slabelatabscenter; }
            set
            {
                if (_slabelatabscenter != value)
                {
                    _slabelatabscenter = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("SLabelAtAbsCenter"));
                }
            }
        }

        /// <summary>
        /// Same pair of events as DisplayRS.
        /// </summary>
        [DefaultValue(false)]
        [Description("Specifies whether display the stereo configuration labels M/P (AlleneCenters and AtropisomerBonds)")]
        public bool DisplayMP
		{
			get { return _mpDisplay; }
			set 
			{
				if (_mpDisplay != value)
				{
                    _mpDisplay = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("DisplayMP"));
				}
			}
		}

        /// <summary>
        /// Same pair of events as DisplayRS.
        /// </summary>
        [DefaultValue(false)]
        [Description("Specifies whether display the stereo configuration labels E/Z")]
        public bool DisplayEZ
		{
			get { return _ezDisplay; }
			set 
			{
				if (_ezDisplay != value)
				{
                    _ezDisplay = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("DisplayEZ"));
				}
			}
		}

        /// <summary>
        /// If true, and if the molfile is written using CTAB format with stereochemistry, the
        /// RSLabel would be written.
        /// </summary>
        [DefaultValue(true)]
        [Description("Whether to write Stereo configuration labels (R/S/E/Z) when writing Sketch file. Default: true")]
        public bool KeepRSLabelsInSketch
        {
            get { return _keepRSLabelsInSketch; }
            set
            {
                // Raises both events; a listener can tell from the targeted event's PropertyInfo
                // that only the sketch-writing behaviour changed.
                if (_keepRSLabelsInSketch != value)
                {
                    _keepRSLabelsInSketch = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("KeepRSLabelsInSketch"));
                }
            }
        }

        /// <summary>
        ///  Whether to convert legacy positional uncertainty and pi-bonds representations to Markush or Haptic bond representation.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether to convert legacy positional uncertainty and pi-bonds representations to Markush or Haptic bond representation. Default: false.")]
        public bool ConvertRingBondIntoOneToMany
        {
            get { return _convertRingBondIntoOneToMany; }
            set
            {
                // Both events are raised, general first.
                if (_convertRingBondIntoOneToMany != value)
                {
                    _convertRingBondIntoOneToMany = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ConvertRingBondIntoOneToMany"));
                }
            }
        }
        /// <summary>
        /// If this setting is true, the abbreviation sequence labels will have horizontal bond between
        /// each other if it is in the display.
        /// </summary>
        [DefaultValue(false)]
        [Description("Shows horizontal bonds between contracted sequence abbreviation. Default: false")]
        public bool ShowSequenceBond
        {
            get { return _showSequenceBond; }
            set
            {
                // Only the general event is raised for the sequence bond switches, with no
                // targeted notification.
                if (_showSequenceBond != value)
                {
                    _showSequenceBond = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// If this setting is true, the abbreviation sequence labels of the first and last of each row will have wrapping bond between
        /// each other if it is in the display.
        /// </summary>
        [DefaultValue(false)]
        [Description("Shows wrapping bonds between contracted sequence labels. Default: false")]
        public bool ShowSequenceWrappingBond
        {
            get { return _showSequenceWrappingBond; }
            set
            {
                if (_showSequenceWrappingBond != value)
                {
                    _showSequenceWrappingBond = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
        /// <summary>
        /// If this setting is true, the abbreviation sequence labels the last of each row will have cyclic bond with
        /// the first to the first of the sequences in the same row.
        /// </summary>
        [DefaultValue(true)]
        [Description("Shows cyclic bonds between terminal contracted sequence labels. Default: true")]
        public bool ShowSequenceCyclicBond
        {
            get { return _showSequenceCyclicBond; }
            set
            {
                if (_showSequenceCyclicBond != value)
                {
                    _showSequenceCyclicBond = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// If this setting is true, Sequence view is on, otherwise, off.
        /// </summary>
        [DefaultValue(true)]
        [Description("Shows sequence view. Default: true")]
        public bool ShowSequenceView
        {
            get { return _showSequenceView; }
            set
            {
                // Targeted event first, then the general one, the same order as
                // HydrogenDisplayMode.
                if (_showSequenceView != value)
                {
                    _showSequenceView = value;
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ShowSequenceView"));
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// This setting is used in Renditor, when the user would like to globally turn off 
        /// Sequence view graphics, so that the shutdown and restart of the application will
        /// not display the sequences. Then user can toggle the Sequence view on and save the
        /// file again for it to display in the next time.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(false)]
        public bool TemporaryTurnOffSequenceView
        {
            get { return _temporaryTurnOffSequenceView; }
            set
            {
                // Stores the flag with no event, so listeners are not told when it changes and
                // must read it on their own.
                if (_temporaryTurnOffSequenceView != value)
                {
                    _temporaryTurnOffSequenceView = value;
                }
            }
        }
        /// <summary>
        /// If this setting is true, typing text in sequence tool will search for templates in case sensitive way.
        /// Otherwise, it searches case insensitively.
        /// </summary>
        [DefaultValue(true)]
        [Description("Whether typing text in sequence tool will search templates in case sensitive way or not. Default: true (case sensitive)")]
        public bool MakeSequenceToolCaseSensitive
        {
            get { return _sequenceToolIsCaseSensitive; }
            set
            {
                // Both events are raised, general first, after the flag is stored.
                if (_sequenceToolIsCaseSensitive != value)
                {
                    _sequenceToolIsCaseSensitive = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("MakeSequenceToolCaseSensitive"));
                }
            }
        }
        /// <summary>
        /// If this setting is true, and if there is sequence block size set in the Monomer Library or from the
        /// Sequence MetaData, the beginning colum number of each block is displayed above the beginning of each block
        /// of the sequence in Sequence display.
        /// </summary>
        [DefaultValue(true)]
        [Description("If this setting is true and there is sequence block size set, colum number at the end of each block is displayed at the top of the sequence. Default: true")]
        public bool DisplaySequenceBlockNumber
        {
            get { return _displaySequenceBlockNumber; }
            set
            {
                // Only the general event is raised.
                if (_displaySequenceBlockNumber != value)
                {
                    _displaySequenceBlockNumber = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
        /// <summary>
        /// If this setting is true, the sequence will be written as Full CTAB in a molfile. Otherwise
        /// the SCSR should be used.
        /// </summary>
        [DefaultValue(false)]
        [Description("If this setting is true, the sequence will be written as Full CTAB; otherwise the Self-Contained Sequence Representation is used. Default: false")]
        public bool WriteSequenceMolfileAsFullCTAB
        {
            // Storage lives in molPrefs rather than a field of this class, so reading and writing
            // go straight to that object.
            get { return molPrefs.WriteSequenceMolfileAsFullCTAB; }
            set 
            {
                // There is no change check here: every assignment, including one of the current
                // value, writes through and raises the general event.
                molPrefs.WriteSequenceMolfileAsFullCTAB = value;
                RaisePropertiesChangedEvent();
            }
        }
        /// <summary>
        /// If this setting is true and sequences have more than one lines in display with Sequence view,
        /// line number will be displayed at the beginning of each row of sequences.
        /// </summary>
        [DefaultValue(true)]
        [Description("If this setting is true, multiple line Sequence is displayed with line numbers at the beginning of each row of sequences. Default: true")]
        public bool DisplaySequenceLineNumber
        {
            get { return _displaySequenceLineNumber; }
            set
            {
                if (_displaySequenceLineNumber != value)
                {
                    _displaySequenceLineNumber = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        ///  Specifies the comma-separated libraries to be used for SCSR Sequences.
        /// </summary>
        [Description("Specify the SCSR Hub library names (Comma separated)")]
        [DefaultValue(null)]
        [DisplayName("SCSR Centralized Library Names")]
        [Browsable(false)]
        public string SCSRHubLibraryName
        {
            get { return _SCSRHubLibraryName; }
            set
            {
                // Holds the raw comma-separated text; it is not split or validated in this setter,
                // and null is a valid value.
                if (_SCSRHubLibraryName != value)
                {
                    _SCSRHubLibraryName = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Automatically sync monomer templates from server. 
        /// </summary>
        [Description("If On, Always connect to server and check for updated libraries on Sequence Tool selection.")]
        [DefaultValue(true)]
        [DisplayName("Check for updated libraries")]
        public bool AutoSyncMonomerLibarary
        {
            get { return _AutoSyncMonomerLibarary; }
            set
            {
                // Only the general event is raised when the flag changes.
                if (_AutoSyncMonomerLibarary != value)
                {
                    _AutoSyncMonomerLibarary = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
        /// <summary>
        /// The space between the Sequence residue labels in the Sequence display
        /// </summary>
        [Description("Spacing between Sequence residue labels in Sequence display. Default: 0.5, which is 20 points")]
        public double SequenceSpacing
        {
            get { return _sequenceSpacing; }
            set
            {
                // Zero and negative values throw ArgumentException before the change check, so the
                // stored spacing is unchanged on failure.
                if (value <= 0)
                    throw (new ArgumentException(String.Format("Spacing of sequence residue has to be positive value.")));
                // Only a different value goes on to update the unit-bearing copy and raise the
                // event.
                if (_sequenceSpacing != value)
                {
                    _sequenceSpacing = value;

                    // The unit-bearing copy's inch figure times 3 gives the value in the units of
                    // this property. If NumberInInch is 0.2, the comparison value is 0.6, so
                    // setting 0.6 leaves the copy alone and setting 0.9 passes 0.9 to
                    // SetValueInObjectUnit.
                    double unitSequenceSpacing = (_sequenceSpacingWithUnit.NumberInInch * 3.0);
                    if (value != unitSequenceSpacing)
                    {
                        _sequenceSpacingWithUnit.SetValueInObjectUnit(value);
                    }
                    // Raised after both the field and the unit-bearing copy have been brought in
                    // step.
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// The default is derived the same way as in the setter:
        /// defaultSequenceSpacingWithUnit.NumberInInch times 3.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSequenceSpacing() { return !(_sequenceSpacing == defaultSequenceSpacingWithUnit.NumberInInch*3); }
        /// <summary>
        /// Only _sequenceSpacing is reset. _sequenceSpacingWithUnit is not updated and no event is
        /// raised, unlike a change made through the setter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSequenceSpacing() { _sequenceSpacing = defaultSequenceSpacingWithUnit.NumberInInch * 3; }
    }
}
