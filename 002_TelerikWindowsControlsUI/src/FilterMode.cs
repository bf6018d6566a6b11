/*
 * Filtering choices: none, matching by prefix, or matching by substring.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum FilterMode
    {
        None,
        StartsWith,
        Contains
    }
}
