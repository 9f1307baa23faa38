/*
 * Plans at most one fertilization, ten years before the current period, and only when a final
 * felling was found. The base checks on start distance and applicability can still leave the list
 * empty.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class FinalFellingFertilizationPlanner : FertilizationBasePlanner
  {
    public FinalFellingFertilizationPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable) : base(planWiseTreatmentControlTable)
    {}

    protected override IEnumerable<int> DoPlan(TreatmentUnit tUnit, int startPeriod, bool lastPeriodIsFinalFelling, int finalFellingPeriod, bool midth = false)
    {
      var fertilizationPeriods = new List<int>();
      if (lastPeriodIsFinalFelling)
        AddFertilizationPeriod(tUnit, startPeriod, fertilizationPeriods, tUnit.CurrentPeriod, midth);

      return fertilizationPeriods;
    }
  }
}
