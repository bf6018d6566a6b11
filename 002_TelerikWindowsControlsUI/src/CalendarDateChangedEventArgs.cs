/*
 * Carries the two nullable dates of a calendar date-change routed event: the date that was removed
 * and the date that was added. Both values are set once by the internal constructor. The property
 * setters are private, so event handlers can read the values but cannot change them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Provides a specialized version of the <see cref="RoutedEventArgs"/> for the
    /// <see cref="CalendarBase.DateChanged"/> event that contains information
    /// about the adding and removing operations of a single <see cref="Telerik.Windows.Controls.Primitives.CalendarItem"/>.
    /// </summary>
    public class CalendarDateChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Backing store for AddedDate; it holds whatever the constructor was given, including
        /// null, and nothing else writes it.
        /// </summary>
        private DateTime? addedDate;
        private DateTime? removedDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarDateChangedEventArgs"/> class.
        /// This class provides information for the <see cref="CalendarBase.DateChanged"/> callback.
        /// </summary>
        /// <param name="removedDate">The removed date from the calendar.</param>
        /// <param name="addedDate">The added date to the calendar.</param>
        internal CalendarDateChangedEventArgs(DateTime? removedDate, DateTime? addedDate)
        {
            // The constructor takes the removed date first and the added date second, which is the
            // reverse of the property order, so callers must keep that argument order.
            this.RemovedDate = removedDate;
            this.AddedDate = addedDate;
        }

        /// <summary>
        /// Gets the date that was added in calendar.
        /// </summary>
        /// <value>The date that was added in calendar.</value>
        public DateTime? AddedDate
        {
            get
            {
                return this.addedDate;
            }

            private set
            {
                this.addedDate = value;
            }
        }

        /// <summary>
        /// Gets the date that was removed from the calendar.
        /// </summary>
        /// <value>The date that was removed from the calendar.</value>
        public DateTime? RemovedDate
        {
            get
            {
                return this.removedDate;
            }

            private set
            {
                this.removedDate = value;
            }
        }
    }
}
