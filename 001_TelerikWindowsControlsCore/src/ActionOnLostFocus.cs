namespace Telerik.Windows.Controls.Core
{
    /// <summary>
    /// Specifies what happens with an edit when the editor loses focus.
    /// </summary>
    public enum ActionOnLostFocus
    {
        /// <summary>
        /// The edit is cancelled.
        /// </summary>
        CancelEdit = 0,
        /// <summary>
        /// The edit is committed.
        /// </summary>
        CommitEdit = 1,
        /// <summary>
        /// Nothing is done.
        /// </summary>
        None = 2
    }
}
