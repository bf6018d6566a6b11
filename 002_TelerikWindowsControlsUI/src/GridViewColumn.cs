/*
 * Describes one grid column as a DependencyObject whose dependency properties hold the header
 * text, width, sorting state, cell styles, alignment, background and vertical gridline settings.
 * Row code calls BindCellPropertiesToColumn as each cell is created. That call ties the cell's
 * grid ColumnDefinition width to the column's Width, and it gives the column's style to any cell
 * that has none. Subclasses override CreateField to build their own cell control. They also
 * override Clone and pass a fresh instance of their own type to the protected Clone, which copies
 * the shared state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a column definition in the GridViewControl
    /// </summary>
    public class GridViewColumn : DependencyObject, IFieldDescriptor, System.ICloneable
    {
        /// <summary>
        /// Identifies the HeaderCellStyle dependency property
        /// </summary>
        public static readonly DependencyProperty HeaderCellStyleProperty =
                    DependencyProperty.Register("HeaderCellStyle", typeof(Style), typeof(GridViewColumn), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the CellStyle dependency property
        /// </summary>
        public static readonly DependencyProperty CellStyleProperty =
                    DependencyProperty.Register("CellStyle", typeof(Style), typeof(GridViewColumn), new UIPropertyMetadata(null));

        /// <summary>
        /// Identifies the Width dependency property
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
                    DependencyProperty.Register("Width", typeof(GridLength), typeof(GridViewColumn), new UIPropertyMetadata(new GridLength(100)));

        /// <summary>
        /// Identifies the SortingState dependency property
        /// </summary>
        public static readonly DependencyProperty SortingStateProperty =
                    DependencyProperty.Register("SortingState", typeof(SortingState), typeof(GridViewColumn), new UIPropertyMetadata(SortingState.None));

        /// <summary>
        /// Defaults to false, and Clone copies it along with SortingState, Width and HeaderText.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
                    DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewColumn), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Identifies the TextAlignment dependency property
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty =
                    DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(GridViewColumn), new UIPropertyMetadata(TextAlignment.Left));

        /// <summary>
        /// Defaults to an empty string, which GridViewHeaderCell.SetHeaderText treats as absent, so
        /// the header then shows the descriptor's UniqueName.
        /// </summary>
        public static readonly DependencyProperty HeaderTextProperty =
                    DependencyProperty.Register("HeaderText", typeof(string), typeof(GridViewColumn), new UIPropertyMetadata(""));

        public static readonly DependencyProperty BackgroundProperty =
                    DependencyProperty.Register("Background", typeof(Brush), typeof(GridViewColumn), new UIPropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty VerticalGridlinesBrushProperty =
                    DependencyProperty.Register("VerticalGridlinesBrush", typeof(Brush), typeof(GridViewColumn), new UIPropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Defaults to 1. No validation callback is registered, so negative or NaN values are
        /// stored as given.
        /// </summary>
        public static readonly DependencyProperty VerticalGridlinesThicknessProperty =
                    DependencyProperty.Register("VerticalGridlinesThickness", typeof(double), typeof(GridViewColumn), new UIPropertyMetadata((double)1));

        public static readonly DependencyProperty VerticalGridLinesVisibilityProperty =
                    DependencyProperty.Register("VerticalGridLinesVisibility", typeof(Visibility), typeof(GridViewColumn), new UIPropertyMetadata(Visibility.Visible));
        
        /// <summary>
        /// Gets or sets the HeaderCellStyle value
        /// </summary>
        public Style HeaderCellStyle
        {
            get { return (Style)GetValue(HeaderCellStyleProperty); }
            set { SetValue(HeaderCellStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the CellStyle value
        /// </summary>
        public Style CellStyle
        {
            get { return (Style)GetValue(CellStyleProperty); }
            set { SetValue(CellStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Width value
        /// </summary>
        public GridLength Width
        {
            get { return (GridLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SortingState value
        /// </summary>
        public SortingState SortingState
        {
            get { return (SortingState)GetValue(SortingStateProperty); }
            set { SetValue(SortingStateProperty, value); }
        }


        /// <summary>
        /// Gets or sets the TextAlignment value
        /// </summary>
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// The caller chooses which style property the cell inherits, so one method serves
        /// different row types; the header row passes HeaderCellStyleProperty. The width is cleared
        /// first, so a ColumnDefinition that is bound again never keeps a binding from a previous
        /// column.
        /// </summary>
        internal static void BindCellPropertiesToColumn(GridViewCellBase item, IFieldDescriptor fieldDescriptor, FrameworkContentElement columnDefinition, GridViewItemsControl parentItemsControl, DependencyProperty itemStyleProperty)
        {
            //Cleanup first
            columnDefinition.ClearValue(ColumnDefinition.WidthProperty);
            // Descriptors that are not GridViewColumn instances leave the width cleared, so the
            // ColumnDefinition falls back to its own default, and the cell's style stays as it is.
            GridViewColumn gridViewColumn = GetGridViewColumn(fieldDescriptor);
            if (gridViewColumn != null)
            {
                BindCellWidthToColumnWidth(columnDefinition, parentItemsControl, gridViewColumn);
                InheritItemStyleFromColumn(item, gridViewColumn, itemStyleProperty);
            }
        }

        private static void InheritItemStyleFromColumn(GridViewCellBase item, GridViewColumn gridViewColumn, DependencyProperty itemStyleProperty)
        {
            // A style already set on the cell wins, because the column's style is only a fallback.
            // A null style on the column leaves the cell unchanged.
            if (item.Style == null && ((Style)gridViewColumn.GetValue(itemStyleProperty)) != null)
                item.Style = (Style)gridViewColumn.GetValue(itemStyleProperty);
        }

        /// <summary>
        /// The binding is OneWay, so changing the column's Width updates the grid column through
        /// the parent's ColumnWidthConverter. Nothing done to the ColumnDefinition writes back to
        /// the column's Width.
        /// </summary>
        private static void BindCellWidthToColumnWidth(FrameworkContentElement columnDefinition, GridViewItemsControl parentItemsControl, GridViewColumn gridViewColumn)
        {
            columnDefinition.ClearValue(ColumnDefinition.WidthProperty);
            Binding bind = new Binding();
            bind.Path = new PropertyPath(GridViewColumn.WidthProperty);
            bind.Mode = BindingMode.OneWay;
            bind.Source = gridViewColumn;
            bind.Converter = parentItemsControl.ColumnWidthConverter;
            columnDefinition.SetBinding(ColumnDefinition.WidthProperty, bind);
        }

        /// <summary>
        /// Returns the descriptor cast to GridViewColumn. Any other implementation gives null, and
        /// so does a null argument, because the is test fails on null.
        /// </summary>
        public static GridViewColumn GetGridViewColumn(IFieldDescriptor fieldDescriptor)
        {
            if (fieldDescriptor is GridViewColumn)
                return (fieldDescriptor as GridViewColumn);

            return null;
        }

        /// <summary>
        /// Gets or sets the background brush
        /// </summary>
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush of the vertical gridlines
        /// </summary>
        public Brush VerticalGridlinesBrush
        {
            get { return (Brush)GetValue(VerticalGridlinesBrushProperty); }
            set { SetValue(VerticalGridlinesBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the thickness of the vertical gridlines
        /// </summary>
        public double VerticalGridlinesThickness
        {
            get { return (double)GetValue(VerticalGridlinesThicknessProperty); }
            set { SetValue(VerticalGridlinesThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility of the vertical gridlines
        /// </summary>
        public Visibility VerticalGridLinesVisibility
        {
            get { return (Visibility)GetValue(VerticalGridLinesVisibilityProperty); }
            set { SetValue(VerticalGridLinesVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the text displayed on the header
        /// </summary>
        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Creates the field control for this column
        /// </summary>
        /// <returns>The result control</returns>
        public virtual ContentControl CreateField()
        {
            // The base column builds no field control and returns null. GridViewNavigatorColumn
            // overrides this to return a navigator cell.
            return null;
        }

        #region ICloneable Members
       
        /// <summary>
        /// Each subclass overrides this to pass a new instance of its own type, so the copy keeps
        /// the subclass's type and CreateField behaviour.
        /// </summary>
        public virtual object Clone()
        {
            return this.Clone(new GridViewColumn());
        }

        #endregion
        
        /// <summary>
        /// The pixel size of one star unit, set from outside this class. Clone does not copy it, so
        /// a copy starts at 0.
        /// </summary>
        internal double StarUnitSizeInPixels { get; set; }

        /// <summary>
        /// Copies only SortingState, Width, HeaderText and IsReadOnly into the given instance and
        /// returns that same instance. The copy's styles, TextAlignment, Background and gridline
        /// settings stay at their registered defaults.
        /// </summary>
        protected object Clone(GridViewColumn column)
        {
            column.SortingState = this.SortingState;
            column.Width = this.Width;
            column.HeaderText = this.HeaderText;
            column.IsReadOnly = this.IsReadOnly;
            return column;
        }
    }
}
