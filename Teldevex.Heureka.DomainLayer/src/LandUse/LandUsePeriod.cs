/*
 * Holds one stand's land-use state for a single period: its year, its current and previous
 * land-use class, and the year of the last change. From these it derives whether a transition is
 * under way and how long it has lasted.
 */
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.LandUse;

public class LandUsePeriod {
    private LandUsePeriod() { }
    /// <summary>
    /// A new period starts as productive forest with no previous class, so InTransition stays false
    /// until LandUseBefore is set. NFILandUse is null when the unit has no external data.
    /// </summary>
    public LandUsePeriod(TreatmentUnit treatmentUnit, int period) {
        this.Year = treatmentUnit.GetYear(period);
        this.LandUse = LandUseCode.ForestProductive;
        this.NFILandUse = treatmentUnit.TreatmentUnitExternalData?.NFILandUse;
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

    /// <summary>
    /// Example: in transition with Year 2030 and YearOfLastChange 2020 gives 10. Outside a
    /// transition it gives null.
    /// </summary>
    public double? NumYearsInTransition {
        get {
            return InTransition ? this.Year - this.YearOfLastChange : null;
        }
    }

    public bool InTransition {
        get {
            if (this.LandUse.HasValue && LandUseBefore.HasValue) {
                return this.LandUse.Value != LandUseBefore.Value;
            }
            return false;
        }
    }

    /// <summary>
    /// The copy carries only year, current and previous class, and change year. NFILandUse, the
    /// finished-transition codes and both transition flags keep their defaults.
    /// </summary>
    public LandUsePeriod Clone() {
        return new LandUsePeriod() {
            Year = this.Year,
            LandUse = this.LandUse,
            LandUseBefore = this.LandUseBefore,
            YearOfLastChange = this.YearOfLastChange,
        };
    }
}
