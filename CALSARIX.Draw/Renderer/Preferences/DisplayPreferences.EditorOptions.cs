/*
 * Holds the editor-facing display and editing options of the DisplayPreferences partial class as
 * properties that a property grid can show and edit. Most setters compare the new value with the
 * backing field, store it, and call RaisePropertiesChangedEvent; some also call
 * RaiseKnownPropertiesChangedEvent with a PropertyInfo looked up by name. Bond line thickness,
 * all-purpose line thickness and text border each exist twice, as a plain double and as a
 * unit-bearing object, and each pair's setters update one another. The ShouldSerializeX and ResetX
 * methods decide what gets written out and what a reset restores. The default drawing tool and
 * template display style are stored in a per-user key through DrawUtil rather than in a backing
 * field.
 */
using System;
using System.ComponentModel;
using CALSARIX.Draw.Utils;  
using System.Reflection;   
using CALSARIX.Draw.Interfaces;
using System.Runtime.InteropServices;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;     
using System.Xml.Serialization;
using System.Drawing;

namespace CALSARIX.Draw.Renderer.Preferences
{
    public partial class DisplayPreferences : IPreferences  
    {        	                         
        #region Diplay Prefernces 

        /// <summary>
        /// The DefaultValue attribute is what a property grid treats as the unmodified value, for
        /// bold display and Reset; it does not assign the field itself. Like most setters here,
        /// this one raises RaisePropertiesChangedEvent only on a real change, so assigning the
        /// current mode again does nothing.
        /// </summary>
        [Description("Specifies whether to display the internal leaving " +
            "groups in a sequence abbreviation. Can hide only Hydrogen atoms " +
            "or all internal leaving groups. Default: Hide All")]
        [DefaultValue(InternalGroupDisplayMode.HideAll)] 
        public InternalGroupDisplayMode DisplayInternalGroup
        {
            get
            {
                return _displayInternalGroup;
            }
            set
            {
                if (_displayInternalGroup != value)
                {
                    _displayInternalGroup = value;                     
                    RaisePropertiesChangedEvent();  
                }
            }
        }

        /// <summary>
        /// This property is hidden from the property grid (Browsable false) and from IntelliSense
        /// (EditorBrowsable Never), but it is still public and settable from code; a change raises
        /// only the general event.
        /// </summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
        [System.ComponentModel.Browsable( false )]
        [System.ComponentModel.DefaultValue(false)]
        public bool ThreeLetterPeptideDisplay
        {
            get
            {
                return _threeLetterPeptideDisplay;
            }
            set
            {
                if (_threeLetterPeptideDisplay != value)
                {
                    _threeLetterPeptideDisplay = value;                     
                    RaisePropertiesChangedEvent();  
                }
            }
        }
        
        [System.ComponentModel.Description("SequenceGroupWrapSize: If this value is greater than 0, sequence will wrap to the next line after this number of sequence input. '0' means no wrapping.")]
        [System.ComponentModel.DefaultValue(40)]
        public int SequenceGroupWrapSize
        {
            get
            {
                return _sequenceWrapSize;
            }
            set
            {
                // Both bounds are inclusive. -1 and 1000 throw ArgumentException before any state
                // changes, while 0 and 999 are accepted and stored.
                if (value < 0 || value > 999)
                {
                    throw new ArgumentException("Sequence wrap size must be greater than 0 and less than 999.");
                }
                if (_sequenceWrapSize != value)
                {
                    _sequenceWrapSize = value;                     
                    // The known-property event gets the PropertyInfo found by name on the runtime
                    // type, so this string must match the property name; after a rename,
                    // GetProperty returns null and that null is what gets passed. The specific
                    // event is raised before the general one.
                    RaiseKnownPropertiesChangedEvent(base.GetType().GetProperty("SequenceGroupWrapSize"));
                    RaisePropertiesChangedEvent();  
                }
            }
        }

        [System.ComponentModel.Description("SequenceGroupBlockSize: If this value is greater than 0, Blocks of this number of sequences will be created in the sequence structure. '0' means no blocking.")]
        [System.ComponentModel.DefaultValue(10)]
        public int SequenceGroupBlockSize
        {
            get
            {
                return _sequenceBlockSize;
            }
            set
            {
                // Same inclusive 0 to 999 range as the wrap size. An out-of-range value throws
                // before the field is touched.
                if (value < 0 || value > 999)
                {
                    throw new ArgumentException("Sequence block size must be greater than 0 and less than 999.");
                }
                if (_sequenceBlockSize != value)
                {
                    _sequenceBlockSize = value;                     
                    // Same order as the wrap size: the specific notification first, then the
                    // general one.
                    RaiseKnownPropertiesChangedEvent(base.GetType().GetProperty("SequenceGroupBlockSize"));
                    RaisePropertiesChangedEvent();  
                }
            }
        }
 
