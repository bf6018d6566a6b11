using System.Windows.Controls;

namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Provides common base class for Telerik WPF controls.
    /// </summary>
    public class RadControl : Control
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadControl"/> class.
        /// </summary>
        public RadControl()
        {
        }
    }
}
