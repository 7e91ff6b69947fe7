/*
 * Defines a ChemObject subtype whose instances share one static type property and clone by
 * constructing a new instance, then copying properties.
 */
namespace CALSARIX.Draw.Chemistry
{
	using CALSARIX.Draw.Nodes;
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class Feature3DBasisObject : ChemObject
	{
		/// <summary>
		/// One static value, passed to the base constructor by every instance.
		/// </summary>
		public static NodeProperty OTYPE = NodeProperty.Create("3d feature basis object");

		public Feature3DBasisObject() : base(OTYPE)
		{
		}

		public override object Clone()
		{
			Feature3DBasisObject clone = new Feature3DBasisObject();
			clone.CopyProperties(this);
			return clone;
		}
	}
}
