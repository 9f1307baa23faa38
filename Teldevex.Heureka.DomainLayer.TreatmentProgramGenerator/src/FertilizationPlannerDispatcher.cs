/*
 * Maps each fertilization policy type to a factory that builds the matching planner from a
 * treatment control table. The factories are created once in the static constructor and stored as
 * plain delegates. For casts the stored delegate back before calling it and returns a new planner
 * on every call. Plan builds the planner and runs it in one step.
 */
using System.Collections.Generic;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Fertilization;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class FertilizationPlannerDispatcher
  {
    #region Static members
    /// <summary>
    /// It holds seven entries, one per supported policy type. Any policy type not listed makes the
    /// dictionary indexer in For throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<FertilizationPolicyType, System.Delegate> FertilizationDispatcher;

    static FertilizationPlannerDispatcher()
    {
      FertilizationDispatcher = new Dictionary<FertilizationPolicyType, System.Delegate>
                                  {
                                    { FertilizationPolicyType.FP_FIRSTTHIN, new System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>(x => new FirstThinningFertilizationPlanner(x))},
                                    { FertilizationPolicyType.FP_FINALFELLING, new System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>(x => new FinalFellingFertilizationPlanner(x))},
                                    { FertilizationPolicyType.FP_LASTTHIN_AND_FINALFELLING, new System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>(x => new LastThinningFinalFellingFertilizationPlanner(x))},
                                    { FertilizationPolicyType.FP_EVERY_HARVEST, new System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>(x => new EveryHarvestFertilizationPlanner(x))},
                                    { FertilizationPolicyType.FP_EVERY_THIN, new System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>(x => new EveryThinningFertilizationPlanner(x))},
                                    { FertilizationPolicyType.FP_FINALFELLING_TIMESTWO, new System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>(x => new FinalFellingTimesTwoFertilizationPlanner(x))},
                                    { FertilizationPolicyType.FP_EVERY_TEN_YEARS, new System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>(x => new EveryTenYearsFertilizationPlanner(x))},
                                  };
    }

    public static IEnumerable<int> Plan(FertilizationPolicyType policyType,
                                        PlanVisTreatmentControlTable planWiseTreatmentControlTable,
                                        TreatmentUnit tUnit,int startPeriod,
                                        int finalFellingPeriod)
    {
      // midth is passed as false, so a caller that needs midth must get the planner from For and
      // call its Plan directly.
      return For(policyType, planWiseTreatmentControlTable).Plan(tUnit,startPeriod,finalFellingPeriod, false);
    }

    public static IFertilizationPolicyPlanner For(FertilizationPolicyType policyType, PlanVisTreatmentControlTable planWiseTreatmentControlTable)
    {
      // The cast assumes every stored value is a Func from control table to planner. A delegate of
      // any other type in the map would throw InvalidCastException here.
      return ((System.Func<PlanVisTreatmentControlTable, IFertilizationPolicyPlanner>)FertilizationDispatcher[policyType])(planWiseTreatmentControlTable);
    }


    #endregion
  }
}
