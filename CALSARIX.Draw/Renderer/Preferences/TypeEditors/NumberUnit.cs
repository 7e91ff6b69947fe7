using System;
using System.Globalization;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace CALSARIX.Draw.Renderer.Preferences.TypeEditors
{
	/// <summary>
	/// A NumberUnit describe a decimal value and its units as used by the NumberUnitEditor
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(NumberUnitTypeConverter))]
	public class NumberUnit : System.Runtime.Serialization.ISerializable
	{
		#region Members
		
		private double _number;
		private Units _unit;

        /// <summary>
        /// if Empty == true, then Number == 0, and Unit is undefined
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), XmlIgnore]
		public bool Empty;

		#endregion

		#region Constructors

		/// <summary>
		/// Instanciate the object 
		/// </summary>
		/// <param name="number">numeric value</param>
		/// <param name="unit">unit</param>
		public NumberUnit(double number, Units unit)
		{
			_number = number;
			_unit = unit;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="n">other NumberUnit to make a copy of</param>
		public NumberUnit(NumberUnit n)
		{
			_number = n._number;
			_unit = n._unit;
            // The copy keeps the Empty flag along with the number and unit.
            Empty = n.Empty ;
		}

		/// <summary>
		/// Copies the number, unit and empty flag to another NumberUnit
		/// </summary>
		/// <param name="target">NumberUnit receiving the values</param>
		public void CopyTo(NumberUnit target)
		{
			target.Number = _number;
			target.Unit = _unit;
			// Empty is copied too, so the target may become empty even when Number is nonzero.
			target.Empty = Empty;
		}

		/// <summary>
		/// Instanciate the object with an empty flag
		/// </summary>
		/// <param name="number">numeric value</param>
		/// <param name="unit">unit</param>
		/// <param name="empty">true if the value is empty</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NumberUnit(double number, Units unit, bool empty)
		{
			_number = number;
			_unit = unit;
			Empty = empty;
		}

		/// <summary>
		/// Instanciate an empty NumberUnit
		/// </summary>
		public NumberUnit()
		{}

		#endregion

		#region Properties

        /// <summary>
        /// the value of this NumberUnit expressed as type double
        /// </summary>
		public double Number
		{
			get{ return _number;}
			set{ _number = value;}
		}

		/// <summary>
		/// the unit of this NumberUnit
		/// </summary>
		[XmlIgnore]
		public Units Unit
		{
			get{ return _unit;}
			set{ _unit = value;}
		}

		/// <summary>
		/// the unit of this NumberUnit expressed as a string
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string UnitString
		{
			get
			{
				switch(Unit)
				{
					case Units.Inch:
						return "inch";
					case Units.Point:
						return "pt";
					case Units.Decipoint:
						return "decipoint";
					case Units.Cm:
					default:
						return "cm";
				}
			}
			set
			{
				// Matching uses prefixes, so "points" maps to Point. Unknown or blank text falls
				// back to Cm.
				if (value.StartsWith("pt") || value.StartsWith("point"))
					_unit = Units.Point;
				else if (value.StartsWith("inch"))
					_unit = Units.Inch;
				else if (value.StartsWith("decipoint"))
					_unit = Units.Decipoint;
				else
					_unit = Units.Cm;
			}
		}

		/// <summary>
		/// The value of this NumberUnit expressed in CM
		/// </summary>
		public double NumberInCm
		{
			get
			{
				double result;
				switch (Unit)
				{
					case Units.Inch:
						// 1 inch = 2.54 cm, 1 inch = 72 pt, 1 inch = 720 decipoints. Example: 36
						// pt gives 36/72*2.54 = 1.27 cm.
						result = Number * 2.54;
						break;
					case Units.Point:
						result = (Number / 72.0d) * 2.54;
						break;
					case Units.Decipoint:
						result = (Number / 720.0d) * 2.54;
						break;
					case Units.Cm:
					default:
						result = Number;
						break;
				}
				return result;
			}
		}

		/// <summary>
		/// the value of this NumberUnit expressed in inch
		/// </summary>
		public double NumberInInch
		{
			get
			{
				double result;
				switch (Unit)
				{
					case Units.Cm:
						result = Number / 2.54;
						break;
					case Units.Point:
						result = Number/72.0d;
						break;
					case Units.Decipoint:
						result = Number / 720.0d;
						break;
					case Units.Inch:
					default:
						result = Number;
						break;
				}
				return result;
			}
		}

		/// <summary>
		/// the value of this NumberUnit expressed in point;
		/// </summary>
		public double NumberInPoint
		{
			get
			{
				double result;
				switch (Unit)
				{
					case Units.Cm:
						// Example: 2.54 cm gives 1 inch, which is 72 pt.
						result = Number / 2.54 * 72;
						break;
					case Units.Inch:
						result = Number * 72.0d;
						break;
					case Units.Decipoint:
						// 10 decipoints make 1 point, so 15 decipoints give 1.5 pt.
						result = Number / 10.0d;
						break;
					case Units.Point:
					default:
						result = Number;
						break;
				}
				return result;
			}
		}

		/// <summary>
		/// the value of this NumberUnit expressed in decipoint;
		/// </summary>
		public double NumberInDecipoint
		{
			get
			{
				double result;
				switch (Unit)
				{
					case Units.Cm:
						result = Number / 2.54 * 720.0d;
						break;
					case Units.Inch:
						result = Number * 720.0d;
						break;
					case Units.Point:
						result = Number * 10.0d;
						break;
					case Units.Decipoint:
					default:
						result = Number;
						break;
				}
				return result;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// converts the content of the object to another unit
		/// </summary>
		/// <param name="unit">target unit</param>
		public void ConvertUnit(Units unit)
		{
			// Number is read before Unit changes, because the NumberIn* getters convert from the
			// current unit.
			if (Unit != unit)
			{
				switch (unit)
				{
					case Units.Cm :
						Number = NumberInCm;
						break;
					case Units.Inch :
						Number = NumberInInch;
						break;
					case Units.Point :
						Number = NumberInPoint;
						break;
					case Units.Decipoint :
					// Any unrecognized target unit converts as decipoints.
					default:
						Number = NumberInDecipoint;
						break;
				}
				// Setting the unit after the number keeps the pair consistent.
				Unit = unit;
			}
		}

		internal void SetValueInObjectUnit(double val)
		{
			// val is taken as thirds of an inch and converted back to the previous unit. Example:
			// val 3 gives 1 inch, which is 2.54 when the unit was Cm.
			Units previous = Unit;
			Number = val /  3.0;
			Unit = Units.Inch ;
			ConvertUnit(previous);
		}

		#region String

		/// <summary>
		/// Produces a string representation of the content of the NumberUnit
		/// </summary>
		/// <returns>the number followed by a space and the unit</returns>
		public override string ToString()
		{
			// Uses the current culture to format the number, as the one-argument FromString
			// does to parse it.
			return _number + " " + UnitString;
		}

		/// <summary>
		/// Static method to instanciate a NumberUnit from a String.
		/// This method uses the string formatting as implemented in ToString.
		/// </summary>
		/// <param name="val">the string to convert</param>
		/// <returns>a NumberUnit instance</returns>
		public static NumberUnit FromString (string val)
		{
			return FromString(val, CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Static method to instanciate a NumberUnit from a String.
		/// This method uses the string formatting as implemented in ToString.
		/// </summary>
		/// <param name="val">the string to convert</param>
		/// <param name="cultureInfo">culture information to use when converting</param>
		/// <returns>a NumberUnit instance</returns>
		public static NumberUnit FromString (string val, CultureInfo cultureInfo)
		{
			char[] separators = {' '};
			// Expects exactly one space, as ToString writes it. Other forms return null, and a bad
			// number throws.
			string[] parts = val.Split(separators);
			if (parts.Length == 2)
			{
				return new NumberUnit()
					{
						Number = Convert.ToDouble(parts[0], cultureInfo), 
						UnitString = parts[1]
					};
			}
			return null;
		}

		#endregion

		/// <summary>
		/// Return true if the two NumberUnit objects are equals, false otherwise.
		/// </summary>
		/// <remarks>
		/// Testing equality for NumberUnit
		/// <code>
		/// NumberUnit n1 = new NumberUnit(1, Units.Inch);
		/// NumberUnit n2 = new NumberUnit(72, Units.Point);
		/// n1.Equals(n2) -> false; //they are not in the same units
		/// </code>
		/// Testing equality in value for NumberUnit
		/// <code>
		/// NumberUnit n1 = new NumberUnit(1, Units.Inch);
		/// NumberUnit n2 = new NumberUnit(72, Units.Point);
		/// n1.EqualsInValue(n2) -> true; // ? they represent 1 inch / 72 points, thus are the same
		/// </code>
		/// </remarks>
		/// <param name="obj">The NumberUnit object to compare to the current object</param>
		/// <returns>true if the two objects are equal, false otherwise</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool Equals(object obj)
		{
			if (obj is NumberUnit)
			{
				NumberUnit other = obj as NumberUnit;
				// Numbers within 0.0001 in the same unit count as equal, yet GetHashCode hashes
				// the exact number, so equal values can hash differently.
				return (Math.Abs(Number - other.Number) < 0.0001 && Unit == other.Unit);
			}
			return false;
		}

		/// <summary>
		/// Return true if the two NumberUnit objects represents the same number, false otherwise.
		/// </summary>
		/// <remarks>
		/// Testing equality for NumberUnit
		/// <code>
		/// NumberUnit n1 = new NumberUnit(1, Units.Inch);
		/// NumberUnit n2 = new NumberUnit(72, Units.Point);
		/// n1.Equals(n2) -> false; //they are not in the same units
		/// </code>
		/// Testing equality in value for NumberUnit
		/// <code>
		/// NumberUnit n1 = new NumberUnit(1, Units.Inch);
		/// NumberUnit n2 = new NumberUnit(72, Units.Point);
		/// n1.EqualsInValue(n2) -> true; // 1 inch / 72 points, thus are the same
		/// </code>
		/// </remarks>
		/// <param name="obj">The NumberUnit object to compare to the current object</param>
		/// <returns>true if the two objects are equal, false otherwise</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool EqualsInValue(object obj)
		{
			if (!(obj is NumberUnit))
				return false;
			switch (Unit)
			{
				case Units.Cm:
					// Compares exactly after conversion, so floating-point rounding can make
					// equivalent values unequal.
					return (Number == (obj as NumberUnit).NumberInCm );
				case Units.Inch:
					return (Number == (obj as NumberUnit).NumberInInch );
				case Units.Point:
					return (Number == (obj as NumberUnit).NumberInPoint );
				case Units.Decipoint:
					return (Number == (obj as NumberUnit).NumberInDecipoint );
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// implements default hashcode
		/// </summary>
		/// <returns>the hash code</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override int GetHashCode()
		{
			// base.GetHashCode is the reference hash, so two distinct instances rarely share a
			// hash even when Equals is true.
			return base.GetHashCode ()+Number.GetHashCode ()+UnitString.GetHashCode ();
		}

		#endregion

		#region ISerializable

		/// <summary>
		/// deserialization constructor
		/// </summary>
		/// <param name="info">serialization info</param>
		/// <param name="ctxt">serialization context</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public NumberUnit(SerializationInfo info, StreamingContext ctxt) 
		{
			// Empty is not serialized and always comes back false.
			Number = (double)info.GetValue("Number", typeof(double));
			UnitString = (string)info.GetValue("UnitString", typeof(string));
		}

		/// <summary>
		/// GetObjectData as defined by ISerializable
		/// </summary>
		/// <param name="info">serialization info</param>
		/// <param name="ctxt">serialization context</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void GetObjectData(SerializationInfo info, StreamingContext ctxt) 
		{
			info.AddValue("Number", Number);
			// The unit is stored as its string. Prefix parsing on load restores it.
			info.AddValue("UnitString", UnitString);
		}

		#endregion
	}
}
