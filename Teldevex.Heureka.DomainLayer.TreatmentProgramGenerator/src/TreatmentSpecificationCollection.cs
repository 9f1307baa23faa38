/*
 * Holds candidate TreatmentSpecification objects for one treatment unit, together with facts read
 * from that unit: the regeneration period, whether earlier-generation trees remain, whether all
 * periods since regeneration lasted five years, and the last treated period. Most constructors
 * call findLastTreatmentPeriod first. They then fill the list in one of three ways: copying given
 * specifications shifted to the collection's regeneration period, enumerating range combinations
 * and filtering them by cleaning and thinning rules, or pairing each final felling period with
 * fixed offsets. findFirstActionPeriod then sets FirstActionPeriod to the earliest period in any
 * specification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    public class TreatmentSpecificationCollection : IEnumerable<TreatmentSpecification>
    {
        /// <summary>
        /// These are flag masks tested with a bitwise AND, and a treatment matches if it shares any
        /// flag with the mask.
        /// </summary>
        private const TreatmentType GenerationStartTreatments = (TreatmentType)16392;
        private const TreatmentType RegenerationTreatments = (TreatmentType)536577;

        private readonly bool _generatedSpecifications;
        /// <summary>
        /// isThinningValid turns this wait value into a minimum gap between thinning and final
        /// felling.
        /// </summary>
        private readonly int _ccWait;
        private readonly List<TreatmentSpecification> _treatmentSpecifications;
        private int _firstActionPeriod;
        private int _lastTreatmentPeriod;
        private int _regenerationPeriod;
        private bool _includesTreesFromPreviousGeneration;
        private bool _only5YearPeriodsInGeneration = true;

        /// <summary>
        /// Throws ArgumentException unless both the unit and the specification have a regeneration
        /// period other than -1.
        /// </summary>
        internal TreatmentSpecificationCollection(TreatmentSpecification treatments,
                                                  TreatmentUnit treatmentUnit)
        {
            _treatmentSpecifications = new List<TreatmentSpecification>();
            findLastTreatmentPeriod(treatmentUnit);
            if (_regenerationPeriod == -1 || treatments.RegenerationPeriod == -1)
            {
                throw new ArgumentException(
                    "Cannot create a collection when regeneration period has not been set");
            }
            addTreatmentSpecification(treatments);
            findFirstActionPeriod();
        }

        internal TreatmentSpecificationCollection(IList<TreatmentSpecification> treatments,
                                                  TreatmentUnit treatmentUnit)
        {
            _treatmentSpecifications = new List<TreatmentSpecification>();
            findLastTreatmentPeriod(treatmentUnit);
            // An empty list returns before the regeneration check and before
            // findFirstActionPeriod, so FirstActionPeriod stays 0 and nothing is thrown.
            if (treatments.Count == 0) { return; }
            // Only the first specification's regeneration period is checked, but every
            // specification is shifted to the collection's period.
            if (_regenerationPeriod == -1 || treatments[0].RegenerationPeriod == -1)
            {
                throw new ArgumentException(
                    "Cannot create a collection when regeneration period not has been set");
            }
            foreach (var spec in treatments)
            {
                addTreatmentSpecification(spec);
            }
            findFirstActionPeriod();
        }

        /// <summary>
        /// Stores the specification unshifted. findLastTreatmentPeriod is not called, so
        /// RegenerationPeriod and LastTreatmentPeriod stay 0, IncludesTreesFromPreviousGeneration
        /// stays false and Only5YearPeriodsInGeneration stays true.
        /// </summary>
        internal static TreatmentSpecificationCollection CreateSimpleSpecification(TreatmentUnit tUnit,
                                                                                   TreatmentSpecification specification)
        {
            var tc = new TreatmentSpecificationCollection();
            tc._treatmentSpecifications.Add(specification);
            tc.findFirstActionPeriod();
            return tc;
        }

        private TreatmentSpecificationCollection()
        {
            _treatmentSpecifications = new List<TreatmentSpecification>();
        }

        public TreatmentSpecificationCollection(TreatmentSpecificationRange[] treatmentSpecifications,
                                                TreatmentUnit treatmentUnit, bool alwaysThinning, int ccWait)
        {
            _generatedSpecifications = true;
            _ccWait = ccWait;
            findLastTreatmentPeriod(treatmentUnit);
            // Starts at 1 and rises by one for each earlier treatment matching
            // GenerationStartTreatments. isThinningMissing treats any value above 1 as a later
            // generation.
            int generation = 1;
            for (int i = 0; i < treatmentUnit.Treatments.CurrentPeriod; i++)
            {
                foreach (var t in treatmentUnit.Treatments[i])
                {
                    if ((t.TreatmentType & GenerationStartTreatments) > 0)
                    {
                        generation++;
                    }
                }
            }
            _treatmentSpecifications = filterTreatmentSpecifications(treatmentSpecifications,alwaysThinning, generation);
            findFirstActionPeriod();
        }

        public TreatmentSpecificationCollection(TreatmentSpecificationRange finalFellingRange,
                                                int thinningOffset, int cleaningOffset,
                                                TreatmentUnit treatmentUnit, int ccWait)
        {
            _generatedSpecifications = true;
            _ccWait = ccWait;
            findLastTreatmentPeriod(treatmentUnit);
            int generation = 1;
            for (int i = 0; i < treatmentUnit.Treatments.CurrentPeriod; i++)
            {
                foreach (var t in treatmentUnit.Treatments[i])
                {
                    if (t.TreatmentType == TreatmentType.FinalFelling)
                    {
                        generation++;
                    }
                }
            }
            var treatmentSpecifications = new List<TreatmentSpecification>();
            // Builds one specification per final felling period, inclusive. Offsets are subtracted
            // by absolute value, so 2 and -2 both mean two periods earlier, and a zero offset
            // omits that treatment. For example, range 3..5 with thinning offset 2 and cleaning
            // offset 0 gives {FinalFelling 3, Thinning 1}, {4, 1+1}, {5, 3}. These results are not
            // checked by the cleaning or thinning rules.
            for (int fellPeriod = finalFellingRange.FirstPeriod;
                fellPeriod <= finalFellingRange.LastPeriod; fellPeriod++)
            {
                var treatments = new TreatmentSpecification(_regenerationPeriod,
                                                            _includesTreesFromPreviousGeneration,
                                                            _only5YearPeriodsInGeneration);
                treatments.Add(TreatmentType.FinalFelling, fellPeriod);
                if (thinningOffset != 0)
                {
                    treatments.Add(TreatmentType.Thinning, fellPeriod - Math.Abs(thinningOffset));
                }
                if (cleaningOffset != 0)
                {
                    treatments.Add(TreatmentType.Cleaning, fellPeriod - Math.Abs(cleaningOffset));
                }
                treatmentSpecifications.Add(treatments);
            }
            _treatmentSpecifications = treatmentSpecifications;
            findFirstActionPeriod();
        }

        /// <summary>
        /// List.Remove uses the overridden Equals, which compares the regeneration period, the
        /// previous-generation flag, EnforcedFirstThinning and each treatment's period. It removes
        /// the first equal entry per item and ignores items with no match.
        /// </summary>
        public void RemoveRange(IEnumerable<TreatmentSpecification> specs)
        {
            foreach (var spec in specs)
            {
                _treatmentSpecifications.Remove(spec);
            }
        }

        /// <summary>
        /// This can only move FirstActionPeriod later, never earlier.
        /// </summary>
        public void ForceFirstActionDueToPreviousTreatment(int actionPeriod)
        {
            _firstActionPeriod = Math.Max(_firstActionPeriod, actionPeriod);
        }

        private void addTreatmentSpecification(TreatmentSpecification specification)
        {
            // Shifts each period by the difference in regeneration periods. For example, a
            // collection at 4 and a specification at 2 give an offset of 2, so a thinning at 6 is
            // stored at 8. The copy takes the collection's flags, and Value and FinalFellingType
            // are not carried over.
            int offset = _regenerationPeriod - specification.RegenerationPeriod;
            var spec = new TreatmentSpecification(_regenerationPeriod,
                                                 _includesTreesFromPreviousGeneration, _only5YearPeriodsInGeneration);
            foreach (var keyValue in specification)
            {
                spec.Add(keyValue.Key, keyValue.Value + offset);
            }
            spec.EnforcedFirstThinning = specification.EnforcedFirstThinning;
            _treatmentSpecifications.Add(spec);
        }

        private void findFirstActionPeriod()
        {
            // Stays Int32.MaxValue when there are no specifications or none holds a treatment.
            _firstActionPeriod = Int32.MaxValue;
            foreach (var treats in _treatmentSpecifications)
            {
                foreach (var period in treats.Values)
                {
                    if (period < _firstActionPeriod)
                    {
                        _firstActionPeriod = period;
                    }
                }
            }
        }

        private void findLastTreatmentPeriod(TreatmentUnit treatmentUnit)
        {
            // Stays int.MinValue when no regeneration treatment is found.
            _lastTreatmentPeriod = int.MinValue;
            int currentPeriod = treatmentUnit.CurrentPeriod;
            int period = treatmentUnit.Treatments.Find(RegenerationTreatments, currentPeriod + 1);
            if (period > -1)
            {
                // Derives the period from Find's result and then uses it as a period index for the
                // unit's results and treatments.
                _regenerationPeriod = currentPeriod - period;
                var data = (ForestData)((object[])treatmentUnit.GetResult(_regenerationPeriod).After(typeof(ForestData)))[0];
                // Earlier-generation trees count as present when total stems exceed sapling stems
                // by more than double.Epsilon.
                _includesTreesFromPreviousGeneration = data.NoOfStems - data.NoOfStemsSaplings > double.Epsilon;
                _lastTreatmentPeriod = _regenerationPeriod;
                // Scans backwards from the current period for the latest period with any
                // treatment. If none after regeneration has one, the regeneration period is kept.
                for (int i = currentPeriod; i > _regenerationPeriod; i--)
                {
                    if (treatmentUnit.Treatments[i].Length > 0)
                    {
                        _lastTreatmentPeriod = i;
                        break;
                    }
                }
                _only5YearPeriodsInGeneration = hasOnly5YearPeriodsInGeneration(treatmentUnit, _regenerationPeriod);
            }
            else
            {
                // Marks a missing regeneration. The first two constructors reject it, while the
                // range-based constructors do not check it.
                _regenerationPeriod = -1;
            }
        }

        private bool hasOnly5YearPeriodsInGeneration(TreatmentUnit treatmentUnit, int regenerationPeriod)
        {
            // Compares the lengths of periods regenerationPeriod+1 through the current period with
            // exactly 5.0. If regeneration is at or after the current period, the loop is empty
            // and the result is true.
            for (int i = regenerationPeriod; i < treatmentUnit.CurrentPeriod; i++)
            {
                if (treatmentUnit.GetPeriodLength(i + 1) != 5.0)
                {
                    return false;
                }
            }
            return true;
        }

        public bool GeneratedSpecifications
        {
            get { return _generatedSpecifications; }
        }

        public int RegenerationPeriod
        {
            get { return _regenerationPeriod; }
        }

        public bool IncludesTreesFromPreviousGeneration
        {
            get { return _includesTreesFromPreviousGeneration; }
        }

        public bool Only5YearPeriodsInGeneration
        {
            get { return _only5YearPeriodsInGeneration; }
        }

        public int FirstActionPeriod
        {
            get { return _firstActionPeriod; }
        }

        public int LastTreatmentPeriod
        {
            get { return _lastTreatmentPeriod; }
        }

        public int Count
        {
            get { return _treatmentSpecifications.Count; }
        }

        public TreatmentSpecification this[int index]
        {
            get { return _treatmentSpecifications[index]; }
        }

        #region Internal methods for filtering specifications
        private List<TreatmentSpecification> filterTreatmentSpecifications(
           IList<TreatmentSpecificationRange> treatmentSpecificationRanges, bool alwaysThinning, int generation)
        {
            // Takes the first thinning range, or null if there is none. It supplies the candidate
            // thinning periods and EnforcedFirstThinning.
            var cFirst = treatmentSpecificationRanges.FirstOrDefault(
                spec => spec.Treatment == TreatmentType.Thinning);
            var list = new List<TreatmentSpecification>();
            foreach (var treats in new TreatmentDictionaryEnumeration(treatmentSpecificationRanges,
                _regenerationPeriod, _includesTreesFromPreviousGeneration, _only5YearPeriodsInGeneration))
            {
                if (isCleaningValid(treats) && isThinningValid(treats))
                {
                    // With alwaysThinning set, drops combinations for which isThinningMissing
                    // reports that a thinning was required.
                    if (alwaysThinning && isThinningMissing(treats, cFirst, generation)) { continue; }
                    if (cFirst != null)
                    {
                        treats.EnforcedFirstThinning = cFirst.EnforcedFirstThinning;
                    }
                    list.Add(treats);
                }
            }
            return list;
        }

        private bool isThinningMissing(TreatmentSpecification treatments,
            TreatmentSpecificationRange thinningRange, int generation)
        {
            var tCopy = new TreatmentSpecification(treatments.RegenerationPeriod,
                treatments.IncludesTreesFromPreviousGeneration, treatments.HasOnly5YearPeriods);
            // A combination that already thins, or a setup without a thinning range, never counts
            // as missing.
            if (treatments.ContainsKey(TreatmentType.Thinning) || thinningRange == null) { return false; }
            // In any generation after the first, an absent thinning always counts as missing.
            if (generation > 1) { return true; }
            foreach (var keyValue in treatments)
            {
                tCopy.Add(keyValue.Key, keyValue.Value);
            }
            // In the first generation, a thinning counts as missing only if some period in the
            // range would pass isThinningValid here. For example, with final felling at 5, a gap
            // of 2, range 2..4 and nothing else at period 2, period 2 passes, so the combination
            // is dropped.
            for (int thinningPeriod = thinningRange.FirstPeriod;
                thinningPeriod <= thinningRange.LastPeriod; thinningPeriod++)
            {
                tCopy[TreatmentType.Thinning] = thinningPeriod;
                if (isThinningValid(tCopy)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// A cleaning must come strictly before final felling and before regeneration, and must
        /// share its period with no other treatment. A specification without a cleaning passes.
        /// </summary>
        private static bool isCleaningValid(Dictionary<TreatmentType, int> treatments)
        {
            if (treatments.ContainsKey(TreatmentType.Cleaning))
            {
                if (treatments.ContainsKey(TreatmentType.FinalFelling) &&
                   treatments[TreatmentType.Cleaning] >= treatments[TreatmentType.FinalFelling])
                {
                    return false;
                }
                if (treatments.ContainsKey(TreatmentCollection.Regeneration) &&
                   treatments[TreatmentType.Cleaning] >= treatments[TreatmentCollection.Regeneration])
                { return false; }
                foreach (var key in treatments.Keys)
                {
                    if (key != TreatmentType.Cleaning &&
                        treatments[TreatmentType.Cleaning] == treatments[key])
                    { return false; }
                }
            }
            return true;
        }

        private bool isThinningValid(Dictionary<TreatmentType, int> treatments)
        {
            if (treatments.ContainsKey(TreatmentType.Thinning))
            {
                // Requires thinning to be at least ceil(_ccWait * 0.2) periods before final
                // felling. For example, _ccWait 7 gives ceil(1.4) = 2, so with final felling at 8
                // the latest thinning is 6. With _ccWait 0 the bound is the final felling period
                // itself, which the same-period loop then rejects.
                if (treatments.ContainsKey(TreatmentType.FinalFelling) &&
                   treatments[TreatmentType.Thinning] > treatments[TreatmentType.FinalFelling] -
                   Convert.ToInt32(Math.Ceiling(_ccWait * 0.2)))
                { return false; }
                foreach (var key in treatments.Keys)
                {
                    if (key != TreatmentType.Thinning &&
                        treatments[TreatmentType.Thinning] == treatments[key])
                    { return false; }
                }
            }
            return true;
        }
        #endregion
        
        #region IEnumerable<TreatmentSpecification> Members

        /// <summary>
        /// Returns the list's own enumerator, so calling RemoveRange during enumeration makes the
        /// next MoveNext throw InvalidOperationException.
        /// </summary>
        public IEnumerator<TreatmentSpecification> GetEnumerator()
        {
            return _treatmentSpecifications.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
