/*
 * Shows a RangeBase value as a filled indicator laid out horizontally or vertically.
 * OnApplyTemplate looks up the named containers and wrapper grids, shows the container that
 * matches Orientation and sizes the indicator. Later Value changes resize the indicator, and
 * Orientation changes swap which container is visible. The length is set with star sizes: the grid
 * cells get the filled ratio (Value - Minimum) / (Maximum - Minimum) and its complement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a RadProgressBar control.
    /// </summary>
    public class RadProgressBar : RangeBase, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="Orientation" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RadProgressBar),
            new PropertyMetadata(new PropertyChangedCallback(RadProgressBar.OnOrientationChanged)));

        /// <summary>
        /// Template grids whose first two columns (HWrapper) or rows (VWrapper) are resized to show
        /// progress.
        /// </summary>
        private Grid HWrapper, VWrapper;
        /// <summary>
        /// Template parts holding each layout; only the one that matches Orientation is visible.
        /// </summary>
        private FrameworkElement HContainer, VContainer;
        /// <summary>
        /// Set to true in OnApplyTemplate once the parts for the current orientation are found;
        /// nothing here sets it back to false.
        /// </summary>
        internal bool validTemplate = false;

        /// <summary>
        /// Initializes a new instance of the RadProgressBar class.
        /// </summary>
        public RadProgressBar()
        {

        }

        static RadProgressBar()
        {
            // Override default style key with its own in theme
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadProgressBar),
                new FrameworkPropertyMetadata(typeof(RadProgressBar)));
        }

        /// <summary>
        /// Gets or sets a value that describes the orientation of the control. 
        /// The default value is Horizontal.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)this.GetValue(OrientationProperty); }
            set { this.SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Rejects any value other than the two Orientation members, such as an out-of-range number
        /// cast to the enum.
        /// </summary>
        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            RadProgressBar radProgressBar = d as RadProgressBar;

            if (radProgressBar.Orientation != Orientation.Horizontal &&
                radProgressBar.Orientation != Orientation.Vertical)
            {
                throw new ArgumentException("Invalid Orientation!");
            }

            // Unlike OnApplyTemplate, this waits for all four parts, so a template holding only
            // one layout is not updated here when Orientation changes.
            if (radProgressBar.HContainer != null && radProgressBar.HWrapper != null &&
                radProgressBar.VContainer != null && radProgressBar.VWrapper != null)
            {
                radProgressBar.ChangeVisualState();
                radProgressBar.InvalidateMeasure();
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or
        /// internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. 
        /// In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            HContainer = this.GetTemplateChild("HContainer") as FrameworkElement;
            VContainer = this.GetTemplateChild("VContainer") as FrameworkElement;
            HWrapper = this.GetTemplateChild("HWrapper") as Grid;
            VWrapper = this.GetTemplateChild("VWrapper") as Grid;

            // && binds tighter than ||, so this holds when either the horizontal pair or the
            // vertical pair exists and matches the current orientation.
            if (HContainer != null && HWrapper != null && Orientation == Orientation.Horizontal ||
                VContainer != null && VWrapper != null && Orientation == Orientation.Vertical)
            {
                validTemplate = true;
                ChangeVisualState();
                SetIndicatorLength();
            }
        }

        /// <summary>
        /// When overridden in a derived class, is called when the 
        /// <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> property changes.
        /// </summary>
        /// <param name="oldValue">Old value of the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> property.</param>
        /// <param name="newValue">New value of the <see cref="P:System.Windows.Controls.Primitives.RangeBase.Value"/> property.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            // Each new Value resizes the indicator at once, even before a template is applied,
            // because SetIndicatorLength skips missing grids.
            SetIndicatorLength();
        }

        /// <summary>
        /// Shows the container that matches Orientation and collapses the other; a missing part is
        /// skipped.
        /// </summary>
        private void ChangeVisualState()
        {
            if (HContainer != null)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    HContainer.Visibility = Visibility.Visible;
                }
                else
                {
                    HContainer.Visibility = Visibility.Collapsed;
                }
            }
            if (VContainer != null)
            {
                if (Orientation == Orientation.Horizontal)
                {
                    VContainer.Visibility = Visibility.Collapsed;
                }
                else
                {
                    VContainer.Visibility = Visibility.Visible;
                }
            }
        }

        internal double GetRange()
        {
            return Maximum - Minimum;
        }

        /// <summary>
        /// Share of the range already covered. With Minimum 0, Maximum 200 and Value 50 this gives
        /// 50 / 200 = 0.25, and GetRightRatio then gives 0.75. An empty range counts as covered.
        /// </summary>
        internal double GetLeftRatio()
        {
            return GetRange() == 0 ? 1 : (Value - Minimum) / GetRange();
        }

        internal double GetRightRatio()
        {
            return 1 - GetLeftRatio();
        }

        /// <summary>
        /// Replacing the definitions at indexes 0 and 1 needs the template grids to have at least
        /// two columns or rows. Ratios of 0.25 and 0.75 make the star sizes split the grid 1:3.
        /// Vertically the filled share goes to row 1, the lower row, so the indicator grows from
        /// the bottom. Both grids are updated whatever the orientation, so switching layout needs
        /// no resize.
        /// </summary>
        private void SetIndicatorLength()
        {
            if (HWrapper != null)
            {
                HWrapper.ColumnDefinitions[0] = new ColumnDefinition
                {
                    Width = new GridLength(GetLeftRatio(), GridUnitType.Star)
                };
                HWrapper.ColumnDefinitions[1] = new ColumnDefinition
                {
                    Width = new GridLength(GetRightRatio(), GridUnitType.Star)
                };
            }
            if (VWrapper != null)
            {
                VWrapper.RowDefinitions[1] = new RowDefinition
                {
                    Height = new GridLength(GetLeftRatio(), GridUnitType.Star)
                };
                VWrapper.RowDefinitions[0] = new RowDefinition
                {
                    Height = new GridLength(GetRightRatio(), GridUnitType.Star)
                };
            }
        }

        /// <summary>
        /// Exposes the protected DefaultStyleKey, which the static constructor sets to
        /// RadProgressBar's own type, to code in this assembly.
        /// </summary>
        internal object GetDefaultStyleKey()
        {
            return base.DefaultStyleKey;
        }

        /// <summary>
        /// Resets the theme of all the Resources in the FrameworkElement
        /// </summary>
        /// <param name="element">The FrameworkElement</param>
        public void ResetTheme(FrameworkElement element)
        {
        }
    }
}
