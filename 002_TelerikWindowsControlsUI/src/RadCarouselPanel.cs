/*
 * Lays out items along a geometric path and moves them between evenly spaced slots with
 * frame-by-frame animations, scaling, fading and skewing each item from its position on the path.
 * Item movement requests go through a single scheduled animation, which MeasureOverride
 * initialises, uses to widen the visible range and realise containers, and then hands to the
 * rendering loop. CompositionTargetRendering advances the animation each frame, and
 * FinishRunningAnimation shrinks the range again and triggers a new layout pass. Visible items are
 * tracked by the firstVisibleItemIndex/lastVisibleItemIndex pair and by each child's attached
 * PathFraction, where -1 means off the path. Scrolling is counted in items: the extent is the item
 * count and the viewport is ItemsPerPage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Telerik.Windows.Controls.UI.Carousel;

namespace Telerik.Windows.Controls.UI
{
    /// <summary>
    /// Works both as an items host, where containers are virtualized through the
    /// ItemContainerGenerator, and as a plain panel, where all children stay in InternalChildren
    /// and only the index range decides which are on the path.
    /// </summary>
    public class RadCarouselPanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Holds the Path element actually drawn and measured, either the user's Path or
        /// DefaultPath; AffectsMeasure makes a swap re-run layout, and its change callback ends any
        /// running animation.
        /// </summary>
        private static readonly DependencyProperty RenderedPathProperty;
        /// <summary>
        /// Attached per child: the item's position along the path as a fraction, default -1 meaning
        /// not placed; the effect stops and z-order are all read from it.
        /// </summary>
        private static readonly DependencyProperty PathFractionProperty;
        private static readonly DependencyProperty ItemMovementAnimationDataProperty;

        /// <summary>
        /// Last ItemsPerPage value the panel acted on, kept separately so OnItemsPerPageChanged can
        /// compute the difference from the old value.
        /// </summary>
        private int internalItemsPerPage;

        public static readonly DependencyProperty ItemsPerPageProperty;
        public static readonly DependencyProperty IsPathVisibleProperty;
        public static readonly DependencyProperty ItemsMovementAnimationDurationProperty;
        public static readonly DependencyProperty TopItemPathFractionProperty;
        public static readonly DependencyProperty IsScalingEnabledProperty;
        public static readonly DependencyProperty IsOpacityEnabledProperty;
        public static readonly DependencyProperty IsSkewAngleXEnabledProperty;
        public static readonly DependencyProperty IsSkewAngleYEnabledProperty;
        public static readonly DependencyProperty OpacityStopsProperty;
        public static readonly DependencyProperty ScaleStopsProperty;
        public static readonly DependencyProperty SkewAngleXStopsProperty;
        public static readonly DependencyProperty SkewAngleYStopsProperty;
        public static readonly DependencyProperty PathPaddingProperty;

        static RadCarouselPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadCarouselPanel), new FrameworkPropertyMetadata(typeof(RadCarouselPanel)));
            RenderedPathProperty = DependencyProperty.Register("RenderedPath", typeof(Path), typeof(RadCarouselPanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnRenderedPathChanged));
            // The default of -1 is the "off path" marker that ArrangeInvisibleChild and
            // FinishRunningAnimation also write.
            PathFractionProperty = DependencyProperty.RegisterAttached("PathFraction", typeof(double), typeof(RadCarouselPanel), new PropertyMetadata((double)-1));
            ItemMovementAnimationDataProperty = DependencyProperty.RegisterAttached("ItemMovementAnimationDataFraction", typeof(PathAnimationData), typeof(RadCarouselPanel));

            // The coercion callback turns negative values into 0 before the change handler sees
            // them.
            ItemsPerPageProperty = DependencyProperty.Register("ItemsPerPage", typeof(int), typeof(RadCarouselPanel), new PropertyMetadata(5, OnItemsPerPageChanged, CoerceItemsPerPage));
            IsPathVisibleProperty = DependencyProperty.Register("IsPathVisible", typeof(bool), typeof(RadCarouselPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));
            ItemsMovementAnimationDurationProperty = DependencyProperty.Register("ItemsMovementAnimationDuration", typeof(TimeSpan), typeof(RadCarouselPanel), new FrameworkPropertyMetadata(new TimeSpan(0, 0, 0, 0, 300)));
            // Coerced into the range 0 to 1; each change re-stacks the children's z-order around
            // the item nearest this fraction.
            TopItemPathFractionProperty = DependencyProperty.Register("TopItemPathFraction", typeof(double), typeof(RadCarouselPanel), new PropertyMetadata(0.5, TopItemPathFractionPropertyChanged, TopItemPathFractionPropertyChanging));
            // The four effect toggles share one callback that reapplies all transforms and opacity
            // to the visible items.
            IsScalingEnabledProperty = DependencyProperty.Register("IsScalingEnabled", typeof(bool), typeof(RadCarouselPanel), new UIPropertyMetadata(true, EffectsIsEnabledPropertyChanged));
            IsOpacityEnabledProperty = DependencyProperty.Register("IsOpacityEnabled", typeof(bool), typeof(RadCarouselPanel), new UIPropertyMetadata(true, EffectsIsEnabledPropertyChanged));
            IsSkewAngleXEnabledProperty = DependencyProperty.Register("IsSkewAngleXEnabled", typeof(bool), typeof(RadCarouselPanel), new UIPropertyMetadata(false, EffectsIsEnabledPropertyChanged));
            IsSkewAngleYEnabledProperty = DependencyProperty.Register("IsSkewAngleYEnabled", typeof(bool), typeof(RadCarouselPanel), new UIPropertyMetadata(false, EffectsIsEnabledPropertyChanged));
            // Replacing a stop collection reapplies the effects, but adding stops to an existing
            // collection does not by itself trigger that.
            OpacityStopsProperty = DependencyProperty.Register("OpacityStops", typeof(PathStopCollection), typeof(RadCarouselPanel), new UIPropertyMetadata(null, StopCollectionPropertyChanged));
            ScaleStopsProperty = DependencyProperty.Register("ScaleStops", typeof(PathStopCollection), typeof(RadCarouselPanel), new UIPropertyMetadata(null, StopCollectionPropertyChanged));
            SkewAngleXStopsProperty = DependencyProperty.Register("SkewAngleXStops", typeof(PathStopCollection), typeof(RadCarouselPanel), new UIPropertyMetadata(null, StopCollectionPropertyChanged));
            SkewAngleYStopsProperty = DependencyProperty.Register("SkewAngleYStops", typeof(PathStopCollection), typeof(RadCarouselPanel), new UIPropertyMetadata(null, StopCollectionPropertyChanged));
            PathPaddingProperty = DependencyProperty.Register("PathPadding", typeof(Thickness), typeof(RadCarouselPanel), new PropertyMetadata(new Thickness(0), PathPaddingPropertyChanged));
        }

        public Thickness PathPadding
        {
            get { return (Thickness)GetValue(PathPaddingProperty); }
            set { SetValue(PathPaddingProperty, value); }
        }

        /// <summary>
        /// Item index of the first item on the path, or -1 when nothing is placed; in items-host
        /// mode this is an index into the items, not into InternalChildren.
        /// </summary>
        internal int FirstVisibleItemIndex
        {
            get
            {
                return firstVisibleItemIndex;
            }
        }

        internal int LastVisibleItemIndex
        {
            get
            {
                return lastVisibleItemIndex;
            }
        }

        public TimeSpan ItemsMovementAnimationDuration
        {
            get { return (TimeSpan)GetValue(ItemsMovementAnimationDurationProperty); }
            set { SetValue(ItemsMovementAnimationDurationProperty, value); }
        }

        public double TopItemPathFraction
        {
            get { return (double)GetValue(TopItemPathFractionProperty); }
            set { SetValue(TopItemPathFractionProperty, value); }
        }

        public bool IsScalingEnabled
        {
            get { return (bool)GetValue(IsScalingEnabledProperty); }
            set { SetValue(IsScalingEnabledProperty, value); }
        }

        public bool IsOpacityEnabled
        {
            get { return (bool)GetValue(IsOpacityEnabledProperty); }
            set { SetValue(IsOpacityEnabledProperty, value); }
        }

        public bool IsSkewAngleXEnabled
        {
            get { return (bool)GetValue(IsSkewAngleXEnabledProperty); }
            set { SetValue(IsSkewAngleXEnabledProperty, value); }
        }

        public bool IsSkewAngleYEnabled
        {
            get { return (bool)GetValue(IsSkewAngleYEnabledProperty); }
            set { SetValue(IsSkewAngleYEnabledProperty, value); }
        }

        public PathStopCollection OpacityStops
        {
            get { return (PathStopCollection)GetValue(OpacityStopsProperty); }
            set { SetValue(OpacityStopsProperty, value); }
        }

        public PathStopCollection ScaleStops
        {
            get { return (PathStopCollection)GetValue(ScaleStopsProperty); }
            set { SetValue(ScaleStopsProperty, value); }
        }

        public PathStopCollection SkewAngleXStops
        {
            get { return (PathStopCollection)GetValue(SkewAngleXStopsProperty); }
            set { SetValue(SkewAngleXStopsProperty, value); }
        }

        public PathStopCollection SkewAngleYStops
        {
            get { return (PathStopCollection)GetValue(SkewAngleYStopsProperty); }
            set { SetValue(SkewAngleYStopsProperty, value); }
        }

        public int ItemsPerPage
        {
            get { return (int)GetValue(ItemsPerPageProperty); }
            set { SetValue(ItemsPerPageProperty, value); }
        }

        internal Path RenderedPath
        {
            get { return (Path)GetValue(RenderedPathProperty); }
            set { SetValue(RenderedPathProperty, value); }
        }

        /// <summary>
        /// The pair of indices is treated as a unit: either both are at least 0 or the panel has
        /// nothing on the path.
        /// </summary>
        private bool HasVisibleChildren
        {
            get { return lastVisibleItemIndex > -1 && firstVisibleItemIndex > -1; }
        }

        internal static void SetPathFraction(UIElement element, double value)
        {
            element.SetValue(PathFractionProperty, value);
        }

        internal static double GetPathFraction(UIElement element)
        {
            return (double)element.GetValue(PathFractionProperty);
        }

        internal static void SetPathAnimationData(UIElement element, PathAnimationData value)
        {
            element.SetValue(ItemMovementAnimationDataProperty, value);
        }

        internal static PathAnimationData GetPathAnimationData(UIElement element)
        {
            return (PathAnimationData)element.GetValue(ItemMovementAnimationDataProperty);
        }

        /// <summary>
        /// Setting a new Path only resets the offset and invalidates measure; EnsurePath makes the
        /// actual swap during the next measure pass.
        /// </summary>
        public Path Path
        {
            get { return path; }
            set
            {
                path = value;
                Invalidate();
            }
        }

        internal CarouselPath AnimationPath
        {
            get { return animationPath; }
        }

        public bool IsPathVisible
        {
            get { return (bool)GetValue(IsPathVisibleProperty); }
            set { SetValue(IsPathVisibleProperty, value); }
        }

        /// <summary>
        /// The rendered path counts as one extra visual child ahead of the items.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                if (RenderedPath == null)
                {
                    return base.VisualChildrenCount;
                }
                else
                {
                    return base.VisualChildrenCount + 1;
                }
            }
        }

        private int firstVisibleItemIndex = -1;
        private int lastVisibleItemIndex = -1;

        /// <summary>
        /// Null until the first arrange, so the first arrange is never treated as a size change.
        /// </summary>
        private Size? oldSize = null;
        /// <summary>
        /// Top-left of the path inside the panel plus the padding; it is added to every item
        /// transform and reset to 0 by Invalidate until the next arrange computes it again.
        /// </summary>
        private Point pathOffset = new Point(0, 0);
        private Size pathSize;

        private Path path;
        private readonly Path DefaultPath;

        private CarouselPath animationPath;

        /// <summary>
        /// An animation moves through three stages: scheduled (waiting for measure), pending
        /// (waiting for the next rendering frame) and running (advanced every frame).
        /// </summary>
        private PathAnimation pendingAnimation;
        private PathAnimation runningAnimation;
        private PathAnimation scheduledAnimation;
        /// <summary>
        /// While true, measure and arrange return an empty size and movement requests are ignored,
        /// so the container rebuild in ReCreateItemsOnPath cannot trigger layout work partway
        /// through.
        /// </summary>
        private bool isRecreatingItems = false;

        private bool vScroll;
        private bool hScroll;
        private Size extent = new Size(0, 0);
        private Size viewport = new Size(0, 0);
        private Point scrollOffset;
        private ScrollViewer scrollOwner;

        public RadCarouselPanel()
        {
            DefaultPath = CreateDefaultPath();
            // Copies the property default (5), because the change callback does not run for a
            // default value.
            internalItemsPerPage = ItemsPerPage;

            Loaded += RadCarouselPanel_Loaded;

            CreateDefaultStopCollections();
        }

        /// <summary>
        /// Opacity goes from 0 at both ends to 1 in the middle, and scale from 0.3 to 1; for
        /// example, an item at fraction 0.25 gets opacity 0.5 and scale 0.3 + 0.25*0.7/0.5 = 0.65.
        /// </summary>
        private void CreateDefaultStopCollections()
        {
            OpacityStops = new PathStopCollection();
            OpacityStops.Add(new PathStop(0.0, 0.0));
            OpacityStops.Add(new PathStop(0.5, 1.0));
            OpacityStops.Add(new PathStop(1.0, 0.0));

            ScaleStops = new PathStopCollection();
            ScaleStops.Add(new PathStop(0.0, 0.3));
            ScaleStops.Add(new PathStop(0.5, 1.0));
            ScaleStops.Add(new PathStop(1.0, 0.3));

            SkewAngleXStops = new PathStopCollection();
            SkewAngleYStops = new PathStopCollection();
        }

        /// <summary>
        /// Caps the page at the item count and schedules a forward move of that many items, so the
        /// empty path fills once layout runs even when there are fewer items than ItemsPerPage.
        /// </summary>
        private void RadCarouselPanel_Loaded(object sender, RoutedEventArgs e)
        {
            PenalizeInternalItemsPerPageIfNotInRange(GetChildrenCount());
            FillPathWithItems();
        }

        /// <summary>
        /// Index 0 maps to the path and every item is shifted by one, so the path is drawn first
        /// and the items render above it.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index <= 0)
            {
                return RenderedPath;
            }
            else
            {
                return base.GetVisualChild(index - 1);
            }
        }

        /// <summary>
        /// Builds the slot occupancy the animation needs: every visible item's fraction is mapped
        /// to a control point, and the slot one below that index is set to false.
        /// </summary>
        private PathPositionStates GetPathPositionStates()
        {
            if (animationPath == null)
                return null;

            PathPositionStates positionStates = new PathPositionStates(animationPath.GetVisibleControlPointCount());

            List<ChildIndexPair> currentVisibleItems = GetAllVisibleItems();

            foreach (ChildIndexPair visibleItem in currentVisibleItems)
            {
                double currentPathFraction = GetPathFraction(visibleItem.Child);

                // A visible item sitting at -1, 0 or 1 makes this throw, so callers must only
                // reach here with items placed strictly inside the path.
                if (currentPathFraction == -1 || currentPathFraction == 0 || currentPathFraction == 1)
                    throw new InvalidOperationException("The Item cannot have negative path fraction");

                int controlPointIndex = animationPath.GetControlPointIndex(currentPathFraction);

                if (controlPointIndex != -1)
                    positionStates.SetPositionState(controlPointIndex - 1, false);
            }

            return positionStates;
        }

        /// <summary>
        /// The order matters: the path is fixed and measured first, containers outside the old
        /// range are discarded, the scheduled animation widens the range, containers for the new
        /// range are realised and measured, and only then does the animation collect the items it
        /// will move.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (isRecreatingItems)
                return new Size(0, 0);

            EnsurePath();

            Size pathSize = MeasurePath(availableSize);

            // Runs before the range is widened, so only items already off the path are dropped,
            // and items that are about to enter are realised in the next step.
            if (this.IsItemsHost)
                CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            if (scheduledAnimation != null)
            {
                scheduledAnimation.Initialize(animationPath, GetPathPositionStates());
                VisibleRangeAction visibleRangeAction;
                int amounts;
                scheduledAnimation.CalculateItemsToAdd(out visibleRangeAction, out amounts);
                UpdateVisibleRange(visibleRangeAction, amounts);
            }

            if (IsItemsHost)
                GenerateChildrenWithItemContainerGenerator();

            foreach (UIElement child in InternalChildren)
            {
                // Items are measured with unlimited space, so each gets its natural size; the
                // panel's own desired size is the path's size only.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            SetScrollExtentAndViewport();

            if (scheduledAnimation != null)
                RunScheduledAnimation();

            return pathSize;
        }

        /// <summary>
        /// Scroll units are items: both extent dimensions equal the item count and both viewport
        /// dimensions equal ItemsPerPage, and the scroll owner is notified only when the viewport
        /// changes.
        /// </summary>
        private void SetScrollExtentAndViewport()
        {
            var newExtent = new Size(GetChildrenCount(), GetChildrenCount());

            if (extent != newExtent)
                extent = newExtent;

            var newViewport = new Size(ItemsPerPage, ItemsPerPage);

            if (newViewport != viewport)
            {
                viewport = newViewport;

                if (scrollOwner != null)
                    scrollOwner.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Frame updates are hooked only when nothing is running, because a running animation
        /// already holds the Rendering subscription and FinishRunningAnimation removes it.
        /// </summary>
        private void RunScheduledAnimation()
        {
            if (scheduledAnimation == null)
                return;

            PrepareAnimation(scheduledAnimation);

            if (runningAnimation == null)
            {
                CompositionTarget.Rendering += CompositionTargetRendering;
            }

            // The animation does not start here; the next rendering frame promotes it to running
            // with that frame's time as its start.
            pendingAnimation = scheduledAnimation;
            scheduledAnimation = null;
        }

        /// <summary>
        /// In items-host mode InternalChildren holds only realised containers, so every child is
        /// returned with its child index; otherwise the visible index range is read straight from
        /// InternalChildren.
        /// </summary>
        internal List<ChildIndexPair> GetAllVisibleItems()
        {
            int beginIndex = -1;
            int endIndex = -1;

            List<ChildIndexPair> items = new List<ChildIndexPair>();

            if (!HasVisibleChildren || GetChildrenCount() <= 0)
                return items;

            if (this.IsItemsHost)
            {
                beginIndex = 0;
                endIndex = InternalChildren.Count - 1;
            }
            else
            {
                beginIndex = firstVisibleItemIndex;
                endIndex = lastVisibleItemIndex;
            }

            for (int i = beginIndex; i <= endIndex; i++)
                items.Add(new ChildIndexPair(InternalChildren[i], i));

            return items;
        }

        /// <summary>
        /// While an animation runs it owns item positions, so a child is repositioned from its path
        /// fraction only when the panel size changed or no animation is running; the effects are
        /// reapplied either way.
        /// </summary>
        internal void RecalculatePosition(bool isSizeDifferent, UIElement child)
        {
            MatrixTransform newOffsetTransform = null;
            if (isSizeDifferent || this.runningAnimation == null)
            {
                newOffsetTransform = PathAnimation.RecalculateItemPosition(child, animationPath);
                ApplyOffsetTransform(child, newOffsetTransform);
            }

            UpdateVisualization();
        }

        /// <summary>
        /// Shifts the position computed relative to the path by pathOffset, so items follow the
        /// path wherever it was arranged inside the panel.
        /// </summary>
        private void ApplyOffsetTransform(UIElement item, MatrixTransform transform)
        {
            Matrix offsetMatrix = transform.Matrix;
            offsetMatrix.Translate(pathOffset.X, pathOffset.Y);
            MatrixTransform newTransform = new MatrixTransform(offsetMatrix);

            item.RenderTransform = newTransform;
        }

        private bool IsPanelSizeChanged(Size availableSize)
        {
            bool isSizeDifferent = false;

            if (oldSize.HasValue && oldSize != availableSize)
                isSizeDifferent = true;

            return isSizeDifferent;
        }

        /// <summary>
        /// Returns the path's desired size, which becomes the panel's desired size.
        /// </summary>
        private Size MeasurePath(Size availableSize)
        {
            EnsurePath();

            Size newAvailableSize = availableSize;

            if (availableSize.Height == double.PositiveInfinity)
                newAvailableSize.Height = double.PositiveInfinity;

            if (availableSize.Width == double.PositiveInfinity)
                newAvailableSize.Width = double.PositiveInfinity;

            RenderedPath.Measure(newAvailableSize);

            return RenderedPath.DesiredSize;
        }

        /// <summary>
        /// Every child is arranged at the panel origin with its desired size; its place on the path
        /// comes only from its RenderTransform.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (isRecreatingItems)
                return new Size(0, 0);

            EnsurePath();

            ArrangePath(finalSize);

            bool isSizeDifferent = IsPanelSizeChanged(finalSize);
            double childHeightStartPoint = 0;

            UIElement child;

            // In items-host mode CleanUpItems has already removed every container outside the
            // range, so all remaining children are treated as visible.
            if (this.IsItemsHost)
            {
                foreach (var item in this.InternalChildren)
                {
                    child = (UIElement)item;
                    childHeightStartPoint = ArrangeVisibleChild(childHeightStartPoint, child);
                    RecalculatePosition(isSizeDifferent, child);
                }
            }
            else
            {
                for (int i = 0; i < this.InternalChildren.Count; i++)
                {
                    child = this.InternalChildren[i];

                    // Children outside the index range are collapsed to an empty rectangle and
                    // marked off the path.
                    if (i < lastVisibleItemIndex + 1 && i >= firstVisibleItemIndex)
                    {
                        childHeightStartPoint = ArrangeVisibleChild(childHeightStartPoint, child);
                        RecalculatePosition(isSizeDifferent, child);
                    }
                    else
                        ArrangeInvisibleChild(child);
                }
            }

            oldSize = finalSize;

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Arranges the path at its desired size, centred in the panel when there is room, and then
        /// derives pathOffset from that position.
        /// </summary>
        private void ArrangePath(Size finalSize)
        {
            pathSize = RenderedPath.DesiredSize;
            Point arrangePoint = new Point();

            CenterPath(finalSize, ref arrangePoint);

            RenderedPath.Arrange(new Rect(new Point(arrangePoint.X, arrangePoint.Y), pathSize));

            ApplyPadding(arrangePoint);
        }

        /// <summary>
        /// Example: a 500-wide panel and a 300-wide path give X = 100, and a left padding of 10
        /// gives an item offset of 110.
        /// </summary>
        private void ApplyPadding(Point arrangePoint)
        {
            RenderedPath.Margin = PathPadding;
            pathOffset.Y = arrangePoint.Y + PathPadding.Top;
            pathOffset.X = arrangePoint.X + PathPadding.Left;
        }

        /// <summary>
        /// Along an axis where the panel is not larger than the path, the coordinate stays 0
        /// instead of going negative.
        /// </summary>
        private void CenterPath(Size finalSize, ref Point arrangePoint)
        {
            if (finalSize.Height > RenderedPath.DesiredSize.Height)
                arrangePoint.Y = (finalSize.Height - RenderedPath.DesiredSize.Height) / 2;

            if (finalSize.Width > RenderedPath.DesiredSize.Width)
                arrangePoint.X = (finalSize.Width - RenderedPath.DesiredSize.Width) / 2;
        }

        private void UpdateAnimationOffset()
        {
            if (runningAnimation != null)
                runningAnimation.Offset = pathOffset;
        }

        /// <summary>
        /// Rebuilding the CarouselPath recomputes the slot control points for the current path
        /// geometry and ItemsPerPage.
        /// </summary>
        private void SetPathProperties()
        {
            RenderedPath.Visibility = ConvertBoolToVisibility(IsPathVisible);
            animationPath = new CarouselPath(RenderedPath, ItemsPerPage);
        }

        /// <summary>
        /// With no user Path, the default path is removed and added again as a visual child and the
        /// CarouselPath is rebuilt on every measure; a user Path replaces the rendered one only
        /// when its geometry text differs.
        /// </summary>
        private void EnsurePath()
        {
            if (Path == null)
            {
                if (RenderedPath != null)
                    this.RemoveVisualChild(RenderedPath);

                SetRenderedPath(DefaultPath);
            }
            else
            {
                if (RenderedPath == null)
                    SetRenderedPath(Path);
                else
                {
                    if (!ComparePaths(Path, RenderedPath))
                    {
                        this.RemoveVisualChild(RenderedPath);
                        SetRenderedPath(Path);
                    }
                }
            }

            // Keeps the number of slots on the path in step with ItemsPerPage even when the path
            // itself did not change.
            if (animationPath.ItemsOnPath != ItemsPerPage)
                animationPath = new CarouselPath(RenderedPath, ItemsPerPage);
        }

        /// <summary>
        /// Two paths count as equal when their geometry serialises to the same string; stroke and
        /// other visual settings are ignored.
        /// </summary>
        private static bool ComparePaths(Path path1, Path path2)
        {
            return path1.Data.ToString() == path2.Data.ToString();
        }

        private void SetRenderedPath(Path renderedPath)
        {
            RenderedPath = renderedPath;
            this.AddVisualChild(RenderedPath);
            SetPathProperties();
        }

        private static double ArrangeVisibleChild(double childHeightStartPoint, UIElement child)
        {
            child.Arrange(
                new Rect(new Point(0, 0), child.DesiredSize));

            childHeightStartPoint += child.DesiredSize.Height;

            return childHeightStartPoint;
        }

        /// <summary>
        /// The -1 fraction keeps the child out of effect and z-order calculations.
        /// </summary>
        private static void ArrangeInvisibleChild(UIElement child)
        {
            child.Arrange(new Rect(0, 0, 0, 0));
            SetPathFraction(child, -1);
        }

        /// <summary>
        /// Realises containers for every item in the visible range; items that already have
        /// containers are skipped, and new ones are inserted at the child index that keeps
        /// InternalChildren in item order.
        /// </summary>
        private void GenerateChildrenWithItemContainerGenerator()
        {
            if (!HasVisibleChildren)
                return;

            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            GeneratorPosition position = generator.GeneratorPositionFromIndex(firstVisibleItemIndex);
            // An offset of 0 means the position is an existing realised container; otherwise the
            // new container goes after the nearest realised one.
            int childIndex = (position.Offset == 0) ? position.Index : position.Index + 1;

            using (generator.StartAt(position, GeneratorDirection.Forward, true))
            {
                for (int itemIndex = firstVisibleItemIndex; itemIndex <= lastVisibleItemIndex; itemIndex++, childIndex++)
                {
                    bool newlyRealized;

                    UIElement child = generator.GenerateNext(out newlyRealized) as UIElement;

                    if (newlyRealized)
                    {
                        if (childIndex >= InternalChildren.Count)
                        {
                            AddInternalChild(child);
                        }
                        else
                        {
                            InsertInternalChild(childIndex, child);
                        }

                        generator.PrepareItemContainer(child);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the carousel by a number of items, clamped so the visible range cannot run past
        /// either end; a move clamped to zero does nothing.
        /// </summary>
        public void MoveBy(int displacement)
        {
            int clampedDisplacement = ClampDisplacement(displacement);

            if (clampedDisplacement == 0)
                return;

            InternalMoveBy(clampedDisplacement);
            UpdateScrollInfo(clampedDisplacement);
        }

        /// <summary>
        /// A movement opposite to the one in progress reverses that animation in place; any other
        /// running animation is jumped to its end before the new movement is scheduled.
        /// </summary>
        internal void InternalMoveBy(int displacement)
        {
            if (isRecreatingItems)
                return;

            ItemMovementAnimation itemMovementAnimation;

            if (runningAnimation != null)
            {
                if ((itemMovementAnimation = runningAnimation as ItemMovementAnimation) != null &&
                    itemMovementAnimation.IsOpposite(displacement))
                    itemMovementAnimation.Reverse();
                else
                {
                    FinishRunningAnimation();
                    ScheduleNewAnimation(new ItemMovementAnimation(displacement));
                }
            }
            else
                ScheduleNewAnimation(new ItemMovementAnimation(displacement));
        }

        /// <summary>
        /// Only one animation can wait for measure; a second request made before the next measure
        /// pass is dropped.
        /// </summary>
        private void ScheduleNewAnimation(PathAnimation animation)
        {
            if (scheduledAnimation != null)
                return;

            scheduledAnimation = animation;
            Invalidate();
        }

        /// <summary>
        /// Example backward: first visible index 3 and displacement -5 give delta -2 and a result
        /// of -3. Example forward: 10 items, last visible index 6, displacement 5 leave 3 items
        /// after the range, so the result is 3.
        /// </summary>
        private int ClampDisplacement(int displacement)
        {
            int clampedDisplacement = displacement;
            int distanceFromEnd, delta;

            if (displacement < 0)
            {
                distanceFromEnd = firstVisibleItemIndex;
                delta = distanceFromEnd - Math.Abs(displacement);

                if (delta < 0)
                    clampedDisplacement = displacement + Math.Abs(delta);
                else
                    clampedDisplacement = displacement;
            }
            else if (displacement > 0)
            {
                distanceFromEnd = GetChildrenCount() - (lastVisibleItemIndex + 1);
                delta = distanceFromEnd - Math.Abs(displacement);

                if (delta < 0)
                    clampedDisplacement = displacement - Math.Abs(delta);
                else
                    clampedDisplacement = displacement;
            }

            return clampedDisplacement;
        }

        /// <summary>
        /// As an items host, the count is the owner's full item count, not the number of realised
        /// containers.
        /// </summary>
        private int GetChildrenCount()
        {
            int childrenCount = this.InternalChildren.Count;

            if (this.IsItemsHost)
            {
                var itemsControl = ItemsControl.GetItemsOwner(this);
                childrenCount = itemsControl.Items.Count;
            }

            return childrenCount;
        }

        /// <summary>
        /// For backward moves the items are handed over in reverse order, so the animation receives
        /// them in the direction of travel.
        /// </summary>
        private void PrepareAnimation(PathAnimation animation)
        {
            List<ChildIndexPair> currentlyVisibleItems = GetAllVisibleItems();

            ItemMovementAnimation itemMovementAnimation = animation as ItemMovementAnimation;
            if (itemMovementAnimation != null && itemMovementAnimation.PathDisplacement < 0)
                currentlyVisibleItems.Reverse();

            animation.Duration = ItemsMovementAnimationDuration;
            animation.Offset = pathOffset;

            foreach (ChildIndexPair visibleItem in currentlyVisibleItems)
            {
                visibleItem.Child.RenderTransformOrigin = new Point(.5, .5);

                animation.AddItemToAnimate(visibleItem);
            }
        }

        /// <summary>
        /// Unhooks the frame handler first so no frame can update an ended animation, then moves
        /// items to their final slots, marks the items that left the path with -1, shrinks the
        /// visible range and requests a new layout.
        /// </summary>
        private void FinishRunningAnimation()
        {
            if (runningAnimation == null)
                return;

            CompositionTarget.Rendering -= CompositionTargetRendering;

            runningAnimation.EndAnimation();

            List<ChildIndexPair> itemsToRemoveAfterAnimation = runningAnimation.GetItemsToRemoveAfterAnimation();
            ItemMovementAnimation itemMovementAnimation = runningAnimation as ItemMovementAnimation;

            if (itemsToRemoveAfterAnimation != null && itemsToRemoveAfterAnimation.Count > 0)
            {
                foreach (ChildIndexPair childOnPath in itemsToRemoveAfterAnimation)
                    SetPathFraction(childOnPath.Child, -1);
            }

            VisibleRangeAction visibleRangeAction;
            int amounts;
            runningAnimation.CalculateItemsToRemove(out visibleRangeAction, out amounts);
            UpdateVisibleRange(visibleRangeAction, amounts);

            runningAnimation = null;

            Invalidate();
        }

        private void StopPendingAnimations()
        {
            scheduledAnimation = null;
            pendingAnimation = null;
        }

        /// <summary>
        /// Falls back to 5 for negative values and caps the value at the number of children.
        /// </summary>
        private void PenalizeInternalItemsPerPageIfNotInRange(int childrenCount)
        {
            internalItemsPerPage = ItemsPerPage;

            if (ItemsPerPage < 0)
            {
                internalItemsPerPage = 5;
            }

            if (ItemsPerPage > childrenCount)
                internalItemsPerPage = childrenCount;
        }

        /// <summary>
        /// AddFromEnd lowers the first index and AddFromStart raises the last index; RemoveFromEnd
        /// raises the first index and RemoveFromStart lowers the last index, each clamped to the
        /// item range.
        /// </summary>
        private void UpdateVisibleRange(VisibleRangeAction action, int amounts)
        {
            if (amounts <= 0)
                return;

            int childrenCount = this.InternalChildren.Count;

            if (this.IsItemsHost)
            {
                childrenCount = GetChildrenCount();
            }

            bool hasVisibleChildren = HasVisibleChildren;

            if (action == VisibleRangeAction.AddFromEnd)
                firstVisibleItemIndex = Math.Max(0, firstVisibleItemIndex - amounts);
            if (action == VisibleRangeAction.AddFromStart)
                lastVisibleItemIndex = Math.Min(childrenCount - 1, lastVisibleItemIndex + amounts);

            if (action == VisibleRangeAction.RemoveFromEnd)
                firstVisibleItemIndex = Math.Max(0, firstVisibleItemIndex + amounts);
            if (action == VisibleRangeAction.RemoveFromStart)
                lastVisibleItemIndex = Math.Min(childrenCount - 1, lastVisibleItemIndex - amounts);

            // Starting from an empty range only one end moves, so the other end is set to 0; for
            // example, AddFromStart by 5 from -1/-1 with 10 items gives the range 0..4.
            if (!hasVisibleChildren)
            {
                if (lastVisibleItemIndex == -1 && firstVisibleItemIndex > -1)
                    lastVisibleItemIndex = 0;

                if (lastVisibleItemIndex > -1 && firstVisibleItemIndex == -1)
                    firstVisibleItemIndex = 0;
            }
            else
            {
                if (lastVisibleItemIndex == -1 && firstVisibleItemIndex > -1)
                    firstVisibleItemIndex = -1;

                if (lastVisibleItemIndex > -1 && firstVisibleItemIndex == -1)
                    lastVisibleItemIndex = -1;
            }
        }

        /// <summary>
        /// Walks backwards so removing a child does not shift the children still to be checked, and
        /// removes each container from the generator and from InternalChildren together so the two
        /// stay aligned.
        /// </summary>
        private void CleanUpItems(int firstVisibleIndex, int lastVisibleIndex)
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition position = new GeneratorPosition(i, 0);
                int itemIndex = generator.IndexFromGeneratorPosition(position);

                if (itemIndex < firstVisibleIndex || itemIndex > lastVisibleIndex)
                {
                    generator.Remove(position, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        private void CleanAllItems()
        {
            UIElementCollection children = this.InternalChildren;
            IItemContainerGenerator generator = this.ItemContainerGenerator;

            for (int i = children.Count - 1; i >= 0; i--)
            {
                GeneratorPosition position = new GeneratorPosition(i, 0);
                generator.Remove(position, 1);
                RemoveInternalChildRange(i, 1);
            }
        }

        /// <summary>
        /// Resetting pathOffset before the measure pass means items use the offset that the next
        /// arrange recomputes.
        /// </summary>
        internal void Invalidate()
        {
            InvalidatePathOffset();
            this.InvalidateMeasure();
        }

        internal void InvalidatePathOffset()
        {
            pathOffset.X = 0;
            pathOffset.Y = 0;
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so an invisible path still keeps its layout size and
        /// the items stay in place.
        /// </summary>
        internal static Visibility ConvertBoolToVisibility(bool value)
        {
            if (value)
                return Visibility.Visible;
            return Visibility.Hidden;
        }

        private static object CoerceItemsPerPage(DependencyObject d, object value)
        {
            int newValue = (int)value;
            if (newValue < 0)
                return 0;

            return newValue;
        }

        /// <summary>
        /// The step size includes any shortfall below the old value, and the new value is capped at
        /// the item count like the old one. Example: old value 5, 3 items visible and new value 7
        /// give a shortfall of 2 and an increase of 7 - 5 + 2 = 4.
        /// </summary>
        private static void OnItemsPerPageChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadCarouselPanel panel = sender as RadCarouselPanel;
            int oldValue = panel.internalItemsPerPage;
            int visibleItemsShortfall = 0;
            List<ChildIndexPair> currentlyVisibleItems = panel.GetAllVisibleItems();
            if (currentlyVisibleItems.Count < panel.internalItemsPerPage)
                visibleItemsShortfall = panel.internalItemsPerPage - currentlyVisibleItems.Count;

            panel.PenalizeInternalItemsPerPageIfNotInRange(panel.GetChildrenCount());
            int newValue = panel.internalItemsPerPage;

            if (!panel.HasVisibleChildren && currentlyVisibleItems.Count > 0)
                return;

            // Pending work is dropped and the running animation is completed, so the resize
            // animation starts from a settled layout.
            if (panel.IsAnimatingOrAboutToAnimate())
                panel.FinishRunningAndStopPendingAnimations();

            if (newValue > oldValue)
                panel.IncreaseItemsOnPath(newValue - oldValue + visibleItemsShortfall);
            else
                panel.DecreaseItemsOnPath(oldValue - newValue +  visibleItemsShortfall);
        }

        /// <summary>
        /// Only runs on an empty path with a page of at least one item (internalItemsPerPage, the
        /// page capped at the item count) and prefers bringing items in from after the range; if
        /// fewer than a page lies on either side, nothing is scheduled.
        /// </summary>
        private void FillPathWithItems()
        {
            if (HasVisibleChildren || internalItemsPerPage == 0)
                return;

            int itemsAfter = GetItemCountAfter();
            int itemsBefore = GetItemCountBefore();

            if (itemsAfter >= internalItemsPerPage)
                ScheduleNewAnimation(new ItemMovementAnimation(internalItemsPerPage));
            else if (itemsBefore >= internalItemsPerPage)
                ScheduleNewAnimation(new ItemMovementAnimation(-internalItemsPerPage));
        }

        private bool IsAnimatingOrAboutToAnimate()
        {
            return (runningAnimation != null || pendingAnimation != null || scheduledAnimation != null);
        }

        private void FinishRunningAndStopPendingAnimations()
        {
            StopPendingAnimations();
            FinishRunningAnimation();
        }

        /// <summary>
        /// Places the visible items directly on the slots without animation, and only when their
        /// count matches the slots on the path; item i gets ControlPoints[itemsOnPath - i], so with
        /// 5 items the first gets slot 5 and the last gets slot 1.
        /// </summary>
        private void ReArrangeItemsOnPath()
        {
            int itemsOnPath = GetNumberOfItemsOnPath();

            if (itemsOnPath <= 0 || itemsOnPath != animationPath.ItemsOnPath)
                return;

            for (int i = 0, childIndex = firstVisibleItemIndex; childIndex <= lastVisibleItemIndex; childIndex++, i++)
            {
                UIElement child = GetChild(childIndex);

                SetPathFraction(child, animationPath.ControlPoints[itemsOnPath - i].PathFraction);
            }
        }

        /// <summary>
        /// Example: a range of 2..6 gives 5 items.
        /// </summary>
        private int GetNumberOfItemsOnPath()
        {
            if (HasVisibleChildren)
                return lastVisibleItemIndex - firstVisibleItemIndex + 1;
            else
                return 0;
        }

        /// <summary>
        /// Takes an item index: as an items host the container is looked up from the generator and
        /// may be null if it is not realised.
        /// </summary>
        private UIElement GetChild(int itemIndex)
        {
            int childIndex = GetNumberOfItemsOnPath();

            if (this.IsItemsHost)
            {
                UIElementCollection children = this.InternalChildren;
                ItemContainerGenerator generator = ItemContainerGenerator as ItemContainerGenerator;

                return generator.ContainerFromIndex(itemIndex) as UIElement;
            }
            else
                return this.InternalChildren[itemIndex];
        }

        /// <summary>
        /// Drops every container, since after a change the generator's containers no longer match
        /// InternalChildren. A full page keeps its first index, moved back when the range would run
        /// past the last item, and is placed straight on the slots; otherwise the path is emptied
        /// and filled again from the first item.
        /// </summary>
        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            base.OnItemsChanged(sender, args);

            FinishRunningAndStopPendingAnimations();
            ItemContainerGenerator.RemoveAll();
            RemoveInternalChildRange(0, InternalChildren.Count);
            PenalizeInternalItemsPerPageIfNotInRange(GetChildrenCount());

            if (HasVisibleChildren && internalItemsPerPage == ItemsPerPage)
            {
                int firstIndex = Math.Min(firstVisibleItemIndex, GetChildrenCount() - ItemsPerPage);
                UpdateScrollInfo(firstIndex - firstVisibleItemIndex);
                firstVisibleItemIndex = firstIndex;
                lastVisibleItemIndex = firstIndex + ItemsPerPage - 1;
                GenerateChildrenWithItemContainerGenerator();
                ReArrangeItemsOnPath();
            }
            else
            {
                UpdateScrollInfo(-(int)scrollOffset.X);
                firstVisibleItemIndex = -1;
                lastVisibleItemIndex = -1;
                FillPathWithItems();
            }

            Invalidate();
        }

        /// <summary>
        /// Pulls the extra items from after the range when enough exist, otherwise from before it
        /// (the true flag); if neither side has enough, nothing is scheduled.
        /// </summary>
        private void IncreaseItemsOnPath(int increaseBy)
        {
            int itemsAfter = GetItemCountAfter();
            int itemsBefore = GetItemCountBefore();

            if (itemsAfter >= increaseBy)
            {
                IncreaseItemsPerPageAnimation increaseItemsPerPage =
                        new IncreaseItemsPerPageAnimation(increaseBy, false);
                ScheduleNewAnimation(increaseItemsPerPage);
            }
            else if (itemsBefore >= increaseBy)
            {
                IncreaseItemsPerPageAnimation increaseItemsPerPage =
                            new IncreaseItemsPerPageAnimation(increaseBy, true);
                ScheduleNewAnimation(increaseItemsPerPage);
            }
        }

        private void DecreaseItemsOnPath(int decreaseBy)
        {
            if (!HasVisibleChildren)
                return;

            if (RenderedPath != null)
            {
                DecreaseItemsPerPageAnimation decreaseItemsPerPage =
                        new DecreaseItemsPerPageAnimation(decreaseBy);
                ScheduleNewAnimation(decreaseItemsPerPage);
            }
        }

        private int GetItemCountBefore()
        {
            if (firstVisibleItemIndex < 0)
                return 0;

            return firstVisibleItemIndex;
        }

        /// <summary>
        /// Example: 10 items with last visible index 6 leave 3 after; with an empty range (-1)
        /// every item counts as after.
        /// </summary>
        private int GetItemCountAfter()
        {
            int childrenCount = GetChildrenCount();
            int result = 0;

            if (lastVisibleItemIndex >= childrenCount)
                result = 0;
            else
            {
                result = childrenCount - lastVisibleItemIndex - 1;
            }

            return result;
        }

        private static void OnRenderedPathChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadCarouselPanel panel = sender as RadCarouselPanel;

            if (panel.runningAnimation != null)
                panel.FinishRunningAnimation();
        }


        /// <summary>
        /// Builds the fallback path from path markup, with Stretch.Fill so the figure scales to the
        /// element's size and a fixed height of 70.
        /// </summary>
        private static Path CreateDefaultPath()
        {
            Path defaultPath = new Path();

            PathFigureCollectionConverter pathFigureCollectionConverter = new PathFigureCollectionConverter();
            object figures = pathFigureCollectionConverter.ConvertFromString("M639,-115.5 C702,-106.5 666.49972,-35 491.49972,-35 300.4994,-35 293.49973,-116 343.50004,-116");
            PathGeometry pathGeometry = new PathGeometry();

            defaultPath.Stretch = Stretch.Fill;
            BrushConverter brushConverter = new BrushConverter();
            defaultPath.Stroke = (Brush)brushConverter.ConvertFromString("#FF0998f8");
            defaultPath.StrokeThickness = 2;
            pathGeometry.Figures = (PathFigureCollection)figures;
            defaultPath.Data = pathGeometry;
            defaultPath.Height = 70;

            return defaultPath;
        }

        /// <summary>
        /// Runs once per rendered frame while an animation is pending or running; the frame's
        /// rendering time drives the animation, so its progress follows real time rather than frame
        /// count.
        /// </summary>
        private void CompositionTargetRendering(object sender, EventArgs e)
        {
            RenderingEventArgs renderArgs = (RenderingEventArgs)e;

            if (pendingAnimation != null)
            {
                runningAnimation = pendingAnimation;
                pendingAnimation = null;
                runningAnimation.BeginAnimation(renderArgs.RenderingTime);
            }

            if (runningAnimation == null)
                return;

            // The offset is refreshed every frame so a move or resize of the path during the
            // animation is followed.
            UpdateAnimationOffset();
            runningAnimation.Update(renderArgs.RenderingTime);
            UpdateVisualization();

            if (runningAnimation.State == PathAnimationState.Finished)
                FinishRunningAnimation();
        }

        /// <summary>
        /// Rebuilds each visible item's transform from its path fraction, keeping only the
        /// translation of the current transform so scale and skew are replaced rather than stacked
        /// on repeated calls.
        /// </summary>
        private void UpdateVisualization()
        {
            if (!HasVisibleChildren)
                return;

            UpdateZIndexOnChildren();

            ScaleTransform scaleTransform;
            SkewTransform skewTransformX;
            SkewTransform skewTransformY;
            TranslateTransform translateTransform;

            foreach (ChildIndexPair item in GetAllVisibleItems())
            {
                UIElement itemUIElement = item.Child;
                itemUIElement.RenderTransformOrigin = new Point(.5, .5);
                UpdateOpacity(itemUIElement);
                CalculateSkewAngleX(itemUIElement, out skewTransformX);
                CalculateSkewAngleY(itemUIElement, out skewTransformY);
                CalculateScale(itemUIElement, out scaleTransform);
                translateTransform = new TranslateTransform(itemUIElement.RenderTransform.Value.OffsetX,
                                                                    itemUIElement.RenderTransform.Value.OffsetY);
                // WPF multiplies row vectors, so scale is applied first, then the two skews, and
                // the translation last, so the item is scaled and skewed about its own centre
                // before it is moved.
                MatrixTransform transformGroup = new MatrixTransform(scaleTransform.Value *
                                                                              skewTransformX.Value *
                                                                              skewTransformY.Value *
                                                                              translateTransform.Value);

                itemUIElement.RenderTransform = transformGroup;
            }
        }

        private void CalculateSkewAngleX(UIElement item, out SkewTransform transform)
        {
            // A disabled effect, a null collection or one with no stops gives the identity skew.
            if (!IsSkewAngleXEnabled || SkewAngleXStops == null || SkewAngleXStops.InternalStopsCollection.Values.Count <= 0)
            {
                transform = new SkewTransform();
            }
            else
            {
                double newSkew = GetCurrentEffectValue(item, SkewAngleXStops);
                transform = new SkewTransform(newSkew, 0);
            }
        }

        private void CalculateSkewAngleY(UIElement item, out SkewTransform transform)
        {
            if (!IsSkewAngleYEnabled || SkewAngleYStops == null || SkewAngleYStops.InternalStopsCollection.Values.Count <= 0)
            {
                transform = new SkewTransform();
            }
            else
            {
                double newSkew = GetCurrentEffectValue(item, SkewAngleYStops);
                transform = new SkewTransform(0, newSkew);
            }
        }

        private void UpdateOpacity(UIElement item)
        {
            // Opacity is written directly to the element rather than through a transform; a
            // disabled effect resets it to 1.
            if (!IsOpacityEnabled || OpacityStops == null || OpacityStops.InternalStopsCollection.Values.Count <= 0)
            {
                item.Opacity = 1;
            }
            else
            {
                double newOpacity = GetCurrentEffectValue(item, OpacityStops);
                item.Opacity = newOpacity;
            }
        }

        private void CalculateScale(UIElement item, out ScaleTransform transform)
        {
            transform = new ScaleTransform(1, 1);
            if (!IsScalingEnabled || ScaleStops == null || ScaleStops.InternalStopsCollection.Values.Count <= 0)
            {
                transform = new ScaleTransform();
            }
            else
            {
                double newScale = GetCurrentEffectValue(item, ScaleStops);
                transform = new ScaleTransform(newScale, newScale);
            }
        }

        /// <summary>
        /// Reads the item's fraction and interpolates between the stops around it; if there is a
        /// stop on only one side, that stop's value is used unchanged.
        /// </summary>
        private static double GetCurrentEffectValue(UIElement item, PathStopCollection effectCollection)
        {
            double currentPointFraction = GetPathFraction(item);
            PathStop stop1;
            PathStop stop2;
            effectCollection.FindNearestPoints(currentPointFraction, out stop1, out stop2);
            double newEffectValue;

            if (stop1 == null) newEffectValue = stop2.Value;
            else if (stop2 == null) newEffectValue = stop1.Value;
            else newEffectValue = CalculateChange(currentPointFraction, stop1, stop2);

            return newEffectValue;
        }

        /// <summary>
        /// Linear interpolation that works for rising and falling segments alike. Example: stops
        /// (0.5, 1.0) and (1.0, 0.0) at fraction 0.75 give 0.0 + (0.75 - 1.0) * 1.0 / (0.5 - 1.0) =
        /// 0.5.
        /// </summary>
        internal static double CalculateChange(double currentPathFraction, PathStop stop1, PathStop stop2)
        {
            PathStop greaterStop, smallerStop;

            if (stop1.Value > stop2.Value)
            {
                greaterStop = stop1;
                smallerStop = stop2;
            }
            else
            {
                greaterStop = stop2;
                smallerStop = stop1;
            }

            double valuesDelta = greaterStop.Value - smallerStop.Value;
            double newValueChange = ((currentPathFraction - smallerStop.PathFraction) * valuesDelta) /
                                    (greaterStop.PathFraction - smallerStop.PathFraction);

            return smallerStop.Value + newValueChange;
        }

        /// <summary>
        /// The item nearest TopItemPathFraction gets the highest z-index, Count - 1; the children
        /// before it follow in descending order, then the children after it. Example with 5
        /// children and index 2 nearest: indices 2,1,0,3,4 get 4,3,2,1,0.
        /// </summary>
        private void UpdateZIndexOnChildren()
        {
            UIElement topElement = FindClosestElementToPoint(TopItemPathFraction);

            if (topElement != null)
            {
                int indexOfElement = Children.IndexOf(topElement);

                int zIndex = Children.Count - 1;
                for (int i = indexOfElement; i >= 0; i--)
                {
                    Panel.SetZIndex(Children[i], zIndex);
                    zIndex--;
                }

                for (int i = indexOfElement + 1; i < Children.Count; i++)
                {
                    Panel.SetZIndex(Children[i], zIndex);
                    zIndex--;
                }
            }
        }

        /// <summary>
        /// Off-path items carry -1, so their distance from any point between 0 and 1 is at least 1
        /// and items on the path win.
        /// </summary>
        internal UIElement FindClosestElementToPoint(double point)
        {
            double closestDistance = double.PositiveInfinity;
            UIElement closestElement = null;
            double currentDistance;

            foreach (UIElement child in this.InternalChildren)
            {
                currentDistance = Math.Abs(GetPathFraction(child) - point);
                if (currentDistance < closestDistance)
                {
                    closestDistance = currentDistance;
                    closestElement = child;
                }
            }
            return closestElement;
        }

        #region ISCrollInfo

        /// <summary>
        /// Both offsets move together in item units, matching the extent and viewport set in
        /// SetScrollExtentAndViewport.
        /// </summary>
        internal void UpdateScrollInfo(int displacement)
        {
            if (displacement != 0)
            {
                scrollOffset.X += displacement;
                scrollOffset.Y += displacement;

                if (scrollOwner != null)
                    scrollOwner.InvalidateScrollInfo();
            }
        }

        private List<double> GetItemPathFractions()
        {
            List<double> pathFractions = new List<double>();

            foreach (UIElement child in InternalChildren)
            {
                pathFractions.Add(GetPathFraction(child));
            }

            return pathFractions;
        }

        /// <summary>
        /// Fractions are restored by position, so the visible items must come back in the same
        /// order; if the counts differ nothing is restored.
        /// </summary>
        private void SetItemPathFractions(List<double> pathFractions)
        {
            List<ChildIndexPair> children = GetAllVisibleItems();

            if (children.Count != pathFractions.Count)
                return;

            for (int i = 0; i < children.Count; i++)
            {
                SetPathFraction(children[i].Child, pathFractions[i]);
            }
        }

        /// <summary>
        /// Moves so the target child lands in the middle slot. Example: with ItemsPerPage 5 the
        /// middle is 2, and a child at index 7 gives MoveBy(5).
        /// </summary>
        internal void BringIntoView(CarouselItem carouselItem)
        {
            int middleItemIndex = ItemsPerPage / 2;
            int targetItemIndex = this.InternalChildren.IndexOf(carouselItem);
            MoveBy(targetItemIndex - middleItemIndex);
        }

        /// <summary>
        /// Rebuilds every container in the visible range while keeping each one's place on the
        /// path: animations are completed, fractions are saved, all containers are dropped and
        /// regenerated, and the saved fractions are written back before layout resumes.
        /// </summary>
        internal void ReCreateItemsOnPath()
        {
            if (!IsItemsHost)
                return;

            isRecreatingItems = true;

            FinishRunningAndStopPendingAnimations();

            CleanUpItems(firstVisibleItemIndex, lastVisibleItemIndex);

            List<double> pathFractions = GetItemPathFractions();

            CleanAllItems();
            GenerateChildrenWithItemContainerGenerator();

            // The flag is cleared only after fractions are restored, so the new containers are
            // never laid out without a position.
            SetItemPathFractions(pathFractions);

            isRecreatingItems = false;

            UpdateVisualization();
            Invalidate();
        }



        #region Dependency property value changed implementation


        /// <summary>
        /// Coerces into the range 0 to 1; for example, 1.4 becomes 1 and -0.2 becomes 0.
        /// </summary>
        private static object TopItemPathFractionPropertyChanging(DependencyObject sender, object value)
        {
            double newValue = (double)value;

            if (newValue < 0.0)
                return 0d;
            else if (newValue > 1.0)
                return 1d;

            return newValue;
        }

        private static void TopItemPathFractionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((RadCarouselPanel)sender).UpdateZIndexOnChildren();
        }

        #endregion

        #region Visual Effects

        private static void EffectsIsEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((RadCarouselPanel)sender).UpdateVisualization();
        }

        private static void StopCollectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadCarouselPanel panel = sender as RadCarouselPanel;
            panel.UpdateVisualization();
        }

        private void StopCollectionFreezable_Changed(object sender, EventArgs e)
        {
            UpdateVisualization();
        }

        #endregion

        /// <summary>
        /// Arrange recomputes the path position and offset for the new padding, and the effects are
        /// reapplied straight away.
        /// </summary>
        private static void PathPaddingPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((RadCarouselPanel)sender).InvalidateArrange();
            ((RadCarouselPanel)sender).UpdateVisualization();
        }

        /// <summary>
        /// The flags are stored for the scroll owner but do not change how the panel moves items.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get
            {
                return hScroll;
            }
            set
            {
                hScroll = value;
            }
        }

        public bool CanVerticallyScroll
        {
            get
            {
                return vScroll;
            }
            set
            {
                vScroll = value;
            }
        }

        public double ExtentHeight
        {
            get
            {
                return extent.Height;
            }
        }

        public double ExtentWidth
        {
            get
            {
                return extent.Width;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return scrollOffset.X;
            }
        }

        /// <summary>
        /// Line, wheel and page commands all move by items: down and right go forward, up and left
        /// go back, by 1 or by ItemsPerPage.
        /// </summary>
        public void LineDown()
        {
            MoveBy(1);
        }

        public void LineLeft()
        {
            MoveBy(-1);
        }

        public void LineRight()
        {
            MoveBy(1);
        }

        public void LineUp()
        {
            MoveBy(-1);
        }

        /// <summary>
        /// Returns an empty rectangle and does not move any item.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return new Rect(0, 0, 0, 0);
        }

        public void MouseWheelDown()
        {
            MoveBy(1);
        }

        public void MouseWheelLeft()
        {
            MoveBy(-1);
        }

        public void MouseWheelRight()
        {
            MoveBy(1);
        }

        public void MouseWheelUp()
        {
            MoveBy(-1);
        }

        public void PageDown()
        {
            MoveBy(ItemsPerPage);
        }

        public void PageLeft()
        {
            MoveBy(-ItemsPerPage);
        }

        public void PageRight()
        {
            MoveBy(ItemsPerPage);
        }

        public void PageUp()
        {
            MoveBy(-ItemsPerPage);
        }

        public ScrollViewer ScrollOwner
        {
            get
            {
                return scrollOwner;
            }
            set
            {
                scrollOwner = value;
            }
        }

        public void SetHorizontalOffset(double offset)
        {
            ScrollTrackMoveBy(offset);
        }

        public void SetVerticalOffset(double offset)
        {
            ScrollTrackMoveBy(offset);
        }

        /// <summary>
        /// Both scroll directions are measured against the horizontal offset. Example: current
        /// offset 2 and a requested 5.7 floor to 5 and give MoveBy(3). An offset beyond the range
        /// (Home and End ask for infinities) is taken as the range's end.
        /// </summary>
        private void ScrollTrackMoveBy(double offset)
        {
            offset = Math.Max(0, Math.Min(offset, extent.Width - viewport.Width));
            int scrollUnitAmount = Convert.ToInt32(Math.Floor(offset) - scrollOffset.X);
            if (scrollUnitAmount != 0)
                MoveBy(scrollUnitAmount);
        }

        public double VerticalOffset
        {
            get
            {
                return scrollOffset.Y;
            }
        }

        /// <summary>
        /// Equals ItemsPerPage, the number of items shown at once.
        /// </summary>
        public double ViewportHeight
        {
            get
            {
                return viewport.Height;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return viewport.Width;
            }
        }

        #endregion
    }
}
