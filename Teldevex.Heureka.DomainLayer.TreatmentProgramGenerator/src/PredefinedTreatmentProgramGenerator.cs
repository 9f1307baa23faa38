/*
 * Builds a treatment program for a treatment unit by replaying its recorded trial series revisions
 * instead of planning treatments. Each revision's recorded final felling harvest is applied to the
 * unit's trees. The unit is then grown from one revision date to the next, and trees the next
 * revision marks dead get mortality along the way. The constructor fixes the result types and
 * planning horizon, and GenerateTreatmentProgram turns the grown unit into a TreatmentProgram
 * trimmed to that horizon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.EnvironmentHandling;
using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.ValueModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.TreatmentProgramGenerator
{
  public class PredefinedTreatmentProgramGenerator
  {
    private readonly OutputWindowPane _pane;
    /// <summary>
    /// These types are added to the result types whatever the caller passes.
    /// </summary>
    public static readonly Type[] MandatoryResultTypes =
      {
        typeof (ForestData),
        typeof (ValueData),
        typeof (TreatmentData),
        typeof(AlternativeSummaryData)
      };

    public static Type[] ExcludedResultTypes = new[]
    {
      typeof (ForestDomainData)
    };

    private readonly List<Type> _resultTypes;
    private readonly int _planningHorizon;
    private readonly DBInfo _forestDb;

    public PredefinedTreatmentProgramGenerator(int planningHorizon, IEnumerable<Type> resultTypes, DBInfo forestDb)
    {
      // Only forestDb is rejected when null; a null resultTypes is handled below.
      if (forestDb == null)
        throw new ArgumentNullException("forestDb");

      _planningHorizon = planningHorizon;
      _forestDb = forestDb;

      // A null list gives only the mandatory types. Otherwise the caller's types are kept and each
      // mandatory type not already present is appended once.
      if (resultTypes == null)
      {
        _resultTypes = new List<Type>(MandatoryResultTypes);
      }
      else
      {
        _resultTypes = new List<Type>(resultTypes);
        foreach (Type mandatoryType in MandatoryResultTypes.Where(mandatoryType => !_resultTypes.Contains(mandatoryType)))
          _resultTypes.Add(mandatoryType);
      }
      _pane =
        OutputWindow.Instance.GetPane("Treatment Program Generation");
      _pane.Activate();
    }
    internal TreatmentProgram GenerateTreatmentProgram(TreatmentUnit tUnit,
                                                       ControlCategory controlCategory,
                                                       ControlCategory domainSetting 
                                                       )
    {
      // Without revisions there is nothing to replay, so null is returned instead of a program.
      if (tUnit.TrialSerieRevisions.Count == 0)
        return null;

      // ValueData is dropped when there is no soil preparation price list. The removal changes
      // _resultTypes itself, so later calls on this instance also leave ValueData out, even when
      // they have a price list.
      bool addValues = controlCategory.GetPricelist(TreatmentType.SoilPreparation, false) != null;
      if (!addValues && _resultTypes.Contains(typeof(ValueData)))
        _resultTypes.Remove(typeof(ValueData));

      var productionPars = ((ProductionModelControlTable)controlCategory.GetControlTable(typeof(ProductionModelControlTable), true));
      bool useMortalityFactors = productionPars.AdjustmentFactors.MortalityFactorSettings.UseCorrectionFactor();
      PeriodHandler.UpdateSimulationParametersStrategic(false);
      
      // Trees recorded dead in the first revision are marked removed before any growth step.
      assignMortality(tUnit, tUnit.TrialSerieRevisions[0], true, 0);
      tUnit.TreatmentControlCategory = controlCategory;
      tUnit.Reset();

      // The climate engine is chosen when the climate control table asks for climate response, and
      // it is given the current calendar year.
      TreatmentUnitEngine engine = ((ClimateModelControlTable)controlCategory.GetControlTable(typeof(ClimateModelControlTable), true)).ApplyClimateResponse ?
                                   new ClimateTreatmentUnitEngine(controlCategory, domainSetting, _forestDb, DateTime.Now.Year, useMortalityFactors) :
                                   new TreatmentUnitEngine(controlCategory, domainSetting, _forestDb, useMortalityFactors);

      RegenerationSpecification regenerationSpecForBogussed = controlCategory.GetControlTable<TreatmentModelControlTable>().GetRegenerationSpecificationForTreatmentUnit(tUnit);
      // A one-element list holding 0.0 is passed for the conifer extreme sizes that Initialize
      // takes.
      List<double> dummyExtremeSizesConifer = new List<double> { 0.0 };
      engine.Initialize(tUnit, regenerationSpecForBogussed, dummyExtremeSizesConifer, true, false);
      // Each pass applies revision i and then grows the unit up to the date of revision i + 1. The
      // last revision is applied but not grown past.
      for (int i = 0; i < tUnit.TrialSerieRevisions.Count; i++)
      {
        bool isLast = i + 1 == tUnit.TrialSerieRevisions.Count;
        ApplyTreatment(tUnit, tUnit.TrialSerieRevisions[i]);
        if (isLast)
          break;
        
        int numRevisionPeriods;
        double revisionRest;
        // This splits the span between the two revision dates into whole periods and a leftover
        // part.
        SeasonCalculator.GetPeriodLengths(tUnit.TrialSerieRevisions[i].RevisionDate,
                                          tUnit.TrialSerieRevisions[i+1].RevisionDate,
                                          out numRevisionPeriods,
                                          out revisionRest);
        for (int j = 0; j < numRevisionPeriods; j++)
        {
          // Before each whole-period step, mortality is reassigned from the next revision's dead
          // trees using the span 5 * numRevisionPeriods + revisionRest. For example, 2 periods
          // with a rest of 1.5 give 11.5, so each dead tree gets mortality 5 / 11.5, about 0.43,
          // at every step.
          if(useMortalityFactors)
            assignMortality(tUnit, tUnit.TrialSerieRevisions[i + 1], false, (5 * numRevisionPeriods) + revisionRest);
          engine.Grow(tUnit, true);
        }
        if (revisionRest > 0)
        {
          // The leftover step passes a length of 0, which assignMortality turns into a mortality
          // of 1.0 for each dead tree.
          if (useMortalityFactors)
            assignMortality(tUnit, tUnit.TrialSerieRevisions[i + 1], false, 0);
          engine.Grow(tUnit, revisionRest, true, false);
        }
      }

      var treatmentProgram = new TreatmentProgram(tUnit, _resultTypes);
      // Only the first _planningHorizon results are kept. For example, 14 results with a horizon
      // of 10 removes 4 results starting at index 10.
      int removeCount = treatmentProgram.Results.Count - _planningHorizon;
      if (removeCount > 0)
        treatmentProgram.Results.RemoveRange(_planningHorizon, removeCount);
      return treatmentProgram;
    }

    /// <summary>
    /// A method that updates the revision mortality.
    /// If there are mortality, they need to be set to "harvested", otherwise there will be a immediate climate response for these trees
    /// for the first climate period
    /// </summary>
    /// <param name="tUnit"></param>
    /// <param name="trialSerieRevision"></param>
    /// <param name="firstRevisionBeforeTreatment">True if this is the first revision and the treatment program should be neglected (because then a climate response) </param>
    /// <param name="revisionLength">Revision length, only used if not firstRevisionBeforeTreatment (because the mortality of the firstRevisionBeforeTreatment is not yet there for a certain year</param>
    private static void assignMortality(TreatmentUnit tUnit, TrialSerieRevision trialSerieRevision, bool firstRevisionBeforeTreatment, double revisionLength)
    {
      foreach (PredictionUnit pu in tUnit.PredictionUnits)
      {
        // Prediction units with no entry in this revision are left unchanged.
        if (!trialSerieRevision.PredictionUnitRevisions.ContainsKey(pu.ReferenceUnitGuid))
          continue;
        
        foreach (TrialSerieTree revisionTree in trialSerieRevision.PredictionUnitRevisions[pu.ReferenceUnitGuid].RevisionTrees.Where(x => x.IsDead).ToList())
        {
          // A dead revision tree with no matching tree id in the unit is skipped.
          Tree updateTree = pu.Trees.Find(revisionTree.TreeId);
          if (updateTree == null)
            continue;
          if (firstRevisionBeforeTreatment)
          {
            updateTree.Stems = 0;
            updateTree.TreeCategory = TreeCategoryType.RemovedTree;
          }
          else
          {
            //note this "mortality" that was taken out of the datasets does not correspond to the "clear cutting", i.e., there we reduce the last value, it should probably be reduced the year of the climate response instead. But how do we know that?
            float mortality = (float) (revisionLength > 5 ? 5 / revisionLength : 1.0);
            updateTree.Mortality = 1.0f * mortality;
          }
        }
      }
    }

    /// <summary>
    /// Applies the final felling recorded in one revision. Each harvested tree keeps 1 -
    /// HarvestProportion of its residual stems, and each changed prediction unit is updated with
    /// one shared final felling treatment. That treatment is added to the unit once if any
    /// prediction unit changed.
    /// </summary>
    internal static void ApplyTreatment(TreatmentUnit tUnit, TrialSerieRevision trialSerieRevision)
    {
      bool hasModified = false;
      // This single Treatment object is passed to every prediction unit updated below, and it is
      // the one added to the unit's treatment list.
      Treatment finalFelling = new Treatment(TreatmentType.FinalFelling, new Treatment.CuttingTreatmentDetails(0, false, false, 0, false));

      foreach (PredictionUnit pu in tUnit.PredictionUnits)
      {
        if (!trialSerieRevision.PredictionUnitRevisions.ContainsKey(pu.ReferenceUnitGuid))
          continue;
        // Only prediction units whose revision records a final felling are changed; every other
        // treatment type is ignored here.
        if (trialSerieRevision.PredictionUnitRevisions[pu.ReferenceUnitGuid].Treatment != TreatmentType.FinalFelling)
          continue;
        var treesHarvested = trialSerieRevision.PredictionUnitRevisions[pu.ReferenceUnitGuid].RevisionTrees.Where(x => x.HarvestProportion > 0).ToList();

        if (treesHarvested.Count == 0)
          continue;

        bool addedFall = false;
        foreach (var harvestedTree in treesHarvested)
        {
          Tree updateTree = pu.Trees.Find(harvestedTree.TreeId);
          if (updateTree == null)
            continue;
          // Example: HarvestProportion 0.25 leaves 0.75 of the residual stems, and 1.0 leaves
          // none.
          updateTree.StemsResidual *= 1.0f - (float)harvestedTree.HarvestProportion;
          addedFall = true;
        }

        // UpdateAfter runs only when at least one harvested tree was found in this prediction
        // unit.
        if (addedFall)
        {
          pu.UpdateAfter(finalFelling);
          hasModified = true;
        }
      }

      // When no prediction unit changed, no treatment is added and the unit is not updated.
      if (hasModified)
      {
        tUnit.Treatments.Add(finalFelling);
        tUnit.UpdateAfter();
      }
    }
  }

}
