/*
 * Holds the renderer's display preferences as private fields with built-in starting values, along
 * with string wrappers that let XmlSerializer store colors as text. Each wrapper turns a Color
 * field into text and back through two static helpers. Both helpers use the framework's Color type
 * converter with the invariant culture, so a preferences file reads the same under any user
 * locale. The wrapper setters write their field directly and raise no event. The properties in the
 * later region work differently: they store a new value only when it differs, and then call
 * RaisePropertiesChangedEvent. One of them also switches the static text encoding in DrawUtil,
 * which every instance shares.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization; // required for preference storage
using System.Globalization;

using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Renderer.Preferences
{
    public partial class DisplayPreferences : CALSARIX.Draw.Interfaces.IPreferences
    {
        /// <summary>
        /// These four file and path fields are hidden from IntelliSense but stay protected, so
        /// derived preference classes can still reach them. Both path fields start as empty
        /// strings, and both file names are bare names with no directory.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected string _displayAbbreviationsFile = "displayAbbreviations.xml";
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected string _priorityTemplateFile = "PriorityTemplates.txt";
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected string _preferencesPath = "";
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected string _appDataPath = "";

        /// <summary>
        /// Because this is a public field rather than a property, XmlSerializer picks it up along
        /// with the public properties. Each DisplayPreferences object creates its own MoleculePrefs
        /// when it is constructed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CALSARIX.Draw.Chemistry.IO.MoleculePrefs molPrefs =
            new CALSARIX.Draw.Chemistry.IO.MoleculePrefs();

        /// <summary>
        /// An instance field initializer can only call static members, so
        /// CreateInitialAtomcolorList is static. It runs once for each new object, before the
        /// constructor body.
        /// </summary>
        private AtomColorList atomColors = CreateInitialAtomcolorList();

        /// <summary>
        /// This flag starts out true, and nothing in this file changes it.
        /// </summary>
        private bool _propertiesChangedEventEnabled = true;

        /// <summary>
        /// The arrow settings are each kept twice: once as a plain double in points, and once as a
        /// NumberUnit copied from the same static default. The pair therefore agrees when the
        /// object is built. Nothing in this file keeps the two in step afterwards, so code that
        /// changes one half of a pair has to update the other.
        /// </summary>
        private ImageDPI _ImageDPI = ImageDPI.Default;
        private double _ArrowHeadWidth = (defaultArrowHeadWidthWithUnit.NumberInPoint);
        private TypeEditors.NumberUnit _ArrowHeadWidthWithUnit = new TypeEditors.NumberUnit(defaultArrowHeadWidthWithUnit);
        private double _ArrowHeadLength = defaultArrowHeadLengthWithUnit.NumberInPoint;
        private TypeEditors.NumberUnit _ArrowHeadLengthWithUnit = new TypeEditors.NumberUnit(defaultArrowHeadLengthWithUnit);

        /// <summary>
        /// The shaft thickness and double-shaft spacing follow the same two-field pattern: a point
        /// value, plus a NumberUnit copy of one shared static default.
        /// </summary>
        private double _arrowShaftThickness = (defaultArrowShaftThicknessWithUnit.NumberInPoint);
        private TypeEditors.NumberUnit _arrowShaftThicknessWithUnit = new TypeEditors.NumberUnit(defaultArrowShaftThicknessWithUnit);
        private double _ArrowDoubleShaftSpacing = defaultArrowDoubleShaftSpacingWithUnit.NumberInPoint;
        private TypeEditors.NumberUnit _ArrowDoubleShaftSpacingWithUnit = new TypeEditors.NumberUnit(defaultArrowDoubleShaftSpacingWithUnit);

        private double _aromaticRingSize = 0.7;

        /// <summary>
        /// Each object gets its own two-element arrays. Editing the dash pattern in place on one
        /// instance therefore leaves other instances and the starting values unchanged.
        /// </summary>
        private double[] _HBond1DisplayDash = new double[] { 1, 1 };
        private double[] _HBond2DisplayDash = new double[] { 3, 3 };

        private CoordinationBondDefaultDisplayType _CoordinationBondDefaultDisplay = CoordinationBondDefaultDisplayType.DATIVE;
        private string _AppsNeedingAuxThreading = "iexplore.exe";

        private bool _atomChargeDisplay = true;
        private double _highlightBorder = 0.15;

        private bool _atomValenceDisplay = true;

        private double _attachmentArrowBevel = 0.05;
        private double _attachmentArrowLength = 0.25;
        private double _attachmentArrowWidth = 0.2;
        private double _attachmentOffset = 0.15;

        private bool _ShiftForStandardBondLength = true;

        private ConvertHighlightColorToHighlightOnLoadMode _convertHighlightColorToHighlightOnLoadMode
            = ConvertHighlightColorToHighlightOnLoadMode.Yes;

        private Color _backColor = Color.White;

        private bool _bondChangeMarkerDisplay = true;
        private BondChangeMarkerMode _bondChangeMarkerDisplayISIS = BondChangeMarkerMode.HashMarks;
        private double _bondLabelSize = 0.33;
        private double _chiralLabelHorizontalOffset = 0.15;
        /// <summary>
        /// This label size uses SizeInPoints, while _rxnLabelSize further down adds 2 to Font.Size.
        /// Font.Size is measured in the font's own GraphicsUnit, so the two agree only when the
        /// default font is measured in points. With a 9 pt default font, this gives 9 and the
        /// reaction label gives 11.
        /// </summary>
        private double _chiralLabelSize = default_chemLabelFont.SizeInPoints;
        /// <summary>
        /// This spacing is the default's inch value multiplied by three, so an inch value of 0.05
        /// would be stored as 0.15. The sequence, block, line, wedge and text-border fields below
        /// are derived the same way.
        /// </summary>
        private double _dashSpacing = defaultDashSpacingWithUnit.NumberInInch * 3;
        private TypeEditors.NumberUnit _dashSpacingWithUnit = new TypeEditors.NumberUnit(defaultDashSpacingWithUnit);
        private bool _dataSGroupDisplay = true;
        private bool _automaticallyAddStarAtoms = true;

        private Color _sgroupHighlightColor = Color.Red;
        /// <summary>
        /// The absolute stereo label starts as an empty string, while the AND, OR and mixed labels
        /// start with visible text.
        /// </summary>
        private String _absStereoLabelText = string.Empty;
        private String _andStereoLabelText = "AND Enantiomer";
        private String _orStereoLabelText = "OR Enantiomer";
        private String _mixedStereoLabelText = "Mixed";

        private bool _includeNonqueryAtoms = true;
        private int _closeTimeInterval = 3600000;
        private double _defaultRMSRangeVal = 1;

        private int _rotation3DIncrement = 10;

        private double _doubleBondWidth = 0.18;

        private Color _foreColor = Color.Black;
        private Color _highlightColor = Color.Blue;
        private Color _oneToAnyColor1 = Color.Red;
        private Color _oneToAnyColor2 = Color.Blue;
        private Color _oneToAnyColor3 = Color.Green;
        private Color _oneToAnyColor4 = Color.Orange;

        private bool _hapticBondDisplay = true;

        /// <summary>
        /// Cloning gives each object its own Font. Disposing or replacing this instance's font
        /// therefore leaves the shared static default untouched. The configuration and sequence
        /// label fonts, and the TextCtrl font further down, are cloned the same way.
        /// </summary>
        private Font _chemLabelFont = (Font)default_chemLabelFont.Clone();
        private Font _configLabelFont = (Font)default_configLabelFont.Clone();
        private Font _sequenceLabelFont = (Font)default__sequenceLabelFont.Clone();

        /// <summary>
        /// LabelHeight is a public field, so XmlSerializer reads and writes it directly, with no
        /// change check or event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public double LabelHeight = 0.45;
        private bool _noStructureDisplay = true;

        private Color _noStructureTextColor = Color.Black;
        private String _noStructureText = "No Structure";
        /// <summary>
        /// The family and size for the no-structure text are read from the default label font once,
        /// at construction. Changing _chemLabelFont later does not update them.
        /// </summary>
        private FontFamily _noStructureTextFont = default_chemLabelFont.FontFamily;
        private double _noStructureTextSize = default_chemLabelFont.SizeInPoints;
        /// <summary>
        /// The outline color starts as Color.Empty. Through OutlineColorString it is written as an
        /// empty string, which matches that property's DefaultValue. _StringToColor then maps the
        /// empty string back to Color.Empty.
        /// </summary>
        private Color _outlineColor = Color.Empty;
        private bool _polBead = true;
        private double _reactionCenterSize = 0.6;

        private double _RGMemberHorizontalOffset = 1.5;
        private double _RGMemberVerticalOffset = 0.75;

        /// <summary>
        /// There are three R/S label pairs, one pair each for the OR, AND and ABS stereo-center
        /// cases. Each pair holds an R text and an S text.
        /// </summary>
        private String _rlabelatorcenter = "(R)";
        private String _slabelatorcenter = "(S)";
        private String _rlabelatandcenter = "R*";
        private String _slabelatandcenter = "S*";
        private String _rlabelatabscenter = "R";
        private String _slabelatabscenter = "S";
        private bool _keepRSLabelsInSketch = true;
        private bool _showSequenceCyclicBond = true;
        private bool _showSequenceView = true;
        private bool _sequenceToolIsCaseSensitive = true;
        private bool _displaySequenceBlockNumber = true;
        private bool _displaySequenceLineNumber = true;
        private String _SCSRHubLibraryName = string.Empty;
        private bool _AutoSyncMonomerLibarary = true;
        /// <summary>
        /// Sequence, block and line spacing each keep a double, computed as inches times three,
        /// alongside a NumberUnit copy of their own static default.
        /// </summary>
        private double _sequenceSpacing = defaultSequenceSpacingWithUnit.NumberInInch * 3;
        private TypeEditors.NumberUnit _sequenceSpacingWithUnit = new TypeEditors.NumberUnit(defaultSequenceSpacingWithUnit);
        private double _sequenceBlockSpacing = defaultSequenceBlockSpacingWithUnit.NumberInInch * 3;
        private TypeEditors.NumberUnit _sequenceBlockSpacingWithUnit = new TypeEditors.NumberUnit(defaultSequenceBlockSpacingWithUnit);
        private double _sequenceLineSpacing = defaultSequenceLineSpacingWithUnit.NumberInInch * 3;
        private TypeEditors.NumberUnit _sequenceLineSpacingWithUnit = new TypeEditors.NumberUnit(defaultSequenceLineSpacingWithUnit);
        private bool _displayChain = true;
        private Color _disulfideBondColor = Color.Red;
        private Color _crosslinkDefaultColor = Color.Black;
        private Color _crosslinkLactamColor = Color.Blue;
        private Color _crosslinkLactoneColor = Color.Green;
        private Color _variantColor = Color.Blue;
        private Color _variantLabelColor = Color.White;
        private Color _modifiedColor = Color.Red;
        private Color _sequenceLabelColor = Color.Black;
        private Color _chainColor = Color.LightGreen;
        private Color _chainAlternateColor = Color.LightBlue;
        private Color _chainAdditionalColor = Color.Wheat;
        /// <summary>
        /// Unlike the arrow, dash and bond-thickness settings, the standard bond length has only
        /// the NumberUnit field here, with no matching double.
        /// </summary>
        private TypeEditors.NumberUnit _standardBondLengthWithUnit = new TypeEditors.NumberUnit(defaultStandardBondLengthWithUnit);
        private Color _stereoAbsColor = Color.Red;
        private String _stereoAbsLabel = "abs";
        private Color _stereoAndColor = Color.MediumBlue;
        private String _stereoAndLabel = "&";
        private double _stereoBoxSize = 0.3;
        private StereoGroupDisplayMode _stereoGroupDisplay = StereoGroupDisplayMode.LabelsOnly;
        private Color _stereoOrColor = Color.ForestGreen;
        private String _stereoOrLabel = "or";

        private StructureScalingMode _scalingMode = StructureScalingMode.ScaleToStdBond;

        /// <summary>
        /// The wedge width keeps a double computed as inches times three, plus a NumberUnit copy of
        /// the default.
        /// </summary>
        private double _wedgeWidth = defaultWedgeWidthWithUnit.NumberInInch * 3;
        private TypeEditors.NumberUnit _wedgeWidthWithUnit = new TypeEditors.NumberUnit(defaultWedgeWidthWithUnit);

        private bool _leavingGroupDisplay = true;
        private bool displayTerminalGroupLocal = true;

        private InternalGroupDisplayMode _displayInternalGroup = InternalGroupDisplayMode.HideAll;

        private int _sequenceWrapSize = 40;

        private int _sequenceBlockSize = 10;

        private StarAtomDisplayMode _displayStarAtom = StarAtomDisplayMode.ZigZag;

        private AttachmentDisplayMode _displayRgroupAttachment = AttachmentDisplayMode.LineAndZigZag;

        private bool colorAtomsByType = true;

        private bool _alignBonds = true;

        private double _atomBoxBorder = 0.14;

        private bool _atomRxnStereoMarkerDisplay = true;

        private double _bondAlignmentTolerance = 0.03;

        /// <summary>
        /// The bond line and general line thickness use the same point-value plus NumberUnit
        /// pairing as the arrow fields.
        /// </summary>
        private double _bondLineThickness = (defaultBondThicknessWithUnit.NumberInPoint);
        private TypeEditors.NumberUnit _bondThicknessWithUnit = new TypeEditors.NumberUnit(defaultBondThicknessWithUnit);

        private double _LineThickness = defaultLineThicknessWithUnit.NumberInPoint;
        private TypeEditors.NumberUnit _lineThicknessWithUnit = new TypeEditors.NumberUnit(defaultLineThicknessWithUnit);
        private double _fragmentBorder = 0.2;

        private ApplicationMode _applicationMode = ApplicationMode.Isis;

        private double _polymerBeadRadius = 0.3;

        private bool _purityDefinedForCenter = true;

        private double _reactionCenterLabelSize = 0.45;

        private String _rendererVersionText = "ChimePro Renderer V2.6";
        private double _rgLogicLabelSize = 0.45;
        private double _rgLogicLabelHorizontalOffset = 1.0;
        private double _rgroupDefnBorder = 0.3;
        private double _rxnArrowLength = 2.0;
        /// <summary>
        /// This adds 2f to the default font's Size in its own units (see the note on
        /// _chiralLabelSize). The float result is widened to double.
        /// </summary>
        private double _rxnLabelSize = default_chemLabelFont.Size + 2f;

        private double _rxnMemberHorizontalOffset = 0.66;

        private bool _selectLastDrawnItems = true;

        /// <summary>
        /// The text border follows the inches-times-three rule, but its unit-bearing twin is a
        /// NumberUnitV2 rather than a NumberUnit.
        /// </summary>
        private double _textBorder = defaultTextBordersWithUnit.NumberInInch * 3;
        private TypeEditors.NumberUnitV2 _textBordersWithUnit = new TypeEditors.NumberUnitV2(defaultTextBordersWithUnit);

        private bool _resizeDialog = true;
        private bool _cipTimeOutDialog = true;

        private TemplatesDisplayStyle _DefaultTemplateStyle = TemplatesDisplayStyle.None;

        private SketchHeaderPropertyMode _sketchHeaderProp = SketchHeaderPropertyMode.Ask;
        private bool _promptOnFuse = true;

        private bool _ShowMolWeightInStatusBar = true;

        private bool _copyToClipboardOnStructureToText = true;
        private bool _InChiIncludeInChiInEqualsInInChIString = true;

        private InChIPerformKeySearchMode _InChiPerformInChIKeySearch = InChIPerformKeySearchMode.Full;
        private String _InChISearchURL = "http://www.chemspider.com/Search.aspx?q=%INCHI%";

        // TextCtrl Fram Font and Color
        private Font m_TextCtrlInitFont = (Font)default_TextCtrlInitFont.Clone();

        // Client Responce for Border of TextCtrl
        private Color clrTextCtrlBorderColorEditMode = Color.Green; // 0x008000
        /// <summary>
        /// The two border colors for the text control are plain fields. This file gives them no XML
        /// string wrapper, so they keep their starting values unless other code sets them.
        /// </summary>
        private Color clrTextCtrlBorderColorEditAutoResizable = Color.PaleGreen; // 0x98fb98

        // Border Pan
        // ポップアップ時の枠
        private int TextCtrlBorderPenWidth = 2;
        /// <summary>
        /// There are two pen widths, one general and one for edit mode, and both start at 2.
        /// </summary>
        private int clrTextCtrlBorderPenWidthEditMode = 2;

        // Gap from Text to Border
        private int textCtrlBorderGap = 2;
        /// <summary>
        /// A Transparent border color has zero alpha. Under normal compositing, drawing with it
        /// leaves the pixels underneath unchanged.
        /// </summary>
        private Color clrTextCtrlBorderColorInactive = Color.Transparent;

        /// <summary>
        /// The conversion goes through the Color converter found by TypeDescriptor, with the
        /// invariant culture, so separators do not depend on the user's locale. Named colors come
        /// out as their names: Color.White becomes "White". Color.Empty comes out as an empty
        /// string, and any other color comes out as a list of its components. Browsable(false)
        /// keeps this helper out of property grids.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static string _ColorToString(Color color)
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(typeof(Color)).ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, color);
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Color _StringToColor(string colorString)
        {
            // An empty string is mapped to Color.Empty before the converter is called, which is
            // how an empty stored element reloads as "no color". The check only covers the empty
            // string, so a null argument is passed on to the converter.
            if (colorString == string.Empty)
                return Color.Empty;

            // Names such as "Red" and component lists such as "255, 0, 0" are both parsed here.
            // The culture matches the one used by _ColorToString, so a value written on one
            // machine reads back the same on another.
            return (Color)System.ComponentModel.TypeDescriptor.GetConverter(typeof(Color)).ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, colorString);
        }

        /// <summary>
        /// XmlSerializer writes this element only when the returned string differs from
        /// DefaultValue. When the element is missing, the setter is never run and _backColor keeps
        /// its initializer. The initializer and the attribute together therefore decide what a load
        /// produces: a white background is written as "White", which equals the default, so it is
        /// left out and reloads as Color.White.
        /// </summary>
        [Browsable(false)]
        [XmlElement("BackColor")]
        [DefaultValue("White")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string BackColorString
        {
            get
            {
                return _ColorToString(_backColor);
            }
            set
            {
                // Unlike the properties in the region further down, this setter neither compares
                // the old value nor calls RaisePropertiesChangedEvent. Deserializing a file
                // therefore updates colors without notifying listeners.
                _backColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("ForeColor")]
        [DefaultValue("Black")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ForeColorString
        {
            get
            {
                return _ColorToString(_foreColor);
            }
            set
            {
                // The getter and setter only translate between the string and the Color field. All
                // of the conversion rules live in _ColorToString and _StringToColor.
                _foreColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("HighlightColor")]
        [DefaultValue("Blue")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string HighlightColorString
        {
            get
            {
                return _ColorToString(_highlightColor);
            }
            set
            {
                _highlightColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("NoStructureTextColor")]
        [DefaultValue("Black")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string NoStructureTextColorString
        {
            get
            {
                return _ColorToString(_noStructureTextColor);
            }
            set
            {
                // An empty element sets this field to Color.Empty rather than leaving it
                // unchanged.
                _noStructureTextColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("OutlineColor")]
        [DefaultValue("")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string OutlineColorString
        {
            get
            {
                return _ColorToString(_outlineColor);
            }
            set
            {
                // Because Color.Empty and the empty string map to each other, an unset outline
                // survives a save and load cycle as Color.Empty.
                _outlineColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("StereoAbsColor")]
        [DefaultValue("Maroon")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string StereoAbsColorString
        {

            get
            {
                return _ColorToString(_stereoAbsColor);
            }
            set
            {
                _stereoAbsColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("SgroupHighlightColor")]
        [DefaultValue("Red")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string SgroupHighlightColorString
        {

            get
            {
                return _ColorToString(_sgroupHighlightColor);
            }
            set
            {
                _sgroupHighlightColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("StereoOrColor")]
        [DefaultValue("SeaGreen")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string StereoOrColorString
        {
            get
            {
                return _ColorToString(_stereoOrColor);
            }
            set
            {
                _stereoOrColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("StereoAndColor")]
        [DefaultValue("Purple")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string StereoAndColorString
        {
            get
            {
                return _ColorToString(_stereoAndColor);
            }
            set
            {
                _stereoAndColor = _StringToColor(value);
            }
        }

        /// <summary>
        /// The element name ends in "ColorString", unlike its neighbours. A file that uses a
        /// different element name for this value will not set this property on load.
        /// </summary>
        [Browsable(false)]
        [XmlElement("SequenceLabelColorString")]
        [DefaultValue("Black")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string SequenceLabelColorString
        {
            get
            {
                return _ColorToString(_sequenceLabelColor);
            }

            set
            {
                _sequenceLabelColor = _StringToColor(value);
            }
        }

        /// <summary>
        /// The three chain colors are stored under element names that match their property names
        /// without the "String" suffix.
        /// </summary>
        [Browsable(false)]
        [XmlElement("ChainColor")]
        [DefaultValue("LightGreen")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ChainColorString
        {
            get
            {
                return _ColorToString(_chainColor);
            }

            set
            {
                _chainColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("ChainAlternateColor")]
        [DefaultValue("LightBlue")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ChainAlternateColorString
        {
            get
            {
                return _ColorToString(_chainAlternateColor);
            }

            set
            {
                _chainAlternateColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("ChainAdditionalColor")]
        [DefaultValue("Wheat")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ChainAdditionalColorString
        {
            get
            {
                return _ColorToString(_chainAdditionalColor);
            }

            set
            {
                _chainAdditionalColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("ModifiedSequenceColor")]
        [DefaultValue("Red")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ModifiedSequenceColorString
        {
            get
            {
                return _ColorToString(_modifiedColor);
            }

            set
            {
                _modifiedColor = _StringToColor(value);
            }
        }

        /// <summary>
        /// The public and XML names say "MutatedSequence" but read and write the _variantLabelColor
        /// field. A field can be renamed freely, but the element name is what existing files
        /// contain.
        /// </summary>
        [Browsable(false)]
        [XmlElement("MutatedSequenceLabelColor")]
        [DefaultValue("White")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string MutatedSequenceLabelColorString
        {
            get
            {
                return _ColorToString(_variantLabelColor);
            }

            set
            {
                _variantLabelColor = _StringToColor(value);
            }
        }

        /// <summary>
        /// This property stores _variantColor, the background color behind variant sequence labels,
        /// under the MutatedSequenceBackColor element.
        /// </summary>
        [Browsable(false)]
        [XmlElement("MutatedSequenceBackColor")]
        [DefaultValue("Blue")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string MutatedSequenceBackColorString
        {
            get
            {
                return _ColorToString(_variantColor);
            }

            set
            {
                _variantColor = _StringToColor(value);
            }
        }

        /// <summary>
        /// The disulfide and crosslink colors use the same conversion path. A string the converter
        /// cannot parse is handled by the converter itself, with no check in this file.
        /// </summary>
        [Browsable(false)]
        [XmlElement("DisulfideBondColor")]
        [DefaultValue("Red")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string DisulfideBondColorString
        {
            get
            {
                return _ColorToString(_disulfideBondColor);
            }
            set
            {
                _disulfideBondColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("CrosslinkLactamColor")]
        [DefaultValue("Blue")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string CrosslinkLactamColorString
        {
            get
            {
                return _ColorToString(_crosslinkLactamColor);
            }
            set
            {
                _crosslinkLactamColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("CrosslinkDefaultColor")]
        [DefaultValue("Black")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string CrosslinkDefaultColorString
        {
            get
            {
                return _ColorToString(_crosslinkDefaultColor);
            }
            set
            {
                _crosslinkDefaultColor = _StringToColor(value);
            }
        }

        [Browsable(false)]
        [XmlElement("CrosslinkLactoneColor")]
        [DefaultValue("Green")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string CrosslinkLactoneColorString
        {
            get
            {
                return _ColorToString(_crosslinkLactoneColor);
            }
            set
            {
                _crosslinkLactoneColor = _StringToColor(value);
            }
        }

        /// <summary>
        /// The Markush substituent numbers 1 to 4 map to _oneToAnyColor1 to _oneToAnyColor4 in
        /// order. Keep the numbering aligned if a fifth color is added.
        /// </summary>
        [Browsable(false)]
        [XmlElement("ColorForMarkushSubstituent1")]
        [DefaultValue("Red")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ColorForMarkushSubstituent1String
        {
            get
            {
                return _ColorToString(_oneToAnyColor1);
            }
            set
            {
                _oneToAnyColor1 = _StringToColor(value);
            }
        }
        [Browsable(false)]
        [XmlElement("ColorForMarkushSubstituent2")]
        [DefaultValue("Blue")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ColorForMarkushSubstituent2String
        {
            get
            {
                return _ColorToString(_oneToAnyColor2);
            }
            set
            {
                _oneToAnyColor2 = _StringToColor(value);
            }
        }
        [Browsable(false)]
        [XmlElement("ColorForMarkushSubstituent3")]
        [DefaultValue("Green")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ColorForMarkushSubstituent3String
        {
            get
            {
                return _ColorToString(_oneToAnyColor3);
            }
            set
            {
                _oneToAnyColor3 = _StringToColor(value);
            }
        }
        [Browsable(false)]
        [XmlElement("ColorForMarkushSubstituent4")]
        [DefaultValue("Orange")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ColorForMarkushSubstituent4String
        {
            get
            {
                return _ColorToString(_oneToAnyColor4);
            }
            set
            {
                _oneToAnyColor4 = _StringToColor(value);
            }
        }

        /// <summary>
        /// This uses the Font converter with the invariant culture, so the family name, size and
        /// style are written in a form that does not depend on locale.
        /// </summary>
        private string _FontToString(System.Drawing.Font font)
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font)).ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, font);
        }

        /// <summary>
        /// Each call creates a new Font object. The caller owns it and should dispose of whatever
        /// Font it replaces.
        /// </summary>
        private System.Drawing.Font _StringToFont(string fontString)
        {
            return (System.Drawing.Font)System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, fontString);
        }

        /// <summary>
        /// Every field initializer above has already run by the time InitializeComponent creates
        /// the component container.
        /// </summary>
        public DisplayPreferences()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #region "WB Additions"
        /// <summary>
        /// This is the only property in this file whose setter changes state outside the instance.
        /// The chosen mode is pushed into DrawUtil's static Encoding.
        /// </summary>
        [Description("Which encoding to use when reading and writing Sketch files. Default: Local encoding")]
        [DefaultValue(SketchStringEncodingMode.Local)]
        public SketchStringEncodingMode SketchStringEncoding
        {
            get
            {
                return _sketchStringEncoding;
            }
            set
            {
                // Assigning the current value returns early, so it neither touches DrawUtil nor
                // raises the change event.
                if (_sketchStringEncoding != value)
                {
                    // The field is stored before the switch because the switch reads the field,
                    // not the value.
                    _sketchStringEncoding = value;

                    switch (_sketchStringEncoding)
                    {
                        // The default label sits with the Local case, so an enum value outside the
                        // four named modes, for example an integer cast, falls back to the local
                        // encoding.
                        default:
                        case SketchStringEncodingMode.Local:
                            // DrawUtil.Encoding is static, so this setting applies to every reader
                            // and writer of sketch strings, not just this instance. If several
                            // preference objects set it, the last assignment wins.
                            DrawUtil.Encoding = DrawUtil.LocalEncoding;
                            break;
                        case SketchStringEncodingMode.S_Jis:
                            DrawUtil.Encoding = DrawUtil.SJisEncoding;
                            break;
                        case SketchStringEncodingMode.Utf8:
                            DrawUtil.Encoding = DrawUtil.UTF8Encoding;
                            break;
                        case SketchStringEncodingMode.Windows_1252:
                            DrawUtil.Encoding = DrawUtil.Windows1252Encoding;
                            break;
                    }
                    // The event fires only after the shared encoding has been switched, so
                    // listeners that reread sketch data see the new encoding.
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("Whether the text should be placed in clipboard when using Structure to Text, such as SMILES or IUPAC name")]
        [DefaultValue(true)]
        public bool CopyToClipboardOnStructureToText
        {
            get
            {
                return _copyToClipboardOnStructureToText;
            }
            set
            {
                // This follows the same pattern as the other properties in this region: store the
                // value and raise the event only when it differs, so repeated assignments of the
                // same value stay silent.
                if (_copyToClipboardOnStructureToText != value)
                {
                    _copyToClipboardOnStructureToText = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("InChI: include AuxInfo in InChI string")]
        [DefaultValue(false)]
        public bool InChiIncludeAuxInfoInInChIString
        {
            get
            {
                return _InChiIncludeAuxInfoInInChIString;
            }
            set
            {
                // The backing field for this flag is declared outside this part of the class, and
                // its starting value is set there.
                if (value != _InChiIncludeAuxInfoInInChIString)
                {
                    _InChiIncludeAuxInfoInInChIString = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// The escaped quotes in the Description attribute appear as literal quote marks in
        /// property-grid help text.
        /// </summary>
        [Description("InChI: include \"InChI = \" in InChI string")]
        [DefaultValue(true)]
        public bool InChiIncludeInChiInEqualsInInChIString
        {
            get
            {
                return _InChiIncludeInChiInEqualsInInChIString;
            }
            set
            {
                if (value != _InChiIncludeInChiInEqualsInInChIString)
                {
                    _InChiIncludeInChiInEqualsInInChIString = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("InChI: perform key search mode")]
        [DefaultValue(InChIPerformKeySearchMode.Full)]
        public InChIPerformKeySearchMode InChiPerformInChIKeySearch
        {
            get
            {
                return _InChiPerformInChIKeySearch;
            }
            set
            {
                // An enum value outside the declared names is stored as given, because there is no
                // range check.
                if (value != _InChiPerformInChIKeySearch)
                {
                    _InChiPerformInChIKeySearch = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("InChI: search url")]
        [DefaultValue("http://www.chemspider.com/Search.aspx?q=%INCHI%")]
        public string InChISearchURL
        {
            get
            {
                return _InChISearchURL;
            }
            set
            {
                // The string != operator compares by value with ordinal equality. Assigning null
                // stores null and raises the event whenever the current URL is not null.
                if (value != _InChISearchURL)
                {
                    _InChISearchURL = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        #endregion
    }
}
