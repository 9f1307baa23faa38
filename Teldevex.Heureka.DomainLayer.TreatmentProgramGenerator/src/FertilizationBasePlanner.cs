using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  /// <summary>
  /// Shared base for the harvest-driven policies. Each fertilization is placed ten years before a
  /// target harvest period.
  /// </summary>
  public abstract class FertilizationBasePlanner : IFertilizationPolicyPlanner
  {
    private readonly PlanVisTreatmentControlTable _planWiseTreatmentControlTable;

    protected FertilizationBasePlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable)
    {
      _planWiseTreatmentControlTable = planWiseTreatmentControlTable;
    }

    protected abstract IEnumerable<int> DoPlan(TreatmentUnit tUnit, int startPeriod, bool lastPeriodIsFinalFelling, int finalFellingPeriod, bool midth = false);

    public IEnumerable<int> Plan(TreatmentUnit tUnit, int startPeriod, int finalFellingPeriod, bool midth)
    {
      // Final felling counts as present only if the treatment lookup returns an index of zero or
      // more; -1 means it was not found.
      bool lastPeriodIsFinalFelling = tUnit.Treatments.Find(TreatmentType.FinalFelling, 1, false) > -1;
      return DoPlan(tUnit, startPeriod, lastPeriodIsFinalFelling, finalFellingPeriod, midth);
    }

    /// <summary>
    /// Adds the period ten years before the candidate. Nothing is added when the candidate is less
    /// than ten years after the start period, or when that period is less than ten years after the
    /// last added fertilization.
    /// </summary>
    protected void AddFertilizationPeriod(TreatmentUnit tUnit, int startPeriod, List<int> fertilizationPeriods, int candidatePeriod, bool midth = false)
    {
      double year = tUnit.GetYear(candidatePeriod);
      if (year < tUnit.GetYear(startPeriod) + 10)
        return;

      // Example: a candidate at year 30 gives the period containing year 20.
      int fertilizationPeriod = tUnit.GetPeriodForYear(year - 10, false);
      // The spacing check compares the year of the last added fertilization with the new
      // fertilization year, not with the candidate year.
      if (fertilizationPeriods.Count == 0 || (fertilizationPeriods.Count > 0 && tUnit.GetYear(fertilizationPeriods[fertilizationPeriods.Count - 1]) + 10 <= tUnit.GetYear(fertilizationPeriod)))
      {
        // The applicability check uses the fertilization period, not the harvest period.
        if (Fertilizer.IsFertilizationApplicable(tUnit, fertilizationPeriod,
                                            _planWiseTreatmentControlTable.MeanHeightLimitFertilization,
                                            _planWiseTreatmentControlTable.MinConiferProportion,
                                            _planWiseTreatmentControlTable.IncludeContortaInConiferProportion,
                                            _planWiseTreatmentControlTable.MinPropFertilizablePlots,
                                            _planWiseTreatmentControlTable.SiteIndex,
                                            _planWiseTreatmentControlTable.FertilizerSoilMoistCodes.SelectedItems))
        {
          fertilizationPeriods.Add(fertilizationPeriod);
        }
      }
    }

    protected List<int> GetThinningPeriods(TreatmentUnit tUnit, int startPeriod)
    {
      return TreatmentCollection.GetTreatmentPeriods(tUnit, startPeriod, TreatmentType.Thinning);
    }
  }
}
