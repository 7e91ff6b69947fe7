using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// Type converter for Enum values.
    /// </summary>
    [
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public class GlobalizedEnumConverter : EnumConverter
    {
        // the Type of Enum for this converter
        private Type _type;
        /// <summary>
        /// Local data store of the display name for the enum values. Loaded from the dictionary obtained from the resources
        /// </summary>
        private IDictionary _map;

        /// <summary>
        /// Display names are looked up under "&lt;enum full name&gt;.&lt;member&gt;.DisplayName".
        /// Resources are named after the enum type in its own assembly.
        /// </summary>
        public GlobalizedEnumConverter(Type type) : base(type)
        {
            _type = type;

            ResourceManager rm = new ResourceManager(_type.FullName, _type.Assembly);

            _InitFromResourceManager(rm);
        }

        public GlobalizedEnumConverter(Type type, ResourceManager rm) : base(type)
        {
            _type = type;
            _InitFromResourceManager(rm);
        }

        public GlobalizedEnumConverter(Type type, IDictionary map) : base(type)
        {
            _type = type;
            // Keys in the map must already carry the enum full-name prefix.
            _map = map;
        }

        private void _InitFromResourceManager(ResourceManager rm)
        {
            _map = new HybridDictionary();

            // Falls back to parent cultures and is loaded once per converter. Keys get the enum
            // full-name prefix, so this map has the same layout as one passed in.
            ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            // walk through each resource and cache it away in our HybridDictionary
            foreach (DictionaryEntry de in rs)
            {
                string key = (string) de.Key;
                key = _type.FullName + "." + key;
                object val = de.Value;
                _map.Add(key, val);
            }
        }

        private string _GetDisplayName(Enum fromVal)
        {
            return _GetDisplayName(fromVal.ToString());
        }

        private string _GetDisplayName(string valueName)
        {
            // Null when no entry exists. Callers then fall back to EnumConverter.
            return (string) _map[_type.FullName + "." + valueName
                                            + ".DisplayName"];
        }

        private object _GetValueFromName(string displayName)
        {
            // Matches a display name back to a member. When nothing matches, the result is null.
            FieldInfo[] fi = _type.GetFields();
            string resourceBaseName = _type.FullName;

            // look for a matching field
            foreach (FieldInfo info in fi)
            {
                string fieldName = info.Name;
                string currDisplayName = (string) _map[
                    resourceBaseName + "." + fieldName + ".DisplayName"];
                if (displayName.Equals(currDisplayName))
                {
                    // Enum members are static fields, so the argument to GetValue is ignored.
                    return info.GetValue(fieldName);
                }
            }
            // didn't find a match, return null
            return null;
        }

        // NOTE: TypeConverter.ConvertTo() and TypeConverter.ConvertFrom() will
        // NOTE: throw an exception if you try to pass them a "val" that's the
        // NOTE: wrong type OR null!
        public override object ConvertTo(
            ITypeDescriptorContext context, 
            CultureInfo culture, 
            object fromVal, 
            Type toType)
        {
            if (fromVal is Enum && toType == typeof(string))
            {
                string displayName = _GetDisplayName((Enum) fromVal);
                if (displayName != null)
                {
                    return displayName;
                }
            }
            else if (fromVal is string && toType == typeof(string))
            {
                // A string is taken to be a member name and is mapped to its display name.
                string displayName = _GetDisplayName((string) fromVal);
                if (displayName != null)
                {
                    return displayName;
                }
            }
            return base.ConvertTo(context, culture, fromVal, toType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, 
            CultureInfo culture, 
            object val)
        {
            // An Enum value yields its display name. A string is looked up by display name and
            // reaches EnumConverter only when no display name matches.
            if (val is Enum)
            {
                string displayName = _GetDisplayName((Enum) val);
                if (displayName != null)
                {
                    return displayName;
                }
            }
            else if (val is string)
            {
                object enumVal = _GetValueFromName((string) val);
                if (enumVal != null)
                {
                    return enumVal;
                }
            }
            return base.ConvertFrom(context, culture, val);
        }
    }
}
