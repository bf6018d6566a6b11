/*
 * An ItemsControl that wraps each item in a CarouselItem container unless the item already is one,
 * and takes its default style from its own type key.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(CarouselItem))]
    public class CarouselItemsControl : ItemsControl
    {
        static CarouselItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CarouselItemsControl), new FrameworkPropertyMetadata(typeof(CarouselItemsControl)));
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CarouselItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
        }

        /// <summary>
        /// CarouselItem instances serve as their own containers; any other item gets a new one from
        /// GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            if (item is CarouselItem)
                return true;
            else
                return false;
        }
    }
}
