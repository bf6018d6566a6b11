/*
 * Carries the validated field together with its old and new values for cell validation routed
 * events. All three are set once by the constructor and exposed read-only.
 */
using System.Windows;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI.Cells
{
    /// <summary>
    /// Provides data for the <see cref="GridViewCell.CellValidating"/> event.
    /// </summary>
    public class FieldRoutedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldRoutedEventArgs"/> class.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public FieldRoutedEventArgs(Field field, object oldValue, object newValue)
        {
            // The arguments are stored as given without null checks, so any of the three
            // properties can return null.
            this.field = field;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        private Field field;
        /// <summary>
        /// Gets the validated field.
        /// </summary>
        public Field Field
        {
            get { return this.field; }
        }

        private object oldValue;
        /// <summary>
        /// Gets the old value.
        /// </summary>
        public object OldValue
        {
            get { return this.oldValue; }
        }

        private object newValue;
        /// <summary>
        /// Gets the new value.
        /// </summary>
        public object NewValue
        {
            get { return this.newValue; }
        }
    }
}
