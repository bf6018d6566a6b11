/*
 * A header cell control that shows a column's caption and mirrors its sorting state. During
 * initialization it takes its HeaderText from the field descriptor and falls back to the
 * descriptor's UniqueName. A mouse-down records the cell as the selected item of an enclosing
 * GridViewGroupPanel. A mouse-up raises a bubbling routed event that ancestors can handle as a
 * click. The header row calls BindSortingStateToColumnSortingState so that the cell's SortingState
 * follows its GridViewColumn.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    public class GridViewHeaderCell : GridViewCellBase
    {
        /// <summary>
        /// Identifies the <see cref="Placement"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty =
                DependencyProperty.Register("Placement", typeof(GridViewHeaderCellPlacement), typeof(GridViewHeaderCell), new UIPropertyMetadata(GridViewHeaderCellPlacement.HeaderRow));

        /// <summary>
        /// Identifies the mouse up routed event
        /// </summary>
        public static readonly RoutedEvent LeftMouseUponHeaderCellEvent =
            EventManager.RegisterRoutedEvent("MouseUpOnHeaderCellEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridViewHeaderCell));

        /// <summary>
        /// Identifies the ColumnsReordering routed event
        /// </summary>
        public static readonly RoutedEvent ColumnsReorderingEvent =
            EventManager.RegisterRoutedEvent("ColumnsReordering", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridViewHeaderCell));

        /// <summary>
        /// Identifies the SortingState dependency property
        /// </summary>
        public static readonly DependencyProperty SortingStateProperty =
                DependencyProperty.Register("SortingState", typeof(SortingState), typeof(GridViewHeaderCell), new UIPropertyMetadata(SortingState.None));


        /// <summary>
        /// Identifies the HeaderText dependency property
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
                DependencyProperty.Register("HeaderText", typeof(string), typeof(GridViewHeaderCell), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the placement of the header cell
        /// </summary>
        public GridViewHeaderCellPlacement Placement
        {
            get { return (GridViewHeaderCellPlacement)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Text
        /// </summary>
        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        /// <summary>
        /// The header text is resolved before base initialization, so Initialized handlers raised
        /// by the base already see it.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            SetHeaderText();
            base.OnInitialized(e);
        }

        /// <summary>
        /// Does nothing when the cell has no Field, so HeaderText keeps its current value, which is
        /// null by default. Example: a descriptor with HeaderText "" and UniqueName "Price" gives
        /// "Price", while HeaderText "Unit price" is used as it is.
        /// </summary>
        internal void SetHeaderText()
        {
            if (Field == null)
                return;

	        // Assumes that FieldDescriptor is not null whenever Field is set.
	        if (string.IsNullOrEmpty(Field.FieldDescriptor.HeaderText))
                HeaderText = Field.FieldDescriptor.UniqueName;
            else
                HeaderText = Field.FieldDescriptor.HeaderText;
        }

        /// <summary>
        /// Gets or sets the sorting state
        /// </summary>
        public SortingState SortingState
        {
            get { return (SortingState)GetValue(SortingStateProperty); }
            set { SetValue(SortingStateProperty, value); }
        }

        /// <summary>
        /// Occurs on mouse up (used to figure out a click)
        /// </summary>
        public event RoutedEventHandler LeftMouseUponHeaderCell
        {
            add { AddHandler(LeftMouseUponHeaderCellEvent, value); }
            remove { RemoveHandler(LeftMouseUponHeaderCellEvent, value); }
        }

        /// <summary>
        /// Initializes static members of the <see cref="GridViewHeaderCell"/> class.
        /// </summary>
        static GridViewHeaderCell()
        {
            // Makes the theme look up its default style by the GridViewHeaderCell type instead of
            // the base cell type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewHeaderCell), new FrameworkPropertyMetadata(typeof(GridViewHeaderCell)));
        }

        private static UIElement GetDragScope(UIElement element)
        {
            // Returns the nearest visual ancestor that is a GridViewItemsControl.
            return element.GetVisualParent<GridViewItemsControl>();
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {   
            // This applies only when the cell sits inside a GridViewGroupPanel, where it becomes
            // that panel's selectedItem.
            GridViewGroupPanel groupPanel = this.GetVisualParent<GridViewGroupPanel>();
            if (groupPanel != null)
                groupPanel.selectedItem = this;
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Raised on every mouse-up over the cell, whatever the button, with this cell as the
            // source, and before the base handling runs.
            RoutedEventArgs args = new RoutedEventArgs(LeftMouseUponHeaderCellEvent, this);
            this.RaiseEvent(args);

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Without a Field, the DataContext must be a PropertyGroupDescription. Any other type
        /// fails the cast, and a null DataContext throws when PropertyName is read.
        /// </summary>
        private string GetUniqueName()
        {
            if (Field != null)
                return Field.FieldDescriptor.UniqueName;
            else return ((PropertyGroupDescription)this.DataContext).PropertyName;
        }

        /// <summary>
        /// Only GridViewColumn descriptors are bound, and item must then be a GridViewHeaderCell,
        /// because the as cast yields null for other cells and SetBinding would throw. The header
        /// row passes TwoWay, so setting the cell's SortingState also changes the column's.
        /// </summary>
        internal static void BindSortingStateToColumnSortingState(IFieldDescriptor fieldDescriptor, GridViewCellBase item, BindingMode bindingMode)
        {
            if (fieldDescriptor is GridViewColumn)
            {
                (item as GridViewHeaderCell).SetBinding(GridViewHeaderCell.SortingStateProperty, DependencyPropertyExtensions.CreateBindingObject(GridViewColumn.SortingStateProperty, bindingMode, (fieldDescriptor as GridViewColumn)));
            }
        }
    }
}
