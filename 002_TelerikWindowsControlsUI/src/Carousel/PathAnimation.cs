/*
 * Base for carousel animations that move items between fractions of a CarouselPath. Initialize
 * must be called with the path and the starting position states before BeginAnimation, which may
 * be called only once. Update is then fed the current time each frame; it adds the time since the
 * last frame to a running total and passes the completed share to the derived Animate. Once the
 * duration is reached, EndAnimation runs and the state becomes Finished. Derived classes store
 * start and end fractions on each item through RadCarouselPanel, and the static helpers turn an
 * item's current fraction into a centred, offset render transform.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.UI.Carousel
{
    internal abstract class PathAnimation
    {
        /// <summary>
        /// 3,000,000 ticks of 100 ns each, which is 0.3 seconds.
        /// </summary>
        protected const int DefaultDurationInTicks = 3000000;

        private TimeSpan duration;
        /// <summary>
        /// Time passed to the previous Update, or the begin time before the first Update; each
        /// frame's delta is measured from it.
        /// </summary>
        private TimeSpan lastRender;
        private TimeSpan totalRunningTime;
        private PathAnimationState state;
        private Point offset;
        private CarouselPath animationPath;
        /// <summary>
        /// Held for derived classes and set only through Initialize.
        /// </summary>
        private PathPositionStates initialPathPositionStates;
        private bool isInitialized;

        public TimeSpan Duration
        {
            get { return this.duration; }
            set { this.duration = value; }
        }
        protected PathPositionStates InitialPathPositionStates
        {
            get 
            {
                return this.initialPathPositionStates; 
            }
        }
        public TimeSpan LastRender
        {
            get { return this.lastRender; }
            protected set { this.lastRender = value; }
        }
        public TimeSpan TotalRunningTime
        {
            get { return this.totalRunningTime; }
            protected set { this.totalRunningTime = value; }
        }
        public PathAnimationState State
        {
            get { return this.state; }
            protected set { this.state = value; }
        }
        public CarouselPath AnimationPath
        {
            get { return this.animationPath; }
            protected set { this.animationPath = value; }
        }
        public Point Offset 
        {
            get { return this.offset; }
            set { this.offset = value; }
        }
        public bool IsInitialized 
        {
            get
            {
                return this.isInitialized; 
            }
        }

        public PathAnimation()
        {
            this.duration = new TimeSpan(DefaultDurationInTicks);
            this.lastRender = new TimeSpan(0, 0, 0);
            this.totalRunningTime = new TimeSpan(0, 0, 0);
            this.state = PathAnimationState.NotStarted;
            this.offset = new Point(0, 0);
        }
        public void Initialize(CarouselPath path, PathPositionStates positionStates)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (positionStates == null)
                throw new ArgumentNullException("positionStates");

            this.animationPath = path;
            this.initialPathPositionStates = positionStates;
            // The path and states are stored before the derived Initialize runs, so it can use
            // them. isInitialized becomes true only after that call returns without throwing.
            this.Initialize();
            this.isInitialized = true;
        }
        protected virtual void Initialize()
        {
        }
        public double GetPercentageDone()
        {
            // Share of the duration that has elapsed; for example, 0.15 s of 0.3 s gives 0.5.
            // Update calls it only while the running time is below the duration, so Animate never
            // receives 1 or more.
            return this.totalRunningTime.TotalSeconds / this.duration.TotalSeconds;
        }
        public TimeSpan GetTimeLeft()
        {
            // Negative once the running total passes the duration.
            return this.duration.Subtract(this.totalRunningTime);
        }
        public double CalculateNextPathFraction(double currentFraction, int displacement)
        {
            // Moves one control point per unit of displacement: right for positive, left for
            // negative. With points at 0, 0.25, 0.5, 0.75 and 1, starting at 0.6 with displacement
            // -1 gives 0.5. Starting at 0.5 with +3 reaches 1 after two steps and stops, since no
            // point lies beyond it. Zero displacement returns the input unchanged.
            int displacementAmount = Math.Abs(displacement);
            while (displacementAmount > 0)
            {
                ControlPoint nextControlPoint = null;
                if (displacement > 0)
                    nextControlPoint = this.animationPath.FindRightNearestControlPoint(currentFraction);
                else if (displacement < 0)
                    nextControlPoint = this.animationPath.FindLeftNearestControlPoint(currentFraction);

                if (nextControlPoint != null && nextControlPoint.PathFraction >= 0)
                    currentFraction = nextControlPoint.PathFraction;
                else 
                {
                    break;
                }

                displacementAmount--;
            }

            return currentFraction;
        }
        public virtual void BeginAnimation(TimeSpan beginTime)
        {
            if (!this.isInitialized)
                throw new InvalidOperationException("Animation is not initialized.");

            if (this.state != PathAnimationState.NotStarted)
                throw new InvalidOperationException("Animation has already been started.");

            // The first Update measures its delta from the begin time, not from zero. State never
            // returns to NotStarted, so an instance runs only once.
            this.lastRender = beginTime;
            this.state = PathAnimationState.Started;
        }
        public void Update(TimeSpan currentTime)
        {
            if (this.state != PathAnimationState.Started)
                return;

            // The running time is built from per-frame deltas, so a currentTime earlier than the
            // previous one reduces it.
            TimeSpan timeSinceLastRender = currentTime.Subtract(this.lastRender);
            this.totalRunningTime = this.totalRunningTime.Add(timeSinceLastRender);
            this.lastRender = currentTime;

            if (this.totalRunningTime < this.duration)
                this.Animate(GetPercentageDone());
            else
            {
                // The final frame does not call Animate; EndAnimation places items at their end
                // fractions. The state is set afterwards, so later Update calls return at once.
                this.EndAnimation();
                this.state = PathAnimationState.Finished;
            }
        }
        protected abstract void Animate(double percentageDone);
        public abstract void EndAnimation();
        public abstract List<ChildIndexPair> GetItemsToRemoveAfterAnimation();
        public abstract void CalculateItemsToRemove(out VisibleRangeAction action, out int amount);
        public abstract void CalculateItemsToAdd(out VisibleRangeAction action, out int amount);
        public abstract void AddItemToAnimate(ChildIndexPair item);
        public abstract void Reverse();
        protected void UpdateItemTransforms(UIElement item)
        {
            MatrixTransform newTransform = PathAnimation.RecalculateItemPosition(item, this.AnimationPath);
            Matrix itemMatrix = newTransform.Matrix;
            // The offset is added after centring, which shifts all items on the path together;
            // RecalculateItemPosition on its own leaves the offset out.
            itemMatrix.Translate(this.offset.X, this.offset.Y);
            item.RenderTransform = new MatrixTransform(itemMatrix);
        }
        protected static void UpdateItemPathFraction(UIElement item, double animationPercentageDone)
        {
            PathAnimationData animationData = RadCarouselPanel.GetPathAnimationData(item);
            // Linear interpolation: with start 0.2 and end 0.8, at 0.5 done the fraction is 0.2 +
            // 0.6 × 0.5 = 0.5. An end below the start moves the item back along the path.
            double animationLength = animationData.AnimationEndFraction - animationData.AnimationStartFraction;
            RadCarouselPanel.SetPathFraction(item, animationData.AnimationStartFraction + animationLength * animationPercentageDone);
        }
        public static MatrixTransform RecalculateItemPosition(UIElement item, CarouselPath animationPath)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (animationPath == null)
                throw new ArgumentNullException("animationPath");

            Matrix itemMatrix = Matrix.Identity;
            Point location = CalculateNewPosition(item, animationPath);

            itemMatrix.Translate(location.X, location.Y);
            // Translating back by half the render size puts the item's centre, not its top-left
            // corner, on the path point.
            CenterItemOnPath(item, ref itemMatrix);

            return new MatrixTransform(itemMatrix);
        }
        private static Point CalculateNewPosition(UIElement item, CarouselPath path)
        {
            // Get the path fraction of the given item.
            double pathFraction = RadCarouselPanel.GetPathFraction(item);
            Point startPoint, tangent;
          
            // The point is taken from the flattened geometry; the tangent is not used.
            path.FlatPathGeometry.GetPointAtFractionLength(pathFraction, out startPoint, out tangent);

            // The Path's geometry transform maps the raw geometry point into the coordinates in
            // which the Path is drawn.
            return path.Path.GeometryTransform.Value.Transform(startPoint);
        }
        private static void CenterItemOnPath(UIElement item, ref Matrix itemTransform)
        {
            
            // RenderSize is zero before layout, so an item that has not been measured is placed by
            // its top-left corner.
            Size itemSize = item.RenderSize;
            itemTransform.Translate(-itemSize.Width / 2, -itemSize.Height / 2);
        }
    }
}
