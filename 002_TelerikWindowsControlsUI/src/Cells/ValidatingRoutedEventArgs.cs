/*
 * Routed event arguments with a settable ValidationResult, so a handler of a validating routed
 * event can pass a result back to whoever raised it.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI.Cells {
    public class ValidatingRoutedEventArgs : RoutedEventArgs {
        private ValidationResult validationResult;

        public ValidatingRoutedEventArgs() {
        }

        public ValidatingRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source) {
        }

        /// <summary>
        /// Starts as null, and nothing in this class sets it.
        /// </summary>
        public ValidationResult ValidationResult {
            get { return validationResult; }
            set { validationResult = value; }
        }
    }

}
