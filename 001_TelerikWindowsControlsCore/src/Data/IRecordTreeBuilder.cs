using System.Collections.Generic;

using System.Collections;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Defines methods for building an optimized tree of <see cref="Record"/> objects.
    /// </summary>
    public interface IRecordTreeBuilder
    {
        /// <summary>
        /// Initializes the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="groupings">The groupings.</param>
        /// <param name="sorts">The sorts.</param>
        /// <param name="newRecordFactory">The factory used to create new records.</param>
        void Initialize(IEnumerable data, PropertyDescriptorCollection properties, IList<RadGroupDescription> groupings, IList<SortDescription> sorts, IRecordFactory newRecordFactory);

        /// <summary>
        /// Removes specific Data item from the tree.
        /// </summary>
        /// <param name="dataItem">Specified data item.</param>
        /// <remarks>If data item is not present, no changes are made to the tree.</remarks>
        void RemoveDataItem(object dataItem);

        /// <summary>
        /// Clears data and re-creates itself. This method has similar behavior to the Initialize method.
        /// </summary>
        void Reset();

        /// <summary>
        /// Groups the records.
        /// </summary>
        IList<Record> GroupRecords();

        /// <summary>
        /// Finds the Record for the specified recordItem.
        /// </summary>
        /// <param name="targetCollection">The collection to search in.</param>
        /// <param name="recordData">This is the actual item to find.</param>
        Record FindRecord(IList<Record> targetCollection, object recordData);

        /// <summary>
        /// Verifies whether the data items are equal. The values of the items are used to check for equality.
        /// </summary>
        /// <param name="firstDataItem">The first item in the compare.</param>
        /// <param name="secondDataItem">The second item in the compare.</param>
        /// <returns>True if the values of the items are equal.</returns>
        bool DataItemsEqual(object firstDataItem, object secondDataItem);

        /// <summary>
        /// Adds new recordItem into the specified collection.
        /// </summary>
        /// <param name="targetCollection">The collection adding the new recordItem to.</param>
        /// <param name="recordItem">This is the actual item.</param>
        /// <param name="index">This is the index of the item</param>
        /// <remarks>When index is -1, this should mean the item should be inserted at the end of the collection.</remarks>
        void AddNewRecord(IList<Record> targetCollection, object recordItem, int index);

        /// <summary>
        /// Removes specified record from the targetCollection.
        /// </summary>
        /// <param name="targetCollection">The target collection containing the record.</param>
        /// <param name="recordIndex">This is the index of the actual item to remove.</param>
        void RemoveRecord(IList<Record> targetCollection, int recordIndex);

        /// <summary>
        /// Updates an existing record whose content has changed.
        /// </summary>
        /// <param name="targetCollection">The target collection containing the record.</param>
        /// <param name="recordIndex">This is the index of the actual item to update.</param>
        void UpdateRecord(IList<Record> targetCollection, int recordIndex);

        /// <summary>
        /// Moves the record.
        /// </summary>
        /// <param name="targetCollection">The target collection containing the record.</param>
        /// <param name="fromIndex">The index of the old position of the record.</param>
        /// <param name="toIndex">The index of the new position of the record.</param>
        void MoveRecord(IList<Record> targetCollection, int fromIndex, int toIndex);
    }
}
