/*
 * Converts between bool values and localized display strings for property grids. Each constructor
 * fills _trueString and _falseString from a resource source: a fixed-name ResourceManager, one the
 * caller passes in, or a dictionary. A lookup that returns null keeps the default "True" or
 * "False". ConvertTo turns a bool into its display string. ConvertFrom turns a matching display
 * string back into a bool. Any other case goes to BooleanConverter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace CALSARIX.Draw.Utils
{
    /// <summary>
    /// Type converter for bool values.
    /// </summary>
    [
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public class GlobalizedBoolConverter : BooleanConverter
    {
        // true and false values
        string _trueString = "True";
        /// <summary>
        /// Defaults used when a resource lookup returns null, so a missing entry still shows
        /// English text.
        /// </summary>
        string _falseString = "False";

        /// <summary>
        /// Initialize the GlobalizedBoolConverter global resources with default values
        /// </summary>
        public GlobalizedBoolConverter()
        {
            // The base name is a fixed string, not derived from GetType(), so lookup needs
            // resources embedded under that exact name in this assembly.
            ResourceManager rm = new ResourceManager("CALSARIX.Draw.Foundation.Util.GlobalizedBoolConverter",
                GetType().Assembly);

            // localized strings
            string temp = rm.GetString("True.DisplayName");
            if (temp != null)
            {
                _trueString = temp;
            }

            temp = rm.GetString("False.DisplayName");
            if (temp != null)
            {
                _falseString = temp;
            }
        }

        /// <summary>
        /// Initialize the GlobalizedBoolConverter resources with the ResourceManager object provided.
        /// </summary>
        /// <param name="resourceManager">ResourceManager object to load bool label data from.</param>
        public GlobalizedBoolConverter(ResourceManager resourceManager)
        {
            // localized strings
            string temp = resourceManager.GetString("True.DisplayName");
            if (temp != null)
            {
                _trueString = temp;
            }

            temp = resourceManager.GetString("False.DisplayName");
            if (temp != null)
            {
                _falseString = temp;
            }
        }

        /// <summary>
        /// Initialize the GlobalizedBoolConverter resources with the IDictionary object provided.
        /// </summary>
        /// <param name="map">IDictionary object to load bool label data from.</param>
        public GlobalizedBoolConverter(IDictionary map)
        {
            // localized strings
            string temp = (string)map["CALSARIX.Draw.Foundation.Util.GlobalizedBoolConverter.True.DisplayName"];
            // Unlike the ResourceManager constructors, dictionary keys carry the full resource
            // prefix before True.DisplayName and False.DisplayName.
            if (temp != null)
            {
                _trueString = temp;
            }

            temp = (string)map["CALSARIX.Draw.Foundation.Util.GlobalizedBoolConverter.False.DisplayName"];
            if (temp != null)
            {
                _falseString = temp;
            }
        }

        public override object ConvertTo(
            ITypeDescriptorContext context, 
            CultureInfo culture, 
            object fromVal, 
            Type toType)
        {
            // Only the bool-to-string pair is handled here; every other combination goes to
            // BooleanConverter.
            if (fromVal is bool && toType == typeof(string))
            {
                if ((bool) fromVal)
                {
                    return _trueString;
                }
                return _falseString;
            }
            return base.ConvertTo(context, culture, fromVal, toType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, 
            CultureInfo culture, 
            object val)
        {
            // A bool input yields its display string, not a bool.
            if (val is bool)
            {
                if ((bool) val)
                {
                    return _trueString;
                }
                return _falseString;

            }
            else if (val is string)
            {
                // The match is exact and case-sensitive, so with a display string of "Yes", the
                // input "yes" matches neither field and falls through to the base converter.
                if (val.Equals(_trueString))
                {
                    return true;
                }
                if (val.Equals(_falseString))
                {
                    return false;
                }
            }
            // Reached for non-bool, non-string inputs and for strings matching neither display
            // value.
            return base.ConvertFrom(context, culture, val);
        }
    }
}
