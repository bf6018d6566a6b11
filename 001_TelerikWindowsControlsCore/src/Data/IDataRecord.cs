namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Represents a record bound to an item of the data source.
    /// </summary>
    internal interface IDataRecord
    {
        /// <summary>
        /// Gets or sets the index of the item in the data source.
        /// </summary>
        int DataSourceIndex { get; set; }

        /// <summary>
        /// Gets or sets the index of the record in its group.
        /// </summary>
        int GroupIndex { get; set; }
    }
}
