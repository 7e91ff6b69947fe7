/*
 * Supplies the defaults and the text-control, path and file settings of DisplayPreferences, along
 * with the helper types that show these settings in a property grid. Color and Font properties are
 * marked XmlIgnore and are persisted through string mirror properties whose XmlElement names match
 * the typed properties. Most typed setters store a value and call RaisePropertiesChangedEvent only
 * when the value really changes. Equals and GetHashCode walk every public property by reflection,
 * and GetNonDefaultProperties compares each one with its DefaultValue attribute.
 * LocalizedPropertyDescriptor and DrawFontTypeConverter change what a grid shows: the descriptor
 * replaces category, description and display name, and the converter hides two GDI font
 * properties.
 */
#pragma warning disable 618			// disable warning that Microsoft deprecated stuff

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using CALSARIX.Draw.Interfaces;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using CALSARIX.Draw.Utils;
using System.Drawing.Design;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Renderer.Preferences.TypeEditors;
using System.Resources;
using System.Runtime.InteropServices;
using System.Xml;

namespace CALSARIX.Draw
{
    namespace Renderer
    {
        namespace Preferences
        {
public partial class DisplayPreferences : IPreferences
{
    #region constants, enums and subclasses
    /// <summary>
    /// Static dash-pattern arrays of doubles. Arrays do not override Equals, so Equals below
    /// compares double[] property values element by element instead of by reference.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] public static double[] PEN_DASH = new double[]{ 9, 8 };
    [EditorBrowsable(EditorBrowsableState.Never)] public static double[] PEN_DASH_DOT = new double[] { 9, 3, 2, 3 };
    [EditorBrowsable(EditorBrowsableState.Never)] public static double[] PEN_DASH_DOT_1 = new double[] { 1, 1, 1, 1 };
    [EditorBrowsable(EditorBrowsableState.Never)] public static double[] PEN_DASH_DOT_2 = new double[] { 2, 2, 2, 2 };
    [EditorBrowsable(EditorBrowsableState.Never)] public static double[] PEN_DASH_DOT_3 = new double[] { 3, 3, 3, 3 };
    /// <summary>
    /// Arrow geometry defaults, each a magnitude paired with a unit, for example a head 5 pt wide
    /// and 10 pt long drawn on a 1 pt shaft.
    /// </summary>
    private static readonly NumberUnit defaultArrowHeadWidthWithUnit = new NumberUnit(5.0d, Units.Point);
    private static readonly NumberUnit defaultArrowHeadLengthWithUnit = new NumberUnit(10.0d, Units.Point);
    private static readonly NumberUnit defaultArrowShaftThicknessWithUnit = new NumberUnit(1.0d, Units.Point);
    private static readonly NumberUnit defaultArrowDoubleShaftSpacingWithUnit = new NumberUnit(5.0d, Units.Point);
    private static readonly NumberUnit defaultDashSpacingWithUnit = new NumberUnit(3.0d, Units.Point);
    //default fonts
    private static readonly Font default_chemLabelFont = new Font("Arial", 10.0f);
    /// <summary>
    /// Shared static Font instances for chemical labels (Arial 10), configuration labels (Arial 8)
    /// and sequence labels (Courier New 12).
    /// </summary>
    private static readonly Font default_configLabelFont = new Font("Arial", 8.0f);
    private static readonly Font default__sequenceLabelFont = new Font("Courier New", 12.0f);
    //text sequences' line spacing ect.
    private static readonly NumberUnit defaultSequenceSpacingWithUnit = new NumberUnit(12.0d, Units.Point);
    /// <summary>
    /// Sequence spacing defaults grow from 12 pt within a sequence to 20 pt between blocks and 24
    /// pt between lines.
    /// </summary>
    private static readonly NumberUnit defaultSequenceBlockSpacingWithUnit = new NumberUnit(20.0d, Units.Point);
    private static readonly NumberUnit defaultSequenceLineSpacingWithUnit = new NumberUnit(24.0d, Units.Point);
    /// <summary>
    /// The standard bond length is the only default in this table given in centimetres; the other
    /// measures here use points.
    /// </summary>
    private static readonly NumberUnit defaultStandardBondLengthWithUnit = new NumberUnit(1.0d, Units.Cm);
    private static readonly NumberUnit defaultWedgeWidthWithUnit = new NumberUnit(2.5d, Units.Point);
    private static readonly NumberUnit defaultBondThicknessWithUnit = new NumberUnit(1.0d, Units.Point);
    private static readonly NumberUnit defaultLineThicknessWithUnit = new NumberUnit(0.7d, Units.Point);
    /// <summary>
    /// NumberUnitV2 takes an extra leading boolean before the magnitude and unit; here it is false
    /// with 1.5 pt.
    /// </summary>
    private static readonly NumberUnitV2 defaultTextBordersWithUnit = new NumberUnitV2(false, 1.5, Units.Point);
    /// <summary>
    /// Pairs an element symbol with a label color and writes itself to XML by hand, storing the
    /// color as six hex digits.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	[System.Serializable]
    public struct AtomColor : IXmlSerializable
    {
        /// <summary>
        /// Element symbol, written verbatim as the text of the symbol element.
        /// </summary>
        public string Symbol;
        [Description("Color of the atom label. Default: Black")]
        [DefaultValue(typeof(Color),"Black")]
        public Color Color;
        /// <summary>
        /// Sets both fields; a default-constructed AtomColor has a null Symbol and Color.Empty.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public AtomColor(string s, Color c)
        {
            Symbol = s;
            Color = c;
        }
        /// <summary>
        /// Returning null is allowed for IXmlSerializable, so no schema is published.
        /// </summary>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Writes only the symbol and color child elements. The enclosing AtomColor element is
        /// written by the caller, as AtomColorList.WriteXml does.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("symbol");
            writer.WriteString(Symbol);
            writer.WriteEndElement();
            writer.WriteStartElement("color");
            // Masking with 0xffffff drops the alpha byte. For example Color.Red gives 0xFF0000,
            // written as "FF0000", and Color.Blue gives 0xFF, which PadLeft turns into "0000FF".
            int intColor = Color.ToArgb() & 0xffffff;
            writer.WriteString(String.Format("{0:X}", intColor).PadLeft(6, '0'));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike WriteXml, this reads its own AtomColor wrapper element as well as the symbol and
        /// color children, then closes the wrapper.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement(typeof(AtomColor).Name);
            reader.ReadStartElement("symbol");
            Symbol = reader.ReadString();
            reader.ReadEndElement();
            reader.ReadStartElement("color");
            // Parses the hex text as base 16, so "0000FF" gives 255.
            Int32 intColor = Convert.ToInt32(reader.ReadString(), 16);
            int r = (intColor & 0xff0000) >> 16;
            int g = (intColor & 0x00ff00) >> 8;
            int b = (intColor & 0x0000ff);
            // FromArgb with three components sets alpha to 255. A color read back therefore
            // becomes an opaque ARGB color, and any name it had when written is lost.
            Color = Color.FromArgb(r, g, b);
            reader.ReadEndElement();
            // The second ReadEndElement closes the AtomColor wrapper opened at the start.
            reader.ReadEndElement();
        }
    }

