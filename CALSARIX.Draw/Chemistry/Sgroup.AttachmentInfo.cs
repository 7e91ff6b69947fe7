using System.Collections;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// Attachment bookkeeping the editor tools call after they have made a bond themselves. An
	/// attachment point holds its attachment atom first and its leaving (partner) atom second,
	/// which is what the molfile SAP line writes; these helpers keep that pair up to date.
	/// </summary>
	public partial class Sgroup
	{
		/// <summary>
		/// The bond (already made) leaves this group at the attachment atom of the given point.
		/// Like Attach: the bond becomes a crossing bond of this group and, with removeLG, the
		/// point's leaving-group atom is destroyed and the bond's other atom becomes the point's
		/// partner atom.
		/// </summary>
		public void UpdateAttachmentInfo(AttachmentPointSgroup ap, Bond bond, bool removeLG)
		{
			Atom attach = ap != null ? ap.AttachmentAtom : null;
			if (attach == null || bond == null || !bond.HasChild(attach))
				return;
			// The point's own group holds the crossing bond (callers may hand in a neighbour's point).
			Sgroup owner = ap.GetParent(Sgroup.OTYPE) as Sgroup ?? this;
			Atom partner = bond.GetOtherAtom(attach);
			if (partner == null || owner.HasChild(partner))
				return;
			if (!owner.HasChild(bond))
				owner.AddChild(bond);
			if (removeLG && ap.LeavingAtom != partner)
			{
				Atom old = ap.LeavingAtom;
				if (old != null)
				{
					// A real leaving group is destroyed; a former partner (another residue) only
					// stops being this point's partner.
					if (old.GetLeavingSgroupParent() != null)
					{
						ap.RemoveLeavingAtom();
						old.Destroy();
					}
					else
						ap.RemoveChild(old);
				}
				ap.AddChild(partner);
			}
		}

		/// <summary>
		/// The bond (already made) leaves this group at the given atom: the free attachment point
		/// of that atom is chosen as Attach does (direction match first, else lowest leaving group
		/// ID) and updated with UpdateAttachmentInfo. Without an attachment point at the atom only
		/// the crossing bond is recorded.
		/// </summary>
		public void UpdateAttachmentInfoFrom(Atom atom, Bond bond, bool removeLG)
		{
			if (atom == null || bond == null || !bond.HasChild(atom) || !HasChild(atom))
				return;
			Atom toAttach = bond.GetOtherAtom(atom);
			if (toAttach == null || HasChild(toAttach))
				return;
			AttachmentPointSgroup chosen = GetFreeAttachGroupWithDirectionMatch(toAttach.Xyz);
			if (chosen == null || chosen.AttachmentAtom != atom)
			{
				chosen = null;
				ArrayList free = GetFreeAttachmentGroups();
				if (free != null)
					foreach (AttachmentPointSgroup att in free)
						if (att.AttachmentAtom == atom && (chosen == null || chosen.LeavingGroupID > att.LeavingGroupID))
							chosen = att;
			}
			if (chosen != null)
				UpdateAttachmentInfo(chosen, bond, removeLG);
			else if (!HasChild(bond))
				AddChild(bond);
		}

		/// <summary>
		/// Records an existing neighbour of the wrapped atom as the partner of a new attachment
		/// point of newSg, with the leaving group ID and polarity of the template's point; the
		/// bond between them becomes a crossing bond of newSg.
		/// </summary>
		public static AttachmentPointSgroup MakeLeavingAtom(Molecule workIn, Atom attachAtom, Atom leavingAtom, Sgroup newSg, AttachmentPointSgroup templateAp)
		{
			if (workIn == null || attachAtom == null || leavingAtom == null || newSg == null || templateAp == null)
				return null;
			AttachmentPointSgroup ap = new AttachmentPointSgroup();
			newSg.AddChild(ap);
			workIn.AddChild(ap);
			ap.AddChild(attachAtom);
			ap.AddChild(leavingAtom);
			ap.LeavingGroupID = templateAp.LeavingGroupID;
			ap.LeavingGroupPolarity = templateAp.LeavingGroupPolarity;
			Bond bond = attachAtom.GetBondTo(leavingAtom);
			if (bond != null && !newSg.HasChild(bond))
				newSg.AddChild(bond);
			return ap;
		}

		/// <summary>
		/// Gives the wrapped atom a dangling leaving atom for a template attachment point: a new
		/// atom named as the template's leaving atom ("H" without one), placed in the template's
		/// direction, single-bonded to the wrapped atom and held in its own LGRP superatom, then
		/// recorded with MakeLeavingAtom. Returns the new leaving atom.
		/// </summary>
		public static Atom AddLeavingAtom(Molecule workIn, Atom attachAtom, Sgroup newSg, AttachmentPointSgroup templateAp)
		{
			if (workIn == null || attachAtom == null || newSg == null || templateAp == null)
				return null;
			Atom tl = templateAp.LeavingAtom, ta = templateAp.AttachmentAtom;
			Point3d dir;
			if (tl != null && ta != null && !Point3d.Vector(ta.Xyz, tl.Xyz).IsNullVector())
				dir = Point3d.Vector(ta.Xyz, tl.Xyz);
			else
			{
				double len = workIn.AverageBondLength > 0 ? workIn.AverageBondLength : 1.0;
				switch (templateAp.LeavingGroupPolarity)
				{
					case AttachmentPointSgroup.LeavingGroupPolarityEnum.Left: dir = new Point3d(-len, 0, 0); break;
					case AttachmentPointSgroup.LeavingGroupPolarityEnum.Right: dir = new Point3d(len, 0, 0); break;
					default: dir = new Point3d(0, len, 0); break;
				}
			}
			Atom leaving = new Atom();
			leaving.Name = tl != null ? tl.Name : "H";
			Point3d pos = attachAtom.Xyz.Clone();
			pos.Add(dir);
			leaving.Xyz = pos;
			workIn.AddChild(leaving);
			if (attachAtom.Fragment != null)
				attachAtom.Fragment.AddChild(leaving);
			Bond bond = workIn.AddBond(attachAtom, leaving, Bond.BondTypeEnum.SINGLE);

			Sgroup lg = new Sgroup();
			lg.Type = TYPE_ABBREV;
			lg.SuperatomClass = CLASS_LEAVINGGROUP;
			lg.AddChild(leaving);
			lg.AddChild(bond);
			Sgroup tlg = tl != null ? tl.GetLeavingSgroupParent() : null;
			lg.Text = tlg != null && !string.IsNullOrEmpty(tlg.Text) ? tlg.Text : leaving.Name;
			lg.DisplayName = lg.Text;
			workIn.AddChild(lg);

			MakeLeavingAtom(workIn, attachAtom, leaving, newSg, templateAp);
			return leaving;
		}

		/// <summary>
		/// Puts the sulfur of a Cys residue back at its default place under the label: the extra
		/// offset a drag gave it while contracted is cleared.
		/// </summary>
		public static void CleanCysCoordinates(Sgroup cys)
		{
			if (cys == null || cys.Atoms == null)
				return;
			foreach (Atom a in cys.Atoms)
				if (a.Type == (int)ELEMENTS.SULFUR)
					a.AdditionalXyz = new Point3d();
		}
	}
}
