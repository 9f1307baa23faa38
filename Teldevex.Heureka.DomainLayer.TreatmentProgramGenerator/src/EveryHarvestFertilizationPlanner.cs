/*
 * Plans a fertilization ahead of every harvest. For each thinning period from the start on, and
 * for the current period when the base planner found a final felling, it asks the base planner to
 * add the period ten years earlier.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class EveryHarvestFertilizationPlanner : FertilizationBasePlanner
  {
    public EveryHarvestFertilizationPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable) : base(planWiseTreatmentControlTable)
    {}

    protected override IEnumerable<int> DoPlan(TreatmentUnit tUnit, int startPeriod, bool lastPeriodIsFinalFelling, int finalFellingPeriod, bool midth = false)
    {
      var fertilizationPeriods = new List<int>();

      foreach (int thinningPeriod in GetThinningPeriods(tUnit, startPeriod))
         AddFertilizationPeriod(tUnit, startPeriod, fertilizationPeriods, thinningPeriod, midth);
      
      // This runs after the thinnings, so the base spacing check measures this fertilization
      // against the last one added for a thinning.
      if (lastPeriodIsFinalFelling)
        AddFertilizationPeriod(tUnit, startPeriod, fertilizationPeriods, tUnit.CurrentPeriod, midth);
      
      return fertilizationPeriods;
    }
  }
}