    /// <summary>
    /// A list of AtomColor entries serialized as a sequence of AtomColor elements.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	[System.Serializable]
    public class AtomColorList : List<AtomColor>, IXmlSerializable
    {
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }
        /// <summary>
        /// Wraps each entry in an element named after the AtomColor type, then lets the entry write
        /// its children.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            for (int i = 0; i < Count; i++)
            {
                AtomColor ac = this[i];
                writer.WriteStartElement(typeof(AtomColor).Name);
                ac.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// After the opening start element, the loop reads entries until the reader stands on an
        /// end element, and each iteration hands the reader to AtomColor.ReadXml.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement(typeof(AtomColor).Name);
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                AtomColor ac = new AtomColor();
                ac.ReadXml(reader);
                Add(ac);
            }
            reader.ReadEndElement();
        }
    }

    /// <summary>
    /// Scaling choices; Empty is the first member and therefore the zero value of the enum.
    /// </summary>
    public enum ScaleType { Empty, ScaleToStdBondLength, ScaleToFit, DoNotScale, ExtendCanvas }

    /// <summary>
    /// A fixed Guid with ComVisible gives this enum a stable identity for COM clients.
    /// </summary>
    [Guid("26BA3EC4-1AD0-4e91-97C9-8EDB787F7BCF")]
    [ComVisible(true)]
    public enum InChIPerformKeySearchMode { Off, Partial, Full }
    #endregion

