/*
 * Thrown when typed text cannot be parsed or evaluated as a date or time. The date picker catches
 * this type alone, so every parsing failure is reported through it.
 */
using System;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class DateParseException : Exception
    {
        public DateParseException()
        {
        }

        public DateParseException(string message)
            : base(message)
        {
        }
    }
}
