/*
 * Defines a freezable, animatable point whose PathFraction dependency property is always coerced
 * into the range 0 to 1. Subclasses can add their own values on top of the same position.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.UI.Carousel
{
    public class ControlPoint : Animatable
    {
        #region Ctors

        public ControlPoint()
        { }

        public ControlPoint(double pathFraction)
        {
            this.PathFraction = pathFraction;
        }

        #endregion

        #region PathFraction

        public double PathFraction
        {
            get { return (double)GetValue(PathFractionProperty); }
            set { SetValue(PathFractionProperty, value); }
        }

        public static readonly DependencyProperty PathFractionProperty =
            DependencyProperty.Register("PathFraction", typeof(double), typeof(ControlPoint),
            new FrameworkPropertyMetadata(0d, null, CoercePathFractionProperty));

        #endregion

        /// <summary>
        /// Freezable needs this to clone and freeze instances, so the copy is made through the
        /// parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ControlPoint();
        }

        /// <summary>
        /// Clamps the value to the closed range from 0 to 1. For example, -0.3 becomes 0, 1.5
        /// becomes 1, and 0.4 stays 0.4.
        /// </summary>
        private static object CoercePathFractionProperty(DependencyObject sender, object value)
        {
            double fraction = (double)value;

            if (fraction <= 0)
                return 0d;
            if (fraction > 1)
                return 1d;

            return fraction;
        }
    }
}