    #region text ctrl non-editor-browsable properties
    /// <summary>
    /// Edited through DrawFontTypeConverter. Because of XmlIgnore, the font is persisted only
    /// through its string mirror properties.
    /// </summary>
    [TypeConverter(typeof(DrawFontTypeConverter))]
    [Description("Specifies the default font for the text control. Default: Arial , 12 point")]
    [XmlIgnore]
    public Font TextControlInitialFont
    {
        get
        {
            return m_TextCtrlInitFont;
        }
        set
        {
            // A null font is rejected with an exception, and the stored font is left unchanged.
            if (value == null)
            {
                throw new NullReferenceException("TextControlInitialFont cannot be null");
            }
            else
            {
                // Assigning the same instance does nothing.
                if (!ReferenceEquals(m_TextCtrlInitFont, value))
                {
                    // Fractional point sizes are rounded with Math.Round's default to-even rule,
                    // so 10.5 pt becomes 10 pt, 11.5 pt becomes 12 pt, and 10.6 pt becomes 11 pt.
                    // A new Font is created in point units.
                    if (value.SizeInPoints - Math.Round(value.SizeInPoints) != 0)
                    {
                        value = new Font(value.FontFamily, (float)Math.Round(value.SizeInPoints), value.Style, System.Drawing.GraphicsUnit.Point);
                    }
                    // Change is judged by the string form, so a different Font object with the
                    // same string is stored nowhere and raises nothing.
                    string oldStr = _FontToString(m_TextCtrlInitFont);
                    string newStr = _FontToString(value);
                    if (oldStr != newStr)
                    {
                        Font old = m_TextCtrlInitFont;
                        m_TextCtrlInitFont = value;
                        // Raises the general change event first, then the known-property event
                        // with the previous font, so handlers of the second event can compare old
                        // and new.
                        this.RaisePropertiesChangedEvent();
                        RaiseKnownPropertiesChangedEvent(this.GetType().GetProperty("TextControlInitialFont"), old);
                    }
                }
            }
        }
    }

    /// <summary>
    /// String form of the initial font. Unlike TextControlInitialFont, its setter neither rounds
    /// the size nor raises the known-property event.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("Arial, 12pt")]
    public string TextControlInitialFontString
    {
        get
        {
            return _FontToString(m_TextCtrlInitFont);
        }
        set
        {
            // Converts the string only when it differs from the current font's string form.
            if (_FontToString(m_TextCtrlInitFont) != value)
            {
                m_TextCtrlInitFont = _StringToFont(value);
                this.RaisePropertiesChangedEvent();
            }
        }
    }
    #endregion

