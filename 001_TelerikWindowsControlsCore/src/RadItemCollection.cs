namespace Telerik.Windows.Controls.Core
{
	using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a collection that stores items.
    /// </summary>
    public class RadItemCollection : ObservableCollection<object>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadItemCollection"/> class.
        /// </summary>
        public RadItemCollection()
        {
        }
    }
}
