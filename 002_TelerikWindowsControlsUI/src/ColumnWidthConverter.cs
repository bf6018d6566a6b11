/*
 * Turns a column GridLength into a fixed pixel GridLength, or into a plain double when the binding
 * target is a double. Star values are scaled by the pixels-per-star size, and Auto becomes 0.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Telerik.Windows.Controls.UI
{
    #region ColumnWidthConverter

    [ValueConversion(typeof(GridLength), typeof(GridLength))]
    public class ColumnWidthConverter : IValueConverter
    {
        GridViewItemsControl gridView;

        /// <summary>
        /// Pixels per star, used only when no parent control was supplied.
        /// </summary>
        private const double StarSize = 50;

        /// <summary>
        /// The parent may be null; ConvertStarToDouble then falls back to StarSize.
        /// </summary>
        public ColumnWidthConverter(GridViewItemsControl parentItemsControl)
        {
            this.gridView = parentItemsControl;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (((GridLength)value).IsStar)
            {
                // GridLength takes no negative size, which a star unit gives while the viewport
                // is narrower than the fixed columns.
                value = new GridLength(Math.Max(0, this.ConvertStarToDouble((GridLength)value)));
            }
            else if (((GridLength)value).IsAuto)
            {
                // Auto has no pixel size of its own here, so it is mapped to a zero width.
                value = new GridLength(0);
            }

            // Both branches return a converted value: a double target gets the raw number, and any
            // other target gets the GridLength.
            if (targetType == typeof(double))
            {
                return ((GridLength)value).Value;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Multiplies the star count by pixels per star. For example, 2* with no parent gives 2 ×
        /// 50 = 100.
        /// </summary>
        private double ConvertStarToDouble(GridLength gridLength)
        {
            double actualSize;

            if (this.gridView == null)
            {
                actualSize = StarSize;
            }
            else
            {
                actualSize = this.gridView.GetStarSizeInPixels();
            }

            return gridLength.Value * actualSize;
        }

        /// <summary>
        /// Passes the value back unchanged, with no reverse conversion.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    #endregion
}
