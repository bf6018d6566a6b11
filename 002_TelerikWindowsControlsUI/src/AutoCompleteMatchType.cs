/*
 * Three ways typed text can match an item: exactly, as a prefix, or as a substring.
 */
namespace Telerik.Windows.Controls.UI
{
    internal enum AutoCompleteMatchType
    {
        Exact,
        StartsWith,
        Contains
    }
}
