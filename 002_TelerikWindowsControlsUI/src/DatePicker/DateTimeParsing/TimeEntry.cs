using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    /// <summary>
    /// This class represents a TIME entry in the date time recognition system.
    /// BNF grammar: TIME := TIME_UNIT Time_HOUR ':' TIME_UNIT Time_MINUTE ':' TIME_UNIT Time_SECOND AMPM? .
    /// </summary>
    internal class TimeEntry : DateEntry
    {
        private Token[] tokens;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeEntry"/> class.
        /// </summary>
        public TimeEntry(Token[] tokens)
            : base("TIME")
        {
            this.tokens = tokens;
        }

        /// <summary>
        /// Evaluates the current grammar to DateTime.
        /// </summary>
        /// <param name="currentDate">The current date.</param>
        /// <returns>DateTime when Time will be modified.</returns>
        public override DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            List<Token> tokenList = new List<Token>(this.tokens);
            bool ispm = false;
            bool hasAMPM = false;

            // Get if PM is set in input
            if (tokenList[tokenList.Count - 1].TokenType == "AMPM")
            {
                hasAMPM = true;
                ispm = ((AMPMToken)tokenList[tokenList.Count - 1]).IsPM;
                // Remove Am-Pm
                tokenList.RemoveAt(tokenList.Count - 1);
            }

            // Some chubby ass, to handle enties like 1420
            if (tokenList[tokenList.Count - 1].TokenValue.Length > 2)
            {
                string seconds = tokenList[tokenList.Count - 1].TokenValue;
                tokenList[tokenList.Count - 1].TokenValue = seconds.Substring(0, seconds.Length - 2);
                tokenList.Add(NumberToken.Create(seconds.Substring(seconds.Length - 2, 2)));
            }

            int hour = 0, minute = 0, second = 0;
            if (tokenList.Count > 0)
            {
                hour = DateTimeEvaluator.ParseDecimalValue(tokenList[0].TokenValue);
            }
            if (tokenList.Count > 1)
            {
                minute = DateTimeEvaluator.ParseDecimalValue(tokenList[1].TokenValue);
            }
            if (tokenList.Count > 2)
            {
                second = DateTimeEvaluator.ParseDecimalValue(tokenList[2].TokenValue);
            }

            if (hour != 0 && hour < 24)
            {
                if (hour < 12 && ispm)// in case for valid AM-PM, add to get 24 time format
                {
                    hour += 12;
                }
                else if (hour == 12 && !ispm && hasAMPM)// special case for 12am 
                {
                    hour = 0;
                }
            }
            else if (hour != 0)
            {
                throw new DateParseException();
            }

            if (minute != 0 && minute < 60)
            {
            }
            else if (minute != 0)
            {
                throw new DateParseException();
            }

            if (second != 0 && second < 60)
            {
            }
            else if (second != 0)
            {
                throw new DateParseException();
            }

            return new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, hour, minute, second, 0);
        }

        public Token[] GetTokens()
        {
            return tokens;
        }
    }
}