        [DefaultValue(StarAtomDisplayMode.ZigZag)]
        // Using the property DisplayStarAtom, you can specify whether a star
        // atom display uses ZigZag or asterisk (*)
        [Description("Whether to display star(*) or zigzag line for star atom. Default: ZigZag")]
        public  StarAtomDisplayMode DisplayStarAtom
        {
            get
            {
                return _displayStarAtom;
            }
            set
            {
                // The exact enum comparison means switching to the same mode raises nothing.
                if (_displayStarAtom != value)
                {
                    _displayStarAtom = value;                     
                    RaisePropertiesChangedEvent();  
                }
            }
        }

        [DefaultValue(DefaultFileFormatMode.Automatic)]
        /// <summary>
        /// It specifies the default file format on save. Default: Automatic
        /// </summary> 
        [Description("It specifies the default file format on save. Default: Automatic")]
        public DefaultFileFormatMode DefaultFileFormat
        {
            get
            {
                return _defaultFileFormat;
            }
            set
            {
                if (_defaultFileFormat != value)
                {
                    _defaultFileFormat = value;                     
                    RaisePropertiesChangedEvent();  
                }
            }
        }

       
        /// <summary>
        /// The change is guarded like the star atom mode, and only the general event is raised, not
        /// the known-property one.
        /// </summary>
        [DefaultValue(AttachmentDisplayMode.LineAndZigZag)]
        [Description("Whether to display arrow/star or line/zigzag for Rgroup attachement point. Default: line/zigzag")]
        public AttachmentDisplayMode DisplayRgroupAttachment
        {
            get
            {
                return _displayRgroupAttachment;
            }
            set
            {
                if (_displayRgroupAttachment != value)
                {
                    _displayRgroupAttachment = value;                     
                    RaisePropertiesChangedEvent();  
                }
            }
        }
 