    #region text control editor browsable properties
    /// <summary>
    /// The ShouldSerializeX and ResetX methods are found by name through the designer convention.
    /// Font.Equals compares font attributes, so a separate Arial 12 instance still counts as the
    /// default.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeTextControlInitialFont()
    {
        return !default_TextCtrlInitFont.Equals(m_TextCtrlInitFont);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ResetTextControlInitialFont()
    {
        m_TextCtrlInitFont = default_TextCtrlInitFont;
    }
    #region text backwards compatibility
    /// <summary>
    /// Older name with the same behavior as TextControlInitialFontString. Because of XmlIgnore it
    /// can be set from code but is never written to XML.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [XmlIgnore]
    public string TextCtrlInitialFontString
    {
        get { return _FontToString(m_TextCtrlInitFont); }
        set
        { 
            if (_FontToString(m_TextCtrlInitFont) != value)
            {
                m_TextCtrlInitFont = _StringToFont(value);
                this.RaisePropertiesChangedEvent();
            }
        }
    }
    #endregion

    #region text control in edit mode
    /// <summary>
    /// Border color in edit mode at a fixed size. It is persisted through
    /// TextCtrlBorderColorEditModeString.
    /// </summary>
    [Description("Specifies the color of the text control border in edit mode when the text control remains at the predefined size. Default: Green")]
    [DefaultValue(typeof(Color), "Green")]
    [XmlIgnore]
    public Color TextControlBorderColorForEditMode
    {
        get { return clrTextCtrlBorderColorEditMode; }
        set
        {
            if (clrTextCtrlBorderColorEditMode != value)
            {
                // Color's != also compares names, so Color.Green and Color.FromArgb(0, 128, 0)
                // count as different. Because their ARGB values match, the new value is stored
                // without raising an event.
                if (clrTextCtrlBorderColorEditMode.ToArgb() != value.ToArgb())
                {
                    clrTextCtrlBorderColorEditMode = value;
                    this.RaisePropertiesChangedEvent();
                }
                else
                {
                    clrTextCtrlBorderColorEditMode = value;
                }
            }
        }
    }

    #region text backwards compatibility
    /// <summary>
    /// The XmlElement name matches the Color property, so the XML element keeps that name while the
    /// value travels as a string. The setter raises no change event.
    /// </summary>
    [Browsable(false)]    
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("Green")]
    [XmlElement("TextControlBorderColorForEditMode")]
    public string TextCtrlBorderColorEditModeString
    {
        get { return _ColorToString(clrTextCtrlBorderColorEditMode); }
        set { clrTextCtrlBorderColorEditMode = _StringToColor(value); }
    }
    #endregion

    /// <summary>
    /// Stored in TextCtrlBorderPenWidth, which is not serialized here. An event is raised only when
    /// the width actually changes.
    /// </summary>
    [XmlIgnore]
    public int TextControlBorderPenWidth
    {
        get
        {
            return TextCtrlBorderPenWidth;
        }
        set
        {
            if (TextCtrlBorderPenWidth != value)
            {
                if (TextCtrlBorderPenWidth != value)
                {
                    TextCtrlBorderPenWidth = value;
                    this.RaisePropertiesChangedEvent();
                }
                else
                {
                    TextCtrlBorderPenWidth = value;
                }
            }
        }
    }

    /// <summary>
    /// Edit-mode pen width, stored in an int field despite the clr prefix on its name. It raises
    /// the change event only on a real change.
    /// </summary>
    [XmlIgnore]
    public int TextControlBorderPenWidthForEditMode
    {
        get
        {
            return clrTextCtrlBorderPenWidthEditMode;
        }
        set
        {
            if (clrTextCtrlBorderPenWidthEditMode != value)
            {
                if (clrTextCtrlBorderPenWidthEditMode != value)
                {
                    clrTextCtrlBorderPenWidthEditMode = value;
                    this.RaisePropertiesChangedEvent();
                }
                else
                {
                    clrTextCtrlBorderPenWidthEditMode = value;
                }
            }
        }
    }


    /// <summary>
    /// Gap around the text control border, in whatever unit its users read it. It is excluded from
    /// XML.
    /// </summary>
    [XmlIgnore]
    public int TextControlBorderGap
    {
        get
        {
            return textCtrlBorderGap;
        }
        set
        {
            if (textCtrlBorderGap != value)
            {
                if (textCtrlBorderGap != value)
                {
                    textCtrlBorderGap = value;
                    this.RaisePropertiesChangedEvent();
                }
                else
                {
                    textCtrlBorderGap = value;
                }
            }
        }
    }

