/*
 * Holds one scheduled treatment: its type, period and year, plus a regeneration species for
 * regenerations, or a thinning intensity and enforced flag for thinnings and final fellings.
 * Instances are built from plain values, from a DataRow with named columns, or from a
 * TreatmentData, whose intensity is converted from percent to fraction. Equals compares every
 * property, and two absent nullable values count as equal. Clone returns a memberwise copy.
 */
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.Structs;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Objects;
using System;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    public class TreatmentInfo : IEquatable<TreatmentInfo>
    {
        public TreatmentType Treatment { get; private set; }
        public int Period { get; private set; }
        public double Year { get; set; }
        public SpeciesGroupCode? RegenerationSpecies { get; private set; }
        public double? ThinningIntensity { get; private set; }
        public bool EnforcedThinning { get; set; }
        /// <summary>
        /// Leaves RegenerationSpecies and ThinningIntensity null and EnforcedThinning false.
        /// </summary>
        public TreatmentInfo(TreatmentType treatmentType, int period, double year)
            : this(treatmentType, period, year, null, false)
        {
        }
        /// <summary>
        /// Leaves ThinningIntensity null and EnforcedThinning false.
        /// </summary>
        public TreatmentInfo(TreatmentType treatmentType, int period, double year, SpeciesGroupCode? species)
        {
            this.Treatment = treatmentType;
            this.Period = period;
            this.Year = year;
            this.RegenerationSpecies = species;
        }
        /// <summary>
        /// A null enforced keeps EnforcedThinning at false; RegenerationSpecies stays null.
        /// </summary>
        public TreatmentInfo(TreatmentType treatmentType, int period, double year, double? thinIntensity, bool? enforced)
        {
            this.Treatment = treatmentType;
            this.Period = period;
            this.Year = year;
            this.ThinningIntensity = thinIntensity;
            if (enforced.HasValue)
            {
                this.EnforcedThinning = enforced.Value;
            }
        }
        public TreatmentInfo(DataRow row)
        {
            // These are unboxing casts, so the column values must be boxed as exactly these types.
            // Year goes through Convert and accepts any numeric type.
            this.Treatment = (TreatmentType)row["Treatment"];
            this.Period = (int)row["Period"];
            this.Year = Convert.ToDouble(row["Year"]);
            if (row.IsNull("RegenerationSpecies") == false)
            {
                this.RegenerationSpecies = (SpeciesGroupCode)row["RegenerationSpecies"];
            }
            if (row.IsNull("ThinningIntensity") == false)
            {
                this.ThinningIntensity = Convert.ToDouble(row["ThinningIntensity"]);
            }
            // The Enforced column is optional, so tables without it load with EnforcedThinning
            // false.
            if (row.Table.Columns.IndexOf("Enforced") >= 0 && row.IsNull("Enforced") == false)
            {
                this.EnforcedThinning = (bool)row["Enforced"];
            }
        }
        public TreatmentInfo(TreatmentData treatment, int period, double year)
        {
            this.Treatment = treatment.Treatment;
            this.Period = period;
            this.Year = year;
            // A stored intensity of 30 becomes 0.3. Other treatment kinds keep both
            // ThinningIntensity and RegenerationSpecies null.
            if (TreatmentCollection.IsThinning(treatment.Treatment) || TreatmentCollection.IsFinalFelling(treatment.Treatment))
            {
                this.ThinningIntensity = treatment.ThinningIntensity * 0.01; // percent to fraction
                this.EnforcedThinning = treatment.Enforced;
            }
            else if (TreatmentCollection.IsRegeneration(treatment.Treatment))
            {
                this.RegenerationSpecies = treatment.RegenerationSpeciesGroup;
            }
        }

        /// <summary>
        /// other must not be null, since its properties are read directly. Year is compared with
        /// double.Equals, so two NaN years count as equal.
        /// </summary>
        public bool Equals(TreatmentInfo other)
        {
            bool sameValues = this.Treatment == other.Treatment &&
                              this.Period == other.Period &&
                              this.Year.Equals(other.Year) &&
                              this.EnforcedThinning == other.EnforcedThinning;
            if (this.RegenerationSpecies.HasValue)
            {
                sameValues = sameValues && other.RegenerationSpecies.HasValue && this.RegenerationSpecies.Value == other.RegenerationSpecies.Value;
            }
            else
            {
                sameValues = sameValues && !other.RegenerationSpecies.HasValue;
            }
            if (this.ThinningIntensity.HasValue)
            {
                sameValues = sameValues && other.ThinningIntensity.HasValue && this.ThinningIntensity.Equals(other.ThinningIntensity);
            }
            else
            {
                sameValues = sameValues && !other.ThinningIntensity.HasValue;
            }
            return sameValues;
        }

        /// <summary>
        /// Returns false for null or for any object that is not a TreatmentInfo.
        /// </summary>
        public override bool Equals(object obj)
        {
            TreatmentInfo otherTI = obj as TreatmentInfo;
            return otherTI != null && this.Equals(otherTI);
        }

        public TreatmentInfo Clone()
        {
            return (TreatmentInfo)this.MemberwiseClone();
        }
    }
}
