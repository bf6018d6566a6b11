/*
 * Holds a token as a type string plus a changeable value string. NumberToken fixes the type to
 * "NUMBER", and because its constructor is protected, callers outside derived types can only get
 * one through Create.
 */
namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
    internal class Token
    {
        private string tokenValue;
        private string tokenType;

        public Token(string type, string value)
        {
            this.tokenValue = value;
            this.tokenType = type;
        }

        public string TokenValue
        {
            get
            {
                return this.tokenValue;
            }
            set
            {
                this.tokenValue = value;
            }
        }

        public string TokenType
        {
            get
            {
                return this.tokenType;
            }
        }
    }
    
    /// <summary>
    /// Just used as a marker for numbers.
    /// </summary>
    internal class NumberToken : Token
    {
        protected NumberToken(string value)
            : base("NUMBER", value)
        {
        }

        public static NumberToken Create(string input)
        {
            int val;

            // Uses int.TryParse with the current culture, so "12.5" or a number beyond the Int32
            // range gives null. The stored value is the input as given, not the parsed number, so
            // " 42 " keeps its spaces.
            if (int.TryParse(input, out val))
            {
                return new NumberToken(input);
            }
            else
                return null;
        }
    }
}
