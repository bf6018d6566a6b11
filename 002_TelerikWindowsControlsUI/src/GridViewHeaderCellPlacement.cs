/*
 * Where a header cell sits: the header row, the group panel, or mid-drag.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum GridViewHeaderCellPlacement
    {
        HeaderRow,
        GridViewGroupPanel,
        Dragging
    }
}
