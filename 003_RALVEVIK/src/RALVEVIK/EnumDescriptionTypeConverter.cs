/*
 * Type converter that turns an enum value into the text of its DescriptionAttribute when that text
 * is non-empty, and otherwise into the member name. Conversions to any type other than string go
 * to the base EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace RALVEVIK
{    
    // Description Converter for ENUMs (https://stackoverflow.com/a/5460892)
    internal class EnumDescriptionTypeConverter : System.ComponentModel.EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type) : base(type) { }
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // Flag combinations and undefined values format to text that names no field,
                    // so GetField returns null and the result is an empty string, as it is for a
                    // null value.
                    FieldInfo fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description))) ? attributes[0].Description : value.ToString();
                    }
                }
                return string.Empty;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
