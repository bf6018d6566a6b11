/*
 * Runs an event handler while the given element shows the wait cursor, then puts back the cursor
 * the element had before.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Allows setting <see cref="Cursors.Wait"/> cursor, when another type of cursor was set.
    /// </summary>
    /// <typeparam name="T">The type of <see cref="EventArgs"/> to be provided when invoking the event method.</typeparam>
    static internal class CursorManager<T> where T : EventArgs
    {
        /// <summary>
        /// Sets the specified event handler for an event passed in FrameworkElement in Cursors.Wait. 
        /// </summary>
        internal static void PerformTimeConsumingOperation(FrameworkElement frameworkElement, EventHandler<T> eventHandler, object sender, EventArgs e)
        {
            Cursor lastCursor = frameworkElement.Cursor;
            frameworkElement.Cursor = Cursors.Wait;
            // The as-cast hands the handler null when e is not a T.
            try { eventHandler.Invoke(sender, e as T); }
            finally
            {
                // This runs in finally, so the old cursor comes back even when the handler throws.
                frameworkElement.Cursor = lastCursor;
            }
        }
    }
}
