/*
 * Event data carrying one TableDefinition, set once by the constructor and exposed read-only, so
 * handlers can inspect or configure it but cannot replace it.
 */
using System;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Represents additional data that are specific to automatically created <see cref="TableDefinition"/> on IDataProvider.DetailsDescriptionCreated
    /// </summary>
    public class TableDefinitionCreatedEventArgs : EventArgs
    {
        private TableDefinition tableDefinition;

        /// <summary>
        /// Gets the <see cref="TableDefinition"/> which will be bound to child <see cref="RadGridView"/>
        /// </summary>
        public TableDefinition TableDefinition
        {
            get
            {
                return this.tableDefinition;
            }
        }

        /// <summary>
        /// Initializes new instance of <see cref="TableDefinitionCreatedEventArgs"/> class.
        /// </summary>
        public TableDefinitionCreatedEventArgs(TableDefinition tableDefinition)
        {
            // A null definition is accepted and returned as given.
            this.tableDefinition = tableDefinition;
        }
    }
}
