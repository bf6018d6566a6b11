/*
 * Works out the date that date tokens mean, starting from the current date. Tokens fill Day, Month
 * and Year in the order of the format info's date slots, except that a month name gives the month
 * and a 4-digit number or one above 31 gives the year. Two-digit years fall in the hundred years
 * ending at the format info's short-year century end. Fields that are not given keep the current
 * values, the day clamped to the new month's length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class DateTimeEvaluator
    {
        private FormatInfo formatInfo;

        public DateTimeEvaluator(FormatInfo formatInfo)
        {
            this.formatInfo = formatInfo;
        }

        public static int ParseDecimalValue(string value)
        {
            int result;
            if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out result))
                throw new DateParseException("Not a number: " + value);
            return result;
        }

        /// <summary>
        /// A number up to the days in the month gives the day, a 4-digit number the year, a month
        /// name the month and a weekday name that weekday in the current week.
        /// </summary>
        public DateTime GetDateFromSingleEntry(Token token, DateTime currentDate)
        {
            DateTime date = DateEntry.CloneDate(currentDate);
            if (token.TokenType == "NUMBER")
            {
                int value = ParseDecimalValue(token.TokenValue);
                if (value >= 1 && value <= DateTime.DaysInMonth(date.Year, date.Month))
                    return date.AddDays(value - date.Day);
                if (token.TokenValue.Length == 4)
                    return CreateDate(value, date.Month, null, date);
            }
            else if (token.TokenType == "MONTHNAME")
            {
                return CreateDate(date.Year, ((MonthNameToken)token).MonthIndex, null, date);
            }
            else if (token.TokenType == "WEEKDAYNAME")
            {
                DateTimeFormatInfo info = ((WeekdayNameToken)token).DateTimeFormatInfo;
                int weekday = IndexOfName(info.DayNames, token.TokenValue);
                if (weekday < 0)
                    weekday = IndexOfName(info.AbbreviatedDayNames, token.TokenValue);
                int first = (int)info.FirstDayOfWeek;
                return date.AddDays((weekday - first + 7) % 7 - ((int)date.DayOfWeek - first + 7) % 7);
            }
            throw new DateParseException("Not a date: " + token.TokenValue);
        }

        /// <summary>
        /// Gets the date from a pair or a triplet of tokens.
        /// </summary>
        public DateTime GetDate(Token[] tokens, DateTime currentDate)
        {
            DateTime date = DateEntry.CloneDate(currentDate);
            Dictionary<string, int> dateSlots = this.formatInfo.DateSlots;
            if (dateSlots == null)
                throw new DateParseException("No date slots");

            Dictionary<string, int> values = new Dictionary<string, int>();
            List<Token> rest = new List<Token>();
            foreach (Token token in tokens)
            {
                if (token.TokenType == "MONTHNAME")
                    values["Month"] = ((MonthNameToken)token).MonthIndex;
                else if (token.TokenType == "NUMBER" && (token.TokenValue.Length == 4 || ParseDecimalValue(token.TokenValue) > 31))
                    values["Year"] = this.GetYear(token.TokenValue);
                else
                    rest.Add(token);
            }
            foreach (string slot in dateSlots.OrderBy(pair => pair.Value).Select(pair => pair.Key))
            {
                if (rest.Count > 0 && !values.ContainsKey(slot))
                {
                    values[slot] = slot == "Year" ? this.GetYear(rest[0].TokenValue) : ParseDecimalValue(rest[0].TokenValue);
                    rest.RemoveAt(0);
                }
            }

            int year, month, day;
            if (!values.TryGetValue("Year", out year))
                year = date.Year;
            if (!values.TryGetValue("Month", out month))
                month = date.Month;
            return CreateDate(year, month, values.TryGetValue("Day", out day) ? day : (int?)null, date);
        }

        private int GetYear(string value)
        {
            int year = ParseDecimalValue(value);
            if (value.Length <= 2)
            {
                int end = this.formatInfo.ShortYearCenturyEnd;
                year = end - (end - year) % 100;
            }
            return year;
        }

        private static int IndexOfName(string[] names, string value)
        {
            return Array.FindIndex(names, name => name.ToLower(CultureInfo.CurrentCulture).IndexOf(value, StringComparison.CurrentCulture) == 0);
        }

        /// <summary>
        /// Builds the date with the time of day of the given date; without a day, the day of the
        /// given date is kept, clamped to the month's length.
        /// </summary>
        private static DateTime CreateDate(int year, int month, int? day, DateTime date)
        {
            try
            {
                int days = DateTime.DaysInMonth(year, month);
                return new DateTime(year, month, day ?? Math.Min(date.Day, days), date.Hour, date.Minute, date.Second);
            }
            catch (ArgumentOutOfRangeException)
            {
                throw new DateParseException("Not a valid date");
            }
        }
    }
}
