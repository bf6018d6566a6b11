namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    public class RadGroupDescriptionCollection : RadObservableCollection<RadGroupDescription>
    {
        #region key track

        protected override void InsertItem(int index, RadGroupDescription item)
        {
            base.InsertItem(index, item);
            SetParentGroup(index, item);
        }

        protected override void SetItem(int index, RadGroupDescription item)
        {
            base.SetItem(index, item);
            SetParentGroup(index, item);
        }

        private void SetParentGroup(int index, RadGroupDescription item)
        {
            if (index > 0)
            {
                item.ParentGroupDescription = base[index - 1];
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            SetParentGroup(newIndex, base[newIndex]);
            RecalculateParents(newIndex);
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
