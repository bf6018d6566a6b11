/*
 * Lets a part be given a new horizontal scroll offset to apply.
 */
namespace Telerik.Windows.Controls.UI
{
    internal interface IHorizontallyScrollable
    {
        void SetHorizontalScrollOffset(double newHorizontalOffset);
    }
}
