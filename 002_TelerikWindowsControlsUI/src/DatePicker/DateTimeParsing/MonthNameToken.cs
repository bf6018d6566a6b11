using System;
using System.Globalization;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    /// <summary>
    /// This class represents an Month-Name token in the date time recognition system.
    /// e.g "Jan".
    /// </summary>
    internal class MonthNameToken : Token
    {
        
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MonthNameToken"/> class.
        /// </summary>
        /// <param name="value">Token value.</param>
        ///<param name="dateTimeFormatInfo">The instance of the customized DateTimeFormatInfo.</param>
        protected MonthNameToken(string value, System.Globalization.DateTimeFormatInfo dateTimeFormatInfo)
            : base("MONTHNAME", value)
        {
            this.dateTimeFormatInfo = dateTimeFormatInfo;
        }

     
        /// <summary>
        /// Initializes a new instance of the <see cref="MonthNameToken"/> class.
        /// </summary>
        /// <param name="value">Token value.</param>
        protected MonthNameToken(string value)
            : base("MONTHNAME", value)
        {
            this.dateTimeFormatInfo = System.Globalization.DateTimeFormatInfo.CurrentInfo;
        }

        #endregion

        #region Fields

        /// <summary>
        /// The internal seed of the data.
        /// </summary>
        private System.Globalization.DateTimeFormatInfo dateTimeFormatInfo;

        #endregion

        #region Create

        /// <summary>
        /// Create MonthName Token based on input.
        /// </summary>
        /// <param name="input">Candidate MonthName Token input.</param>
        /// <returns>MonthName whose value will be the input string.</returns>
        public static MonthNameToken Create(string input)
        {

            return MonthNameToken.Create(input, System.Globalization.DateTimeFormatInfo.CurrentInfo);
        }

        public static MonthNameToken Create(string input, System.Globalization.DateTimeFormatInfo dateTimeFormatInfo)
        {
            string tempInput = input.ToLower(CultureInfo.CurrentCulture);
            string[] monthNames = dateTimeFormatInfo.MonthNames;
            foreach (string monthName in monthNames)
            {
                if (monthName.ToLower(CultureInfo.CurrentCulture).IndexOf(tempInput, System.StringComparison.CurrentCulture) == 0)
                {
                    return new MonthNameToken(tempInput, dateTimeFormatInfo);
                }
            }

            monthNames = dateTimeFormatInfo.AbbreviatedMonthNames;
            foreach (string monthName in monthNames)
            {
                if (monthName.ToLower(CultureInfo.CurrentCulture).IndexOf(tempInput, System.StringComparison.CurrentCulture) == 0)
                {
                    return new MonthNameToken(tempInput, dateTimeFormatInfo);
                }
            }
            return null;
        }

        #endregion
        /// <summary>
        /// Gets the index of the month in the year.
        /// </summary>
        /// <value>Returns 0 if has no match, else returns value between 1 and 12.</value>
        public int MonthIndex
        {
            get
            {
                for (int i = 0; i < 12; i++)
                {
                    if (this.dateTimeFormatInfo.MonthNames[i].ToLower(CultureInfo.CurrentCulture).IndexOf(this.TokenValue, System.StringComparison.Ordinal) == 0)
                    {
                        return i + 1;
                    }
                }

                return 0;
            }
        }

        public DateTimeFormatInfo DateTimeFormatInfo
        {
            get
            {
                return this.dateTimeFormatInfo;
            }
        }

    }
}
