/*
 * Works out the earliest period from which fertilization may be planned for a treatment unit. It
 * hands that period and the final felling period to the planner the dispatcher builds for the
 * chosen policy.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class FertilizationPolicyPlanner
  {
    private readonly PlanVisTreatmentControlTable _planWiseTreatmentControlTable;

    public FertilizationPolicyPlanner(PlanVisTreatmentControlTable planWiseTreatmentControlTable)
    {
      _planWiseTreatmentControlTable = planWiseTreatmentControlTable;
    }

    public IList<int> Plan(TreatmentUnit tUnit,
                                        FertilizationPolicyType policyType,
                                        int finalFellingPeriod, bool midth)
    {
      int thinningIndex;
      Treatment thinning = tUnit.Treatments.FindTreatment(TreatmentType.Thinning, out thinningIndex);
      Treatment finalFelling = tUnit.Treatments.FindTreatment(tUnit.CurrentPeriod, TreatmentType.FinalFelling, tUnit.CurrentPeriod, TreatmentType.Thinning, out var finalFellingIndex);
      // A found final felling takes precedence over a thinning. The start is the period for the
      // felling's year plus its year offset plus ten; for example, felling year 40 with offset 2
      // gives the period holding year 52. A thinning uses plus five instead, and with neither the
      // start stays 0.
      int fertilizationPeriodEstablishment = 0;
      if (finalFelling != null)
      {
        fertilizationPeriodEstablishment = tUnit.GetPeriodForYear(tUnit.GetYear(tUnit.CurrentPeriod - finalFellingIndex) + finalFelling.YearOffset + 10, midth);
      }
      else if (thinning != null)
      {
        fertilizationPeriodEstablishment =  tUnit.GetPeriodForYear(tUnit.GetYear(tUnit.CurrentPeriod - thinningIndex) + thinning.YearOffset + 5, midth);
      }
      if (fertilizationPeriodEstablishment < 0)
        fertilizationPeriodEstablishment = 0;

      // ToList runs the planner's sequence here and returns a list the caller can change.
      return GetPlanner(policyType).Plan(tUnit, fertilizationPeriodEstablishment, finalFellingPeriod, midth).ToList();
    }

    
    private IFertilizationPolicyPlanner GetPlanner(FertilizationPolicyType policyType)
    {
      return FertilizationPlannerDispatcher.For(policyType, _planWiseTreatmentControlTable);
    }

  }
}