    #region text control autoresizable mode
    /// <summary>
    /// Border color while the control grows to fit typed text. It uses the same ARGB check as the
    /// edit-mode color.
    /// </summary>
    [Description("Specifies the color of the text control border in edit mode when the text control resizes itself to contain what the user types. Default: PaleGreen")]
    [DefaultValue(typeof(Color), "PaleGreen")]
    [XmlIgnore]
    public Color TextControlBorderColorForEditAutoResize
    {
        get { return clrTextCtrlBorderColorEditAutoResizable; }
        set
        {
            if (clrTextCtrlBorderColorEditAutoResizable != value)
            {
                if (clrTextCtrlBorderColorEditAutoResizable.ToArgb() != value.ToArgb())
                {
                    clrTextCtrlBorderColorEditAutoResizable = value;
                    this.RaisePropertiesChangedEvent();
                }
                else
                {
                    clrTextCtrlBorderColorEditAutoResizable = value;
                }
            }
        }
    }
    #region text backwards compatibility
    /// <summary>
    /// String mirror written under the typed property's element name. Setting it bypasses the
    /// change event.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("PaleGreen")]
    [XmlElement("TextControlBorderColorForEditAutoResize")]
    public string TextCtrlBorderColorEditAutoResizableString
    {
        get { return _ColorToString(clrTextCtrlBorderColorEditAutoResizable); }
        set { clrTextCtrlBorderColorEditAutoResizable = _StringToColor(value); }
    }
    #endregion
    #endregion

    #region text control not in edit mode
    /// <summary>
    /// Border color outside edit mode; the default Transparent leaves no visible border.
    /// </summary>
    [Description("Specifies the color of the text control border when control is not in edit mode. Default: Transparent")]
    [DefaultValue(typeof(Color), "Transparent")]
    [XmlIgnore]
    public Color TextControlBorderColorInactive
    {
        get { return clrTextCtrlBorderColorInactive; }
        set
        {
            if (clrTextCtrlBorderColorInactive != value)
            {
                if (clrTextCtrlBorderColorInactive.ToArgb() != value.ToArgb())
                {
                    clrTextCtrlBorderColorInactive = value;
                    this.RaisePropertiesChangedEvent();
                }
                else
                {
                    clrTextCtrlBorderColorInactive = value;
                }
            }
        }
    }

    #region text backwards compatibility
    /// <summary>
    /// String mirror of the inactive border color, also without a change event.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("Transparent")]
    [XmlElement("TextControlBorderColorInactive")]
    public string TextCtrlBorderColorInactiveString
    {
        get { return _ColorToString(clrTextCtrlBorderColorInactive); }
        set { clrTextCtrlBorderColorInactive = _StringToColor(value); }
    }
    #endregion
    #endregion

    #region text control borders
    /// <summary>
    /// A plain flag that raises the change event only when it flips.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Whether to reset the text attributes in a new control. If true (Ctrl key when creating a new text box), text font is reset to use Settings. If false, text attributes continue to use those of previous text box. Default: false")]
    [DefaultValue(false)]
    public bool TextControlResetAttributesInNewControl
    {
        get
        {
            return _textControlResetAttributesInNewControl;
        }
        set
        {
            if (_textControlResetAttributesInNewControl != value)
            {
                _textControlResetAttributesInNewControl = value;
                this.RaisePropertiesChangedEvent();
            }
        }
    }
    #endregion
    #endregion
    #endregion

    #region others
    /// <summary>
    /// Stored as given, with no validation and no change event.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("displayAbbreviations.xml")]
    [XmlElement("DisplayAbbreviationsFile")]
    public string DisplayAbbreviationsFileString
    {
        get
        {
            return _displayAbbreviationsFile;
        }
        set
        {
            _displayAbbreviationsFile = value;
        }
    }

    /// <summary>
    /// Raises the change event only when the flag flips.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Description("Specifies whether it reset to default tool after using another tool. Default: false")]
    [DefaultValue(false)]
    public bool ResetToDefaultToolAfterUsingAnotherTool
    {
        get { return _resetToDefaultToolAfterUsingAnotherTool; }
        set
        {
            if (_resetToDefaultToolAfterUsingAnotherTool != value)
            {
                _resetToDefaultToolAfterUsingAnotherTool = value;
                this.RaisePropertiesChangedEvent();
            }
        }
    }

    /// <summary>
    /// Stored as given, with no validation and no change event.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("PriorityTemplates.txt")]
    [XmlElement("PriorityTemplateFile")]
    public string PriorityTemplateFileString
    {
        get
        {
            return _priorityTemplateFile;
        }
        set
        {
            _priorityTemplateFile = value;
        }
    }

