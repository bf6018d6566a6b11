/*
 * A data grid control that turns either an ItemsSource value or directly added Items into the data
 * source of a TableDefinition, and keeps a lazily created RecordManager that holds the records,
 * selection, group descriptions and sort descriptions. When the template is applied, it finds the
 * root GridViewItemsControl part, points it at the record manager's Records, and adds routed-event
 * handlers for grouping requests, sorting requests and selection keys. Those handlers edit the
 * record manager's group and sort description collections, or walk the group hierarchy with arrow
 * keys to move the selection's current record. SelectedRecord and CurrentRecord are bound two-way
 * to the record manager's Selection object. A change to CurrentRecord also moves the current item
 * of a CollectionView source to match. Items and ItemsSource exclude each other, and using one
 * while the other is in use throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core.Data.Grouping;
using System.Collections;

using Telerik.Windows.Controls.UI.GridView;


namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// The template is expected to contain a GridViewItemsControl with this name. OnApplyTemplate
    /// looks it up, and until it is found ItemsControl is null, so the column-width callback and
    /// the data-source assignment do nothing.
    /// </summary>
    [TemplatePart(Name = PART_ROOT_ITEMS_CONTROL_TEMPLATE_NAME, Type = typeof(GridViewItemsControl))]
    public class GridViewDataControl : Control
    {
        private const string PART_ROOT_ITEMS_CONTROL_TEMPLATE_NAME = "PART_RootItemsControl";
        /// <summary>
        /// The changed callback passes the new value to TableDefinition.DataSource, or builds a
        /// hierarchy when the control is a RadGridView set up for that.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(Object), typeof(GridViewDataControl),
            new UIPropertyMetadata(null, new PropertyChangedCallback(ItemsSourcePropertyChanged)));

        /// <summary>
        /// An attached flag that defaults to true. This class only stores and exposes it.
        /// </summary>
        public static readonly DependencyProperty IsHierarchyRootProperty = DependencyProperty.RegisterAttached("IsHierarchyRoot", typeof(bool), typeof(GridViewDataControl),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// An attached reference that lets a grid report to the GridViewExpanderRow that hosts it.
        /// The Loaded and Unloaded handlers notify this row when it is set.
        /// </summary>
        public static readonly DependencyProperty ParentRowProperty = DependencyProperty.RegisterAttached("ParentRow", typeof(GridViewExpanderRow), typeof(GridViewDataControl),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// There is no public setter. The value comes from the two-way binding to the selection's
        /// SelectedRecord path, which InitializeSelection sets up.
        /// </summary>
        public static readonly DependencyProperty SelectedRecordProperty = DependencyProperty.Register("SelectedRecord", typeof(Record), typeof(GridViewDataControl));

        /// <summary>
        /// Besides the two-way binding to the selection, a change runs
        /// OnCurrentRecordPropertyChanged so that a CollectionView source follows the grid's
        /// current record.
        /// </summary>
        public static readonly DependencyProperty CurrentRecordProperty = DependencyProperty.Register("CurrentRecord", typeof(Record), typeof(GridViewDataControl),
            new PropertyMetadata(OnCurrentRecordPropertyChanged));

        /// <summary>
        /// The changed callback copies the value into RecordManager.MultipleSelect. Reading
        /// RecordManager there creates the manager if it does not exist yet.
        /// </summary>
        public static readonly DependencyProperty MultipleSelectProperty = DependencyProperty.Register("MultipleSelect", typeof(bool), typeof(GridViewDataControl),
            new PropertyMetadata(OnMultipleSelectPropertyChanged));

        /// <summary>
        /// This is registered as an inheriting attached property, so nested elements pick up this
        /// grid's mode unless they set their own. A change re-runs InitColumnWidths on the items
        /// control.
        /// </summary>
        public static readonly DependencyProperty ColumnsWidthModeProperty = DependencyProperty.RegisterAttached("ColumnsWidthMode", typeof(ColumnsWidthMode), typeof(GridViewDataControl),
            new FrameworkPropertyMetadata(ColumnsWidthMode.Auto, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(ColumnsWidthModeChangedCallback)));

        public static readonly DependencyProperty ColumnBackgroundProperty = DependencyProperty.Register("ColumnBackground", typeof(Brush), typeof(GridViewDataControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Only the brush has a changed callback, and it refreshes column appearance. A change to
        /// thickness or visibility reaches the visuals only through whatever binds to those
        /// properties.
        /// </summary>
        public static readonly DependencyProperty VerticalGridlinesBrushProperty = DependencyProperty.Register("VerticalGridlinesBrush", typeof(Brush), typeof(GridViewDataControl),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnAppearancePropertyChanged)));

        public static readonly DependencyProperty VerticalGridlinesThicknessProperty = DependencyProperty.Register("VerticalGridlinesThickness", typeof(double), typeof(GridViewDataControl), new UIPropertyMetadata(1.0));

        public static readonly DependencyProperty VerticalGridLinesVisibilityProperty = DependencyProperty.Register("VerticalGridLinesVisibility", typeof(Visibility), typeof(GridViewDataControl), new UIPropertyMetadata(Visibility.Visible));

        public ColumnsWidthMode ColumnsWidthMode
        {
            get { return (ColumnsWidthMode)this.GetValue(ColumnsWidthModeProperty); }
            set { this.SetValue(ColumnsWidthModeProperty, value); }
        }

        /// <summary>
        /// The callback is skipped while the template has not supplied the items control. A mode
        /// set before OnApplyTemplate therefore does not trigger InitColumnWidths from here.
        /// </summary>
        private static void ColumnsWidthModeChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            if (gridView != null && gridView.ItemsControl != null)
            {
                gridView.ItemsControl.InitColumnWidths(gridView.ColumnsWidthMode);
            }
        }

        public Brush ColumnBackground
        {
            get { return (Brush)this.GetValue(ColumnBackgroundProperty); }
            set { this.SetValue(ColumnBackgroundProperty, value); }
        }

        public Brush VerticalGridlinesBrush
        {
            get { return (Brush)this.GetValue(VerticalGridlinesBrushProperty); }
            set { this.SetValue(VerticalGridlinesBrushProperty, value); }
        }

        public double VerticalGridlinesThickness
        {
            get { return (double)this.GetValue(VerticalGridlinesThicknessProperty); }
            set { this.SetValue(VerticalGridlinesThicknessProperty, value); }
        }

        public Visibility VerticalGridLinesVisibility
        {
            get { return (Visibility)this.GetValue(VerticalGridLinesVisibilityProperty); }
            set { this.SetValue(VerticalGridLinesVisibilityProperty, value); }
        }

        /// <summary>
        /// Columns casts FieldDescriptors, so the callback needs a table definition whose field
        /// descriptor list is a GridViewColumnCollection. Otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        private static void OnAppearancePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewDataControl)sender).Columns.RefreshColumnAppearance();
        }

        /// <summary>
        /// This overrides the default style key so that the theme style declared for this exact
        /// type supplies the template holding PART_RootItemsControl.
        /// </summary>
        static GridViewDataControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewDataControl), new FrameworkPropertyMetadata(typeof(GridViewDataControl)));
        }

        public Object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The constructor creates this collection and subscribes items_CollectionChanged to it.
        /// That subscription is what turns additions to Items into a data source.
        /// </summary>
        private ObservableCollection<Object> items;

        /// <summary>
        /// Items added directly to the grid when <see cref="ItemsSource"/> is not used.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">If you attempt to modify the collection when <see cref="ItemsSource"/> is set.</exception>
        public ObservableCollection<Object> Items
        {
            get
            {
                if (this.items == null)
                    this.items = new RadItemCollection();

                return this.items;
            }
        }

        /// <summary>
        /// This reads TableDefinition, which creates the table definition on first access unless
        /// RecordManager has already adopted one from the DataContext.
        /// </summary>
        public IList<IFieldDescriptor> FieldDescriptors
        {
            get
            {
                return this.TableDefinition.FieldDescriptors;
            }
        }

        /// <summary>
        /// This is the same list as FieldDescriptors, cast to the grid's column collection type.
        /// </summary>
        public GridViewColumnCollection Columns
        {
            get
            {
                return (GridViewColumnCollection)this.FieldDescriptors;
            }
        }

        private Telerik.Windows.Controls.Core.Data.RecordManager recordManager;

        /// <summary>
        /// Provides access to the internal data representation.
        /// </summary>
        internal Telerik.Windows.Controls.Core.Data.RecordManager RecordManager
        {
            get
            {
                // The manager is created on first read. If DataContext already is a RecordManager,
                // the grid adopts it, takes over its TableDefinition, and registers itself as that
                // definition's owner. Otherwise a new manager is built over this grid's own table
                // definition.
                if (this.recordManager == null)
                {
                    if (this.DataContext is Telerik.Windows.Controls.Core.Data.RecordManager)
                    {
                        this.recordManager = this.DataContext as Telerik.Windows.Controls.Core.Data.RecordManager;
                        // The cached table definition is replaced so that FieldDescriptors and
                        // Columns describe the same table that the adopted manager's records come
                        // from.
                        this.tableDefinition = this.recordManager.TableDefinition;
                        this.recordManager.TableDefinition.Owner = this;
                    }
                    else
                    {
                        this.recordManager = new Telerik.Windows.Controls.Core.Data.RecordManager(this.TableDefinition, null);
                    }

                    // The field is assigned before this call, so the RecordManager reads inside
                    // InitializeSelection return that field instead of entering the creation
                    // branch again.
                    this.InitializeSelection();
                }

                return this.recordManager;
            }
            set
            {
                // Swapping the manager rebuilds the visual tree through ResetTemplate, so the
                // items control is bound to the new Records. It then rebinds SelectedRecord and
                // CurrentRecord to the new manager's Selection.
                this.recordManager = value;
                this.ResetTemplate();
                this.InitializeSelection();
            }
        }

        private void InitializeSelection()
        {
            // A manager without a Selection gets one built over its Records. This happens before
            // the bindings are created, because they use the Selection as their source.
            if (this.RecordManager.Selection == null)
                this.RecordManager.Selection = new Selection(this.RecordManager.Records);

            if (this.RecordManager != null)
            {
                // Both bindings are two-way. Setting CurrentRecord on the grid writes through to
                // the selection, and selection changes flow back into the grid's properties.
                this.SetNewBinding(SelectedRecordProperty, SelectedRecordProperty, "SelectedRecord");
                this.SetNewBinding(CurrentRecordProperty, CurrentRecordProperty, "CurrentRecord");
            }
        }

        private void SetNewBinding(DependencyProperty sourceProp, DependencyProperty dp, String path)
        {
            // The binding's source is the record manager's Selection. Its path is then overwritten
            // with the given name, so it reads and writes that member of the Selection.
            Binding b = DependencyPropertyExtensions.CreateBindingObject(sourceProp, BindingMode.TwoWay, this.RecordManager.Selection);
            b.Path.Path = path;
            this.SetBinding(dp, b);
        }

        private static void OnCurrentRecordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl control = d as GridViewDataControl;
            CollectionView view = control.ItemsSource as CollectionView;

            // Syncing only happens when the source is a CollectionView and a current record
            // exists. The current record is expected to be a DataRecord, whose Data is the
            // underlying item.
            if (view != null && control.CurrentRecord != null)
            {
                object dataItem = ((DataRecord)control.CurrentRecord).Data;
                // Items are compared with the record manager's DataItemsEqual, not by reference.
                // For example, if the view holds A, B and C with A current and the record's data
                // matches C, the scan stops at i = 2 and moves the view's current position to 2.
                // If the current item already matches, nothing moves.
                if (!control.RecordManager.DataItemsEqual(view.CurrentItem, dataItem))
                {
                    for (int i = 0; i < view.Count; i++)
                    {
                        if (control.RecordManager.DataItemsEqual(view.GetItemAt(i), dataItem))
                        {
                            int index = view.IndexOf(view.GetItemAt(i));
                            if (index > -1)
                                view.MoveCurrentToPosition(index);
                            break;
                        }
                    }
                }
            }
        }

        internal void HandleKeyBoardNavigation(Key key, ModifierKeys modifiers)
        {
            // Any key other than Up is treated as moving down by FindNextCurrentRecord. Without a
            // current record it returns null, and only the focus call below has an effect.
            Record record = this.FindNextCurrentRecord(this.RecordManager.Selection.CurrentRecord, key);

            if (record != null)
            {
                if (this.ItemsControl != null)
                {
                    // The virtualizing panel scrolls the target into view before it becomes
                    // current, so a row outside the realized range is brought into view.
                    GridViewVirtualizingPanel panel = (GridViewVirtualizingPanel)GridViewItemsControl.GetVirtualizingPanel(this.ItemsControl);

                    if (panel != null)
                        panel.LinearBringIntoView(record);
                }

                this.RecordManager.Selection.CurrentRecord = record;

                // With Control held alone, only the current record moves and the selection stays
                // as it is. Any other modifiers, including Control combined with Shift, replay a
                // mouse press and release on the record, so the selection follows the current
                // record.
                if (modifiers != ModifierKeys.Control)
                {
                    this.RecordManager.Selection.MouseDown(record, modifiers);
                    this.RecordManager.Selection.MouseUp(record);
                }
            }

            // Focus goes back to the items control so that later arrow keys keep reaching it.
            this.ItemsControl.Focus();
        }

        private Record FindNextCurrentRecord(Record row, Key key)
        {
            if (row == null)
                return null;

            // A row's siblings are its parent group's Records, or the top-level Records when it is
            // not grouped.
            IList<Record> rows = this.RecordManager.Records;
            GroupRecord rowGroup = row.ParentGroup;

            if (rowGroup != null)
                rows = rowGroup.Records;

            // The index is first advanced by one for Down and then reduced by two for Up. For
            // example, a row at index 0 pressed Up gives 1 - 2 = -1, which is out of range, so the
            // search climbs to the neighbouring group. A row not found in the list gives IndexOf =
            // -1, so Down yields index 0, the first sibling.
            int currentRowIndex = rows.IndexOf(row) + 1;

            if (key == Key.Up)
            {
                // Move up, compensating for the increment above.
                currentRowIndex -= 2;
            }

            if (currentRowIndex < 0 || currentRowIndex > rows.Count - 1)
            {
                // At a group boundary the search moves to the neighbouring group of the parent.
                // For an ungrouped row the parent is null, so the result is null and navigation
                // stops at the first or last row.
                return FindNextRecord(row.ParentGroup, key);
            }

            return rows[currentRowIndex];
        }

        /// <summary>
        /// This climbs the group tree until a level has a neighbouring group in the key's
        /// direction, then descends into that neighbour. Down follows the first child at each level
        /// and returns that group's first record, while Up follows the last child and returns its
        /// last record. For example, with top-level groups G1 and G2, Down on the last row of G1
        /// returns G2.Records[0].
        /// </summary>
        private Record FindNextRecord(GroupRecord parentGroup, Key key)
        {
            if (parentGroup == null)
                return null;

            IList<Record> rows = this.RecordManager.Records;

            if (parentGroup.ParentGroup != null)
                rows = parentGroup.ParentGroup.Records;

            int rowIndex = rows.IndexOf(parentGroup);

            if ((key == Key.Down && rowIndex < rows.Count - 1) || (key == Key.Up && rowIndex > 0))
            {
                int difference = 1;

                if (key == Key.Up)
                    difference = -1;

                // This assumes that a group's siblings are GroupRecords and that every group it
                // enters has at least one record. Otherwise the cast or Records[0] throws.
                GroupRecord nextRow = (GroupRecord)rows[rowIndex + difference];

                while (nextRow.Records[0] is GroupRecord)
                {
                    int dif = 0;

                    if (key == Key.Up)
                        dif = nextRow.Records.Count - 1;

                    nextRow = (GroupRecord)nextRow.Records[dif];
                }

                int index = 0;

                if (key == Key.Up)
                    index = nextRow.Records.Count - 1;

                return nextRow.Records[index];
            }

            // When there is no neighbour at this level, the search retries one level up. A
            // top-level group passes a null parent, which ends the search with null.
            return FindNextRecord(parentGroup.ParentGroup, key);
        }

        public bool MultipleSelect
        {
            get { return (bool)this.GetValue(MultipleSelectProperty); }
            set { this.SetValue(MultipleSelectProperty, value); }
        }

        private static void OnMultipleSelectPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GridViewDataControl).RecordManager.MultipleSelect = (bool)e.NewValue;
        }

        public ObservableCollection<Record> SelectedRecords
        {
            // This is the Selection's own collection, so it reflects the record manager's current
            // selection and not a copy made here.
            get { return this.RecordManager.Selection.SelectedRecords; }
        }

        public Record CurrentRecord
        {
            get { return (Record)GetValue(CurrentRecordProperty); }
            set { this.SetValue(CurrentRecordProperty, value); }
        }

        public Record SelectedRecord
        {
            get { return (Record)GetValue(SelectedRecordProperty); }
        }

        public Field CurrentCell
        {
            // The current cell is the Selection's CurrentField.
            get { return this.RecordManager.Selection.CurrentField; }
        }

        public IList<Record> Records
        {
            get { return this.RecordManager.Records; }
        }

        public RadGroupDescriptionCollection GroupDescriptions
        {
            get { return this.RecordManager.GroupDescriptions; }
        }

        internal void PerformGrouping(string propertyName)
        {
            // A null insertion index means the group description is appended at the end.
            this.PerformGrouping(propertyName, null);
        }

        internal void PerformGrouping(string propertyName, int? insertionIndex)
        {
            // When the property is already grouped and no index is given, the method returns
            // without change, so a property is never grouped twice. With an index, the existing
            // description is removed first and the index is shifted down when the old position lay
            // before it. For example, [A, B, C] with A moved to 2 gives i = 0, the list becomes
            // [B, C], the index becomes 1, and the result is [B, A, C].
            for (int i = 0; i < this.RecordManager.GroupDescriptions.Count; i++)
            {
                RadGroupDescription groupDescription = this.RecordManager.GroupDescriptions[i];

                if (groupDescription.PropertyName == propertyName)
                {
                    if (insertionIndex != null)
                    {
                        this.RecordManager.GroupDescriptions.Remove(groupDescription);
                        if (insertionIndex.HasValue && insertionIndex > i)
                        {
                            insertionIndex = insertionIndex - 1;
                        }
                        // shift the requested index so items are positioned correctly
                        break;
                    }

                    return;
                }
            }

            if (insertionIndex == null)
                this.RecordManager.GroupDescriptions.Add(new RadGroupDescription(propertyName));
            else
                this.RecordManager.GroupDescriptions.Insert(insertionIndex.Value, new RadGroupDescription(propertyName));
        }

        public RadObservableCollection<SortDescription> SortDescriptions
        {
            get { return this.RecordManager.SortDescriptions; }
        }

        /// <summary>
        /// The last sort description matching the property supplies the old direction and index.
        /// When there is none, the defaults are Descending and -1. A plain request
        /// (addSortDescription false) replaces all sorts with the toggled one. For example, [Name
        /// asc, Age asc] with a click on Age gives [Age desc], and a further click removes Age,
        /// leaving no sort.
        /// </summary>
        internal void PerformSorting(string propertyName, bool addSortDescription)
        {
            ListSortDirection oldSortDirection = ListSortDirection.Descending;
            int sortDescIndex = -1;

            foreach(SortDescription sortDesc in this.SortDescriptions)
            {
                if (sortDesc.PropertyName == propertyName)
                {
                    oldSortDirection = sortDesc.Direction;
                    sortDescIndex = this.SortDescriptions.IndexOf(sortDesc);
                }
            }

            if (!addSortDescription)
            {
                // Notifications are suspended around the Clear only when a new sort will be added
                // afterwards. They are resumed right after the Clear.
                if (NewSortDirection(oldSortDirection, sortDescIndex).HasValue)
                    this.SortDescriptions.SuspendNotifications();

                this.SortDescriptions.Clear();
                this.SortDescriptions.ResumeNotifications();
            }

            // After a Clear the count is 0, so only the additive path with an existing description
            // reaches ChangeSortDirectionAt. The plain path always goes to the else branch.
            if (sortDescIndex > -1 && sortDescIndex < this.SortDescriptions.Count)
            {
                this.ChangeSortDirectionAt(sortDescIndex, propertyName);
            }
            else
            {
                ListSortDirection? newSortDirection = NewSortDirection(oldSortDirection, sortDescIndex);

                if (newSortDirection.HasValue)
                    this.SortDescriptions.Add(new SortDescription(propertyName, newSortDirection.Value));
            }
        }

        /// <summary>
        /// The description keeps its position in a multi-column sort. Ascending is re-inserted as
        /// Descending at the same index, and Descending is removed, which shifts the later
        /// descriptions up by one.
        /// </summary>
        private void ChangeSortDirectionAt(int sortDescIndex, string propertyName)
        {
            ListSortDirection direction = this.RecordManager.SortDescriptions[sortDescIndex].Direction;
            this.RecordManager.SortDescriptions.RemoveAt(sortDescIndex);

            if(direction == ListSortDirection.Ascending)
            {
                this.RecordManager.SortDescriptions.Insert(sortDescIndex,
                    new SortDescription(propertyName, ListSortDirection.Descending));
            }
        }

        /// <summary>
        /// An index of -1 means the property is not yet sorted, so it starts Ascending. Otherwise
        /// the direction cycles through SwitchDirection.
        /// </summary>
        private static ListSortDirection? NewSortDirection(ListSortDirection direction, int index)
        {
            ListSortDirection? newSortDirection = null;

            if (index == -1)
                newSortDirection = ListSortDirection.Ascending;
            else
                newSortDirection = SwitchDirection(direction);

            return newSortDirection;
        }

        /// <summary>
        /// A null result means the cycle Ascending to Descending to unsorted has reached its end,
        /// and callers then add no description.
        /// </summary>
        private static ListSortDirection? SwitchDirection(ListSortDirection direction)
        {
            if (direction == ListSortDirection.Ascending)
                return ListSortDirection.Descending;

            return null;
        }

        public GridViewExpanderRow ParentRow
        {
            get { return (GridViewExpanderRow)GetValue(ParentRowProperty); }
            set { this.SetValue(ParentRowProperty, value); }
        }

        public bool IsHierarchyRoot
        {
            get { return (bool)this.GetValue(IsHierarchyRootProperty); }
            set { this.SetValue(IsHierarchyRootProperty, value); }
        }

        /// <summary>
        /// Resets the current template to allow full regeneration of the visual tree.
        /// </summary>
        /// <remarks>
        /// The implementation causes the grid to fully regenerate its visual tree with 
        /// updated bindings. This is useful when the underlying table definition has been changed. 
        /// </remarks>
        private void ResetTemplate()
        {
            // This acts only after a template has been applied. Setting the same template again
            // would not count as a change, so it is set to null first. That makes WPF rebuild the
            // tree and call OnApplyTemplate again, which finds the new part and binds it to the
            // current RecordManager.Records.
            if (this.partRootItemsControl != null)
            {
                // Make sure there are no references to this item container so that GC can free it.
                this.partRootItemsControl = null;
                ControlTemplate oldContainerTemplate = this.Template;
                this.Template = null;
                this.Template = oldContainerTemplate;
            }
        }

        private TableDefinition tableDefinition;

        /// <summary>
        /// The definition is created on first read through the virtual factory. The RecordManager
        /// getter may instead replace it with the DataContext manager's definition.
        /// </summary>
        public TableDefinition TableDefinition
        {
            get
            {
                if (this.tableDefinition == null)
                    this.tableDefinition = this.CreateTableDefinition();

                return this.tableDefinition;
            }
        }

        /// <summary>
        /// Subclasses override this to supply their own table definition type. The base grid uses a
        /// GridViewTableDefinition.
        /// </summary>
        protected internal virtual TableDefinition CreateTableDefinition()
        {
            return new GridViewTableDefinition();
        }

        /// <summary>
        /// This is null until OnApplyTemplate finds PART_RootItemsControl, and it is cleared again
        /// by ResetTemplate.
        /// </summary>
        internal GridViewItemsControl ItemsControl
        {
            get { return this.partRootItemsControl; }
        }

        public GridViewDataControl()
        {
            // Items is created here, not lazily, so that the CollectionChanged handler is attached
            // before any item can be added.
            this.items = new RadItemCollection();
            this.items.CollectionChanged += new NotifyCollectionChangedEventHandler(items_CollectionChanged);
            this.Loaded += this.GridViewDataControl_Loaded;
            this.Unloaded += this.GridViewDataControl_Unloaded;
        }

        private void GridViewDataControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A grid hosted by an expander row reports its creation to that row when loaded and
            // its removal when unloaded. A grid without ParentRow ignores both events.
            if (this.ParentRow != null)
            {
                this.ParentRow.ChildDataControlCreated(this);
            }
        }

        private void GridViewDataControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.ParentRow != null)
            {
                this.ParentRow.ChildDataControlRemoved(this);
            }
        }

        private void SetItemsControlDataSource()
        {
            // Reading RecordManager here creates the manager if needed, so the items control
            // always receives the Records of the manager in use.
            if (this.partRootItemsControl != null)
                this.partRootItemsControl.ItemsSource = this.RecordManager.Records;
        }

        internal GridViewItemsControl partRootItemsControl;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The part is looked up first so that SetItemsControlData has a target. The handlers
            // are added on this grid, so they receive routed events raised by elements inside its
            // template.
            this.partRootItemsControl = this.Template.FindName(PART_ROOT_ITEMS_CONTROL_TEMPLATE_NAME, this) as GridViewItemsControl;
            this.SetItemsControlData();
            this.WireGroupingRequestEvents();
            this.WireSortingRequestEvents();
            this.WireSelectionEvents();
        }

        private void WireSelectionEvents()
        {
            // Selection keys raised by the items control reach the grid as a routed event. Arrow
            // navigation is handled here, not in the items control.
            this.AddHandler(GridViewItemsControl.SelectionKeyEvent, new RoutedEventHandler(SelectionKeyPressed));
        }

        private void SelectionKeyPressed(object sender, RoutedEventArgs e)
        {
            SelectionKeyEventArgs args = (SelectionKeyEventArgs)e;
            this.HandleKeyBoardNavigation(args.Key, args.KeyModifiers);
            // Marking the event handled stops further routing. An enclosing grid on the same
            // route, with a handler added the same way, therefore does not move its own selection
            // for this key.
            args.Handled = true;
        }

        private void WireGroupingRequestEvents()
        {
            this.AddHandler(GridViewGroupPanel.GroupingRequestedEvent, new EventHandler<Telerik.Windows.Controls.UI.GridView.GroupingRequestedEventArgs>(GroupingRequested));
        }

        private void WireSortingRequestEvents()
        {
            this.AddHandler(GridViewItemsControl.SortingRequestedEvent, new EventHandler<SortingRequestedEventArgs>(SortingRequested));
        }

        private void SortingRequested(object origin, SortingRequestedEventArgs re)
        {
            // The sort is passed as a delegate to CursorManager.PerformTimeConsumingOperation,
            // together with the grid, the origin and the args.
            CursorManager<SortingRequestedEventArgs>.PerformTimeConsumingOperation(this, delegate(object sender, SortingRequestedEventArgs e)
            {
                this.PerformSorting(e.SortPropertyName, e.AddNewSortDescription);
                e.Handled = true;
            },
            origin, re);
        }

        private void GroupingRequested(object origin, Telerik.Windows.Controls.UI.GridView.GroupingRequestedEventArgs re)
        {
            CursorManager<Telerik.Windows.Controls.UI.GridView.GroupingRequestedEventArgs>.PerformTimeConsumingOperation(this,
                delegate(object sender, Telerik.Windows.Controls.UI.GridView.GroupingRequestedEventArgs e)
                {
                    switch (e.Action)
                    {
                        case GroupingEventAction.Place:

                            // Before grouping, the template's scroll viewer, if it has one, is
                            // scrolled back to the left edge. A missing viewer is skipped.
                            ScrollViewer svScroller = this.Template.FindName("PART_ItemsScrollViewer", this) as ScrollViewer;

                            if (svScroller != null)
                            {
                                svScroller.ScrollToHorizontalOffset(0);
                            }

                            e.Handled = true;
                            // The insertion index from the group panel decides where the new or
                            // moved group description goes. A null index appends it.
                            this.PerformGrouping(e.UniqueName, e.InsertionIndex);
                            break;
                        case GroupingEventAction.Remove:
                            e.Handled = true;
                            this.Ungroup(e.UniqueName);
                            break;
                    }
                },
            origin, re);
        }

        /// <summary>
        /// Only the first description with a matching property name is removed. The break is
        /// required because removing an item inside foreach would invalidate the enumerator. A name
        /// with no match leaves the groups unchanged.
        /// </summary>
        private void Ungroup(string propertyName)
        {
            foreach (RadGroupDescription description in this.RecordManager.GroupDescriptions)
            {
                if (description.PropertyName == propertyName)
                {
                    this.RecordManager.GroupDescriptions.Remove(description);
                    break;
                }
            }
        }

        private void SetItemsControlData()
        {
            if (this.partRootItemsControl != null)
            {
                this.SetItemsControlDataSource();
            }
        }

        private void items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to Items, including Clear, throws while ItemsSource is set.
            if (this.ItemsSource != null)
                throw new InvalidOperationException(SR.GetString("ItemsSourceInUse"));

            // The items control shows the record manager's records, so Items become the data
            // source as ItemsSource would; the record manager then follows their later changes.
            this.TableDefinition.DataSource = this.items;
        }

        /// <summary>
        /// Setting ItemsSource throws when Items already has content. A RadGridView with
        /// AutoGenerateHierarchyFromDataSet builds its hierarchy instead of assigning the source
        /// directly. In every other case the value, including null, becomes the table definition's
        /// data source, and the items control is then pointed at the records again.
        /// </summary>
        private static void ItemsSourcePropertyChanged(DependencyObject origin, DependencyPropertyChangedEventArgs args)
        {
            CursorManager<EventArgs>.PerformTimeConsumingOperation((FrameworkElement)origin, delegate(object sender, EventArgs e)
            {
                GridViewDataControl dataControl = (GridViewDataControl)sender;

                if (dataControl.Items.Count > 0)
                    throw new InvalidOperationException(SR.GetString("CannotUseItemsSource"));

                RadGridView radGridView = dataControl as RadGridView;
                if (radGridView != null && radGridView.AutoGenerateHierarchyFromDataSet)
                {
                    radGridView.BuildHierarchyFromDataSet();
                }
                else
                {
                    dataControl.TableDefinition.DataSource = dataControl.ItemsSource;
                }
                dataControl.SetItemsControlDataSource();
            }, origin, null);
        }
    }
}
