/*
 * Names four changes to a visible range: removing or adding items at either end.
 */
namespace Telerik.Windows.Controls.UI.Carousel
{
    internal enum VisibleRangeAction
    {
        RemoveFromStart,
        RemoveFromEnd,
        AddFromStart,
        AddFromEnd
    }
}
