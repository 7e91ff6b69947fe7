/*
 * Holds a large set of drawing and editing preferences as properties, most backed by a private
 * field. Nearly every setter compares the new value with the stored one and, only on a real
 * change, stores it and calls RaisePropertiesChangedEvent; a few also call
 * RaiseKnownPropertiesChangedEvent with the property's PropertyInfo. Colour setters compare ARGB
 * values to decide whether an event is due. Dash spacing is kept twice, as a number and as a
 * NumberUnit, and each setter updates the other. Three range texts are parsed into a number and a
 * percentage flag and then rebuilt as text. Paper settings fall back to per-user keys, and a few
 * flags pass straight through to MoleculePrefs or molPrefs, with ShouldSerialize and Reset methods
 * covering values that lack a fixed default.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Interfaces;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Renderer.Preferences
{
    public partial class DisplayPreferences : IPreferences
    {
        /// <summary>
        /// Holds a plain double with no range check. The setter compares with !=, so assigning the
        /// stored value does nothing; a different value is written first, and
        /// RaisePropertiesChangedEvent runs afterward, so listeners read the new value. Because NaN
        /// never equals itself, assigning NaN raises the event on every assignment.
        /// </summary>
        [Description("Rgroups: specifies inset of arrowhead base at attachment point. Default: 0.05")]
        [DefaultValue(0.05)]
        public double AttachmentArrowBevel
        {
            get
            {
                return _attachmentArrowBevel;
            }
            set
            {
                if (_attachmentArrowBevel != value)
                {
                    _attachmentArrowBevel = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Uses the same compare, store, then notify order as AttachmentArrowBevel. The value is
        /// kept exactly as given; no unit conversion or scaling happens in this class.
        /// </summary>
        [Description("Rgroups: specifies length of attachment point arrowhead. Default: 0.25")]
        [DefaultValue(0.25)]
        public double AttachmentArrowLength
        {
            get
            {
                return _attachmentArrowLength;
            }
            set
            {
                if (_attachmentArrowLength != value)
                {
                    _attachmentArrowLength = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Width, length and bevel are independent fields, so changing one never adjusts the
        /// others, and each change raises its own event.
        /// </summary>
        [Description("Rgroups: specifies width of attachment point arrowhead. Default. 0.2")]
        [DefaultValue(0.2)]
        public double AttachmentArrowWidth
        {
            get
            {
                return _attachmentArrowWidth;
            }
            set
            {
                if (_attachmentArrowWidth != value)
                {
                    _attachmentArrowWidth = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Also stored alone, so setting all four attachment values one after another raises up to
        /// four separate change events, one for each value that actually differs.
        /// </summary>
        [Description("Rgroups: specifies distance between arrowhead and atom. Default: 0.15")]
        [DefaultValue(0.15)]
        public double AttachmentOffset
        {
            get
            {
                return _attachmentOffset;
            }
            set
            {
                if (_attachmentOffset != value)
                {
                    _attachmentOffset = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// The backing field name starts with a capital letter, unlike the others, but the logic is
        /// the same: only a flip from true to false or back stores the value and notifies.
        /// </summary>
        [Description("Shift to force Standard Bond Length. Default: true")]
        [DefaultValue(true)]
        public bool ShiftForStandardBondLength
        {
            get
            {
                return _ShiftForStandardBondLength;
            }
            set
            {
                if (_ShiftForStandardBondLength != value)
                {
                    _ShiftForStandardBondLength = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Enum values are compared with != and stored with no check that they are defined members,
        /// so an integer cast to ConvertHighlightColorToHighlightOnLoadMode is accepted and raises
        /// the event like a named member.
        /// </summary>
        [Description("Whether to convert Blue color to highlight on loading a structure. Default: ConvertBlueToHighlightOnLoadMode.Yes")]
        [DefaultValue(ConvertHighlightColorToHighlightOnLoadMode.Yes)]
        public ConvertHighlightColorToHighlightOnLoadMode ConvertHighlightColorToHighlightOnLoad
        {
            get
            {
                return _convertHighlightColorToHighlightOnLoadMode;
            }
            set
            {
                if (_convertHighlightColorToHighlightOnLoadMode != value)
                {
                    _convertHighlightColorToHighlightOnLoadMode = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// XmlIgnore keeps this Color out of XmlSerializer output and input. The DefaultValue form
        /// with a type and a string lets the property grid turn "White" into a Color through that
        /// type's converter when it decides whether the value counts as changed.
        /// </summary>
        [Description("Sets color of canvas. Default: White")]
        [DefaultValue(typeof(Color), "White")]
        [XmlIgnore]
        public Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                if (_backColor != value)
                {
                    // Equal ARGB with a different Color value, such as a named colour against the
                    // same value from ARGB, is stored without an event. The colour the user sees
                    // stays the same, but the stored name follows the latest assignment.
                    if (_backColor.ToArgb() != value.ToArgb())
                    {
                        _backColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                        _backColor = value;
                }
            }
        }

        /// <summary>
        /// Kept in its own field, apart from BondChangeMarkerDisplayISIS. Nothing in this setter
        /// updates that enum, so the two can hold unrelated values.
        /// </summary>
        [Description("Deprecated. Use BondChangeMarkerDisplayISIS")]
        [DefaultValue(true)]
        public bool BondChangeMarkerDisplay
        {
            get { return _bondChangeMarkerDisplay; }
            set
            {
                if (_bondChangeMarkerDisplay != value)
                {
                    _bondChangeMarkerDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Only a different enum value is stored and announced. The bool BondChangeMarkerDisplay is
        /// left as it is.
        /// </summary>
        [Description("Reactions: how to mark bonds that change. Default: BondChangeMarkerMode.Hash Marks")]
        [DefaultValue(BondChangeMarkerMode.HashMarks)]
        public BondChangeMarkerMode BondChangeMarkerDisplayISIS
        {
            get { return _bondChangeMarkerDisplayISIS; }
            set
            {
                if (_bondChangeMarkerDisplayISIS != value)
                {
                    _bondChangeMarkerDisplayISIS = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// No range check, so a zero or negative size is stored and announced like any other value.
        /// </summary>
        [Description("Height of bond labels  as a fraction of average bond length. Default: 0.33")]
        [DefaultValue(0.33)]
        public double BondLabelSize
        {
            get
            {
                return _bondLabelSize;
            }
            set
            {
                if (_bondLabelSize != value)
                {
                    _bondLabelSize = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// GetType() returns the runtime type, so the PropertyInfo is looked up on the object's
        /// actual class each time the value changes. The general event fires first, and both fire
        /// after the field has been written.
        /// </summary>
        [Description("Displays C atom label if true. Default: false")]
        [DefaultValue(false)]
        public bool CarbonLabelDisplay
        {
            get
            {
                return _carbonLabelDisplay;
            }
            set
            {
                if (_carbonLabelDisplay != value)
                {
                    _carbonLabelDisplay = value;
                    RaisePropertiesChangedEvent();
                    // Named event for this property in addition to the general one.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("CarbonLabelDisplay"));
                }
            }
        }

        /// <summary>
        /// Stored as given with no range check. Only a change raises the general event.
        /// </summary>
        [Description("Distance of chiral flag from molecule as a fraction of average bond length. Default: 0.15")]
        [DefaultValue(0.15)]
        public double ChiralLabelHorizontalOffset
        {
            get { return _chiralLabelHorizontalOffset; }
            set
            {
                if (_chiralLabelHorizontalOffset != value)
                {
                    _chiralLabelHorizontalOffset = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Has no DefaultValue attribute because its default follows ChemLabelFont.
        /// ShouldSerializeChiralLabelSize and ResetChiralLabelSize, which the property grid and
        /// designer serializers find by name, fill that role.
        /// </summary>
        [Description("Size of chiral flag labels. Default: 10 pt")]
        public double ChiralLabelSize
        {
            get
            {
                return _chiralLabelSize;
            }
            set
            {
                if (_chiralLabelSize != value)
                {
                    _chiralLabelSize = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Lets the property grid and designer serializer treat the current label font size as the
        /// default, because no fixed DefaultValue is possible.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeChiralLabelSize()
        {
            // Uses an exact double comparison with the font size. For example, with a 10 pt
            // ChemLabelFont, 10.0 counts as the default and is not written, while 10.5 is written.
            return _chiralLabelSize != ChemLabelFont.SizeInPoints;
        }

        /// <summary>
        /// Reads ChemLabelFont when called, so a reset after the font has changed gives the new
        /// font's size, not a fixed number.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetChiralLabelSize()
        {
            // Writes the field directly, so no change event is raised.
            _chiralLabelSize = ChemLabelFont.SizeInPoints;
        }

        /// <summary>
        /// The getter returns the stored value in thirds of an inch. The property is paired with
        /// DashSpacingWithUnit, which holds the same spacing as a NumberUnit.
        /// </summary>
        [Description("Spacing between lines of Down bonds in units of one-third inch. Default: 0.125, which is 3 points")]
        public double DashSpacing
        {

            get
            {
                return _dashSpacing;
            }
            set
            {
                // Rejects zero, negative values and values longer than StandardBondLength before
                // anything is stored. A rejected value leaves both spacing fields unchanged.
                if (value <= 0 || value > StandardBondLength)
                {
                    // Throws ArgumentException, not ArgumentOutOfRangeException, so callers that
                    // catch by type must catch ArgumentException. For example, 0 or -0.1 is always
                    // rejected, and with a StandardBondLength of 1.0, 1.2 is rejected while 1.0 is
                    // accepted.
                    throw new ArgumentException(@"Spacing of down bond hashes has to be positive Double less than the bond length.");
                }
                // Validation runs before this equality test, so even re-assigning the current
                // value throws if that value is out of range for the current StandardBondLength.
                if (_dashSpacing != value)
                {
                    _dashSpacing = value;
                    // DashSpacing is held in thirds of an inch, so the unit value is kept in step
                    // here. For example, 3 pt is 1/24 inch, which is 0.125 here. The check stops
                    // this setter and the DashSpacingWithUnit setter from calling each other
                    // without end.
                    if (value != _dashSpacingWithUnit.NumberInInch * 3)
                        //keep synchronization
                        _dashSpacingWithUnit.SetValueInObjectUnit(value);
                    // The events are raised only after SetValueInObjectUnit has run, so a listener
                    // reading either DashSpacing or DashSpacingWithUnit sees the pair after they
                    // have been brought into step.
                    RaisePropertiesChangedEvent();
                    // Besides the general event, this names the property so listeners can react to
                    // this one change.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("DashSpacing"));
                }
            }
        }

        /// <summary>
        /// For example, a 3 pt default is 3/72 inch, and three times that gives 0.125. Any other
        /// stored DashSpacing is written out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDashSpacing()
        {
            // Compares against the unit default turned into thirds of an inch, so this and
            // ShouldSerializeDashSpacingWithUnit agree on what counts as the default.
            return _dashSpacing != defaultDashSpacingWithUnit.NumberInInch * 3;
        }

        /// <summary>
        /// Sets exactly the number that ShouldSerializeDashSpacing treats as the default, so that
        /// method returns false afterward.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetDashSpacing()
        {
            // Writes only the field. No change event is raised, and _dashSpacingWithUnit is not
            // reset with it.
            _dashSpacing = defaultDashSpacingWithUnit.NumberInInch * 3;
        }

        /// <summary>
        /// The property grid shows NumberUnitEditor for this value, and the DefaultValue text is
        /// turned into a NumberUnit through that type's converter.
        /// </summary>
        [Editor(typeof(NumberUnitEditor), typeof(UITypeEditor))]
        [Description("Spacing between lines in Down stereo bonds in cm, inch, or point. Default: 3 points.")]
        [DefaultValue(typeof(NumberUnit), @"3.0 pt")]
        public NumberUnit DashSpacingWithUnit
        {
            get
            {
                // Returns the stored object itself, so edits made through the returned reference
                // change this preference directly, without the setter's checks or events.
                return _dashSpacingWithUnit;
            }
            set
            {
                // A null value is rejected here, so the null test in the next condition is always
                // true.
                if (value == null)
                {
                    throw new ArgumentException("null value for DashSpacingWithUnit");
                }
                // This setter raises no event itself; events come from the DashSpacing assignment
                // at the end. If the new unit value converts to the same number of thirds of an
                // inch as the current DashSpacing, that setter sees no change and raises no event,
                // even though the unit object now holds the new value, for example the same length
                // in a different unit.
                if (value != null && !value.Equals(_dashSpacingWithUnit))
                {
                    // The lower bound is 1 point. The upper bound uses the default standard bond
                    // length, not the current StandardBondLength that the DashSpacing setter
                    // checks.
                    if (value.NumberInPoint < 1)
                    {
                        // For example, 0.5 pt fails here, and 1 pt passes this check.
                        throw new ArgumentException("Dash Spacing must be between 1 point and standard bond length.");
                    }
                    // Compares in centimetres with >=, so a spacing equal to the default standard
                    // bond length is also refused.
                    if (value.NumberInCm >= defaultStandardBondLengthWithUnit.NumberInCm)
                    {
                        throw new ArgumentException("Dash Spacing must be between 1 point and standard bond length.");
                    }
                    // Copies into the existing unit object instead of keeping the caller's
                    // instance, so later edits to the argument do not affect this object.
                    value.CopyTo(_dashSpacingWithUnit);
                    //keep synchronization
                    DashSpacing = value.NumberInInch * 3;
                }
            }
        }

        /// <summary>
        /// Relies on NumberUnit.Equals, the same test the setter uses to detect a change.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeDashSpacingWithUnit()
        {
            return !defaultDashSpacingWithUnit.Equals(_dashSpacingWithUnit);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetDashSpacingWithUnit()
        {
            // Copies into the existing object so references already handed out stay valid. No
            // change event is raised.
            defaultDashSpacingWithUnit.CopyTo(_dashSpacingWithUnit);
        }

        /// <summary>
        /// EditorBrowsable Never hides it from code completion, and XmlIgnore keeps it out of XML.
        /// The setter stores any string, including null, without raising an event; setting null
        /// makes the getter go back to the stored user key.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public string PaperKind
        {
            get
            {
                // A value set on this object takes precedence. When none is set, the per-user
                // stored key is read on every access.
                if (_paper_kind != null)
                {
                    return _paper_kind;
                }
                // Reads the user key named PaperSize, not PaperKind. Whatever GetUserKey returns
                // is passed on unchanged.
                return DrawUtil.GetUserKey("PaperSize");
            }

            set
            {
                _paper_kind = value;
            }
        }

        /// <summary>
        /// Works like PaperKind: a local value that is not null takes precedence, otherwise the
        /// PaperOrientation user key is read on every call, and the setter raises no event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public string PaperOrientation
        {
            get
            {
                if (_paper_orientation != null)
                {
                    return _paper_orientation;
                }
                return DrawUtil.GetUserKey("PaperOrientation");
            }

            set
            {
                _paper_orientation = value;
            }
        }

        /// <summary>
        /// When a Margins object has been set, the getter returns that instance itself, so changes
        /// made to its fields through the returned object stay in this preference.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public System.Drawing.Printing.Margins PaperMargins
        {
            get
            {
                if (_paperMargins != null)
                {
                    return _paperMargins;
                }
                // The stored margins are expected as four comma-separated integers, passed in the
                // order the Margins constructor takes them. With fewer than four parts, or a part
                // that is not an integer, this getter throws.
                string strMargins = DrawUtil.GetUserKey("Margins");
                if (!string.IsNullOrEmpty(strMargins))
                {
                    var margins = strMargins.Split(',');
                    // For example, "10,20,30,40" gives left 10, right 20, top 30 and bottom 40,
                    // the order the Margins constructor takes. int.Parse allows spaces around each
                    // number, so "10, 20, 30, 40" also works, and any parts after the fourth are
                    // ignored.
                    return new System.Drawing.Printing.Margins(int.Parse(margins[0]), int.Parse(margins[1]), int.Parse(margins[2]), int.Parse(margins[3]));
                }
                else
                {
                    // With no stored value, zero margins are returned. Because the result is not
                    // cached, each call builds a new Margins object.
                    return new System.Drawing.Printing.Margins(0, 0, 0, 0);
                }
            }

            set
            {
                // Setting null brings back the stored-key lookup.
                _paperMargins = value;
            }
        }

        /// <summary>
        /// A plain flag: only a change stores the value and raises the general event, with no named
        /// event.
        /// </summary>
        [Description(@"Avoids overlap of attached data if true. Default: false")]
        [DefaultValue(false)]
        public bool DataSGroupAutoLayout
        {
            get
            {
                return _dataSGroupAutoLayout;
            }
            set
            {
                if (_dataSGroupAutoLayout != value)
                {
                    _dataSGroupAutoLayout = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Independent of DataSGroupAutoLayout, so turning display off does not reset the layout
        /// flag.
        /// </summary>
        [Description(@"Displays attached data if true. Default: true")]
        [DefaultValue(true)]
        public bool DataSGroupDisplay
        {
            get
            {
                return _dataSGroupDisplay;
            }
            set
            {
                if (_dataSGroupDisplay != value)
                {
                    _dataSGroupDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// The same field drives ClassicStereoLabelsDisplayMode, so a change here can flip that
        /// read-only value, yet only this general event is raised for it.
        /// </summary>
        [Description(@"Displays stereochemitry for each stereogenic center. Default: StereoLabelsDisplayMode.IUPAC")]
        [DefaultValue(StereoLabelsDisplayMode.IUPAC)]
        public StereoLabelsDisplayMode DisplayChiralStereoLabels
        {
            get { return _displayChiralStereoLabels; }
            set
            {
                if (_displayChiralStereoLabels != value)
                {
                    _displayChiralStereoLabels = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Hidden from code completion but still shown in the property grid, because only
        /// EditorBrowsable is applied, not Browsable(false).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Automatically add star (*) atoms. Default: true")]
        [DefaultValue(true)]
        public bool AutomaticallyAddStarAtoms
        {
            get { return _automaticallyAddStarAtoms; }
            set
            {
                if (_automaticallyAddStarAtoms != value)
                {
                    _automaticallyAddStarAtoms = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Same single-field flag logic. Nothing here adds or changes polymer data; it only stores
        /// the choice and announces it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Always explicitly mark Sgroup polymer repeat pattern. Default: false")]
        [DefaultValue(false)]
        public bool AlwaysExplicitPolymerRepeatPattern
        {
            get
            {
                return _alwaysExplicitPolymerRepeatPattern;
            }
            set
            {
                if (_alwaysExplicitPolymerRepeatPattern != value)
                {
                    _alwaysExplicitPolymerRepeatPattern = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Follows the BackColor rule: a different Color with the same ARGB, such as the named Red
        /// against Color.FromArgb(255, 255, 0, 0), replaces the stored value without an event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Sets color used to paint the Sgroup inside bonds. Default: Red")]
        [DefaultValue(typeof(Color), "Red")]
        [XmlIgnore]
        public Color SgroupHighlightColor
        {
            get
            {
                return _sgroupHighlightColor;
            }
            set
            {
                if (_sgroupHighlightColor != value)
                {
                    // Equal ARGB is stored without raising an event.
                    if (_sgroupHighlightColor.ToArgb() != value.ToArgb())
                    {
                        _sgroupHighlightColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                        _sgroupHighlightColor = value;
                }
            }
        }

        /// <summary>
        /// The string != operator compares ordinally, so "abs" and "ABS" count as different. Null
        /// is accepted like any other string and stored without a check.
        /// </summary>
        [Description(@"Text absolute chirality label. Default: empty")]
        [DefaultValue(@"")]
        public string AbsStereoLabelText
        {
            get { return _absStereoLabelText; }
            set
            {
                if (_absStereoLabelText != value)
                {
                    _absStereoLabelText = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// No trimming or length check; the text is stored as typed, so "AND Enantiomer " with a
        /// trailing space differs from the default and raises the event.
        /// </summary>
        [Description(@"Text for the chirality label in And stereo mode. Default: AND Enantiomer")]
        [DefaultValue(@"AND Enantiomer")]
        public string AndStereoLabelText
        {
            get { return _andStereoLabelText; }
            set
            {
                if (_andStereoLabelText != value)
                {
                    _andStereoLabelText = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Stored independently of the Abs, And and Mixed texts, so changing one label text never
        /// touches another.
        /// </summary>
        [Description(@"Text for the chirality label  in Or stereo mode. Default: OR Enantiomer")]
        [DefaultValue(@"OR Enantiomer")]
        public string OrStereoLabelText
        {
            get { return _orStereoLabelText; }
            set
            {
                if (_orStereoLabelText != value)
                {
                    _orStereoLabelText = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Uses the same ordinal compare and notify steps as the other label texts.
        /// </summary>
        [Description(@"Text for the chirality label in Mixed stereo mode. Default: Mixed")]
        [DefaultValue(@"Mixed")]
        public string MixedStereoLabelText
        {
            get { return _mixedStereoLabelText; }
            set
            {
                if (_mixedStereoLabelText != value)
                {
                    _mixedStereoLabelText = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// A plain flag with the usual change check and general event.
        /// </summary>
        [Description(@"Automatically fade stereo center label text as the group number increases if true. Default: false")]
        [DefaultValue(false)]
        public bool AutoFadeStereoLabelText
        {
            get { return _autoFadeStereoLabelText; }
            set
            {
                if (_autoFadeStereoLabelText != value)
                {
                    _autoFadeStereoLabelText = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Has no setter, so the property grid shows it as read-only. XmlIgnore keeps this derived
        /// value out of XML, and it is recomputed from DisplayChiralStereoLabels on every read.
        /// </summary>
        [Description(@"For Editor and Renditor, not Renderer or HeadlessRenderer - Checks whether Classic mode is selected. Read-only")]
        [XmlIgnore]
        public bool ClassicStereoLabelsDisplayMode
        {
            // Tests for the Classic flag, so combined flags that include Classic also report true.
            get { return (_displayChiralStereoLabels & StereoLabelsDisplayMode.Classic) != StereoLabelsDisplayMode.IUPAC; }
        }

        [Description(@"Hydrogen isotopes: displays D and T instead of 2H and 3H if true. Default: false")]
        [DefaultValue(false)]
        public bool DisplayDandT
        {
            // Stored in MoleculePrefs rather than in this object, so no change event is raised and
            // the change reaches whatever shares MoleculePrefs.
            get
            {
                // Has no local fallback: the result is whatever MoleculePrefs.ReadDandT holds at
                // the moment of the read.
                return MoleculePrefs.ReadDandT;
            }
            set
            {
                MoleculePrefs.ReadDandT = value;
            }
        }

        /// <summary>
        /// Code that uses this member gets the Obsolete warning text, but reads and writes still
        /// pass straight through to MoleculePrefs with no event.
        /// </summary>
        [Description(@"Displays implicit And groups if true. Default: false")]
        [DefaultValue(false)]
        [Obsolete("DisplayImplicitAndGroup is obsolete. Implicit 'and' stereogroup will always be converted to explicit 'and' stereogroup")]
        public bool DisplayImplicitAndGroup
        {
            get
            {
                return MoleculePrefs.DisplayImplicitAndGroup;
            }
            set
            {
                MoleculePrefs.DisplayImplicitAndGroup = value;
            }
        }

        /// <summary>
        /// Stored here with the usual change check, unlike DisplayDandT, so a change does raise the
        /// general event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Displays measured value for 3D objects if true. Default: false")]
        [DefaultValue(false)]
        public bool DisplayMeasuredValueFor3D
        {
            get { return _displayMeasuredValueFor3D; }
            set
            {
                if (_displayMeasuredValueFor3D != value)
                {
                    _displayMeasuredValueFor3D = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Same flag pattern; the value is only held and announced here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Include nonquery atoms within exclusion sphere if true. Editor only. Default: true")]
        [DefaultValue(true)]
        public bool IncludeNonqueryAtoms
        {
            get { return _includeNonqueryAtoms; }
            set
            {
                if (_includeNonqueryAtoms != value)
                {
                    _includeNonqueryAtoms = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Kept in two forms: this text, and the DefaultDistanceRangeVal number together with
        /// IsDistanceRangePercentage. Only this setter raises an event; the number and flag setters
        /// it calls raise none.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Text for default range of 3D distance constraints. Unit is angstrom unless '%' is put at the end for percentage value. Editor only. Default: 0")]
        [DefaultValue("0")]
        public string DefaultDistanceRange
        {
            get
            {
                // Built lazily from the numeric value with the current culture. Setting the text
                // to null brings this back.
                if (_defaultDistanceRange == null)
                {
                    // For example, a value of 0.5 gives "0.5", or "0,5" under a culture that uses
                    // a comma as the decimal separator.
                    _defaultDistanceRange = _defaultDistanceRangeVal.ToString(System.Globalization.NumberFormatInfo.CurrentInfo);
                }
                return _defaultDistanceRange;
            }

            set
            {
                // Throws on null. An empty or all-space string makes the indexing below throw
                // because the string has no last character.
                value = value.Trim();
                // Compares against the getter, which may build the text first, so the value is
                // never compared with a null field.
                if (DefaultDistanceRange != value)
                {
                    var str = value;
                    // A trailing % switches to percentage mode. This flag is set before parsing,
                    // so if parsing fails it stays changed while the number keeps its old value.
                    if (str[str.Length - 1] == '%')
                    {
                        // For example, "20%" turns percentage mode on and leaves "20" to parse. A
                        // lone "%" leaves an empty string, which TryParse rejects.
                        IsDistanceRangePercentage = true;
                        str = str.Substring(0, str.Length - 1);
                    }
                    else
                    {
                        IsDistanceRangePercentage = false;
                    }
                    double result = 0;
                    // Parses with the current culture. For example, "20%" gives 20 in percentage
                    // mode, and "0.5" gives 0.5 angstrom where '.' is the decimal separator.
                    if (!double.TryParse(str, System.Globalization.NumberStyles.Number,
                        System.Globalization.NumberFormatInfo.CurrentInfo, out result))
                    {
                        throw new ArgumentException(@"Default Distance Range should be specified as number or percentage. For example, 0.5 or 20%.");
                    }
                    else
                    {
                        // The percentage range is 0 to 100. The absolute range is 0 to 1000
                        // angstroms.
                        if ((IsDistanceRangePercentage && result >= 0 && result <= 100) ||
                            (!IsDistanceRangePercentage && result >= 0 && result <= 1000))
                        {
                            // Goes through the DefaultDistanceRangeVal setter, which only stores
                            // the number and raises nothing.
                            DefaultDistanceRangeVal = result;
                        }
                        else
                        {
                            throw new ArgumentException(@"Invalid range. Allowed values are 0 to 1,000 angstroms or 0 to 100%.");
                        }
                    }
                    var percentSuffix = IsDistanceRangePercentage ? "%" : "";
                    // Stored text is rebuilt from the parsed number, so " 20.0 % " is not accepted
                    // (the space before % fails parsing), but "20.0%" is stored as "20%".
                    _defaultDistanceRange = DefaultDistanceRangeVal.ToString() + percentSuffix;
                    // Raised once for each accepted change, after the flag, the number and the
                    // text are all updated. If any check above throws, this line is not reached
                    // and no event is raised.
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Browsable(false) keeps this number out of the property grid; the DefaultDistanceRange
        /// setter is what sets it from parsed text.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(0.5)]
        public double DefaultDistanceRangeVal
        {
            get { return _defaultDistanceRangeVal; }
            set
            {
                if (_defaultDistanceRangeVal != value)
                {
                    // No event is raised here. The string setter raises it once the text has been
                    // rebuilt.
                    _defaultDistanceRangeVal = value;
                }
            }
        }

        /// <summary>
        /// Raises no event, like DefaultDistanceRangeVal. The DefaultDistanceRange setter sets it
        /// according to whether the text ends with %.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(false)]
        public bool IsDistanceRangePercentage
        {
            get { return _isDistanceRangePercentage; }
            set
            {
                if (_isDistanceRangePercentage != value)
                {
                    _isDistanceRangePercentage = value;
                }
            }
        }

        /// <summary>
        /// Uses the same text-and-number scheme as DefaultDistanceRange, paired with
        /// DefaultAngleRangeVal and IsAngleRangePercentage.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Text for default range of 3D angle constraints. Unit is degree unless '%' is put at the end for percentage value. Editor only. Default: 0")]
        [DefaultValue("0")]
        public string DefaultAngleRange
        {
            get
            {
                if (_defaultAngleRange == null)
                {
                    _defaultAngleRange = _defaultAngleRangeVal.ToString(System.Globalization.NumberFormatInfo.CurrentInfo);
                }
                return _defaultAngleRange;
            }

            set
            {
                // The same null and empty rules apply as for DefaultDistanceRange.
                value = value.Trim();
                // Compares the trimmed text, so assigning " 45 " when "45" is stored does nothing.
                if (DefaultAngleRange != value)
                {
                    var str = value;
                    if (str[str.Length - 1] == '%')
                    {
                        IsAngleRangePercentage = true;
                        str = str.Substring(0, str.Length - 1);
                    }
                    else
                    {
                        IsAngleRangePercentage = false;
                    }
                    double result = 0;
                    if (!double.TryParse(str, System.Globalization.NumberStyles.Number,
                        System.Globalization.NumberFormatInfo.CurrentInfo, out result))
                    {
                        throw new ArgumentException(@"Default Angle Range should be specified as number or percentage. For example, 0.5 or 20%.");
                    }
                    else
                    {
                        // Absolute angles are limited to 0 to 180 degrees. Percentages are limited
                        // to 0 to 100.
                        if ((IsAngleRangePercentage && result >= 0 && result <= 100) ||
                            (!IsAngleRangePercentage && result >= 0 && result <= 180))
                        {
                            // For example, "90" stores 90 degrees, "200" fails the 180-degree
                            // limit, and "150%" fails the 100 limit.
                            DefaultAngleRangeVal = result;
                        }
                        else
                        {
                            throw new ArgumentException(@"Invalid range. Allowed values are 0 to 180 degrees or 0 to 100%.");
                        }
                    }
                    var percentSuffix = IsAngleRangePercentage ? "%" : "";
                    // Formats without a culture argument, so this uses the thread culture, as the
                    // getter and the parser do.
                    _defaultAngleRange = DefaultAngleRangeVal.ToString() + percentSuffix;
                    // A single event once the flag, number and text all hold their new values.
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Raises no event, like the other numeric range values, and Browsable(false) keeps it out
        /// of the grid.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(0)]
        public double DefaultAngleRangeVal
        {
            get { return _defaultAngleRangeVal; }
            set
            {
                if (_defaultAngleRangeVal != value)
                {
                    _defaultAngleRangeVal = value;
                }
            }
        }

        /// <summary>
        /// No change event is raised and there is no range check.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(360000)]
        public int CloseTimeInterval
        {
            get { return _closeTimeInterval; }
            set
            {
                _closeTimeInterval = value;
            }
        }

        /// <summary>
        /// Raises no event; the DefaultAngleRange setter sets it according to whether the text ends
        /// with %.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(false)]
        public bool IsAngleRangePercentage
        {
            get { return _isAngleRangePercentage; }
            set
            {
                if (_isAngleRangePercentage != value)
                {
                    _isAngleRangePercentage = value;
                }
            }
        }

        /// <summary>
        /// A third text-and-number pair, backed by DefaultRMSRangeVal and IsRMSRangePercentage.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Text for default value of 3D linearity and planarity. Unit is angstrom unless '%' is put at the end for percentage value. Editor only. Default: 1")]
        [DefaultValue("1")]
        public string DefaultRMSRange
        {
            get
            {
                if (_defaultRMSRange == null)
                {
                    _defaultRMSRange = _defaultRMSRangeVal.ToString(System.Globalization.NumberFormatInfo.CurrentInfo);
                }
                return _defaultRMSRange;
            }

            set
            {
                value = value.Trim();
                // The same parsing rules apply, except that a percentage may go up to 10000.
                if (DefaultRMSRange != value)
                {
                    var str = value;
                    if (str[str.Length - 1] == '%')
                    {
                        IsRMSRangePercentage = true;
                        str = str.Substring(0, str.Length - 1);
                    }
                    else
                    {
                        IsRMSRangePercentage = false;
                    }
                    double result = 0;
                    if (!double.TryParse(str, System.Globalization.NumberStyles.Number,
                        System.Globalization.NumberFormatInfo.CurrentInfo, out result))
                    {
                        throw new ArgumentException(@"Default RMS deviation range should be specified as number or percentage. For example, 0.5 or 20%.");
                    }
                    else
                    {
                        // The percentage range is 0 to 10000. The absolute range is 0 to 1000
                        // angstroms.
                        if ((IsRMSRangePercentage && result >= 0 && result <= 10000) ||
                            (!IsRMSRangePercentage && result >= 0 && result <= 1000))
                        {
                            // For example, "250%" is accepted here although it would fail the
                            // distance and angle limits, while "1500" without % fails the 1000
                            // limit.
                            DefaultRMSRangeVal = result;
                        }
                        else
                        {
                            throw new ArgumentException(@"Invalid range. Allowed values are 0 to 1,000 angstroms or 0 to 10,000%.");
                        }
                    }
                    var percentSuffix = IsRMSRangePercentage ? "%" : "";
                    // The text is rebuilt from the parsed number with the thread culture, so "5.0"
                    // is stored as "5".
                    _defaultRMSRange = DefaultRMSRangeVal.ToString() + percentSuffix;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// The numeric partner of DefaultRMSRange; it raises no event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(0.5)]
        public double DefaultRMSRangeVal
        {
            get { return _defaultRMSRangeVal; }
            set
            {
                if (_defaultRMSRangeVal != value)
                {
                    _defaultRMSRangeVal = value;
                }
            }
        }

        /// <summary>
        /// A flag set from a trailing % in DefaultRMSRange; it raises no event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(false)]
        public bool IsRMSRangePercentage
        {
            get { return _isRMSRangePercentage; }
            set
            {
                if (_isRMSRangePercentage != value)
                {
                    _isRMSRangePercentage = value;
                }
            }
        }

        /// <summary>
        /// Only whole degrees are possible because the type is int.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description(@"Degree value for 3D rotation increment used in 3D Rotate Tool. Editor only. Default: 10")]
        [DefaultValue(10)]
        public int Rotation3DIncrement
        {
            get { return _rotation3DIncrement; }
            set
            {
                if (_rotation3DIncrement != value)
                {
                    // The range test is done on the new value before it is stored.
                    if (value >= 0 && value <= 180)
                    {
                        _rotation3DIncrement = value;
                    }
                    else
                    {
                        // For example, 200 or -5 throws and leaves the old increment in place; 0
                        // and 180 are both accepted.
                        throw new ArgumentException(@"Invalid range. Allowed values are 0 to 180 degrees.");
                    }
                    // Reached only after a new in-range value has been stored.
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Reads and writes molPrefs directly, with no local field and no change event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DefaultValue(0)]
        public int PiBondWriting
        {
            get
            {
                return molPrefs.PiBondWriting;
            }
            set
            {
                var v = value;
                // Anything other than 1 is stored as 0, so only the values 0 and 1 reach molPrefs.
                if (v != 1)
                    v = 0;
                molPrefs.PiBondWriting = v;
            }
        }

        /// <summary>
        /// Per the Description, the gap is a fraction of average bond length: with an average
        /// length of 30 units, 0.18 gives a gap of 5.4 units.
        /// </summary>
        [Description(@"Space between lines in double bonds as a fraction of average bond length. Default: 0.18")]
        [DefaultValue(0.18)]
        public double DoubleBondWidth
        {
            get
            {
                return _doubleBondWidth;
            }
            set
            {
                if (_doubleBondWidth != value)
                {
                    // Range is greater than 0 and at most 1, as a fraction of bond length. The
                    // value is checked only when it differs from the current one.
                    if (value <= 0 || value > 1.0)
                    {
                        // For example, 0 and 1.5 throw and 1.0 is accepted; after a throw, the old
                        // width stays stored.
                        throw new ArgumentException("Double Bond Width is a expressed as a fraction of the Average Bond Length. The value must be greater than 0 and less than or equal to 1.");
                    }
                    _doubleBondWidth = value;
                    // As with CarbonLabelDisplay and DashSpacing, the general event fires before
                    // the named one.
                    RaisePropertiesChangedEvent();
                    // Named event for this property in addition to the general one.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("DoubleBondWidth"));
                }
            }
        }

        /// <summary>
        /// Kept apart from DisplayChiralStereoLabels, so setting this flag changes neither the
        /// stereo label mode nor ClassicStereoLabelsDisplayMode.
        /// </summary>
        [Description("Deprecated: use DisplayChiralStereoLabels")]
        [DefaultValue(false)]
        public bool DrawChiralLabel
        {
            get
            {
                return _drawChiralLabel;
            }
            set
            {
                if (_drawChiralLabel != value)
                {
                    _drawChiralLabel = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// XmlIgnore excludes this colour from XML, as it does for every Color property here.
        /// </summary>
        [Description("Color of the structure. Default: Black")]
        [DefaultValue(typeof(Color), "Black")]
        [XmlIgnore]
        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                if (_foreColor != value)
                {
                    // As with the other colours, an equal ARGB value is stored silently. A real
                    // change also raises the named ForeColor event.
                    if (_foreColor.ToArgb() != value.ToArgb())
                    {
                        _foreColor = value;
                        RaisePropertiesChangedEvent();
                        RaiseKnownPropertiesChangedEvent(GetType().GetProperty("ForeColor"));
                    }
                    else
                        _foreColor = value;
                }
            }
        }

        /// <summary>
        /// A real change raises only the general event, unlike ForeColor, which also raises a named
        /// one.
        /// </summary>
        [Description("Color of persistent collection. Default: Blue")]
        [DefaultValue(typeof(Color), "Blue")]
        [XmlIgnore]
        public Color HighlightColor
        {
            get
            {
                return _highlightColor;
            }
            set
            {
                if (_highlightColor != value)
                {
                    // Equal ARGB is stored without raising an event.
                    if (_highlightColor.ToArgb() != value.ToArgb())
                    {
                        _highlightColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                        _highlightColor = value;
                }
            }
        }

        /// <summary>
        /// Backed by _oneToAnyColor1. For example, changing from Red to Blue stores the colour and
        /// raises the event, while assigning a Color with the same ARGB as the stored one only
        /// replaces it.
        /// </summary>
        [Description("Color of the Markush Substituent 1. Default: Red")]
        [DefaultValue(typeof(Color), "Red")]
        [XmlIgnore]
        public Color ColorForMarkushSubstituent1
        {
            get { return _oneToAnyColor1; }
            set
            {
                if (_oneToAnyColor1 != value)
                {
                    // Equal ARGB is stored without raising an event.
                    if (_oneToAnyColor1.ToArgb() != value.ToArgb())
                    {
                        _oneToAnyColor1 = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                        _oneToAnyColor1 = value;
                }
            }
        }
    }
}
