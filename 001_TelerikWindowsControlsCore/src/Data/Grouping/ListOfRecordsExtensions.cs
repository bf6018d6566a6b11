namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;


    internal static class ListOfRecordsExtensions
    {
        /// <summary>
        /// Gets the data elements.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="recordList">The record list.</param>
        /// <returns></returns>
        public static IList<TElement> GetDataElements<TElement>(this IList<Record> recordList)
        {
            if (recordList is DataRecordList)
            {
                DataRecordList lazyList = (DataRecordList)recordList;
                return lazyList.GetDataElements<TElement>();
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Please provide a LazyDataRecordList object", typeof(TElement).Name), "recordList");
            }
        }

        /// <summary>
        /// Inserts the index.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="recordList">The record list.</param>
        /// <param name="insertionIndex">Index of the insertion.</param>
        /// <param name="dataSourceIndex">Index of the data source.</param>
        /// <param name="recordStore">The record store.</param>
        public static void InsertIndex<TElement>(this IList<Record> recordList, int insertionIndex, int dataSourceIndex, DataRecordStore<TElement> recordStore)
        {

            DataRecord dataRecord = recordStore.GetDataRecord(dataSourceIndex);
            dataRecord.ResetFields();

            if (recordList is DataRecordList)
            {
                DataRecordList list = (DataRecordList)recordList;
                list.InsertIndex(insertionIndex, dataSourceIndex);
            }
            else
                if (recordList is RecordCollection)
                {
                    RecordCollection collection = (RecordCollection)recordList;
                    collection.Insert(insertionIndex, dataRecord);
                }
                else
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Please provide a LazyDataRecordList or a RecordCollection of DataRecord<{0}> objects", typeof(TElement).Name), "recordList");
                }
        }

        /// <summary>
        /// Removes the record at.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="recordList">The record list.</param>
        /// <param name="dataSourceIndex">Index of the data source.</param>
        /// <param name="recordStore">The record store.</param>
        public static List<GroupRecord> RemoveRecordAt<TElement>(this IList<Record> recordList, int dataSourceIndex, DataRecordStore<TElement> recordStore)
        {
            List<GroupRecord> emptyGroups = recordStore.RemoveRecordAt(dataSourceIndex);

            Record recordToBeRemoved = null;

            if (recordList is RecordCollection)
            {
                RecordCollection collection = (RecordCollection)recordList;
                if (collection.Count != 0 && collection[0] is DataRecord)
                {
                    recordToBeRemoved = collection[dataSourceIndex];
                    collection.RemoveAt(dataSourceIndex);
                }
            }

            //Check for removal of recordeds in the listView
            if (recordToBeRemoved is GroupRecord)
                emptyGroups.Add(recordToBeRemoved as GroupRecord);

            return emptyGroups;
        }
    }

}
