/*
 * Routed event data carrying a pressed key and the modifier keys held with it.
 */
namespace Telerik.Windows.Controls.UI
{
    using System.Windows;
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    class SelectionKeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; set; }

        public ModifierKeys KeyModifiers { get; set; }
    }
}
