/*
 * A grid row for one group: it shows a header expander, hosts the group's nested rows and scrolls
 * its header sideways with the grid. The row's and the expander's IsExpanded are both two-way
 * bound to the GroupRecord, and a change to the row's IsExpanded makes the enclosing
 * GridViewVirtualizingPanel rebuild its group-bounds and row-height caches. The row also listens
 * to its parent virtualizing panel's cache-refresh event and then refreshes its own inner
 * GroupVirtualizingPanel. LogicalHeight counts the header plus visible descendant rows, and
 * CreateContainer and CreateItem supply containers for nested records.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.Core;
using Telerik.Windows.Controls.Core.Data;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls.UI.GridView;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Represents a group row container. It is used by the <see cref="RadGridView"/>.
    /// </summary>
    public class GridViewGroupRow : RadRowContainerItem, IHorizontallyScrollable
    {
        /// <summary>
        /// Holds the horizontal offset that ArrangeOverride applies to the header content and the
        /// inner panel.
        /// </summary>
        private HorizontalScroller horizontalScroller;
        /// <summary>
        /// Inner panel, found on first use by a depth-first search of this row's visual subtree and
        /// cached afterwards.
        /// </summary>
        private GroupVirtualizingPanel groupVirtualizingPanel;
        /// <summary>
        /// Expander template part, looked up once and then cached.
        /// </summary>
        private GridViewExpander gridViewExpander;

        internal double PhysicalViewPortHeightAvailable;
        internal int VerticalOffset;
        int indexInGroup;
        /// <summary>
        /// Panel whose refresh event this row subscribes to in OnApplyTemplate; the handler is
        /// removed on Unloaded and added again on Loaded.
        /// </summary>
        private VirtualizingPanelBase parentVirtualizingPanel = null;

        /// <summary>
        /// Groups start expanded by default, and every change refreshes the enclosing panel's
        /// caches.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            "IsExpanded",
            typeof(bool),
            typeof(GridViewGroupRow),
            new UIPropertyMetadata(true, IsExpandedPropertyChanged));

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewGroupRow"/> class.
        /// </summary>
        public GridViewGroupRow()
        {
            this.horizontalScroller = new HorizontalScroller(this);
        }

        static GridViewGroupRow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(GridViewGroupRow), new FrameworkPropertyMetadata(typeof(GridViewGroupRow)));
        }

        private static void IsExpandedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Finds the nearest GridViewItemsControl ancestor; without one, no caches are
            // refreshed.
            UIElement groupItemsControl = (sender as GridViewGroupRow).GetVisualParent<GridViewItemsControl>();
            if (groupItemsControl != null)
            {
                GridViewVirtualizingPanel panel = GridViewItemsControl.GetVirtualizingPanel(groupItemsControl) as GridViewVirtualizingPanel;
                if (panel != null)
                {
                    // Both caches are rebuilt because expanding or collapsing changes which rows
                    // are shown and so the heights the panel lays out.
                    panel.RefreshGroupBoundsCache();
                    panel.RefreshItemsPhysicalHeightsCache();
                }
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

        public double HeaderHeight
        {
            get
            {
                // Returns 0 when the expander part is missing. Otherwise it returns the border's
                // DesiredSize, which has meaning only after a measure pass.
                GridViewExpander expander = GetGroupExpander();
                if(expander != null)
                    return ((Border)expander.Template.FindName("PART_GroupExpanderBorder", expander)).DesiredSize.Height;
                return 0;
            }
        }

        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            // The stored offset takes effect when ArrangeOverride reads it back.
            this.horizontalScroller.SetHorizontalScrollOffset(newHorizontalOffset);
        }

        private GridViewExpander GetGroupExpander()
        {
            if (gridViewExpander == null)
                gridViewExpander = this.Template.FindName("PART_GroupExpander", this) as GridViewExpander;

            return gridViewExpander;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.Loaded += GridViewGroupRow_Loaded;
            this.Unloaded += GridViewGroupRow_Unloaded;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // After the base arrange, the header content is translated by the negated offset, so
            // an offset of 40 moves it 40 units left, opposite to the scroll.
            base.ArrangeOverride(arrangeBounds);

            GridViewExpander groupExpander = (GridViewExpander)this.Template.FindName("PART_GroupExpander", this);
            if (groupExpander == null)
                return arrangeBounds;

            ScrollViewer headerScroller = (ScrollViewer)groupExpander.Template.FindName("PART_HeaderScroller", groupExpander);
            if (headerScroller == null)
                return arrangeBounds;

            HorizontalScroller.ConfigureHorizontalOffsetRenderTransform((UIElement)headerScroller.Content,
                                                                        -this.horizontalScroller.HorizontalScrollOffset);
            
            // The property getter performs the lazy lookup, so the field is filled by the time it
            // is used.
            if (this.GroupVirtualizingPanel != null)
                this.groupVirtualizingPanel.SetHorizontalOffset(this.horizontalScroller.HorizontalScrollOffset);

            return arrangeBounds;
        }

        private void GridViewGroupRow_Loaded(object sender, RoutedEventArgs e)
        {
            // Record must be a GroupRecord here, or the cast throws; the row's IsExpanded then
            // follows the record in both directions.
            Binding b = IsExpandedProperty.CreateBindingObject(BindingMode.TwoWay, (GroupRecord)this.Record);
            b.Path.Path = "IsExpanded";
            SetBinding(IsExpandedProperty, b);

            // Unloaded removed the panel's refresh handler: add it again, once.
            if (this.parentVirtualizingPanel != null)
            {
                this.parentVirtualizingPanel.OnGroupBoundsCacheRefreshed -= new EventHandler(GridViewGroupRow_OnGroupBoundsCacheRefreshed);
                this.parentVirtualizingPanel.OnGroupBoundsCacheRefreshed += new EventHandler(GridViewGroupRow_OnGroupBoundsCacheRefreshed);
            }

            RenderSpecialColumns();
        }

        private void GridViewGroupRow_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.parentVirtualizingPanel != null)
            {
                // Removing the handler stops the panel from refreshing, and holding a reference
                // to, a row that has left the tree.
                this.parentVirtualizingPanel.OnGroupBoundsCacheRefreshed -= new EventHandler(GridViewGroupRow_OnGroupBoundsCacheRefreshed);
            }
        }

        internal void ToggleHeaderVisibility(Visibility visibility)
        {
            // Hiding the header border keeps the nested rows visible; the expander part must
            // exist, or the call throws.
            Border border = (Border)GetGroupExpander().Template.FindName("PART_GroupExpanderBorder", GetGroupExpander());
            if (border != null)
                border.Visibility = visibility;
        }

        internal GroupVirtualizingPanel GroupVirtualizingPanel
        {
            get
            {
                if (this.groupVirtualizingPanel == null)
                    this.groupVirtualizingPanel = GetVirtualizingPanel(this);
                return this.groupVirtualizingPanel;
            }
        }

        internal int LogicalHeight
        {
            get
            {
                // DataContext must be a GroupRecord. A collapsed group counts as one line, its
                // header.
                if (((GroupRecord)this.DataContext).IsExpanded)
                    return GetGroupLogicalHeight((GroupRecord)this.DataContext);

                return 1;
            }
        }

        /// <summary>
        /// Counts 1 for the header and 1 per child, except that an expanded nested group counts its
        /// own total. For example, three children, one of them an expanded group with two records,
        /// give 1 + 1 + 1 + (1 + 2) = 6.
        /// </summary>
        private int GetGroupLogicalHeight(GroupRecord groupRecord)
        {
            int height = 1;

            for (int i = 0; i < groupRecord.Records.Count; i++)
            {
                if (groupRecord.Records[i] is GroupRecord && ((GroupRecord)groupRecord.Records[i]).IsExpanded)
                {
                    height += GetGroupLogicalHeight((GroupRecord)groupRecord.Records[i]);
                }
                else
                    height += 1;
            }

            return height;
        }

        /// <summary>
        /// Called when a new template is applied to the group row.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Walks up the visual tree to the nearest VirtualizingPanelBase ancestor, or null at
            // the root.
            this.parentVirtualizingPanel = GetParentVirtualizingPanel(this) as VirtualizingPanelBase;
			
            if (this.parentVirtualizingPanel != null)
            {
                this.parentVirtualizingPanel.OnGroupBoundsCacheRefreshed += new EventHandler(GridViewGroupRow_OnGroupBoundsCacheRefreshed);
            }

            // Depends on the template containing PART_GroupExpander, which InitializeExpander
            // binds.
            this.InitializeExpander();
        }

        private UIElement GetParentVirtualizingPanel(UIElement element)
        {
            UIElement parent = (UIElement)VisualTreeHelper.GetParent(element);

            if (parent == null)
                return null;

            if (parent is VirtualizingPanelBase)
                return parent;

            return GetParentVirtualizingPanel(parent);
        }

        private void GridViewGroupRow_OnGroupBoundsCacheRefreshed(object sender, EventArgs e)
        {
            // Keeps the inner panel's group bounds in step whenever the outer panel rebuilds its
            // own.
            if (this.GroupVirtualizingPanel != null)
                this.GroupVirtualizingPanel.RefreshGroupBoundsCache();
        }

        /// <summary>
        /// Performs the proper indent in the group expander according to the group level.
        /// </summary>
        private void RenderSpecialColumns()  
        {
            if (this.Record == null)
                return;

            GridViewExpander expander = (GridViewExpander)this.Template.FindName("PART_GroupExpander", this);
            if (expander == null)
                return;

            // The group's Level sets how far the expander header is indented.
            expander.PerformGroupIndentation(((GroupRecord)this.Record).Level);
        }

        /// <summary>
        /// Initializes the expander's IsExpanded to be TwoWay bound with the GroupRecord.IsExpanded property.  
        /// </summary>
        private void InitializeExpander()
        {
            GridViewExpander expander = this.GetGroupExpander();

            // Binding to the same record property as the row keeps the expander, the row and the
            // record in agreement whichever one is toggled.
            Binding b = Expander.IsExpandedProperty.CreateBindingObject(BindingMode.TwoWay, (GroupRecord)this.Record);
            b.Path.Path = "IsExpanded";
            expander.SetBinding(Expander.IsExpandedProperty, b);
        }

        protected override DependencyObject CreateContainer(IContainerRecord containerRecord)
        {
            // Group records get a nested group row and master records get an expander row;
            // anything else returns null, so BaseItemsControl falls back to CreateItem.
            if (containerRecord is IGroupRecord)
                return new GridViewGroupRow();
            else if (containerRecord is Core.Data.IMasterRecord)
                return new GridViewExpanderRow();

            return null;
        }

        protected override DependencyObject CreateItem()
        {
            return new GridViewRow();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Invalidates the inner panel so it is measured again whenever this row is.
            if (this.GroupVirtualizingPanel != null)
                this.GroupVirtualizingPanel.InvalidateMeasure();

            // Stretch is reapplied on every measure, overriding any alignment set by a style.
            this.HorizontalAlignment = HorizontalAlignment.Stretch;

            return base.MeasureOverride(constraint);
        }

        public void SetVerticalOffset(int offset)
        {
            // Lowers the offset by one and clamps it at zero, so 5 becomes 4 and both 0 and 1
            // become 0.
            this.VerticalOffset = Math.Max(offset - 1, 0);
        }

        private static GroupVirtualizingPanel GetVirtualizingPanel(UIElement element)
        {
            // The search is depth-first: it descends into each child before checking the next
            // sibling, so a panel deep inside an earlier child is found before a direct child that
            // comes later.
            int count = VisualTreeHelper.GetChildrenCount(element);

            for (int i = 0; i < count; i++)
            {
                UIElement child = (UIElement)VisualTreeHelper.GetChild(element, i);
                if (child is GroupVirtualizingPanel)
                    return child as GroupVirtualizingPanel;

                GroupVirtualizingPanel virtualizingPanel = GetVirtualizingPanel(child);
                if (virtualizingPanel != null)
                    return virtualizingPanel;
            }

            return null;
        }

        public int IndexInGroup
        {
            get
            {
                return this.indexInGroup;
            }
            set
            {
                this.indexInGroup = value;
            }
        }
    }
}
