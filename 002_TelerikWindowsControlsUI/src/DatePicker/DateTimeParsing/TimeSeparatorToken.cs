using System;
using System.Globalization;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    /// <summary>
    /// This class represents an TimeSeparator token in the date time recognition system.
    /// e.g. ":" in "9:15".
    /// </summary>
    internal class TimeSeparatorToken : Token
    {
        #region Fileds

        /// <summary>
        /// The internal seed of the data.
        /// </summary>
        private System.Globalization.DateTimeFormatInfo dateTimeFormatInfo;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSeparatorToken"/> class.
        /// </summary>
        /// <param name="value">Token value.</param>
        ///<param name="dateTimeFormatInfo">The instance of the customized DateTimeFormatInfo.</param>
        protected TimeSeparatorToken(string value, System.Globalization.DateTimeFormatInfo dateTimeFormatInfo)
            : base("TIMESEPARATOR", value)
        {
            this.dateTimeFormatInfo = dateTimeFormatInfo;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSeparatorToken"/> class.
        /// </summary>
        /// <param name="value">Token value.</param>
        protected TimeSeparatorToken(string value)
            : base("TIMESEPARATOR", value)
        {
            this.dateTimeFormatInfo = System.Globalization.DateTimeFormatInfo.CurrentInfo;
        }

        #endregion
        #region Create

        /// <summary>
        /// Create TimeSeparator Token based on input.
        /// </summary>
        /// <param name="input">Candidate TimeSeparator Token input.</param>
        /// <returns>TimeSeparator whose value will be the input string.</returns>
        public static TimeSeparatorToken Create(string input)
        {
            return TimeSeparatorToken.Create(input, System.Globalization.DateTimeFormatInfo.CurrentInfo);
        }

        public static TimeSeparatorToken Create(string input, System.Globalization.DateTimeFormatInfo dateTimeFormatInfo)
        {
            string tempInput = input.ToLower(CultureInfo.CurrentCulture);

            if (tempInput == dateTimeFormatInfo.TimeSeparator.ToLower(CultureInfo.CurrentCulture))
            {
                return new TimeSeparatorToken(tempInput, dateTimeFormatInfo);
            }


            return null;
        }
        #endregion

        public global::System.Globalization.DateTimeFormatInfo DateTimeFormatInfo
        {
            get
            {
                return this.dateTimeFormatInfo;
            }
        }

    }
}
