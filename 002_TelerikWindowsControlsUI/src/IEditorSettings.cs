/*
 * Creates a cell editor and carries the data type the editor settings are for.
 */
using System;

namespace Telerik.Windows.Controls.UI
{
    public interface IEditorSettings
    {
        ICellEditor CreateEditor();

        Type DataType { get; set; }
    }
}
