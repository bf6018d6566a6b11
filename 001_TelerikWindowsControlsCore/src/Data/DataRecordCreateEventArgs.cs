using System;
using System.Data;
using System.Xml;

namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Provides information about the newly created underlying record object.
    /// </summary>
    public class DataRecordCreateEventArgs : EventArgs
    {
        /// <summary>
        /// The record data object.
        /// </summary>
        private object data;

        /// <summary>
        /// DataRecordDefnitions for subsquent table in heiarchy
        /// </summary>
        private TableDefinitionCollection childTableDefinitions;

        private TableDefinition tableDefinition;

        /// <summary>
        /// Gets or sets a boolean value determining whether record is expandable
        /// </summary>
        public bool IsExpandableRecord { get; set; }

        /// <summary>
        /// Gets the underlying record data.
        /// </summary>
        public object Data
        {
            get { return this.data; }
        }

        /// <summary>
        /// Gets the Child TableDefinitions for subsuent tables in hierarchy
        /// </summary>
        public TableDefinitionCollection ChildTableDefinitions
        {
            get
            {
                if (this.childTableDefinitions == null)
                    this.childTableDefinitions = new TableDefinitionCollection(this.tableDefinition);
                return this.childTableDefinitions;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRecordCreateEventArgs"/> class.
        /// </summary>
        /// <param name="data">The underlying data.</param>
        public DataRecordCreateEventArgs(object data, TableDefinition tableDefinition)
        {
            this.data = data;
            this.tableDefinition = tableDefinition;
        }

        /// <summary>
        /// Returns the value of a passed field for the record currently managed by this provider.
        /// </summary>
        /// <param name="propertyName">The name of the field the value of which is requested.</param>
        /// <returns>The record field value of the passed field.</returns>
        public object GetPropertyValue(string propertyName)
        {
            if (this.Data != null && this.Data is DataRowView)
            {
                return ((DataRowView)this.data)[propertyName];
            }
            else if (this.Data != null && this.Data is DataRow)
            {
                return ((DataRow)this.data)[propertyName];
            }
            else if (this.Data != null && this.Data is XmlNode)
            {
                return ((XmlNode)this.Data)[propertyName].InnerText;
            }
            else if (this.Data != null && ListBindingHelper.IsPrimitiveType(this.Data.GetType()))
            {
                return this.Data;
            }
            else
                return this.tableDefinition.Properties[propertyName].GetValue(this.Data);

        }
    }
}
