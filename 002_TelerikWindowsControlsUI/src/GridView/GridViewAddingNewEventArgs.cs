/*
 * Event data passed with AddingNewDataItem. It extends the standard AddingNewEventArgs, whose
 * NewObject a handler can fill in, with the GridViewItemsControl that asked for the new item. This
 * lets one handler serve several items controls and tell which one is adding.
 */
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI.GridView
{
    /// <summary>
    /// An instance of this class is passed to the 
    /// <see cref="M:Telerik.Windows.Controls.UI.RadGridView.
    /// OnAddingNewDataItem(Telerik.Windows.Controls.UI.GridView.GridViewAddingNewEventArgs)">
    /// RadGridView.OnAddingNewDataItem</see>
    /// overridable and to the <see cref="F:Telerik.Windows.Controls.UI.RadGridView.AddingNewDataItem">
    /// RadGridView.AddingNewDataItem</see> event when a new data item is requested.
    /// </summary>
    public class GridViewAddingNewEventArgs : System.ComponentModel.AddingNewEventArgs
    {
        #region Fields

        /// <summary>
        /// Set by the constructor; null is accepted, since nothing checks it.
        /// </summary>
        private GridViewItemsControl ownerGridViewItemsControl;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the <see cref="GridViewItemsControl"/> that holds this instance of
        /// <see cref="T:Telerik.Windows.Controls.UI.GridView.GridViewAddingNewEventArgs">
        /// GridViewAddingNewEventArgs</see>.
        /// </summary>
        public GridViewItemsControl OwnerGridViewItemsControl
        {
            get
            {
                return this.ownerGridViewItemsControl;
            }
            set
            {
                this.ownerGridViewItemsControl = value;
            }
        }

        #endregion

        #region Construcors
        /// <summary>
        /// Initializes a new instance of <see cref="GridViewAddingNewEventArgs"/>
        /// with a specified <see cref="GridViewItemsControl"/>.
        /// </summary>
        /// <param name="gridViewItemsControl">The <see cref="GridViewItemsControl"/> with
        /// which to initialize the new object.</param>
        public GridViewAddingNewEventArgs(GridViewItemsControl gridViewItemsControl)
        {
            // Goes through the public setter, so a handler can also replace the owner after
            // construction.
            this.OwnerGridViewItemsControl = gridViewItemsControl;
        }
        #endregion
    }
}
