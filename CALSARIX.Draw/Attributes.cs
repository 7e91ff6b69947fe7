using System;
using System.Collections;

using System.Xml.Serialization;

namespace CALSARIX.Draw
{
	/// <summary>
	/// Abstract class for using Xml Serialization.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class BaseProperty 
	{
		/// <summary>
		/// The name is written as an XML attribute of the element rather than as a child element,
		/// so every derived property carries it as name="...".
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public string name;
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public BaseProperty(){}
	}

	/// <summary>
	/// Class for using Xml Serialization; just like a Hashtable/Dictionary.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class Property : BaseProperty 
	{
		/// <summary>
		/// Stored as the attribute "value"; the text is kept as a string, and propType is what
		/// records how it should be read back.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute( AttributeName="value" )]
		public string propValue;
		[System.Xml.Serialization.XmlAttribute( AttributeName="type" )]
		public string propType;
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Property(){}
	}

	/// <summary>
	/// Class for using Xml Serialization; just like a Hashtable/Dictionary.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class ArrayListProperty : BaseProperty 
	{
		/// <summary>
		/// Each XmlArrayItem entry lets the serializer write and read that element type inside the
		/// "value" array; an ArrayList member of any other type fails at serialization time.
		/// </summary>
		[System.Xml.Serialization.XmlArray( "value", IsNullable = false)]
		[System.Xml.Serialization.XmlArrayItem( typeof( CALSARIX.Draw.Utils.Point3d ))]
		[System.Xml.Serialization.XmlArrayItem( typeof( System.String ))]
		[System.Xml.Serialization.XmlArrayItem( typeof( System.Int32 ))]
		[System.Xml.Serialization.XmlArrayItem( typeof( Draw.Chemistry.Bond ))]
		public ArrayList propValue;
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ArrayListProperty(){}
	}

	/// <summary>
	/// Class for using Xml Serialization; just like a Hashtable/Dictionary.
	/// </summary>
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class ArrayProperty : BaseProperty 
	{
		/// <summary>
		/// This array accepts only points, strings and ints, unlike ArrayListProperty, which also
		/// allows bonds.
		/// </summary>
		[System.Xml.Serialization.XmlArray( "value", IsNullable = false)]
		[System.Xml.Serialization.XmlArrayItem( typeof( CALSARIX.Draw.Utils.Point3d ))]
		[System.Xml.Serialization.XmlArrayItem( typeof( System.String ))]
		[System.Xml.Serialization.XmlArrayItem( typeof( System.Int32 ))]
		public object[] propValue;
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public ArrayProperty(){}
	}

}
