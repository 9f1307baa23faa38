using System;
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
    /// <summary>
    /// Maps each treatment type to the period in which it is performed, so a schedule holds at most
    /// one period per treatment type. The regeneration settings are fixed at construction and only
    /// Value, FinalFellingType and EnforcedFirstThinning can change afterwards.
    /// </summary>
    public class TreatmentSpecification : Dictionary<TreatmentType, int>,
                                          IComparable<TreatmentSpecification>,
                                          ICloneable
    {
        private readonly int _regenerationPeriod;
        private double _value;
        private readonly bool _includesTreesFromPreviousGeneration;
        private readonly bool _only5YearPeriodsInGeneration;
        private TypeOfFinalFelling? _finalFelling;

        public TreatmentSpecification(int regenerationPeriod,
                                      bool includesTreesFromPreviousGeneration,
                                      bool only5YearPeriodsInGeneration = true)
        {
            _value = 0;
            _regenerationPeriod = regenerationPeriod;
            _includesTreesFromPreviousGeneration = includesTreesFromPreviousGeneration;
            _only5YearPeriodsInGeneration = only5YearPeriodsInGeneration;
        }

        #region Properties
        /// <summary>
        /// Gets the regeneration period assumed during the generation of specification.
        /// </summary>
        public int RegenerationPeriod
        {
            get { return _regenerationPeriod; }
        }

        /// <summary>
        /// Gets or sets the type of final felling or null if not defined.
        /// </summary>
        public TypeOfFinalFelling? FinalFellingType
        {
            get { return _finalFelling; }
            set { _finalFelling = value; }
        }

        /// <summary>
        /// Gets a value indicating if the generated specification
        /// assumed an existing generation.
        /// </summary>
        public bool IncludesTreesFromPreviousGeneration
        {
            get { return _includesTreesFromPreviousGeneration; }
        }

        /// <summary>
        /// Gets a value indicating if the generation only had periods with five years.
        /// </summary>
        public bool HasOnly5YearPeriods
        {
            get { return _only5YearPeriodsInGeneration; }
        }

        /// <summary>
        /// Gets or sets a metric indicating the goodness of the treatment specification.
        /// Lower value indicates higher goodness.
        /// </summary>
        public double Value
        {
            set { _value = value; }
            get { return _value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an extra thinning should always be
        /// performed before the first final felling.
        /// </summary>
        public bool EnforcedFirstThinning { get; set; }
        #endregion

        #region Methots
        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            var other = obj as TreatmentSpecification;
            if (other == null) { return false; }

            // Value, FinalFellingType and HasOnly5YearPeriods are left out, so two schedules with
            // the same periods but different scores or felling types compare equal.
            if (_regenerationPeriod != other._regenerationPeriod ||
                _includesTreesFromPreviousGeneration != other._includesTreesFromPreviousGeneration)
            { return false; }

            if (EnforcedFirstThinning != other.EnforcedFirstThinning) { return false; }
            // Comparing counts first lets the loop below check only one direction: same size plus
            // every key of this found with an equal period means the dictionaries match.
            if (Count != other.Count) { return false; }

            foreach (var keyValue in this)
            {
                if (!other.ContainsKey(keyValue.Key) ||
                    other[keyValue.Key] != keyValue.Value) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. GetHashCode is suitable for use in 
        /// hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current Object.
        /// </returns>
        public override int GetHashCode()
        {
            // This keeps reference-based hashing from the base class, so two instances that Equals
            // reports as equal can still hash differently.
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            var s = new System.Text.StringBuilder();
            s.Append("Regeneration: ").Append(_regenerationPeriod);
            bool first = true;
            foreach (var keyValue in this)
            {
                s.Append(first ? " " : ", ");
                s.Append(keyValue.Key)
                 .Append(": ")
                 .Append(keyValue.Value);
                first = false;
            }
            return s.ToString();
        }
        #endregion

        /// <summary>
        /// The sign is flipped so that sorting puts the highest Value first. A Value of 3.0 sorts
        /// before 1.0, even though the Value documentation says a lower value is better.
        /// </summary>
        public int CompareTo(TreatmentSpecification other)
        {
            // Throws if other is null, because its field is read without a check.
            return -_value.CompareTo(other._value);
        }

        #region ICloneable Members

        /// <summary>
        /// Copies every setting except Value, so a clone always starts with a goodness of 0.
        /// </summary>
        public Object Clone()
        {
            var spec = new TreatmentSpecification(_regenerationPeriod, _includesTreesFromPreviousGeneration,
                                                 _only5YearPeriodsInGeneration);
            spec.FinalFellingType = FinalFellingType;
            spec.EnforcedFirstThinning = EnforcedFirstThinning;
            foreach (var key in this.Keys)
            {
                spec.Add(key, this[key]);
            }
            return spec;
        }

        #endregion
    }
}
