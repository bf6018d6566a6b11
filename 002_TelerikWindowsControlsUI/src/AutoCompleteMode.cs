/*
 * Selects whether auto-complete is off, completes one entry, or completes several entries.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum AutoCompleteMode
    {
        None,
        SingleAutoComplete,
        MultipleAutoComplete
    }
}
