/*
 * Chains one comparer per sort description into a singly linked list, in the order the
 * descriptions are given. It compares two elements by asking each link in turn until one reports a
 * difference, so later descriptions only break ties left by earlier ones.
 */
using System.Collections;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    internal class SortDescriptionsComparer<TElement>: IComparer<TElement>
    {
        private class ComparerNode
        {
            public SortDescriptionComparer<TElement> Comparer;
            public ComparerNode NextNode;
        }

        /// <summary>
        /// Head of the chain; it stays null when the description list is empty, and then both
        /// comparison methods return 0 for any pair.
        /// </summary>
        ComparerNode frontComparerNode;

        internal SortDescriptionsComparer(IList<SortDescription<TElement>> sortDescriptions, IComparer<object> sortValueComparer)
        {
            // Tail of the chain built so far, so each new node is appended after it and list order
            // becomes priority order.
            ComparerNode lastComparerNode = null;
            foreach (SortDescription<TElement> description in sortDescriptions)
            {
                ComparerNode newComparerNode = new ComparerNode();
                newComparerNode.Comparer = new SortDescriptionComparer<TElement>(description, sortValueComparer);

                if (lastComparerNode == null)
                {
                    this.frontComparerNode = newComparerNode;
                }
                else
                {
                    lastComparerNode.NextNode = newComparerNode;
                }

                lastComparerNode = newComparerNode;
            }
        }

        /// <summary>
        /// Example: sorting by last name then first name, ("Smith","Ann") against ("Smith","Bob")
        /// gets 0 from the first link, then a negative result from the second, which is returned.
        /// </summary>
        public int Compare(TElement x, TElement y)
        {
            for (ComparerNode currentNode = this.frontComparerNode; 
                currentNode != null; 
                currentNode = currentNode.NextNode)
            {
                int compareResult = currentNode.Comparer.Compare(x, y);

                if (compareResult != 0)
                    return compareResult;
            }

            return 0;
        }

        /// <summary>
        /// Same walk as Compare, but passes each element's position along with the element to every
        /// per-description comparer.
        /// </summary>
        internal int CompareWithIndexes(int xIndex, TElement xElement, int yIndex, TElement yElement)
        {
            for (ComparerNode currentNode = this.frontComparerNode;
                currentNode != null;
                currentNode = currentNode.NextNode)
            {
                int compareResult = currentNode.Comparer.CompareWithIndexes(xIndex, xElement, yIndex, yElement);

                if (compareResult != 0)
                    return compareResult;
            }

            return 0;
        }
    }
}
