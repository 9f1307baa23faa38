/*
 * Plans at most one fertilization, ten years before the first entry of the thinning period list.
 * No thinnings gives an empty list, and the base checks on start distance and applicability can
 * also leave it empty.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class FirstThinningFertilizationPlanner : FertilizationBasePlanner
  {
    public FirstThinningFertilizationPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable) : base(planWiseTreatmentControlTable)
    {}

    protected override IEnumerable<int> DoPlan(TreatmentUnit tUnit, int startPeriod, bool lastPeriodIsFinalFelling, int finalFellingPeriod, bool midth = false)
    {
      List<int> fertilizationPeriods = new List<int>();
      List<int> thinningPeriods = GetThinningPeriods(tUnit, startPeriod);
      if (thinningPeriods.Count > 0)
        AddFertilizationPeriod(tUnit, startPeriod, fertilizationPeriods, thinningPeriods[0], midth);

      return fertilizationPeriods;
    }
  }
}
