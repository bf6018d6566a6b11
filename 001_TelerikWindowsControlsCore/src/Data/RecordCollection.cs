/*
 * Keeps records' ParentGroup in step with the group that owns the collection, which is set only
 * when the container is a GroupRecord and is otherwise null. Inserted and replaced records get
 * that owner, removed ones lose it, and group records inserted under an owner are placed one Level
 * deeper.
 */
namespace Telerik.Windows.Controls.Core.Data
{
    public class RecordCollection : RadObservableCollection<Record>
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]
        private GroupRecord ownerGroup;

        public RecordCollection()
            : this(null)
        {
        }

        public RecordCollection(IContainerRecord containerRecord)
        {
            this.SetOwner(containerRecord);
        }

        internal void SetOwner(IContainerRecord containerRecord)
        {
            this.ownerGroup = containerRecord as GroupRecord;
        }

        public void InsertRecord(int index, Record row)
        {
            // Any negative index appends, so -1 adds the record at the end.
            if (index < 0) Add(row);
            else Insert(index, row);
        }

        protected override void InsertItem(int index, Record item)
        {
            item.ParentGroup = this.ownerGroup;
            if (ownerGroup != null)
            {
                GroupRecord groupRecord = item as GroupRecord;

                if (groupRecord != null)
                {
                    groupRecord.Level = this.ownerGroup.Level + 1;
                }
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base[index].ParentGroup = null;
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Record item)
        {
            // Replacing sets the parent but leaves Level unchanged, unlike insertion.
            item.ParentGroup = this.ownerGroup;
            base.SetItem(index, item);
        }
    }
}
