/*
 * Builds and maintains the record tree for one table definition. Initialize binds the definition
 * and resolves the data, taking the relation's data source or else the adapter's enumerable. It
 * then copies the fields and any CollectionView sort and group settings, and hands them all to a
 * generic record tree builder. Each regroup puts the builder's new tree into the virtualizing
 * record collection and points Selection at it. Changes to the data source arrive through
 * ReceiveWeakEvent as collection-changed or binding-list notifications and are forwarded to the
 * builder as add, delete, update, move or reset. Changes to sort descriptions, group descriptions,
 * child table definitions and adapter data-source events also rebuild the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Core.Data.Grouping;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Represents a record manager that builds and maintains the records that it contains.
    /// </summary>
    public class RecordManager : IWeakEventListener, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by SuspendNotifications and read only by OnBindingListChanged; while true,
        /// binding-list changes are dropped rather than queued, and collection-changed
        /// notifications still get through.
        /// </summary>
        private bool notificationsSuspended;
        /// <summary>
        /// Item created for a pending new row: RecalculateGroups removes it from the builder before
        /// regrouping, and ItemChanged notifications for it are not turned into updates.
        /// </summary>
        private object newDataItem;
        /// <summary>
        /// Collection the record builder is initialized with; null makes Initialize stop before
        /// subscribing or building anything.
        /// </summary>
        private IEnumerable enumerableCollection;
        private TableDefinition tableDefinition;
        /// <summary>
        /// Created lazily by FieldDescriptors and dropped when the table definition is unloaded.
        /// </summary>
        internal IList<IFieldDescriptor> fieldDescriptors;
        private IRecordTreeBuilder recordBuilder;
        /// <summary>
        /// True once CreateLocalFields has run; a Set data-source change turns it back to false.
        /// </summary>
        internal bool localFieldsCreated;

        private RadObservableCollection<SortDescription> sortDescriptions;
        private RadGroupDescriptionCollection groupDescriptions;

        /// <summary>
        /// Occurs when the fields are created.
        /// </summary>
        public event EventHandler<EventArgs> FieldsCreated;

        /// <summary>
        /// Occurs when the grouping is changed.
        /// </summary>
        public event EventHandler<EventArgs> GroupsChanged;

        /// <summary>
        /// Occurs when the expanded state of a record is changed.
        /// </summary>
        public event EventHandler<EventArgs> ExpandedStateChanged;

        private DataSourceAdapter dataSourceAdapter;
        private object dataSource;

        private bool multipleSelect;

        /// <summary>
        /// Created by the first InitializeDataCollection and only cleared afterwards, so the same
        /// instance stays in place across resets while RecalculateGroups swaps its RealRecords.
        /// </summary>
        private VirtualizingRecordCollection records;

        internal bool MultipleSelect
        {
            get
            {
                return this.multipleSelect;
            }

            // Setting the flag creates a Selection without root records if none exists yet;
            // RecalculateGroups assigns the records later.
            set
            {
                this.multipleSelect = value;
                if (this.Selection == null)
                    this.Selection = new Selection();
                this.Selection.MultipleSelect = MultipleSelect;
            }
        }

        internal Selection Selection { get; set; }

        /// <summary>
        /// Gets a collection of all Fields items.
        /// </summary>
        public IList<IFieldDescriptor> FieldDescriptors
        {
            get
            {
                // Nothing is cached while there is no table definition, so a call after a
                // definition is loaded still creates the list.
                if (this.fieldDescriptors == null)
                {
                    if (this.TableDefinition == null)
                        return null;

                    this.fieldDescriptors = this.TableDefinition.CreateFieldDescriptors();
                }

                return this.fieldDescriptors;
            }
        }

        /// <summary>
        /// Gets the collection of the child <see cref="TableDefinitionCollection">TableDefinitions</see>
        /// </summary>
        public TableDefinitionCollection ChildTableDefinitions
        {
            get
            {
                if (this.TableDefinition != null)
                    return this.TableDefinition.ChildTableDefinitions;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets the RecordManager of the parent record, that this RecordManager belongs to
        /// </summary>
        public RecordManager ParentRecordManager
        {
            get
            {
                if (this.MasterRecord != null)
                    return this.MasterRecord.RecordManager;
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets a collection of records.
        /// </summary>
        public IList<Record> Records
        {
            get
            {
                // Exposes the virtualizing collection; edits reach its RealRecords tree through
                // the record builder.
                return this.VirtualRecords;
            }
        }

        internal VirtualizingRecordCollection VirtualRecords
        {
            get
            {
                return this.records;
            }
        }

        /// <summary>
        /// Gets a collection of the SortDescriptions.
        /// </summary>
        public RadObservableCollection<SortDescription> SortDescriptions
        {
            get
            {
                if (this.sortDescriptions == null)
                    this.sortDescriptions = new RadObservableCollection<SortDescription>();
                return this.sortDescriptions;
            }
        }

        /// <summary>
        /// Gets a collection of the GroupDescriptions.
        /// </summary>
        public RadGroupDescriptionCollection GroupDescriptions
        {
            get
            {
                if (this.groupDescriptions == null)
                    this.groupDescriptions = new RadGroupDescriptionCollection();
                return this.groupDescriptions;
            }
        }

        /// <summary>
        /// Gets the DataSource.
        /// </summary>
        internal object DataSource
        {
            get
            {
                // A cached source is returned as is. Otherwise each access clears the current and
                // selected record and asks the relation again, so a relation that is not a
                // RelationBase, or one that yields null, leaves this null and repeats the work on
                // every call.
                if (dataSource != null)
                    return dataSource;
                else
                {
                    if (this.Selection != null)
                    {
                        this.Selection.CurrentRecord = null;
                        this.Selection.SelectedRecord = null;
                    }

                    if (this.TableDefinition == null)
                    {
                        return null;
                    }
                    else
                    {
                        RelationBase relation = this.TableDefinition.Relation as RelationBase;
                        if (relation != null)
                            dataSource = relation.GetDataSource(this);

                        return dataSource;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the MasterRecord.
        /// </summary>
        public Record MasterRecord { get; set; }

        internal virtual PropertyDescriptorCollection Properties
        {
            get
            {
                return this.TableDefinition.Properties;
            }
        }

        /// <summary>
        /// Gets TableDefinition this instance is associated with.
        /// </summary>
        public TableDefinition TableDefinition
        {
            get
            {
                return this.tableDefinition;
            }
        }

        internal Type ItemType
        {
            get
            {
                return this.TableDefinition.ItemType;
            }
        }

        private DataSourceAdapter DataSourceAdapter
        {
            get
            {
                // The adapter is created by the table definition on first use and cached until
                // UnloadTableDefinition drops it; with no definition there is none.
                if (this.dataSourceAdapter != null)
                    return this.dataSourceAdapter;
                else if (this.TableDefinition == null)
                    return null;
                else
                {
                    this.dataSourceAdapter = this.TableDefinition.CreateDataManager(this);
                    return this.dataSourceAdapter;
                }
            }
        }

        internal IEnumerable EnumerableData
        {
            get
            {
                if (this.DataSourceAdapter == null)
                    return null;

                return this.DataSourceAdapter.EnumerableData;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordManager"/> class.
        /// </summary>
        /// <param name="tableDefinition">The TableDefinition.</param>
        /// <param name="masterRecord">The MasterRecord.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal RecordManager(TableDefinition tableDefinition, Record masterRecord)
        {
            this.Initialize(tableDefinition, masterRecord);
        }

        internal RecordManager()
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="tableDefinition">
        /// The TableDefinition.
        /// </param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "tableDefinition")]
        internal void Initialize(TableDefinition tableDefinition)
        {
            // Re-runs initialization with the master record already held;
            // DataManager_DataSourceChanged calls this when fields are created.
            this.Initialize(tableDefinition, this.MasterRecord);
        }

        internal void Initialize(TableDefinition newTableDefinition, Record masterRecord)
        {
            this.MasterRecord = masterRecord;
            // Loading subscribes to the new definition's adapter, which EnumerableData on the next
            // line reads from.
            this.LoadTableDefinition(newTableDefinition);

            // The adapter's enumerable is only the fallback: InitializeDataCollection prefers the
            // relation's data source when that is enumerable.
            this.InitializeDataCollection(EnumerableData);

            // Without data no handlers are attached and no builder is created, which leaves
            // ResetRecords doing nothing.
            if (this.enumerableCollection == null)
                return;

            // The sort and group handlers are attached before the descriptions are copied, which
            // is why the copy methods suspend notifications around their additions.
            this.SubscribeToSortAndGroupEvents();
            this.SubscribeToTableDefinitionChangeEvents();

            this.CreateLocalFields();
            this.CopySortDescriptionsFromDataSource();
            this.CopyGroupDescriptionsFromDataSource();

            // A new builder is made on every call and initialized with the collection, the
            // definition's properties and the current group and sort descriptions; ResetRecords
            // then initializes it again and builds the first tree.
            this.recordBuilder = this.CreateRecordBuilder();
            this.recordBuilder.Initialize(this.enumerableCollection, this.Properties, this.GroupDescriptions, this.SortDescriptions, null);

            this.ResetRecords();
        }

        private void SubscribeToTableDefinitionChangeEvents()
        {
            // Each handler is removed before it is added, so repeated Initialize calls leave one
            // subscription per event.
            this.TableDefinition.ChildTableDefinitions.CollectionChanged -= new NotifyCollectionChangedEventHandler(ChildTableDefinitions_CollectionChanged);
            this.TableDefinition.ChildTableDefinitions.CollectionChanged += new NotifyCollectionChangedEventHandler(ChildTableDefinitions_CollectionChanged);

            this.TableDefinition.PropertyChanged -= new PropertyChangedEventHandler(TableDefinitionPropertyChanged);
            this.TableDefinition.PropertyChanged += new PropertyChangedEventHandler(TableDefinitionPropertyChanged);
        }

        private void CopySortDescriptionsFromDataSource()
        {
            // Only descriptions missing locally are appended. With a view sorted by Name ascending
            // and Age descending and a local Name ascending, only Age descending is added;
            // SortDescription equality covers both property and direction, so a view's Name
            // descending would still be added.
            this.SortDescriptions.SuspendNotifications();
            if (this.EnumerableData is CollectionView)
            {
                CollectionView collectionView = (CollectionView)this.EnumerableData;
                this.SortDescriptions.AddRange(collectionView.SortDescriptions.Except(this.SortDescriptions).ToList());
            }
            sortDescriptions.ResumeNotifications();
        }

        private void CopyGroupDescriptionsFromDataSource()
        {
            // Only PropertyGroupDescription entries are taken, matched against existing ones by
            // property name alone, and each becomes a new RadGroupDescription; other description
            // types on the view are ignored.
            this.GroupDescriptions.SuspendNotifications();
            if (this.EnumerableData is CollectionView)
            {
                CollectionView collectionView = (CollectionView)this.EnumerableData;
                if (collectionView.GroupDescriptions != null)
                {
                    foreach (PropertyGroupDescription viewGroupDescription in collectionView.GroupDescriptions.OfType<PropertyGroupDescription>())
                    {
                        if (!this.GroupDescriptions.Any(g => g.PropertyName == viewGroupDescription.PropertyName))
                            this.GroupDescriptions.Add(new RadGroupDescription(viewGroupDescription.PropertyName));
                    }
                }
            }
            this.GroupDescriptions.ResumeNotifications();
        }

        private void SubscribeToSortAndGroupEvents()
        {
            this.GroupDescriptions.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.GroupDescriptions_CollectionChanged);
            this.SortDescriptions.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.SortDescriptions_CollectionChanged);

            this.GroupDescriptions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.GroupDescriptions_CollectionChanged);
            this.SortDescriptions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.SortDescriptions_CollectionChanged);
        }

        private void TableDefinitionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the Relation property is acted on; other property changes of the
            // definition are ignored.
            if (e.PropertyName == "Relation")
            {
                if (tableDefinition.Relation.IsSelfReference)
                {
                    tableDefinition.tableDefinitionCollection = null;
                }
                else
                {
                    if (this.ParentRecordManager != null)
                    {
                        this.tableDefinition = sender as TableDefinition;
                        this.ParentRecordManager.LoadTableDefinition(this.ParentRecordManager.tableDefinition);
                        this.ParentRecordManager.ResetRecords();
                    }
                }
            }
        }

        private void ChildTableDefinitions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The current definition is passed again, so LoadTableDefinition returns at once; the
            // rebuild comes from ResetRecords, which reinitializes the builder with the current
            // data and descriptions.
            this.LoadTableDefinition(this.TableDefinition);
            this.ResetRecords();
        }

        internal void Reset()
        {
            // Unloading nulls the definition first, so InitializeDataCollection finds no
            // DataSource and stores null; the records are cleared but the builder object is kept.
            this.UnloadTableDefinition();
            this.InitializeDataCollection(null);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1500:VariableNamesShouldNotMatchFieldNames", MessageId = "tableDefinition")]
        private void LoadTableDefinition(TableDefinition tableDefinition)
        {
            // Loading the definition already held does nothing, so subscriptions are not repeated.
            if (this.TableDefinition == tableDefinition)
                return;

            // The old adapter must be unsubscribed while its definition is still set, since the
            // adapter is looked up through it.
            this.UnloadTableDefinition();

            // The field must be set before the DataSourceAdapter getter runs: with a null
            // definition the getter returns null, and here it creates and caches the new
            // definition's adapter.
            this.tableDefinition = tableDefinition;
            this.DataSourceAdapter.TrySubscribeToEvents(this);
            this.DataSourceAdapter.DataSourceChanged += new EventHandler<DataSourceChangedEventArgs>(DataManager_DataSourceChanged);
        }

        private void UnloadTableDefinition()
        {
            if (this.TableDefinition == null)
                return;

            // Handlers come off the cached adapter before the fields below are cleared; afterwards
            // the getter would return null.
            this.DataSourceAdapter.DataSourceChanged -= new EventHandler<DataSourceChangedEventArgs>(DataManager_DataSourceChanged);
            this.DataSourceAdapter.UnsubscribeFromEvents(this);

            // The adapter, columns and data source belong to the unloaded definition.
            this.tableDefinition = null;
            this.dataSourceAdapter = null;
            this.fieldDescriptors = null;
            this.dataSource = null;
        }

        private void DataManager_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            // Set marks the fields as not created and subscribes the adapter; Unset unsubscribes
            // it; FieldsCreated re-runs Initialize with the current definition, which reloads the
            // data and rebuilds the tree.
            switch (e.Action)
            {
                case DataSourceChangedAction.Set:
                    this.localFieldsCreated = false;
                    this.DataSourceAdapter.SubscribeToEvents(this);
                    break;
                case DataSourceChangedAction.Unset:
                    this.DataSourceAdapter.UnsubscribeFromEvents(this);
                    break;
                case DataSourceChangedAction.FieldsCreated:
                    this.Initialize(this.TableDefinition);
                    break;
                default:
                    break;
            }
        }

        private void InitializeDataCollection(IEnumerable collection)
        {
            // The existing collection is cleared rather than replaced, keeping the instance that
            // Records hands out.
            if (this.records != null)
                this.records.Clear();
            else
                this.records = new VirtualizingRecordCollection();

            IEnumerable dataSourceAsEnumerable = this.DataSource as IEnumerable;

            // An enumerable relation data source takes precedence; only without one is the
            // argument used, and that may be null.
            if (dataSourceAsEnumerable == null)
            {
                this.enumerableCollection = collection;
            }
            else
                this.enumerableCollection = dataSourceAsEnumerable;
        }

        private void CreateLocalFields()
        {
            // Compares references: when the lazily created list is the definition's own list there
            // is nothing to copy, otherwise the local list is refilled from it in the same order.
            if (this.FieldDescriptors != this.TableDefinition.FieldDescriptors)
            {
                this.FieldDescriptors.Clear();

                foreach (var f in this.TableDefinition.FieldDescriptors)
                {
                    this.FieldDescriptors.Add(f);
                }
            }
            // Raised in both cases, before the flag is set.
            this.OnFieldsCreated(EventArgs.Empty);

            this.localFieldsCreated = true;
        }

        /// <summary>
        /// Raises the <see cref="FieldsCreated"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnFieldsCreated(EventArgs e)
        {
            if (this.FieldsCreated != null)
            {
                this.FieldsCreated(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="GroupsChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnGroupsChanged(EventArgs e)
        {
            if (this.GroupsChanged != null)
            {
                this.GroupsChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ExpandedStateChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnExpandedStateChanged(EventArgs e)
        {
            if (this.ExpandedStateChanged != null)
            {
                this.ExpandedStateChanged(this, e);
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private void CreateLocalGroupDescriptions()
        {
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private void CreateLocalSortDescriptions()
        {
        }

        private IRecordTreeBuilder CreateRecordBuilder()
        {
            // RecordTreeBuilder<T> is closed over the definition's item type, falling back to
            // DataRowView when none is known, and the activator receives this manager and null.
            Type itemType = this.ItemType;
            if (itemType == null)
                itemType = typeof(DataRowView);

            return GenericActivator<IRecordTreeBuilder>.CreateInstance(typeof(RecordTreeBuilder<>), itemType, this, null);
        }

        private void GroupDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the group descriptions regroups the whole tree.
            this.RecalculateGroups();
        }

        private void SortDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Move causes no regroup; an Add first adjusts a matching group description when
            // groups exist; Remove, Replace and Reset regroup directly.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (this.GroupDescriptions.Count > 0)
                    {
                        // Only the first new item is used, so an Add carrying several sort
                        // descriptions adjusts for the first one only.
                        this.AdjustGroupDescriptions((SortDescription)e.NewItems[0]);
                    }
                    this.RecalculateGroups();
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    this.RecalculateGroups();
                    break;
            }
        }

        private void AdjustGroupDescriptions(SortDescription addedSortDescription)
        {
            // Stops at the first group description whose property name equals the added sort's,
            // compared with case-sensitive string Equals.
            foreach (RadGroupDescription groupDescription in this.GroupDescriptions)
            {
                if (groupDescription.PropertyName.Equals(addedSortDescription.PropertyName))
                {
                    this.ChangeGroupDescription(groupDescription);

                    break;
                }
            }
        }

        private void ChangeGroupDescription(RadGroupDescription groupDescription)
        {
            int index = this.GroupDescriptions.IndexOf(groupDescription);

            // The group's direction is toggled whatever direction the added sort carries: a group
            // on Name ascending becomes descending when a Name sort is added, and flips back on
            // the next such addition.
            if (groupDescription.SortDirection == ListSortDirection.Ascending)
            {
                this.GroupDescriptions[index].SortDirection = ListSortDirection.Descending;
            }
            else
            {
                this.GroupDescriptions[index].SortDirection = ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Records the pending new item; passing null clears it.
        /// </summary>
        internal void SetNewDataItem(object dataItem)
        {
            newDataItem = dataItem;
        }

        internal void RecalculateGroups()
        {
            // The pending new item is removed from the builder first so the regrouped tree does
            // not contain it, and the marker is then cleared.
            if (this.newDataItem != null)
            {
                this.recordBuilder.RemoveDataItem(this.newDataItem);
                this.SetNewDataItem(null);
            }

            // The builder returns a fresh tree that replaces the previous one inside the same
            // virtualizing collection.
            IList<Record> newRecordTree = this.recordBuilder.GroupRecords();

            this.VirtualRecords.RealRecords = newRecordTree;

            // The Selection is created on the first regroup or pointed at the collection again; an
            // existing current record is kept.
            if (this.Selection == null)
                this.Selection = new Selection(this.VirtualRecords);
            else
                this.Selection.rootRecords = this.VirtualRecords;

            // A default current record is chosen only when nothing is current and there is at
            // least one record.
            if (this.Selection.CurrentRecord == null && this.Records.Count > 0)
                this.InitializeCurrentItem(this.VirtualRecords[0]);

            // Raised after the tree and the selection are updated, so listeners see the new
            // records.
            this.OnGroupsChanged(EventArgs.Empty);
        }

        private void InitializeCurrentItem(Record record)
        {
            // Descends through the first child of each nested group: with groups by Country then
            // City, the first record of the first city of the first country becomes current.
            while (record is GroupRecord)
            {
                record = (record as GroupRecord).Records[0];
            }

            this.Selection.CurrentRecord = record;
        }

        /// <summary>
        /// Resets the records.
        /// </summary>
        internal void ResetRecords()
        {
            // Until Initialize has found data there is no builder and nothing to rebuild.
            if (this.recordBuilder == null)
                return;

            // Re-initializing the builder with the current collection and descriptions lets a
            // reset pick up changes to any of them.
            this.recordBuilder.Initialize(this.enumerableCollection,
                this.Properties,
                this.GroupDescriptions,
                this.SortDescriptions,
                null);

            this.RecalculateGroups();
        }

        private void OnCollectionViewCurrentChanged(object sender, EventArgs e)
        {
            // The view's current item is mapped back to its record by searching the virtual
            // Records.
            object dataItem = (sender as CollectionView).CurrentItem;
            this.Selection.CurrentRecord = this.recordBuilder.FindRecord(this.Records, dataItem);
        }

        private void OnCollectionViewCurrentChanging(object sender, CurrentChangingEventArgs e)
        {
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only the first of NewItems is added, and only when the sender is an IList or a
                // view whose source collection is one.
                case NotifyCollectionChangedAction.Add:
                    IList list;

                    ICollectionView collectionView = sender as ICollectionView;
                    if (collectionView != null)
                        list = collectionView.SourceCollection as IList;
                    else
                        list = sender as IList;

                    // A view's index is its own; -1 lets the record builder find the item in the
                    // source collection, which the records follow.
                    if (list != null)
                        this.AddNewRecord(e.NewItems[0], collectionView != null ? -1 : e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    this.MoveRecord(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Remove uses the old starting index; a Replace is handled as a delete at the
                    // old index followed by an add of the first new item at the new index.
                    this.DeleteRecord(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    this.DeleteRecord(e.OldStartingIndex);
                    this.AddNewRecord(e.NewItems[0], e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A reset rebuilds the whole tree through the builder.
                    this.ResetRecords();
                    break;
            }
        }

        private void OnBindingListChanged(object sender, ListChangedEventArgs e)
        {
            // While suspended every change kind is skipped, Reset included.
            if (this.notificationsSuspended)
                return;

            object dataItem;
            IList list;

            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    dataItem = null;
                    // The new item is read from the sender at NewIndex: a DataView yields a
                    // DataRowView, a DataTable a DataRow, any other IList its element, and
                    // otherwise null is added.
                    if (sender is DataView)
                        dataItem = (sender as DataView)[e.NewIndex];
                    else if (sender is DataTable)
                        dataItem = (sender as DataTable).Rows[e.NewIndex];
                    else
                    {
                        list = sender as IList;
                        if (list != null)
                            dataItem = list[e.NewIndex];
                    }
                    this.AddNewRecord(dataItem, e.NewIndex);
                    break;
                case ListChangedType.ItemChanged:
                    // The item that AddNew made gets its record only when the new row commits it.
                    list = sender as IList;
                    // A sender that is not an IList is always updated; otherwise the update is
                    // skipped only when the changed item is the pending new item.
                    if (list == null || list[e.NewIndex] != this.newDataItem)
                        this.UpdateRecord(e.NewIndex);
                    break;
                case ListChangedType.ItemDeleted:
                    // For ItemDeleted, ListChangedEventArgs reports the removed position in
                    // NewIndex.
                    this.DeleteRecord(e.NewIndex);
                    break;
                case ListChangedType.ItemMoved:
                    // Moves are applied only for IList senders, from OldIndex to NewIndex.
                    list = sender as IList;
                    if (list != null)
                    {
                        this.MoveRecord(e.OldIndex, e.NewIndex);
                    }
                    break;
                // Schema changes are not handled here; the field descriptors are left as they are.
                case ListChangedType.PropertyDescriptorAdded:
                    break;
                case ListChangedType.PropertyDescriptorChanged:
                    break;
                case ListChangedType.PropertyDescriptorDeleted:
                    break;
                case ListChangedType.Reset:
                    this.ResetRecords();
                    break;
            }
        }

        /// <summary>
        /// Suspend all notifications
        /// </summary>
        public void SuspendNotifications()
        {
            // Affects only OnBindingListChanged; changes raised while suspended are lost, and
            // resuming neither replays them nor rebuilds the records.
            this.notificationsSuspended = true;
        }

        /// <summary>
        /// Resumes the suspended notifications
        /// </summary>
        public void ResumeNotifications()
        {
            this.notificationsSuspended = false;
        }

        public void AddNewRecord(object recordItem, int index)
        {
            // AddNewRecord, DeleteRecord, UpdateRecord and MoveRecord hand the builder's
            // RealRecords tree and the index on, and rely on Initialize having created the
            // builder.
            this.recordBuilder.AddNewRecord(this.VirtualRecords.RealRecords, recordItem, index);
        }

        /// <summary>
        /// Deletes the record at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public void DeleteRecord(int index)
        {
            this.recordBuilder.RemoveRecord(this.VirtualRecords.RealRecords, index);
        }

        /// <summary>
        /// Updates the record at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public void UpdateRecord(int index)
        {
            this.recordBuilder.UpdateRecord(this.VirtualRecords.RealRecords, index);
        }

        /// <summary>
        /// Moves the record from a specified position to a new position.
        /// </summary>
        /// <param name="fromIndex">From index.</param>
        /// <param name="toIndex">To index.</param>
        public void MoveRecord(int fromIndex, int toIndex)
        {
            this.recordBuilder.MoveRecord(this.VirtualRecords.RealRecords, fromIndex, toIndex);
        }

        /// <summary>
        /// Find a record by a given record item
        /// </summary>
        /// <param name="recordDataItem">user's business object</param>
        /// <returns>The record that was found.</returns>
        public Record FindRecord(object recordDataItem)
        {
            // Searches Records rather than the RealRecords tree that the edit methods pass.
            return this.recordBuilder.FindRecord(this.Records, recordDataItem);
        }

        /// <summary>
        /// Find whether two data items are equal
        /// Uses the KeyIndex to compare custom type data items. Compares all the data rows' columns if no KeyIndex is specified.
        /// </summary>
        /// <param name="firstDataItem">First data item</param>
        /// <param name="secondDataItem">Second data item</param>
        /// <returns>True, if data items are equal.</returns>
        public bool DataItemsEqual(object firstDataItem, object secondDataItem)
        {
            return this.recordBuilder.DataItemsEqual(firstDataItem, secondDataItem);
        }

        #region IWeakEventListener members

        /// <summary>
        /// Receives the weak event.
        /// </summary>
        /// <param name="managerType">Type of the manager.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Dispatches by weak event manager type; true reports the event as handled, false that
            // this listener does not handle that manager type.
            if (managerType == typeof(CurrentChangedEventManager))
            {
                this.OnCollectionViewCurrentChanged(sender, e);
                return true;
            }
            else if (managerType == typeof(CurrentChangingEventManager) && e is CurrentChangingEventArgs)
            {
                this.OnCollectionViewCurrentChanging(sender, (CurrentChangingEventArgs)e);
                return true;
            }
            else if (managerType == typeof(CollectionChangedEventManager) && e is NotifyCollectionChangedEventArgs)
            {
                this.OnSourceCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
                return true;
            }
            else if (managerType == typeof(BindingListChangedEventManager) && e is ListChangedEventArgs)
            {
                this.OnBindingListChanged(sender, (ListChangedEventArgs)e);
                return true;
            }

            return false;
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="T:System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Lets code outside this class raise ExpandedStateChanged, whose raising method is
        /// protected.
        /// </summary>
        internal void OnRecordExpandedStateChanged()
        {
            this.OnExpandedStateChanged(EventArgs.Empty);
        }
    }
}
