namespace Telerik.Windows.Controls.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Represents a splitter which is used to resize the columns.
    /// </summary>
    public class GridViewHeaderSplitter : Thumb
    {
        /// <summary>
        /// Gets or sets an underlying GridViewDataColumn.
        /// </summary>
        public GridViewDataColumn DataColumn { get; set; }

        /// <summary>
        /// Initializes static members of the <see cref="GridViewHeaderSplitter"/> class.
        /// </summary>
        static GridViewHeaderSplitter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewHeaderSplitter), new FrameworkPropertyMetadata(typeof(GridViewHeaderSplitter)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewHeaderSplitter"/> class.
        /// </summary>
        public GridViewHeaderSplitter()
        {
            this.MouseDoubleClick += new MouseButtonEventHandler(this.GridViewHeaderSplitter_MouseDoubleClick);
            DragDelta += new DragDeltaEventHandler(this.GridViewHeaderSplitter_DragDelta);

            if (double.IsNaN(this.Width)) this.Width = 5;
            this.HorizontalAlignment = HorizontalAlignment.Right;
            this.Margin = new Thickness(0, 0, -this.Width / 2, 0);
            this.Cursor = Cursors.SizeWE;
        }

        private void GridViewHeaderSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.DataColumn.ResizeColumnWidth(e.HorizontalChange, true);
        }

        private void GridViewHeaderSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.DataColumn.PerformAutoFit();
        }
    }
}
