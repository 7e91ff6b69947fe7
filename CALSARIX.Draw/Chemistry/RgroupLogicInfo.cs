/*
 * The R-group logic container as a chem object. Clone always builds it with the default OTYPE
 * constructor and then copies the properties across.
 */
using System;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>The molecule's R-group logic: one RgroupLogicItem child per R-group.</summary>
	public class RgroupLogicInfo : ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create("rgroup logic info");

		public RgroupLogicInfo() : base(OTYPE) { }
		public RgroupLogicInfo(NodeProperty type) : base(type) { }

		public override Object Clone()
		{
			RgroupLogicInfo clone = new RgroupLogicInfo();
			clone.CopyProperties(this);
			return clone;
		}
	}
}
