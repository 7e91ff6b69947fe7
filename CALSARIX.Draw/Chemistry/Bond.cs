/*
 * Models a chemical bond as a node whose two atom children are its ends, with its chemistry and
 * drawing settings held as node properties behind typed accessors that fall back to Empty when a
 * stored value cannot be cast. Setters go through the overridden SetProperty and
 * SetIntegerProperty, which can silently ignore edits on bonds in contracted abbreviations or
 * multiple groups, age up the end atoms and drop atoms from stereogroups. When the static
 * onFlyFragmentRingUpdate flag is on, AddChild merges or creates fragments and refreshes rings;
 * Destroy flood-fills the remaining bonds through MarkBonds to split a fragment that lost a
 * bridge. CalcCrossedPoints finds where other bonds cross this one, GetCrossedPoints caches those
 * points and turns them into gapped segments, and GetCrossedBonds lists the other crossed bonds
 * whose gaps need redrawing. Write and WriteCTv2 serialize the bond to the sketch format and to a
 * molfile V2000 bond line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows.Forms;

using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Undo;
using CALSARIX.Draw.Chemistry;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Utils;
using BondTopologyEnum = CALSARIX.Draw.Chemistry.Bond.BondTopologyEnum;
using BondReactionTopologyEnum = CALSARIX.Draw.Chemistry.Bond.BondReactionTopologyEnum;

using BondTypeEnum = CALSARIX.Draw.Chemistry.Bond.BondTypeEnum;
using ZeroOrderBondDisplayEnum = CALSARIX.Draw.Chemistry.Bond.ZeroOrderBondDisplayEnum;
using StereoBondTypeEnum = CALSARIX.Draw.Chemistry.Bond.StereoBondTypeEnum;
using RingBondTypeEnum = CALSARIX.Draw.Chemistry.Bond.RingBondTypeEnum;
using MultiEndPointsEnum = CALSARIX.Draw.Chemistry.Bond.MultiEndPointsEnum;
using DoubleBondPlacementEnum = CALSARIX.Draw.Chemistry.Bond.DoubleBondPlacementEnum;
using BondCisTransEnum = CALSARIX.Draw.Chemistry.Bond.BondCisTransEnum;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>Stores properties about a bond between two atoms</summary>
    /// <restrictions>
    /// Any bond can have zero or more DrawChem.TagData objects as
    /// children.
    /// </restrictions>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class Bond : ChemObject
	{
		#region Properties
		/// <summary>
		/// Type tag passed to the base constructor; other code finds bonds with
		/// GetChildrenOfType(Bond.OTYPE) and GetParentsOfType(Bond.OTYPE) using this key.
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("bond");
		public static NodeProperty PROP_AROMATIC = NodeProperty.Create("aromatic", 1);
		public static NodeProperty BOND_CROSSED = NodeProperty.Create("bond crossed");
		public static NodeProperty REACTINGCENTERSTATUS = NodeProperty.Create("reacting center status");
		public static NodeProperty ZEROORDERBONDDISPLAY = NodeProperty.Create("zero order bond display");
		public static NodeProperty BOND_SPACING = NodeProperty.Create("bond spacing");
		/// <summary>Tells how far apart the sides of each wedge hash are. 
		/// This property is usually present in FPX documents, but can also appear in SKC documents</summary>
		public static NodeProperty HASH_SPACING = NodeProperty.Create("bond hash spacing");
		#region TOPOLOGY
		/// <summary>
		/// Private key, so topology is only reached through the Topology accessor and the
		/// HasQueryFeature test, where its mere presence marks the bond as a query feature.
		/// </summary>
		private static NodeProperty TOPOLOGY = NodeProperty.Create("topology");
        #region ENUM:BondTopologyEnum
	    /// <summary>Code indicating types of rings to which a bond belongs</summary>
		/// <values>BondTopologyEnum.RING: is the default overall topology
		/// for reactants, supertopology in a reaction product
		/// between topology and reaction topology</values>
		public enum BondTopologyEnum
		{
			/// <summary>Empty BondTopologyEnum</summary>
			Empty = 0,
			/// <summary>BondTopologyEnum.RING -- is the default overall topology
			/// for reactants, supertopology in a reaction product
			/// between topology and reaction topology</summary>
			RING = 1,
			/// <summary>BondTopologyEnum.CHAIN -- is the default overall topology
			/// for reactants, supertopology in a reaction product
			/// between topology and reaction topology</summary>
			CHAIN = 2,
			/// <summary>
			/// These aliases share the values 0, 1 and 2 with the names above, so they compare
			/// equal to them and cannot appear as separate cases in one switch.
			/// </summary>
			Any = Empty, Ring = RING, AsChain = CHAIN, // renderer names
		}
        #endregion
		#endregion
		#region REACTION_TOPOLOGY
		public static NodeProperty RXN_TOPOLOGY = NodeProperty.Create("reaction topology");
        #region ENUM:BondReactionTopologyEnum
	    /// <summary>Code indicating types of rings to which a bond belongs</summary>
		/// <values>BondReactionTopologyEnum.RING: is the default overall topology
		/// for reactants, supertopology in a reaction product
		/// between topology and reaction topology</values>
		public enum BondReactionTopologyEnum
		{
			/// <summary>Empty BondReactionTopologyEnum</summary>
			Empty = 0,
			/// <summary>BondReactionTopologyEnum.RING -- is the default overall topology
			/// for reactants, supertopology in a reaction product
			/// between topology and reaction topology</summary>
			RING = 1,
			/// <summary>BondReactionTopologyEnum.CHAIN -- is the default overall topology
			/// for reactants, supertopology in a reaction product
			/// between topology and reaction topology</summary>
			CHAIN = 2,
			/// <summary>
			/// As in BondTopologyEnum, the aliases reuse the values 0, 1 and 2, so Unknown and
			/// Empty are the same stored value.
			/// </summary>
			Unknown = Empty, AsRing = RING, AsChain = CHAIN, // renderer names
		}
        #endregion
		#endregion
        #region ORDER
		/// <summary>
		/// Read through the Order accessor, which treats a stored Empty as absent and removes it;
		/// SetIntegerProperty adds ring guards only when ORDER is written as an integer.
		/// </summary>
		public static NodeProperty ORDER = NodeProperty.Create("order");
        #region ENUM:BondTypeEnum
	    /// <summary>enum</summary>
		public enum BondTypeEnum
		{
			/// <summary>Empty BondTypeEnum</summary>
			Empty = 0,
			/// <summary>A RGraph.SINGLE is a single standard chemical bond.
			/// A RGraph.SINGLE bond, is the default bond for all chemical bonds</summary>
			SINGLE = 1,
			/// <summary>A RGraph.DOUBLE is a double standard chemical bond</summary>
			DOUBLE = 2,
			/// <summary>A BondTypeEnum.TRIPLE is a triple standard chemical bond</summary>
			TRIPLE = 3,
			/// <summary>A BondTypeEnum.AROMATIC is an aromatic, Kekule bond, in which the chemist
			/// wants to show that this molecule appears to be aromatic (possibly by drawing inner
			/// circles in a ring, but doesn't really want to use the alternating single pattern)</summary>
			AROMATIC = 4,
			/// <summary>A BondTypeEnum.SINGLE_OR_DOUBLE is a eix-matching bond</summary>
			SINGLE_OR_DOUBLE = 5,
			/// <summary>A BondTypeEnum.SINGLE_OR_AROMATIC is a mix-matching bond</summary>
			SINGLE_OR_AROMATIC = 6,
			/// <summary>A BondTypeEnum.DOUBLE_OR_AROMATIC is a mix-matching bond</summary>
			DOUBLE_OR_AROMATIC = 7,
			/// <summary>A BondTypeEnum.ANY indictate an any bond, which does not specify the order</summary>
			ANY = 8,
			/// <summary>A RGraph.COORDINATION_BOND indicates two non-bonded atoms lie close-by and interact
			/// Does not require to be displayed</summary>
			COORDINATION_BOND = 9,
			/// <summary>A RGraph.HYDROGENE_BOND indicates a hydrogen bond.
			/// It is drawn as two dots</summary>
			HYDROGEN_BOND = 10,
			/// <summary>
			/// SINGLE_OR_ANY shares the value 6 with SINGLE_OR_AROMATIC and DOUBLE_OR_ANY shares 7
			/// with DOUBLE_OR_AROMATIC, so each pair is indistinguishable once stored;
			/// DOUBLE_OR_TRIPLE sits at 23, outside the molfile range, and WriteCTv2 writes it as
			/// ANY (8).
			/// </summary>
			SINGLE_OR_ANY = 6,
			DOUBLE_OR_ANY = 7,
            DOUBLE_OR_TRIPLE = 23,
		}
        #endregion
		#endregion
        #region RXN_ORDER
		/// <summary>
		/// Stored and compared as a plain integer; HasSamePropertiesWith includes it, so two bonds
		/// differing only here are not considered equal.
		/// </summary>
		public static NodeProperty RXN_ORDER = NodeProperty.Create("reaction order");
		public static class RxnOrderEnum { public const int unknown = 0; } // the editor's name for an unset Rxn_Order
		#endregion
        #region RXN_AROMATIC
		public static NodeProperty RXN_AROMATIC = NodeProperty.Create("reaction aromatic");
		public static class RxnAromaticEnum { public const int unknown = 0; } // the editor's name for an unset Rxn_Aromatic
		#endregion
        #region QUERY
		public static NodeProperty CURRENTQUERY = NodeProperty.Create("current query");
		#endregion
        #region STEREO
		public static NodeProperty STEREO = NodeProperty.Create("stereo");
        #region ENUM:StereoBondTypeEnum
	    /// <summary>Code indicating whether a bond is colored,
		/// drawn as a wedge or hashed, or indicating that  the bond
		/// should be part of an alternating double bond system in an aromatic ring</summary>
		public enum StereoBondTypeEnum
		{
			/// <summary>Empty StereoBondTypeEnum</summary>
			Empty = 0,
			/// <summary>StereoBondTypeEnum.UP shows that the "head" atom
			/// comes out toward the chemist from the plane of the paper</summary>
			UP = 1,
			/// <summary>A StereoBondTypeEnum.DOWN shows that the "head" atom
			/// goes back from the plane of the paper</summary>
			DOWN = 6,
			/// <summary>A BondTypeEnum.EITHER bond is in
			/// query mode and if used in a query, matches a target bond of up, down, or either.
			/// A bond in draw mode that is not up, down, special, or either
			/// is drawn in standard black or as a color, if specified.
			/// In draw mode, a double bond that is not either is drawn in parallel
			/// lines</summary>
			EITHER = 4,
			/// <summary>
			/// The stereo values are not in sequence (UP 1, SPECIAL 2, DOUBLE_EITHER 3, EITHER 4,
			/// DOWN 6) because WriteCTv2 writes the integer directly into the molfile stereo field;
			/// renumbering them would change exported files.
			/// </summary>
			DOUBLE_EITHER = 3,
			SPECIAL = 2,
		}
#endregion
		#endregion
#region MULTIENDPOINTS
		/// <summary>
		/// Private key, read and written only through the MultiEndPoints accessor.
		/// </summary>
		private static NodeProperty MULTIENDPOINTS = NodeProperty.Create("multi-endpoints");
        #region ENUM:MultiEndPointsEnum
		public enum MultiEndPointsEnum
		{
			/// <summary>Empty MultiEndPointsEnum</summary>
			Empty = 0,
			ANY = 1,
			ALL = 2,
			/// <summary>
			/// Hapto is another name for ALL and shares the value 2.
			/// </summary>
			Hapto = ALL, // renderer names
		}
#endregion
#endregion
#region ALT_STEREO_DISPLAY
		public static NodeProperty ALT_STEREO_DISPLAY = NodeProperty.Create("alt stereo display");
#endregion
#region STEREO_CARE
		public static NodeProperty STEREO_CARE = NodeProperty.Create("stereo care");
#endregion
#region BOUNDING_BOX_LENGTH
		public static NodeProperty CALCED_BONDPROP_LENGTH = NodeProperty.Create("length");
#endregion
#region DRAWLABELFLAG
		public static NodeProperty DRAWLABELFLAG = NodeProperty.Create("draw label");
		public static NodeProperty LABEL = NodeProperty.Create("label");
		public static NodeProperty LABELFOREGROUNDCOLOR = NodeProperty.Create("label foreground");
		public static NodeProperty LABELBACKGROUNDCOLOR = NodeProperty.Create("label background");
#endregion
#region RGROUP_SECOND_ATTACH_FLAG
		public static NodeProperty RGROUP_SECOND_ATTACH_FLAG = NodeProperty.Create("rgroup bond 2");
#endregion
#region RING_BOND_TYPE
		public static NodeProperty RING_BOND_TYPE = NodeProperty.Create("ring bond type");
        #region ENUM:RingBondTypeEnum
	    /// <summary>What style to draw a ring connection bond as</summary>
		public enum RingBondTypeEnum
		{
			/// <summary>Empty RingBondTypeEnum</summary>
			Empty = 0,
			/// <summary>A bond whose Ring_Bond_Type property is BondTypeEnum.MARKUSH is drawn
			/// according to the Markush standard</summary>
			MARKUSH = 1,
			/// <summary>Ring Bond inorganic</summary>
			INORGANIC = 2,
			/// <summary>
			/// AROMATIC and SPIROBOND continue the numbering at 3 and 4; AddChild here only ever
			/// assigns MARKUSH or INORGANIC.
			/// </summary>
			AROMATIC = 3, SPIROBOND = 4, // ring bond types the editor tests for; nothing in the chemistry model sets them
		}
#endregion
		#endregion
		#region DOUBLE_PLACEMENT
		public static NodeProperty DOUBLE_PLACEMENT = NodeProperty.Create("double bond display");
        #region ENUM:DoubleBondPlacementEnum
	    /// <summary>
		/// Code indicating which side of a stereocenter atom a double bond
		/// should be drawn offset. You can only use this property in an FPX document.</summary>
		public enum DoubleBondPlacementEnum
		{
			/// <summary>Empty DoubleBondPlacementEnum</summary>
			Empty = 0,
			/// <summary>The second line of the double bond is drawn
			/// to the left of the bond line as it is drawn from
			/// the atom with the double bond attached.</summary>
			Second_Left = 1,
			/// <summary>The second line of the double bond is drawn
			/// to the right.</summary>
			Second_Right = 2,
			/// <summary>This is the default alignment. It causes the
			/// doble bond to drawn as two lines that are equally displaced on either side of a
			/// line drawn between the two atoms. It is used for double bonds
			/// to non-stereo atoms.</summary>
			Center = 3,
		}
#endregion
#endregion
#region ALTERNATE_DOUBLE
		/// <summary>
		/// The second Create argument is passed as for PROP_AROMATIC and NEWLY_ADDED; the value is
		/// read and written only as a boolean.
		/// </summary>
		public static NodeProperty ALTERNATE_DOUBLE = NodeProperty.Create("alternate_double", 1);
#endregion
#region ShowHide
		/// <summary>
		/// Implicit numbering gives Show the value 1 and Hide the value 2.
		/// </summary>
		public enum ShowHideEnum
		{
			Empty = 0,
			Show,
            Hide
		}
#endregion
#region BondCisTransEnum
		/// <summary>
		/// Up and Down are 1 and 2, different from StereoBondTypeEnum where DOWN is 6, so the two
		/// enums must not be cast into each other.
		/// </summary>
		public enum BondCisTransEnum
		{
			/// <summary>Empty BondCisTransEnum</summary>
			Empty = 0,
			Up = 1,
			Down = 2,
		}
#endregion
#region NEWLY_ADDED
		public static NodeProperty NEWLY_ADDED = NodeProperty.Create("newly added", 1);
        /// <summary>
        /// XmlIgnore keeps the accessor out of XML serialization; the value lives in the property
        /// table and travels with it instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
		public bool Newly_Added
		{
			get
			{
				return GetBooleanProperty(NEWLY_ADDED);
			}
			set
			{
				SetBooleanProperty(NEWLY_ADDED, value);
			}
		}
#endregion
#region SHOWCONFIG
		public static NodeProperty SHOWCONFIG = NodeProperty.Create("show stereo config");

        [System.Xml.Serialization.XmlIgnore]
		public bool ShowConfiguration
		{
			get
			{
				return GetBooleanProperty(SHOWCONFIG);
			}
			set
			{
				SetBooleanProperty(SHOWCONFIG, value);
				// A configuration label is only created for a double bond being switched on;
				// turning the flag off, or setting it on any other order, leaves existing labels
				// untouched.
				if (value && this.Order == BondTypeEnum.DOUBLE)
				{
					// The label is found as a parent of the bond, so an existing label is reused
					// and a second one is never created for the same bond.
					ConfigLabel label = this.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
					if (label == null)
					{
						// The cast below requires the bond to have a Molecule parent at this
						// point; the label joins the molecule first, then the bond's fragment if
						// there is one, and only then adopts the bond as its child.
						label = new ConfigLabel();
						((Molecule)this.GetParent(Molecule.OTYPE)).AddChild(label);
						Fragment frag = this.GetParent(Fragment.OTYPE) as Fragment;
						if (frag != null)
							frag.AddChild(label);
						label.AddChild(this);
					}
				}
			}
		}
#endregion
        #region ZeroOrderBondDisplayEnum
        /// <summary>
        /// Indicates how bonds of order 0 are displayed.
        /// </summary>
        public enum ZeroOrderBondDisplayEnum
        {
            /// <summary>Empty ZeroOrderBondDisplayEnum</summary>
            Empty = 0,
            /// <summary>Atoms are drawn attached to each other with a single square</summary>
            HBOND1 = 1,
            /// <summary>
            /// Implicit numbering continues from HBOND1, so HBOND2 is 2, COORD 3 and DATIVE 4;
            /// these integers are what Write passes to the sketch writer.
            /// </summary>
            HBOND2,
            /// <summary>Drawn as simple line bond</summary>
            COORD,
            /// <summary>Bond drawn with a triangle towards the recieving atom</summary>
            DATIVE,
        }
        #endregion

        #region Fields
        /// <summary>
        /// Last crossing points computed by the ref overload of GetCrossedPoints when change
        /// detection was asked for; compared against fresh results to report whether the crossings
        /// moved.
        /// </summary>
        private ArrayList cross_points;
        /// <summary>
        /// Base half-gap, in drawing units, left around each crossing; GetCrossedPoints adds the
        /// crossing point's xs and ys widths to it.
        /// </summary>
        private const double CROSSED_INTERVAL = 25d;
        /// <summary>
        /// Held in a field, not in the property table, so CopyProperties has to copy it explicitly.
        /// </summary>
        private bool _attachmentPoint = false;//AttachmentPoint
        /// <summary>
        /// Reacting-center codes; RXN_NOT_CENTER (-1) is written to sketch files as
        /// RXN_NOT_CENTER_SK (15).
        /// </summary>
        public const int RXN_CENTER = 1;
        public const int RXN_NOT_CENTER = -1;
        public const int RXN_NO_CHANGE = 2;
        public const int RXN_CENTER_NO_CHANGE = 3;
        public const int RXN_NOT_CENTER_SK = 15;
        /// <summary>
        /// The larger codes combine the flags make/break 4, no change 2 and change 8 by addition: 6
        /// = 4 + 2, 10 = 8 + 2, 12 = 4 + 8, and 14 = 4 + 8 + 2.
        /// </summary>
        public const int RXN_MAKE_OR_BREAK = 4;
        public const int RXN_MAKE_AND_NO_CHANGE = 6;
        public const int RXN_CHANGE = 8;
        public const int RXN_CHANGE_AND_NO_CHANGE = 10;
        public const int RXN_MAKE_AND_CHANGE = 12;
        public const int RXN_MAKE_AND_CHANGE_AND_NO_CHANGE = 14;
        // Used for the FastGetAtom routines
        internal Atom[] fastAtomList = null;
        public Bond Fakebond = null;
        [System.Xml.Serialization.XmlIgnore]
        private bool _localDisableMaySplitFragment = false;
        /// <summary>
        /// Global switch read by AddChild; while true, every atom attached to any bond merges
        /// fragments and recomputes the molecule's rings.
        /// </summary>
        public static bool onFlyFragmentRingUpdate = false;
        /// <summary>
        /// Global switch set through DisableMaySplitFragment; while true, no bond splits its
        /// fragment on destruction.
        /// </summary>
        private static bool _disableMaySplitFragment = false;
        #endregion
        [System.Xml.Serialization.XmlIgnore]
		public bool Prop_Aromatic
		{
			get
			{
				return GetBooleanProperty(PROP_AROMATIC);
			}
			set
			{
				SetBooleanProperty(PROP_AROMATIC, value);
			}
		}

        [System.Xml.Serialization.XmlIgnore]
        public bool Crossed
        {
            get 
            { 
                return GetBooleanProperty(BOND_CROSSED); 
            }
            set
            {
                SetBooleanProperty(BOND_CROSSED, value);
            }
        }

        /// <summary>
        /// Returns this bond's crossing points, or null when it is not marked Crossed or nothing
        /// crosses it; check_diff is both a request and a result, true on return meaning the cached
        /// points changed or were stored fresh.
        /// </summary>
        public ArrayList GetCrossedPoints(Point3d pt1, Point3d pt2, double def_bond_thinkness, double def_dbl_bond_width, ref bool check_diff)
        {
            // A bond no longer marked Crossed drops its cache, so a later call with change
            // detection reports the full set as new.
            if (!Crossed)
            {
                cross_points = null;
                check_diff = false;
                return null;
            }

            ArrayList points = CalcCrossedPoints(pt1, pt2, def_bond_thinkness, def_dbl_bond_width);

            // Without change detection the cache is neither read nor updated.
            if (!check_diff)
            {
                return points;
            }

            // Same number of crossings: compare point by point and overwrite only the cached
            // entries that moved by 1e-10 or more in x or y, reporting true if any did.
            if (points != null && cross_points != null && points.Count == cross_points.Count)
            {
                check_diff = false;
                for (int i = 0; i < points.Count; i++)
                {
                    Point3d pt_1 = (Point3d)cross_points[i];
                    Point3d pt_2 = (Point3d)points[i];
                    if (Math.Abs(pt_1.x - pt_2.x) >= 1e-10 || Math.Abs(pt_1.y - pt_2.y) >= 1e-10)
                    {
                        check_diff = true;
                        cross_points[i] = pt_2;
                    }
                }

                return points;
            }

            // Count changed or no cache yet: replace the cache and leave check_diff as the caller
            // passed it (true), so the result counts as changed.
            cross_points = points;
            return points;
        }

        /// <summary>
        /// Turns the crossing points into drawable pieces of the bond: a flat list where each pair
        /// of entries is the start and end of one segment, with a gap cut around every crossing.
        /// </summary>
        public ArrayList GetCrossedPoints(Point3d pt1, Point3d pt2, double def_bond_thinkness, double def_dbl_bond_width)
        {
            // Passing false means this overload never touches the cached points used for change
            // detection.
            bool check_diff = false;
            ArrayList points = GetCrossedPoints(pt1, pt2, def_bond_thinkness, def_dbl_bond_width, ref check_diff);
            if (points == null)
            {
                return null;
            }

            int last_idx = points.Count - 1;

            // The list always holds at least pt1 and pt2, so this is true whenever points is
            // non-null; if no crossing was inserted between them the loop does not run and an
            // empty list comes back.
            if (last_idx > 0)
            {
                ArrayList ends = new ArrayList();

                // Only the inner entries are crossings; each iteration closes the segment before
                // crossing i, and the last one also closes the segment after it.
                for (int i = 1; i < last_idx; i++)
                {
                    Point3d p11 = (Point3d)points[i - 1];
                    Point3d p21 = (Point3d)points[i + 1];
                    Point3d p12 = (Point3d)points[i];
                    // Gap half-width grows with the crossing bond's widths stored in xs and ys:
                    // with xs 10 and ys 0 the interval is 25 + 10 + 0 = 35, so a neighbour 100
                    // away gets a segment while one 30 away gets none.
                    double interval = CROSSED_INTERVAL + p12.xs + p12.ys;
                    // A segment is only emitted when the previous point lies farther away than the
                    // gap; if it is closer, that short piece is dropped.
                    if (p12.Distance(p11) > interval)
                    {
                        Point3d p = Point3d.ProjectPoint(p12, interval, p11);
                        ends.Add(p11);
                        ends.Add(p);
                    }

                    if (p12.Distance(p21) > interval)
                    {
                        Point3d p = Point3d.ProjectPoint(p12, interval, p21);
                        // The point after the gap replaces the crossing in the list, so the next
                        // iteration's p11 starts the following segment after the gap rather than
                        // at the crossing.
                        points[i] = p;
                        // Only the final crossing closes the segment that runs to the bond's end
                        // point; earlier ones leave it to the next iteration.
                        if (i == last_idx - 1)
                        {
                            ends.Add(p);
                            ends.Add(p21);
                        }
                    }
                }

                return ends;
            }

            return null;
        }

        [System.Xml.Serialization.XmlIgnore]
		public int ReactingCenterStatus
		{
			get
			{
				return GetIntegerProperty(REACTINGCENTERSTATUS);
			}
			set
			{
				SetIntegerProperty(REACTINGCENTERSTATUS, value);
			}
		}
        [System.Xml.Serialization.XmlIgnore]
		public ZeroOrderBondDisplayEnum ZeroOrderBondDisplay
		{
			get
			{
				// A missing value and a stored value that cannot be cast to the enum both read as
				// Empty; the failed cast is only logged to the console.
				ZeroOrderBondDisplayEnum bdis = ZeroOrderBondDisplayEnum.Empty;
				Object tops = this.GetProperty(ZEROORDERBONDDISPLAY);

				try
				{
					if (tops != null)
						bdis = (ZeroOrderBondDisplayEnum)tops;
				}
				catch (Exception)
				{
					if (tops != null)
						Console.WriteLine("Exception in zero order bond display : set to " + tops);
				}

				return bdis;
			}
			set
			{
				// Setting Empty removes the property rather than storing a zero, so HasProperty
				// stays false for bonds without a special display; unchanged values cause no write
				// and no age-up.
				ZeroOrderBondDisplayEnum prevBondDisplay = this.ZeroOrderBondDisplay;
				if (value != prevBondDisplay)
				{
					if (value == ZeroOrderBondDisplayEnum.Empty)
						this.RemoveProperty(ZEROORDERBONDDISPLAY);
					else
					{
						this.SetProperty(ZEROORDERBONDDISPLAY, value);
					}
				}
			}
		}

		/// <summary>Distance between parallel lines in a double or triple bond, in 100ths inch. Not modifiable for reaction arrows.</summary>
		/// <restrictions> Sketch (skc) generally only.</restrictions>
        [System.Xml.Serialization.XmlIgnore]
		public short Spacing
		{
			// Stored in hundredths of an inch; the cast to short discards the upper bits of any
			// stored integer above 32767.
			get
			{
				return (short)GetIntegerProperty(BOND_SPACING);
			}
			set
			{
				SetIntegerProperty(BOND_SPACING, value);
			}
		}

        /// <summary>Gets and sets how far apart the sides of each wedge hash are.</summary>
        /// <value>Spacing in 100ths of an inch.</value>
        /// <restrictions>This property is not settable for reaction arrows.</restrictions>
        [System.Xml.Serialization.XmlIgnore]
        public short HashSpacing
        {
            get
            {
                return (short)GetIntegerProperty(HASH_SPACING);
            }
            set
            {
                SetIntegerProperty(HASH_SPACING, value);
            }
        }
        
        [System.Xml.Serialization.XmlIgnore]
		public BondTopologyEnum Topology
		{
			get
			{
				BondTopologyEnum btop = BondTopologyEnum.Empty;
				// Same tolerant read as the other enum accessors: null or an uncastable value
				// gives Empty, and the setter stores any value, Empty included.
				Object tops = this.GetProperty(TOPOLOGY);

				try
				{
					if (tops != null)
						btop = (BondTopologyEnum)tops;
				}
				catch (Exception)
				{
					if (tops != null)
						Console.WriteLine("Exception in topology : set to " + tops);
				}

				return btop;
			}
			set
			{
				this.SetProperty(TOPOLOGY, value);
			}
		}

        [System.Xml.Serialization.XmlIgnore]
		public BondReactionTopologyEnum Rxn_Topology
		{
			get
			{
				BondReactionTopologyEnum rtop = BondReactionTopologyEnum.Empty;
				Object tops = this.GetProperty(RXN_TOPOLOGY);

				try
				{
					if (tops != null)
						rtop = (BondReactionTopologyEnum)tops;
				}
				catch (Exception)
				{
					Console.WriteLine("Exception rxn topology is "+ tops);
				}

				return rtop;
			}
			set
			{
				this.SetProperty(RXN_TOPOLOGY, value);
			}
		}
        /// <summary>
        /// The order is the main chemistry property; changes made here are checked against
        /// zero-order display, stereo care and sgroup bookkeeping.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
		public BondTypeEnum Order
		{
			get
			{
				BondTypeEnum bondtype = BondTypeEnum.Empty;
				Object ototype = this.GetProperty(ORDER);

				try
				{
					if (ototype != null)
					{
						bondtype = (BondTypeEnum)ototype;
						// Reading can modify the bond: a stored Empty is removed so it no longer
						// counts as present for HasProperty or serialization.
						if (bondtype == BondTypeEnum.Empty)
							this.RemoveProperty(ORDER);
					}
				}
				catch (Exception)
				{
					Console.WriteLine("Exception order is "+ ototype);
				}

				return bondtype;
			}
			set
			{
				// Nothing happens when the value is unchanged, so repeating the same order does
				// not age up the atoms or flag sgroups.
				BondTypeEnum bondtype = this.Order;
				if (value != bondtype)
				{
					// Zero-order display only has meaning for coordination and hydrogen bonds, so
					// it is cleared when the order moves away from either of those.
					if (bondtype == BondTypeEnum.COORDINATION_BOND)
					{
						this.RemoveProperty(ZEROORDERBONDDISPLAY);
					}
					else if (bondtype == BondTypeEnum.HYDROGEN_BOND)
						this.RemoveProperty(ZEROORDERBONDDISPLAY);

					// The write goes through the overridden SetProperty, which can silently ignore
					// it for bonds inside contracted abbreviations or multiple groups; the sgroup
					// flags below are still set in that case.
					if (value == BondTypeEnum.Empty)
						this.RemoveProperty(ORDER);
					else
					{
						this.SetProperty(ORDER, value);
						// Stereo care only applies to double bonds, so it is removed for every
						// other non-empty order.
						if (value != BondTypeEnum.DOUBLE && this.Stereo_Care)
							this.RemoveProperty(STEREO_CARE);
					}
					// A bond inside a sequence group flags itself; otherwise each end atom that
					// belongs to one is flagged, so the owning group notices the change.
					if (this.GetSequenceParent() != null)
					{
						this.sgroupchanged = true;
					}
					else if (this.AtomCount > 0)
					{
						foreach (Atom atom1 in this.Atoms)
						{
							if (atom1.GetSequenceParent() != null)
							{
								atom1.sgroupchanged = true;
							}
						}
					}

				}
			}
		}

        [System.Xml.Serialization.XmlIgnore]
		public int Rxn_Order
		{
			get
			{
				return GetIntegerProperty(RXN_ORDER);
			}
			set
			{
				SetIntegerProperty(RXN_ORDER, value);
			}
		}
        [System.Xml.Serialization.XmlIgnore]
		public int Rxn_Aromatic
		{
			get
			{
				return GetIntegerProperty(RXN_AROMATIC);
			}
			set
			{
				SetIntegerProperty(RXN_AROMATIC, value);
			}
		}
        [System.Xml.Serialization.XmlIgnore]
		public StereoBondTypeEnum Stereo
		{
			get
			{
				StereoBondTypeEnum bstype = StereoBondTypeEnum.Empty;
				Object stype = this.GetProperty(STEREO);

				try
				{
					if (stype != null)
					{
						bstype = (StereoBondTypeEnum)stype;
						// As with Order, reading a stored Empty removes the property, and the
						// overridden RemoveProperty then takes non-stereocenter atoms out of their
						// stereogroups.
						if (bstype == StereoBondTypeEnum.Empty)
							this.RemoveProperty(STEREO);
					}
				}
				catch (Exception)
				{
					if (stype != null)
						Console.WriteLine("Exception in stereo : set to " + stype);
				}

				return bstype;
			}
			set
			{
				// Unchanged values do nothing; Empty goes through RemoveProperty so the
				// stereogroup cleanup runs, and other values go through the guarded SetProperty.
				StereoBondTypeEnum bstype = this.Stereo;
				if (value != bstype)
				{
					if (value == StereoBondTypeEnum.Empty)
						this.RemoveProperty(STEREO);
					else
					{
						this.SetProperty(STEREO, value);
					}
					if (this.GetSequenceParent() != null)
					{
						this.sgroupchanged = true;
					}
					else if (this.AtomCount > 0)
					{
						foreach (Atom atom1 in this.Atoms)
						{
							if (atom1.GetSequenceParent() != null)
							{
								atom1.sgroupchanged = true;
							}
						}
					}
				}
			}
		}
		#region MultiEndPoints
        [System.Xml.Serialization.XmlIgnore]
		public MultiEndPointsEnum MultiEndPoints
		{
			get
			{
				MultiEndPointsEnum bstype = MultiEndPointsEnum.Empty;
				// Multi-endpoint style of the bond; any stored value that cannot be cast to the
				// enum reads as Empty.
				Object stype = this.GetProperty(MULTIENDPOINTS);

				try
				{
					if (stype != null)
						bstype = (MultiEndPointsEnum)stype;
				}
				catch (Exception)
				{
					if (stype != null)
						Console.WriteLine("Exception in MultiEndPoints : set to " + stype);
				}

				return bstype;
			}
			set
			{
				this.SetProperty(MULTIENDPOINTS, value);
			}
		}
#endregion
        [System.Xml.Serialization.XmlIgnore]
		public bool AltStereoDisplay
		{
			get
			{
				return GetBooleanProperty(ALT_STEREO_DISPLAY);
			}
			set
			{
				SetBooleanProperty(ALT_STEREO_DISPLAY, value);
			}
		}
        /// <summary>
        /// Cleared automatically by the Order setter whenever the order becomes anything but
        /// double.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
		public bool Stereo_Care
		{
			get
			{
				return GetBooleanProperty(STEREO_CARE);
			}
			set
			{
				SetBooleanProperty(STEREO_CARE, value);
			}
		}
        [System.Xml.Serialization.XmlIgnore]
		public bool DrawLabelFlag
		{
			get
			{
				return GetBooleanProperty(DRAWLABELFLAG);
			}
			set
			{
				SetBooleanProperty(DRAWLABELFLAG, value);
			}
		}
        [System.Xml.Serialization.XmlIgnore]
		public bool Rgroup_Second_Attach_Flag
		{
			get
			{
				return GetBooleanProperty(RGROUP_SECOND_ATTACH_FLAG);
			}
			set
			{
				SetBooleanProperty(RGROUP_SECOND_ATTACH_FLAG, value);
			}
		}
        /// <summary>Gets/Sets a enum <c>RingBondTypeEnum</c> property of this bond- values are
		/// RingBondTypeEnum.MARKUSH, RingBondTypeEnum.INORGANIC</summary>
        [System.Xml.Serialization.XmlIgnore]
		public RingBondTypeEnum Ring_Bond_Type
		{
			get
			{
				RingBondTypeEnum rtype = RingBondTypeEnum.Empty;
				// Assigned automatically by AddChild when the bond links a ring atom to another
				// atom; SetProperty lets this key through even for bonds in contracted
				// abbreviations.
				Object otype = this.GetProperty(RING_BOND_TYPE);

				try
				{
					if (otype != null)
						rtype = (RingBondTypeEnum)otype;
				}
				catch (Exception)
				{
					if (otype != null)
						Console.WriteLine("Exception in RingBondTypeEnum: set to " + otype);
				}

				return rtype;
			}
			set
			{
				this.SetProperty(RING_BOND_TYPE, value);
			}
		}
        [System.Xml.Serialization.XmlIgnore]
		public DoubleBondPlacementEnum Double_Placement
		{
			get
			{
				// Cleared by CycleBondOrder; Write stores it as a byte, so values must fit 0 to
				// 255.
				DoubleBondPlacementEnum rtype = DoubleBondPlacementEnum.Empty;
				Object otype = this.GetProperty(DOUBLE_PLACEMENT);

				try
				{
					if (otype != null)
						rtype = (DoubleBondPlacementEnum)otype;
				}
				catch (Exception)
				{
					if (otype != null)
						Console.WriteLine("Exception in DoubleBondPlacementEnum: set to " + otype);
				}

				return rtype;
			}
			set
			{
				this.SetProperty(DOUBLE_PLACEMENT, value);
			}
		}
        [System.Xml.Serialization.XmlIgnore]
		public bool Alternate_Double
		{
			get
			{
				return GetBooleanProperty(ALTERNATE_DOUBLE);
			}
			set
			{
				SetBooleanProperty(ALTERNATE_DOUBLE, value);
			}
		}
		#endregion
        #region ATTACHMENT_POINT
        /// <summary>Indicates that this bond is an attach point and should not be
        /// considered a bond, but instead as an atomic value</summary>
        /// <restrictions>This value only has meaning on aromatic ring bonds.
        /// Primarily used for Markush drawing</restrictions>
        [System.Xml.Serialization.XmlIgnore]
        public bool AttachmentPoint
        {
            get { return _attachmentPoint; }
            // Keeps the flag on at most one bond per molecule: turning it on clears the first
            // other bond found with the flag set and then stops looking.
            set 
            {
                _attachmentPoint = value;

                // Turning the flag off touches no other bond, and a bond without a Molecule parent
                // skips the search entirely.
                if (value)
                {
                    Molecule mol = (Molecule)GetParent(Molecule.OTYPE);
                    ArrayList bonds = (mol != null) ? mol.GetChildrenOfType(Bond.OTYPE) : null;

                    if (bonds != null)
                    {
                        foreach (Bond b in bonds)
                        {
                            if (b.AttachmentPoint && !this.Equals(b))
                            { 
                                // The recursive call sets false, so it does not start another
                                // search.
                                b.AttachmentPoint = false;
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        public Bond()
			: base(OTYPE)
		{
		}
        
        /// <summary>
        /// Creates a bond with no atoms; a stereo value of Empty is not written, so no STEREO
        /// property is created for it.
        /// </summary>
        public Bond(Bond.BondTypeEnum bondOrder, Bond.StereoBondTypeEnum bondStereo)
			: this()
		{			
            this.Order = bondOrder;
            if (bondStereo != Bond.StereoBondTypeEnum.Empty)
                this.Stereo = bondStereo;
		}
		
        public Bond(Atom atom1, Atom atom2, Bond.BondTypeEnum bondOrder, IUndoableEditListener manager)
			: this(atom1, atom2, bondOrder, StereoBondTypeEnum.Empty, manager)
		{
		}
		
        /// <summary>
        /// Builds the bond, attaches the undo listener if one is given, then adds the two atoms as
        /// children and ages them up so they re-evaluate their state.
        /// </summary>
        public Bond(Atom atom1, Atom atom2, BondTypeEnum bondOrder, StereoBondTypeEnum stereo, IUndoableEditListener manager)
			: this(bondOrder, stereo)
		{
            if (manager != null)
                this.UndoableEditListener = manager;

			// Adding atoms goes through the overridden AddChild, which can set Ring_Bond_Type and,
			// with onFlyFragmentRingUpdate on, merge fragments and recompute rings once the second
			// atom arrives.
			this.AddChild(atom1);
			this.AddChild(atom2);
			atom1.AgeUp();
			atom2.AgeUp();
		}

		/// <summary>
		/// Copies properties and the attachment flag but no children, so the clone has no atoms
		/// until some are added.
		/// </summary>
		public override object Clone()
		{
			Bond newBond = new Bond();
			newBond.CopyProperties(this);	
			return newBond;
		}

        /// <summary>
        /// Copies from the argument into this bond; any argument that is not a Bond copies nothing
        /// at all, base properties included.
        /// </summary>
        public override void CopyProperties(Node newObj)
        {
            Bond otherBond = newObj as Bond;
            if (otherBond == null)
                return;

            // The attachment flag is a field rather than a property, so it has to be copied
            // separately; when the flag is on and this bond has a Molecule parent, setting it
            // clears it on another bond of that molecule.
            AttachmentPoint = otherBond.AttachmentPoint;

            base.CopyProperties(newObj);
        }
        /// <summary>
        /// Rebuilds the array of atom children that GetAtom reads first; called after every atom is
        /// added, removed or swapped so indices match the child order.
        /// </summary>
        public override bool ResetCache()
        {
            ArrayList newList = this.GetChildrenOfType(Atom.OTYPE);
            if (newList != null)
            {
                int ct = newList.Count;
                fastAtomList = new Atom[ct];
                for (int i = 0; i < ct; i++)
                {
                    fastAtomList[i] = (Atom)newList[i];
                }
            }
            else
                fastAtomList = null;

            return true;
        }
        /// <summary>
        /// Returns the i-th atom child or null when i is out of range, preferring the cached array
        /// and falling back to a fresh child list.
        /// </summary>
        public override Atom GetAtom(int i)
        {
            Atom a = null;
            if (fastAtomList != null)
            {
                // A cache with fewer than two atoms is discarded, so bonds that are still being
                // built always read their current children.
                if (fastAtomList.Length < 2)
                    fastAtomList = null;
            }

            if (fastAtomList != null && fastAtomList.Length > i)
                a = fastAtomList[i];
            else
            {
                ArrayList newList = this.GetChildrenOfType(Atom.OTYPE);
                if (newList != null && newList.Count > i)
                    a = (Atom)newList[i];
            }

            return a;
        }
		
		/// <summary>
		/// Returns the first ring this bond belongs to that is not the given one; null if it is in
		/// no ring or only in that ring.
		/// </summary>
		public Ring GetOtherRing(Ring ring)
		{
			ArrayList rings = GetParentsOfType(Ring.OTYPE);
			int ct = rings != null ? rings.Count : 0;
			if (ct == 0)
				return null;

			for (int i = 0; i < ct; i++)
			{
				if (rings[i] != ring)
					return (Ring)rings[i];
			}

			return null;
		}
		
        /// <summary>
        /// Returns the end opposite a, or null when either end is missing; when a is neither end,
        /// the first atom comes back.
        /// </summary>
        public Atom GetOtherAtom(Atom a)
        {
            Atom other = null;
            Atom a1 = GetAtom(0);
            Atom a2 = GetAtom(1);

            if (a1 != null && a2 != null)
            {
                other = (a1 == a) ? a2 : a1;
            }

            return other;
        }

		#region MidPoint
        /// <summary>Gets the x-y coordinates of the center of the bond</summary>
        /// <value>Point with x-y coordinates of the center.</value>
        public Point3d MidPoint()
        {
            // Both atoms must exist here; only CenterPoint checks for missing ones.
            Atom a1 = this.GetAtom(0);
            Atom a2 = this.GetAtom(1);

            // In a contracted superatom group an atom is drawn at its group's DataCoord, so the
            // midpoint is taken between the displayed positions rather than the stored ones.
            if (this.GetContractedSuperParent() == null)
                return Point3d.Mid(a1.Xyz, a2.Xyz);

            Sgroup sg1 = a1.GetContractedSuperParent();
            Sgroup sg2 = a2.GetContractedSuperParent();

            Point3d pt1 = a1.Xyz;
            Point3d pt2 = a2.Xyz;

            if (sg1 != null) pt1 = sg1.DataCoord;
            if (sg2 != null) pt2 = sg2.DataCoord;

            return Point3d.Mid(pt1, pt2); 
        }
		#endregion

        /// <summary>Gets the x-y-z coordinates of the center of the bond, or null when an atom is missing.</summary>
        public Point3d CenterPoint
        {
            // Unlike MidPoint this averages all three coordinates and ignores contracted groups,
            // so the two can differ for bonds inside abbreviations.
            get
            {
                Atom a1 = this.GetAtom(0);
                Atom a2 = this.GetAtom(1);
                if (a1 == null || a2 == null)
                    return null;

                double x = 0.5 * (a1.Xyz.x + a2.Xyz.x);
                double y = 0.5 * (a1.Xyz.y + a2.Xyz.y);
                double z = 0.5 * (a1.Xyz.z + a2.Xyz.z);
                return new Point3d(x, y, z);
            }
        }

		#region Length
        /// <summary>Computes and returns the length of a bond</summary>
        /// <value>Length in points.</value>
		public double Length()
		{
			// Uses only the x and y of the second atom, so the result is the length projected on
			// the drawing plane; 0 when an atom is missing.
			Atom a1 = null;
			Atom a2 = null;
			a1 = this.GetAtom(0);
			a2 = this.GetAtom(1);

			if (a1 != null && a2 != null)
			{
				return a1.Xyz.Distance(a2.Xyz.x, a2.Xyz.y);
			}
			else
				return 0;
		}
		#endregion

        /// <summary>True if both atoms of the bond lie on the same x-y position.</summary>
        public bool HasZeroLength
        {
            get
            {
                Atom a1 = this.GetAtom(0);
                Atom a2 = this.GetAtom(1);

                if (a1 != null && a2 != null)
                {
                    Point3d p1 = a1.Xyz;
                    Point3d p2 = a2.Xyz;
                    return p1.x == p2.x && p1.y == p2.y;
                }
                return false;
            }
        }

		internal override bool HasQueryFeature
		{
			get
			{
                // Orders above TRIPLE, from AROMATIC (4) through HYDROGEN_BOND (10) and
                // DOUBLE_OR_TRIPLE (23), count as query features.
                if (this.Order > BondTypeEnum.TRIPLE)
		            return true;
                if (HasProperty(TOPOLOGY))
					return true;
				return false;
			}
		}
		/// <summary>Removes a bond from any related SDATA sgroup</summary>
		public void RemoveRelatedSgroup()
		{
			// Walks data sgroups from the end so destroying one does not shift the entries still
			// to visit.
			ArrayList sgroups = GetParentsOfType(Sgroup.OTYPE);
			if (sgroups != null)
			{
				for (int i = sgroups.Count - 1; i >= 0; i--)
				{
					Sgroup sg = (Sgroup)sgroups[i];
					if (sg.GetStringProperty(Sgroup.TYPE).Equals("DAT"))
					{
						sg.RemoveChild(this);
						ArrayList atoms = sg.GetChildrenOfType(Atom.OTYPE);
						ArrayList bonds = sg.GetChildrenOfType(Bond.OTYPE);
						// A data group left with neither atoms nor bonds is destroyed rather than
						// kept empty.
						if ((atoms == null || atoms.Count == 0) && (bonds == null || bonds.Count == 0))
						{
							sg.Destroy();
						}
					}
				}
			}
		}

		/// <summary>
		/// The length key is never stored; it is computed from the atom positions on every read.
		/// </summary>
		public override object GetProperty(NodeProperty propertyName)
		{
			if (propertyName == CALCED_BONDPROP_LENGTH)
			{
				return this.Length();
			}
			return base.GetProperty(propertyName);
		}

		/// <summary>
		/// Losing an atom child always dooms the bond; the counting only decides whether destroying
		/// it may need a fragment split.
		/// </summary>
		public override bool LostWillToLiveAfterLosingChild(Node lostChild)
		{
			bool ans = false; // default : keep living

			// if one parent atom is lost, then test if bond is also bonded to another atom if not, then kill
			if (lostChild.TypeName == Atom.OTYPE)
			{
				ans = true; // when last atom killed : destroy bond as well
				// ct counts the ends still bonded elsewhere, at most one for the lost atom and one
				// per remaining atom, and each inner loop stops at the first other bond.
				int ct = 0;
				ArrayList parentBonds = lostChild.GetParentsOfType(Bond.OTYPE);
				if (parentBonds != null)
				{
					foreach (Bond b in parentBonds)
					{
						if (b != this)
						{
							ct++;
							break;
						}
					}
				}
				foreach (Atom a1 in this.Atoms)
				{
					parentBonds = a1.GetParentsOfType(Bond.OTYPE);
					if (parentBonds != null)
					{
						foreach (Bond b in parentBonds)
						{
							if (b != this)
							{
								ct++;
								break;
							}
						}
					}
				}

				// With fewer than two ends still bonded elsewhere, one side is left as a lone atom
				// and no bonded part is cut off, so MaySplitFragment is skipped for this bond.
				if (ct < 2)
				{
					_localDisableMaySplitFragment = true;
				}
			}
			return ans;
		}
		public override void AddChild(Node child)
		{
			base.AddChild(child);
			// Ring classification waits until the bond has exactly two atoms.
			ArrayList atoms = this.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null && atoms.Count == 2)
			{
				Atom a1 = (Atom)atoms[0];
				Atom a2 = (Atom)atoms[1];

				if (a1.Ring_Atom || a2.Ring_Atom)
				{
					Atom a;
					Atom ai;
					// When both atoms are ring atoms, the first is taken as the ring side.
					if (a1.Ring_Atom)
					{
						a = a2;
						ai = a1;
					}
					else
					{
						a = a1;
						ai = a2;
					}
					// A ring atom marked MultiEndAtom leaves Ring_Bond_Type unchanged; otherwise a
					// transition-metal partner gives INORGANIC and any other partner MARKUSH.
					if (a != null && !ai.MultiEndAtom)
					{
						if (a.IsTransitionMetal())
						{
							Ring_Bond_Type = RingBondTypeEnum.INORGANIC;
						}
						else
						{
							Ring_Bond_Type = RingBondTypeEnum.MARKUSH;
						}
					}
				}
			}

			// Fragments are merged before rings are recomputed, so ring perception runs on the
			// updated fragment layout.
			if (onFlyFragmentRingUpdate)
			{
				if (child.TypeName == Atom.OTYPE)
				{
					ArrayList child_atoms = this.GetChildrenOfType(Atom.OTYPE);
					if (child_atoms != null && child_atoms.Count == 2)
					{
						UpdateFragmentInfo(child_atoms);
						UpdateRingInfo(child_atoms);
					}
				}
			}

			// Only atom children affect the cached atom array; other children such as tags leave
			// it alone.
			if (child is Atom)
			{
				this.ResetCache();
			}
		}
		
		public override void RemoveChild(Node estrangedChild)
		{
			base.RemoveChild(estrangedChild);

			if (estrangedChild is Atom)
			{
				this.ResetCache();
			}
		}

		/// <summary>
		/// Rings are only re-found when both ends have more than one bond; a molecule must be found
		/// through either atom, and then the whole molecule's rings and aromaticity are recomputed.
		/// </summary>
		public void UpdateRingInfo(ArrayList atoms)
		{
			Atom atom1 = (Atom)atoms[0];
			if (atom1.BondCount > 1)
			{
				Atom atom2 = (Atom)atoms[1];
				if (atom2.BondCount>1)
				{
					Molecule mol = (Molecule)atom1.GetParent(Molecule.OTYPE);
					if (mol == null)
						mol = (Molecule)atom2.GetParent(Molecule.OTYPE);
					if (mol != null)
					{
						mol.FindRings();
						mol.MakeRingsAromatic();
					}
				}
			}
		}
        
        /// <summary>
        /// Keeps both atoms and this bond in one fragment: joins the fragment of whichever atom has
        /// one, merges two different fragments, or creates a new one when neither has one; does
        /// nothing outside a molecule.
        /// </summary>
        public void UpdateFragmentInfo(ArrayList atoms)
		{
			Atom atom1 = (Atom)atoms[0];
			Atom atom2 = (Atom)atoms[1];

			Molecule mol = (Molecule)atom1.GetParent(Molecule.OTYPE);
			if (mol == null)
				return;

			Fragment frag1 = (Fragment)atom1.GetParent(Fragment.OTYPE);
			Fragment frag2 = (Fragment)atom2.GetParent(Fragment.OTYPE);

			if (frag1 == null && frag2 != null)
			{
				frag2.AddChild(atom1);
				frag2.AddChild(this);
			}
			else if (frag1 != null && frag2 == null)
			{
				frag1.AddChild(atom2);
				frag1.AddChild(this);
			}
			else if (frag1 != null && frag2 != null)
			{
				// Merging moves every atom and then every bond of the second fragment into the
				// first, iterating backwards because each RemoveChild shrinks the list, and
				// finally destroys the emptied fragment.
				if (frag1 != frag2)
				{
					ArrayList atoms2 = frag2.GetChildrenOfType(Atom.OTYPE);
					for (int i = atoms2.Count - 1; i >= 0; i--)
					{
						Atom atom = (Atom)atoms2[i];
						frag2.RemoveChild(atom);
						frag1.AddChild(atom);
					}
					// The new bond joins frag1 before frag2's bonds are collected, so it is not
					// moved twice.
					frag1.AddChild(this);
					ArrayList bonds2 = frag2.GetChildrenOfType(Bond.OTYPE);
					for (int i = (bonds2 != null ? bonds2.Count : 0) - 1; i >= 0; i--)
					{
						Bond bond = (Bond)bonds2[i];
						frag2.RemoveChild(bond);
						frag1.AddChild(bond);
					}
					frag2.Destroy();
				}
				else
				{
					frag1.AddChild(this);
				}
			}
			else
			{
				// create a new fragment

				Fragment frag = new Fragment();
				// Neither atom had a fragment: the new fragment gets both atoms and this bond
				// before it is attached to the molecule.
				frag.AddChild(atom1);
				frag.AddChild(atom2);
				frag.AddChild(this);

				mol.AddChild(frag);
			}
		}

		/// <summary>
		/// Moving a bond on its own moves nothing, because its position comes from its atoms;
		/// TranslateBondAtoms is the call that moves them.
		/// </summary>
		public override void Translate(double xtrans, double ytrans)
		{
		}
		
        /// <summary>
        /// Moves the two end atoms by the offset, together with the atoms of collapsed superatom
        /// groups and whole sgroups the bond belongs to, so the displayed structure moves as one
        /// piece.
        /// </summary>
        public void TranslateBondAtoms(double xtrans, double ytrans)
		{
            ArrayList sgroups = GetParentsOfType(Sgroup.OTYPE);

            if (sgroups != null && sgroups.Count > 0)
            {
                for (int ct = 0, decided = sgroups.Count; ct < decided; ct++)
                {
                    Sgroup sg = (Sgroup)sgroups[ct];
                    // For a collapsed superatom group every member atom moves, except this bond's
                    // own atoms, which are moved below and would otherwise move twice.
                    if ("SUP".Equals(sg.GetStringProperty(Sgroup.TYPE)) && !sg.ExpandedFlag)
                    {
                        ArrayList atoms = sg.GetChildrenOfType(Atom.OTYPE);
                        if (atoms != null)
                        {
                            for (int i = 0; i < atoms.Count; i++)
                            {
                                Atom a = (Atom)atoms[i];
                                if (a.HasParent(this))
                                    continue;
                                a.Translate(xtrans, ytrans);
                            }
                        }
                    }
                    else if (!"SUP".Equals(sg.Type) && !"DAT".Equals(sg.Type))
                    {
                        // Other groups, except data groups, move as a whole only when they contain
                        // bonds.
                        if (sg.BondCount > 0)
                            sg.Translate(xtrans, ytrans);
                    }
                }
            }
			Atom atom = this.GetAtom(0);
			// A ring atom carries atom children that must move with it; both ends must exist,
			// since neither is checked for null.
			if (atom.Ring_Atom)
			{
				ArrayList atoms = atom.GetChildrenOfType(Atom.OTYPE);
				if (atoms != null)
				{
					for (int ct = 0, count = atoms.Count; ct < count; ct++)
					{
						((Atom)atoms[ct]).Translate(xtrans, ytrans);
					}
				}
			}
			atom.Translate(xtrans, ytrans);

			atom = this.GetAtom(1);
			if (atom.Ring_Atom)
			{
				ArrayList atoms = atom.GetChildrenOfType(Atom.OTYPE);
				if (atoms != null)
				{
					for (int ct = 0, dota = atoms.Count; ct < dota; ct++)
					{
						((Atom)atoms[ct]).Translate(xtrans, ytrans);
					}
				}
			}
			atom.Translate(xtrans, ytrans);
		}

		/// <summary>
		/// Collects every atom reachable from selectedAtom without crossing this bond, with
		/// selectedAtom always last; if this bond lies in a ring the far end is reached too.
		/// </summary>
		public ArrayList GetConnectedPartOfAtoms(Atom selectedAtom)
		{
			ArrayList selectedAtoms = new ArrayList();
			ArrayList bonds = selectedAtom.Bonds;
			if (bonds != null)
			{
				// Only the neighbours reached through other bonds are explored; the search itself
				// is the recursive IncludeSamePartOfAtoms.
				for (int ct = 0, dota = bonds.Count; ct < dota; ct++)
				{
					Bond aBond = (Bond)bonds[ct];
					if (aBond != this)
					{
						IncludeSamePartOfAtoms(aBond.GetOtherAtom(selectedAtom), selectedAtoms);
					}

				}
			}
			// Removing and re-adding moves selectedAtom to the end, whether or not the search
			// found it again through a ring.
			selectedAtoms.Remove(selectedAtom);
			selectedAtoms.Add(selectedAtom);
			return selectedAtoms;
		}

		private ArrayList IncludeSamePartOfAtoms(Atom atom, ArrayList selectedAtoms)
		{
			if (atom != null)
			{
				// An atom already in the list stops the recursion, which keeps rings from looping;
				// the list lookup is linear, so large parts cost quadratic time.
				if (selectedAtoms.IndexOf(atom) < 0)
				{
					selectedAtoms.Add(atom);
					ArrayList bonds = atom.Bonds;
					if (bonds != null)
					{
						for (int ct = 0, dota = bonds.Count; ct < dota; ct++)
						{
							Bond aBond = (Bond)bonds[ct];
							if (aBond != this)
							{
								IncludeSamePartOfAtoms(aBond.GetOtherAtom(atom), selectedAtoms);
							}
						}
					}
				}
			}
			return selectedAtoms;
		}

		public override void Destroy()
		{
			Destroy(true);
		}

		/// <summary>
		/// Destroys the bond, and when callSplitFrag is true and both atoms are still present,
		/// checks whether its fragment must be split.
		/// </summary>
		public void Destroy(bool callSplitFrag)
		{
			DestroyImpl();

			// The fragment is looked up before base.Destroy runs, while the bond is still attached
			// to it.
			Fragment frag = (Fragment)GetParent(Fragment.OTYPE);

			// Both operands of the single & are evaluated, with no side effects from either.
			if (this.AtomCount == 2 & callSplitFrag)
			{
				base.Destroy();
				MaySplitFragment(frag);
			}
			else
			{
				base.Destroy();
			}
		}

		private void DestroyImpl()
		{
			ArrayList atoms = this.GetChildrenOfType(Atom.OTYPE);
			// Only UP and DOWN wedges count here; their atoms that are no longer stereocenters
			// leave their stereogroups.
			if (this.IsStereoBond() && atoms != null)
			{
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = (Atom)atoms[i];
					if ((atom != null) && !atom.IsStereoCenter())
						atom.RemoveFromStereogroup();
				}
			}


			if (atoms != null)
			{
				foreach (Atom atom in atoms)
				{
					atom.AgeUp();
				}
			}
			// Tag children are destroyed from the end of the list so removals do not skip entries.
			ArrayList tags = GetChildrenOfType(TagData.OTYPE);
			if (tags != null)
			{
				for (int i = tags.Count - 1; i >= 0; i--)
				{
					TagData tagdata = (TagData)tags[i];
					if (tagdata != null)
						tagdata.Destroy();
				}
			}
		}

		/// <summary>
		/// Flood-fills connectivity: gives every bond reachable from bonds[n], other than this one,
		/// the label fragmentCount, following shared atoms; a label of 0 or less means not yet
		/// visited.
		/// </summary>
		private void MarkBonds(ArrayList bonds, int[] fragmentIndex, int fragmentCount, int n)
		{
			Bond abond = (Bond)bonds[n];
			// scan chidren
			ArrayList atoms = abond.GetChildrenOfType(Atom.OTYPE);
			if (atoms != null)
			{
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = (Atom)atoms[i];
					ArrayList bonds2 = atom.Bonds;
					// Ring atoms hold their bonds as children, so their child bonds are followed
					// instead of atom.Bonds.
					if (atom.Ring_Atom)
					{
						bonds2 = atom.GetChildrenOfType(Bond.OTYPE);
					}
					if (bonds2 != null)
					{
						for (int j = 0; j < bonds2.Count; j++)
						{
							Bond bond = (Bond)bonds2[j];
							if (bond != this)
							{
								int index = bonds.IndexOf(bond);
								// Bonds outside the fragment's list (index -1) and already
								// labelled bonds are skipped, which ends the recursion.
								if (index != -1 && fragmentIndex[index] <= 0)
								{
									fragmentIndex[index] = fragmentCount;
									MarkBonds(bonds, fragmentIndex, fragmentCount, index);
								}
							}
						}
					}
				}
			}
			// scan parent
			atoms = abond.GetParentsOfType(Atom.OTYPE);
			// Atoms that hold this bond as their child are ring atoms; their ordinary bonds are
			// followed as well, so ring containers link their sides.
			if (atoms != null)
			{
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = (Atom)atoms[i];
					if (atom.Ring_Atom)
					{
						ArrayList bonds2 = atom.Bonds;
						if (bonds2 != null)
						{
							for (int j = 0; j < bonds2.Count; j++)
							{
								Bond bond = (Bond)bonds2[j];
								if (bond != this)
								{
									int index = bonds.IndexOf(bond);
									if (index != -1 && fragmentIndex[index] <= 0)
									{
										fragmentIndex[index] = fragmentCount;
										MarkBonds(bonds, fragmentIndex, fragmentCount, index);
									}
								}
							}
						}
					}
				}
			}
		}

        /// <summary>
        /// Write-only global switch; unlike the per-bond flag set in LostWillToLiveAfterLosingChild
        /// it affects every bond.
        /// </summary>
        public static bool DisableMaySplitFragment
        {
            set
            {
                _disableMaySplitFragment = value;
            }
        }

		/// <summary>
		/// Splits the fragment into one fragment per connected group of bonds once this bond is
		/// gone; the first group stays in the original fragment and every later one moves to a new
		/// fragment with the same parents.
		/// </summary>
		internal void MaySplitFragment(Fragment fragment)
		{
			if (_localDisableMaySplitFragment || _disableMaySplitFragment)
				return;

			// Splitting is only possible when every end still has another bond; if any end has
			// none, the method returns before labelling.
			int ct = 0;
			if (this.Atoms != null && this.AtomCount > 1)
			{
				foreach (Atom atom in this.Atoms)
				{
					ArrayList bndList = atom.GetParentsOfType(Bond.OTYPE);
					if (bndList != null)
					{
						foreach (Bond b in bndList)
						{
							if (b != this)
							{
								ct++;
								break;
							}
						}
					}
				}
				if (ct < this.AtomCount)
					return;
			}

			if (fragment != null)
			{
				// A fragment detached from any molecule is left alone.
				if ((Molecule)fragment.GetParent(Molecule.OTYPE) == null)
					return;

				ArrayList bonds = fragment.GetChildrenOfType(Bond.OTYPE);

				if (bonds != null)
				{
					// mark bonds for new fragment
					int[] fragmentIndex = new int[bonds.Count];
					// Each unlabelled bond starts a new label and floods it: bonds A-B, B-C and
					// D-E give labels 1, 1, 2, so fragmentCount ends at 2.
					int fragmentCount = 0;
					for (int i = 0; i < bonds.Count; i++)
					{
						if (fragmentIndex[i] <= 0)
						{
							fragmentIndex[i] = ++fragmentCount;
							this.MarkBonds(bonds, fragmentIndex, fragmentCount, i);
						}
					}
					// split
					if (fragmentCount > 1)
					{
						// The bonds are copied to an array because moving them changes the
						// fragment's child list while the labels still refer to the original
						// positions.
						Bond[] tempBond = new Bond[bonds.Count];
						bonds.CopyTo(tempBond);
						// Labels are peeled off from the highest down to 2: with labels 1,1,2,2,3
						// the bond with label 3 moves first, then the two with label 2, and label
						// 1 stays behind.
						while (fragmentCount > 1)
						{
							Fragment newFragment = new Fragment();
							// The new fragment is added as a child of every parent the original
							// has, so it joins the same molecule and any containing groups.
							ArrayList parentsTypes = fragment.ParentsTypes;
							if (parentsTypes != null)
							{
								foreach (NodeProperty type in parentsTypes)
								{
									ArrayList parents = fragment.GetParentsOfType(type);
									if (parents != null)
									{
										foreach (Node parent in parents)
										{
											parent.AddChild(newFragment);
										}
									}
								}
							}
							for (int i = 0; i < fragmentIndex.Length; i++)
							{
								if (fragmentIndex[i] == fragmentCount)
								{
									ArrayList atoms = tempBond[i].Atoms;
									if (atoms != null)
									{
										for (int j = 0; j < atoms.Count; j++)
										{
											Atom atom = (Atom)atoms[j];
											// An atom shared by several bonds of the group moves
											// only once; its text label and configuration label
											// parents move with it.
											if (fragment.HasChild(atom))
											{
												newFragment.AddChild(atom);
												fragment.RemoveChild(atom);
												if (atom.GetParent(ChemText.OTYPE) != null)
												{
													ChemText chemText = atom.GetParent(ChemText.OTYPE) as ChemText;
													newFragment.AddChild(chemText);
													fragment.RemoveChild(chemText);
												}
												if (atom.GetParent(ConfigLabel.OTYPE) != null)
												{
													ConfigLabel configLabel = atom.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
													newFragment.AddChild(configLabel);
													fragment.RemoveChild(configLabel);
												}
											}
										}
									}
									// move bond and tags
									newFragment.AddChild(tempBond[i]);
									// The bond and its configuration label leave the original
									// fragment together.
									fragment.RemoveChild(tempBond[i]);
									if (tempBond[i].GetParent(ConfigLabel.OTYPE) != null)
									{
										ConfigLabel configLabel = tempBond[i].GetParent(ConfigLabel.OTYPE) as ConfigLabel;
										newFragment.AddChild(configLabel);
										fragment.RemoveChild(configLabel);
									}
								}
							}
							// A fragment split out of an Rgroup gets its own attachment points for
							// each Rgroup parent.
							ArrayList parentsRgroups = newFragment.GetParentsOfType(Rgroup.OTYPE);
							if (parentsRgroups != null)
							{
								foreach (Rgroup parent in parentsRgroups)
								{
									Rgroup.AddAttachmentPointsToFrag(newFragment, parent.AttachmentCount, null);
								}
							}
							// finish split
							newFragment.CleanSuperSgroup(fragment);
							// CleanSuperSgroup has already run on the new fragment against the
							// original one above; the count then drops to the next label.
							fragmentCount--;
						}
					}
				}

				// With a stereo flag present, stereo is rebuilt and the flag relocated, whether or
				// not a split took place.
				StereoFlag stereoFlag = fragment.StereoFlag;
				if (stereoFlag != null)
				{
					fragment.RebuildStereo();
					stereoFlag.Relocate();
				}
			}
		}
		
        /// <summary>
        /// EITHER, DOUBLE_EITHER and SPECIAL are not counted as stereo bonds here.
        /// </summary>
        public bool IsStereoBond()
		{
			StereoBondTypeEnum style = this.Stereo;
			return (style == Bond.StereoBondTypeEnum.UP) || (style == Bond.StereoBondTypeEnum.DOWN);
		}
		
        /// <summary>
        /// True when the bond belongs to a superatom group and touches one of that group's
        /// attachment atoms whose leaving-group polarity is anything but Cross.
        /// </summary>
        public bool IsSequenceBond()
		{
			ArrayList sgroups = GetParentsOfType(Sgroup.OTYPE);
			if (sgroups != null)
			{
				foreach (Sgroup sg in sgroups)
				{
					if ("SUP".Equals(sg.Type))
					{
						ArrayList aps = sg.GetChildrenOfType(AttachmentPointSgroup.OTYPE);
						if (aps != null)
						{
							foreach (AttachmentPointSgroup ap in aps)
							{
								if (this.HasChild(ap.AttachmentAtom))
								{
									AttachmentPointSgroup.LeavingGroupPolarityEnum polar = ap.LeavingGroupPolarity;
                                    if (!polar.Equals(AttachmentPointSgroup.LeavingGroupPolarityEnum.Cross))
								        return true;							
								}
							}
						}
					}
				}
			}
			return false;
		}

		public override void RemoveProperty(NodeProperty propertyName)
		{
			base.RemoveProperty(propertyName);
			// Clearing stereo makes atoms that are no longer stereocenters leave their
			// stereogroups, and every atom is aged up; other properties just go to the base.
			if (propertyName == STEREO)
			{
				ArrayList atoms = this.GetChildrenOfType(Atom.OTYPE);
				if (atoms != null)
				{
					for (int i = 0; i < atoms.Count; i++)
					{
						Atom atom = (Atom)atoms[i];
						if ((atom != null) && !atom.IsStereoCenter())
							atom.RemoveFromStereogroup();
						atom.AgeUp();
					}
				}
			}
		}

		public override void SetProperty(NodeProperty propertyName, object newPropertyValue)
		{
			// Colour, width, ring-bond type, alternate stereo display and change notifications
			// pass even in the cases blocked below, so display updates still apply there.
			if (propertyName != Node.PROP_PROPERTIES_CHANGED
					&& propertyName != RING_BOND_TYPE
					&& propertyName != PEN_COLOR
					&& propertyName != FILL_COLOR
					&& propertyName != PEN_WIDTH
					&& propertyName != COLOR		// not abort when lasso feedback color changes
					&& propertyName != ALT_STEREO_DISPLAY // not abort drawing alt stereo
				)
			{
				// A bond inside a contracted abbreviation, other than a connecting bond, ignores
				// chemistry edits unless ForcePropertyChange is set.
				if (CALSARIX.Draw.Chemistry.Sgroup.BondInContractedAbbrev(this) && !CALSARIX.Draw.Chemistry.Sgroup.IsConnectingBond(this)
						&& !ForcePropertyChange)
				{
					return;
				}

				// Bonds inside multiple groups ignore such edits too.
				if (HasMultGroupParent())
				{
					return;
				}


				// Only non-transient changes mark the bond as changed for its groups.
				if (!propertyName.IsTransient)
				{
					sgroupchanged = true;
				}
			}

			// Atoms are aged up before the value is stored, for every property that gets this far.
			ArrayList atoms = this.Atoms;
			if (atoms != null)
			{
				foreach (Atom atom in atoms)
				{
					atom.AgeUp();
				}
			}
			base.SetProperty(propertyName, newPropertyValue);
		}

		/// <summary>
		/// Integer writes get extra guards for ORDER, then the multiple-group guard, then a
		/// stereogroup check on both atoms, whatever the property.
		/// </summary>
		public override void SetIntegerProperty(NodeProperty propertyName, int propertyVal)
		{
			if (this.GetChildrenOfType(Atom.OTYPE) != null && propertyName.Equals(ORDER))
			{
                Atom a1 = this.GetAtom(0);
                Atom a2 = this.GetAtom(1);
                // An order written as an integer on a bond touching a ring atom is ignored; the &&
                // binds tighter than ||, so each side is null-checked on its own.
                if (a1 != null && a1.Ring_Atom || a2 != null && a2.Ring_Atom)
                {
					// inside ring, do not change order
					return;
				}

				// An order above 1 is also refused when the bond hangs under a ring atom whose own
				// parent bond is drawn as INORGANIC.
				if (propertyVal > 1 && this.GetChildrenOfType(Atom.OTYPE) != null)
				{
					Atom a = (Atom)this.GetParent(Atom.OTYPE);
					if (a != null && a.Ring_Atom)
					{
						Bond ab = (Bond)a.GetParent(Bond.OTYPE);
						if (ab != null && ab.Ring_Bond_Type == RingBondTypeEnum.INORGANIC)
						{
							// not change order
							return;
						}
					}
				}
			}

			if (HasMultGroupParent())
			{
                return;
            }
			base.SetIntegerProperty(propertyName, propertyVal);
			// we need to check the stereo bond status
			ArrayList atoms = this.GetChildrenOfType(Atom.OTYPE);
			// Changing any integer property can remove a stereocenter, so atoms that can no longer
			// be one leave their stereogroup.
			if (atoms != null)
			{
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = (Atom)atoms[i];
					if ((atom != null) && !atom.IsPossibleStereoCenter())
						atom.RemoveFromStereogroup();
				}
			}
		}

        /// <summary>
        /// Cycles single, double, triple and back to single; every other order, including aromatic
        /// or query orders, becomes single.
        /// </summary>
        public void CycleBondOrder()
        {
            if(this.Order == BondTypeEnum.SINGLE)
			    this.Order = BondTypeEnum.DOUBLE;
            else if(this.Order == BondTypeEnum.DOUBLE)
			    this.Order = BondTypeEnum.TRIPLE;
            else if(this.Order == BondTypeEnum.TRIPLE)
			    this.Order = BondTypeEnum.SINGLE;
            else
                this.Order = BondTypeEnum.SINGLE;

            // Placement is dropped after every cycle because the old offset side need not suit the
            // new order.
            this.RemoveProperty(DOUBLE_PLACEMENT);
        }
		
        /// <summary>
        /// Exchanges the bond's two atoms and returns whether it did; with bCheckBondCount the swap
        /// only happens when it puts the atom with fewer bonds first, or, at equal counts, when
        /// only the second atom could become a stereocenter once a stereo bond is added.
        /// </summary>
        public bool Swap(bool bStereoSwap, bool bCheckBondCount)
		{
			bool swapped = false;
			//if we switch a1 and a2,
			//we can keep the old a1 and a2 bond information

			//Note:  If bCheckBondCount is false, then we don't care about the bond count of the atoms

			Atom a1 = this.GetAtom(0);
			Atom a2 = this.GetAtom(1);
			if (a1 != null && a2 != null)
			{
				bool toSwap = true;
				if (bCheckBondCount)
				{
					// Counts 3 and 2 give a swap; 2 and 3 or 2 and 2 do not, unless the
					// stereocenter test favours the second atom.
					toSwap = a2.BondCount > a1.BondCount;
					if (a2.BondCount == a1.BondCount &&
						!a1.IsPossibleStereoCenterWhenStereoBondAdded() && a2.IsPossibleStereoCenterWhenStereoBondAdded())
					{
						toSwap = true;
					}
				}
				if (toSwap)
				{
					// A placeholder atom takes a1's slot first so the bond never holds the same
					// atom twice during the exchange.
					Atom temp = new Atom(a1.ParentMoleculePTableHolder);
					this.ReplaceChild(a1, temp);
					this.ReplaceChild(a2, a1);
					this.ReplaceChild(temp, a2);
					if (bStereoSwap)
					{
						a1.StereoCenterChanged(a2);
					}
					// Child order changed, so the cached atom array is rebuilt for GetAtom.
					this.ResetCache();
					swapped = true;
				}
			}

			return swapped;
		}

		#region Write
		/// <summary>
		/// Writes the bond record for a sketch file; atoms are written as their indices in al, and
		/// many fields are written only when they differ from the default or fall back to the
		/// molecule's drawing settings.
		/// </summary>
		public override void Write(SkcWriter w, ArrayList al)
		{
            Molecule mol = (Molecule)this.GetParent(Molecule.OTYPE);

            w.WriteObjectProperty(SkcWriter.SkObjectsType.bond);
			base.Write(w, al);

            // Without its own pen width the bond takes the molecule's line thickness in tenths:
            // 0.5 becomes 5. Convert.ToByte rounds and throws OverflowException above 255, so the
            // thickness must stay at or below 25.5.
            if (this.PenWidth<=0)
                //bond width
                if(mol!=null && mol.BondLineThickness>0)
				    w.WriteByteProperty(SkcWriter.SkPropertiesType.Pen_width, 
					    Convert.ToByte(mol.BondLineThickness * 10));

			short atom1, atom2;
            // An atom missing from al gives index -1.
            atom1 = (short)al.IndexOf(this.GetAtom(0));
            atom2 = (short)al.IndexOf(this.GetAtom(1));
			w.WritePropertyList(SkcWriter.SkPropertiesType.Bond_atoms, atom1, atom2);

			if (this.Stereo != StereoBondTypeEnum.Empty)
				w.WriteProperty(SkcWriter.SkPropertiesType.Bond_stereo_type,
					this.Stereo);
			// SINGLE is not written; every other order is.
			if (this.Order != BondTypeEnum.SINGLE)
				w.WriteProperty(SkcWriter.SkPropertiesType.Bond_type,
					this.Order);

			if ((this.Order == BondTypeEnum.COORDINATION_BOND) ||
			    (this.Order == BondTypeEnum.HYDROGEN_BOND))
            {
				if (this.ZeroOrderBondDisplay != ZeroOrderBondDisplayEnum.Empty)
					w.WriteProperty(SkcWriter.SkPropertiesType.Bond_zero_order_display,
									this.ZeroOrderBondDisplay);
            }

			if (this.Topology != BondTopologyEnum.Empty)
				w.WriteProperty(SkcWriter.SkPropertiesType.Bond_qtopo,
					this.Topology);
			// The editor's -1 for not-a-center is written as RXN_NOT_CENTER_SK (15); other
			// non-zero codes pass through unchanged.
			if (this.ReactingCenterStatus != 0)
				w.WriteProperty(SkcWriter.SkPropertiesType.Bond_rxncenter,
					(this.ReactingCenterStatus == -1 ? RXN_NOT_CENTER_SK :
					this.ReactingCenterStatus));
			if (this.Stereo_Care)
				w.WriteProperty(SkcWriter.SkPropertiesType.Bond_stereo_care);

			if (this.Double_Placement != DoubleBondPlacementEnum.Empty)
				w.WriteByteProperty(SkcWriter.SkPropertiesType.Bond_dbl_side,
					(byte)this.Double_Placement);

			// The crossed flag is written only for plain single, double or triple bonds without
			// stereo.
			if (this.Order == BondTypeEnum.SINGLE || this.Order == BondTypeEnum.DOUBLE ||
					this.Order == BondTypeEnum.TRIPLE)
			{
				if (this.Stereo == StereoBondTypeEnum.Empty && this.Crossed)
					w.WriteProperty(SkcWriter.SkPropertiesType.Bond_crossed);
			}
			
            if (this.AltStereoDisplay)
				w.WriteByteProperty(SkcWriter.SkPropertiesType.Bond_alt_stereo,1);

            // Explicit hash spacing wins; otherwise a single DOWN bond takes the molecule's dash
            // spacing converted to sketch units.
            if (this.HasProperty(HASH_SPACING))
            {
                w.WriteWordProperty(SkcWriter.SkPropertiesType.Bond_hash_spacing, this.HashSpacing);
            }
            else if (this.Order == BondTypeEnum.SINGLE && this.Stereo == StereoBondTypeEnum.DOWN)
			{                
                if (mol != null && mol.DashSpacing > 0)
                {
                    int sketch_width = (int)(mol.DashSpacing * SkcWriter.SKETCH_UNITS_PER_ANGSTROM);
                        w.WriteWordProperty(SkcWriter.SkPropertiesType.Bond_hash_spacing,
                            (short)sketch_width);
                }
			}
			// Explicit non-zero spacing wins; otherwise double and triple bonds take the
			// molecule's double-bond width times 100, so 0.18 becomes 18, and single wedges take
			// the wedge width in sketch units.
			if (this.HasProperty(BOND_SPACING) && this.Spacing != 0)
			{
				w.WriteWordProperty(SkcWriter.SkPropertiesType.Bond_bond_spacing,
					this.Spacing);
			}
            else if (this.Order == Bond.BondTypeEnum.DOUBLE || this.Order == Bond.BondTypeEnum.TRIPLE)
			{                
                if (mol != null && mol.DoubleBondWidth>0)
				{
					int width = (int)( mol.DoubleBondWidth*100);
					w.WriteWordProperty(SkcWriter.SkPropertiesType.Bond_bond_spacing,
											(short) width);
				}
			}
            else if (this.Order == Bond.BondTypeEnum.SINGLE)
			{
				if (this.Stereo == Bond.StereoBondTypeEnum.UP || 
					this.Stereo == Bond.StereoBondTypeEnum.DOWN)
				{
                    if (mol != null && mol.WedgeWidth > 0)
                    {
					    int width = (int)(mol.WedgeWidth*SkcWriter.SKETCH_UNITS_PER_ANGSTROM);
					    w.WriteWordProperty(SkcWriter.SkPropertiesType.Bond_bond_spacing,
											    (short) width);
                    }
				}
			}
		}

		/// <summary>
		/// Right-aligned three-character integer field, as used by every column of the bond line.
		/// </summary>
		private static Format f3d = new Format("%3d");
		/// <summary>
		/// Builds one V2000 bond line: first atom, second atom, bond type, stereo, an unused zero,
		/// topology and reacting-center status, each three characters wide. A double bond between
		/// atoms 1 and 2 with nothing else set gives "  1  2  2  0  0  0  0".
		/// </summary>
		public static string WriteCTv2(Bond bond, Hashtable atomNumbers, string lineEnd)
		{
			StringBuilder sb = new StringBuilder();
			if (bond.AtomCount > 1)
			{
				Atom a1 = bond.GetAtom(0);
				Atom a2 = bond.GetAtom(1);
				// An atom missing from atomNumbers leaves its field out, shifting every later
				// column left.
				if (a1 != null && atomNumbers.Contains(a1))
				{
					int n1 = (int)atomNumbers[a1];
					sb.Append(f3d.Form(n1));
				}

				if (a2 != null && atomNumbers.Contains(a2))
				{
					int n2 = (int)atomNumbers[a2];
					sb.Append(f3d.Form(n2));
				}
			}
            BondTypeEnum bondOrder = bond.Order;
            /*
             * Convert double-or-triple bonds to any bonds
             */
            if (bondOrder == BondTypeEnum.DOUBLE_OR_TRIPLE)
                bondOrder = BondTypeEnum.ANY;
            // Other orders are written as their enum integers, so values 1 to 10 pass straight
            // through.
            sb.Append(f3d.Form((int)bondOrder));

			StereoBondTypeEnum stereo = bond.Stereo;
			// The stereo integers go out unchanged: UP 1, DOWN 6, EITHER 4.
			sb.Append(f3d.Form((int)stereo));
            sb.Append(f3d.Form(0));

			int ctopo = (int)bond.Topology;

			sb.Append(f3d.Form(ctopo));

			int rxncenter = bond.ReactingCenterStatus;
            if (rxncenter != 0)
            {
                // Odd combined codes lose their low bit (5 to 4, 7 to 6, 9 to 8, 11 to 10, 13 to
                // 12) and the sketch code 15 becomes 14; -1 and every other code are written as
                // they are.
                if (rxncenter == 5)
                    rxncenter = 4;
                else if (rxncenter == 7)
                    rxncenter = 6;
                else if (rxncenter == 9)
                    rxncenter = 8;
                else if (rxncenter == 11)
                    rxncenter = 10;
                else if (rxncenter == 13)
                    rxncenter = RXN_MAKE_AND_CHANGE;
                else if (rxncenter == RXN_NOT_CENTER_SK)
                    rxncenter = RXN_MAKE_AND_CHANGE_AND_NO_CHANGE;
            }
			sb.Append(f3d.Form(rxncenter));

			sb.Append(lineEnd);

			return sb.ToString();
		}
		#endregion
		#region HasSamePropertiesWith
        /// <summary>
        /// Compares only the chemistry and reaction properties listed; drawing properties such as
        /// spacing, crossing or colour are ignored.
        /// </summary>
        public bool HasSamePropertiesWith(Bond otherBond)
        {
            if (this.Order != otherBond.Order || this.Stereo != otherBond.Stereo ||
                this.Topology != otherBond.Topology || this.Rxn_Topology != otherBond.Rxn_Topology ||
                this.Rxn_Order != otherBond.Rxn_Order || this.Rxn_Aromatic != otherBond.Rxn_Aromatic ||
				this.Stereo_Care != otherBond.Stereo_Care ||
                this.ReactingCenterStatus != otherBond.ReactingCenterStatus)
                return false;
            
            return true;
        }
		#endregion
        /// <summary>Returns a Boolean indicating whether this bond has a parent of type Sgroup and that Sgoup is a multiple group.</summary>
        /// <value>True if the bond has a parent multiple group.</value>
        public bool HasMultGroupParent()
        {
            // A parent sgroup of type MUL makes SetProperty and SetIntegerProperty ignore edits to
            // this bond.
            ArrayList sgroups = GetParentsOfType(Sgroup.OTYPE);
            if (sgroups != null)
            {
                foreach (Sgroup sg in sgroups)
                {
                    if ("MUL".Equals(sg.Type))
                        return true;
                }
            }
            return false;
        }

        /// <summary>Returns a Boolean indicating whether this bond is vertical.</summary>
        /// <value>True if the bond is vertical.</value>
        public bool IsVertical()
        {
            // Uses displayed positions, taking contracted groups at their DataCoord; vertical
            // means an x difference under 0.1 either way, and a bond missing an atom is not
            // vertical.
            Atom a1 = this.GetAtom(0);
            Atom a2 = this.GetAtom(1);

            if (a1 != null && a2 != null)
            {
                Point3d p1 = a1.Xyz;
                Point3d p2 = a2.Xyz;

                Sgroup sg1 = a1.GetContractedSuperParent();
                Sgroup sg2 = a2.GetContractedSuperParent();

                if (sg1 != null) p1 = sg1.DataCoord;
                if (sg2 != null) p2 = sg2.DataCoord;

                Point3d v = Point3d.Vector(p1, p2);
                if (v.x < 0.1 && v.x > -0.1)
                    return true;
            }
            return false;
        }

        /// <summary>Marks the bond and its atoms as needing re-evaluation.
        /// Caution: Calling AgeUp with a zero value does not age up.</summary>
        public override void AgeUp(int which)
        {
            // Skipped when CanSkipAgeUp says so or when the molecule has age-up disabled;
            // otherwise stereo is marked for re-perception and both atoms are aged up too.
            if (CanSkipAgeUp(which))
                return;

            if (this.Molecule != null && this.Molecule.DisableAgeUp)
                return;

            base.AgeUp(which);

            if (this.Molecule != null)
                this.Molecule.MustPerceiveStereo = true;


            if (this.GetAtom(0) != null)
                this.GetAtom(0).AgeUp();

            if (this.GetAtom(1) != null)
                this.GetAtom(1).AgeUp();
        }


        /// <summary>Computes Crossed Points of a Bond</summary>
        /// <param name="pt1">Point3d, first Point</param>
        /// <param name="pt2">Point3d, second Point</param>
        /// <param name="def_bond_thinkness">Drawing bond thinkness</param>
        /// <param name="def_dbl_bond_width">Drawing double bond width</param>
        /// <returns>Crossed points list or null</returns>
        public ArrayList CalcCrossedPoints(Point3d pt1, Point3d pt2, double def_bond_thinkness, double def_dbl_bond_width)
        {
            // Scans every other plain single, double or triple bond in the molecule that shares no
            // atom with this one, and inserts each crossing into a list running from pt1 to pt2
            // sorted by distance from pt1.
            Molecule 
                mol = (Molecule)this.GetParent(Molecule.OTYPE);

            if (mol != null)
            {
                ArrayList bonds = mol.GetChildrenOfType(Bond.OTYPE);
                if (bonds != null)
                {
                    Atom
                        atom1 = this.GetAtom(0),
                        atom2 = this.GetAtom(1);

                    int 
                        id1 = atom1.Id,
                        id2 = atom2.Id;

                    // Squared length of this bond from its atom positions, used to check that a
                    // crossing lies near the segment pt1-pt2.
                    double bond_dist = atom1.Xyz.Distancesq(atom2.Xyz);
		            ArrayList end_points = new ArrayList();
                    end_points.Add(pt1);
                    end_points.Add(pt2);

                    bool is_crossed = false;
                    foreach (Bond bond in bonds)
                    {
                        if (!this.Equals(bond))
                        { 
                            Bond.BondTypeEnum type = bond.Order;
                            if (type == BondTypeEnum.SINGLE || type == BondTypeEnum.DOUBLE || type == BondTypeEnum.TRIPLE)
                            {
                                Atom 
                                    _atom1 = bond.GetAtom(0),
                                    _atom2 = bond.GetAtom(1);

                                int 
                                    _id1 = _atom1.Id,
                                    _id2 = _atom2.Id;

                                // Bonds that share an atom with this one, compared by atom Id,
                                // meet at the atom and are never treated as crossings.
                                if ( (id1 != _id1 && id1 != _id2) && (id2 != _id1 && id2 != _id2) )
                                {
                                    Point3d xyz1 = _atom1.Xyz;
                                    Point3d xyz2 = _atom2.Xyz;

                                    Point3d intersectionPoint = Point3d.FindLinesIntersection(pt1, pt2, xyz1, xyz2);

                                    float width1 = 0;

                                    // Pen width of the crossing bond, defaulting to the given
                                    // thickness times 10 when it has none.
                                    float _width1 = bond.PenWidth;
                                    if (_width1 <= 0)
                                        _width1 = (float)def_bond_thinkness*10; // Default bond thickness

                                    // For double and triple bonds width1 is the distance between
                                    // the outer lines: spacing in hundredths times the bond
                                    // length, halved for double bonds. Spacing 18 on a length of 1
                                    // gives an offset of 0.18, which halves to 0.09 per side, so
                                    // width1 is 0.18 between the two lines.
                                    if (type == BondTypeEnum.DOUBLE || type == BondTypeEnum.TRIPLE)
                                    {
                                        double bond_spacing = bond.Spacing /
                                            100.0;
                                        double bondLength = xyz1.DistanceXY(xyz2);
                                        if (bond.Spacing <= 0)
                                            bond_spacing = def_dbl_bond_width;

                                        Point3d halfPerpLine = Point3d.NormalToLine(xyz1.x, xyz1.y, xyz2.x, xyz2.y, bondLength * bond_spacing);

                                        if (type == BondTypeEnum.DOUBLE)
                                            halfPerpLine.Scale(0.5);

                                        Point3d topPoint = new Point3d(xyz1.x + halfPerpLine.x, xyz1.y + halfPerpLine.y);
                                        Point3d bottomPoint = new Point3d(xyz1.x - halfPerpLine.x, xyz1.y - halfPerpLine.y);

                                        width1 = (float)topPoint.Distance(bottomPoint);
                                    }

                                    // The crossing must lie no farther from either end of the
                                    // other bond than that bond's length, and no farther from pt1
                                    // or pt2 than this bond's length; all tests use squared
                                    // distances.
                                    if (intersectionPoint != null)
                                    {
                                        double distsq = xyz1.Distancesq(xyz2);

                                        double sq1 = xyz1.Distancesq(intersectionPoint);
                                        if (sq1 <= distsq)
                                        {
                                            double sq2 = xyz2.Distancesq(intersectionPoint);
                                            if (sq2 <= distsq)
                                            {                                                
                                                double sq3 = pt2.Distancesq(intersectionPoint);
                                                if (sq3 <= bond_dist)
                                                {
                                                    double sq4 = pt1.Distancesq(intersectionPoint);
                                                    if (sq4 <= bond_dist)
                                                    {
                                                        // Shallow crossings need wider gaps: both widths are
                                                        // divided by the sine of the crossing angle, so at
                                                        // 30 degrees they double, and the sine is held at
                                                        // 0.1 or more so the widening stays at most tenfold.
                                                        double sin = Math.Abs(Math.Sin(intersectionPoint.AngleInRadians(pt1, xyz1)));

                                                        if (sin < 0.1)
                                                            sin = 0.1;

                                                        width1 /= (float)sin;
                                                        _width1 /= (float)sin;

                                                        // Finds the consecutive pair whose distances from
                                                        // pt1 bracket the crossing and inserts it there,
                                                        // keeping the list ordered along the bond.
                                                        for (int i = 0; i < end_points.Count - 1; i++)
                                                        {
                                                            xyz1 = (Point3d)end_points[i];
                                                            double interval_1 = pt1.Distancesq(xyz1);
                                                            xyz2 = (Point3d)end_points[i + 1];
                                                            double interval_2 = pt1.Distancesq(xyz2);

                                                            if (sq4 > interval_1 && sq4 < interval_2)
                                                            {
                                                                intersectionPoint.xs = _width1;
                                                                intersectionPoint.ys = width1;

                                                                end_points.Insert(i + 1, intersectionPoint);

                                                                is_crossed = true;
                                                                break;
                                                            }
                                                            else if (sq4 == interval_1)
                                                            {
                                                                if (_width1 > xyz1.xs)
                                                                {
                                                                    xyz1.xs = _width1;
                                                                }

                                                                if (width1 > xyz1.ys)
                                                                {
                                                                    xyz1.ys = width1;
                                                                }
																
                                                                is_crossed = true;
                                                                break;
                                                            }
                                                            else if (sq4 == interval_2)
                                                            {
                                                                if (_width1 > xyz2.xs)
                                                                {
                                                                    xyz2.xs = _width1;
                                                                }

                                                                if (width1 > xyz2.ys)
                                                                {
                                                                    xyz2.ys = width1;
                                                                }

                                                                is_crossed = true;
                                                                break;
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
                    } // foreach(bond)

                    // Null, not the bare end points, when nothing crossed; GetCrossedPoints relies
                    // on this to report no crossings.
                    if (is_crossed)
                    {
                        return end_points;
                    }
                }
            }

            return null;
        }
        
        /// <summary>Retrieves the Crossed Bonds of a Molecule</summary>
        /// <returns></returns>
        public ArrayList GetCrossedBonds()
        {
            // Refreshes this bond's own cache first; is_crossed comes back true when its crossings
            // are new or moved.
            bool is_crossed = true;
            GetCrossedPoints(GetAtom(0).Xyz, GetAtom(1).Xyz, 1, 0, ref is_crossed);

            Molecule mol = (Molecule)GetParent(Molecule.OTYPE);
            if (mol != null)
            {
                ArrayList bonds = mol.CrossedBonds;
                if (bonds != null)
                {
                    ArrayList crossed = null;

                    foreach (Bond bond in bonds)
                    {
                        // Bonds missing an atom, this bond itself and bonds not marked Crossed are
                        // skipped.
                        if (bond.AtomCount < 2 || this.Equals(bond) || !bond.Crossed)
                            continue;

                        bool check_diff = true;
                        ArrayList points = bond.GetCrossedPoints(bond.GetAtom(0).Xyz, bond.GetAtom(1).Xyz, 1, 0, ref check_diff);
                        if (points == null)
                            continue;

                        // Another crossed bond is listed when its own gaps changed or when this
                        // bond's changed; otherwise its drawing stays as it is.
                        if (!check_diff && !is_crossed)
                            continue;

                        if (crossed == null)
                            crossed = new ArrayList();

                        crossed.Add(bond);
                    }

                    if (crossed != null)
                        return crossed;
                }
            }

            return null;
        }
	/// <summary>
	/// re-chek valence of atoms of a bond, when order of bond is changed.
	/// </summary>
	/// <param name="p">p is true if we have to re-place hydrogen atoms of the molecule if any.</param>
	/// <returns></returns>
        public bool ValenceCheck(bool p)
        {
            // Both atoms are always checked, since &= does not short-circuit; the bond must have
            // two atoms.
            bool val = false;
			val = ((Atom)this.Atoms[0]).ValenceCheck(p);
            val &= ((Atom) this.Atoms[1]).ValenceCheck(p);

            return val;
        }

		/// <summary>Sets the text of a new or an existing <c>ConfigLabel</c> for this <c>Bond</c> to the input text.</summary>
		/// <param name="text">Text to set for the new or existing <c>ConfigLabel</c>.</param>
		/// <remarks>A new <c>ConfigLabel</c> is created only when the text is not empty.</remarks>
		public void SetStereoConfig(string text)
		{
			ConfigLabel cl = this.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
			// An empty text never creates a label; an existing label is kept and just gets the
			// empty text.
			if (cl == null && text.Length > 0)
			{
				cl = new ConfigLabel();

				((Molecule)this.GetParent(Molecule.OTYPE)).AddChild(cl);
				Fragment f = this.GetParent(Fragment.OTYPE) as Fragment;
				if (f != null)
					f.AddChild(cl);
				cl.AddChild(this);
			}
			if (cl != null)
				cl.Text = text;
		}
		/// <summary>Returns the text of the <c>ConfigLabel</c> associated with the
		/// current bond.</summary>
		/// <returns>Text value of the <c>ConfigLabel</c> of this <c>Bond</c> if any. If not, an empty string.</returns>
		public string GetStereoConfig()
		{
			// Empty string when the bond has no configuration label parent.
			ConfigLabel cl = this.GetParent(ConfigLabel.OTYPE) as ConfigLabel;
			if (cl != null)
			{
				return cl.Text;
			}
			return "";
		}
		#region IsAtropisomer
        /// <summary>
        /// Asks the external API for atropisomer bonds of the molecule's molfile and is true when
        /// one labelled M or P is this bond, with each key used as a zero-based index into the
        /// molecule's bond list.
        /// </summary>
        public bool IsAtropisomerBond()
        {
            if (this.Molecule != null && CaldaDexAPIIO.HasAnyAtropisomerCenters(this.Molecule))
            {
                string errors = string.Empty;
                Dictionary<int, string> atroBonds = CaldaDexAPIIO.GetAtropisomerBonds(this.Molecule.MolfileString, out errors);
                if (atroBonds != null && atroBonds.Count > 0)
                {
                    foreach (int key in atroBonds.Keys)
                    {
                        if (this.Molecule.Bonds.Count > key)
                        {
                            string bondChirality = atroBonds[key];
                            // Interning both sides makes the reference comparison behave as a
                            // string comparison.
                            if (string.Intern(bondChirality) == string.Intern("M")
                                || string.Intern(bondChirality) == string.Intern("P"))
                            {
                                if (((Bond)this.Molecule.Bonds[key]).equals(this))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
		#endregion
		#region IsPossibleEZ
	    /// <summary> Checks whether a Bond is a possible stereo bond
		/// i.e. bond order is double, both atoms have at least two bonds
		/// and it is not a part of a ring</summary>
		public bool IsPossibleEZ
		{
			get
			{
				if (this.Order != Bond.BondTypeEnum.DOUBLE)
					return false;
				Atom a1 = this.GetAtom(0);
				Atom a2 = this.GetAtom(1);
				// A double bond qualifies only when each atom has at least two bonds and the bond
				// has no Ring parent.
				if ((a1 != null && a2 != null && a2.BondCount >= 2 && a1.BondCount >= 2) && this.GetParent(Ring.OTYPE) == null)
					return true;
				
				return false;
			}
		}
        
        #endregion
	}
}
