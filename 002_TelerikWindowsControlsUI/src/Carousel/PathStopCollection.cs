/*
 * Holds an ordered list of PathStop objects as a WPF Freezable, plus a SortedDictionary index of
 * the same stops keyed by PathFraction. The list backs indexing, enumeration, Count and CopyTo,
 * while the index serves lookups by position such as FindNearestPoints. Each mutator runs
 * WritePreamble, hooks or unhooks the stop with OnFreezablePropertyChanged, updates both
 * structures, then calls WritePostscript. WritePostscript invokes OnChanged, which rebuilds the
 * index from the list. The Freezable copy and freeze overrides handle both structures, so a copy
 * carries its own index.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Collections;
using System.Collections.Generic;
namespace Telerik.Windows.Controls.UI.Carousel
{
    public class PathStopCollection : Animatable, IList, ICollection, IList<PathStop>, ICollection<PathStop>, IEnumerable<PathStop>, IEnumerable
    {
        /// <summary>
        /// Stops in insertion order. Several stops may share the same PathFraction.
        /// </summary>
        private List<PathStop> stopsCollection;
        /// <summary>
        /// Index enumerated in ascending PathFraction order, with one entry per fraction. When
        /// stops share a fraction, only one of them is indexed.
        /// </summary>
        private SortedDictionary<double, PathStop> internalStopsCollection;

        public PathStopCollection() : base()
        {
            stopsCollection = new List<PathStop>();
            internalStopsCollection = new SortedDictionary<double, PathStop>();
        }

        #region Change notification

        /// <summary>
        /// WritePostscript invokes this at the end of every successful mutation. The index is
        /// rebuilt here so that it follows the list.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();

            RebuildInternalCollection();
        }

        private void PathFractionStopCollection_Changed(object sender, EventArgs e)
        {
            PathStop stop = sender as PathStop;
            if (stop != null && !internalStopsCollection.ContainsKey(stop.PathFraction))
                RebuildInternalCollection();
        }


        #endregion

        #region Internal structures

        private void RebuildInternalCollection()
        {
            internalStopsCollection.Clear();

            foreach (PathStop item in stopsCollection)
            {
                if (internalStopsCollection.ContainsKey(item.PathFraction))
                    internalStopsCollection[item.PathFraction] = item;
                else
                    internalStopsCollection.Add(item.PathFraction, item);
            }
        }

        internal SortedDictionary<double, PathStop> InternalStopsCollection
        {
            get { return internalStopsCollection; }
        }

        /// <summary>
        /// Indexes one stop without a full rebuild, replacing any stop already stored under the
        /// same fraction.
        /// </summary>
        private void AddInternal(PathStop item)
        {
            if (internalStopsCollection.ContainsKey(item.PathFraction))
                internalStopsCollection[item.PathFraction] = item;
            else
                internalStopsCollection.Add(item.PathFraction, item);
        }

        #endregion

        #region Freezeable

        protected override Freezable CreateInstanceCore()
        {
            return new PathStopCollection();
        }

        protected override void CloneCore(Freezable sourceFreezable)
        {
            PathStopCollection sourceCollection = (PathStopCollection)sourceFreezable;

            base.CloneCore(sourceFreezable);
            int count = sourceCollection.Count;
            // Both structures are replaced, so the clone holds copies of the source's stops, each
            // hooked to this instance through OnFreezablePropertyChanged.
            this.stopsCollection = new List<PathStop>();
            for (int i = 0; i < count; i++)
            {
                PathStop cp = (PathStop)sourceCollection[i].Clone();
                base.OnFreezablePropertyChanged(null, cp);
                this.stopsCollection.Add(cp);
            }
            this.internalStopsCollection = new SortedDictionary<double, PathStop>();
            // The index is filled from copies of the source's indexed stops, each keyed by its
            // copy's fraction.
            foreach (PathStop item in sourceCollection.internalStopsCollection.Values)
            {
                PathStop cp = (PathStop)item.Clone();
                base.OnFreezablePropertyChanged(null, cp);
                this.internalStopsCollection.Add(cp.PathFraction, cp);
            }
        }

        /// <summary>
        /// Follows the CloneCore pattern but copies each stop's current values through
        /// CloneCurrentValue.
        /// </summary>
        protected override void CloneCurrentValueCore(Freezable sourceFreezable)
        {
            PathStopCollection sourceCollection = (PathStopCollection)sourceFreezable;

            base.CloneCurrentValueCore(sourceFreezable);
            int count = sourceCollection.Count;
            for (int i = 0; i < count; i++)
            {
                PathStop cp = (PathStop)sourceCollection[i].CloneCurrentValue();
                base.OnFreezablePropertyChanged(null, cp);
                this.stopsCollection.Add(cp);
            }
            this.internalStopsCollection = new SortedDictionary<double, PathStop>();
            foreach (PathStop item in sourceCollection.internalStopsCollection.Values)
            {
                PathStop cp = (PathStop)item.CloneCurrentValue();
                base.OnFreezablePropertyChanged(null, cp);
                this.internalStopsCollection.Add(cp.PathFraction, cp);
            }
        }

        /// <summary>
        /// Follows the CloneCore pattern with frozen copies of each stop.
        /// </summary>
        protected override void GetAsFrozenCore(Freezable sourceFreezable)
        {
            PathStopCollection sourceCollection = (PathStopCollection)sourceFreezable;

            base.GetAsFrozenCore(sourceFreezable);
            int count = sourceCollection.Count;
            this.stopsCollection = new List<PathStop>();
            for (int i = 0; i < count; i++)
            {
                PathStop cp = (PathStop)sourceCollection[i].GetAsFrozen();
                base.OnFreezablePropertyChanged(null, cp);
                stopsCollection.Add(cp);
            }
            this.internalStopsCollection = new SortedDictionary<double, PathStop>();
            foreach (PathStop item in sourceCollection.internalStopsCollection.Values)
            {
                PathStop cp = (PathStop)item.GetAsFrozen();
                base.OnFreezablePropertyChanged(null, cp);
                this.internalStopsCollection.Add(cp.PathFraction, cp);
            }
        }

        /// <summary>
        /// Follows the CloneCore pattern with frozen copies of each stop's current values.
        /// </summary>
        protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
        {
            PathStopCollection sourceCollection = (PathStopCollection)sourceFreezable;

            base.GetCurrentValueAsFrozenCore(sourceFreezable);
            int count = sourceCollection.Count;
            this.stopsCollection = new List<PathStop>();
            for (int i = 0; i < count; i++)
            {
                PathStop cp = (PathStop)sourceCollection[i].GetCurrentValueAsFrozen();
                base.OnFreezablePropertyChanged(null, cp);
                this.stopsCollection.Add(cp);
            }
            this.internalStopsCollection = new SortedDictionary<double, PathStop>();
            foreach (PathStop item in sourceCollection.internalStopsCollection.Values)
            {
                PathStop cp = (PathStop)item.GetCurrentValueAsFrozen();
                base.OnFreezablePropertyChanged(null, cp);
                this.internalStopsCollection.Add(cp.PathFraction, cp);
            }
        }

        /// <summary>
        /// With isChecking true this only asks whether the stops can freeze; with false it freezes
        /// them. The result is true only if the base and every stop visited succeed. Checking stops
        /// at the first failure.
        /// </summary>
        protected override bool FreezeCore(bool isChecking)
        {
            bool canFreeze = base.FreezeCore(isChecking);
            int count = stopsCollection.Count;
            for (int i = 0; i < count && canFreeze; i++)
            {
                canFreeze &= Freezable.Freeze(stopsCollection[i], isChecking);
            }

            // Indexed stops are visited too, because the copy overrides fill the index with
            // instances separate from those in the list.
            foreach (var item in internalStopsCollection.Values)
            {
                if (!canFreeze)
                {
                    break;
                }
                canFreeze &= Freezable.Freeze(item, isChecking);
            }

            return canFreeze;
        }

        #endregion

        /// <summary>
        /// Returns the indexed stop with the greatest fraction at or below the target and the one
        /// with the smallest fraction above it. A side with no such stop comes back null. An empty
        /// index throws InvalidOperationException.
        /// </summary>
        internal void FindNearestPoints(double currentStopPointPathFraction, out PathStop leftNearestStop, out PathStop rightNearestStop)
        {
            // -1 means nothing was found for that side.
            double left = -1;
            double right = -1;

            if (!(internalStopsCollection.Values.Count > 0))
                throw new InvalidOperationException("At least one stop point required for this operation");

            // Walks the index in ascending order, so the first stop above the target ends the
            // scan. E.g. stops 0.0, 0.5, 1.0 with target 0.6: left becomes 0.0 then 0.5, and 1.0
            // sets right and breaks, giving (0.5, 1.0). Target 1.0 gives (1.0, null). With a
            // single stop at 0.2, target 0.1 gives (null, 0.2).
            foreach (PathStop stop in internalStopsCollection.Values)
            {
                if (stop.PathFraction >= left && stop.PathFraction <= currentStopPointPathFraction)
                    left = stop.PathFraction;
                else
                {
                    right = stop.PathFraction;
                    break;
                }
            }

            if (left == -1)
                leftNearestStop = null;
            else
                leftNearestStop = internalStopsCollection[left];

            if (right == -1)
                rightNearestStop = null;
            else
                rightNearestStop = internalStopsCollection[right];
        }

        #region IList<PathStop> Members

        public int IndexOf(PathStop item)
        {
            // ReadPreamble checks thread access before the list is read.
            ReadPreamble();

            return stopsCollection.IndexOf(item);
        }

        public void Insert(int index, PathStop item)
        {

            // WritePreamble throws on a frozen collection and checks thread access, so nothing
            // below runs on a frozen instance.
            WritePreamble();

            // Registers the stop as a Freezable sub-property of this collection before it is
            // stored.
            OnFreezablePropertyChanged(null, item);
            stopsCollection.Insert(index, item);

            AddInternal(item);

            WritePostscript();
        }

        public void RemoveAt(int index)
        {
            WritePreamble();

            // The stop is read before removal so it can be unhooked and its fraction dropped from
            // the index.
            PathStop controlPoint = stopsCollection[index];
            OnFreezablePropertyChanged(controlPoint, null);
            stopsCollection.RemoveAt(index);

            internalStopsCollection.Remove(controlPoint.PathFraction);

            WritePostscript();
        }

        public PathStop this[int index]
        {
            get
            {
                ReadPreamble();

                return stopsCollection[index];
            }
            set
            {
                WritePreamble();

                // Assigning the same instance skips unhooking, hooking and indexing, but
                // WritePostscript still runs.
                if (!Object.ReferenceEquals(stopsCollection[index], value))
                {
                    PathStop controlPoint = stopsCollection[index];

                    OnFreezablePropertyChanged(controlPoint, value);
                    stopsCollection[index] = value;

                    // The new stop is indexed at once. The rebuild that follows through
                    // WritePostscript then re-derives the index from the updated list.
                    AddInternal(value);
                }

                WritePostscript();
            }
        }

        #endregion

        #region ICollection<PathStop> Members

        public void Add(PathStop item)
        {
            WritePreamble();

            OnFreezablePropertyChanged(null, item);
            stopsCollection.Add(item);

            AddInternal(item);

            WritePostscript();
        }

        public void Clear()
        {
            WritePreamble();

            // Unhooks every stop, last to first, before the list is emptied.
            for (int i = stopsCollection.Count - 1; i >= 0; i--)
            {
                OnFreezablePropertyChanged(stopsCollection[i], null);
            }
            stopsCollection.Clear();

            internalStopsCollection.Clear();

            WritePostscript();
        }

        public bool Contains(PathStop item)
        {
            ReadPreamble();

            return stopsCollection.Contains(item);
        }

        public void CopyTo(PathStop[] array, int arrayIndex)
        {
            ReadPreamble();

            stopsCollection.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                ReadPreamble();

                return stopsCollection.Count;
            }
        }

        /// <summary>
        /// Read-only exactly while frozen, which is also when WritePreamble rejects writes.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                ReadPreamble();

                return IsFrozen;
            }
        }

        public bool Remove(PathStop item)
        {
            WritePreamble();

            int index = stopsCollection.IndexOf(item);
            // When the item is absent, nothing changes and WritePostscript is not called, so no
            // Changed notification is raised.
            if (index >= 0)
            {
                ControlPoint controlPoint = stopsCollection[index];

                OnFreezablePropertyChanged(controlPoint, null);
                stopsCollection.RemoveAt(index);

                internalStopsCollection.Remove(item.PathFraction);

                WritePostscript();

                return true;
            }

            return false;
        }

        #endregion

        #region IEnumerable<PathStop> Members

        public IEnumerator<PathStop> GetEnumerator()
        {
            ReadPreamble();

            return stopsCollection.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            ReadPreamble();

            return ((IEnumerable)stopsCollection).GetEnumerator();
        }

        #endregion

        #region IList Members

        int IList.Add(object value)
        {
            Add((PathStop)value);

            // Add appends, so the new stop's position is the last index.
            return Count - 1;
        }

        void IList.Clear()
        {
            Clear();

            internalStopsCollection.Clear();
        }

        bool IList.Contains(object value)
        {
            return Contains((PathStop)value);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((PathStop)value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (PathStop)value);
        }

        bool IList.IsFixedSize
        {
            get { return IsFixedSize; }
        }

        /// <summary>
        /// Fixed size whenever read-only, that is, while frozen.
        /// </summary>
        protected virtual bool IsFixedSize
        {
            get { return IsReadOnly; }
        }

        bool IList.IsReadOnly
        {
            get { return IsReadOnly; }
        }

        void IList.Remove(object value)
        {
            Remove((PathStop)value);
        }

        void IList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (PathStop)value;
            }
        }

        #endregion

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            ReadPreamble();

            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // Every stop must fit from index onward. E.g. Count 3 into a length-5 array fits at
            // index 2 (2+3=5) but throws at index 3.
            if (index < 0 || index + stopsCollection.Count > array.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if (array.Rank != 1)
            {
                throw new ArgumentException("Bad Rank", "array");
            }

            // SetValue throws InvalidCastException when the array's element type cannot hold a
            // PathStop. That is rethrown as ArgumentException with the original as the inner
            // exception.
            try
            {
                int count = stopsCollection.Count;
                for (int i = 0; i < count; i++)
                {
                    array.SetValue(stopsCollection[i], index + i);
                }
            }
            catch (InvalidCastException e)
            {
                throw new ArgumentException("Bad destination array", e);
            }
        }

        public bool IsSynchronized
        {
            get
            {
                ReadPreamble();

                // Reports synchronized when frozen or tied to a Dispatcher; SyncRoot is the
                // collection itself.
                return IsFrozen || Dispatcher != null;
            }
        }

        public object SyncRoot
        {
            get
            {
                ReadPreamble();

                return this;
            }
        }

        #endregion
    }
}
