/*
 * Chooses when editors appear: always, for the current record or cell, or on demand.
 */
namespace Telerik.Windows.Controls.UI
{
    public enum EditorActivationMode
    {
        Always,
        CurrentRecord,
        CurrentCell,
        OnDemand
    }
}
