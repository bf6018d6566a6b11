/*
 * Keeps a data list next to a parallel list of DataRecord slots that start as null and are filled
 * through the record factory the first time an index is asked for. DataRecordList instances
 * registered here are held by weak reference and told about inserts and removals by index, and
 * entries whose list has been collected are dropped while notifying. AddRecordAt opens the slot
 * before notifying, while the removal paths notify first so the lists can still read the record at
 * that index. The data list itself is edited only when dataListIsCopy is true.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    internal class DataRecordStore<TElement> : IRecordStorage
    {
        /// <summary>
        /// When false, add and remove shift only the record slots and leave dataList unchanged.
        /// </summary>
        internal bool dataListIsCopy = false;

        /// <summary>
        /// Weak references let registered lists be collected; NotifyRecordChange prunes the dead
        /// entries.
        /// </summary>
        List<WeakReference> dataRecordLists = new List<WeakReference>();

        public DataRecordStore(IRecordFactory recordFactory, IList<TElement> data)
        {
            this.dataList = data;
            this.dataRecords = new List<DataRecord>(data.Count);

            // One null slot per data item keeps record indexes aligned with data indexes until
            // GetDataRecord fills them.
            for (int i = 0; i < data.Count; i++)
                this.dataRecords.Add(null);

            this.recordFactory = recordFactory;
        }

        public void RegisterDataRecordList(DataRecordList list)
        {
            this.dataRecordLists.Add(new WeakReference(list));
        }

        public void ClearGroups()
        {
            this.dataRecordLists.Clear();
        }

        private delegate Record RecordChangeDelegate(DataRecordList target);

        private void NotifyRecordAdded(int index)
        {
            RecordChangeDelegate notifyDelegate = delegate(DataRecordList target)
            {
                target.RecordAdded(index);
                return null;
            };

            NotifyRecordChange(notifyDelegate);
        }

        private IList<Record> NotifyRecordRemoved(int index, bool removedFromDataSource)
        {
            // The delegate reads dataRecords[index] when it runs, so it must run before the slot
            // is removed; the value is null if that record was never created.
            RecordChangeDelegate notifyDelegate = delegate(DataRecordList target)
            {
                return target.RecordRemoved(index, removedFromDataSource, this.dataRecords[index]);
            };

            return this.NotifyRecordChange(notifyDelegate);
        }

        private IList<Record> NotifyRecordChange(RecordChangeDelegate change)
        {
            List<Record> changedRecords = new List<Record>();
            // Walks backward so RemoveAt(i) on a collected entry does not shift entries still to
            // be visited.
            for (int i = this.dataRecordLists.Count - 1; i >= 0; i--)
            {
                WeakReference wr = this.dataRecordLists[i];
                DataRecordList list = (DataRecordList)wr.Target;
                if (list != null)
                {
                    Record record = change(list);
                    // Only non-null results are gathered; the added path returns null, so it
                    // always yields an empty list.
                    if (record != null)
                        changedRecords.Add(record);
                }
                else
                {
                    this.dataRecordLists.RemoveAt(i);
                }
            }

            return changedRecords;
        }

        internal void AddRecordAt(int index, TElement dataItem)
        {
            // The slot is opened before lists are notified so that index already lines up with the
            // new item.
            this.dataRecords.Insert(index, null);
            if (this.dataListIsCopy)
            {
                this.DataList.Insert(index, dataItem);
            }
            this.NotifyRecordAdded(index);
        }

        internal List<GroupRecord> RemoveRecordAt(int index)
        {
            // Notifying before RemoveAt keeps dataRecords[index] readable inside each list's
            // RecordRemoved.
            IList<Record> changedRecords = this.NotifyRecordRemoved(index, true);
            this.dataRecords.RemoveAt(index);
            if (this.dataListIsCopy)
            {
                this.DataList.RemoveAt(index);
            }
            List<GroupRecord> emptyGroups = new List<GroupRecord>();
            foreach (Record record in changedRecords)
            {
                // A result that is not a GroupRecord is added as a null entry.
                emptyGroups.Add(record as GroupRecord);
            }
            return emptyGroups;
        }

        internal List<GroupRecord> RemoveFromGroup(int index)
        {
            // Passes false for removedFromDataSource and leaves both the data and the record slots
            // in place.
            IList<Record> changedRecords = this.NotifyRecordRemoved(index, false);
            List<GroupRecord> emptyGroups = new List<GroupRecord>();
            foreach (Record record in changedRecords)
            {
                emptyGroups.Add(record as GroupRecord);
            }
            return emptyGroups;
        }

        public IList<TElement> DataList
        {
            get { return this.dataList; }
        }

        public object GetDataObject(int dataSourceIndex)
        {
            return this.dataList[dataSourceIndex];
        }

        public DataRecord GetDataRecord(int index)
        {
            // Example: the first call with 3 finds a null slot, builds a record from dataList[3]
            // and caches it; later calls return that same instance.
            DataRecord record = this.dataRecords[index];
            if (record == null)
            {
				TElement dataItem = this.dataList[index];

                record = (DataRecord)this.recordFactory.CreateRecord(dataItem);
                this.dataRecords[index] = record;
            }

            return record;
        }

        /// <summary>
        /// Count reads the data list, not the record slots.
        /// </summary>
        public int Count
        {
            get { return this.dataList.Count; }
        }

        private IList<TElement> dataList;
        private List<DataRecord> dataRecords;
        private IRecordFactory recordFactory;

        #region IRecordStorage Members
        Record IRecordStorage.GetRecord(int index)
        {
            return this.GetDataRecord(index);
        }
        #endregion

        internal TElement GetDataElement(int dataSourceIndex)
        {
            return this.dataList[dataSourceIndex];
        }
    }
}
