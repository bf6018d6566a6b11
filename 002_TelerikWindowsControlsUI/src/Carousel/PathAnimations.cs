/*
 * Animates carousel items along a path when the number of items per page grows by increaseBy. Each
 * item passed to AddItemToAnimate is sorted by its current path fraction into entering or staying
 * items. Each item gets a PathAnimationData with a start and end fraction, where the end comes
 * from a control point picked by how many items of its group were added before. The order in which
 * items arrive therefore fixes their slots. Animate advances all items with the same progress and
 * EndAnimation snaps them to their end fractions. The panel is asked to add increaseBy items at
 * one end of the visible range and to remove none.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.UI.Carousel
{
    internal class PathAnimationData
    {
        private double animationStartFraction;
        private double animationEndFraction;

        public double AnimationStartFraction
        {
            get
            {
                return animationStartFraction;
            }
        }

        public double AnimationEndFraction
        {
            get
            {
                return animationEndFraction;
            }
        }

        /// <summary>
        /// Arguments come end first, then start. Only a negative start is rejected, so a staying
        /// item whose current fraction lies between -1.0 and 0 makes this throw ArgumentException;
        /// the end is never checked.
        /// </summary>
        public PathAnimationData(double animationEndFraction, double animationStartFraction)
        {
            if (animationStartFraction < 0)
                throw new ArgumentException("Fraction cannot be less than zero", "animationStartFraction");

            this.animationEndFraction = animationEndFraction;
            this.animationStartFraction = animationStartFraction;
        }
    }

    internal class IncreaseItemsPerPageAnimation : PathAnimation
    {
        private List<ChildIndexPair> itemsToStay;
        private List<ChildIndexPair> itemsToEnter;
        private int increaseBy;
        private bool fromFront;

        public IncreaseItemsPerPageAnimation(int increaseBy, bool fromFront)
        {
            this.itemsToEnter = new List<ChildIndexPair>();
            this.itemsToStay = new List<ChildIndexPair>();
            this.increaseBy = increaseBy;
            this.fromFront = fromFront;
        }

        public override void AddItemToAnimate(ChildIndexPair item)
        {
            double fraction = RadCarouselPanel.GetPathFraction(item.Child);
            // A fraction of -1.0 or less puts the item among the entering ones; for example, a
            // child at -1.0 enters and one at 0.25 stays.
            if (fraction <= -1.0)
                this.AddItemToEnter(item);
            else
                this.AddItemToStay(item);
        }

        private void AddItemToStay(ChildIndexPair item)
        {
            int controlPointIndex = -1;
            // Staying items take control points counting down from the end of the path, one step
            // per staying item already placed. With 10 control points, increaseBy 2 and fromFront,
            // the first goes to index 10-0-2-2 = 6 and the next to 5. Without fromFront they take
            // 8, then 7.
            if (this.fromFront)
                controlPointIndex = this.AnimationPath.ControlPoints.Length - itemsToStay.Count - 2 - this.increaseBy;
            else
                controlPointIndex = this.AnimationPath.ControlPoints.Length - 2 - this.itemsToStay.Count;

            double animationStartFraction = RadCarouselPanel.GetPathFraction(item.Child);
            double animationEndFraction = this.AnimationPath.ControlPoints[controlPointIndex].PathFraction;

            PathAnimationData animationData = new PathAnimationData(animationEndFraction, animationStartFraction);
            RadCarouselPanel.SetPathAnimationData(item.Child, animationData);
            this.itemsToStay.Add(item);
        }

        private void AddItemToEnter(ChildIndexPair item)
        {
            int controlPointIndex = -1;
            double animationStartFraction = -1.0;

            // Entrants from the front start at fraction 1.0 and take control points from Length-2
            // downwards (8, then 7, with 10 points). Otherwise they start at 0.0 and take
            // increaseBy, then increaseBy-1 (2, then 1, when increaseBy is 2).
            if (this.fromFront)
            {
                controlPointIndex = this.AnimationPath.ControlPoints.Length - this.itemsToEnter.Count - 2;
                animationStartFraction = 1.0;
            }
            else
            {
                controlPointIndex = this.increaseBy - this.itemsToEnter.Count;
                animationStartFraction = 0.0;
            }


            double animationEndFraction = this.AnimationPath.ControlPoints[controlPointIndex].PathFraction;

            PathAnimationData animationData = new PathAnimationData(animationEndFraction, animationStartFraction);
            RadCarouselPanel.SetPathAnimationData(item.Child, animationData);
            this.itemsToEnter.Add(item);
        }

        protected override void Animate(double percentageDone)
        {
            foreach (ChildIndexPair item in this.itemsToStay)
            {
                // Both groups are advanced with the same progress value; the start and end
                // fractions for each item were attached to its child when it was added.
                PathAnimation.UpdateItemPathFraction(item.Child, percentageDone);
                this.UpdateItemTransforms(item.Child);
            }

            foreach (ChildIndexPair item in this.itemsToEnter)
            {
                PathAnimation.UpdateItemPathFraction(item.Child, percentageDone);
                this.UpdateItemTransforms(item.Child);
            }
        }

        public override void EndAnimation()
        {
            foreach (ChildIndexPair item in this.itemsToStay)
            {
                PathAnimationData data = RadCarouselPanel.GetPathAnimationData(item.Child);
                // The final fraction is set to the stored end fraction, not left at the last
                // Animate step, and the item's position is then recalculated from it.
                RadCarouselPanel.SetPathFraction(item.Child, data.AnimationEndFraction);
                this.UpdateItemTransforms(item.Child);
            }

            foreach (ChildIndexPair item in this.itemsToEnter)
            {
                PathAnimationData data = RadCarouselPanel.GetPathAnimationData(item.Child);
                RadCarouselPanel.SetPathFraction(item.Child, data.AnimationEndFraction);
                this.UpdateItemTransforms(item.Child);
            }
        }

        public override List<ChildIndexPair> GetItemsToRemoveAfterAnimation()
        {
            // Growing the page removes nothing, so this list is always empty.
            return new List<ChildIndexPair>();
        }

        public override void CalculateItemsToRemove(out VisibleRangeAction action, out int amount)
        {
            // With amount 0, no item is removed whichever action is reported.
            action = VisibleRangeAction.RemoveFromEnd;
            amount = 0;
        }

        public override void CalculateItemsToAdd(out VisibleRangeAction action, out int amount)
        {
            // Items entering from the front are added at the end of the visible range, the others
            // at its start; the count is always increaseBy.
            if (this.fromFront)
                action = VisibleRangeAction.AddFromEnd;
            else
                action = VisibleRangeAction.AddFromStart;

            amount = increaseBy;
        }

        public override void Reverse()
        {
            throw new NotSupportedException();
        }
    }
}
