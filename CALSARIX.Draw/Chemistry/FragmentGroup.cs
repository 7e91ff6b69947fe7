using System;
using System.Collections;
using System.ComponentModel;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{

	/// <summary>
	///     Designates a group of objects created together with the Fragment group tool.
	///     These objects are connected together as the owner-member of a set.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class FragmentGroup : ChemObject
	{
		/// <summary>
		/// Parent group set by the enclosing group's PrepareSkObjects; it is null for a top-level
		/// group.
		/// </summary>
		internal Node CNode;
		/// <summary>
		/// The list this group added itself to during PrepareSkObjects, owned by the caller.
		/// </summary>
		internal ArrayList CList;
		/// <summary>
		/// Filled by nested groups' PrepareSkObjects and written by Write; null until
		/// PrepareSkObjects runs.
		/// </summary>
		internal ArrayList Objects;

		/// <summary> Ctor </summary>
		// ----------------------------------
		public FragmentGroup()
			: base(OTYPE)
		{
		}

		/// <summary> clone node </summary>
		// ----------------------------------
		public override object Clone()
		{
			var fg = new FragmentGroup();
			fg.CopyProperties(this);
			return fg;
		}

		/// <summary>
		///     Return true if I have no living children left and do not want
		///     to live either.
		/// </summary>
		// ----------------------------------
		public override bool LostWillToLiveAfterLosingChild(Node lostChild)
		{
			var types = ChildrenTypes;
			int numAllKids = 0;
			if (types != null)
				foreach (NodeProperty p in types)
				{
					var kids = GetChildrenOfType(p);
					if (kids != null)
						numAllKids += kids.Count;
				}
			// One child or none left counts as having nothing to group, so the group asks to be
			// removed unless alwaysLiveAfterLosingChild is set.
			if (numAllKids <= 1 && !alwaysLiveAfterLosingChild)
				return true;
			return false;
		}

		/// <summary> Create the Chemdraw skc object </summary>
		// ----------------------------------
		public override void PrepareSkObjects(
			SkcWriter w,
			ArrayList al)
		{
			// Recreated on each call so objects from an earlier prepare pass are not written
			// twice.
			Objects = new ArrayList();
			CList = al;
			CList.Add(this);
			var groups = GetChildrenOfType(OTYPE);
			if (groups != null)
				foreach (FragmentGroup group in groups)
				{
					// Nested groups record this group as their parent and add themselves to this
					// group's Objects, not to the caller's list.
					group.CNode = this;
					group.PrepareSkObjects(w, Objects);
				}
		}

		/// <summary> Searches everything to see if I contain the node </summary>
		// ----------------------------------
		public bool Contains(Node node)
		{
			// Recurses into nested groups, but checks only direct children of a fragment through
			// HasChild.
			foreach (Node n in this)
				if (n is FragmentGroup && (n as FragmentGroup).Contains(node))
					return true;
				else if (n is Fragment && (n as Fragment).HasChild(node))
					return true;
				else if (n == node)
					return true;
			return false;
		}

		/// <summary> Returns an ArrayList of all children of type. I search all nested fragments </summary>
		// ----------------------------------
		public ArrayList GetAllContainedChilds(NodeProperty[] types)
		{
			var al = new ArrayList();
			// Collects matching direct children first, then those inside direct child fragments,
			// then those of nested groups; the result can hold duplicates.
			var iter = getChildIterator(types, true);
			while (iter.MoveNext())
				al.Add(iter.Current);
			var frags = GetChildrenOfType(Fragment.OTYPE);
			if (frags != null)
				foreach (var o in frags)
				{
					var f = (Fragment) o;
					iter = f.getChildIterator(types, true);
					while (iter.MoveNext())
						al.Add(iter.Current);
				}
			var fg = GetChildrenOfType(OTYPE);
			if (fg != null)
				foreach (FragmentGroup group in fg)
					al.AddRange(group.GetAllContainedChilds(types));
			return al;
		}

		/// <summary> Gets the topmost containg fragment group </summary>
		// ----------------------------------
		public static FragmentGroup GetRootFragmentGroup(Node n)
		{
			// A fragment parent is climbed before a group parent, so a group holding the fragment
			// is still reached on the next call.
			var f = (Fragment) n.GetParent(Fragment.OTYPE);
			if (f != null)
				return GetRootFragmentGroup(f);
			var fg = (FragmentGroup) n.GetParent(OTYPE);
			if (fg != null)
				return GetRootFragmentGroup(fg);
			// Reached only when n has neither parent; returns n itself if it is a group, so a node
			// outside any group gives null.
			if (n is FragmentGroup)
				return n as FragmentGroup;
			return null;
		}

		/// <summary> Do the translate </summary>
		// ----------------------------------
		public override void Translate(double xtrans, double ytrans)
		{
			foreach (Node child in this)
				child.Translate(xtrans, ytrans);
		}

		/// <summary> Do the translate </summary>
		// ----------------------------------
		public override void Translate(double xtrans, double ytrans, double ztrans)
		{
			foreach (Node child in this)
				child.Translate(xtrans, ytrans, ztrans);
		}

		/// <summary> Do the rotate </summary>
		// ----------------------------------
		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			foreach (Node child in this)
				child.Rotate(centerOfRotation, theta);
		}

		/// <summary> Do the resize </summary>
		// ----------------------------------
		public override void Resize(double originx, double originy, double ratiox, double ratioy)
		{
			foreach (Node child in this)
				child.Resize(originx, originy, ratiox, ratioy);
		}

		/// <summary> do the work </summary>
		// ----------------------------------
		public static ArrayList GetObjectListFromSelection(ArrayList selection)
		{
			var newSelection = new ArrayList();
			foreach (Node node in selection)
			{
				// Atoms, bonds and other fragment children are dropped when their fragment or any
				// enclosing group is selected, so a move does not apply twice.
				var par = node.GetParent(Fragment.OTYPE) as Fragment;
				if (par != null && !(node is Fragment))
				{
					// child atom/bond, if parent of this atom is not selected
					if (selection.Contains(par))
						continue;

					var frag = (FragmentGroup) par.GetParent(OTYPE);
					bool superFragSelected = false;
					while (frag != null && !superFragSelected)
					{
						if (selection.Contains(frag))
							superFragSelected = true;
						frag = (FragmentGroup) frag.GetParent(OTYPE);
					}
					if (superFragSelected)
						continue;
					newSelection.Add(node);
					continue;
				}
				else if (par != null)
				{
					// Node is a fragment, if a superfrag is
					// selected -- then do not add this!
					bool superFragSelected = false;
					// For a fragment, the walk starts at its own parent fragment, so only selected
					// enclosing fragments drop it.
					while (par != null && !superFragSelected)
					{
						if (selection.Contains(par))
							superFragSelected = true;
						par = (Fragment) par.GetParent(Fragment.OTYPE);
					}
					if (superFragSelected)
						continue;
				}

				// Node is not a fragment child, if parent Frag
				// is selected -- then do not add this!
				var fg = (FragmentGroup) node.GetParent(OTYPE);
				bool parFragSelected = false;
				while (fg != null && !parFragSelected)
				{
					if (selection.Contains(fg))
						parFragSelected = true;
					fg = (FragmentGroup) fg.GetParent(OTYPE);
				}
				if (parFragSelected)
					continue;

				// if we have made it until here, we are save to add this
				// node to the selection
				newSelection.Add(node);
			}

			return newSelection;
		}

		/// <summary> Attempt at speeding this up </summary>
		// ----------------------------------
		private static void addAllChilds(
			ArrayList to,
			Fragment fg)
		{
			foreach (Node n in fg)
				if (!to.Contains(n))
					to.Add(n);
		}

		/// <summary> Attempt at speeding this up </summary>
		// ----------------------------------
		private static void addAllChilds(
			ArrayList to,
			FragmentGroup fg,
			bool expandFrags)
		{
			if (fg.Children == null)
				return;
			foreach (Node n in fg)
			{
				if (!to.Contains(n))
					to.Add(n);
				// Non-short-circuit '&' here only evaluates both sides; the result is the same as
				// '&&'.
				if (n is Fragment & expandFrags)
					addAllChilds(to, n as Fragment);
				else if (n is FragmentGroup)
					addAllChilds(to, n as FragmentGroup, expandFrags);
			}
		}

		/// <summary> rm </summary>
		// ----------------------------------
		public static void RemoveAllFragmentChildren(ArrayList list)
		{
			// remove all nodes, whose parents are already in the list
			// (we do not want to have child AND parent in the list)
			for (int i = 0; i < list.Count; ++i)
			{
				var a = list[i] as Atom;
				if (a != null && list.Contains(a.GetParent(Fragment.OTYPE)))
				{
					// Decrementing i after RemoveAt makes the next pass look at the element that
					// moved into this slot.
					list.RemoveAt(i--);
					continue;
				}
				var b = list[i] as Bond;
				if (b != null && list.Contains(b.GetParent(Fragment.OTYPE)))
				{
					list.RemoveAt(i--);
					continue;
				}
				var s = list[i] as Sgroup;
				if (s != null && list.Contains(s.GetParent(Fragment.OTYPE)))
				{
					list.RemoveAt(i--);
					continue;
				}
			}

			// remove Fragments in the list, if they have a super.
			for (int i = 0; i < list.Count; ++i)
			{
				var f = (Fragment) (list[i] as Node).GetParent(Fragment.OTYPE);
				// Fragments inside an Rgroup or reaction arrow are kept even when their parent
				// fragment is listed.
				if (f != null && f.GetParent(Rgroup.OTYPE) == null && f.GetParent(ReactionArrow.OTYPE) == null && list.Contains(f))
				{
					list.RemoveAt(i);
					i--;
					continue;
				}

				// The bound check guards the case where the first block left i past the end.
				if (i < list.Count && list[i] is Fragment)
				{
					var frag = list[i] as Fragment;
					var top = frag.GetTopFragParent();
					if (top != null && top != frag && list.Contains(top))
					{
						list.RemoveAt(i);
						i--;
						continue;
					}
					// Fragments under a reaction arrow are always removed at this point, whether
					// or not the arrow is listed.
					if (frag.GetParent(ReactionArrow.OTYPE) != null)
					{
						list.RemoveAt(i);
						i--;
						continue;
					}
				}
			}
		}

		/// <summary> if we have a fragment in the list, and have set expandFrags
		/// to true, we descend that fragment, adding the entire tree to the
		/// list.
		/// </summary>
		// ----------------------------------
		public static ArrayList GetAllObjectFromSelection(ArrayList selection, bool expandFrags)
		{
			var list = new ArrayList();
			foreach (Node n in selection)
			{
				// add node if not already in the list
				if (!list.Contains(n))
					list.Add(n);

				// if we need to recursively add all children
				if (n is Fragment & expandFrags)
					addAllChilds(list, (n as Fragment));
				else if (n is FragmentGroup)
					addAllChilds(list, (n as FragmentGroup), expandFrags);
			}

			// Without expansion, children whose parent is also listed are stripped so each object
			// appears once.
			if (!expandFrags)
				RemoveAllFragmentChildren(list);

			return list;
		}

		/// <summary> Returns true if selection contains atoms/bonds from at least 2 fragments </summary>
		// ----------------------------------
		public static bool canGroup(ArrayList sel)
		{
			// make new still ArrayList to do the work
			var workingSel = GetObjectListFromSelection(sel);

			var rootRgroupList = new ArrayList();
			var fragmentList = new ArrayList();
			var atomBondProcessed = new ArrayList();
			int stereoCount = 0;
			foreach (Node n in workingSel)
			{
				// Sequence units can never be grouped.
				if (n is SequenceUnit)
					return false;
				if (n is StereoGroup)
				{
					stereoCount++;
				}
				var frag = (Fragment) n.GetParent(Fragment.OTYPE);
				if (frag != null)
					if (!workingSel.Contains(frag))
					{
						// is the atom/bond in a fragment, but the fragment is not in the selection,
						// atom is somewhere in a fragment, but all children are not selected,
						// so we can not group
						if (frag.GetChild(Fragment.OTYPE) == null)
							return false;
					}
				// process FragmentGroups
				var pg = (FragmentGroup) n.GetParent(OTYPE);
				if (pg != null)
				{
					// A node inside a group that is not itself selected cannot join a new group.
					if (!workingSel.Contains(pg))
						return false;
				}
				if (n is Fragment)
				{
					fragmentList.Add(n);
				}
				else
				{
					atomBondProcessed.Add(n);
				}
				// check for atoms and bonds in Rgroups (can ONLY group different fragments
				// of the same Rgroup
				var nodeRgroup = n.GetParent(Rgroup.OTYPE);
				if (nodeRgroup != null)
				{
					if (!rootRgroupList.Contains(nodeRgroup))
						rootRgroupList.Add(nodeRgroup);
				}
				// Inside an Rgroup only whole fragments of a single Rgroup may be grouped; any
				// loose atom or bond, or a second Rgroup, fails.
				if (rootRgroupList.Count > 0)
				{
					if (atomBondProcessed.Count > 0)
						return false;
					if (rootRgroupList.Count > 1)
						return false;
				}
			}
			// Stereo groups do not count, so two real objects are needed; for example a selection
			// of two fragments and one stereo group gives 3 - 1 = 2, true.
			return (workingSel.Count - stereoCount) > 1;
		}

		/// <summary> Write the skc.  This call is deligated to the skc writer object </summary>
		// ----------------------------------
		public override void Write(SkcWriter w, ArrayList al)
		{
			// The flag makes the writer emit each group once even when it is reached from several
			// lists.
			if (SkcWritten)
				return;
			SkcWritten = true;
			if (Objects == null || Objects.Count <= 0)
				return;
			// Objects are written in z-layer order.
			Objects.Sort(new Molecule.ZLayerComparer());
			bool isSubSketch = false;
			foreach (Node n in Objects)
				if (isSubSketch = n is GraphicsObject)
					break;
			if (isSubSketch)
				w.WriteObjectProperty(SkcWriter.SkObjectsType.subsketch);
			else
			{
				w.WriteObjectProperty(SkcWriter.SkObjectsType.mol);
				w.WriteByteProperty(SkcWriter.SkPropertiesType.Mol_type, 1);
			}
			w.WriteProperty(SkcWriter.SkPropertiesType.Begsketch);
			// The count is cast to short, so more than 32767 objects would not fit.
			w.WriteWordProperty(SkcWriter.SkPropertiesType.Totobjs, (short) Objects.Count);
			for (int i = 0; i < Objects.Count; i++)
				if (!((ChemGraphicsObject) Objects[i]).SkcWritten)
					(Objects[i] as ChemGraphicsObject).Write(w, Objects);
			w.WriteProperty(SkcWriter.SkPropertiesType.Endsketch);
		}

		/// <summary> Get center of chem graphics in this groupNode </summary>
		// ----------------------------------
		public static Point3d GetChemCenterCoordinate(FragmentGroup gr)
		{
			var his = new ArrayList();
			his.Add(gr);

			// Infinite start bounds let the first point set both corners; with no atoms or plus
			// signs the bounds stay infinite.
			var pt1 = new Point3d(double.PositiveInfinity, double.PositiveInfinity);
			var pt2 = new Point3d(double.NegativeInfinity, double.NegativeInfinity);
			// Note: gets only atoms in "nested fragments", substructures are excluded, and should be
			// excluded
			var objs = GetAllObjectFromSelection(his, true);
			foreach (Node obj in objs)
				if (obj is Atom)
				{
					pt1.Min(((Atom) obj).Xyz);
					pt2.Max(((Atom) obj).Xyz);
				}
				else if (obj is ReactionPlus)
				{
					pt1.Min(((ReactionPlus) obj).Coordinate);
					pt2.Max(((ReactionPlus) obj).Coordinate);
				}
			return Point3d.Mid(pt1, pt2);
		}

		/* member variables */
		public static NodeProperty OTYPE = NodeProperty.Create("subsketch");
	}
}
