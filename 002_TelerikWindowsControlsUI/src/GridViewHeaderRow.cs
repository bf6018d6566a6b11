/*
 * The grid's header row creates a header cell for each field plus indent cells. It binds each
 * cell's width, style and sorting state to its column, and it adds a resize splitter in each
 * cell's grid column. Horizontal scrolling is done by translation rather than by scrolling.
 * SetHorizontalScrollOffset stores the offset in a HorizontalScroller, which invalidates arrange,
 * and ArrangeOverride then moves the content of PART_PartialScrollContainer by the negative
 * offset. The row is neither selectable nor a tab stop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.UI.GridView.Rows;
using System.Windows.Media;
using System.Windows.Data;

namespace Telerik.Windows.Controls.UI
{
    [TemplatePart(Name = "PART_DataCellsPresenter", Type = typeof(DataCellsPresenter))]
    [TemplatePart(Name = "PART_NavigationPresenter", Type = typeof(NavigationPresenter))]
    public class GridViewHeaderRow : GridViewRowItem, IHorizontallyScrollable
    {
        /// <summary>
        /// The last indent passed to AlignToExpanderRows, applied as an X translation.
        /// </summary>
        private double expanderIndent;
        /// <summary>
        /// This row is the scroller's owner, so any offset change triggers this row's
        /// ArrangeOverride.
        /// </summary>
        private HorizontalScroller horizontalScroller;

        public GridViewHeaderRow()
            : base()
        {
            this.horizontalScroller = new HorizontalScroller(this); 
        }

        /// <summary>
        /// Initializes static members of the <see cref="GridViewHeaderRow"/> class.
        /// </summary>
        static GridViewHeaderRow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewHeaderRow), new FrameworkPropertyMetadata(typeof(GridViewHeaderRow)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            this.IsTabStop = false;
            this.Loaded += new RoutedEventHandler(GridViewHeaderRow_Loaded);
            base.OnInitialized(e);
        }

        private void GridViewHeaderRow_Loaded(object sender, RoutedEventArgs e)
        {
            // Requires the template to contain a ScrollViewer named PART_PartialScrollContainer.
            // If it is missing, the += below throws on null.
            ScrollViewer headerScroller = (ScrollViewer)this.GetChildByName("PART_PartialScrollContainer");
            headerScroller.RequestBringIntoView += new RequestBringIntoViewEventHandler(headerScroller_RequestBringIntoView);
        }

        /// <summary>
        /// Cancels bring-into-view scrolling by resetting the container to its start and marking
        /// the request handled, so outer scroll viewers ignore it. The horizontal position comes
        /// only from the render transform.
        /// </summary>
        private void headerScroller_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {  
            ((ScrollViewer)sender).ScrollToHome();
            e.Handled = true;
        }   

        protected internal override GridViewCellBase CreateItem()
        {
            return new GridViewHeaderCell() { Placement = GridViewHeaderCellPlacement.HeaderRow };
        }

        public override System.Windows.Controls.ContentControl CreateIndentItem()
        {
            return new GridViewHeaderIndentCell(); 
        }

        protected override bool IsSelectable()
        {
            return false;
        }

        protected internal override void RowItemCreated(GridViewCellBase item, IFieldDescriptor fieldDescriptor, ColumnDefinition columnDefinition, Grid rowGrid, int index)
        {
            // Header cells take HeaderCellStyle and a two-way sort binding, so clicking to sort
            // changes the column's state.
            GridViewColumn.BindCellPropertiesToColumn(item, fieldDescriptor, columnDefinition, this.ParentGrid, GridViewColumn.HeaderCellStyleProperty);
            GridViewHeaderCell.BindSortingStateToColumnSortingState(fieldDescriptor, item, BindingMode.TwoWay);
            columnDefinition.ToolTip = new ToolTip();
            // The cast requires a GridViewDataColumn descriptor, and any other non-null descriptor
            // type throws here.
            AddGridSplitter(rowGrid, index, (GridViewDataColumn)fieldDescriptor);
        }

        protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
        {
            // The full arrangeBounds is returned whatever the base returns. Before the template
            // supplies the container, no transform is applied.
            base.ArrangeOverride(arrangeBounds);

            ScrollViewer partialContainer = (ScrollViewer)this.GetChildByName("PART_PartialScrollContainer");

            if (partialContainer == null)
                return arrangeBounds;

            // Example: an offset of 150 sets the content's TranslateTransform X to -150, so the
            // headers move left in step with the scrolled rows.
            HorizontalScroller.ConfigureHorizontalOffsetRenderTransform((UIElement)partialContainer.Content, -horizontalScroller.HorizontalScrollOffset);
            return arrangeBounds;
        }

        private static void AddGridSplitter(Grid grid, int index, GridViewDataColumn dataColumn)
        {
            GridViewHeaderSplitter splitter = new GridViewHeaderSplitter();
            splitter.VerticalAlignment = VerticalAlignment.Stretch;
            splitter.SetValue(Grid.ColumnProperty, index);
            splitter.IsTabStop = false;
            splitter.DataColumn = dataColumn;
            // A ZIndex of 1000 keeps the splitter above the header cell that shares its grid
            // column.
            splitter.SetValue(Canvas.ZIndexProperty, 1000);
            grid.Children.Add(splitter);
        }

        internal void AlignToExpanderRows(double indent)
        {
            this.expanderIndent = indent;

            ScrollViewer partialContainer = (ScrollViewer)this.GetChildByName("PART_PartialScrollContainer");
            // This replaces the container's own RenderTransform, while scrolling translates its
            // Content, so the indent and the scroll offset add up. It throws if the container is
            // not found.
            partialContainer.RenderTransform = new TranslateTransform(expanderIndent, 0);
        }

        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            // Part of IHorizontallyScrollable. The new offset takes effect at the next arrange.
            this.horizontalScroller.SetHorizontalScrollOffset(newHorizontalOffset);
        }
    }
}
