/*
 * A virtualizing panel for grid records that implements IScrollInfo and scrolls vertically by
 * whole rows. It keeps itemsPhysicalHeightsCache, a list of PhysicalToLogicalHeight entries giving
 * the pixel top of each group header and each row of an expanded group, together with the group
 * index and index in group of that row. RefreshItemsPhysicalHeightsCache rebuilds the list from
 * the standard row heights when items change, and expander rows that change state shift later
 * entries through UpdateItemPhysicalHeightCache. SetVerticalOffset snaps every requested offset to
 * an entry top through the binary search GetIndexFromVerticalOffset and records itemCurrentIndex.
 * The line, page and bring-into-view commands, and RealizeChildren when it picks the first record
 * to generate, all work from that index. Horizontal scrolling uses a plain pixel offset, and the
 * extent width is taken from the width of the last realized children.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Telerik.Windows.Controls.Core.Data;
using System.Collections.Generic;
using Telerik.Windows.Controls.Core;


namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// A System.Windows.Controls.Panel that arranges the joined items (records) within RadGridView's ItemsControl host.
    /// Uses virtualization.
    /// </summary>
    public class GridViewVirtualizingPanel : VirtualizingPanelBase, IScrollInfo
    {

        /// <summary>
        /// Pixel step for LineLeft and LineRight, and so for horizontal mouse wheel scrolling too.
        /// </summary>
        private const double HorizontalScrollStep = 10;
        /// <summary>
        /// Fallback height used by the cache builders wherever a standard row height is still 0, so
        /// offsets still grow; three unknown-height rows get offsets 0, 20 and 40.
        /// </summary>
        private const double DummyHeight = 20;

        /// <summary>
        /// Index into itemsPhysicalHeightsCache of the row at the top of the viewport. It is
        /// written by SetVerticalOffset and RefreshGroupOffsets and read by LineUp, LineDown and
        /// RealizeChildren.
        /// </summary>
        private int itemCurrentIndex;
        /// <summary>
        /// Width of the children realized in the last measure pass; RealizeChildren sets it through
        /// SetExtentWidth.
        /// </summary>
        private double extentWidth;
        /// <summary>
        /// Set from the rendered width in OnRenderSizeChanged; the page commands use it as the
        /// horizontal page size.
        /// </summary>
        private double viewportWidth;

        /// <summary>
        /// The cache builders treat a value of 0 as unknown and use DummyHeight instead.
        /// </summary>
        internal double standardGridViewRowHeight;
        internal double standardGridViewExpanderRowHeight;
        internal double standardGridViewGroupRowHeight;

        //Holds pairs with physical to logical heights
        internal List<PhysicalToLogicalHeight> itemsPhysicalHeightsCache;

        #region IScrollInfo Properties

        /// <summary>
        /// Gets or sets a value that indicates whether the container can scroll horizontally.
        /// </summary>
        public bool CanHorizontallyScroll { get; set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the container can scroll vertically.
        /// </summary>
        public bool CanVerticallyScroll { get; set; }

        /// <summary>
        /// Gets the vertical size of the extent.
        /// </summary>
        public double ExtentHeight { get; set; }

        /// <summary>
        /// Gets the horizontal size of the extent.
        /// </summary>
        public double ExtentWidth
        {
            // Adds the X translation of the panel's TranslateTransform, if there is one, to the
            // realized width. With a width of 800 and X = -100 the extent is 700.
            get
            {
                TranslateTransform transform = this.RenderTransform as TranslateTransform;

                if (transform == null)
                    return this.extentWidth;
                else
                    return this.extentWidth + transform.X;
            }
        }

        /// <summary>
        /// Scrolls left within the content by one logical unit.
        /// </summary>
        public void LineLeft()
        {
            if (this.HorizontalOffset > 0)
            {
                this.SetHorizontalOffset(this.HorizontalOffset - HorizontalScrollStep);
            }
        }

        /// <summary>
        /// Scrolls right within the content by one logical unit.
        /// </summary>
        public void LineRight()
        {
            // Steps right only while the offset is below the last full-viewport position.
            if (this.HorizontalOffset < this.ExtentWidth - this.ViewportWidth)
            {
                this.SetHorizontalOffset(this.HorizontalOffset + HorizontalScrollStep);
            }
        }

        /// <summary>
        /// Scrolls down within content by one logical unit.
        /// </summary>
        public void LineDown()
        {
            // Moves to the top of the next cache entry rather than by a fixed pixel amount, so one
            // step scrolls exactly one row, group header or expander row. Nothing happens at the
            // end of the extent or at the last entry.
            if (this.VerticalOffset < this.ExtentHeight - this.ViewportHeight)
            {
                if (this.itemCurrentIndex < this.itemsPhysicalHeightsCache.Count - 1)
                {
                    this.SetVerticalOffset(this.itemsPhysicalHeightsCache[this.itemCurrentIndex + 1].Offset);
                }
            }
        }

        /// <summary>
        /// Scrolls up within content by one logical unit.
        /// </summary>
        public void LineUp()
        {
            // Moves to the top of the previous entry; at the first entry this does nothing.
            if (this.itemCurrentIndex > 0)
            {
                this.SetVerticalOffset(this.itemsPhysicalHeightsCache[this.itemCurrentIndex - 1].Offset);
            }
        }

        /// <summary>
        /// Forces content to scroll until the coordinate space of a System.Windows.Media.Visual object is visible.
        /// Supports distinguishing between physical and logical units when scrolling to
        ///  provide appropriate logical unit scrolling (for example, when scrolling between table rows). 
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // Returns an empty Rect without scrolling; records are scrolled into view through
            // LinearBringIntoView and BringRecordIntoView.
            return new Rect();
        }

        /// <summary>
        /// Scrolls down within content by the amount specified by the System.Windows.Controls.ScrollViewer.MouseWheelScrollLineDelta property. 
        /// </summary>
        public void MouseWheelDown()
        {
            // One wheel notch moves one row, whatever MouseWheelScrollLineDelta is.
            this.LineDown();
        }

        /// <summary>
        /// Scrolls left within content by the amount specified by the System.Windows.Controls.ScrollViewer.MouseWheelScrollLineDelta property. 
        /// </summary>
        public void MouseWheelLeft()
        {
            this.LineLeft();
        }

        /// <summary>
        /// Scrolls right within content by the amount specified by the System.Windows.Controls.ScrollViewer.MouseWheelScrollLineDelta property. 
        /// </summary>
        public void MouseWheelRight()
        {
            this.LineRight();
        }

        /// <summary>
        /// Scrolls up within content by the amount specified by the System.Windows.Controls.ScrollViewer.MouseWheelScrollLineDelta property. 
        /// </summary>
        public void MouseWheelUp()
        {
            this.LineUp();
        }

        /// <summary>
        /// Scrolls down within content by one page.
        /// </summary>
        public void PageDown()
        {
            // With an extent of 1000 and a viewport of 300, an offset of 500 would move past 700
            // and is set to 700, while an offset of 100 moves to 400. SetVerticalOffset then snaps
            // either value to a row top.
            if (this.VerticalOffset < this.ExtentHeight - this.ViewportHeight)
            {
                //if you scroll more that the amount beneath you, set the VerticalOffset to the last value.
                if (this.VerticalOffset + this.ViewportHeight > this.ExtentHeight - this.ViewportHeight)
                {
                    this.SetVerticalOffset(this.ExtentHeight - this.ViewportHeight);
                }
                else
                {
                    this.SetVerticalOffset(this.VerticalOffset + this.ViewportHeight);
                }
            }
        }

        /// <summary>
        /// Scrolls left within content by one page.
        /// </summary>
        public void PageLeft()
        {
            if (this.HorizontalOffset > 0)
            {
                // Clamped at 0, so paging left never produces a negative offset.
                this.SetHorizontalOffset(Math.Max(0, this.HorizontalOffset - this.viewportWidth));
            }
        }

        /// <summary>
        /// Scrolls right within content by one page.
        /// </summary>
        public void PageRight()
        {
            if (this.HorizontalOffset < this.ExtentWidth)
            {
                // Clamped so the right edge of the viewport stops at the extent width.
                this.SetHorizontalOffset(Math.Min(this.ExtentWidth - this.ViewportWidth, this.HorizontalOffset + this.viewportWidth));
            }
        }

        /// <summary>
        /// Scrolls up within content by one page.
        /// </summary>
        public void PageUp()
        {
            if (this.VerticalOffset > 0)
            {
                // Clamped at 0; SetVerticalOffset then snaps the result to a row top.
                this.SetVerticalOffset(Math.Max(0, this.VerticalOffset - this.ViewportHeight));
            }
        }

        /// <summary>
        /// Sets the amount of horizontal offset.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            // No clamping happens here; the line and page commands limit the value before calling
            // this method.
            this.HorizontalOffset = offset;
            this.InvalidateMeasure();
        }


        /// <summary>
        /// Gets the vertical size of the viewport for this content.
        /// </summary>
        public double ViewportHeight { get; set; }

        /// <summary>
        /// Gets the horizontal size of the viewport for this content.
        /// </summary>
        public double ViewportWidth
        {
            get
            {
                return this.viewportWidth;
            }
        }

        #endregion
        #region API buttons implementation


        /// <summary>
        /// Updates the start index and the index in group
        /// from the current vertical offset.
        /// </summary>
        protected override void RefreshGroupOffsets()
        {
            // The cache is built on first use. The entry at the current vertical offset then
            // supplies StartIndex, which is its group index, and IndexInGroup, which tell the base
            // panel where generation starts.
            if (this.itemsPhysicalHeightsCache == null)
            {
                this.RefreshItemsPhysicalHeightsCache();
            }

            int index = this.GetIndexFromVerticalOffset(this.VerticalOffset, 0, this.itemsPhysicalHeightsCache.Count);

            this.StartIndex = this.itemsPhysicalHeightsCache[index].GroupIndex;
            this.IndexInGroup = this.itemsPhysicalHeightsCache[index].IndexInGroup;
            this.itemCurrentIndex = index;
        }
        /// <summary>
        /// Brings supplied record into view
        /// </summary>
        /// <param name="currentRecord"></param>
        internal void LinearBringIntoView(Record currentRecord)
        {
            // Scrolls down row by row with LineDown until the distance from the current top row to
            // the bottom of the target row fits in the viewport, then scrolls up with LineUp while
            // the target is still above the top row. For example, with the top at 0, the entry
            // after the target at 220 and a viewport of 100, it steps down until 120 pixels or
            // more have been scrolled.
            if (currentRecord != null)
            {
                // The index search can expand collapsed groups as a side effect, so the target row
                // exists afterwards.
                int index = this.GetVisualIndex(this.ParentItemsControl.Items, currentRecord, 0).First;

                if (this.itemsPhysicalHeightsCache != null && index < this.itemsPhysicalHeightsCache.Count - 1)
                {
                    double distance = this.itemsPhysicalHeightsCache[index + 1].Offset - this.itemsPhysicalHeightsCache[this.itemCurrentIndex].Offset;
                    double sum = 0;
                    double oldVerticalOffset = 0;
                    while (distance - sum > this.ViewportHeight)
                    {
                        oldVerticalOffset = this.VerticalOffset;
                        this.LineDown();
                        sum += this.VerticalOffset - oldVerticalOffset;
                    }
                }
                // Covers targets above the current top row: steps up until the top row index is no
                // longer greater than the target index.
                while (index < this.itemCurrentIndex && this.itemCurrentIndex > 0)
                {
                    this.LineUp();
                }
            }
        }

        /// <summary>
        /// Jumps straight to the target row's top. An offset past the last full page is replaced by
        /// ExtentHeight - ViewportHeight, so the viewport stays filled.
        /// </summary>
        internal void BringRecordIntoView(Telerik.Windows.Controls.Core.Data.Record record)
        {
            if (record != null)
            {
                int index = this.GetVisualIndex(this.ParentItemsControl.Items, record, 0).First;

                if (this.itemsPhysicalHeightsCache != null && index < this.itemsPhysicalHeightsCache.Count)
                {
                    double offset = this.itemsPhysicalHeightsCache[index].Offset;

                    if (offset > this.ExtentHeight - this.ViewportHeight)
                    {
                        this.SetVerticalOffset(ExtentHeight - ViewportHeight);
                    }
                    else
                    {
                        this.SetVerticalOffset(offset);
                    }
                }
            }
        }


        /// <summary>
        /// Walks the ParentGroup chain upward until it reaches a group whose Level is no deeper
        /// than the one requested. A group at level 2 asked for level 0 yields its top-level
        /// ancestor; the result is null if the chain ends first.
        /// </summary>
        private GroupRecord GetParentGroupRecord(GroupRecord groupRecord, int level)
        {
            if (groupRecord == null)
                return null;
            else if (groupRecord.Level > level)
            {
                return this.GetParentGroupRecord(groupRecord.ParentGroup, level);
            }
            else
            {
                return groupRecord;
            }
        }

        /// <summary>
        /// Returns the record's row position as First and whether it was found as Second. Groups
        /// that come before the record's group add their logical height. The group that contains
        /// the record adds 1 for its header and then recurses one level deeper. At the level of
        /// data records, the record's GroupIndex is added and the search stops.
        /// </summary>
        private Pair<int, bool> GetVisualIndex(IList itemCollection, Record dataRecord, int level)
        {
            //Interested in the index of the record located
            Pair<int, bool> index = new Pair<int, bool>(0, false);

            foreach (Record record in itemCollection)
            {
                if (record is GroupRecord)
                {
                    int currentLevel = level;

                    GroupRecord currentGroup = (GroupRecord)record;

                    Pair<int, bool> childIndex = new Pair<int, bool>(0, false);

                    //If the given record belongs to the current group
                    if (record.Equals(this.GetParentGroupRecord(dataRecord.ParentGroup, currentLevel)))
                    {
                        index.First += 1;

                        if (!currentGroup.IsExpanded)
                        {
                            // Expands the containing group so the target record gets a row that
                            // can be scrolled to; this changes the group's state for the whole
                            // grid.
                            currentGroup.IsExpanded = true;
                        }
                        childIndex = this.GetVisualIndex((IList)currentGroup.Records, dataRecord, currentLevel + 1);
                        index.First += childIndex.First;
                    }
                    else
                    {
                        // Groups that do not contain the record add their full logical height,
                        // which the base class computes.
                        index.First += VirtualizingPanelBase.GetGroupRecordLogicalHeight(currentGroup);
                    }

                    // A hit in the recursion ends the scan at once, so later sibling groups are
                    // not counted.
                    if (childIndex.Second)
                    {
                        index.Second = true;
                        return index;
                    }
                }
                else
                {
                    // The first non-group item means this list holds data records, so the record's
                    // own GroupIndex gives its position and the scan stops.
                    index.First = ((IDataRecord)dataRecord).GroupIndex;
                    index.Second = true;
                    return index;
                }
            }
            return index;
        }

        #endregion

        /// <summary>
        /// Raises the System.Windows.FrameworkElement.Initialized event. This method
        /// is invoked whenever IsInitialized is set to true internally.
        /// </summary>
        /// <param name="e">The System.Windows.RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.CanVerticallyScroll = true;

            GridViewItemsControl itemsControlHost = this.ParentItemsControl as GridViewItemsControl;
            if (itemsControlHost != null)
            {
                if (itemsControlHost.RecordManager.GroupDescriptions != null)
                {
                    // Regrouping resets scrolling through GroupDescriptions_CollectionChanged.
                    itemsControlHost.RecordManager.GroupDescriptions.CollectionChanged += new NotifyCollectionChangedEventHandler(this.GroupDescriptions_CollectionChanged);
                }
                // Scroll setup waits for Loaded.
                this.Loaded += new RoutedEventHandler(this.GridViewVirtualizingPanel_Loaded);
            }
        }

        private void GridViewVirtualizingPanel_Loaded(object sender, RoutedEventArgs e)
        {
            this.InitializeScrollInfo();
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // The cache is rebuilt before the base handler runs, so any re-measure it triggers
            // sees offsets that match the new items.
            this.RefreshItemsPhysicalHeightsCache();
            base.OnItemsChanged(sender, args);
        }

        /// <summary>
        /// Raises the System.Windows.FrameworkElement.SizeChanged event.
        /// </summary>
        /// <param name="sizeInfo">Details of the old and new size involved in the change.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // The new width becomes the horizontal page size, and the horizontal offset goes back
            // to 0 on every size change.
            this.viewportWidth = sizeInfo.NewSize.Width;

            //Returns the panel to its full width on ReSizeChanges
            this.SetHorizontalOffset(0);

            base.OnRenderSizeChanged(sizeInfo);
            this.InvalidateMeasure();
        }

        private void InitializeScrollInfo()
        {
            // Starts at the top, refreshes the group bounds, resets the horizontal render
            // transform to 0, and listens for expander rows changing state.
            this.SetVerticalOffset(0);
            this.RefreshGroupBoundsCache();//refreshes group physical height caches
            HorizontalScroller.ConfigureHorizontalOffsetRenderTransform(this, 0);

            this.AddHandler(RadExpanderRowItem.ExpanderRowStateChangedEvent, new RoutedEventHandler(this.OnExpanderRowStateChanged));
        }

        /// <summary>
        /// Finds the cache index of the expander row that changed and resizes it by updating the
        /// entry after it. The gap between the two entries' offsets is that row's height:
        /// ActualHeight when the row is expanded, or the standard expander height when it is
        /// collapsed. Limiting the index to Count makes a change to the last row adjust only
        /// ExtentHeight.
        /// </summary>
        private void OnExpanderRowStateChanged(object sender, RoutedEventArgs args)
        {
            int itemIndex = 0;
            GridViewExpanderRow expanderRow;

            //when expanding/collapsing on Ctrl + A on of the ViewportUpdatePanel triggers the event and it's source is weird
            if (args.Source is GridViewExpanderRow)
            {
                expanderRow = (GridViewExpanderRow)args.Source;
                // IndexFromContainer gives -1 for an element that is not a generated container,
                // and the check below then skips the update.
                itemIndex = ((ItemContainerGenerator)this.ItemContainerGenerator).IndexFromContainer(expanderRow);
            }
            else
            {
                expanderRow = (GridViewExpanderRow)args.OriginalSource;
                // When the source is not the row itself, the index is estimated from one row above
                // the current top row plus the row's position among the visible children.
                itemIndex = Math.Max(0, itemCurrentIndex - 1) + GetCurrentIndex(this.Children, expanderRow);
            }
            if (expanderRow !=null)
            {
                //it blocks double cache update cached through UpdatePhysicalHeightFromChild for croup rows
                if (!(itemIndex < 0))
                {
                    if ((expanderRow.Record as IContainerRecord).IsExpanded)
                    {
                        this.UpdateItemPhysicalHeightCache(Math.Min(itemIndex + 1, this.itemsPhysicalHeightsCache.Count), expanderRow.ActualHeight);
                    }
                    else
                    {
                        this.UpdateItemPhysicalHeightCache(Math.Min(itemIndex + 1, this.itemsPhysicalHeightsCache.Count), this.standardGridViewExpanderRowHeight);

                    }
                }
            }
        }

        /// <summary>
        /// Counts the visible rows before expanderRow, in display order. A group row counts 1 for
        /// its header plus, when expanded, the rows inside its nested panel, and the count stops
        /// once the target is found in that group or at this level.
        /// </summary>
        private int GetCurrentIndex(UIElementCollection visualChildren, GridViewExpanderRow expanderRow)
        {
            int currentIndex = 0;

            foreach (UIElement element in visualChildren)
            {
                if (element is GridViewGroupRow)
                {
                    currentIndex++;
                    GridViewGroupRow row = (GridViewGroupRow)element;
                    if (row.IsExpanded)
                    {
                        currentIndex += GetCurrentIndex(row.GroupVirtualizingPanel.Children, expanderRow);
                        if (expanderRow.IsDescendantOf(row))
                            break;
                    }
                }
                else
                {
                    if (expanderRow.Equals(element))
                    {
                        break;
                    }
                    currentIndex++;
                }
            }
            return currentIndex;
        }

        /// <summary>
        /// If the group descriptions change, resets the vertical scrolling
        /// and invalidates the measure.
        /// </summary>
        private void GroupDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The cached offsets no longer match the new grouping, so scrolling returns to the
            // top.
            this.SetVerticalOffset(0);

            this.IndexInGroup = 0;//reset the start index in the group
            this.InvalidateMeasure();
        }

        /// <summary>
        /// Infinite sizes are replaced with 0 so the viewport height stays finite; the panel always
        /// asks for exactly the available size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            //In case ItemsControl.ItemsPanel is StackPanel it returns infinity on VerticalAlignment.Stretch
            if (availableSize.Height == double.PositiveInfinity)
                availableSize.Height = 0;
            if (availableSize.Width == double.PositiveInfinity)
                availableSize.Width = 0;

            this.ViewportHeight = availableSize.Height;

            if (this.ParentItemsControl.Items.Count > 0)
            {
                // Children are generated only when there are items.
                this.RealizeChildren();
            }

            return new Size(availableSize.Width, availableSize.Height);
        }

        private void RealizeChildren()
        {
            double offsetY = 0;

            int startIndex;

            // When grouping is on and children already exist, the start position comes from the
            // cache entry at the current offset. Otherwise the current top entry's IndexInGroup is
            // used, which for ungrouped rows equals the item index, falling back to 0.
            if (this.InternalChildren.Count > 0 && this.IsGrouping)
            {
                this.RefreshGroupOffsets();
            }
            else
            {
                startIndex = this.itemCurrentIndex;

                if (this.itemsPhysicalHeightsCache != null && startIndex < this.itemsPhysicalHeightsCache.Count)
                {
                    this.StartIndex = this.itemsPhysicalHeightsCache[startIndex].IndexInGroup;
                }
                else
                {
                    this.StartIndex = 0;
                }
            }

            if (this.ItemContainerGenerator == null) return;

            GeneratorPosition position = this.ItemContainerGenerator.GeneratorPositionFromIndex(this.StartIndex);

            int startIndexInGroup = this.StartIndex;
            int itemIndex = this.StartIndex;
            int startPos = position.Index;

            // A nonzero Offset means the index is not realized and Index refers to the preceding
            // realized child, so new children start one past it.
            if (position.Offset != 0)
                startPos++;


            Size realizedSize = this.GenerateChildren(startPos, offsetY, itemIndex, startIndexInGroup, position);

            // The width of the generated children becomes the horizontal extent.
            this.SetExtentWidth(realizedSize.Width);
        }

        private void SetExtentWidth(double childWidth)
        {
            this.extentWidth = childWidth;
        }

        protected override void PassViewportInfoToGroup(double flowOffset, GridViewGroupRow groupRow)
        {
            // The group row gets twice the height left in the viewport below it; with a viewport
            // of 400 and a flow offset of 150 it gets 500.
            groupRow.PhysicalViewPortHeightAvailable = (this.ViewportHeight - flowOffset) * 2;
        }

        protected override bool HasUnrealizedChildren(double flowOffset, UIElement child, int lastVisibleItemIndex)
        {
            return GridViewVirtualizingPanel.IsElementBottomVisible(flowOffset, this.ViewportHeight, child);
        }

        #region Heights cache implementation

        /// <summary>
        /// The list is cleared and reused when it exists. Grouped items go through the recursive
        /// builder. Flat items get one uniform height: the expander height if the first item is a
        /// master record, otherwise the row height, with 20 used when that height is 0.
        /// </summary>
        internal void RefreshItemsPhysicalHeightsCache()
        {
            if (this.itemsPhysicalHeightsCache != null)
                this.itemsPhysicalHeightsCache.Clear();
            else
                this.itemsPhysicalHeightsCache = new List<PhysicalToLogicalHeight>();

            if (this.ParentItemsControl.Items.Count == 0)
            {
                this.ExtentHeight = 0;
            }
            else
            {
                if (this.ParentItemsControl.Items[0] is GroupRecord)
                {
                    this.itemsPhysicalHeightsCache = this.CreateItemsPhysicalHeightsCache(this.ParentItemsControl.Items, 0.0, 0, 0);
                }
                else
                {
                    double rowHeight;

                    if (this.ParentItemsControl.Items[0] is IMasterRecord)
                    {
                        rowHeight = this.standardGridViewExpanderRowHeight == 0 ? DummyHeight : this.standardGridViewExpanderRowHeight;
                    }
                    else
                    {
                        rowHeight = this.standardGridViewRowHeight == 0 ? DummyHeight : this.standardGridViewRowHeight;
                    }

                    this.itemsPhysicalHeightsCache = CreateItemsPhysicalHeightsCache(this.ParentItemsControl.Items.Count, rowHeight, 0.0, 0, 0);
                }

                if (this.itemsPhysicalHeightsCache != null && this.itemsPhysicalHeightsCache.Count > 0)
                {
                    double lastRowHeight = Math.Max(this.standardGridViewExpanderRowHeight, this.standardGridViewRowHeight);
                    lastRowHeight = Math.Max(lastRowHeight, this.standardGridViewGroupRowHeight);

                    // The extent is the last entry's top plus the largest standard height. With
                    // five rows of height 25 the entries are at 0 to 100 and the extent is 125;
                    // with all heights at 0 the fallback does not apply here, so the extent is
                    // just the last offset.
                    this.ExtentHeight = this.itemsPhysicalHeightsCache[this.itemsPhysicalHeightsCache.Count - 1].Offset + lastRowHeight;
                }
                else
                {
                    this.ExtentHeight = 0;
                }
            }
        }

        /// <summary>
        /// Builds rowsCount evenly spaced entries in one group. Three rows of height 20 from offset
        /// 40 with firstIndexInGroup 1 give (40, 1), (60, 2) and (80, 3); a count of 0 gives an
        /// empty list.
        /// </summary>
        private static List<PhysicalToLogicalHeight> CreateItemsPhysicalHeightsCache(int rowsCount, double rowHeight, double beginOffset, int groupIndex, int firstIndexInGroup)
        {
            List<PhysicalToLogicalHeight> cache = new List<PhysicalToLogicalHeight>();

            for (int i = 0; i < rowsCount; i++)
            {
                PhysicalToLogicalHeight item = new PhysicalToLogicalHeight(beginOffset, groupIndex, firstIndexInGroup + i);
                cache.Add(item);
                beginOffset += rowHeight;
            }

            return cache;
        }

        /// <summary>
        /// Only GroupRecord items add entries here: each header is placed at the running offset,
        /// and its children are added only when it is expanded. With a group height of 30 and a row
        /// height of 20, an expanded top-level group A with two rows followed by a collapsed group
        /// B gives A (0, 0, 0), rows (30, 0, 1) and (50, 0, 2), then B (70, 1, 0).
        /// </summary>
        private List<PhysicalToLogicalHeight> CreateItemsPhysicalHeightsCache(IList rows, double beginOffset, int groupIndex, int firstIndexInGroup)
        {
            double groupRowHeight = this.standardGridViewGroupRowHeight == 0 ? DummyHeight : this.standardGridViewGroupRowHeight;
            double expanderRowHeight = this.standardGridViewExpanderRowHeight == 0 ? DummyHeight : this.standardGridViewExpanderRowHeight;
            double rowHeight = this.standardGridViewRowHeight == 0 ? DummyHeight : this.standardGridViewRowHeight;

            List<PhysicalToLogicalHeight> cache = new List<PhysicalToLogicalHeight>();

            int indexInGroup = firstIndexInGroup;

            foreach (Record record in rows)
            {
                if (record is GroupRecord)
                {
                    GroupRecord groupRecord = (GroupRecord)record;

                    PhysicalToLogicalHeight cacheItem = new PhysicalToLogicalHeight(beginOffset, groupIndex, indexInGroup);

                    cache.Add(cacheItem);

                    if (groupRecord.IsExpanded)
                    {
                        beginOffset += groupRowHeight;

                        if (groupRecord.Records[0] is GroupRecord)
                        {
                            cache.AddRange(this.CreateItemsPhysicalHeightsCache((IList)groupRecord.Records, beginOffset, groupIndex, indexInGroup + 1));
                        }
                        else if (groupRecord.Records[0] is IMasterRecord)
                        {
                            cache.AddRange(CreateItemsPhysicalHeightsCache(groupRecord.Records.Count, expanderRowHeight, beginOffset, groupIndex, indexInGroup + 1));
                        }
                        else
                        {
                            cache.AddRange(CreateItemsPhysicalHeightsCache(groupRecord.Records.Count, rowHeight, beginOffset, groupIndex, indexInGroup + 1));
                        }
                        // After an expanded group, the next offset is the last child entry plus
                        // the plain row height, so the last child is always sized as a plain row.
                        beginOffset = cache[cache.Count - 1].Offset + rowHeight;
                    }
                    else
                    {
                        beginOffset = cache[cache.Count - 1].Offset + groupRowHeight;
                    }

                    // Indices keep counting from the last entry added, but each top-level group
                    // starts the next group with a new group index and index 0.
                    indexInGroup = cache[cache.Count - 1].IndexInGroup + 1;
                    if (groupRecord.Level == 0)
                    {
                        groupIndex++;
                        indexInGroup = 0;
                    }
                }
            }
            return cache;
        }

        /// <summary>
        /// Changes the height of the row just before itemIndex to newHeight. The height change is
        /// added to every entry from itemIndex on and to ExtentHeight. With offsets 0, 20, 40, 60,
        /// itemIndex 2 and newHeight 100, the difference is 100 - 20 = 80, so entries 2 and 3
        /// become 120 and 140.
        /// </summary>
        internal void UpdateItemPhysicalHeightCache(int itemIndex, double newHeight)
        {
            double heightDiff = 0;

            if (itemIndex > 0 && itemIndex < this.itemsPhysicalHeightsCache.Count)
            {
                heightDiff = newHeight - (this.itemsPhysicalHeightsCache[itemIndex].Offset - this.itemsPhysicalHeightsCache[itemIndex - 1].Offset);
            }
            else if (itemIndex == this.itemsPhysicalHeightsCache.Count)
            {
                // When itemIndex equals Count, the last row's height is taken as the extent minus
                // its top; no entries move and only the extent changes.
                heightDiff = newHeight - (this.ExtentHeight - this.itemsPhysicalHeightsCache[this.itemsPhysicalHeightsCache.Count - 1].Offset);
            }
            else
            {
                heightDiff = newHeight - this.itemsPhysicalHeightsCache[0].Offset;
            }

            for (int i = itemIndex; i < this.itemsPhysicalHeightsCache.Count; i++)
            {
                this.itemsPhysicalHeightsCache[i].Offset += heightDiff;
            }

            this.ExtentHeight += heightDiff;
        }

        #endregion

        #region API buttons implementation

        /// <summary>
        /// Snaps the offset to a row top. When moving down, a request that lands in the current top
        /// row still advances one row if content remains below. An offset inside a row then rounds
        /// up to the next row. With offsets 0, 20, 40 and the top row at 0, a request of 5 ends at
        /// 20. Without cache entries the offset is passed through unchanged.
        /// </summary>
        public override void SetVerticalOffset(double offset)
        {
            int index = 0;
            if (this.itemsPhysicalHeightsCache != null)
            {
                index = GetIndexFromVerticalOffset(offset, 0, this.itemsPhysicalHeightsCache.Count);

                if (offset > this.VerticalOffset)
                {
                    if (index == itemCurrentIndex &&
                        this.itemsPhysicalHeightsCache[index].Offset + this.ViewportHeight < this.ExtentHeight)
                        index++;
                }

                if (this.itemsPhysicalHeightsCache.Count > 0)
                {
                    if (offset > this.itemsPhysicalHeightsCache[index].Offset)
                    {
                        index++;
                    }

                    this.itemCurrentIndex = index;
                    if (index < this.itemsPhysicalHeightsCache.Count)
                        base.SetVerticalOffset(this.itemsPhysicalHeightsCache[index].Offset);
                }
                else
                {
                    base.SetVerticalOffset(offset);
                }
            }
            else
            {
                base.SetVerticalOffset(offset);
            }
        }

        /// <summary>
        /// Binary search over the range from beginIndex up to endIndex for the entry whose top is
        /// at or just before verticalOffset. For example, with offsets 0, 20, 40, 60 and a request
        /// of 45, it checks entry 2 (40), then entry 3 (60), and narrows to entry 2. Offsets above
        /// the first entry's top give 0, and so does an empty or missing cache.
        /// </summary>
        internal int GetIndexFromVerticalOffset(double verticalOffset, int beginIndex, int endIndex)
        {
            int current = 0;

            if (this.itemsPhysicalHeightsCache == null || this.itemsPhysicalHeightsCache.Count == 0) return current;

            int medium = beginIndex + (endIndex - beginIndex) / 2;

            if (this.itemsPhysicalHeightsCache[medium].Offset <= verticalOffset && this.itemsPhysicalHeightsCache[medium].Offset >= verticalOffset)
            {
                current = medium;
            }
            else
            {
                if (medium == beginIndex)
                {
                    if (medium != 0)
                    {
                        current = medium;
                    }
                    else
                    {
                        current = 0;
                    }

                    return current;
                }
                else if (this.itemsPhysicalHeightsCache[medium].Offset > verticalOffset)
                {
                    current = this.GetIndexFromVerticalOffset(verticalOffset, beginIndex, medium);
                }
                else
                {
                    current = this.GetIndexFromVerticalOffset(verticalOffset, medium, endIndex);
                }
            }
            return current;
        }


        #endregion

    }
    /// <summary>
    /// One cache entry: the pixel top of a row, plus the group index and index in group that become
    /// StartIndex and IndexInGroup when this row is at the top. Offset can be changed because
    /// height updates shift entries in place.
    /// </summary>
    internal class PhysicalToLogicalHeight
    {
        public PhysicalToLogicalHeight()
        {
            this.Offset = 0;
            this.GroupIndex = 0;
            this.IndexInGroup = 0;
        }

        public PhysicalToLogicalHeight(double offset, int groupIndex, int indexInGroup)
        {
            this.Offset = offset;
            this.GroupIndex = groupIndex;
            this.IndexInGroup = indexInGroup;
        }

        /// <summary>
        /// phisycal height begin offset
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// group index
        /// </summary>
        public int GroupIndex { get; set; }

        /// <summary>
        /// index in groups
        /// </summary>
        public int IndexInGroup { get; set; }
    }
}
