/*
 * Exposes a list of Record objects through both generic and non-generic list interfaces,
 * forwarding every read and write to a wrapped list. Replacing the wrapped list through
 * RealRecords moves the handlers from the old list to the new one, so the new list's collection
 * and property change events are re-raised with this object as sender. Each such replacement also
 * raises a Reset. Clear replaces the wrapped list with an empty RecordCollection instead of
 * clearing the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Telerik.Windows.Controls.Core.Data
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    internal class VirtualizingRecordCollection : IList<Record>, IList, INotifyCollectionChanged, INotifyPropertyChanged, ICollectionViewFactory
    {
        private IList<Record> realRecords;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public VirtualizingRecordCollection()
        {
            // The field is set directly, not through RealRecords, so no handlers are attached to
            // this list and no Reset is raised. Its change events are not re-raised until a list
            // is assigned through the property.
            this.realRecords = new RecordCollection();
        }

        public VirtualizingRecordCollection(IList<Record> records)
        {
            this.realRecords = records;
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public IList<Record> RealRecords
        {
            get
            {
                return this.realRecords;
            }
            set
            {
                // Handlers are detached from the outgoing list first, so a replaced list can no
                // longer raise events through this collection.
                if (this.realRecords is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)this.realRecords).CollectionChanged -= this.VirtualizingRecordCollection_CollectionChanged;
                }
                if (this.realRecords is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)this.realRecords).PropertyChanged -= this.VirtualizingRecordCollection_PropertyChanged;
                }

                this.realRecords = value;

                if (this.realRecords is INotifyCollectionChanged)
                {
                    ((INotifyCollectionChanged)this.realRecords).CollectionChanged += this.VirtualizingRecordCollection_CollectionChanged;
                }
                if (this.realRecords is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)this.realRecords).PropertyChanged += this.VirtualizingRecordCollection_PropertyChanged;
                }

                // Consumers are told to rebuild, because the new list's contents may differ
                // entirely from the old one.
                this.Reset();
            }
        }

        private void VirtualizingRecordCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.OnCollectionChanged(e);
        }

        private void VirtualizingRecordCollection_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged(e);
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, e);
            }
        }

        internal void Reset()
        {
            // The Reset action tells bound views to re-read all items, and the Item[] property
            // change signals that indexer values changed.
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        }

        #region IList<object> Members

        public Record this[int index]
        {
            get
            {
                return this.realRecords[index];
            }
            set
            {
                this.realRecords[index] = value;
            }
        }

        public int IndexOf(Record item)
        {
            return this.realRecords.IndexOf(item);
        }

        public void Insert(int index, Record item)
        {
            this.realRecords.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this.realRecords.RemoveAt(index);
        }

        #endregion

        #region ICollection<object> Members

        public void Add(Record item)
        {
            this.realRecords.Add(item);
        }

        public void Clear()
        {
            // Going through the property detaches the handlers from the old list, leaves that
            // list's contents untouched, and raises Reset.
            this.RealRecords = new RecordCollection();
        }

        public bool Contains(Record item)
        {
            return this.realRecords.Contains(item);
        }

        public void CopyTo(Record[] array, int arrayIndex)
        {
            this.realRecords.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this.realRecords.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return this.realRecords.IsReadOnly;
            }
        }

        public bool Remove(Record item)
        {
            return this.realRecords.Remove(item);
        }

        #endregion

        #region IEnumerable<object> Members

        public IEnumerator<Record> GetEnumerator()
        {
            return this.realRecords.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region ICollectionViewFactory Members

        System.ComponentModel.ICollectionView ICollectionViewFactory.CreateView()
        {
            // Bound views wrap this collection in a plain CollectionView.
            return new System.Windows.Data.CollectionView(this);
        }

        #endregion

        #region IList Members

        int IList.Add(object value)
        {
            // The non-generic Add always throws, while the generic Add forwards to the wrapped
            // list.
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            ((IList<Record>)this).Clear();
        }

        bool IList.Contains(object value)
        {
            // A value that is not a Record throws InvalidCastException, here and in the other
            // non-generic members.
            return this.Contains((Record)value);
        }

        int IList.IndexOf(object value)
        {
            return this.IndexOf((Record)value);
        }

        void IList.Insert(int index, object value)
        {
            this.Insert(index, (Record)value);
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Reported as writable regardless of the wrapped list's IsReadOnly.
        /// </summary>
        bool IList.IsReadOnly
        {
            get { return false; }
        }

        void IList.Remove(object value)
        {
            this.Remove((Record)value);
        }

        void IList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (Record)value;
            }
        }

        #endregion

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            // The target must be a Record[]; any other array type throws InvalidCastException.
            this.CopyTo((Record[])array, index);
        }

        int ICollection.Count
        {
            get { return ((ICollection<Record>)this).Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        [NonSerialized]
        private Object _syncRoot;

        public virtual Object SyncRoot
        {
            get
            {
                // CompareExchange stores a new object only when none is set yet, so concurrent
                // first callers all get the same instance.
                if (_syncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref _syncRoot, new Object(), null);
                }
                return _syncRoot;
            }
        }

        #endregion
    }
}
