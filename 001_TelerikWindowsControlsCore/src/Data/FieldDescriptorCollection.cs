/*
 * Exposes a collection of FieldDescriptor objects also as an IList of IFieldDescriptor, so callers
 * holding only the interface can read and edit it. Every explicit member forwards to the matching
 * base member, casting incoming items to FieldDescriptor, so an item of any other IFieldDescriptor
 * type causes an InvalidCastException rather than being stored or searched.
 */
#region Using directives

using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Telerik.Windows.Controls.Core.Data
{
    public sealed class FieldDescriptorCollection : RadCollection<FieldDescriptor>, IList<IFieldDescriptor>
    {
        #region IList<IFieldDescriptor> Members

        /// <summary>
        /// Lookups cast too, so IndexOf, Contains and Remove throw for a foreign IFieldDescriptor
        /// instead of returning -1 or false.
        /// </summary>
        int IList<IFieldDescriptor>.IndexOf(IFieldDescriptor item)
        {
            return this.IndexOf((FieldDescriptor)item);
        }

        void IList<IFieldDescriptor>.Insert(int index, IFieldDescriptor item)
        {
            this.Insert(index, (FieldDescriptor)item);
        }

        void IList<IFieldDescriptor>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IFieldDescriptor IList<IFieldDescriptor>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (FieldDescriptor)value;
            }
        }

        #endregion

        #region ICollection<IFieldDescriptor> Members

        void ICollection<IFieldDescriptor>.Add(IFieldDescriptor item)
        {
            this.Add((FieldDescriptor)item);
        }

        void ICollection<IFieldDescriptor>.Clear()
        {
            this.Clear();
        }

        bool ICollection<IFieldDescriptor>.Contains(IFieldDescriptor item)
        {
            return this.Contains((FieldDescriptor)item);
        }

        /// <summary>
        /// The target array must have room for Count items after arrayIndex; with 3 items and
        /// arrayIndex 2, slots 2, 3 and 4 are written, and a shorter array throws partway through,
        /// leaving the earlier slots already set.
        /// </summary>
        void ICollection<IFieldDescriptor>.CopyTo(IFieldDescriptor[] array, int arrayIndex)
        {
            for (int i = 0; i < this.Count; i++)
            {
                array[arrayIndex + i] = this[i];
            }
        }

        int ICollection<IFieldDescriptor>.Count
        {
            get
            {
                return this.Count;
            }
        }

        bool ICollection<IFieldDescriptor>.IsReadOnly
        {
            get
            {
                return false;
            }
        }

        bool ICollection<IFieldDescriptor>.Remove(IFieldDescriptor item)
        {
            return this.Remove((FieldDescriptor)item);
        }

        #endregion

        #region IEnumerable<IFieldDescriptor> Members

        /// <summary>
        /// Yields the stored descriptors lazily, one per step, upcast to the interface.
        /// </summary>
        IEnumerator<IFieldDescriptor> IEnumerable<IFieldDescriptor>.GetEnumerator()
        {
            foreach (FieldDescriptor fd in this)
            {
                yield return fd;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// The unqualified call binds to the accessible base enumerator, not the explicit interface
        /// one above, so this does not recurse.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
        public delegate void FieldCollectionChangedEventHandler(FieldDescriptor fieldDescriptor,
                                                                ChangeOperation operation);
    }
}
