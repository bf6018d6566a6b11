/*
 * Content control that swaps its default style key so that the style defined for this type is
 * applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    public class NavigationPresenter : ContentControl
    {
        static NavigationPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NavigationPresenter), new FrameworkPropertyMetadata(typeof(NavigationPresenter)));
        }
    }
}
