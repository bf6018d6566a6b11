/*
 * Gives the headered control that shows a carousel item's data field its own default style, keyed
 * by this type rather than by HeaderedContentControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents the data presenter for a <see cref="RadCarousel"/> item
    /// </summary>
    public class CarouselDataFieldPresenter : HeaderedContentControl
    {
        static CarouselDataFieldPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CarouselDataFieldPresenter), new FrameworkPropertyMetadata(typeof(CarouselDataFieldPresenter)));
        }
    }
}
