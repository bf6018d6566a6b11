/*
 * Extends the cancellable routed arguments with the Record the event is about, so a handler can
 * inspect the row and set Cancel through the same object.
 */
using System.Windows;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.UI.Cells;

namespace Telerik.Windows.Controls.UI.Rows
{
    /// <summary>
    /// Provides data for the Cancellable <see cref="System.Windows.RoutedEvent"/> 
    /// </summary>
    public class RecordCancelRoutedEventArgs : CancelRoutedEventArgs
    {
        private Record row;

        /// <summary>
        /// Initializes an instance of the <see cref="RecordCancelRoutedEventArgs"/> class
        /// </summary>
        public RecordCancelRoutedEventArgs()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="RecordCancelRoutedEventArgs"/> class
        /// </summary>
        public RecordCancelRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="RecordCancelRoutedEventArgs"/> class
        /// </summary>
        public RecordCancelRoutedEventArgs(Record row, RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
            // Only this constructor stores a row; the other two leave Row null until the setter
            // assigns one.
            this.row = row;
        }

        /// <summary>
        /// Gets the affected Record
        /// </summary>
        public Record Row
        {
            get
            {
                return this.row;
            }
            // Because Row can be set, the arguments can be built first and the record attached
            // later.
            set
            {
                this.row = value;
            }
        }
    }
}
