namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Represents a record containing user data.
    /// </summary>
    public class DataRecord : Record, IDataRecord
    {
        private object data;

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>The data.</value>
        public object Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the data source.
        /// </summary>
        /// <value>
        /// The index of the data source.
        /// </value>
        public int DataSourceIndex { get; set; }

        /// <summary>
        /// Gets or sets the index of the group.
        /// </summary>
        /// <value>The index of the group.</value>
        public int GroupIndex { get; set; }

        internal override object GetDataElement()
        {
            return this.Data;
        }
    }
}
