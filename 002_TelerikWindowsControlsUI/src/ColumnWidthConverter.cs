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

        private const double StarSize = 50;

        public ColumnWidthConverter(GridViewItemsControl parentItemsControl)
        {
            this.gridView = parentItemsControl;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (((GridLength)value).IsStar)
            {
                return this.ConvertStarToDouble((GridLength)value);
            }
            else if (((GridLength)value).IsAuto)
            {
                return 0;
            }
            else if (targetType == typeof(double))
            {
                return ((GridLength)value).Value;
            }
            else
            {
                return value;
            }
        }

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

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    #endregion
}
