using System.Windows;
using Telerik.Windows.Controls.UI.Cells;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI.Rows
{
    /// <summary>
    /// Provides data for the GridView.PreviewValidate event.
    /// </summary>
    public class RecordValidatingRoutedEventArgs : ValidatingRoutedEventArgs
    {
        private Record row;

        /// <summary>
        /// Initializes a new instance of the RecordValidatingRoutedEventArgs class.
        /// </summary>
        public RecordValidatingRoutedEventArgs()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the RecordValidatingRoutedEventArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event identifier for this instance of the RoutedEventArgs class.</param>
        /// <param name="source">An alternate source that will be reported when the event is handled. This pre-populates the OriginalSource property.</param>
        public RecordValidatingRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        { }

        /// <summary>
        /// Initializes a new instance of the RecordValidatingRoutedEventArgs class.
        /// </summary>
        /// <param name="routedEvent">The routed event identifier for this instance of the RoutedEventArgs class.</param>
        /// <param name="source">An alternate source that will be reported when the event is handled. This pre-populates the OriginalSource property.</param>
        public RecordValidatingRoutedEventArgs(Record row, RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            this.row = row;
        }

        /// <summary>
        /// Gets a row for this event.
        /// </summary>
        public Record Row
        {
            get { return this.row; }
            set { this.row = value; }
        }
    }
}
