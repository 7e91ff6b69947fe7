/*
 * Gives every drawable chemistry object a shared set of visual attributes: pen, fill, arrow, font,
 * crop and coordinate data. These are kept as named entries in the Node property store rather than
 * in fields, and typed accessors read them whether they were stored as strings or as native
 * values. Write and WriteArrowProperties turn the attributes into SkcWriter properties, choosing
 * numeric codes and tenth-of-unit scaling along the way. Position is held both as a 3D Xyz point
 * and as an optional flat sketch coordinate; the Xyz and SketchCoordinate setters keep the two in
 * step, and Translate moves objects through them. All instances share static state: a counter that
 * gives each new object a rising z-layer, and a lock count on temporary data that callers raise
 * with LockTempData and lower with UnlockTempData.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw
{
    /// <summary>
    /// Base class in the object hierarchy for all ChemGraphic Objects.
    /// This class maintain the ZLayer property.
    ///   This ZLayer property is used to order the graphics objects. Higter layers are drawn on top of lower
    ///   layers.
    ///   if bShift is in effect the selected layers get pushed higher     
    /// </summary>
    public class ChemGraphicsObject : Node, ISkObject
	{
		/// <summary> 
		///    base type for all NodeProperties value type enumerations
		/// </summary>

        public enum PenWidthUnits { Default, Inches, Centimeters, Points };

        /// <summary>
        /// ArrowSizeType values are the units for arrow sizes and shaft space and are written to
        /// the sketch as bytes, so the order of the members sets the numbers written; Default is 0.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum ArrowSizeType { Default, Inches, Centimeters, Points};

        /// <summary>
        /// FillStyle returns SOLID, not NONE, when no style is stored.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum FillStyles {NONE, SOLID, BDIAG, CROSS, DIAGCROSS, FDIAG, HORZ, VERT};
        #region Node Properties
        private static   NodeProperty FACADE_TAG
			= NodeProperty.Create("facade tag", 1);
        // Variables
        //  
        // -- Internal 3D Structure DataStructure
        public static NodeProperty XYZ
               = NodeProperty.Create("xyz");
        // yet another hack for 2D coordinates
        public static NodeProperty SKETCHCOORDINATE
               = NodeProperty.Create("Sketch Coordinate");
        //static open eyed temporary zlayer for keeping track when drawing sketch path
        //so that when drawing the next chemgraphicobject we push it up to next level.
        [XmlIgnore]
        internal static NodeProperty ZLAYER
            = NodeProperty.Create("z-layer");
        // Format ZLAYER, ATOC, etc.
        private static NodeProperty SKNUMBER
            = NodeProperty.Create("sk number");
        /// <summary>
        /// Holds a boxed PenWidthUnits; the getter falls back to Default when the stored value
        /// can't be cast.
        /// </summary>
        public static NodeProperty PEN_WIDTH_UNIT
            = NodeProperty.Create("pen width unit");
        /// <summary>
        /// May hold an int, as the PenStyle and PenStyleToken setters store it, or a string, which
        /// PenStyleToken parses.
        /// </summary>
        public static NodeProperty PEN_STYLE_TOKEN
            = NodeProperty.Create("pen style token");
        /// <summary>
        /// Holds an SkRect in sketch units; Write emits it and TranslateCrop shifts it.
        /// </summary>
        private static NodeProperty CROPCOORDS
            = NodeProperty.Create("crop coords");
        // Arrow Properties
        public static NodeProperty ARROW_DIR
            = NodeProperty.Create("arrow direction");
        public static NodeProperty ARROW_STYLE
            = NodeProperty.Create("arrow style");
        public static NodeProperty FAILED_ARROW
            = NodeProperty.Create("failed Arrow");
        /// <summary>
        /// The shaft space value is stored as invariant-culture text and its unit under the next
        /// key; the getter accepts either a string or a double.
        /// </summary>
        public static NodeProperty ARROW_SHAFT_SPACE
            = NodeProperty.Create("arrow_shaft_space");
        public static NodeProperty ARROW_SHAFT_SPACE_U
            = NodeProperty.Create("arrow_shaft_space_units");
        /// <summary>
        /// Arrow width and length are stored as invariant-culture text, with their units under
        /// ARROW_SZ_WU and ARROW_SZ_LU; WriteArrowProperties writes the size only when
        /// ARROW_SZ_WIDTH is present.
        /// </summary>
        public static NodeProperty ARROW_SZ_WIDTH
            = NodeProperty.Create("arrow_sz_width");
        public static NodeProperty ARROW_SZ_LENGTH
            = NodeProperty.Create("arrow_sz_length");
        public static NodeProperty ARROW_SZ_WU
            = NodeProperty.Create("arrow_sz_wu");
        public static NodeProperty ARROW_SZ_LU
            = NodeProperty.Create("arrow_sz_lu");
        /// <summary>
        /// Holds an array of Point3d; Write converts its first two points into the sketch object
        /// rectangle.
        /// </summary>
        public static NodeProperty OBJ_COORDS
                    = NodeProperty.Create("obj coords");
        //for Atom transparent
        private static NodeProperty TRANSPARENT
            = NodeProperty.Create("transparent");

        // this property is a color of an object, somewhat similar to Color in Atom which is only for text...
        public static NodeProperty PEN_COLOR
            = NodeProperty.Create("pen rgb 2color");
        //System.Drawing.Color PenColor
        protected static NodeProperty FILL_COLOR
            = NodeProperty.Create("fill rgb 2color");
        //System.Drawing.Color FillColor
        public static NodeProperty FILL_STYLE
            = NodeProperty.Create("fill style");
            // from FillStyles
        public static NodeProperty FILL_IMAGE
            = NodeProperty.Create("fill image");
            // System.Image

        protected static NodeProperty PEN_WIDTH
            = NodeProperty.Create("pen width");
            // Byte
        public static NodeProperty COLOR
            = NodeProperty.Create("stereo color");
        /// <summary>
        /// The font keys have no accessors here; HasNonDefaultProperty only checks whether they are
        /// present.
        /// </summary>
        public static NodeProperty FONT_NAME
                = NodeProperty.Create("font name");
            //object string
        public static NodeProperty BOLD
            = NodeProperty.Create("font bold");
            //bool
        public static NodeProperty SIZE
                = NodeProperty.Create("font size");
            //string SKCText.Justification
        public static NodeProperty ITALIC
            = NodeProperty.Create("font italic");
            // bool
        public static NodeProperty UNDERLINE
            = NodeProperty.Create("font underlined");
            // bool
        #endregion

        [XmlIgnore]
            public static int g_highter_layer = -100000;

        /// <summary>
        /// There is a special form of Unlocking data that will cause
        /// data computed in any parent bracket to also be recorded in
        /// the child bracket
        /// 
        /// Initialize is used when reading from files and for CopyPaste
        /// operations     All initialization assumes unlocking data in brackets
        ///     Initialize (Molecule)
        ///       Initialize(Positions)
        ///           Initialize(MoleculeDefinition)
        ///       Initialize(ChemGraphicObjects)
        ///          Initialize(SKCtext)  "Text much be initialized after atoms"
        /// </summary>
        // accurately count the number of locks on temporary data
        [XmlIgnore]
            private static int m_nLocksTempData = 0;

        /// <summary>
        /// Stored in the property store under FACADE_TAG, with no type check on either get or set.
        /// </summary>
        [XmlIgnore]
        public object Tag
        {
            get
            {
                return GetProperty(FACADE_TAG);
            }
            set
            {
                SetProperty(FACADE_TAG, value);
            }
        }

        /// <summary>
        /// Does nothing unless newObj is a ChemGraphicsObject. Otherwise it takes the SkcWritten
        /// flag from newObj, runs the base copy, records newObj's Id as RefId and leaves this
        /// object unselected.
        /// </summary>
        public override void CopyProperties(Node newObj)
        {
            ChemGraphicsObject target = newObj as ChemGraphicsObject;
            if (target == null)
                return;

            SkcWritten = target.SkcWritten;
            base.CopyProperties(newObj);
            RefId = newObj.Id;
            Selected = false;
        }
        
        #region PenWidthUnits

        [XmlIgnore]
        public ChemGraphicsObject.PenWidthUnits PenWidthUnit
        {
            get
            {
                // Default is returned when nothing is stored, or when the stored value is not a
                // PenWidthUnits (for example a string); only the second case is logged to the
                // console.
                PenWidthUnits result = ChemGraphicsObject.PenWidthUnits.Default;

                object Value = this.GetProperty(PEN_WIDTH_UNIT);
                try
                {
                    if (null != Value)
                        result = (ChemGraphicsObject
                            .PenWidthUnits) Value;
                }
                catch (Exception)
                {
                    if (null != Value)
                        System.Console.WriteLine ("Exception in PenWidthUnits : set to " + Value);
                }
                return result;
            }

            set
            {
                this.SetProperty(PEN_WIDTH_UNIT, value);
            }
        }
        #endregion
        #region PenStyle
        /// <summary>
        /// PenStyle
        /// </summary>
        [XmlIgnore]
        public  DashStyle PenStyle
        {
            get
            {
                // The token maps to GDI+ dash styles: 1 Dash, 2 Dot, 3 DashDot, 4 DashDotDot; any
                // other value gives Solid.
                int PStyleToken = this.GetIntegerProperty(
                    ChemGraphicsObject.PEN_STYLE_TOKEN);
                
                if (PStyleToken == 1)
                    return DashStyle.Dash;
                else if (PStyleToken == 2)
                    return DashStyle.Dot;
                else if (PStyleToken == 3)
                    return DashStyle.DashDot;
                else if (PStyleToken == 4)
                    return DashStyle.DashDotDot;
                else
                    return DashStyle.Solid;
            }
            set
            {
                // Inverse of the getter. Solid and Custom both store 0, so a Custom style reads
                // back as Solid.
                if (value == DashStyle.Dash)
                    this.SetProperty (
                         ChemGraphicsObject.PEN_STYLE_TOKEN, 1);
                else if (value == DashStyle.Dot)
                    this.SetProperty(
                        ChemGraphicsObject.PEN_STYLE_TOKEN, 2);
                else if (value == DashStyle.DashDot)
                    this.SetProperty(
                        ChemGraphicsObject.PEN_STYLE_TOKEN, 3);
                else if (value == DashStyle.DashDotDot)
                    this.SetProperty(
                        ChemGraphicsObject.PEN_STYLE_TOKEN, 4);
                else 
                    this.SetProperty(
                        ChemGraphicsObject.PEN_STYLE_TOKEN, 0);
            
            }

        } // end PenStyle


        [XmlIgnore]
        public int PenStyleToken
        {
            get
            {
                // Stays 0 when the property is missing, has another type, or holds text that
                // Int32.Parse rejects; the failure is logged and swallowed. For example, "3" gives
                // 3 and "x" gives 0.
                Int32 Value = 0;

                try
                {
                    object result = this.GetProperty(
                        ChemGraphicsObject.PEN_STYLE_TOKEN);
                    
                    // String values are parsed. An int, such as one stored by the PenStyle setter,
                    // is read directly.
                    if (result != null && result is string)
                    {
                        // Parsed with the current culture, unlike the arrow values, which use the
                        // invariant culture.
                        result = Int32.Parse ((string) result);
                        Value = (Int32) result;
                    }
                    else if (result is int)
                        Value = (int) result;
                }
                catch (Exception)
                {
                    System.Console.WriteLine("Exception in PenStyleTokens : set to 0");
                }
                return Value;
            }
            set
            {
                this.SetProperty(PEN_STYLE_TOKEN, value);
            }
        } // end PenStyleToken Property

        #endregion

        #region CropCoords
        [XmlIgnore]
        internal SkRect CropCoords
        {
            get
            {
                // Casts whatever is stored under CROPCOORDS; Write and TranslateCrop test the
                // result for null before use.
                return (SkRect)
                    this.GetProperty(CROPCOORDS);
            }

            set
            {
                this.SetProperty(CROPCOORDS, value);
            }
        } // end CropCoords

        #endregion

        #region Arrows
        #region ArrowDir
        /// <summary>
        /// ArrowDir
        /// </summary>
        [XmlIgnore]
        public ArrowDirType ArrowDir
        {
            get
            {
                // Stored as an int and cast to the enum, so a number outside ArrowDirType comes
                // back as an unnamed enum value rather than failing.
                return (ArrowDirType)this.GetIntegerProperty(
                    ChemGraphicsObject.ARROW_DIR);
            }
            set
            {
                this.SetIntegerProperty(
                    ChemGraphicsObject.ARROW_DIR, (int)value);
            }
        }  // end ArrowDir
        /// <summary>
        /// ArrowStyle
        /// </summary>
        [XmlIgnore]
        public ArrowStyleType ArrowStyle
        {
            get
            {
                return (ArrowStyleType)this.GetIntegerProperty(
                    ChemGraphicsObject.ARROW_STYLE);
            }
            set
            {
                this.SetIntegerProperty(
                    ChemGraphicsObject.ARROW_STYLE, (int)value);
            }
        }  // end ArrowStyle
        /// <summary>
        /// FailedArrow
        /// </summary>
        [XmlIgnore]
        public FailedArrowType FailedArrow
        {
            get
            {
                return (FailedArrowType)this.GetIntegerProperty(
                    ChemGraphicsObject.FAILED_ARROW);
            }
            set
            {
                this.SetIntegerProperty(
                    ChemGraphicsObject.FAILED_ARROW, (int)value);
            }
        }  // end FailedArrow
        #endregion

        #region ArrowShaftSpace
        /// <summary>
        /// A value paired with its unit; the one-argument constructor leaves the unit as Default.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public struct SizeStruct
        {
            public double val;
            public ArrowSizeType units;

            public SizeStruct(double v, ArrowSizeType u) { val = v;  units = u; }
            public SizeStruct(double v) { val = v; units = ArrowSizeType.Default; }
        }

        [XmlIgnore]
        public SizeStruct ArrowShaftSpace
        {
            get
            {
                SizeStruct result;
                // Starts as val 0 with Default units, so a missing entry keeps those values.
                result = new SizeStruct();

                try
                {
                    object val;
                    // Accepts a string, as the setter stores it, or a double; for example "2.5"
                    // becomes 2.5.
                    if ((val = this.GetProperty(ChemGraphicsObject.ARROW_SHAFT_SPACE))!=null)
                    {
                        if (val is string)
                        {
                            val = Convert.ToDouble(val as string, 
                                CultureInfo.InvariantCulture);
                        }
                        result.val = (double)val;
                    }

                    if ((val = this.GetProperty(ChemGraphicsObject.ARROW_SHAFT_SPACE_U))!=null)
                    {
                        if (val is string)
                        {
                            // Units stored as text are parsed to an int and then cast to
                            // ArrowSizeType.
                            val = Convert.ToInt32 (val as string,
                                CultureInfo.InvariantCulture);
                        }
                        result.units = (ArrowSizeType) val;
                    }
                }
                catch (Exception)
                {
                    // A conversion failure ends reading silently; fields set before the failure
                    // stay in the returned struct.
                    ;
                }
                return result;
            }
            set
            {
                // Stored as invariant-culture text so it reads back the same under any current
                // culture; the unit is stored as the enum itself.
                this.SetProperty(ChemGraphicsObject.ARROW_SHAFT_SPACE,
                    Convert.ToString(value.val, CultureInfo.InvariantCulture));
                this.SetProperty (ChemGraphicsObject.ARROW_SHAFT_SPACE_U,
                    value.units);
            }
        }  // end ArrowShaftSpace

        /// <summary>
        /// True for equilibrium or half-equilibrium directions, or for any of the three block
        /// styles. WriteArrowProperties uses it to decide whether to write ArrowShaftSp.
        /// </summary>
        public static bool ArrowNeededShaftSpace (ArrowDirType adt, ArrowStyleType ast)
        {
            return (adt == ArrowDirType.Equilibrium ||
                adt == ArrowDirType.HalfEquilibrium ||
                ast == ArrowStyleType.Block || 
                ast == ArrowStyleType.FilledBlock ||
                ast == ArrowStyleType.OpenBlock);
        }

        /// <summary>
        /// Maps the style to its sketch byte: Block 4, FilledBlock 16, OpenBlock 3. Every other
        /// style writes its own numeric value, cast to a byte.
        /// </summary>
        protected byte getSkcArrowStyle()
        {
            switch (this.ArrowStyle)
            {
                case ArrowStyleType.Block:
                    return 4;
                case ArrowStyleType.FilledBlock:
                    return 16;
                case ArrowStyleType.OpenBlock:
                    return 3;
                default:
                    return (byte) this.ArrowStyle;
            }
        }
        #endregion
        #region ArrowSize
        /// <summary>
        /// ArrowSize
        /// </summary>
        [XmlIgnore]
        public ArrowSizeStruct ArrowSize
        {
            get
            {
                ArrowSizeStruct result;
                // Each of the four parts is read on its own. A missing entry leaves 0 or Default,
                // and a failed conversion stops reading after logging, keeping the parts already
                // read.
                result = new ArrowSizeStruct(); 
                
                try
                {
                    object val;

                    if ((val = this.GetProperty(ChemGraphicsObject
                        .ARROW_SZ_WIDTH))!=null )
                    {
                        if (val is string)
                        {
                            val = Convert.ToDouble(val as string,
                                CultureInfo.InvariantCulture);
                        }
                        result.WidthValue = (double)val;
                    }

                    if ((val = this.GetProperty(ChemGraphicsObject
                        .ARROW_SZ_LENGTH))!=null)
                    {
                        if (val is string)
                        {
                            val = Convert.ToDouble(val as string,
                                CultureInfo.InvariantCulture);
                        }
                        result.LengthValue = (double)val;
                    }

                    if ((val = this.GetProperty(ChemGraphicsObject
                        .ARROW_SZ_WU))!=null)
                    {
                        if (val is string)
                        {
                            val = Convert.ToInt32(val as string,
                                CultureInfo.InvariantCulture);
                        }
                        result.WidthUnit = (ArrowSizeType)val;
                    }

                    if ((val = this.GetProperty(ChemGraphicsObject
                        .ARROW_SZ_LU))!=null)
                    {

                        if (val is string)
                        {
                            val = Convert.ToInt32(val as string,
                                CultureInfo.InvariantCulture);
                        }
                        result.LengthUnit = (ArrowSizeType)val;
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("Exception in ArrowSize get method");
                }

                return result;
            }
            set
            {
                // Width and length are stored as invariant-culture text and the units as enums,
                // which is what the getter accepts.
                this.SetProperty(ChemGraphicsObject.ARROW_SZ_WIDTH,
                    Convert.ToString(value.WidthValue, CultureInfo.InvariantCulture));
                this.SetProperty(ChemGraphicsObject.ARROW_SZ_LENGTH,
                    Convert.ToString(value.LengthValue, CultureInfo.InvariantCulture));
                this.SetProperty(ChemGraphicsObject.ARROW_SZ_WU, value.WidthUnit);
                this.SetProperty(ChemGraphicsObject.ARROW_SZ_LU, value.LengthUnit);
            } 
        }// end ArrowSize

        /// <summary>
        /// Width and length each carry their own unit; the two-argument constructor sets both units
        /// to Default.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public struct ArrowSizeStruct
        {
            public double WidthValue;
            public ArrowSizeType WidthUnit;
            public double LengthValue; 
            public ArrowSizeType LengthUnit;

            public ArrowSizeStruct(double w, double l, ArrowSizeType wu, ArrowSizeType lu)
            { WidthValue=w; LengthValue=l; LengthUnit=lu; WidthUnit = wu;}

            public ArrowSizeStruct(double w, double l)
            { WidthValue=w; LengthValue=l;  LengthUnit=ArrowSizeType.Default;
            WidthUnit = ArrowSizeType.Default; }
        }




        /// <summary>
        /// Drops the size and shaft-space entries but keeps the direction, style and failed-arrow
        /// entries.
        /// </summary>
        internal void RemoveArrowProperties()
        {
            this.RemoveProperty(ARROW_SZ_LENGTH);	
            this.RemoveProperty(ARROW_SZ_LU);
            this.RemoveProperty(ARROW_SZ_WIDTH);					
            this.RemoveProperty(ARROW_SZ_WU);
            this.RemoveProperty(ARROW_SHAFT_SPACE);
            this.RemoveProperty(ARROW_SHAFT_SPACE_U);
        }
        #endregion

        #endregion
       

        #region Object Coordinate Points
        /// <summary>
        /// Not used in this library.
        /// 3D Coordinate data structure consisting of points
        /// and symmetry information for chemical features such 
        /// as text
        /// Used so C# cntrols can display ObjectGraphicObject objects
        /// 
        /// Should only be used for Delete and Select operations
        /// as this is asscoiated with AtomBond rather than MoleculeSymmetry
        /// </summary>
        [XmlArray(ElementName = "Properties")]
        [XmlArrayItem(typeof(CALSARIX.Draw.Property))]
        [XmlArrayItem(typeof(CALSARIX.Draw.ArrayProperty))]
        [XmlArrayItem(typeof(CALSARIX.Draw.ArrayListProperty))]
        public CALSARIX.Draw.BaseProperty[] PropertyList;
        
        // All chem graphics object should have Coords to 
        // move objects around
        //  Use x1,x2... y1.. etc    for 3D coordinates
        // convert Coords <-> SkCoords for .skc      (master version)
        // 2D coords store in FlatXXXX       // treat2Dcoords
        //   use SketchCoordinate -> notice this is XmlIgnored because it is
        //   redundant
        //          two separate valued properties need to stay in parity 
        // -- Internal 2-D Structure 
        
        // this is used to support PropertyArray-oriented components on Read operations
        // and is not expected to be anything other than un-intialized in any other context
        

        [XmlIgnore]
      
        // returns an array of SketchFile->trueCoords
        public virtual Point3d[] Coords
		{
			get
			{
                // Returns null when nothing is stored or the stored value is not an Array.
                // Otherwise it builds a new Point3d from each element, so the caller gets a new
                // array rather than the stored one.
                Point3d[] result = null; // uninitialized case
                Object test = this.GetProperty(OBJ_COORDS);
                Array Coords3d = test as Array;

                if (Coords3d != null)
                {
                    result = new Point3d[Coords3d.Length];
                    for (int loop = 0; loop < Coords3d.Length; loop++)
                    {
                        result[loop] = new Point3d((Point3d)Coords3d.GetValue(loop));
                    }
                }
                return result;
			}
			set
			{
                // Stores the caller's array itself, and null is passed straight to SetProperty.
                SetProperty(OBJ_COORDS, value);
			}
		}
        #endregion

        #region Turn on transparency for a text item; only text for now anyway
        /// <summary>
        /// turn on transparency for a text item; only text for now anyway
        /// </summary>
        [XmlIgnore]
        public bool Transparent
        {
            get { return GetBooleanProperty(TRANSPARENT); }
            set { SetBooleanProperty(TRANSPARENT, value); }
        }
        #endregion
        
        #region Skc related properties.
        /// <summary>
        /// Reads the text form that Color.ToString produces. "Color [Red]" is resolved by name.
        /// "Color [A=255, R=10, G=20, B=30]" is not a known name, so the regex pulls out the four
        /// numbers and FromArgb(255, 10, 20, 30) is returned. Text without the "Color [" prefix, or
        /// numbers that the regex, int.Parse or FromArgb reject, give Color.Empty.
        /// </summary>
        public static Color ParseFromString(string str)
        {
            Color temp = Color.Empty;

            if (str.StartsWith("Color ["))
            {
                // Takes the text between the first '[' and the first ']'.
                str = str.Substring(str.IndexOf("[", 0) + 1,
                    str.IndexOf("]", 0) - str.IndexOf("[", 0) - 1);
                // A known name such as Red resolves here and skips the regex.
                temp = Color.FromName(str); // try to convert from system color

                if (temp.IsKnownColor == false)
                {
                    System.Text.RegularExpressions.Regex regex =
                        new System.Text.RegularExpressions.Regex(
                        "^(\\w+)=(?<A>\\w+), (\\w+)=(?<R>\\w+), (\\w+)=(?<G>\\w+), (\\w+)=(?<B>\\w+)");

                    System.Text.RegularExpressions.Match match =
                        regex.Match(str);

                    try
                    {
                        temp = System.Drawing.Color.FromArgb(
                            int.Parse(match.Groups["A"].Value),
                            int.Parse(match.Groups["R"].Value),
                            int.Parse(match.Groups["G"].Value),
                            int.Parse(match.Groups["B"].Value));
                    }
                    catch (Exception)
                    {
                        temp = Color.Empty;
                    }

                }
            }

            return temp; // this is bad anyways
        }


        /// <summary>
        /// PenColor
        /// </summary>
        [XmlIgnore]
        public Color PenColor
        {
            get
            {
                Color NewColor = Color.Empty;
                // Accepts a Color or its string form; anything else, including nothing stored,
                // gives Color.Empty.
                object val = GetProperty(PEN_COLOR);

                if (val is System.Drawing.Color)
                    NewColor = (Color) val;
                else if (val is string)
                {
                    NewColor = ParseFromString(val as string);
                }

                return NewColor; // this is bad anyways
            }
            set
            {
                // Color.Empty is the not-set marker: setting it removes the entry, so the getter
                // returns Empty again and Write falls back to its atom, Feature3D or highlight
                // rules.
                if (value == System.Drawing.Color.Empty)
                {
                    if (this.HasProperty(PEN_COLOR)==true)
                        this.RemoveProperty(PEN_COLOR);
                }
                else
                {
                    this.SetProperty(PEN_COLOR, value);
                }
            }
        }  // end PenColor      
        /// <summary>
        /// FillColor
        /// </summary>
        [XmlIgnore]
        public Color FillColor
        {
            get
            {
                Color NewColor = Color.Empty;
                object val = GetProperty(FILL_COLOR);
                
                if (val is System.Drawing.Color)
                    NewColor = (Color) val;
                else if (val is string)
                {
                    NewColor = ParseFromString(val as string);
                }

                return NewColor; // this is bad anyways
            }
            set
            {
                // As for PenColor, Empty removes the entry, and Write then writes no fill color at
                // all.
                if (value == System.Drawing.Color.Empty)
                {
                    if (this.HasProperty(FILL_COLOR)==true)
                        this.RemoveProperty(FILL_COLOR);
                }
                else
                {
                    this.SetProperty(FILL_COLOR, value);
                }
            }
        }  // end FillColor

        /// <summary>
        /// FillStyle
        /// </summary>
        [XmlIgnore]
        public FillStyles FillStyle
        {
            get
            {
                // SOLID is the fallback both when no style is stored and when the stored value
                // can't be cast to FillStyles; only the second case is logged.
                FillStyles result = ChemGraphicsObject.FillStyles.SOLID;
                object val = GetProperty(FILL_STYLE);

                try
                {
                    if (null != val)
                        result = (ChemGraphicsObject.FillStyles) val;
                }
                catch 
                {
                    if (null != val)
                        Console.WriteLine ("Exception in FillStyle : set to "
                            + val );
                }

                return result;
            }
            set
            {
                this.SetProperty(FILL_STYLE, value);
            }
        }  // end FillStyle

        /// <summary>
        /// FillImage
        /// </summary>
        [XmlIgnore]
        public System.Drawing.Image FillImage
        {
            get
            {
                System.Drawing.Image result = null;
                object val = GetProperty(FILL_IMAGE);

                try
                {
                    // A stored value that is not an Image is logged and null is returned.
                    if (null != val)
                        result = (System.Drawing.Image) val;
                }
                catch 
                {
                    if (null != val)
                        Console.WriteLine ("Exception in FillImage : set to "
                            + val );
                }

                return result;
            }
            set
            {
                this.SetProperty(FILL_IMAGE, value);
            }
        }  // end FillImage
        /// <summary>
        /// PenWidth
        /// </summary>
        [XmlIgnore]
        public byte PenWidth
        {
            get
            {
                // The stored integer is cast to a byte, so values above 255 wrap; for example, 300
                // reads back as 44.
                return (byte)this.GetIntegerProperty(PEN_WIDTH);
            }
            set
            {
                this.SetIntegerProperty(PEN_WIDTH, value);
            }
        }  // end PenWidth
        #endregion

        
        /// <summary>
        /// A rectangle in sketch units held as shorts in left, top, right, bottom order, which is
        /// also the order Write passes them to WritePropertyList.
        /// </summary>
        internal class SkRect
        {
            public short leftx;
            public short topy;
            public short rightx;
            public short bottomy;

            public SkRect(short x1, short y1, short x2, short y2)
            { leftx = x1; topy = y1; rightx = x2; bottomy = y2; }
        }
        // use common resources for union of three classes.
        internal CALSARIX.Draw.Chemistry.IPTableHolder ObjectPTableHolder =
            CALSARIX.Draw.Chemistry.PTable.DefaultPTableHolder;
        internal bool writeToSketch = true;

        /// <summary>
        /// Each new object takes the current value of the shared g_highter_layer counter and then
        /// increments it, so later objects get higher z-layers; the first gets -100000 and the next
        /// -99999.
        /// </summary>
        public ChemGraphicsObject ()
            : base (OTYPE)
        {
            ZLayer = g_highter_layer++;
        }

        /// <summary>
        /// Uses the same z-layer numbering as the default constructor, passing the node type to the
        /// base.
        /// </summary>
        public ChemGraphicsObject(CALSARIX.Draw.Nodes.NodeProperty type)
            : base(type)
        {
            ZLayer = g_highter_layer++;
        }

        /// <summary>
        /// Adds only this object to the list.
        /// </summary>
        public virtual void PrepareSkObjects (SkcWriter w, System.Collections.ArrayList al)
        {
            al.Add (this);
        }

        public virtual void Write (SkcWriter w, System.Collections.ArrayList al)
        {
            // Marks the object as written before any output, so the flag is set even if a later
            // write throws.
            this.SkcWritten = true;

            if (this.Transparent == true)          
                w.WriteProperty (SkcWriter.SkPropertiesType.Transparent);

            Color Value = this.PenColor;

            // An atom with no pen color of its own takes its element's symbol color from the
            // molecule's periodic table. This happens only when the parent molecule asks for atoms
            // colored by type and the element has a color.
            if ((this is Atom) == true && Value == System.Drawing.Color.Empty)
            {
                Molecule m = (Molecule)
                    this.GetParent(Molecule.OTYPE);

                if (m != null && m.ColorAtomsByTypeInSketch == true)
                {
                    Atom a = (Atom)this;
                    AtomicElement e = this.ParentMoleculePTable.InstanceElementAt (a.Type);
                    if (e != null && e.SymbolColor != Color.Empty)
                        Value = e.SymbolColor;
                }
            }

            // A Feature3D always writes its own GetColor and ignores the stored pen color. Other
            // objects write their color when it is not Empty. An object with no color under a
            // HighlightInfo takes its molecule's highlight color. Otherwise no pen color is
            // written.
            if (Value != System.Drawing.Color.Empty
                && !(this is Feature3D))
                w.WriteColorProperty(SkcWriter.SkPropertiesType.Pen_RGB2Color, Value);
            else if (this is Feature3D)
                w.WriteColorProperty(SkcWriter.SkPropertiesType.Pen_RGB2Color, 
                    (this as Feature3D).GetColor());
                  else if (this.GetParent (HighlightInfo.OTYPE)!=null)
            {
                        Molecule m = (Molecule) this.GetParent (Molecule.OTYPE);
                        if (m != null)
                            w.WriteColorProperty (SkcWriter.SkPropertiesType.Pen_RGB2Color, m.HighlightColor);
            }

            // The fill color has no fallbacks, unlike the pen color.
            Value = this.FillColor;

            if (Value != System.Drawing.Color.Empty)
                w.WriteColorProperty(SkcWriter.SkPropertiesType.Fill_RGB2Color, Value);
            
            byte ByteValue = 0;
            // A width of zero counts as not set and is not written.
            if ((ByteValue = this.PenWidth) > 0)
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Pen_width, ByteValue);
            
            // Default units cast to 0, so only explicit units are written.
            if ((ByteValue = (byte) this.PenWidthUnit) > 0)
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Pen_widthUnit, ByteValue);
            
            // Writes DashStyle's numeric value, which for Dash through DashDotDot equals the
            // stored token 1 to 4; Solid, value 0, is skipped.
            if ((ByteValue = (byte) this.PenStyle) > 0)
                w.WriteByteProperty(SkcWriter.SkPropertiesType.Pen_style, ByteValue);
            
            if (this.CropCoords != null)
            {
                SkRect SkRect = this.CropCoords;
                w.WritePropertyList(SkcWriter.SkPropertiesType.Crop_coords,
                        SkRect.leftx, SkRect.topy, SkRect.rightx, SkRect.bottomy);
            }
            
            // Only the first two points are used, converted to a sketch rectangle by
            // CTCoords2SkCoords, so Coords must hold at least two points.
            if (this.Coords != null)
                {
                    Point3d[] pts = this.Coords;
                    SkRect TCoords;
                    TCoords = CTCoords2SkCoords(pts, w);

                    w.WritePropertyList(SkcWriter.SkPropertiesType.Obj_coords,
                            TCoords.leftx, TCoords.topy, TCoords.rightx,
                            TCoords.bottomy);
            }
            
            
            // PenStyleToken reads a number when the stored value is a string or an int. A token
            // of 0 is not written.
            if (PenStyleToken != 0)    // Pen Style Token for Glow
                w.WriteProperty (SkcWriter.SkPropertiesType.Pen_Style_Token,
                    PenStyleToken);
            
            // The failed-arrow value is written here whenever it is non-zero, apart from the arrow
            // entries that WriteArrowProperties handles.
            if ((ByteValue = (byte) this.FailedArrow) != 0)
                w.WriteByteProperty (SkcWriter.SkPropertiesType.Failed_Arrow, 
                    ByteValue);


            // The image is turned into bytes with ImageConverter and written as a binary array.
            if (this.FillImage != null)
            {
                ImageConverter converter = new ImageConverter();
                byte[] image_data = (byte[])converter.ConvertTo (FillImage, typeof (byte[]));
                w.WritePropertyBinaryArray (SkcWriter.SkPropertiesType.SKPACKDT_FILL_IMAGE,
                                   image_data, true);
            }
        } // end ChemGraphicsObject.Write

        /// <summary>
        /// Converts the first two points through SkcWriter's object-to-sketch x and y conversions
        /// and casts each result to a short.
        /// </summary>
        internal SkRect CTCoords2SkCoords (Point3d[] pts, SkcWriter w)
        {
            return new SkRect((short)SkcWriter.objx2skx(pts[0].x), (short)SkcWriter.objy2sky(pts[0].y),
                                (short)SkcWriter.objx2skx(pts[1].x), (short)SkcWriter.objy2sky(pts[1].y));
        }

        [XmlIgnore]
      [DesignerSerializationVisibility (DesignerSerializationVisibility .Hidden )]
        public virtual Point3d Xyz
        {
            // The stored XYZ point is read first. For a Feature3D, its own coordinate, defined
            // first if needed, replaces the stored point. If the result is still null, a point is
            // derived from the stored sketch coordinate.
            get
            {
                Point3d XyzValue = (Point3d) GetProperty(XYZ);
                

                if (this is Feature3D)
                {
                    if ((this as Feature3D).IsDefined == false)
                        (this as Feature3D).DefineCoordinate();
                    XyzValue = new Point3d((this as Feature3D).xyz);
                }

                if (XyzValue == null && this.HasProperty(SKETCHCOORDINATE) == true)
                {
                    PointF newPointF = PointF.Empty;
                    try
                    {
                        newPointF = (PointF)GetProperty(SKETCHCOORDINATE);
                    }
                    catch (Exception)
                    {
                    }

                    // Sketch units are divided by SKETCH_UNITS_PER_ANGSTROM and Y is negated; with
                    // k units per angstrom, sketch (2k, 3k) gives (2, -3). A sketch point equal to
                    // PointF.Empty, (0, 0), counts as absent, as does a value that is not a
                    // PointF.
                    if (newPointF != PointF.Empty)
                        XyzValue = new Point3d((double)(newPointF.X / SkcWriter.SKETCH_UNITS_PER_ANGSTROM),
                            (double)(-newPointF.Y / SkcWriter.SKETCH_UNITS_PER_ANGSTROM));

                }

                return XyzValue;
            }
            set
            {
                // Null clears both stored forms, so neither can rebuild a position.
                if (null == value)
                {
                    if (this.HasProperty(XYZ))
                        this.RemoveProperty(XYZ);
                    if (this.HasProperty(SKETCHCOORDINATE))
                        this.RemoveProperty(SKETCHCOORDINATE);
                }
                else
                {
                    this.SetProperty(XYZ, value);

                    // The sketch coordinate is refreshed only if one is already stored, keeping
                    // the two forms in parity without adding a sketch entry to objects that have
                    // none; this is the inverse of the getter's conversion.
                    if (this.HasProperty(SKETCHCOORDINATE) == true)      // sketch coords only loaded for
                        // convenience fo user, the true match is observed by the Xyz calculation
                    {
                        PointF newPosition = new PointF ((float) value.x * SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                            (float) -value.y * SkcWriter.SKETCH_UNITS_PER_ANGSTROM );
                        SetProperty(SKETCHCOORDINATE, newPosition);
                    }
                }
            }
        }


        /// <summary>
        /// Get the molecule in the ChemGraphicObject chain (if there is one)
        /// and return its PTable.
        /// </summary>
        /// 
        internal PTable ParentMoleculePTable
        {
            // A molecule uses its own table, and any other object uses its molecule ancestor's.
            // With no molecule, or no table on it, the table of this object's default holder is
            // used.
            get
            {
                Molecule m;
                if (TypeName == Molecule.OTYPE)
                    m = this as Molecule;
                else
                    m = GetParent(Molecule.OTYPE) as Molecule;

                if (m != null && m.MoleculePTable != null)
                    return m.MoleculePTable;
                else
                    return ObjectPTableHolder.ThePTable;
            }
        }
        /// <summary>
        /// Get the molecule's instance of the PTable if there is one defined.
        /// If not return the default instance.
        /// </summary>
        /// 
        internal IPTableHolder ParentMoleculePTableHolder
        {
            // Same lookup as ParentMoleculePTable, but it returns the holder rather than its
            // table.
            get
            {
                Molecule m;
                if (TypeName == Molecule.OTYPE)
                    m = this as Molecule;
                else
                    m = GetParent(Molecule.OTYPE) as Molecule;

                if (m != null && m.PTableHolder != null)
                    return m.PTableHolder;
                else
                    return ObjectPTableHolder;
            }
        }
        /// <summary>
        /// SketchCoordinate (may be removed)
        /// This property converts values from Xyz to Sketch coordinates for flat properties conversions
        /// Important: Since it just converts it, Sketch Coordinates may become empty if
        /// he conversion doesn't exist.
        /// </summary>
        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual PointF SketchCoordinate
        {
            get
            {
                // A stored sketch coordinate wins. Otherwise the point is computed from Xyz by
                // multiplying by SKETCH_UNITS_PER_ANGSTROM and negating Y. With neither,
                // PointF.Empty is returned.
                PointF result = PointF.Empty;

                if (HasProperty(SKETCHCOORDINATE) == true)
                {
                    try
                    {
                        result = (PointF)GetProperty(SKETCHCOORDINATE);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (this.Xyz != null)
                {
                    result = new PointF((float) this.Xyz.x * SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                        (float) -this.Xyz.y * SkcWriter.SKETCH_UNITS_PER_ANGSTROM );
                }
                return result;
            }
            set
            {
                // check to see if this property is empty
                bool bNull = (value == PointF.Empty);

                // PointF.Empty means clear, so a point at exactly (0, 0) can't be stored.
                if (value != PointF.Empty)
                    this.SetProperty(SKETCHCOORDINATE, value);
                else
                    this.RemoveProperty(SKETCHCOORDINATE);

                // When XYZ is stored, its x and y are replaced from the new sketch point and its z
                // is kept; clearing sets x and y to 0. With k units per angstrom, sketch (k, -2k)
                // gives x 1, y 2.
                if (this.HasProperty(XYZ))
                {
                    Point3d p = new Point3d((bNull == true) ? 0 : value.X / SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                        (bNull == true) ? 0 : -value.Y / SkcWriter.SKETCH_UNITS_PER_ANGSTROM,
                        this.Xyz.z);
                    this.SetProperty(XYZ, p);
                }
            }

				}// end SketchCoordinate

        /// <summary>
        /// Writes each arrow record only when its entry is present, except shaft space, which
        /// depends on the direction and style values read. Sizes go out as tenths through
        /// Convert.ToInt16, which rounds to the nearest value (ties to even) and throws
        /// OverflowException outside the Int16 range; length 1.5 becomes 15.
        /// </summary>
        public void WriteArrowProperties (SkcWriter w, System.Collections.ArrayList al)
        {
            if (HasProperty(ChemGraphicsObject.ARROW_DIR))
                w.WriteByteProperty(SkcWriter.SkPropertiesType.ArrowDir,
                    Convert.ToByte (this.ArrowDir));
            if (HasProperty(ChemGraphicsObject.ARROW_STYLE))
                w.WriteByteProperty(SkcWriter.SkPropertiesType.ArrowStyle,
                    this.getSkcArrowStyle ());

            if (HasProperty(ChemGraphicsObject.ARROW_SZ_WIDTH))
            {
                ArrowSizeStruct s = this.ArrowSize;
                // The order is length, width, length unit, width unit, which differs from the
                // struct's field order.
                w.WritePropertyList(SkcWriter.SkPropertiesType.ArrowSize,
                  Convert.ToInt16 (s.LengthValue * 10.0),
                    Convert.ToInt16 (s.WidthValue * 10.0), 
                    Convert.ToByte (s.LengthUnit),
                    Convert.ToByte (s.WidthUnit)
                );

            }

            if (HasProperty(ChemGraphicsObject.ARROW_DIR))
            {
                // An Equilibrium direction gives 4 whatever the style. Otherwise Block gives 3,
                // FilledBlock 16, OpenBlock 2 and anything else 0. These codes differ from the
                // ones getSkcArrowStyle writes for ArrowStyle.
                byte result = (byte) (
                       (this.ArrowDir == ArrowDirType.Equilibrium) ? 4 :
                            (this.ArrowStyle == ArrowStyleType.Block) ? 3 :
                            (this.ArrowStyle == ArrowStyleType.FilledBlock) ? 16 :
                            (this.ArrowStyle == ArrowStyleType.OpenBlock) ? 2 : 0);
                w.WriteByteProperty(SkcWriter.SkPropertiesType.ArrowType, result);
            }

            // A filled block arrow also gets fill style 1.
            if (ArrowStyle==ArrowStyleType.FilledBlock)
                w.WriteByteProperty (SkcWriter.SkPropertiesType.Fill_style, 1);


            // Shaft space is written in tenths as a float, with its unit as a byte; for example,
            // 0.4 becomes 4.
            if (ArrowNeededShaftSpace (this.ArrowDir, ArrowStyle))
                w.WritePropertyList(SkcWriter.SkPropertiesType.ArrowShaftSp,
                    (float) (ArrowShaftSpace.val * 10.0),
                    Convert.ToByte (ArrowShaftSpace.units));

        }

#region Virtual Methods for Movement
    /// <summary>
    /// Moves the point through the Xyz getter and setter, so a stored sketch coordinate is
    /// refreshed too. The crop rectangle is then shifted, even for an object with no position.
    /// </summary>
    public override void Translate (double xtrans, double ytrans) 
    {
        Point3d newPosition = this.Xyz;
        if (newPosition != null)
        {
            newPosition.Translate(xtrans, ytrans);
            this.Xyz = newPosition;
        }

        TranslateCrop(xtrans, ytrans);         
    }

    public virtual void TranslateCrop (double xtrans, double ytrans)
    {
            if (null != CropCoords)
            {
                // Offsets are cast to short, which drops the fraction: a shift of 2.7 moves each
                // edge by 2.
                CropCoords.leftx += (short)xtrans;
                CropCoords.rightx += (short)xtrans;
                CropCoords.topy += (short)ytrans;
                CropCoords.bottomy += (short)ytrans;
            }
    }

    /// <summary>
    /// Some objects needs scaling correction, for example apriori features.
    /// </summary>
    public virtual void Scale (double scaleFactor)
    {}
#endregion

#region Lock and Unlock temporary data
        /// <summary>
        /// Locks nest: each call adds one to the count shared by all instances and returns the new
        /// count.
        /// </summary>
        static public int LockTempData()
        {
            m_nLocksTempData++;
            return m_nLocksTempData;
        }
        
        /// <summary>
        /// Never lowers the count below zero: after two locks, three unlocks return 1, 0 and 0.
        /// </summary>
        static public int UnlockTempData()
        {
            if (TempDataLocked() == true)
                m_nLocksTempData--;
            return m_nLocksTempData;
        }

        /// <summary>
        /// True while at least one lock is outstanding.
        /// </summary>
        static public bool TempDataLocked()
        {
            return (m_nLocksTempData > 0);
        }
        
#endregion

        #region Support for getting/setting selected state and z layer
        //Note: if one or more objects is selected,
        //      only selected objects are copied and pasted
        [XmlIgnore]
        private bool _selected;
        
        /// <summary>
        /// The Selected property should be considered ISketch selection property.
        /// For each object in a sketch -> kSketchSelectTag is set as true or false internally.
        /// SSketch::GetSelection will return this if an object is selected.
        /// SSketch::SetSelection will set this if object is selected.
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        // now a static interface method to help answer what is selectable
        public static bool canSelect(Node cgo)
        {
            bool select_answer;

            // A GraphicsObject inside a FragmentGroup is selectable only when it has an arrow
            // direction other than No or is a GraphicsSkText. A FragmentGroup nested in another is
            // never selectable. Everything else is.
            if (cgo is CALSARIX.Draw.Chemistry.GraphicsObject && cgo.GetParent(FragmentGroup.OTYPE) != null)
            {
                ChemGraphicsObject chemObj = cgo as ChemGraphicsObject;

                if (chemObj.HasProperty(ChemGraphicsObject.ARROW_DIR) == true
                    && chemObj.ArrowDir != ArrowDirType.No)
                {
                    select_answer = true;
                }
                else if (cgo is CALSARIX.Draw.Chemistry.GraphicsSkText)
                {
                    select_answer = true;
                }
                else
                    select_answer = false;
            }
            else if (cgo is FragmentGroup && cgo.GetParent(FragmentGroup.OTYPE) != null)
            {
                select_answer = false;               
            }
            else
                select_answer = true;
            
            return select_answer;
        }

        public virtual bool HasNonDefaultProperty
        {
            get
            {
                // && binds tighter than ||, so the Feature3D exclusion applies only to the pen
                // color test; any font entry counts for every object.
                bool result =
                   !(this is CALSARIX.Draw.Chemistry.Feature3D) && HasProperty(PEN_COLOR) ||
                    HasProperty(FONT_NAME) || HasProperty(SIZE) ||
                    HasProperty(BOLD) || HasProperty(ITALIC) ||
                    HasProperty(UNDERLINE);

                // A stored pen width counts only when the molecule has a positive bond thickness
                // and the width differs from that thickness times ten, truncated. For example,
                // thickness 0.25 gives 2, so a width of 2 is the default and 3 is not. With no
                // molecule or no thickness, pen width never counts.
                if (result == false && HasProperty(PEN_WIDTH))
                {
                    Molecule temp = (Molecule)this.GetParent(Molecule.OTYPE);
                    if (temp != null && temp.BondLineThickness > 0.0)
                    {
                        if (PenWidth != (int)(temp.BondLineThickness * 10.0))
                            result = true;
                    }
                }

                return result;
            }
        }

        internal virtual bool HasQueryFeature
        {
            // Base objects report no query feature; the property is virtual so derived types can
            // report their own.
            get { return false; }
        }

        /// <summary>
        /// Stored as an integer property, so the layer set by the constructors can be changed
        /// later.
        /// </summary>
        public int ZLayer
        {
            get
            {
                return GetIntegerProperty(ZLAYER);
            }
            set
            {
                SetIntegerProperty(ZLAYER, value);
            }
        }
        #endregion

        #region skNumber
        [XmlIgnore]
        public short SkNumber
        {
            get
            {
                // Truncated to a short on read.
                return (short) GetIntegerProperty(SKNUMBER);
            }
            set
            {
                SetIntegerProperty(SKNUMBER, value);
            }
        }
        #endregion

        #region bSkcWritten

        //			"bSkcWritten",
        // depending upon the object comparenode can get into a infinite loop
        // so I use the attribute tag to prevent the xmlserializer from writing
        // this property out.

        [XmlIgnore]
            private bool bSkcWritten;

            [XmlIgnore]
            public bool SkcWritten
            {
		        get
                {
                    return bSkcWritten;
                }
                set
                {
                    bSkcWritten = value;
                }
            }

            /// <summary>
            /// Resets the written flag only for temporary data; otherwise it stays as Write or
            /// CopyProperties left it.
            /// </summary>
            public virtual void InitSkcWrite (bool bIsItTempData)
            {
                if (bIsItTempData)
                    SkcWritten = false;
            }
        #endregion

        #region RX-arrow links
            // used as storage reference for arrow pairs
        [XmlIgnore]
        internal ChemGraphicsObject RxnAtchNext;
        /// <summary>
        /// The previous object of an arrow pair, used together with RxnAtchNext.
        /// </summary>
        [XmlIgnore]
        internal ChemGraphicsObject RxnAtchPrevious;
        #endregion
    }
}
