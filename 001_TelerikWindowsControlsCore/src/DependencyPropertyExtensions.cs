/*
 * Helpers for dependency properties: building a binding whose path is a given property on a source
 * object, and registering a read-only property, which returns the key needed to set its value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Core
{
    internal static class DependencyPropertyExtensions
    {
        public static Binding CreateBindingObject(this DependencyProperty dp, BindingMode bindingMode, object source)
        {
            return new Binding()
            {
                Path = new PropertyPath(dp),
                Mode = bindingMode,
                Source = source
            };
        }

        public static DependencyPropertyKey RegisterReadOnly(string name, Type propertyType, Type ownerType, PropertyMetadata metadata)
        {
            return DependencyProperty.RegisterReadOnly(name, propertyType, ownerType, metadata);
        }
    }
}
