using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Reflection;
using System.Resources;
// limitations :
// descriptions of the enumerations are not localized.

namespace CALSARIX.Draw.Renderer.Preferences
{
	/// <summary>
	/// An enum converter that displays an enum based on a resource file.
	/// </summary>
	/// <remarks>
	///		<para>An Enum like :
	///				<code>
	///				enum Test
	///				{
	///					A,
	///					B,
	///				}
	///				</code>
	///			will be displayed as defined in your resource file:
	///			<list type="table">
	///				<item>
	///					<term>Test.A.DisplayName</term>
	///					<description>the name to display for A</description>
	///				</item>
	///				<item>
	///					<term>Test.B.DisplayName</term>
	///					<description>the name to display for B</description>
	///				</item>
	///			</list>
	///		</para> 
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class LocalizedEnumConverter : EnumConverter
	{
		private Type _type;
		private IDictionary _UIOverrides;
		private ResourceManager _manager;

		/// <summary>
		/// LocalizedEnumConverter constructor
		/// </summary>
		/// <param name="type">type of the enum</param>
		/// <param name="rm">resource manager in charge of retrieving names for type</param>
		/// <param name="overrides">overrides for display names</param>
		public LocalizedEnumConverter(Type type, ResourceManager rm, IDictionary overrides)
			:base(type)
		{
			_type = type;
			_UIOverrides = overrides;
			_manager = rm;
		}

		private string _GetDisplayName(Enum fromVal)
		{
			return _GetDisplayName(fromVal.ToString());
		}
		
		private string _GetDisplayName(string valueName)
		{
			// The override key is qualified with the enum's full type name, but the resource
			// lookup below uses only the value name.
			string key = _type.FullName + '.' + valueName + ".DisplayName";
			// Stays empty when the resource lookup throws and no override exists.
			string name = "";

			try
			{
				// GetString returns null for a missing key, which makes ConvertTo fall back to the
				// base conversion.
				name = _manager.GetString(valueName + ".DisplayName");
			}
			catch(Exception)
			{
				// we don't care about errors.
			}
			// An override always wins over the resource string.
			if (_UIOverrides != null && _UIOverrides[key] != null)
				name = (string)_UIOverrides[key];
			
			return name;
		}

		private object _GetValueFromName(string displayName)
		{
			// GetFields also returns the enum's instance value field; its display name is looked
			// up like any other name.
			FieldInfo[] fields = _type.GetFields();
			foreach(FieldInfo i in fields)
			{
				string name = _GetDisplayName(i.Name);
				// The first field whose display name matches wins, so duplicate display names
				// resolve to the earliest field.
				if (displayName.Equals(name))
				{
                    return i.GetValue(i.Name);
				}
			}
			// Returned as a boxed int, not as a value of the enum type.
			return 0;
		}

		/// <summary>
		/// conversion of values to different types
		/// </summary>
		/// <param name="context">A formatter context. This object can be used to get additional information about the environment this type converter is being invoked from</param>
		/// <param name="culture">optional culture informations</param>
		/// <param name="fromVal">value to convert</param>
		/// <param name="toType">type to convert to</param>
		/// <returns>the converted value</returns>
		public override object ConvertTo(
			ITypeDescriptorContext context, 
			CultureInfo culture, 
			object fromVal, 
			Type toType)
		{	
			{
				// Only conversions to string are localized; every other target type goes to
				// EnumConverter.
				if (fromVal is Enum && toType == typeof(string))
				{
					string name = _GetDisplayName((Enum)fromVal);
					if (name != null)
						return name;
				}
				else if (fromVal is string && toType == typeof(string))
				{
					string name = _GetDisplayName((string)fromVal);
					if (name != null)
						return name;
				}
			}
			return base.ConvertTo(context, culture, fromVal, toType);
		}

		/// <summary>
		/// conversion from a value to our value type
		/// </summary>
		/// <param name="context">A formatter context. This object can be used to get additional information about the environment this type converter is being invoked from</param>
		/// <param name="culture">optional culture informations</param>
		/// <param name="val">value to convert</param>
		/// <returns>the converted value</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object val)
		{
			if (val is Enum)
			{
				string name = _GetDisplayName((Enum)val);
				if (name != null)
					return name;
			}
			else if (val is string)
			{
				// A string is treated as a display name first, then as the raw member name.
				object value = _GetValueFromName((string)val);
				if (value is Enum)
					return value;
			}
			return base.ConvertFrom(context, culture, val);
		}
	}
}
