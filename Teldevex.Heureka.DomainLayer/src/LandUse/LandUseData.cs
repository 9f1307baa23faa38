/*
 * Per-period result of a treatment unit: its land use in the period and, while it changes land
 * use, the transition it is in.
 */
using System;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.LandUse
{
    /// <summary>
    /// The constructor reads LandUseArray[period] directly, so a period at or beyond the array's
    /// length gives a null entry; in that case both transition flags read false and
    /// YearOfLastChange is null.
    /// </summary>
    [TreatmentUnitResult(false, "Land use")]
    public class LandUseData : ICloneable
    {
        public LandUseData(TreatmentUnit treatmentUnit, int period, bool before)
        {
            LandUsePeriod landUse = period < treatmentUnit.LandUseArray.Length ? treatmentUnit.LandUseArray[period] : null;
            // LandUseBefore is set only while a unit is in transition, so before=true reports the
            // land use being left; example: LandUseBefore A, LandUse B gives A with before=true
            // and GetLandUseCode(period) with before=false, and with no entry or no LandUseBefore
            // both cases use GetLandUseCode(period).
            LandUse = before && landUse?.LandUseBefore != null ? landUse.LandUseBefore.Value : treatmentUnit.GetLandUseCode(period);
            StartedTransition = landUse?.StartedTransition ?? false;
            FinishedTransition = landUse?.FinishedTransition ?? false;
            YearOfLastChange = landUse?.YearOfLastChange;
        }

        [Description("Land use of the treatment unit")]
        [DisplayName("Land Use")]
        public LandUseCode LandUse { get; private set; }

        [Description("A land use transition started in the period")]
        [DisplayName("Started Transition")]
        public bool StartedTransition { get; private set; }

        [Description("A land use transition finished in the period")]
        [DisplayName("Finished Transition")]
        public bool FinishedTransition { get; private set; }

        [Description("Year the land use last changed")]
        [DisplayName("Year of Last Change")]
        public double? YearOfLastChange { get; private set; }

        public object Clone()
        {
            // LandUseCode is a value type (LandUseBefore is a nullable of it) and the other
            // properties are bool and double?, so the shallow copy shares no mutable state with
            // the original.
            return MemberwiseClone();
        }
    }
}
