/*
 * Moves a grid header cell by mouse drag to reorder columns. SelectGridViewHeaderCellToDrag must
 * run first, on press: it records the header cell under the pointer, that cell's index in the
 * header row, and captures the mouse. SetDragAdorner, on each move, creates the drag adorner once
 * and then keeps it at the pointer. DragDropGridViewHeaderCell, on release, removes the adorner,
 * frees the mouse and reorders columns when the drop lands on a different header cell. The three
 * share originalSender, dragIsStarted, draggedCellIndex and selectedItems; while originalSender is
 * null, moves and drops do nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.Core;

namespace Telerik.Windows.Controls.UI
{
    public class DragDropManager
    {
        /// <summary>
        /// Set on press and cleared once the adorner exists or on drop, so the adorner is created
        /// at most once per press.
        /// </summary>
        private bool dragIsStarted;
        private DragAdorner dragAdorner;
        private GridViewItemsControl itemsControl;
        private DependencyObject originalSender;
        /// <summary>
        /// Index into the header row's Items, or -1 when the press was not inside any header cell.
        /// </summary>
        private int draggedCellIndex = -1;
        /// <summary>
        /// Holds just the dragged cell; a drop clears it unless the drop lands on the group panel.
        /// </summary>
        private List<GridViewHeaderCell> selectedItems = new List<GridViewHeaderCell>();

        public DragDropManager(GridViewItemsControl control)
        {
            this.itemsControl = control;
        }

        internal DragAdorner DragAdorner
        {
            get { return this.dragAdorner; }
        }

        internal List<GridViewHeaderCell> SelectedItems
        {
            get { return this.selectedItems; }
        }

        public void SetDragAdorner(MouseEventArgs args)
        {
            this.SetDragAdorner(args, MouseButtonState.Pressed);
        }

        /// <summary>
        /// The public overload passes Pressed. The adorner is created only on the first move after
        /// a press, and only if there is a cell to show; every later move only repositions it.
        /// </summary>
        internal void SetDragAdorner(MouseEventArgs args, MouseButtonState mouseButtonState)
        {
            // The group panel's selected cell takes precedence over the first dragged cell.
            var selectedCell = this.SelectedHeaderCell();

            if (this.originalSender != null)
            {
                if (args.LeftButton == mouseButtonState && this.dragIsStarted)
                {
                    if (this.selectedItems.Count > 0 || selectedCell != null)
                    {
                        this.CreateDragAdorner();
                        this.dragIsStarted = false;
                    }
                }

                this.UpdateAdornerPosition(args);
                args.Handled = true;
            }
        }

        public void SelectGridViewHeaderCellToDrag(RoutedEventArgs args)
        {
            // Accepts the header cell itself or walks up to its visual parent cell; any other
            // source gives null and ends the drag.
            this.originalSender = GetHeaderCell(args.OriginalSource);

            if (this.originalSender != null)
            {
                this.dragIsStarted = true;
                // MouseEventArgs.GetPosition is passed as the delegate, so each cell is hit-tested
                // in its own coordinates.
                this.draggedCellIndex = GetCurrentIndex(this.itemsControl, ((args as MouseEventArgs).GetPosition));

                // SubTree capture keeps move and release events coming to the items control even
                // when the pointer leaves it, so the drop is always seen.
                Mouse.Capture(this.itemsControl, CaptureMode.SubTree);

                if (this.draggedCellIndex > -1)
                {
                    // Header row items are cast to GridViewHeaderCell.
                    GridViewHeaderCell draggedCell = (GridViewHeaderCell)this.itemsControl.GetHeaderRow().Items[this.draggedCellIndex];
                    if (draggedCell != null)
                    {
                        this.selectedItems.Clear();
                        this.selectedItems.Add(draggedCell);
                        args.Handled = true;
                    }
                }
            }
        }

        private static GridViewHeaderCell GetHeaderCell(object originalEventSource)
        {
            if (originalEventSource is GridViewHeaderCell)
                return (GridViewHeaderCell)originalEventSource;
            else if (originalEventSource is DependencyObject)
                return ((DependencyObject)originalEventSource).GetVisualParent<GridViewHeaderCell>();
            else
                return null;
        }

        public void DragDropGridViewHeaderCell(RoutedEventArgs args)
        {
            if (this.originalSender != null)
            {
                this.dragIsStarted = false;

                // The adorner is dropped and dragIsStarted is cleared, so a stray move after
                // release cannot recreate it.
                this.RemoveDragAdorner();
                this.dragAdorner = null;

                Mouse.Capture(null);

                // Only button events give a drop position; any other event just clears the
                // selection.
                if (args is MouseButtonEventArgs)
                {
                    var draggingDestinationIndex = GetCurrentIndex(this.itemsControl, ((MouseButtonEventArgs)args).GetPosition);

                    if (draggingDestinationIndex < 0 || draggingDestinationIndex == this.draggedCellIndex)
                    {
                        // A click, or a drop outside the header row: only a drop on the group panel leaves the cell for the panel to take.
                        if (this.itemsControl.GridViewGroupPanel == null || !IsMouseOverTarget(this.itemsControl.GridViewGroupPanel, ((MouseButtonEventArgs)args).GetPosition))
                            this.selectedItems.Clear();
                        this.originalSender = null;
                        return;
                    }

                    // The destination is already known to be non-negative here; this check covers
                    // a press that began outside every cell.
                    if (this.draggedCellIndex != -1 && draggingDestinationIndex != -1)
                    {
                        // Header cells exist only for visible columns, so each cell is mapped to
                        // its column's index among all columns, hidden ones included.
                        var headerCells = this.itemsControl.GetHeaderRow().Items;
                        var columns = this.itemsControl.RecordManager.FieldDescriptors;
                        // Example: columns A, B (hidden), C, D give header cells A, C, D; dragging
                        // cell 0 onto cell 2 calls ReorderColumns(0, 3).
                        this.itemsControl.ReorderColumns(columns.IndexOf(headerCells[this.draggedCellIndex].Field.FieldDescriptor), columns.IndexOf(headerCells[draggingDestinationIndex].Field.FieldDescriptor));
                    }
                }

                this.selectedItems.Clear();

                args.Handled = true;
            }

            // Reset even when no drag was tracked, so nothing follows until the next press.
            this.originalSender = null;
        }

        /// <summary>
        /// Re-adds the existing adorner, for example after RemoveDragAdorner; it never creates one.
        /// </summary>
        public void AddDragAdorner()
        {
            if (this.dragAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.itemsControl);
                layer.Add(this.dragAdorner);
            }
        }

        public void RemoveDragAdorner()
        {
            if (this.dragAdorner != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.itemsControl);
                layer.Remove(this.dragAdorner);
            }
        }

        /// <summary>
        /// Matches the signature of MouseEventArgs.GetPosition, so both move and button events can
        /// supply positions.
        /// </summary>
        internal delegate Point GetPositionDelegate(IInputElement element);

        /// <summary>
        /// Scans the cells in order and returns the first one whose bounds hold the pointer;
        /// returns -1 when there is no header row or no cell is hit.
        /// </summary>
        private static int GetCurrentIndex(GridViewItemsControl control, GetPositionDelegate getPosition)
        {
            int draggingDestinationIndex = -1;
            var headerRow = control.GetHeaderRow();
            if (headerRow != null)
            {
                for (int i = 0; i < headerRow.Items.Count; i++)
                {
                    GridViewHeaderCell cell = (GridViewHeaderCell)headerRow.Items[i];
                    if (IsMouseOverTarget(cell, getPosition))
                    {
                        draggingDestinationIndex = i;
                        break;
                    }
                }
            }

            return draggingDestinationIndex;
        }

        /// <summary>
        /// Returns the group panel's selected cell, else the first dragged cell, else null.
        /// </summary>
        private GridViewHeaderCell SelectedHeaderCell()
        {
            GridViewHeaderCell selectedCell = null;

            if (this.itemsControl.groupHeaderPanel != null)
                selectedCell = this.itemsControl.groupHeaderPanel.selectedItem;

            if (selectedCell == null && this.selectedItems.Count > 0)
                selectedCell = this.selectedItems[0];

            return selectedCell;
        }

        internal static bool IsMouseOverTarget(Visual target, GetPositionDelegate getPosition)
        {
            // Descendant bounds and the pointer are both taken relative to the target, so they
            // share one coordinate space.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
            Point mousePos = getPosition((IInputElement)target);
            return bounds.Contains(mousePos);
        }

        private void CreateDragAdorner()
        {

            GridViewHeaderCell selectedCell = this.SelectedHeaderCell();

            // Builds the adorner from the chosen cell and places it on the items control's adorner
            // layer.
            this.dragAdorner = new DragAdorner(this.itemsControl, selectedCell, true, 0.5);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this.itemsControl);
            layer.Add(this.dragAdorner);
        }

        private void UpdateAdornerPosition(MouseEventArgs args)
        {
            if (this.dragAdorner != null)
            {
                // Offsets are the pointer position relative to the items control.
                Point position = args.GetPosition(this.itemsControl);
                this.dragAdorner.LeftOffset = position.X;
                this.dragAdorner.TopOffset = position.Y;
            }
        }
    }
}
