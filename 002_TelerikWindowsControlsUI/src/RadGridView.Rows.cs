/*
 * Base row controls for the grid. RadRowItem keeps a Record and exposes IsSelected, IsCurrent and
 * IsAlternating as dependency properties. It turns mouse down, move and up over the row into calls
 * on the record manager's Selection object. GridViewRowItem caches lookups of the enclosing items
 * control and grid, fills its cells through a DataCellsPresenter taken from the template, and
 * indents itself by the number of group descriptions. It also ends editing in a cell when a press
 * lands outside that cell. Cells and record bindings are built from whatever Record is set at the
 * moment the template is applied.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Row control whose selection, current and alternation state are bound to its Record;
    /// subclasses supply behavior by overriding the empty virtual hooks such as IsSelectable,
    /// SelectionPropertyChanged, CreateFields and CreateItem.
    /// </summary>
    public class RadRowItem : ContentControl, IRowItem
    {
        /// <summary>
        /// Gate for every selection path in this class: when it returns false, the IsSelected
        /// callback and all three mouse handlers skip their selection work.
        /// </summary>
        protected virtual bool IsSelectable()
        {
            return true;
        }
        #region Dependency properties
        public static readonly DependencyProperty IsAlternatingProperty =
            DependencyProperty.Register("IsAlternating", typeof(bool), typeof(RadRowItem), new UIPropertyMetadata(false));

        /// <summary>
        /// Raised, bubbling, from IsCurrentChangedCallback only when IsCurrent becomes true; a
        /// change to false raises nothing.
        /// </summary>
        public static readonly RoutedEvent CurrentRecordChangedEvent =
            EventManager.RegisterRoutedEvent("CurrentRecordChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadRowItem));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(RadRowItem),
            new PropertyMetadata(
                new PropertyChangedCallback(OnSelectedPropertyChanged)));

        public static readonly DependencyProperty IsCurrentProperty =
            DependencyProperty.Register("IsCurrent", typeof(bool), typeof(RadRowItem), new PropertyMetadata(new PropertyChangedCallback(IsCurrentChangedCallback)));
        #endregion

        public bool IsAlternating
        {
            get
            {
                return (bool)this.GetValue(IsAlternatingProperty);
            }
            set
            {
                this.SetValue(IsAlternatingProperty, value);
            }
        }

        public virtual ActionOnLostFocus ActionOnLostFocus
        {
            get
            {
                return ActionOnLostFocus.None;
            }
        }

        public virtual ValidationMode ValidationMode
        {
            get
            {
                return ValidationMode.Cell;
            }
        }

        /// <summary>
        /// Runs on every IsSelected change, including changes that arrive through the binding to
        /// the Record, and forwards to the overridable hook only for selectable rows.
        /// </summary>
        private static void OnSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var radRowItem = (RadRowItem)sender;
            if (radRowItem.IsSelectable())
                radRowItem.SelectionPropertyChanged(radRowItem, e);
        }

        protected virtual void SelectionPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            return;
        }

        private static void IsCurrentChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadRowItem rowItem = sender as RadRowItem;
            if ((bool)e.NewValue)
                rowItem.RaiseEvent(new RoutedEventArgs(CurrentRecordChangedEvent, rowItem));
        }
        
        #region IRowItem Members

        private ObservableCollection<GridViewCellBase> items;
        /// <summary>
        /// The field is assigned before ApplyTemplate runs, because applying the template calls
        /// CreateFields, which reads Items again (GridViewRowItem clears it); with the field
        /// already set, that nested read returns the same collection instead of starting over.
        /// </summary>
        public ObservableCollection<GridViewCellBase> Items
        {
            get
            {
                if (items == null)
                {
                    items = new ObservableCollection<GridViewCellBase>();
                    this.ApplyTemplate();
                }
                return items;
            }
        }

        private Record record;
        public Record Record
        {
            get
            {
                return record;
            }
            set
            {
                record = value;
                OnRecordChanged();
            }
        }

        public bool IsSelected
        {
            get
            {
                return (bool)this.GetValue(IsSelectedProperty);
            }
            set
            {
                this.SetValue(IsSelectedProperty, value);
            }
        }

        public bool IsCurrent
        {
            get
            {
                return (bool)this.GetValue(IsCurrentProperty);
            }
            set
            {
                this.SetValue(IsCurrentProperty, value);
            }
        }

        protected virtual void OnRecordChanged()
        {
        }

        #endregion

        /// <summary>
        /// Cells are created and customized first. IsAlternating is then bound one way, and
        /// IsSelected and IsCurrent two way, against the Record set at this moment.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.CreateFields();
            this.InitializeCustomFields(this);
            this.SetBinding(IsAlternatingProperty, BindingMode.OneWay, Record);
            this.SetBinding(IsSelectedProperty, BindingMode.TwoWay, Record);
            this.SetBinding(RadRowItem.IsCurrentProperty, BindingMode.TwoWay, Record);
        }

        /// <summary>
        /// Styles the row from its grid's RowAppearance as it is prepared for its record: the
        /// alternate style for an alternating record while UseAlternateRowStyle is on, else the
        /// normal one. A row outside a RadGridView keeps its style.
        /// </summary>
        internal void ApplyRowAppearance()
        {
            RadGridView radGridView = this.GetVisualParent<RadGridView>();
            if (radGridView == null)
                return;
            if (this.Record != null && this.Record.IsAlternating && radGridView.RowAppearance.UseAlternateRowStyle)
                this.SetStyle(this.GetAlternateStyle(radGridView));
            else
                this.SetStyle(this.GetNormalStyle(radGridView));
        }

        private void SetStyle(Style style)
        {
            if (style != null)
            {
                this.Style = style;
            }
        }

        protected internal virtual Style GetAlternateStyle(RadGridView radGridView)
        {
            return null;
        }

        protected internal virtual Style GetNormalStyle(RadGridView radGridView)
        {
            return null;
        }
        
		protected virtual void InitializeCustomFields(System.Windows.Media.Visual visual)
        {
        }

        public virtual void CreateFields()
        {
        }

        protected internal virtual void RowItemCreated(GridViewCellBase item, IFieldDescriptor fieldDescriptor, ColumnDefinition columnDefinition, Grid rowGrid, int index)
        {
        }

        protected internal virtual GridViewCellBase CreateItem()
        {
            return null;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            return base.MeasureOverride(constraint);
        }

        public virtual ContentControl CreateIndentItem()
        {
            return null;
        }

        /// <summary>
        /// While the left button is held and the pointer moves over a selectable row in
        /// multiple-select mode, the row sends a Shift press and a release for its own record, so
        /// dragging acts like Shift-clicking each row passed over.
        /// </summary>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                if (IsSelectable())
                { 
                    if (Record != null && Record.RecordManager.Selection.MultipleSelect)
                    {
                        Record.RecordManager.Selection.MouseDown(this.Record, ModifierKeys.Shift);
                        Record.RecordManager.Selection.MouseUp(this.Record);
                    }
            } 
        }

        /// <summary>
        /// Selection starts before the base handler runs and uses the live keyboard modifiers, so
        /// Ctrl or Shift held during the click reaches the selection logic.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (IsSelectable())
            {
                this.SelectionMouseDown(Keyboard.Modifiers);
            }
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// Ends the press that OnPreviewMouseDown began; for a non-selectable row, the base handler
        /// is skipped as well.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            if (IsSelectable())
            {
                if (this.Record != null)
                    this.Record.RecordManager.Selection.MouseUp(Record);
                base.OnPreviewMouseUp(e);
            }
        }

        /// <summary>
        /// Only a left-button press on a row that has a record starts a selection, so a right click
        /// alone leaves the selection unchanged.
        /// </summary>
        private void SelectionMouseDown(ModifierKeys modifiers)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                if (this.Record != null)
                    this.Record.RecordManager.Selection.MouseDown(this.Record, modifiers);
        }

        internal virtual void RowItemsCreated()
        {
        }
    }
}

namespace Telerik.Windows.Controls.UI.GridView.Rows
{
    public class GridViewRowItem : RadRowItem, IIndentItem
    {
        static GridViewRowItem()
        {
        }

        GridViewItemsControl parentGrid;
        /// <summary>
        /// Found by walking up the visual tree and cached once found; while the row is not yet in a
        /// tree, the lookup gives null and is tried again on the next read.
        /// </summary>
        protected GridViewItemsControl ParentGrid
        {
            get
            {
                if (this.parentGrid == null)
                {
                    this.parentGrid = this.GetVisualParent<GridViewItemsControl>();
                }
                return this.parentGrid;
            }
        }

        RadGridView parentRadGridView;
        public RadGridView ParentRadGridView
        {
            get
            {
                if (this.parentRadGridView == null && this.ParentGrid != null)
                {
                    this.parentRadGridView = this.ParentGrid.GetVisualParent<RadGridView>();
                }
                return this.parentRadGridView;
            }
        }

        int indentColumns;
        public int IndentColumns
        {
            get { return indentColumns; }
            set { indentColumns = value; }
        }

        public virtual bool ShouldCreateIndentItem
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Applies the template first so that the named part exists; the result is null when the
        /// template has no Grid called PART_RowGrid.
        /// </summary>
        public Grid IndentGrid
        {
            get
            {
                this.ApplyTemplate();
                return this.GetChildByName("PART_RowGrid") as Grid;
            }
        }

        /// <summary>
        /// Items is always emptied first, so a row with no record or no record manager ends up with
        /// no cells. Cells are built only when the presenter already has visual children, meaning
        /// its own template is in place.
        /// </summary>
        public override void CreateFields()
        {
            this.Items.Clear();
            if (this.Record == null)
                return;
            if (this.Record.RecordManager == null)
                return;
            DataCellsPresenter dataCellsPresenter = this.Template.FindName("PART_DataCellsPresenter", this) as DataCellsPresenter;
            if (dataCellsPresenter != null)
            {
                dataCellsPresenter.RadRowItem = this;
                if (System.Windows.Media.VisualTreeHelper.GetChildrenCount(dataCellsPresenter) != 0)
                {
                    dataCellsPresenter.CreateDataCells();
                }
            }
            else
            {
                DataCellsPresenter childPresenter = this.Template.FindName("PART_HierarchyChildPresenter", this) as DataCellsPresenter;
                if (childPresenter != null)
                {
                    childPresenter.RadRowItem = this;
                    if (System.Windows.Media.VisualTreeHelper.GetChildrenCount(childPresenter) != 0)
                    {
                        childPresenter.CreateDataCells();
                    }
                }
                base.CreateFields();
            }
        }

        public void PerformGroupIndentation(int indentColumns)
        {
            GroupHelper.PerformGroupIndentation(this, indentColumns, this.IndentGrid);
        }

        /// <summary>
        /// One indent column per group description: a grid grouped by two fields indents the row by
        /// two columns, and an ungrouped grid indents it by none.
        /// </summary>
        public void PerformGroupIndentation()
        {
            RecordManager recordManager = this.Record.RecordManager;
            if (recordManager == null)
                return;
            this.PerformGroupIndentation(recordManager.GroupDescriptions.Count);
        }

        /// <summary>
        /// The edit cell's lost-focus handling runs before base.OnPreviewMouseDown starts the
        /// selection change, so an edit ends before the clicked row is selected.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.HandleLastEditedCell(e);
            }
            base.OnPreviewMouseDown(e);
        }

        /// <summary>
        /// If the clicked element and the cell in edit mode share an ancestor other than that cell,
        /// the click landed outside the cell and the cell is told it lost focus. A click inside the
        /// cell yields the cell itself as the ancestor and is ignored.
        /// </summary>
        internal void HandleLastEditedCell(MouseButtonEventArgs e)
        {
            if (this.ParentGrid != null && this.ParentGrid.CellInEditMode != null)
            {
                DependencyObject commonVisualAncestor = this.ParentGrid.CellInEditMode.FindCommonVisualAncestor(e.OriginalSource as DependencyObject);
                if (commonVisualAncestor != null && commonVisualAncestor != this.ParentGrid.CellInEditMode)
                {
                    this.ParentGrid.CellInEditMode.HandleLostFocus();
                }
            }
        }
    }
}
