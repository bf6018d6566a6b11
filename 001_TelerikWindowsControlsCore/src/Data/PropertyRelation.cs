namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Generates a child Table as a result of inner data-join calculations.
    /// </summary>
    public class PropertyRelation : RelationBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the Parent's property to be linked for this relation.
        /// </summary>
        public string ParentPropertyName { get; set; }

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the PropertyRelation class.
        /// </summary>
        /// <param name="parentPropertyName">The name of the Parent's property to be linked for this relation.</param>
        public PropertyRelation(string parentPropertyName)
        {
            this.ParentPropertyName = parentPropertyName;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Exposes the child record source.
        /// </summary>
        /// <param name="recordManager">The current RecordManager instance.</param>
        /// <returns>The value of the parent's property, or the table's data source when there is no master record.</returns>
        public override object GetDataSource(RecordManager recordManager)
        {
            if (recordManager.MasterRecord != null)
            {
                return ObjectDataBinder.GetValue(recordManager.MasterRecord, this.ParentPropertyName);
            }
            return recordManager.TableDefinition.DataSource;
        }

        #endregion
    }
}
