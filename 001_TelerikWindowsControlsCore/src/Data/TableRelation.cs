/*
 * Relates master and child data through pairs of field names. For the manager's master record,
 * GetDataSource collects the master's values for the parent fields. It returns the child rows
 * whose paired child fields hold the same values, filtered through a HierarchyFilter closed over
 * the child item type.
 */
using System.Collections;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// This class is used to specify the relationship between two objects.
    /// </summary>
    public class TableRelation : RelationBase
    {
        private IHierarchyFilter hierarchyFilter;
        private FieldDescriptorNamePairCollection fieldNames = new FieldDescriptorNamePairCollection();

        public FieldDescriptorNamePairCollection FieldNames
        {
            get { return this.fieldNames; }
        }

        /// <summary>
        /// Gets the source data with applied filter.
        /// </summary>
        /// <param name="recordManager">The record manager.</param>
        /// <returns></returns>
        public override object GetDataSource(RecordManager recordManager)
        {
            return this.GetChildData(recordManager);
        }

        private IEnumerable GetChildData(RecordManager recordManager)
        {
            // A new filter is built on every call for recordManager.ItemType, so rows are read the
            // way that type needs.
            this.hierarchyFilter = GenericActivator<IHierarchyFilter>.CreateInstance(
                typeof(HierarchyFilter<>), recordManager.ItemType);

            RadCollection<object> parentRecordValues = new RadCollection<object>();

            // Values are gathered in FieldNames order because the filter matches them to child
            // fields by position.
            foreach (FieldDescriptorNamePair fieldName in this.FieldNames)
            {
                parentRecordValues.Add(recordManager.MasterRecord.Fields
                    [fieldName.ParentFieldDescriptorName].Value);
            }

            this.hierarchyFilter.Initialize(recordManager.EnumerableData, recordManager.Properties,
                parentRecordValues, this.FieldNames);

            // The returned sequence is deferred, so the child rows are filtered when it is
            // enumerated.
            return this.hierarchyFilter.FilteredCollection();
        }
    }
}
