/*
 * Compares elements by a value taken from each through the sort description's selector, then by a
 * supplied value comparer, reversing the sign for descending order. CompareWithIndexes adds a
 * per-index cache of selector results so repeated comparisons of the same position skip the
 * selector; the cache is keyed only by the index the caller passes, so an index must keep
 * referring to the same element for as long as this comparer is used.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System;
    using System.Collections.Generic;


    internal class SortDescriptionComparer<TElement> : IComparer<TElement>
    {
        private Func<TElement, object> sortLambda;
        private IComparer<object> sortValueComparer;
        private object[] sortValueCache;
        private int comparisonModifier = 1;

        internal SortDescriptionComparer(SortDescription<TElement> sortDescription,
            IComparer<object> sortValueComparer)
        {
            this.sortLambda = sortDescription.SortValueSelector;
            // Any direction other than Ascending gives -1, flipping each comparer result, so 3
            // becomes -3.
            this.comparisonModifier = sortDescription.SortDirection == System.ComponentModel.ListSortDirection.Ascending ? 1 : -1;
            this.sortValueComparer = sortValueComparer;
            //Always resize bigger so no worry about ArrayIndexOutOfBound exceptions.
            this.sortValueCache = new object[100];
        }

        /// <summary>
        /// Implements the regular compare method.
        /// </summary>
        /// <param name="xElement">The x element.</param>
        /// <param name="yElement">The y element.</param>
        /// <returns></returns>
        public int Compare(TElement xElement, TElement yElement)
        {
            object xValue = this.sortLambda(xElement);
            object yValue = this.sortLambda(yElement);

            // Unlike CompareWithIndexes, this path calls the selector for both elements on every
            // comparison.
            int result = this.sortValueComparer.Compare(xValue, yValue);
            return result * this.comparisonModifier;
        }

        /// <summary>
        /// Compares the specified x index.
        /// </summary>
        /// <param name="xIndex">Index.</param>
        /// <param name="xElement">The x element.</param>
        /// <param name="yIndex">Index.</param>
        /// <param name="yElement">The y element.</param>
        /// <returns></returns>
        internal int CompareWithIndexes(int xIndex, TElement xElement, int yIndex, TElement yElement)
        {
            ResizeCache(Math.Max(xIndex, yIndex));

            object xValue = null;
            // Null marks an empty slot, so a selector that returns null is called again on every
            // comparison for that index.
            if (this.sortValueCache[xIndex] != null)
            {
                xValue = this.sortValueCache[xIndex];
            }
            else
            {
                xValue = this.sortLambda(xElement);
                this.sortValueCache[xIndex] = xValue;
            }

            object yValue = null;
            if (this.sortValueCache[yIndex] != null)
            {
                yValue = this.sortValueCache[yIndex];
            }
            else
            {
                yValue = this.sortLambda(yElement);
                this.sortValueCache[yIndex] = yValue;
            }

            int result = this.sortValueComparer.Compare(xValue, yValue);
            return result * this.comparisonModifier;
        }

        private void ResizeCache(int itemIndex)
        {
            if (this.sortValueCache.Length <= itemIndex)
            {
                // Growth adds 100 past the needed index: with length 100 and index 150 the new
                // array has 250 slots and the first 100 cached values are copied over.
                object[] newArray = new object[itemIndex + 100];
                Array.Copy(this.sortValueCache, newArray, this.sortValueCache.Length);
                this.sortValueCache = newArray;
            }
        }
    }
}
