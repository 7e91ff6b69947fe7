/*
 * Wraps a chemistry Bond behind editor API enums and properties. Most accessors cast the wrapped
 * object with "as Bond" and fall back to an Empty or false value. BondType and ReplaceAtom cast
 * directly instead, so on a non-Bond they throw InvalidCastException. The API enums are converted
 * to and from the Bond's own enums by numeric cast.
 */
using System.Collections.ObjectModel;
using CALSARIX.Draw.Chemistry;

namespace CALSARIX.Draw.Editor.Facade
{
	#region ApiBond
	public class ApiBond : ApiObject
	{
		/// <summary>
		/// The numbers run Empty = 0 through HYDROGEN_BOND = 10. SINGLE_OR_ANY and DOUBLE_OR_ANY
		/// are aliases equal to 6 and 7, and DOUBLE_OR_TRIPLE jumps to 23. Order casts by number,
		/// so these values must line up with Bond.BondTypeEnum.
		/// </summary>
		public enum BondOrderEnum { Empty, SINGLE, DOUBLE, TRIPLE, AROMATIC, SINGLE_OR_DOUBLE, SINGLE_OR_AROMATIC, DOUBLE_OR_AROMATIC, ANY, COORDINATION_BOND, HYDROGEN_BOND, SINGLE_OR_ANY = SINGLE_OR_AROMATIC, DOUBLE_OR_ANY = DOUBLE_OR_AROMATIC, DOUBLE_OR_TRIPLE = 23 }
		/// <summary>
		/// The values are explicit and out of declaration order: UP = 1, SPECIAL = 2, DOUBLE_EITHER
		/// = 3, EITHER = 4, DOWN = 6. The setter passes these numbers straight into
		/// Bond.StereoBondTypeEnum.
		/// </summary>
		public enum StereoEnum { Empty, UP, DOWN = 6, EITHER = 4, DOUBLE_EITHER = 3, SPECIAL = 2 }
		public enum TopologyEnum { Empty, RING, CHAIN }
		public enum DoubleBondPlacementEnum { Empty, SecondLeft, SecondRight, Center }
		/// <summary>
		/// Stored on the Bond as a plain int. The getter casts that int back, so a number with no
		/// named member still comes back as that number.
		/// </summary>
		public enum ReactingCenterStatusEnum : int { Unmarked = 0, ACenter = 1, NotACenter = -1, NoChange = 2, BondMadeOrBroken = 4, BondOrderChanges = 8 }

		internal ApiBond( Bond bond ) : base( bond ) {}

		public ApiBond()
			: this( new Bond() )
		{
		}

		#region Properties

		public ReadOnlyCollection<ApiAtom> Atoms
		{
			get { return _Atoms; }
		}

		/// <summary>
		/// Adds a1 and then a2 through the base's AddChild. Nothing here checks how many atoms the
		/// bond already holds.
		/// </summary>
		public void SetAtoms(ApiAtom a1, ApiAtom a2)
		{
			AddChild(a1);
			AddChild(a2);
		}

		/// <summary>
		/// Exposes the Bond's own enum with no conversion, unlike Order, which maps to
		/// BondOrderEnum.
		/// </summary>
		public Bond.BondTypeEnum BondType
		{
			get { return ((Bond)_chemgraphicobject).Order; }
			set { ((Bond)_chemgraphicobject).Order = value; }
		}

		public void ReplaceAtom(ApiAtom oldAtom, ApiAtom newAtom)
		{
			((Bond)_chemgraphicobject).ReplaceChild(oldAtom._chemgraphicobject, newAtom._chemgraphicobject);
		}

		/// <summary>
		/// Delegates to Bond.Swap and passes its result through. Returns false without any change
		/// when the wrapped object is not a Bond.
		/// </summary>
		public bool ReverseStereo(bool bStereoSwap, bool bCheckBondCount)
		{
			Bond bond = _chemgraphicobject as Bond;
			if (bond != null)
			{
				return bond.Swap(bStereoSwap, bCheckBondCount);
			}

			return false;
		}

		public BondOrderEnum Order
		{
			set 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					bond.Order = (Bond.BondTypeEnum)value;
			}
			get 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					return (BondOrderEnum)bond.Order;
				return ApiBond.BondOrderEnum.Empty;
			}
		}

		public StereoEnum Stereo
		{
			set 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					bond.Stereo = (Bond.StereoBondTypeEnum)value;
			}
			get 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					return (StereoEnum)bond.Order;
				return ApiBond.StereoEnum.Empty;
			}
		}

		public TopologyEnum Topology
		{
			set 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					bond.Topology = (Bond.BondTopologyEnum)value;
			}
			get 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					return (TopologyEnum)bond.Topology;
				return ApiBond.TopologyEnum.Empty;
			}
		}

		public DoubleBondPlacementEnum DoublePlacement
		{
			set 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					bond.Double_Placement = (Bond.DoubleBondPlacementEnum)value;
			}
			get 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					return (DoubleBondPlacementEnum)bond.Order;
				return ApiBond.DoubleBondPlacementEnum.Empty;
			}
		}

		public bool Crossed
		{
			set 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					bond.Crossed = value;
			}
			get 
			{
				Bond bond = _chemgraphicobject as Bond;
				return bond != null && bond.Crossed;
			}
		}
		public bool AltStereoDisplay
		{
			set 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					bond.AltStereoDisplay = value;
			}
			get
			{
				Bond bond = _chemgraphicobject as Bond;
				return bond != null && bond.AltStereoDisplay;
			}
		}
		public ReactingCenterStatusEnum ReactingCenterStatus
		{
			set 
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					bond.ReactingCenterStatus = (int)value;
			}
			get
			{
				Bond bond = _chemgraphicobject as Bond;
				if( bond != null )
					return (ReactingCenterStatusEnum)bond.ReactingCenterStatus;
				return ReactingCenterStatusEnum.Unmarked;
			}
		}

		#endregion Properties
	} // class ApiBond
	#endregion
} // namespace CALSARIX.Draw.Editor.Facade
