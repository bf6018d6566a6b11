/*
 * Splits a date or time string into runs of digits, letters and other characters, then turns each
 * run into a typed token using the culture's format info. GetTokens drives the scan with the
 * Current index, which every ReadCharacters call advances. The index lives on the instance between
 * calls and is reset to zero after each scan. CreateTokens tries the token kinds in a fixed order
 * and keeps the first match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class DateTimeLexer
    {
        private readonly DateTimeFormatInfo dateTimeFormatInfo;
        
        /// <summary>
        /// Uses the format info of the current culture.
        /// </summary>
        public DateTimeLexer()
        {
            this.dateTimeFormatInfo = DateTimeFormatInfo.CurrentInfo;
        }

        public DateTimeLexer(DateTimeFormatInfo dateTimeFormatInfo)
        {
            this.dateTimeFormatInfo = dateTimeFormatInfo;
        }

        private delegate bool CharCondition(Char input);

        private int Current = 0;

        /// <summary>
        /// Appends characters from Current while the condition holds, leaving Current on the first
        /// failing character or at the end; returns an empty string if the first character already
        /// fails.
        /// </summary>
        private string ReadCharacters(CharCondition condition, string input)
        {
            StringBuilder buffer = new StringBuilder();

            while (Current < input.Length)
            {
                if (condition(input[Current]))
                    buffer.Append(input[Current]);
                else
                    break;

                Current++;
            }

            return buffer.ToString();
        }

        private bool IsNotNumberOrLetter(Char input)
        {
            return !Char.IsNumber(input) && !Char.IsLetter(input);
        }
      
        public Token[] GetTokens(string input)
        {
            if (input.Length == 0)
                return new Token[] { };

            List<string> fixedInput = new List<string>();

            // Each pass reads a digit run, then a letter run, then a run of everything else. Every
            // character matches exactly one of the three, so each pass consumes at least one
            // character and the loop ends. For example, "12:30pm" becomes "12", ":", "30", "pm".
            while (Current < input.Length)
            {
                var NumberList = ReadCharacters(Char.IsNumber, input);
                if (NumberList.Length > 0)
                {
                    fixedInput.Add(NumberList);
                }

                var CharList = ReadCharacters(Char.IsLetter, input);
                if (CharList.Length > 0)
                {
                    fixedInput.Add(CharList);
                }

                var OtherList = ReadCharacters(IsNotNumberOrLetter, input);
                if (OtherList.Length > 0)
                {
                    fixedInput.Add(OtherList);
                }
            }

            Current = 0;

            return this.CreateTokens(fixedInput).ToArray();
        }

        /// <summary>
        /// Empties the list passed in, taking runs front to back and trying number, month name,
        /// weekday name, time separator and AM/PM in that order. A run that no kind accepts is
        /// dropped without producing a token.
        /// </summary>
        private List<Token> CreateTokens(List<string> inputs)
        {
            var outputs = new List<Token>();

            while (inputs.Count > 0)
            {
                Token generatedToken;
                string currentInput = inputs[0];
                inputs.RemoveAt(0);

                generatedToken = NumberToken.Create(currentInput);
                if (generatedToken != null)
                {
                    outputs.Add(generatedToken);
                    continue;
                }

                generatedToken = MonthNameToken.Create(currentInput, this.dateTimeFormatInfo);
                if (generatedToken != null)
                {
                    outputs.Add(generatedToken);
                    continue;
                }

                generatedToken = WeekdayNameToken.Create(currentInput, this.dateTimeFormatInfo);
                if (generatedToken != null)
                {
                    outputs.Add(generatedToken);
                    continue;
                }

                generatedToken = TimeSeparatorToken.Create(currentInput, this.dateTimeFormatInfo);
                if (generatedToken != null)
                {
                    outputs.Add(generatedToken);
                    continue;
                }

                generatedToken = AMPMToken.Create(currentInput, this.dateTimeFormatInfo);
                if (generatedToken != null)
                {
                    outputs.Add(generatedToken);
                    continue;
                }
            }

            return outputs;
        }

        public DateTimeFormatInfo DateTimeFormatInfo
        {
            get
            {
                return dateTimeFormatInfo;
            }
        }
    }
}
