/*
 * Holds a length as a number plus a unit (cm, inch, point, decipoint), with a Dynamic flag and an
 * Empty marker. The NumberInX getters turn the stored number into any unit through inches, and
 * ConvertUnit uses them to rewrite the value in place. Text goes out through ToString and comes
 * back through FromString, with the unit written as a short name. Binary serialization stores the
 * unit through UnitString, and XML serialization does the same because Unit is ignored.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Globalization;
using System.Xml;
using CALSARIX.Draw.Foundation;
using CALSARIX.Draw.Renderer;
using System.Resources;
using CALSARIX.Draw.Renderer.Preferences;

namespace CALSARIX.Draw.Renderer.Preferences.TypeEditors {
    #region class NumberUnit

    [Serializable]
    [TypeConverter(typeof(NumberUnitTypeConverterV2))]
    public class NumberUnitV2 :ISerializable {
        double _number;
        Units _unit;
        bool _dynamic;

        /// <summary>
        /// Empty is not part of equality, hashing or binary serialization, so it survives only
        /// through constructors and CopyTo.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool
            Empty;


        public bool Dynamic {
            get {
                return _dynamic;
            }
            set {
                _dynamic = value;
            }
        }

        public NumberUnitV2(bool dyn, double number, Units unit ) {
            _number = number;
            _unit = unit;
            _dynamic = dyn;

        }

        public NumberUnitV2(double number, Units unit) {
            _number = number;
            _unit = unit;
            _dynamic = false;
        }

        /// <summary>
        /// Copies the number, unit and Empty, but the copy always starts with Dynamic false; use
        /// CopyTo when the flag must carry over.
        /// </summary>
        public NumberUnitV2(NumberUnitV2 n) {
            _number = n._number;
            _unit = n._unit;
            _dynamic = false;
            this.Empty = n.Empty;
        }


		public  void CopyTo( NumberUnitV2 target )
		{
			target.Number = _number;
			target.Unit = _unit;
			target.Dynamic = _dynamic;
			target.Empty = Empty;
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public NumberUnitV2( double number, Units unit, bool empty )
		{
			_number = number;
			_unit = unit;
			_dynamic = false;
			this.Empty = empty;

		}

        public NumberUnitV2() { }

        public double Number {
            get {
                return _number;
            }
            set {
                _number = value;
            }
        }

        [XmlIgnore]
        public Units Unit {
            get {
                return _unit;
            }
            set {
                _unit = value;
            }
        }
        /// <summary>
        /// String representation of unit, Yes this is a stupid programmer patch
        /// caused by .Net Xml serializer
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public string UnitString {
            get{
                switch(_unit)
                {
                    case Units.Inch: return "inch";
                    case Units.Point: return "pt";
                    case Units.Decipoint: return "decipoint";
                    case Units.Cm:
                    default: return "cm";
                }
                
            }
            set{
            // Matching is by prefix, so "points" or "inches" also match. Any text that matches
            // none of the cases, including an empty string, becomes Cm, the same fallback the
            // getter uses.
            if ( value.StartsWith( "pt" ) || value.StartsWith("point" ) ) 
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
        /// Every conversion goes through 72 points, or 720 decipoints, per inch and 2.54 cm per
        /// inch; for example 36 pt gives 36 / 72 * 2.54 = 1.27 cm.
        /// </summary>
        public double NumberInCm {
            get {
                switch (Unit) {
                    case (Units.Inch): return (Number * 2.54);
                    case (Units.Point): return (Number / 72.0 * 2.54);
                    case (Units.Decipoint): return (Number / 72.0 / 10 * 2.54);
                    case (Units.Cm): //fall down
					default: return (Number);
                }
            }
        }

        public double NumberInInch {
            get {
                switch (Unit) {
                    case (Units.Cm): return (Number / 2.54);
                    case (Units.Point): return (Number / 72.0);
                    case (Units.Decipoint): return (Number / 72.0 / 10);
                    case (Units.Inch): //fall down 
					default: return (Number);
                }
            }
        }

        /// <summary>
        /// A decipoint is a tenth of a point, so 720 decipoint gives 72 pt, which is 1 inch.
        /// </summary>
        public double NumberInPoint {
            get {
                switch (Unit) {
                    case (Units.Cm): return (Number / 2.54 * 72.0);
                    case (Units.Inch): return (Number * 72.0);
                    case (Units.Decipoint): return (Number/ 10); 
                    case (Units.Point): //fall down 
					default: return (Number);
                }
            }
        }

        /// <summary>
        /// For example 1 cm gives 1 / 2.54 * 720, about 283.46 decipoint.
        /// </summary>
        public double NumberInDecipoint {
            get {
                switch (Unit) {
                    case (Units.Cm): return (Number / 2.54 * 72.0*10);
                    case (Units.Inch): return (Number * 72.0*10);
                    case (Units.Point): return (Number*10);
                    case (Units.Decipoint): //fall down 
					default: return (Number);
                }
            }
        }
        /// <summary>
        /// The target value must be read while Unit still holds the old unit, because the getters
        /// convert from Unit; setting Unit first would leave the number unchanged. For example 2
        /// inch converted to Point gives Number 144, then Unit becomes Point. Any unit not listed
        /// falls into the decipoint branch.
        /// </summary>
        public void ConvertUnit( Units unit)
        {
            if (Unit == unit) return;
            switch (unit)
            {
                case Units.Cm : Number = NumberInCm;break;
                case Units.Inch : Number = NumberInInch;break;
                case Units.Point : Number = NumberInPoint;break;
                case Units.Decipoint :
                default: Number = NumberInDecipoint;break;

            }
            Unit = unit;
        }
        /// <summary>
        /// Takes val divided by 3 as an inch value, then converts it back to the unit the object
        /// had before the call. The stored unit stays the same and only the number changes.
        /// </summary>
        internal void SetValueInObjectUnit( double val )
        {
            var unit = Unit;
            Number =val/3;
            Unit = Units.Inch;
            Dynamic = Dynamic;
            ConvertUnit( unit );
        }

        /// <summary>
        /// When Dynamic is set, only the flag's text is returned, with no number or unit. Otherwise
        /// the number is formatted with the current culture, which matches what FromString(string)
        /// uses to read it back.
        /// </summary>
        public override string ToString()
        {
            if (Dynamic) return Dynamic.ToString();
            else return Number + " " + UnitString + " " + Dynamic.ToString();
        }

        public static NumberUnitV2 FromString(string val)
        {
            return FromString(val, System.Globalization.CultureInfo.CurrentCulture);
        }

        public static NumberUnitV2 FromString(string val, CultureInfo cultureInfo) {
            char[] separator = new char[1];
            separator[0] = ' ';
            // The text is split on single spaces, so extra spaces add empty tokens and change the
            // count the branches below test.
            var nuString = val.Split(separator);
            if (nuString.Length == 2) {
                var retVal = new NumberUnitV2();
                // The number is parsed with the given culture, which is the current culture when
                // FromString is called without one.
                retVal.Number = Convert.ToDouble(nuString[0],cultureInfo);
                retVal.UnitString = nuString[1];
                return retVal;
            } else if (nuString.Length == 3) {
                var retVal = new NumberUnitV2();
                retVal.Number = Convert.ToDouble(nuString[0],cultureInfo);
                retVal.UnitString = nuString[1];
                retVal.Dynamic = Convert.ToBoolean(nuString[2]);
                return retVal;
            } else {
                return null;
            }
        }

        #region ISerializable Members
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Equals(object obj) 
        {
            if (obj is  NumberUnitV2 ){
                NumberUnitV2 nu= obj as NumberUnitV2;
                // Numbers count as equal within 0.0001, but the units must be identical, so 1 inch
                // and 2.54 cm are not Equal.
                return System.Math.Abs(Number-nu.Number) < 0.0001 && Unit == nu.Unit && Dynamic == nu.Dynamic ;
            }else {
                return false;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EqualsInValue( object obj )
        {
            if ( !(obj is NumberUnitV2) ) return false;
            switch ( Unit ) {
                // Converts the other value into this object's unit and compares exactly, with no
                // tolerance. For example, with this = 2.54 cm and other = 1 inch, NumberInCm gives
                // 2.54 and the result is true.
                case Units.Cm: return Number == (obj as NumberUnitV2).NumberInCm;
                case Units.Inch: return Number == (obj as NumberUnitV2).NumberInInch;
                case Units.Point: return Number == (obj as NumberUnitV2).NumberInPoint;
                case Units.Decipoint: return Number == (obj as NumberUnitV2).NumberInDecipoint;
                default: return false;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override int GetHashCode()
        {
	        // Combines the number, the unit text and the flag. Empty is left out, as it is in
	        // Equals.
	        return Number.GetHashCode()+UnitString.GetHashCode()+Dynamic.GetHashCode();
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        public NumberUnitV2(SerializationInfo info, StreamingContext ctxt)
        {
            //Get the values from info and assign them to the appropriate properties
            Number = (double)info.GetValue("Number", typeof(double));
            // The unit is restored through the UnitString setter, so its prefix rules apply. Empty
            // is not read and stays false.
            UnitString = (string)info.GetValue("UnitString", typeof(string));
            Dynamic = (bool)info.GetValue("Dynamic",typeof(bool) );
        }

        //Serialization function.
        [EditorBrowsable( EditorBrowsableState.Never )]
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            //You can use any custom name for your name-value pair. But make sure you
            // read the values with the same name. For ex:- If you write EmpId as "EmployeeId"
            // then you should read the same with "EmployeeId"
            info.AddValue("Number", Number);
            // The unit is written as its short name rather than the enum value, which the
            // constructor above reads back.
            info.AddValue("UnitString", UnitString);
            info.AddValue("Dynamic", Dynamic);
        }
        #endregion

    }
    #endregion



}
