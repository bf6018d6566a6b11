/*
 * Two calendar display modes, Month and Year, with Month as the default value.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum CalendarMode
    {
        Month,
        Year
    }
}
