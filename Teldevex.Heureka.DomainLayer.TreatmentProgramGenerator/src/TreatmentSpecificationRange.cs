/*
 * Describes one treatment type allowed within an inclusive window of periods, optionally with an
 * extra alternative that leaves the treatment out. TreatmentDictionaryEnumeration builds its
 * combinations from these ranges. The treatment type and the empty alternative are fixed at
 * construction. The window bounds and EnforcedFirstThinning can still be changed afterwards.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    public class TreatmentSpecificationRange : ICloneable
    {
        private int _firstPeriod;
        private int _lastPeriod;
        private readonly TreatmentType _treatment;
        private readonly bool _createEmpty;

        private bool _enforcedFirstThinning;

        #region Properties
        public int FirstPeriod
        {
            get { return _firstPeriod; }
            set { _firstPeriod = value; }
        }

        public int LastPeriod
        {
            get { return _lastPeriod; }
            set { _lastPeriod = value; }
        }

        public TreatmentType Treatment
        {
            get { return _treatment; }
        }

        /// <summary>
        /// When true, the enumeration adds a -1 choice that omits this treatment from a
        /// combination.
        /// </summary>
        public bool CreateEmpty
        {
            get { return _createEmpty; }
        }

        /// <summary>
        /// Copied onto each specification kept by the filtering in TreatmentSpecificationCollection
        /// when this is the first thinning range.
        /// </summary>
        public bool EnforcedFirstThinning
        {
            get { return _enforcedFirstThinning; }
            set { _enforcedFirstThinning = value; }
        }
        #endregion

        public TreatmentSpecificationRange(int firstPeriod,
                                           int lastPeriod,
                                           TreatmentType treatment)
            : this(firstPeriod, lastPeriod, treatment, false)
        {
        }

        public TreatmentSpecificationRange(int firstPeriod,
                                           int lastPeriod,
                                           TreatmentType treatment,
                                           bool createEmptyAlternative)
        {
            _firstPeriod = firstPeriod;
            _lastPeriod = lastPeriod;
            _treatment = treatment;
            _createEmpty = createEmptyAlternative;
        }

        /// <summary>
        /// Returns Int32.MaxValue for an empty list.
        /// </summary>
        public static int MinFirstPeriod(IList<TreatmentSpecificationRange> list)
        {
            int period = Int32.MaxValue;
            foreach (var spec in list)
            {
                if (spec.FirstPeriod < period) { period = spec.FirstPeriod; }
            }
            return period;
        }

        #region ICloneable Members

        /// <summary>
        /// The member-wise copy is independent of the original because every field is a value type.
        /// </summary>
        public TreatmentSpecificationRange Clone()
        {
            return (TreatmentSpecificationRange)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