    /// <summary>
    /// Hidden from designer serialization but kept in XML under PreferencesPath.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("")]
    [XmlElement("PreferencesPath")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string PreferencesPathString
    {
        get
        {
            // A null or empty path is replaced by DrawUtil's default and cached, so reading this
            // property can change the field.
            if ((_preferencesPath == null) || (_preferencesPath.Length == 0))
            {
                _preferencesPath = DrawUtil.DefaultPreferencesPathString;
            }
            return _preferencesPath;
        }
        set
        {
            // Only an existing directory is accepted. A path that does not exist is ignored, and
            // an invalid string such as "" makes DirectoryInfo throw, which is swallowed, so the
            // old value stays.
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(value);
                if (dirInfo.Exists)
                {
                    _preferencesPath = value;
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Like PreferencesPathString, it fills a null or empty value lazily from DrawUtil on read.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DefaultValue("")]
    [XmlElement("ApplicationDataPath")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string ApplicationDataPathString
    {
        get 
        { 
            if ((_appDataPath == null) || (_appDataPath.Length == 0))
            {
                _appDataPath = DrawUtil.ApplicationDataPathString;
            }
            return _appDataPath; 
        }
        set 
        {
            // There is no try here, so a null or malformed path throws from DirectoryInfo to the
            // caller. A directory that does not exist is ignored without an error.
            DirectoryInfo dirInfo = new DirectoryInfo(value);
            if (dirInfo.Exists)
            {
                _appDataPath = value;
            }
        }
    }
    #endregion

    #region members
    /// <summary>
    /// Used both as the comparison value in ShouldSerializeTextControlInitialFont and as the value
    /// ResetTextControlInitialFont assigns.
    /// </summary>
    private static readonly Font default_TextCtrlInitFont = new Font("Arial", 12);
    #endregion
    #region Equals(), GetHashCode(), GetNonDefaultProperties(), SetColorProperty()
    /// <summary>
    /// Value equality across every public property, found through reflection, rather than by field.
    /// </summary>
    public override bool Equals(object obj) 
    {
        // Returns true at once if base.Equals already reports the two as equal.
        if (base.Equals(obj))
            return true;

        DisplayPreferences prefs;
        if (obj is DisplayPreferences)
        {
            prefs = (DisplayPreferences)obj;
        }
        else
            return false;

        // Type.GetProperties returns all public properties, including the string mirrors, so each
        // color and font is compared in both its typed and its string form.
        PropertyInfo[] properties = typeof(DisplayPreferences).GetProperties();
        
        foreach (PropertyInfo property in properties) 
        {
            // Reading through the getters has side effects: the path getters fill their cached
            // defaults on both objects.
            object valueOld = property.GetValue(this, null);
            object valueNew = property.GetValue(obj, null);

            // Two null values count as equal and move on to the next property.
            if ((valueOld != null) || (valueNew != null))
            {
                if ((valueOld == null) || (!valueOld.Equals(valueNew)))
                {
                    // double[] values that failed Equals, which compares by reference, are
                    // compared by length and then element by element. For example {9, 8} against
                    // {9, 8} passes, and {9, 8} against {9, 3} returns false.
                    if (property.PropertyType == typeof(double[]))
                    {
                        double[] a = valueOld as double[];
                        double[] b = valueNew as double[];

                        if ((a != null) && (b != null))
                        {
                            if (a.Length != b.Length)
                                return false;
                            for (int i = 0; i < a.Length; i++)
                            {
                                if (a[i] != b[i])
                                    return false;
                            }
                        }
                    }
                    else
                        return false;
                }
            }
        }            
        return true; 
    }
    
    /// <summary>
    /// Adds the hash codes of every non-null public property value. The sum wraps on overflow in
    /// C#'s default unchecked context.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override int GetHashCode() 
    {
        PropertyInfo[] properties = typeof(DisplayPreferences).GetProperties();
        int hashCode = 0;
        foreach (PropertyInfo property in properties) 
        {
            object valueOld = property.GetValue(this, null);
            if (valueOld != null)
                hashCode += valueOld.GetHashCode();
        }
        return hashCode;
    }
    /// <summary>
    /// Lists the properties whose value differs from their DefaultValue attribute, for example to
    /// save or show only changed settings.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public PropertyDescriptorCollection GetNonDefaultProperties()
    {
        PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);

        // TypeDescriptor is used rather than reflection, so the descriptors carry component-model
        // attributes such as DefaultValue.
        PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this);
        foreach (PropertyDescriptor prop in properties)
        {
            DefaultValueAttribute attr = (DefaultValueAttribute)prop.Attributes[typeof(DefaultValueAttribute)];
            object propValue = prop.GetValue(this);

            // A property is included when it has no DefaultValue, the default is null, the value
            // is null, or the two are unequal. For example, Green in
            // TextControlBorderColorForEditMode equals its default and is left out.
            if ((attr == null) || (attr.Value == null) || (propValue == null) || (!attr.Value.Equals(propValue)))
                result.Add(prop);
        }
        return result;
    }
    /// <summary>
    /// Sets a Color property by name from a known color name. It returns false when either the name
    /// or the property is unknown.
    /// </summary>
    public bool SetColorProperty(string propertyname, string val)
    {
        // Color.FromName does not throw on an unknown name. It returns a color whose ARGB is 0,
        // which the next check rejects.
        Color c = Color.FromName(val);
        if (!c.Equals(Color.Empty) && (c.ToArgb() != 0))                  // 0=transparent
        {
            // A property of a type other than Color makes SetValue throw rather than return false.
            PropertyInfo defProp = GetType().GetProperty(propertyname);
            if (defProp != null)
            {
                defProp.SetValue(this, c, null);
                return true;
            }
        }
        return false;
    }
    #endregion
}

    /// <summary>
    /// Event data carrying the PropertyInfo of the changed property and the value it had before the
    /// change.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PropertyEventArgs : EventArgs
    {
        PropertyInfo propInfo;
        public object oldValue;

        public PropertyEventArgs(PropertyInfo info, object old)
        {
            propInfo = info;
            oldValue = old;
        }
        public PropertyInfo PropInfo
        {
            get { return propInfo; }
        }
    }

    /// <summary>
    /// A FontConverter that hides the GdiCharSet and GdiVerticalFont sub-properties when a font is
    /// expanded in a property grid.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DrawFontTypeConverter : FontConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // a writable copy: Mono's FontConverter hands back the read-only collection itself
            PropertyDescriptorCollection baseProps = new PropertyDescriptorCollection(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<PropertyDescriptor>(base.GetProperties(context, value, attributes))));
            PropertyDescriptor gdiCharSetProp = null;
            PropertyDescriptor gdiVerticalFontProp = null;

