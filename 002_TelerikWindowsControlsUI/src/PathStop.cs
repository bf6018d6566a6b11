/*
 * Pairs a path fraction, passed to the base constructor, with a double Value held as a WPF
 * dependency property.
 */
using System.Windows;
using Telerik.Windows.Controls.UI.Carousel;

namespace Telerik.Windows.Controls.UI
{
    public class PathStop : ControlPoint
    {
        #region Ctors

        public PathStop()
        { }

        public PathStop(double pathFraction, double value)
            : base(pathFraction)
        {
            this.Value = value;
        }

        #endregion

        #region Value

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The default of 0 means a stop made with the parameterless constructor reports Value 0
        /// until it is set.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(PathStop),
            new UIPropertyMetadata(0d));

        #endregion

        /// <summary>
        /// Freezable cloning calls this to create the copy, so returning PathStop keeps clones of
        /// this derived type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PathStop();
        }
    }
}
