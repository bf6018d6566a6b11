/*
 * Shows a grid's records as rows, group rows and expander rows, drawing its RecordManager from an
 * enclosing GridViewDataControl (or a design-time one) and its columns from that manager's field
 * descriptors. Column widths in absolute, auto and star units are turned into pixels against the
 * items ScrollViewer's viewport, and the results are published through VisibleColumnsWidth and
 * GetStarSizeInPixels. Data events are connected in OnInitialized, dropped on Unloaded and
 * connected again on Loaded. Group, sort and column changes refresh the header row, indentation
 * and sort states, and hide the add-new row. The header row, new row and background are template
 * parts found by name and kept in line with horizontal scrolling and group indentation. Nested
 * controls that are not the hierarchy root size themselves to their parent expander row and ask
 * the grids above them to refit.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.Generic;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.UI.GridView;
using Telerik.Windows.Controls.UI.Cells;
using System.Collections.Specialized;
using System.Windows.Input;
using System.ComponentModel;

namespace Telerik.Windows.Controls.UI
{   
    /// <summary>
    /// Items control for the grid body: CreateContainer and CreateItem choose the row type for each
    /// record, and the template parts named here (plus PART_AddNewRow, looked up by name) are
    /// located at run time with FindName or GetChildByName, so a template without them leaves those
    /// features inert rather than failing at load.
    /// </summary>
    [TemplatePart(Name = "PART_GridViewBackground", Type = typeof(GridViewBackground))]
    [TemplatePart(Name = "PART_ItemsScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_HeaderRow",Type=typeof(GridViewHeaderRow))]
    public class GridViewItemsControl : RadItemsControl
    {
        /// <summary>
        /// Backing field for the GridViewGroupPanel property; OnPreviewMouseUp reads and clears the
        /// panel's selected item through it.
        /// </summary>
        internal GridViewGroupPanel groupHeaderPanel;
        /// <summary>
        /// Last indent passed to IndentUIToGroupExpanders; it is compared there so repeated calls
        /// with the same indent do no work.
        /// </summary>
        internal double expanderIndent;
        /// <summary>
        /// Created in both constructors with this control as its owner, so it exists before any
        /// template or binding can use it.
        /// </summary>
        internal ColumnWidthConverter ColumnWidthConverter;

        /// <summary>
        /// Pixels per star unit, computed by InitColumnWidths and reused by
        /// FitColumnsToAvailableWidth, AutoSetColumnWidthRange and GetStarSizeInPixels; it stays 0
        /// until InitColumnWidths runs with a template applied.
        /// </summary>
        private double starUnitSizeInPixels;
        #region DependencyProperties
        /// <summary>
        /// Defaults to true; on Loaded it is bound two-way to the enclosing RadGridView's
        /// ShowGroupPanel, so either side can change it.
        /// </summary>
        public static readonly DependencyProperty ShowGroupPanelProperty =
            DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(GridViewItemsControl),new UIPropertyMetadata(true)); 

        /// <summary>
        /// Set by UpdateVisibleRowsHeight to the smaller of the rows' extent and viewport height; 0
        /// until the first vertical scroll change.
        /// </summary>
        public static readonly DependencyProperty VisibleRowsHeightProperty =
           DependencyProperty.Register("VisibleRowsHeight", typeof(double), typeof(GridViewItemsControl), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Total pixel width of all columns plus the 20-pixel scrollbar allowance and the group-row
        /// indent compensation; InitColumnWidths sets it and UpdateVisibleColumnWidth adjusts it.
        /// </summary>
        public static readonly DependencyProperty VisibleColumnsWidthProperty =
          DependencyProperty.Register("VisibleColumnsWidth", typeof(double), typeof(GridViewItemsControl), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Attached and true by default; a control set to false is a nested child grid that sizes
        /// itself inside its ParentRow and asks ancestors to refit.
        /// </summary>
        public static readonly DependencyProperty IsHierarchyRootProperty =
            DependencyProperty.RegisterAttached("IsHierarchyRoot", typeof(bool), typeof(GridViewItemsControl), new FrameworkPropertyMetadata(true));
        #endregion

        #region Events
        /// <summary>
        /// Raised by InitializeDataSource only when a non-null DataSource has been bound and the
        /// header and widths rebuilt; it bubbles to ancestors.
        /// </summary>
        public static readonly RoutedEvent DataSourceChangedEvent =
            EventManager.RegisterRoutedEvent("DataSourceChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridViewItemsControl));

        /// <summary>
        /// Attached property holding the expander row that hosts a nested grid;
        /// ExpandToAvailableSpace and CreateNewDataItem read it.
        /// </summary>
        public static readonly DependencyProperty ParentRowProperty =
           DependencyProperty.RegisterAttached("ParentRow", typeof(GridViewExpanderRow), typeof(GridViewItemsControl), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// No default value is given, so it is null until set by a style or the caller.
        /// </summary>
        public static readonly DependencyProperty RowTemplateProperty =
          DependencyProperty.Register("RowTemplate", typeof(ControlTemplate), typeof(GridViewItemsControl));

        public static readonly DependencyProperty GroupRowTemplateProperty =
         DependencyProperty.Register("GroupRowTemplate", typeof(ControlTemplate), typeof(GridViewItemsControl));

        public static readonly DependencyProperty ExpanderRowTemplateProperty =
         DependencyProperty.Register("ExpanderRowTemplate", typeof(ControlTemplate), typeof(GridViewItemsControl));

        /// <summary>
        /// Raised from a header cell click with the column's unique name; this control only raises
        /// it, handlers elsewhere apply the sort.
        /// </summary>
        public static readonly RoutedEvent SortingRequestedEvent = EventManager.RegisterRoutedEvent("SortingRequested", RoutingStrategy.Bubble, typeof(EventHandler<SortingRequestedEventArgs>), typeof(GridViewItemsControl));

        public event EventHandler<SortingRequestedEventArgs> SortingRequested
        {
            add { AddHandler(SortingRequestedEvent, value); }
            remove { RemoveHandler(SortingRequestedEvent, value); }
        }

        /// <summary>
        /// Raised by OnPreviewKeyDown for Up and Down keys that originate inside this grid and not
        /// inside a nested one.
        /// </summary>
        public static readonly RoutedEvent SelectionKeyEvent = EventManager.RegisterRoutedEvent("SelectionKey", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(GridViewItemsControl));

        #endregion
        /// <summary>
        /// Wrapper over VisibleRowsHeightProperty; see the registration for how the value is
        /// produced.
        /// </summary>
        public double VisibleRowsHeight
        {
            get
            {
                return (double)GetValue(VisibleRowsHeightProperty);
            }
            set
            {
                SetValue(VisibleRowsHeightProperty, value);
            }
        }

        /// <summary>
        /// Wrapper over VisibleColumnsWidthProperty; writes here bypass the indent bookkeeping done
        /// in UpdateVisibleColumnWidth.
        /// </summary>
        public double VisibleColumnsWidth
        {
            get
            {
                return (double)GetValue(VisibleColumnsWidthProperty);
            }
            set
            {
                SetValue(VisibleColumnsWidthProperty, value);
            }
        }

        public event RoutedEventHandler DataSourceChanged
        {
            add { AddHandler(DataSourceChangedEvent, value); }
            remove { RemoveHandler(DataSourceChangedEvent, value); }
        }
      
        /// <summary>
        /// Wrapper over ShowGroupPanelProperty; after Loaded the value mirrors the enclosing
        /// RadGridView through a two-way binding.
        /// </summary>
        public bool ShowGroupPanel
        {
            get
            {
                return (bool)GetValue(ShowGroupPanelProperty);
            }
            set
            {
                SetValue(ShowGroupPanelProperty, value);
            }
        }

        public ControlTemplate RowTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(RowTemplateProperty);
            }
            set
            {
                SetValue(RowTemplateProperty, value);
            }

        }

        public ControlTemplate GroupRowTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(GroupRowTemplateProperty);
            }
            set
            {
                SetValue(GroupRowTemplateProperty, value);
            }

        }

        public ControlTemplate ExpanderRowTemplate
        {
            get
            {
                return (ControlTemplate)GetValue(ExpanderRowTemplateProperty);
            }
            set
            {
                SetValue(ExpanderRowTemplateProperty, value);
            }

        }

        /// <summary>
        /// Points the default style key at this type so the theme's style for GridViewItemsControl
        /// supplies the template with the named parts.
        /// </summary>
        static GridViewItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewItemsControl), new FrameworkPropertyMetadata(typeof(GridViewItemsControl)));
        }

        /// <summary>
        /// Wrapper over the attached IsHierarchyRootProperty as it applies to this control.
        /// </summary>
        public bool IsHierarchyRoot
        {
            get
            {
                return (bool)GetValue(IsHierarchyRootProperty);
            }
            set
            {
                SetValue(IsHierarchyRootProperty, value);
            }
        }

        /// <summary>
        /// Plain field wrapper with no change notification; the panel is assigned from outside this
        /// control.
        /// </summary>
        public GridViewGroupPanel GridViewGroupPanel
        {
            get { return groupHeaderPanel; }
            set { this.groupHeaderPanel = value; }
        }

        #region ///// Access to structure /////

        /// <summary>
        /// Columns are the RecordManager's field descriptors viewed as a GridViewColumnCollection,
        /// so this is null when they are another collection type; in the designer a dummy
        /// RecordManager is created on first access so column code has data to work with.
        /// </summary>
        private GridViewColumnCollection Columns
        {
            get
            {
                if (RecordManager == null && DesignerProperties.GetIsInDesignMode(this))
                    RecordManager = Telerik.Windows.Controls.UI.GridView.DesignTimeDB.CreateRecordManager();

                if (RecordManager != null)
                    return RecordManager.FieldDescriptors as GridViewColumnCollection;
                else
                    return null;
            }
        }


        #endregion


        /// <summary>
        /// Wrapper over the attached ParentRowProperty; null for the root grid.
        /// </summary>
        public GridViewExpanderRow ParentRow
        {
            get
            {
                return (GridViewExpanderRow)GetValue(ParentRowProperty);
            }
            set
            {
                SetValue(ParentRowProperty, value);
            }
        }
        /// <summary>
        /// Created anew on every Loaded event; the mouse handlers and overrides at the end of the
        /// class call it without null checks, so they depend on Loaded having run.
        /// </summary>
        private DragDropManager dragDropManager;
        public DragDropManager DragDropManager
        {
            get
            {
                return this.dragDropManager;
            }
            set
            {
                this.dragDropManager = value;
            }
        }

        /// <summary>
        /// Only one cell per control is tracked as editing; the setter below ends editing on the
        /// previous cell when another field takes over.
        /// </summary>
        private GridViewCell cellInEditMode;
        /// <summary>
        /// Only one row per control is tracked as editing; the setter below ends editing on the
        /// previous row when another record takes over.
        /// </summary>
        private GridViewRow rowInEditMode;
        /// <summary>
        /// Extra width added for group-row indentation; UpdateVisibleColumnWidth swaps it in and
        /// out of VisibleColumnsWidth and InitColumnWidths adds it back.
        /// </summary>
        private double groupRowIndentCompensation;


        /// <summary>
        /// Setting a cell of the same Field as the current one is ignored, so the existing cell
        /// stays; clearing with null or switching field ends edit mode on the old cell first.
        /// Example: editing Name then setting a cell for Price turns Name's IsInEditMode off before
        /// storing the Price cell.
        /// </summary>
        public GridViewCell CellInEditMode
        {
            get
            {
                return cellInEditMode;
            }
            internal set
            {
                // The comparison is by Field, not by cell instance, so a different cell object for
                // the same field does not replace the stored one.
                if (value == null || cellInEditMode == null || cellInEditMode.Field != value.Field)
                {
                    if (cellInEditMode != null && cellInEditMode.IsInEditMode)
                    {
                        cellInEditMode.IsInEditMode = false;
                    }

                    cellInEditMode = value;
                }                
            }
        }

        /// <summary>
        /// Same rule as CellInEditMode but keyed by Record: a row for the same record is ignored,
        /// while null or another record ends editing on the old row and replaces it.
        /// </summary>
        public GridViewRow RowInEditMode
        {
            get
            {
                return rowInEditMode;
            }
            internal set
            {
                if (value == null || rowInEditMode == null || rowInEditMode.Record != value.Record)
                {
                    if (rowInEditMode != null && rowInEditMode.IsInEditMode)
                    {
                        rowInEditMode.IsInEditMode = false;
                    }
                    rowInEditMode = value;
                }
            }
        }

        #region ///// Initial Load /////

        /// <summary>
        /// Runs on every Loaded, including after an Unloaded; mouse handlers, the DragDropManager
        /// and the scroll subscription are set up here because they need the template and visual
        /// tree to exist.
        /// </summary>
        void GridViewItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unloaded disconnected the data events (a tab switch, say): connect them again, once.
            DisconnectFromDataEvents();
            ConnectToDataEvents();

            // Nested grids fit to their parent expander row once they are in the tree and their
            // panel has children.
            if (!IsHierarchyRoot)
                ExpandToAvailableSpace();

            // These subscriptions are added on each Loaded event, which the drag-and-drop of
            // header cells relies on.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(GridViewItemsControl_PreviewMouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(GridViewItemsControl_PreviewLeftButtonMouseUp);

            // A fresh manager bound to this control replaces any earlier one, so drag state does
            // not survive an unload and reload.
            this.DragDropManager = new DragDropManager(this);

            // The width mode is read through this control, so a value inherited or attached from
            // the enclosing grid applies here.
            InitColumnWidths((ColumnsWidthMode)this.GetValue(GridViewDataControl.ColumnsWidthModeProperty));

            // Workaround! Columns won't adjust on a width change (inc. when a Grouping happens) bc nothing notifies it to recalculate.
            // We have to fit after Grouping happens and reset the mode to the current state to trigger a new Fit call.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // FindName returns null when the template has no such part, in which case Fill
                // mode will not refit on resize.
                var scrollViewer = (ScrollViewer)Template.FindName("PART_ItemsScrollViewer", this);
                if (scrollViewer != null)
                    scrollViewer.ScrollChanged += new ScrollChangedEventHandler(ScrollViewer_ViewportWidthChanged);
            }

            // The binding source is the nearest RadGridView ancestor; with none, the binding has
            // no source and ShowGroupPanel keeps its local default.
            RadGridView gridView = this.GetVisualParent<RadGridView>();
            SetBinding(ShowGroupPanelProperty, DependencyPropertyExtensions.CreateBindingObject(RadGridView.ShowGroupPanelProperty, BindingMode.TwoWay, gridView));
        }

        /// <summary>
        /// Handles every scroll change but acts only when the viewport width moved, such as when
        /// the window resizes or group indentation changes the available width.
        /// </summary>
        void ScrollViewer_ViewportWidthChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ViewportWidthChange != 0) // container size has changed
            {
                // Only Fill mode needs to redistribute widths on resize; Auto and other modes keep
                // their computed widths.
                if ((ColumnsWidthMode)GetValue(GridViewDataControl.ColumnsWidthModeProperty) == ColumnsWidthMode.Fill)
                    InitColumnWidths(ColumnsWidthMode.Fill);
            }
        }

        /// <summary>
        /// Resolves column widths in order: auto-fit, sum of absolute widths, sum of star factors,
        /// then pixels per star from the space left. Example: viewport 520, absolute columns 100
        /// and 100, stars 1* and 2*: 520 − 200 − 20 = 300, so one star is 100 pixels and the star
        /// columns show 100 and 200.
        /// </summary>
        internal void InitColumnWidths(ColumnsWidthMode columnWidthMode)
        {
            ScrollViewer scrollViewer = (ScrollViewer)Template.FindName("PART_ItemsScrollViewer", this);

            if (scrollViewer == null)
                return;

            double viewportWidth = scrollViewer.ViewportWidth;

            // Auto mode means every column is fitted to its content, not only those whose Width is
            // Auto.
            bool isInAutoFitMode = columnWidthMode == ColumnsWidthMode.Auto;

            // Runs before the sums below so that auto-fitted columns are counted with their fitted
            // widths.
            AutoFitColumns(isInAutoFitMode);

            double fixedColumnsWidth = GetFixedColumnsWidth();

            double starsAmount = GetStarsAmount();

            // Twenty pixels are kept back for the vertical scrollbar; the same allowance is used
            // in FitColumnsToAvailableWidth and VisibleColumnsWidth.
            double starSpacePixels = viewportWidth - fixedColumnsWidth - 20; // Sub scrollbar width

            // Stored in the field so header cells and later fitting use the same unit size as the
            // columns.
            starUnitSizeInPixels = starSpacePixels / starsAmount;

            // Resolve star units (turn 'em into pixels)
            foreach (GridViewColumn column in Columns)
            {
                column.StarUnitSizeInPixels = starUnitSizeInPixels;
                // Only star columns are toggled, because their displayed pixel width depends on
                // the new unit size while absolute ones do not.
                if (column.Width.IsStar)
                {
                    TriggerColumnWidthDisplay(column);
                }
            }

            // With no star columns, Fill mode stretches or shrinks every column from the first one
            // to fill the viewport.
            if (columnWidthMode == ColumnsWidthMode.Fill && starsAmount == 0)
                FitColumnsToAvailableWidth(0);

            // Summed after any Fill pass so the published width reflects the final column widths.
            double totalColWidth = 0;
            foreach (GridViewDataColumn column in Columns)
                // no need to check for isAutoWidth, because this case is already handled with AutoFitColumns call
            {
                if (column.Width.IsStar)
                {
                    totalColWidth += column.Width.Value * column.StarUnitSizeInPixels;
                }
                else
                {
                    totalColWidth += column.Width.Value;
                }
            }

            // Example: columns 100 and 150 plus a 2* column at 50 pixels per star give 350; adding
            // 20 and a 15-pixel indent compensation yields 385.
            VisibleColumnsWidth = totalColWidth + 20 +
                groupRowIndentCompensation; // add scrollbar width
        }

        /// <summary>
        /// Assigning the same GridLength alone may raise no change, so width is set to zero and
        /// back to make anything bound to Width recompute with the new StarUnitSizeInPixels.
        /// </summary>
        private static void TriggerColumnWidthDisplay(GridViewColumn column)
        {
            GridLength width = column.Width;

            // Toggle the Width value
            column.Width = new GridLength(0);

            // Re-assign the original value
            column.Width = width;
        }

        /// <summary>
        /// Sums star factors only: columns of "*" and "2*" give 3; absolute and auto columns add
        /// nothing, and a grid with no star columns returns 0.
        /// </summary>
        private double GetStarsAmount()
        {
            double starsAmount = 0;
            foreach (GridViewDataColumn column in Columns)
            {
                if (column.Width.IsStar)
                    starsAmount += column.Width.Value;
            }
            return starsAmount;
        }

        /// <summary>
        /// Sums widths of absolute columns only; star and auto columns are excluded, so after
        /// AutoFitColumns converts Auto widths they are counted here too.
        /// </summary>
        private double GetFixedColumnsWidth()
        {
            double fixedColumnsWidth = 0;
            foreach (GridViewDataColumn column in Columns)
            {
                if (column.Width.IsAbsolute)
                    fixedColumnsWidth += column.Width.Value;
            }

            return fixedColumnsWidth;
        }

        /// <summary>
        /// Passing true fits every column to its content; false fits only those whose Width is
        /// still Auto.
        /// </summary>
        private void AutoFitColumns(bool autoFitAll)
        {
            // Turn 'Auto' into 'Absolute/Star' (calc the content len)
            foreach (GridViewDataColumn column in Columns)
            {
                if (column.Width.IsAuto || autoFitAll)
                {
                    column.PerformAutoFit();
                }
            }
        }

        #endregion

        #region ///// Constructors /////

        /// <summary>
        /// The key handler is attached here, not on Loaded, so Escape and Insert work from
        /// construction and are subscribed once.
        /// </summary>
        public GridViewItemsControl()
        {
            KeyDown += new KeyEventHandler(GridViewItemsControl_KeyDown);
            ColumnWidthConverter = new ColumnWidthConverter(this);
        }

        /// <summary>
        /// Supplies the RecordManager up front, so ConfigureRecordManager skips the ancestor lookup
        /// and cannot throw.
        /// </summary>
        public GridViewItemsControl(RecordManager recordManager)
            : base(recordManager)
        {
            KeyDown += new KeyEventHandler(GridViewItemsControl_KeyDown);
            ColumnWidthConverter = new ColumnWidthConverter(this);
        }

        
        /// <summary>
        /// Every DataSourceChanged on the table definition rebuilds the items source, header and
        /// widths through InitializeDataSource.
        /// </summary>
        protected override void OnTableDefinitionInitialized(EventArgs e)
        {
            base.OnTableDefinitionInitialized(e);

            TableDefinition.DataSourceChanged += delegate(object sender, EventArgs eventArgs)
            {
                InitializeDataSource();
            };
        }

        /// <summary>
        /// Without a RecordManager there is nothing to bind yet; OnInitialized obtains one later.
        /// </summary>
        protected override void Initialize()
        {
            if (RecordManager != null)
                InitializeDataSource();
        }

        #endregion

        #region Used Events handling
        /// <summary>
        /// Handles the header cells' bubbling reorder event; the event carries its payload in
        /// OriginalSource as a list whose first item is the moved column and second the column at
        /// the drop position.
        /// </summary>
        private void ColumnsReorderingRequested(object sender, RoutedEventArgs e)
        {

            List<IFieldDescriptor> args = e.OriginalSource as List<IFieldDescriptor>;
            
            int positionIndexOld = Columns.IndexOf(args[0] as GridViewDataColumn);           
            int positionIndexNew = Columns.IndexOf(args[1] as GridViewDataColumn);       
            

            // A column not found in Columns gives -1, and the reorder is skipped rather than
            // moving the wrong column.
            if (positionIndexOld != -1 && positionIndexNew != -1)
                ReorderColumns(positionIndexOld, positionIndexNew);

            // Marked handled even when nothing moved, so ancestors never see the header's reorder
            // request.
            e.Handled = true;
        }
       

        /// <summary>
        /// Moves a field descriptor by removing and reinserting it, so newInd is the final index.
        /// Example: [A, B, C] with old 0 and new 2 becomes [B, C] then [B, C, A].
        /// </summary>
        public void ReorderColumns(int oldInd, int newInd)
        {          
            if (oldInd != newInd)
            {
                // The descriptor is captured before RemoveAt so it can be reinserted.
                IFieldDescriptor fieldDescriptor = RecordManager.fieldDescriptors[oldInd];

                //First remove the column from previous position.
                RecordManager.fieldDescriptors.RemoveAt(oldInd);
                //Insert it directly to the new position.
                RecordManager.fieldDescriptors.Insert(newInd, fieldDescriptor);
            }

            // Rebind background to the new fields
            RebindBackgroundToColumns();
        }

        /// <summary>
        /// Background column stripes are bound per column, so they must follow any change in column
        /// order.
        /// </summary>
        private void RebindBackgroundToColumns()
        {
            GridViewBackground gridViewBackground = GetBackGround();

            if (gridViewBackground != null)
                gridViewBackground.BindBackgroundsToColumns();
        }
        
        //Re-creates header cells from the current columns.
        void RefreshCellHeaders()
        {
            // Assumes the template has been applied; the header record is pointed at the current
            // RecordManager before its fields are rebuilt.
            GridViewHeaderRow headerRow = GetHeaderRow();

            headerRow.Record.RecordManager = RecordManager;
            // A new, empty FieldCollection replaces the old one so CreateFields builds cells only
            // for the current columns.
            headerRow.Record.fields = new FieldCollection(headerRow.Record);
            headerRow.CreateFields();            
        }
        #endregion

        #region ///// DataBind - DataSource Changed /////

        /// <summary>
        /// ItemsSource is always pointed at the manager's records; then a null DataSource clears
        /// columns and records, while a real one builds the header, resolves widths and raises
        /// DataSourceChanged.
        /// </summary>
        private void InitializeDataSource()
        {
            ItemsSource = RecordManager.Records;

            // With no data source, stale columns and rows are removed so the grid shows empty.
            if (DataSource == null)
            {

                RecordManager.FieldDescriptors.Clear();
                RecordManager.Records.Clear();
            }
            else
            {
                // Header fields are created before widths are resolved, since width fitting works
                // on the columns the header displays.
                PopulateHeaderRow();
                InitColumnWidths((ColumnsWidthMode)GetValue(GridViewDataControl.ColumnsWidthModeProperty));
                RoutedEventArgs args = new RoutedEventArgs();
                args.RoutedEvent = DataSourceChangedEvent;
                RaiseEvent(args);
            }
        }

        #endregion

        #region ///// Grouping Indentation /////
        
        /// <summary>
        /// Shifts the header and background by the expander indent and re-arranges the rows; calls
        /// with the current indent return at once.
        /// </summary>
        internal void IndentUIToGroupExpanders(double indent)
        {
            // Exact double comparison; any change in indent, however small, triggers realignment.
            if (expanderIndent == indent )
                return;
            
            GetHeaderRow().AlignToExpanderRows(indent);
            GetBackGround().AlignToExpanderRows(indent);

            expanderIndent = indent;
            // The indent is stored before the rows are re-arranged, so arrange passes read the new
            // value.
            RefreshRowsArrange();
        }

        /// <summary>
        /// Only containers the virtualizing panel has realized are invalidated; rows created later
        /// arrange with the current indent anyway.
        /// </summary>
        private void RefreshRowsArrange()
        {
            VirtualizingPanel virtPanel = GetVirtualizingPanel(this);
            for (int i = 0; i < virtPanel.Children.Count; i++)
            {
                virtPanel.Children[i].InvalidateArrange();
            }
        }

        #endregion

        /// <summary>
        /// Group records become group rows and master records become expander rows; the group test
        /// comes first, so a record that is both gets a group row. Any other container record gets
        /// null.
        /// </summary>
        protected override DependencyObject CreateContainer(IContainerRecord containerRecord)
        {
            if (containerRecord is IGroupRecord)
                return new GridViewGroupRow();
            else if (containerRecord is IMasterRecord)
                return new GridViewExpanderRow();
            else
                return null;
        }

        /// <summary>
        /// Plain data records are shown as GridViewRow instances.
        /// </summary>
        protected override DependencyObject CreateItem()
        {
            return new GridViewRow();
        }

        #region ///// Get The Virtual panel /////

        /// <summary>
        /// Before a template exists there is no header row or background to indent, so the call
        /// does nothing.
        /// </summary>
        private void RefreshIndentation()
        {
            if (Template == null) return;

            GridViewHeaderRow headerRow = GetHeaderRow();
            if (headerRow != null)
                headerRow.PerformGroupIndentation();

            GridViewBackground background = GetBackGround();
            if (background != null)
                background.PerformIndentation();
        }

        /// <summary>
        /// Works only when the panel is a GridViewVirtualizingPanel; its cached row heights and
        /// group bounds are refreshed so the scroll extent matches expanded or collapsed content.
        /// </summary>
        public void RefreshScrollExtent()
        {
            GridViewVirtualizingPanel panel = GetVirtualizingPanel(this) as GridViewVirtualizingPanel;
            if (panel != null)
            {
                panel.RefreshItemsPhysicalHeightsCache();
                panel.RefreshGroupBoundsCache();
            }
        }
        #endregion

        /// <summary>
        /// The order matters: ConfigureRecordManager must succeed before ConnectToDataEvents, which
        /// dereferences RecordManager and its columns.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            ConfigureRecordManager();
            Loaded += GridViewItemsControl_Loaded;
            Unloaded += new RoutedEventHandler(GridViewItemsControl_Unloaded);

            ConnectToDataEvents();
            // Subscribed once here and never removed on Unloaded, unlike the events in
            // ConnectToDataEvents, so scroll extent refreshes continue while unloaded.
            RecordManager.ExpandedStateChanged += RecordManager_ExpandedStateChanged;
        }

        /// <summary>
        /// Subscribes to group, sort and two column-collection changes; DisconnectFromDataEvents
        /// removes the same four, and Loaded calls both to avoid double subscription.
        /// </summary>
        private void ConnectToDataEvents()
        {
            RecordManager.GroupsChanged += RecordManager_GroupsChanged;
            RecordManager.SortDescriptions.CollectionChanged += SortDescriptions_CollectionChanged;
            Columns.CollectionChanged += Columns_CollectionChanged;
            ((INotifyCollectionChanged)TableDefinition.FieldDescriptors).CollectionChanged += TableDefinitionColumns_CollectionChanged;
        }

        /// <summary>
        /// Detaching on unload keeps the RecordManager's events from calling into a control that is
        /// out of the tree.
        /// </summary>
        void GridViewItemsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DisconnectFromDataEvents();
        }
        
        /// <summary>
        /// Removing a handler that is not attached has no effect, which is what lets the Loaded
        /// handler call this unconditionally.
        /// </summary>
        private void DisconnectFromDataEvents()
        {
            RecordManager.GroupsChanged -= RecordManager_GroupsChanged;
            RecordManager.SortDescriptions.CollectionChanged -= SortDescriptions_CollectionChanged;
            Columns.CollectionChanged -= Columns_CollectionChanged;
            ((INotifyCollectionChanged)TableDefinition.FieldDescriptors).CollectionChanged -= TableDefinitionColumns_CollectionChanged;
        }

        /// <summary>
        /// Leaves an existing RecordManager alone; otherwise takes the nearest GridViewDataControl
        /// ancestor's, or a dummy one in the designer, and throws at run time when neither is
        /// available.
        /// </summary>
        private void ConfigureRecordManager()
        {
            if (RecordManager == null)
            {
                // try to find a GridView that will provide the RecordManager

                GridViewDataControl gridView = this.GetVisualParent<GridViewDataControl>();

                if (gridView != null)
                {
                    // The control then shares the grid's RecordManager, so events connected later
                    // fire for changes made by the grid itself.
                    RecordManager = gridView.RecordManager;
                }
                else if (DesignerProperties.GetIsInDesignMode(this))
                {
                    // provide the designer with a dummy grid
                    RecordManager = Telerik.Windows.Controls.UI.GridView.DesignTimeDB.CreateRecordManager();
                }
                else
                    throw new InvalidOperationException("GridViewItemsControl needs a RecordManager instance. You must either provide one or nest the control inside a GridViewDataControl.");
            }
        }

        /// <summary>
        /// Expanding or collapsing a record changes row heights, so the panel's height caches must
        /// be rebuilt.
        /// </summary>
        private void RecordManager_ExpandedStateChanged(object sender, EventArgs e)
        {
            RefreshScrollExtent();
        }

        /// <summary>
        /// Regrouping changes the indent of header and background and invalidates any pending new
        /// row.
        /// </summary>
        private void RecordManager_GroupsChanged(object sender, EventArgs e)
        {
            RefreshIndentation();
            HideAddNewRow();
        }

        //Triggeres when column collection inside the GridView is changed.
        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Nothing is done until the manager has created its local fields, or when the
            // collection has become empty.
            if (RecordManager.localFieldsCreated)
            {
                if (RecordManager.FieldDescriptors.Count > 0)
                {
                    // After this assignment the table definition and the manager share one
                    // collection, which is why TableDefinitionColumns_CollectionChanged checks
                    // sender against Columns.
                    RecordManager.TableDefinition.fieldDescriptors = RecordManager.fieldDescriptors;
                
                    // Records are rebuilt for the new column set, the new row is dropped and
                    // header cells are recreated to match.
                    RecordManager.ResetRecords();
                    HideAddNewRow();
                    RefreshCellHeaders();
                }
            }
        }       

        //Triggers when the grid's columns change once bound: the record manager's copy, which the
        //header and the rows use, is refilled from them (until a reorder makes both one collection).
        private void TableDefinitionColumns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // When the sender is Columns itself the two collections are the same object, and the
            // Clear below would empty the source being copied.
            if (sender == Columns || !RecordManager.localFieldsCreated)
                return;

            // Clear and AddRange run between suspend and resume so the refill happens as one step,
            // followed by a single Reset.
            Columns.SuspendNotifications();
            Columns.Clear();
            Columns.AddRange((GridViewColumnCollection)sender);
            Columns.ResumeNotifications();
            Columns.Reset();
        }

        /// <summary>
        /// A sort change updates each column's sort indicator and cancels any pending new row.
        /// </summary>
        private void SortDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateColumnSortStates();
            HideAddNewRow();
        }

        #region ///// Expander Fit ////

        /// <summary>
        /// For nested grids only: takes the parent row's maximum content height (never below 0),
        /// then trims space left below the last row, and finally asks the grids above to refit.
        /// </summary>
        internal void ExpandToAvailableSpace()
        {
            if (!IsHierarchyRoot)
            {
                Height = Math.Max(0, ParentRow.GetMaximumContentHeight());

                VirtualizingPanel panel = GetVirtualizingPanel(this);

                // With no realized rows there is nothing to measure, so the parent is not asked to
                // refit either.
                if (panel.Children.Count == 0)
                    return;

                UIElement lastChild = panel.Children[panel.Children.Count - 1];
                double lastChildDesiredHeight = lastChild.DesiredSize.Height;
                Point lastChildPosition = lastChild.TransformToAncestor(this).Transform(new Point(0, 0));
                // Space under the last row beyond one extra row height. Example: panel 400 high,
                // last row at Y 200 and 30 high: 400 − (200 + 60) = 140, so Height shrinks by 140.
                double whiteSpaceExtent = panel.ActualHeight - (lastChildPosition.Y + 2 * lastChildDesiredHeight);
                
                if (whiteSpaceExtent > 0)
                    Height -= whiteSpaceExtent;

                // Growing or shrinking this grid changes the parent's content, so the parent
                // refits too; that call climbs again until a root grid is reached.
                InvokeParentGridAutoFit();
            }
        }

        /// <summary>
        /// The parent's ExpandToAvailableSpace calls this method again, so refitting walks up the
        /// nested grids until one is the hierarchy root or none is found.
        /// </summary>
        internal void InvokeParentGridAutoFit()
        {
            if (!IsHierarchyRoot)
            {
                GridViewItemsControl parentGridItemsControl = this.GetVisualParent<GridViewItemsControl>();
                if (parentGridItemsControl != null)
                    parentGridItemsControl.ExpandToAvailableSpace();
            }
        }

        #endregion

        //Called by HeaderCells to know their star size.
        internal double GetStarSizeInPixels()
        {
            // Returns the unit from the last InitColumnWidths call, or 0 before one has run.
            return this.starUnitSizeInPixels;
        }        

        /// <summary>
        /// Non-data columns are skipped; every data column gets None, Ascending or Descending from
        /// the manager's sort descriptions.
        /// </summary>
        private void UpdateColumnSortStates()
        {
            foreach (GridViewColumn gridViewColumn in Columns)
            {
                GridViewDataColumn dataColumn = gridViewColumn as GridViewDataColumn;

                if (dataColumn == null)
                    continue;

                // Matching is by the column's UniqueName against each description's PropertyName.
                SortDescription? description = GetCorrespondingSortDescription(dataColumn);

                if (!description.HasValue)
                {
                    dataColumn.SortingState = SortingState.None;
                }
                else
                {
                    if (description.Value.Direction == ListSortDirection.Ascending)
                        dataColumn.SortingState = SortingState.Ascending;
                    else
                        dataColumn.SortingState = SortingState.Descending;
                }
            }
        }

        /// <summary>
        /// Returns the first description whose PropertyName equals the column's UniqueName, or null
        /// when the column is not sorted.
        /// </summary>
        private SortDescription? GetCorrespondingSortDescription(GridViewDataColumn dataColumn)
        {
            foreach (var sd in RecordManager.SortDescriptions)
            {
                if (sd.PropertyName == dataColumn.UniqueName)
                    return sd;
            }

            return null;
        }

        #region ///// Template Settings Region ////

        /// <summary>
        /// Runs after each template application: hooks horizontal scroll sync, gives the header row
        /// its record, adds the header-cell event handlers, and lets a nested grid's parent refit.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast with as yields null if the part is missing, and the next line dereferences
            // it, so the template must contain PART_ItemsScrollViewer.
            ScrollViewer scrollViewer = Template.FindName("PART_ItemsScrollViewer", this) as ScrollViewer;
            scrollViewer.ApplyTemplate(); // prevents null reference exception on first load without any control references
            // This handler keeps header, new row and background in line with horizontal scrolling
            // and tracks the visible rows height.
            scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;

            InitializeHeaderRow();

            // Header click and reorder handling are attached here because the header cells exist
            // only once the template does.
            WireUpEvents();

            if (!IsHierarchyRoot)
                InvokeParentGridAutoFit();
        }

        /// <summary>
        /// Ensures the header has a record tied to the RecordManager, then builds its cells; does
        /// nothing beyond that when the template has no header row.
        /// </summary>
        private void PopulateHeaderRow()
        {
            InitializeHeaderRow();

            GridViewHeaderRow headerRow = GetHeaderRow();

            if (headerRow != null)
                headerRow.CreateFields();
        }  
  
        /// <summary>
        /// Reset and Remove notifications carry no NewItems, so only added records have their
        /// fields reset.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.NewItems == null)
                return;

            foreach (Record rec in e.NewItems)
            {
                rec.ResetFields();
            }            
        }
        
        /// <summary>
        /// Reuses the header's existing record if any; otherwise creates a HeaderRecord; in both
        /// cases the record is pointed at this control's RecordManager.
        /// </summary>
        private void InitializeHeaderRow()
        {
            GridViewHeaderRow headerRow = GetHeaderRow();

            if (headerRow == null)
                return;

            if (headerRow.Record != null)
            {
                InitializeRowData(headerRow.Record);
            }
            else
            {
                HeaderRecord fieldHeaderRecord = new HeaderRecord();
                InitializeRowData(fieldHeaderRecord);

                headerRow.Record = fieldHeaderRecord;
            }
        }

        /// <summary>
        /// The only per-record setup needed here is attaching the RecordManager.
        /// </summary>
        private void InitializeRowData(Record row)
        {
            row.RecordManager = this.RecordManager;
        }

        #endregion

        /// This is called from the HorScrollViewer too.
        /// <param name="change">The Render width/height in pixels should be passed.</param>
        internal void UpdateVisibleColumnWidth(double change, bool isGroupRowIndentCompensation)
        {
            // In compensation mode the value replaces the previous compensation instead of adding
            // to it. Example: width 500 including 20 of compensation, change 40: 500 − 20 + 40 =
            // 520.
            if (isGroupRowIndentCompensation)
            {
                VisibleColumnsWidth -= groupRowIndentCompensation;
                groupRowIndentCompensation = change;
                VisibleColumnsWidth += groupRowIndentCompensation;

                return;
            }

            // Otherwise the change is a plain delta applied to the current width.
            this.VisibleColumnsWidth += change;
        }

        /// <summary>
        /// Measures the width used by all columns, then lets AutoSetColumnWidthRange spread the
        /// remaining space over the columns from startIndex onward; columns before it are counted
        /// but never changed.
        /// </summary>
        internal void FitColumnsToAvailableWidth(int startIndex)
        {
            ScrollViewer scrollViewer = (ScrollViewer)Template.FindName("PART_ItemsScrollViewer", this);

            // The same 20-pixel scrollbar allowance as InitColumnWidths is removed from the
            // viewport.
            double availableWidth = scrollViewer.ViewportWidth - 20;
            double occupiedWidth = 0;
            double starsAmount = 0;

            // Columns before startIndex count at their current pixel width, star ones converted
            // with the stored unit size.
            for (int i = 0; i < startIndex; i++)
            {
                if (Columns[i].Width.IsStar)
                {
                    occupiedWidth += Columns[i].Width.Value * starUnitSizeInPixels;
                }
                else
                {
                    occupiedWidth += Columns[i].Width.Value;
                }
            }

            // Star factors are summed only from startIndex, so whether stars absorb the gap
            // depends on the columns being resized.
            for (int i = startIndex; i < Columns.Count; i++)
            {
                double width = Columns[i].Width.Value;

                if (Columns[i].Width.IsStar)
                {
                    width *= starUnitSizeInPixels;
                    starsAmount += Columns[i].Width.Value;
                }
                else if (Columns[i].Width.IsAuto)
                {
                    // Auto columns count with their measured auto-fit width, since an Auto
                    // GridLength's Value is not a pixel width.
                    width = ((GridViewDataColumn)Columns[i]).AutofitWidth;
                }

                occupiedWidth += width;
            }

            // Widths are changed first and the layout is updated straight after, so the new widths
            // take effect at once.
            AutoSetColumnWidthRange(startIndex, starsAmount, availableWidth, occupiedWidth);

            this.UpdateLayout();
        }
        
        /// <summary>
        /// Spreads the free space evenly: if star columns exist from startIndex, only they take a
        /// share; otherwise every column from startIndex is counted. Example: available 600 less 1
        /// is 599, occupied 499, two star columns: each gains 50, so a 1* column at 100 pixels per
        /// star becomes an absolute 150.
        /// </summary>
        private void AutoSetColumnWidthRange(int startIndex, double starsAmount, double availableWidth, double occupiedWidth)
        {
            // One pixel is kept back so the columns end just inside the viewport.
            availableWidth -= 1; // Avoid showing hor. ScrollBar 
            
            double freeSpace = availableWidth - occupiedWidth; // Available space

            // Decides whether only star columns, or all columns from startIndex, share the gap.
            bool isStar = starsAmount > 0;
            int affectedWidthCellsCount = 0;

            for (int i = startIndex; i < Columns.Count; i++)
            {
                if (!isStar || Columns[i].Width.IsStar)
                    affectedWidthCellsCount++;
            }

            // The gap is distributed evenly
            double widthGap = freeSpace / affectedWidthCellsCount;

            // Only absolute and star widths are rewritten; each result is floored at 0 so a
            // negative gap cannot give a negative width.
            for (int i = startIndex; i < Columns.Count; i++)
            {
                if (!isStar || Columns[i].Width.IsStar)
                {
                    if(Columns[i].Width.IsAbsolute)
                        Columns[i].Width = new GridLength(Math.Max(0, Columns[i].Width.Value + widthGap));

                    // Star columns are rewritten as absolute pixel widths, so afterwards
                    // GetFixedColumnsWidth counts them and they no longer scale with the star
                    // unit.
                    if (Columns[i].Width.IsStar)
                        Columns[i].Width = new GridLength(Math.Max(0, Columns[i].Width.Value * starUnitSizeInPixels + widthGap));

                }
            }
        }

        /// <summary>
        /// Finishes a group-panel drag: a release over the panel just clears its selection, while a
        /// release elsewhere during a drag asks the panel to remove that field's grouping.
        /// </summary>
        protected override void OnPreviewMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            if (DragDropManager.IsMouseOverTarget(GridViewGroupPanel, new DragDropManager.GetPositionDelegate(e.GetPosition)))
            {
                this.GridViewGroupPanel.selectedItem = null;
                return;
            }

            if (this.GridViewGroupPanel != null)
            {
                // Both a selected group item and an active drag adorner are needed, so a simple
                // click without dragging removes nothing.
                if (this.GridViewGroupPanel.selectedItem != null && this.DragDropManager.DragAdorner != null)
                {
                    GroupingRequestedEventArgs eventArgs = new GroupingRequestedEventArgs(this.GridViewGroupPanel.selectedItem.Field.FieldDescriptor.UniqueName);
                    eventArgs.Action = GroupingEventAction.Remove;
                    eventArgs.DragIsFromGridViewHeader = true;
                    eventArgs.RoutedEvent = GridViewGroupPanel.GroupingRequestedEvent;

                    this.GridViewGroupPanel.RaiseEvent(eventArgs);
                }
                // Cleared in every case so the next mouse-up does not act on a stale selection.
                this.GridViewGroupPanel.selectedItem = null;
            }
        }

        // The rows' own ScrollViewers mark every wheel event handled, so the grid scrolls its rows before they see it.
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);

            // Acts only when the wheel event comes from inside this grid and not from a nested
            // grid, so each level scrolls its own rows.
            if ((e.OriginalSource as DependencyObject).GetVisualParent<GridViewItemsControl>() == this)
            {
                ScrollViewer scrollViewer = (ScrollViewer)Template.FindName("PART_ItemsScrollViewer", this);
                // A negative delta is a wheel turn toward the user, which scrolls one line down;
                // anything else scrolls one line up.
                if (e.Delta < 0)
                    scrollViewer.LineDown();
                else
                    scrollViewer.LineUp();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Turns Up and Down into a SelectionKey event carrying the key and the current modifiers;
        /// the key event itself is left unhandled.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // The source may be this control itself or an element inside it; either way the
                // nearest GridViewItemsControl must be this one, so nested grids raise their own
                // event.
                GridViewItemsControl gridViewItemsControl = e.OriginalSource as GridViewItemsControl ?? (e.OriginalSource as UIElement).GetVisualParent<GridViewItemsControl>();

                if (gridViewItemsControl == this)
                {
                    SelectionKeyEventArgs args = new SelectionKeyEventArgs();
                    args.RoutedEvent = GridViewItemsControl.SelectionKeyEvent;
                    args.Key = e.Key;
                    args.KeyModifiers = Keyboard.Modifiers;

                    this.RaiseEvent(args);
                }
            }
        }




        // Wiring up Headercell Sorting events
        private void WireUpEvents()
        {
            // Both events bubble up from header cells, so one handler on this control serves every
            // header cell.
            AddHandler(GridViewHeaderCell.LeftMouseUponHeaderCellEvent, new RoutedEventHandler(GridViewItemsControl_LeftMouseUpOnHeaderCell));
            AddHandler(GridViewHeaderCell.ColumnsReorderingEvent, new RoutedEventHandler(ColumnsReorderingRequested));
        }

        /// <summary>
        /// Header cell click: a sortable field raises SortingRequested with its unique name; with
        /// Shift held alone it asks to add a sort description, otherwise to replace the existing
        /// ones.
        /// </summary>
        void GridViewItemsControl_LeftMouseUpOnHeaderCell(object sender, RoutedEventArgs e)
        {
            GridViewHeaderCell element = (GridViewHeaderCell)e.OriginalSource;

            // A header cell without a field returns without marking the event handled.
            if (element.Field == null)
                return;

            if (element.Field.FieldDescriptor.CanSort())
            {
                SortingRequestedEventArgs args = new SortingRequestedEventArgs();
                args.RoutedEvent = GridViewItemsControl.SortingRequestedEvent;
                args.SortPropertyName = element.Field.FieldDescriptor.UniqueName;
                // Exact comparison, so Ctrl+Shift counts as not Shift and replaces the sort.
                if (Keyboard.Modifiers == ModifierKeys.Shift) 
                {
                    args.AddNewSortDescription = true;
                }
                else
                {
                    args.AddNewSortDescription = false;
                }

                RaiseEvent(args);
            }
            // Handled even for unsortable columns, so the click stops at this control.
            e.Handled = true;
        }

        #region /// Get Row Presenters ///

        /// <summary>
        /// Returns null before a template is applied or when the template has no header row, which
        /// callers check.
        /// </summary>
        internal GridViewHeaderRow GetHeaderRow()
        {
            return ( (Template != null)   ? ( this.GetChildByName("PART_HeaderRow") as GridViewHeaderRow) : null);
        }
        #endregion

        #region ///// Horizontal Scroll /////

        /// <summary>
        /// Syncs horizontal offset on any horizontal scroll and recomputes the visible rows height
        /// when the viewport or extent height changes.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Events whose Source is not a ScrollViewer are ignored.
            if (!(e.Source is ScrollViewer)) return;

            if (e.HorizontalChange != 0)
                UpdateHorizontalOffset(((ScrollViewer)sender).HorizontalOffset);

            if(e.ViewportHeightChange != 0 || e.ExtentHeightChange != 0)
                UpdateVisibleRowsHeight();
             
        }

        private void UpdateVisibleRowsHeight()
        {
            ScrollViewer scrollViewer = (ScrollViewer)Template.FindName("PART_ItemsScrollViewer", this);
            // The smaller of content and viewport height. Example: extent 150 and viewport 400
            // gives 150, so a short list's background ends at its last row.
            this.VisibleRowsHeight = Math.Min(scrollViewer.ExtentHeight, scrollViewer.ViewportHeight);
            
            FitBackgroundToVisibleRowsHeight();
        }

        /// <summary>
        /// Only applies when the background has opted in through FitToVisibleRowsHeight.
        /// </summary>
        private void FitBackgroundToVisibleRowsHeight()
        {
            GridViewBackground gridViewBackground = GetBackGround();

            if (gridViewBackground != null && gridViewBackground.FitToVisibleRowsHeight)
                    gridViewBackground.Height = this.VisibleRowsHeight;
        }

        /// <summary>
        /// Header row, new row and background are outside the scrolled rows, so each is moved to
        /// the same offset; any missing part is skipped.
        /// </summary>
        private void UpdateHorizontalOffset(double horizontalOffset)
        {
            GridViewHeaderRow headerRow = GetHeaderRow();
            if (headerRow != null)
                headerRow.SetHorizontalScrollOffset(horizontalOffset);

            GridViewNewRow newRow = GetNewRow();
            if (newRow != null)
                newRow.SetHorizontalScrollOffset(horizontalOffset);

            GridViewBackground gridViewBackground = GetBackGround();
            if (gridViewBackground != null)
                gridViewBackground.SetHorizontalScrollOffset(horizontalOffset);
        }

        /// <summary>
        /// Null before a template is applied or when the template has no add-new row.
        /// </summary>
        private GridViewNewRow GetNewRow()
        {
            return  (  ( Template != null)  ?  ( this.GetChildByName("PART_AddNewRow") as GridViewNewRow)  :  null  );
        }

        /// <summary>
        /// Null before a template is applied or when the template has no background part.
        /// </summary>
        private GridViewBackground GetBackGround()
        {
            return ((Template != null) ? (this.GetChildByName("PART_GridViewBackground") as GridViewBackground) : null);
        }

        #endregion

        #region /// Helper methods //

        /// <summary>
        /// Depth-first search of the visual tree returning the first VirtualizingPanel found,
        /// checking each child before its descendants; returns null if there is none.
        /// </summary>
        public static VirtualizingPanel GetVirtualizingPanel(UIElement element)
        {
            int count = VisualTreeHelper.GetChildrenCount(element);

            for (int i = 0; i < count; i++)
            {
                UIElement uie = (UIElement)VisualTreeHelper.GetChild(element, i);

                if (uie is VirtualizingPanel)
                    return (VirtualizingPanel)uie;

                // Descends into a child only after it is known not to be a panel itself.
                VirtualizingPanel childPanel = GetVirtualizingPanel(uie);

                if (childPanel != null)
                    return childPanel;
            }

            return null;
        }

        /// <summary>
        /// Height left in the panel below the given expander row. Example: panel 500 high and row
        /// offset 320 gives 180.
        /// </summary>
        internal double GetMaxAvailableHeightToExpander(GridViewExpanderRow gridViewExpanderRow)
        {
            VirtualizingPanel virtPanel = GetVirtualizingPanel(this);

            // VisualTreeHelper.GetOffset is relative to the row's visual parent, so this matches
            // the panel's coordinates only when the row is a direct child of the panel.
            double topCoordinate = VisualTreeHelper.GetOffset(gridViewExpanderRow).Y;

            return virtPanel.ActualHeight - topCoordinate;
        }
        #endregion


        /// <summary>
        /// Lookup is delegated entirely to the RecordManager.
        /// </summary>
        public Record FindRecord(object data)
        {
            return RecordManager.FindRecord(data);
            
        }

        /// <summary>
        /// A null record is ignored; otherwise the panel must be a GridViewVirtualizingPanel, which
        /// scrolls the record into view.
        /// </summary>
        public void BringRecordIntoView(Record record)
        {
            if (record != null)
            {
                ((GridViewVirtualizingPanel)GetVirtualizingPanel(this)).BringRecordIntoView(record);
            }
        }

        /// <summary>
        /// Finds the record for a data item first; an item with no record is ignored.
        /// </summary>
        public void BringDataItemIntoView(object data)
        {
            Record record = FindRecord(data);
            if (record != null)
            {
                ((GridViewVirtualizingPanel)GetVirtualizingPanel(this)).BringRecordIntoView(record);
            }
        }

        #region ///// AddNewRow /////

        /// <summary>
        /// Escape ends editing of the current cell; Insert toggles the add-new row unless the
        /// enclosing RadGridView is read-only.
        /// </summary>
        void GridViewItemsControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is not marked handled, so ancestors still receive it.
            if (e.Key == Key.Escape && CellInEditMode != null)
            {
                CellInEditMode.IsInEditMode = false;
            }

            if (e.Key == Key.Insert)
            {
                // A read-only grid ignores Insert without marking it handled.
                if (this.GetVisualParent<RadGridView>().IsReadOnly)
                    return;

                // The row's current visibility decides the toggle: a visible new row is hidden, a
                // hidden one is shown with a fresh item.
                if (this.GetChildByName("PART_AddNewRow").Visibility == Visibility.Visible)
                {
                    HideAddNewRow();
                }
                else
                {
                    ShowAddNewRow();
                }

                // Insert is consumed whether the row was shown or hidden.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Missing PART_AddNewRow means there is no new row to hide, so the call does nothing.
        /// </summary>
        private void HideAddNewRow()
        {
            GridViewNewRow newRow = this.GetChildByName("PART_AddNewRow") as GridViewNewRow;

            if (newRow != null)
            {
                HideNewRow(newRow);
            }
        }
        
        /// <summary>
        /// Unloads the row, clears its editors, detaches its record and collapses it, in that
        /// order, so the next ShowAddNewRow starts from empty editors and a new record.
        /// </summary>
        private static void HideNewRow(GridViewNewRow newRow)
        {
            newRow.GridViewRowUnload();

            ClearEditorValues(newRow);

            newRow.Record = null;
            newRow.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only GridViewCell items have editors; other cell types in the row are left alone.
        /// </summary>
        private static void ClearEditorValues(GridViewNewRow newRow)
        {
            foreach (GridViewCellBase cell in newRow.Items)
            {
                GridViewCell gridViewCell = cell as GridViewCell;
                if (gridViewCell != null)
                    gridViewCell.Editor.Value = null;
            }
        }

        /// <summary>
        /// Shows the new row with a fresh data item in edit mode; when no item can be created the
        /// row is hidden instead.
        /// </summary>
        internal void ShowAddNewRow()
        {
            GridViewNewRow newRow = this.GetChildByName("PART_AddNewRow") as GridViewNewRow;

            if (newRow == null)
                return;

            // May return null when the source list does not allow new items and no handler of the
            // adding-new event supplied one.
            object newItem = CreateNewDataItem();

            if (newItem != null)
            {
                newRow.Record = Record.CreateRecord(newItem);
                // The record joins the RecordManager but gets DataSourceIndex -1, an index no
                // existing source row has.
                newRow.Record.RecordManager = RecordManager; 
                ((IDataRecord)newRow.Record).DataSourceIndex = -1;
                
                newRow.Record.IsInEditMode = true;
                newRow.ResetTemplate();

                newRow.Visibility = Visibility.Visible;
            }
            else
            {
                HideNewRow(newRow);
            }
        }

        /// <summary>
        /// Prefers the data source's own IBindingList.AddNew when allowed; otherwise the enclosing
        /// RadGridView's OnAddingNewDataItem is given a chance to supply the object.
        /// </summary>
        private object CreateNewDataItem()
        {
            object newItem = null;
            // Only a source implementing IBindingList can create items itself; anything else falls
            // through to the RadGridView.
            IBindingList bindingList = RecordManager.TableDefinition.DataSource as IBindingList;

            if (bindingList != null && bindingList.AllowNew)
            {
                // AddNew changes the source list, so the RecordManager is suspended around it
                // before being told which item is the new one.
                RecordManager.SuspendNotifications();
                newItem = bindingList.AddNew();
                RecordManager.ResumeNotifications();

                RecordManager.SetNewDataItem(newItem);
            }
            else
            {
                // Any NewObject set by the RadGridView's handling is used; if none is set the item
                // stays null.
                GridViewAddingNewEventArgs args = new GridViewAddingNewEventArgs(this);

                this.GetVisualParent<RadGridView>().OnAddingNewDataItem(args);

                newItem = args.NewObject;
            }

            // In a nested grid under a table relation, the new child item receives the key values
            // of the parent row so it belongs to that parent.
            if (ParentRow != null && TableDefinition.Relation is TableRelation)
            {
                if (newItem != null)
                {
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(newItem);
                    
                    TableRelation relation = TableDefinition.Relation as TableRelation;
                    // Each pair copies the parent record's field value into the same-numbered
                    // child property. Example: a pair mapping a parent field to a child field
                    // copies the parent row's value of the first into the new item's second.
                    foreach (FieldDescriptorNamePair pair in relation.FieldNames)
                    {
                        object value = ParentRow.Record.Fields[pair.ParentFieldDescriptorName].Value;
                        ObjectDataBinder.SetValue(newItem, pair.ChildFieldDescriptorName, value);
                    }
                }
            }

            return newItem;
        }

        #endregion


         /// <summary>
         /// Lets the drag manager pick the header cell under the pointer as a drag candidate.
         /// </summary>
         private void GridViewItemsControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {   
            this.DragDropManager.SelectGridViewHeaderCellToDrag(e);
        }

        /// <summary>
        /// Completes or cancels a header cell drag on button release.
        /// </summary>
        private void GridViewItemsControl_PreviewLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DragDropManager.DragDropGridViewHeaderCell(e);
        }

        /// <summary>
        /// Moves the drag adorner with the pointer; DragDropManager is created on Loaded, so this
        /// relies on Loaded having run.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
             this.DragDropManager.SetDragAdorner(e);
        }

        /// <summary>
        /// Shows the drag adorner again when the pointer re-enters the grid.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            this.DragDropManager.AddDragAdorner();
        }

        /// <summary>
        /// Removes the drag adorner when the pointer leaves, so no adorner is left drawn outside
        /// the grid.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            this.DragDropManager.RemoveDragAdorner();
        }
    }
}
