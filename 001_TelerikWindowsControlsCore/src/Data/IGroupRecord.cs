using System.Collections.Generic;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Representing a GroupRecords used in the GridView.
    /// </summary>
    public interface IGroupRecord : IContainerRecord
    {
        /// <summary>
        /// Gets the records.
        /// </summary>
        IList<Record> Records { get; }
    }
}
