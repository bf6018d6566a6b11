/*
 * Moves carousel items along the path by a signed number of positions, sorting each item into four
 * groups by whether it was already on the path and whether it leaves it. AddItemToAnimate stores
 * each item's start and end fraction on the element. Animate then advances every group on each
 * frame, and EndAnimation snaps the items to their end fractions. Free slots after the shift are
 * read from afterAnimationStates, which Initialize builds and which must exist before any new item
 * is placed. Reverse mirrors the elapsed time, swaps each item's fractions and regroups the items,
 * and the add and remove methods report how the visible range changes.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.UI.Carousel
{
    /// <summary>
    /// Describes the movement of the items displayed on the carousel after the displacement animation.
    /// </summary>
    internal class ItemMovementAnimation : PathAnimation
    {
        /// <summary>
        /// Signed step count: the sign gives the direction (positive right, negative left) and the
        /// magnitude gives how many items are added to the visible range.
        /// </summary>
        private int pathDisplacement;
        private List<ChildIndexPair> newItemsToExit;
        private List<ChildIndexPair> newItemsToStay;
        private List<ChildIndexPair> oldItemsToExit;
        private List<ChildIndexPair> oldItemsToStay;
        /// <summary>
        /// Copy of the initial position states shifted by the displacement.
        /// CalculateNewItemAnimation reads free slots from it and marks each slot it fills.
        /// </summary>
        private PathPositionStates afterAnimationStates;

        /// <summary>
        /// Gets a positive value if the items will move right, negative if they will move left.
        /// </summary>
        public int PathDisplacement
        {
            get
            {
                return this.pathDisplacement;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ItemMovementAnimation class.
        /// </summary>
        public ItemMovementAnimation(int displacement)
        {
            this.pathDisplacement = displacement;
            this.oldItemsToExit = new List<ChildIndexPair>();
            this.newItemsToExit = new List<ChildIndexPair>();
            this.oldItemsToStay = new List<ChildIndexPair>();
            this.newItemsToStay = new List<ChildIndexPair>();
        }

        protected override void Initialize()
        {
            // Working on a copy leaves InitialPathPositionStates unchanged while slots are claimed
            // one by one.
            this.afterAnimationStates = new PathPositionStates(this.InitialPathPositionStates);
            this.afterAnimationStates.Shift(this.pathDisplacement);
        }

        public override void AddItemToAnimate(ChildIndexPair item)
        {
            if (item == null)
                return;

            // A negative fraction marks an item not yet placed on the path, so it enters from an
            // end. A fraction of zero or more means the item is already shown.
            double fraction = RadCarouselPanel.GetPathFraction(item.Child);
            if (fraction < 0)
                this.AddNewItem(item);
            else
                this.AddExistingItem(item);
        }

        private bool ShouldNewItemExit()
        {
            // New items cross the whole path only when the shift is larger than the number of
            // items the path holds, and only until the recorded exits reach the shift size.
            // Example: displacement 7, ItemsOnPath 5 and 3 exits so far give left 4, so the item
            // exits. At 7 exits left is 0, and later new items stay.
            int amountToRemoveFromOldItems = Math.Abs(this.pathDisplacement);
            int left = amountToRemoveFromOldItems - (this.oldItemsToExit.Count + this.newItemsToExit.Count);//if displacement>itemsOnPath, add the new items from the beginning/end and remove the old items.
            if (amountToRemoveFromOldItems > AnimationPath.ItemsOnPath && left > 0)
                return true;
            return false;
        }

        private void AddNewItem(ChildIndexPair pair)
        {
            UIElement item = pair.Child;
            // The item is placed at the end it enters from first, because both branches below read
            // this fraction as the animation start.
            this.SetStartingPathFraction(item);
            if (this.ShouldNewItemExit())
            {
                this.CalculateNewItemAnimationToEnd(item);
                this.newItemsToExit.Add(pair);
            }
            else
            {
                this.CalculateNewItemAnimation(item);
                this.newItemsToStay.Add(pair);
            }
        }

        private void AddExistingItem(ChildIndexPair pair)
        {
            UIElement item = pair.Child;
            double startFraction = RadCarouselPanel.GetPathFraction(item);
            double endFraction = this.CalculateNextPathFraction(startFraction, this.pathDisplacement);
            SetAnimationData(item, startFraction, endFraction);
            // An item landing exactly on either end of the path counts as leaving, so it is
            // included in the removal lists and counts.
            if (endFraction == 0 || endFraction == 1)
            { 
              this.oldItemsToExit.Add(pair);
            }
            else
            {
                this.oldItemsToStay.Add(pair);
            }
        }

        private void CalculateNewItemAnimationToEnd(UIElement item)
        {
            // Exiting new items run from the entry end to the opposite end, crossing the whole
            // path.
            double endPathFraction = this.GetNewItemEndingPosition();
            double startFraction = RadCarouselPanel.GetPathFraction(item);
            SetAnimationData(item, startFraction, endPathFraction);
        }

        private void CalculateNewItemAnimation(UIElement item)
        {
            int freePositions = 0;
            int displaceItemBy = 0;
            int positionToFill = -1;
            double fractionToStart = RadCarouselPanel.GetPathFraction(item);
            // Moving right, the item starts at fraction 0 and moves by the number of free slots at
            // the left, filling the innermost one, freePositions - 1. Example: 2 free slots give a
            // move of 2 into slot 1.
            if (this.pathDisplacement >= 0)//move right
            {
                freePositions = this.afterAnimationStates.GetFreePositionsLeft();
                displaceItemBy = freePositions;
                positionToFill = displaceItemBy - 1;
            }
            else//move left
            {
                // Moving left mirrors this. With Count 5 and 2 free slots at the right, the item
                // moves by -2 into slot 3.
                freePositions = this.afterAnimationStates.GetFreePositionsRight();
                displaceItemBy = -freePositions;
                positionToFill = this.afterAnimationStates.Count + displaceItemBy;
            }
            double endFraction = this.CalculateNextPathFraction(fractionToStart, displaceItemBy);
            SetAnimationData(item, fractionToStart, endFraction);
            // Marking the filled slot updates the states that the next new item is computed
            // against.
            this.afterAnimationStates[positionToFill] = false;
        }

        private static void SetAnimationData(UIElement item, double startPathFraction, double endPathFraction)
        {
            // The PathAnimationData constructor takes the end fraction first and the start
            // fraction second.
            PathAnimationData data = new PathAnimationData(endPathFraction, startPathFraction);
            RadCarouselPanel.SetPathAnimationData(item, data);
        }

        private void SetStartingPathFraction(UIElement item)
        {
            // The -1 is always replaced. A zero or negative displacement enters at 1, and a
            // positive one enters at 0.
            double startFraction = -1;
            if (this.pathDisplacement <= 0)
                startFraction = 1;
            else if (this.pathDisplacement > 0)
                startFraction = 0;
            RadCarouselPanel.SetPathFraction(item, startFraction);
        }

        private double GetNewItemEndingPosition()
        {
            if (this.pathDisplacement < 0)
                return 0;
            else if (this.pathDisplacement > 0)
                return 1;
            // Reached only with zero displacement, which has no end to move toward.
            throw new InvalidOperationException("Zero displacement is invalid");
        }

        public override List<ChildIndexPair> GetItemsToRemoveAfterAnimation()
        {
            // Old exiting items come first, then new exiting items, in a fresh list separate from
            // the internal ones.
            List<ChildIndexPair> removeList = new List<ChildIndexPair>();

            foreach (ChildIndexPair pair in this.oldItemsToExit)
            {
                removeList.Add(pair);
            }

            foreach (ChildIndexPair pair in this.newItemsToExit)
            {
                removeList.Add(pair);
            }

            return removeList;
        }

        public override void Reverse()
        {
            this.pathDisplacement = -this.pathDisplacement;
            // Setting elapsed time to Duration minus elapsed makes the way back take as long as
            // the way out has so far. Example: with a duration of 500 and 200 elapsed, time is set
            // to 300, leaving 200 to return.
            this.TotalRunningTime = this.Duration.Subtract(this.TotalRunningTime);

            ReverseAnimationData(this.oldItemsToExit);
            ReverseAnimationData(this.oldItemsToStay);
            ReverseAnimationData(this.newItemsToExit);
            ReverseAnimationData(this.newItemsToStay);

            // Regrouping runs after the data swap, so every item already holds its reversed
            // fractions.
            this.ReverseOldAndNewItems();
        }

        private void ReverseOldAndNewItems()
        {
            // Items that entered now head back off the path, so both new groups become old exits,
            // and old exits re-enter as new stays. Old stays keep their group, and new exits end
            // empty.
            List<ChildIndexPair> initOldItems = this.oldItemsToExit;
            this.oldItemsToExit = new List<ChildIndexPair>(this.newItemsToExit);
            this.oldItemsToExit.AddRange(this.newItemsToStay);
            this.newItemsToExit.Clear();
            this.newItemsToStay = new List<ChildIndexPair>(initOldItems);
        }

        private static void ReverseAnimationData(List<ChildIndexPair> collection)
        {
            foreach (ChildIndexPair item in collection)
            {
                PathAnimationData data = RadCarouselPanel.GetPathAnimationData(item.Child);
                // Passing the old start as the first argument, which is the end, swaps the two
                // fractions.
                PathAnimationData reversedData = new PathAnimationData(data.AnimationStartFraction, data.AnimationEndFraction);
                RadCarouselPanel.SetPathAnimationData(item.Child, reversedData);
            }
        }

        public override void EndAnimation()
        {
            EndAnimation(this.oldItemsToExit);
            EndAnimation(this.oldItemsToStay);
            EndAnimation(this.newItemsToExit);
            EndAnimation(this.newItemsToStay);
        }

        private void EndAnimation(List<ChildIndexPair> collection)
        {
            foreach (ChildIndexPair item in collection)
            {
                PathAnimationData data = RadCarouselPanel.GetPathAnimationData(item.Child);
                // Snapping to the end fraction puts each item exactly in place, whatever
                // percentage the last frame reached.
                RadCarouselPanel.SetPathFraction(item.Child, data.AnimationEndFraction);
                this.UpdateItemTransforms(item.Child);
            }
        }

        protected override void Animate(double percentageDone)
        {
            Animate(this.oldItemsToExit, percentageDone);
            Animate(this.oldItemsToStay, percentageDone);
            Animate(this.newItemsToExit, percentageDone);
            Animate(this.newItemsToStay, percentageDone);
        }

        private void Animate(List<ChildIndexPair> collection, double percentageDone)
        {
            foreach (ChildIndexPair item in collection)
            {
                // The item's fraction is updated for percentageDone before its transforms are
                // refreshed from it.
                UpdateItemPathFraction(item.Child, percentageDone);
                this.UpdateItemTransforms(item.Child);
            }
        }

        public override void CalculateItemsToRemove(out VisibleRangeAction action, out int amount)
        {
            // Moving right pushes items off the end of the visible range, so the exiting count is
            // removed from the end. Moving left removes it from the start.
            if (this.PathDisplacement >= 0)//move right
            {
                action = VisibleRangeAction.RemoveFromEnd;
                amount = oldItemsToExit.Count + newItemsToExit.Count;
            }
            else//move left
            {
                action = VisibleRangeAction.RemoveFromStart;
                amount = oldItemsToExit.Count + newItemsToExit.Count;
            }
        }

        public override void CalculateItemsToAdd(out VisibleRangeAction action, out int amount)
        {
            // The added count equals the shift size, taken from the side items enter from.
            // Example: displacement -3 adds 3 from the end.
            if (this.PathDisplacement >= 0)//move right
            {
                action = VisibleRangeAction.AddFromStart;
                amount = this.PathDisplacement;
            }
            else//move left
            {
                action = VisibleRangeAction.AddFromEnd;
                amount = -this.PathDisplacement;
            }
        }

        public bool IsOpposite(int displacement)
        {
            // True when the given displacement exactly cancels this one, for example 2 against -2.
            // Zero against zero also counts.
            return this.PathDisplacement == -displacement;
        }
    }
}
