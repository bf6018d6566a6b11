/*
 * Overrides DefaultStyleKey in the static constructor, so the theme style is looked up by
 * GridViewIndentCell rather than ContentControl.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    public class GridViewIndentCell : System.Windows.Controls.ContentControl
    {
        static GridViewIndentCell()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewIndentCell), new FrameworkPropertyMetadata(typeof(GridViewIndentCell)));
        }
    }
}
