/*
 * Chooses fertilization periods by walking backward from two periods before final felling down to
 * the first period with established forest. It takes each period that passes the applicability
 * test, unless the period just after it holds a thinning or an already chosen fertilization. The
 * list is then reversed into ascending order.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class EveryTenYearsFertilizationPlanner : IFertilizationPolicyPlanner
  {
    private readonly PlanVisTreatmentControlTable _planWiseTreatmentControlTable;

    public EveryTenYearsFertilizationPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable)
    {
      _planWiseTreatmentControlTable = planWiseTreatmentControlTable;
    }

    public IEnumerable<int> Plan(TreatmentUnit tUnit, int startPeriod, int finalFellingPeriod, bool midth = false)
    {
      List<int> fertilizationPeriods = new List<int>();
      int establishedPeriod = tUnit.FirstEstablishedForestPeriod(startPeriod, finalFellingPeriod);
      // A negative established period gives an empty plan.
      if (establishedPeriod < 0)
        return fertilizationPeriods;
      List<int> thinningPeriods = TreatmentCollection.GetTreatmentPeriods(tUnit, startPeriod, TreatmentType.Thinning);
      // previousPeriodHadTreatment always describes the period one later than the current
      // candidate. It is seeded from finalFellingPeriod - 1, which is never a candidate itself.
      bool previousPeriodHadTreatment = thinningPeriods.Contains(finalFellingPeriod - 1);
      for (int candidatePeriod = finalFellingPeriod - 2; candidatePeriod >= establishedPeriod; candidatePeriod--)
      {
        bool prevCandidateHadTreatment = previousPeriodHadTreatment;
        previousPeriodHadTreatment = thinningPeriods.Contains(candidatePeriod);
        // Example: final felling 10, established 3, a thinning in 7, all periods applicable. 8 is
        // taken. 7 is skipped because 8 was chosen, and 6 because 7 was thinned. 5 is taken, 4 is
        // skipped and 3 is taken, so the reversed result is 3, 5, 8.
        if (prevCandidateHadTreatment || !isFertilizationApplicable(tUnit, candidatePeriod))
          continue;
        fertilizationPeriods.Add(candidatePeriod);
        // Marking the chosen period makes the next, earlier candidate be skipped.
        previousPeriodHadTreatment = true;
      }
      fertilizationPeriods.Reverse();
      return fertilizationPeriods;
    }

    protected bool isFertilizationApplicable(TreatmentUnit tUnit, int candidatePeriod)
    {
      return Fertilizer.IsFertilizationApplicable
        (tUnit,
         candidatePeriod,
         _planWiseTreatmentControlTable.MeanHeightLimitFertilization,
         _planWiseTreatmentControlTable.MinConiferProportion,
         _planWiseTreatmentControlTable.IncludeContortaInConiferProportion,
         _planWiseTreatmentControlTable.MinPropFertilizablePlots,
         _planWiseTreatmentControlTable.SiteIndex,
         _planWiseTreatmentControlTable.FertilizerSoilMoistCodes.SelectedItems);
    }
  }
}
