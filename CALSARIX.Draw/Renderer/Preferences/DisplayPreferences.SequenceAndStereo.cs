/*
 * Holds the sequence-layout, bond-length, stereo and editor display settings of the partial
 * DisplayPreferences class; every setter checks its input, stores it in a backing field and raises
 * a general change event, and a few also raise a property-specific event that carries the
 * PropertyInfo. Length settings come in pairs: a NumberUnit property edited through
 * NumberUnitEditor, and a plain double equal to its NumberInInch times 3. The NumberUnit setter
 * copies into its backing object first and then assigns the double, and the double's setter
 * rewrites the NumberUnit only when the two disagree, so each pair stays in step without looping.
 * ShouldSerializeX and ResetX methods follow the component-model naming pattern, so a property
 * grid or serializer can tell non-default values apart and restore them from the defaultX fields.
 * Colors are marked XmlIgnore, so XmlSerializer skips them.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using Activator = System.Activator;
using Type = System.Type;
using Array = System.Array;

using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Interfaces;

namespace CALSARIX.Draw.Renderer.Preferences
{
    /// <summary>
    /// All properties in Preferences dialog are defined here.
    /// </summary>
    public partial class DisplayPreferences : CALSARIX.Draw.Interfaces.IPreferences
    {
        #region Sequence preferences

        /// <summary>
        /// The DefaultValue string is turned into a NumberUnit by that type's converter, and a
        /// property grid compares against it when deciding whether the value is the default.
        /// </summary>
        [DescriptionAttribute("Spacing between Sequence residue labels in cm, inch, or point. Default: 12 pt."),
        DefaultValue(typeof(NumberUnit), "12.0 pt"),
        Editor(typeof(NumberUnitEditor), typeof(UITypeEditor))]
        public NumberUnit SequenceSpacingWithUnit
        {
            get { return _sequenceSpacingWithUnit; }
            set
            {
                // A null value is rejected before Equals is reached, so Equals is never called
                // with null.
                if (value == null)
                {
                    throw new ArgumentException("null value for SequenceSpacingWithUnit");
                }
                if (value != null && !value.Equals(_sequenceSpacingWithUnit))
                {
                    // NumberInPoint decides the outcome: a positive value is accepted, while zero
                    // and negative values throw with different messages. A value equal to the
                    // current one falls through silently and raises no event.
                    if (value.NumberInPoint > 0)
                    {
                        // The new value is copied into the existing backing object rather than
                        // replacing the reference, so anyone holding the object from the getter
                        // sees the change. For example, 12 pt is 12/72 ≈ 0.1667 inch, so the
                        // double becomes 0.5.
                        value.CopyTo(_sequenceSpacingWithUnit);
                        SequenceSpacing = value.NumberInInch * 3d;
                    }
                    else if (value.NumberInPoint == 0)
                    {
                        throw new System.ArgumentException("Sequence Spacing must be greater than 0.");
                    }
                    else
                    {
                        throw new System.ArgumentException("Sequence Spacing must be positive value.");
                    }

                }
            }
        }

        /// <summary>
        /// The component model finds this method by its name. It returns true when the stored value
        /// differs from defaultSequenceSpacingWithUnit, so the value is written out only when it
        /// has changed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSequenceSpacingWithUnit()
        {
            return !defaultSequenceSpacingWithUnit.Equals(this._sequenceSpacingWithUnit);
        }
        /// <summary>
        /// This writes the default straight into the backing object. No change event is raised, and
        /// the paired SequenceSpacing double is not updated here.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSequenceSpacingWithUnit()
        {
            defaultSequenceSpacingWithUnit.CopyTo(this._sequenceSpacingWithUnit);
        }

        /// <summary>
        /// This is the plain-number form of SequenceBlockSpacingWithUnit, equal to that object's
        /// NumberInInch times 3.
        /// </summary>
        [DescriptionAttribute("Block spacing between Sequence residue labels in Sequence display. Default: 1, which is 20 points")]
        public double SequenceBlockSpacing
        {
            get { return this._sequenceBlockSpacing; }
            set
            {
                // Zero and negative values are rejected here, just as the NumberUnit setter
                // rejects them.
                if (value <= 0)
                {
                    throw new System.ArgumentException(string.Format("Block spacing of sequence residue has to be positive value."));
                }

                // Assigning the current value again does nothing, so no event is raised.
                if (this._sequenceBlockSpacing != value)
                {
                    // Make Units setting be in sync with this value
                    _sequenceBlockSpacing = value;
                    // This works out what the unit object currently stands for. When the call
                    // comes from SequenceBlockSpacingWithUnit, that object already holds the new
                    // value, the two match, and SetValueInObjectUnit is skipped, which stops the
                    // two setters from calling each other. When the double is set directly, for
                    // example to 1.0 while the object holds 20 pt (20/72*3 ≈ 0.833), they differ
                    // and the object is rewritten.
                    double lValInSketchUnit = _sequenceBlockSpacingWithUnit.NumberInInch * 3d;
                    if (value != lValInSketchUnit)
                    {
                        _sequenceBlockSpacingWithUnit.SetValueInObjectUnit(value);
                    }

                    // The event is raised only after both representations hold the new value.
                    RaisePropertiesChangedEvent();
                }
            }
        }
        /// <summary>
        /// The test is exact double equality against the converted default, so any difference at
        /// all counts as non-default.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSequenceBlockSpacing()
        {
            double lDefaultValue = defaultSequenceBlockSpacingWithUnit.NumberInInch * 3d;
            return !(_sequenceBlockSpacing == lDefaultValue);
        }
        /// <summary>
        /// Only the double is reset: the NumberUnit object is left alone and no change event is
        /// raised.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSequenceBlockSpacing()
        {
            _sequenceBlockSpacing = defaultSequenceBlockSpacingWithUnit.NumberInInch * 3d;
        }

        /// <summary>
        /// This is the unit-bearing half of the block-spacing pair. It has the same rules as
        /// SequenceSpacingWithUnit, and it feeds SequenceBlockSpacing.
        /// </summary>
        [DescriptionAttribute("Block spacing between Sequence residue labels in cm, inch, or point. Default: 20 pt."),
        DefaultValue(typeof(NumberUnit), "20.0 pt"),
        Editor(typeof(NumberUnitEditor), typeof(UITypeEditor))]
        public NumberUnit SequenceBlockSpacingWithUnit
        {
            get { return _sequenceBlockSpacingWithUnit; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("null value for SequenceBlockSpacingWithUnit");
                }
                if (value != null && !value.Equals(_sequenceBlockSpacingWithUnit))
                {
                    if (value.NumberInPoint > 0)
                    {
                        // Because the copy happens first, the SequenceBlockSpacing setter finds
                        // the unit object already matching and leaves it alone; that setter then
                        // raises the change event.
                        value.CopyTo(_sequenceBlockSpacingWithUnit);
                        this.SequenceBlockSpacing = value.NumberInInch * 3d;
                    }
                    else if (value.NumberInPoint == 0)
                    {
                        throw new System.ArgumentException("Sequence Block spacing must be greater 0.");
                    }
                    else
                    {
                        throw new System.ArgumentException("Sequence Block spacing must be positive value.");
                    }
                }
            }
        }


        /// <summary>
        /// This is true whenever the stored block spacing differs from
        /// defaultSequenceBlockSpacingWithUnit according to NumberUnit.Equals.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSequenceBlockSpacingWithUnit()
        {
            return !defaultSequenceBlockSpacingWithUnit.Equals(this._sequenceBlockSpacingWithUnit);
        }
        /// <summary>
        /// This restores the default into the existing object without raising an event or touching
        /// SequenceBlockSpacing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSequenceBlockSpacingWithUnit()
        {
            defaultSequenceBlockSpacingWithUnit.CopyTo(this._sequenceBlockSpacingWithUnit);
        }

        /// <summary>
        /// This is the plain-number form of SequenceLineSpacingWithUnit. For example, 24 pt is
        /// 24/72 ≈ 0.333 inch, times 3 gives 1.0, which is the default named in the description.
        /// </summary>
        [DescriptionAttribute("Spacing between Sequence residue lines in Sequence display. Default: 1, which is 24 points")]
        public double SequenceLineSpacing
        {
            get { return this._sequenceLineSpacing; }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentException(string.Format("Spacing of sequence residue lines has to be positive value."));
                }

                if (this._sequenceLineSpacing != value)
                {
                    // Make Units setting be in sync with this value
                    _sequenceLineSpacing = value;
                    // When the call comes from the NumberUnit setter, this matches the new value
                    // and the unit object is left as it is. A direct assignment that differs
                    // rewrites the object through SetValueInObjectUnit.
                    double lValInSketchUnit = _sequenceLineSpacingWithUnit.NumberInInch * 3d;
                    if (value != lValInSketchUnit)
                    {
                        _sequenceLineSpacingWithUnit.SetValueInObjectUnit(value);
                    }

                    RaisePropertiesChangedEvent();
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSequenceLineSpacing()
        {
            double lDefaultValue = defaultSequenceLineSpacingWithUnit.NumberInInch * 3d;
            // This compares exactly against the default converted the same way the setter converts
            // values.
            return !(_sequenceLineSpacing == lDefaultValue);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSequenceLineSpacing()
        {
            // Only the double is restored; no event is raised.
            _sequenceLineSpacing = defaultSequenceLineSpacingWithUnit.NumberInInch * 3d;
        }

        /// <summary>
        /// Same validation and ordering as the other spacing pairs; an accepted value flows on into
        /// SequenceLineSpacing.
        /// </summary>
        [DescriptionAttribute("Spacing between Sequence residue lines in cm, inch, or point. Default: 24 pt."),
        DefaultValue(typeof(NumberUnit), "24.0 pt"),
        Editor(typeof(NumberUnitEditor), typeof(UITypeEditor))]
        public NumberUnit SequenceLineSpacingWithUnit
        {
            get { return _sequenceLineSpacingWithUnit; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentException("null value for SequenceLineSpacingWithUnit");
                }
                if (value != null && !value.Equals(_sequenceLineSpacingWithUnit))
                {
                    if (value.NumberInPoint > 0)
                    {
                        // Copying before assigning the double keeps the double's setter from
                        // writing the unit object back.
                        value.CopyTo(_sequenceLineSpacingWithUnit);
                        this.SequenceLineSpacing = value.NumberInInch * 3d;
                    }
                    else if (value.NumberInPoint == 0)
                    {
                        throw new System.ArgumentException("Sequence line spacing must be greater than 0.");
                    }
                    else
                    {
                        throw new System.ArgumentException("Sequence line spacing must be positive value.");
                    }
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSequenceLineSpacingWithUnit()
        {
            // This returns true when the line spacing object differs from its default.
            return !defaultSequenceLineSpacingWithUnit.Equals(this._sequenceLineSpacingWithUnit);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetSequenceLineSpacingWithUnit()
        {
            // This copies the default into the live object; listeners are not notified.
            defaultSequenceLineSpacingWithUnit.CopyTo(this._sequenceLineSpacingWithUnit);
        }

        /// <summary>
        /// The change event is raised only when the flag actually flips.
        /// </summary>
        [DescriptionAttribute("If this setting is true, chain is displayed in sequences. Default: true"),
        DefaultValue(true)]
        public bool DisplayChain
        {
            get
            {
                return _displayChain;
            }
            set
            {
                if (this._displayChain != value)
                {
                    this._displayChain = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// XmlSerializer skips this value, and its setter raises no change event, unlike the
        /// display settings around it.
        /// </summary>
        [XmlIgnore]
        public bool HasCIPTimeOut
        {
            get { return _hasCIPtimeout; }
            set { _hasCIPtimeout = value; }
        }

        /// <summary>
        /// Not written by XmlSerializer, because of XmlIgnore.
        /// </summary>
        [DescriptionAttribute("Color of the disulfide bond in sequence. Default: Red"),
        DefaultValue(typeof(Color), "Red"), XmlIgnore]
        public Color DisulfideBondColor
        {
            get { return this._disulfideBondColor; }
            set
            {
                // Colors are compared in two steps. The != test also sees named or known-color
                // state, while ToArgb compares only the channel values. For example, Color.Red
                // against Color.FromArgb(255, 255, 0, 0) passes the first test but not the second,
                // so the field is replaced and no event is raised.
                if (this._disulfideBondColor != value)
                {
                    if (this._disulfideBondColor.ToArgb() != value.ToArgb())
                    {
                        this._disulfideBondColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        // Same ARGB value with a different Color identity: the new value is stored
                        // so the getter returns it, but no change is announced.
                        this._disulfideBondColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Color of the crosslink in sequence. Default: Black"),
        DefaultValue(typeof(Color), "Black"), XmlIgnore]
        public Color CrosslinkDefaultColor
        {
            get
            {
                return this._crosslinkDefaultColor;
            }
            set
            {
                // Same two-step color comparison as DisulfideBondColor: an event is raised only
                // when the ARGB value changes.
                if (this._crosslinkDefaultColor != value)
                {
                    if (this._crosslinkDefaultColor.ToArgb() != value.ToArgb())
                    {
                        this._crosslinkDefaultColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._crosslinkDefaultColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Color of the crosslink that forms lactam bridge in sequence. Default: Blue"),
        DefaultValue(typeof(Color), "Blue"), XmlIgnore]
        public Color CrosslinkLactamColor
        {
            get
            {
                return this._crosslinkLactamColor;
            }
            set
            {
                // An event is raised only on an ARGB change. A Color that differs only in name is
                // stored silently.
                if (this._crosslinkLactamColor != value)
                {
                    if (this._crosslinkLactamColor.ToArgb() != value.ToArgb())
                    {
                        this._crosslinkLactamColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._crosslinkLactamColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Color of the crosslink that forms lactone bridge in sequence. Default: Green"),
        DefaultValue(typeof(Color), "Green"), XmlIgnore]
        public Color CrosslinkLactoneColor
        {
            get
            {
                return this._crosslinkLactoneColor;
            }
            set
            {
                // The same compare-then-ARGB rule applies to the lactone color.
                if (this._crosslinkLactoneColor != value)
                {
                    if (this._crosslinkLactoneColor.ToArgb() != value.ToArgb())
                    {
                        this._crosslinkLactoneColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._crosslinkLactoneColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// The backing field is _variantColor, not a name derived from the property, so search for
        /// that field when tracing where this color is read.
        /// </summary>
        [DescriptionAttribute("Background color of the mutated label in sequence. Default: Blue"),
        DefaultValue(typeof(Color), "Blue"), XmlIgnore]
        public Color MutatedSequenceBackColor
        {
            get { return this._variantColor; }
            set
            {
                if (this._variantColor != value)
                {
                    if (this._variantColor.ToArgb() != value.ToArgb())
                    {
                        this._variantColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._variantColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// The backing field is _variantLabelColor; the two-step comparison decides whether an
        /// event fires.
        /// </summary>
        [DescriptionAttribute("Color of the mutated sequence label. Default: White"),
        DefaultValue(typeof(Color), "White"), XmlIgnore]
        public Color MutatedSequenceLabelColor
        {
            get { return this._variantLabelColor; }
            set
            {
                if (this._variantLabelColor != value)
                {
                    if (this._variantLabelColor.ToArgb() != value.ToArgb())
                    {
                        this._variantLabelColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._variantLabelColor = value;
                    }
                }
            }
        }

        /// <summary>
        /// The backing field is _modifiedColor; a new value with the same ARGB does not notify
        /// listeners.
        /// </summary>
        [DescriptionAttribute("Color of modified residue in sequence. Default: Red"),
        DefaultValue(typeof(Color), "Red"), XmlIgnore]
        public Color ModifiedSequenceColor
        {
            get { return this._modifiedColor; }
            set
            {
                if (this._modifiedColor != value)
                {
                    if (this._modifiedColor.ToArgb() != value.ToArgb())
                    {
                        this._modifiedColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._modifiedColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Color of the sequence labels in sequence view. Default: Black"),
        DefaultValue(typeof(Color), "Black"), XmlIgnore]
        public Color SequenceLabelColor
        {
            get { return this._sequenceLabelColor; }
            set
            {
                // An event is raised only when the sequence label color's ARGB value changes.
                if (this._sequenceLabelColor != value)
                {
                    if (this._sequenceLabelColor.ToArgb() != value.ToArgb())
                    {
                        this._sequenceLabelColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._sequenceLabelColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Color of the chain in sequence. Default: LightGreen"),
        DefaultValue(typeof(Color), "LightGreen"), XmlIgnore]
        public Color ChainColor
        {
            get { return this._chainColor; }
            set
            {
                // The chain color follows the same rule: store on any Color change, notify only on
                // an ARGB change.
                if (this._chainColor != value)
                {
                    if (this._chainColor.ToArgb() != value.ToArgb())
                    {
                        this._chainColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._chainColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Alternate color of the chain in sequence. Default: LightBlue"),
        DefaultValue(typeof(Color), "LightBlue"), XmlIgnore]
        public Color ChainAlternateColor
        {
            get { return this._chainAlternateColor; }
            set
            {
                // The alternate chain color is stored and announced independently of ChainColor.
                if (this._chainAlternateColor != value)
                {
                    if (this._chainAlternateColor.ToArgb() != value.ToArgb())
                    {
                        this._chainAlternateColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._chainAlternateColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Color of additional chain types like Signal Peptides in sequence. Default: Wheat"),
        DefaultValue(typeof(Color), "Wheat"), XmlIgnore]
        public Color ChainAdditionalColor
        {
            get { return this._chainAdditionalColor; }
            set
            {
                // Same two-step comparison as the other sequence colors.
                if (this._chainAdditionalColor != value)
                {
                    if (this._chainAdditionalColor.ToArgb() != value.ToArgb())
                    {
                        this._chainAdditionalColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._chainAdditionalColor = value;
                    }
                }
            }
        }
        #endregion Sequence preferences

        #region Contracted atom group preferences
        /// <summary>
        /// Browsable(false) keeps this number out of the property grid. It reports the bond length
        /// as the unit object's NumberInDecipoint; for 1.0 cm that is about 283.46, as the
        /// description says.
        /// </summary>
        [DescriptionAttribute("Default: 283.46 sketch units, which is 1.0 cm"),
        Browsable(false)]
        public double StandardBondLength
        {
            get
            {
                return this._standardBondLengthWithUnit.NumberInDecipoint;
            }
            set
            {
                // The setter scales the current value and keeps its unit. For example, with 1.0 cm
                // stored (≈283.46), setting 566.92 gives a ratio of 2 and a copy holding 2.0 cm.
                // That copy goes through StandardBondLengthWithUnit, so the range check and events
                // apply.
                double lRatio = value / this._standardBondLengthWithUnit.NumberInDecipoint;
                // A fresh object is used so the stored length is not changed before the validating
                // setter compares against it.
                NumberUnit lNewNumberUnit = new NumberUnit();
                this._standardBondLengthWithUnit.CopyTo(lNewNumberUnit);
                lNewNumberUnit.Number *= lRatio;
                this.StandardBondLengthWithUnit = lNewNumberUnit;
            }
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStandardBondLength()
        {
            // The 0.0001 cm tolerance treats values this close to the default as the default,
            // unlike the exact Equals test in ShouldSerializeStandardBondLengthWithUnit.
            return (Math.Abs(this._standardBondLengthWithUnit.NumberInCm - defaultStandardBondLengthWithUnit.NumberInCm) > 0.0001);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetStandardBondLength()
        {
            // This writes the default directly, so it skips the range check, the label margin
            // update and every change event.
            defaultStandardBondLengthWithUnit.CopyTo(this._standardBondLengthWithUnit);
        }

        [DescriptionAttribute("Average length of bonds. In cm, inch, or point. Default: 1.0 cm"),
        DefaultValue(typeof(NumberUnit), "1.0 cm"),
        Editor(typeof(NumberUnitEditor), typeof(UITypeEditor))]
        public NumberUnit StandardBondLengthWithUnit
        {
            get { return this._standardBondLengthWithUnit; }
            set
            {
                // A null value is rejected before NumberInCm is read.
                if (value == null)
                {
                    throw new ArgumentException("null value for StandardBondLengthWithUnit");
                }
                // Make sure avg bond length is within the allowed range
                if ((value.NumberInCm <= STD_BOND_LEN_MIN_CM) || (value.NumberInCm >= STD_BOND_LEN_MAX_CM))
                {
                    // Both bounds are exclusive: a length of exactly STD_BOND_LEN_MIN_CM or
                    // STD_BOND_LEN_MAX_CM throws.
                    throw new System.ArgumentException(string.Format("Bond length should be more than " + STD_BOND_LEN_MIN_CM + "cm and less than " +
                            STD_BOND_LEN_MAX_CM + " cm"));
                }
                // An accepted change runs in this order: store the value, recompute the dynamic
                // label margin from the new length, raise the general event, then raise the event
                // for this property. SetStandardBondLengthWithUnit and SetAtomLabelMargin can each
                // raise the general event too, so one change may raise it up to three times.
                if (!value.Equals(this._standardBondLengthWithUnit))
                {
                    // The value has already passed the range check, so the clamping inside this
                    // method never applies on this path.
                    this.SetStandardBondLengthWithUnit(value);

                    //update Atom Label Margin for new Standard Bond
                    this.SetAtomLabelMargin();

                    RaisePropertiesChangedEvent();
                    // GetProperty looks the property up by this string and returns null if nothing
                    // matches, so the string must follow any rename of the property.
                    RaiseKnownPropertiesChangedEvent(this.GetType().GetProperty("StandardBondLengthWithUnit"));
                }
            }
        }

        /// <summary>
        /// Sets values for the Atom Label Margin percentage
        /// </summary>
        private void SetAtomLabelMargin()
        {
            // The margin is recomputed only when the text-border setting is Dynamic; a fixed
            // margin is left untouched.
            if (this._textBordersWithUnit.Dynamic)
            {
                // This is a reference to the stored bond-length object, not a copy, and it is only
                // read here.
                NumberUnit lBondLengthUnit = this._standardBondLengthWithUnit;

                // The unit is set before the number, so the 5% figure is read in the bond length's
                // own unit. For example, 1.0 cm gives a margin of 0.05 cm, and 0.05/2.54*3 ≈ 0.059
                // is assigned to TextBorder.
                this._textBordersWithUnit.Unit = lBondLengthUnit.Unit;
                this._textBordersWithUnit.Number = lBondLengthUnit.Number * 0.05;
                this.TextBorder = this._textBordersWithUnit.NumberInInch * 3d;

                RaisePropertiesChangedEvent();
            }
        }

        /// <summary>
        /// This raises the property-specific event for the bond length without changing anything,
        /// so listeners react as though the current value had just been set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ForceSetStandardBondLength()
        {
            RaiseKnownPropertiesChangedEvent(this.GetType().GetProperty("StandardBondLengthWithUnit"));
        }
        /// <summary>
        /// This public setter clamps instead of throwing: a value at or below the minimum becomes
        /// 0.03 cm, and one at or above the maximum becomes 24.99 cm. It does not update the label
        /// margin or raise the property-specific event. It raises the general event even when the
        /// value is unchanged, and a null argument fails when NumberInCm is read.
        /// </summary>
        public void SetStandardBondLengthWithUnit(NumberUnit val)
        {
            if (val.NumberInCm <= STD_BOND_LEN_MIN_CM)
            {
                // Replacing val with a new object leaves the caller's argument unchanged.
                val = new NumberUnit(0.03, Units.Cm);	// If number becomes too small, make the smallest number possible
            }
            else if (val.NumberInCm >= STD_BOND_LEN_MAX_CM)
            {
                val = new NumberUnit(24.99, Units.Cm);
            }
            // The result is copied into the existing stored object, so references obtained earlier
            // from the getter see the new length.
            val.CopyTo(_standardBondLengthWithUnit);
            RaisePropertiesChangedEvent();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStandardBondLengthWithUnit()
        {
            // This returns true when the stored length differs from
            // defaultStandardBondLengthWithUnit under NumberUnit.Equals.
            return !defaultStandardBondLengthWithUnit.Equals(this._standardBondLengthWithUnit);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetStandardBondLengthWithUnit()
        {
            // This restores the default into the live object without events or a margin
            // recalculation.
            defaultStandardBondLengthWithUnit.CopyTo(this._standardBondLengthWithUnit);
        }
        #endregion

        #region Stereo preferences
        /// <summary>
        /// Excluded from XML serialization. A new Color raises an event only when its ARGB value
        /// changes.
        /// </summary>
        [DescriptionAttribute("Color of absolute stereogroups. Default: Maroon"),
        DefaultValue(typeof(Color), "Red"), XmlIgnore]
        public Color StereoAbsColor
        {
            get { return this._stereoAbsColor; }
            set
            {
                if (this._stereoAbsColor != value)
                {
                    if (this._stereoAbsColor.ToArgb() != value.ToArgb())
                    {
                        this._stereoAbsColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._stereoAbsColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Text for absolute stereo labels. Default: abs"),
        DefaultValue("abs")]
        public string StereoAbsLabel
        {
            get { return this._stereoAbsLabel; }
            set
            {
                // Labels are compared as strings by value. There is no validation, so null or
                // empty text is stored as given.
                if (this._stereoAbsLabel != value)
                {
                    this._stereoAbsLabel = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DescriptionAttribute("Color for And stereogroups. Default: MediumBlue"),
        DefaultValue(typeof(Color), "MediumBlue"), XmlIgnore]
        public Color StereoAndColor
        {
            get { return this._stereoAndColor; }
            set
            {
                // An And-group color with the same ARGB value is stored without an event.
                if (this._stereoAndColor != value)
                {
                    if (this._stereoAndColor.ToArgb() != value.ToArgb())
                    {
                        this._stereoAndColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._stereoAndColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Character for And stereogroup before number. Default character is ampersand"),
        DefaultValue("&")]
        public string StereoAndLabel
        {
            get { return this._stereoAndLabel; }
            set
            {
                // Any text is accepted, including null or empty, and an event is raised only on a
                // real change.
                if (this._stereoAndLabel != value)
                {
                    this._stereoAndLabel = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DescriptionAttribute("Length of side for box around stereo centers as a fraction of average bond length. Default: 0.3"),
        DefaultValue(0.3)]
        public double StereoBoxSize
        {
            get { return this._stereoBoxSize; }
            set
            {
                // There is no range check, so zero or negative fractions are stored as they are.
                if (this._stereoBoxSize != value)
                {
                    this._stereoBoxSize = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DescriptionAttribute("What to color for stereogroup. Default: StereoGroupDisplayMode.LabelsOnly"),
        DefaultValue(StereoGroupDisplayMode.LabelsOnly)]
        public StereoGroupDisplayMode StereoGroupDisplay
        {
            get { return this._stereoGroupDisplay; }
            set
            {
                // An enum property accepts any value cast to the enum type, including undefined
                // ones; it is stored and announced like any other change.
                if (this._stereoGroupDisplay != value)
                {
                    this._stereoGroupDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DescriptionAttribute("Decides default stereochemistry on drawing"),
        DefaultValue(StereoChemistryModeEnum.Absolute)]
        public StereoChemistryModeEnum StereoChemistryMode
        {
            get
            {
                return this._stereoChemistryMode;
            }

            set
            {
                // Here the property-specific event is raised before the general one, which is the
                // reverse of the order in the bond-length and wedge setters.
                if (this._stereoChemistryMode != value)
                {
                    this._stereoChemistryMode = value;
                    RaiseKnownPropertiesChangedEvent(this.GetType().GetProperty("StereoChemistryMode"));
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DescriptionAttribute("Color of Or stereo label. Default: ForestGreen"),
        DefaultValue(typeof(Color), "ForestGreen"), XmlIgnore]
        public Color StereoOrColor
        {
            get { return this._stereoOrColor; }
            set
            {
                if (this._stereoOrColor != value)
                {
                    if (this._stereoOrColor.ToArgb() != value.ToArgb())
                    {
                        this._stereoOrColor = value;
                        RaisePropertiesChangedEvent();
                    }
                    else
                    {
                        this._stereoOrColor = value;
                    }
                }
            }
        }

        [DescriptionAttribute("Characters for Or stereo group. Default: or"),
        DefaultValue("or")]
        public string StereoOrLabel
        {
            get { return this._stereoOrLabel; }
            set
            {
                if (this._stereoOrLabel != value)
                {
                    this._stereoOrLabel = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// The property has the same name as its enum type. C# resolves
        /// StructureScalingMode.ScaleToStdBond in the attribute to the enum member, so both names
        /// can share it.
        /// </summary>
        [DescriptionAttribute("How to size the structure. Default: StructureScalingMode.ScaleToStdBond"),
        DefaultValueAttribute(StructureScalingMode.ScaleToStdBond)]
        public StructureScalingMode StructureScalingMode
        {
            get { return this._scalingMode; }
            set
            {
                if (this._scalingMode != value)
                {
                    this._scalingMode = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// This is the plain-number form of WedgeWidthWithUnit, equal to that object's NumberInInch
        /// times 3; for example, 2.5 pt gives 2.5/72*3 ≈ 0.104. Unlike the NumberUnit setter, this
        /// path does not check the range.
        /// </summary>
        [DescriptionAttribute("Maximum width of wedge bond. Default: 2.5 points")]
        public double WedgeWidth
        {
            get { return this._wedgeWidth; }
            set
            {
                if (this._wedgeWidth != value)
                {
                    this._wedgeWidth = value;

                    // Make Units setting be in sync with this
                    double lInitValue = _wedgeWidthWithUnit.NumberInInch * 3d;
                    // When the call comes from WedgeWidthWithUnit, the object already matches and
                    // is not rewritten.
                    if (value != lInitValue)
                    {
                        _wedgeWidthWithUnit.SetValueInObjectUnit(value);
                    }

                    RaisePropertiesChangedEvent();
                    // The general event is raised first, then the event carrying this property's
                    // PropertyInfo, which is looked up by name.
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("WedgeWidth"));
                }
            }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWedgeWidth()
        {
            double lDefaultValue = defaultWedgeWidthWithUnit.NumberInInch * 3d;
            // This compares exactly against the default converted in the same way as the setter.
            return !(_wedgeWidth == lDefaultValue);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetWedgeWidth()
        {
            // Only the double is reset; no event is raised and the unit object is unchanged.
            _wedgeWidth = defaultWedgeWidthWithUnit.NumberInInch * 3d;
        }

        [DescriptionAttribute("Width of the wide end of wedge bonds in cm, inch, or point. Default: 2.5 pt"),
        DefaultValue(typeof(NumberUnit), "2.5 pt"),
        Editor(typeof(NumberUnitEditor), typeof(UITypeEditor))]
        public NumberUnit WedgeWidthWithUnit
        {
            get { return _wedgeWidthWithUnit; }
            set
            {
                // Because || short-circuits, null is caught before any member is read. Number is
                // tested in the value's own unit and must be positive, and the upper limit is
                // tested in points, so exactly 72 pt (one inch) is accepted.
                if ((value == null) || (value.Number <= 0) || (value.NumberInPoint > 72))
                {
                    throw new System.ArgumentException("Stereo bond width must be greater than 0 and less than 72 points.");
                }

                if (!value.Equals(_wedgeWidthWithUnit))
                {
                    // The copy comes first, so the WedgeWidth setter finds the object in sync,
                    // then stores the double and raises both events.
                    value.CopyTo(_wedgeWidthWithUnit);
                    WedgeWidth = value.NumberInInch * 3d;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeWedgeWidthWithUnit()
        {
            // This returns true whenever the wedge width differs from its default object.
            return !defaultWedgeWidthWithUnit.Equals(this._wedgeWidthWithUnit);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetWedgeWidthWithUnit()
        {
            // This copies the default in place; no events are raised and WedgeWidth is not
            // updated.
            defaultWedgeWidthWithUnit.CopyTo(this._wedgeWidthWithUnit);
        }
        #endregion

        #region Renditor only preferences
        [DescriptionAttribute("Renditor only: activates Lasso select tool after using Template tool if true. Default: false"),
         DefaultValueAttribute(false)]
        public bool AutoResetToSelectTool
        {
            get { return this._autoResetToSelectTool; }
            set
            {
                // There is no equality guard here, so every assignment raises the change event,
                // even one that repeats the current value.
                this._autoResetToSelectTool = value;
                RaisePropertiesChangedEvent();
            }
        }

        // Hide this switch from UI
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DefaultValue(true)]
        public bool LeavingGroupDisplay
        {
            get { return this._leavingGroupDisplay; }
            // Unlike AutoResetToSelectTool, this setter notifies only when the flag actually
            // changes.
            set
            {
                if (this._leavingGroupDisplay != value)
                {
                    this._leavingGroupDisplay = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        /// <summary>
        /// Browsable(false) hides this setting from the property grid, but it carries no XmlIgnore.
        /// </summary>
        [Browsable(false)]
        [DefaultValueAttribute(false),
        DescriptionAttribute("RenderingForSequences: Atom label alignment is left or right depending on the bonds leaving the atom if false, or always left-aligned if true. Default: false")]
        public bool RenderingForSequences
        {
            get
            {
                return this._renderingForSequences;
            }
            set
            {
                if (this._renderingForSequences != value)
                {
                    this._renderingForSequences = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }

        [DescriptionAttribute("Whether to display the terminal leaving groups for sequences. Default: Off"),
         DefaultValueAttribute(InternalTerminalGroupDisplay.Off)]
        public InternalTerminalGroupDisplay DisplayTerminalGroup
        {
            get { return this._displayTerminalGroup; }
            set
            {
                // After storing the mode and raising the event, the local flag is set to true when
                // the mode is Off and to false for any other mode. The event is raised before that
                // flag changes, so a handler that reads DisplayTerminalGroupLocal during the event
                // sees the earlier value.
                if (this._displayTerminalGroup != value)
                {
                    this._displayTerminalGroup = value;
                    RaisePropertiesChangedEvent();

                    if (DisplayTerminalGroup != InternalTerminalGroupDisplay.Off)
                    {
                        // The field is written directly here, so this update raises no second
                        // event.
                        this.displayTerminalGroupLocal = false;
                    }
                    else
                    {
                        this.displayTerminalGroupLocal = true;
                    }
                }
            }
        }

        /// <summary>
        /// This flag is not serialized, because of XmlIgnore. Changing DisplayTerminalGroup
        /// overwrites it, but it can be set on its own afterwards, and every assignment raises the
        /// change event.
        /// </summary>
        [XmlIgnore]
        public bool DisplayTerminalGroupLocal
        {
            get
            {
                return this.displayTerminalGroupLocal;
            }
            set
            {
                this.displayTerminalGroupLocal = value;
                RaisePropertiesChangedEvent();
            }
        }

        [DescriptionAttribute("Whether to display sulfur atom of Cys sequence when contracted. Default: false"),
        DefaultValue(false)]
        public bool DisplaySulfurInCysSequence
        {
            get { return this._displaySulfurInCysSequence; }
            set
            {
                // On a real change, the property-specific event is raised before the general one,
                // as in StereoChemistryMode.
                if (this._displaySulfurInCysSequence != value)
                {
                    this._displaySulfurInCysSequence = value;
                    RaiseKnownPropertiesChangedEvent(GetType().GetProperty("DisplaySulfurInCysSequence"));
                    RaisePropertiesChangedEvent();
                }
            }
        }

        // Hide this switch from UI
        [DescriptionAttribute("Deprecated: Use DisplayInternalGroup instead"),
        DefaultValue(false), Browsable(false)]
        public bool DisplayInternalLeavingGroup
        {
            get { return this._displayInternalLeavingGroup; }
            // This setting is hidden from the property grid but still stored, and it notifies only
            // when its value changes.
            set
            {
                if (this._displayInternalLeavingGroup != value)
                {
                    this._displayInternalLeavingGroup = value;
                    RaisePropertiesChangedEvent();
                }
            }
        }
        #endregion
    }
}
