/*
 * Animates a carousel down to fewer items per page. The first items added, up to the path's
 * visible control point count, are kept and sent to control points counted back from the last
 * visible one. Every later item is sent to the first control point and returned for removal when
 * the animation ends. The visible range shrinks by decreaseBy from its start, and no items are
 * added.
 */
using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Controls.UI.Carousel
{
    internal class DecreaseItemsPerPageAnimation : PathAnimation
    {
        private List<ChildIndexPair> itemsToStay;
        private List<ChildIndexPair> itemsToExit;
        private int decreaseBy;

        public DecreaseItemsPerPageAnimation(int decreaseBy)
        {
            this.itemsToExit = new List<ChildIndexPair>();
            this.itemsToStay = new List<ChildIndexPair>();
            this.decreaseBy = decreaseBy;
        }
        public override void AddItemToAnimate(ChildIndexPair item)
        {
            // ControlPoints.Length - 2 is the visible point count, so with 5 points the first 3
            // items stay and the rest exit.
            if (this.itemsToStay.Count < this.AnimationPath.ControlPoints.Length - 2)
                AddItemToStay(item);
            else
                AddItemToExit(item);
        }
        private void AddItemToStay(ChildIndexPair item)
        {
            int movingElementIndex = this.itemsToStay.Count;

            double startPathFraction = RadCarouselPanel.GetPathFraction(item.Child);

            ControlPoint[] controlPoints = this.AnimationPath.ControlPoints;
            // Targets run backwards: with 5 points, the first staying item goes to point 3 (0.75),
            // the second to 0.5 and the third to 0.25.
            double endPathFraction = controlPoints[controlPoints.Length - movingElementIndex - 2].PathFraction;

            PathAnimationData animationData = new PathAnimationData(endPathFraction, startPathFraction);
            RadCarouselPanel.SetPathAnimationData(item.Child, animationData);

            this.itemsToStay.Add(item);
        }
        private void AddItemToExit(ChildIndexPair item)
        {
            double startPathFraction = RadCarouselPanel.GetPathFraction(item.Child);
            // Point 0 is the start of the path, at fraction 0.
            double endPathFraction = this.AnimationPath.ControlPoints[0].PathFraction;

            PathAnimationData animationData = new PathAnimationData(endPathFraction, startPathFraction);
            RadCarouselPanel.SetPathAnimationData(item.Child, animationData);

            this.itemsToExit.Add(item);
        }
        protected override void Animate(double percentageDone)
        {
            foreach (ChildIndexPair item in this.itemsToStay)
            {
                PathAnimation.UpdateItemPathFraction(item.Child, percentageDone);
                UpdateItemTransforms(item.Child);
            }

            foreach (ChildIndexPair item in this.itemsToExit)
            {
                PathAnimation.UpdateItemPathFraction(item.Child, percentageDone);
                UpdateItemTransforms(item.Child);
            }
        }
        public override void EndAnimation()
        {
            // Each item is snapped to its end fraction, so the final position does not depend on
            // how far the last frame got.
            foreach (ChildIndexPair item in this.itemsToStay)
            {
                PathAnimationData animationData = RadCarouselPanel.GetPathAnimationData(item.Child);
                RadCarouselPanel.SetPathFraction(item.Child, animationData.AnimationEndFraction);
                UpdateItemTransforms(item.Child);
            }

            foreach (ChildIndexPair item in this.itemsToExit)
            {
                PathAnimationData animationData = RadCarouselPanel.GetPathAnimationData(item.Child);
                RadCarouselPanel.SetPathFraction(item.Child, animationData.AnimationEndFraction);
                UpdateItemTransforms(item.Child);
            }
        }
        public override List<ChildIndexPair> GetItemsToRemoveAfterAnimation()
        {
            // Returns the live list, so the caller sees any later changes to it.
            return this.itemsToExit;
        }
        public override void CalculateItemsToRemove(out VisibleRangeAction action, out int amount)
        {
            action = VisibleRangeAction.RemoveFromStart;
            // Exactly decreaseBy items are dropped from the start of the visible range, however
            // many items were sent to exit.
            amount = this.decreaseBy;
        }
        public override void CalculateItemsToAdd(out VisibleRangeAction action, out int amount)
        {
            action = VisibleRangeAction.AddFromEnd;
            amount = 0;
        }
        public override void Reverse()
        {
            // This animation cannot run backwards; calling Reverse always throws.
            throw new System.NotSupportedException();
        }
    }
}
