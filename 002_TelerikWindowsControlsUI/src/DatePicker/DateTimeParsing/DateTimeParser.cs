/*
 * Turns typed text into a date entry. The text is lexed with the format info's DateTimeFormatInfo;
 * the time part runs from the number before the first time separator (or a trailing number and
 * AM/PM designator) to the end, and the tokens before it form the date part. Where the time
 * separator equals the date separator, a separator starts the time only after a date token, so
 * "12.3.2009" stays a date. Text with no date or time token is an error.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class DateTimeParser
    {
        private bool timeOnly;
        private FormatInfo formatInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeParser"/> class.
        /// </summary>
        /// <param name="timeOnly">Whether the whole text is read as a time.</param>
        /// <param name="formatInfo">The format info used for lexing.</param>
        public DateTimeParser(bool timeOnly, FormatInfo formatInfo)
        {
            this.timeOnly = timeOnly;
            this.formatInfo = formatInfo;
        }

        public DateEntry Parse(string text)
        {
            DateTimeFormatInfo info = this.formatInfo.DateTimeFormatInfo;
            Token[] tokens = new DateTimeLexer(info).GetTokens(text);
            bool sameSeparator = info.TimeSeparator == info.DateSeparator;

            int timeStart = this.timeOnly ? 0 : tokens.Length;
            for (int i = 1; i < tokens.Length && timeStart == tokens.Length; i++)
            {
                if (tokens[i].TokenType == "TIMESEPARATOR" && tokens[i - 1].TokenType == "NUMBER" && (!sameSeparator
                    || (i > 1 && (tokens[i - 2].TokenType == "NUMBER" || tokens[i - 2].TokenType == "MONTHNAME"))))
                {
                    timeStart = i - 1;
                }
            }
            if (timeStart == tokens.Length && tokens.Length > 1 && tokens[tokens.Length - 1].TokenType == "AMPM"
                && tokens[tokens.Length - 2].TokenType == "NUMBER")
            {
                timeStart = tokens.Length - 2;
            }

            List<Token> date = new List<Token>();
            for (int i = 0; i < timeStart; i++)
            {
                if (tokens[i].TokenType != "TIMESEPARATOR")
                    date.Add(tokens[i]);
            }
            if (date.Exists(token => token.TokenType != "WEEKDAYNAME"))
            {
                date.RemoveAll(token => token.TokenType == "WEEKDAYNAME");
            }

            if (date.Count == 0 && timeStart == tokens.Length)
                throw new DateParseException("No date or time given");

            DateEntry dateEntry;
            if (date.Count == 0)
                dateEntry = new EmptyDateEntry();
            else if (date.Count == 1 && date[0].TokenType == "NUMBER" && (date[0].TokenValue.Length == 6 || date[0].TokenValue.Length == 8))
                dateEntry = new NoSeparatorDateEntry(date[0]);
            else if (date.Count == 1)
                dateEntry = new SingleEntry(date[0]);
            else if (date.Count == 2)
                dateEntry = new PairEntry(date[0], date[1]);
            else if (date.Count == 3)
                dateEntry = new TripletEntry(date[0], date[1], date[2]);
            else
                throw new DateParseException("Too many date parts");

            if (timeStart == tokens.Length)
            {
                return dateEntry;
            }

            List<Token> time = new List<Token>();
            for (int i = timeStart; i < tokens.Length; i++)
            {
                if (tokens[i].TokenType == "NUMBER" || (tokens[i].TokenType == "AMPM" && i == tokens.Length - 1))
                    time.Add(tokens[i]);
            }
            if (!time.Exists(token => token.TokenType == "NUMBER"))
            {
                throw new DateParseException("No time given");
            }

            DateTimeEntry entry = new DateTimeEntry();
            entry.Date = dateEntry;
            entry.Time = new TimeEntry(time.ToArray());
            return entry;
        }
    }
}
