/*
 * Narrows child data to the rows related to one master record. Initialize stores the child rows,
 * their property descriptors, the master's key values and the field-name pairs. FilteredData keeps
 * each row whose child fields equal the master values, position by position. CreateFilterLambda
 * picks how a field is read from a row by element type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Xml;

namespace Telerik.Windows.Controls.Core.Data
{
    internal class HierarchyFilter<TElement> : IHierarchyFilter
    {
        IEnumerable<TElement> dataSource;
        /// <summary>
        /// Master key values in the same order as fieldNames; CompareValues pairs the j-th value
        /// with the j-th child field.
        /// </summary>
        internal RadCollection<object> parentRecordValues;
        internal FieldDescriptorNamePairCollection fieldNames;
        PropertyDescriptorCollection propertyDescriptors;

        public HierarchyFilter()
        {
        }

        /// <summary>
        /// Initializes the HierarchyFilter instance
        /// </summary>
        public void Initialize(IEnumerable data,
            PropertyDescriptorCollection properties,
            RadCollection<object> masterRecordValues,
            FieldDescriptorNamePairCollection relationFieldNames)
        {
            this.dataSource = RecordTreeBuilder<TElement>.ConvertToTypedEnumerable(data);
            this.parentRecordValues = masterRecordValues;
            this.fieldNames = relationFieldNames;
            this.propertyDescriptors = properties;
        }

        /// <summary>
        /// An enumerable collection of records with all filters
        /// </summary>
        /// <returns></returns>
        internal IEnumerable<TElement> FilteredData()
        {
            // Where is deferred, so rows are tested only when the result is enumerated, and again
            // on every enumeration.
            return this.dataSource.Where(d => this.CompareValues(d));
        }

        private bool CompareValues(TElement record)
        {
            // Starts true, so with no master values every row passes. Example: master values [7]
            // and child field OrderId keep a row whose OrderId is 7 and drop one with 8.
            // object.Equals compares boxed values, so an int 7 does not match a long 7.
            bool result = true;
            int j = 0;
            // One value reader per field pair, indexed in step with parentRecordValues, so there
            // must be at least as many pairs as master values.
            Func<TElement, object>[] propertyValueFunc = this.fieldNames.Select((propName) => CreateFilterLambda(this.propertyDescriptors, propName.ChildFieldDescriptorName)).ToArray();
            foreach (object item in this.parentRecordValues)
            {
                object value = propertyValueFunc[j](record);
                result = object.Equals(value, item);
                if (!result)
                {
                    break;
                }
                j++;
            }
            return result;
        }

        internal static Func<TElement, object> CreateFilterLambda(PropertyDescriptorCollection properties, string fieldName)
        {
            if (typeof(TElement) == typeof(DataRow))
            {
                return parameter => ((DataRow)(object)parameter)[fieldName];
            }
            if (typeof(TElement) == typeof(DataRowView))
            {
                return parameter => ((DataRowView)(object)parameter)[fieldName];
            }

            if (typeof(TElement) == typeof(XmlNode))
            {
                // The XmlNode indexer returns the first child element with that name, and its text
                // is what gets compared.
                return parameter => ((XmlNode)(object)parameter)[fieldName].InnerText;
            }

            if (RecordTreeBuilder<TElement>.IsPrimitive())
            {
                // A primitive element is its own value, so fieldName is ignored.
                return parameter => parameter;
            }

            // Any other type is read through the property descriptor found by name in the stored
            // collection.
            return parameter => properties[fieldName].GetValue(parameter);
        }

        /// <summary>
        /// Returns the filtered data
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerable FilteredCollection()
        {
            return FilteredData();
        }
    }
}
