namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Representing a MasterRecords used in the GridView.
    /// </summary>
    public interface IMasterRecord : IContainerRecord
    {
        /// <summary>
        /// Is a collection of RecordManagers representing the child records for a particilar record.
        /// </summary>
        RadCollection<RecordManager> ChildRecordManagers { get; }
    }
}
