using System;
using System.Collections;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// An R-group definition: the member fragments that R atoms labelled with its Number stand
	/// for; AttachmentCount is how many attachment points (1 or 2) each member has.
	/// </summary>
	public class Rgroup : ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create("rgroup");
		private static NodeProperty NUMBER = NodeProperty.Create("rgroup num");
		private static NodeProperty ATTACHMENTCOUNT = NodeProperty.Create("rgroup attachment count");

		public Rgroup() : base(OTYPE) { Xyz = new CALSARIX.Draw.Utils.Point3d(); }

		public Rgroup(int number) : this()
		{
			Number = number;
		}

		public override Object Clone()
		{
			Rgroup clone = new Rgroup();
			clone.CopyProperties(this);
			return clone;
		}

		public int Number
		{
			get { return GetIntegerProperty(NUMBER); }
			set { SetIntegerProperty(NUMBER, value); }
		}

		public int AttachmentCount
		{
			get { return GetIntegerProperty(ATTACHMENTCOUNT); }
			set { SetIntegerProperty(ATTACHMENTCOUNT, value); }
		}

		/// <summary>The molecule's R-group logic item for this R-group, or null.</summary>
		public RgroupLogicItem RgroupLogicItem
		{
			get
			{
				Node info = ParentLogicInfo;
				foreach (RgroupLogicItem item in (info == null ? null : info.GetChildrenOfType(RgroupLogicItem.OTYPE)) ?? new ArrayList())
					if (item.RgroupNumber == Number)
						return item;
				return null;
			}
		}

		/// <summary>Whether this R-group is in an if-then condition, on either side.</summary>
		public bool IsPartOfIfThen
		{
			get
			{
				Node info = ParentLogicInfo;
				foreach (RgroupLogicItem item in (info == null ? null : info.GetChildrenOfType(RgroupLogicItem.OTYPE)) ?? new ArrayList())
					if ((item.RgroupNumber == Number && item.IfThenRgroupNumber > 0) || item.IfThenRgroupNumber == Number)
						return true;
				return false;
			}
		}

		private Node ParentLogicInfo
		{
			get
			{
				Node m = GetParent(Molecule.OTYPE);
				return m == null ? null : m.GetChild(RgroupLogicInfo.OTYPE);
			}
		}

		/// <summary>
		/// Gives the fragment's atoms the R-group's attachment points: the given atom (else the first)
		/// gets point 1, and with two points another atom gets point 2 (a lone atom gets both, 3).
		/// Earlier points in the fragment are cleared.
		/// </summary>
		public static void AddAttachmentPointsToFrag(Fragment frag, int attachmentCount, Atom attachAtom)
		{
			ArrayList atoms = frag.Atoms;
			if (atoms == null || atoms.Count == 0)
				return;
			foreach (Atom a in atoms)
				if (a.RgroupAttachmentPoint != 0)
					a.RgroupAttachmentPoint = 0;
			if (attachmentCount <= 0)
				return;
			Atom first = attachAtom ?? (Atom)atoms[0];
			first.RgroupAttachmentPoint = 1;
			if (attachmentCount < 2)
				return;
			Atom second = (Atom)atoms[atoms.Count - 1];
			if (second == first)
				second = atoms.Count > 1 ? (Atom)atoms[0] : null;
			if (second == null)
				first.RgroupAttachmentPoint = 3;
			else
				second.RgroupAttachmentPoint = 2;
		}

		public static void AddFragmentToRgroup(Rgroup rgroup, Fragment frag)
		{
			rgroup.AddChild(frag);
		}

		/// <summary>Removes the R-group and its logic item; its member fragments stay in the molecule.</summary>
		public static void DeleteRgroup(Rgroup rgroup)
		{
			if (rgroup == null)
				return;
			RgroupLogicItem item = rgroup.RgroupLogicItem;
			if (item != null)
				item.Destroy();
			rgroup.Destroy();
		}

		/// <summary>Removes the R-group definition: its member fragments with their atoms and bonds, then the R-group.</summary>
		public static void DeleteRgroupDef(Rgroup rgroup)
		{
			if (rgroup == null)
				return;
			foreach (Fragment f in new ArrayList(rgroup.GetChildrenOfType(Fragment.OTYPE) ?? new ArrayList()))
			{
				foreach (Bond b in new ArrayList(f.Bonds ?? new ArrayList()))
					b.Destroy();
				foreach (Atom a in new ArrayList(f.Atoms ?? new ArrayList()))
					a.Destroy();
				f.Destroy();
			}
			DeleteRgroup(rgroup);
		}
	}
}
