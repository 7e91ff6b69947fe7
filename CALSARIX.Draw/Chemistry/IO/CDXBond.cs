/*
 * Holds the bond properties read from a CDX bond object and turns them into a drawing Bond through
 * CreateBond. CreateBond first maps the raw order with GetBondOrder. It then derives stereo kind,
 * pen style and atom direction from Display, and finally maps Topology and RxnParticipation.
 * Cross-bond ids collected through AddCrossBonds decide Crossed. CreateBond can swap atomFirstID
 * and atomSecondID on this object, so the atom ids should be read after it runs; running it twice
 * on an End-type wedge swaps them back.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace CALSARIX.Draw.Chemistry.IO
{
    /// <summary>
    /// Class for parsing cdx bond objects.
    /// </summary>
    internal class CDXBond : CDXObject
    {
        private const double version = 4.0;

        /// <summary>
        /// Raw CDX order code, starting at 1; GetBondOrder translates it, and IsUnsupportedOrder
        /// tests this raw value.
        /// </summary>
        private int order = 1;
        /// <summary>
        /// Ids of the bonds this bond crosses, kept in the order added and with duplicates
        /// retained.
        /// </summary>
        private List<uint> crossBonds = new List<uint>();

        public CDXBond(uint id, uint parentid)
            : base(id, parentid)
        { }

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        public int DoublePosition{get;set;}

        public int Display { get; set; }
        public int Display2 { get; set; }

        public int StereoChemistry{get;set;}

        public int RxnParticipation { get; set; }
        public int Topology { get; set; }

        /// <summary>
        /// Gets or sets the ID of the first atom of the bond.
        /// </summary>
        public int atomFirstID{ get; set;}
        /// <summary>
        /// Gets or sets the ID of the second atom of the bond.
        /// </summary>
        public int atomSecondID { get; set; }

        /// <summary>
        /// True as soon as one cross-bond id is stored; CreateBond copies this onto Bond.Crossed.
        /// </summary>
        internal bool Crossed
        {
            get{
                return crossBonds.Count > 0;
            }
        }

        internal List<uint> CrossBonds
        {
            get
            {
                return crossBonds;
            }
        }

        /// <summary>
        /// Appends every id without checking for duplicates, so the same id may appear more than
        /// once.
        /// </summary>
        internal void AddCrossBonds(uint[] ids)
        {
            foreach (uint i in ids)
                crossBonds.Add(i);
        }

        /// <summary>
        /// List.Remove drops only the first match, so an id added twice still leaves Crossed true
        /// after one removal.
        /// </summary>
        internal void RemoveCrossBond(uint id)
        {
            if (crossBonds.Contains(id))
                crossBonds.Remove(id);
        }

        /// <summary>
        /// True only for the Begin variants of the filled and hashed wedges and for wavy bonds; End
        /// variants and hollow wedges are not included here.
        /// </summary>
        internal bool IsStereo
        {
            get
            {
                return
                    Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgeBegin ||
                    Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgedHashBegin ||
                    Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_Wavy;
            }
        }

        /// <summary>
        /// Builds a new Bond: order, reference id, a pen width of 10 and Crossed are always set,
        /// and the Display, Topology and RxnParticipation mappings follow in that order.
        /// </summary>
        internal Bond CreateBond(CDXParser parser)
        {
            Bond b = new Bond();

            b.Order = GetBondOrder(order);
            b.RefId = (int)ID;
            b.PenWidth = 10;
            b.Crossed = this.Crossed;

            // ForeColor is used as an index into parser.Colors only when it lies within the table;
            // otherwise the default pen colour is kept.
            if(ForeColor >= 0 && ForeColor < parser.Colors.Count)
                b.PenColor = parser.Colors[ForeColor];

            // Display 0 leaves Stereo, PenStyle and AltStereoDisplay at their Bond defaults;
            // otherwise exactly one of the display families below can apply.
            if (Display != 0)
            {
                // Filled and hollow wedges both give UP; the End variants swap the stored atom ids
                // so the bond takes the same orientation as the Begin form.
                if (Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgeBegin ||
                      Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgeEnd ||
                      Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_HollowWedgeEnd ||
                      Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_HollowWedgeBegin)
                {
                    b.Stereo = Bond.StereoBondTypeEnum.UP;

                    if (Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgeEnd ||
                        Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_HollowWedgeEnd)
                        ReplaceAtoms();
                }
                else
                    if(Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgedHashEnd ||
                        Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgedHashBegin)
                    {
                        // Hashed wedges give DOWN with a dashed pen, and the End variant again
                        // swaps the atom ids.
                        b.Stereo = Bond.StereoBondTypeEnum.DOWN;

                        if (Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgedHashEnd)
                            ReplaceAtoms();

                        if (Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgedHashEnd ||
                            Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_WedgedHashBegin)
                            b.PenStyle = DashStyle.Dash;
                    }else
                        if(Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_Dash)
                        {
                            // A dashed display becomes a DOWN stereo bond only on single bonds;
                            // for example, order code Double with Display Dash keeps every stereo
                            // property at its default.
                            if (b.Order == Bond.BondTypeEnum.SINGLE)
                            {
                                b.PenStyle = DashStyle.Dash;
                                b.Stereo = Bond.StereoBondTypeEnum.DOWN;
                                //alt-Stereo-Display
                                b.AltStereoDisplay = true;
                            }
                        }else
                            if(Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_Hash)
                            {
                                // A plain hash sets DOWN but, unlike the hashed wedge, leaves the
                                // pen style unchanged.
                                b.Stereo = Bond.StereoBondTypeEnum.DOWN;
                            }else
                                if(Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_Bold)
                                {
                                    // Bold maps to UP only for single bonds, marked with
                                    // AltStereoDisplay like the dashed case.
                                    if (b.Order == Bond.BondTypeEnum.SINGLE)
                                    {
                                        b.Stereo = Bond.StereoBondTypeEnum.UP;
                                        //alt-Stereo-Display
                                        b.AltStereoDisplay = true;
                                    }
                                }else
                                    if (Display == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_Wavy)
                                    {
                                        // b.Order is already set here, so a wavy double bond gets
                                        // DOUBLE_EITHER and every other order gets EITHER.
                                        if(b.Order == Bond.BondTypeEnum.DOUBLE)
                                            b.Stereo = Bond.StereoBondTypeEnum.DOUBLE_EITHER;
                                        else
                                            b.Stereo = Bond.StereoBondTypeEnum.EITHER;
                                    }
            }

            // Topology values other than Ring and Chain leave b.Topology at its default.
            switch ((CDXConstants.CDXBondTopology)Topology)
            {
                case CDXConstants.CDXBondTopology.kCDXBondTopology_Ring:
                    b.Topology = Bond.BondTopologyEnum.RING;
                    break;
                case CDXConstants.CDXBondTopology.kCDXBondTopology_Chain:
                    b.Topology = Bond.BondTopologyEnum.CHAIN;
                    break;
            }

            // Each listed participation kind maps to a fixed ReactingCenterStatus number; any
            // other value, including one not defined in the enum, leaves the default.
            switch ((CDXConstants.CDXBondReactionParticipation)RxnParticipation)
            {
                case CDXConstants.CDXBondReactionParticipation.kCDXBondReactionParticipation_ReactionCenter:
                    b.ReactingCenterStatus = 1;
                    break;
                case CDXConstants.CDXBondReactionParticipation.kCDXBondReactionParticipation_ChangeType:
                    b.ReactingCenterStatus = 8;
                    break;
                case CDXConstants.CDXBondReactionParticipation.kCDXBondReactionParticipation_MakeOrBreak:
                    b.ReactingCenterStatus = 4;
                    break;
                case CDXConstants.CDXBondReactionParticipation.kCDXBondReactionParticipation_NotReactionCenter:
                    b.ReactingCenterStatus = -1;
                    break;
                case CDXConstants.CDXBondReactionParticipation.kCDXBondReactionParticipation_NoChange:
                    b.ReactingCenterStatus = 2;
                    break;
                case CDXConstants.CDXBondReactionParticipation.kCDXBondReactionParticipation_MakeAndChange:
                    b.ReactingCenterStatus = 12;
                    break;

            }
           
            return b;
        }

        /// <summary>
        /// Swaps the two atom ids in place; only CreateBond calls it, for End-type wedges.
        /// </summary>
        private void ReplaceAtoms()
        {
            int tmp = atomFirstID;
            atomFirstID = atomSecondID;

            atomSecondID = tmp;
        }

        /// <summary>
        /// Gets the bond order.
        /// </summary>
        private Bond.BondTypeEnum GetBondOrder(int cdxBondOrder)
        {
            // Codes with no case here, such as the Quadruple or Dative codes that
            // IsUnsupportedOrder reports, fall through to SINGLE.
            switch ((CDXConstants.CDXBondOrder)cdxBondOrder)
            {
                case CDXConstants.CDXBondOrder.kCDXBondOrder_Single:
                    return Bond.BondTypeEnum.SINGLE;
                case CDXConstants.CDXBondOrder.kCDXBondOrder_Double:
                    return Bond.BondTypeEnum.DOUBLE;
                case CDXConstants.CDXBondOrder.kCDXBondOrder_Triple:
                    return Bond.BondTypeEnum.TRIPLE;
                case CDXConstants.CDXBondOrder.kCDXBondOrder_SingleOrDouble:
                    return Bond.BondTypeEnum.SINGLE_OR_DOUBLE;
                case CDXConstants.CDXBondOrder.kCDXBondOrder_SingleOrAromatic:
                    return Bond.BondTypeEnum.SINGLE_OR_AROMATIC;
                case CDXConstants.CDXBondOrder.kCDXBondOrder_DoubleOrAromatic:
                    return Bond.BondTypeEnum.DOUBLE_OR_AROMATIC;
                // OneHalf depends on whether the two display values differ: a Display2 different
                // from Display yields SINGLE_OR_DOUBLE, while equal values (both 0, for example)
                // yield AROMATIC.
                case CDXConstants.CDXBondOrder.kCDXBondOrder_OneHalf:
                    //Hashed Wedge Begins needs a single or double bond.
                    if(Display2 != Display)
                        return Bond.BondTypeEnum.SINGLE_OR_DOUBLE;
                    else
                        return Bond.BondTypeEnum.AROMATIC;
                case CDXConstants.CDXBondOrder.kCDXBondOrder_Any:
                    return Bond.BondTypeEnum.ANY;
            }

            return Bond.BondTypeEnum.SINGLE;
        }

        /// <summary>
        /// Checks the passed value, not this bond's Display, against the hollow wedge, wavy and
        /// hash displays, so the caller chooses which display value to test.
        /// </summary>
        internal bool IsUnsupportedDisplay(int value)
        {
            return value == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_HollowWedgeBegin ||
                value == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_HollowWedgeEnd ||
                value == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_Wavy ||
                value == (int)CDXConstants.CDXBondDisplay.kCDXBondDisplay_Hash;

        }

        /// <summary>
        /// Tests the raw order field; none of these codes has a case in GetBondOrder, so such bonds
        /// would otherwise be built as SINGLE.
        /// </summary>
        internal bool IsUnsupportedOrder()
        {
            return order == (int)CDXConstants.CDXBondOrder.kCDXBondOrder_Quadruple ||
                order == (int)CDXConstants.CDXBondOrder.kCDXBondOrder_Dative ||
                order == (int)CDXConstants.CDXBondOrder.kCDXBondOrder_Quintuple ||
                order == (int)CDXConstants.CDXBondOrder.kCDXBondOrder_Sextuple ||
                order == (int)CDXConstants.CDXBondOrder.kCDXBondOrder_Ionic ||
                order == (int)CDXConstants.CDXBondOrder.kCDXBondOrder_Hydrogen ||
                order == (int)CDXConstants.CDXBondOrder.kCDXBondOrder_ThreeCenter;
        }
    }
}