        [DefaultValue(true)]
        [Description("Whether to color the atoms according to their type. Default: true")]
        public bool ColorAtomsByType
        {
            get { return colorAtomsByType; }
            set
            {
                // The setter compares against the unprefixed field colorAtomsByType. Unlike
                // ColorAtomsByTypeInSketch below, it raises no known-property event.
                if (value != colorAtomsByType)
                {
                    colorAtomsByType = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        
        /// <summary>
        /// This option is separate from ColorAtomsByType, so screen coloring and Sketch-file
        /// coloring can differ. On a change it raises the known-property event first and then the
        /// general one.
        /// </summary>
        [DefaultValue(false)]
        [Description("Whether to color the atoms according to their type when writing Sketch file. Default: false")]
        public bool ColorAtomsByTypeInSketch
        {
            get { return colorAtomsByTypeInSketch; }
            set
            {
                if (value != colorAtomsByTypeInSketch)
                {
                    colorAtomsByTypeInSketch = value;
                    RaiseKnownPropertiesChangedEvent(base.GetType().GetProperty("ColorAtomsByTypeInSketch"));
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DefaultValue(false)]
        [Description("Whether to auto-reset toolstrip to C when leaving atom tool. Default: false")]
        public bool AutoResetAtomToolStripToCOnToolExit
        {
            get { return _AutoResetAtomToolStripToCOnToolExit; }
            set
            {
                // The change guard reads the getter, which returns
                // _AutoResetAtomToolStripToCOnToolExit, so the event fires only when the stored
                // flag actually flips.
                if (value != AutoResetAtomToolStripToCOnToolExit)
                    {
                        _AutoResetAtomToolStripToCOnToolExit = value;
                        RaisePropertiesChangedEvent();
                    }
            }
        }
        
        [DefaultValue(false)]
        [Description("Whether to ignore caret(^) in abbreviation name. Default: false")]
        public bool IgnoreCaretOnAbbreviationName
        {
            get { return _ignoreCaretOnAbbreviationName; }
            set
            {
                // Only the flag is stored here. How a caret is treated in abbreviation names
                // depends on the code that reads this flag.
                if (value != _ignoreCaretOnAbbreviationName)
                {
                    _ignoreCaretOnAbbreviationName = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
 
        /// <summary>Obsolete. Use TypeInAbbreviationInitialDisplay.</summary>
        [Obsolete("AbbreviationDisplay is obsolete. Use TypeInAbbreviationInitialDisplay.")]
        [DefaultValue(AbbreviationDisplayMode.Abbreviated), Browsable(false)]
        public AbbreviationDisplayMode AbbreviationDisplay
        {
            // This property reads and writes _abbreviationDisplay, the same field as
            // TypeInAbbreviationInitialDisplay, so the two are aliases: setting either changes
            // what both return. Browsable(false) keeps this obsolete name out of the grid.
            get { return  _abbreviationDisplay; }
            set
            {
                if (_abbreviationDisplay != value)
                {
                    _abbreviationDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
         } 

        /// <summary>
        /// TypeInAbbreviationInitialDisplay
        /// </summary> 
        [DefaultValue(AbbreviationDisplayMode.Abbreviated)]
        [Description("For Editor and Renditor, not Renderer or HeadlessRenderer. Default: Abbreviated. Specifies whether template groups (abbreviation Sgroups) that the end-user creates with keyboard sprouting display as Abbreviated or Expanded")]
        public AbbreviationDisplayMode TypeInAbbreviationInitialDisplay
        {
            // This property shares _abbreviationDisplay with the obsolete AbbreviationDisplay.
            // Setting Expanded here makes both read Expanded, and one change event is raised.
            get { return _abbreviationDisplay; }
            set
            {
                if (_abbreviationDisplay != value)
                {
                    _abbreviationDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }  

        /// <summary>
        /// Abbreviation will be realigned if true
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(true)]
        public bool AlignBonds
        {
            get
            {
                return _alignBonds;
            }
            set
            {
                // Hidden from the grid and IntelliSense; the setter follows the common
                // change-guarded pattern.
                if (_alignBonds != value)
                {
                    _alignBonds = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// AtomBoxBorder 
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(0.14)]
        public double AtomBoxBorder
        {
            get
            {
                return _atomBoxBorder;
            }
            set
            {
                // An exact double comparison decides whether to notify, so any differing bit
                // counts as a change. No range check is applied, so zero or negative borders are
                // stored as given.
                if (_atomBoxBorder != value)
                {
                    _atomBoxBorder = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// AtomHighlightDotWidth
        /// </summary> 
        [Browsable( false )]
        [DefaultValue(0.0)]
        public double AtomHighlightDotWidth
        {
            get
            {
                return _atomHighlightDotWidth;
            }
            set
            {
                // Hidden from the grid but, unlike its neighbours, not from IntelliSense.
                if (_atomHighlightDotWidth != value)
                {
                    _atomHighlightDotWidth = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// .inv and .ret marks display if true
        /// </summary> 
        [DefaultValue(true)]
        [Description(".inv and .ret marks display if true. Default: true")]
        public bool AtomRxnStereoMarkerDisplay
        {
            get
            {
                return _atomRxnStereoMarkerDisplay;
            }
            set
            {
                // Toggles the .inv and .ret markers as a simple flag; the event fires only when
                // the flag changes.
                if (_atomRxnStereoMarkerDisplay != value)
                {
                    _atomRxnStereoMarkerDisplay = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// BondAlignmentTolerance
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(0.03)]
        public double BondAlignmentTolerance
        {
            get
            {
                return _bondAlignmentTolerance;
            }
            set
            {
                // Same change-guarded pattern, with no range check on the tolerance.
                if (_bondAlignmentTolerance != value)
                {
                    _bondAlignmentTolerance = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        ///  BondLineThickness
        /// </summary> 
        [Description("thickness of bonds in cm, inch or point. Default: 1.0 pt")]
        public double BondLineThickness
        {
            get
            {
                return _bondLineThickness;
            }
            set
            {
                // The setter stores the point value and then checks the unit-bearing twin. If
                // _bondThicknessWithUnit already reports the same number of points, as it does
                // when BondLineThicknessWithUnit calls in after CopyTo, the twin is left alone and
                // keeps its unit. Otherwise the twin is overwritten through SetValueInObjectUnit.
                if (_bondLineThickness != value)
                {
                    _bondLineThickness = value;
                    double thicknessInPoint = _bondThicknessWithUnit.NumberInPoint;
                    if (value != thicknessInPoint)
                    { 
                        // For example, assigning 2.0 directly while the twin still reports 1.0
                        // point passes 2.0 / 24.0, about 0.0833, to SetValueInObjectUnit.
                        _bondThicknessWithUnit.SetValueInObjectUnit(value / 24.0);
                    }
                    // Unlike the sequence properties, the general event comes first here and the
                    // known-property event second.
                    RaisePropertiesChangedEvent();
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("BondLineThickness"));
                }
            }
        }
         
        /// <summary>
        /// Property grids and designer serialization find ShouldSerializeX by name through
        /// reflection. It returns true when the stored points differ from the default twin's
        /// NumberInPoint; for instance, a default of 1.0 and a stored 1.5 give true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public bool ShouldSerializeBondLineThickness()
        {
            return _bondLineThickness != defaultBondThicknessWithUnit.NumberInPoint;
        }

        /// <summary>
        /// Restores only the double field. It does not touch _bondThicknessWithUnit and raises no
        /// change event, so ResetBondLineThicknessWithUnit is needed to restore the twin as well.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void ResetBondLineThickness()
        {
            _bondLineThickness = defaultBondThicknessWithUnit.NumberInPoint;    
        }

        /// <summary>
        ///  BondLineThickness
        /// </summary> 
        [Editor(typeof(Preferences.TypeEditors.NumberUnitEditor), typeof(System.Drawing.Design.UITypeEditor))]  
        [Description("Bond line thickness in cm, inch, or point. Default: 1.0 pt")]
        [DefaultValue(typeof(Preferences.TypeEditors.NumberUnit), "1.0 pt")]  
        public NumberUnit BondLineThicknessWithUnit
        {
            get
            {
                return _bondThicknessWithUnit;
            }
            set
            {
                // Null, a Number of 0 or less, and anything above 72 points are rejected with
                // ArgumentException; exactly 72 points passes. The lower bound is checked on
                // Number in the value's own unit, the upper bound on NumberInPoint.
                if (value == null || value.Number <= 0 || value.NumberInPoint > 72)
                {
                    throw new ArgumentException("bond thickness must be greater than 0 and less than 72 points.");
                }
                else
                {
                    // An Equal value does nothing. Otherwise CopyTo writes into the existing
                    // _bondThicknessWithUnit object instead of replacing the field's reference,
                    // and then BondLineThickness receives the point value. Because the twin
                    // already reports that many points, that setter keeps the copied unit, and it
                    // raises both change events.
                    if (!value.Equals(_bondThicknessWithUnit))
                    {     
                        value.CopyTo(_bondThicknessWithUnit);
                        BondLineThickness = value.NumberInPoint;
                    }
                }
            }
        }
         
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public bool ShouldSerializeBondLineThicknessWithUnit()
        {
            // True when the held object is not Equal to defaultBondThicknessWithUnit. The getter's
            // DefaultValue is built from the text "1.0 pt" by the type's converter.
            return !_bondThicknessWithUnit.Equals(defaultBondThicknessWithUnit);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void ResetBondLineThicknessWithUnit()
        {
            // Copies the default into the held object. It leaves the double _bondLineThickness
            // unchanged and raises no event.
            defaultBondThicknessWithUnit.CopyTo(_bondThicknessWithUnit);
        }

        /// <summary>
        /// LineThickness: for all-purpose drawing tool
        /// </summary> 
        [Description("thickness of bonds in cm, inch or point. Default: 0.7 pt")]
        public double LineThickness
        {
            get
            {
                return _LineThickness;
            }
            set
            {
                // The setter rewrites the twin as a point value by setting Number and Unit on the
                // object read from _lineThicknessWithUnit and storing it back. After a real change
                // the twin is always in Units.Point; for example, 0.7 becomes 0.7 pt.
                if (_LineThickness != value)
                {
                    _LineThickness = value;
                    NumberUnit lineThickness = _lineThicknessWithUnit;
                    lineThickness.Number = value;
                    lineThickness.Unit = Units.Point;
                    _lineThicknessWithUnit = lineThickness;
                    RaisePropertiesChangedEvent();

                    // As with bond thickness, the general event is raised before the
                    // known-property event.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("LineThickness"));
                }
            }
        }
         
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public bool ShouldSerializeLineThickness()
        {
            // Compares the double with the default twin's point value, so the default of 0.7 point
            // is not written out.
            return _LineThickness != defaultLineThicknessWithUnit.NumberInPoint;
        }

        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void ResetLineThickness()
        {
            // Resets only the double, not _lineThicknessWithUnit, and raises no change event.
            _LineThickness = defaultLineThicknessWithUnit.NumberInPoint;    
        }
        
        /// <summary>
        /// For all-purpose drawing tool
        /// </summary> 
        [Editor(typeof(Preferences.TypeEditors.NumberUnitEditor), typeof(System.Drawing.Design.UITypeEditor))]  
        [Description("Line thickness in cm, inch, or point. Default: 0.7 pt")]  
        public NumberUnit LineThicknessWithUnit
        {
            get
            {
                return _lineThicknessWithUnit;
            }
            set
            {
                // Unlike the bond thickness setter, invalid input is ignored silently. A null
                // value, a value Equal to the current one, or a Number of 0 or less leaves
                // everything unchanged and throws nothing, and there is no upper limit.
                if (value != null && !value.Equals(_lineThicknessWithUnit) && value.Number > 0)
                {
                    value.CopyTo(_lineThicknessWithUnit);
                    // After CopyTo, LineThickness receives NumberInPoint. If that differs from the
                    // previous double, the twin is rewritten in points, so a value entered in cm
                    // or inch ends up stored as points. If the point value is unchanged, the
                    // copied unit stays.
                    LineThickness = value.NumberInPoint;
                }
            }
        }
         
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public bool ShouldSerializeLineThicknessWithUnit()
        {
            // There is no DefaultValue attribute on this property, so this method alone tells
            // serializers whether it differs from defaultLineThicknessWithUnit.
            return !defaultLineThicknessWithUnit.Equals(_lineThicknessWithUnit);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void ResetLineThicknessWithUnit()
        {
            // Copies the default into the held object; _LineThickness and the events are left
            // untouched.
            defaultLineThicknessWithUnit.CopyTo(_lineThicknessWithUnit);
        }

        /// <summary>
        /// FragmentBorder
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never ), Browsable( false )]
        [DefaultValue(0.2)]
        public double FragmentBorder
        {
            get
            {
                return _fragmentBorder;
            }
            set
            {
                // Same change-guarded pattern, with no range check on the border.
                if (_fragmentBorder != value)
                {
                    _fragmentBorder = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// Mode
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(ApplicationMode.Isis)]
        public ApplicationMode Mode
        {
            get
            {
                return _applicationMode;
            }
            set
            {
                // Only the enum is stored and announced; nothing here depends on which mode is
                // chosen.
                if (_applicationMode != value)
                {
                    _applicationMode = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// PolymerBeadRadius
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(0.3)]
        public double PolymerBeadRadius
        {
            get
            {
                return _polymerBeadRadius;
            }
            set
            {
                if (_polymerBeadRadius != value)
                {
                    _polymerBeadRadius = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// PurityDefinedForCenter
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(true)]
        public bool PurityDefinedForCenter
        {
            get
            {
                return _purityDefinedForCenter;
            }
            set
            {
                if (_purityDefinedForCenter != value)
                {
                    _purityDefinedForCenter = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// ReactionCenterLabelSize
        /// </summary> 
        [Description("Text height on bond reaction centers as a fraction of average bond length. Default: 0.45")]
        [DefaultValue(0.45)]
        public double ReactionCenterLabelSize
        {
            get
            {
                return _reactionCenterLabelSize;
            }
            set
            {
                // The value is not range-checked, so zero or negative sizes are stored as given.
                if (_reactionCenterLabelSize != value)
                {
                    _reactionCenterLabelSize = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// Version Display (top left)
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue("ChimePro Renderer V2.6")]
        public string RendererVersionText
        {
            get
            {
                return _rendererVersionText;
            }
            set
            {
                // The change test handles null. Null to null raises nothing, while null to text
                // and text to null both count as changes. Two non-null strings are compared with
                // the ordinal String.Equals.
                if ((_rendererVersionText == null && value != null) || (_rendererVersionText != null && !_rendererVersionText.Equals(value)))
                {
                    _rendererVersionText = value;                     
                    RaisePropertiesChangedEvent();  
                }
            }
        }

        /// <summary>
        /// RgLogicLabelSize
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(0.45)]
        public double RgLogicLabelSize
        {
            get
            {
                return _rgLogicLabelSize;
            }
            set
            {
                // Same change-guarded pattern as the other hidden sizes.
                if (_rgLogicLabelSize != value)
                {
                    _rgLogicLabelSize = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// RgLogicLabelHorizontalOffset
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(1.0)]
        public double RgLogicLabelHorizontalOffset
        {
            get
            {
                return _rgLogicLabelHorizontalOffset;
            }
            set
            {
                // Same change-guarded pattern, with no range check on the offset.
                if (_rgLogicLabelHorizontalOffset != value)
                {
                    _rgLogicLabelHorizontalOffset = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// RgroupDefnBorder
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(0.3)]
        public double RgroupDefnBorder
        {
            get
            {
                return _rgroupDefnBorder;
            }
            set
            {
                // Same pattern; the border is stored as any double.
                if (_rgroupDefnBorder != value)
                {
                    _rgroupDefnBorder = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// RxnArrowLength
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [DefaultValue(2.0)]
        public double RxnArrowLength
        {
            get
            {
                return _rxnArrowLength;
            }
            set
            {
                // Hidden only from IntelliSense, not from the grid, because there is no
                // Browsable(false).
                if (_rxnArrowLength != value)
                {
                    _rxnArrowLength = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// RxnLabelSize (as a fraction of average bond length) we just set the browsable attrs to false because the size of RxnLabelSize is not user-defined
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        public double RxnLabelSize
        {
            get
            {
                return _rxnLabelSize;
            }
            set
            {
                // There is no DefaultValue attribute because the default depends on ChemLabelFont.
                // ShouldSerializeRxnLabelSize and ResetRxnLabelSize supply that default at run
                // time.
                if (_rxnLabelSize != value)
                {
                    _rxnLabelSize = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// For machine goes with the preference file 
        /// </summary> 
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public bool ShouldSerializeRxnLabelSize()
        {
            // The default is the label font size plus 2; a font Size of 10 makes 12 the default.
            // Any other stored value is serialized.
            return _rxnLabelSize != ChemLabelFont.Size + 2.0f;
        }

        /// <summary>
        /// For machine goes with the preference file 
        /// </summary> 
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public void ResetRxnLabelSize()
        {
            // Reset follows the current font, so after a font change it gives a different number.
            // No change event is raised.
            _rxnLabelSize = ChemLabelFont.Size + 2.0f;
        }

        /// <summary>
        /// RxnMemberHorizontalOffset
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(0.66)]
        public double RxnMemberHorizontalOffset
        {
            get
            {
                return _rxnMemberHorizontalOffset;
            }
            set
            {
                // Same change-guarded pattern as the neighbouring offsets.
                if (_rxnMemberHorizontalOffset != value)
                {
                    _rxnMemberHorizontalOffset = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }


        /// <summary>
        /// If true, Editor selects last drawn items from drawing tools
        /// </summary> 
        [Description("If true, Editor selects last drawn items from drawing tools. Default: true")]
        [DefaultValue(true)]
        public bool SelectLastDrawnItems
        {
            get { return _selectLastDrawnItems; }
            set
            {
                // There is no change guard, so every assignment, including the current value,
                // stores the value and raises RaisePropertiesChangedEvent.
                _selectLastDrawnItems = value;
                RaisePropertiesChangedEvent();
            }
        }

        /// <summary>
        /// Gestures used by renditor to invoke template editor.
        /// </summary> 
        [Description("Renditor only: Gesture to invoke the Template Editor. Default: DoubleClick")]
        [DefaultValue(TemplateEditorInvokingGestures.DoubleClick)]
        public TemplateEditorInvokingGestures TemplateEditorInvokingGesture
        {
            get { return _templateEditorInvokingGesture;}
            set
            {
                // Like SelectLastDrawnItems, this setter raises the event on every assignment,
                // whether or not the gesture changed.
                _templateEditorInvokingGesture = value;
                RaisePropertiesChangedEvent();
            }
        }


        /// <summary>
        /// ShowVersion (upper left corner)
        /// </summary> 
        [EditorBrowsable( EditorBrowsableState.Never )]
        [Browsable( false )]
        [DefaultValue(false)]
        public bool ShowVersion
        {
            get
            {
                return _showVersion;
            }
            set
            {
                // Only a change of the flag raises the event.
                if (_showVersion != value)
                {
                    _showVersion = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }
        
        /// <summary>
        /// TextBorder distance between drawn text to bonds/sketch objects drawn near text field 
        /// </summary> 
        [Browsable( false )]
        public double TextBorder
        {
            get
            {
                return _textBorder;
            }
            set
            {
                // The double is three times the twin's inch value. When the new value equals
                // NumberInInch * 3.0, as it does when TextBorderWithUnit calls in, the twin keeps
                // its unit and Dynamic flag. Otherwise SetValueInObjectUnit receives the value
                // unchanged. For example, a twin at 0.5 inch gives 1.5, and assigning 2.0 directly
                // passes 2.0 on.
                if (_textBorder != value)
                {
                    _textBorder = value;
                    double unitTextBorder = _textBordersWithUnit.NumberInInch * 3.0;
                    if (value != unitTextBorder)
                    { 
                        _textBordersWithUnit.SetValueInObjectUnit(value);
                    }
                    RaisePropertiesChangedEvent();   
                    // The general event comes first, then the known-property event, matching the
                    // thickness properties.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("TextBorder"));
                }
            }
        }
         
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public bool ShouldSerializeTextBorder()
        {
            // The default double is derived the same way as in the setter: three times the default
            // twin's inch value.
            return _textBorder != defaultTextBordersWithUnit.NumberInInch * 3.0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void ResetTextBorder()
        {
            // Resets only the double. The twin and its Dynamic flag stay as they were, and no
            // event is raised.
            _textBorder = defaultTextBordersWithUnit.NumberInInch * 3.0;    
        }

        /// <summary>
        /// TextBorderWithUnit distance between drawn text to bonds/sketch objects drawn near text field 
        /// </summary> 
        [Editor(typeof(Preferences.TypeEditors.NumberUnitEditorV2), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("Width of the margin around the text to the bond in cm, inch, or point. Default: 1.5 pt false")]  
        [DefaultValue(typeof(NumberUnitV2), "1.5 pt false")]
        public NumberUnitV2 TextBorderWithUnit
        {
            get
            {
                return _textBordersWithUnit;
            }
            set
            {
                // Validation runs on the caller's Number before any Dynamic adjustment below.
                // Null, a Number of 0 or less, and anything above 72 points throw
                // ArgumentException.
                if (value == null || value.Number <= 0 || value.NumberInPoint > 72)
                {
                    throw new ArgumentException("Atom label width must be greater than 0 and less than 72 points.");
                }
                else
                {
                    // The Equal check compares the caller's object as given, including its Dynamic
                    // flag, before any rewriting.
                    if (!value.Equals(_textBordersWithUnit))
                    { 
                        
                        // Dynamic ignores the caller's Number and Unit. The border becomes 5
                        // percent of the standard bond length in that length's unit; a bond length
                        // of 0.8 cm gives 0.04 cm. The incoming object itself is rewritten before
                        // being copied in.
                        if (value.Dynamic)
                        {
                            NumberUnit currentBL = _standardBondLengthWithUnit;
                            value.Unit = currentBL.Unit;
                            value.Number = currentBL.Number * (5.0 / 100);
                            value.CopyTo(_textBordersWithUnit);
                        }
                        else { 
                            // Switching Dynamic from true to false discards the caller's number
                            // and unit and restores the default's Number, Unit and Dynamic. If the
                            // value was already non-dynamic, it is copied as given.
                            if (value.Dynamic != _textBordersWithUnit.Dynamic)
                            {
                                value.Unit = defaultTextBordersWithUnit.Unit;
                                value.Number = defaultTextBordersWithUnit.Number;
                                value.Dynamic = defaultTextBordersWithUnit.Dynamic;
                                value.CopyTo(_textBordersWithUnit);                             
                            }
                            else 
                                    value.CopyTo(_textBordersWithUnit);

                        }
                       // This runs after value may have been rewritten above, so TextBorder gets
                       // three times the final inch value. Because that equals the twin's value,
                       // the TextBorder setter leaves the twin alone and only stores and notifies.
                       TextBorder = value.NumberInInch * 3.0;
                    }
                }
            }
        }
         
        [EditorBrowsable(EditorBrowsableState.Never)]  
        public bool ShouldSerializeTextBorderWithUnit()
        {
            // There is no DefaultValue attribute on the getter, so this comparison with
            // defaultTextBordersWithUnit decides whether the text border is written out.
            return !defaultTextBordersWithUnit.Equals(_textBordersWithUnit);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)] 
        public void ResetTextBorderWithUnit()
        {
            // Copies the default, including its Dynamic flag, into the held object. TextBorder is
            // not recomputed and no event is raised.
            defaultTextBordersWithUnit.CopyTo(_textBordersWithUnit);
        }

        /// <summary>
        /// For Editor and Renditor, not Renderer or HeadlessRenderer:
        /// True means output V3000 format.
        /// </summary> 
        [Description("For Editor and Renditor, not Renderer or HeadlessRenderer: output V3000 format. Default: false")]
        [DefaultValue(false)]
        public bool ForceV3000
        {
            get
            {
                // There is no field here: the flag lives on molPrefs, and both get and set go
                // straight to it.
                return molPrefs.ForceV3000;        
            }
            set
            {
                if (molPrefs.ForceV3000 != value)
                {                    
                   molPrefs.ForceV3000 = value;
                   RaisePropertiesChangedEvent();  
                }
            }
        }

        /// <summary>
        /// Whether to show a dialog when resizing by adding/removing atoms
        /// </summary> 
        [Description("To Hide Resizing dialog, hide resizing dialog when large file is loaded. Default: On")]
        [DefaultValue(true), DisplayName("Show Resize Drawing Dialog")]
        public bool ResizeDialog
        {
            get
            {
                return _resizeDialog;
            }
            set
            {
                // DisplayName changes only the label shown in the grid; the property name
                // ResizeDialog is unchanged.
                if (_resizeDialog != value)
                {
                    _resizeDialog = value;                     
                    RaisePropertiesChangedEvent();   
                }
            }
        }

        /// <summary>
        /// For Editor and Renditor, not Renderer or HeadlessRenderer: 
        /// 
        /// Whether to show a dialog when Cahn-Ingold-Prelog (CIP naming rule)
        /// determination takes too long to assign proper stereochemical 
        /// parities on atoms and bonds
        /// </summary> 
        [Description("Whether to show/hide the Cahn-Ingold-Prelog (CIP naming rule) timeout dialog. Default: On")]
        [DefaultValue(true),DisplayName("Show stereochemical (CIP rule) timeout dialog")]
        public bool CIPTimeout
        {
            get
            {
                return _cipTimeOutDialog;
            }
            set
            {
                // Change-guarded like the other dialog switches.
                if (_cipTimeOutDialog != value)
                {
                    _cipTimeOutDialog = value;
                    RaisePropertiesChangedEvent();  
                }
            }
        }  
         
        [DefaultValue(DefaultDrawingTool.Automatic)]
        [Description("Default drawing tool to open on start-up. Default: Automatic. In case of Automatic, All-purpose Drawing Tool will be selected on start-up and also while opening any non SCSR MOL files.")]
        [DisplayName("Default Drawing Tool")]
        [XmlIgnore]
        public DefaultDrawingTool DefaultDrawingTool
        {
            get
            {
                // The value is read from the per-user key store on every get, with "Automatic" as
                // the fallback. Enum.Parse is case-sensitive and throws if the stored text is not
                // a member name. XmlIgnore keeps the property out of XML serialization.
                return (DefaultDrawingTool)Enum.Parse(typeof(DefaultDrawingTool),
                    DrawUtil.GetUserKey("DefaultDrawingTool", DefaultDrawingTool.Automatic.ToString()));
            }
            set
            {
                // Writes straight through to the user key, with no change check and no change
                // event.
                DrawUtil.SetUserKey("DefaultDrawingTool", value.ToString());
            }
        }  

        [Description("To save wthether Extend Canvas is ON/OFF")]
        [DefaultValue(false)]
        [DisplayName("Extend Canvas Status")]
        [Browsable(false)]
        public bool ExtendCanvasStatus
        {
            get
            {
                return _ExtendCanvasStatus;
            }
            set
            {
                // The value is stored without raising any change event, unlike most properties
                // here.
                if (_ExtendCanvasStatus != value)
                {
                    _ExtendCanvasStatus = value;  
                }
            }
        }

        /// <summary>The editor's window and toolbar layout ("Default" or "Classic") and saved positions.</summary>
        [Browsable(false)]
        public string WindowLayoutType { get; set; }
        /// <summary>
        /// These are plain auto-properties, so setting any of them raises no change event.
        /// </summary>
        [Browsable(false)]
        public string ToolbarLayoutType { get; set; }
        [Browsable(false)]
        public string WindowLocations { get; set; }
        [Browsable(false)]
        public string ToolbarLocations { get; set; }

        [DefaultValue(TemplatesDisplayStyle.Modern)]
        [Description("Default display style for templates toolbar.")]
        [DisplayName("Template Display Style")]
        [XmlIgnore]
        public TemplatesDisplayStyle DefaultTemplateStyle
        {
            get 
            {
                // None marks a value that has not been loaded yet. The first get reads the user
                // key, falling back to Modern, and caches the result in _DefaultTemplateStyle;
                // later gets return the cached value without touching the key.
                if (_DefaultTemplateStyle != TemplatesDisplayStyle.None)
                    return _DefaultTemplateStyle;

                // As with the drawing tool, stored text that is not a TemplatesDisplayStyle name
                // makes Enum.Parse throw.
                TemplatesDisplayStyle style = (TemplatesDisplayStyle)System.Enum.Parse(typeof(TemplatesDisplayStyle),
                    DrawUtil.GetUserKey("TemplatesDisplayStyle", TemplatesDisplayStyle.Modern.ToString()));

                return _DefaultTemplateStyle = style;
            }
            set
            {
                // None is ignored, so the cache can never return to the unloaded state. A real
                // style is written to the user key first and then cached, and no change event is
                // raised.
                if (TemplatesDisplayStyle.None != value)
                {
                    DrawUtil.SetUserKey("TemplatesDisplayStyle", value.ToString());

                    _DefaultTemplateStyle = value;
                }
            }
        }

        [Description("If On, Templates from centralized monomer library will be available in Sequence Panel. Default: off")]
        [DefaultValue(false)]
        [DisplayName("Use Centralized Sequence Template Library")]
        public bool SupportCentralizedLibrary
        {
            get
            {
                return _SupportCentralizedLibrary;
            }
            set
            {
                // Only the flag is stored and announced here; the library itself is not loaded or
                // queried in this setter.
                if (_SupportCentralizedLibrary != value)
                {
                    _SupportCentralizedLibrary = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        public ScaleType ScaleFit
        {
            get => scaleFit;
            // This property has no attributes and no change guard, so every assignment raises the
            // event.
            set
            {
                scaleFit = value;
                RaisePropertiesChangedEvent();
            }
        }

        [Description("For Display HELM Monomers on the Sequence tool bar. Default: false")]
        [DefaultValue(false)]
        public bool DisplayHELMMonomers
        {
            get => _displayHELMMonomers;
            set
            {
                // Change-guarded; the event fires only when the flag flips.
                if (_displayHELMMonomers != value)
                {
                    _displayHELMMonomers = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("Whether or not to follow sketch header properties on paste. Default: SketchHeaderPropertyMode.Ask")]
        [DefaultValue(SketchHeaderPropertyMode.Ask)]
        public SketchHeaderPropertyMode SketchHeaderPropertyOnPaste
        {
            get { return _sketchHeaderProp; }
            set
            {
                // Stores the paste mode; the Ask default comes only from the attribute, not from
                // the field.
                if (_sketchHeaderProp != value)
                {
                    _sketchHeaderProp = value;

                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("for Editor and Renditor, not Renderer or HeadlessRenderer: Prompt before fusing overlapped atoms if true. Default: true")]
        [DefaultValue(true)]
        public bool PromptOnFuse
        {
            get { return _promptOnFuse; }
            set
            {
                // Only a change of the flag raises the event.
                if (_promptOnFuse != value)
                {
                    _promptOnFuse = value;

                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("If true, under File menu, it will show the Print Canvas menu item which enables to print the entire canvas area. Default: false")]
        [DefaultValue(false)]
        public bool ShowPrintCanvasMenu
        {
            get { return _showPrintCanvas; }
            set
            {
                // Change-guarded like the other menu and display switches.
                if (_showPrintCanvas != value)
                {
                    _showPrintCanvas = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [Description("If On, It will display molecular weight of the selected object in the status bar. Default: On")]
        [DefaultValue(true)]
        public bool ShowMolWeightInStatusBar
        {
            get { return _ShowMolWeightInStatusBar; }
            set
            {
                // Change-guarded; the status bar display itself is driven by code that reads this
                // flag.
                if (_ShowMolWeightInStatusBar != value)
                {
                    _ShowMolWeightInStatusBar = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
        #endregion Diplay Prefernces 
    }
}
