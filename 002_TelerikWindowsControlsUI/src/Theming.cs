using System;
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.UI
{

    /// <summary>
    /// Declares an attached Theme property. On change, the property resets a themable element and
    /// replaces the element's resources with the theme's resources.
    /// </summary>
    public static class Theming
    {
        public static readonly DependencyProperty ThemeProperty =
                DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(Theming),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ThemeChanged)));

        public static void SetTheme(DependencyObject element, Theme value)
        {
            element.SetValue(ThemeProperty, value);
        }

        /// <summary>
        /// These attributes only affect designers: the property is shown under Appearance for this
        /// grid type.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(RadGridView))]
        [Category("Appearance")]
        public static Theme GetTheme(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return element.GetValue(ThemeProperty) as Theme;
        }

        /// <summary>
        /// Any value that is not a Theme, including null, clears the element's resources. A Theme
        /// value first lets an IThemable element reset itself and then swaps in the theme's
        /// dictionary.
        /// </summary>
        public static void ThemeChanged(DependencyObject target, DependencyPropertyChangedEventArgs changedEventArgs)
        {
            FrameworkElement targetElement = target as FrameworkElement;

            if (changedEventArgs.NewValue is Theme)
            {
                IThemable themable = targetElement as IThemable;
                if (themable != null)
                    themable.ResetTheme(targetElement);

                Theme theme = changedEventArgs.NewValue as Theme;
                targetElement.Resources = theme.Resources;
                // If the theme brings no keys and no merged dictionaries, the user is told with a
                // message box that the default resources will be loaded.
                if (targetElement.Resources.MergedDictionaries.Count < 1 && targetElement.Resources.Keys.Count < 1)
                {
                    MessageBox.Show("The default resources will be loaded");
                }
            }
            else
            {
                targetElement.Resources = null;
            }
        }
    }
}
