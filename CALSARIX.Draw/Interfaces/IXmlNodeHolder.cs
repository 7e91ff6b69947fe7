/*
 * Declares a readable and writable XmlNode slot for objects that hold one.
 */
using System.Xml;

namespace CALSARIX.Draw.Interfaces
{
    public interface IXmlNodeHolder
	{
        XmlNode Node
		{
            get;

            set;
		}
	}
}
