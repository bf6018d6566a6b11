/*
 * Tells whether a grouping event places an item or removes it.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum GroupingEventAction
    {
        Place,
        Remove
    }
}
