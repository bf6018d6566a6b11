/*
 * Exercises the record store, the record list, the placing of new groups and an aggregate
 * directly, without any control. Each store is built over a plain list by Store. A plain List
 * raises no change events, so the tests edit the list and then report the same edit to the store
 * by hand, in that order.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core.Data.Grouping;
using Telerik.Windows.Controls.Core.Data.Grouping.Aggregates;
using Xunit;
using Record = Telerik.Windows.Controls.Core.Data.Record;

namespace Controls.Tests
{
    public class DataEngineTests
    {
        /// <summary>
        /// Builds a store over data that uses a grid record factory to make its records.
        /// </summary>
        private static DataRecordStore<T> Store<T>(List<T> data)
        {
            return new DataRecordStore<T>(new RadGridViewRecordFactory<T>(null, false, false), data);
        }

        [Fact]
        public void RecordListRaisesRemoveWithTheRemovedRecord()
        {
            var data = new List<string> { "a", "b" };
            var store = Store(data);
            var list = new DataRecordList(store, null);
            // Taken before the removal so the event can be checked to carry this very instance
            // rather than a new record.
            Record removed = list[1];
            NotifyCollectionChangedEventArgs args = null;
            list.CollectionChanged += (sender, e) => args = e;

            // Index 1 leaves the list first and the store second, which leaves one record in the
            // record list, as Assert.Single checks.
            data.RemoveAt(1);
            store.RemoveRecordAt(1);

            Assert.Equal(NotifyCollectionChangedAction.Remove, args.Action);
            Assert.Same(removed, args.OldItems[0]);
            Assert.Equal(1, args.OldStartingIndex);
            Assert.Single(list);
        }

        [Fact]
        public void CopiedStoreDropsTheRemovedItem()
        {
            var store = Store(new List<string> { "a", "b" });
            // With the flag set, the asserts show the store editing its own data list: a, b
            // becomes a, x, b after the insert at 1 and x, b after the removal at 0.
            store.dataListIsCopy = true;
            var list = new DataRecordList(store, null);
            Assert.Equal(2, list.Count);

            store.AddRecordAt(1, "x");
            // The record list is given the new index 1 before the removal, so its records match
            // the store's three items when index 0 goes.
            list.InsertIndex(1, 1);
            store.RemoveRecordAt(0);

            Assert.Equal(new[] { "x", "b" }, store.DataList);
            Assert.Equal(new[] { "x", "b" }, list.GetDataElements<string>());
        }

        [Fact]
        public void NewGroupGoesByKeyAndIntoAnEmptyView()
        {
            var data = new List<int> { 2, 10 };
            var groups = new List<GroupDescription<int>> { new GroupDescription<int>(ListSortDirection.Ascending, x => x) };
            var sorts = new List<SortDescription<int>>();
            // Grouping ints by their own value ascending gives one group per key in numeric order,
            // 2 then 10, so Records[1] is the group for 10.
            var root = new Group<int>(data, null, groups, sorts, -1, null, null).CreateGroupRecords(Store(data));
            var searcher = new ItemPositionSearcher<int>(groups, sorts);
            var ten = (GroupRecord)root.Records[1];

            // An empty view gives -1, and with the group for 2 present the position is 0, since 10
            // sorts after 2.
            Assert.Equal(-1, searcher.FindPreviousGroupPosition(new List<Record>(), ten));
            Assert.Equal(0, searcher.FindPreviousGroupPosition(new List<Record> { root.Records[0] }, ten));
        }

        [Fact]
        public void MinOfAnEmptyGroupShowsAsEmptyText()
        {
            var group = new GroupRecord();
            group.SetRecords(new RecordCollection());

            // With no records to compare, Min yields a null Value, and ToString shows that null as
            // an empty string.
            AggregateResult min = new MinFunction("Min", "Age", "Min").Calculate(group);

            Assert.Null(min.Value);
            Assert.Equal(string.Empty, min.ToString());
        }
    }
}
