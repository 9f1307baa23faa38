/*
 * Stores treatment proposals in insertion order but enumerates them in priority order: earliest
 * treatment year first, and within a year cleaning before thinning before final felling.
 * getPrioritizedEnumerator works on a copy, repeatedly taking out the first remaining proposal
 * through findFirstTreatment. LastTreatment uses findLastTreatment to find the opposite end. The
 * indexer getter follows priority order, while IndexOf, Insert, RemoveAt, the indexer setter,
 * RawList and Clone work on the stored insertion order.
 */
namespace Teldevex.Heureka.DomainLayer.Forest
{
    using Teldevex.Heureka.DomainLayer.CommonForestModels;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public class TreatmentProposalCollection : IList<ITreatmentProposal>, ICollection<ITreatmentProposal>, IEnumerable<ITreatmentProposal>, IEnumerable, System.ICloneable
    {
        private List<ITreatmentProposal> _list;

        public TreatmentProposalCollection() : this(TreatmentProposalSource.StandRegister)
        {

        }

        public TreatmentProposalCollection(TreatmentProposalSource source)
        {
            this.Source = source;
            _list = new List<ITreatmentProposal>();
        }

        public TreatmentProposalSource Source { get; set; }

        /// <summary>
        /// Min and Max throw InvalidOperationException on an empty collection; of the year and
        /// treatment properties, only LastTreatment checks for that.
        /// </summary>
        public double FirstYear
        {
            get
            {
                return this._list.Min(x => x.TreatmentYear);
            }
        }

        public double LastYear
        {
            get
            {
                return this._list.Max(x => x.TreatmentYear);
            }
        }

        public TreatmentType LastTreatment
        {
            get
            {
                if (!this.Any())
                {
                    return TreatmentType.None;
                }

                int index;
                // Passing this makes ElementAt go through this class's indexer, so each step
                // re-runs the prioritized walk; the result is still the latest proposal.
                return findLastTreatment(this, out index).TreatmentType;
            }
        }

        public IList<ITreatmentProposal> RawList
        {
            get
            {
                // Snapshot in insertion order; later changes to the collection do not appear in
                // it.
                return new System.Collections.ObjectModel.ReadOnlyCollection<ITreatmentProposal>(_list.ToArray());
            }
        }

        private IEnumerator<ITreatmentProposal> getPrioritizedEnumerator()
        {
            // The List constructor copies through this class's ICollection CopyTo, which reads the
            // stored list directly; if it enumerated instead, it would re-enter this method.
            var tempList = new List<ITreatmentProposal>(this);
            while (tempList.Count > 0)
            {
                int index;
                // Each step scans the whole remainder, so a full enumeration takes quadratic time
                // in the number of proposals.
                var treatment = findFirstTreatment(tempList, out index);
                tempList.RemoveAt(index);
                yield return treatment;
            }
        }

        private ITreatmentProposal findFirstTreatment(ICollection<ITreatmentProposal> proposals, out int index)
        {
            ITreatmentProposal candidate = null;
            index = -1;
            for (int i = 0; i < proposals.Count; ++i)
            {
                var proposal = proposals.ElementAt(i);
                // A proposal replaces the candidate only when its year is earlier, or when the
                // years are equal and its type is strictly before the candidate's; on any other
                // tie the lower index wins. Example: thinning at index 0 and cleaning at index 1,
                // both in year 10, yield cleaning first.
                if (candidate != null &&
                    !(proposal.TreatmentYear < candidate.TreatmentYear) &&
                    (!proposal.TreatmentYear.Equals(candidate.TreatmentYear) || !isTreatmentStrictlyBefore(proposal, candidate)))
                {
                    continue;
                }
                index = i;
                candidate = proposal;
            }
            return candidate;
        }

        private ITreatmentProposal findLastTreatment(ICollection<ITreatmentProposal> proposals, out int index)
        {
            ITreatmentProposal candidate = null;
            index = -1;
            for (int i = 0; i < proposals.Count; ++i)
            {
                var proposal = proposals.ElementAt(i);
                // Mirror of findFirstTreatment: a later year wins, and on equal years the later
                // index wins unless its type is strictly before the candidate's. Example: final
                // felling at index 0 and thinning at index 1 in the same year keeps final felling.
                // An empty input returns null and index -1.
                if (candidate != null &&
                    !(proposal.TreatmentYear > candidate.TreatmentYear) &&
                    (!proposal.TreatmentYear.Equals(candidate.TreatmentYear) || isTreatmentStrictlyBefore(proposal, candidate)))
                {
                    continue;
                }
                index = i;
                candidate = proposal;
            }
            return candidate;
        }

        private bool isTreatmentStrictlyBefore(ITreatmentProposal a, ITreatmentProposal b)
        {
            // Types are tested as bit flags against the TreatmentCollection masks, so a combined
            // type can match several groups. Pairs not listed here, such as two thinnings, are
            // never strictly ordered.
            return (a.TreatmentType & TreatmentCollection.Thinning) > 0 &&
                   (b.TreatmentType & TreatmentCollection.FinalFelling) > 0 ||
                   (a.TreatmentType & TreatmentCollection.Cleaning) > 0 &&
                   (b.TreatmentType & TreatmentCollection.FinalFelling) > 0 ||
                   (a.TreatmentType & TreatmentCollection.Cleaning) > 0 &&
                   (b.TreatmentType & TreatmentCollection.Thinning) > 0;
        }

        public void Add(ITreatmentProposal item)
        {
            _list.Add(item);
        }

        public void Clear()
        {
            _list.Clear();
        }

        public bool Contains(ITreatmentProposal item)
        {
            return _list.Contains(item);
        }

        public void CopyTo(ITreatmentProposal[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public bool IsReadOnly
        {
            // List<T> reports false through IList, so the collection is always writable.
            get { return ((IList)_list).IsReadOnly; }
        }

        public bool Remove(ITreatmentProposal item)
        {
            return _list.Remove(item);
        }

        public IEnumerator<ITreatmentProposal> GetEnumerator()
        {
            return getPrioritizedEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return getPrioritizedEnumerator();
        }

        public int IndexOf(ITreatmentProposal item)
        {
            return _list.IndexOf(item);
        }

        public void Insert(int index, ITreatmentProposal item)
        {
            _list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        public ITreatmentProposal this[int index]
        {
            get
            {
                // Bounds are checked against Count and throw IndexOutOfRangeException. The
                // position then counts along the prioritized enumeration, so this[0] is the
                // highest-priority proposal, not the first stored item.
                if (index < 0 || index >= Count) { throw new System.IndexOutOfRangeException(); }
                int i = 0;
                return this.FirstOrDefault(c => index == i++);
            }
            set
            {
                // Writes by stored position, which can differ from the position the getter reads.
                _list[index] = value;
            }
        }

        public TreatmentProposalCollection Clone()
        {
            var clone = new TreatmentProposalCollection(Source);
            // Each proposal is copied through its own Clone, so the copy shares no proposal
            // objects and keeps the same Source.
            foreach (var item in _list) { clone.Add((ITreatmentProposal)item.Clone()); }
            return clone;
        }

        object System.ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
