/*
 * Orders integer data source indexes by the elements they point to: each index is looked up in the
 * group's element store, and both elements are passed with their indexes to the sort comparer.
 */
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    internal class DataSourceIndexComparer<TElement> : IComparer<int>
    {
        private Group<TElement>.ElementStore elementStore;
        private SortDescriptionsComparer<TElement> elementComparer;

        public DataSourceIndexComparer(Group<TElement>.ElementStore elementStore, SortDescriptionsComparer<TElement> elementComparer)
        {
            this.elementStore = elementStore;
            this.elementComparer = elementComparer;
        }

        #region IComparer<int> Members

        public int Compare(int x, int y)
        {
            // Equal indexes return 0 at once, before either store lookup.
            if (x == y)
                return 0;

            TElement xElement = this.elementStore.GetElementAtIndex(x);
            TElement yElement = this.elementStore.GetElementAtIndex(y);

            return this.elementComparer.CompareWithIndexes(x, xElement, y, yElement);
        }

        #endregion
    }
}
