/*
 * Pairs a sort direction with a selector that pulls the value an element is sorted by.
 * `ItemPositionSearcher` passes a list of these to `SortDescriptionsComparer` to order elements.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    internal class SortDescription<TElement>
    {
        #region Properties
        
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Func<TElement, object> SortValueSelector { get; set; }

        public ListSortDirection SortDirection { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Both properties have public setters, so a description can still be changed after it is
        /// built.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public SortDescription(ListSortDirection sortDirection, Func<TElement, object> sortValueSelector)
        {
            this.SortDirection = sortDirection;
            this.SortValueSelector = sortValueSelector;
        }

        #endregion
    }
}
