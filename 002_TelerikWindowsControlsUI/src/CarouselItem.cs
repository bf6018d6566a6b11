/*
 * A carousel element that raises a bubbling Selected routed event each time its selection turns
 * on, and shares the carousel's ReflectionSettings property. The static constructor registers the
 * default style key, the event and the shared property once for the type. Before the base template
 * logic runs, OnApplyTemplate takes the item's Record from its Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Telerik.Windows;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    ///  Represents an element in the <see cref="RadCarousel"/> control.
    /// </summary>
    public class CarouselItem : RadRowItem
    {
        /// <summary>
        /// Identifies the Selected routed event.
        /// </summary>
        public static readonly RoutedEvent SelectedEvent;
        
        /// <summary>
        ///  Initializes the static members of the class.
        /// </summary>
        static CarouselItem()
        {
            // Points the default style lookup at CarouselItem, so the theme style keyed by this
            // type is applied rather than the RadRowItem style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CarouselItem), new FrameworkPropertyMetadata(typeof(CarouselItem)));
            // Bubble routing lets handlers on the RadCarousel or any other ancestor receive
            // Selected from any item.
            SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CarouselItem));

            // AddOwner reuses the carousel's property identifier, so values and metadata are
            // shared under a single key.
            ReflectionSettingsProperty = RadCarousel.ReflectionSettingsProperty.AddOwner(typeof(CarouselItem));
        }

        #region Properties

        /// <summary> 
        ///  Identifies the ReflectionSettings dependency property, shared with <see cref="RadCarousel"/>.
        /// </summary>  
        public static readonly DependencyProperty ReflectionSettingsProperty;

        #endregion

        #region Overrides

        /// <summary>
        /// Called when mouse was pressed. An item added through Items has no Record and so no
        /// selection to ask, so a left press selects the item itself.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (this.Record == null && Mouse.LeftButton == MouseButtonState.Pressed)
                this.IsSelected = true;

            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        ///  Im Override OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Content that is not a Record leaves Record null.
            this.Record = Content as Telerik.Windows.Controls.Core.Data.Record;

            base.OnApplyTemplate();
        }

        protected override void SelectionPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event fires only when the new value is true, so deselection raises nothing; it
            // fires before the base handler runs.
            if ((bool)e.NewValue)
                this.RaiseEvent(new RoutedEventArgs(CarouselItem.SelectedEvent, this));

            base.SelectionPropertyChanged(sender, e);
        }

        #endregion
    }
}
