using System.ComponentModel;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// The definition of a relation in the parent-chilren relationship.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public class Relation
    {
        /// <summary>
        /// Stored as XML attributes, so each relation serialises as a single element.
        /// </summary>
        [XmlAttribute] public string parentId;
        [XmlAttribute] public string childrenId;
    }
}
