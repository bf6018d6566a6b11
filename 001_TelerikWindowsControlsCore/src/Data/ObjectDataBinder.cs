/*
 * Reads and writes a value on an arbitrary object by path through the WPF binding engine. Each
 * call binds a throwaway dependency object's Value property to the source, then reads or writes
 * that property and clears the binding. DataRecord wrappers are unwrapped to their Data first. Row
 * and XML sources have their path rewritten into indexer form.
 */
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Core.Data
{
    internal static class ObjectDataBinder
    {
        internal static object GetValue(object bindingSource, string propertyPath)
        {
            object data = null;

            // bindingSource must not be null, nor a DataRecord whose Data is null, because
            // data.GetType() is called next.
            if (bindingSource is DataRecord)
            {
                data = ((DataRecord)bindingSource).Data;
            }
            else
            {
                data = bindingSource;
            }

            // A primitive value has no properties to bind, so it is returned as is and the path is
            // ignored.
            if (ListBindingHelper.IsPrimitiveType(data.GetType()))
            {
                return data;
            }

            // OneTime transfers the source value once when the binding is set, so Value already
            // holds it on the next line.
            ValueSetter valueSetter = PerformBinding(data, UpdatePropertyPath(propertyPath, data), BindingMode.OneTime);
            object result = valueSetter.GetValue(ValueSetter.ValueProperty);
            BindingOperations.ClearAllBindings(valueSetter);
            return result;
        }

        internal static bool SetValue(object bindingSource, string propertyPath, object value)
        {
            // Returns false without writing when nothing would change, meaning both values are
            // null or the new one Equals the current one. Otherwise it writes and returns true.
            object oldValue = GetValue(bindingSource, propertyPath);
            if (value == null)
            {
                if (oldValue == null)
                {
                    return false;
                }
            }
            else
            {
                if (value.Equals(oldValue))
                {
                    return false;
                }
            }

            object data;
            if (bindingSource is DataRecord)
            {
                data = ((DataRecord)bindingSource).Data;
            }
            else
            {
                data = bindingSource;
            }
            // OneWayToSource pushes the Value set on the next line back through the path into the
            // source object.
            ValueSetter valueSetter = PerformBinding(data, UpdatePropertyPath(propertyPath, data), BindingMode.OneWayToSource);
            valueSetter.SetValue(ValueSetter.ValueProperty, value);
            BindingOperations.ClearAllBindings(valueSetter);
            return true;
        }

        private static string UpdatePropertyPath(string propertyPath, object data)
        {
            if (data is System.Data.DataRowView || data is System.Data.DataRow)
            {
                // Columns are reached through the row indexer, so "Price" becomes "[Price]".
                return "[" + propertyPath + "]";
            }
            if (data is System.Xml.XmlNode) 
            {
                // An XML child element is reached by name and its text is bound, so "Price"
                // becomes "[Price].InnerText".
                return "[" + propertyPath + "].InnerText";
            }
            return propertyPath;
        }

        private static ValueSetter PerformBinding(object bindingSource, string propertyPath, BindingMode bindingMode)
        {
            Binding binding = new Binding(propertyPath);
            binding.Mode = bindingMode;
            binding.Source = bindingSource;
            ValueSetter valueSetter = new ValueSetter();
            BindingOperations.SetBinding(valueSetter, ValueSetter.ValueProperty, binding);
            return valueSetter;
        }

        private class ValueSetter : DependencyObject
        {
            internal static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueSetter));
        }
    }
}
