/*
 * Declares a repeat button for scrolling a carousel, with a CarouselScrollButtonType dependency
 * property that defaults to LineLeft and is read and written through a CLR wrapper. The static
 * constructor gives the button its own default style, keyed by its own type, so a theme can
 * template it apart from ordinary repeat buttons.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents scroll buttons for <see cref="RadCarousel"/>
    /// </summary>
    public class CarouselScrollButton : RepeatButton
    {
        #region Dependency Properties

        /// <summary>
        /// Defines the <see cref="CarouselScrollButtonType"/> DependencyProperty
        /// </summary>
        public static readonly DependencyProperty CarouselScrollButtonTypeProperty = DependencyProperty.Register("CarouselScrollButtonType", typeof(CarouselScrollButtonType), typeof(CarouselScrollButton), new PropertyMetadata(CarouselScrollButtonType.LineLeft));

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes the <see cref="CarouselScrollButton"/> class
        /// </summary>
        static CarouselScrollButton()
        {
            // Without this override the control would keep RepeatButton's default style key and be
            // drawn with the base button template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CarouselScrollButton), new FrameworkPropertyMetadata(typeof(CarouselScrollButton)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the scroll button.
        /// </summary>
        public CarouselScrollButtonType CarouselScrollButtonType
        {
            // The cast holds because the property is registered with this enum type; when nothing
            // is set, the value is LineLeft.
            get { return (CarouselScrollButtonType)this.GetValue(CarouselScrollButtonTypeProperty); }
            set { this.SetValue(CarouselScrollButtonTypeProperty, value); }
        }

        #endregion
    }
}
