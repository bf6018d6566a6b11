/*
 * Indent cell shown in the header row for hierarchy levels; its only code points WPF to a default
 * style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents the Indent cell for the hierarchy levels
    /// </summary>
    public class GridViewHeaderIndentCell : ContentControl
    {
        static GridViewHeaderIndentCell()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewHeaderIndentCell), new FrameworkPropertyMetadata(typeof(GridViewHeaderIndentCell)));
        }   
    }
}
