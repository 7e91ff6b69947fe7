/*
 * A reaction plus sign kept as a chem object whose only geometry is one point. Moving or rotating
 * it replaces that point with a shifted copy and, when undo is on, reports the change to the undo
 * manager.
 */
using System;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>The plus sign between two members of a reaction, drawn at Coordinate.</summary>
	public class ReactionPlus : ChemObject
	{
		public static NodeProperty OTYPE = NodeProperty.Create("rxn plus");

		public ReactionPlus() : base(OTYPE) { }

		public override Object Clone()
		{
			ReactionPlus clone = new ReactionPlus();
			clone.CopyProperties(this);
			return clone;
		}

		public Point3d Coordinate
		{
			get { return Xyz; }
			// Stores a new Point3d built from the given one rather than the caller's instance, so
			// later changes to the caller's point don't move the sign; null clears the position.
			set { Xyz = value == null ? null : new Point3d(value); }
		}

		public override void Translate(double dx, double dy, double dz)
		{
			Point3d p = Xyz;
			if (p == null)
				return;
			p = new Point3d(p);
			p.Translate(dx, dy, dz);
			Xyz = p;
			if (UNDOABLE && Undoable)
				undoManager.FireTranslationEvent(this, dx, dy, dz);
		}

		public override void Rotate(Point3d centerOfRotation, double theta)
		{
			Point3d p = Xyz;
			if (p == null || theta == 0 || Double.IsNaN(theta))
				return;
			p = new Point3d(p);
			p.RotateAround(centerOfRotation, theta);
			Xyz = p;
			if (UNDOABLE && Undoable)
				undoManager.FireRotateEvent(this, centerOfRotation, theta);
		}
	}
}
