namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Defines a set of constants that specify how the date picker's humanized date should be displayed.
    /// </summary> 
    public enum NamesFormat
    {
        /// <summary>
        /// The short name format of the day or month.
        /// </summary> 
        Abbreviated,
        /// <summary>
        /// The full name format of the day or month.
        /// </summary> 
        FullName,
        /// <summary>
        /// The shortest name format of the day or month.
        /// </summary> 
        Shortest,
    }
}
