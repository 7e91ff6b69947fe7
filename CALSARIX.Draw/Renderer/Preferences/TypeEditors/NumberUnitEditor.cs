/*
 * Lets a PropertyGrid edit NumberUnit and NumberUnitV2 values through a drop-down and through
 * text. EditValue asks the provider for the Windows Forms editor service and turns the incoming
 * value into a NumberUnit with the overridable ToNumberUnit. It then runs the drop-down control
 * and maps the result back through FromNumberUnit, so the V2 editor only replaces those two
 * conversions. The converters parse text with the NumberUnit or NumberUnitV2 FromString method and
 * format with the value's ToString.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms.Design;

namespace CALSARIX.Draw.Renderer.Preferences.TypeEditors
{
    /// <summary>Drop-down PropertyGrid editor of a NumberUnit, over NumberUnitEditorControl.</summary>
    public class NumberUnitEditor : UITypeEditor
    {
        /// <summary>
        /// DropDown makes the grid show an arrow button that calls EditValue, in place of a modal
        /// dialog.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without the editor service, either because no provider was given or because the host
            // offers none, the value comes back unchanged.
            IWindowsFormsEditorService service = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (service == null) return value;
            NumberUnit edited = Edit(service, ToNumberUnit(value));
            // A null result from the control leaves the old value in place, so the grid sees no
            // change.
            return edited == null ? value : FromNumberUnit(edited, value);
        }

        internal static NumberUnit Edit(IWindowsFormsEditorService service, NumberUnit value)
        {
            // DropDownControl returns only when the drop-down closes. The control's NumberUnit is
            // read before the using block disposes the control.
            using (NumberUnitEditorControl control = new NumberUnitEditorControl(value, service))
            {
                service.DropDownControl(control);
                return control.NumberUnit;
            }
        }

        protected virtual NumberUnit ToNumberUnit(object value) => value as NumberUnit;
        protected virtual object FromNumberUnit(NumberUnit n, object old) => n;
    }

    /// <summary>The same editor for a NumberUnitV2 (its Dynamic flag is kept).</summary>
    public class NumberUnitEditorV2 : NumberUnitEditor
    {
        /// <summary>
        /// A V2 value reaches the control as a plain NumberUnit. Any other value gives null, and
        /// the control starts from null.
        /// </summary>
        protected override NumberUnit ToNumberUnit(object value)
            => value is NumberUnitV2 v ? new NumberUnit(v.Number, v.Unit) : null;

        /// <summary>
        /// Dynamic is copied from the old value when that is a NumberUnitV2, and is false
        /// otherwise. Number and unit come from the edit.
        /// </summary>
        protected override object FromNumberUnit(NumberUnit n, object old)
            => new NumberUnitV2(old is NumberUnitV2 v && v.Dynamic, n.Number, n.Unit);
    }

    /// <summary>Converts a NumberUnit to and from its text ("1.5 cm").</summary>
    public class NumberUnitTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
            => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        /// <summary>
        /// When the grid passes no culture, the current culture is used for parsing.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            => value is string s ? NumberUnit.FromString(s, culture ?? CultureInfo.CurrentCulture) : base.ConvertFrom(context, culture, value);
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            => destinationType == typeof(string) && value != null ? value.ToString() : base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>Converts a NumberUnitV2 to and from its text.</summary>
    public class NumberUnitTypeConverterV2 : NumberUnitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            => value is string s ? NumberUnitV2.FromString(s, culture ?? CultureInfo.CurrentCulture) : base.ConvertFrom(context, culture, value);
    }
}
