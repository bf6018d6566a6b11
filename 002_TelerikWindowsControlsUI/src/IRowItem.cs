/*
 * Ties a row item to the data record it shows, readable and settable.
 */
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    public interface IRowItem
    {
        Record Record { get; set; }
    }
}
