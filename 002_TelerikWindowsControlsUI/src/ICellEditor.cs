using Telerik.Windows.Controls.Core;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// An editor that a grid cell shows while it is in edit mode; it exposes the edited value.
    /// </summary>
    public interface ICellEditor : IValueEditor
    {
    }
}
