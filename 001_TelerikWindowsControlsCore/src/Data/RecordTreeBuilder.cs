/*
 * Builds and maintains the tree of group and data records over items of type TElement. Initialize
 * captures the items, property descriptors, group and sort descriptions and a record factory, and
 * Reset builds a fresh DataRecordStore over the item list; GroupRecords then produces the
 * top-level records. Single-item changes (add, update, move, remove) are handled by grouping the
 * one item on its own, matching that group path by name against the existing tree, and inserting
 * at a position found by ItemPositionSearcher. Emptied groups are then pruned and aggregates along
 * the affected branch are invalidated. Grouping and sorting read values through accessors built
 * from the descriptions' property names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;
using Telerik.Windows.Controls.Core.Data.Grouping;

namespace Telerik.Windows.Controls.Core.Data
{
    public class RecordTreeBuilder<TElement> : IRecordTreeBuilder
    {
        /// <summary>
        /// Supplies table definitions for the default factory and is passed to every Group built.
        /// </summary>
        RecordManager recordManager;
        /// <summary>
        /// True when the item list is a private copy rather than the source list itself; it decides
        /// where an item being added or moved is looked up.
        /// </summary>
        bool dataListIsCopy;
        IList<RadGroupDescription> groupDescriptions;
        IList<SortDescription> sortDescriptions;
        PropertyDescriptorCollection propertyDescriptors; 
        /// <summary>
        /// Items the store works over: the caller's typed list, a casting wrapper over a
        /// non-generic list, or a copy.
        /// </summary>
        IList<TElement> itemList;
        /// <summary>
        /// Replaced on every Reset, so groups built earlier belong to the older store.
        /// </summary>
        DataRecordStore<TElement> recordStore;
        IRecordFactory recordFactory;

        /// <summary>
        /// Without a given factory, a RadGridViewRecordFactory is created and told whether the
        /// table has child definitions and a custom hierarchy.
        /// </summary>
        public RecordTreeBuilder(RecordManager recordManager, IRecordFactory recordFactory)
        {
            this.recordManager = recordManager;

            if (recordFactory == null)
            {
                bool hasChildTableDefinitions = this.recordManager.ChildTableDefinitions.Count > 0;
                bool isCustomHierarchy = this.recordManager.TableDefinition.IsCustomHierarchy;

				this.recordFactory = new RadGridViewRecordFactory<TElement>(this.recordManager, hasChildTableDefinitions, isCustomHierarchy);
            }
            else
            {
                this.recordFactory = recordFactory;
            }
        }

        /// <summary>
        /// Must run before any grouping or record operation, because it sets the descriptions, the
        /// item list and the store; calling it again replaces all of them. The factory is chosen as
        /// in the constructor.
        /// </summary>
        public void Initialize(IEnumerable data, PropertyDescriptorCollection properties, IList<RadGroupDescription> groupings, IList<SortDescription> sorts, IRecordFactory newRecordFactory)
        {
            this.groupDescriptions = groupings;
            this.sortDescriptions = sorts;
            this.propertyDescriptors = properties;

            if (newRecordFactory == null)
            {
				bool hasChildTableDefinitions = this.recordManager.ChildTableDefinitions.Count > 0;
				bool isCustomHierarchy = this.recordManager.TableDefinition.IsCustomHierarchy;

				this.recordFactory = new RadGridViewRecordFactory<TElement>(this.recordManager, hasChildTableDefinitions,isCustomHierarchy);
            }
            else
            {
                this.recordFactory = newRecordFactory;
            }

            this.itemList = GetListFromEnumerable(data);

            this.Reset();
        }

        /// <summary>
        /// When the list is the caller's own IList&lt;TElement&gt;, the item is removed from the
        /// source data as well. The store is then rebuilt rather than patched.
        /// </summary>
        public void RemoveDataItem(object dataItem)
        {
            this.itemList.Remove((TElement)dataItem);
            this.Reset();
        }

        public void Reset()
        {
            this.recordStore = new DataRecordStore<TElement>(this.recordFactory, this.itemList);
            // Each Reset creates a new store, so the copy flag has to be passed on again.
            this.recordStore.dataListIsCopy = this.dataListIsCopy;
        }

        /// <summary>
        /// Order matters. A collection view is first unwrapped to its source; a typed list is then
        /// used as is, and a non-generic IList is wrapped so items are cast on access. Only other
        /// sequences are copied, which sets dataListIsCopy. Example: an
        /// ObservableCollection&lt;TElement&gt; behind a view is used directly, while a LINQ query
        /// result is copied into a new List.
        /// </summary>
        IList<TElement> GetListFromEnumerable(IEnumerable data)
        {
            this.dataListIsCopy = false;

            if (data is ICollectionView)
                data = ((ICollectionView)data).SourceCollection;

            if (data is IList<TElement>)
                return (IList<TElement>)data;

            if (data is IList)
                return new TypeCastingList<TElement>((IList)data);

            this.dataListIsCopy = true;
            return RecordTreeBuilder<TElement>.ConvertToTypedEnumerable(data).ToList();
        }

        #region Group Collection

        internal static IEnumerable<TElement> ConvertToTypedEnumerable(IEnumerable data)
        {
            // Avoids wrapping when the sequence is already typed. Otherwise Cast throws for
            // non-TElement items once they are enumerated.
            if (data is IEnumerable<TElement>)
            {
                return (IEnumerable<TElement>)data;
            }

            return data.Cast<TElement>();
        }

        internal virtual void RecalculateAggregateResults(GroupRecord groupRecord)
        {
#pragma warning disable 168
            // Walks from the given group up through its parents and stops at the root, whose Level
            // is below zero. At each level, every inherited aggregate function is invalidated by
            // name, using the group description for that level. Example: a change in a level-1
            // group invalidates that group and then its level-0 parent.
            for (; groupRecord != null && groupRecord.Level >= 0; groupRecord = groupRecord.ParentGroup)
            {
                foreach (var function in groupRecord.GroupDescription.InheritedAggregateFunctions)
                {
                    groupRecord.InvalidateAggregateResult(function.Name, groupDescriptions[groupRecord.Level]);
                }
            }
#pragma warning restore 168
        }

        #region Data Manipulations

        public void AddNewRecord(IList<Record> targetCollection, object recordItem, int index)
        {
            // The cast throws when the item is not a TElement.
            var recordData = (TElement)recordItem;
            this.AddNewDataRecord(targetCollection, recordData, index);
        }

        void AddNewDataRecord(IList<Record> targetCollection, TElement dataItem, int index)
        {
            int position = index;
            if (position == -1)
            {
                // A live list already holds the new item; a copied one takes it at the end.
                position = this.dataListIsCopy ? this.recordStore.Count : this.itemList.IndexOf(dataItem);
            }

            // The item enters the store before it is placed in the record tree at the same
            // position.
            this.recordStore.AddRecordAt(position, dataItem);
            this.AddExistingDataRecord(targetCollection, dataItem, position);
        }

        void AddExistingDataRecord(IList<Record> targetCollection, TElement dataItem, int index)
        {
            // Grouping the lone item yields its group path. If the first entry is a group,
            // FindParentGroup matches that path by name against the existing tree.
            var items = new TElement[] { dataItem };
            var newGroups = this.GroupRecords(items, new int[] { index });

            if (newGroups[0] is GroupRecord)
            {
                GroupFindResult result = this.FindParentGroup(targetCollection, (GroupRecord)newGroups[0]);
                GroupRecord existingGroup = result.ExistingGroup;

                if (existingGroup != null)
                {
                    // Every level already exists, so only the data record is placed, in the
                    // deepest matching group.
                    this.InsertRecordInGroup(existingGroup.Records, dataItem, index);
                }
                else
                {
                    // At the first level with no matching group, the whole new branch is inserted
                    // just after the position the searcher reports as preceding it; a result of -1
                    // puts it first.
                    ItemPositionSearcher<TElement> searcher = new ItemPositionSearcher<TElement>(this.CreateGroupDescriptions(), this.CreateSortDescriptions());
                    int position = searcher.FindPreviousGroupPosition(result.ParentRecords, result.GroupForInsertion);
                    position++;
                    result.ParentRecords.Insert(position, result.GroupForInsertion);
                }

                // Aggregates are invalidated from the group that received the item, or from the
                // new branch's top group, up to the root.
                this.RecalculateAggregateResults(existingGroup ?? result.GroupForInsertion);
            }
            else
            {
                this.InsertRecordInGroup(targetCollection, dataItem, index);
            }
        }

        public bool DataItemsEqual(object firstDataItem, object secondDataItem)
        {
            // Data items count as equal only when they are the same instance.
            return object.ReferenceEquals(firstDataItem, secondDataItem);
        }

        /// <summary>
        /// Finds the record for a data item by grouping the item alone to learn its group path. It
        /// then scans only that group, or the top list when ungrouped, for a record whose Data is
        /// the same instance. Returns null when either the path or the item is absent. Each scanned
        /// entry is cast to DataRecord.
        /// </summary>
        public Record FindRecord(IList<Record> targetCollection, object recordData)
        {
            int matchingIndex = -1;
            bool found = false;

            TElement data = (TElement)recordData;
            var element = new List<TElement>() { data };
            var newGroups = this.GroupRecords(element, new int[] { 0 });

            IList<Record> records;
            if (newGroups[0] is GroupRecord)
            {
                GroupFindResult result = this.FindParentGroup(targetCollection, (GroupRecord)newGroups[0]);
                GroupRecord existingGroup = result.ExistingGroup;
                if (existingGroup == null)
                    return null;

                records = existingGroup.Records;
            }
            else
            {
                records = targetCollection;
            }

            foreach (DataRecord dataRecord in records)
            {
                if (object.ReferenceEquals(dataRecord.Data, data))
                {
                    matchingIndex++;
                    found = true;
                    break;
                }

                matchingIndex++;
            }


            // matchingIndex counts the entries scanned, so after a hit it equals the hit's
            // position. Without a hit it ends at the last position, which is why the found flag is
            // also checked.
            if (matchingIndex > -1 && found)
                return records[matchingIndex];

            return null;
        }

        void InsertRecordInGroup(IList<Record> dataRecordList, TElement dataItem, int index)
        {
            int groupingPosition;

            // Without grouping or sorting, the given index is used directly as the position, and a
            // negative index appends.
            if (groupDescriptions.Count == 0 && sortDescriptions.Count == 0)
            {
                if (index < 0)
                    groupingPosition = dataRecordList.Count;
                else
                    groupingPosition = index;
            }
            else
            {
                // Otherwise the item goes one past the position the searcher reports as preceding
                // it, so -1 puts it first.
                ItemPositionSearcher<TElement> searcher = new ItemPositionSearcher<TElement>(this.CreateGroupDescriptions(), this.CreateSortDescriptions());

                int position = searcher.FindPreviousRecordPosition(dataRecordList.GetDataElements<TElement>(), dataItem);
                groupingPosition = position + 1;
            }

            int dataSourceIndex = index;
            // -1 means the item was just appended, so it is the store's last entry.
            if (dataSourceIndex == -1)
            {
                dataSourceIndex = this.recordStore.Count - 1;
            }

            dataRecordList.InsertIndex(groupingPosition, dataSourceIndex, this.recordStore);
        }

        /// <summary>
        /// -1 targets the store's last entry. Groups left empty by the removal are pruned
        /// afterwards.
        /// </summary>
        public void RemoveRecord(IList<Record> targetCollection, int recordIndex)
        {
            int index = recordIndex;
            if (index == -1)
            {
                index = this.recordStore.Count - 1;
            }

            List<GroupRecord> emptyGroups = targetCollection.RemoveRecordAt(index, this.recordStore);
            this.CleanUpEmptyGroups(targetCollection, emptyGroups);
        }

        /// <summary>
        /// Each emptied group has its aggregates invalidated up the tree, and is then removed along
        /// with any ancestors it leaves empty.
        /// </summary>
        void CleanUpEmptyGroups(IList<Record> targetCollection, List<GroupRecord> emptyGroups)
        {
            foreach (GroupRecord removedGroup in emptyGroups)
            {
                this.RecalculateAggregateResults(removedGroup);
                RemoveEmptyGroup(targetCollection, removedGroup);
            }
        }

        /// <summary>
        /// Climbs from the emptied group, removing each empty group from its parent's records (or
        /// from targetCollection at the top), until it reaches a group that still has records.
        /// Example: removing the last item of City=Rome under Country=Italy removes Rome, and
        /// removes Italy too if Rome was its only child.
        /// </summary>
        static void RemoveEmptyGroup(IList<Record> targetCollection, GroupRecord startGroup)
        {
            while (startGroup != null && startGroup.Records.Count == 0)
            {
                GroupRecord parent = startGroup.ParentGroup;
                IList<Record> groups = parent != null ? parent.Records : targetCollection;

                groups.Remove(startGroup);
                startGroup = parent;
            }
        }

        /// <summary>
        /// Re-places an item whose values may have changed. The item is taken out of its groups,
        /// emptied groups are pruned, and it is inserted again at the same store index, which
        /// places it in the groups its current values select.
        /// </summary>
        public void UpdateRecord(IList<Record> targetCollection, int recordIndex)
        {
            TElement dataItem = this.recordStore.DataList[recordIndex];
            var removedGroups = this.recordStore.RemoveFromGroup(recordIndex);

            this.CleanUpEmptyGroups(targetCollection, removedGroups);

            this.AddExistingDataRecord(targetCollection, dataItem, recordIndex);
        }

        public void MoveRecord(IList<Record> targetCollection, int fromIndex, int toIndex)
        {
            // Reads the item at fromIndex when the list is a copy, and at toIndex when it is the
            // live source list, where the move has already happened.
            TElement dataItem = this.recordStore.DataList[this.dataListIsCopy ? fromIndex : toIndex];
            List<GroupRecord> emptyGroups = targetCollection.RemoveRecordAt(fromIndex, this.recordStore);
            this.CleanUpEmptyGroups(targetCollection, emptyGroups);

            // Added anew at toIndex, which also inserts it into the store.
            this.AddNewDataRecord(targetCollection, dataItem, toIndex);
        }

        /// <summary>
        /// Compares the two records' data with TElement's default equality, unlike the public
        /// overload, which requires the same instance.
        /// </summary>
        static bool DataItemsEqual(DataRecord row, DataRecord dataRecord)
        {
            IEqualityComparer<TElement> comparer = EqualityComparer<TElement>.Default;
            return comparer.Equals((TElement)dataRecord.Data, (TElement)row.Data);
        }

        #endregion

        #region Utils

        /// <summary>
        /// Matches the new item's group chain against the existing groups level by level, by name.
        /// At the deepest level, or at the first level with no match, it returns the records list
        /// searched, the matching group if any, and the new group to insert. Example: searching
        /// Italy &gt; Rome where Italy exists but Rome does not returns Italy's records, no
        /// existing group, and the Rome group for insertion.
        /// </summary>
        GroupFindResult FindParentGroup(IList<Record> groups, GroupRecord searchGroup)
        {
            bool hasSubgroups = searchGroup.Records[0] is GroupRecord;

            for (int i = 0; i < groups.Count; i++)
            {
                GroupRecord currentGroup = (GroupRecord)groups[i];

                if (RecordTreeBuilder<TElement>.GroupsEqual(searchGroup, currentGroup))
                {
                    if (!hasSubgroups)
                    {
                        return new GroupFindResult() { ParentRecords = groups, ExistingGroup = currentGroup, ExistingGroupIndex = i, GroupForInsertion = searchGroup };
                    }

                    return this.FindParentGroup(currentGroup.Records, (GroupRecord)searchGroup.Records[0]);
                }
            }

            return new GroupFindResult() { ParentRecords = groups, ExistingGroup = null, ExistingGroupIndex = -1, GroupForInsertion = searchGroup };
        }

        static bool GroupsEqual(GroupRecord searchGroup, GroupRecord currentGroup)
        {
            // object.Equals treats two null names as equal and does not throw on null.
            return object.Equals(currentGroup.Name, searchGroup.Name);
        }

        #endregion

        #region Grouping

        /// <summary>
        /// Clears the store's group state, then groups every item in the store's list from scratch.
        /// </summary>
        public IList<Record> GroupRecords()
        {
            this.recordStore.ClearGroups();
            return this.GroupRecords(this.recordStore.DataList, null);
        }

        IList<Record> GroupRecords(IList<TElement> dataItems, IEnumerable<int> dataSourceIndexes)
        {
            List<GroupDescription<TElement>> groupingDescriptions = this.CreateGroupDescriptions();
            List<SortDescription<TElement>> sorts = this.CreateSortDescriptions();

            // Level -1 marks the root, whose Records are the top-level list returned.
            var group = new Group<TElement>(dataItems, dataSourceIndexes, groupingDescriptions, sorts, -1, null, recordManager);
            GroupRecord groupRecord = group.CreateGroupRecords(this.recordStore);
            return groupRecord.Records;
        }

        /// <summary>
        /// Rebuilt on each call from the current sort descriptions, each paired with a value
        /// accessor for its property name.
        /// </summary>
        List<SortDescription<TElement>> CreateSortDescriptions()
        {
            List<SortDescription<TElement>> result = new List<SortDescription<TElement>>();
            foreach (SortDescription sort in sortDescriptions)
            {
                result.Add(new SortDescription<TElement>(sort.Direction, RecordTreeBuilder<TElement>.CreateDescriptionLambda(this.propertyDescriptors, sort.PropertyName)));
            }

            return result;
        }

        /// <summary>
        /// Rebuilt on each call, keeping each description's sort direction and building an accessor
        /// for its property name.
        /// </summary>
        List<GroupDescription<TElement>> CreateGroupDescriptions()
        {
            List<GroupDescription<TElement>> groupingDescriptions = new List<GroupDescription<TElement>>();

            foreach (var description in this.groupDescriptions)
            {
                groupingDescriptions.Add(new GroupDescription<TElement>(description.SortDirection, RecordTreeBuilder<TElement>.CreateDescriptionLambda(this.propertyDescriptors, description.PropertyName)));
            }

            return groupingDescriptions;
        }

        /// <summary>
        /// Chooses the accessor in this order: DataRow and DataRowView index by column name;
        /// XmlNode returns the named child's InnerText; primitive elements return themselves and
        /// ignore the name; names containing '.' or '[' go through ObjectDataBinder as paths;
        /// anything else uses the matching property descriptor. Example: 'Customer.Name' on a plain
        /// class takes the path branch. The descriptor is looked up by name on every call, so a
        /// missing name fails only when a value is read.
        /// </summary>
        internal static Func<TElement, object> CreateDescriptionLambda(PropertyDescriptorCollection properties, string fieldName)
        {
#pragma warning disable 168
            if (typeof(TElement) == typeof(DataRow))
                return element => ((DataRow)(object)element)[fieldName];
            else if (typeof(TElement) == typeof(DataRowView))
                return element => ((DataRowView)(object)element)[fieldName];
            else if (typeof(TElement) == typeof(XmlNode))
                return element => ((XmlNode)(object)element)[fieldName].InnerText;
			else if (IsPrimitive())
				return element => element;
            else if (fieldName.Contains(".") || fieldName.Contains("["))
                return element => ObjectDataBinder.GetValue(element, fieldName);

            return element => properties[fieldName].GetValue(element);
#pragma warning restore 168
        }

		internal static bool IsPrimitive()
		{
			// The primitive check is delegated to ListBindingHelper for TElement.
			return ListBindingHelper.IsPrimitiveType(typeof(TElement));
		}

        #endregion

        #endregion
    }
}
