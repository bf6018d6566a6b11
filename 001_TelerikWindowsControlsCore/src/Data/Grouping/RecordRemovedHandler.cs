/*
 * A delegate type that takes a single int index, named for a record being removed.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    internal delegate void RecordRemovedHandler(int index);
}
