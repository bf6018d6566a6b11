/*
 * Routed event arguments with a writable Cancel flag that starts false. A handler can set it, and
 * the code that raised the event can read it back. The constructors only forward to
 * RoutedEventArgs.
 */
using System.Windows;

namespace Telerik.Windows.Controls.UI.Cells
{
    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        private bool cancel;

        public CancelRoutedEventArgs()
        {
        }

        public CancelRoutedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }

        public CancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool Cancel
        {
            get
            {
                return this.cancel;
            }
            set
            {
                this.cancel = value;
            }
        }
    }
}
