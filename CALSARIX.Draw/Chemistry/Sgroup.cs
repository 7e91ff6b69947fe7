/*
 * Represents an S-group whose attributes are kept almost entirely in the inherited node property
 * store, exposed through typed wrapper properties, with string constants for type codes, class
 * codes and data-field names. Clone and CopyProperties turn the Bond lists kept under
 * CROSSINGBONDLIST and HEADCROSSINGBONDLIST into comma-joined id strings, and RestoreProperties
 * later rebuilds them from an id table, so a copy needs that second pass before those lists hold
 * bonds again. RemoveChild sets the sgroupchanged mark, HasChangedMark reads such marks on the
 * group and its members to classify edits, and RemoveChangedMarks clears them. Sgroup2Frag copies
 * the member atoms and their bonds out of the parent molecule into a new Fragment.
 */
namespace CALSARIX.Draw.Chemistry
{
    using CALSARIX.Draw.Chemistry.IO;
    using CALSARIX.Draw.Nodes;
    using CALSARIX.Draw.Utils;
    using CALSARIX.Draw.Undo;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Text;
    using System.Xml.Serialization;

    // Sgroup
    // This type defines a Superatom sgroup (S-Group).
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class Sgroup : ChemObject
    {
        #region Constants

        #region SGROUP TYPE
        /// <summary>
        /// Type codes stored under the TYPE property; TYPE_ABBREV ("SUP") is the value that
        /// switches on the abbreviation handling in DataCoord, Coordinate, HasChangedMark and
        /// RemoveChild.
        /// </summary>
        public const string TYPE_LINKNODE = "LINKNODE";
        public const string TYPE_ABBREV = "SUP";
        public const string TYPE_SRU = "SRU";
        public const string TYPE_MON = "MON";
        public const string TYPE_MER = "MER";
        public const string TYPE_COP = "COP";
        public const string TYPE_ALT = "ALT";
        public const string TYPE_RAN = "RAN";
        public const string TYPE_BLK = "BLK";
        public const string TYPE_CRO = "CRO";
        public const string TYPE_GRA = "GRA";
        public const string TYPE_MOD = "MOD";
        public const string TYPE_COM = "COM";
        public const string TYPE_MIX = "MIX";
        public const string TYPE_FOR = "FOR";
        public const string TYPE_MULTI = "MUL";
        public const string TYPE_DATA = "DAT";
        public const string TYPE_ANY = "ANY";
        public const string TYPE_GEN = "GEN";
        /// <summary>
        /// Aliases that resolve to the same strings as the TYPE_ and CLASS_ constants, so either
        /// name matches the same stored value; C# allows the SUPERCLASS_ entries to refer to
        /// constants declared further down.
        /// </summary>
        public const string SUBTYPE_SUP = TYPE_ABBREV, SRU = TYPE_SRU, MON = TYPE_MON, MER = TYPE_MER, SUBTYPE_COP = TYPE_COP, CO_SUBTYPE_ALT = TYPE_ALT, CO_SUBTYPE_RAN = TYPE_RAN, CO_SUBTYPE_BLO = TYPE_BLK, SUBTYPE_CRO = TYPE_CRO, SUBTYPE_GRA = TYPE_GRA, SUBTYPE_MOD = TYPE_MOD, SUBTYPE_COM = TYPE_COM, SUBTYPE_MIX = TYPE_MIX, SUBTYPE_FOR = TYPE_FOR, SUBTYPE_MUL = TYPE_MULTI, SUBTYPE_DATA = TYPE_DATA, SUBTYPE_LINKNODE = TYPE_LINKNODE, GEN = TYPE_GEN, ANY = TYPE_ANY, SUPERCLASS_LGRP = CLASS_LEAVINGGROUP, SUPERCLASS_AA = CLASS_AMINOACID, SUPERATOM_CONNECTIVITY_HT = "HT", SUPERATOM_CONNECTIVITY_HH = "HH", SUPERATOM_CONNECTIVITY_EU = "EU"; // renderer names
        #endregion

        #region SGROUP CLASSES
        /// <summary>
        /// Class codes of the kind held by the SuperatomClass property.
        /// </summary>
        public const string CLASS_LEAVINGGROUP = "LGRP";
        public const string CLASS_AMINOACID = "AA";
        public const string CLASS_D_AMINOACID = "dAA";
        public const string CLASS_DNA = "DNA";
        public const string CLASS_RNA = "RNA";
        public const string CLASS_LINKER = "LINKER";
        public const string CLASS_SAG = "SAG";
        public const string CLASS_HELMAMINOACID = "HELM-AA";
        public const string CLASS_CENTRALLIBRARY = "-HUB";
        public const string CLASS_MOD_IDENTIFIER = "MOD";
        public const string CLASS_XLINK_IDENTIFIER = "XLINK";
        public const string CLASS_BASE = "BASE";
        public const string CLASS_SUGAR = "SUGAR";
        public const string CLASS_PHOSPHATE = "PHOSPHATE";
        #endregion

        /// <summary>
        /// Data-field names; like the other FIELDNAME_ constants they are plain strings compared as
        /// stored.
        /// </summary>
        public const string FIELDNAME_MUTATION = "CALSARIX_RESIDUE_MUTATION";
        public const string FIELDNAME_STARATOM = "CALSARIX_STARATOM_NAME";    // Identify atoms with a '*' for the element attribute but with a real name.

        public const string RESIDUE_ATTACHMENT_ORDER = "CALSARIX_RESIDUE_ATTACHMENT_ORDER";
        public const string FIELDNAME_TEMP_COLOR = "CALSARIX_DRAW_COLOR";
        public const string FIELDNAME_TEMP_COLOR_BOND = "CALSARIX_DRAW_COLOR_BOND";
        public const string FIELDNAME_TEMP_THICKNESS = "CALSARIX_DRAW_THICKNESS";
        public const string FIELDNAME_TEMP_ALTSTEREODISPLAY = "CALSARIX_DRAW_ALTSTEREODISPLAY";
        public const string FIELDNAME_TEMP_FONTNAME = "CALSARIX_DRAW_FONTNAME";
        public const string FIELDNAME_TEMP_FONTSIZE = "CALSARIX_DRAW_FONTSIZE";
        public const string FIELDNAME_TEMP_FONTSTYLE = "CALSARIX_DRAW_FONTSTYLE";
        public const string FIELDNAME_TEMP_HPOS_ATOM = "CALSARIX_DRAW_HPOS";
        public const string FIELDNAME_TEMP_HDIS_ATOM = "CALSARIX_DRAW_HDIS";
        public const string FIELDNAME_NON_STRUCT_DIFF = "SMMX:";


        // cxsmiles decoration
        public const string FIELDNAME_CXSMILES = "CXSMILES";

        // Sgroups for SEQUENCES
        public const string FIELDNAME_SEQ_MUTATION = "mutagenesis site";
        public const string FIELDNAME_SEQ_POSITION = "sequence position data";
        public const string FIELDNAME_MULTIEND_BOND = "CALSARIX_MULTI_END_BOND";
        public const string FIELDNAME_MARKUSH_GROUP = "CALSARIX_MARKUSH_SET";
        public const string FIELDNAME_MULTIVARIABLE_REPEAT = "CALSARIX_MULTIVARIABLE_REPEAT";
        public const string FIELDNAME_SIDECHAIN = "SIDECHAIN:";

        public const String GRANULAR_MOD_IDENTIFIER = "MOD_GRANULAR";

        // for V2000s not belonging to sequence
        public const string FIELDNAME_SEQ_MODIFICATION = "modification";
        public const string FIELDNAME_SEQ_GROUP = "group";

        /// <summary>
        /// XmlIgnore keeps this field out of XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public Fragment AbbrevAtExpansionTime;

        /// <summary>
        /// Starting value for HasChangedMark: the flags it finds are ORed onto this value, so any
        /// flag set here is always part of its result.
        /// </summary>
        public AbbrevChangeMarks InitialChangedMark;

        /// <summary>
        /// Cache filled by the Type getter.
        /// </summary>
        string _type;
        internal Dictionary<string, int> SequenceSapTable;

        private bool _neverLooseWillToLive;
        private bool _isNonDefaultStereoSequence;
        private StereoGroup.StereoGroupType _nonDefaultStereoType;

        private ArrayList crossingFrags;
        private ArrayList crossingSgrps;
        private ArrayList crossingBonds;
        private ArrayList crossingAtoms;
        private ArrayList crossingAtchs;

        internal bool preparedForSk;

        internal const string MUTATION_SEPARATOR_1 = ">";
        internal const string MUTATION_SEPARATOR_2 = ";";

        #endregion


        #region Properties

        /// <summary>
        /// Static, so a single value is shared by every Sgroup instance.
        /// </summary>
        static public String ConfigPath { set { _configPath = value; } get { return _configPath; } }

        
        // strict spelling used for HELM module/residue list according to HELM JS Library (InverseHELMMapping.js)
        private List<String> helmList = new List<String>()
        {
            "Aad",
            "Abu",
            "Aca",
            "Aib",
            "Apm",
            "App",
            "Asu",
            "Aze",
            "Bal",
            "Bux",
            "Cap",
            "Cha",
            "Cit",
            "Cya",
            "Dab",
            "Dpm",
            "Dpr",
            "Dsu",
            "Edc",
            "Ggu",
            "Gla",
            "Har",
            "Hcy",
            "Hhs",
            "Hiv",
            "Hse",
            "Hyl",
            "Hyp",
            "Iva",
            "Maa",
            "Mba",
            "meA",
            "meC",
            "meD",
            "meE",
            "meF",
            "meH",
            "meI",
            "meK",
            "meL",
            "meM",
            "meN",
            "meQ",
            "meR",
            "meS",
            "metT",
            "meV",
            "meW",
            "meY",
            "Mhp",
            "Mpa",
            "Nal",
            "Nle",
            "Nty",
            "Nva",
            "Oic",
            "Orn",
            "Pen",
            "Phg",
            "pnA",
            "pnC",
            "pnG",
            "pnT",
            "Pqa",
            "Sar",
            "Spg",
            "Sta",
            "Thi",
            "Tic",
            "Tle",
            "Tml",
            "Tza",
            "Wil"
        };

        [XmlIgnore]
        private double _avg_bond_length = -1d;

        [XmlIgnore]
        private Node.Ages _avg_bond_ages = new Node.Ages();

        /// <summary>
        /// Hides the inherited Type with its own getter and setter, both working on the TYPE
        /// property.
        /// </summary>
        [XmlIgnore]
        public new string Type
        {
            get
            {
                // The property is read only while the cache is null; once a non-null value has
                // been read it is returned from _type on every later call.
                if (_type == null)
                {
                    _type = GetStringProperty(TYPE);
                }

                return _type;
            }
            set
            {
                // Writes only the property store; _type is left as it is.
                SetProperty(TYPE, value);
            }
        }

        /// <summary>
        /// Stored in the property store under SUBTYPE rather than in a field, as are the other
        /// wrapper properties below; XmlIgnore keeps them all out of XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public string Subtype
        {
            get { return GetStringProperty(SUBTYPE); }
            set { SetProperty(SUBTYPE, value); }
        }

        [XmlIgnore]
        public int Number
        {
            get { return GetIntegerProperty(NUMBER); }
            set { SetIntegerProperty(NUMBER, value); }
        }


        [XmlIgnore]
        public bool ExpandedFlag
        {
            get { return GetBooleanProperty(EXPANDEDFLAG); }
            set { SetBooleanProperty(EXPANDEDFLAG, value); }
        }
        [XmlIgnore]
        public bool FlippedFlag
        {
            get { return GetBooleanProperty(FLIPPEDFLAG); }
            set
            {
                // Setting false removes an existing entry instead of storing false. Only when no
                // entry exists does false reach SetBooleanProperty, so false, absent → stored
                // false; false, present → removed.
                if (!value && HasProperty(FLIPPEDFLAG))
                {
                    RemoveProperty(FLIPPEDFLAG);
                }
                else
                {
                    SetBooleanProperty(FLIPPEDFLAG, value);
                }
            }
        }
        [XmlIgnore]
        public bool FlipResidue
        {
            get { return GetBooleanProperty(FLIPRES); }
            set
            {
                // Same rule as FlippedFlag: false deletes an existing FLIPRES entry, and false is
                // only written when no entry exists yet.
                if (!value && HasProperty(FLIPRES))
                {
                    RemoveProperty(FLIPRES);
                }
                else
                {
                    SetBooleanProperty(FLIPRES, value);
                }
            }
        }
        [XmlIgnore]
        public string SuperatomClass
        {
            get { return GetStringProperty(SUPERATOMCLASS); }
            set { SetProperty(SUPERATOMCLASS, value); }
        }
        [XmlIgnore]
        public string NatrePlace
        {
            get { return GetStringProperty(NATREPLACE); }
            set { SetProperty(NATREPLACE, value); }
        }
        [XmlIgnore]
        public int SequenceID
        {
            get { return GetIntegerProperty(SEQUENCEID); }
            set { SetIntegerProperty(SEQUENCEID, value); }
        }

        [XmlIgnore]
        public string PseudoatomCode
        {
            get { return GetStringProperty(PSEUDOATOMCODE); }
            set { SetProperty(PSEUDOATOMCODE, value); }
        }

        [XmlIgnore]
        public string AbbreviationRepresentationType
        {
            get { return GetStringProperty(ABBREVIATIONREPRESENTATIONTYPE); }
            set { SetProperty(ABBREVIATIONREPRESENTATIONTYPE, value); }
        }


        [XmlIgnore]
        public string DisplayName 
        { 
            get { return GetStringProperty(DISPLAYNAME); }
            set { SetProperty(DISPLAYNAME, value); }
        }

        [XmlIgnore]
        public bool IsSideChain 
        { 
            get { return GetBooleanProperty(ISSIDECHAIN); }
            set { SetProperty(ISSIDECHAIN, value); }
        }

        [XmlIgnore]
        public string SideChainOrientation
        {
            get { return GetStringProperty(SIDECHAINORIENTATION); }
            set { SetProperty(SIDECHAINORIENTATION, value); }
        }

        [XmlIgnore]
        public bool ThreeLetterDisplay 
        { 
            get { return GetBooleanProperty(THREELETTERDISPLAY); }
            set { SetBooleanProperty(THREELETTERDISPLAY, value); }
        }
        [XmlIgnore]
        public ArrayList SuperatomAttachmentPoint
        {
            get { return GetArrayListProperty(SUPERATOMATTACHMENTPOINT); }
            set { SetProperty(SUPERATOMATTACHMENTPOINT, value); }
        }
        [XmlIgnore]
        public string Text
        {
            get { return GetStringProperty(TEXT); }
            set { SetProperty(TEXT, value); }
        }

        [XmlIgnore]
        public ArrayList BracketPointList1
        {
            get { return GetArrayListProperty(BRACKETPOINTLIST1); }
            set { SetProperty(BRACKETPOINTLIST1, value); }
        }

        [XmlIgnore]
        public ArrayList BracketPointList2
        {
            get { return GetArrayListProperty(BRACKETPOINTLIST2); }
            set { SetProperty(BRACKETPOINTLIST2, value); }
        }

        [XmlIgnore]
        public ArrayList BracketPointList3
        {
            get { return GetArrayListProperty(BRACKETPOINTLIST3); }
            set { SetProperty(BRACKETPOINTLIST3, value); }
        }
        [XmlIgnore]
        public int BracketWidth 
        { 
            get { return GetIntegerProperty(BRACKETWIDTH); } 
            set { SetIntegerProperty(BRACKETWIDTH, value); } 
        }
        [XmlIgnore]
        public int BracketStyle 
        { 
            get { return GetIntegerProperty(BRACKETSTYLE); } 
            set { SetIntegerProperty(BRACKETSTYLE, value); } 
        }

        [XmlIgnore]
        public string Connectivity
        {
            get { return GetStringProperty(CONNECTIVITY); }
            set { SetProperty(CONNECTIVITY, value); }
        }
        [XmlIgnore]
        public int ComponentOrder
        {
            get { return GetIntegerProperty(COMPONENTORDER); }
            set
            {
                // Zero is never stored: assigning 0 removes the entry if there is one and does
                // nothing otherwise, while any other value, negatives included, is written.
                if (value == 0)
                {
                    if (HasProperty(COMPONENTORDER))
                    {
                        RemoveProperty(COMPONENTORDER);
                    }
                }
                else
                {
                    SetIntegerProperty(COMPONENTORDER, value);
                }
            }
        }

        [XmlIgnore]
        public ArrayList BondVectorBond
        {
            get { return GetArrayListProperty(BONDVECTORBOND); }
            set { SetProperty(BONDVECTORBOND, value); }
        }

        [XmlIgnore]
        public ArrayList BondVectorCoordList
        {
            get { return GetArrayListProperty(BONDVECTORCOORDLIST); }
            set { SetProperty(BONDVECTORCOORDLIST, value); }
        }


        [XmlIgnore]
        public string DataText 
        { 
            get { return GetStringProperty(DATATEXT); }
            set { SetProperty(DATATEXT, value); }
        }
        [XmlIgnore]
        public string QueryLine
        {
            get { return GetStringProperty(QUERYLINE); }
            set { SetProperty(QUERYLINE, value); }
        }

        [XmlIgnore]
        public string DataOperator
        {
            get
            {
                // A stored "none" is reported as an empty string.
                string op = GetStringProperty(DATAOPERATOR);
                if ("none".Equals(op))
                {
                    op = string.Empty;
                }

                return op;
            }
            set
            {
                // Assigning "none" deletes the entry rather than storing the text, so "none" can
                // only appear in the store if it was written by some other path.
                if ("none".Equals(value))
                {
                    RemoveProperty(DATAOPERATOR);
                }
                else
                {
                    SetProperty(DATAOPERATOR, value); 
                }
            }
        }
        [XmlIgnore]
        public string FieldDescription 
        { 
            get { return GetStringProperty(FIELDDESCRIPTION); }
            set { SetProperty(FIELDDESCRIPTION, value); }
        }
        [XmlIgnore]
        public string FieldType 
        { 
            get { return GetStringProperty(FIELDTYPE); }
            set { SetProperty(FIELDTYPE, value); }
        }
        [XmlIgnore]
        public string FieldUnit 
        { 
            get { return GetStringProperty(FIELDUNIT); }
            set { SetProperty(FIELDUNIT, value); }
        }


        [XmlIgnore]
        public Point3d DataCoord 
        {
            get
            {
                // For abbreviations the stored DATACOORD is bypassed and the center from
                // GetCenterPosition is returned; the setter still writes DATACOORD in that case.
                if (Type == Sgroup.TYPE_ABBREV)
                {
                    // Returns the center of the abbreviation.
                    //
                    return (GetCenterPosition());
                }
                else
                {
                    // Cast of the stored object; anything other than a Point3d in that slot makes
                    // this cast throw InvalidCastException.
                    return (Point3d)GetProperty(DATACOORD);
                }
            }
            set
            {
                SetProperty(DATACOORD, value);
            }
        }
        [XmlIgnore]
        public bool DataRelativePlacementFlag 
        { 
            get { return GetBooleanProperty(DATARELATIVEPLACEMENTFLAG); }
            set { SetBooleanProperty(DATARELATIVEPLACEMENTFLAG, value); }
        }
        [XmlIgnore]
        public bool DataRenderFlag 
        {
            get
            {
                return GetBooleanProperty(DATARENDERFLAG);
            }
            set
            {
                SetBooleanProperty(DATARENDERFLAG, value);
            }
        }
        [XmlIgnore]
        public string DataTagChar 
        { 
            get { return GetStringProperty(DATATAGCHAR); }
            set { SetProperty(DATATAGCHAR, value); }
        }
        [XmlIgnore]
        public int DataAlignment 
        { 
            get { return GetIntegerProperty(DATAALIGNMENT); }
            set { SetIntegerProperty(DATAALIGNMENT, value); }
        }


        [XmlIgnore]
        public int MultGroupMultiplier { get { return GetIntegerProperty(MULTIPLE_GROUP_MULTIPLIER); } set { SetIntegerProperty(MULTIPLE_GROUP_MULTIPLIER, value); } }
        [XmlIgnore]
        public string MultGroupVariableRepeat { get { return GetStringProperty(MULTIPLE_GROUP_VARIABLE_REPEAT); } set { SetProperty(MULTIPLE_GROUP_VARIABLE_REPEAT, value); } }

        [XmlIgnore]
        public int LinkNodeMaxValue { get { return GetIntegerProperty(LINKNODE_MAX_VALUE); } set { SetIntegerProperty(LINKNODE_MAX_VALUE, value); } }
        [XmlIgnore]
        public int LinkNodeMinValue { get { return GetIntegerProperty(LINKNODE_MIN_VALUE); } set { SetIntegerProperty(LINKNODE_MIN_VALUE, value); } }

        [XmlIgnore]
        public int NestLevel { get { return GetIntegerProperty(NEST_LEVEL); } set { SetIntegerProperty(NEST_LEVEL, value); } }
        [XmlIgnore]
        public Point3d Coordinate
        {
            get
            {
                // Resolution order: an unexpanded abbreviation uses DataCoord (its center);
                // otherwise an explicit COORDINATE wins; otherwise the mean of all bracket points;
                // otherwise DataCoord; otherwise null.
                if ((Type == TYPE_ABBREV) && (!ExpandedFlag))
                {
                    return DataCoord;
                }
                else
                {
                    // Explicit position set through the setter below.
                    Point3d p = (Point3d)GetProperty(COORDINATE);
                    if (p != null)
                    {
                        return p;
                    }
                    else
                    {
                        // Sums every point of both bracket lists into p and counts them. For
                        // points (0,0), (0,2), (4,0), (4,2) the sum is (8,4) and npts is 4, giving
                        // (2,1) after scaling.
                        int npts = 0;
                        p = new Point3d();

                        ArrayList bp1 = BracketPointList1;
                        if (bp1 != null)
                        {
                            for (int i = 0; i < bp1.Count; i++)
                            {
                                Point3d p1 = DrawUtil.GetPoint3dFromArrayList(bp1, i);
                                p.Add(p1);
                                npts += 1;
                            }
                        }

                        ArrayList bp2 = BracketPointList2;
                        if (bp2 != null)
                        {
                            for (int i = 0; i < bp2.Count; i++)
                            {
                                Point3d p1 = DrawUtil.GetPoint3dFromArrayList(bp2, i);
                                p.Add(p1);
                                npts += 1;
                            }
                        }

                        // An expanded abbreviation never uses the bracket mean; the npts > 0 test
                        // keeps 1.0 / npts away from a division by zero when neither list has
                        // points.
                        if ((Type != TYPE_ABBREV) && (npts > 0))
                        {
                            p.Scale(1.0 / npts);
                            return p;
                        }
                        else
                        {
                            // Reached for an expanded abbreviation or when no bracket points
                            // exist.
                            Point3d dataCoord = DataCoord;
                            if (dataCoord != null)
                            {
                                return dataCoord;
                            }
                        }
                    }
                }
                // Null only when no explicit coordinate, bracket point or data coordinate is
                // available.
                return null;
            }
            set
            {
                // Stores the result of value.Clone() rather than value itself; a null value fails
                // with NullReferenceException on the Clone call.
                SetProperty(COORDINATE, value.Clone());
            }
        }

        [XmlIgnore]
        public static double LineWidth
        {
            // Static: one line width shared by all S-groups, which BaseSequenceHeight also reads.
            get { return _lineWidth; }
            set { _lineWidth = value; }
        }

        [XmlIgnore]
        public static double BaseSequenceHeight
        {
            // Derived on every read from the shared LineWidth divided by
            // SkcWriter.ANGSTROMS_PER_OBJECT_UNIT.
            get { return LineWidth / SkcWriter.ANGSTROMS_PER_OBJECT_UNIT; }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// A new group starts unexpanded and with data rendering on.
        /// </summary>
        public Sgroup()
            : base(Sgroup.OTYPE)
        {
            ExpandedFlag = false;
            DataRenderFlag = true;
        }

        /// <summary>
        /// Passes a caller-chosen node type to the base; unlike the other constructors ExpandedFlag
        /// is not written here.
        /// </summary>
        public Sgroup(NodeProperty type)
            : base(type)
        {
            DataRenderFlag = true;
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, plus the group number.
        /// </summary>
        public Sgroup(int newSgroupNumber)
            : base(Sgroup.OTYPE)
        {
            Number = newSgroupNumber;
            ExpandedFlag = false;
            DataRenderFlag = true;
        }

        #endregion

        #region Copy

        /// <summary>
        /// The copy's crossing bond lists are id strings after CopyProperties, so RestoreProperties
        /// must run with an id table before they hold Bond objects again.
        /// </summary>
        public override Object Clone()
        {
            Sgroup copy = new Sgroup();

            copy.CopyProperties(this);

            return copy;
        }

        /// <summary>
        /// Goes through CopyProperties1, which hands the source's Bond lists to SetProperty
        /// directly instead of turning them into id strings, so no RestoreProperties pass is needed
        /// for them.
        /// </summary>
        public Object Clone1()
        {
            Sgroup copy = new Sgroup();

            copy.CopyProperties1(this);

            return copy;
        }
        #endregion Copy

        /// <summary>
        /// The getter returns the parent of type SequenceUnit, or null when there is none or when
        /// that parent is not a SequenceUnit.
        /// </summary>
        public SequenceUnit RelatedSeqUnit
        {
            get
            {
                return GetParent(SequenceUnit.OTYPE) as SequenceUnit;
            }
            set
            {
                // Swaps parents: the current SequenceUnit parent is removed before the new one is
                // added; assigning the unit already set does nothing.
                if (value != null)
                {
                    if (RelatedSeqUnit != value)
                    {
                        if (RelatedSeqUnit != null)
                        {
                            this.RemoveParent(RelatedSeqUnit);
                        }
                        AddParent(value);
                    }
                }
                else if (value == null && RelatedSeqUnit != null)
                {
                    // Assigning null detaches the current unit, if any.
                    this.RemoveParent(RelatedSeqUnit);
                }
            }
        }

        /// <summary>
        /// After the base copy, each non-empty crossing Bond list is flattened into a string of
        /// bond ids, e.g. bonds with Id 5 and 12 become "5,12". RestoreProperties reverses this
        /// using an id table.
        /// </summary>
        public override void CopyProperties(Node oldObj)
        {
            base.CopyProperties(oldObj);

            // Save the crossing bond and atom lists that use Bond and Atom instances for subsequent cut and paste operations.
            //
            ArrayList cgos = oldObj.GetArrayListProperty(CROSSINGBONDLIST);
            // Null or empty lists are skipped, so the string form is never empty.
            if (cgos != null && cgos.Count > 0)
            {
                StringBuilder b = new StringBuilder();
                // Every element is cast to Bond; any other element type throws
                // InvalidCastException.
                foreach (Bond cgo in cgos)
                {
                    if (b.Length > 0)
                    {
                        b.Append(",");
                    }
                    b.Append(cgo.Id);
                }
                // Clears the key before writing, so the copy holds the id string in place of
                // whatever the base copy left there.
                this.RemoveProperty(CROSSINGBONDLIST);
                this.SetProperty(CROSSINGBONDLIST, b.ToString());
            }
            // Head crossing bonds get the same flattening as the crossing bonds above.
            cgos = oldObj.GetArrayListProperty(HEADCROSSINGBONDLIST);
            if (cgos != null && cgos.Count > 0)
            {
                StringBuilder b = new StringBuilder();
                foreach (Bond cgo in cgos)
                {
                    if (b.Length > 0)
                    {
                        b.Append(",");
                    }
                    b.Append(cgo.Id);
                }
                this.RemoveProperty(HEADCROSSINGBONDLIST);
                this.SetProperty(HEADCROSSINGBONDLIST, b.ToString());
            }

            // oldObj must be an Sgroup: for any other node the as cast yields null and this line
            // throws NullReferenceException.
            this.SequenceID = (oldObj as Sgroup).SequenceID;
            this.IsNonDefaultStereoSequence = (oldObj as Sgroup).IsNonDefaultStereoSequence;
        }

        /// <summary>
        /// Variant used by Clone1: the crossing lists are passed to SetProperty as Bond lists, and
        /// IsNonDefaultStereoSequence is not carried over.
        /// </summary>
        public void CopyProperties1(Node oldObj)
        {
            base.CopyProperties(oldObj);

            // Save the crossing bond and atom lists that use Bond and Atom instances for subsequent cut and paste operations.
            //
            ArrayList cgos = oldObj.GetArrayListProperty(CROSSINGBONDLIST);
            if (cgos != null && cgos.Count > 0)
            {
                this.SetProperty(CROSSINGBONDLIST, cgos);
            }

            cgos = oldObj.GetArrayListProperty(HEADCROSSINGBONDLIST);
            if (cgos != null && cgos.Count > 0)
            {
                this.SetProperty(HEADCROSSINGBONDLIST, cgos);
            }

            // As in CopyProperties, a non-Sgroup oldObj throws NullReferenceException here.
            this.SequenceID = (oldObj as Sgroup).SequenceID;
        }

        /// <summary>
        /// Turns the id strings written by CopyProperties back into Bond lists; a key that already
        /// holds a list, as after CopyProperties1, fails the is String test and is left alone.
        /// </summary>
        public override void RestoreProperties(Hashtable idTable)
        {
            base.RestoreProperties(idTable);

            // Restore the bond and atom crossing lists
            object p = this.GetProperty(CROSSINGBONDLIST);
            if (p is String)
            {
                ArrayList cgos = new ArrayList();
                foreach (string cgo in ((String)p).Split(new char[] { ',' }))
                {
                    // Each comma-separated piece must be an integer; a piece such as "" or "x"
                    // makes int.Parse throw FormatException.
                    int id = int.Parse(cgo);
                    // The lookup key is a boxed int, so idTable must be keyed by int values; a
                    // table keyed by id strings finds nothing. Entries that are absent or not
                    // Bonds are dropped, e.g. "5,12" with only 5 mapped to a bond yields a
                    // one-bond list.
                    ChemGraphicsObject obj = (ChemGraphicsObject)idTable[id];
                    if ((obj != null) && (obj is Bond))
                    {
                        cgos.Add((Bond)obj);
                    }
                }
                // The rebuilt list replaces the string, even when every id was dropped and the
                // list is empty.
                SetProperty(CROSSINGBONDLIST, cgos);
            }


            // Head crossing bonds are restored the same way as the crossing bonds.
            p = this.GetProperty(HEADCROSSINGBONDLIST);
            if (p is String)
            {
                ArrayList cgos = new ArrayList();
                foreach (string cgo in ((String)p).Split(new char[] { ',' }))
                {
                    int id = int.Parse(cgo);
                    ChemGraphicsObject obj = (ChemGraphicsObject)idTable[id];
                    if ((obj != null) && (obj is Bond))
                    {
                        cgos.Add((Bond)obj);
                    }
                }
                SetProperty(HEADCROSSINGBONDLIST, cgos);
            }
        }


        #region Accessors and Mutators


        /// <summary>
        /// Clears the mark on the group itself, on every member atom, on bonds whose two end atoms
        /// are both members, and on every bond in the Bonds list; bonds reaching from a member to
        /// an outside atom keep their mark unless that list contains them.
        /// </summary>
        public void RemoveChangedMarks()
        {
            // Remove the changed sgroup marks from all s-groups (though there should really be only one).
            //
            sgroupchanged = false;

            // Are there contained atoms and bonds that have this change mark? If so reset - should not be there.
            //
            ArrayList cons = this.Atoms;
            ArrayList bnds = this.Bonds;
            if (cons != null)
            {
                foreach (Atom con in cons)
                {
                    con.sgroupchanged = false;
                    if (con.Bonds != null)
                    {
                        foreach (Bond bnd in con.Bonds)
                        {
                            // Bonds with fewer than two atoms are skipped, so Atoms[1] is only
                            // read when it exists.
                            if (bnd.AtomCount > 1)
                            {
                                if (cons.Contains(bnd.Atoms[0]) && cons.Contains(bnd.Atoms[1]))
                                {
                                    bnd.sgroupchanged = false;
                                }
                            }
                        }
                    }
                }
            }

            // Bonds listed directly as members are cleared without checking their end atoms.
            if (bnds != null)
            {
                foreach (Bond bnd in bnds)
                {
                    bnd.sgroupchanged = false;
                }
            }
        }

        /// <summary>
        /// Only an expanded abbreviation is inspected; for any other group, or a collapsed one,
        /// InitialChangedMark is returned unchanged. Flags are ORed in, so one call can report
        /// several kinds of change at once.
        /// </summary>
        public AbbrevChangeMarks HasChangedMark()
        {
            // Starting value; a bond seen twice, once from each end atom, only ORs the same flag
            // again.
            AbbrevChangeMarks result = this.InitialChangedMark;

            if (this.Type == Sgroup.TYPE_ABBREV)
            {
                if (this.ExpandedFlag)
                {
                    if (this.sgroupchanged)
                    {
                        result |= AbbrevChangeMarks.InternalChange;
                    }

                    // Are there contained atoms and bonds that have a changed sgroup mark?
                    // If so, the formats could cause the residue to be different.
                    //
                    ArrayList contained_atoms = this.Atoms;
                    ArrayList contained_bonds = this.Bonds;

                    if (contained_atoms != null)
                    {
                        foreach (Atom atom in contained_atoms)
                        {
                            if (atom.sgroupchanged)
                            {
                                result |= AbbrevChangeMarks.InternalChange;
                            }

                            if (atom.Bonds != null)
                            {
                                foreach (Bond bond in atom.Bonds)
                                {
                                    // A bond with both ends inside is internal and raises
                                    // InternalChange only if its own mark is set.
                                    if (contained_atoms.Contains(bond.Atoms[0]) && contained_atoms.Contains(bond.Atoms[1]))
                                    {
                                        // Inside: if the bond has been changed, mark it - some structural change has
                                        // been made. No need to check if the bond is an attachment point.
                                        //
                                        if (bond.sgroupchanged)
                                        {
                                            result |= AbbrevChangeMarks.InternalChange;
                                        }
                                    }
                                    else if (contained_atoms.Contains(bond.Atoms[0]) || contained_atoms.Contains(bond.Atoms[1]))
                                    {
                                        // This bond points into the contained sgroup. i.e. not internal.
                                        if (contained_bonds == null || !contained_bonds.Contains(bond))
                                        {
                                            // Reached for a boundary bond not listed in Bonds.
                                            // This path raises a flag whatever the bond's own
                                            // sgroupchanged value is.
                                            Atom boundAtom;
                                            Sgroup sgParent;
                                            ArrayList apsgs;
                                            ArrayList pApsgs;

                                            // boundAtom is the end of the bond that is not a
                                            // member of this group.
                                            if (contained_atoms.Contains(bond.Atoms[0]))
                                            {
                                                boundAtom = (Atom)bond.Atoms[1];
                                            }
                                            else
                                            {
                                                boundAtom = (Atom)bond.Atoms[0];
                                            }

                                            // Classifies the outside atom by its abbreviation
                                            // parent: this group gives AttachmentChangeToAbbrev,
                                            // another abbreviation that also holds the inner atom
                                            // gives OverlappedAbbrev, and any other case falls
                                            // through to the attachment point checks.
                                            sgParent = boundAtom.GetAbbrevSgroupParent();

                                            if (sgParent != null && sgParent == this)
                                            {
                                                // Outside of abbreviation: if the bond has been changed and the other
                                                // side of the bond is in this abbreviation, the attachment point must
                                                // have been changed.
                                                //
                                                result |= AbbrevChangeMarks.AttachmentChangeToAbbrev;
                                            }
                                            else if (sgParent != null && sgParent.HasChild(bond.GetOtherAtom(boundAtom)))
                                            {
                                                //
                                                // Note the special case where the numbered atom is in both parents. In such cases, neither
                                                // should be moved or something is wrong.
                                                //
                                                result |= AbbrevChangeMarks.OverlappedAbbrev;
                                            }
                                            else
                                            {
                                                // With attachment point children, the outside atom
                                                // must sit under one of them to avoid a flag;
                                                // without any, AttachmentChangeToAtom is raised.
                                                apsgs = GetChildrenOfType(AttachmentPointSgroup.OTYPE); // Are there any attachment points?
                                                if (apsgs != null && apsgs.Count > 0)
                                                {
                                                    // An outside atom with no attachment point parents
                                                    // at all counts as not being at an attachment point.
                                                    pApsgs = boundAtom.GetParentsOfType(AttachmentPointSgroup.OTYPE);
                                                    if (pApsgs != null && pApsgs.Count > 0)
                                                    {
                                                        bool found = false;
                                                        foreach (AttachmentPointSgroup pApsg in pApsgs)
                                                        {
                                                            if (apsgs.Contains(pApsg))
                                                            {
                                                                found = true;
                                                                break; // Atom is at attachment point
                                                            }
                                                        }

                                                        // found stays false when none of the atom's
                                                        // attachment point parents belongs to this group.
                                                        if (!found)
                                                        {
                                                            result |= AbbrevChangeMarks.AttachmentChangeToAtomNotAtAttachmentPoint; // Attachment atom is not at an attachment point
                                                        }
                                                    }
                                                    else
                                                    {
                                                        result |= AbbrevChangeMarks.AttachmentChangeToAtomNotAtAttachmentPoint; // Attachment atom is not at an attachment point
                                                    }
                                                }
                                                else
                                                {
                                                    result |= AbbrevChangeMarks.AttachmentChangeToAtom;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        #region Other Node property accessors and mutators
        /// <summary>
        /// Removing an Atom child from an abbreviation marks the group as changed before the base
        /// removal runs, unless NeverLooseWillTolive is true; removing other node types never sets
        /// the mark.
        /// </summary>
        public override void RemoveChild(NodeProperty estrangedType, Node estrangedChild)
        {
            // Was the estranged typed? If so, the sgroup abbreviation has changed.
            //
            if ((estrangedChild is Atom) && (this.Type == Sgroup.TYPE_ABBREV) && !NeverLooseWillTolive)
            {
                this.sgroupchanged = true;
            }

            // The mark is set whether or not the base call then finds the child.
            base.RemoveChild(estrangedType, estrangedChild);
        }
        #endregion



        #region Sgroup to Fragment conversion

        /// <summary>
        /// Builds a Fragment from this group's member atoms and every bond in the parent Molecule
        /// that touches them. The group must have a Molecule parent: without one, the
        /// GetChildrenOfType call on the null molecule throws NullReferenceException.
        /// </summary>
        public Fragment Sgroup2Frag()
        {
            Molecule molecule = (Molecule)this.GetParent(Molecule.OTYPE);
            Fragment frag = new Fragment();
            // Ensures each member atom is copied once, however many bonds reach it.
            Hashtable atomMap = new Hashtable(); // key=Atom in OBJECT, value=DuplicateAtom in MOL
            ArrayList atoms = GetChildrenOfType(Atom.OTYPE);
            // All bonds of the whole molecule are scanned, not only those held by this group.
            ArrayList bonds = molecule.GetChildrenOfType(Bond.OTYPE);

            // Empty Sgroup in the new fragment that collects the copied member atoms and the
            // boundary bonds.
            Sgroup tag = new Sgroup();
            frag.AddChild(tag);
            // Bonds with no member atom at either end are skipped. Member atoms are only reached
            // through bonds, so a member atom with no bonds is never copied.
            foreach (Bond bond in bonds)
            {
                Atom aa1 = (Atom)bond.Atoms[0];
                Atom aa2 = (Atom)bond.Atoms[1];
                Atom ma1 = null;
                Atom ma2 = null;
                // Copies the first end atom on its first visit and reuses the copy afterwards.
                if (atoms.Contains(aa1))
                {
                    if (!atomMap.Contains(aa1)) // copy an atom not yet copied
                    {
                        ma1 = new Atom(aa1);
                        atomMap.Add(aa1, ma1);
                    }
                    else // or just reuse already copied atom out of the map
                    {
                        ma1 = (Atom)atomMap[aa1];
                    }
                }
                if (atoms.Contains(aa2))
                {
                    if (!atomMap.Contains(aa2)) // copy an atom not yet copied
                    {
                        ma2 = new Atom(aa2);
                        atomMap.Add(aa2, ma2);
                    }
                    else // or just reuse already copied atom out of the map
                    {
                        ma2 = (Atom)atomMap[aa2];
                    }
                }
                // Both ends inside: a new bond joins the two copies and goes into the fragment but
                // not into the tag group; the copies go into both.
                if (atoms.Contains(aa1) && atoms.Contains(aa2)) // both atoms are members of Sgroup
                {
                    Bond b = new Bond(ma1, ma2, bond.Order, null);
                    b.CopyProperties(bond);
                    b.AddChild(ma1);
                    b.AddChild(ma2);
                    if (!tag.HasChild(ma1))
                    {
                        tag.AddChild(ma1);
                    }
                    if (!tag.HasChild(ma2))
                    {
                        tag.AddChild(ma2);
                    }
                    // HasChild checks below keep an atom from being added twice when it appears in
                    // several bonds.
                    frag.AddChild(b);

                    if (!frag.HasChild(ma1))
                    {
                        frag.AddChild(ma1);
                    }
                    if (!frag.HasChild(ma2))
                    {
                        frag.AddChild(ma2);
                    }
                }
                else if (atoms.Contains(aa1)) // one atom is out of Sgroup
                {
                    // Only the first end is a member: the new bond joins its copy to the original
                    // outside atom and is added to the tag group, while the outside original is
                    // added to the fragment.
                    Bond b = new Bond(ma1, aa2, bond.Order, null);
                    b.CopyProperties(bond);
                    b.AddChild(ma1);
                    b.AddChild(aa2);
                    tag.AddChild(b);
                    if (!tag.HasChild(ma1))
                    {
                        tag.AddChild(ma1);
                    }
                    if (!frag.HasChild(ma1))
                    {
                        frag.AddChild(ma1);
                    }
                    if (!frag.HasChild(aa2))
                    {
                        frag.AddChild(aa2);
                    }
                }
                else if (atoms.Contains(aa2)) // the other atom is out of Sgroup
                {
                    // Mirror case: only the second end is a member, so the bond runs from the
                    // original outside atom to the copy.
                    Bond b = new Bond(aa1, ma2, bond.Order, null);
                    b.CopyProperties(bond);
                    b.AddChild(aa1);
                    b.AddChild(ma2);
                    tag.AddChild(b);
                    if (!frag.HasChild(aa1))
                    {
                        frag.AddChild(aa1);
                    }
                    if (!tag.HasChild(ma2))
                    {
                        tag.AddChild(ma2);
                    }
                    if (!frag.HasChild(ma2))
                    {
                        frag.AddChild(ma2);
                    }
                }
            }
            // E.g. members A and B bonded, B bonded to outside atom C: the fragment holds copies
            // A' and B', bond A'-B' and the original C, and the tag group holds A', B' and bond
            // B'-C.
            return frag;
        }
        #endregion
        #endregion
    }
}
