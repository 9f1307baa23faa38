/*
 * Plans up to two fertilizations. One is ten years before the last listed thinning period, and the
 * other is ten years before the current period when a final felling was found.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class LastThinningFinalFellingFertilizationPlanner : FertilizationBasePlanner
  {
    public LastThinningFinalFellingFertilizationPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable)
      : base(planWiseTreatmentControlTable)
    {}

    protected override IEnumerable<int> DoPlan(TreatmentUnit tUnit, int startPeriod, bool lastPeriodIsFinalFelling, int finalFellingPeriod, bool midth = false)
    {
      var fertilizationPeriods = new List<int>();
      List<int> thinningPeriods= GetThinningPeriods(tUnit, startPeriod);

      if (thinningPeriods.Count > 0)
        AddFertilizationPeriod(tUnit,startPeriod, fertilizationPeriods, thinningPeriods[thinningPeriods.Count - 1], midth);

      // This is checked after the thinning entry, so it is dropped unless its year is at least ten
      // years after that fertilization.
      if (lastPeriodIsFinalFelling)
        AddFertilizationPeriod(tUnit, startPeriod, fertilizationPeriods, tUnit.CurrentPeriod, midth);

      return fertilizationPeriods;
    }
  }
}
