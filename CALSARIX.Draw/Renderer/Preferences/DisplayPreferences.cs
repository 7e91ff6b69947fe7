/*
 * Stores the renderer's display and editing preferences as properties of a partial class that the
 * property grid, the XmlSerializer and COM clients can all reach. Most setters store a value only
 * when it differs and then raise PropertiesChangedEvent, which EnablePropertiesChangedEvent can
 * mute; a few also raise KnownPropertiesChangedEvent with the PropertyInfo of the changed
 * property. Each arrow dimension is held twice, as a number in points and as a NumberUnit, and the
 * setter of each form updates the other. Some values get a second, text-based property for XML,
 * such as the atom-atom mapping mode and the hydrogen-bond dash patterns. CopyTo copies writable
 * properties by reflection while the target's events are muted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Interfaces;
using Drawing = System.Drawing;

using CALSARIX.Draw.Renderer.Preferences.TypeEditors;

namespace CALSARIX.Draw.Renderer.Preferences
{
	[Guid("02C2AA97-7360-426d-AB10-3B89E8D004B3")]
	[ComVisible(true)]
	[ToolboxItem(false)]
	[TypeConverter(typeof(PreferenceConverter))]
	[TypeDescriptionProvider(typeof(PreferencesTypeDescriptionProvider))]
	public partial class DisplayPreferences : IPreferences
    {
        /// <summary>
        /// Kept out of the property grid, editor completion and XML output, so it is never written
        /// to or read from saved preferences.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public IDictionary PreferencesUIOverrides;

        private const double DEFAULT_LABELSIZE = 0.45;
        private const double MIN_DASHSPACING = 0.01;

        /// <summary>
        /// Hidden from the grid and from XML like PreferencesUIOverrides, so its value lasts only
        /// for the life of this instance.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public bool ForceColorFont;

        private bool _carbonLabelDisplay;
        private string _paper_kind;
        private string _paper_orientation;
        private System.Drawing.Printing.Margins _paperMargins;
        private bool _dataSGroupAutoLayout;
        private StereoLabelsDisplayMode _displayChiralStereoLabels;
        private bool _alwaysExplicitPolymerRepeatPattern;
        private bool _autoFadeStereoLabelText;
        private bool _displayMeasuredValueFor3D;
        private string _defaultDistanceRange;
        private double _defaultDistanceRangeVal;
        private bool _isDistanceRangePercentage;
        private string _defaultAngleRange;
        private double _defaultAngleRangeVal;
        private bool _isAngleRangePercentage;
        private string _defaultRMSRange;
        private bool _isRMSRangePercentage;
        private bool _drawChiralLabel;
        private HydrogenDisplayMode _hydrogenDisplayMode;
        private bool _promptInvalidValence;
        private HapticBondStyleMode _hapticBondStyle;
        private PiBondRenderingMode _piBondRendering;
        private bool _showAbbrevIndicator;
        private bool _rsDisplay;
        private bool _mpDisplay;
        private bool _ezDisplay;
        private bool _convertRingBondIntoOneToMany;
        private bool _showSequenceBond;
        private bool _showSequenceWrappingBond;
        private bool _temporaryTurnOffSequenceView;
        private bool _hasCIPtimeout;

        /// <summary>
        /// Bounds for a standard bond length in centimetres, from 0.02 cm to 25 cm in 0.01 cm
        /// steps. The bounds are hidden from editor completion but the step is not.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const double STD_BOND_LEN_MIN_CM = 0.02;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const double STD_BOND_LEN_MAX_CM = 25d;
        public const double STD_BOND_LEN_CM_STEP = 0.01;

        private StereoChemistryModeEnum _stereoChemistryMode;
        private bool _autoResetToSelectTool;
        private bool _renderingForSequences;
        private InternalTerminalGroupDisplay _displayTerminalGroup;
        private bool _displaySulfurInCysSequence;
        private bool _displayInternalLeavingGroup;
        private bool _threeLetterPeptideDisplay;
        private DefaultFileFormatMode _defaultFileFormat;
        private bool colorAtomsByTypeInSketch;
        private bool _AutoResetAtomToolStripToCOnToolExit;
        private bool _ignoreCaretOnAbbreviationName;
        private AbbreviationDisplayMode _abbreviationDisplay;
        private double _atomHighlightDotWidth;
        private TemplateEditorInvokingGestures _templateEditorInvokingGesture;
        private bool _showVersion;
        private bool _ExtendCanvasStatus;
        private bool _SupportCentralizedLibrary;
        private ScaleType scaleFit;
        private bool _displayHELMMonomers;
        private bool _showPrintCanvas;
        private SketchStringEncodingMode _sketchStringEncoding;
        private bool _InChiIncludeAuxInfoInInChIString;
        private const string inchidefaultsearchurl = "http://www.chemspider.com/Search.aspx?q=%INCHI%";
        private System.ComponentModel.Container components;
        private bool _textControlResetAttributesInNewControl;
        private bool _resetToDefaultToolAfterUsingAnotherTool;

        #region Preference Value Properties (Global)

        #region Preference Events

        /// <summary>Notifies listeners that any property has changed</summary>
        public event EventHandler PropertiesChangedEvent;

        /// <summary>Raises the PropertiesChanged event.</summary>
        protected void RaisePropertiesChangedEvent()
        {
            // Needs both a subscriber and the enable flag. While the flag is off, changes are
            // dropped rather than queued. EnablePropertiesChangedEvent(true) then sends one event
            // to cover them.
            if (PropertiesChangedEvent != null && _propertiesChangedEventEnabled)
            {
                PropertiesChangedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises PropertiesChangedEvent without changing any value, so listeners can be made to
        /// refresh. It still obeys the enable flag.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Touch()
        {
            RaisePropertiesChangedEvent();
        }


        /// <summary>Enables or disables PropertiesChangedEvent</summary>
        public void EnablePropertiesChangedEvent(bool isEnabled)
        {
            // raise is true only when the flag goes from off to on. Disabling and then enabling
            // gives one event. Enabling while already enabled gives none, so repeated calls don't
            // cause extra notifications.
            bool raise = !_propertiesChangedEventEnabled & isEnabled;
            _propertiesChangedEventEnabled = isEnabled;

            if (raise) RaisePropertiesChangedEvent();

        }

        /// <summary>
        /// This is for notifying a listener that a preference is changed
        /// with property name and old volue only when the property name is known.
        /// </summary>
        public event PropertyEventHandler KnownPropertiesChangedEvent;

        /// <summary>
        /// This event is not gated by _propertiesChangedEventEnabled, so it still fires while the
        /// general event is muted, including during CopyTo.
        /// </summary>
        protected void RaiseKnownPropertiesChangedEvent(PropertyInfo pInfo, object oldValue)
        {
            if (KnownPropertiesChangedEvent != null)
            {
                KnownPropertiesChangedEvent(this, new PropertyEventArgs(pInfo, oldValue));
            }
        }

        /// <summary>
        /// Passes null as the old value. Every call to KnownPropertiesChangedEvent in this class
        /// goes through this overload, so its listeners never receive an old value from here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected void RaiseKnownPropertiesChangedEvent(PropertyInfo pInfo)
        {
            RaiseKnownPropertiesChangedEvent(pInfo, null);
        }

        #endregion

        #region Public

        /// <summary>Copies all values from one IPreferences instance to another.</summary>
        public virtual void CopyTo(DisplayPreferences target)
        {
            // Mutes the target's PropertiesChangedEvent so each property assignment below doesn't
            // notify on its own. Because the target is then disabled, the enable call at the end
            // always counts as an off-to-on change and raises one event. It also leaves the target
            // enabled even if it was muted before the copy.
            target.EnablePropertiesChangedEvent(false);

            // Skips read-only properties such as ImageDPIValue, properties declared on other
            // types, and StandardBondLength. Both forms of paired values (the point number and the
            // NumberUnit, or an enum and its string form) are writable, so both are assigned.
            // Reference values such as AtomColors and the dash arrays are handed over by their
            // setters as the same instance, so source and target share them afterwards.
            foreach (PropertyInfo info in typeof(DisplayPreferences).GetProperties())
            {
                if (info.CanWrite && !info.Name.Equals("StandardBondLength") && info.DeclaringType == typeof(DisplayPreferences))
                {
                    object val = info.GetValue(this, null);
                    info.SetValue(target, val, null);
                }
            }
            // These two path properties are set outside the reflection loop.
            target.PreferencesPathString = PreferencesPathString;
            target.ApplicationDataPathString = ApplicationDataPathString;

            target.EnablePropertiesChangedEvent(true);
        }

        #endregion

        private bool _emitGroup4TIFFiles = false;
        /// <summary>Specifies whether to encode Tif files as black and white
        /// 300 dpi with group 4 compression.  Default: false</summary>
        [Description("Specifies whether to encode Tif files as black and white 300 dpi with group 4 compression. Default: false")]
        [DefaultValue(false)]
        public bool EmitGroup4TIFFiles
        {
            get
            {
                return _emitGroup4TIFFiles;
            }
            set
            {
                // Assigning the current value again leaves the field alone and raises no event.
                // The simple boolean and enum preferences below follow the same rule.
                if (_emitGroup4TIFFiles != value)
                {
                    _emitGroup4TIFFiles = value; RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>Specifies the image resolution 300, 400, or 600 dpi respectively.  Default: 96</summary>
        [Browsable(false)]
        public float ImageDPIValue
        {
            get
            {
                // Casts the ImageDPI enum to its underlying integer and widens it to float, so the
                // result is that member's numeric value.
                return (int)ImageDPI;
            }
        }

        /// <summary>Specifies whether to save images at 300 or 600 DPI resolution instead of
        /// screen resolution (usually 96 DPI).  Default: 96</summary>
        [Description("Specifies whether to save images at 300 or 600 DPI resolution instead of " +
            "screen resolution (usually 96 DPI). Default: 96")]
        [DefaultValue(ImageDPI.Default)]
        public ImageDPI ImageDPI
        {
            // Backs the ImageDPI value; DefaultValue(ImageDPI.Default) keeps the default out of
            // serialized output and out of bold in the grid.
            get { return _ImageDPI; }
            set { if (_ImageDPI != value) { _ImageDPI = value; RaisePropertiesChangedEvent(); } }
        }

        private bool _SproutBondsAtStandardBondLength = false;

        /// <summary>Whether to sprout new bonds at an atom site with standard bond length.  If Off, it is
        /// the length of the most bonds at that atom or, if all bonds have different lengths, the length of
        /// the longest bond.
        /// If the atom has no bonds, the length is standard bond length.  If On, the length
        /// of the new bond is the standard bond length.  Default: Off.</summary>
        [Description("Whether to sprout new bonds at an atom site with standard bond length. If Off, it is" +
            " the length of the most bonds at that atom or, if all bonds have different lengths, the length of" +
            " the longest bond." +
            " If the atom has no bonds, the length is standard bond length. If On, the length" +
            " of the new bond is the standard bond length. Default: Off.")]
        [DefaultValue(false)]
        public bool SproutBondsAtStandardBondLength
        {
            get
            {
                return _SproutBondsAtStandardBondLength;
            }
            set
            {
                if (_SproutBondsAtStandardBondLength != value)
                {
                    _SproutBondsAtStandardBondLength = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        private bool _renumberSequenceOnCrosslinking = false;

        /// <summary>Whether to renumber sequence on crosslinking.  If On, Draw will renumber sequence ID to avoid redundant sequence ID within connected sequence.
        /// Default: Off.</summary>
        [Description("Whether to renumber sequence on crosslinking. If On, Draw will renumber sequence ID to avoid redundant sequence ID within connected sequence. Default: Off.")]
        [DefaultValue(false)]
        public bool RenumberSequenceOnCrosslinking
        {
            get
            {
                return _renumberSequenceOnCrosslinking;
            }
            set
            {
                if (_renumberSequenceOnCrosslinking != value)
                {
                    _renumberSequenceOnCrosslinking = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        private bool _aromaticRingCircles = false;
        /// <summary>Ring with inscribed circle if true or conjugated double bonds if false.  Default: false</summary>
        [Description("Ring with inscribed circle if true or conjugated double bonds if false. Default: false")]
        [DefaultValue(false)]
        public bool AromaticRingCircles
        {
            get { return _aromaticRingCircles; }
            set { if (_aromaticRingCircles != value) { _aromaticRingCircles = value; RaisePropertiesChangedEvent(); } }
        }


        private AttachmentPointShape _attachmentPointShape = AttachmentPointShape.Circle;
        /// <summary>Shape to use to draw the Attachment point.  Default: Circle</summary>
        [Description("Shape to use to draw the Attachment point. Default: Circle")]
        [DefaultValue(AttachmentPointShape.Circle)]
        public AttachmentPointShape AttachmentPointShape
        {
            get { return _attachmentPointShape; }
            set { if (_attachmentPointShape != value) { _attachmentPointShape = value; RaisePropertiesChangedEvent(); } }
        }

        #region Arrow Properties

        #region Static

        /// <summary>
        /// the unit only used for serialization and deserialization
        /// </summary>
        internal static Units ArrowSizeTypeToUnits(ChemGraphicsObject.ArrowSizeType t)
        {
            // Maps arrow size types to units for serialization. Default, Points and any unlisted
            // value all become Point, so Default does not survive a round trip and comes back as
            // Points.
            switch (t)
            {
                case ChemGraphicsObject.ArrowSizeType.Centimeters: return Units.Cm;
                case ChemGraphicsObject.ArrowSizeType.Inches: return Units.Inch;
                case ChemGraphicsObject.ArrowSizeType.Default: case ChemGraphicsObject.ArrowSizeType.Points: default: return Units.Point;
            }
        }

        /// <summary>
        /// Inverse of ArrowSizeTypeToUnits. Cm and Inch map to their arrow size types. Decipoint
        /// has no arrow size type and throws ArgumentException. Empty and any unlisted unit fall
        /// back to Points. For example, Cm becomes Centimeters, which maps back to Cm.
        /// </summary>
        internal static ChemGraphicsObject.ArrowSizeType UnitsToArrowSizeType(Units u)
        {
            switch (u)
            {
                case Units.Cm: return ChemGraphicsObject.ArrowSizeType.Centimeters;
                case Units.Decipoint: throw new ArgumentException("invalid argument: no Decipoint");
                case Units.Inch: return ChemGraphicsObject.ArrowSizeType.Inches;
                case Units.Point: case Units.Empty: default: return ChemGraphicsObject.ArrowSizeType.Points;
            }
        }

        #endregion

        #region arrowHeadWidth

        /// <summary>
        /// " arrow head width in point.  Default: 5 pt"
        /// </summary >
        [Description(" arrow head width in point. Default: 5 pt")]
        public double ArrowHeadWidth
        {
            get { return _ArrowHeadWidth; }
            set
            {
                // Exact double comparison, so only a value that really differs updates the field
                // and raises events.
                if (_ArrowHeadWidth != value)
                {
                    _ArrowHeadWidth = value;

                    // Writes the point value back into the held NumberUnit, with unit Point, so
                    // ArrowHeadWidthWithUnit reports the same size as this property.
                    var temp = _ArrowHeadWidthWithUnit;
                    temp.Number = value;
                    temp.Unit = Units.Point;
                    _ArrowHeadWidthWithUnit = temp;

                    // Raises the general event first and then the named event. The named event
                    // fires even while the general one is muted.
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ArrowHeadWidth"));
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowHeadWidth()
        {
            // Found by name (ShouldSerialize plus the property name) by the property grid and by
            // XmlSerializer. The value is written, and shown bold, only when it differs from the
            // default width in points.
            return _ArrowHeadWidth != defaultArrowHeadWidthWithUnit.NumberInPoint;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowHeadWidth()
        {
            // Writes the field directly, so no change events are raised. The NumberUnit form is
            // reset separately by ResetArrowHeadWidthWithUnit.
            _ArrowHeadWidth = defaultArrowHeadWidthWithUnit.NumberInPoint;
        }

        /// <summary>
        /// Arrow Head Width in cm, inch, or point.  First part is value.  Second part is unit.  Default: 5 pt
        /// </summary >
        [Editor(typeof(NumberUnitEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Arrow Head Width in cm, inch, or point. Default: 5 pt")]
        public NumberUnit ArrowHeadWidthWithUnit
        {
            get { return _ArrowHeadWidthWithUnit; }
            set
            {
                // A null value, an equal value, or a number of zero or less is silently ignored
                // rather than rejected.
                if (value != null && !value.Equals(_ArrowHeadWidthWithUnit) && value.Number > 0)
                {
                    // Copies into the NumberUnit this instance already holds instead of keeping
                    // the caller's object, so later changes the caller makes to value don't reach
                    // these preferences.
                    value.CopyTo(_ArrowHeadWidthWithUnit);
                    // Converts to points and goes through ArrowHeadWidth. That setter does the
                    // event raising, and it does nothing if the point size is unchanged.
                    ArrowHeadWidth = value.NumberInPoint;//this triggers the above.
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowHeadWidthWithUnit()
        {
            // Compares the whole NumberUnit with the default through Equals, so whether a value
            // differs from the default depends on that class's definition of equality.
            return !defaultArrowHeadWidthWithUnit.Equals(_ArrowHeadWidthWithUnit);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowHeadWidthWithUnit()
        {
            // Copies the default into the held object without raising events and without touching
            // the point-valued ArrowHeadWidth field.
            defaultArrowHeadWidthWithUnit.CopyTo(_ArrowHeadWidthWithUnit);
        }

        #endregion
        #region arrowHeadLength

        /// <summary>
        /// " arrow head Length in point.  Default: 10 pt"
        /// </summary >
        [Description(" arrow head Length in point. Default: 10 pt")]
        public double ArrowHeadLength
        {
            get { return _ArrowHeadLength; }
            set
            {
                // Same scheme as ArrowHeadWidth: store the point value, mirror it into the
                // NumberUnit with unit Point, then raise both events.
                if (_ArrowHeadLength != value)
                {
                    _ArrowHeadLength = value;

                    var temp = _ArrowHeadLengthWithUnit;
                    temp.Number = value;
                    temp.Unit = Units.Point;
                    _ArrowHeadLengthWithUnit = temp;

                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ArrowHeadLength"));
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowHeadLength()
        {
            // Written to XML and shown bold in the grid only when the length differs from the
            // default in points.
            return _ArrowHeadLength != defaultArrowHeadLengthWithUnit.NumberInPoint;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowHeadLength()
        {
            // Sets the field directly, with no events and no change to ArrowHeadLengthWithUnit.
            _ArrowHeadLength = defaultArrowHeadLengthWithUnit.NumberInPoint;
        }

        /// <summary>
        /// Arrow Head Length in cm, inch, or point.  First part is value.  Second part is unit.  Default: 10 pt
        /// </summary >
        [Editor(typeof(NumberUnitEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Arrow Head Length in cm, inch, or point. Default: 10 pt")]
        public NumberUnit ArrowHeadLengthWithUnit
        {
            get { return _ArrowHeadLengthWithUnit; }
            set
            {
                // Null, unchanged or non-positive values are ignored.
                if (value != null && !value.Equals(_ArrowHeadLengthWithUnit) && value.Number > 0)
                {
                    value.CopyTo(_ArrowHeadLengthWithUnit);
                    // Routes through ArrowHeadLength, so events are raised only if the size in
                    // points actually changed.
                    ArrowHeadLength = value.NumberInPoint;//triggers the above
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowHeadLengthWithUnit()
        {
            // Tests the whole NumberUnit against the default through its Equals.
            return !defaultArrowHeadLengthWithUnit.Equals(_ArrowHeadLengthWithUnit);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowHeadLengthWithUnit()
        {
            // Restores the default into the existing NumberUnit instance. No events are raised.
            defaultArrowHeadLengthWithUnit.CopyTo(_ArrowHeadLengthWithUnit);
        }

        #endregion
        #region arrowShaftThickness

        /// <summary>
        /// " thickness of arrow shaft in point.  Default: 1 pt"
        /// </summary >
        [Description("thickness of arrow shaft in cm, inch or point. Default: 1.0 pt")]
        public double ArrowShaftThickness
        {
            get { return _arrowShaftThickness; }
            set
            {
                if (_arrowShaftThickness != value)
                {
                    _arrowShaftThickness = value;

                    // Compares with the held NumberUnit's size in points. The NumberUnit is
                    // rewritten only when they differ, so a call coming from
                    // ArrowShaftThicknessWithUnit, which has already copied the same value in,
                    // keeps the value exactly as given.
                    var before = _arrowShaftThicknessWithUnit.NumberInPoint;
                    if (value != before)
                    {
                        _arrowShaftThicknessWithUnit.SetValueInObjectUnit(value / 24);
                    }

                    // Both events follow, so listeners see the new value in either form.
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ArrowShaftThickness"));
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowShaftThickness()
        {
            // Written to XML only when the thickness differs from the default in points.
            return _arrowShaftThickness != defaultArrowShaftThicknessWithUnit.NumberInPoint;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowShaftThickness()
        {
            // Sets the field directly, with no events and no change to the NumberUnit form.
            _arrowShaftThickness = defaultArrowShaftThicknessWithUnit.NumberInPoint;
        }

        /// <summary>
        /// Arrow shaft thickness in cm, inch, or point.  First part is value.  Second part is unit.  Default: 1 pt
        /// </summary >
        [Editor(typeof(NumberUnitEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Arrow shaft thickness in cm, inch, or point. Default: 1.0 pt")]
        [DefaultValue(typeof(NumberUnit), "1.0 pt")]
        public NumberUnit ArrowShaftThicknessWithUnit
        {
            get { return _arrowShaftThicknessWithUnit; }
            set
            {
                // Unlike the other arrow setters, this one throws instead of ignoring bad input.
                // Null, a number of zero or less, or more than 72 points is rejected; for example
                // 0 pt and 80 pt both throw. A failing assignment during CopyTo would stop the
                // copy partway.
                if (value == null || value.Number <= 0 || value.NumberInPoint > 72)
                {
                    throw new ArgumentException("arrow shaft thickness must be greater than 0 and less than 72 points.");
                }

                // An equal value is accepted without raising anything.
                if (!value.Equals(_arrowShaftThicknessWithUnit))
                {
                    value.CopyTo(_arrowShaftThicknessWithUnit);
                    ArrowShaftThickness = value.NumberInPoint;//triggers the above.
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowShaftThicknessWithUnit()
        {
            // Decides whether the grid and XmlSerializer treat the thickness as changed from its
            // default.
            return !_arrowShaftThicknessWithUnit.Equals(defaultArrowShaftThicknessWithUnit);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowShaftThicknessWithUnit()
        {
            // Restores the default into the held NumberUnit without events and leaves the
            // point-valued field as it was.
            defaultArrowShaftThicknessWithUnit.CopyTo(_arrowShaftThicknessWithUnit);
        }

        #endregion
        #region ArrowDoubleShaftSpacing

        /// <summary>
        /// " Space between the two lines of the arrow shaft in Points. Default: 5 pt"
        /// </summary >
        [Description("Space between the two lines of the arrow shaft in Points. Default: 5 pt")]
        public double ArrowDoubleShaftSpacing
        {
            get { return _ArrowDoubleShaftSpacing; }
            set
            {
                // Same pattern as the head width: update the field, mirror into the NumberUnit in
                // points, then raise both events.
                if (_ArrowDoubleShaftSpacing != value)
                {
                    _ArrowDoubleShaftSpacing = value;

                    var temp = _ArrowDoubleShaftSpacingWithUnit;
                    temp.Number = value;
                    temp.Unit = Units.Point;
                    _ArrowDoubleShaftSpacingWithUnit = temp;

                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ArrowDoubleShaftSpacing"));
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowDoubleShaftSpacing()
        {
            // Written out only when the spacing in points differs from the default.
            return _ArrowDoubleShaftSpacing != defaultArrowDoubleShaftSpacingWithUnit.NumberInPoint;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowDoubleShaftSpacing()
        {
            // Sets the field directly, with no events and no change to the NumberUnit form.
            _ArrowDoubleShaftSpacing = defaultArrowDoubleShaftSpacingWithUnit.NumberInPoint;
        }

        /// <summary>
        /// Space between the two arrow shaft lines in cm, inch, or point.  First part is value.  Second part is unit.  Default: 5 pt
        /// </summary >
        [Editor(typeof(NumberUnitEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Arrow Head DoubleShaftSpacing in cm, inch, or point. Default: 5 pt")]
        public NumberUnit ArrowDoubleShaftSpacingWithUnit
        {
            get { return _ArrowDoubleShaftSpacingWithUnit; }
            set
            {
                // Null, equal or non-positive spacings are ignored.
                if (value != null && !value.Equals(_ArrowDoubleShaftSpacingWithUnit) && value.Number > 0)
                {
                    value.CopyTo(_ArrowDoubleShaftSpacingWithUnit);
                    // Routes through ArrowDoubleShaftSpacing so events come from one place.
                    ArrowDoubleShaftSpacing = value.NumberInPoint;//this triggers the above.
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeArrowDoubleShaftSpacingWithUnit()
        {
            // Decides whether the grid and XmlSerializer treat the spacing as changed from its
            // default.
            return !defaultArrowDoubleShaftSpacingWithUnit.Equals(_ArrowDoubleShaftSpacingWithUnit);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetArrowDoubleShaftSpacingWithUnit()
        {
            // Copies the default into the existing instance without events.
            defaultArrowDoubleShaftSpacingWithUnit.CopyTo(_ArrowDoubleShaftSpacingWithUnit);
        }

        #endregion

        #endregion

        #region aromaticRingSize

        /// <summary>Ratio of the radius of the inscribed circle to that of the outer hexagon.  Default: 0.7</summary>
        [Description("Ratio of the radius of the inscribed circle to that of the outer hexagon. Default: 0.7")]
        [DefaultValue(0.7)]
        public double AromaticRingSize
        {
            get { return _aromaticRingSize; }
            set { if (_aromaticRingSize != value) { _aromaticRingSize = value; RaisePropertiesChangedEvent(); } }
        }

        #endregion
        #region Atom Atom Mapping Number
        /// <summary>
        /// Holds the atom-atom mapping mode. XML stores it through AtomAtomMappingDisplayString as
        /// readable text, not as this enum.
        /// </summary>
        private AtomAtomMappingDisplayMode _atomAtomMappingDisplay = AtomAtomMappingDisplayMode.Off;

        /// <summary>Displays atom-atom mapping numbers on the reaction if On.  Default: Off</summary>
        [Description("Displays atom-atom mapping numbers on the reaction if On. Default: Off")]
        [DefaultValue(AtomAtomMappingDisplayMode.Off)]
        [XmlIgnore]
        public AtomAtomMappingDisplayMode AtomAtomDisplayMode
        {
            // XmlIgnore keeps the enum out of XML, because the string form below carries it.
            get { return _atomAtomMappingDisplay; }
            set { if (_atomAtomMappingDisplay != value) { _atomAtomMappingDisplay = value; RaisePropertiesChangedEvent(); } }
        }

        /// <summary>Hide Atom Atom display mode from Draw</summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Display Atom Number")]
        [DefaultValue(false)]
        [XmlIgnore]
        public bool DisplayAtomNumber
        {
            // Hidden from the grid and from XML, so this flag is neither shown nor saved.
            get { return _DisplayAtomNumber; }
            set
            {
                if (_DisplayAtomNumber != value)
                {
                    _DisplayAtomNumber = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        private bool _DisplayAtomNumber = false;

        /// <summary>Displays atom-atom mapping numbers on the reaction if true.  See AtomAtomDisplayMode</summary>
        [Description("See AtomAtomDisplayMode")]
        [XmlIgnore]
        public bool AtomAtomMappingDisplay
        {
            // Boolean view of the mode. It reads true for both On and SolelyAtReactionCenter.
            // Writing true always selects On, so reading true from SolelyAtReactionCenter and
            // writing it back changes the mode to On.
            get { return AtomAtomDisplayMode != AtomAtomMappingDisplayMode.Off; }
            set { AtomAtomDisplayMode = value ? AtomAtomMappingDisplayMode.On : AtomAtomMappingDisplayMode.Off; }
        }
        /// <summary>
        /// Turns a mode into the text stored in XML. A value outside the three listed members gives
        /// an empty string.
        /// </summary>
        private string _AtomAtomModeToString(AtomAtomMappingDisplayMode mode)
        {
            string modeString = string.Empty;

            switch (mode)
            {
                case AtomAtomMappingDisplayMode.Off:
                    modeString = "Off";
                    break;
                case AtomAtomMappingDisplayMode.On:
                    modeString = "On";
                    break;
                case AtomAtomMappingDisplayMode.SolelyAtReactionCenter:
                    modeString = "Solely at reaction center";
                    break;
            }

            return modeString;
        }
        /// <summary>
        /// Culture-aware, case-insensitive match. "on" gives On, and "Off", empty or any unknown
        /// text gives Off. A null string throws NullReferenceException, because Equals is called on
        /// it.
        /// </summary>
        private AtomAtomMappingDisplayMode _StringToAtomAtomMode(string modeString)
        {
            AtomAtomMappingDisplayMode mode = AtomAtomMappingDisplayMode.Off;

            if (modeString.Equals("On", StringComparison.CurrentCultureIgnoreCase))
            {
                mode = AtomAtomMappingDisplayMode.On;
            }
            else if (modeString.Equals("Solely at reaction center",
                StringComparison.CurrentCultureIgnoreCase))
            {
                mode = AtomAtomMappingDisplayMode.SolelyAtReactionCenter;
            }

            return mode;
        }
        #endregion Atom Atom Mapping Number

        #region themodynamically branded coordination bond.

        /// <summary>
        /// Exposes the stored array itself. The setter keeps the caller's array without copying it
        /// and raises no event.
        /// </summary>
        public double[] HBond1DisplayDash
        {
            get { return _HBond1DisplayDash; }
            set { _HBond1DisplayDash = value; }
        }

        public double[] HBond2DisplayDash
        {
            get { return _HBond2DisplayDash; }
            set { _HBond2DisplayDash = value; }
        }
        /// <summary>
        /// Splits on ';' and parses each part with the current culture; for example "1;1" gives {1,
        /// 1}. An empty string yields one empty part, which makes double.Parse throw
        /// FormatException, and null throws NullReferenceException.
        /// </summary>
        private static double[] _StringToArrayOfDoubles(string s)
        {
            string[] stringValues = s.Split(new char[] { ';' });
            double[] rv = new double[stringValues.Length];
            for (int i = 0; i < stringValues.Length; ++i)
            {
                rv[i] = double.Parse(stringValues[i]);
            }
            return rv;
        }

        /// <summary>
        /// Inverse of the parser, using current-culture formatting with ';' between values. For
        /// example {3, 3} gives "3;3" and an empty array gives an empty string.
        /// </summary>
        private static string _ArrayOfDoublesToString(double[] doubles)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < doubles.Length; ++i)
            {
                sb.Append(doubles[i].ToString());
                if (i < doubles.Length - 1)
                {
                    sb.Append(";");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Text form saved to XML under this element name. XmlSerializer leaves the element out
        /// when the text equals the default "1;1".
        /// </summary>
        [DefaultValue("1;1")]
        [XmlElement("HBond1DisplayDashedLine")]
        public string HBond1DisplayDashedLine
        {
            // Builds a new string from the array on every read.
            get { return _ArrayOfDoublesToString(_HBond1DisplayDash); }
            set
            {
                RaisePropertiesChangedEvent();
                _HBond1DisplayDash = _StringToArrayOfDoubles(value);
            }
        }
        [DefaultValue("3;3")]
        [XmlElement("HBond2DisplayDashedLine")]
        public string HBond2DisplayDashedLine
        {
            // Reads through the HBond2DisplayDash property, which returns the same field.
            get { return _ArrayOfDoublesToString(HBond2DisplayDash); }
            set
            {
                RaisePropertiesChangedEvent();
                HBond2DisplayDash = _StringToArrayOfDoubles(value);
            }
        }

        /// <summary>
        /// XmlSerializer writes enum member names, so renaming a member stops older saved
        /// preferences from loading. The explicit numbers fix the values used in integer
        /// conversions.
        /// </summary>
        public enum CoordinationBondDefaultDisplayType
        {
            IONIC = 0,
            MOBILE = 1,
            DATIVE = 2
        };

        /// <summary>
        /// With DefaultValue set to DATIVE, that choice is left out of the XML.
        /// </summary>
        [DefaultValue(CoordinationBondDefaultDisplayType.DATIVE)]
        [XmlElement("CoordinationBondDefaultDisplay")]
        public CoordinationBondDefaultDisplayType CoordinationBondDefaultDisplay
        {
            get { return _CoordinationBondDefaultDisplay; }
            set
            {
                RaisePropertiesChangedEvent();
                _CoordinationBondDefaultDisplay = value;
            }
        }
        #endregion

        #region for serialize as readable string only

        /// <summary>
        /// Text form of the atom-atom mode for XML. Its setter writes the field directly, so
        /// loading a value raises no change event.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue("Off")]
        [XmlElement("AtomAtomMappingDisplay")]
        public string AtomAtomMappingDisplayString
        {
            get { return _AtomAtomModeToString(_atomAtomMappingDisplay); }
            set { _atomAtomMappingDisplay = _StringToAtomAtomMode(value); }
        }

        /// <summary>
        /// Hidden plain string with no change notification.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string AppsNeedingAuxThreading
        {
            get { return _AppsNeedingAuxThreading; }
            set { _AppsNeedingAuxThreading =value; }
        }

        #endregion

        #region Atom Properties: Global

        #region atomChargeDisplay

        /// <summary>Displays the charge value on atoms if true.  Default: true</summary>
        [Description("Displays the charge value on atoms if true. Default: true")]
        [DefaultValue(true)]
        public bool AtomChargeDisplay
        {
            // Raises only the general change event, not the named one.
            get { return _atomChargeDisplay; }
            set { if (_atomChargeDisplay != value) { _atomChargeDisplay = value; RaisePropertiesChangedEvent(); } }
        }


        #endregion

        #region atomColors

        /// <summary>Contains a list of atom symbols and colors for atoms of that type.</summary>
        [XmlElement("AtomColor")]
        public AtomColorList AtomColors
        {
            // XmlElement on a list makes XmlSerializer write each entry as a separate AtomColor
            // element, without a wrapping element. The setter stores the given list itself and
            // raises no event.
            get { return atomColors; }
            set { atomColors = value; }
        }

        /// <summary>Creates an initial list of atom colors.</summary>
        private static AtomColorList CreateInitialAtomcolorList()
        {
            AtomColorList atomColorList = new AtomColorList();
            atomColorList.Add(new AtomColor("C", Color.FromArgb(110, 110, 110)));
            atomColorList.Add(new AtomColor("N", Color.FromArgb(050, 080, 255)));
            atomColorList.Add(new AtomColor("O", Color.FromArgb(240, 010, 010)));
            atomColorList.Add(new AtomColor("P", Color.FromArgb(230, 120, 000)));
            atomColorList.Add(new AtomColor("S", Color.FromArgb(255, 175, 000)));
            atomColorList.Add(new AtomColor("F", Color.FromArgb(140, 210, 075)));
            atomColorList.Add(new AtomColor("Cl", Color.FromArgb(030, 225, 030)));
            atomColorList.Add(new AtomColor("Br", Color.FromArgb(160, 040, 040)));
            atomColorList.Add(new AtomColor("I", Color.FromArgb(150, 000, 150)));
            atomColorList.Add(new AtomColor("B", Color.FromArgb(240, 170, 170)));
            atomColorList.Add(new AtomColor("Se", Color.FromArgb(255, 175, 040)));
            atomColorList.Add(new AtomColor("Cu", Color.FromArgb(200, 130, 060)));
            atomColorList.Add(new AtomColor("Au", Color.FromArgb(240, 200, 030)));
            atomColorList.Add(new AtomColor("Na", Color.FromArgb(160, 080, 220)));
            atomColorList.Add(new AtomColor("K", Color.FromArgb(150, 070, 210)));
            atomColorList.Add(new AtomColor("Li", Color.FromArgb(200, 125, 245)));
            atomColorList.Add(new AtomColor("Mg", Color.FromArgb(135, 250, 000)));
            atomColorList.Add(new AtomColor("Ca", Color.FromArgb(050, 220, 000)));
            atomColorList.Add(new AtomColor("Al", Color.FromArgb(175, 150, 150)));
            atomColorList.Add(new AtomColor("Si", Color.FromArgb(240, 200, 160)));
            atomColorList.Add(new AtomColor("Ag", Color.FromArgb(185, 185, 185)));
            atomColorList.Add(new AtomColor("Cd", Color.FromArgb(250, 210, 140)));
            atomColorList.Add(new AtomColor("Hg", Color.FromArgb(175, 175, 200)));
            atomColorList.Add(new AtomColor("Sn", Color.FromArgb(090, 110, 110)));
            return atomColorList;
        }

        #endregion

        #region highlightBorder

        /// <summary>
        /// Hidden from the grid and from completion, but still serialized. 0.15 is the default left
        /// out of output.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(0.15)]
        public double HighlightBorder
        {
            get { return _highlightBorder; }
            set { if (_highlightBorder != value) { _highlightBorder = value; RaisePropertiesChangedEvent(); } }
        }

        #endregion

        #region atomValenceDisplay

        /// <summary>Displays explicit valence, if true.  Default: true</summary>
        [Description("Displays explicit valence, if true. Default: true")]
        [DefaultValue(true)]
        public bool AtomValenceDisplay
        {
            get { return _atomValenceDisplay; }
            set
            {
                // Raises both the general event and the named event carrying this property's
                // PropertyInfo, like the arrow dimensions.
                if (_atomValenceDisplay != value)
                {
                    _atomValenceDisplay = value;
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("AtomValenceDisplay"));
                }
            }
        }

        #endregion

        #endregion//Atom Properties: Global

        #endregion//Display Preferences (Global)
    }
}
