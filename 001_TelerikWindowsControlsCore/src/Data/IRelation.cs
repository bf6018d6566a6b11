namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Defines a relation of a detail <see cref="RecordManager"/> set to its master <see cref="Record"/>.
    /// </summary>
    public interface IRelation
    {
        /// <summary>
        /// The name of the relation.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Indicates whether the relation relates a master <see cref="RecordManager"/> to its
        /// detail with underlying collection of items of the same type.
        /// </summary>
        bool IsSelfReference
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a collection of child objects for the custom master record that holds the specified <see cref="RecordManager"/> instance.
        /// </summary>
        /// <param name="recordManager">The record manager.</param>
        /// <returns>Collection of child objects.</returns>
        object GetDataSource(RecordManager recordManager);
    }
}
