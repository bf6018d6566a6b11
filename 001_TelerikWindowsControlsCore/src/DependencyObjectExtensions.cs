using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Core
{
    internal static class DependencyObjectExtensions
    {
        /// <summary>
        /// Sets the focus of a FrameworkElement
        /// </summary>
        public static bool Focus(this DependencyObject dependencyObject)
        {
            FrameworkElement fe = dependencyObject as FrameworkElement;

            if (fe != null)
            {
                return fe.Focus();
            }

            FrameworkContentElement fce = dependencyObject as FrameworkContentElement;

            if (fce != null)
            {
                return fce.Focus();
            }

			return false;
        }

        /// <summary>
        /// Checks whether the element has the keyboard focus.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <returns></returns>
        public static bool IsFocused(this DependencyObject dependencyObject)
        {
            FrameworkElement fe = dependencyObject as FrameworkElement;

            if (fe != null)
            {
                return fe.IsFocused;
            }

            FrameworkContentElement fce = dependencyObject as FrameworkContentElement;

            return (fce != null) && fce.IsFocused;
        }

        /// <summary>
        /// Sets the binding.
        /// </summary>
        /// <param name="dependencyObject">The dependency object.</param>
        /// <param name="dependencyProperty">The dependency property.</param>
        /// <param name="bindingMode">The binding mode.</param>
        /// <param name="source">The source.</param>
        public static void SetBinding(this DependencyObject dependencyObject, DependencyProperty dependencyProperty, BindingMode bindingMode, object source)
        {
            Binding binding = new Binding(dependencyProperty.Name);
            binding.Mode = bindingMode;
            binding.Source = source;
            BindingOperations.SetBinding(dependencyObject, dependencyProperty, binding);
        }

        /// <summary>
        /// Gets the visual parent of a dependency object, by the specified type.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public static TParent GetVisualParent<TParent>(this DependencyObject dependencyObject)
            where TParent : DependencyObject
        {
            DependencyObject parent = null;
            if (dependencyObject != null)
                parent = VisualTreeHelper.GetParent(dependencyObject);

            while (parent != null && !(parent is TParent))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return (TParent)parent;
        }

        /// <summary>
        /// Set Value for a property marked as ReadOnly.
        /// </summary>
        public static void SetReadOnlyValue(this DependencyObject element, DependencyPropertyKey key, object value)
        {
            element.SetValue(key, value);
        }
    }
}
