/*
 * Holds one period's land-use state for a treatment unit: its year, its current and previous
 * land-use code, and the year that code last changed. A transition is in progress only while both
 * codes are set and differ, and its length is the period's year minus the year of last change.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.LandUse
{
    public class LandUsePeriod
    {

        private LandUsePeriod()
        {
        }
        /// <summary>
        /// Each new period starts as productive forest, with its year taken from the unit for the
        /// given period. The NFI land use is left null when the unit has no external data.
        /// </summary>
        public LandUsePeriod(TreatmentUnit treatmentUnit, int period)
        {
            Year = treatmentUnit.GetYear(period);
            LandUse = LandUseCode.ForestProductive;
            NFILandUse = treatmentUnit.TreatmentUnitExternalData?.NFILandUse;
        }
        public double Year { get; set; }
        public LandUseCode? LandUse { get; set; }
        public LandUseCode? LandUseBefore { get; set; }
        public double YearOfLastChange { get; set; }
        public NFILandUse? NFILandUse { get; set; }
        public LandUseCode? FinishedTransitionFromCode { get; set; }
        public LandUseCode? FinishedTransitionToCode { get; set; }
        public bool StartedTransition { get; set; }
        public bool FinishedTransition { get; set; }
        public double? NumYearsInTransition
        {
            get
            {
                if (!InTransition) { return default; }
                // For example, Year 2030 and YearOfLastChange 2020 give 10 years in transition.
                return (Year - YearOfLastChange);
            }
        }
        public bool InTransition
        {
            get
            {
                if (LandUse != null)
                {
                    if (LandUseBefore != null)
                    {
                        return LandUse.Value != LandUseBefore.Value;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Copies only the year, both land-use codes and the last-change year. The NFI land use,
        /// the finished-transition codes and both flags keep their defaults.
        /// </summary>
        public LandUsePeriod Clone()
        {
            return new LandUsePeriod()
            {
                Year = Year,
                LandUse = LandUse,
                LandUseBefore = LandUseBefore,
                YearOfLastChange = YearOfLastChange,
            };
        }
    }
}
