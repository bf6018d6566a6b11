/*
 * A dependency object that holds a carousel item's reflection settings: visibility, opacity, X and
 * Y offsets, hidden percentage, angle, and size offsets. Opacity and HiddenPercentage go through a
 * coerce callback that clamps them to the range 0 to 1. The other properties take any value and
 * only supply defaults.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI.Carousel
{
    public class ReflectionSettings : DependencyObject
    {
        /// <summary>
        /// Defaults to Hidden, so no reflection is shown unless it is switched on.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(ReflectionSettings), new UIPropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Defaults to 0.4 and is coerced into 0 to 1; for example, setting 1.3 stores 1.
        /// </summary>
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(ReflectionSettings),
            new FrameworkPropertyMetadata(0.4, PropertyChanged, PropertyChanging));

        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register("OffsetX", typeof(double), typeof(ReflectionSettings),
            new UIPropertyMetadata(0d));

        /// <summary>
        /// Defaults to a Y offset of 10, while the other offsets and the angle default to 0.
        /// </summary>
        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register("OffsetY", typeof(double), typeof(ReflectionSettings),
            new UIPropertyMetadata(10d));

        /// <summary>
        /// Shares the opacity clamp: the default is 0.5, and for example setting -0.2 stores 0.
        /// </summary>
        public static readonly DependencyProperty HiddenPercentageProperty = DependencyProperty.Register("HiddenPercentage", typeof(double), typeof(ReflectionSettings),
            new FrameworkPropertyMetadata(0.5, PropertyChanged, PropertyChanging));
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(ReflectionSettings),
        new UIPropertyMetadata(0d));

        public static readonly DependencyProperty HeightOffsetProperty = DependencyProperty.Register("HeightOffset", typeof(double), typeof(ReflectionSettings),
            new UIPropertyMetadata(0d));

        public static readonly DependencyProperty WidthOffsetProperty = DependencyProperty.Register("WidthOffset", typeof(double), typeof(ReflectionSettings),
            new UIPropertyMetadata(0d));

        public Visibility Visibility
        {
            get { return (Visibility)this.GetValue(VisibilityProperty); }
            set { this.SetValue(VisibilityProperty, value); }
        }

        public double Opacity
        {
            get { return (double)this.GetValue(OpacityProperty); }
            set { this.SetValue(OpacityProperty, value); }
        }

        public double OffsetY
        {
            get { return (double)this.GetValue(OffsetYProperty); }
            set { this.SetValue(OffsetYProperty, value); }
        }

        public double OffsetX
        {
            get { return (double)this.GetValue(OffsetXProperty); }
            set { this.SetValue(OffsetXProperty, value); }
        }

        public double HiddenPercentage
        {
            get { return (double)this.GetValue(HiddenPercentageProperty); }
            set { this.SetValue(HiddenPercentageProperty, value); }
        }

        public double Angle
        {
            get { return (double)this.GetValue(AngleProperty); }
            set { this.SetValue(AngleProperty, value); }
        }

        public double HeightOffset
        {
            get { return (double)this.GetValue(HeightOffsetProperty); }
            set { this.SetValue(HeightOffsetProperty, value); }
        }

        public double WidthOffset
        {
            get { return (double)this.GetValue(WidthOffsetProperty); }
            set { this.SetValue(WidthOffsetProperty, value); }
        }

        private static void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Clamps a double to 0 to 1, so for example 0.75 stays 0.75 and 5 becomes 1. NaN fails
        /// both comparisons and is returned unchanged.
        /// </summary>
        private static object PropertyChanging(DependencyObject sender, object value)
        {
            double newValue = (double)value;

            if (newValue < 0)
                return 0d;
            else if (newValue > 1)
                return 1d;
            else
                return newValue;
        }
    }
}
