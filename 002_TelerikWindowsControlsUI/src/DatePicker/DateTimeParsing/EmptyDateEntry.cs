using System;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    /// <summary>
    /// Empty date entry.
    /// </summary>
    internal class EmptyDateEntry : DateEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyDateEntry"/> class.
        /// </summary>
        public EmptyDateEntry() : base("EMPTYDATE")
        {
        }

        /// <summary>
        /// Evaluates the specified current date.
        /// </summary>
        /// <param name="currentDate">The current date.</param>
        /// <param name="formatInfo">The format info.</param>
        /// <returns>The current date.</returns>
        public override DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            return currentDate;
        }
    }
}
