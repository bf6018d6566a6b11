/*
 * Expandable grid rows that show nested child tables. RadExpanderRowItem copies its record's
 * IsExpanded and calls LazyLoadContents whenever the record reports that property changed; that
 * call raises the bubbling ExpanderRowStateChanged event. GridViewExpanderRow overrides the call
 * so that, the first time it is needed, a ChildDataControlsPresenter one hierarchy level deeper is
 * placed into the ExpandSite presenter before the event fires. On Loaded, it binds IsExpanded two
 * way to the record, reports its expander indent to the items control and builds its cells. It
 * also sets a floor for expanded content height and shifts its scroll container sideways with a
 * render transform.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;
using Telerik.Windows.Controls.UI.Cells;

namespace Telerik.Windows.Controls.UI
{
    public class RadExpanderRowItem : UI.GridView.Rows.GridViewRowItem, IContainerItem
    {
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(RadExpanderRowItem), new UIPropertyMetadata(false));

        /// <summary>
        /// Raised by LazyLoadContents with this row as source, after any subclass has filled the
        /// expander content.
        /// </summary>
        public static readonly RoutedEvent ExpanderRowStateChangedEvent =
            EventManager.RegisterRoutedEvent("ExpanderRowStateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadExpanderRowItem));

        public event RoutedEventHandler ExpanderRowStateChanged
        {
            add
            {
                this.AddHandler(ExpanderRowStateChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ExpanderRowStateChangedEvent, value);
            }
        }
        public bool IsExpanded
        {
            get
            {
                return (bool)this.GetValue(IsExpandedProperty);
            }
            set
            {
                this.SetValue(IsExpandedProperty, value);
            }
        }

        internal virtual void LazyLoadContents()
        {
            var args = new RoutedEventArgs(RadExpanderRowItem.ExpanderRowStateChangedEvent);
            args.Source = this;

            this.RaiseEvent(args);
        }

        protected internal TableDefinitionCollection ChildTableDefinitions
        {
            get
            {
                return this.Record.RecordManager.ChildTableDefinitions;
            }
        }

        /// <summary>
        /// Null when the record is not an IMasterRecord.
        /// </summary>
        protected internal RadCollection<RecordManager> ChildRecordManagers
        {
            get
            {
                IMasterRecord record = this.Record as IMasterRecord;
                if (record != null)
                    return record.ChildRecordManagers;
                return null;
            }
        }
        
        private Record subscribedRecord;

        /// <summary>
        /// IsExpanded is copied only from container records. The handler is removed from the
        /// record subscribed before it is added, so a row given another record stops following the
        /// old one, and assigning the same record again does not subscribe it twice.
        /// </summary>
        protected override void OnRecordChanged()
        {
            IContainerRecord record = this.Record as IContainerRecord;
            if (record != null)
                this.IsExpanded = record.IsExpanded;
            if (this.subscribedRecord != null)
                this.subscribedRecord.PropertyChanged -= new PropertyChangedEventHandler(Record_PropertyChanged);
            this.subscribedRecord = this.Record;
            this.Record.PropertyChanged += new PropertyChangedEventHandler(Record_PropertyChanged);
            base.OnRecordChanged();
        }

        /// <summary>
        /// Compares against the dependency property's registered name, "IsExpanded", so only a
        /// record property with exactly that name starts lazy loading; every other change is
        /// ignored.
        /// </summary>
        private void Record_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == RadExpanderRowItem.IsExpandedProperty.Name)
                this.LazyLoadContents();
        }
    }
}

namespace Telerik.Windows.Controls.UI
{
    [TemplatePart(Name = "PART_HierarchyChildPresenter", Type = typeof(HierarchyChildPresenter))]
    [TemplatePart(Name = "PART_NavigationPresenter", Type = typeof(NavigationPresenter))]
    public class GridViewExpanderRow : RadExpanderRowItem, IHorizontallyScrollable
    {
        /// <summary>
        /// Lower bound, in device-independent pixels, returned by GetMaximumContentHeight whenever
        /// a parent items control is found.
        /// </summary>
        private const double minExpandedHeight = 200;

        public GridViewExpanderRow()
        {
            this.horizontalScroller = new HorizontalScroller(this);
        }

        /// <summary>
        /// Points the default style lookup at this type, so its own theme template, which carries
        /// the hierarchy and navigation parts, is used.
        /// </summary>
        static GridViewExpanderRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewExpanderRow), new FrameworkPropertyMetadata(typeof(GridViewExpanderRow)));
        }

        /// <summary>
        /// Both styles come from the owning grid's RowAppearance, where the base versions return
        /// null.
        /// </summary>
        protected internal override Style GetAlternateStyle(RadGridView radGridView)
        {
            return radGridView.RowAppearance.AlternateExpanderRowStyle;
        }

        protected internal override Style GetNormalStyle(RadGridView radGridView)
        {
            return radGridView.RowAppearance.ExpanderRowStyle;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.Loaded += new RoutedEventHandler(GridViewExpanderRow_Loaded);
        }

        protected override bool IsSelectable()
        {
            return true;
        }

        /// <summary>
        /// Does nothing for a row without a record. The two-way binding writes expander toggles
        /// back to the record's IsExpanded. Child cells are built only once the child presenter
        /// contains PART_RowGrid.
        /// </summary>
        private void GridViewExpanderRow_Loaded(object sender, RoutedEventArgs e )
        {
            if (this.Record == null)
                return;

            var binding = DependencyPropertyExtensions.CreateBindingObject(IsExpandedProperty, BindingMode.TwoWay, (IContainerRecord)this.Record);
            binding.Path.Path = "IsExpanded";
            this.SetBinding(IsExpandedProperty, binding);

            double indent = GetExpanderIndent();

            GridViewItemsControl itemsControl = this.GetVisualParent<GridViewItemsControl>();
            if (itemsControl != null)
                itemsControl.IndentUIToGroupExpanders(indent);

            var childPresenter = this.GetChildByName("PART_HierarchyChildPresenter") as DataCellsPresenter;
            childPresenter.RadRowItem = this;
            if (childPresenter.GetChildByName("PART_RowGrid") != null)
            {
                childPresenter.CreateDataCells();
            }
        }

        /// <summary>
        /// Horizontal distance from the expander's left edge to the origin of its header; a header
        /// that starts 18 pixels in gives 18. The result is 0 when the template has no
        /// PART_Expander.
        /// </summary>
        private double GetExpanderIndent()
        {
            Expander expander = this.GetChildByName("PART_Expander") as Expander;
            if (expander != null)
            {
                return ((Visual)expander.Header).TransformToAncestor(expander).Transform(new Point(0, 0)).X;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// The content is created only once, so later expansions find ExpandSite already filled and
        /// only raise the event. A row whose template lacks ExpandSite, or whose record manager has
        /// no child table definitions, raises nothing.
        /// </summary>
        internal override void LazyLoadContents()
        {
            var expandSite = (ContentPresenter)this.GetChildByName("ExpandSite");
            if (expandSite == null)
                return;
            if (this.ChildTableDefinitions == null)
                return;
            if (expandSite.Content == null)
            {
                RecordManager recordManager = this.ChildRecordManagers[0];
                ChildDataControlsPresenter childPresenter = new ChildDataControlsPresenter();
                childPresenter.ParentRow = this;
                childPresenter.DataContext = this.ChildRecordManagers;
                childPresenter.HierarchyLevel = this.GetLevelInHierarchy();
                expandSite.Content = childPresenter;
            }

            base.LazyLoadContents();
        }

        /// <summary>
        /// If this row reads level 0, its child presenter gets level 1.
        /// </summary>
        private int GetLevelInHierarchy()
        {
            return 1 + (int)GetValue(ChildDataControlsPresenter.HierarchyLevelProperty);
        }

        IList<GridViewDataControl> dataControls;
        /// <summary>
        /// Created on first read; ChildDataControlCreated and ChildDataControlRemoved add and
        /// remove its entries.
        /// </summary>
        public IList<GridViewDataControl> ChildDataControls
        {
            get
            {
                if (this.dataControls == null)
                {
                    this.dataControls = new List<GridViewDataControl>();
                }
                return this.dataControls;
            }
        }

        internal void ChildDataControlCreated(GridViewDataControl child)
        {
            this.ChildDataControls.Add(child);
        }

        internal void ChildDataControlRemoved(GridViewDataControl child)
        {
            this.ChildDataControls.Remove(child);
        }

        protected internal override GridViewCellBase CreateItem()
        {
            return new GridViewCell();
        }

        public override ContentControl CreateIndentItem()
        {
            return new GridViewIndentCell();
        }

        /// <summary>
        /// Binds each new cell's properties, CellStyle among them, to its column; this is skipped
        /// while the row has no parent items control.
        /// </summary>
        protected internal override void RowItemCreated(GridViewCellBase item, IFieldDescriptor fieldDescriptor, ColumnDefinition columnDefinition, Grid rowGrid, int index)
        {
            if (this.ParentGrid != null)
                GridViewColumn.BindCellPropertiesToColumn(item, fieldDescriptor, columnDefinition, ParentGrid, GridViewColumn.CellStyleProperty);
            ((GridViewCell)item).EditCommitted += new EventHandler<FieldRoutedEventArgs>(Cell_EditCommitted);
        }

        /// <summary>
        /// Writes a committed edit of one of this row's own cells to the master record's data item,
        /// as GridViewRow does; edits in the child grids bubble past without reaching it.
        /// </summary>
        private void Cell_EditCommitted(object sender, FieldRoutedEventArgs e)
        {
            ObjectDataBinder.SetValue(this.Record, e.Field.FieldDescriptor.UniqueName, e.NewValue);
        }

        /// <summary>
        /// The height the items control reports for this row, minus the row's own height, but never
        /// below 200. With 500 reported and a row 30 high, the result is 470; with 180 reported, it
        /// is 200. Outside an items control, the result is 0.
        /// </summary>
        internal double GetMaximumContentHeight()
        {
            GridViewItemsControl itemsControl = this.GetVisualParent<GridViewItemsControl>();
            if (itemsControl != null)
            {
                double maxAvailableHeightToExpander = itemsControl.GetMaxAvailableHeightToExpander(this);

                return Math.Max(minExpandedHeight, maxAvailableHeightToExpander - this.ActualHeight);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Holds the offset that ArrangeOverride applies; it is changed only through
        /// SetHorizontalScrollOffset.
        /// </summary>
        HorizontalScroller horizontalScroller;
        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            this.horizontalScroller.SetHorizontalScrollOffset(newHorizontalOffset);
        }

        /// <summary>
        /// The base arrange runs first, then the scroll container's content is moved left by the
        /// scroll offset, so an offset of 120 gives a translation of -120. The full arrangeBounds
        /// is returned even when PART_PartialScrollContainer is absent.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);

            ScrollViewer scrollViewer = (ScrollViewer)this.GetChildByName("PART_PartialScrollContainer");
            if (scrollViewer == null)
                return arrangeBounds;

            HorizontalScroller.ConfigureHorizontalOffsetRenderTransform((UIElement)scrollViewer.Content, -this.horizontalScroller.HorizontalScrollOffset);
            return arrangeBounds;
        }
    }
}
