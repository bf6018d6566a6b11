using Telerik.Windows.Controls.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;
using Telerik.Windows.Controls.Core.Data;
using System.Collections.Generic;
using System;
namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Handles rendering of child items (virtualized) while keeping a constant total ScrollableHeight
    /// for any number of items by using a One-Way Stretching algorithm for Items.
    /// </summary>
    public class VirtualizingPanelBase : VirtualizingPanel
    {
        private ItemsControl parentItemsControl;
        private double verticalOffset;
        internal double lastChildOffset;
        internal List<Pair<int, int>> GroupBoundsCache;
        private int startIndex;
        private ScrollViewer scrollOwner;
        private int indexInGroup;
        private double horizontalOffset;

        internal static readonly RoutedEvent LastChildGeneratedEvent =
            EventManager.RegisterRoutedEvent("LastChildGenerated", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VirtualizingPanelBase));

        internal event RoutedEventHandler LastChildGenerated
        {
            add
            {
                this.AddHandler(LastChildGeneratedEvent, value);
            }
            remove
            {
                this.RemoveHandler(LastChildGeneratedEvent, value);
            }
        }

        internal event EventHandler OnGroupBoundsCacheRefreshed;

        protected int StartIndex
        {
            get
            {
                return this.startIndex;
            }
            set
            {
                this.startIndex = value;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.IsItemsHost = true;
        }

        public ScrollViewer ScrollOwner
        {
            get
            {
                return this.scrollOwner;
            }
            set
            {
                this.scrollOwner = value;
            }
        }

        public virtual void SetVerticalOffset(double offset)
        {
            verticalOffset = offset;

            // The call to this method is inside MeasureOverride so we need to take into account that sometimes the panel is not arranged after that
            // That causes the ScrollOwner.InvalidateScrollInfo() to trigger a panel Measure that finishes before the current panel's Measre, thus invalidating the arguments that are passed to the current Measure
            // We could have :
            // OuterRGVPanel.Measure can cause InnerRGVPanel.Measure that doesn't finish up to the point where OuterRGVPanel.Arrange comes in
            // Because there's not Arrange to nullify what the Measure did, the Measure measPass on InnerRGVPanel is no longer valid
            // The arrangement was stopped because scrollOwner.ActualHeight is 0 since the InnerRGVPanel haven't been arranged yet, thus blocking the measpass for this call since it comes from the Measure of the panel.
            if (this.ScrollOwner != null)
                this.ScrollOwner.InvalidateScrollInfo();

            this.InvalidateMeasure();
        }

        protected bool IsGrouping
        {
            get
            {
                return this.ParentItemsControl.Items.Count > 0 && this.ParentItemsControl.Items[0] is GroupRecord;
            }
        }

        protected int IndexInGroup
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

        public double VerticalOffset
        {
            get
            {
                return verticalOffset;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return this.horizontalOffset;
            }
            set
            {
                this.horizontalOffset = value;
            }
        }

        /// <summary>
        /// Gets the items control that is displayed by this item's panel.
        /// </summary>
        public ItemsControl ParentItemsControl
        {
            get
            {
                if (parentItemsControl == null)
                {
                    parentItemsControl = ItemsControl.GetItemsOwner(this);
                }
                return parentItemsControl;
            }
        }

        /// <summary>
        /// Passes the scroll and viewport information to the specified group row.
        /// </summary>
        protected void PassScrollInfoToGroup(GridViewGroupRow groupRow, double flowOffset)
        {
            if (groupRow == this.InternalChildren[0])
            {
                // if the group is the first element
                groupRow.SetVerticalOffset(this.IndexInGroup);
            }
            else
            {
                groupRow.SetVerticalOffset(0);
            }

            this.PassViewportInfoToGroup(flowOffset, groupRow);
            groupRow.InvalidateMeasure();
        }

        protected void SimulateGroupHeaderScroll(GridViewGroupRow child)
        {
            if (child == this.Children[0])
            {
                if (this.IndexInGroup > 0)
                {
                    ((GridViewGroupRow)this.Children[0]).ToggleHeaderVisibility(Visibility.Collapsed);
                }
                else
                {
                    ((GridViewGroupRow)this.Children[0]).ToggleHeaderVisibility(Visibility.Visible);
                }
            }
            else
            {
                child.ToggleHeaderVisibility(Visibility.Visible);
            }
        }

        protected static int GetGroupRecordLogicalHeight(GroupRecord groupRecord)
        {
            if (groupRecord.Records.Count == 0) return 0;
            if (groupRecord.IsExpanded == false)
            {
                return 1;
            }

            int height = 1; // add one for the header
            // if this is not first level group
            if (groupRecord.Records[0] is GroupRecord)
            {
                foreach (GroupRecord gr in groupRecord.Records)
                {
                    height = height + GetGroupRecordLogicalHeight(gr);
                }
            }
            else
            {
                height = height + groupRecord.Records.Count; /*each record has height of 1*/
            }
            return height;
        }

        internal static bool IsElementBottomVisible(double elementOffset, double physicalViewportHeight, UIElement child)
        {
            return (elementOffset + child.DesiredSize.Height < physicalViewportHeight);
        }

        protected void CleanUpItems(int firstVisibleItemIndex, int lastVisibleItemIndex)
        {

            // Loop backwards so that we don't fall into the trap of adjusting our index based on deleted items
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            for (int index = children.Count - 1; index >= 0; index--)
            {
                GeneratorPosition position = new GeneratorPosition(index, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(position);

                // Remove the item if it scrolled out of view
                if (itemIndex < firstVisibleItemIndex || itemIndex > lastVisibleItemIndex)
                {
                    generator.Remove(position, 1);
                    this.RemoveInternalChildRange(index, 1);
                }
            }
        }

        /// <summary>
        /// Recalculates the offsets of the groups based on their index, location and expanded state.
        /// </summary>
        protected virtual void RefreshGroupOffsets()
        {
            if (this.GroupBoundsCache == null)
            {
                this.RefreshGroupBoundsCache();
            }
            Pair<int, int> startPoint = this.GetGroupIndexAndIndexInGroup((int)this.VerticalOffset, 0, this.GroupBoundsCache.Count);
            this.StartIndex = startPoint.First;
            this.IndexInGroup = startPoint.Second;
        }

        #region Overrided Methods

        protected override Size ArrangeOverride(Size finalSize)
        {
            double flowOffset = 0;

            for (int childIndex = 0; childIndex < this.Children.Count; childIndex++)
            {
                UIElement child = this.Children[childIndex];

                this.ArrangeChild(flowOffset, child);

                if (child is GridViewGroupRow)
                {
                    GridViewGroupRow groupRow = (GridViewGroupRow)child;
                    if (groupRow.IsExpanded)
                    {
                        flowOffset += child.DesiredSize.Height;
                    }
                    else
                    {
                        flowOffset += groupRow.HeaderHeight;
                    }
                    SimulateGroupHeaderScroll(groupRow);
                }
                else
                {
                    flowOffset += child.DesiredSize.Height;
                }
            }
            if (this.ScrollOwner != null)
                this.ScrollOwner.InvalidateScrollInfo();
            return finalSize;
        }

        protected virtual void ArrangeChild(double flowOffset, UIElement child)
        {
            if (child is IHorizontallyScrollable)
            {
                double childWidth = this.CalculateChildWidth(child);

                // groups don't resize after we change their expanded state so
                // do it here.
                if (child is GridViewGroupRow)
                {
                    GridViewGroupRow group = (GridViewGroupRow)child;
                    group.IsExpanded = ((GroupRecord)group.Record).IsExpanded;
                }
                Rect rect = new Rect(0, flowOffset, childWidth, child.DesiredSize.Height);
                child.Arrange(rect);
                ((IHorizontallyScrollable)child).SetHorizontalScrollOffset(this.HorizontalOffset);
            }
            else
            {
                Rect rect = new Rect(-this.HorizontalOffset, flowOffset, child.DesiredSize.Width, child.DesiredSize.Height);
                child.Arrange(rect);
            }

            if (child is GridViewExpanderRow)
            {
                RadExpanderRowItem expanderRow = (RadExpanderRowItem)child;
                if (expanderRow.IsExpanded)
                {
                    expanderRow.LazyLoadContents();
                }
            }
            this.UpdateStandardHeights(child);
        }

        protected virtual double CalculateChildWidth(UIElement child)
        {
            if (this.ScrollOwner != null)
                return Math.Max(child.DesiredSize.Width, this.ScrollOwner.ExtentWidth);
            else
                return child.DesiredSize.Width;
        }

        private void UpdateStandardHeights(UIElement child)
        {
            GridViewVirtualizingPanel gridViewPanel = this.GetGridViewVirtualizingPanel();
            if (gridViewPanel == null)
                return;

            if (gridViewPanel.standardGridViewRowHeight == 0 && child is GridViewRow)
            {
                gridViewPanel.standardGridViewRowHeight = child.DesiredSize.Height;
                gridViewPanel.RefreshItemsPhysicalHeightsCache();
            }
            else if (gridViewPanel.standardGridViewExpanderRowHeight == 0 && child is GridViewExpanderRow)
            {
                if (!((GridViewExpanderRow)child).IsExpanded)
                {
                    // Collapsed GridViewExpanderRow will always be GridViewExpanderRowHeight
                    gridViewPanel.standardGridViewExpanderRowHeight = child.DesiredSize.Height;
                    gridViewPanel.RefreshItemsPhysicalHeightsCache();
                }
            }
            else if (gridViewPanel.standardGridViewGroupRowHeight == 0 && child is GridViewGroupRow)
            {
                GridViewGroupRow groupRow = (GridViewGroupRow)child;
                if (!groupRow.IsExpanded)
                {
                    // Collapsed GridViewGroupRowHeight will always be GridViewGroupRowHeight
                    gridViewPanel.standardGridViewGroupRowHeight = child.DesiredSize.Height;
                }
                else
                {
                    gridViewPanel.standardGridViewGroupRowHeight = groupRow.HeaderHeight;
                }
                gridViewPanel.RefreshItemsPhysicalHeightsCache();
            }
        }

        private GridViewVirtualizingPanel GetGridViewVirtualizingPanel()
        {
            if (this is GridViewVirtualizingPanel)
                return (GridViewVirtualizingPanel)this;

            return this.GetVisualParent<GridViewVirtualizingPanel>();
        }

        protected virtual void PassViewportInfoToGroup(double flowOffset, GridViewGroupRow groupRow)
        {
        }


        protected void RealizeChild(int childIndex, UIElement child, IItemContainerGenerator generator)
        {
            if (childIndex >= this.InternalChildren.Count)
                AddInternalChild(child);
            else
                InsertInternalChild(childIndex, child);

            generator.PrepareItemContainer(child);
        }

        /// <summary>
        /// Generates a subset of the item containers based on the available size.
        /// </summary>
        protected Size GenerateChildren(int childIndex,
            double flowOffset, int lastVisibleItemIndex, int firstVisibleItemIndex, GeneratorPosition startPos)
        {
            double maxItemWidth = 0.0;

            bool keepGenerating = true;
            bool newlyRealized;

            using (ItemContainerGenerator.StartAt(startPos, GeneratorDirection.Forward, true))
            {
                while (keepGenerating)
                {
                    UIElement child = this.ItemContainerGenerator.GenerateNext(out newlyRealized) as UIElement;
                    // null means we ran out of items to generate
                    // or that we exhausted the physical viewport height
                    // this acts as a database query TOP keyword
                    if (child == null)
                    {
                        this.lastChildOffset = flowOffset;
                        NotifyLastChildRendered();
                        break;
                    }

                    if (newlyRealized)
                        RealizeChild(childIndex, child, this.ItemContainerGenerator);

                    if (child is GridViewGroupRow)
                    {
                        PassScrollInfoToGroup((GridViewGroupRow)child, flowOffset);
                    }
                    keepGenerating = HasUnrealizedChildren(flowOffset, child, lastVisibleItemIndex);

                    // Measure the child so the desired size is correct
                    child.Measure(new Size(Double.MaxValue, Double.MaxValue));

                    // remember the largest child
                    maxItemWidth = Math.Max(maxItemWidth, child.DesiredSize.Width);
                    // push the next child down by this child's height
                    flowOffset += child.DesiredSize.Height;

                    lastVisibleItemIndex++;

                    ChildGenerated(keepGenerating);

                    childIndex++;
                }
            }

            if (this.InternalChildren.Count - (lastVisibleItemIndex - firstVisibleItemIndex) > 0)
                CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            return new Size(maxItemWidth, flowOffset);
        }

        protected virtual bool HasUnrealizedChildren(double flowOffset, UIElement child, int lastVisibleItemIndex)
        {
            return false;
        }

        /// <summary>
        /// Allows derived classes to act on an item being generated.
        /// </summary>
        /// <param name="realizeNext">
        /// True if more children are being generated after this child.
        /// </param>
        protected virtual void ChildGenerated(bool realizeNext)
        {
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            this.ResetVisibleItems();
            this.RefreshGroupBoundsCache();
            base.OnItemsChanged(sender, args);
        }

        internal void ResetVisibleItems()
        {
            this.ItemContainerGenerator.RemoveAll();
            this.RemoveInternalChildRange(0, this.InternalChildren.Count);
            this.InvalidateMeasure();
        }

        internal void RefreshGroupBoundsCache()
        {
            if (this.GroupBoundsCache != null)
                this.GroupBoundsCache.Clear();
            else
                this.GroupBoundsCache = new List<Pair<int, int>>();

            if (this.ParentItemsControl.Items.Count == 0)
                return;

            if (this.ParentItemsControl.Items[0] is GroupRecord)
            {
                int groupBeginOffset = 0;
                foreach (GroupRecord group in this.ParentItemsControl.Items)
                {
                    Pair<int, int> availableSpace = new Pair<int, int>();
                    availableSpace.First = groupBeginOffset;
                    groupBeginOffset = groupBeginOffset + VirtualizingPanelBase.GetGroupRecordLogicalHeight(group) - 1;
                    availableSpace.Second = groupBeginOffset;
                    groupBeginOffset++;
                    this.GroupBoundsCache.Add(availableSpace);
                }
            }

            if (this.OnGroupBoundsCacheRefreshed != null)
                this.OnGroupBoundsCacheRefreshed(this, new EventArgs());
        }

        internal Pair<int, int> GetGroupIndexAndIndexInGroup(int vertOffset, int beginIndex, int endIndex)
        {
            Pair<int, int> ret = new Pair<int, int>();
            if (this.GroupBoundsCache.Count == 0)
                return ret;

            int current = beginIndex + (endIndex - beginIndex) / 2;
            if (this.GroupBoundsCache[current].First <= vertOffset
              && this.GroupBoundsCache[current].Second >= vertOffset)
            {
                ret.First = current;
                ret.Second = vertOffset - this.GroupBoundsCache[current].First;
            }
            else
            {
                if (current == beginIndex)
                {
                    if (current != 0)
                    {
                        ret.First = current;
                        ret.Second = this.GroupBoundsCache[current].Second - this.GroupBoundsCache[current].First;
                    }
                    else
                    {
                        ret.First = 0;
                        ret.Second = 0;
                    }
                    return ret;
                }

                if (this.GroupBoundsCache[current].First > vertOffset)
                {
                    ret = this.GetGroupIndexAndIndexInGroup(vertOffset, beginIndex, current);
                }
                else
                {
                    ret = this.GetGroupIndexAndIndexInGroup(vertOffset, current, endIndex);
                }
            }

            return ret;
        }

        #endregion

        protected void NotifyLastChildRendered()
        {
            RoutedEventArgs e = new RoutedEventArgs(LastChildGeneratedEvent);
            e.Source = this;
            this.RaiseEvent(e);
        }
    }
}

