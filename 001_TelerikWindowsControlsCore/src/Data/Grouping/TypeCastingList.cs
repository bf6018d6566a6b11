/*
 * Presents a non-generic IList as IList<T> by forwarding each member to the wrapped list and
 * casting elements to T on read. Writes pass items through unchanged, so the wrapped list decides
 * what it accepts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.Windows.Controls.Core.Data.Grouping
{
    internal class TypeCastingList<T> : System.Collections.Generic.IList<T>
    {
        private System.Collections.IList untypedList;

        public TypeCastingList(IList originalList)
        {
            this.untypedList = originalList;
        }

        int IList<T>.IndexOf(T item)
        {
            return this.untypedList.IndexOf(item);
        }

        void IList<T>.Insert(int index, T item)
        {
            this.untypedList.Insert(index, item);
        }

        void IList<T>.RemoveAt(int index)
        {
            this.untypedList.RemoveAt(index);
        }

        T IList<T>.this[int index]
        {
            get
            {
                // An element that is not a T throws InvalidCastException here. The same happens,
                // lazily, while enumerating through the generic enumerator.
                return (T)this.untypedList[index];
            }
            set
            {
                this.untypedList[index] = value;
            }
        }

        void ICollection<T>.Add(T item)
        {
            this.untypedList.Add(item);
        }

        void ICollection<T>.Clear()
        {
            this.untypedList.Clear();
        }

        bool ICollection<T>.Contains(T item)
        {
            return this.untypedList.Contains(item);
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            this.untypedList.CopyTo(array, arrayIndex);
        }

        int ICollection<T>.Count
        {
            get
            {
                return this.untypedList.Count;
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return this.untypedList.IsReadOnly;
            }
        }

        bool ICollection<T>.Remove(T item)
        {
            // The non-generic Remove reports no result. So this returns true whenever that call
            // does not throw NotSupportedException, including when the item was not in the list.
            try
            {
                this.untypedList.Remove(item);
                return true;
            }
            catch (NotSupportedException)
            {
                return false;
            }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return this.untypedList.Cast<T>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic enumerator returns elements uncast.
            return this.untypedList.GetEnumerator();
        }
    }
}
