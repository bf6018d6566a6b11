/*
 * Lets an implementer reset the theme of a given framework element.
 */
using System.Windows;

namespace Telerik.Windows.Controls.UI
{
    internal interface IThemable
    {
        void ResetTheme(FrameworkElement element);
    }
}
