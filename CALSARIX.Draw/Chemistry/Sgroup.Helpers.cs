using System.Collections;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>Sgroup helpers the other pieces call: tag data, crossing bonds, bond vectors, flips.</summary>
	public partial class Sgroup
	{
		/// <summary>
		/// Rebuilds the tag display of a data sgroup: one TagData in the molecule for each atom the
		/// group holds (else each bond, else the group's own label), linked to the group and to
		/// its anchor, which the tag renderer draws the tag character at.
		/// </summary>
		public void CreateTagData()
		{
			RemoveTagData();
			Molecule mol = Molecule;
			ArrayList anchors = AtomCount > 0 ? Atoms : (BondCount > 0 ? Bonds : new ArrayList { null });
			foreach (ChemObject anchor in anchors)
			{
				TagData tag = new TagData();
				tag.AddChild(this);
				if (anchor != null)
				{
					tag.AddChild(anchor);
					anchor.AddChild(tag);
				}
				if (mol != null)
					mol.AddChild(tag);
			}
		}

		/// <summary>Removes the tag display made by CreateTagData.</summary>
		public void RemoveTagData()
		{
			ArrayList tags = GetParentsOfType(TagData.OTYPE);
			if (tags != null)
				foreach (TagData tag in new ArrayList(tags))
					tag.Destroy();
		}

		/// <summary>
		/// Makes the group's bonds the crossing bonds of its atoms (bonds of the molecule with one
		/// atom inside and one outside) and checks them against the group type. Returns an
		/// empty string when valid, else the reason. checkMult adds the rules of multiple groups
		/// (an even number of crossing bonds, all of one order), which their expansion needs.
		/// </summary>
		public string UpdateAtomChildrenNew(bool checkMult)
		{
			ArrayList atoms = Atoms;
			Molecule mol = Molecule;
			if (atoms == null || mol == null || mol.Bonds == null)
				return string.Empty;
			ArrayList crossing = new ArrayList();
			foreach (Bond b in mol.Bonds)
			{
				Atom a0 = b.GetAtom(0), a1 = b.GetAtom(1);
				if (a0 != null && a1 != null && atoms.Contains(a0) != atoms.Contains(a1))
					crossing.Add(b);
			}
			ArrayList old = Bonds;
			if (old != null)
				foreach (Bond b in new ArrayList(old))
					if (!crossing.Contains(b))
						RemoveChild(b);
			foreach (Bond b in crossing)
				AddChild(b);

			string t = Type;
			if (crossing.Count > 0 && (t == TYPE_FOR || t == TYPE_COM || t == TYPE_MIX || t == TYPE_MON))
				return t + " type Sgroup cannot have crossing bonds";
			if (crossing.Count > 4 && (t == TYPE_SRU || t == TYPE_COP || t == TYPE_ALT || t == TYPE_RAN || t == TYPE_BLK || t == TYPE_GRA || t == TYPE_MOD))
				return t + " type Sgroup cannot have more than 4 crossing bonds";
			if (checkMult && t == TYPE_MULTI)
			{
				if (crossing.Count % 2 != 0)
					return "Mult groups must have an even number of crossing bonds.";
				foreach (Bond b in crossing)
					if (b.Order != ((Bond)crossing[0]).Order)
						return "All Mult group bonds must be of same order.";
			}
			return string.Empty;
		}

		/// <summary>Abbreviation sgroups whose atoms all lie in this group (a multiple group copies them with its atoms).</summary>
		public ArrayList GetIncludedAbbreviation()
		{
			ArrayList atoms = Atoms, list = null;
			Molecule mol = Molecule;
			if (atoms == null || mol == null || mol.Sgroups == null)
				return null;
			foreach (Sgroup sg in mol.Sgroups)
			{
				if (sg == this || sg.Type != TYPE_ABBREV || sg.AtomCount == 0)
					continue;
				bool inside = true;
				foreach (Atom a in sg.Atoms)
					inside &= atoms.Contains(a);
				if (inside)
					(list ?? (list = new ArrayList())).Add(sg);
			}
			return list;
		}

		/// <summary>Removes the mutation data sgroup of this residue.</summary>
		public void RemoveMutationData()
		{
			Sgroup data = GetMutationData();
			if (data != null)
				data.Destroy();
		}

		/// <summary>
		/// Sets the bond vectors of a collapsed abbreviation: for each of its bonds, the vector from
		/// the atom inside to the atom outside, in the order of Bonds.
		/// </summary>
		public void UpdateBondVectorCoord()
		{
			ArrayList bonds = Bonds, atoms = Atoms ?? new ArrayList(), coords = new ArrayList();
			if (bonds == null)
				return;
			foreach (Bond b in bonds)
			{
				Atom inside = atoms.Contains(b.GetAtom(0)) ? b.GetAtom(0) : b.GetAtom(1);
				Atom other = b.GetOtherAtom(inside);   // none for a bond whose outer atom is not in this molecule
				coords.Add(other == null ? new Point3d() : other.Xyz.Diff(inside.Xyz));
			}
			BondVectorBond = new ArrayList(bonds);
			BondVectorCoordList = coords;
		}

		/// <summary>
		/// Turns a sequence residue over: its atoms other than the two attachment atoms are
		/// mirrored across the line through them, and FlipResidue is toggled. Returns false (and
		/// changes nothing) when the group is not a residue with two distinct attachment atoms.
		/// </summary>
		public bool FlipSequenceAbbrev()
		{
			Atom a = IsSequenceAbbreviation() ? GetFirstAttachPoint() : null, b = a != null ? GetSecondAttachPoint() : null;
			if (a == null || b == null || a == b || Atoms == null)
				return false;
			Point3d p = a.Xyz, d = b.Xyz.Diff(p);
			double dd = d.x * d.x + d.y * d.y;
			if (dd == 0)
				return false;
			foreach (Atom atom in Atoms)
			{
				if (atom == a || atom == b)
					continue;
				Point3d q = atom.Xyz;
				double t = ((q.x - p.x) * d.x + (q.y - p.y) * d.y) / dd;
				atom.Xyz = new Point3d(2 * (p.x + t * d.x) - q.x, 2 * (p.y + t * d.y) - q.y, q.z);
			}
			FlipResidue = !FlipResidue;
			AgeUp();
			return true;
		}

		/// <summary>The hidden data sgroup that carries the real name of a star atom, or null.</summary>
		public static Sgroup GetStarAtomDataSgroup(Atom atom)
		{
			ArrayList parents = atom == null ? null : atom.GetParentsOfType(OTYPE);
			if (parents != null)
				foreach (Sgroup sg in parents)
					if (sg.Type == TYPE_DATA && sg.FieldDescription == FIELDNAME_STARATOM)
						return sg;
			return null;
		}

		/// <summary>Bonds joining an atom of one group to an atom of the other, or null when none.</summary>
		public static ArrayList FindCrossBondsBetween(Sgroup abb1, Sgroup abb2)
		{
			Molecule mol = abb1.Molecule ?? abb2.Molecule;
			ArrayList at1 = abb1.Atoms, at2 = abb2.Atoms, list = null;
			if (mol == null || mol.Bonds == null || at1 == null || at2 == null)
				return null;
			foreach (Bond b in mol.Bonds)
			{
				Atom a0 = b.GetAtom(0), a1 = b.GetAtom(1);
				if ((at1.Contains(a0) && at2.Contains(a1)) || (at1.Contains(a1) && at2.Contains(a0)))
					(list ?? (list = new ArrayList())).Add(b);
			}
			return list;
		}

		/// <summary>Whether the first bond's middle lies at a greater y than the second's.</summary>
		public bool FirstBondAboveSecondBond(Bond b1, Bond b2)
		{
			return b1.GetAtom(0).Xyz.y + b1.GetAtom(1).Xyz.y > b2.GetAtom(0).Xyz.y + b2.GetAtom(1).Xyz.y;
		}

		/// <summary>The y coordinate of the bond's atom that belongs to this group (0 for no bond).</summary>
		private double _ycoordofinsideatom(Bond b)
		{
			if (b == null)
				return 0;
			return (HasChild(b.GetAtom(0)) ? b.GetAtom(0) : b.GetAtom(1)).Xyz.y;
		}
	}
}
