/*
 * Models a derived 3D feature, such as a point, line, plane, centroid, normal, distance or angle
 * range, dihedral or exclusion sphere, built from basis objects that are child atoms or other
 * Feature3D nodes. Settings live in the node property table under the static NodeProperty keys,
 * while computed geometry sits in the xyz and o fields. DefineFeatures calls DefineCoordinate over
 * a list pass after pass, so a feature is computed only after every feature it rests on. Measured*
 * members derive distances, angles, linearity and planarity from basis coordinates, and WriteCTv2
 * and Write serialize a feature as fixed-width text or as sketch properties.
 */
namespace CALSARIX.Draw.Chemistry {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Xml.Serialization;
    
    using System.Collections.Generic;
    
    using CALSARIX.Draw.Nodes;
    
    using System.IO;
    
    using System.Text;
    
    using System.Linq;
    
    using System.Drawing;
    
    using CALSARIX.Draw.Chemistry.IO;
    using CALSARIX.Draw.Utils;
    
    /// <summary>
    /// Everything a feature is configured with lives in the node property table under the static
    /// keys below; only xyz, o and the defined flag are plain fields. The attribute hides the class
    /// from editor member lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Feature3D : ChemObject {

        /// <summary>
        /// Type tag for feature nodes. GetCoordinate, CoordinateDefined, GetFeature and GetAtom
        /// compare a basis object's TypeName against this tag, or against Atom.OTYPE, to tell a
        /// feature from an atom.
        /// </summary>
        public static NodeProperty OTYPE = NodeProperty.Create("3d feature");
		    
        public static NodeProperty PROP_DEFFERED_3D_NUM_BASIS_OBJS = NodeProperty.Create("3D_num_basis_objs DEFFERED", 1);

        public static NodeProperty PROP_DEFFERED_3D_BASIS_OBJS = NodeProperty.Create("3D_basis_objs DEFFERED", 1);

        public static NodeProperty DefineD_FLAG = NodeProperty.Create("Defined");

        /// <summary>
        /// Palette addressed by the Color_3D index. GetColor reads entries 1 to Length-1, and
        /// Color_3D maps a pen color back to the first entry with the same ARGB value. Some colors
        /// appear more than once, so a Blue pen maps back to index 5 rather than 7, and a Red pen
        /// maps back to 2.
        /// </summary>
        public static System.Drawing.Color[] Feature3DColors = new Color[] { System.Drawing.Color.Black, 
																			System.Drawing.Color.White, 
																			System.Drawing.Color.Red,
																			System.Drawing.Color.Green,	
																			System.Drawing.Color.Yellow,
																			System.Drawing.Color.Blue,
																			System.Drawing.Color.Magenta,
																			System.Drawing.Color.Blue,
																			// OA_BROWN_COLOR_MACRO
																			System.Drawing.Color.FromArgb(205, 205, 0),
																			System.Drawing.Color.Cyan,
																			System.Drawing.Color.Red,
																			System.Drawing.Color.Magenta,
																			System.Drawing.Color.Red,
																			System.Drawing.Color.Blue,
																			System.Drawing.Color.Red,
																			System.Drawing.Color.Magenta };
		
		
		/// <summary>
		/// Feature type codes kept in the TYPE property. Range checks depend on this order: -9 to
		/// -11 are the distance ranges and -12 to -15 the angle measures for SetMinValueFromSketch
		/// and SetMaxValueFromSketch, and writeElse splits on whether a code lies in -17 to -1.
		/// </summary>
		public const int CALSARIX3D_TWO_POINT_DISTANCE_LINE = -1; 
		public const int CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION = -2;
		public const int CALSARIX3D_POINT_NORMAL_DISTANCE= -3;
		public const int CALSARIX3D_BEST_FIT_LINE = -4;
		public const int CALSARIX3D_PLANE = -5;
		public const int CALSARIX3D_PLANE_ONE_POINT_LINE = -6;
		public const int CALSARIX3D_CENTROID = -7 ;
		public const int CALSARIX3D_NORMAL_LINE = -8;
		public const int CALSARIX3D_TWO_POINT_RANGE = -9;
		public const int CALSARIX3D_POINE_LINE_RANGE = -10;
		public const int CALSARIX3D_POINT_PLANE_RANGE = -11;
		public const int CALSARIX3D_THREE_POINT_ANGLE = -12;
		public const int CALSARIX3D_TWO_LINE_ANGLE = -13;
		public const int CALSARIX3D_TWO_PLANE_ANGLE = -14;
		public const int CALSARIX3D_DIHEDRAL = -15;
		public const int CALSARIX3D_EXCLUSION_SPHERE = -16;
		public const int CALSARIX3D_FIXED_ATOMS = -17;
		/// <summary>
		/// The only positive code, so writeElse handles it in its branch for codes outside -17 to
		/// -1, which writes a constraint string instead of numeric limits.
		/// </summary>
		public const int CALSARIX3D__ATOMS = 101;
		// The editor's names for the codes above
		public const int TYPE_DEFINED_POINT = CALSARIX3D_TWO_POINT_DISTANCE_LINE, TYPE_DEFINED_POINT_ON_LINE = CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION, TYPE_DEFINED_POINT_ON_NORM = CALSARIX3D_POINT_NORMAL_DISTANCE;
		public const int TYPE_VECTOR_LINE = CALSARIX3D_BEST_FIT_LINE, TYPE_VECTOR_PLANE = CALSARIX3D_PLANE, TYPE_VECTOR_PLANE_NORM = CALSARIX3D_PLANE_ONE_POINT_LINE, TYPE_VECTOR_CENTROID = CALSARIX3D_CENTROID, TYPE_VECTOR_NORM = CALSARIX3D_NORMAL_LINE;
		public const int TYPE_DISTANCE_POS = CALSARIX3D_TWO_POINT_RANGE, TYPE_DISTANCE_LINE = CALSARIX3D_POINE_LINE_RANGE, TYPE_DISTANCE_PLANE = CALSARIX3D_POINT_PLANE_RANGE;
		public const int TYPE_ANGLE_POSITION = CALSARIX3D_THREE_POINT_ANGLE, TYPE_ANGLE_LINE = CALSARIX3D_TWO_LINE_ANGLE, TYPE_ANGLE_PLANE = CALSARIX3D_TWO_PLANE_ANGLE, TYPE_DIHEDRAL = CALSARIX3D_DIHEDRAL;
		public const int TYPE_DEFINED_SPHERE = CALSARIX3D_EXCLUSION_SPHERE, TYPE_BASE_ATOM = CALSARIX3D__ATOMS;

        /// <summary>
        /// printf-style patterns for WriteCTv2 and its helpers: f3d right-aligns integers in three
        /// columns, while f10 and f9 write four decimals in ten and nine columns. For example, f3d
        /// turns the plane code into " -5".
        /// </summary>
        private static Format f3d = new Format("%3d");
        private static Format f6d = new Format("%6d");
        private static Format f10 = new Format("%10.4f");
        private static Format f9 = new Format("%9.4f");

        public static NodeProperty COLOR_3D = NodeProperty.Create("color");

        [XmlIgnore]
		public int Color_3D { // type is NODE2_COLOR_3D
			get { 
                // A positive stored index wins. A stored 0 with a pen color set falls back to the
                // palette position of that pen color. A negative value, or a pen color not in the
                // palette, is returned as stored. Example: index 0 with a Cyan pen gives 9.
                int idx = this.GetIntegerProperty(Feature3D.COLOR_3D);
                if(idx > 0)
                {
                    return idx;
                }
                else if(idx == 0 && this.HasProperty(ChemGraphicsObject.PEN_COLOR))
                {
                    System.Drawing.Color pcolor = this.PenColor;
                    for(int i=0; i < Feature3DColors.Length; i++)
                    {
                        if(pcolor.ToArgb() == Feature3DColors[i].ToArgb())
                        {
                            return i;
                        }
                    }
                }

                return idx; 
            }
			// Stores the index only; SetProperty drops it again whenever PEN_COLOR is set
			// afterwards.
			set { this.SetIntegerProperty(Feature3D.COLOR_3D, value); }
		}

        public static NodeProperty TYPE = NodeProperty.Create("feature type");

        [XmlIgnore]
		public int Type { // type is _record_data_type
			// Holds one of the CALSARIX3D_ codes. DefineCoordinate, the Is* checks, the
			// measurement properties and both writers branch on it.
			get { return this.GetIntegerProperty(Feature3D.TYPE); }
			set { this.SetIntegerProperty(Feature3D.TYPE, value); }
		}

        public static NodeProperty NAME = NodeProperty.Create("feature name");

        [XmlIgnore]
		public string Name { // type is _record_data_name 
			get { return this.GetStringProperty(Feature3D.NAME); }
			set { this.SetProperty(Feature3D.NAME, value); }
		}

        public static NodeProperty DISTANCE = NodeProperty.Create("feature distance");
        [XmlIgnore]
		public double Distance { // type is _data_distance
			get { return this.GetDoubleProperty(Feature3D.DISTANCE); }
			set { this.SetDoubleProperty(Feature3D.DISTANCE, value); }
		}

