/*
 * Wraps a data source object for a record manager. It keeps the source, builds an enumerable of
 * its items, and reports set, unset and fields-created changes through `DataSourceChanged`.
 * `Initialize` and `Disconnect` change the held source. The subscribe methods attach the given
 * `RecordManager` as a weak listener to whatever change notifications the source offers. Every
 * subscribe and unsubscribe step finds its targets from the current `DataSource`, so a maintainer
 * must unsubscribe before the source is replaced or cleared.
 */
namespace Telerik.Windows.Controls.Core.Data
{
    using System;
    #region Namespaces.

    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;

    #endregion

    internal  class DataSourceAdapter
    { 
        #region Fields

        private IEnumerable enumerableData;
        /// <summary>
        /// This is the backing delegate for `DataSourceChanged`. It stays null while nobody
        /// listens, and `OnDataSourceChanged` checks for that before invoking it.
        /// </summary>
        private EventHandler<DataSourceChangedEventArgs> dataSourceChangedEvent;
        private object dataSource;

        #endregion

        /// <summary>
        /// Occurs when the data source has changed.
        /// </summary>
        internal event EventHandler<DataSourceChangedEventArgs> DataSourceChanged
        {
            add { this.dataSourceChangedEvent += value; }
            remove { this.dataSourceChangedEvent -= value; }
        }

        /// <summary>
        /// Gets the enumerable data that an instance of this class have.
        /// </summary>
        /// <value>The enumerable data.</value>
        public IEnumerable EnumerableData
        {
            get { return this.enumerableData; }
        }

        public DataSourceAdapter(object dataSource)
        {
            this.Initialize(dataSource);
        }

        public void Initialize(object newDataSource)
        {
            // Null and the reference already held are ignored, and no Set event fires for them; a
            // source can only be cleared through `Disconnect`. The enumerable is rebuilt before
            // the event is raised, so handlers see the new data.
            if (newDataSource != null && newDataSource != this.DataSource)
            {
                this.dataSource = newDataSource;
                this.enumerableData = this.GetEnumerableData();
                this.OnDataSourceChanged(new DataSourceChangedEventArgs(DataSourceChangedAction.Set));
            }
        }

        #region Properties

        internal object DataSource
        {
            get { return this.dataSource; }
        }

        #endregion

        /// <summary>
        /// A `DataTable` yields its rows through `AsEnumerable`. A `DataView` or any other
        /// `IEnumerable` is returned unchanged, and a source that is not enumerable gives null.
        /// </summary>
        private IEnumerable GetEnumerableData()
        {
            var dataTable = this.DataSource as DataTable;

            if (dataTable != null)
            {
                return dataTable.AsEnumerable();
            }

            var dataView = this.DataSource as DataView;

            if (dataView != null)
            {
                return this.DataSource as IEnumerable;
            }

            return this.DataSource as IEnumerable;
        }

        #region Events

        /// <summary>
        /// Raises the <see cref="DataSourceChanged" /> event.
        /// </summary>
        protected void OnDataSourceChanged(DataSourceChangedEventArgs e)
        {
            if (this.dataSourceChangedEvent != null)
            {
                this.dataSourceChangedEvent(this, e);
            }
        }

        public void Disconnect()
        {
            if (this.DataSource == null)
            {
                return;
            }

            // The Unset event is raised while `DataSource` and `EnumerableData` still hold the old
            // values, so handlers can read them before they are cleared.
            this.OnDataSourceChanged(new DataSourceChangedEventArgs(DataSourceChangedAction.Unset));
            this.enumerableData = null;
            this.dataSource = null;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void notification_Initialized(object sender, EventArgs e)
        {
        }

        internal void RaiseFieldsCreated()
        {
            this.OnDataSourceChanged(new DataSourceChangedEventArgs(DataSourceChangedAction.FieldsCreated));
        }

        /// <summary>
        /// Unlike `SubscribeToEvents`, this method does nothing when no source is held.
        /// </summary>
        internal void TrySubscribeToEvents(RecordManager recordManager)
        {
            if (this.DataSource != null)
            {
                this.SubscribeToEvents(recordManager);
            }
        }

        // A view's changes carry its own indexes, while the records follow its source collection;
        // the view is heard only when its source doesn't notify.
        private INotifyCollectionChanged GetChangingCollection()
        {
            var view = this.DataSource as ICollectionView;
            var sourceCollection = view != null ? view.SourceCollection as INotifyCollectionChanged : null;
            return sourceCollection ?? this.DataSource as INotifyCollectionChanged;
        }

        internal void SubscribeToEvents(RecordManager recordManager)
        {
            var data = this.GetChangingCollection();

            if (data != null)
            {
                CollectionChangedEventManager.AddListener(data, recordManager);
            }

            // When the `DataSource` itself is an `IBindingList`, the record manager also hears
            // `ListChanged`, in addition to any collection-changed listener attached above.
            var listSource = this.DataSource as IBindingList;

            if (listSource != null)
            {
                BindingListChangedEventManager.AddListener(listSource, recordManager);
            }

            var notification = this.DataSource as ISupportInitializeNotification;

            // The handler is attached only to a source that has not finished initializing.
            if (notification != null && !notification.IsInitialized)
            {
                notification.Initialized += this.notification_Initialized;
            }

            // Current-item changes are heard only from an `ICollectionView`; any other source
            // stops here.
            var view = this.DataSource as ICollectionView;

            if (view == null)
            {
                return;
            }

            CurrentChangingEventManager.AddListener(view, recordManager);
            CurrentChangedEventManager.AddListener(view, recordManager);
        }

        /// <summary>
        /// Removes the collection and list listeners, found by the same tests that
        /// `SubscribeToEvents` uses. The current-item listeners and the `Initialized` handler stay
        /// attached.
        /// </summary>
        internal void UnsubscribeFromEvents(RecordManager recordManager)
        {
            var data = this.GetChangingCollection();

            if (data != null)
            {
                CollectionChangedEventManager.RemoveListener(data, recordManager);
            }

            var listSource = this.DataSource as IBindingList;

            if (listSource != null)
            {
                BindingListChangedEventManager.RemoveListener(listSource, recordManager);
            }
        }

        #endregion
    }
}
