namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Specifies an operation that has been performed on a <see cref="DataSourceAdapter"/>.
    /// </summary>
    public enum ChangeOperation
    {
        /// <summary>
        /// A new element has been added to the collection.
        /// </summary>
        Inserted,
        /// <summary>
        /// An element has been removed from the collection.
        /// </summary>
        Removed,
        /// <summary>
        /// An element has replaced another element in the collection.
        /// </summary>
        Set,
        /// <summary>
        /// The entire collection is in process of being cleared.
        /// </summary>
        Clearing,
        /// <summary>
        /// The entire collection has been cleared.
        /// </summary>
        Cleared,
        /// <summary>
        /// The collection is in process of being sorted. Occurs at the start of the sorting.
        /// </summary>
        Sorting,
        /// <summary>
        /// The collection has been sorted. Occurs at the end of the sorting.
        /// </summary>
        Sorted
    }
}