            // Matches are recorded first and removed after the loop, because removing entries from
            // the collection while enumerating it would disturb the enumeration.
            foreach (PropertyDescriptor prop in baseProps)
            {
                if (prop.Name.Equals("GdiCharSet"))
                    gdiCharSetProp = prop;
                else if (prop.Name.Equals("GdiVerticalFont"))
                    gdiVerticalFontProp = prop;
            }
            if (gdiCharSetProp != null)
                baseProps.Remove(gdiCharSetProp);
            if (gdiVerticalFontProp != null)
                baseProps.Remove(gdiVerticalFontProp);
            return baseProps;
        }

        /// <summary>
        /// Returning true makes a grid show the font as expandable with the filtered
        /// sub-properties.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }

    /// <summary>
    /// Wraps another PropertyDescriptor, replacing its category, description and display name with
    /// localized or overridden text and forwarding everything else.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class LocalizedPropertyDescriptor : PropertyDescriptor
    {
        PropertyDescriptor _descriptor;
        string _localCategory;
        string _localDescription;
        string _localDisplayName;
        IDictionary _UIOverrides;	// passed from PropertyControl.RecreateUI()

        /// <summary>
        /// The base(baseDescriptor) call copies the wrapped descriptor's name and attributes. The
        /// resource manager is required, while the overrides dictionary may be null.
        /// </summary>
        public LocalizedPropertyDescriptor(PropertyDescriptor baseDescriptor, ResourceManager manager, IDictionary overrides)
            : base(baseDescriptor)
        {
            if (baseDescriptor == null)
                throw new ArgumentNullException("baseDescriptor");

            if (manager == null)
                throw new ArgumentNullException("manager");

            _descriptor = baseDescriptor;
            _UIOverrides = overrides;
            GetResources(manager);
        }

	    // default property descriptions are stored in the .resx file of the DisplayPreferences class of the same assembly
        void GetResources(ResourceManager  manager)
        {
            // Override keys use the component's full type name plus the property name and a
            // suffix. Resource keys use only the property name, for example
            // "TextControlBorderGap.Description".
            string key = _descriptor.ComponentType.FullName + "." + _descriptor.Name;
            // With no overrides, every text comes from resources. With overrides, each of the
            // three texts takes the override entry when one exists and falls back to the resource
            // otherwise.
            if (_UIOverrides == null)
            {
	            //load grid item descriptions from .resx file
                _localCategory = manager.GetString(_descriptor.Name + ".Category");
                _localDescription = manager.GetString(_descriptor.Name + ".Description");
                _localDisplayName = manager.GetString(_descriptor.Name + ".DisplayName");
            }
            else
            {
	            //load grid item descriptions from PropertyControl.RecreateUI()
                _localCategory = _UIOverrides[key + ".Category"] != null ? (string)(_UIOverrides[key + ".Category"]) : manager.GetString(_descriptor.Name + ".Category");
                // An override entry is cast to string, so a non-string value in the dictionary
                // throws InvalidCastException.
                _localDescription = _UIOverrides[key + ".Description"] != null ? (string)(_UIOverrides[key + ".Description"]) : manager.GetString(_descriptor.Name + ".Description");
                _localDisplayName = _UIOverrides[key + ".DisplayName"] != null ? (string)(_UIOverrides[key + ".DisplayName"]) : manager.GetString(_descriptor.Name + ".DisplayName");
            }
        }

        /// <summary>
        /// If neither an override nor a resource supplied a text, the wrapped descriptor's own
        /// value is used.
        /// </summary>
        public override string Category
        {
            get { return _localCategory == null ? _descriptor.Category : _localCategory; }
        }
        public override string Description
        {
            get { return _localDescription == null ? _descriptor.Description : _localDescription; }
        }
        public override string DisplayName
        {
            get { return _localDisplayName == null ? _descriptor.DisplayName : _localDisplayName; }
        }
        public override Type ComponentType
        {
            get { return _descriptor.ComponentType; }
        }
        public override bool IsReadOnly
        {
            get { return _descriptor.IsReadOnly; }
        }
        public override Type PropertyType
        {
            get { return _descriptor.PropertyType; }
        }
        /// <summary>
        /// Value access and reset are forwarded unchanged, so the wrapped descriptor's setter,
        /// including its change events, still runs.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return _descriptor.CanResetValue(component);
        }
        public override object GetValue(object component)
        {
            return _descriptor.GetValue(component);
        }
        public override void ResetValue(object component)
        {
            _descriptor.ResetValue(component);
        }
        public override void SetValue(object component, object value)
        {
            _descriptor.SetValue(component, value);
        }
        public override bool ShouldSerializeValue(object component)
        {
            return _descriptor.ShouldSerializeValue(component);
        }
        /// <summary>
        /// Enum properties get a LocalizedEnumConverter built from a ResourceManager named after
        /// the enum type. bool properties get GlobalizedBoolConverter, and all other types keep the
        /// base converter.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                if (PropertyType.BaseType == typeof(System.Enum))
                {
		            // resource manager contains enum descriptors
                    ResourceManager rm = new ResourceManager(_descriptor.PropertyType);
                    if (rm != null)
                        return new LocalizedEnumConverter(_descriptor.PropertyType, rm, _UIOverrides);
                }
                else if (_descriptor.PropertyType == typeof(bool))
                    return new GlobalizedBoolConverter();
                return base.Converter;
            }
        }
    }
        }
    }
}
