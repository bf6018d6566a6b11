/*
 * Column width modes: None, Auto or Fill, with None as the default value.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum ColumnsWidthMode
    {
        None,
        Auto,
        Fill,
    }
}
