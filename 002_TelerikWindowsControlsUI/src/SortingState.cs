/*
 * Three sort states, ascending, descending or none, with Ascending as the default value.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum SortingState
    {
        Ascending,
        Descending,
        None
    }
}
