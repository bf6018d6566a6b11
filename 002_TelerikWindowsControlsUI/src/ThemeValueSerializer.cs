using System.Windows.Markup;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// XAML value serializer that hands all conversions to a ThemeConverter. It claims it can
    /// convert any string and any value, so failures only show up inside the converter calls.
    /// </summary>
    public class ThemeValueSerializer : ValueSerializer
    {
        private ThemeConverter converter = new ThemeConverter();

        public override bool CanConvertFromString(string value, IValueSerializerContext context)
        {
            return true;
        }

        public override bool CanConvertToString(object value, IValueSerializerContext context)
        {
            return true;
        }

        public override object ConvertFromString(string value, IValueSerializerContext context)
        {
            return this.converter.ConvertFrom(value);
        }

        public override string ConvertToString(object value, IValueSerializerContext context)
        {
            // The converter's result is cast to string, so a non-string result throws
            // InvalidCastException.
            return (string)this.converter.ConvertTo(value, typeof(string));
        }
    }
}
