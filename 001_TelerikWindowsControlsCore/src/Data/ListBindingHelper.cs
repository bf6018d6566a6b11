/*
 * Tells the table definition and the record builders what a data source holds: the type that every
 * item casts to and the property descriptors that read an item's values. A DataTable yields DataRows
 * and a DataView DataRowViews, both described by the table's columns and relations; a collection
 * view stands for its source collection; XmlNodes are described by the child elements of the first
 * node; primitive items by one descriptor that returns the item itself; a typed list by its own
 * descriptors; anything else by the element type of its generic list or enumerable interface, or
 * by the first item's type where that element type is only object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Xml;

namespace Telerik.Windows.Controls.Core.Data
{
    internal static class ListBindingHelper
    {
        internal static bool IsPrimitiveType(Type type)
        {
            return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(Guid) || type == typeof(TimeSpan);
        }

        internal static ListTypeData GetListItemProperties(object dataSource)
        {
            DataTable table = dataSource as DataTable;
            if (table != null)
            {
                return new ListTypeData(table.GetPropertyDescriptorCollection(), typeof(DataRow));
            }

            DataView view = dataSource as DataView;
            if (view != null)
            {
                PropertyDescriptorCollection properties = view.Table != null ? view.Table.GetPropertyDescriptorCollection() : PropertyDescriptorCollection.Empty;
                return new ListTypeData(properties, typeof(DataRowView));
            }

            ICollectionView collectionView = dataSource as ICollectionView;
            if (collectionView != null)
            {
                return GetListItemProperties(collectionView.SourceCollection);
            }

            IEnumerable enumerable = dataSource as IEnumerable;
            if (enumerable == null)
            {
                return new ListTypeData(PropertyDescriptorCollection.Empty, null);
            }

            ITypedList typedList = dataSource as ITypedList;
            Type itemType = GetElementType(dataSource.GetType());
            object firstItem = enumerable.Cast<object>().FirstOrDefault();

            XmlNode firstNode = firstItem as XmlNode;
            if (typeof(XmlNode).IsAssignableFrom(itemType) || (itemType == typeof(object) && firstNode != null))
            {
                List<PropertyDescriptor> nodeProperties = new List<PropertyDescriptor>();
                if (firstNode != null)
                {
                    nodeProperties.AddRange(firstNode.ChildNodes.OfType<XmlElement>().Select(child => new XmlNodePropertyDescriptor(child)));
                }

                return new ListTypeData(new PropertyDescriptorCollection(nodeProperties.ToArray()), typeof(XmlNode));
            }

            if (itemType == typeof(object) && firstItem != null)
            {
                itemType = firstItem.GetType();
            }

            if (IsPrimitiveType(itemType))
            {
                return new ListTypeData(new PropertyDescriptorCollection(new PropertyDescriptor[] { new FakePropertyDescriptor(itemType) }), itemType);
            }

            if (typedList != null)
            {
                return new ListTypeData(typedList.GetItemProperties(null), itemType);
            }

            return new ListTypeData(TypeDescriptor.GetProperties(itemType), itemType);
        }

        private static Type GetElementType(Type listType)
        {
            Type generic = listType.IsInterface && listType.IsGenericType && listType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? listType
                : listType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))
                    ?? listType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));

            return generic != null ? generic.GetGenericArguments()[0] : typeof(object);
        }
    }
}
