/*
 * Extends the cell validation event data with a settable ValidationResult, so a handler can attach
 * an outcome that the code raising the event can read afterwards.
 */
using System.Windows;
using Telerik.Windows.Controls.Core.Data;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI.Cells
{
    /// <summary>
    /// Provides data for the <see cref="GridViewCell.CellValidating"/> event.
    /// </summary>
    public class FieldValidatingRoutedEventArgs : FieldRoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FieldValidatingRoutedEventArgs"/> class.
        /// </summary>
        /// <param name="field">The field.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public FieldValidatingRoutedEventArgs(Field field, object oldValue, object newValue)
            : base(field, oldValue, newValue)
        {
        }

        #region ValidationResult

        /// <summary>
        /// Starts as null and stays null unless a handler assigns a result.
        /// </summary>
        private ValidationResult validationResult;
        /// <summary>
        /// Gets ValidationResult.
        /// </summary>
        public ValidationResult ValidationResult
        {
            get { return this.validationResult; }
            set { this.validationResult = value; }
        }

        #endregion ValidationResult
    }
}
