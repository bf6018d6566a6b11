using System.Windows;

namespace Telerik.Windows.Controls.UI
{
    #region GridViewDataControl

    public class SortingRequestedEventArgs : RoutedEventArgs
    {
        #region Properties

        /// <summary>
        /// The member's name or path that is about to be sorted.
        /// </summary>
        public string SortPropertyName { get; set; }
        
        /// <summary>
        /// Indicates whether a new <see cref="System.ComponentModel.SortDescription"/> should be generated, or changed if it already exists.
        /// </summary>
        public bool AddNewSortDescription { get; set; }
       
        #endregion
    }

    #endregion
}
