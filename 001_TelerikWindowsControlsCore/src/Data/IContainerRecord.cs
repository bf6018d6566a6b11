namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Represents a record that contains other records.
    /// </summary>
    public interface IContainerRecord
    {
        /// <summary>
        /// Gets or sets a value indicating whether the record is expanded.
        /// </summary>
        bool IsExpanded { get; set; }
    }
}
