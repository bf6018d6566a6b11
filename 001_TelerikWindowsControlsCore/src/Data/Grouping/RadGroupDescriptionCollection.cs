/*
 * Keeps every group description's ParentGroupDescription pointing at the description just before
 * it, with null for the first, so the list forms a nesting chain. Each change rewires only from
 * the first affected position to the end, and descriptions leaving the collection get their parent
 * cleared.
 */
namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    public class RadGroupDescriptionCollection : RadObservableCollection<RadGroupDescription>
    {
        #region key track

        protected override void InsertItem(int index, RadGroupDescription item)
        {
            base.InsertItem(index, item);
            // Inserting at 2 recalculates from position 2: the new item gets item 1 as parent and
            // the item pushed to 3 gets the new item.
            RecalculateParents(index - 1);
        }

        protected override void SetItem(int index, RadGroupDescription item)
        {
            ClearParentGroup(base[index]);
            base.SetItem(index, item);
            RecalculateParents(index - 1);
        }

        private void SetParentGroup(int index, RadGroupDescription item)
        {
            item.ParentGroupDescription = index > 0 ? base[index - 1] : null;
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            RecalculateParents(System.Math.Min(oldIndex, newIndex) - 1);
        }

        private void RecalculateParents(int startIndex)
        {
            for (int i = startIndex + 1; i < this.Count; i++)
            {
                SetParentGroup(i, base[i]);
            }
        }

        protected override void RemoveItem(int index)
        {
            // After removal the item that slides into this index takes the removed item's
            // predecessor as its parent.
            ClearParentGroup(base[index]);
            base.RemoveItem(index);
            RecalculateParents(index - 1);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                ClearParentGroup(item);
            }
            base.ClearItems();
        }

        private static void ClearParentGroup(RadGroupDescription item)
        {
            item.ParentGroupDescription = null;
        }

        #endregion
    }
}
