/*
 * Plans up to two fertilizations ahead of a final felling. Each one is planned only when its
 * year-offset period lies at or after the last thinning period.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class FinalFellingTimesTwoFertilizationPlanner : FertilizationBasePlanner
  {
    public FinalFellingTimesTwoFertilizationPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable)
      : base(planWiseTreatmentControlTable)
    {}

    protected override IEnumerable<int> DoPlan(TreatmentUnit tUnit, int startPeriod, bool lastPeriodIsFinalFelling, int finalFellingPeriod, bool midth = false)
    {
      var fertilizationPeriods = new List<int>();
      List<int> thinningPeriods = GetThinningPeriods(tUnit, startPeriod);
      // -1 stands for no thinning, so any period index of 0 or more passes both checks below.
      int lastThinningPeriod = thinningPeriods.Count == 0 ? -1 : thinningPeriods[thinningPeriods.Count - 1];

      //The fertilization periods are to the periods [final felling - 20 years, final felling - 10 years]
      if (lastPeriodIsFinalFelling && tUnit.GetPeriodForYearOffset(-20, false) >= lastThinningPeriod) 
        AddFertilizationPeriod(tUnit,startPeriod, fertilizationPeriods, tUnit.GetPeriodForYearOffset(-10, false), midth);

      // This one is added second, so the base spacing check requires its year to be at least ten
      // years after the first fertilization, if one was added.
      if (lastPeriodIsFinalFelling && tUnit.GetPeriodForYearOffset(-10, false) >= lastThinningPeriod)
        AddFertilizationPeriod(tUnit, startPeriod, fertilizationPeriods, finalFellingPeriod, midth);

      return fertilizationPeriods;
    }
  }
}
