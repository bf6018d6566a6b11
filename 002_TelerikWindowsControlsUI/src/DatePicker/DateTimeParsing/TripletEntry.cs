using System;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    /// <summary>
    /// Helper class used in date parsing logic.
    /// </summary>
    internal class TripletEntry : DateEntry
    {
        private Token first;
        private Token second;
        private Token third;

        /// <summary>
        /// Initializes a new instance of the <see cref="TripletEntry"/> class.
        /// </summary>
        /// <param name="firstToken">The first token.</param>
        /// <param name="secondToken">The second token.</param>
        /// <param name="thirdToken">The third token.</param>
        public TripletEntry(Token firstToken, Token secondToken, Token thirdToken)
            : base("DATETRIPLET")
        {
            this.first = firstToken;
            this.second = secondToken;
            this.third = thirdToken;
        }

        /// <summary>
        /// Evaluates the current date based on the current date entry.
        /// </summary>
        /// <param name="currentDate">The date, which will be edited.</param>
        /// <param name="formatInfo">The format info used for parsing.</param>
        /// <returns>
        /// The parsed date.
        /// </returns>
        public override DateTime Evaluate(DateTime currentDate, FormatInfo formatInfo)
        {
            Token[] tokens = new Token[] { this.first, this.second, this.third };
            DateTimeEvaluator evaluator = new DateTimeEvaluator(formatInfo);
            return evaluator.GetDate(tokens, currentDate);
        }

        /// <summary>
        /// Gets the first token.
        /// </summary>
        public Token First
        {
            get
            {
                return this.first;
            }
        }

        /// <summary>
        /// Gets the second token.
        /// </summary>
        public Token Second
        {
            get
            {
                return this.second;
            }
        }

        /// <summary>
        /// Gets the third token.
        /// </summary>
        public Token Third
        {
            get
            {
                return this.third;
            }
        }
    }
}
