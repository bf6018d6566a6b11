using System;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Contains event data for the DataSourceChanged event
    /// </summary>
    public class DataSourceChangedEventArgs : EventArgs
    {
        private DataSourceChangedAction action;

        /// <summary>
        /// Gets the action which caused the data source to change
        /// </summary>
        public DataSourceChangedAction Action
        {
            get { return this.action; }
        }

        /// <summary>
        /// Initializes a new instance of the DataSourceChangedEventArgs class
        /// with the given action
        /// </summary>
        public DataSourceChangedEventArgs(DataSourceChangedAction action)
        {
            this.action = action;
        }
    }
}
