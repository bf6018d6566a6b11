/*
 * Wraps a single parsed token as a date entry whose kind comes from the token's type. It evaluates
 * by passing that token and the current date to a new evaluator built from the given format info.
 */
using System;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class SingleEntry : DateEntry
    {
        private Token token;

        public SingleEntry(Token token) : base(GetTokenType(token))
        {
            this.token = token;
        }

        public override DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            DateTimeEvaluator evaluator = new DateTimeEvaluator(formatInfo);
            return evaluator.GetDateFromSingleEntry(this.token, currentDate);
        }

        public Token EntryToken
        {
            get
            {
                return this.token;
            }
        }
    }
}
