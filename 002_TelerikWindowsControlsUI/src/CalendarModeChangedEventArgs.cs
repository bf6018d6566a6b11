using System.Windows;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Provides data for the ModeChanged event of the <see cref="RadCalendar"/>
    /// </summary>
    public class CalendarModeChangedEventArgs : RoutedEventArgs
    {
        private CalendarMode oldMode;
        private CalendarMode newMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarModeChangedEventArgs"/> class.
        /// </summary>
        /// <param name="oldMode">The old mode.</param>
        /// <param name="newMode">The new mode.</param>
        public CalendarModeChangedEventArgs(CalendarMode oldMode, CalendarMode newMode)
        {
            this.OldMode = oldMode;
            this.NewMode = newMode;
        }

        /// <summary>
        /// Gets the new <see cref="CalendarMode"/>.
        /// </summary>
        /// <value>The new mode.</value>
        public CalendarMode NewMode
        {
            get { return this.newMode; }
            private set { this.newMode = value; }
        }

        /// <summary>
        /// Gets the old <see cref="CalendarMode"/>.
        /// </summary>
        /// <value>The old mode.</value>
        public CalendarMode OldMode
        {
            get { return this.oldMode; }
            private set { this.oldMode = value; }
        }
    }
}
