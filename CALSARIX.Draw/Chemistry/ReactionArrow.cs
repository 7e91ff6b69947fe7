using System;
using System.Collections;
using CALSARIX.Draw.Chemistry.IO;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>
	/// The arrow of a reaction, from StartCoordinate to EndCoordinate. Its Fragment children are
	/// the containers of the reaction's members: the reactant container (marked with
	/// ARROWPROP_REACTANTS, else the first one), the product container and the reagent container
	/// (IsReagent). Each container holds the member fragments and the plus signs between them.
	/// </summary>
	public class ReactionArrow : ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create("rxn arrow");
		public static NodeProperty ARROWPROP_REACTANTS = NodeProperty.Create("arrow reactants");
		public const ArrowDirType ARROW_RIGHT = ArrowDirType.AtFirst;   // head at EndCoordinate, as CDX reader, Rosdal FORWARD, ConvertGraphicalArrowToChemicalArrow
		public const ArrowStyleType ARROW_POINTY = ArrowStyleType.FilledTriangle;
		public const FailedArrowType ARROW_FAILED_NO = FailedArrowType.None;

		/// <summary>Names of the failed-arrow marks.</summary>
		public static class ReactionArrowFailedType
		{
			public const FailedArrowType FAILED_NONE = FailedArrowType.None;
		}

		private static NodeProperty LAYOUT = NodeProperty.Create("arrow layout");

		public ReactionArrow() : base(OTYPE)
		{
			ArrowDir = ARROW_RIGHT;
			ArrowStyle = ARROW_POINTY;
			ArrowSize = new ArrowSizeStruct(5, 10);
			ArrowShaftSpace = new SizeStruct(5.0);
		}

		public override Object Clone()
		{
			ReactionArrow clone = new ReactionArrow();
			clone.CopyProperties(this);
			return clone;
		}

		/// <summary>Whether the members are laid out around the arrow when drawn.</summary>
		public bool Layout
		{
			get { return GetBooleanProperty(LAYOUT); }
			set { SetBooleanProperty(LAYOUT, value); }
		}

		public Point3d StartCoordinate
		{
			get { Point3d[] c = Coords; return c == null ? null : c[0]; }
			set { Point3d[] c = Coords ?? new Point3d[] { new Point3d(), new Point3d() }; c[0] = new Point3d(value); Coords = c; }
		}

		public Point3d EndCoordinate
		{
			get { Point3d[] c = Coords; return c == null ? null : c[1]; }
			set { Point3d[] c = Coords ?? new Point3d[] { new Point3d(), new Point3d() }; c[1] = new Point3d(value); Coords = c; }
		}

		/// <summary>Makes the arrow the given length, keeping its start and direction.</summary>
		public void SetSize(double length)
		{
			Point3d s = StartCoordinate, e = EndCoordinate;
			if (s == null || e == null)
				return;
			Point3d v = e.Diff(s);
			if (v.IsNullVector())
				v = new Point3d(1, 0);
			v.ScaleTo(length);
			v.Add(s);
			EndCoordinate = v;
		}

		/// <summary>
		/// Sketch-file step for all arrows of a molecule, called once after Molecule.PrepareSkObjects
		/// has put each arrow into its list. The arrows need nothing more before they are written.
		/// </summary>
		public static new void PrepareSkObjects(SkcWriter w, ArrayList al)
		{
		}

		public override void Translate(double dx, double dy)
		{
			Translate(dx, dy, 0);
		}

		public override void Translate(double dx, double dy, double dz)
		{
			Point3d[] c = Coords;
			if (c != null)
			{
				foreach (Point3d p in c)
					p.Translate(dx, dy, dz);
				Coords = c;
			}
			if (UNDOABLE && Undoable)
				undoManager.FireTranslationEvent(this, dx, dy, dz);
		}

		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			Point3d[] c = Coords;
			if (c == null || theta == 0 || Double.IsNaN(theta))
				return;
			foreach (Point3d p in c)
				p.RotateAround(centerOfRotation, theta);
			Coords = c;
			if (UNDOABLE && Undoable)
				undoManager.FireRotateEvent(this, centerOfRotation, theta);
		}

		#region containers and members

		private ArrayList Containers
		{
			get { return GetChildrenOfType(Fragment.OTYPE) ?? new ArrayList(); }
		}

		private Fragment ReactantContainer
		{
			get
			{
				Fragment first = null;
				foreach (Fragment f in Containers)
				{
					if (f.HasProperty(ARROWPROP_REACTANTS))
						return f;
					if (first == null && !f.IsReagent)
						first = f;
				}
				return first;
			}
		}

		private Fragment ProductContainer
		{
			get
			{
				Fragment reactants = ReactantContainer;
				foreach (Fragment f in Containers)
					if (f != reactants && !f.IsReagent)
						return f;
				return null;
			}
		}

		private Fragment ReagentContainer
		{
			get
			{
				foreach (Fragment f in Containers)
					if (f.IsReagent)
						return f;
				return null;
			}
		}

		private static ArrayList Members(Fragment container, NodeProperty type)
		{
			ArrayList l = container == null ? null : container.GetChildrenOfType(type);
			return l ?? new ArrayList();
		}

		public int ReactantCount { get { return Members(ReactantContainer, Fragment.OTYPE).Count; } }

		public int ProductCount { get { return Members(ProductContainer, Fragment.OTYPE).Count; } }

		public int ReagentCount { get { return Members(ReagentContainer, Fragment.OTYPE).Count; } }

		/// <summary>Reactants first, then products.</summary>
		public Fragment GetReactionComponent(int index)
		{
			ArrayList r = Members(ReactantContainer, Fragment.OTYPE);
			if (index < r.Count)
				return (Fragment)r[index];
			ArrayList p = Members(ProductContainer, Fragment.OTYPE);
			index -= r.Count;
			return index < p.Count ? (Fragment)p[index] : null;
		}

		/// <summary>Plus signs: those between reactants from 0, those between products from ReactantCount; null past the end.</summary>
		public ReactionPlus GetReactionComponentPlus(int index)
		{
			int reactants = ReactantCount;
			ArrayList l = Members(index < reactants ? ReactantContainer : ProductContainer, ReactionPlus.OTYPE);
			if (index >= reactants)
				index -= reactants;
			return index < l.Count ? (ReactionPlus)l[index] : null;
		}

		public ArrayList GetReagents()
		{
			return Members(ReagentContainer, Fragment.OTYPE);
		}

		public Fragment GetReagent(int index)
		{
			ArrayList l = GetReagents();
			return index < l.Count ? (Fragment)l[index] : null;
		}

		/// <summary>Clears the atom-atom mapping numbers of the reaction's atoms.</summary>
		public void RemoveMapping()
		{
			foreach (Fragment container in Containers)
				foreach (Fragment member in Members(container, Fragment.OTYPE))
					foreach (Atom a in member.Atoms ?? new ArrayList())
						if (a.AtomAtomMappingNumber != 0)
							a.AtomAtomMappingNumber = 0;
		}

		#endregion

		#region putting fragments into the reaction

		/// <summary>
		/// Puts every fragment of the molecule that is not yet a member into the reaction by where
		/// it lies along the arrow: before its start a reactant, past its end a product, beside it a
		/// reagent; containers are made as needed.
		/// </summary>
		public void CleanUpReaction(Molecule m)
		{
			Point3d s = StartCoordinate, e = EndCoordinate;
			ArrayList frags = m.GetChildrenOfType(Fragment.OTYPE);
			if (s == null || e == null || frags == null)
				return;
			Point3d dir = e.Diff(s);
			double len = dir.Length;
			if (len == 0)
				return;
			dir.Scale(1.0 / len);
			ArrayList containers = Containers;
			foreach (Fragment f in new ArrayList(frags))
			{
				if (containers.Contains(f) || f.GetParent(Fragment.OTYPE) != null || f.GetParent(Rgroup.OTYPE) != null)
					continue;
				ArrayList atoms = f.Atoms;
				if (atoms == null || atoms.Count == 0)
					continue;
				Point3d c = new Point3d();
				foreach (Atom a in atoms)
					c.Add(a.Xyz);
				c.Scale(1.0 / atoms.Count);
				double along = c.Diff(s).Dot(dir);
				if (along > len && ReactantContainer == null)
				{
					// the reactants' container comes first, as in a read rxnfile: the first one is taken for the reactants
					Fragment reactants = new Fragment();
					reactants.SetProperty(ARROWPROP_REACTANTS, true);
					AddChild(reactants);
					m.AddChild(reactants);
				}
				Fragment container = along < 0 ? ReactantContainer : along > len ? ProductContainer : ReagentContainer;
				if (container == null)
				{
					container = new Fragment();
					if (along >= 0 && along <= len)
						container.IsReagent = true;
					else if (along < 0)
						container.SetProperty(ARROWPROP_REACTANTS, true);
					AddChild(container);
					m.AddChild(container);
					containers = Containers;
				}
				f.IsReagent = container.IsReagent;
				container.AddChild(f);
			}
		}

		/// <summary>Puts stray fragments into the reaction and marks the reactant container.</summary>
		public void RearrangeReaction(Molecule m)
		{
			CleanUpReaction(m);
			Fragment reactants = ReactantContainer;
			if (reactants != null && !reactants.HasProperty(ARROWPROP_REACTANTS))
				reactants.SetProperty(ARROWPROP_REACTANTS, true);
		}

		#endregion
	}
}
