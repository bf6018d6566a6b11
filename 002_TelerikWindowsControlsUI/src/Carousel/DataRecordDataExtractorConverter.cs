using System;
using System.Windows.Data;
using System.Windows;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI.Carousel
{
    /// <summary>
    /// Allows for using a <see cref="DataRecord"/> in a DataTemplate.
    /// </summary>
    public class DataRecordDataExtractorConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataRecord record = value as DataRecord;
            if (record != null)
            {
                return record.Data;
            }
            return value;
        }

        /// <summary>
        /// Converts the value back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
