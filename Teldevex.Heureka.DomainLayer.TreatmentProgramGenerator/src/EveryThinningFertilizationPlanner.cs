/*
 * Plans one fertilization ten years before each thinning from the start period on. The base
 * planner drops a candidate that is less than ten years after the start, too close to the last
 * added fertilization, or not applicable.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class EveryThinningFertilizationPlanner : FertilizationBasePlanner
  {
    public EveryThinningFertilizationPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable)
      : base(planWiseTreatmentControlTable)
    {}

    protected override IEnumerable<int> DoPlan(TreatmentUnit tUnit, int startPeriod, bool lastPeriodIsFinalFelling, int finalFellingPeriod, bool midth = false)
    {
      var fertilizationPeriods = new List<int>();

      foreach (int thinningPeriod in GetThinningPeriods(tUnit, startPeriod))
      {
        AddFertilizationPeriod(tUnit, startPeriod, fertilizationPeriods, thinningPeriod, midth);
      }
      return fertilizationPeriods;
    }
  }
}
