namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Specifies the level at which validation is performed.
    /// </summary>
    public enum ValidationMode
    {
        /// <summary>
        /// Validation is performed per cell.
        /// </summary>
        Cell = 0,
        /// <summary>
        /// Validation is performed per row.
        /// </summary>
        Row = 1
    }
}