namespace Telerik.Windows.Controls.UI.GridView
{
    /// <summary>
    /// Handles rendering of child items (virtualized) while keeping a constant total ScrollableHeight
    /// for any number of items by using a One-Way Stretching algorithm for Items.
    /// </summary>
    public class GroupVirtualizingPanel : VirtualizingPanelBase
    {
        private GridViewGroupRow parentGridViewGroupRow;
        public GroupVirtualizingPanel()
            : base()
        {
        }

        #region Properties
        internal GridViewGroupRow ParentGridViewGroupRow
        {
            get
            {
                if (this.parentGridViewGroupRow == null)
                    this.parentGridViewGroupRow = (GridViewGroupRow)ItemsControl.GetItemsOwner(this);
                return this.parentGridViewGroupRow;
            }
        }
        #endregion

        #region Overrided Methods

        protected override void PassViewportInfoToGroup(double flowOffset, GridViewGroupRow groupRow)
        {
            // use remaining height available to the parent group
            groupRow.PhysicalViewPortHeightAvailable = this.ParentGridViewGroupRow.PhysicalViewPortHeightAvailable - flowOffset;
        }

        /// <summary>
        /// Measures the size of the panel and its children.
        /// </summary>
        /// <param name="availableSize">The available size that is given by the layout system.</param>
        /// <returns>Desired size of this panel.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // when we create the group virtualizing panel the GridViewGroupRow has already set a
            // pixel offset to apply if we are the panel for the first group it may be 0, but we need to
            // keep offsetting by verticalOffset for any group after the first 1.
            this.SetVerticalOffset(this.ParentGridViewGroupRow.VerticalOffset);

