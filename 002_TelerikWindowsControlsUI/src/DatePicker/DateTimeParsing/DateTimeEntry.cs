/*
 * Evaluates a date part against the current date, then applies the time part to that result when
 * one is present. Date must be set before Evaluate is called, while Time may stay null, in which
 * case the evaluated date is returned as is.
 */
using System;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class DateTimeEntry : DateEntry
    {
        private DateEntry date;
        private TimeEntry time;

        public DateTimeEntry() : base("DATETIME") { }

        public override DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            DateTime newDate = this.date.Evaluate(currentDate, formatInfo);
            
            if (this.time != null)
            {
                // The time part receives the evaluated date, not currentDate, as its base.
                return this.time.Evaluate(newDate, formatInfo);
            }
            else
            {
                return newDate;
            }
        }

        public DateEntry Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        public TimeEntry Time
        {
            get { return this.time; }
            set { this.time = value; }
        }
    }
}
