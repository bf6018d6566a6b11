/*
 * Has no logic of its own. The static constructor keys its default style to this type, so its look
 * comes from a style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    public class GridViewNoRecordsPanel : Control
    {
        static GridViewNoRecordsPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewNoRecordsPanel), new FrameworkPropertyMetadata(typeof(GridViewNoRecordsPanel)));
        }
    }
}
