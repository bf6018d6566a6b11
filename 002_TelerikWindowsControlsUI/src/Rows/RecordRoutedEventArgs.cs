using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI.Rows
{
    using System.Windows;
    using Telerik.Windows.Controls.UI.Cells;

    /// <summary>
    /// Provides data for the GridView's routed events.
    /// </summary>
    public class RecordRoutedEventArgs : RoutedEventArgs
    {
        private Record record;

        /// <summary>
        /// Initializes a new instance of the RecordRoutedEventArgs class.
        /// </summary>
        public RecordRoutedEventArgs()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the RecordRoutedEventArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event identifier for this instance of the RoutedEventArgs class.</param>
        /// <param name="source">An alternate source that will be reported when the event is handled. This pre-populates the OriginalSource property.</param>
        public RecordRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        { }

        /// <summary>
        /// Initializes a new instance of the RecordRoutedEventArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event identifier for this instance of the RoutedEventArgs class.</param>
        /// <param name="source">An alternate source that will be reported when the event is handled. This pre-populates the OriginalSource property.</param>
        public RecordRoutedEventArgs(Record record, RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            this.record = record;
        }

        /// <summary>
        /// Gets a record for this event.
        /// </summary> 
        public Record Record
        {
            get { return this.record; }
            set { this.record = value; }
        }
    }
}
