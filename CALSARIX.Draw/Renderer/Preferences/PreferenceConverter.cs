using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CALSARIX.Draw.Renderer.Preferences
{
    /// <summary>
    /// Expands DisplayPreferences in a PropertyGrid and gives the (cached) XmlSerializer that
    /// reads and writes preferences files.
    /// </summary>
    public class PreferenceConverter : ExpandableObjectConverter
    {
        static XmlSerializer _serializer;
        static readonly object _lock = new object();

        public static XmlSerializer GetXmlSerializer()
        {
            lock (_lock)
                return _serializer ?? (_serializer = new XmlSerializer(typeof(DisplayPreferences)));
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
            => destinationType == typeof(string) && value is DisplayPreferences ? "(Preferences)" : base.ConvertTo(context, culture, value, destinationType);
    }
}
