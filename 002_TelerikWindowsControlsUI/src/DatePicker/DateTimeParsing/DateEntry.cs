/*
 * Base node for parsed date expressions. It records a type name, rejects null tokens with a parse
 * error, and leaves Evaluate to subclasses; the base version throws a parse error.
 */
using System;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class DateEntry
    {
        private string type;

        public DateEntry(string type)
        {
            this.type = type;
        }

        protected static string GetTokenType(Token token)
        {
            if (token == null)
                throw new DateParseException();
            return token.TokenType;
        }

        public static DateTime CloneDate(DateTime date)
        {
            // The copy keeps everything down to the second but drops milliseconds, and this
            // constructor gives it an unspecified Kind.
            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second, 0);
        }

        public virtual DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            throw new DateParseException("Must be overriden");
        }

        public string TokenType
        {
            get { return this.type; }
        }
    }
}
