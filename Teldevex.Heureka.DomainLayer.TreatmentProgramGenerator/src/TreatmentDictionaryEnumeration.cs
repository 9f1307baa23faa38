/*
 * Expands a list of period ranges, one per treatment, into every combination that picks one period
 * from each range, and yields one TreatmentSpecification per combination. The outer class only
 * stores the ranges and the settings copied into each specification. Each GetEnumerator call
 * builds a fresh nested enumerator. That enumerator turns each range into an array of candidate
 * periods and steps through index positions like an odometer, with the last range changing
 * fastest.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    public class TreatmentDictionaryEnumeration : IEnumerable<TreatmentSpecification>
    {
        private readonly IList<TreatmentSpecificationRange> _list;
        private readonly int _regenerationPeriod;
        private readonly bool _includesTreesFromPreviousGeneration;
        private readonly bool _only5YearPeriodsInGeneration;

        /// <summary>
        /// The list is kept by reference and its ranges are read only when an enumerator is
        /// created, so a running enumerator works on its own arrays.
        /// </summary>
        public TreatmentDictionaryEnumeration(IList<TreatmentSpecificationRange> list,                                              
                                              int regenerationPeriod,
                                              bool includesTreesFromPreviousGeneration,
                                              bool only5YearPeriodsInGeneration=true)
        {
            if (list == null) { throw new ArgumentNullException("list"); }
            _list = list;
            _regenerationPeriod = regenerationPeriod;
            _includesTreesFromPreviousGeneration = includesTreesFromPreviousGeneration;
            _only5YearPeriodsInGeneration = only5YearPeriodsInGeneration;
        }

        #region IEnumerable<TreatmentSpecification> Members

        public IEnumerator<TreatmentSpecification> GetEnumerator()
        {
            return new TreatmentSpecificationEnumerator(this);
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Classes
        private class TreatmentSpecificationEnumerator : IEnumerator<TreatmentSpecification>
        {
            private readonly int _regenerationPeriod;
            private readonly bool _includesTreesFromPreviousGeneration;
            private readonly bool _only5YearPeriods;
            private readonly List<int[]> _list;
            private readonly List<TreatmentType> _treatments;
            /// <summary>
            /// Holds one index into each candidate array. The last entry starts at -1 so that the
            /// first MoveNext advances it to 0.
            /// </summary>
            private readonly int[] _current;
            private readonly int _lastIndex;

            public TreatmentSpecificationEnumerator(TreatmentDictionaryEnumeration enumeration)
            {
                _regenerationPeriod = enumeration._regenerationPeriod;
                _includesTreesFromPreviousGeneration = enumeration._includesTreesFromPreviousGeneration;
                _only5YearPeriods = enumeration._only5YearPeriodsInGeneration;
                _list = new List<int[]>();
                _treatments = new List<TreatmentType>();
                foreach (var range in enumeration._list)
                {
                    // The length is the inclusive period count plus one slot for the -1
                    // alternative. For example, FirstPeriod 2 and LastPeriod 4 with CreateEmpty
                    // give {2, 3, 4, -1}.
                    var arr = new int[range.LastPeriod - range.FirstPeriod + 1 + (range.CreateEmpty ? 1 : 0)];
                    int j = 0;
                    for (int i = range.FirstPeriod; i <= range.LastPeriod; i++)
                    {
                        arr[j++] = i;
                    }
                    if (range.CreateEmpty)
                    {
                        arr[j] = -1;
                    }
                    _list.Add(arr);
                    _treatments.Add(range.Treatment);
                }
                _lastIndex = _list.Count - 1;
                _current = new int[_list.Count];
                Reset();
            }

            #region IEnumerator<TreatmentSpecification> Members

            public TreatmentSpecification Current
            {
                get
                {
                    // Builds a new specification on each read. Entries of -1 are skipped, which
                    // leaves that treatment out. Treatment types must differ between ranges, since
                    // adding a repeated dictionary key throws.
                    var spec = new TreatmentSpecification(_regenerationPeriod, _includesTreesFromPreviousGeneration,_only5YearPeriods);
                    for (int i = 0; i < _current.Length; i++)
                    {
                        int period = _list[i][_current[i]];
                        if (period >= 0)
                        {
                            spec.Add(_treatments[i], period);
                        }
                    }
                    return spec;
                }
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
            }

            #endregion

            #region IEnumerator Members

            object IEnumerator.Current
            {
                get { return this.Current; }
            }

            /// <summary>
            /// Carries into the previous index when the next one is at its end, resets everything
            /// after it, and repeats the call. Trace for ranges {1,2} and {3,4}: [0,-1] goes to
            /// [0,0] and [0,1], carries to [1,-1], then [1,0] and [1,1], then carries to [2,-1],
            /// where the first range is exhausted. That gives four combinations.
            /// </summary>
            public bool MoveNext()
            {
                // With no ranges, atListEnd(0) would index an empty array, so enumeration yields
                // nothing.
                if (_list.Count == 0) { return false; }
                if (atListEnd(0)) { return false; }
                for (int i = 0; i < _lastIndex; i++)
                {
                    if (atListEnd(i + 1))
                    {
                        _current[i]++;
                        resetInnerLists(i+1);
                        return MoveNext();
                    }
                }
                _current[_lastIndex]++;
                return true;
            }

            public void Reset()
            {
                resetInnerLists(0);
            }

            private void resetInnerLists(int startList)
            {
                for (int i = startList; i < _current.Length; i++)
                {
                    if (i == _lastIndex)
                    {
                        _current[i] = -1;
                    }
                    else
                    {
                        _current[i] = 0;
                    }
                }
            }

            /// <summary>
            /// The last range counts as finished on its final element, because MoveNext increments
            /// it only afterwards. Earlier ranges count as finished only after a carry has moved
            /// them one past their last element.
            /// </summary>
            private bool atListEnd(int listIndex)
            {
                return _current[listIndex] >= _list[listIndex].Length -
                    (_lastIndex == listIndex ? 1 : 0);
            }

            #endregion
        }
        #endregion
    }
}
