using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// CustomTypeDescriptor with globalized enum categories, display
    /// names, and descriptions.
    /// </summary>
    [
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public class GlobalizedTypeDescriptor : ICustomTypeDescriptor
    {
        // The underlying object this descriptor is for
        private Object _obj;
        // Local data store of the display name for the enum values. Loaded from the dictionary obtained from the resources
        private IDictionary _map;

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalizedTypeDescriptor"/> class for the 
        /// specified object.
        /// </summary>
        /// <param name="obj">The object to create the object descriptor for.</param>
        public GlobalizedTypeDescriptor(Object obj)
        {
            // Presents one object with localized property labels and hides properties that have no
            // real category. A null obj throws here. Resources are named after the runtime type,
            // in that type's assembly.
            Type t = obj.GetType();
            // resource base name is full type name (with namespace)
            string resourceBaseName = t.FullName;
            // resource assembly is type's assembly
            Assembly assembly = t.Assembly;

            _obj = obj;

            ResourceManager rm = new ResourceManager(resourceBaseName, assembly);
            _InitFromResourceManager(rm);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalizedTypeDescriptor"/> class for the 
        /// specified object. with the given resource base name and the assembly containing the resources
        /// </summary>
        /// <param name="obj">The object to globalize</param>
        /// <param name="baseName">The resource base name</param>
        /// <param name="assembly">the assembly containing the resources</param>
        public GlobalizedTypeDescriptor(Object obj, string baseName, Assembly assembly)
        {
            _obj = obj;

            // Even with another base name, keys are prefixed with the object's runtime type name.
            // That is the layout GlobalizedPropertyDescriptor looks up.
            ResourceManager rm = new ResourceManager(baseName, assembly);
            _InitFromResourceManager(rm);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GlobalizedTypeDescriptor"/> class for the 
        /// specified object. 
        /// </summary>
        /// <param name="obj">The object to globalize</param>
        /// <param name="map">A <see cref="IDictionary"/> that represents the resource Dictionary for display name, category, and description</param>
        public GlobalizedTypeDescriptor(Object obj, IDictionary map)
        {
            _obj = obj;
            // Keys must be "<obj type full name>.<property>.<suffix>". Enum properties also need
            // "<enum full name>.<member>.DisplayName".
            _map = map;
        }

        private void _InitFromResourceManager(ResourceManager rm)
        {
            _map = new HybridDictionary();
            // Grab the resource set for the culture we're currently in
            ResourceSet rs = rm.GetResourceSet(CultureInfo.CurrentUICulture, true, true);

            // walk through each resource and cache it away in our HybridDictionary
            foreach (DictionaryEntry de in rs)
            {
                string key = (string) de.Key;
                // For example, "Prop.Category" becomes "Ns.Type.Prop.Category". The culture is
                // read once, at construction.
                key = _obj.GetType().FullName + "." + key;
                object val = de.Value;
                _map.Add(key, val);
            }
        }

        #region Display functions

        /// <summary>
        /// Returns a collection of custom attributes for this instance of a component.
        /// </summary>
        /// <returns>An <see cref="AttributeCollection"/> containing the attributes for this object.</returns>
        public AttributeCollection GetAttributes()
        {
            // Passing true ignores the object's own ICustomTypeDescriptor. If the object returns
            // this class as its descriptor, the call does not come back here.
            return TypeDescriptor.GetAttributes(_obj, true);
        }

        /// <summary>
        /// Returns the class name of this instance of a component.
        /// </summary>
        /// <returns>The class name of the object, or null if the class does not have a name.</returns>
        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(_obj, true);
        }

        /// <summary>
        /// Returns the name of this instance of a component.
        /// </summary>
        /// <returns>The name of the object, or null if the object does not have a name.</returns>
        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(_obj, true);
        }

        /// <summary>
        /// Returns a type converter for this instance of a component.
        /// </summary>
        /// <returns>A <see cref="TypeConverter"/> that is the converter for this object, or null if there is no <see cref="TypeConverter"/> for this object.</returns>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(_obj, true);
        }

        /// <summary>
        /// Returns the default event for this instance of a component.
        /// </summary>
        /// <returns>An <see cref="EventDescriptor"/> that represents the default event for this object, or null if this object does not have events.</returns>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(_obj, true);
        }

        /// <summary>
        /// Returns the default property for this instance of a component.
        /// </summary>
        /// <returns>A <see cref="PropertyDescriptor"/> that represents the default property for this object, or null if this object does not have properties.</returns>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(_obj, true);
        }

        /// <summary>
        /// Returns an editor of the specified type for this instance of a component.
        /// </summary>
        /// <param name="type">A <see cref="Type"/> that represents the editor for this object.</param>
        /// <returns>An <see cref="Object"/> of the specified type that is the editor for this object, or null if the editor cannot be found.</returns>
        public object GetEditor(Type type)
        {
            return TypeDescriptor.GetEditor(_obj, type, true);
        }

        /// <summary>
        /// Returns the events for this instance of a component.
        /// </summary>
        /// <returns>An <see cref="EventDescriptorCollection"/> that represents the events for this component instance.</returns>
        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(_obj, true);
        }

        /// <summary>
        /// Returns the events for this instance of a component using the attribute array as a filter.
        /// </summary>
        /// <param name="attributes">An array of type <see cref="Attribute"/> that is used as a filter.</param>
        /// <returns>An <see cref="EventDescriptorCollection"/> that represents the events that match the specified attributes for this component instance.</returns>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(
                _obj, attributes, true);
        }

        /// <summary>
        /// helper function to determine if we should filter out that Descriptor
        /// </summary>
        /// <param name="g"></param>
        /// <returns></returns>
        protected bool ShouldFilterThatDescriptor(GlobalizedPropertyDescriptor g)
        {
            // A property is shown only when the map gives it a category other than the default one
            // or "__hidden__".
            bool shouldFilter = false;

            if (g == null)
            {
                shouldFilter = true;
            }
            else if (g.Category == null || CategoryAttribute.Default.Category.Equals(g.Category) 
                                        || "__hidden__".Equals(g.Category))
            {
                // For the branding UI, if the category is "__hidden__", do not add it
                shouldFilter = true;
            }
            return shouldFilter;

        }


        /// <summary>
        /// Returns the properties for this instance of a component.
        /// </summary>
        /// <returns>A <see cref="PropertyDescriptorCollection"/> that represents the properties for this component instance.</returns>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(_obj, true);
            // A collection built from a null array starts empty and still accepts Add.
            PropertyDescriptorCollection newProps = new PropertyDescriptorCollection(null);

            foreach (PropertyDescriptor oldProp in props)
            {
                // Every wrapper shares this one map, so enum converters read it too and no
                // resource lookup is done per property.
                // Bound to the runtime type, as the map's keys are, also for a property declared in a base class.
                GlobalizedPropertyDescriptor newGlobalizedProp = new GlobalizedPropertyDescriptor(TypeDescriptor.CreateProperty(_obj.GetType(), oldProp), _map);

                if (!ShouldFilterThatDescriptor(newGlobalizedProp))
                {
                    newProps.Add(newGlobalizedProp);
                }
            }
            return newProps;
        }

        /// <summary>
        /// Returns the properties for this instance of a component using the attribute array as a filter.
        /// </summary>
        /// <param name="attributes">An array of type <see cref="Attribute"/> that is used as a filter.</param>
        /// <returns>A <see cref="PropertyDescriptorCollection"/> that represents the properties for this component instance that match the given set of attributes.</returns>
        public PropertyDescriptorCollection GetProperties(
            Attribute[] attributes)
        {
            PropertyDescriptorCollection props =
                TypeDescriptor.GetProperties(
                    _obj, attributes, true);
            PropertyDescriptorCollection newProps =
                new PropertyDescriptorCollection(
                    null);

            foreach (PropertyDescriptor oldProp in props)
            {
                // The filter attributes are also attached to each wrapper.
                GlobalizedPropertyDescriptor newGlobalizedProp = new GlobalizedPropertyDescriptor(TypeDescriptor.CreateProperty(_obj.GetType(), oldProp), attributes, _map);

                if (!ShouldFilterThatDescriptor(newGlobalizedProp))
                {
                    newProps.Add(newGlobalizedProp);
                }
            }
            return newProps;

        }

        /// <summary>
        /// Returns an object that contains the property described by the specified property descriptor.
        /// </summary>
        /// <param name="pd">A <see cref="PropertyDescriptor"/> that represents the property whose owner is to be found.</param>
        /// <returns></returns>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The wrapped object owns every property, including hidden ones.
            return _obj;
        }
        #endregion

    }
}
