using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// PropertyDescriptor that globalizes enum categories, display names,
    /// and descriptions.
    /// </summary>
    [
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public class GlobalizedPropertyDescriptor : PropertyDescriptor
    {
        // Underlying PropertyDescriptor
        private PropertyDescriptor _basePropertyDescriptor;
        // Local data store of the display name for the enum values. Loaded from the dictionary obtained from the resources
        private IDictionary _map;
        /// <summary>
        /// True only when built from a ResourceManager. It decides which enum converter Converter
        /// creates.
        /// </summary>
        private bool _initializedFromResource;

        /// <summary>
        /// Wraps another descriptor. Value operations are delegated to it, and the display name,
        /// description and category come from the map under "&lt;component full
        /// name&gt;.&lt;property&gt;.&lt;suffix&gt;".
        /// </summary>
        public GlobalizedPropertyDescriptor(PropertyDescriptor desc, ResourceManager rm) : base(desc)
        {
            _basePropertyDescriptor = desc;
            _InitFromResourceManager(rm);
        }

        public GlobalizedPropertyDescriptor(PropertyDescriptor desc, Attribute[] attr, ResourceManager rm)
            : base(desc, attr)
        {
            _basePropertyDescriptor = desc;
            _InitFromResourceManager(rm);
        }

        /// <summary>
        /// The map must use the full key layout described at _GetResourceString.
        /// </summary>
        public GlobalizedPropertyDescriptor(PropertyDescriptor desc, IDictionary map) : base(desc)
        {
            _basePropertyDescriptor = desc;
            _map = map;
        }

        public GlobalizedPropertyDescriptor(PropertyDescriptor desc, Attribute[] attr, IDictionary map)
            : base(desc, attr)
        {
            _basePropertyDescriptor = desc;
            _map = map;
        }

        #region Wrapper overrides

        // All PropertyDescriptor abstract methods must be overidden
        // in the derived class. These implementations delegate to the
        // base class PropertyDescriptor.

        /// <summary>
        /// Gets the type of the component this PropertyDescriptor is bound to.
        /// </summary>
        public override Type ComponentType
        {
            get { return _basePropertyDescriptor.ComponentType; }
        }

        /// <summary>
        /// Gets the type of the property this PropertyDescriptor is bound to.
        /// </summary>
        public override Type PropertyType
        {
            get { return _basePropertyDescriptor.PropertyType; }
        }

        /// <summary>
        /// Gets a value indicating whether this property is read-only.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return _basePropertyDescriptor.IsReadOnly; }
        }

        /// <summary>
        /// Determines a value indicating whether the value of this property needs to be persisted.
        /// </summary>
        /// <param name="component">The component with the property to be examined for persistence.</param>
        /// <returns></returns>
        public override bool CanResetValue(Object component)
        {
            return _basePropertyDescriptor.CanResetValue(component);
        }

        /// <summary>
        /// Retrieves the value of a component property.
        /// </summary>
        /// <param name="component">The property value for this component.</param>
        /// <returns></returns>
        public override object GetValue(Object component)
        {
            return _basePropertyDescriptor.GetValue(component);
        }

        /// <summary>
        /// Resets the value for a property on a component.
        /// </summary>
        /// <param name="component">The property value for this component is reset.</param>
        public override void ResetValue(Object component)
        {
            _basePropertyDescriptor.ResetValue(component);
        }

        /// <summary>
        /// Sets a component property to the specified value.
        /// </summary>
        /// <param name="component">The property value for this component to set.</param>
        /// <param name="val">The new property value of component.</param>
        public override void SetValue(Object component, Object val)
        {
            _basePropertyDescriptor.SetValue(component, val);
        }

        /// <summary>
        /// Determines if the value of a component property should be persistent.
        /// </summary>
        /// <param name="component">The property value for this component to set.</param>
        /// <returns></returns>
        public override bool ShouldSerializeValue(object component)
        {
            return _basePropertyDescriptor.ShouldSerializeValue(component);
        }
        #endregion

        #region Globalisation overrides

        /// <summary>
        /// Gets a type converter for this property.
        /// </summary>
        public override TypeConverter Converter
        {
            get
            {
                // Enum types have System.Enum as their direct base type. A new converter is
                // created on each call.
                if (_basePropertyDescriptor.PropertyType.BaseType == typeof(Enum))
                {
                    if (_initializedFromResource)
                    {
                        // Built from resources, the enum converter loads its own resources named
                        // after the enum type instead of using this map.
                        return new GlobalizedEnumConverter(_basePropertyDescriptor.PropertyType);
                    }
                    else
                    {
                        // The map must also hold "<enum full name>.<member>.DisplayName" entries
                        // for enum properties.
                        return new GlobalizedEnumConverter(_basePropertyDescriptor.PropertyType, _map);
                    }
                }
                else if (_basePropertyDescriptor.PropertyType == typeof(Boolean))
                {
                    // Always uses the bool converter's own resources, whatever map this descriptor
                    // holds.
                    return new GlobalizedBoolConverter();
                }
                else
                {
                    return _basePropertyDescriptor.Converter;
                }
            }
        }

        /// <summary>
        /// Gets the name that can be displayed in the 
        /// property 
        /// grid.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Null when the map has no entry. There is no fallback to the property name.
                return _GetResourceString("DisplayName");
            }
        }

        /// <summary>
        /// Gets the description of the member, as 
        /// specified in the 
        /// DescriptionAttribute.
        /// </summary>
        public override string Description
        {
            get
            {
                return _GetResourceString("Description");
            }
        }

        /// <summary>
        /// Gets the name of the category to which the member 
        /// belongs.
        /// </summary>
        public override string Category
        {
            get
            {
                // A null category causes GlobalizedTypeDescriptor to hide the property.
                return _GetResourceString("Category");
            }
        }

        #endregion

        #region GlobalizedPropertyDescriptor-specific

        /// <summary>
        /// Initialize the GlobalizedPropertyDescriptor with data from the specified resoure manager.
        /// </summary>
        /// <param name="rm">ResourceManager object to load labels from.</param>
        private void _InitFromResourceManager(ResourceManager rm)
        {
            _map = new HybridDictionary();

            // Grab the resource set for the culture we're currently in
            ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            // walk through each resource and cache it away in our HybridDictionary
            // but only pick up values for this particular property
            foreach (DictionaryEntry de in rs)
            {
                string key = (string) de.Key;
                // Keeps only keys of the form "<this property>.<suffix>". A key with no '.' is
                // skipped.
                if (key.LastIndexOf('.') >= 0 && key.Substring(0, key.LastIndexOf('.')).Equals(_basePropertyDescriptor.Name))
                {
                    // Prefixed to match the key that _GetResourceString builds.
                    key = _basePropertyDescriptor.ComponentType.FullName
                          + "." + key;
                    object val = de.Value;
                    _map.Add(key, val);
                }
            }

            _initializedFromResource = true;
        }

        /// <summary>
        /// Retrieve the string values stored in the globalized dictionary for the specified suffix (DisplayName etc.)
        /// </summary>
        /// <param name="suffix"></param>
        /// <returns></returns>
        private string _GetResourceString(string suffix)
        {
            // A non-string resource value under this key throws InvalidCastException.
            return (string) _map
                               [_basePropertyDescriptor.ComponentType.FullName
                                + "." + _basePropertyDescriptor.Name
                                + "." + suffix];
        }

        #endregion
    }
}
