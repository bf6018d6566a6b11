/*
 * Declares an empty internal tree view item with only a parameterless constructor.
 */
namespace Telerik.Windows.Controls.UI.TreeView
{
    internal class TreeViewItem
    {
        public TreeViewItem()
        { }
    }
}