		/// <summary>
		/// Dividing by ANGSTROMS_PER_OBJECT_UNIT converts the stored value into the coordinate
		/// units used by xyz. This undoes the multiplication GetMeasuredDistance applies to its
		/// results; the other InObjUnit properties below convert the same way.
		/// </summary>
		public double DistanceInObjUnit
		{
			get {
				return this.Distance / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
		}

        /// <summary>
        /// Written by SetMinValueFromSketch only for the three distance-range types. Write stores
        /// it in the same _3D_minval slot as Minimum_Angle.
        /// </summary>
        public static NodeProperty MINIMUM_DISTANCE = NodeProperty.Create("feature minimum distance");
        [XmlIgnore]
		public double Minimum_Distance { // type is _data_minimum_distance
			get { return this.GetDoubleProperty(Feature3D.MINIMUM_DISTANCE); }
			set { this.SetDoubleProperty(Feature3D.MINIMUM_DISTANCE, value); }
		}


		public double Minimum_DistanceInObjUnit
		{
			get {
				return this.Minimum_Distance / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
		}

        public static NodeProperty MAXIMUM_DISTANCE = NodeProperty.Create("feature maximum distance");
        [XmlIgnore]
		public double Maximum_Distance { // type is _data_maximum_distance
			get { return this.GetDoubleProperty(Feature3D.MAXIMUM_DISTANCE); }
			set { this.SetDoubleProperty(Feature3D.MAXIMUM_DISTANCE, value); }
		}

		public double Maximum_DistanceInObjUnit
		{
			get {
				return this.Maximum_Distance / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
		}

        public static NodeProperty RADIUS = NodeProperty.Create("feature radius");
        [XmlIgnore]
		public double Radius { // type is _data_minimum_distance_distance
			get { return this.GetDoubleProperty(Feature3D.RADIUS); }
			set { this.SetDoubleProperty(Feature3D.RADIUS, value); }
		}

		public double RadiusInObjUnit
		{
			get {
				return this.Radius / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
		}


        /// <summary>
        /// Written by SetMinValueFromSketch only for the angle and dihedral types. writeElse adds a
        /// plus sign to it for dihedrals whose AngDir is 1.
        /// </summary>
        public static NodeProperty MINIMUM_ANGLE = NodeProperty.Create("feature minimum angle");
        
        [XmlIgnore]
		public double Minimum_Angle { // type is _data_minimum_distance_angle
			get { return this.GetDoubleProperty(Feature3D.MINIMUM_ANGLE); }
			set { this.SetDoubleProperty(Feature3D.MINIMUM_ANGLE, value); }
		}

        public static NodeProperty MAXIMUM_ANGLE = NodeProperty.Create("feature maximum angle");
        
        [XmlIgnore]
		public double Maximum_Angle { // type is NODE2_MAXIMUM_ANGLE
			get { return this.GetDoubleProperty(Feature3D.MAXIMUM_ANGLE); }
			set { this.SetDoubleProperty(Feature3D.MAXIMUM_ANGLE, value); }
		}

        /// <summary>
        /// Stored tolerance. MeasuredDeviation returns it for every type except the best-fit line
        /// and CALSARIX3D_PLANE, and write4_5_7_17 writes it on the count line.
        /// </summary>
        public static NodeProperty DEVIATION = NodeProperty.Create("feature deviation");
        
        [XmlIgnore]
		public double Deviation { // type is _data_minimum_distance_deviation
			get { return this.GetDoubleProperty(Feature3D.DEVIATION); }
			set { this.SetDoubleProperty(Feature3D.DEVIATION, value); }
		}

		public double DeviationInObjUnit
		{
			get {
				return this.Deviation / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
		}

        /// <summary>
        /// Holds either an ArrayList of Atom objects or, between CopyProperties and
        /// RestoreProperties, a comma-separated string of their Ids. write16 and Write read it as a
        /// list of atoms.
        /// </summary>
        public static NodeProperty EXCLUSION_SPHERE_ALLOWED_ATOMS = NodeProperty.Create("allowed atoms");

        public static NodeProperty IGNORE_UNCONNECTED_ATOMS = NodeProperty.Create("ignore unconnected atoms");
        
        /// <summary>
        /// Kept as an integer but written by Write as a single byte, so Convert.ToByte throws
        /// OverflowException for values outside 0 to 255. The same holds for PntDir and AngDir.
        /// </summary>
        [XmlIgnore]
		public int IgnoreUnconnectedAtoms { // type is NODE2_EXCLUSION_IGNORE_UNCONNECTED_ATOMS
			get { return this.GetIntegerProperty(Feature3D.IGNORE_UNCONNECTED_ATOMS); }
			set { this.SetIntegerProperty(Feature3D.IGNORE_UNCONNECTED_ATOMS, value); }
		}

        public static NodeProperty PNTDIR = NodeProperty.Create("point direction");
        
        [XmlIgnore]
		public int PntDir { // type is _point_dir
			get { return this.GetIntegerProperty(Feature3D.PNTDIR); }
			set { this.SetIntegerProperty(Feature3D.PNTDIR, value); }
		}

        public static NodeProperty ANGDIR = NodeProperty.Create("angle direction");
        
        [XmlIgnore]
		public int AngDir { // type is _angle_direction
			// In writeElse, a value of 1 on a dihedral prefixes its angle limits with a plus sign.
			// Write also emits this value as the _3D_dihed_chiral byte.
			get { return this.GetIntegerProperty(Feature3D.ANGDIR); }
			set { this.SetIntegerProperty(Feature3D.ANGDIR, value); }
		}

        public static NodeProperty QUERY = NodeProperty.Create("atom query");
        
        [XmlIgnore]
		public string Atom_Query { // type is _data_atom_query
			get { return this.GetStringProperty(Feature3D.QUERY); }
			set { this.SetProperty(Feature3D.QUERY, value); }
		}

        public static NodeProperty MARKER = NodeProperty.Create("marker size");
        
        [XmlIgnore]
		public double Marker_rf { // type is _data_marker_rf
			get { return this.GetDoubleProperty(Feature3D.MARKER); }
			set { this.SetDoubleProperty(Feature3D.MARKER, value); }
		}

        public static NodeProperty EXCLUS_DRADIUS = NodeProperty.Create("display radius");

        
        [XmlIgnore]
		public double Exclus_Dradius { // type is _sphere_radius
			get { return this.GetDoubleProperty(Feature3D.EXCLUS_DRADIUS); }
			set { this.SetDoubleProperty(Feature3D.EXCLUS_DRADIUS, value); }
		}

		public double Exclus_DradiusInObjUnit
		{
			get {
				return this.Exclus_Dradius / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
		}
        public static NodeProperty POINT_DDISTANCE = NodeProperty.Create("display distance");
        
        [XmlIgnore]
		public double Point_Ddistance { // type is _data_point_ddistance
			get { return this.GetDoubleProperty(Feature3D.POINT_DDISTANCE); }
			set { this.SetDoubleProperty(Feature3D.POINT_DDISTANCE, value); }
		}

		public double Point_DdistanceInObjUnit
		{
			get {
				return this.Point_Ddistance / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
			}
		}

        /// <summary>
        /// Free text that writeElse writes after the basis numbers, only for type codes outside -17
        /// to -1.
        /// </summary>
        public static NodeProperty CONSTRAINT = NodeProperty.Create("data constraint");
        
        [XmlIgnore]
		public string Constraint { // type is _data_constraint
			get { return this.GetStringProperty(Feature3D.CONSTRAINT); }
			set { this.SetProperty(Feature3D.CONSTRAINT, value); }
		}

        public static NodeProperty COMMENT = NodeProperty.Create("comment");

        /// <summary>
        /// Computed position or direction. Point, centroid and sphere features keep their point
        /// here. Line, plane and normal features keep their direction, which is the unit normal for
        /// planes. DefinePoint and DefineCentroid replace this object, while the other Define
        /// methods copy into it, so a reference held across a redefinition may no longer be the
        /// feature's xyz.
        /// </summary>
        public Point3d xyz;
        /// <summary>
        /// Origin paired with xyz: the centroid for best-fit lines and planes, and the start point
        /// for normal lines. DefinePlane replaces this object with a new centroid point.
        /// </summary>
        public Point3d o;

		/// <summary>
		/// Cleared by AgeUp and MarkFeaturesAsNotDefined, and set by DefineCoordinate once every
		/// basis object has a coordinate.
		/// </summary>
		private bool _isDefined;

        public override void AddChild(Node newChild)
        {
            
            base.AddChild(newChild);
        }
        
        
        /// <summary>
        /// Atoms and features used as inputs are children filed under the
        /// Feature3DBasisObject.OTYPE key. Their order is the index used by GetBasisObject, the
        /// Define methods and the writers; for example, the vertex of a three-point angle is entry
        /// 1.
        /// </summary>
        [XmlIgnore]
        public virtual ArrayList BasisObjects
        {
             get {          
                return this.GetChildrenOfType(Feature3DBasisObject.OTYPE);
            }
        }

        [XmlIgnore]
        public virtual int BasisObjectCount{
            get{
                // With no basis list, the count falls back to AtomCount. Loops over the count can
                // then ask for indexes that GetBasisObject answers with null.
                ArrayList basisObjectList = this.GetChildrenOfType(Feature3DBasisObject.OTYPE);
                if(basisObjectList != null)
                {
                    return basisObjectList.Count;
                }
                else
                {
                    return this.AtomCount;
                }

            }
        }

        public static string getTypeString(int type)
        {
            // Gives the readable name of a type code for ToString. Any code not listed, including
            // 0, gives "unknown 3d object".
            switch(type)
            {
                case CALSARIX3D_TWO_POINT_DISTANCE_LINE:
                    return "TWO_POINT_DISTANCE_LINE";
                case CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION:
                    return "TWO_POINTS_DISTANCE_FRACTION";
                case CALSARIX3D_POINT_NORMAL_DISTANCE:
                    return "POINT_NORMAL_DISTANCE";
                case CALSARIX3D_BEST_FIT_LINE:
                    return "BEST_FIT_LINE";
                case CALSARIX3D_PLANE:
                    return "PLANE";
                case CALSARIX3D_PLANE_ONE_POINT_LINE:
                    return "PLANE_ONE_POINT_LINE";
                case CALSARIX3D_CENTROID:
                    return "CENTROID";
                case CALSARIX3D_NORMAL_LINE:
                    return "NORMAL_LINE";
                case CALSARIX3D_TWO_POINT_RANGE:
                    return "TWO_POINT_RANGE";
                case CALSARIX3D_POINE_LINE_RANGE:
                    return "POINE_LINE_RANGE";
                case CALSARIX3D_POINT_PLANE_RANGE:
                    return "POINT_PLANE_RANGE";
                case CALSARIX3D_THREE_POINT_ANGLE:
                    return "THREE_POINT_ANGLE";
                case CALSARIX3D_TWO_LINE_ANGLE:
                    return "TWO_LINE_ANGLE";
                case CALSARIX3D_TWO_PLANE_ANGLE:
                    return "TWO_PLANE_ANGLE";
                case CALSARIX3D_DIHEDRAL:
                    return "DIHEDRAL";
                case CALSARIX3D_EXCLUSION_SPHERE:
                    return "EXCLUSION_SPHERE";
                case CALSARIX3D_FIXED_ATOMS:
                    return "FIXED_ATOMS";
                case CALSARIX3D__ATOMS:
                    return "_ATOMS";
                default:
                    return "unknown 3d object";
            }
        }

        public override string ToString(){
            return base.ToString() + " 3D: " + Feature3D.getTypeString(this.Type);
        }

        /// <summary>
        /// True for the three types that place a single point from two basis objects.
        /// </summary>
        public bool IsPoint{
            get{
                return this.Type == Feature3D.CALSARIX3D_TWO_POINT_DISTANCE_LINE || 
                    this.Type == Feature3D.CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION||
                    this.Type == Feature3D.CALSARIX3D_POINT_NORMAL_DISTANCE;
            }
        }

        public bool IsCentroid{
            get{
                return this.Type == Feature3D.CALSARIX3D_CENTROID;
            }
        }

        public bool IsLine{
            get{
                return this.Type == Feature3D.CALSARIX3D_BEST_FIT_LINE;
            }
        }

        public bool IsPlane{
            get{
                // Both plane codes count here, so GetMeasuredAngle and GetMeasuredDistance treat
                // either one as a plane and read its xyz and o.
                return this.Type == Feature3D.CALSARIX3D_PLANE || this.Type == Feature3D.CALSARIX3D_PLANE_ONE_POINT_LINE;
            }
        }
        
        public bool IsNormal{
            get{
                return this.Type == Feature3D.CALSARIX3D_NORMAL_LINE;
            }
        }
        
        /// <summary>
        /// Creates xyz and o up front because several Define methods copy into them with Set rather
        /// than replacing them.
        /// </summary>
        public Feature3D() : base(Feature3D.OTYPE){
            this.xyz = new Point3d();
            this.o = new Point3d();
        }

	    public Feature3D(int fType) : this(){            
		    // The type goes through the overridden SetProperty, which acts further only for
		    // PEN_COLOR.
		    this.SetProperty(TYPE, fType);
	    }

        /// <summary>
        /// Sketch codes 64 and 65 both map to CALSARIX3D__ATOMS, and ConvertToSketchType only gives
        /// 64 back, so 65 becomes 64 after a round trip. Any unlisted code gives 0.
        /// </summary>
        public static int ConvertFromSketchType(int sketchObjType)
        {
            // Codes 48 to 63 follow the type codes -1 to -16 in order, so for those the type is 47
            // minus the code; for example, 52 gives -5, a plane.
            switch (sketchObjType)
            {
                case 48: return CALSARIX3D_TWO_POINT_DISTANCE_LINE;
                case 49: return CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION;
                case 50: return CALSARIX3D_POINT_NORMAL_DISTANCE;
                case 51: return CALSARIX3D_BEST_FIT_LINE;
                case 52: return CALSARIX3D_PLANE;
                case 53: return CALSARIX3D_PLANE_ONE_POINT_LINE;
                case 54: return CALSARIX3D_CENTROID;
                case 55: return CALSARIX3D_NORMAL_LINE;
                case 56: return CALSARIX3D_TWO_POINT_RANGE;
                case 57: return CALSARIX3D_POINE_LINE_RANGE;
                case 58: return CALSARIX3D_POINT_PLANE_RANGE;
                case 59: return CALSARIX3D_THREE_POINT_ANGLE;
                case 60: return CALSARIX3D_TWO_LINE_ANGLE;
                case 61: return CALSARIX3D_TWO_PLANE_ANGLE;
                case 62: return CALSARIX3D_DIHEDRAL;
                case 63: return CALSARIX3D_EXCLUSION_SPHERE;
                case 64: return Feature3D.CALSARIX3D__ATOMS;
                case 65: return Feature3D.CALSARIX3D__ATOMS;     
            }
            return 0;
        }

        /// <summary>
        /// CALSARIX3D_FIXED_ATOMS has no sketch code and falls through to 0, as does any unknown
        /// type.
        /// </summary>
        public static int ConvertToSketchType(int type)
        {
            switch (type)
            {
                
                // For types -1 to -16 the code is 47 minus the type, so -5 gives 52, matching
                // ConvertFromSketchType.
                case CALSARIX3D_TWO_POINT_DISTANCE_LINE: return 48;
                case CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION:  return 49;
                case CALSARIX3D_POINT_NORMAL_DISTANCE: return 50;
                case CALSARIX3D_BEST_FIT_LINE: return 51;
                case CALSARIX3D_PLANE: return 52;
                case CALSARIX3D_PLANE_ONE_POINT_LINE: return 53;
                case CALSARIX3D_CENTROID: return 54;
                case CALSARIX3D_NORMAL_LINE: return 55;
                case CALSARIX3D_TWO_POINT_RANGE: return 56;
                case CALSARIX3D_POINE_LINE_RANGE: return 57;
                case CALSARIX3D_POINT_PLANE_RANGE: return 58;
                case CALSARIX3D_THREE_POINT_ANGLE: return 59;
                case CALSARIX3D_TWO_LINE_ANGLE: return 60;
                case CALSARIX3D_TWO_PLANE_ANGLE: return 61;
                case CALSARIX3D_DIHEDRAL: return 62;
                case CALSARIX3D_EXCLUSION_SPHERE: return 63;
                case Feature3D.CALSARIX3D__ATOMS: return 64;  
            }
            return 0;
        }

        /*	
			 *
			 *Method    : overricden clone
			 *Purpose   : Clones the object
			 *Parameters: None
			 *Returns   : Nothing
			 */
			
        public override Object Clone()
        {
		    // Only properties are carried over, through CopyProperties. The clone starts with the
		    // constructor's xyz and o and with IsDefined false, so its geometry must be defined
		    // again.
		    Feature3D cloneObj = new Feature3D();
		
		    cloneObj.CopyProperties(this);
		    return cloneObj;
	    }

        public override void CopyProperties(Node oldObj)
        {
		    base.CopyProperties(oldObj);
		
		    // After the base copy, the allowed-atom list is swapped for a comma-separated string
		    // of atom Ids; atoms with Ids 4 and 9 give "4,9". RestoreProperties maps the Ids back
		    // to atoms through an id table, so until then the copy holds no Atom objects under
		    // this key. Each list entry must be an Atom, or the foreach cast throws.
		    ArrayList eSatoms = oldObj.GetArrayListProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS);
		    if(eSatoms != null && eSatoms.Count > 0)
            {
                StringBuilder bf = new StringBuilder();
                foreach(Atom eSAtom in eSatoms)
                {
                    if(bf.Length > 0)
                    {
                        bf.Append(",");
                    }
                    bf.Append(eSAtom.Id.ToString());
                }
                //eSatoms converted to string
                this.RemoveProperty(EXCLUSION_SPHERE_ALLOWED_ATOMS);
                this.SetProperty(EXCLUSION_SPHERE_ALLOWED_ATOMS, bf.ToString());
            }
	    }

        public override void AgeUp(int which)
        {
            this.IsDefined = false;
            base.AgeUp(which);
            
        }

        public override void RestoreProperties(Hashtable idTable)
        {
            base.RestoreProperties(idTable);
            // Only a string value is converted. Each comma-separated Id is parsed with int.Parse,
            // which throws FormatException on an empty or non-numeric piece, and is then looked up
            // in idTable. Ids that are missing or map to something other than an Atom are dropped,
            // so "4,9" with 9 mapping to a bond gives a list holding only atom 4.
            Object atoms = this.GetProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS);
            if(atoms is String)
            {
                ArrayList eSallowedAtoms = new ArrayList();
                String allowedAtomIDs = atoms as String;
                foreach(string id in allowedAtomIDs.Split(','))
                {
                    int intID = int.Parse(id);
                    ChemGraphicsObject cgObj = (ChemGraphicsObject)idTable[intID];
                    if(cgObj != null && cgObj is Atom)
                    {
                        eSallowedAtoms.Add(cgObj);
                    }
                }
                this.SetProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS, eSallowedAtoms);
            }
        }

        /// <summary>
        /// Runs after the child is gone, with counts already reduced. Centroids and best-fit lines
        /// survive with at least two basis objects, and a CALSARIX3D_PLANE with at least three.
        /// Every other type is destroyed by losing any child. Example: a plane on three atoms that
        /// loses one has two left, so this returns true.
        /// </summary>
        public override bool LostWillToLiveAfterLosingChild(Node lostChild)
        {
            if(this.Type == CALSARIX3D_CENTROID || this.Type == CALSARIX3D_BEST_FIT_LINE){
                //Atleast two feature object
                if(this.BasisObjectCount >= 2)
                {
                    return false;
                }
            }
            else if(this.Type == CALSARIX3D_PLANE && this.BasisObjectCount >= 3)
            {
                return false;
            }
            return true;
        }
        
        public override void RemoveChild(Node estrangedChild){
            // The child is removed before the check so that BasisObjectCount reflects the loss.
            base.RemoveChild(estrangedChild);
            if(this.LostWillToLiveAfterLosingChild(estrangedChild)){
                this.Destroy();
            }
        }
        
        public override void Destroy(){
            // The molecule is captured and fragments are split while this feature is still
            // attached, because both steps look up its parents. The captured molecule is then
            // handed to Fragment.Add3DToFragment after base.Destroy.
            Molecule mol = this.GetParent(Molecule.OTYPE) as Molecule;
            this.SeparateFragmentsOnDestroy();
            
            base.Destroy();
            if(mol != null){
                Fragment.Add3DToFragment(mol);
            }
        }
        
        public virtual Point3d GetBasisObjectCoordinate(int i){
            // Reads the child list directly rather than through the virtual BasisObjects, and
            // returns a new Point3d built by GetCoordinate. Callers may change the result without
            // moving the basis object. An index out of range, a missing list, or a basis that is
            // neither an atom nor a feature gives null.
            ArrayList basisObjectList = this.GetChildrenOfType(Feature3DBasisObject.OTYPE);
            
            if(basisObjectList == null){
                return null;
            }
            else
            {
                if(i >= 0 && i < basisObjectList.Count){
                    return Feature3D.GetCoordinate((ChemObject)basisObjectList[i]);   
                }else
                    return null;
            }
        
            
        }

        public virtual ChemObject GetBasisObject(int i){
            // Goes through the virtual BasisObjects, so a subclass override changes what this
            // method and its callers GetFeature and GetAtom see.
            ArrayList basisObjectList = this.BasisObjects;
            
            if(basisObjectList == null){
                return null;
            }else
            {
                if(i >= 0 && i < basisObjectList.Count){
                    return ((ChemObject)basisObjectList[i]);   
                }else
                    return null;
            }
        }

        public virtual Feature3D GetFeature(int i){
            
            ChemObject _basisObj = this.GetBasisObject(i);
            // Null when the basis at i is an atom or is missing. The test is on the TypeName tag,
            // not the CLR type.
            if(_basisObj != null && _basisObj.TypeName == Feature3D.OTYPE)
            {
                return (Feature3D)_basisObj;
            }
            return null;
        }

        public override Atom GetAtom(int i)
        {
            // Overrides the base lookup so that i counts all basis objects, not just atoms. With
            // basis [feature, atom], GetAtom(0) is null and GetAtom(1) is the atom.
            ChemObject _basisObj = this.GetBasisObject(i);
            if (_basisObj != null && _basisObj.TypeName == Atom.OTYPE)
            {
                return (Atom)_basisObj;
            }
            return null;
        }

	    /*
			 *
			 *Method    : SetProperty
			 *Purpose   : Sets the property
			 *Parameters: property,newPropertyValue
			 *Returns   : Nothing
			 */
        public override void SetProperty(NodeProperty propertyName, Object newPropertyValue){
		    base.SetProperty(propertyName, newPropertyValue);
		    // Setting a pen color removes the stored palette index, so afterwards the pen color
		    // decides the feature's color through Color_3D and GetColor.
		    if(propertyName == PEN_COLOR){
			    this.RemoveProperty(COLOR_3D);
		    }
	    }
	    /*
			 *
			 *Method    : getAllRelatedAtoms
			 *Purpose   : Gets the List of atoms
			 *Parameters: none
			 *Returns   : A ArryaList of Atoms
			 */
	    public ArrayList getAllRelatedAtoms(){
		    // Flattens the basis tree into atoms. Nested features recurse, bonds add both ends,
		    // and other kinds add nothing. Duplicates stay, so basis [atom A, bond A-B] gives [A,
		    // A, B].
		    ArrayList atoms = new ArrayList();
		    foreach (Node child in BasisObjects)
            {
                if (child is Feature3D)
                {
                    atoms.AddRange(((Feature3D)child).getAllRelatedAtoms());
                }
                else if (child is Atom)
                {
                    atoms.Add(child);
                }
                else if (child is Bond)
                {
                    atoms.Add(((Bond)child).GetAtom(0));
                    atoms.Add(((Bond)child).GetAtom(1));
                }    
		    }
		    return atoms;
	    }

	
        public virtual Boolean IsDefined
		{
			get{
				return _isDefined;
			}
			set{
				_isDefined=value;
			}
		}	
		/*
			 *
			 *Method    : AllBasisDefined
			 *Purpose   : Returns whether all basis Object is defined
			 *Parameters: none
			 *Returns   : A boolean value
			 */
        public virtual Boolean AllBasisObjectsDefined()
        {
            // BasisObjectCount can come from AtomCount when there is no basis list. GetBasisObject
            // then returns null, and that object counts as not defined.
            for (int i = 0, I = this.BasisObjectCount; i < I; i++)
            {
                // Atoms count as defined at once, and features only after their own
                // DefineCoordinate has run; any other kind fails the check. With zero basis
                // objects the result is true.
                ChemObject basisObj = this.GetBasisObject(i);
                if (basisObj == null || !this.CoordinateDefined(basisObj))
                {
                    return false;
                }
            }
            return true;
        }
	    internal void SetMinValueFromSketch(double val)
        {
		    // Because the codes are negative, this range is -11 to -9, the three distance ranges,
		    // and the next is -15 to -12, the angle and dihedral types. Example: a TWO_LINE_ANGLE
		    // (-13) stores val as Minimum_Angle. Any other type ignores the value.
		    if(this.Type <= Feature3D.CALSARIX3D_TWO_POINT_RANGE && this.Type >= Feature3D.CALSARIX3D_POINT_PLANE_RANGE){	
			    this.Minimum_Distance = val;
		    }
            else if(this.Type <= Feature3D.CALSARIX3D_THREE_POINT_ANGLE && this.Type >= Feature3D.CALSARIX3D_DIHEDRAL){
                this.Minimum_Angle = val;
            }
	    }

	    internal void SetMaxValueFromSketch(double val)
        {
		    // Same type ranges as SetMinValueFromSketch, writing the maximum instead.
		    if(this.Type <= Feature3D.CALSARIX3D_TWO_POINT_RANGE && this.Type >= Feature3D.CALSARIX3D_POINT_PLANE_RANGE){	
			    this.Maximum_Distance = val;
		    }else if(this.Type <= Feature3D.CALSARIX3D_THREE_POINT_ANGLE && this.Type >= Feature3D.CALSARIX3D_DIHEDRAL){
                this.Maximum_Angle = val;
            }
	    }
	/*
			 *
			 *Method    : DefineCoordinate
			 *Purpose   : Calculates Feature based on Type
			 *Parameters: None
			 *Returns   : Nothing
			 */
	    public virtual void DefineCoordinate()
        {
            // Returns with IsDefined unchanged when any basis lacks a coordinate, so
            // DefineFeatures can try this feature again on a later pass.
            if (!this.AllBasisObjectsDefined())
            {
                return;
            }
            int type = this.Type;
            switch (type)
            {
                case CALSARIX3D_CENTROID:
                    this.DefineCentroid();
                    break;
                case CALSARIX3D_PLANE:
                    this.DefinePlane();
                    break;
                case CALSARIX3D_POINT_NORMAL_DISTANCE:
                    this.DefinePointNormalDistnace();
                    break;
                case CALSARIX3D_NORMAL_LINE:
                    // getNormalData gives the start point from the non-plane basis object and the
                    // plane's normal. The normal becomes xyz, the start point becomes o, and the
                    // arrow style is forced to OpenAngle.
                    Point3d[] normalData = Feature3D.getNormalData(this);
                    this.xyz.Set(normalData[1]);
                    this.o.Set(normalData[0]);
                    if(this.ArrowStyle != ArrowStyleType.OpenAngle)
                    {
                        this.ArrowStyle = ArrowStyleType.OpenAngle;
                    }
                    break;
                case CALSARIX3D_EXCLUSION_SPHERE:
                    this.DefineExclusionSphere();
                    break;
                case CALSARIX3D_TWO_POINT_RANGE:
                    this.DefineTwoPointDistance();
                    break;
                case CALSARIX3D_BEST_FIT_LINE:
                    this.DefineBestFitLine();
                    break;
                case CALSARIX3D_TWO_POINT_DISTANCE_LINE:
                    this.DefinePoint(false);
                    break;
                case CALSARIX3D_TWO_POINTS_DISTANCE_FRACTION:
                    this.DefinePoint(true);
                    break;
                case CALSARIX3D_TWO_PLANE_ANGLE:
                    this.DefineTwoPlaneAngle();
                    break;
                default:
                    break;
            }
            // Set for every type whose bases are ready, whether or not a case above computed
            // geometry, so features built on this one can proceed.
            this.IsDefined = true;
        }

        /// <summary>
        /// Places a point on the line from basis 0 toward basis 1. angDist is the distance from
        /// basis 0: in fraction mode it is Distance times the separation, otherwise it is Distance
        /// in object units. Example: bases at (0,0,0) and (4,0,0) with a fraction of 0.25 give 1,
        /// so xyz becomes (1,0,0).
        /// </summary>
        private void DefinePoint(bool fraction){
            Point3d bo1 = this.GetBasisObjectCoordinate(0);
            Point3d bo2 = this.GetBasisObjectCoordinate(1);
            double angDist = bo1.Distance(bo2);

            Point3d bondVec = new Point3d(bo2);//point
            bondVec.Subtract(bo1);
            if(fraction)
            {
                angDist *= this.Distance;
            }
            else
            {
                angDist = this.DistanceInObjUnit;
            }
            bondVec.ScaleTo(angDist);
            bondVec.Add(bo1);
            this.xyz = bondVec;
        }

        /// <summary>
        /// Resets every flag, then sweeps the list until a sweep defines nothing new, so the order
        /// of the list does not matter. Example: with [point X on normal N, N on plane P, P on
        /// atoms], the first sweep defines P, the second N and the third X, and a fourth sweep
        /// finds nothing and stops. Features whose bases never get defined stay undefined.
        /// </summary>
        public static void DefineFeatures(ArrayList features){
            if(features == null)
                return;
            // Clearing first keeps features that were defined before the call from counting as
            // ready bases while their coordinates may be stale.
            Feature3D.MarkFeaturesAsNotDefined(features);
            int I = features.Count;
            int defCount = 0;
            do{
                defCount = 0;
                for(int i=0; i < I; i++){
                    Feature3D f = (Feature3D)features[i];
                    if(!f.IsDefined){
                        f.DefineCoordinate();
                        if(f.IsDefined){
                            defCount++;
                        }
                    }
                }
            }while(defCount > 0);
        }

        public static void MarkFeaturesAsNotDefined(ArrayList features){
            if(features != null){
                for(int i=0, I = features.Count; i < I; i++){
                    ((Feature3D)features[i]).IsDefined = false;   
                }
            }
        }
		/*
			 *
			 *Method    : FindFeatureCentroid
			 *Purpose   : Calculates the centroid to the given atom list
			 *Parameters: None
			 *Returns   : Returns a centroid coordinate
			 */
        protected internal virtual Point3d FindFeatureCentroid()
        {
            // Averages the basis coordinates; one missing coordinate makes the whole result null.
            // Example: (0,0,0), (2,0,0) and (1,3,0) give (1,1,0). With no basis objects, the
            // zeroed point is returned.
            Point3d centr = new Point3d();
            centr.Set(0.0);
            int basisObjCount = this.BasisObjectCount;
            if(basisObjCount > 0)
            {
                for(int i=0; i < basisObjCount; i++)
                {
                    Point3d bObjCoord = this.GetBasisObjectCoordinate(i);
                    if(bObjCoord == null)
                        return null;
                    centr.Add(bObjCoord);   
                }
                // The cast keeps the reciprocal from being integer division, which would give 0
                // for any count above 1.
                centr.Scale(1 / (double)basisObjCount);
            }
            return centr;
        }

        protected internal virtual void DefineTwoPlaneAngle()
        {
            Feature3D plane1 = GetFeature(0);
		    Feature3D plane2 = GetFeature(1);
        }
	    /*
			 *
			 *Method    : DefineBestFitLine
			 *Purpose   : Calculates the bestfit line from atoms
			 *Parameters: none
			 *Returns   : Nothing
			 */
	    protected internal virtual void DefineBestFitLine()
        {
            Point3d centroid = new Point3d();
            Point3d direction = new Point3d();
            Point3d cpnt = new Point3d();
            Point3d lpnt = new Point3d();
            // CalcLineVals fills centroid and direction in place. The sign of direction is then
            // fixed against the vector between the first basis point and the centroid, so the
            // orientation depends on which object is basis 0.
            Feature3DSupport.CalcLineVals(this.BasisObjects, centroid, direction);
            if (Point3d.Vector(this.GetBasisObjectCoordinate(0), centroid).Dot(direction) < 0)
            {
                direction.Scale(-1);
            }
            // Direction goes to xyz and the centroid to o; MinPointForLine and MaxPointForLine
            // read them back.
            this.xyz.Set(direction);
            this.o.Set(centroid);
        }

        /// <summary>
        /// Projects each basis point onto the line through o along xyz and returns the point at the
        /// smallest projection. With o at (0,0,0), xyz (1,0,0) and points at x = -2, 1 and 3, the
        /// result is (-2,0,0), and MaxPointForLine gives (3,0,0). With no basis objects the scale
        /// stays at positive infinity.
        /// </summary>
        public Point3d MinPointForLine
        {
            get
            {
                Point3d lpnt = new Point3d();
                double lsize = double.PositiveInfinity;
                int basisObjCount = this.BasisObjectCount;
                for(int i=0; i < basisObjCount; i++){
                    lpnt.Set(this.GetBasisObjectCoordinate(i));
                    lpnt.Subtract(this.o);
                    double thisDist = lpnt.Dot(this.xyz);
                    lsize = Math.Min(lsize, thisDist);		
                }
                lpnt.Set(this.xyz);
                lpnt.Scale(lsize);
                lpnt.Add(this.o);
                return lpnt;
            }
        }

        /// <summary>
        /// Mirror of MinPointForLine that takes the largest projection. Together the two bound the
        /// segment that GetMeasuredDistance measures against.
        /// </summary>
        public Point3d MaxPointForLine
        {
            get
            {
                Point3d lpnt = new Point3d();
                double lsize = double.NegativeInfinity;
                int basisObjCount = this.BasisObjectCount;
                for (int i = 0; i < basisObjCount; i++)
                {
                    lpnt.Set(this.GetBasisObjectCoordinate(i));
                    lpnt.Subtract(this.o);
                    double thisDist = lpnt.Dot(this.xyz);
                    lsize = Math.Max(lsize, thisDist);
                }
                lpnt.Set(this.xyz);
                lpnt.Scale(lsize);
                lpnt.Add(this.o);
                return lpnt;
            }
        }

	    /*
			 *
			 *Method    : DefineTwoPointDistance
			 *Purpose   : Calculates two point distance
			 *Parameters: None
			 *Returns   : Nothing
			 */
	    protected internal virtual void DefineTwoPointDistance()
        {
            Point3d bo1 = this.GetBasisObjectCoordinate(0);
            Point3d bo2 = this.GetBasisObjectCoordinate(1);
	    }
		/*
			 *
			 *Method    : DefineExclusionSphere
			 *Purpose   : Detects the ExclusionSphere
			 *Parameters: None
			 *Returns   : Nothing
			 */
	    protected internal virtual void DefineExclusionSphere()
        {
            // The sphere centre is the first basis object's coordinate, copied into the existing
            // xyz.
            this.xyz.Set(this.GetBasisObjectCoordinate(0));
	    }
		/*
			 *
			 *Method    : DefineCentroid
			 *Purpose   : Calculates the Centroid
			 *Parameters: None
			 *Returns   : Nothing
			 */
	    protected internal virtual void DefineCentroid()
        {
		    this.xyz = this.FindFeatureCentroid(); 
	    }

	    /*
			 *
			 *Method    : DefinePlane
			 *Purpose   : Calculates the the Normal (xyz) and o 
						: o -> Coordinate of the basis object
			 *Parameters: None
			 *Returns   : Nothing
			 */
	    protected internal virtual void DefinePlane()
        {
            // InertiaTensor writes into these preallocated arrays, and the third eigenvector row
            // becomes the candidate normal v2.
            double[] matrixEigenvalues = new double[3];
            double[][] matrixEigenvectors = new double[3][];
		    for(int i=0; i < 3; i++){
			    matrixEigenvectors[i] = new double[3];
		    }
            int basisObjCount = this.BasisObjectCount;
            double[][] points = new double[basisObjCount][];
            
            for(int i=0; i < basisObjCount; i++){
                points[i] = new double[3];
                Point3d bObjCoord = this.GetBasisObjectCoordinate(i);
                points[i][0] = bObjCoord.x;
                points[i][1] = bObjCoord.y;
                points[i][2] = bObjCoord.z;
            }
		    DrawUtil.InertiaTensor(points, basisObjCount, matrixEigenvalues, matrixEigenvectors);
            Point3d v2 = new Point3d(matrixEigenvectors[2][0], matrixEigenvectors[2][1], matrixEigenvectors[2][2]);
            
            Point3d v23=new Point3d();
		    // o is the centroid of all basis points, while the reference orientation below comes
		    // from the first three basis points only.
		    this.o = FindFeatureCentroid();
		    Point3d a0 = this.GetBasisObjectCoordinate(0);
		    Point3d a1 = this.GetBasisObjectCoordinate(1);
		    Point3d a2 = this.GetBasisObjectCoordinate(2);
            if (a0 != null && a1 != null && a2 != null) {
            
                // The cross product of the two edges at basis 1 sets which side the normal faces.
                // With fewer than three basis objects, v23 stays at its initial value.
                v23 = Point3d.Vector(a1, a0).Cross(Point3d.Vector(a1, a2));
            }
            // A zero or over-long cross product, meaning a length above 2.0, is replaced by
            // (0,0,1), so the sign check below has a fixed reference.
            if(v23.IsNullVector() || v23.Length > 2.0)
            {
                v23 = new Point3d(0.0, 0.0, 1.0); //OA_XYZ_STACK_FIT_NORMAL
            }

            // A zero eigenvector falls back to the reference direction; otherwise v2 is flipped
            // when it points against that direction. The normal is then scaled to unit length and
            // lies on the reference side.
            if(DrawUtil.IsZero(v2.Length))
            {
                v2 = v23;
            }
            else if(v2.Dot(v23) < 0)
            {
                v2.Negate();
            }
            v2.Normalise();
            this.xyz.Set(v2);
        }

	    /*
			 *
			 *Method    : DefinePointNormalDistnace
			 *Purpose   : Calculates the PointNormalDistnace
			 *Parameters: None
			 *Returns   : Nothing
			 */
	    protected internal virtual void DefinePointNormalDistnace()
        {
            
            // One of the first two basis objects must be a normal feature. Index 0 is used if
            // basis 0 is a normal; otherwise basis 1 is taken as the normal and basis 0 as the
            // point. xyz is the point moved along the normal's direction by Distance in object
            // units; for example, point (1,1,0), direction (0,0,1) and 1.5 units give (1,1,1.5).
            int i = (this.GetBasisObject(0) is Feature3D && ((Feature3D)this.GetBasisObject(0)).IsNormal) ? 0 : 1;
            Feature3D normal = (this.GetBasisObject(i) as Feature3D);
            Point3d pnt = this.GetBasisObjectCoordinate(1 - i);
            Point3d temp = new Point3d(normal.xyz);
            this.xyz.Set(pnt);
            temp.Scale(this.DistanceInObjUnit);
            this.xyz.Add(temp);
	    }

        public static Point3d GetCoordinate(ChemObject basisObj){
            // Builds new Point3d objects, so callers that change the result do not move the atom
            // or feature. Any other node kind gives null.
            if(basisObj.TypeName == Atom.OTYPE){
                return new Point3d(((Atom)basisObj).Xyz);   
            }else if(basisObj.TypeName == Feature3D.OTYPE){
                return new Point3d(((Feature3D)basisObj).xyz);
               
            }
            
            return null;

        }
	    /*
			 *
			 *Method    : MeasuredAngle
			 *Purpose   : Gets the Value of MeasuredAngle
			 *Parameters: None
			 *Returns   : Returns a double value
			 */
	    public double MeasuredAngle
        {
            get {
                // Dihedrals need four basis objects and other angles two or three; any other count
                // gives 0.
                if (this.Type == Feature3D.CALSARIX3D_DIHEDRAL){
                    return Feature3D.GetMeasuredDihedralAngle(this.BasisObjects);
                }else{
                    return Feature3D.GetMeasuredAngle(this.BasisObjects);
                }
            }
        }
		/*
			 *
			 *Method    : MeasuredDeviation
			 *Purpose   : Gets the Value of MeasuredDeviation
			 *Parameters: None
			 *Returns   : Returns a double value
			 */
	    public double MeasuredDeviation
        {
            get {
                // Only CALSARIX3D_PLANE is measured here. PLANE_ONE_POINT_LINE and every type
                // other than the best-fit line report the stored Deviation.
                if(this.Type == CALSARIX3D_BEST_FIT_LINE){
                    return Feature3D.GetMeasuredLinearity(this.BasisObjects, this);
                }else if(this.Type == CALSARIX3D_PLANE){
                    return Feature3D.GetMeasuredPlanarity(this.BasisObjects, this);
                }else{
                    return this.Deviation;
                }
            }
        }
		/*
			 *
			 *Method    : MeasuredDistance
			 *Purpose   : Gets the value of MeasuredDistance
			 *Parameters: None
			 *Returns   : A double value
			 */
	    public double MeasuredDistance
        {
            get {
                return Feature3D.GetMeasuredDistance(this.BasisObjects);
            }
        }
		/*
			 *
			 *Method    : CoordinateDefined
			 *Purpose   : Returns whether atoms is defined or not
			 *Parameters : basisobj
			 *Returns   : A boolean value
			 */
	    public virtual Boolean CoordinateDefined(ChemObject basisObj)
        {
            // Atoms have coordinates from the start, while a feature has one only after its own
            // DefineCoordinate has run. Any other node, such as a bond, is reported undefined,
            // which makes AllBasisObjectsDefined return false.
            if (basisObj.TypeName == Atom.OTYPE)
            {
                return true;
            }
            else if (basisObj.TypeName == Feature3D.OTYPE && ((Feature3D)basisObj).IsDefined)
            {		
                return true;	
            }
            return false;
		}

		/*
			 *
			 *Method    : GetMeasuredAngle
			 *Purpose   : Calculates an angle from the given feature
			 *Parameters: _features
			 *Returns   : A double value
			 */
        public static double GetMeasuredAngle(ArrayList _basisList)
        {
            // Three basis objects give the angle at the middle one. A basis that is neither an
            // atom nor a feature would leave fewer than three coordinates, and the indexing below
            // would throw.
            if (_basisList.Count == 3) //3 atoms/feature
            {
                ArrayList coords = new ArrayList(3); //list to hold point coordinates
                foreach (Node basisObject in _basisList)
                {
                    if (basisObject is Atom)
                    {
                        coords.Add(((Atom)basisObject).Xyz);
                    }
                    else if (basisObject is Feature3D)
                    {
                        coords.Add(((Feature3D)basisObject).xyz);
                    }
                } //foreach
                //calculate angle
                Point3d down = new Point3d(((Point3d)coords[1]).x, ((Point3d)coords[1]).y, 1.0);
                // The third point passed to Angle sits at the vertex's x and y with z set to 1.0.
                // Results above 180 are folded, so 270 becomes 90.
                double angle = ((Point3d)coords[1]).Angle((Point3d)coords[0], (Point3d)coords[2], down);
                if (angle > 180.0)
                {
                    angle = 360.0 - angle;
                }
                return angle;
            }
            else if (_basisList.Count == 2)
            {
                // Two lines give the angle between their directions, converted from radians and
                // folded into 0 to 90, so 120 degrees reports 60. A line paired with a feature
                // that is not a line returns 0.
                if (_basisList[0] is Feature3D && ((Feature3D)_basisList[0]).IsLine)
                { //1st must be a line
                    Feature3D feature1 = (_basisList[0] as Feature3D);
                    Feature3D feature2 = _basisList[1] as Feature3D;
                    if (feature2.IsLine)
                    {
                        double angle = Point3d.getAngle(feature1.xyz, feature2.xyz) * 180.0 / Math.PI;
                        angle = angle > 90.0 ? 180.0 - angle : angle;
                        return angle;
                    }
                }
                else
                {
                    Feature3D feature1 = _basisList[0] as Feature3D;
                    Feature3D feature2 = _basisList[1] as Feature3D;
                    // For two planes, both are recomputed with DefinePlane, which updates their
                    // xyz and o, and the angle between the normals is folded into 0 to 90. A pair
                    // of features that is neither two lines nor two planes reaches the final
                    // return of 0.
                    if (feature1.IsPlane && feature2.IsPlane)
                    {
                        ArrayList coords1 = new ArrayList(3);
                        ArrayList coords2 = new ArrayList(3);
                        feature1.DefinePlane();
                        feature2.DefinePlane(); 
                        if (feature1.xyz != null && feature2.xyz != null)
                        {
                            Point3d nrm1 = new Point3d(); //sketch start
                            nrm1.Set(feature1.xyz);
                            nrm1.Add(feature1.o);
                            Point3d nrm2 = new Point3d(); //sketch end
                            nrm2.Set(feature2.xyz);
                            nrm2.Add(feature2.o);
                            double angle = Point3d.getAngle(feature1.xyz, feature2.xyz) * 180.0 / Math.PI;
                            angle = angle > 90 ? 180.0 - angle : angle;
                            return angle;
                        }
                    }
                }



            } //end basislist.count == 2
            return 0; //default
        }
		/*
			 *
			 *Method    : GetMeasuredDistance
			 *Purpose   : Calculates a sketch distance
			 *Parameters: _features
			 *Returns   : A double value
			 */
        public static double GetMeasuredDistance(ArrayList _basisList)
        {
            // Only two basis objects are measured; any other count gives 0. A line or normal
            // feature takes priority, then a plane, and otherwise the two positions are compared
            // directly. Every result is multiplied by ANGSTROMS_PER_OBJECT_UNIT, the inverse of
            // the InObjUnit properties.
            if (_basisList.Count == 2)
            {
                Feature3D plane = null;
                Feature3D normal = null;
                foreach (Node basisObject in _basisList)
                {
                    if (basisObject is Feature3D)
                    {
                        if ((basisObject as Feature3D).IsLine || (basisObject as Feature3D).IsNormal)
                        {
                            normal = (basisObject as Feature3D);
                        }
                        else if ((basisObject as Feature3D).IsPlane)
                        {
                            plane = (basisObject as Feature3D);
                        }
                    }

                }
                if (normal != null) //normal
                {
                    // The other basis object supplies the point: an atom's Xyz or a feature's xyz.
                    object pointBasis = _basisList[0] == normal ? _basisList[1] : _basisList[0];
                    Point3d pnt = pointBasis is Atom ? ((Atom)pointBasis).Xyz : ((Feature3D)pointBasis).xyz;
                    if (normal.IsLine)
                    {
                        // A line is measured against the segment between its extreme projected
                        // basis points, taken from MaxPointForLine and MinPointForLine.
                        return Point3d.ClosestDistancePointLine(pnt, normal.MaxPointForLine, normal.MinPointForLine) * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                    }
                    else
                    {
                        // getNormalData returns new points, so adding the start point to the
                        // direction to form the end point leaves the normal feature unchanged.
                        Point3d[] normalData = Feature3D.getNormalData(normal);
                        Point3d nrmlStart = normalData[0];
                        Point3d nrmlEnd = normalData[1];
                        nrmlEnd.Add(nrmlStart);
                        return Point3d.ClosestDistancePointLine(pnt, nrmlStart, nrmlEnd) * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                    }
                }
                else if (plane != null)
                {
                    object point1 = _basisList[0] == plane ? _basisList[1] : _basisList[0];
                    Point3d btwPnt = point1 is Atom ? ((Atom)point1).Xyz : ((Feature3D)point1).xyz;

                    // The point-to-plane distance uses the plane's centroid o and its normal xyz.
                    return Point3d.DistanceToPlane(btwPnt, plane.o, plane.xyz) * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
                }

                // When neither basis object is a line, normal or plane, the result is the plain
                // distance; for example, (0,0,0) and (3,4,0) give 5 object units before scaling.
                Point3d one = _basisList[0] is Atom ? ((Atom)_basisList[0]).Xyz : ((Feature3D)_basisList[0]).xyz;
                Point3d two = _basisList[1] is Atom ? ((Atom)_basisList[1]).Xyz : ((Feature3D)_basisList[1]).xyz;
                return one.Distance(two) * SkcWriter.ANGSTROMS_PER_OBJECT_UNIT;
            }
            return 0;
        }

        public static Point3d[] getNormalData(Feature3D feature)
        {
            Point3d[] result = new Point3d[2];
            Feature3D fplane;
            ChemObject otherObject;
            // Returns [start point, direction] as new points. The plane is basis 0 when that is a
            // plane feature; otherwise basis 1 is cast to the plane and basis 0 gives the start
            // point, from a feature's xyz or the object's Xyz.
            if (feature.GetBasisObject(0) is Feature3D && (feature.GetBasisObject(0) as Feature3D).IsPlane)
            {
                fplane = (Feature3D)feature.GetBasisObject(0);
                otherObject = feature.GetBasisObject(1);
            }
            else
            {
                fplane = (Feature3D)feature.GetBasisObject(1);
                otherObject = feature.GetBasisObject(0);
            }
            result[0] = new Point3d((otherObject is Feature3D) ? (otherObject as Feature3D).xyz : otherObject.Xyz);
            result[1] = new Point3d(fplane.xyz);
            return result;
        }

		/*
			 *
			 *Method    : GetMeasuredDihedralAngle
			 *Purpose   : Calculates DihedralAngle
			 *Parameters: _features
			 *Returns   : Returns the result value of calculation
			 */
        public static double GetMeasuredDihedralAngle(ArrayList _basisList)
        {
            // Needs exactly four basis objects A, B, C and D in order; any other count gives 0.0.
            if (_basisList.Count == 4)
            {
                Point3d A = _basisList[0] is Atom ? ((Atom)_basisList[0]).Xyz : ((Feature3D)_basisList[0]).xyz;
                Point3d B = _basisList[1] is Atom ? ((Atom)_basisList[1]).Xyz : ((Feature3D)_basisList[1]).xyz;
                Point3d C = _basisList[2] is Atom ? ((Atom)_basisList[2]).Xyz : ((Feature3D)_basisList[2]).xyz;
                Point3d D = _basisList[3] is Atom ? ((Atom)_basisList[3]).Xyz : ((Feature3D)_basisList[3]).xyz;

                Point3d v12 = A.Diff(B);
                Point3d v32 = C.Diff(B);
                Point3d v23 = B.Diff(C);
                Point3d v43 = D.Diff(C);

                // The two cross products give the normals of the plane through A, B and C and the
                // plane through B, C and D. The angle between the normals is the dihedral's
                // magnitude.
                Point3d xyz1 = v12.Cross(v32);
                Point3d xyz2 = v23.Cross(v43);

                double angle = xyz1.Angle(xyz2);
                double dp = xyz1.Dot(v43);

                // The sign comes from which side of the A-B-C plane D lies on, read from the dot
                // product of that plane's normal with v43.
                return dp < 0 ? -angle : angle;
            }
            return 0.0;
        }
		
		/*
			 *
			 *Method    : GetMeasuredLinearity
			 *Purpose   : Calculates the Linearity
			 *Parameters: list,line
			 *Returns   : A double value
			 */
	    public static double GetMeasuredLinearity(ArrayList list,Feature3D line)
        {
            // Returns the value of CalcLineVals; centr and dir are scratch outputs discarded here.
            // A null list gives 0.
            if(list != null)
            {
                Point3d centr = new Point3d();
                Point3d dir = new Point3d();
                return Feature3DSupport.CalcLineVals(list, centr, dir);
            }
            return 0;
	    }
		/*
			 *
			 *Method    : GetMeasuredPlanarity
			 *Purpose   : Calculates the Planarity
			 *Parameters: list,plane
			 *Returns   : A double value
			 */
	    public static double GetMeasuredPlanarity(ArrayList list, Feature3D plane)
        {
            // Needs at least three points; fewer points, or a null list, give 0. centr and vals
            // are scratch outputs for CalcPlaneVals, whose return value is the result.
            if(list != null && list.Count >= 3)
            {
                Point3d centr = new Point3d();
            
                double[][] vals = new double[3][];
                for(int i = 0; i < 3; i++){
                    vals[i] = new double[3];
                }
                return Feature3DSupport.CalcPlaneVals(list, centr, vals);
            }
            return 0;
	    }

        /// <summary>
        /// Emits one feature as a header line followed by a type-specific body. The header holds
        /// the prefix, then the type code and color index in three columns each, then a space and
        /// the name if one is set. A plane with color 2 named P1 gives prefix + " -5  2 P1". In
        /// every body, a basis atom is written as its number in atomNumbers and a basis feature as
        /// its 1-based position in feature3Ds plus the atom count; with 10 atoms, feature3Ds[2] is
        /// written as 13.
        /// </summary>
        public static String WriteCTv2(Feature3D feature, Hashtable atomNumbers, ArrayList feature3Ds, String lineEnd, String prefix)
	    {
            StringBuilder molStringBuffer = new StringBuilder();
            molStringBuffer.Append(prefix);
            molStringBuffer.Append(Feature3D.f3d.Form(feature.Type));
            int color = feature.Color_3D;
            molStringBuffer.Append(Feature3D.f3d.Form(color));

            String label = feature.GetStringProperty(Feature3D.NAME);
            if(label.Length > 0){
                molStringBuffer.Append(" " + label);
            }

            molStringBuffer.Append(lineEnd);	
		
		    // Centroid, plane, best-fit line and fixed-atom features share a count-then-list
		    // layout, while exclusion spheres and all other types have their own layouts.
		    switch(feature.Type)
            {
			    case Feature3D.CALSARIX3D_FIXED_ATOMS:
			    case Feature3D.CALSARIX3D_CENTROID:
			    case Feature3D.CALSARIX3D_PLANE:
			    case Feature3D.CALSARIX3D_BEST_FIT_LINE:
                    Feature3D.write4_5_7_17(feature, atomNumbers, feature3Ds, prefix, lineEnd, molStringBuffer);
				    break;
			    case Feature3D.CALSARIX3D_EXCLUSION_SPHERE:
                    write16(feature, atomNumbers, feature3Ds, prefix, lineEnd,molStringBuffer);
				    break;
			    default:
                    writeElse(feature, atomNumbers, feature3Ds, prefix, lineEnd,molStringBuffer);
				    break;
		    }
		    return molStringBuffer.ToString();	
	    }
        
        /// <summary>
        /// The count line holds the basis count, then the deviation in ten columns when set, or a
        /// bare unpadded 0 for a line or plane without one. List lines follow with 20 numbers each:
        /// on the 21st entry a new line starts and j resets to 1, so 45 basis objects give lines of
        /// 20, 20 and 5.
        /// </summary>
        private static void write4_5_7_17(Feature3D feature, Hashtable atomNumbers, ArrayList feature3Ds, String prefix, String lineEnd, StringBuilder molStringBuffer){
            
            molStringBuffer.Append(prefix);
            int num_basis = feature.BasisObjectCount;
            molStringBuffer.Append(Feature3D.f3d.Form(num_basis));
            

            if(feature.HasProperty(Feature3D.DEVIATION))
            {
                double deviation = feature.GetDoubleProperty(Feature3D.DEVIATION);
                molStringBuffer.Append(Feature3D.f10.Form(deviation));
            }else if(feature.Type == Feature3D.CALSARIX3D_BEST_FIT_LINE || feature.Type == Feature3D.CALSARIX3D_PLANE){
                molStringBuffer.Append(0);
            }
            molStringBuffer.Append(lineEnd);

            if(num_basis > 0){
                molStringBuffer.Append(prefix);
                int j = 0;
                ArrayList bObjs = feature.BasisObjects;
                if(bObjs != null)
                {
                    foreach(Node basisObja in bObjs)
                    {
                        j++;
                    
                        if (j > 20)
                        {
                            molStringBuffer.Append(lineEnd);
                            molStringBuffer.Append(prefix);
                            j = 1;
                        }
                        if (basisObja is Atom)
                        {
                            molStringBuffer.Append(Feature3D.f3d.Form((int)atomNumbers[basisObja]));
                        }
                        else if (basisObja is Feature3D && feature3Ds.Contains(basisObja))
                        {
                            molStringBuffer.Append(Feature3D.f3d.Form(feature3Ds.IndexOf(basisObja) + 1 + atomNumbers.Count));
                        }
                        
                    }
                }
                   
                molStringBuffer.Append(lineEnd);
            }
                
        }

        /// <summary>
        /// The first line holds the sphere's basis numbers, the ignore-unconnected flag in three
        /// columns or three blanks, the number of allowed atoms, and the radius when set. The
        /// centre atom is the last atom among the basis objects; it is counted with the allowed
        /// atoms and written first on the next line.
        /// </summary>
        private static void write16(Feature3D feature, Hashtable atomNumbers, ArrayList feature3Ds, String prefix, String lineEnd, StringBuilder molStringBuffer){
            molStringBuffer.Append(prefix);
            ArrayList bobjs = feature.BasisObjects;
            Atom centAtom = null;
            if(bobjs != null)
            {
                foreach(Node basisObja in bobjs)
                {
                    if(basisObja is Atom)
                    {
                        molStringBuffer.Append(Feature3D.f3d.Form((int)atomNumbers[basisObja]));
                        centAtom = basisObja as Atom;
                    }
                    else if(basisObja is Feature3D && feature3Ds.Contains(basisObja))
                    {
                        molStringBuffer.Append(Feature3D.f3d.Form(feature3Ds.IndexOf(basisObja) + 1 + atomNumbers.Count));
                    }
                }
            }
            
            if(feature.HasProperty(Feature3D.IGNORE_UNCONNECTED_ATOMS))
            {
                molStringBuffer.Append(Feature3D.f3d.Form(feature.GetIntegerProperty(Feature3D.IGNORE_UNCONNECTED_ATOMS)));
            }
            else
            {
                molStringBuffer.Append("   ");
            }
        
            ArrayList allowedAtoms = feature.GetArrayListProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS);
            int num_allowed = allowedAtoms != null ? allowedAtoms.Count : 0;

            // Example: a centre atom plus three allowed atoms gives a count of 4.
            num_allowed = centAtom == null ? num_allowed : num_allowed + 1;//num_basis + num_allowed
            molStringBuffer.Append(Feature3D.f3d.Form(num_allowed));
            if(feature.HasProperty(Feature3D.RADIUS))
            {
                Double radius = feature.GetDoubleProperty(Feature3D.RADIUS);
                molStringBuffer.Append(Feature3D.f10.Form(radius));
            }
            
            molStringBuffer.Append(lineEnd);

            if (num_allowed > 0)
            {
                molStringBuffer.Append(prefix);
                int j = 0;
                // The centre atom takes the first slot, so the wrap after 20 numbers counts it
                // too.
                if(centAtom != null)
                {
                    j++;
                    molStringBuffer.Append(Feature3D.f3d.Form((int)atomNumbers[centAtom]));
                }
                if (allowedAtoms != null)
                {
                    foreach (Atom allowedAtom in allowedAtoms)
                    {
                        j++;
                        if (j > 20)
                        {
                            molStringBuffer.Append(lineEnd);
                            molStringBuffer.Append(prefix);
                            j = 1;
                        }
                        molStringBuffer.Append(Feature3D.f3d.Form((int)atomNumbers[allowedAtom]));

                    }
                }
                molStringBuffer.Append(lineEnd);
            }
        }

        /// <summary>
        /// Codes outside -17 to -1, such as CALSARIX3D__ATOMS, write the basis numbers and then the
        /// constraint text. Codes inside that range write the basis numbers followed by whichever
        /// distance and angle values are set, each in ten columns, all on one line.
        /// </summary>
        private static void writeElse(Feature3D feature, Hashtable atomNumbers, ArrayList feature3Ds, String prefix, String lineEnd, StringBuilder molStringBuffer){
            molStringBuffer.Append(prefix);
            ArrayList bobjs = feature.BasisObjects;
            if(feature.Type < Feature3D.CALSARIX3D_FIXED_ATOMS || feature.Type > Feature3D.CALSARIX3D_TWO_POINT_DISTANCE_LINE)
            {
                if(bobjs != null)
                {
                    foreach(Node basisObja in bobjs)
                    {
                        if(basisObja is Atom)
                        {
                            molStringBuffer.Append(Feature3D.f3d.Form((int)atomNumbers[basisObja]));
                        }
                        else if(basisObja is Feature3D && feature3Ds.Contains(basisObja))
                        {
                            molStringBuffer.Append(Feature3D.f3d.Form(feature3Ds.IndexOf(basisObja) + 1 + atomNumbers.Count));
                        }
                    }
                }
                if(feature.HasProperty(Feature3D.CONSTRAINT))
                {
                    String label = feature.Constraint;
        			
                    // With a single basis object, three blanks go before the constraint.
                    if(bobjs.Count == 1)
                    {
                        label = "   " + label;
                    }
                    molStringBuffer.Append(label);
                }
            
            }
            else
            {
                if(bobjs != null)
                {
                    foreach(Node basisObja in bobjs)
                    {
                        if(basisObja is Atom)
                        {
                            molStringBuffer.Append(Feature3D.f3d.Form((int)atomNumbers[basisObja]));
                        }
                        else if(basisObja is Feature3D && feature3Ds.Contains(basisObja))
                        {
                            molStringBuffer.Append(Feature3D.f3d.Form(feature3Ds.IndexOf(basisObja) + 1 + atomNumbers.Count));
                        }
                    }
                }
                if(feature.HasProperty(Feature3D.DISTANCE))
                {
                    Double distance = feature.GetDoubleProperty(Feature3D.DISTANCE);
                    molStringBuffer.Append(Feature3D.f10.Form(distance));
                }
                
                if(feature.HasProperty(Feature3D.MINIMUM_DISTANCE))
                {
                    Double min_dist = feature.GetDoubleProperty(Feature3D.MINIMUM_DISTANCE);
                    molStringBuffer.Append(Feature3D.f10.Form(min_dist));
                }
                if(feature.HasProperty(Feature3D.MAXIMUM_DISTANCE))
                {
                    double max_dist = feature.GetDoubleProperty(Feature3D.MAXIMUM_DISTANCE);
                    molStringBuffer.Append(Feature3D.f10.Form(max_dist));
                }
                
                if(feature.HasProperty(Feature3D.MINIMUM_ANGLE))
                {
                    double min_angle = feature.GetDoubleProperty(Feature3D.MINIMUM_ANGLE);
                    // For a dihedral with AngDir 1, the limit is formatted in nine columns and a
                    // plus sign is inserted just before the digits, keeping ten columns. For
                    // example, 60 becomes "  60.0000", k is 2, and the field is "  +60.0000". Text
                    // wider than nine columns gets the sign in front instead.
                    if(feature.Type == Feature3D.CALSARIX3D_DIHEDRAL && feature.AngDir == 1)
                    {
                        String buff = Feature3D.f9.Form(min_angle);
            				
                        int k = 9 - buff.Trim().Length;			
                        String _s1;
                        if(k >= 0)
                        {
                            _s1 = buff.Insert(k, "+");
                        }else
                            _s1 = "+" + buff;
            			
                        molStringBuffer.Append(_s1);
                    }
                    else
                    {
                        molStringBuffer.Append(Feature3D.f10.Form(min_angle));
                    }
                }
                if(feature.HasProperty(Feature3D.MAXIMUM_ANGLE))
                {
                    double max_ang = feature.GetDoubleProperty(Feature3D.MAXIMUM_ANGLE);
                    // Same plus-sign handling as the minimum angle.
                    if(feature.Type == Feature3D.CALSARIX3D_DIHEDRAL && feature.AngDir == 1)
                    {
                        String buff = Feature3D.f9.Form(max_ang);
            				
                        int k = 9 - buff.Trim().Length;			
                        String _s1;
                        if(k >= 0)
                        {
                            _s1 = buff.Insert(k,"+");
                        }
                        else
                            _s1 = "+" + buff;
            			
                        molStringBuffer.Append(_s1);
                    }
                    else
                    {
                        molStringBuffer.Append(Feature3D.f10.Form(max_ang));
                    }
                }
            
            }
            molStringBuffer.Append(lineEnd);
        }
        /// <summary>
        /// Writes the sketch form of the feature. It writes the object type from
        /// ConvertToSketchType, then the base properties, then the basis index list, then each
        /// stored property that is present. Indexes are positions in al.
        /// </summary>
        public override void Write(SkcWriter w, ArrayList al)
	    {
		    // Types without a sketch code, such as CALSARIX3D_FIXED_ATOMS, are written as object
		    // type 0.
		    w.WriteObjectProperty((SkcWriter.SkObjectsType)(byte)Feature3D.ConvertToSketchType(this.Type));
		
		    base.Write(w, al);
		
		    ArrayList bobjIDList = new ArrayList();
		    ArrayList children = this.ChildrenTypes;
		    if(children != null)
		    {
                // Every child of every child type is listed, not only the basis objects, each by
                // its position in al; children not found in al are left out.
                foreach (NodeProperty childType in children)
                {
                    ArrayList chilList = this.GetChildrenOfType(childType);
			        if(chilList != null)
			        {
                        foreach (ChemGraphicsObject childObj in chilList)
                        {
                            short idx = (short)al.IndexOf(childObj);
                            if (idx >= 0)
                            {
                                if ((childObj is Feature3D) && (((Feature3D)childObj).IsPlane || ((Feature3D)childObj).IsLine || ((Feature3D)childObj).IsNormal))
                                {
                                    bobjIDList.Add(idx);
                                }
                                else
                                {
                                    bobjIDList.Add(idx);
                                }
                            }
                        }//foreach
                    }
                }//foreach(NodeProperty childType in children)
                //Handle basis objects here.
                ArrayList allowedAtoms = this.GetArrayListProperty(Feature3D.EXCLUSION_SPHERE_ALLOWED_ATOMS);
                // Allowed atoms of an exclusion sphere are appended after the children, so the one
                // list holds the children first and the allowed atoms after them.
                if(allowedAtoms != null)
                {
                    foreach(Atom _allowedAtom in allowedAtoms)
                    {
                        short idx = (short)al.IndexOf(_allowedAtom);
                        if(idx >= 0)
                        {
                            bobjIDList.Add(idx);
                        }
                    }
                }
                // The count and list are written only when at least one index was found.
                if(bobjIDList.Count > 0){
                    w.WriteWordProperty(SkcWriter.SkPropertiesType._3D_num_basis_objs, (short)bobjIDList.Count);
                    w.writeWordArrayProperty(SkcWriter.SkPropertiesType._3D_basis_objs, bobjIDList);
                }
            }
		
		    if(this.HasProperty(NAME))
		    {
			    w.WriteStringProperty(SkcWriter.SkPropertiesType._3D_name, this.Name, false);
		    }

            // Minimum angle and minimum distance share the _3D_minval slot, with the angle
            // preferred when both are set; SetMinValueFromSketch picks the target by type when the
            // value is read back. All values here are narrowed to float.
            if (this.HasProperty(MINIMUM_ANGLE) || this.HasProperty(MINIMUM_DISTANCE)){
                float min_val;
                if(this.HasProperty(MINIMUM_ANGLE))
                {
                    min_val = Convert.ToSingle(this.Minimum_Angle);
                }else
                    min_val = Convert.ToSingle(this.Minimum_Distance);
			
                w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_minval, min_val);
            }

            // The maximum shares its slot the same way, matching SetMaxValueFromSketch.
            if (this.HasProperty(MAXIMUM_ANGLE) || this.HasProperty(MAXIMUM_DISTANCE)){
                float max_val;
                if(this.HasProperty(MAXIMUM_ANGLE))
                {
                    max_val = Convert.ToSingle(this.Maximum_Angle);
                }else
                    max_val = Convert.ToSingle(this.Maximum_Distance);
			
                w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_maxval, max_val);
            }
            if (this.HasProperty(DEVIATION))
            {
			    float tol2 = Convert.ToSingle(this.Deviation);
			    w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_tolerance, tol2);
		    }
            if (this.HasProperty(DISTANCE)){
			    float dist22 = Convert.ToSingle(this.Distance);
			    w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_point_dist, dist22);
		    }
            if (this.HasProperty(ANGDIR)){
			    byte dihed_dir;
			    dihed_dir = Convert.ToByte(this.AngDir);
			    w.WriteByteProperty(SkcWriter.SkPropertiesType._3D_dihed_chiral, dihed_dir);
		    }
            if (this.HasProperty(RADIUS)){
			    float exc_rad = Convert.ToSingle(this.Radius);
			    w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_exclus_radius, exc_rad);
		    }
            if (this.HasProperty(PNTDIR)){
			    byte pnt_dir = Convert.ToByte(this.PntDir);
			    w.WriteByteProperty(SkcWriter.SkPropertiesType._3D_point_dir, pnt_dir);
		    }
            if (this.HasProperty(QUERY)){
			    String query = this.Atom_Query;
			    w.WriteStringProperty(SkcWriter.SkPropertiesType._3D_atom_query, query, false);
		    }
            if (this.HasProperty(IGNORE_UNCONNECTED_ATOMS)){
			    byte exc_ignore = Convert.ToByte(this.IgnoreUnconnectedAtoms);
			    w.WriteByteProperty(SkcWriter.SkPropertiesType._3D_exclus_ignore, exc_ignore);
		    }
            if (this.HasProperty(MARKER)){
			    float marker_rf = Convert.ToSingle(this.Marker_rf);
			    w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_marker_rf, marker_rf);
		    }
            if (this.HasProperty(EXCLUS_DRADIUS)){
			    float exclus_diradius = Convert.ToSingle(this.Exclus_Dradius);
			    w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_exclus_diradius, exclus_diradius);
		    }
            if (this.HasProperty(POINT_DDISTANCE)){
			    float point_ddist = Convert.ToSingle(this.Point_Ddistance);
			    w.WriteFloatProperty(SkcWriter.SkPropertiesType._3D_point_ddist, point_ddist);
		    }
		
		    // Normal lines also carry arrow properties, matching the arrow style DefineCoordinate
		    // sets for them.
		    if(this.Type == Feature3D.CALSARIX3D_NORMAL_LINE)
		    {
			    this.WriteArrowProperties(w,al);
		    }
	    }
        
        /// <summary>
        /// Splits the enclosing fragment into the groups that Fragment.PropagateFragmentSearch
        /// finds among its atoms. With one group or none, nothing is attached and the method
        /// returns. Otherwise the new fragments join the molecule, and each takes over the group,
        /// fragment and R-group parents of the fragment its atoms came from. The old fragments are
        /// then destroyed and the original fragment's Sgroups are reattached.
        /// </summary>
        public void SeparateFragmentsOnDestroy()
        {
            Fragment fragment = this.GetParent(Fragment.OTYPE) as Fragment;
            
            if(fragment != null){
                ArrayList atomsInFragment = fragment.Atoms;
                if(atomsInFragment != null){
                    Molecule molecule = this.GetParent(Molecule.OTYPE) as Molecule;
                    Hashtable visitedAtoms = new Hashtable();
                    ArrayList subFragments = new ArrayList();
                    
                    for (int i = 0; i < atomsInFragment.Count; i++)
                    {
                        Atom _a = (Atom)atomsInFragment[i];
                        // Each unvisited atom seeds a new fragment. The search shares
                        // visitedAtoms, so atoms it reaches do not seed fragments of their own.
                        if(visitedAtoms[_a] == null){ //not visited earlier
                            Fragment subFragment = new Fragment();//create 
                            subFragments.Add(subFragment);
                            
                            Fragment.PropagateFragmentSearch(_a, subFragment, visitedAtoms, molecule);
                        }   
                    }
                    if(subFragments.Count <= 1){
                        return ;
                    }
                    foreach(Fragment subFrag in subFragments){
                        molecule.AddChild(subFrag);
                    }
                    ArrayList visitedFragments = new ArrayList();
                    foreach(Atom _a in atomsInFragment)
                    {
                        ArrayList atomFragments = _a.GetParentsInGivenParent(Fragment.OTYPE, molecule);
                        // An atom with two fragment parents in the molecule sits in its old
                        // fragment and in one of the new ones; whichever parent is in subFragments
                        // is the new one.
                        if(atomFragments.Count == 2){
                            Fragment oldFragment;
                            Fragment newFragment;
                            if(subFragments.Contains(atomFragments[0])){
                                oldFragment = (Fragment)atomFragments[1];
                                newFragment = (Fragment)atomFragments[0];    
                            }else
                            {
                                oldFragment = (Fragment)atomFragments[0];
                                newFragment = (Fragment)atomFragments[1];
                                
                            }
                            if(oldFragment != null){
                                ArrayList parentsTypes = oldFragment.ParentsTypes;
                                if(parentsTypes != null){
                                    foreach(NodeProperty pType in parentsTypes){
                                        ArrayList oldParents = oldFragment.GetParentsOfType(pType);
                                        if(oldParents != null){
                                            foreach(Node fgNode in oldParents){
                                                // The new fragment is added under each group,
                                                // fragment, Rgroup or RgroupFragmentInfo that held
                                                // the old fragment, so it takes the old one's place
                                                // in those structures.
                                                if(fgNode is FragmentGroup || fgNode is Fragment || fgNode is Rgroup || fgNode is RgroupFragmentInfo){
                                                    fgNode.AddChild(newFragment);
                                                }
                                            }   
                                        }
                                    }   
                                }
                               
                                if(!visitedFragments.Contains(oldFragment)){
                                    visitedFragments.Add(oldFragment);   
                                }
                            }
                        }
                    }
                    ArrayList sgounsList = null;
                    if(fragment != null){
                        // The Sgroup list is taken from the original fragment before any old
                        // fragment is destroyed.
                        sgounsList = fragment.GetChildrenOfType(Sgroup.OTYPE);
                        if(sgounsList != null){
                            sgounsList = sgounsList.Clone()  as ArrayList; //to avoid property clearing problem in fragment destroy
                        }
                    }
                    if(visitedFragments != null){
                        for(int i = visitedFragments.Count-1;i>=0;--i){
                            ((Fragment)visitedFragments[i]).GentleDestroy();
                        }
                    }
                    Fragment.AddSgroupToFragment(sgounsList, this.GetParent(Molecule.OTYPE) as Molecule);
                    
                }
            }
        }
	    /// <summary>
	    /// Returns the palette entry for an index from 1 to Length-1. Index 0 or any out-of-range
	    /// index falls back to a non-empty pen color, then to Black, so index 0 never reads entry
	    /// 0. Example: a Color_3D of 9 gives Cyan.
	    /// </summary>
	    public virtual Color GetColor(){
		    int ci = this.Color_3D;
            
            if(ci > 0 && ci < Feature3DColors.Length)
            {
                return Feature3DColors[ci];
            }
            if(this.PenColor != Color.Empty){
                return this.PenColor;
            }
            return Color.Black;
            
	    }
    }
}
