namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Defines a factory for creating records.
    /// </summary>
    public interface IRecordFactory
    {
        /// <summary>
        /// Creates the record for the given data item.
        /// </summary>
        /// <param name="data">Data object for which a record is to be created.</param>
        /// <returns>Record for the given data item.</returns>
        Record CreateRecord(object data);
    }
}
