/*
 * Names the eight scroll buttons, a page or a line step in each of four directions.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum CarouselScrollButtonType
    {
        PageUp,
        PageDown,
        PageLeft,
        PageRight,
        LineUp,
        LineDown,
        LineLeft,
        LineRight
    }
}
