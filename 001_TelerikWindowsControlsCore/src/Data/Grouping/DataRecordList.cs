/*
 * Presents one group's records as a read-only list by keeping a translation table from positions
 * in the group to indexes in a shared record store. Reads go through the indexer, which fetches
 * the record from the store and stamps it with the owner group and both indexes; enumeration,
 * search and the typed CopyTo all use that indexer. The list registers with the store on
 * construction. The internal RecordRemoved, RecordAdded and InsertIndex calls keep the table in
 * step with data-source changes, and CollectionChanged is raised for removals and insertions.
 * Every public mutator throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    /// <summary>
    /// Represents a collection of <see cref="DataRecord"/>s for a <see cref="RadGroupDescription"/>
    /// </summary>
	class DataRecordList : IList<Record>, IList, INotifyCollectionChanged, ICollectionViewFactory
    {
        /// <summary>
        /// Shared store that holds the data items and records; every entry of the translation table
        /// is an index into it.
        /// </summary>
        IRecordStorage recordStore;
        /// <summary>
        /// Group that is set as ParentGroup on every record read through this list; it stays null
        /// until SetOwner is called.
        /// </summary>
        GroupRecord ownerGroup;
        /// <summary>
        /// Translation table: entry i is the store index of the record at position i in this group.
        /// It is built lazily by DataSourceIndexes.
        /// </summary>
        IList<int> dataSourceIndexes;
        /// <summary>
        /// Indexes passed to the constructor. They are read only the first time the table is built,
        /// so later changes to that sequence are not seen.
        /// </summary>
        IEnumerable<int> indexesEnumerable;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRecordList"/> class.
        /// </summary>
        /// <param name="records">The record storage.</param>
        /// <param name="indexes">The indexes.</param>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "indexes")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "data")]
        public DataRecordList(IRecordStorage records, IEnumerable<int> indexes)
        {
            this.recordStore = records;
            this.indexesEnumerable = indexes;

            records.RegisterDataRecordList(this);
        }

        /// <summary>
        /// Builds the table on first access, either as a copy of the given indexes or, when none
        /// were given, as every store index in order. For example, a store of 3 records gives [0,
        /// 1, 2]. The store's count is read at that moment, not at construction.
        /// </summary>
        IList<int> DataSourceIndexes
        {
            get
            {
                if (this.dataSourceIndexes == null)
                {
                    if (this.indexesEnumerable != null)
                    {
                        this.dataSourceIndexes = this.indexesEnumerable.ToList();
                    }
                    else
                    {
                        this.dataSourceIndexes = Enumerable.Range(0, this.recordStore.Count).ToList();
                    }
                }
                return this.dataSourceIndexes;
            }
        }

        #endregion

        internal void SetOwner(GroupRecord owner)
        {
            this.ownerGroup = owner;
        }

        /// <summary>
        /// Handles a removal at store index 'index'. The table is walked from the end so that
        /// RemoveAt does not shift entries not yet visited. The matching entry is dropped and a
        /// Remove event is raised with its group position; if the item also left the data source,
        /// larger indexes shift down by one. Example: table [2, 5, 7], index 5,
        /// removedFromDataSource true gives [2, 6] and a Remove at position 1. Returns the owner
        /// group when an entry was removed, otherwise null.
        /// </summary>
        internal GroupRecord RecordRemoved(int index, bool removedFromDataSource, Record removedRecord)
        {
            int dataSourceIndex = 0;
            GroupRecord changedGroup = null;

            int i = this.DataSourceIndexes.Count - 1;
            while (i >= 0)
            {
                dataSourceIndex = this.DataSourceIndexes[i];
                if (dataSourceIndex == index)
                {
                    this.DataSourceIndexes.RemoveAt(i);
                    this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removedRecord, i));
                    changedGroup = this.ownerGroup;
                }
                else if (removedFromDataSource)
                {
                    if (dataSourceIndex > index)
                        this.DataSourceIndexes[i] = dataSourceIndex - 1;
                }

                i--;
            }

            return changedGroup;
        }

        /// <summary>
        /// Shifts every stored index at or above the insertion point up by one, so entries keep
        /// pointing at the same items. For example, [2, 5, 7] with index 5 becomes [2, 6, 8]. No
        /// entry is added and no event is raised here.
        /// </summary>
        internal void RecordAdded(int index)
        {
            for (int i = 0; i < this.DataSourceIndexes.Count; i++)
            {
                int dataSourceIndex = this.DataSourceIndexes[i];

                if (dataSourceIndex >= index)
                    this.DataSourceIndexes[i] = dataSourceIndex + 1;
            }
        }

        /// <summary>
        /// Collects the store's data object for each entry, in group order, into a new ArrayList.
        /// </summary>
        public IList GetDataElements()
        {
            ArrayList result = new ArrayList(this.DataSourceIndexes.Count);
            foreach (var i in this.DataSourceIndexes)
            {
                result.Add(this.recordStore.GetDataObject(i));
            }

            return result;
        }

        /// <summary>
        /// Returns the Data elements of the records contained in this DataRecordList as IList&lt;TElement&gt;
        /// </summary>
        public IList<TElement> GetDataElements<TElement>()
        {
            return this.GetDataElementsEnumerable<TElement>().ToList();
        }

        /// <summary>
        /// Returns the Data elements of the records contained in this DataRecordList as an IEnumerable&lt;TElement&gt;
        /// </summary>
        public IEnumerable<TElement> GetDataElementsEnumerable<TElement>()
        {
            // The store must be a DataRecordStore of the same element type. Because this is an
            // iterator, a mismatched cast throws InvalidCastException only when enumeration
            // begins.
            var recordStore = (DataRecordStore<TElement>)this.recordStore;
            foreach (int dataSourceIndex in this.DataSourceIndexes)
            {
                yield return recordStore.GetDataElement(dataSourceIndex);
            }
        }

        /// <summary>
        /// Gets a <see cref="Record"/> for the specified data source index and assigns it to the owner group.
        /// </summary>
        /// <param name="groupIndex">The index within the group.</param>
        /// <param name="dataSourceIndex">The index in the data source.</param>
        Record GetDataRecord(int groupIndex, int dataSourceIndex)
        {
            // Records come from the store by store index and are updated on every read, so their
            // parent group and group index reflect the list they were last read through.
            Record data = this.recordStore.GetRecord(dataSourceIndex);
            data.ParentGroup = this.ownerGroup;

            IDataRecord record = (IDataRecord)data;
            record.DataSourceIndex = dataSourceIndex;
            record.GroupIndex = groupIndex;

            return data;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        void ThrowNotSupported()
        {
            throw new NotSupportedException("Operation not supported. The collection is read only.");
        }

        #region IList<Record> Members

        #region Unsupported operations

        /// <summary>
        /// Linear scan that builds each record through the indexer and compares it with ==. Returns
        /// -1 when no record matches.
        /// </summary>
        public int IndexOf(Record item)
        {
            int index = 0;
            foreach (var record in this)
            {
                if (record == item)
                    return index;

                index++;
            }

            return -1;
        }

        public void Insert(int index, Record item)
        {
            ThrowNotSupported();
        }

        public void RemoveAt(int index)
        {
            ThrowNotSupported();
        }

        /// <summary>
        /// Returns a <see cref="DataRecord"/> at the specified index. 
        /// The <see cref="DataSourceIndexes"/> are used as translation table to resolve the specified index.
        /// </summary>
        public Record this[int index]
        {
            get
            {
                int dataSourceIndex = this.DataSourceIndexes[index];
                return this.GetDataRecord(index, dataSourceIndex);
            }
            set
            {
                ThrowNotSupported();
            }
        }

        public void Add(Record item)
        {
            ThrowNotSupported();
        }

        public void Clear()
        {
            ThrowNotSupported();
        }

        #endregion

        public bool Contains(Record item)
        {
            return this.IndexOf(item) >= 0;
        }

        public void CopyTo(Record[] array, int arrayIndex)
        {
            // The target array must have room for Count records starting at arrayIndex; no checks
            // are made beyond the array's own bounds.
            for (int i = 0; i < this.Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        public int Count
        {
            get
            {
                return this.DataSourceIndexes.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public bool Remove(Record item)
        {
            ThrowNotSupported();
            return false;
        }

        #endregion

        #region IEnumerable<Record> Members

        public IEnumerator<Record> GetEnumerator()
        {
            for (int i = 0; i < this.Count; i++)
            {
                yield return this[i];
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// Inserts the store index at the given group position, then raises an Add event for the
        /// record. The event carries no position.
        /// </summary>
        internal void InsertIndex(int insertionIndex, int dataSourceIndex)
        {
            this.DataSourceIndexes.Insert(insertionIndex, dataSourceIndex);
            Record dataRecord = this.GetDataRecord(insertionIndex, dataSourceIndex);
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, dataRecord));
        }

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, args);
            }
        }

        #endregion

        #region ICollectionViewFactory Members

        /// <summary>
        /// Used by WPF when a default view is requested for this list; it gets a plain
        /// CollectionView.
        /// </summary>
        ICollectionView ICollectionViewFactory.CreateView()
        {
            return new CollectionView(this);
        }

        #endregion

        #region IList Members

        public int Add(object value)
        {
            ThrowNotSupported();
            return 0;
        }

        public bool Contains(object value)
        {
            // A value that is not a Record makes the cast throw InvalidCastException.
            return this.Contains((Record)value);
        }

        public int IndexOf(object value)
        {
            return this.IndexOf((Record)value);
        }

        public void Insert(int index, object value)
        {
            ThrowNotSupported();
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public void Remove(object value)
        {
            ThrowNotSupported();
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                // Forwards to the typed setter, which throws.
                this[index] = (Record)value;
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            // Unlike the typed overload, copying to a plain Array is rejected.
            ThrowNotSupported();
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        [NonSerialized]
        private Object _syncRoot = null;
        public object SyncRoot
        {
            get
            {
                if (this._syncRoot == null)
                {
                    // Creates the lock object lazily; CompareExchange makes racing callers agree
                    // on a single instance.
                    Interlocked.CompareExchange(ref this._syncRoot, new object(), null);
                }
                return this._syncRoot;
            }
        }

        #endregion
    }
}
