/*
 * Shows the owning grid's group descriptions as a row of header cells and turns a header dropped
 * onto it into a grouping request. On Loaded it binds ItemsSource to the ancestor
 * GridViewDataControl's GroupDescriptions, rebinds whenever the parent GridViewItemsControl
 * reports a data source change, and registers itself with that parent. Each generated container
 * gets a header cell whose Field wraps the matching column, or a new column when none matches.
 * While the left button is held, mouse moves pick an insertion index and show only that item's
 * insertion point. Mouse up raises GroupingRequested with that index for the first header held by
 * the drag manager.
 */
using System;
using Telerik.Windows.Controls.Core.Data;
using System.Collections.Specialized;
using Telerik.Windows.Controls.Core;
using System.Windows;
using Telerik.Windows.Controls.UI.GridView;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a control for visualization and management of group headers in <see cref="RadGridView"/>.
    /// </summary>
	public class GridViewGroupPanel : ItemsControl
    {
        /// <summary>
        /// Written on each left-button mouse move and read on mouse up, so a drop with no move
        /// since the last drag reuses the old index.
        /// </summary>
        int insertionPointIndex = 0;
		/// <summary>
		/// Identifies the GroupingRequested routed event.
		/// </summary>
		public static readonly RoutedEvent GroupingRequestedEvent = EventManager.RegisterRoutedEvent("GroupingRequested", RoutingStrategy.Bubble, typeof(EventHandler<GroupingRequestedEventArgs>), typeof(GridViewGroupPanel));

		/// <summary>
		/// Occurs when the grid group panel requests grouping.
		/// </summary>
		public event EventHandler<GroupingRequestedEventArgs> GroupingRequested
		{
			add { this.AddHandler(GroupingRequestedEvent, value); }
			remove { this.RemoveHandler(GroupingRequestedEvent, value); }
		}
        
        internal GridViewHeaderCell selectedItem = null;

        /// <summary>
        /// Initializes the <see cref="GridViewGroupPanel" /> class.
        /// </summary>
        static GridViewGroupPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewGroupPanel), new FrameworkPropertyMetadata(typeof(GridViewGroupPanel)));
        }

		/// <summary>
		/// Two descriptions count as duplicates when their PropertyName strings match, whatever
		/// else differs.
		/// </summary>
		private bool GroupAlreadyAdded(string propertyName)
		{
			foreach (PropertyGroupDescription propertyGroupDescription in this.Items)
			{
				if (propertyGroupDescription.PropertyName == propertyName)
				{
					return true;
			}
		}

			return false;
		}

		/// <summary>
		/// Subscribes to the Loaded event and raises the Initialized event.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			// Binding waits for Loaded because it depends on GetVisualParent, which needs the
			// panel placed in the visual tree.
			this.Loaded += new RoutedEventHandler(GridViewGroupPanel_Loaded);
			base.OnInitialized(e);
		}

		private void GridViewGroupPanel_Loaded(object sender, RoutedEventArgs e)
		{
			this.TryBindToGroupDescriptions();
			GridViewItemsControl parent = this.GetVisualParent<GridViewItemsControl>();
			// Rebinding on this event makes the panel read GroupDescriptions again from the
			// current owner grid.
			parent.DataSourceChanged += new RoutedEventHandler(GridViewItemsControl_DataSourceChanged);
			this.SetConnectingLinesVisibility();
			// Registers this panel with the parent so the parent can reach it.
			parent.GridViewGroupPanel = this;
		}

		private void GridViewItemsControl_DataSourceChanged(object sender, RoutedEventArgs e)
		{
			this.TryBindToGroupDescriptions();
		}

		private void TryBindToGroupDescriptions()
		{
			GridViewDataControl ownerGrid = this.GetVisualParent<GridViewDataControl>();
			// Without a GridViewDataControl ancestor the current ItemsSource is left as it is.
			if (ownerGrid != null)
			{
				// reset the "Items" property otherwise the updating won't work because ItemsSource is bound to an ObservableCollection which will raise CollectionChanged each time
				this.ItemsSource = null;
				this.ItemsSource = ownerGrid.GroupDescriptions;
			}
		}

		/// <summary>
		/// Prepares the specified element to display the specified item.
		/// </summary>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			ContentPresenter newItem = (ContentPresenter)element;
			base.PrepareContainerForItemOverride(element, item);
			// Items must be RadGroupDescription, or this cast throws.
			SetColumnInfoToHeaderCell(newItem, (RadGroupDescription)item);
		}

		/// <summary>
		/// Invoked when the Items property changes.
		/// </summary>
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			this.SetConnectingLinesVisibility();
		}

		private void SetColumnInfoToHeaderCell(ContentPresenter newItem, RadGroupDescription item)
		{
			// The template must be applied before FindName can locate PART_HeaderCell inside the
			// content template.
			newItem.ApplyTemplate();
			GridViewHeaderCell headerCell = (GridViewHeaderCell)newItem.ContentTemplate.FindName("PART_HeaderCell", newItem);

			headerCell.Placement = GridViewHeaderCellPlacement.GridViewGroupPanel;

			string propertyName = item.PropertyName;
			// A new column is used when no visible column has this UniqueName, so the cell still
			// gets a Field and header text.
			GridViewDataColumn gridViewDataColumn = this.GetGridViewColumn(propertyName) ?? new GridViewDataColumn();
			// assign UniqueName because it is assigned only to visible columns
			gridViewDataColumn.UniqueName = propertyName;
			Field field = new Field(null, gridViewDataColumn);
			headerCell.Field = field;
			headerCell.SetHeaderText();
		}

		private GridViewDataColumn GetGridViewColumn(string uniqueName)
		{
			GridViewDataControl owner = this.GetVisualParent<GridViewDataControl>();
			if (owner == null)
				return null;

			// Only GridViewDataColumn descriptors are compared, and the first one whose UniqueName
			// matches wins.
			foreach (IFieldDescriptor columnDescription in owner.FieldDescriptors)
			{
				GridViewDataColumn column = columnDescription as GridViewDataColumn;
				if (column == null)
					continue;

				if (column.UniqueName == uniqueName)
					return column;
			}

			return null;
		}

		private void SetConnectingLinesVisibility()
		{
			if (this.Items.Count == 0)
				return;

			for (int rowItemIndex = 0; rowItemIndex < this.Items.Count; rowItemIndex++)
			{
				// Containers that are not generated yet come back null and are skipped.
				// OnItemsChanged and Loaded call this method again.
				ContentPresenter contentPresenter = (ContentPresenter)this.ItemContainerGenerator.ContainerFromIndex(rowItemIndex);
				if (contentPresenter == null)
				{
					continue;
				}

				contentPresenter.ApplyTemplate();
				UIElement partConnectingLine = (UIElement)contentPresenter.ContentTemplate.FindName("PART_ConnectingLine", contentPresenter);
				Visibility connectingLineVisibility;
				// The first header has no header before it to connect to, so its line is hidden
				// but still keeps its layout space.
				if (rowItemIndex == 0)
				{
					connectingLineVisibility = Visibility.Hidden;
				}
				else
				{
					connectingLineVisibility = Visibility.Visible;
				}
				if (partConnectingLine != null)
				{
					partConnectingLine.Visibility = connectingLineVisibility;
				}
			}
        }

		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);

            GridViewItemsControl parentGrid = this.GetVisualParent<GridViewItemsControl>();
            // Only the first selected header is used. The selection is cleared after raising the
            // event, so a later mouse up does nothing until a new drag fills it.
            if(parentGrid.DragDropManager.SelectedItems.Count > 0)
            {
                GridViewHeaderCell cell = parentGrid.DragDropManager.SelectedItems[0];
                
                GroupingRequestedEventArgs args = new GroupingRequestedEventArgs(cell.Field.FieldDescriptor.UniqueName);
                args.Action = GroupingEventAction.Place;
                args.DragIsFromGridViewHeader = true;
                args.RoutedEvent = GroupingRequestedEvent;
                // The index may equal Items.Count, which means append after the last group.
                args.InsertionIndex = this.insertionPointIndex;
				
                this.RaiseEvent(args);
                parentGrid.DragDropManager.SelectedItems.Clear();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Only drags with the left button update the marker. Plain hovering leaves the index
            // unchanged.
            if (e.LeftButton == MouseButtonState.Pressed)
                 this.ToggleInsertionPointVisibility(e.GetPosition(this).X);

            base.OnMouseMove(e);
        }

        private void ToggleInsertionPointVisibility(double horizontalMousePosition)
        {
            this.insertionPointIndex = this.GetInsertionPointIndex(horizontalMousePosition);

            // An index equal to Items.Count matches no item, so every insertion point is
            // collapsed.
            for (int i = 0; i < this.Items.Count; i++)
            {
                if (insertionPointIndex == i)
                    this.SetInsertionPointVisibility(i, Visibility.Visible);
                else
                    this.SetInsertionPointVisibility(i, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Counts the item midpoints that lie left of the mouse. With midpoints at 40 and 120, X =
        /// 80 gives 1 and X = 150 gives 2.
        /// </summary>
        private int GetInsertionPointIndex(double horizontalMousePosition)
        {
            int index = 0;

            for(int i = 0; i < this.Items.Count; i++)
            {
                if (horizontalMousePosition > this.GetItemBisectionLine(i))
                    index++;
            }

            return index;
        }

        private double GetItemBisectionLine(int itemIndex)
        {
            ContentPresenter contentPresenter = (ContentPresenter)this.ItemContainerGenerator.ContainerFromIndex(itemIndex);
            Vector offSet = VisualTreeHelper.GetOffset(contentPresenter);
            // The midpoint is half the container's width plus its offset within its visual parent.
            // For example, an offset of 100 and a width of 60 give 130.
            return contentPresenter.ActualWidth / 2 + offSet.X;
        }

        private void SetInsertionPointVisibility(int itemIndex, Visibility visibility)
        {
            ContentPresenter contentPresenter = (ContentPresenter)this.ItemContainerGenerator.ContainerFromIndex(itemIndex);           
            UIElement insertionPoint = contentPresenter.ContentTemplate.FindName("PART_InsertionPoint", contentPresenter) as UIElement;

            if (insertionPoint != null)
                insertionPoint.Visibility = visibility;
        }
    }
}
