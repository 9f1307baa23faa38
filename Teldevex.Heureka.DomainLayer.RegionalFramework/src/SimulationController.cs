/*
 * Replays a recorded start-year simulation on forest treatment units, then runs the regular
 * regional simulation and saves each unit's treatment program into a Simulation result. The
 * constructor copies analysis-area settings into the simulation. It then sizes the period range
 * from the start-year periods, the planning horizon and any additional periods.
 * ApplyStartYearSimulation splits units into those the start-year simulation covers and those it
 * does not. Covered units first get nature-conservation clones, then have their recorded
 * treatments applied period by period, and each clone repeats its parent's initial regeneration;
 * uncovered units are simulated with the default control category under even-aged management. When
 * saving, result vectors are cut to the planning and start-year periods, and ResultsSaved events
 * are forwarded as steps until RemoveSimulationEvents detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.NatureConservation;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.RegionalFramework.StartYearManagement;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using TreatmentTypesEnum = Teldevex.Heureka.DomainLayer.CommonForestModels.TreatmentType;

namespace Teldevex.Heureka.DomainLayer.RegionalFramework
{
  public class SimulationController : SimulationControllerBase
  {
    private readonly Simulation _simulation;
    private readonly StartYearSimulation _startYearSimulation;
    /// <summary>
    /// Number of result periods each saved program keeps: the planning horizon plus the start-year
    /// periods, without the additional periods.
    /// </summary>
    private int _periodsToSave;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="project">Heureka Project</param>
    /// <param name="simulation">Simulation Result</param>
    /// <param name="logPeriods">Periods to Log</param>
    /// <param name="logSpecies">Species to Log</param>
    /// <param name="verboseOutput">Switch for verbose output</param>
    /// <param name="startYearSimulation">Start Year Simulation</param>
    public SimulationController(IProject project, Simulation simulation, IList<int> logPeriods,
      ISet<SpeciesGroupCode> logSpecies, bool verboseOutput, StartYearSimulation startYearSimulation)
      : base(project, startYearSimulation.ReferenceYear, startYearSimulation.StartYear, logPeriods, logSpecies,
        verboseOutput)
    {
      // The simulation must exist before SetupSimulation and CreateOptimization write to it, so
      // the null check comes first.
      _simulation = simulation ?? throw new ArgumentNullException("simulation");
      SetupSimulation();
      _simulation.CreateOptimization(_simulation.FormattedName);
      _startYearSimulation = startYearSimulation;
      // The regular simulation starts right after the start-year periods, e.g. two start-year
      // periods give StartPeriod 2.
      StartPeriod = YearsToStartPeriod.Count;
      NumPeriods = AnalysisArea.PlanningHorizon;
      var additionalPeriods = AnalysisArea.AdditionalPeriods;
      if(YearsToStartPeriod.Count > 0)
      {
        // MaxPeriods on the analysis area is widened only when start-year periods exist.
        AnalysisArea.MaxPeriods = NumPeriods + YearsToStartPeriod.Count;
      }
      // Example: horizon 20, two start-year periods and 5 additional periods give MaxPeriod 27,
      // while _periodsToSave is 22.
      MaxPeriod = NumPeriods + YearsToStartPeriod.Count + additionalPeriods;
      _periodsToSave = NumPeriods + YearsToStartPeriod.Count;
      PeriodLength = GetPeriodLengths(MaxPeriod);
      var fdTemplate = ProjectItemLoader<ForestDomainTemplate>.FindItem(Project, "Active", true);
      // One step plus four per active, non-excluded forest domain, e.g. three such domains give
      // 13.
      NumberOfBigSteps = 1 + 4 * fdTemplate.ForestDomains.Count(fd => fd.Active && !fd.Excluded);
    }


    /// <summary>
    /// Copies discount rate, horizon, period midpoint and random seeds from the analysis area; the
    /// constructor calls it before CreateOptimization.
    /// </summary>
    private void SetupSimulation()
    {
      _simulation.DiscountRate = (decimal) AnalysisArea.DiscountRate;
      _simulation.NoOfPlanningPeriods = AnalysisArea.PlanningHorizon;
      _simulation.PeriodMidPoint = AnalysisArea.PeriodMidth;
      _simulation.AnalysisArea = AnalysisArea;
      _simulation.RandomSeed = AnalysisArea.RandomSeed;
      _simulation.AssignmentRandomSeed = AnalysisArea.AssignmentRandomSeed;
    }

    protected override void ApplyStartYearSimulation(IList<TreatmentUnit> treatmentUnits)
    {
      // Without a start-year simulation, or with an empty one, the units are left as they are.
      if (_startYearSimulation == null || _startYearSimulation.IsEmptySimulation)
      {
        return;
      }

      // The two lists split the units by one test, so each unit lands in exactly one of them.
      var excludedTreatmentUnits = treatmentUnits.Where(x => !_startYearSimulation.ContainsTreatmentUnit(x.TreatmentUnitGuid)).ToList();
      var includedTreatmentUnits = treatmentUnits.Where(x => _startYearSimulation.ContainsTreatmentUnit(x.TreatmentUnitGuid)).ToList();
        
      // Clones are made before any start-year treatment runs on their parent units.
      var natureManagedClones = createNatureConservationUnits(includedTreatmentUnits, _startYearSimulation);
      // Maps a parent unit's guid to its period-0 planting or sowing treatment, so that its clones
      // can repeat that regeneration.
      var cloneTreatmentLink = new Dictionary<Guid, StartYearTreatment>();

      // Transform Start Year Simulation information to Treatment Programs and execute.
      foreach (var guid in _startYearSimulation.ControlCategories.Cast<ControlCategory>().Where(x => x.CategoryType == ControlCategoryType.ControlCategory).Select(x => x.Guid).ToList())
      {
        // Start-year units assigned to this control category; categories without units are
        // skipped.
        var simTreatmentUnitGuids = _startYearSimulation.TreatmentUnits.Where(x => x.ControlCategoryId == guid).Select(x => x.TreatmentUnitGuid).ToList();
        if (!simTreatmentUnitGuids.Any())
        {
          continue;
        }
        var subsetOfTUnits = includedTreatmentUnits.Where(x => simTreatmentUnitGuids.Contains(x.TreatmentUnitGuid)).ToList();

        var controlCategory = _startYearSimulation.GetControlCategory(guid);
        // One engine per control category, shared by every unit in that category.
        var tUnitEngine = new TreatmentUnitEngine(controlCategory, null, AnalysisArea.ForestDb);

        foreach (var tUnit in subsetOfTUnits)
        {
          var startYearTreatmentUnit = _startYearSimulation.GetTreatmentUnit(tUnit.TreatmentUnitGuid);
          var treatments = startYearTreatmentUnit.Treatments;
          applyStartYearSimulation(tUnit, tUnitEngine, treatments, startYearTreatmentUnit.IntensiveFertilizationPeriod,
            out var resTreatment);
          // Only set when the unit's first period-0 treatment is planting or sowing.
          if (resTreatment != null)
          {
            cloneTreatmentLink.Add(tUnit.TreatmentUnitGuid, resTreatment);
          }
        }
      }

      // Keys are nature-conservation control category ids, so each clone group is run with its own
      // category.
      foreach (var guid in natureManagedClones.Keys)
      {
        var controlCategory = _startYearSimulation.GetControlCategory(guid);
        var subsetOfTUnits = natureManagedClones[guid];
        var tUnitEngine = new TreatmentUnitEngine(controlCategory, null, AnalysisArea.ForestDb);
        foreach (var tUnit in subsetOfTUnits)
        {
          var treatments = new List<StartYearTreatment>();
          // A clone gets no treatments of its own: only its parent's initial regeneration, if any,
          // and no intensive fertilization period.
          if (tUnit.ParentTreatmentUnitGuid.HasValue)
          {
            if (cloneTreatmentLink.ContainsKey(tUnit.ParentTreatmentUnitGuid.Value))
              treatments.Add(cloneTreatmentLink[tUnit.ParentTreatmentUnitGuid.Value]);
          }

          applyStartYearSimulation(tUnit, tUnitEngine, treatments, null, out var _);
        }

        // Update the Current TUnits with the cloned TUnits
        treatmentUnits.AddRange(subsetOfTUnits);
      }

      // Units outside the start-year simulation are simulated from scratch with the project's
      // default control category.
      if (excludedTreatmentUnits.Count > 0)
      {
        var categoryTreatmentClasses =
          new TreatmentClassCollection(new TreatmentUnitCollection(excludedTreatmentUnits));
        // Get default simulation control category
        var simConCat = ControlCategory.GetDefault(Project, ControlCategoryType.ControlCategory);
        var simControlTable = (SimulationControlTable) simConCat.GetControlTable(typeof(SimulationControlTable));

        // Revert to ManagementSystem Computed if Heurehist
        var oldManagementSystem = simControlTable.ManagementSystem;
        // Management is forced to even-aged for this run and restored afterwards, so the default
        // category is left as it was found.
        simControlTable.ManagementSystem = TreatmentManagement.EvenAged;
        // The treatment order is empty and the final argument 0 makes this manager start at period
        // 0, covering the start-year periods.
        var simulationManager = new RegionalSimulationManager(Project, simConCat, null, new int[] { },
          AnalysisArea.ForestDb, YearsToStartPeriod, PeriodLength, _startYearSimulation.ReferenceYear, VerboseOutput,
          0);
        simulationManager.InitTreatmentClasses(categoryTreatmentClasses);

        // Two passes over the same treatment classes: first with an unset program type, then with
        // harvest interval 0.
        simulationManager.Simulate(TreatmentProgramType.Unset, categoryTreatmentClasses, null);
        simulationManager.Simulate(TreatmentProgramType.HarvestInterval0, categoryTreatmentClasses, null);

        // Restore old Management System
        simControlTable.ManagementSystem = oldManagementSystem;
      }
    }

    /// <summary>
    /// Create Nature Conservation Clones for those present to do
    /// </summary>
    /// <param name="includedTreatmentUnits"></param>
    /// <param name="startYearSimulation"></param>
    /// <returns></returns>
    private Dictionary<Guid, List<TreatmentUnit>> createNatureConservationUnits(List<TreatmentUnit> includedTreatmentUnits,
      StartYearSimulation startYearSimulation)
    {
      // Clone lists keyed by the nature-conservation control category id recorded on each
      // start-year unit.
      var result = new Dictionary<Guid, List<TreatmentUnit>>();

      // Find Clone Carrying NatureConservationCC Guids in Start Year Plans
      foreach (var guid in startYearSimulation.ControlCategories.Cast<ControlCategory>().Where(x=>x.CategoryType == ControlCategoryType.DomainSettingsCategory).Select(x => x.Guid).ToList())
      {
        var controlCategory = startYearSimulation.GetControlCategory(guid);
        var simTreatmentUnitGuids =
          startYearSimulation.TreatmentUnits.Where(x => x.DomainControlCategoryId == guid).Select(x => x.TreatmentUnitGuid)
            .ToList();
        // One allocator per domain-settings category, built from that category's
        // nature-conservation control table.
        var ncCloner = new NatureConservationAllocator((NatureConservationControlTable) controlCategory.GetControlTable(typeof(NatureConservationControlTable)), null);

        foreach (var tUnit in includedTreatmentUnits.Where(x=>simTreatmentUnitGuids.Contains(x.TreatmentUnitGuid)).ToList())
        {
          var sTUnit = startYearSimulation.GetTreatmentUnit(tUnit.TreatmentUnitGuid);
          // Units without a nature-conservation fraction get no clone.
          if (!sTUnit.NCFraction.HasValue)
            continue;
          // Each path through the loop ends in a break, so the body runs at most once per unit.
          while (true)
          {
            if (!sTUnit.NCControlCategoryId.HasValue)
            {
              break;
            }
            
            // Sets aside the recorded fraction of the unit and returns the resulting clone.
            var nctUnit = ncCloner.SetAside(tUnit, sTUnit.NCFraction.Value);

              if (!result.ContainsKey(sTUnit.NCControlCategoryId.Value))
              {
                result.Add(sTUnit.NCControlCategoryId.Value, new List<TreatmentUnit>());
              }

              result[sTUnit.NCControlCategoryId.Value].Add(nctUnit);
              break;
          }
        }
      }

      // Sorts the caller's list in place, so the caller's later loops see the included units in
      // this order.
      includedTreatmentUnits.Sort();
      return result;
    }


    /// <summary>
    /// Runs one period per entry of YearsToStartPeriod: treatments recorded for that period are
    /// applied in TreatmentNo order, then the unit grows by that period's years.
    /// </summary>
    private void applyStartYearSimulation(TreatmentUnit treatmentUnit, TreatmentUnitEngine tUnitEngine,
      List<StartYearTreatment> treatments, int? intensiveFertilizationPeriod,
      out StartYearTreatment initialRegenerationTreatment)
    {
      initialRegenerationTreatment = null;


      for (var i = 0; i < YearsToStartPeriod.Count; i++)
      {
        var periodTreatments = treatments.Where(x => x.Period == i).OrderBy(x => x.TreatmentNo).ToList();
        var k = 0;
        // The engine is initialized only in period 0, before any treatment or growth.
        if (i == 0)
        {
          // Bitmask test: if the first period-0 treatment is planting or sowing, it seeds the
          // initialization, and k = 1 stops the loop below from applying it again.
          if (periodTreatments.Count > 0 &&
              (periodTreatments[0].Treatment & ((TreatmentTypesEnum.Planting | TreatmentTypesEnum.Sowing))) > 0)
          {
            initialRegenerationTreatment = periodTreatments[0];
            var regenerationSpecification =
              getRegenerationSpecificationFromStartYearSimulation(tUnitEngine, initialRegenerationTreatment);
            tUnitEngine.Initialize(treatmentUnit, regenerationSpecification, YearsToStartPeriod, true, false);
            k++;
          }
          else
          {
            tUnitEngine.Initialize(treatmentUnit, false, false);
          }
        }

        // Ensure that space is saved for Intensive Fertilization
        if (intensiveFertilizationPeriod.HasValue)
        {
          // Space is reserved before that period's treatments run.
          if (intensiveFertilizationPeriod.Value == i)
          {
            treatmentUnit.ReserveForIntensiveFertilization();
          }
        }

        for (var j = k; j < periodTreatments.Count; j++)
        {
          var initTreatment = periodTreatments[j];
          applyStartYearTreatment(treatmentUnit, tUnitEngine, initTreatment);
        }

        // Growth follows the treatments, e.g. YearsToStartPeriod [5, 5] applies period 0
        // treatments, grows 5 years, then repeats for period 1.
        tUnitEngine.Grow(treatmentUnit, YearsToStartPeriod[i], false, true);
      }
      
    }

    /// <summary>
    /// The seed-tree count comes from the engine's RegVis control table and the rest from the
    /// recorded treatment, whose plant count, method, species and soil preparation must all have
    /// values.
    /// </summary>
    private RegenerationSpecification getRegenerationSpecificationFromStartYearSimulation(TreatmentUnitEngine tUnitEngine,
      StartYearTreatment startYearTreatment)
    {
      var regenerationSpecification = new RegenerationSpecification(
        ((RegVisTreatmentModelControlTable) (tUnitEngine.ISetting.GetControlTable(
          typeof(RegVisTreatmentModelControlTable)))).NumberOfSeedTrees, startYearTreatment.NoOfPlants.Value,
        startYearTreatment.RegenerationMethod.Value, startYearTreatment.SpeciesToPlant.Value,
        startYearTreatment.SoilPreparationMethod.Value, false, null);
      // PlotId is copied only when it is non-empty, so an empty list leaves the specification's
      // default.
      if (startYearTreatment.PlotId != null && startYearTreatment.PlotId.Count > 0)
      {
        regenerationSpecification.PlotId = startYearTreatment.PlotId;
      }

      return regenerationSpecification;
    }


    /// <summary>
    /// A treatment may carry several flags, and each is checked on its own in a fixed order: final
    /// felling, thinning, selection, cleaning, regeneration, fertilization.
    /// </summary>
    private void applyStartYearTreatment(TreatmentUnit treatmentUnit, TreatmentUnitEngine tUnitEngine,
      StartYearTreatment treatment)
    {
      // Clean, Thin, Group Selection
      if ((treatment.Treatment & (TreatmentTypesEnum.FinalFellingSeedTrees |
                                  TreatmentTypesEnum.FinalFelling)) > 0)
      {
        FinalFellingPlanner.ExecutePredefinedFinalFelling(treatmentUnit, tUnitEngine, 
          treatment.Treatment, treatment.EnforcedTreatment);
      }

      if ((treatment.Treatment & TreatmentTypesEnum.Thinning) > 0)
      {
        ThinningPlanner.ExecutePredefinedThinning(treatmentUnit, tUnitEngine,
          treatment.ThinningIntensity, treatment.EnforcedTreatment);
      }

      if ((treatment.Treatment & TreatmentTypesEnum.Selection) > 0)
      {
        SelectionPlanner.ExecutePredefinedSelection(treatmentUnit, tUnitEngine);
      }

      if ((treatment.Treatment & TreatmentTypesEnum.Cleaning) > 0)
      {
        CleaningPlanner.ExecutePredefinedCleaning(treatmentUnit, tUnitEngine);
      }

      // Regeneration runs only when Find returns -1, meaning no planting or sowing is yet recorded
      // in the current period, e.g. one added during initialization.
      if ((treatment.Treatment & (TreatmentTypesEnum.Planting | TreatmentTypesEnum.Sowing)) > 0 &&
          treatmentUnit.Treatments.Find(treatmentUnit.CurrentPeriod,
            (TreatmentTypesEnum.Planting | TreatmentTypesEnum.Sowing), 1) == -1)
      {
        var spec = new RegenerationSpecification(
          ((RegVisTreatmentModelControlTable) (tUnitEngine.ISetting.GetControlTable(
            typeof(RegVisTreatmentModelControlTable)))).NumberOfSeedTrees,
          treatment.NoOfPlants.Value, treatment.RegenerationMethod.Value,
          treatment.SpeciesToPlant.Value, treatment.SoilPreparationMethod.Value, false, null);
        RegenerationPlanner.ExecutePredefinedRegeneration(treatmentUnit, tUnitEngine, spec, YearsToStartPeriod);
      }

      // Fertilization runs only when Find returns -1 for fertilization on the unit.
      if ((treatment.Treatment & TreatmentTypesEnum.Fertilization) > 0 &&
          treatmentUnit.Treatments.Find(TreatmentTypesEnum.Fertilization, false) == -1)
      {
        if (treatment.IntensiveFertilization)
        {
          // Space is reserved before the intensive fertilization is executed.
          treatmentUnit.ReserveForIntensiveFertilization();
          IntensiveFertilizationPlanner.ExecutePredefinedIntensiveFertilization(treatmentUnit, tUnitEngine);
        }
        else
        {
          FertilizationPlanner.ExecutePredefinedFertilization(treatmentUnit, tUnitEngine);
        }
      }
    }

    /// <summary>
    /// Adds to each class's ExecutedTreatment the felling-type flags of every treatment from period
    /// 0 through the unit's current period that did not come from the database.
    /// </summary>
    protected override void UpdateTreatmentClassesFromStartYearSimulation(TreatmentClassCollection treatmentClasses)
    {
      foreach (TreatmentClass tClass in treatmentClasses)
      {
        var tUnit = tClass.TreatmentUnit;
        for (var i = 0; i <= tUnit.CurrentPeriod; i++)
        {
          // The class period follows the loop and ends equal to the unit's current period.
          tClass.CurrentPeriod = i;
          foreach (var treat in tUnit.Treatments[i])
          {                                                                          
            if (!treat.DataBaseOrigin && ((treat.TreatmentType & (TreatmentTypesEnum.Cleaning | TreatmentTypesEnum.Thinning | 
                                                                  TreatmentTypesEnum.FinalFellingSeedTrees | TreatmentTypesEnum.Selection | TreatmentTypesEnum.FinalFelling | TreatmentTypesEnum.OtherFelling)) > 0))
            {                                                                          
              tClass.ExecutedTreatment |= treat.TreatmentType;
            }                                                                          
          }                                                                            
        }                                                                              
      }                                                                                
    }

    /// <summary>
    /// The manager starts at StartPeriod and is told whether a non-empty start-year simulation ran
    /// before it.
    /// </summary>
    protected override RegionalSimulationManager GetSimulationManager(IControlCategory controlCategory,
      IControlCategory domainControlCategory, int[] treatmentOrder)
    {
      return new RegionalSimulationManager(Project, controlCategory, domainControlCategory, treatmentOrder,
        AnalysisArea.ForestDb, YearsToStartPeriod, PeriodLength, AnalysisArea.ReferenceYear, VerboseOutput,
        StartPeriod)
      {
        PrecededByStartYearSimulation = !_startYearSimulation.IsEmptySimulation
      };
    }

    /// <summary>
    /// Falls back to even-aged management when the category has no simulation control table, cuts
    /// the results to the saved periods, marks the program as best and stores it.
    /// </summary>
    protected override TreatmentProgram SaveTreatmentProgram(TreatmentUnit tUnit,
      IControlCategory controlCategory)
    {
      var simControlTable = controlCategory.GetControlTable<SimulationControlTable>();

      var program = new TreatmentProgram(tUnit, _simulation.ResultTypes,
        simControlTable?.ManagementSystem ?? TreatmentManagement.EvenAged);

      // Example: 30 results with _periodsToSave 22 drop the 8 entries from index 22 on.
      truncateTreatmentProgram(program, _periodsToSave);
      program.BestProgram = true;
      _simulation.SaveTreatmentProgram(program);
      return program;
    }

    protected override void SaveSimulationPartial()
    {
      _simulation.SavePartial();
    }

    protected override void SaveSimulation()
    {
      // The handler is attached before SaveResult so that saves during it are forwarded;
      // RemoveSimulationEvents detaches it.
      _simulation.ResultsSaved += _simulation_ResultsSaved;
      _simulation.SimulationManager.SaveResult(_simulation);
    }


    protected override void RemoveSimulationEvents()
    {
      _simulation.ResultsSaved -= _simulation_ResultsSaved;
    }

    protected override Simulation GetSimulation()
    {
      return _simulation;
    }

    private void _simulation_ResultsSaved(object sender, CancelEventArgs e)
    {
      // Forwards the same CancelEventArgs object to OnStepped.
      OnStepped(e);
    }


    /// <summary>
    /// Truncates the TreatmentProgram Result Vector wr.t. the number of periods to save. 
    /// </summary>
    /// <param name="program"></param>
    /// <param name="length"></param>
    private void truncateTreatmentProgram(TreatmentProgram program, int length)
    {
      // A count of zero or less leaves the results unchanged.
      var numberToRemove = program.Results.Count - length;
      if (numberToRemove > 0)
      {
        program.Results.RemoveRange(length, numberToRemove);
      }
    }
  }
}
