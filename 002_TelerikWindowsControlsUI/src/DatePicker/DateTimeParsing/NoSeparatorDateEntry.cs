/*
 * Parses a date typed as digits with no separators. The digits are split into three parts,
 * rejoined with "//", run through the date lexer again, and the first three tokens are evaluated
 * as a triplet. This gives the separated-date path the same digits.
 */
using System;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class NoSeparatorDateEntry : DateEntry
    {
        private Token token;

        public NoSeparatorDateEntry(Token token)
            : base("NO_SEPARATOR_DATE")
        {
            this.token = token;
        }

        /// <summary>
        /// Only 6 or 8 digits are accepted; any other length throws DateParseException.
        /// </summary>
        public override DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            string input = token.TokenValue;
            string[] splits;
            // MMDDYY
            if (input.Length == 6)
            {
                // Six digits always split at fixed two-character positions. For example, "122524"
                // gives "12", "25", "24", whatever the culture's slot order.
                splits = new string[] { input.Substring(0, 2), input.Substring(2, 2), input.Substring(4, 2) };
            }
            // MMDDYYYY
            else if (input.Length == 8)
            {
                // DateSlots tells which of the three positions holds the year, so that position
                // takes four digits and the others take two.
                Dictionary<string, int> dateSlot = formatInfo.DateSlots;
                // The array has four entries, but the loop fills only the first three. The fourth
                // stays null and adds only a bare "//" when the strings are joined.
                splits = new string[] { null, null, null, null };
                int inputCount = 0;

                // For example, with input "12252024" and the year in slot 2, this gives "12",
                // "25", "2024".
                for (int i = 0; i < 3; i++)
                {
                    // Year ?
                    if (i == dateSlot["Year"])
                    {
                        splits[i] = input.Substring(inputCount, 4);
                        inputCount += 4;
                    }
                    else
                    {
                        splits[i] = input.Substring(inputCount, 2);
                        inputCount += 2;
                    }
                }
            }
            // Should not happen at all
            else
            {
                throw new DateParseException();
            }

            // must be MMDDYY(YY)
            DateTimeLexer dtLexer = new DateTimeLexer();
            string inputString = "";
            for (int i = 0; i < splits.Length; i++)
            {
                // Joining with "//" puts separators back between the parts, so the lexer returns
                // them as separate tokens.
                inputString += splits[i] + "//";
            }

            Token[] tokens = dtLexer.GetTokens(inputString);
            // Only the first three tokens are passed on; any tokens made from the trailing
            // separators are ignored.
            TripletEntry tEntry = new TripletEntry(tokens[0], tokens[1], tokens[2]);

            return tEntry.Evaluate(currentDate, formatInfo);
        }
    }
}
