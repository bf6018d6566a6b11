/*
 * Represents one group in a nested grouping. Its children are either further GroupRecords or, at
 * the innermost level, a DataRecordList of data records, and HasChildGroups tells the two apart by
 * the type of that list. Aggregate results are computed lazily by AggregateFunction.Calculate and
 * cached per function name. Invalidating a result clears its cache entry and walks up the
 * ParentGroup chain so that enclosing groups recompute too. The group's RadGroupDescription is
 * looked up from RecordManager by Level, and its inherited aggregate functions both resolve names
 * and appear as extra properties through ICustomTypeDescriptor, so a binding can read a result by
 * function name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml;
using Telerik.Windows.Controls.Core.Data.Grouping;
using SLDataRecordList = Telerik.Windows.Controls.Core.Data.Grouping.DataRecordList;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// An implementation of a Record that represents a group of records.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Name = {Name}, HeaderInfoLabel = {HeaderInfoLabel}, Level = {Level}, Count = {Records.Count}")]
    public class GroupRecord : Record, IGroupRecord, IContainerRecord, ICustomTypeDescriptor
    {
        /// <summary>
        /// Holds either a RecordCollection of child groups or a DataRecordList of leaf records; the
        /// concrete type decides HasChildGroups, GetChildAggregateResults and GetChildDataElements.
        /// </summary>
        private IList<Record> records;
        private bool isExpanded = true;
        /// <summary>
        /// Keyed by function name; a missing or null entry means the result has to be calculated
        /// again.
        /// </summary>
        private System.Collections.Specialized.ListDictionary aggregateResults;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRecord"/> class.
        /// </summary>
        public GroupRecord()
        {
            // The field already starts as true, so this assignment takes no branch in the setter
            // and raises no change notification or RecordManager call.
            this.IsExpanded = true;
            this.HeaderInfoLabel = string.Empty;
        }

        /// <summary>
        /// Stores the child list and makes this group its owner. A DataRecordList is given an owner
        /// only when Level is zero or more, so a group with a negative level leaves the list's
        /// owner as it was.
        /// </summary>
        internal void SetRecords(IList<Record> newRecords)
        {
            this.records = newRecords;

            if (newRecords is RecordCollection)
            {
                (newRecords as RecordCollection).SetOwner(this);
            }
            else if (newRecords is Grouping.DataRecordList)
            {
                if(this.Level >= 0)
                    (newRecords as Grouping.DataRecordList).SetOwner(this);
            }
        }

        /// <summary>
        /// Gets the <see cref="IList{Record}"> IList&lt;Record&gt;</see> with child records.
        /// </summary>
        public IList<Record> Records
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.records; }
        }

        /// <summary>
        /// Invalidates the cached result of an aggregate function.
        /// </summary>
        /// <param name="functionName">The <see cref="P:AggregateFunction.Name"/> of the corresponding 
        /// <see cref="AggregateFunction"/>.</param>
        public void InvalidateAggregateResult(string functionName)
        {
            this.InvalidateAggregateResult(functionName, this.GroupDescription);
        }

        /// <summary>
        /// Resolves the function by name among the description's inherited functions; an unknown
        /// name does nothing at all, not even a change notification.
        /// </summary>
        internal void InvalidateAggregateResult(string functionName, RadGroupDescription groupDescription)
        {
            IList<AggregateFunction> aggregateFunctions = groupDescription.InheritedAggregateFunctions;
            AggregateFunction function = FindAggregateFunction(functionName, aggregateFunctions);

            if (function != null)
            {
                this.InvalidateAggregateResult(function);
            }
        }

        /// <summary>
        /// Clears the cached result and, only if one was cached, passes the name up to the parent,
        /// which resolves it against its own level's description. For example, invalidating an
        /// inner group's total also clears the outer group's total, so both are recalculated on
        /// next read. The notification is raised even when nothing was cached.
        /// </summary>
        internal void InvalidateAggregateResult(AggregateFunction function)
        {
            if (this.AggregateResults[function.Name] != null)
            {
                this.AggregateResults[function.Name] = null;

                if (this.ParentGroup != null && this.ParentGroup.Level >= 0)
                {
                    this.ParentGroup.InvalidateAggregateResult(function.Name);
                }
            }

            PropertyChangedEventArgs e = new PropertyChangedEventArgs(function.Name);
            this.OnPropertyChanged(e);
        }

        /// <summary>
        /// Gets the result of an aggregate function for this record.
        /// </summary>
        /// <param name="functionName">The <see cref="P:AggregateFunction.Name"/> of the corresponding 
        /// <see cref="AggregateFunction"/>.</param>
        /// <returns>The <see cref="AggregateResult"/> of an <see cref="AggregateFunction"/></returns>
        public AggregateResult GetAggregateResult(string functionName)
        {
            return this.GetAggregateResult(functionName, this.GroupDescription);
        }

        /// <summary>
        /// Returns null when no inherited function has this name.
        /// </summary>
        internal AggregateResult GetAggregateResult(string functionName, RadGroupDescription groupDescription)
        {
            IList<AggregateFunction> aggregateFunctions = groupDescription.InheritedAggregateFunctions;
            AggregateFunction function = FindAggregateFunction(functionName, aggregateFunctions);

            if (function != null)
                return this.GetAggregateResult(function);
            return null;
        }

        /// <summary>
        /// Calculates on the first request and caches the result, so later calls return the same
        /// object until it is invalidated. A null result from Calculate is stored as null and is
        /// therefore recalculated on every call.
        /// </summary>
        internal override AggregateResult GetAggregateResult(AggregateFunction function)
        {
            if (this.AggregateResults[function.Name] == null)
            {
                AggregateResult result = function.Calculate(this);
                this.AggregateResults[function.Name] = result;
            }

            return (AggregateResult)this.AggregateResults[function.Name];
        }

        /// <summary>
        /// Passes the reset to every child, recursing through nested groups down to the leaf
        /// records.
        /// </summary>
        internal override void ResetFields()
        {
            foreach (Record record in this.Records)
            {
                record.ResetFields();
            }
        }

        /// <summary>
        /// Returns the first function whose Name matches with ordinal string equality; any later
        /// function with the same name is never found.
        /// </summary>
        private static AggregateFunction FindAggregateFunction(string functionName, IList<AggregateFunction> aggregateFunctions)
        {
            foreach (AggregateFunction function in aggregateFunctions)
            {
                if (function.Name == functionName)
                {
                    return function;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the inputs for an aggregate over this group. With child groups it returns one
        /// cached result per subgroup, so outer aggregates combine inner results. At the leaf level
        /// it returns one new AggregateResult per data element, built from the raw field value, 1,
        /// and the function's caption and name. For example, subgroups A and B give two results,
        /// while a leaf group of three rows gives three.
        /// </summary>
        internal IList<AggregateResult> GetChildAggregateResults(AggregateFunction function)
        {
            List<AggregateResult> results = new List<AggregateResult>(this.Records.Count);

            if (this.HasChildGroups)
            {
                foreach (Record record in this.Records)
                {
                    // Each child is cast to GroupRecord, so the cast throws if the list holds any
                    // other record type.
                    results.Add(((GroupRecord)record).GetAggregateResult(function));
                }
                return results;
            }
            else
            {
                foreach (object childDataElement in this.GetChildDataElements())
                {
                    object childDataValue = GetAggregatePropertyValue(childDataElement, function, this.RecordManager.Properties);
                    AggregateResult result = new AggregateResult(childDataValue, 1, function.Caption, function.Name);
                    results.Add(result);
                }

                return results;
            }
        }

        /// <summary>
        /// Reads SourceField according to the element's shape: a column of a DataRowView or
        /// DataRow, the InnerText of an XmlNode's child element of that name, the element itself
        /// for a primitive type, and otherwise the matching property descriptor from the record
        /// manager.
        /// </summary>
        private static object GetAggregatePropertyValue(object element, AggregateFunction function, PropertyDescriptorCollection properties)
        {
            string propName = function.SourceField;

            DataRowView rowView = element as DataRowView;
            if (rowView != null)
                return rowView[propName];

            DataRow row = element as DataRow;
            if (row != null)
                return row[propName];

            XmlNode node = element as XmlNode;
            if (node != null)
                return node[propName].InnerText;

            // This is checked after the data row and XML cases; a plain value has no properties to
            // read, so the value itself is aggregated.
            if (ListBindingHelper.IsPrimitiveType(element.GetType()))
            {
                return element;
            }
            return properties[propName].GetValue(element);
        }

        private System.Collections.IList GetChildDataElements()
        {
            // This cast throws InvalidCastException when the group has child groups, so the method
            // only works at the leaf level.
            Grouping.DataRecordList records = (Grouping.DataRecordList)this.Records;

            return records.GetDataElements();
        }

        internal RadGroupDescription GroupDescription
        {
            get
            {
                // Level is used as an index into RecordManager.GroupDescriptions, so it must be a
                // valid index there for aggregate lookups and property discovery to work.
                return this.RecordManager.GroupDescriptions[this.Level];
            }
        }

        private System.Collections.Specialized.ListDictionary AggregateResults
        {
            get
            {
                // Created on first use, so a group that never asks for an aggregate allocates no
                // dictionary.
                if (this.aggregateResults == null)
                    this.aggregateResults = new System.Collections.Specialized.ListDictionary();
                return this.aggregateResults;
            }
        }

        /// <summary>
        /// Gets a boolean value that indicates whether this <see cref="GroupRecord"/> has child groups.
        /// </summary>
        public bool HasChildGroups
        {
            get
            {
                // Any child list other than a DataRecordList counts as child groups, and so does a
                // null Records.
                return !(this.Records is Grouping.DataRecordList);
            }
        }

        /// <summary>
        /// Gets or sets the current level of the <see cref="GroupRecord"/>.
        /// </summary>
        public int Level
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the group key of the <see cref="GroupRecord"/>.
        /// </summary>
        public object Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the actual items count.
        /// </summary>
        /// <value>The items count.</value>
        internal int ItemsCount
        {
            get { return GroupRecordItemsCount(this); }
        }

        /// <summary>
        /// Counts leaf records recursively and decides by the first child only. If that child is a
        /// GroupRecord, the counts of all children are summed; otherwise the list's Count is
        /// returned. For example, subgroups holding 3 and 4 rows give 7, and an empty group gives
        /// 0.
        /// </summary>
        private int GroupRecordItemsCount(GroupRecord groupRecord)
        {
            if (groupRecord.Records.Count > 0)
            {
                int i = 0;

                if (groupRecord.Records[0] is GroupRecord)
                {
                    // The foreach casts every child to GroupRecord, so a list that mixes groups
                    // and data records throws here.
                    foreach (GroupRecord record in groupRecord.Records)
                    {
                        i += GroupRecordItemsCount(record);
                    }
                }
                else
                {
                    return groupRecord.Records.Count;
                }
                return i;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets the header info label for the group.
        /// </summary>
        public string HeaderInfoLabel
        {
            get;
            set;
        }

        #region ICustomTypeDescriptor Members

        /// <exclude/>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <exclude/>
        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <exclude/>
        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <exclude/>
        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <exclude/>
        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <exclude/>
        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <exclude/>
        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <exclude/>
        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return this.GetEvents();
        }

        /// <exclude/>
        public EventDescriptorCollection GetEvents()
        {
            // No events are exposed to type descriptor clients, with or without an attribute
            // filter.
            return new EventDescriptorCollection(null);
        }

        /// <exclude/>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The attributes filter only the reflected properties; the aggregate descriptors are
            // always appended.
            PropertyDescriptorCollection collection = TypeDescriptor.GetProperties(this, attributes, true);
            return AddAggregateResultProperty(collection, GetAggregateProperties());
        }

        /// <exclude/>
        public PropertyDescriptorCollection GetProperties()
        {
            PropertyDescriptorCollection collection = TypeDescriptor.GetProperties(this, true);
            return AddAggregateResultProperty(collection, GetAggregateProperties());
        }


        /// <exclude/>
        private static PropertyDescriptorCollection AddAggregateResultProperty(PropertyDescriptorCollection properties, IEnumerable<string> aggregateProperties)
        {
            // Copies the reflected descriptors and appends one AggregateResultPropertyDescriptor
            // per name, in the order of the inherited functions.
            ArrayList array = new ArrayList(properties);
            foreach (string functionName in aggregateProperties)
                array.Add(new AggregateResultPropertyDescriptor(functionName));
            PropertyDescriptor[] newProps = (PropertyDescriptor[])array.ToArray(typeof(PropertyDescriptor));
            return new PropertyDescriptorCollection(newProps);
        }

        private IEnumerable<string> GetAggregateProperties()
        {
            // GroupDescription is read when this runs, but the names are only taken when the
            // caller enumerates the sequence.
            return this.GroupDescription.InheritedAggregateFunctions.Select(function => function.Name);
        }

        /// <exclude/>
        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor, including the aggregate ones, is resolved against this record.
            return this;
        }


        #endregion

        /// <summary>
        /// Gets or sets whether this GroupRecord is expanded or collapsed.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                // Only a real change notifies, so setting the same value again neither raises the
                // IsExpanded change nor asks RecordManager to react.
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;

                    this.NotifyPropertyChanged("IsExpanded");

                    // Runs after the property notification and needs RecordManager to be set; a
                    // null RecordManager throws NullReferenceException.
                    this.NotifyRecordManager();
                }
            }
        }

        private void NotifyRecordManager()
        {
            this.RecordManager.OnRecordExpandedStateChanged();
        }

        #region IGroupRecord Members

        /// <summary>
        /// Gets the collection containing the child records.
        /// </summary>
        IList<Record> IGroupRecord.Records
        {
            get { return this.Records; }
        }

        #endregion

        private void NotifyPropertyChanged(string property)
        {
            base.OnPropertyChanged(new PropertyChangedEventArgs(property));
        }
    }
}
