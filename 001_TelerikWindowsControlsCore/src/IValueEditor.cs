using System.Diagnostics.CodeAnalysis;

namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Defines an editor that exposes a value.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces")]
    public interface IValueEditor
    {
        /// <summary>
        /// Gets or sets the edited value.
        /// </summary>
        object Value { get; set; }
    }
}
