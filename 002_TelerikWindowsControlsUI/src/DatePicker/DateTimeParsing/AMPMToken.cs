/*
 * Recognizes a piece of text as the culture's AM or PM designator and wraps it as a token of kind
 * "AMPM" that records whether it means PM and which DateTimeFormatInfo it was matched against. The
 * Create methods are the entry points. They compare lowercased text with the lowercased
 * designators and return null when neither matches, so callers must check the result before using
 * it.
 */
using System;
using System.Globalization;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    /// <summary>
    /// This class represents a token like AM or PM.
    /// </summary>
    internal class AMPMToken : Token
    {
        private bool isPM;
        private DateTimeFormatInfo dateTimeFormatInfo;

        /// <summary>
        /// Constructor for the AM/PM tag.
        /// </summary>
        /// <param name="value">Value of the tag. (AM/PM)</param>
        /// <param name="dateTimeFormatInfo">DateTimeFormatInfo object of the tokenizer producing this
        /// token.</param>
        protected AMPMToken(string value, DateTimeFormatInfo dateTimeFormatInfo, bool isPM)
            : base("AMPM", value)
        {
            this.dateTimeFormatInfo = dateTimeFormatInfo;
            this.isPM = isPM;
        }

        protected AMPMToken(string value, bool isPM)
            : base("AMPM", value)
        {
            this.dateTimeFormatInfo = DateTimeFormatInfo.CurrentInfo;
            this.isPM = isPM;
        }

        /// <summary>
        /// Only the exact, case-sensitive string "AM" gives an AM token here; any other value, such
        /// as "am" or "PM", sets isPM to true without checking the culture's designators.
        /// </summary>
        protected AMPMToken(string value)
            : base("AMPM", value)
        {
            this.dateTimeFormatInfo = DateTimeFormatInfo.CurrentInfo;
            if (value.Equals("AM"))
                this.isPM = false;
            else
                this.isPM = true;
        }

        /// <summary>
        /// Factory method for the AMPMToken. Will create an instance of AMPMToken.
        /// It uses CurrentInfo as DateTimeFormatInfo object.
        /// </summary>
        /// <param name="input">AM/PM as string</param>
        /// <returns>A new instance of AMPMToken.</returns>
        public static AMPMToken Create(string input)
        {
            // Delegates to the two-argument overload, so the same null-on-no-match rule applies.
            return Create(input, DateTimeFormatInfo.CurrentInfo);
        }

        /// <summary>
        /// Factory method for the AM/PM token.
        /// </summary>
        /// <param name="input">AM or PM</param>
        /// <returns>A new instance of AMPMToken.</returns>
        public static AMPMToken Create(string input, DateTimeFormatInfo dateTimeFormatInfo)
        {
            // The token keeps this lowercased text as its value, so an input of "PM" produces a
            // token whose value is "pm".
            string ampm = input.ToLower(CultureInfo.CurrentCulture);
            bool isAm = (ampm == dateTimeFormatInfo.AMDesignator.ToLower(CultureInfo.CurrentCulture));
            // If a culture's AM and PM designators lower to the same text, both flags are true and
            // the token is created with isPM true.
            bool isPm = (ampm == dateTimeFormatInfo.PMDesignator.ToLower(CultureInfo.CurrentCulture));
            // Anything that matches neither designator yields null instead of throwing.
            if (isAm || isPm)
            {
                return new AMPMToken(ampm, dateTimeFormatInfo, isPm);
            }
            else
                return null;
        }

        public bool IsPM
        {
            get
            {
                return this.isPM;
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
