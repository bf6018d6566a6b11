/*
 * Pairs a sort direction with a function that maps one element to its group key, the two settings
 * one grouping level needs. Both are plain fields set by the constructor and exposed through
 * properties with no checks, so a null selector is stored as given.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    /// <summary>
    /// Describes how GroupRecords should be created.
    /// </summary>
    /// <exclude/>
    internal class GroupDescription<TElement>
    {
        /// <summary>
        /// Returns the key for one element; typed as object so that a key of any type can be
        /// stored.
        /// </summary>
        private Func<TElement, object> groupKeySelector;
        private ListSortDirection sortDirection;

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public GroupDescription(ListSortDirection sortDirection, Func<TElement, object> groupKeySelector)
        {
            // The constructor assigns through the properties, which do nothing beyond storing the
            // value.
            this.SortDirection = sortDirection;
            this.GroupKeySelector = groupKeySelector;
        }

        /// <summary>
        /// Gets or sets the GroupKeySelector.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Func<TElement, object> GroupKeySelector
        {
            get { return this.groupKeySelector; }
            set { this.groupKeySelector = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ListSortDirection">sort direction</see>.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return this.sortDirection; }
            set { this.sortDirection = value; }
        }

    }
}
