namespace Telerik.Windows.Controls.Core
{
	/// <summary>
	/// Represents a generic pair
	/// </summary>
	/// <typeparam name="TFirst">First type of the pair</typeparam>
	/// <typeparam name="TSecond">Second type of the pair</typeparam>
	public class Pair<TFirst, TSecond>
	{
        /// <summary>
        /// Gets or sets the first object of the pair
        /// </summary>
		public TFirst First
		{ 
			get; 
			set; 
		}

        /// <summary>
        /// Gets or sets the second object of the pair
        /// </summary>
		public TSecond Second
		{
			get;
			set; 
		}

        /// <summary>
        /// Initializes a new instance of the Pair class.
        /// </summary>
        /// <param name="first">The first object of the pair.</param>
        /// <param name="second">The second object of the pair.</param>
		public Pair(TFirst first, TSecond second)
		{
			this.First = first;
			this.Second = second;
		}

        /// <summary>
        /// Initializes a new instance of the Pair class.
        /// </summary>
		public Pair()
		{ }
	}
}
