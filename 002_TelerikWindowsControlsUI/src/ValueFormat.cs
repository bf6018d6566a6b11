/*
 * Chooses whether a value shows as a plain number, currency or percentage.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum ValueFormat
    {
        Numeric,
        Currency,
        Percentage
    }
}
