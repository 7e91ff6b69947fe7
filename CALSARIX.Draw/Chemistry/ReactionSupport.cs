using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
	/// <summary>Where objects stand in a molecule's reaction.</summary>
	public static class ReactionSupport
	{
		public enum ReactionType { NONE, REACTION, REACTION_TYPE_NONE = NONE }

		public enum ObjectReactionType { NONE, REACT, PROD, OBJECT_REACTANT = REACT, OBJECT_PRODUCT = PROD }

		/// <summary>The molecule's reaction arrow, or null.</summary>
		public static ReactionArrow GetArrow(Molecule m)
		{
			return m == null ? null : (ReactionArrow)m.GetChild(ReactionArrow.OTYPE);
		}

		/// <summary>REACTION when the arrow has reactants or products.</summary>
		public static ReactionType GetReactionType(ReactionArrow arrow)
		{
			return (arrow != null && arrow.ReactantCount + arrow.ProductCount > 0) ? ReactionType.REACTION : ReactionType.NONE;
		}

		/// <summary>Whether the object (a fragment, or an atom, bond or other object in one) is in a reactant or a product.</summary>
		public static ObjectReactionType GetObjectLocation(ReactionArrow arrow, Node obj)
		{
			if (arrow == null || obj == null)
				return ObjectReactionType.NONE;
			for (int i = 0; i < arrow.ReactantCount + arrow.ProductCount; i++)
			{
				Fragment member = arrow.GetReactionComponent(i);
				if (member == obj || member.HasDescendant(obj, Fragment.OTYPE))
					return i < arrow.ReactantCount ? ObjectReactionType.REACT : ObjectReactionType.PROD;
			}
			return ObjectReactionType.NONE;
		}
	}
}
