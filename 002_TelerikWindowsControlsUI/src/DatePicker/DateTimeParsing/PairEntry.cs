/*
 * Holds two tokens fixed at construction and evaluates them together as one date. It passes them
 * as a two-element array to a DateTimeEvaluator built from the given format info.
 */
using System;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class PairEntry : DateEntry
    {
        private Token first;
        private Token second;

        public PairEntry(Token firstToken, Token secondToken) : base("DATEPAIR")
        {
            this.first = firstToken;
            this.second = secondToken;
        }

        public override DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            Token[] pair = new Token[2];
            pair[0] = this.first;
            pair[1] = this.second;

            // A new evaluator is made on each call, so the result follows the format info the
            // caller passes in.
            DateTimeEvaluator evaluator = new DateTimeEvaluator(formatInfo);
            return evaluator.GetDate(pair, currentDate);
        }

        public Token First
        {
            get { return this.first; }
        }

        public Token Second
        {
            get { return this.second; }
        }
    }
}
