/*
 * Declares a chemistry node type with its own OTYPE key and a parameterless constructor that adds
 * nothing.
 */
using System.ComponentModel;
using CALSARIX.Draw.Nodes;

namespace CALSARIX.Draw.Chemistry
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class Modification : ChemObject
	{
        public static NodeProperty OTYPE = NodeProperty.Create("modification");

		public Modification()
		{
		}
	}
}
