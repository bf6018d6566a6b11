/*
 * A delegate type that takes a single int index, named for a record being added.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    internal delegate void RecordAddedHandler(int index);
}
