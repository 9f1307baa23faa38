/*
 * Holds one treatment on a stand: its type, period and year, plus an optional thinning share, an
 * enforcement flag and a regeneration species group. Each constructor fills the object from a
 * different source: raw values, a saved simulation row, or treatment data. Each fills only the
 * fields that its source supplies, so the unused optional fields stay null or false. Equality
 * compares all six properties, and two nullable fields match only when both are null or both hold
 * the same value. Clone copies the object field by field, so Year and EnforcedThinning can then be
 * changed on the copy.
 */
using System;
using Teldevex.Heureka.BaseLayer.Database.ResultDb;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Treatment info object
    /// </summary>
    public class TreatmentInfo : IEquatable<TreatmentInfo>
    {
        #region Properties

        /// <summary>
        /// Treatment type executed
        /// </summary>
        public TreatmentType Treatment { get; private set; }
        /// <summary>
        /// Treatment period number
        /// </summary>
        public int Period { get; private set; }
        /// <summary>
        /// Year
        /// </summary>
        public double Year { get; set; }
        /// <summary>
        /// Regeneration species group
        /// </summary>
        public SpeciesGroupCode? RegenerationSpecies { get; private set; }
        /// <summary>
        /// Thinning intensity
        /// </summary>
        public double? ThinningIntensity { get; private set; }
        /// <summary>
        /// Enforced thinning
        /// </summary>
        public bool EnforcedThinning { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor for normal treatment
        /// </summary>
        /// <param name="treatmentType">treatment type</param>
        /// <param name="period">period</param>
        /// <param name="year">year</param>
        public TreatmentInfo(TreatmentType treatmentType, int period, double year)
            : this(treatmentType, period, year, null, false)
        {
        }
        /// <summary>
        ///  Constructor for regeneration
        /// </summary>
        /// <param name="treatmentType">treatment type</param>
        /// <param name="period">period</param>
        /// <param name="year">year</param>
        /// <param name="species">species group</param>
        public TreatmentInfo(TreatmentType treatmentType, int period, double year, SpeciesGroupCode? species)
        {
            // This constructor does not chain to the main one, so ThinningIntensity stays null and
            // EnforcedThinning keeps its default of false.
            Treatment = treatmentType;
            Period = period;
            Year = year;
            RegenerationSpecies = species;
        }


        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="treatmentType">treatment type</param>
        /// <param name="period">treatment period</param>
        /// <param name="year">year</param>
        /// <param name="thinIntensity">thinning intensity</param>
        /// <param name="enforced">is thinning enforced</param>
        public TreatmentInfo(TreatmentType treatmentType, int period, double year, double? thinIntensity, bool? enforced)
        {
            Treatment = treatmentType;
            Period = period;
            Year = year;
            ThinningIntensity = thinIntensity;
            // A null enforced argument leaves EnforcedThinning at false; the normal-treatment
            // constructor always passes false explicitly.
            if (enforced != null) EnforcedThinning = (bool)enforced;
        }
        /// <summary>
        /// Constructor for simulation treatment
        /// </summary>
        /// <param name="simTreat">simulation treatment entity</param>
        public TreatmentInfo(SimulationTreatmentEntity simTreat)
        {
            // The stored treatment code is converted to the enum, with TreatmentType.None as the
            // fallback.
            Treatment = simTreat.Treatment.ToValidEnumOrDefault(TreatmentType.None);
            Period = simTreat.Period;
            Year = simTreat.Year;
            // The stored species code becomes a nullable enum, so a missing or unmapped code
            // leaves RegenerationSpecies null.
            RegenerationSpecies = simTreat.RegenerationSpecies.ToValidEnumOrNull<SpeciesGroupCode>();
            // A null stored intensity stays null; any other value is converted to double.
            ThinningIntensity = simTreat.ThinningIntensity != null ? (double)simTreat.ThinningIntensity : null;
            // EnforcedThinning is still false at this point, so a null stored flag gives false.
            EnforcedThinning = simTreat.Enforced != null ? (bool)simTreat.Enforced : EnforcedThinning;
        }
        /// <summary>
        /// Constructor for new treatment
        /// </summary>
        /// <param name="treatment">Treatment data</param>
        /// <param name="period">period</param>
        /// <param name="year">year</param>
        public TreatmentInfo(TreatmentData treatment, int period, double year)
        {
            Treatment = treatment.Treatment;
            Period = period;
            Year = year;
            // Only thinning and final felling carry an intensity and an enforcement flag, and only
            // regeneration carries a species. Any other type leaves all three at null or false.
            if (TreatmentCollection.IsThinning(treatment.Treatment) || TreatmentCollection.IsFinalFelling(treatment.Treatment))
            {
                // The incoming intensity is scaled by 0.01, so an input of 30 is stored as 0.3.
                ThinningIntensity = treatment.ThinningIntensity * 0.01;
                EnforcedThinning = treatment.Enforced;
            }
            else if (TreatmentCollection.IsRegeneration(treatment.Treatment))
            {
                RegenerationSpecies = treatment.RegenerationSpeciesGroup;
            }
        }
        #endregion
        /// <summary>
        /// Equals
        /// </summary>
        /// <param name="other">TreatmentInfo</param>
        /// <returns>bool - equality</returns>
        public bool Equals(TreatmentInfo other)
        {
            // Year is compared exactly as a double, so 2020.0 and 2020.0000001 count as different.
            var isEqual = Treatment == other.Treatment &&
                Period == other.Period &&
                Year.Equals(other.Year) &&
                EnforcedThinning == other.EnforcedThinning;

            // Two null species match. A null species and a set species never match, whichever side
            // is null.
            if (RegenerationSpecies != null)
                isEqual = isEqual && other.RegenerationSpecies != null && RegenerationSpecies.Value == other.RegenerationSpecies.Value;
            else
                isEqual = isEqual && other.RegenerationSpecies == null;

            // When both sides are set, the intensities must be exactly equal, so 0.3 and
            // 0.30000000000000004 do not match.
            if (ThinningIntensity != null)
                isEqual = isEqual && other.ThinningIntensity != null && ThinningIntensity.Equals(other.ThinningIntensity);
            else
                isEqual = isEqual && other.ThinningIntensity == null;

            return isEqual;
        }
        /// <summary>
        /// Equals - override
        /// </summary>
        /// <param name="obj">Object</param>
        /// <returns>bool - is equal</returns>
        public override bool Equals(object? obj)
        {
            // Any object that is null or not a TreatmentInfo gives false; all other objects go to
            // the typed comparison above.
            return obj is TreatmentInfo && Equals((TreatmentInfo)obj);
        }
        /// <summary>
        /// Clone
        /// </summary>
        /// <returns>Cloned object</returns>
        public TreatmentInfo Clone()
        {
            // The copy is shallow. Later changes to Year or EnforcedThinning on either object do
            // not affect the other.
            return (TreatmentInfo)MemberwiseClone();
        }
    }
}
