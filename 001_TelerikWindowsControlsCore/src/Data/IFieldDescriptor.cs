using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Defines the common properties of a field in a table definition.
    /// </summary>
    public interface IFieldDescriptor : ICloneable
    {
        /// <summary>
        /// Gets or sets the text displayed in the header of the field.
        /// </summary>
        string HeaderText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the field is read-only.
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Creates the visual element that displays the field.
        /// </summary>
        /// <returns>The created field.</returns>
        ContentControl CreateField();
    }
}