            this.IndexInGroup = this.ParentGridViewGroupRow.IndexInGroup;
            if (this.IsGrouping)
                this.RefreshGroupOffsets();
            else
                this.StartIndex = (int)this.VerticalOffset;

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            GeneratorPosition startPosition = generator.GeneratorPositionFromIndex(this.StartIndex);
            int childIndex = startPosition.Index;
            if (startPosition.Offset != 0)
                // real only needed if offset != 0
                childIndex++;

            double flowOffset = 0;

            int firstRealizedItemIndex = this.StartIndex;
            int lastVisibleItemIndex = this.StartIndex;
            // Generate child items as needed until our height is filled 
            Size size = this.GenerateChildren(childIndex,
                flowOffset, lastVisibleItemIndex, firstRealizedItemIndex, startPosition);

            // we must measure the grouprow
            // this measure must be called with at least one custom value
            // otherwise the availableSize of the GridViewGroupRow
            // would be the same (infinity, InfiniteHeight) which would lead to all the group's items
            // beeing rendered (because the group is always in the viewport)
            base.MeasureOverride(new Size(size.Width, Math.Max(size.Height, 0)));

            return new Size(size.Width, size.Height);
        }

        protected override double CalculateChildWidth(UIElement child)
        {
            return Math.Max(child.DesiredSize.Width, this.ActualWidth);
        }

        /// <summary>
        /// Sets the horizontal offset of the panel.
        /// </summary>
        /// <param name="offset">The offset in virtual units.</param>
        public void SetHorizontalOffset(double offset)
        {
            this.HorizontalOffset = offset;
            this.InvalidateMeasure();
        }

        protected override bool HasUnrealizedChildren(double flowOffset, UIElement child, int lastVisibleItemIndex)
        {
            return VirtualizingPanelBase.IsElementBottomVisible(flowOffset, this.parentGridViewGroupRow.PhysicalViewPortHeightAvailable, child) && lastVisibleItemIndex < this.ParentItemsControl.Items.Count - 1;
        }
        #endregion
    }

}
