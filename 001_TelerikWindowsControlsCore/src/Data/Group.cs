/*
 * Builds a tree of groups over one shared data list, where each group keeps only the indexes of
 * its items, and turns that tree into GroupRecord objects. A group's Level selects the next group
 * description, the one at Level + 1. GroupData computes Subgroups on first access: it splits this
 * group's items by that description's key and orders the new groups by key. CreateGroupRecords
 * walks the tree recursively, nesting GroupRecords for inner groups and giving each leaf a
 * DataRecordList over its sorted indexes. A null index set means the group covers the whole data
 * list.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.Windows.Controls.Core.Data.Grouping;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Collections;
using System.Globalization;

 
namespace Telerik.Windows.Controls.Core.Data
{
    internal class Group<TElement>
    {
 
        private RecordManager RecordManager { get; set; }

        /// <summary>
        /// With two group descriptions, a group at Level 0 groups by description 1. Its children at
        /// Level 1 find no description at index 2, so they hold data items.
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// Returns the index of the groupDescription that groups current part of Data collection,
        /// The description is the next in the hierarchy of group descriptions that cluster the data.
        /// </summary>
        private int DescriptionPositionIndex { get { return this.Level + 1; } }

        /// <summary>
        /// Collection of indexes of dataSource collection that belong to this group.
        /// </summary>
        private IEnumerable<int> itemIndexes;

        private IList<TElement> dataSource;
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        internal List<SortDescription<TElement>> SortDescriptions;

        internal List<GroupDescription<TElement>> GroupDescriptions;

        private ElementStore groupElements;

        public object Key { get; set; }

        private IEnumerable<Group<TElement>> subGroups;

        /// <summary>
        /// Returns all subgroups grouped by the next GroupDescription. This property is null if HasSubgroups is false.
        /// If the bound datasource is empty, the Subgroups property is empty collection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public IEnumerable<Group<TElement>> Subgroups
        {
            get
            {
                // Computed once and cached, and GroupData returns a materialized list, so later
                // reads return the same Group instances. For a leaf group the result is null, so
                // GroupData runs again on each read.
                if (this.subGroups == null)
                {
                    this.subGroups = GroupData(); 
                }
                return this.subGroups;
            }
        }

        /// <summary>
        /// Indicates whether the group has subgroups.
        /// If false than subgroup contains dataitems.
        /// </summary>
        public bool HasSubgroups
        {
            get 
            {
                return this.DescriptionPositionIndex < this.GroupDescriptions.Count;
            }
        }

        /// <summary>
        /// Initializes a new group at the given grouping level.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Group(IList<TElement> data, IEnumerable<int> itemIndexes, List<GroupDescription<TElement>> groupDescriptions, List<SortDescription<TElement>> sortDescriptions, int groupLevel, object key, RecordManager recordManager)
        {
            this.Level = groupLevel;
            this.itemIndexes = itemIndexes;
            this.dataSource = data;
            this.GroupDescriptions = groupDescriptions;
            this.SortDescriptions = sortDescriptions;
            this.Key = key;
            this.RecordManager = recordManager;
            // The store maps positions within this group to indexes in the shared data list, which
            // GroupData and SortIndexes rely on.
            this.groupElements = new ElementStore(this.dataSource, this.itemIndexes);
        }

        internal GroupRecord CreateGroupRecords(DataRecordStore<TElement> recordStore)
        {
            GroupRecord group = new GroupRecord();
            group.RecordManager = this.RecordManager;
            group.Level = this.Level;
            group.Name = this.Key;
            group.HeaderInfoLabel = Convert.ToString(this.Key, CultureInfo.CurrentCulture);
            
            if (this.HasSubgroups)
            {
                RecordCollection records = new RecordCollection();
                // The collection is attached to the record before it is filled, and each subgroup
                // builds its whole record tree recursively before it is added.
                group.SetRecords(records);
                records.SuspendNotifications();
                foreach (Group<TElement> subgroup in this.Subgroups)
                {
                    GroupRecord subgroupRecord = subgroup.CreateGroupRecords(recordStore);
                    records.Add(subgroupRecord);
                }
                // Notifies the UI that items in group list have changed
                records.ResumeNotifications();
            }
            else
            {
                // Leaf groups reach their records through the shared record store by data-source
                // index, sorted first, instead of copying items.
                DataRecordList sourceRecords = new DataRecordList(recordStore, this.GetSortedIndexes());
                group.SetRecords(sourceRecords);
            }

            return group;
        }

        private IEnumerable<int> GetSortedIndexes()
        {
            IEnumerable<int> indexes;
            // A null index set marks a group over the whole data list, so every position from 0 to
            // Count - 1 is used.
            if (this.itemIndexes != null)
            {
                indexes = this.itemIndexes;
            }
            else
            {
                indexes = Enumerable.Range(0, this.dataSource.Count);
            }
            return this.SortIndexes(indexes);
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "groupIndex")]
        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private int GetDataSourceIndex(int groupIndex)
        {
            return 0;
        }

        private IEnumerable<Group<TElement>> GroupData()
        {
            if (this.HasSubgroups == false)
            {
                return null;
            }

            // Only the description one level below this group is applied here; each deeper level
            // is applied when a new subgroup's own Subgroups is read.
            GroupDescription<TElement> gDescription = this.GroupDescriptions[this.DescriptionPositionIndex];
            Func<TElement, object> groupFunc = gDescription.GroupKeySelector;
            IComparer<object> comparer = Comparer<object>.Default;
            NullValuesComparer<TElement> nullValuesComparer = new NullValuesComparer<TElement>(comparer);
            // Each element is paired with its position in this group's enumeration, and GroupBy
            // maps that position back to a data-source index. For example, with item indexes {4,
            // 7, 9}, the element at position 1 is recorded as index 7. The lambda captures the
            // counter and advances it on every enumeration, which is why ToList below runs the
            // query exactly once.
            int positionCounter = 0;
            IEnumerable<Group<TElement>> groups = this.groupElements.GetElements()
                .Select(data => new SortingPair<TElement, int>(data, positionCounter++))
                .GroupBy(
                    pair => groupFunc(pair.First),
                    pair => this.groupElements.GetDataSourceIndex(pair.Second)
                )
                .Select(groupIndexes => new Group<TElement>(this.dataSource, groupIndexes, this.GroupDescriptions, this.SortDescriptions, this.Level + 1, groupIndexes.Key, this.RecordManager));

            // GroupBy yields groups in order of first key appearance. This step reorders them by
            // key with the null-aware comparer, in the direction set by the same description.
            if (this.GroupDescriptions[DescriptionPositionIndex].SortDirection == ListSortDirection.Ascending)
                groups = groups.OrderBy(g => g.Key, nullValuesComparer);
            else
                groups = groups.OrderByDescending(g => g.Key, nullValuesComparer);

            // ToList runs the deferred query once. Enumerating it again would start the position
            // counter past the end and create new Group instances.
            return groups.ToList();
        }

        private IEnumerable<int> SortIndexes(IEnumerable<int> indexes)
        {
            if (this.SortDescriptions.Count == 0)
            {
                return indexes;
            }

            IComparer<object> comparer = Comparer<object>.Default;
            NullValuesComparer<TElement> nullValuesComparer = new NullValuesComparer<TElement>(comparer);
            SortDescriptionsComparer<TElement> sortComparer = new SortDescriptionsComparer<TElement>(this.SortDescriptions, nullValuesComparer);
            DataSourceIndexComparer<TElement> indexComparer = new DataSourceIndexComparer<TElement>(this.groupElements, sortComparer);
            // OrderBy is deferred, so the comparisons run when the result is enumerated. The sort
            // is stable, so indexes that compare equal keep their input order.
            return indexes.OrderBy(index => index, indexComparer);
        }

        internal class ElementStore
        {
            public ElementStore(IList<TElement> dataSource, IEnumerable<int> dataSourceIndexes)
            {
                this.dataSource = dataSource;
                this.dataSourceIndexes = dataSourceIndexes;
            }

            public TElement GetElementAtIndex(int dataSourceIndex)
            {
                // A single-element data list always yields its only element, whatever index is
                // asked for.
                if (this.dataSource.Count == 1)
                {
                    return this.dataSource[0];
                }
                return this.dataSource[dataSourceIndex];
            }

            public IEnumerable<TElement> GetElements()
            {
                if (this.dataSourceIndexes == null)
                {
                    return this.dataSource;
                }

                if (this.dataSource.Count == 1)
                {
                    return this.dataSource;
                }

                return this.GetItemsFromIndexes();
            }

            private IEnumerable<TElement> GetItemsFromIndexes()
            {
                foreach (int index in this.dataSourceIndexes)
                {
                    yield return this.dataSource[index];
                }
            }

            /// <summary>
            /// Converts a position within the group to a data-source index; with a null index set
            /// the two are equal. The index set is copied to a list on first use, so later lookups
            /// go by position instead of enumerating the set again.
            /// </summary>
            public int GetDataSourceIndex(int groupIndex)
            {
                if (this.dataSourceIndexes == null)
                {
                    return groupIndex;
                }
                if (this.dataSourceIndexList == null)
                {
                    this.dataSourceIndexList = this.dataSourceIndexes.ToList();
                }
                return this.dataSourceIndexList[groupIndex];
            }

            private IList<TElement> dataSource;

            private IEnumerable<int> dataSourceIndexes;

            private IList<int> dataSourceIndexList;
        }

        internal class SortingPair<TFirst, TSecond>
        {
            public TFirst First;
            public TSecond Second;

            [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
            private object[] SortValues;

            public object GetSortValue(int valueIndex, IList<SortDescription<TSecond>> valueFuncs)
            {
                // The cache is sized by the description count passed on the first call. A null
                // entry means not yet computed, so a selector that returns null is invoked again
                // on every call.
                if (this.SortValues == null)
                {
                    this.SortValues = new object[valueFuncs.Count];
                }
                if (this.SortValues[valueIndex] == null)
                {
                    this.SortValues[valueIndex] = valueFuncs[valueIndex].SortValueSelector.Invoke(Second);
                }
                return this.SortValues[valueIndex];
            }

            public SortingPair(TFirst first, TSecond second)
            {
                this.First = first;
                this.Second = second;
                this.SortValues = null;
            }
        }
    }
}
#pragma warning restore 1591
