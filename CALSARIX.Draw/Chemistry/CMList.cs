/*
 * Holds crosslinker entries for XML serialization, where each CMElements item is written as a
 * CMElement element.
 */
using System;
using System.Xml;
using System.Collections;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Chemistry
{
    /// <summary>
    /// Summary description for CMList.
    /// </summary>
    [Serializable]
    public class CMList
    {
        #region public fields
        [XmlElement(typeof(CMElement))]
        public ArrayList CMElements = new ArrayList();
        #endregion
    }
}
