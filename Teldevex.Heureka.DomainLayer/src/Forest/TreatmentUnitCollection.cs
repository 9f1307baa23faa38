/*
 * Keeps treatment units in an ordered list backed by an array, and exposes it through both the
 * generic and the non-generic list interfaces. Items occupy the first _count slots of _list, and
 * the array grows when Add or AddRange runs out of room. Each mutator keeps _hasNullValues in step
 * with whether any used slot holds null, and rescans only when a null may have been removed. A
 * nested enumerator walks the items by index through the public indexer and Count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class TreatmentUnitCollection : IList<TreatmentUnit>, ICloneable, IList
    {
        /// <summary>
        /// True exactly when some slot below _count holds null, so HasNullValues can answer without
        /// scanning.
        /// </summary>
        bool _hasNullValues;
        
        private TreatmentUnit[] _list;
        /// <summary>
        /// Always equals _list.Length.
        /// </summary>
        private int _capacity;
        private int _count;

        public TreatmentUnitCollection()
            : this(10)
        { }

        public TreatmentUnitCollection(int capacity)
        {
            _list = new TreatmentUnit[capacity];
            _capacity = capacity;
            _hasNullValues = false;
        }

        public TreatmentUnitCollection(IEnumerable<TreatmentUnit> tUnits)
        {
            // The source is materialised once, and the copy gets 10 spare slots, so 3 units give
            // an array of 13 with _count 3.
            TreatmentUnit[] sourceArray = tUnits.ToArray();
            _list = new TreatmentUnit[sourceArray.Length + 10];
            _capacity = _list.Length;
            sourceArray.CopyTo(_list, 0);
            _count = sourceArray.Length;
            updateHasNullValues();
        }

        public bool HasNullValues()
        {
            return _hasNullValues;
        }

        /// <summary>
        /// Grows by 10 slots when full, so a default collection goes 10, 20, 30. Null items are
        /// stored and set the null flag.
        /// </summary>
        public void Add(TreatmentUnit aTreatmentUnit)
        {
            if (_count >= _capacity)
                increaseCapacity(_capacity + 10);
            
            _list[_count] = aTreatmentUnit;
            _count++;
            if (aTreatmentUnit == null)
                _hasNullValues = true;
        }

        /// <summary>
        /// removes treatment unit and keeps sort order
        /// </summary>
        /// <param name="index">Index to be removed</param>
        public void RemoveAt(int index)
        {
            // An index outside 0..Count-1 is ignored without error.
            if (index >= 0 && index < Count)
            {
                // Captured before the shift overwrites the slot; only removing a null can clear
                // the flag, so only then is a rescan paid for.
                bool removesHasNullValuesRowFlag = _list[index] == null;
                int lastItmIndex = _count - 1;
                // Shifting left keeps the order: removing index 1 of [A,B,C] gives [A,C] and nulls
                // the old slot 2.
                for (int i = index; i < lastItmIndex; i++)
                    _list[i] = _list[i + 1];
                _list[lastItmIndex] = null;
                _count--;
                if (removesHasNullValuesRowFlag && _hasNullValues)
                    updateHasNullValues();
            }
        }

        public bool ContainsId(Guid treatmentUnitGuid)
        {
            // Scans the whole backing array and skips null slots, so unused capacity never
            // matches.
            return _list.Where(tu => tu != null).Any(tu => tu.TreatmentUnitGuid == treatmentUnitGuid);
        }

        public TreatmentUnit GetTreatmentUnitByGuid(Guid treatmentUnitGuid)
        {
            // Returns null when no unit has the Guid; otherwise returns the first match in order.
            if (!ContainsId(treatmentUnitGuid)) return null;
            return _list.Where(tu => tu != null).First(tu => tu.TreatmentUnitGuid == treatmentUnitGuid);
        }

        /// <summary>
        /// Gets or sets the element at the index value
        /// </summary>
        public TreatmentUnit this[int index]
        {
            // Reads the backing array directly, so the index is bounded by capacity rather than
            // Count.
            get { return _list[index]; }
            set
            {
                // Remembers whether a null is being replaced, because only then can the flag
                // become false.
                bool removesHasNullValuesRowFlag = _list[index] == null;
                _list[index] = value;
                if (value == null)
                {
                    _hasNullValues = true;
                }
                else if (removesHasNullValuesRowFlag && _hasNullValues)
                    updateHasNullValues();
            }
        }
        
        public void AddRange(TreatmentUnitCollection aCol)
        {
            // The whole backing array of aCol is copied, spare slots included, so the needed room
            // is sized from its capacity. With 4 items here in 10 slots and aCol holding 3 in 13,
            // capacity grows to 17, the items land at 4..6 and _count becomes 7.
            int neededCapacity = aCol._capacity + _count;
            TreatmentUnit[] source = aCol._list;
            if (neededCapacity > _capacity)
                increaseCapacity(neededCapacity);
            
            source.CopyTo(_list, _count);
            _count += aCol._count;
            // The appended items may include nulls, so the flag is recomputed.
            updateHasNullValues();
        }

        public void Sort()
        {
            // Only the used slots are sorted, using the items' default comparison, so spare null
            // slots never take part.
            Array.Sort(_list, 0, _count);
        }

        private void increaseCapacity(int newCapacity)
        {
            TreatmentUnit[] temp = _list;
            _capacity = newCapacity;
            _list = new TreatmentUnit[_capacity];
            // Old items keep their positions; newCapacity must be at least the old length for
            // CopyTo to fit.
            temp.CopyTo(_list, 0);
        }
        
        private void updateHasNullValues()
        {
            // Spare slots beyond _count are ignored.
            _hasNullValues = _list.Take(_count).Any(tu => tu == null);
        }
        
        /// <summary>
        /// Creates a new treatmentunit array cloned collection
        /// </summary>
        public object Clone()
        {
            // The new collection holds the same TreatmentUnit references rather than copies of the
            // units, and gets 10 spare slots past the count.
            return new TreatmentUnitCollection(_list.Take(_count));
        }

    #region List<TreatmentUnit> Members
        
        public bool IsReadOnly { get { return false; } }        
        #endregion

        #region IList Members
        
        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            // Writes and inserts through the non-generic interface are rejected; only the generic
            // indexer can replace items.
            set { throw new InvalidOperationException("set this[index] not supported on TreatmentUnitCollections"); }
        }

        public void Insert(int index, object value)
        {
            throw new InvalidOperationException("Insert not supported on TreatmentUnitCollections");
        }

        public void Remove(object value)
        {
            // An object that is not a TreatmentUnit gives -1 and leaves the collection unchanged.
            int index = IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        public bool Contains(object value)
        {
            return !(IndexOf(value) == -1);
        }

        public void Clear()
        {
            if (_count > 0)
            {
                // Used slots are nulled so the removed units are no longer referenced; capacity
                // stays as it was.
                for (int i = 0; i < _count; i++)
                    _list[i] = null;
                _count = 0;
                _hasNullValues = false;
            }
        }

        public int IndexOf(object value)
        {
            if (!(value is TreatmentUnit)) return -1;
            return IndexOf((TreatmentUnit)value);
        }

        int IList.Add(object value)
        {
            if (value is TreatmentUnit)
            {
                Add((TreatmentUnit)value);
                // Add appends, so the new item sits at _count - 1.
                return _count - 1;
            }
            else
            {
                throw new InvalidOperationException("Only objects of type TreatmentUnit can be added to this collection");
            }
        }

        public bool IsFixedSize { get { return false; } }
        #endregion

        #region ICollection Members

        public bool IsSynchronized { get { return false; } }

        public int Count { get { return _count; } }

        public void CopyTo(Array array, int index)
        {
            throw new InvalidOperationException("Copy to supported on TreatmentUnitCollections");
        }

        /// <summary>
        /// Returns the collection itself, so callers can lock on it through ICollection.
        /// </summary>
        public object SyncRoot { get { return this; } }
        #endregion

        #region IEnumerable<TreatmentUnit> Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<TreatmentUnit> GetEnumerator()
        {
            return new TreatmentUnitCollectionEnumerator(this);
        }
        #endregion

        #region IList<TreatmentUnit> Members


        public int IndexOf(TreatmentUnit item)
        {
            // Compares with == and returns the first match; a null item finds the first null slot.
            for (int i = 0; i < _count; i++)
                if (item == _list[i]) return i;
            return -1;
        }

        public void Insert(int index, TreatmentUnit item)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
        #endregion

        #region ICollection<TreatmentUnit> Members


        public bool Contains(TreatmentUnit item)
        {
            return IndexOf(item) >= 0;
        }


        public void CopyTo(TreatmentUnit[] array, int arrayIndex)
        {
            for (int i = 0; i < Count; i++)
                array[i + arrayIndex] = _list[i];
        }

        public bool Remove(TreatmentUnit item)
        {
            int index = IndexOf(item);
            if (index >= 0)
                RemoveAt(index);
            // True only when the item was found and removed.
            return index >= 0;
        }


        #endregion

        #region TreatmentUnitCollectionEnumerator class
        /// <summary>
        /// Reads the collection's indexer and Count on every step, so changes made during
        /// enumeration show up instead of raising an error.
        /// </summary>
        private class TreatmentUnitCollectionEnumerator : IEnumerator<TreatmentUnit>
        {
            private int _currIndex;
            private readonly TreatmentUnitCollection _col;

            public TreatmentUnitCollectionEnumerator(TreatmentUnitCollection col)
            {
                _currIndex = -1;
                _col = col;
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                _currIndex++;
                return (_currIndex < _col.Count);
            }

            public void Reset()
            {
                _currIndex = -1;
            }

            public TreatmentUnit Current
            {
                get
                {
                    // Throws before the first MoveNext and at exactly Count, just past the last
                    // item.
                    if (_currIndex == -1 || _currIndex == _col.Count)
                        throw new InvalidOperationException();
                    return _col[_currIndex];
                }
            }

            public void Dispose()
            { }
        }
        #endregion


    }
}
