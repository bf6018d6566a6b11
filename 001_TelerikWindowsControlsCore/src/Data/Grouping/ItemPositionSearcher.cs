/*
 * Finds where a new element or group record belongs in a list that is already ordered. It scans
 * from the start for the first entry that sorts after the new one. Elements are ordered through a
 * comparer built from the sort descriptions on first use. Group records are ordered by name, in
 * the direction set by the group description for their level.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    internal class ItemPositionSearcher<TElement>
    {
        #region Properties

        private IList<GroupDescription<TElement>> GroupDescriptions { get; set; }

        private IList<SortDescription<TElement>> SortDescriptions { get; set; }

        private IComparer<TElement> lambdaRecordComparer;

        #endregion
        
        #region Constructors

        internal ItemPositionSearcher(IList<GroupDescription<TElement>> groupDescriptions, IList<SortDescription<TElement>> sortDescriptions)
        {
            this.GroupDescriptions = groupDescriptions;
            this.SortDescriptions = sortDescriptions;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the index of the last record before the first one greater than `dataItem`, so
        /// the item goes right after any equal records; -1 means the front. Example with sort keys
        /// 1, 3, 5: item 4 stops at index 2 and returns 1. Item 3 also returns 1, and an empty list
        /// returns -1.
        /// </summary>
        internal int FindPreviousRecordPosition(IList<TElement> records, TElement dataItem)
        {
            for (int i = 0; i < records.Count; i++)
            {
                TElement currentRecord = records[i];

                if (this.ElementGreaterThan(currentRecord, dataItem))
                {
                    return i - 1;
                }
            }

            return records.Count - 1;
        }

        internal int FindPreviousGroupPosition(IList<Record> records, GroupRecord groupRecord)
        {
            // `groupRecord.Level` selects the description, so it must be a valid index into
            // `GroupDescriptions`.
            GroupDescription<TElement> groupDescription = this.GroupDescriptions[groupRecord.Level];

            for (int i = 0; i < records.Count; i++)
            {
                GroupRecord currentRecord = (GroupRecord)records[i];

                if (this.GroupGreaterThan(currentRecord, groupRecord, groupDescription))
                {
                    return i - 1;
                }
            }

            return records.Count - 1;
        }

        #endregion

        #region Private Methods

        private bool ElementGreaterThan(TElement first, TElement second)
        {
            int compareResult = this.ElementComparer.Compare(first, second);
            return compareResult > 0;
        }

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        private bool GroupGreaterThan(GroupRecord first, GroupRecord second, GroupDescription<TElement> groupDescription)
        {
            // Descending flips the sign of the name comparison. For example, "B" against "A" gives
            // -1 instead of 1, so later names are placed first.
            int multiplier = groupDescription.SortDirection == System.ComponentModel.ListSortDirection.Ascending ? 1 : -1;

            int compareResult = new NullValuesComparer<TElement>(Comparer<object>.Default).Compare(first.Name, second.Name) * multiplier;

            return compareResult > 0;
        }

        private IComparer<TElement> ElementComparer
        {
            get
            {
                // The comparer is built once and cached. It is given the `SortDescriptions` list
                // held since construction.
                if (this.lambdaRecordComparer == null)
                {
                    IComparer<object> itemComparer = Comparer<object>.Default;
                    var nullValuesItemComparer = new NullValuesComparer<TElement>(itemComparer);
                    this.lambdaRecordComparer = new SortDescriptionsComparer<TElement>(this.SortDescriptions, nullValuesItemComparer);
                }

                return this.lambdaRecordComparer;
            }
        }

        #endregion
    }
}
