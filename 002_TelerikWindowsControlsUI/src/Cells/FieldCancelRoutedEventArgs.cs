using Telerik.Windows.Controls.Core.Data;
namespace Telerik.Windows.Controls.UI.Cells
{
    /// <summary>
    /// Represents event data with information that can determine if the event is to be
    /// canceled (interrupted, with the action never having taken place).
    /// </summary>
    public class FieldCancelRoutedEventArgs : FieldRoutedEventArgs
    {
        private bool cancel;
        /// <summary>
        /// Initializes an instance of the FieldCancelRoutedEventArgs class with a default
        /// value of false for the Cancel property.
        /// </summary>
        public FieldCancelRoutedEventArgs(Field field, object oldValue, object newValue)
            : base(field, oldValue, newValue)
        {
        }
        /// <summary>
        /// Indicates whether a Canceling event is to be canceled.
        /// </summary>
        public bool Cancel
        {
            get { return this.cancel; }
            set { this.cancel = value; }
        }
    }
}
