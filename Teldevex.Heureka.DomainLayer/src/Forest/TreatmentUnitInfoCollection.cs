/*
 * Keeps TreatmentUnitInfo items in a growable array. Only the first _count slots are live, and the
 * rest of the array is unused. It also tracks whether any live slot holds null. Add, AddRange,
 * RemoveAt, the indexer setter and Clear each keep the _hasNullValues flag current, either by
 * setting it directly or by rescanning through updateHasNullValues. Growth goes through
 * increaseCapacity, which reallocates the array and copies it. Most non-generic list members route
 * to the typed members. The nested enumerator reads items through the public indexer and Count, so
 * it sees changes made while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class TreatmentUnitInfoCollection : IList<TreatmentUnitInfo>, ICloneable, IList, ICollection
    {
        #region Class Variables

        /// <summary>
        /// True when at least one of the first _count slots is null; slots past _count are not
        /// considered.
        /// </summary>
        private bool _hasNullValues;
        private TreatmentUnitInfo[] _list;
        /// <summary>
        /// Kept equal to _list.Length; Add compares _count against it to decide when to grow.
        /// </summary>
        private int _capacity;
        private int _count;

        #endregion Class Variables

        #region Constructors

        public TreatmentUnitInfoCollection()
            : this(10)
        {
        }

        public TreatmentUnitInfoCollection(int capacity)
        {
            // A capacity of 0 is allowed, since the first Add grows it to 10; a negative value
            // makes the array allocation throw.
            _list = new TreatmentUnitInfo[capacity];
            _capacity = capacity;
            _hasNullValues = false;
        }

        public TreatmentUnitInfoCollection(IEnumerable<TreatmentUnitInfo> tUnits)
        {
            var array = tUnits.ToArray();

            // Make room for 10 more elements than the collection has by default
            _list = new TreatmentUnitInfo[array.Length + 10];
            _capacity = _list.Length;
            // Element references are copied as they are, so the new collection shares its items
            // with the source sequence.
            array.CopyTo(_list, 0);
            _count = array.Length;
            // The input may contain nulls, so the flag is computed by scanning rather than assumed
            // false.
            updateHasNullValues();
        }

        #endregion Constructors

        #region public stuff

        public bool HasNullValues()
        {
            return _hasNullValues;
        }

        /// <summary>
        /// Add TreatmentUnitInfo object to the end of collection.
        /// </summary>
        /// <param name="aTreatmentUnitInfo">TreatmentUnitInfo object to be bound to this collection.</param>
        public void Add(TreatmentUnitInfo aTreatmentUnitInfo)
        {
            // Growth is linear: a full collection of 10 becomes 20, then 30, and each growth
            // copies the whole array.
            if (_count >= _capacity)
                // Increase by 10 positions
                increaseCapacity(_capacity + 10);

            _list[_count] = aTreatmentUnitInfo;
            _count++;
            // Adding a non-null item never clears the flag; only a null can change it here, by
            // setting it.
            if (aTreatmentUnitInfo == null)
                _hasNullValues = true;
        }

        /// <summary>
        /// Removes an item from list
        /// </summary>
        /// <param name="index">item index</param>
        public void RemoveAt(int index)
        {
            // An index outside 0..Count-1 is ignored without throwing.
            if (index >= 0 && index < this.Count)
            {
                // Recorded before shifting, because a null in the removed slot may be what made
                // the flag true.
                bool updateHasNulls = _list[index] == null;

                int last = _count - 1;
                for (int i = index; i < last; i++)
                {
                    _list[i] = _list[i + 1];
                }

                // Clears the now-unused last slot so the array no longer holds a reference to the
                // shifted-out item.
                _list[last] = null;
                _count--;

                // A rescan is needed only if a null was removed, because other nulls may remain.
                // Example: removing index 1 from [A, null, B] leaves [A, B], and the rescan clears
                // the flag.
                if (updateHasNulls && _hasNullValues)
                {
                    updateHasNullValues();
                }
            }
        }

        #endregion public stuff

        #region Indexers

        /// <summary>
        /// Indexed property.
        /// </summary>
        public TreatmentUnitInfo this[int index]
        {
            get { return _list[index]; }
            set
            {
                // Whether the overwritten slot held null decides if the flag might need clearing.
                bool updateHasNulls = _list[index] == null;
                _list[index] = value;
                // Example: replacing the only null in [A, null] with B triggers the rescan, which
                // clears the flag; replacing A with C skips it.
                if(value == null)
                {
                    _hasNullValues = true;
                }
                else if (updateHasNulls && _hasNullValues)
                {
                    updateHasNullValues();
                }
            }
        }

        #endregion Indexers

        /// <summary>
        /// Add TreatmentUnitInfo objects to the end of collection.
        /// </summary>
        /// <param name="aCol">TreatmentUnitInfoCollection containing TreatmentUnitInfo objects
        /// to be bound to this collection.</param>
        public void AddRange(TreatmentUnitInfoCollection aCol)
        {
            // Sized from the source's capacity, not its count, because CopyTo below copies the
            // source's whole backing array, including its unused tail. Example: 3 live items here
            // and a source with capacity 10 need 13 slots.
            int neededCapacity = aCol._capacity + _count;
            TreatmentUnitInfo[] source = aCol._list;
            if (neededCapacity > _capacity)
                increaseCapacity(neededCapacity);
            source.CopyTo(_list, _count);
            // Only the source's live items are counted; the copied tail past them sits beyond
            // _count and stays unused.
            _count += aCol._count;
            // Rescans because the source may contain nulls among its live items.
            updateHasNullValues();
        }
        /// <summary>
        /// Method for sorting internal array according to the IComparable interface
        /// implemented by TreatmentUnit objects.
        /// </summary>
        public void Sort()
        {
            // Sorts only the live range, leaving the unused tail alone; the ordering comes from
            // the items' IComparable implementation.
            Array.Sort(_list, 0, _count);
        }

        /// <summary>
        /// Expects newCapacity to be at least the current array length, since the old array is
        /// copied whole into the start of the new one.
        /// </summary>
        private void increaseCapacity(int newCapacity)
        {
            TreatmentUnitInfo[] temp = _list;
            _capacity = newCapacity;
            _list = new TreatmentUnitInfo[_capacity];
            temp.CopyTo(_list, 0);
        }

        private void updateHasNullValues()
        {
            // Take(_count) limits the scan to live slots and ignores the unused tail of the array.
            _hasNullValues = _list.Take(_count).Any(tu => tu == null);
        }
        #region ICloneable Members

        public object Clone()
        {
            // The copy gets its own array, sized to the live count plus 10, while the items
            // themselves are shared references.
            return new TreatmentUnitInfoCollection(_list.Take(_count));
        }

        #endregion ICloneable Members

        #region IList Members
        public bool IsReadOnly
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            // Writes through the non-generic IList indexer always throw, unlike the typed indexer.
            set { throw new InvalidOperationException("set this[index] not supported on TreatmentUnitInfoCollections"); }
        }

        public void Insert(int index, object value)
        {
            throw new InvalidOperationException("Insert not supported on TreatmentUnitInfoCollections");
        }

        public void Remove(object value)
        {
            int index = IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        public bool Contains(object value)
        {
            return this.IndexOf(value) != -1;
        }

        public void Clear()
        {
            // Keeps the current capacity; nulling the live slots releases the item references.
            if (_count > 0)
            {
                for (int i = 0; i < _count; i++)
                    _list[i] = null;
                _count = 0;
                // With no live items, no live slot can be null, so the flag is reset directly
                // without a scan.
                _hasNullValues = false;
            }
        }
        public int IndexOf(object value)
        {
            // Anything that is not a TreatmentUnitInfo, including null, reports -1.
            if (value is TreatmentUnitInfo)
                return IndexOf((TreatmentUnitInfo)value);
            else
                return -1;
        }

        int IList.Add(object value)
        {
            if (value is TreatmentUnitInfo)
            {
                this.Add((TreatmentUnitInfo)value);
                // The item is always appended, so its index is the last live position.
                return _count - 1;
            }
            else
                throw new InvalidOperationException("Only objects of type TreatmentUnitInfo can be added to this collection");
        }

        #endregion IList Members

        #region ICollection Members

        public bool IsFixedSize
        {
            get { return false; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public int Count
        {
            get { return _count; }
        }

        public void CopyTo(Array array, int index)
        {
            throw new InvalidOperationException("Copy to supported on TreatmentUnitCollections");
        }

        public object SyncRoot
        {
            // Returns the collection itself, so callers can lock on it through ICollection.
            get { return this; }
        }

        #endregion ICollection Members;

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion IEnumerable Members

        #region IList<TreatmentUnitInfo> Members


        /// <summary>
        /// Each call returns a fresh enumerator positioned before the first item.
        /// </summary>
        public IEnumerator<TreatmentUnitInfo> GetEnumerator()
        {
            return new TreatmentUnitInfoCollectionEnumerator(this);
        }

        public int IndexOf(TreatmentUnitInfo item)
        {
            for (int i = 0; i < _count; i++)
            {
                // Compares with the == operator and returns the first matching position.
                if (item == _list[i])
                    return i;
            }
            return -1;
        }

        public void Insert(int index, TreatmentUnitInfo item)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public bool Contains(TreatmentUnitInfo item)
        {
            return this.IndexOf(item) >= 0;
        }

        public void CopyTo(TreatmentUnitInfo[] array, int arrayIndex)
        {
            // Copies the live items into array starting at arrayIndex; the target must have room
            // for Count items from there, or the array access throws.
            for (int i = 0; i < Count; i++)
            {
                array[i + arrayIndex] = _list[i];
            }
        }

        public bool Remove(TreatmentUnitInfo item)
        {
            int index = this.IndexOf(item);
            if (index >= 0)
                this.RemoveAt(index);
            return index >= 0;
        }

        #endregion

        /// <summary>
        /// Inner enumerator class used for walking
        /// the collection.
        /// <seealso cref="TreatmentUnitInfoCollection.GetEnumerator()"/>
        /// </summary>
        private class TreatmentUnitInfoCollectionEnumerator : IEnumerator<TreatmentUnitInfo>
        {
            /// <summary>
            /// A value of -1 means before the first item; MoveNext advances it, and Current is
            /// valid while it is in 0..Count-1.
            /// </summary>
            private int _currIndex;
            private readonly TreatmentUnitInfoCollection _col;

            public TreatmentUnitInfoCollectionEnumerator(TreatmentUnitInfoCollection col)
            {
                _currIndex = -1;
                _col = col;
            }

            object IEnumerator.Current { get { return Current; } }

            public bool MoveNext()
            {
                _currIndex++;
                // Reads Count on every call, so items added or removed during the walk change
                // where it stops.
                return _currIndex < _col.Count;
            }

            public void Reset()
            {
                _currIndex = -1;
            }

            public TreatmentUnitInfo Current
            {
                get
                {
                    // Throws before the first MoveNext and at the position just past the last
                    // item.
                    if (_currIndex == -1 || _currIndex == _col.Count)
                        throw new InvalidOperationException();

                    return _col[_currIndex];
                }
            }

            public void Dispose()
            {
            }
        }
    }
}
