namespace Telerik.Windows.Controls.Core.Data
{
    /// <summary>
    /// Defines possible actions thata can invoke OnDataSourceChanged in <see cref="DataSourceAdapter"/>
    /// </summary>
    public enum DataSourceChangedAction
    {
        /// <summary>
        /// New <see cref="DataSourceAdapter.DataSource"/> is set.
        /// </summary>
        Set,
        /// <summary>
        /// Existing <see cref="DataSourceAdapter.DataSource"/> is unset.
        /// </summary>
        Unset,
        /// <summary>
        /// Automatic fields creation is finished.
        /// </summary>
        FieldsCreated
    }
}
