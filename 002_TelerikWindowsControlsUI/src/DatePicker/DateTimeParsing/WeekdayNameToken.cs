/*
 * Recognizes a weekday name, full or abbreviated, in date text. Create lowercases the input and
 * checks it as a prefix of each day name, then of each abbreviated name, from the given format
 * info. It returns a token holding the lowercased input on the first match, or null when nothing
 * matches. The constructors are protected, so code outside subclasses must go through Create.
 */
using System.Globalization;
namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    /// <summary>
    /// Represents the weekday name token.
    /// </summary>
    internal class WeekdayNameToken : Token
    {
        private DateTimeFormatInfo dateTimeFormatInfo;
        /// <summary>
        /// Initializes a new instance of the <see cref="WeekdayNameToken"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="dateTimeFormatInfo">The date time format info.</param>
        protected WeekdayNameToken(string value, DateTimeFormatInfo dateTimeFormatInfo)
            : base("WEEKDAYNAME", value)
        {
            this.dateTimeFormatInfo = dateTimeFormatInfo;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="WeekdayNameToken"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        protected WeekdayNameToken(string value)
            : base("WEEKDAYNAME", value)
        {
            // Without explicit format info, the token uses the current thread's culture.
            this.dateTimeFormatInfo = DateTimeFormatInfo.CurrentInfo;
        }
        /// <summary>
        /// Gets the date time format info.
        /// </summary>
        /// <value>The date time format info.</value>
        public DateTimeFormatInfo DateTimeFormatInfo
        {
            get { return this.dateTimeFormatInfo; }
        }
        /// <summary>
        /// Creates the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static WeekdayNameToken Create(string input)
        {
            return WeekdayNameToken.Create(input, DateTimeFormatInfo.CurrentInfo);
        }
        /// <summary>
        /// Creates the specified input.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="dateTimeFormatInfo">The date time format info.</param>
        /// <returns></returns>
        public static WeekdayNameToken Create(string input, DateTimeFormatInfo dateTimeFormatInfo)
        {
            // Both sides are lowercased with the current culture, even when dateTimeFormatInfo
            // comes from another culture, so the match ignores case.
            string immutableInput = input.ToLower(CultureInfo.CurrentCulture);
            // IndexOf returning 0 means the day name starts with the input. In an English culture
            // "tu" matches "Tuesday", and "t" stops at "Tuesday" because it is the first day
            // starting with that letter. An empty input matches the first name.
            foreach (string weekday in dateTimeFormatInfo.DayNames)
            {
                if (weekday.ToLower(CultureInfo.CurrentCulture).IndexOf(immutableInput
                    , System.StringComparison.CurrentCulture) == 0)
                {
                    return new WeekdayNameToken(immutableInput, dateTimeFormatInfo);
                }
            }
            // Reached only when no full day name starts with the input.
            foreach (string abbreviatedWeekday in dateTimeFormatInfo.AbbreviatedDayNames)
            {
                if (abbreviatedWeekday.ToLower(CultureInfo.CurrentCulture).IndexOf(immutableInput
                    , System.StringComparison.CurrentCulture) == 0)
                {
                    return new WeekdayNameToken(immutableInput, dateTimeFormatInfo);
                }
            }
            // Null signals that the text is not a weekday name.
            return null;
        }
    }
}
