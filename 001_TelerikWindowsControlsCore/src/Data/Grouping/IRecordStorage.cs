/*
 * Declares indexed record access with a count, data list registration, and data object lookup by
 * data source index.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    internal interface IRecordStorage
    {
        Record GetRecord(int index);
        int Count { get; }
        void RegisterDataRecordList(DataRecordList list);
        object GetDataObject(int dataSourceIndex);
    }
}
