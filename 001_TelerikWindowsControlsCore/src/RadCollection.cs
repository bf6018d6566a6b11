using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Represents simple collection
    /// </summary>
    public class RadCollection<T> : System.Collections.ObjectModel.Collection<T>
    {
        /// <summary>
        /// Initializes a new instance of the RadCollection class.
        /// </summary>
        public RadCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RadCollection class that wraps the specified list.
        /// </summary>
        /// <param name="list">List that to be parameter.</param>
        public RadCollection(IList<T> list)
            : base(list)
        {
        }

        /// <summary>
        /// Uses to add range of items.
        /// </summary>
        /// <param name="items">The items to be added.</param>
        public void AddRange(IList<T> items)
        {
            foreach (var item in items)
            {
                this.Add(item);
            }
        }
    }
    
    /// <summary>
    /// Represents simple observable collection
    /// </summary>
    [Serializable]    
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class RadObservableCollection<T> : RadCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Fields

        private const string CountString = "Count";
        private const string IndexerName = "Item[]";

        [field: NonSerialized]
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        [field: NonSerialized]
        protected event PropertyChangedEventHandler PropertyChanged;

        private SimpleMonitor<T> _monitor;

        private bool notificationsSuspended;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged { add { this.PropertyChanged += value; } remove { this.PropertyChanged -= value; } }

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RadObservableCollection class.
        /// </summary>
        public RadObservableCollection() : base() 
        {
            this._monitor = new SimpleMonitor<T>();
        }

        /// <summary>
        /// Initializes a new instance of the RadObservableCollection class that contains elements copied from the specified collection.
        /// </summary>
        /// <param name="list">List instance.</param>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public RadObservableCollection(List<T> list)
            : base((list != null) ? new List<T>(list.Count) : list)
        {
            this._monitor = new SimpleMonitor<T>();
            IList<T> items = this.Items;
            if (list != null && items != null)
            {
                using (IEnumerator<T> enumerator = list.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        items.Add(enumerator.Current);
                    }
                }
            }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// BlockReentrancy
        /// </summary>
        protected IDisposable BlockReentrancy()
        {
            this._monitor.Enter();
            return this._monitor;
        }

        /// <summary>
        /// CheckReentrancy
        /// </summary>
        protected void CheckReentrancy()
        {
            if (this._monitor.Busy && this.CollectionChanged != null && this.CollectionChanged.GetInvocationList().Length > 1)
            {
                throw new InvalidOperationException(SR.GetString("ObservableCollectionReentrancyNotAllowed"));
            }
        }

        /// <summary>
        /// ClearItems
        /// </summary>
        protected override void ClearItems()
        {
            this.Clear(true);
        }

        /// <summary>
        /// Uses this method to clear the collection. This method may behave differently from <see cref="ClearItems"/>.
        /// </summary>
        /// <param name="resetCollection">Whether to raise a <see cref="NotifyCollectionChangedAction.Reset"/> event.</param>
        public void Clear(bool resetCollection)
        {
            this.CheckReentrancy();
            base.ClearItems();
            if (this.notificationsSuspended)
                return;
            this.OnPropertyChanged(RadObservableCollection<T>.CountString);
            this.OnPropertyChanged(RadObservableCollection<T>.IndexerName);
            if (resetCollection)
                this.OnCollectionReset();
        }

        /// <summary>
        /// InsertItem
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            this.CheckReentrancy();
            base.InsertItem(index, item);
            if (this.notificationsSuspended)
                return;
            this.OnPropertyChanged(RadObservableCollection<T>.CountString);
            this.OnPropertyChanged(RadObservableCollection<T>.IndexerName);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }

        /// <summary>
        /// Moves item to another index.
        /// </summary>
        /// <param name="oldIndex">Old index.</param>
        /// <param name="newIndex">New index.</param>
        public void Move(int oldIndex, int newIndex)
        {
            this.MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        /// MoveItem
        /// </summary>
        /// <param name="oldIndex">Old index.</param>
        /// <param name="newIndex">New index.</param>
        protected virtual void MoveItem(int oldIndex, int newIndex)
        {
            this.CheckReentrancy();
            var item = base[oldIndex];
            base.RemoveItem(oldIndex);
            base.InsertItem(newIndex, item);
            if (this.notificationsSuspended)
                return;
            this.OnPropertyChanged(RadObservableCollection<T>.IndexerName);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);
        }

        /// <summary>
        /// Suspends the sending of notifications.
        /// </summary>
        public void SuspendNotifications()
        {
            notificationsSuspended = true;
        }

        /// <summary>
        /// Resumes the sending of notifications.
        /// </summary>
        public void ResumeNotifications()
        {
            notificationsSuspended = false;
        }

        /// <summary>
        /// OnCollectionChanged
        /// </summary>
        /// <param name="e">Event args.</param>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (this.CollectionChanged != null)
            {
                using (this.BlockReentrancy())
                {
                    this.CollectionChanged(this, e);
                }
            }
        }

        /// <summary>
        /// OnCollectionChanged
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="item">Item.</param>
        /// <param name="index">Index.</param>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }

        /// <summary>
        /// OnCollectionChanged
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="item">Item.</param>
        /// <param name="index">Index.</param>
        /// <param name="oldIndex">Old index.</param>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index, int oldIndex)
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index, oldIndex));
        }

        /// <summary>
        /// OnCollectionChanged
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="oldItem">Old item value.</param>
        /// <param name="newItem">New item value.</param>
        /// <param name="index">Index.</param>
        private void OnCollectionChanged(NotifyCollectionChangedAction action, object oldItem, object newItem, int index)
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, newItem, oldItem, index));
        }

        /// <summary>
        /// OnCollectionReset
        /// </summary>
        private void OnCollectionReset()
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="e">Event args.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">Property name value.</param>
        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// RemoveItem
        /// </summary>
        protected override void RemoveItem(int index)
        {
            this.CheckReentrancy();
            var item = base[index];
            base.RemoveItem(index);
            if (this.notificationsSuspended)
                return;
            this.OnPropertyChanged(RadObservableCollection<T>.CountString);
            this.OnPropertyChanged(RadObservableCollection<T>.IndexerName);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
        }

        /// <summary>
        /// SetItem
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            this.CheckReentrancy();
            var oldItem = base[index];
            base.SetItem(index, item);
            if (this.notificationsSuspended)
                return;
            this.OnPropertyChanged(RadObservableCollection<T>.IndexerName);
            this.OnCollectionChanged(NotifyCollectionChangedAction.Replace, oldItem, item, index);
        }

        #endregion Protected Members

        /// <summary>
        /// Represents simple monitor
        /// </summary>
        [Serializable]
        private class SimpleMonitor<ST> : IDisposable
        {
            #region Fields
            [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
            private int _busyCount;
            #endregion Fields

            #region Methods
            [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
            public void Dispose()
            {
                this._busyCount--;
            }

            public void Enter()
            {
                this._busyCount++;
            }

            public bool Busy
            {
                get { return this._busyCount > 0; }
            }
            #endregion
        }
        #region Misc

        /// <summary>
        /// Uses to reinitialize collection.
        /// </summary>
        public void Reset()
        {
            this.OnCollectionReset();
        }

        #endregion Misc
    }
}
