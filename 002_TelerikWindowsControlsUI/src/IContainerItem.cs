/*
 * Lets an item report and change whether it is expanded.
 */
namespace Telerik.Windows.Controls.UI
{
    public interface IContainerItem
    {
        bool IsExpanded { get; set; }
    }
}
